/*
 * Keeps an in-memory change log in step with edits made inside a worksheet's export area, and
 * rejects edits the export settings do not allow. GetDataFromCellsInRange clamps the edited range
 * to the export area and reads values and local formulas through Value2 and FormulaLocal. It
 * checks read-only, identity and date/time columns, and undoes the edit through the Excel
 * application when those columns were hit. It then validates foreign-key and dropdown values cell
 * by cell, undoing the edit and selecting the first bad cell. When the checks pass it writes one
 * DCR per row into lstChangedRows, with one C entry per column, and flags the export as having
 * unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;

using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.GarvaNor.XMLData;
using BrivaRel.Utilities;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {

        //This method is used to update the local datastructure related to the changed range
        public bool GetDataFromCellsInRange(Microsoft.Office.Interop.Excel.Range objChangedRange,
            SSExportSetting objSSExportSetting, Boolean GetAllRows, Boolean tableIsResized, Boolean pastingOverTableBottomBorder, Boolean cellsPastedOverRightBorder) 
        {
            // The edited block's bounds in sheet coordinates, all 1-based and inclusive; an edit
            // of B5:D7 gives rows 5..7 and columns 2..4.
            int changedRangeRowTop = objChangedRange.Row;
            int changedRangeRowBottom = objChangedRange.Row + objChangedRange.Rows.Count - 1;
            int changedRangeColTop = objChangedRange.Column;
            int changedRangeColBottom = objChangedRange.Column + objChangedRange.Columns.Count - 1;
            // Bounds of the export area's data rows (header excluded) and its columns, as the
            // export setting computes them for this worksheet.
            int settingsExportRowTop = objSSExportSetting.GetFirstAbsoluteRow_ExclHeader(objChangedRange.Worksheet);
            int settingsExportRowBottom = objSSExportSetting.GetLastAbsoluteRow(objChangedRange.Worksheet);
            int settingsExportColLeft = objSSExportSetting.GetFirstAbsoluteColumn(objChangedRange.Worksheet);
            int settingsExportColRight = objSSExportSetting.GetLastAbsoluteColumn(objChangedRange.Worksheet);

            //limit column range to export range
            if (changedRangeColTop < settingsExportColLeft)
            {
                changedRangeColTop = settingsExportColLeft;
            }
            if (changedRangeColBottom > settingsExportColRight)
            {
                changedRangeColBottom = settingsExportColRight;
            }
            string worksheetName = objChangedRange.Worksheet.Name;
            // When the export range lies in an Excel table, excelListBottom is the table's first
            // row plus its data row count, which is the last data row when the table starts with a
            // header row; a table at row 3 with 10 rows gives 13. Otherwise it stays -1. It is
            // read only when formulas are restored.
            int excelListBottom = -1;
            if (objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange].ListObject != null)
            {
                excelListBottom = objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange].ListObject.Range.Row
                    + objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange].ListObject.ListRows.Count;
            }

            // Zero-based widths: an edited span of columns 3..4 gives 1, and export columns 3..6
            // give 3.
            int relChangedColEnd = changedRangeColBottom - changedRangeColTop;
            int settingsExportColsEnd = settingsExportColRight - settingsExportColLeft;

            // A full read takes every row from the edit's top down to the last export row, however
            // few rows were edited.
            if (GetAllRows)
            {
                changedRangeRowBottom = settingsExportRowBottom;
            }
            // Builds two parallel lists of the columns to record. changedColumnsAbsRange gets the
            // 1-based position inside the export area, used to index the value arrays.
            // changedColumnsRelRange gets the sheet column number, which is merged into the row's
            // UCI later. With UpdateAllColumns every export column is listed, otherwise only the
            // clamped edited ones: export left 3 and an edit over 3..4 give positions 1,2 and
            // sheet columns 3,4.
            int relColStart = -1;
            int relColEnd = -1;
            List<int> changedColumnsAbsRange = new List<int>();
            List<int> changedColumnsRelRange = new List<int>();
            if (objSSExportSetting.UpdateAllColumns)
            {
                relColStart = 1;
                relColEnd = settingsExportColsEnd + 1;
            }
            else
            {
                relColStart = changedRangeColTop - settingsExportColLeft + 1;  //because in Excel first column is index 1
                relColEnd = relColStart + relChangedColEnd;
            }
            for (int relCol = relColStart; relCol <= relColEnd; relCol++)
            {
                changedColumnsAbsRange.Add(relCol);
                changedColumnsRelRange.Add(settingsExportColLeft + relCol - 1);
            }
            //Also add the indexes of Pivoted Columns
            if (objSSExportSetting.HasPivotedColumns())
            {

                // get the column range of Pivoted Columns
                List<SSColumnMapping> lstPivotedColMap = objSSExportSetting.lstColumnMapping.FindAll(x => x.IsPivotedColumn);
                if (lstPivotedColMap != null)
                {
                    foreach (int pivotedColAbsIndex in lstPivotedColMap.Select(x => x.AbsoluteSheetColumnIndex).ToList())
                    {
                        changedColumnsAbsRange.Add(pivotedColAbsIndex - settingsExportColLeft + 1);
                    }
                }
            }

            // The edit counts as touching data rows if it lies inside them, if it starts above
            // them and reaches the first data row, or if it starts at or before the last data row
            // and ends below the first one. changedRangeRowBottom may already have been extended
            // by GetAllRows.
            bool modifiedCellInsideDataRows = false;
            if (changedRangeRowTop >= settingsExportRowTop && changedRangeRowBottom <= settingsExportRowBottom)
            {
                modifiedCellInsideDataRows = true;
            }
            if (changedRangeRowTop < settingsExportRowTop && changedRangeRowBottom >= settingsExportRowTop)
            {
                modifiedCellInsideDataRows = true;
            }
            if (changedRangeRowTop <= settingsExportRowBottom && changedRangeRowBottom > settingsExportRowTop)
            {
                modifiedCellInsideDataRows = true;
            }

            // Column overlap is tested against the full export range using the entire columns of
            // the edit; Intersect yields null when they share no cell.
            bool modifiedCellColInsideDataColumn = false;
            if (objWB.Application.Intersect(objChangedRange.Columns.EntireColumn, objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange]) != null)
            {
                modifiedCellColInsideDataColumn = true;
            }
            // Returning false here means nothing was undone, validated or recorded.
            if (!modifiedCellInsideDataRows || !modifiedCellColInsideDataColumn)
            {
                // either outside the data column range
                // or above header row or below data
                // ==> Do NOT do anything but return
                return false;
            }

            // limit the changed rows to the data rows
            int top = objChangedRange.Row < settingsExportRowTop ? settingsExportRowTop : objChangedRange.Row;
            int bottom = changedRangeRowBottom > settingsExportRowBottom ? settingsExportRowBottom : changedRangeRowBottom;

            //It is accepted that all ranges involved will be loaded in memory, and that it will
            //result in performance issues in case users paste large datasets in the spreadsheet
            //Subsequently, the code below is sufficient
            Microsoft.Office.Interop.Excel.Range changedRange = (objChangedRange.Worksheet).Range[
              objChangedRange.Worksheet.Cells[top, settingsExportColLeft],
              objChangedRange.Worksheet.Cells[bottom, settingsExportColRight]];

            Array arrayOfData = null;
            Array arrayOfFormula = null;
            //if only 1 cell is selected then object[,] cannot be created
            string singleSelectedCellValue = null;
            string singleSelectedCellFormula = null;

            // For more than one cell, Value2 and FormulaLocal return 1-based 2-D arrays. For a
            // single cell they return a scalar, which is kept as strings instead. An empty single
            // cell leaves both arrays and both strings null.
            if (changedRange.Cells.Count > 1)
            {
                arrayOfData = changedRange.Value2;
                arrayOfFormula = changedRange.FormulaLocal;  // FormulaLocal is used to retrieve the current culture specific date/decimal format
            }
            else
            {
                if (changedRange.Value2 != null)
                {
                    singleSelectedCellValue = changedRange.Value2.ToString();
                    singleSelectedCellFormula = changedRange.FormulaLocal.ToString();
                }
            }

            // Dropdown lookup lists and the key of every data row are read fresh from the sheet.
            // lstTemporaryKeys is indexed by sheet row minus the first data row.
            List<LookupValues> lstLookupValues = objSSExportSetting.GenerateDDLLookupValues(objWB);
            List<PrimaryKey> lstTemporaryKeys = objSSExportSetting.GetPrimaryKeysFromSpreadsheet(objChangedRange.Worksheet, lstLookupValues);

            // The read-only guard is skipped entirely when GetAllRows is set. Read-only formula
            // columns are collected separately, so the undo scan can skip them and their formulas
            // can be pasted back afterwards.
            List<SSColumnMapping> lstReadOnlyColMapp = objSSExportSetting.lstColumnMapping.FindAll(x => x.IsReadOnly);
            List<int> lstReadOnlyColMappAbsoluteSheetColumnIndex = new List<int>();
            List<int> lstReadOnlyFormulaColMappAbsoluteSheetColumnIndex = new List<int>();

            bool blnUndoReadOnlyChange = false;

            if (!GetAllRows && lstReadOnlyColMapp.Count > 0)
            {
                lstReadOnlyColMappAbsoluteSheetColumnIndex = lstReadOnlyColMapp.Select(x => x.AbsoluteSheetColumnIndex).ToList();
                List<SSColumnMapping> lstReadOnlyFormulaColMap = lstReadOnlyColMapp.FindAll(x => x.IsFormulaColumn);
                if (lstReadOnlyFormulaColMap.Count > 0)
                {
                    lstReadOnlyFormulaColMappAbsoluteSheetColumnIndex = lstReadOnlyFormulaColMap.Select(x => x.AbsoluteSheetColumnIndex).ToList();
                }
                // Any read-only column inside the clamped edited column span marks the edit for
                // undo, whether or not its cells actually changed.
                foreach (int readOnlyColMap in lstReadOnlyColMappAbsoluteSheetColumnIndex)
                {
                    //wait, does user attempt to change a readonly cell/column?
                    if (readOnlyColMap >= changedRangeColTop && readOnlyColMap <= changedRangeColBottom)
                    {
                        blnUndoReadOnlyChange = true;
                    }
                }
            }

            // Sheet columns of every mapping typed as SQL DateTime; the clean-up steps below only
            // ever clear the first of these.
            List<int> lstDateTimeColMappAbsoluteSheetColumnIndex = objSSExportSetting.lstColumnMapping.FindAll(x => x.ExcelDataType == System.Data.SqlDbType.DateTime).Select(x => x.AbsoluteSheetColumnIndex).ToList();

            bool blnUndoPrimaryKeyChange = false;

            #region Test if primary key was changed and if so then revert
            int primaryKeyColMappAbsoluteSheetColumnIndex = -1;
            // With an identity column, an edit whose clamped column span covers it is treated as
            // an attempted key change. Find takes the first identity mapping.
            if (objSSExportSetting.HasIdentityColumn())
            {
                primaryKeyColMappAbsoluteSheetColumnIndex = objSSExportSetting.lstColumnMapping.Find(x => x.MappingType == enumColumnMappingType.IdentityColumn).AbsoluteSheetColumnIndex;

                if (primaryKeyColMappAbsoluteSheetColumnIndex >= changedRangeColTop && primaryKeyColMappAbsoluteSheetColumnIndex <= changedRangeColBottom)
                {
                    blnUndoPrimaryKeyChange = true;
                }
            }

            // Applies the same span test to date/time columns. Because these checks use the
            // clamped columns, edits outside the export area never trigger them.
            bool blnUndoDateTimeChange = false;
            foreach (int dateTimeColMap in lstDateTimeColMappAbsoluteSheetColumnIndex)
            {
                //wait, does user attempt to change a date/time cell/column?
                if (dateTimeColMap >= changedRangeColTop && dateTimeColMap <= changedRangeColBottom)
                {
                    blnUndoDateTimeChange = true;
                }
            }
            #endregion
            // The undo handling walks the clamped rows, but the read-only and identity branches
            // return on the first row. Only the date/time branch can move on to the next row, and
            // only when the edit starts below the pre-existing rows and finds no duplicate key.
            if (blnUndoReadOnlyChange || blnUndoDateTimeChange || blnUndoPrimaryKeyChange)
            {
                //Undo
                for (int absRelRow = 1; absRelRow <= bottom - top + 1; absRelRow++)
                {
                    // Scans the row across the whole export width and sets
                    // blnAtLeastOneReadableColumnChanged when an identity column or a non-formula
                    // read-only column holds a non-empty value. The continue statements skip every
                    // other column.
                    Boolean blnAtLeastOneReadableColumnChanged = false;
                    for (int relColumn = 1; relColumn <= settingsExportColRight - settingsExportColLeft + 1; relColumn++)
                    {
                        if (lstReadOnlyFormulaColMappAbsoluteSheetColumnIndex.Contains(settingsExportColLeft + relColumn - 1))
                        {
                            continue;
                        }
                        SSColumnMapping CM = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == settingsExportColLeft + relColumn - 1);
                        if (CM == null)
                        {
                            continue;
                        }
                        if (CM.MappingType != enumColumnMappingType.IdentityColumn && !CM.IsReadOnly)
                        {
                            continue;
                        }
                        string val = "";
                        if (arrayOfData != null)
                        {
                            // Row and column are 1-based here because arrayOfData comes from a
                            // multi-cell Value2 read.
                            object objValue = arrayOfData.GetValue(absRelRow, relColumn);  //Both 1-based index
                            if (objValue != null)
                            {
                                val = objValue.ToString();
                            }
                            else
                            {
                                val = "";
                            }
                        }
                        else
                        {
                            val = singleSelectedCellValue;
                        }
                        // Stops at the first non-empty identity or read-only cell, since one is
                        // enough to set the flag.
                        if (val.Length > 0)
                        {
                            blnAtLeastOneReadableColumnChanged = true;
                            break;
                        }

                    }

                    if (blnUndoReadOnlyChange)
                    {
                        // Screen updating and events are switched off so that Undo, ClearContents
                        // and the formula paste below raise no Excel change events while the sheet
                        // is repaired. Both are switched back on before this branch returns.
                        Globals.SSAddIn.Application.ScreenUpdating = false;
                        Globals.SSAddIn.Application.EnableEvents = false;
                        string alertString = "";
                        Boolean blnChangeUndone = false;
                        // The edit is undone only when the scanned identity and read-only cells
                        // are all empty, and never when cells were pasted over the right border.
                        // blnChangeUndone records whether Undo was attempted, and that decides the
                        // return value.
                        if (!blnAtLeastOneReadableColumnChanged)
                        {
                            if (!cellsPastedOverRightBorder)
                            {
                                blnChangeUndone = true;
                                try
                                {
                                    Globals.SSAddIn.Application.Undo();
                                }
                                catch
                                {
                                    // A failed Undo is only logged; the clean-up continues.
                                    LogHandler.LogInfoLevelDebug("Failed when attempting to undo while formulas", MethodBase.GetCurrentMethod().Name);
                                }
                            }
                            // After a table resize that was not a paste over its bottom border,
                            // the read-only, identity and first date/time columns are cleared
                            // across the changed rows. Read-only columns are cleared only when
                            // they lie inside the edited span.
                            if (tableIsResized && !pastingOverTableBottomBorder)
                            {
                                foreach (int readOnlyColMappAbsIndex in lstReadOnlyColMappAbsoluteSheetColumnIndex)
                                {
                                    // clear readonly columns that have contents in the current area
                                    if (readOnlyColMappAbsIndex >= changedRangeColTop && readOnlyColMappAbsIndex <= changedRangeColBottom)
                                    {
                                        Microsoft.Office.Interop.Excel.Range tempRange3 = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, readOnlyColMappAbsIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, readOnlyColMappAbsIndex]];
                                        object p3 = tempRange3.ClearContents();
                                        AddinUtilities.FinalReleaseComObject(tempRange3);
                                    }
                                }
                                if (primaryKeyColMappAbsoluteSheetColumnIndex >= 1)
                                {
                                    // clear primary key columns that have contents in the current area
                                    Microsoft.Office.Interop.Excel.Range tempRange3 = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, primaryKeyColMappAbsoluteSheetColumnIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, primaryKeyColMappAbsoluteSheetColumnIndex]];
                                    object p3 = tempRange3.ClearContents();
                                    AddinUtilities.FinalReleaseComObject(tempRange3);
                                }
                                // Only the first date/time column is cleared; with none the index
                                // is -1 and the step is skipped.
                                int dateTimeColMappAbsIndex = lstDateTimeColMappAbsoluteSheetColumnIndex.Count > 0 ? lstDateTimeColMappAbsoluteSheetColumnIndex[0] : -1;
                                if (dateTimeColMappAbsIndex >= 1)
                                {
                                    Microsoft.Office.Interop.Excel.Range tempRange3 = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, dateTimeColMappAbsIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, dateTimeColMappAbsIndex]];
                                    tempRange3.ClearContents();
                                    AddinUtilities.FinalReleaseComObject(tempRange3);
                                }
                            }
                            // The alert is raised only on this path. When identity or read-only
                            // cells held content, nothing is undone and no alert is shown, but
                            // formulas are still restored below.
                            alertString = "Table modification cancelled.";
                        }

                        // restore the formulas of the readonly formula columns
                        foreach (SSColumnMapping readOnlyColMap in lstReadOnlyColMapp)
                        {
                            // Each read-only formula column gets its formula and format pasted
                            // back over the changed rows from one row of the table's data body.
                            // The current selection is captured first and reselected after the
                            // paste.
                            if (readOnlyColMap.IsFormulaColumn)
                            {
                                Microsoft.Office.Interop.Excel.ListObject listObject = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[objSSExportSetting.RefersToFullRange].ListObject;
                                Microsoft.Office.Interop.Excel.Range selectedRange = Globals.SSAddIn.Application.Selection;
                                if (listObject != null)
                                {
                                    // The column's position counted from the export's first
                                    // column, used as the index into the table's ListColumns.
                                    int formulaRelColumn = readOnlyColMap.AbsoluteSheetColumnIndex - settingsExportColLeft + 1;
                                    // The source is normally the first body row. When the edit
                                    // starts at the first data row and ends above excelListBottom,
                                    // those first rows were themselves overwritten, so the row
                                    // just below the edit is used instead: with top 5 and edited
                                    // rows 5..7, sourceRow is 7 - 5 + 1 + 1 = 4.
                                    int sourceRow = 1;
                                    if (top == settingsExportRowTop && changedRangeRowBottom < excelListBottom)
                                    {
                                        // the first rows were changed, so take the formula from the row below the change
                                        sourceRow = changedRangeRowBottom - top + 1 + 1;
                                    }
                                    // Copy puts the source cell on the clipboard. The two
                                    // PasteSpecial calls then apply its formula and its format to
                                    // the column's whole changed span, so relative references
                                    // adjust per row.
                                    listObject.ListColumns[formulaRelColumn].DataBodyRange.Rows[sourceRow].Copy();
                                    Microsoft.Office.Interop.Excel.Range formulaRange = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, readOnlyColMap.AbsoluteSheetColumnIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, readOnlyColMap.AbsoluteSheetColumnIndex]];
                                    object p1 = formulaRange.PasteSpecial(Microsoft.Office.Interop.Excel.XlPasteType.xlPasteFormulas, Microsoft.Office.Interop.Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone);
                                    object p2 = formulaRange.PasteSpecial(Microsoft.Office.Interop.Excel.XlPasteType.xlPasteFormats, Microsoft.Office.Interop.Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone);
                                    AddinUtilities.FinalReleaseComObject(formulaRange);
                                }
                                // Reselects the captured selection and releases both COM
                                // references; this runs even when the range has no table.
                                object objSelect = selectedRange.Select();
                                AddinUtilities.FinalReleaseComObject(listObject);
                                AddinUtilities.FinalReleaseComObject(selectedRange);
                            }
                        }
                        Globals.SSAddIn.Application.ScreenUpdating = true;
                        Globals.SSAddIn.Application.EnableEvents = true;
                        // Assigning false to StatusBar hands the status bar back to Excel's own
                        // text.
                        Globals.SSAddIn.Application.StatusBar = false;

                        // The dialog is throttled through the _lastTimeReadOnlyDialogShown field.
                        // It appears only if more than 500 ms have passed since the last alert,
                        // and gaps under 50 ms are logged. The timestamp is updated even when the
                        // dialog is suppressed, so in a burst of alerts each within 500 ms of the
                        // previous one, at most the first is shown.
                        if (alertString.Length > 0)
                        {
                            DateTime now = DateTime.Now;
                            double timeDifference = (now - _lastTimeReadOnlyDialogShown).TotalMilliseconds;
                            if (timeDifference > 500)
                            {
                                MessageBox.Show(alertString, "Modification not allowed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                if (timeDifference < 50)
                                {
                                    LogHandler.LogInfoLevelDebug("TimeDifference too low: " + timeDifference.ToString(), MethodBase.GetCurrentMethod().Name);
                                }
                            }
                            _lastTimeReadOnlyDialogShown = now;
                        }
                        AddinUtilities.FinalReleaseComObject(changedRange);
                        // Returns true when Undo was attempted and false when the edit was left in
                        // place.
                        if (blnChangeUndone)
                        {
                            return true;
                        }
                        return false;
                    }

                    // For identity column edits, if any identity or read-only cell of the row
                    // holds content, the method returns false with no undo and nothing recorded.
                    // Otherwise the edit is undone, the identity column is cleared after a resize,
                    // and true is returned.
                    if (blnUndoPrimaryKeyChange)
                    {
                        if (blnAtLeastOneReadableColumnChanged)
                        {
                            AddinUtilities.FinalReleaseComObject(changedRange);
                            return false;
                        }
                        // Events are off during Undo and clearing so these repairs raise no change
                        // events; they are switched back on before the message.
                        Globals.SSAddIn.Application.EnableEvents = false;
                        try
                        {
                            Globals.SSAddIn.Application.Undo();
                        }
                        catch
                        {
                            LogHandler.LogInfoLevelDebug("Failed when attempting to undo while formulas", MethodBase.GetCurrentMethod().Name);
                        }

                        if (tableIsResized && !pastingOverTableBottomBorder)
                        {
                            Microsoft.Office.Interop.Excel.Range tempRange3 = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, primaryKeyColMappAbsoluteSheetColumnIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, primaryKeyColMappAbsoluteSheetColumnIndex]];
                            tempRange3.ClearContents();
                            AddinUtilities.FinalReleaseComObject(tempRange3);
                        }
                        Globals.SSAddIn.Application.EnableEvents = true;
                        Globals.SSAddIn.Application.StatusBar = false;

                        AddinUtilities.FinalReleaseComObject(changedRange);
                        MessageBox.Show("The datetime formatting is corrupt. The changes were undone.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return true;
                    }

                    // Key of the current row: with top 7, first data row 5 and absRelRow 2, this
                    // is index 3 of lstTemporaryKeys.
                    PrimaryKey objRowsPK = lstTemporaryKeys[top - settingsExportRowTop + absRelRow - 1];
                    // Date/time edits follow the same pattern. They first check whether the edit
                    // starts inside the rows that existed before the change, then look for a
                    // duplicate key.
                    if (blnUndoDateTimeChange)
                    {
                        if (blnAtLeastOneReadableColumnChanged)
                        {
                            AddinUtilities.FinalReleaseComObject(changedRange);
                            return false;
                        }
                        // The pre-existing rows end at the first data row plus
                        // lstPrimaryKeysBeforeChange.Count plus iNumberOfDeletedRows, minus 1.
                        // With first data row 5, 10 keys and 2 deleted rows, the limit is 16. An
                        // edit starting on row 16 or earlier is undone; one starting on row 17 or
                        // later goes on to the duplicate test.
                        if (changedRangeRowTop <= settingsExportRowTop + objSSExportSetting.lstPrimaryKeysBeforeChange.Count + objSSExportSetting.iNumberOfDeletedRows - 1)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("Failed when attempting to undo while formulas", MethodBase.GetCurrentMethod().Name);
                            }
                            if (tableIsResized && !pastingOverTableBottomBorder)
                            {
                                // Only the first date/time column is cleared. The list is
                                // non-empty here because blnUndoDateTimeChange was set from it.
                                int dateTimeColMappAbsIndex = lstDateTimeColMappAbsoluteSheetColumnIndex[0];
                                Microsoft.Office.Interop.Excel.Range tempRange3 = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, dateTimeColMappAbsIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, dateTimeColMappAbsIndex]];
                                object temp = tempRange3.ClearContents();
                                AddinUtilities.FinalReleaseComObject(tempRange3);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.StatusBar = false;
                            AddinUtilities.FinalReleaseComObject(changedRange);
                            MessageBox.Show("The date formatting is corrupt. The changes were undone.",
                                "Note", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return true;
                        }

                        // Collects every row whose key values, compared element by element through
                        // V, equal this row's. The row itself is always among them, so a count
                        // above one means another row shares the key.
                        List<PrimaryKey> lstSameKeys = lstTemporaryKeys.FindAll(x => x.PrimaryKeyValue.Select(v => v.V).SequenceEqual(objRowsPK.PrimaryKeyValue.Select(v => v.V)));
                        if (lstSameKeys.Count > 1)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("Failed when attempting to undo after duplicate key", MethodBase.GetCurrentMethod().Name);
                            }
                            if (tableIsResized && !pastingOverTableBottomBorder)
                            {
                                int dateTimeColMappAbsIndex = lstDateTimeColMappAbsoluteSheetColumnIndex[0];
                                Microsoft.Office.Interop.Excel.Range tempRange3 = Globals.SSAddIn.Application.Worksheets[worksheetName].Range[Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[top, dateTimeColMappAbsIndex], Globals.SSAddIn.Application.Worksheets[worksheetName].Cells[bottom, dateTimeColMappAbsIndex]];
                                object temp = tempRange3.ClearContents();
                                AddinUtilities.FinalReleaseComObject(tempRange3);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.StatusBar = false;
                            // The message lists at most 10 TemporaryRowIndex values and ends with
                            // "..." when more rows share the key; 12 matches show 10 numbers
                            // followed by "...".
                            string strRows = string.Join<int>(", ", lstSameKeys.Select(x => x.TemporaryRowIndex).ToList().Take(10));
                            MessageBox.Show(string.Concat("The key value must be unique. The changes were undone.", Environment.NewLine, Environment.NewLine, "Rows with the same key value: ", strRows, lstSameKeys.Count > 10 ? "..." : "."),
                                "Duplicate key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            AddinUtilities.FinalReleaseComObject(changedRange);
                            return true;
                        }
                    }
                }
            }

            // Past the undo checks, the edit is validated cell by cell before anything is
            // recorded.
            Globals.SSAddIn.Application.StatusBar = "Checking integrity...";

            // Validation reads only the clamped edited columns, not the full export width, so
            // these arrays are indexed by column position within the edit.
            Array arrayOfChangedData = null;
            Array arrayOfChangedFormula = null;
            string singleChangedCellValue = "";
            string singleChangedCellFormula = "";
            Microsoft.Office.Interop.Excel.Range changedColumnsRange = (objChangedRange.Worksheet).Range[
              objChangedRange.Worksheet.Cells[top, changedRangeColTop],
              objChangedRange.Worksheet.Cells[bottom, changedRangeColBottom]];
            // Follows the same single-cell rule as changedRange, except that the strings start
            // empty rather than null and stay empty when the cell is empty.
            if (changedColumnsRange.Cells.Count > 1)
            {
                arrayOfChangedData = changedColumnsRange.Value2;
                arrayOfChangedFormula = changedColumnsRange.FormulaLocal;
            }
            else
            {
                if (changedColumnsRange.Value2 != null)
                {
                    singleChangedCellValue = changedColumnsRange.Value2.ToString();
                    singleChangedCellFormula = changedColumnsRange.FormulaLocal.ToString();
                }
            }

            for (int row = 1; row <= bottom - top + 1; row++)
            {
                // row and col are 1-based within the clamped edit, and
                // changedColumnAbsoluteSheetIndex turns col back into a sheet column: an edit
                // starting at column 3 with col 2 gives column 4.
                int rowChangedRange = top + row - 1;

                for (int col = 1; col <= relChangedColEnd + 1; col++)
                {
                    int changedColumnAbsoluteSheetIndex = changedRangeColTop + col - 1;
                    string strValue = "";
                    string strFormula = "";

                    if (arrayOfChangedData != null)
                    {
                        //a 2d array beginning with 1
                        object objValue = arrayOfChangedData.GetValue(row, col);
                        if (objValue != null)
                        {
                            strValue = objValue.ToString();
                        }
                        else
                        {
                            strValue = "";
                        }

                        object objFormulaValue = arrayOfChangedFormula.GetValue(row, col);
                        if (objFormulaValue != null)
                        {
                            strFormula = objFormulaValue.ToString();
                        }
                        else
                        {
                            strFormula = "";
                        }
                    }
                    else
                    {
                        strValue = singleChangedCellValue;
                        strFormula = singleChangedCellFormula;
                    }

                    //Special handling of foreign key
                    string alertString2 = "";
                    // Finds the mapping for the sheet column. When the export has pivoted columns,
                    // every column of the pivoted block shares the first pivoted column's mapping:
                    // with the first at column 8 and 3 pivoted columns, columns 8..10 all use
                    // column 8's mapping.
                    SSColumnMapping objColMap;
                    if (objSSExportSetting.HasPivotedColumns() == false)
                    {
                        objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == changedColumnAbsoluteSheetIndex);
                    }
                    else
                    {
                        int firstPivotedColumnAbsoluteSheetIndex = objSSExportSetting.lstColumnMapping.Find(x => x.IsPivotedColumn).AbsoluteSheetColumnIndex;
                        int pivotedColumnAbsoluteSheetIndexTwo = firstPivotedColumnAbsoluteSheetIndex + objSSExportSetting.lstPivotedColumns.Count - 1;

                        if (changedColumnAbsoluteSheetIndex >= firstPivotedColumnAbsoluteSheetIndex && changedColumnAbsoluteSheetIndex <= pivotedColumnAbsoluteSheetIndexTwo)
                        {
                            objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == firstPivotedColumnAbsoluteSheetIndex);
                        }
                        else
                        {
                            objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == changedColumnAbsoluteSheetIndex);
                        }
                    }

                    if (objColMap != null)
                    {
                        if (objColMap.MappingType == enumColumnMappingType.ForeignKey)
                        {
                            // Foreign-key columns get a datatype check only when no integrity
                            // check has its first relation on this column. Columns that have such
                            // a check are not checked here.
                            if (objSSExportSetting.lstIntegrityCheck.Find(x => x.lstRelations[0].AbsoluteSheetColumnIndex == changedColumnAbsoluteSheetIndex) == null)
                            {
                                // ValidateValueDatatype fills alertString2 with the reason on
                                // failure. The user is then told, the edit is undone, and the
                                // offending cell is activated and selected. The method returns
                                // true with nothing recorded.
                                if (DataValidation.ValidateValueDatatype(objColMap, strValue, strFormula, ref alertString2, objPersistedDocSettings) == false)
                                {
                                    Globals.SSAddIn.Application.EnableEvents = true;
                                    // loc is the A1 address built from the column letters and the
                                    // sheet row; column 4 and row 7 give D7.
                                    String loc = ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(changedColumnAbsoluteSheetIndex) + (rowChangedRange).ToString();
                                    String val = strValue;
                                    // Values over 30 characters are cut to their first 21
                                    // characters plus "...", since 25 - 5 + 1 is 21.
                                    if (val.Length > 30) { val = val.Substring(0, 25 - 5 + 1) + "..."; }
                                    MessageBox.Show("The value " + val + " in cell " + loc + " is not valid. Cause was: " + alertString2, "Datatype mismatch", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    try
                                    {
                                        Globals.SSAddIn.Application.Undo();
                                    }
                                    catch
                                    {
                                        LogHandler.LogInfoLevelDebug("Failed when attempting to undo after ForeignValueFailed", MethodBase.GetCurrentMethod().Name);
                                    }
                                    ((Microsoft.Office.Interop.Excel._Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Activate();
                                    ((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Range[loc].Select();
                                    Globals.SSAddIn.Application.EnableEvents = true;
                                    Globals.SSAddIn.Application.StatusBar = false;

                                    AddinUtilities.FinalReleaseComObject(changedColumnsRange);
                                    AddinUtilities.FinalReleaseComObject(changedRange);
                                    return true;
                                }
                            }
                        }
                    }

                    // In dropdown columns the edited text must exactly equal one of the lookup
                    // texts. Otherwise the edit is undone, the cell is selected and true is
                    // returned. The cell address is built from the lookup's AbsoluteColumnIndex.
                    LookupValues lookupValue = lstLookupValues.Find(x => x.AbsoluteWorksheetColumnIndex == changedColumnAbsoluteSheetIndex);
                    if (lookupValue != null)
                    {
                        if (lookupValue.lstTexts.FindIndex(x => x == strValue) == -1)
                        {
                            String strLocation = ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(lookupValue.AbsoluteColumnIndex) + (rowChangedRange).ToString();
                            MessageBox.Show("A wrong value was inserted in cell " + strLocation + ". Ensure that input value is one of the list items from the dropdownlist in the destination table.", "Datatype mismatch", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            Globals.SSAddIn.Application.EnableEvents = true;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("Failed when attempting to undo after PasteFailed", MethodBase.GetCurrentMethod().Name);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.StatusBar = false;

                            ((Microsoft.Office.Interop.Excel._Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Activate();
                            object objR = ((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Range[strLocation].Select();

                            AddinUtilities.FinalReleaseComObject(changedColumnsRange);
                            AddinUtilities.FinalReleaseComObject(changedRange);
                            return true;
                        }
                    }
                }
            }
            // Sheet column of the first modified-time mapping found, or -1 when there is none.
            int iModifiedTimeAbsColIndex = -1;
            SSColumnMapping cmModifiedColAbs;
            cmModifiedColAbs = objSSExportSetting.lstColumnMapping.Find(x => x.MappingType == enumColumnMappingType.ModifiedTimeColumn);

            if (cmModifiedColAbs != null)
            {
                iModifiedTimeAbsColIndex = cmModifiedColAbs.AbsoluteSheetColumnIndex;
            }

            // Ascending positions, within the export area, of every formula column. Values read at
            // these positions get their decimal separator normalised below.
            List<int> lstRelCol = (objSSExportSetting.lstColumnMapping.FindAll(x => x.IsFormulaColumn).Select(x => objSSExportSetting.GetRelativeSheetColumnIndex(x.AbsoluteSheetColumnIndex))).OrderBy(x => x).ToList();

            //loop through every row within changed page range
            for (int row = 1; row <= bottom - top + 1; row++)
            {
                // The row's current key and its counterpart from before the change, matched by
                // TemporaryRowIndex. Rows without a counterpart are not recorded in this pass.
                BrivaRel.GarvaNor.PrimaryKey objChangedRowsPK = lstTemporaryKeys[top - settingsExportRowTop + row - 1];

                BrivaRel.GarvaNor.PrimaryKey temporaryKey = objSSExportSetting.lstPrimaryKeysBeforeChange.Find(x => x.TemporaryRowIndex == objChangedRowsPK.TemporaryRowIndex);

                if (temporaryKey != null)
                {
                    // With an identity column, a row whose pre-change key value is empty is
                    // skipped and gets no DCR.
                    if (objSSExportSetting.HasIdentityColumn() && temporaryKey.PrimaryKeyValue[0].V == "")
                    {
                        continue;
                    }

                    //Gets the changed row registered earlier for this row
                    BrivaRel.GarvaNor.DCR objExistingDCR = objSSExportSetting.lstChangedRows.Find(x => x.K.TemporaryRowIndex == objChangedRowsPK.TemporaryRowIndex); //Changed rows

                    //add new rows to DCR (if this is first cell that changed in this row
                    if (objExistingDCR == null)
                    {
                        // A new entry takes the row's current key and has M set to true.
                        objExistingDCR = new BrivaRel.GarvaNor.DCR();
                        objSSExportSetting.lstChangedRows.Add(objExistingDCR);
                        objExistingDCR.K = objChangedRowsPK;
                        objExistingDCR.M = true;
                    }
                    else
                    {
                        // With UpdateAllColumns every column is rebuilt, so earlier C entries are
                        // dropped first. Otherwise they are kept and updated in place.
                        if (objSSExportSetting.UpdateAllColumns)
                        {
                            objExistingDCR.C.Clear();
                        }
                    }

                    //Loop through every column of DCR object
                    foreach (int col in changedColumnsAbsRange)
                    {
                        string strValue = "";
                        string strFormula = "";
                        if (arrayOfData != null)
                        {
                            //This must be a 1-based loop also zero-based program will fail
                            object objValue = arrayOfData.GetValue(row, col);
                            if (objValue != null)
                            {
                                strValue = objValue.ToString();
                            }
                            else
                            {
                                strValue = "";
                            }
                        }
                        else
                        {
                            // For a single-cell area the scalar strings read earlier are used;
                            // they are null when the cell was empty.
                            strValue = singleSelectedCellValue;
                        }
                        if (arrayOfFormula != null)
                        {
                            object objFormula = arrayOfFormula.GetValue(row, col);
                            if (objFormula != null)
                            {
                                strFormula = objFormula.ToString();
                            }
                            else
                            {
                                strFormula = "";
                            }
                        }
                        else
                        {
                            strFormula = singleSelectedCellFormula;
                        }

                        // Dropdown columns store the value paired with the displayed text at the
                        // same index: text found at index 2 of lstTexts stores lstValues[2].
                        LookupValues objLookup = lstLookupValues.Find(x => x.AbsoluteWorksheetColumnIndex == settingsExportColLeft + col - 1);
                        if (objLookup != null)
                        {
                            int indexResult = objLookup.lstTexts.FindIndex(x => x == strValue);
                            if (indexResult >= 0)
                            {
                                strValue = objLookup.lstValues[indexResult];
                            }
                            else
                            {
                                // An unmatched text stops recording with a warning naming the
                                // column of the foreign key whose first relation lies on the
                                // lookup's AbsoluteColumnIndex. No undo is done here, and entries
                                // already written for earlier rows and columns stay in
                                // lstChangedRows.
                                SSForeignKey objFK = objSSExportSetting.lstIntegrityCheck.Find(x => x.lstRelations[0].AbsoluteSheetColumnIndex == objLookup.AbsoluteColumnIndex);
                                String strMessage = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == objFK.lstRelations[0].AbsoluteSheetColumnIndex).SpreadsheetColumnName;
                                AddinUtilities.ShowWarningMsg("A wrong value was inserted in this cell. Ensure that input value is one of the list items from the dropdownlist in column " + strMessage + "."
                                    + Environment.NewLine + Environment.NewLine + Environment.NewLine + "You should type an initial value for " + strMessage + " and once valued is accepted then you can conduct changes in current column.");

                                AddinUtilities.FinalReleaseComObject(changedColumnsRange);
                                AddinUtilities.FinalReleaseComObject(changedRange);
                                return true;
                            }
                        }

                        //turn ',' into '.' for decimal numbers etc
                        if (lstRelCol.Contains(col))
                        {
                            strValue = strValue.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
                        }

                        // C entries are keyed by sheet column number I, so each column is stored
                        // once per row and a later edit overwrites its V and F.
                        BrivaRel.GarvaNor.C objC = objExistingDCR.C.Find(x => x.I == settingsExportColLeft + col - 1);

                        if (objC == null)
                        {

                            objC = new BrivaRel.GarvaNor.C();
                            objExistingDCR.C.Add(objC);
                            objC.I = settingsExportColLeft + col - 1; //Changed cell
                            objC.V = strValue;
                            objC.F = strFormula;
                        }
                        else
                        {
                            //the element already exists? Then I just update the string value
                            objC.V = strValue;
                            objC.F = strFormula;
                        }
                    }
                    // Adds to UCI the sheet columns of this edit that it does not already hold;
                    // Except also drops duplicates, so this call never adds a column twice.
                    objExistingDCR.UCI.AddRange(changedColumnsRelRange.Except(objExistingDCR.UCI));

                    //Always fetch the modified time
                    if (iModifiedTimeAbsColIndex > 0)
                    {
                        if (objExistingDCR.C.Find(x => x.I == iModifiedTimeAbsColIndex) == null)
                        {
                            string strValue = "";

                            object objValue = arrayOfData.GetValue(row, iModifiedTimeAbsColIndex - settingsExportColLeft + 1);
                            if (objValue != null)
                            {
                                strValue = objValue.ToString();
                            }

                            //turn ',' into '.' for decimal numbers etc
                            decimal dec;
                            // Only text that parses as a decimal in the current culture has its
                            // separator replaced; where ',' is the separator, "45123,25" becomes
                            // "45123.25".
                            if (decimal.TryParse(strValue, out dec))
                            {
                                strValue = strValue.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
                            }

                            BrivaRel.GarvaNor.C objC = new BrivaRel.GarvaNor.C();
                            objC.I = iModifiedTimeAbsColIndex; //Changed cell
                            objC.V = strValue;
                            objExistingDCR.C.Add(objC);
                        }
                    }
                    // Each recorded row marks the export as having unsaved changes and reports a
                    // usage step.
                    objSSExportSetting.ExportHasUnsavedDBChanges = true;
                    UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ValueChanged, "");

                    // The intro dialog appears once: after it is shown in interactive mode, the
                    // flag is saved to the settings file, so later edits skip it.
                    if (Globals.SSAddIn.objPersistedApplicationSettings.IntroValueChangedShown == false)
                    {
                        if (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.Interactive)
                        {
                            dlgIntro5SaveAndRefresh dlgTemp = new dlgIntro5SaveAndRefresh();
                            System.Windows.Forms.NativeWindow nw = ExcelWorkbookUtilities.GetExcelWindow();
                            dlgTemp.ShowDialog(nw);

                            // Detaches the NativeWindow from Excel's window handle after the modal
                            // dialog closes.
                            nw.ReleaseHandle();
                            Globals.SSAddIn.objPersistedApplicationSettings.IntroValueChangedShown = true;
                            Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                        }
                    }
                }
            }
            // Normal completion releases the two ranges read here and returns true, even when no
            // row qualified for recording.
            AddinUtilities.FinalReleaseComObject(changedColumnsRange);
            AddinUtilities.FinalReleaseComObject(changedRange);
            return true;
        }

    }
}
