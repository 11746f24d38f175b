/*
 * Responds to worksheet selection changes while the add-in is in one of two picking modes, chosen
 * by two shared flags. Only one mode acts at a time, since each branch requires the other flag to
 * be clear. In import-cell mode it reports the active sheet and cell to listeners. In range mode
 * it rejects whole-row or whole-column selections by jumping to A1; otherwise it notifies the
 * export-editing dialog and brings the active cell into view. The active-cell COM reference is
 * released on both normal and error paths.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Schema.ScriptDom.Sql;
using Microsoft.Data.Schema.ScriptDom;


namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// Excel calls this with the sheet (Sh) and the new selection (Target); nothing happens
        /// unless a picking flag is set.
        /// </summary>
        private void Workbook_SheetSelectionChange(object Sh, Microsoft.Office.Interop.Excel.Range Target)
        {
            Microsoft.Office.Interop.Excel.Range sel = null;
            try
            {
                
                // Taken before any branch so that the exit path and the catch block can both
                // release the same COM reference.
                sel = objWB.Application.ActiveCell;
                if (IsImportIntoCellBeingSelected)
                {
                    if (IsRangeBeingSelected == false)
                    {
                        // Builds "SheetName:Address" from the active cell, not from the whole
                        // Target; for sheet Data with B3 active this gives "Data:$B$3".
                        OnImportIntoCellAddressChanged($"{((Microsoft.Office.Interop.Excel.Worksheet)Target.Application.ActiveSheet).Name}:{Target.Application.ActiveCell.Address}");
                    }
                }
                if (IsRangeBeingSelected)
                {
                    if (IsImportIntoCellBeingSelected == false)
                    {
                        // Events and screen updating are switched on at entry. A rejected
                        // selection switches them off while moving to A1, then back on.
                        Globals.SSAddIn.Application.EnableEvents = true;     
                        Globals.SSAddIn.Application.ScreenUpdating = true;



                        // The three entries are joined with no separator, so they appear run
                        // together in a single log line.
                        string[] debugLines = new string[] { 
                            $"DEBUGXXXAddressPriorSelectionChange={sel.Address}",
                            $"DEBUGXXXAddressAfterSelectionChange={Target.Address}",
                            $"DEBUGXXXTARGETAREAS={Target.Areas.Count.ToString()}"
                        };
                        LogHandler.LogInfoLevelDebug(string.Concat(debugLines), System.Reflection.MethodBase.GetCurrentMethod().Name);



                        if (ExcelWorksheetUtilities.IsFullRowOrFullColumnSelected(Target))
                        {
                            AddinUtilities.ShowWarningMsg("Selection of a full row or full column is unsafe. Select a range.");
                            // Events are turned off so that selecting A1 does not raise this
                            // handler again and re-enter the check.
                            Globals.SSAddIn.Application.EnableEvents = false;
                            Globals.SSAddIn.Application.ScreenUpdating = false;
                            ((Microsoft.Office.Interop.Excel.Worksheet)Sh).Cells[1, 1].Select();

                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.ScreenUpdating = true;
                        }
                        else
                        {
                            // Runs only for a selection that is not a whole row or column.
                            objDlgEditExports.SelectedCellsChanged(true);

                            LogHandler.LogInfoLevelDebug(
                                $"Sel.Address={Target.Address}{System.Environment.NewLine}MyCell.Address{sel.Address}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                            // Range.Show scrolls the window so the active cell is visible.
                            var status = sel.Show();


                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.ScreenUpdating = true;
                        }
                    }
                }
                // Runs on every successful pass, including when neither flag is set.
                AddinUtilities.FinalReleaseComObject(sel);


            }


            catch (Exception exc)
            {
                // An exception may occur while events are off, so they are switched back on here
                // to keep later selections reaching the add-in.
                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;

                // sel stays null if reading ActiveCell itself threw.
                if (sel != null)
                    AddinUtilities.FinalReleaseComObject(sel);

                // Both branches log and warn; they differ only in which comes first.
                if (exc is TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg("Please select a single range to make up this table, and export this table to a new ListObject (this component is currently under construction, not compatible with multiple ranges)");
                    AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                    AddinUtilities.ShowWarningMsg("Please select a single range to make up this table, and export this table to a new ListObject (this component is currently under construction, not compatible with multiple ranges)");
                }
            }
        }        
    }
}
