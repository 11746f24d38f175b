/*
 * These tests drive the running add-in through Globals.SSAddIn's Excel application. Workbooks are
 * saved to temporary .xlsx files and reopened, so the add-in's open and close handlers run, and
 * ribbon buttons are clicked in code. Reopened workbooks are looked up with GetSSWorkbook and
 * tracked in lstSSWorkbooks. Any modal dialog raised while a workbook opens is caught and closed
 * by a WinForms timer, and its text is returned for the assert.
 */
using System;
using System.IO;
using System.Linq;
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
            // Only this workbook gets document settings before saving. The plain workbook opened
            // next has none and must get no SSWorkbook.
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
            // Closing the workbook must also remove its SSWorkbook from the add-in's list.
            Assert.DoesNotContain(ssWorkbook, Globals.SSAddIn.lstSSWorkbooks);
        }

        [Fact]
        public void SavedBoundWorkbookReopensWithItsSettingsAndNoDesignerPaneErrors()
        {
            Application app = Globals.SSAddIn.Application;
            Workbook wb = app.Workbooks.Add();
            // Building an SSWorkbook gives the workbook persisted settings. Their GUID and the
            // ScrollToTopAfterRefresh flag set here must survive the save and reopen.
            SSWorkbook designed = new SSWorkbook(wb);
            designed.objPersistedDocSettings.ScrollToTopAfterRefresh = true;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            wb.SaveAs(file);
            wb.Close();

            Workbook reopened = null;
            string shown = TextOfDialogsOpenedBy(() =>
            {
                // Adding and activating a sheet after the open also runs the add-in's sheet
                // handlers. A dialog raised by the open or by these handlers would make shown
                // non-null.
                reopened = app.Workbooks.Open(file);
                ((Worksheet)reopened.Worksheets.Add()).Activate();
            });

            SSWorkbook ssWorkbook = Globals.SSAddIn.GetSSWorkbook(reopened);
            Assert.Null(shown);
            Assert.Equal(designed.objPersistedDocSettings.SSDoc_GUID, ssWorkbook.objPersistedDocSettings.SSDoc_GUID);
            Assert.True(ssWorkbook.objPersistedDocSettings.ScrollToTopAfterRefresh);
            // A reopened workbook starts in user mode, not design mode.
            Assert.Equal(SSDocumentMode.UserMode, ssWorkbook.objDocumentUserMode);
            reopened.Close();
        }

        // Runs action while closing each modal dialog or message it opens; returns their texts, or null if none opened.
        private static string TextOfDialogsOpenedBy(Action action)
        {
            string shownText = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var dlg in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Visible && f.Modal).ToList())
                    {
                        // Appending to a null string starts from empty, so shownText stays null
                        // only when no dialog was seen.
                        shownText += string.Join(Environment.NewLine, dlg.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text)) + Environment.NewLine;
                        dlg.Close();
                    }
                };
                timer.Start();
                // The timer ticks only while messages are pumped, which a modal dialog's own loop
                // does. That is how a dialog opened inside action gets closed while action is
                // still blocked.
                action();
            }
            return shownText;
        }

        [Fact]
        public void FilterPaneButtonShowsAndHidesTheWorkbooksFilterPane()
        {
            Application app = Globals.SSAddIn.Application;
            Workbook wb = app.Workbooks.Add();
            SSWorkbook ssWorkbook = new SSWorkbook(wb);
            wb.Activate();
            BrivaRelRibbon ribbon = Globals.Ribbons.BrivaRelRibbon;

            // The same toggle is clicked twice: the first click must show this workbook's filter
            // pane and the second must hide it again.
            ribbon.tglImportFilter.PerformClick();
            Assert.True(ssWorkbook.IsImportFilterPanelVisible());
            ribbon.tglImportFilter.PerformClick();
            Assert.False(ssWorkbook.IsImportFilterPanelVisible());
        }
    }
}
