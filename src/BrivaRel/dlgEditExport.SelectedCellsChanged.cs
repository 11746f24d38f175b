/*
 * Keeps the export dialog in step with the user's selection in Excel. If the active sheet carries
 * a designer setting that neither the workbook nor this dialog has queued for deletion, the user
 * must first agree to queue it; declining returns focus and leaves the dialog unchanged. The
 * selection is then trimmed: a whole row or column becomes A1, and several areas become the first
 * one. A selection over 1000 cells needs confirmation. Its address, sheet name and column list are
 * then copied into the dialog and objModifiedSSExportSetting. The mapping choices are rebuilt
 * before the grid is remapped, because RemapGrivView checks saved names against those choices.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
	/// <summary>
	/// Definition for the editing dialog
	/// </summary>
	public partial class dlgEditExport : Form
	{
		/// <summary>
		/// User selected selecting in Excel, occurs whenever they select something in excel
		/// </summary>
		public void SelectedCellsChanged(bool IsNewSelection)
		{
			try
			{
				// Designer settings are keyed by managed sheet name rather than the visible name,
				// so the active sheet is translated first.
				string strCurrentWorksheetManagedName = _objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet);
				//Check if already deleted
                SSDesignerSetting objSSDesignerSetting = _objParentSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strCurrentWorksheetManagedName);
                // List.Find returns the first setting for the sheet, or null, in which case no
                // prompt is shown.
                if (objSSDesignerSetting != null)
                {
                    // A setting already queued by the workbook or by this dialog is not asked
                    // about again, so later selections on the same sheet go straight to the range
                    // update.
                    if (_objParentSSWB.lstSSDesignerSettingsToBeDeleted.Contains(objSSDesignerSetting.SSDesignerSettingID))
                    {
                        //Already deleted
                    }
                    else
                    {
                        if (_lstSSDesignerSettingsToBeDeletedFromEditExport.Contains(objSSDesignerSetting.SSDesignerSettingID))
                        {
                            //We've already changed this selection in the dialog, so we dont need to prompt them to delete it again.
                        }
                        else
                        {
                            //Prompt to delete from SQL
                            if (
                                (MessageBox.Show("Changing the selection will no longer manage the originally selection range. " + Environment.NewLine + Environment.NewLine
                                    + "This option will mark this range to be deleted from the document settings. " + Environment.NewLine + Environment.NewLine
                                    + "Continue to mark this range to be deleted?"
                                        , "", MessageBoxButtons.YesNo)
                                        == DialogResult.Yes))
                            {
                                // Only the ID is recorded in the dialog's list; the setting itself
                                // stays in lstSSDesignerSettings.
                                _lstSSDesignerSettingsToBeDeletedFromEditExport.Add(objSSDesignerSetting.SSDesignerSettingID);
                            }
                            else
                            {
                                // Declining keeps the previous range in the text boxes and grid
                                // even though Excel now shows the new selection.
                                BringWindowToFront();
                                return;
                            }
                        }
                    }
                }

                //Sanity check
				if (ExcelWorksheetUtilities.IsFullRowOrFullColumnSelected((Range)_objParentSSWB.objWB.Application.Selection))
				{
                    // A whole row or column is replaced by cell A1 of the same sheet before any
                    // address or column is read.
                    AddinUtilities.ShowWarningMsg("Row and columns are not supported, autoselecting A1:B2");
					((Worksheet)_objParentSSWB.objWB.Application.Selection.Worksheet).Cells[1, 1].Select();
				}

                //Sanity check - max cells
                if (((Range)_objParentSSWB.objWB.Application.Selection).Cells.Count > 500 || ((Range)_objParentSSWB.objWB.Application.Selection).Areas.Count > 1)
                {
                    // With several areas, only Areas[1] is selected and used below; it is the
                    // first area, because the collection is 1-based.
                    if (((Range)_objParentSSWB.objWB.Application.Selection).Areas.Count > 1)
                    {
                        object objError = ((Range)_objParentSSWB.objWB.Application.Selection).Areas[1].Select();
                    }
                }
                // The selection is read again from Excel after the possible reselects above, so
                // the counts, address and columns describe the trimmed selection.
                if (((Range)_objParentSSWB.objWB.Application.Selection).Cells.Count > 0)
                {
                    if (_objParentSSWB.objWB.Application.Selection.Cells.Count > 1000)
                    {
                        // Cancel leaves the dialog as it was; OK carries on with the full
                        // selection.
                        if (MessageBox.Show("This dialog has a limitation of 1000 cells selected at a time. Continue anyway?", "Large selection", MessageBoxButtons.OKCancel)
                            != DialogResult.OK)
                        {
                            return;
                        }
                    }

                    // With only the reference style given, the address is absolute and has no
                    // sheet, for example $B$2:$D$10; the sheet goes in its own box.
                    txtRefersTo.Text = ((Range)_objParentSSWB.objWB.Application.Selection).get_Address(External: Type.Missing, ReferenceStyle: XlReferenceStyle.xlA1, RelativeTo: Type.Missing);
                    txtRangeSheet.Text = ((Range)_objParentSSWB.objWB.Application.Selection).Worksheet.Name;

                    //Load the columns into a class
                    List<SSColumnInfo> lstExcelCols = new List<SSColumnInfo>();
                    LogHandler.LogInfoLevelDebug("Beginning loop to get columns value of selected range", MethodBase.GetCurrentMethod().Name);
                    // Selection.Columns yields one range per column, so B2:D10 gives three entries
                    // with Column 2, 3 and 4.
                    foreach (Microsoft.Office.Interop.Excel.Range cell in _objParentSSWB.objWB.Application.Selection.Columns)
                    {
                        LogHandler.LogInfoLevelDebug("myTblData key cell = " + _objParentSSWB.objWB.Application.Selection.Column + " address " + cell.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing) + " value " + _objParentSSWB.objWB.Application.Selection.Column, MethodBase.GetCurrentMethod().Name);

                        //Get the column name. If first row is empty, then set to A, B, C, and so on
                        string strExcelColumnName = "";
                        if (chkFirstRowIsHeaders.Checked)
                        {
                            // Rows[1] is the first selected row of this column, not sheet row 1;
                            // an empty header cell gives an empty name.
                            strExcelColumnName = (((Range)cell.Rows[1]).Value2 ?? "").ToString();
                        }
                        else
                        {
                            // Built from the sheet column number, so the name does not depend on
                            // where the selection starts.
                            strExcelColumnName = "Column " + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(cell.Column);
                        }

                        lstExcelCols.Add(new SSColumnInfo()
                        {
                            ColumnIndex = cell.Column,
                            ColumnName = strExcelColumnName
                        });
                    }
                    // The list is replaced whole, so columns that are no longer selected drop out
                    // of the mapping choices.
                    objModifiedSSExportSetting.lstSpreadsheetColumns = lstExcelCols;
                }
                //list of excel columns
                RefreshMappingsComboBox();
                //Remap the gridview, preserve key bindings
                RemapGrivView();

				BringWindowToFront();
			}
			catch (Exception ex)
			{
                // Anything set before the failure, such as the address boxes, stays as it is.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to set selected range.  Please check the log file for details. You can still manually enter the selected range.");
			}
		}
	}
}
