/*
 * Reacts to a change of the Excel selection while the export dialog is open. It may first queue
 * the active sheet's existing export association for deletion. It then narrows the selection: a
 * full row or column becomes the first cell, and a multi-area selection becomes its first area.
 * For large ranges it asks before going on. It fills the range address and sheet fields and
 * rebuilds the export's spreadsheet column list from the selected columns, then refreshes the
 * mappings combo box and grid and brings the dialog forward. Any exception is logged and shown as
 * a short warning instead of reaching Excel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Dialogs;
using BrivaRel.ExportService;
using BrivaRel.ExportSvcRef;
using BrivaRel.GeneralObjectsAndUtilities;
using BrivaRel.BrivaRelheetGUI;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;


namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        /// <summary>
        /// Handler for the OnSelectedCellsChanged method in the parent spreadsheet class
        /// </summary>
        /// <param name="IsNewSelection"></param>	
        public void SelectedCellsChanged(bool IsNewSelection)
        {
            try
            {
                // The static managed name of the active sheet is the key used to find that sheet's
                // designer setting.
                string strCurrentWorksheetManagedName = _objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                // Prompt User that selected range will be overwritten if it was previously associated with a list object.
                var objSSDesignerSetting =
                    _objParentSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(item =>
                        item.ManagedSheetNameStatic == strCurrentWorksheetManagedName);
                
                // The prompt appears only when a setting exists and its ID is not already queued
                // in either deletion list, so a sheet confirmed once is not asked about again.
                if (objSSDesignerSetting != null &&
                    !_objParentSSWB.lstSSDesignerSettingsToBeDeleted.Contains(objSSDesignerSetting.SSDesignerSettingID) &&
                    !_lstSSDesignerSettingsToBeDeletedFromEditExport.Contains(objSSDesignerSetting.SSDesignerSettingID))
                {
                    string msg = "This worksheet currently has an association for export. " +
                                       Environment.NewLine + Environment.NewLine +
                                       "Press OK to delete the existing export association." + Environment.NewLine + Environment.NewLine +
                                       "This will occur when you save this export.";

                    DialogResult v = MessageBox.Show(msg, "", MessageBoxButtons.OKCancel);
                    if (v == DialogResult.OK)
                    {
                        // Deletion is deferred: the ID is only queued here and is acted on when
                        // the export is saved.
                        _lstSSDesignerSettingsToBeDeletedFromEditExport.Add(objSSDesignerSetting.SSDesignerSettingID);
                    }
                    else
                    {
                        // On Cancel the previous range fields and column list stay as they were.
                        BringWindowToFront();
                        return;
                    }
                }

                // A full row or column is replaced by cell [1,1], so the steps below work on a
                // single cell.
                if (ExcelWorksheetUtilities.IsFullRowOrFullColumnSelected((Excel.Range)_objParentSSWB.objWB.Application.Selection))
                {
                    AddinUtilities.ShowWarningMsg("You have selected a full row or full column in Excel. This may have adverse effects due to the amount of data and processing time.");

                    // Since selecting one cell is a better option, select the [1,1] cell of the worksheet.
                    ((Excel.Worksheet)_objParentSSWB.objWB.Application.Selection.Worksheet).Cells[1, 1].Select();
                }

                if (_objParentSSWB.objWB.Application.Selection.Cells.Count > 1)
                {
                    if (_objParentSSWB.objWB.Application.Selection.Areas.Count > 1)
                    {
                        // Only the first area of a multi-area selection stays selected, so the
                        // address and the column loop below see one contiguous block.
                        _objParentSSWB.objWB.Application.Selection.Areas[1].Select();
                    }
                }

                if (((Excel.Range)_objParentSSWB.objWB.Application.Selection).Cells.Count > 0)
                {
                    // Above 3000 cells, Cancel returns before any field is updated, but an
                    // association queued above stays queued.
                    if (_objParentSSWB.objWB.Application.Selection.Cells.Count > 3000)
                    {
                        if (MessageBox.Show("You have selected a large range for import. This may have adverse effects due to the amount of data and processing time." + Environment.NewLine + Environment.NewLine + "Click Cancel to stop processing. Click OK to continue.", "Warning", MessageBoxButtons.OKCancel) != DialogResult.OK)
                        {
                            return;
                        }
                    }

                    // The address is in A1 style with the default absolute references, for example
                    // $B$2:$D$10.
                    txtRefersTo.Text = ((Excel.Range)_objParentSSWB.objWB.Application.Selection).Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                    txtRangeSheet.Text = _objParentSSWB.objWB.Application.Selection.Worksheet.Name;

                    var lstSSColumnInfos = new List<SSColumnInfo>();

                    #region Column information

                    LogHandler.LogInfoLevelDebug("Obtaining column headings and information" + Environment.NewLine, MethodBase.GetCurrentMethod().Name);
                    foreach (Excel.Range rng in _objParentSSWB.objWB.Application.Selection.Columns)
                    {
                        LogHandler.LogInfoLevelDebug("Selection " + _objParentSSWB.objWB.Application.Selection.Address +
                            ": processing cell " + rng.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing] +
                            " of " + _objParentSSWB.objWB.Application.Selection.Address, MethodBase.GetCurrentMethod().Name);

                        // With headers checked, each heading is the first cell of that column, and
                        // appending "" turns an empty cell into an empty string. Otherwise the
                        // heading is built from the column number.
                        string strColHeading = (chkFirstRowIsHeaders.Checked ?
                            rng.Rows[1, Type.Missing].Value2 + "":
                            "Column " + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(rng.Column));

                        lstSSColumnInfos.Add(
                        new SSColumnInfo
                        {
                            ColumnIndex = rng.Column,
                            ColumnName = strColHeading
                        });
                    }


                    // This replaces the whole column list of the modified export setting with one
                    // entry per selected column, in selection order.
                    objModifiedSSExportSetting.lstSpreadsheetColumns = lstSSColumnInfos;

                    #endregion
                }

                // Every path that reaches here rebuilds the mapping choices and grid, so they
                // follow the current column list.
                RefreshMappingsComboBox();
                RemapGrivView();
                BringWindowToFront();
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, while the user sees only a short
                // message.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to select range");
            }
        }
    }
}
