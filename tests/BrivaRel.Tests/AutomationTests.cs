// The automation API as a workbook macro reaches it: Application.COMAddIns.Item("BrivaRel").Object,
// on the add-in the host started (AddInFixture).
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    /// <summary>
    /// Joins the collection that shares AddInFixture, so Globals.SSAddIn and its host application
    /// are up before any test here, and these tests never run beside other users of that one
    /// add-in.
    /// </summary>
    [Collection("Globals.SSAddIn")]
    public class AutomationTests
    {
        // The object the add-in offers, and a new BrivaRel workbook made the active one.
        private static IAddInUtilities ActiveWorkbookApi(out SSWorkbook ssWorkbook)
        {
            Application app = Globals.SSAddIn.Application;
            Workbook wb = app.Workbooks.Add();
            ssWorkbook = new SSWorkbook(wb);
            // The API calls act on the active workbook while the tests read this wrapper's state,
            // so the new workbook must be active before any call.
            wb.Activate();
            return (IAddInUtilities)app.COMAddIns.Item("BrivaRel").Object;
        }

        [Fact]
        public void ToggleFilterPaneShowsAndHidesThePaneAndTheRibbonFollows()
        {
            IAddInUtilities api = ActiveWorkbookApi(out SSWorkbook ssWorkbook);

            // Each call flips the pane: the first shows it and the second hides it, and the
            // ribbon's toggle button is checked exactly while the pane is visible.
            api.ToggleFilterPane();
            Assert.True(ssWorkbook.IsImportFilterPanelVisible());
            Assert.True(Globals.Ribbons.BrivaRelRibbon.tglImportFilter.Checked);

            api.ToggleFilterPane();
            Assert.False(ssWorkbook.IsImportFilterPanelVisible());
            Assert.False(Globals.Ribbons.BrivaRelRibbon.tglImportFilter.Checked);
        }

        [Fact]
        public void HasUnsavedChangesTellsOfAnExportWithChangesNotSaved()
        {
            IAddInUtilities api = ActiveWorkbookApi(out SSWorkbook ssWorkbook);
            // A new workbook has no export settings, so nothing is unsaved; one export flagged
            // with unsaved database changes is enough to make the answer true.
            Assert.False(api.HasUnsavedChanges());

            ssWorkbook.objPersistedDocSettings.lstSSExportSettings.Add(new SSExportSetting { ExportHasUnsavedDBChanges = true });

            Assert.True(api.HasUnsavedChanges());
        }

        [Fact]
        public void ProtectAndUnprotectEveryWorksheetWithTheDocumentsPassword()
        {
            IAddInUtilities api = ActiveWorkbookApi(out SSWorkbook ssWorkbook);
            // Both calls use this document's password, set before protecting, and every worksheet
            // of the workbook is checked after each call.
            ssWorkbook.objPersistedDocSettings.ProtectionPassword = "pw";

            api.ProtectWorksheets();
            foreach (Worksheet ws in ssWorkbook.objWB.Worksheets)
            {
                Assert.True(ws.ProtectContents);
            }

            api.UnProtectWorksheets();
            foreach (Worksheet ws in ssWorkbook.objWB.Worksheets)
            {
                Assert.False(ws.ProtectContents);
            }
        }
    }
}
