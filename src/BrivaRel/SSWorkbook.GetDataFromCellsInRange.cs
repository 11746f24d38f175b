/*
 * Reacts to an edited Excel range by checking it against one export table, rejecting edits that
 * break the table's rules and recording the accepted values as pending row changes. The range is
 * clipped to the table's columns and data rows, and the method returns false at once if it does
 * not overlap the table. Edits reaching read-only, identity or key columns may be undone with
 * Undo, may have columns cleared or formulas pasted back, and may end with a message. Changed
 * cells then pass datatype and drop-down checks. Rows that existed before the edit are written
 * into objSSExportSetting.lstChangedRows as DCR entries holding C values. Excel's ScreenUpdating,
 * EnableEvents and StatusBar are switched off and back on around these steps.
 */
namespace BrivaRel
{
    using Microsoft.Office.Interop.Excel;
    using BrivaRel.GarvaNor;
    using BrivaRel.GarvaNor.Data;
    using BrivaRel.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// Returns false when the edit misses the table or a check rejects it, and true after
        /// recording or after some guarded edits. GetAllRows stretches the row range to the table's
        /// last row and skips the first read-only scan. tableIsResized with
        /// !pastingOverTableBottomBorder adds column clearing after an undo.
        /// cellsPastedOverRightBorder suppresses the read-only undo. cellValueWithLockColumn lists
        /// extra locked columns by 1-based table position, as "2,5", "2-4" or "3".
        /// nullValueIdentifier turns on the HashNotAvailable formula handling.
        /// </summary>
        public bool GetDataFromCellsInRange(Range objChangedRange, SSExportSetting objSSExportSetting, bool GetAllRows, bool tableIsResized, bool pastingOverTableBottomBorder, bool cellsPastedOverRightBorder, string cellValueWithLockColumn, string nullValueIdentifier)
        {
            int changedFirstRow = objChangedRange.Row;
            // A range starting at row 5 with 3 rows gives a last row of 5 + 3 - 1 = 7. The column
            // bounds below use the same arithmetic.
            int changedLastRow = (objChangedRange.Row + objChangedRange.Rows.Count) - 1;
            int firstColumn = objChangedRange.Column;
            int lastColumn = (objChangedRange.Column + objChangedRange.Columns.Count) - 1;
            // Table bounds come from the export setting in absolute sheet coordinates. The first
            // row leaves out the header, so every row index later counts from the first data row.
            int tableFirstRow = objSSExportSetting.GetFirstAbsoluteRow_ExclHeader(objChangedRange.Worksheet);
            int tableLastRow = objSSExportSetting.GetLastAbsoluteRow(objChangedRange.Worksheet);
            int iRangeFirstAbsColumn = objSSExportSetting.GetFirstAbsoluteColumn(objChangedRange.Worksheet);
            int tableLastColumn = objSSExportSetting.GetLastAbsoluteColumn(objChangedRange.Worksheet);
            // The changed columns are clipped to the table's width. For example, with a table in
            // columns 2..6 and an edit in columns 1..4, firstColumn becomes 2 and lastColumn stays
            // 4.
            if (firstColumn < iRangeFirstAbsColumn)
            {
                firstColumn = iRangeFirstAbsColumn;
            }
            if (lastColumn > tableLastColumn)
            {
                lastColumn = tableLastColumn;
            }
            string name = objChangedRange.Worksheet.Name;
            // Fallback used only when the table range has no ListObject. It matters only in the
            // formula-restore step, where it is compared with changedLastRow.
            int listObjectLastRow = 0x16cf;
            if (objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange, Type.Missing].ListObject != null)
            {
                // The ListObject's top row (the header) plus its data row count gives the last
                // data row. For example, a header at row 4 with 10 rows gives 14.
                listObjectLastRow = objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange, Type.Missing].ListObject.Range.Row + objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange, Type.Missing].ListObject.ListRows.Count;
            }
            // Both spans are zero-based differences, so the number of columns is span + 1.
            int columnSpan = lastColumn - firstColumn;
            int tableColumnSpan = tableLastColumn - iRangeFirstAbsColumn;
            if (GetAllRows)
            {
                changedLastRow = tableLastRow;
            }
            int relFirstColumn = 0;
            int relLastColumn = 0;
            List<int> relativeColumns = new List<int>();
            List<int> absoluteColumns = new List<int>();
            // Relative columns are 1-based positions counted from the table's first column; this
            // is how tableValues is indexed. With the table starting at column 2 and an edit in
            // columns 3..4, relFirstColumn = 3 - 2 + 1 = 2 and relLastColumn = 2 + 1 = 3.
            // UpdateAllColumns takes every table column, 1..tableColumnSpan + 1.
            if (objSSExportSetting.UpdateAllColumns)
            {
                relFirstColumn = 1;
                relLastColumn = tableColumnSpan + 1;
            }
            else
            {
                relFirstColumn = firstColumn - iRangeFirstAbsColumn + 1;
                relLastColumn = relFirstColumn + columnSpan;
            }
            // relativeColumns and absoluteColumns start as parallel lists over the same columns.
            // absoluteColumns later fills each DCR's UCI list.
            for (int i = relFirstColumn; i <= relLastColumn; i++)
            {
                relativeColumns.Add(i);
                absoluteColumns.Add((iRangeFirstAbsColumn + i) - 1);
            }
            // Visible pivot-value columns are added to relativeColumns only, so their values are
            // recorded while UCI stays limited to the edited span. If a pivoted column already
            // lies in the span it appears twice, and the later C lookup by column index updates
            // the same entry.
            if (objSSExportSetting.HasPivotedColumns())
            {
                List<SSColumnMapping> lstPivotedMappings = objSSExportSetting.lstColumnMapping.FindAll(delegate (SSColumnMapping x) {
                    if (x.DatabaseColumnName == objSSExportSetting.PivotValueColumn)
                    {
                        return x.IsVisible;
                    }
                    return false;
                });
                if (lstPivotedMappings != null)
                {
                    foreach (int pivotedColumnIndex in (from x in lstPivotedMappings select x.AbsoluteSheetColumnIndex).ToList<int>())
                    {
                        relativeColumns.Add((pivotedColumnIndex - iRangeFirstAbsColumn) + 1);
                    }
                }
            }
            bool rowsIntersect = false;
            // The edit touches the table rows if it lies inside them, starts above and reaches the
            // first data row, or starts at or above the last row and ends below the first. With
            // table rows 5..20, an edit of rows 3..4 fails all three tests, while 18..25 passes
            // the third.
            if (changedFirstRow >= tableFirstRow && changedLastRow <= tableLastRow)
            {
                rowsIntersect = true;
            }
            if (changedFirstRow < tableFirstRow && changedLastRow >= tableFirstRow)
            {
                rowsIntersect = true;
            }
            if (changedFirstRow <= tableLastRow && changedLastRow > tableFirstRow)
            {
                rowsIntersect = true;
            }
            bool columnsIntersect = false;
            // Application.Intersect returns null when the entire columns of the edit share no cell
            // with the table's full range.
            if (objWB.Application.Intersect(objChangedRange.Columns.EntireColumn, objChangedRange.Worksheet.Range[objSSExportSetting.RefersToFullRange, Type.Missing]) != null)
            {
                columnsIntersect = true;
            }
            if (!(rowsIntersect & columnsIntersect))
            {
                return false;
            }
            // Rows are clamped to the table's data rows. Everything read later covers
            // firstDataRow..lastDataRow, not the raw edited rows.
            int firstDataRow = (objChangedRange.Row < tableFirstRow) ? tableFirstRow : objChangedRange.Row;
            int lastDataRow = (changedLastRow > tableLastRow) ? tableLastRow : changedLastRow;
            // This range spans the full table width for the clamped rows. Its Value2 array is
            // 1-based: index [row offset from firstDataRow, column offset from the table's first
            // column].
            Range tableRowsRange = objChangedRange.Worksheet.Range[objChangedRange.Worksheet.Cells[firstDataRow, iRangeFirstAbsColumn], objChangedRange.Worksheet.Cells[lastDataRow, tableLastColumn]];
            Array tableValues = null;
            Array tableFormulas = null;
            string singleValue = null;
            // For a single cell, Value2 is a scalar rather than an array. In that case singleValue
            // holds its text and stays null when the cell is empty.
            if (tableRowsRange.Cells.Count > 1)
            {
                tableValues = (Array)tableRowsRange.Value2;
            }
            else if (tableRowsRange.Value2 != null)
            {
                singleValue = tableRowsRange.Value2.ToString();
            }
            List<LookupValues> lstLookupValues = objSSExportSetting.GenerateDDLLookupValues(objWB);
            // This list is indexed by sheet row minus tableFirstRow, so position 0 belongs to the
            // first data row.
            List<PrimaryKey> lstPrimaryKeys = objSSExportSetting.GetPrimaryKeysFromSpreadsheet(objChangedRange.Worksheet, lstLookupValues, nullValueIdentifier);
            List<SSColumnMapping> lstReadOnlyColumns = objSSExportSetting.lstColumnMapping.FindAll(x => x.IsReadOnly);
            List<int> lockedColumns = new List<int>();
            List<int> guidColumns = new List<int>();
            bool readOnlyColumnChanged = false;
            // Only in this branch is a read-only column inside the clipped span enough to set
            // readOnlyColumnChanged. Read-only columns named SSConstants.CIGUID are also collected
            // here so the scan below skips them.
            if (!GetAllRows && (lstReadOnlyColumns.Count > 0))
            {
                lockedColumns = (from x in lstReadOnlyColumns select x.AbsoluteSheetColumnIndex).ToList<int>();
                List<SSColumnMapping> lstGuidMappings = lstReadOnlyColumns.FindAll(x => x.SpreadsheetColumnName.Equals(SSConstants.CIGUID));
                if (lstGuidMappings.Count > 0)
                {
                    guidColumns = (from x in lstGuidMappings select x.AbsoluteSheetColumnIndex).ToList<int>();
                }
                foreach (int lockedColumn in lockedColumns)
                {
                    if ((lockedColumn >= firstColumn) && (lockedColumn <= lastColumn))
                    {
                        readOnlyColumnChanged = true;
                    }
                }
            }
            // lockedColumns is rebuilt outside the branch, so the clearing step sees every
            // read-only column even when GetAllRows skipped the block above.
            lockedColumns = (from x in lstReadOnlyColumns select x.AbsoluteSheetColumnIndex).ToList<int>();
            // Extra locked columns are parsed from the string. int.Parse throws on a non-numeric
            // part, and that exception leaves this method. A string with both a comma and a dash
            // goes to the comma branch.
            if (!string.IsNullOrWhiteSpace(cellValueWithLockColumn))
            {
                List<int> lockColumnList = new List<int>();
                if (cellValueWithLockColumn.Contains(","))
                {
                    lockColumnList = cellValueWithLockColumn.Split(new char[] { ',' }).Select(int.Parse).ToList<int>();
                }
                else if (cellValueWithLockColumn.Contains("-"))
                {
                    List<int> lockColumnBounds = cellValueWithLockColumn.Split(new char[] { '-' }).Select(int.Parse).ToList<int>();
                    // A range string is expanded inclusively: "2-4" gives Enumerable.Range(2, 3),
                    // which is 2, 3, 4.
                    lockColumnList = Enumerable.Range(lockColumnBounds[0], (lockColumnBounds[1] - lockColumnBounds[0]) + 1).ToList<int>();
                }
                else
                {
                    lockColumnList.Add(int.Parse(cellValueWithLockColumn));
                }
                // Relative positions become absolute with first + x - 1, and Union drops
                // duplicates. With the table starting at column 3, "2-4" adds columns 4, 5 and 6.
                lockedColumns = lockedColumns.Union(lockColumnList.Select(x => (iRangeFirstAbsColumn + x) - 1)).ToList<int>();
                foreach (int lockColumn in lockColumnList)
                {
                    int absoluteLockColumn;
                    // Both branches give lockColumn + iRangeFirstAbsColumn - 1, because with a
                    // first column of 1 that sum equals lockColumn.
                    if (iRangeFirstAbsColumn > 1)
                    {
                        absoluteLockColumn = lockColumn + (iRangeFirstAbsColumn - 1);
                    }
                    else
                    {
                        absoluteLockColumn = lockColumn;
                    }
                    if ((absoluteLockColumn >= firstColumn) && (absoluteLockColumn <= lastColumn))
                    {
                        readOnlyColumnChanged = true;
                    }
                }
            }
            // Holds the sheet columns of identity column mappings. When the identity column is edited,
            // keyColumnChanged is also set, and the identity branch below handles it first.
            List<int> keyColumns = (from x in objSSExportSetting.lstColumnMapping.FindAll(x => x.DatabaseColumnName == objSSExportSetting.IdentityColumn) select x.AbsoluteSheetColumnIndex).ToList<int>();
            bool identityColumnChanged = false;
            // identityColumnIndex stays 0 when there is no identity column. The clearing steps
            // skip 0 through their >= 1 test.
            int identityColumnIndex = 0;
            if (objSSExportSetting.HasIdentityColumn())
            {
                identityColumnIndex = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objSSExportSetting.IdentityColumn).AbsoluteSheetColumnIndex;
                if (identityColumnIndex >= firstColumn && identityColumnIndex <= lastColumn)
                {
                    identityColumnChanged = true;
                }
            }
            bool keyColumnChanged = false;
            foreach (int keyColumn in keyColumns)
            {
                if ((keyColumn >= firstColumn) && (keyColumn <= lastColumn))
                {
                    keyColumnChanged = true;
                }
            }
            // Guard block: for each data row it first looks for a non-empty read-only or
            // unused-column value, then applies one of the branches. The read-only and identity
            // branches return during the first row, so only the key-column checks run over several
            // rows.
            if (readOnlyColumnChanged | keyColumnChanged | identityColumnChanged)
            {
                for (int j = 1; j <= (lastDataRow - firstDataRow) + 1; j++)
                {
                    bool readOnlyValueFound = false;
                    // k walks every table column by relative position, so tableValues.GetValue(j,
                    // k) reads the cell of data row j in that column.
                    for (int k = 1; k <= (tableLastColumn - iRangeFirstAbsColumn) + 1; k++)
                    {
                        if (!guidColumns.Contains(iRangeFirstAbsColumn + k - 1))
                        {
                            SSColumnMapping objColMap;
                            int iChangedColumnAbsoluteSheetIndex = iRangeFirstAbsColumn + k - 1;
                            // With pivoted columns, every sheet column inside the pivot block uses
                            // the mapping of its first column. For example, with the block
                            // starting at 6 and 3 pivoted columns, columns 6..8 resolve to the
                            // mapping at 6.
                            if (!objSSExportSetting.HasPivotedColumns())
                            {
                                objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == iChangedColumnAbsoluteSheetIndex);
                            }
                            else
                            {
                                int firstPivotedColumnAbsoluteSheetIndex = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objSSExportSetting.PivotValueColumn).AbsoluteSheetColumnIndex;
                                int lastPivotedColumnAbsoluteSheetIndex = (firstPivotedColumnAbsoluteSheetIndex + objSSExportSetting.lstPivotedColumns.Count) - 1;
                                if ((iChangedColumnAbsoluteSheetIndex >= firstPivotedColumnAbsoluteSheetIndex) && (iChangedColumnAbsoluteSheetIndex <= lastPivotedColumnAbsoluteSheetIndex))
                                {
                                    objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == firstPivotedColumnAbsoluteSheetIndex);
                                }
                                else
                                {
                                    objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == iChangedColumnAbsoluteSheetIndex);
                                }
                            }
                            if (objColMap != null)
                            {
                                if ((objColMap.MappingType == MappingTypes.UnusedDBColumn) || objColMap.IsReadOnly)
                                {
                                    string strValue = "";
                                    if (tableValues != null)
                                    {
                                        object objCellValue = tableValues.GetValue(j, k);
                                        if (objCellValue != null)
                                        {
                                            strValue = objCellValue.ToString();
                                        }
                                        else
                                        {
                                            strValue = "";
                                        }
                                    }
                                    else
                                    {
                                        strValue = singleValue;
                                    }
                                    // The first non-empty read-only or UnusedDBColumn value in the
                                    // row ends the column scan for that row.
                                    if (strValue.Length > 0)
                                    {
                                        readOnlyValueFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (readOnlyColumnChanged)
                    {
                        // Turning EnableEvents off stops Excel from raising events for the Undo,
                        // clears and pastes below. ScreenUpdating is off so the restore is not
                        // drawn step by step.
                        Globals.SSAddIn.Application.ScreenUpdating = false;
                        Globals.SSAddIn.Application.EnableEvents = false;
                        string text3 = "";
                        bool changeUndone = false;
                        // An edit that reaches a read-only column is undone, whatever read-only
                        // values its row holds (the new value itself is one of them).
                        {
                            if (!cellsPastedOverRightBorder)
                            {
                                // changeUndone is set before the try, so a failed Undo is only
                                // logged and still makes the method return true.
                                changeUndone = true;
                                try
                                {
                                    Globals.SSAddIn.Application.Undo();
                                }
                                catch
                                {
                                    LogHandler.LogInfoLevelDebug("Undo failed", MethodBase.GetCurrentMethod().Name);
                                }
                            }
                            // When the table was resized and the paste stayed above its bottom
                            // border, cells in the clamped data rows are cleared. Locked columns
                            // are cleared only inside the edited span; the identity column and the
                            // first key column are cleared whatever the span.
                            if (tableIsResized && !pastingOverTableBottomBorder)
                            {
                                foreach (int lockedColumn in lockedColumns)
                                {
                                    if ((lockedColumn >= firstColumn) && (lockedColumn <= lastColumn))
                                    {
                                        Range clearRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, lockedColumn], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, lockedColumn]];
                                        clearRange.ClearContents();
                                        AddinUtilities.FinalReleaseComObject(clearRange);
                                    }
                                }
                                if (identityColumnIndex >= 1)
                                {
                                    Range clearRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, identityColumnIndex], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, identityColumnIndex]];
                                    clearRange.ClearContents();
                                    AddinUtilities.FinalReleaseComObject(clearRange);
                                }
                                int keyColumnIndex = keyColumns.Count > 0 ? keyColumns[0] : 0;
                                if (keyColumnIndex >= 1)
                                {
                                    Range clearRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, keyColumnIndex], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, keyColumnIndex]];
                                    clearRange.ClearContents();
                                    AddinUtilities.FinalReleaseComObject(clearRange);
                                }
                            }
                            text3 = "";
                        }

                        // Restore formulas in read-only formula columns
                        foreach (SSColumnMapping objColMap in lstReadOnlyColumns)
                        {
                            if (objColMap.IsFormulaColumn)
                            {
                                ListObject objListObject = Globals.SSAddIn.Application.Worksheets[name].Range[objSSExportSetting.RefersToFullRange].ListObject;
                                Range objSelection = (Range)Globals.SSAddIn.Application.Selection;
                                if (objListObject != null)
                                {
                                    // The mapping's absolute column is turned into a 1-based table
                                    // position, used as the ListColumns index.
                                    int listColumnIndex = (objColMap.AbsoluteSheetColumnIndex - iRangeFirstAbsColumn) + 1;
                                    int sourceRowIndex = 1;
                                    // Row 1 of the data body is the copy source, unless the edit
                                    // starts at the first data row and ends before the list's last
                                    // row. Then the first row below the edit is used. For example,
                                    // with data from row 5, an edit of rows 5..7 gives index 3 + 1
                                    // = 4, which is sheet row 8 and holds an unedited formula.
                                    if (firstDataRow == tableFirstRow && changedLastRow < listObjectLastRow)
                                    {
                                        sourceRowIndex = (changedLastRow - firstDataRow + 1) + 1;
                                    }
                                    objListObject.ListColumns[listColumnIndex].DataBodyRange.Rows[sourceRowIndex, Type.Missing].Copy();
                                    Range pasteRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, objColMap.AbsoluteSheetColumnIndex], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, objColMap.AbsoluteSheetColumnIndex]];
                                    // Formulas and formats are pasted in two steps over every
                                    // clamped data row in that column, replacing whatever the edit
                                    // left there.
                                    pasteRange.PasteSpecial(XlPasteType.xlPasteFormulas, XlPasteSpecialOperation.xlPasteSpecialOperationNone, Type.Missing, Type.Missing);
                                    pasteRange.PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone, Type.Missing, Type.Missing);
                                    AddinUtilities.FinalReleaseComObject(pasteRange);
                                }
                                // Reset existing selection
                                objSelection.Select();
                                AddinUtilities.FinalReleaseComObject(objListObject);
                                AddinUtilities.FinalReleaseComObject(objSelection);
                            }
                        }

                        Globals.SSAddIn.Application.ScreenUpdating = true;
                        Globals.SSAddIn.Application.EnableEvents = true;
                        // Setting StatusBar to false hands the status bar back to Excel.
                        Globals.SSAddIn.Application.StatusBar = false;
                        if (text3.Length > 0)
                        {
                            double num26 = (DateTime.Now - _lastTimeReadOnlyDialogShown).TotalMilliseconds;
                            if (num26 > 2000.0)
                            {
                                MessageBox.Show(text3, Properties.Resources.CaptionWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else if (num26 < 2000.0)
                            {
                                LogHandler.LogInfoLevelDebug("Readonly dialog skipped. Duration since last message: " + num26.ToString(), MethodBase.GetCurrentMethod().Name);
                            }
                            _lastTimeReadOnlyDialogShown = DateTime.Now;
                        }
                        AddinUtilities.FinalReleaseComObject(tableRowsRange);
                        // The result is true only when the read-only undo was attempted; a paste
                        // over the right border returns false.
                        if (changeUndone)
                        {
                            return true;
                        }
                        return false;
                    }
                    if (identityColumnChanged)
                    {
                        // A row that already holds a non-empty read-only value ends the method
                        // with true, and no undo or message.
                        if (readOnlyValueFound)
                        {
                            AddinUtilities.FinalReleaseComObject(tableRowsRange);
                            return true;
                        }

                        // Otherwise the identity edit is undone with events off. The identity
                        // column may be cleared under the same resize rule, then the user is told
                        // and false is returned.
                        Globals.SSAddIn.Application.EnableEvents = false;
                        try
                        {
                            Globals.SSAddIn.Application.Undo();
                        }
                        catch
                        {
                            LogHandler.LogInfoLevelDebug("Undo failed", MethodBase.GetCurrentMethod().Name);
                        }
                        if (tableIsResized && !pastingOverTableBottomBorder)
                        {
                            Range clearRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, identityColumnIndex], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, identityColumnIndex]];
                            clearRange.ClearContents();
                            AddinUtilities.FinalReleaseComObject(clearRange);
                        }
                        Globals.SSAddIn.Application.EnableEvents = true;
                        Globals.SSAddIn.Application.StatusBar = false;
                        AddinUtilities.FinalReleaseComObject(tableRowsRange);
                        MessageBox.Show(Properties.Resources.MsgCellsNotPastedReadOnlyColumn, Properties.Resources.CaptionSecurityDialog, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }

                    PrimaryKey objRowsPK = new PrimaryKey();
                    // Index example: with data starting at row 5 and firstDataRow 7, j = 1 reads
                    // key index 2.
                    objRowsPK = lstPrimaryKeys[firstDataRow - tableFirstRow + j - 1];
                    if (keyColumnChanged)
                    {
                        if (readOnlyValueFound)
                        {
                            AddinUtilities.FinalReleaseComObject(tableRowsRange);
                            return true;
                        }

                        // The last row that existed before the edit is tableFirstRow + keys before
                        // change + deleted rows - 1. With data starting at row 5, 10 earlier keys
                        // and 2 deleted rows, that is row 16. A key edit starting at or above row
                        // 16 is undone and refused; rows below it may take new keys.
                        if (changedFirstRow <= ((tableFirstRow + objSSExportSetting.lstPrimaryKeysBeforeChange.Count) + objSSExportSetting.iNumberOfDeletedRows) - 1)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("Undo failed", MethodBase.GetCurrentMethod().Name);
                            }

                            if (tableIsResized && !pastingOverTableBottomBorder)
                            {
                                int keyColumnIndex = keyColumns[0];
                                Range clearRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, keyColumnIndex], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, keyColumnIndex]];
                                clearRange.ClearContents();
                                AddinUtilities.FinalReleaseComObject(clearRange);
                            }

                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.StatusBar = false;
                            AddinUtilities.FinalReleaseComObject(tableRowsRange);
                            MessageBox.Show(Properties.Resources.MsgCellsNotPastedIdentity, Properties.Resources.CaptionSecurityDialog, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }

                        // The edited row's key is compared value by value with every key in the
                        // sheet. It always matches itself, so a count above 1 means another row
                        // holds the same key.
                        List<PrimaryKey> lstDuplicateKeys = lstPrimaryKeys.FindAll(x => x.PrimaryKeyValue.Select(v => v.V).SequenceEqual(objRowsPK.PrimaryKeyValue.Select(v => v.V)));
                        if (lstDuplicateKeys.Count > 1)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("Undo failed", MethodBase.GetCurrentMethod().Name);
                            }
                            if (tableIsResized && !pastingOverTableBottomBorder)
                            {
                                int keyColumnIndex = keyColumns[0];
                                Range clearRange = Globals.SSAddIn.Application.Worksheets[name].Range[Globals.SSAddIn.Application.Worksheets[name].Cells[firstDataRow, keyColumnIndex], Globals.SSAddIn.Application.Worksheets[name].Cells[lastDataRow, keyColumnIndex]];
                                clearRange.ClearContents();
                                AddinUtilities.FinalReleaseComObject(clearRange);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.StatusBar = false;

                            // The message lists the TemporaryRowIndex of up to 10 conflicting rows
                            // and ends with "..." when there are more than 10.
                            string des = string.Join(",", (from x in lstDuplicateKeys
                                                           select x.TemporaryRowIndex).ToList<int>().Take(10));

                            MessageBox.Show(Properties.Resources.MsgCellsNotPastedDuplicateKeys + Environment.NewLine + Environment.NewLine + Properties.Resources.MsgConflictingTemporaryKeysAre + des + (lstDuplicateKeys.Count > 10 ? "..." : "."), Properties.Resources.CaptionSecurityDialog, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            AddinUtilities.FinalReleaseComObject(tableRowsRange);
                            return false;
                        }
                    }
                }
            }
            Globals.SSAddIn.Application.StatusBar = Properties.Resources.MsgReadingDataFromCells;
            Array changedValues = null;
            Array changedFormulas = null;
            string changedSingleValue = "";
            // This range covers only the clipped edited columns over the clamped rows. Its array's
            // column offset counts from firstColumn, not from the table's first column as with
            // tableValues.
            Range changedRange = objChangedRange.Worksheet.Range[objChangedRange.Worksheet.Cells[firstDataRow, firstColumn], objChangedRange.Worksheet.Cells[lastDataRow, lastColumn]];
            if (changedRange.Cells.Count > 1)
            {
                changedValues = (Array)changedRange.Value2;
            }
            else if (changedRange.Value2 != null)
            {
                changedSingleValue = changedRange.Value2.ToString();
            }
            for (int rowOffset = 1; rowOffset <= (lastDataRow - firstDataRow) + 1; rowOffset++)
            {
                int sheetRow = changedFirstRow + rowOffset - 1;
                // Each edited cell is checked in turn. The first failure shows a message, undoes
                // the edit, selects the cell and returns false, so later cells are not checked.
                for (int columnOffset = 1; columnOffset <= columnSpan + 1; columnOffset++)
                {
                    int iChangedColumnAbsoluteSheetIndex = firstColumn + columnOffset - 1;
                    string strValue = "";
                    string errorText;
                    LookupValues objLookup;
                    if (changedValues != null)
                    {
                        object objCellValue = changedValues.GetValue(rowOffset, columnOffset);
                        if (objCellValue != null)
                        {
                            strValue = objCellValue.ToString();
                        }
                        else
                        {
                            strValue = "";
                        }
                    }
                    else
                    {
                        strValue = changedSingleValue;
                    }
                    // When the null identifier is the HashNotAvailable key and the shown value
                    // equals its Value, the cell's FormulaLocal decides. If the formula text is
                    // the key itself, the key is kept as the value. FormulaLocal is read once and
                    // reused for the later cells.
                    if (nullValueIdentifier == ExcelWorkbookUtilities.HashNotAvailable.Key && strValue == ExcelWorkbookUtilities.HashNotAvailable.Value)
                    {
                        if (changedValues != null)
                        {
                            if (changedFormulas == null)
                            {
                                changedFormulas = (Array)changedRange.FormulaLocal;
                            }
                            object objFormula = changedFormulas.GetValue(rowOffset, columnOffset);
                            if (objFormula != null && objFormula.ToString() == ExcelWorkbookUtilities.HashNotAvailable.Key)
                            {
                                strValue = ExcelWorkbookUtilities.HashNotAvailable.Key;
                            }
                        }
                        else if (changedRange.FormulaLocal.ToString() == ExcelWorkbookUtilities.HashNotAvailable.Key)
                        {
                            strValue = ExcelWorkbookUtilities.HashNotAvailable.Key;
                        }
                    }
                    errorText = "";
                    SSColumnMapping objColMap;
                    if (!objSSExportSetting.HasPivotedColumns())
                    {
                        objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == iChangedColumnAbsoluteSheetIndex);
                    }
                    else
                    {
                        int firstPivotedColumnAbsoluteSheetIndex = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objSSExportSetting.PivotValueColumn).AbsoluteSheetColumnIndex;
                        int lastPivotedColumnAbsoluteSheetIndex = (firstPivotedColumnAbsoluteSheetIndex + objSSExportSetting.lstPivotedColumns.Count) - 1;
                        if (iChangedColumnAbsoluteSheetIndex >= firstPivotedColumnAbsoluteSheetIndex && iChangedColumnAbsoluteSheetIndex <= lastPivotedColumnAbsoluteSheetIndex)
                        {
                            objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == firstPivotedColumnAbsoluteSheetIndex);
                        }
                        else
                        {
                            objColMap = objSSExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == iChangedColumnAbsoluteSheetIndex);
                        }
                    }
                    if (objColMap != null)
                    {
                        // Datatype checks apply only to MapToSpreadsheet columns that are not in
                        // lstIntegrityCheck. Drop-down columns are checked against lookup texts
                        // below. The value shown in the message is cut to 50 characters plus
                        // "...".
                        if (objColMap.MappingType == MappingTypes.MapToSpreadsheet)
                        {
                            if (objSSExportSetting.lstIntegrityCheck.Find(x => x.ParentDatabaseColumnName == objColMap.DatabaseColumnName) == null)
                            {
                                // Events are switched off before the Undo, and the sheet is
                                // activated and the failing cell selected only after the Undo has
                                // restored it.
                                if (!DataValidation.ValidateValueDatatype(objColMap, strValue, "", ref errorText, objPersistedDocSettings))
                                {
                                    Globals.SSAddIn.Application.EnableEvents = false;
                                    string cellAddress = ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(iChangedColumnAbsoluteSheetIndex) + sheetRow.ToString();
                                    string shownValue = strValue;
                                    if (shownValue.Length > 50)
                                    {
                                        shownValue = shownValue.Substring(0, 50) + "...";
                                    }
                                    MessageBox.Show(string.Concat(new string[] { "", shownValue, "", cellAddress, "", errorText }), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    try
                                    {
                                        Globals.SSAddIn.Application.Undo();
                                    }
                                    catch
                                    {
                                        LogHandler.LogInfoLevelDebug("Undo failed", MethodBase.GetCurrentMethod().Name);
                                    }
                                    ((_Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Activate();
                                    ((Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Range[cellAddress, Type.Missing].Select();
                                    Globals.SSAddIn.Application.EnableEvents = true;
                                    Globals.SSAddIn.Application.StatusBar = false;
                                    AddinUtilities.FinalReleaseComObject(changedRange);
                                    AddinUtilities.FinalReleaseComObject(tableRowsRange);
                                    return false;
                                }
                            }
                        }
                    }
                    // A drop-down column accepts only text exactly equal to one of its lookup
                    // texts. An empty cell is rejected too unless the empty string is in the list.
                    objLookup = lstLookupValues.Find(x => x.AbsoluteColumnIndex == iChangedColumnAbsoluteSheetIndex);
                    if (objLookup != null)
                    {
                        if (objLookup.lstTexts.FindIndex(x => x == strValue) == -1)
                        {
                            string lookupCellAddress = ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(objLookup.AbsoluteColumnIndex) + sheetRow.ToString();
                            // Here the message comes before events are switched off, and the cell
                            // is selected after the Undo, as in the datatype failure.
                            MessageBox.Show("" + lookupCellAddress + "", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("Undo failed", MethodBase.GetCurrentMethod().Name);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.StatusBar = false;
                            ((_Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Activate();
                            ((Worksheet)Globals.SSAddIn.Application.Worksheets[objChangedRange.Worksheet.Name]).Range[lookupCellAddress, Type.Missing].Select();
                            AddinUtilities.FinalReleaseComObject(changedRange);
                            AddinUtilities.FinalReleaseComObject(tableRowsRange);
                            return false;
                        }
                    }
                }
            }
            int iModifiedTimeAbsColIndex = 0;
            // iModifiedTimeAbsColIndex stays 0 when no ModifiedDateTime mapping exists, and this
            // turns off the timestamp step further down.
            SSColumnMapping mapping = objSSExportSetting.lstColumnMapping.Find(x => x.MappingType == MappingTypes.ModifiedDateTime);
            SSColumnMapping mapping2 = objSSExportSetting.lstColumnMapping.Find(x => x.SpreadsheetColumnName.Equals(SSConstants.CIGUID));
            if (mapping != null)
            {
                iModifiedTimeAbsColIndex = mapping.AbsoluteSheetColumnIndex;
            }
            if (mapping2 != null)
            {
                int absoluteSheetColumnIndex = mapping2.AbsoluteSheetColumnIndex;
            }
            // 1-based table positions of the columns whose spreadsheet name is SSConstants.CIGUID,
            // sorted. Values in these columns have the current culture's decimal separator
            // replaced with "."; with "," as separator, "3,5" becomes "3.5".
            List<int> decimalColumns = objSSExportSetting.lstColumnMapping.FindAll(x => x.SpreadsheetColumnName.Equals(SSConstants.CIGUID))
                                        .Select(x => x.AbsoluteSheetColumnIndex - iRangeFirstAbsColumn + 1)
                                        .OrderBy(x => x)
                                        .ToList<int>();
            // Recording pass over every clamped data row. i indexes both lstPrimaryKeys (offset as
            // in the guard loop) and the rows of tableValues.
            for (int i = 1; i <= (lastDataRow - firstDataRow) + 1; i++)
            {
                PrimaryKey objChangedRowsPK = new PrimaryKey();
                objChangedRowsPK = lstPrimaryKeys[firstDataRow - tableFirstRow + i - 1];
                // Only rows found in lstPrimaryKeysBeforeChange by TemporaryRowIndex are recorded,
                // and the others are skipped. With an identity column, a row whose first key value
                // was empty before the change is skipped as well.
                PrimaryKey objPKBefore = objSSExportSetting.lstPrimaryKeysBeforeChange.Find(x => x.TemporaryRowIndex == objChangedRowsPK.TemporaryRowIndex);
                if (objPKBefore != null)
                {
                    if (objSSExportSetting.HasIdentityColumn() && (objPKBefore.PrimaryKeyValue[0].V == ""))
                    {
                        continue;
                    }
                    // One DCR per row: a new one gets the row's key and M = true. An existing one
                    // with UpdateAllColumns has its C list emptied so the whole row is written
                    // again.
                    DCR objLastDCR = objSSExportSetting.lstChangedRows.Find(x => x.K.TemporaryRowIndex == objChangedRowsPK.TemporaryRowIndex);
                    if (objLastDCR == null)
                    {
                        objLastDCR = new DCR();
                        objSSExportSetting.lstChangedRows.Add(objLastDCR);
                        objLastDCR.K = objChangedRowsPK;
                        objLastDCR.M = true;
                    }
                    else
                    {
                        if (objSSExportSetting.UpdateAllColumns)
                        {
                            objLastDCR.C.Clear();
                        }
                    }
                    // Columns are read from tableValues, not changedValues, so pivoted columns and
                    // the UpdateAllColumns range outside the edit are recorded too.
                    foreach (int iRelColumn in relativeColumns)
                    {
                        string strValue = "";
                        if (tableValues != null)
                        {
                            object objCellValue = tableValues.GetValue(i, iRelColumn);
                            if (objCellValue != null)
                            {
                                strValue = objCellValue.ToString();
                            }
                            else
                            {
                                strValue = "";
                            }
                        }
                        else
                        {
                            strValue = singleValue;
                        }
                        LookupValues objLookup = lstLookupValues.Find(x => x.AbsoluteColumnIndex == iRangeFirstAbsColumn + iRelColumn - 1);
                        if (objLookup != null)
                        {
                            // Drop-down text is stored as its matching lookup value at the same
                            // index. Text with no match fails here even in cells outside the edit.
                            // That failure returns false while earlier rows stay recorded in
                            // lstChangedRows.
                            int lookupIndex = objLookup.lstTexts.FindIndex(x => x == strValue);
                            if (lookupIndex >= 0)
                            {
                                strValue = objLookup.lstValues[lookupIndex];
                            }
                            else
                            {
                                SSForeignKey objFK = objSSExportSetting.lstIntegrityCheck.Find(x => x.GetLookupImportName() == objLookup.LookupName);
                                // The warning names the spreadsheet column of the integrity-check
                                // parent whose lookup name matches this drop-down.
                                string siColumnName = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objFK.ParentDatabaseColumnName).SpreadsheetColumnName;
                                AddinUtilities.ShowWarningMsg(string.Concat(new string[] { Properties.Resources.MsgRelationshipErrorCannotAcceptChange, siColumnName, Properties.Resources.MsgRelationshipErrorCannotAcceptChange2, siColumnName, Properties.Resources.MsgRelationshipErrorCannotAcceptChange3 }));
                                AddinUtilities.FinalReleaseComObject(changedRange);
                                AddinUtilities.FinalReleaseComObject(tableRowsRange);
                                return false;
                            }
                        }
                        if (decimalColumns.Contains(iRelColumn))
                        {
                            strValue = strValue.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
                        }

                        // Same HashNotAvailable handling as in the validation loop, read from the
                        // whole table range. tableFormulas is filled on first need and reused.
                        if (nullValueIdentifier == ExcelWorkbookUtilities.HashNotAvailable.Key && strValue == ExcelWorkbookUtilities.HashNotAvailable.Value)
                        {
                            // If the original value is a formula, use the hash not-available key.
                            if (tableValues != null)
                            {
                                if (tableFormulas == null)
                                {
                                    tableFormulas = (Array)tableRowsRange.FormulaLocal;
                                }
                                object objFormula = tableFormulas.GetValue(i, iRelColumn);
                                if (objFormula != null && objFormula.ToString() == ExcelWorkbookUtilities.HashNotAvailable.Key)
                                {
                                    strValue = ExcelWorkbookUtilities.HashNotAvailable.Key;
                                }
                            }
                            else if (tableRowsRange.FormulaLocal.ToString() == ExcelWorkbookUtilities.HashNotAvailable.Key)
                            {
                                strValue = ExcelWorkbookUtilities.HashNotAvailable.Key;
                            }
                        }

                        // C entries are keyed by absolute column index, so repeated edits or
                        // duplicate relative columns overwrite the same entry instead of adding
                        // one.
                        C objModCol = objLastDCR.C.Find(x => x.I == iRangeFirstAbsColumn + iRelColumn - 1);
                        if (objModCol == null)
                        {
                            objModCol = new C();
                            objLastDCR.C.Add(objModCol);
                            objModCol.I = iRangeFirstAbsColumn + iRelColumn - 1;
                            objModCol.V = strValue;
                        }
                        else
                        {
                            objModCol.V = strValue;
                        }
                    }
                    // UCI gains the absolute edited columns it does not hold yet, and it never
                    // receives the pivoted columns appended earlier.
                    objLastDCR.UCI.AddRange(absoluteColumns.Except(objLastDCR.UCI));
                    if (iModifiedTimeAbsColIndex > 0)
                    {
                        // The modified-time value is added only when the row has no C entry for
                        // that column. A value the user edited, or one recorded earlier, is kept.
                        if (objLastDCR.C.Find(x => x.I == iModifiedTimeAbsColIndex) == null)
                        {
                            string text4 = "";
                            object objModifiedTime = tableValues.GetValue(i, (iModifiedTimeAbsColIndex - iRangeFirstAbsColumn) + 1);
                            if (objModifiedTime != null)
                            {
                                text4 = objModifiedTime.ToString();
                            }

                            decimal decParsedValue;
                            // decimal.TryParse uses the current culture. When the text parses, its
                            // decimal separator is replaced with "."; with "," as separator,
                            // "45123,5" becomes "45123.5".
                            if (decimal.TryParse(text4, out decParsedValue))
                            {
                                text4 = text4.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
                            }
                            C objModCol = new C();
                            objModCol.I = iModifiedTimeAbsColIndex;
                            objModCol.V = text4;
                            objLastDCR.C.Add(objModCol);
                        }
                    }
                    // Set for every recorded row, together with the usage-tracking funnel step.
                    objSSExportSetting.ExportHasUnsavedDBChanges = true;
                    UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep90_ValueUpdatedInExcel, "");
                    // The intro dialog opens without blocking, and only when it has not been shown
                    // before, in Local_DB mode, with no open instance. It is parented to the Excel
                    // window through a NativeWindow, whose handle is released right after Show.
                    if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown && (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.Local_DB) && ((Globals.SSAddIn.objdlgDataUpdated == null) || Globals.SSAddIn.objdlgDataUpdated.IsDisposed))
                    {
                        Globals.SSAddIn.objdlgDataUpdated = new dlgIntro05SaveAndRefresh();
                        NativeWindow objWrapper = ExcelWorkbookUtilities.GetExcelWindow();
                        Globals.SSAddIn.objdlgDataUpdated.Show(objWrapper);
                        objWrapper.ReleaseHandle();
                    }
                }
            }
            // Both ranges are released and true is returned, even when every row was skipped and
            // nothing was recorded.
            AddinUtilities.FinalReleaseComObject(changedRange);
            AddinUtilities.FinalReleaseComObject(tableRowsRange);
            return true;
        }
    }
}
