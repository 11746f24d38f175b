using System;
using System.IO;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    // The add-in as the host starts it (AddInFixture): its handlers of the host's events and its ribbon.
    [Collection("Globals.SSAddIn")]
    public class StartupTests
    {
        [Fact]
        public void OpenedBrivaRelWorkbookGetsItsSSWorkbookUntilClosed()
        {
            Application app = Globals.SSAddIn.Application;
            Workbook wb = app.Workbooks.Add();
            DocumentSettingsUtilities.WriteDocumentSettings(new SSPersistedDocSettings(Guid.NewGuid()), wb);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            wb.SaveAs(file);
            wb.Close();

            Workbook plain = app.Workbooks.Add();
            Workbook reopened = app.Workbooks.Open(file);

            Assert.Null(Globals.SSAddIn.GetSSWorkbook(plain));
            SSWorkbook ssWorkbook = Globals.SSAddIn.GetSSWorkbook(reopened);
            Assert.NotNull(ssWorkbook);

            reopened.Close();
            Assert.DoesNotContain(ssWorkbook, Globals.SSAddIn.lstSSWorkbooks);
        }

        [Fact]
        public void FilterPaneButtonShowsAndHidesTheWorkbooksFilterPane()
        {
            Application app = Globals.SSAddIn.Application;
            Workbook wb = app.Workbooks.Add();
            SSWorkbook ssWorkbook = new SSWorkbook(wb);
            wb.Activate();
            BrivaRelRibbon ribbon = Globals.Ribbons.BrivaRelRibbon;

            ribbon.tglImportFilter.PerformClick();
            Assert.True(ssWorkbook.IsImportFilterPanelVisible());
            ribbon.tglImportFilter.PerformClick();
            Assert.False(ssWorkbook.IsImportFilterPanelVisible());
        }
    }
}
