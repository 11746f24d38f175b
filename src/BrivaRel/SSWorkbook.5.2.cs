/*
 * Decides, for each edit made in the workbook, whether the change may stand against the managed
 * export and import areas, and passes accepted data on to GetDataFromCellsInRange. Edits made
 * while a range or target cell is being picked are reverted at once. Otherwise
 * DBSyncChangeTrackingUtility judges whether the change touches synchronized data; a cancelled
 * change is undone and the export and import change lists are rebuilt from the workbook. Each area
 * of changed cells is then checked against every export setting on the same managed sheet,
 * structural mismatches are undone, and the table may be resized and its stored row count updated.
 * Every Undo runs with Excel events switched off, so the undo does not raise this handler again.
 */
using Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// Sheet change handler. Every rejected or fully handled case leaves through an early
        /// return, and any exception is caught at the bottom.
        /// </summary>
        private void Workbook_SheetChange(object Sh, Range Target)
        {
            try
            {
                // A read-only workbook is marked unsaved after any change, so Excel treats it as
                // modified.
                if (objWB.ReadOnly)
                {
                    objWB.Saved = false;
                }

                // While the user is picking a range or a target cell, any sheet change is reverted
                // and a warning is shown. No sync checking is done in that state.
                if (IsRangeBeingSelected || IsImportIntoCellBeingSelected)
                {
                    Globals.SSAddIn.Application.EnableEvents = false;
                    objWB.Application.Undo();
                    Globals.SSAddIn.Application.EnableEvents = true;
                    AddinUtilities.ShowWarningMsg("Import macro returned data in a range and not a single cell. Operation is denied. Please use 'Import Macro into Cell' or 'Copy Values Only' instead 'Copy and Paste Refresh Macro' button to insert the returned data into a single cell.");
                    return;
                }

                // Conflict checking is turned off only when the add-in runs in single-user mode
                // and this document is in multi-user mode; every other combination keeps it on.
                bool blnDisableConflictChecking = AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.SingleUser && objDocumentUserMode == SSDocumentMode.MultiUser;

                // The result picks one of three paths: cancel and undo, react to a row or column
                // insert or delete, or go on to check the change against the export settings.
                CheckForChangeResults objCheckForChangeResults = DBSyncChangeTrackingUtility.CheckIfWorksheetChangeInfluenceDBSync(this, Target, blnDisableConflictChecking);
                if (objCheckForChangeResults.CancelPreviousOperation)
                {
                    // Maps each area's start row to the highest end row seen for that start. For
                    // example, areas covering rows 5-7 and 5-9 give {5: 9}. Areas with different
                    // start rows stay separate entries and are not merged.
                    Dictionary<int, int> deletedRows = new Dictionary<int, int>();
                    for (int i = 1; i <= Target.Areas.Count; i++)
                    {
                        Range r = Target.Areas[i];
                        int iStartRow = r.Row;
                        // Inclusive last row, e.g. an area at row 5 with 3 rows ends at 5 + 3 - 1
                        // = 7.
                        int iEndRow = r.Row + r.Rows.Count - 1;

                        deletedRows[iStartRow] = deletedRows.ContainsKey(iStartRow) ? Math.Max(deletedRows[iStartRow], iEndRow) : iEndRow;
                        // Each area's COM object is released as soon as its rows have been read.
                        AddinUtilities.FinalReleaseComObject(r);
                    }

                    // If Undo throws, the exception is logged at debug level and ignored, and
                    // events are switched back on in either case.
                    Globals.SSAddIn.Application.EnableEvents = false;
                    try
                    {
                        //some changes could be brought in -> reset back to previous state
                        Globals.SSAddIn.Application.Undo();
                    }
                    catch
                    {
                        LogHandler.LogInfoLevelDebug("", MethodBase.GetCurrentMethod().Name);
                    }
                    Globals.SSAddIn.Application.EnableEvents = true;

                    // Both change lists are rebuilt only after the undo, so they reflect the
                    // restored sheet rather than the rejected edit.
                    lstExportChangeTracking.Clear();
                    lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objWB, objPersistedDocSettings));

                    lstImportChangeTracking.Clear();
                    lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objWB, objPersistedDocSettings));

                   

                    // On a row deletion, whole rows in each recorded span are cleared. Column 1
                    // serves only to address the rows, and events stay off so the clearing does
                    // not re-enter this handler.
                    if (objCheckForChangeResults.IsRowDeleted)
                    {
                        Globals.SSAddIn.Application.EnableEvents = false;
                        foreach (KeyValuePair<int, int> kvp in deletedRows)
                        {
                            int iStartRow = kvp.Key;
                            int iEndRow = kvp.Value;

                            //remove dirty display
                            Target.Worksheet.Range[Target.Worksheet.Cells[iStartRow, 1], Target.Worksheet.Cells[iEndRow, 1]].EntireRow.ClearContents();
                        }
                        Globals.SSAddIn.Application.EnableEvents = true;
                    }

                    
                    return;
                }

                // After a row or column insert or delete, the undo history is cleared through
                // ExcelWorksheetUtilities.ClearUndo, and no data processing follows.
                if (objCheckForChangeResults.IsRowOrColumnInsertedOrDeleted)
                {
                    ExcelWorksheetUtilities.ClearUndo(Target.Worksheet, objPersistedDocSettings);
                    return;
                }

                // If this is a data refresh ONLY, everything is fine,
                // if not, cancel input attempt.
                if (!IsImportDataRefreshedAfterExportModified)
                {
                    // Any change other than a refresh flagged by
                    // IsImportDataRefreshedAfterExportModified is reverted, and the user is told
                    // to publish pending changes first.
                    Globals.SSAddIn.Application.EnableEvents = false;
                    try
                    {
                        Globals.SSAddIn.Application.Undo();
                    }
                    catch
                    {
                        LogHandler.LogInfoLevelDebug("", MethodBase.GetCurrentMethod().Name);
                    }
                    Globals.SSAddIn.Application.EnableEvents = true;
                    DialogResult diagResult = MessageBox.Show("The action you have selected will overwrite data in the database, yet you did not publish your changes yet." +
                                                              Environment.NewLine +
                                                              Environment.NewLine +
                                                              "Please publish changes first with clicking the Insert or Update button, then you'll be able to modify values in the Excel sheet:",
                                                              "",
                                                              MessageBoxButtons.OK);

                    return;
                }

                Range validCells;

                // On an unprotected sheet the change is narrowed to cells holding constants. A
                // protected sheet skips SpecialCells and uses the whole target.
                if (!Target.Worksheet.ProtectContents)
                {
                    try
                    {
                        // SpecialCells throws a COMException when no constant cells exist. That
                        // case, and a null intersection, both fall back to the whole target below.
                        validCells = Globals.SSAddIn.Application.Intersect(Target, Target.SpecialCells(XlCellType.xlCellTypeConstants));
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        validCells = null;
                    }
                    if (validCells == null)
                    {
                        validCells = Target;
                    }
                }
                else
                {
                    validCells = Target;
                }

                // The area count is read once, and each area is checked on its own against the
                // export settings.
                int iAreaCt = validCells.Areas.Count;
                for (int i = 1; i <= iAreaCt; i++)
                {
                    //if paste over then go through ALL imports
                    //if single value input then iterate through all that affecte

                    string strManagedWorksheetName = objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName(validCells.Areas[i].Worksheet);
                    // These flags are declared per area, not per export setting. A flag set while
                    // handling one setting stays set for later settings of the same area.
                    bool blnPasteOverTableBorder = false, blnMarkInvalidRows = false, blnPropagateAddedColumn = false;
                    Range r = validCells.Areas[i];
                    // Bounds are inclusive. For example, an area at C4 spanning 2 rows and 3
                    // columns gives columns 3-5 and rows 4-5.
                    int iStartCol = r.Column, iEndCol = r.Column + r.Columns.Count - 1, iStartRow = r.Row, iEndRow = r.Row + r.Rows.Count - 1;
                    string strCurrentOpenWorksheetName = r.Worksheet.Name;

                    // Only export settings whose managed sheet name matches the static name of
                    // this area's sheet are checked.
                    foreach (SSExportSetting currentExportSetting in objPersistedDocSettings.lstSSExportSettings.FindAll(s => s.SSManagedWorksheetName == strManagedWorksheetName))
                    {
                        //cancel action if values are filled in columns that are for accepting values, e.g. insert copied values ABOVE the export spreadsheet = wrong action!
                        int iTargetFirstCol = currentExportSetting.GetFirstAbsoluteColumn(r.Worksheet);
                        int iTargetLastCol = currentExportSetting.GetLastAbsoluteColumn(r.Worksheet);
                        int iTargetFirstRow = currentExportSetting.GetFirstAbsoluteRow_ExclHeader(r.Worksheet);
                        // With headers, the header row sits one above the first data row; without
                        // headers, both are the same row.
                        int iTargetHeaderRow = currentExportSetting.HeadersInFirstRow ? iTargetFirstRow - 1 : iTargetFirstRow;
                        int iTargetLastRow = currentExportSetting.GetLastAbsoluteRow(r.Worksheet);


                        //insert to the left => ignore
                        if (iStartCol < iTargetFirstCol && iEndCol < iTargetFirstCol)
                        {
                            // An area lying wholly left of the table does not concern this
                            // setting.
                            continue;
                        }

                        //insert to the right => ignore
                        if (iEndCol > iTargetLastCol && iStartCol > iTargetLastCol)
                        {
                            // An area lying wholly right of the table does not concern this
                            // setting.
                            continue;
                        }

                        //insert over header (if exists) => ignore
                        if (currentExportSetting.HeadersInFirstRow)
                        {
                            // With headers, an area ending above the first data row touches at
                            // most the header and is skipped.
                            if (iEndRow < iTargetFirstRow)
                            {
                                continue;
                            }
                        }

                        // check structural consistency
                        if (iStartCol == iTargetFirstCol && iStartRow == iTargetHeaderRow)
                        {
                            // For an area anchored at the table's top-left corner, one row is
                            // taken as the header. If fewer data rows remain than stored primary
                            // keys, or fewer columns than stored columns, the edit is undone. For
                            // example, with 10 keys, an 8-row area gives 7 < 10, so it is undone.
                            if (r.Rows.Count - 1 < currentExportSetting.lstPrimaryKeysBeforeChange.Count || r.Columns.Count < currentExportSetting.lstSpreadsheetColumns.Count)
                            {
                                Globals.SSAddIn.Application.EnableEvents = false;
                                try
                                {
                                    //some changes could be brought in -> reset back to previous state
                                    Globals.SSAddIn.Application.Undo();
                                }
                                catch
                                {
                                    LogHandler.LogInfoLevelDebug("", MethodBase.GetCurrentMethod().Name);
                                }
                                Globals.SSAddIn.Application.EnableEvents = true;
                                return;
                            }
                        }
                        if (iStartCol == iTargetFirstCol && iStartRow == iTargetHeaderRow)
                        {
                            // The same anchor with more rows or columns than stored returns
                            // without undoing. The change stays, and no further settings or areas
                            // are processed.
                            if (r.Rows.Count - 1 > currentExportSetting.lstPrimaryKeysBeforeChange.Count || r.Columns.Count > currentExportSetting.lstSpreadsheetColumns.Count)
                            {
                                return;
                            }
                        }

                        // With headers, an area that starts above the header row and reaches into
                        // the data is undone.
                        if (currentExportSetting.HeadersInFirstRow && iStartRow < iTargetFirstRow - 1 && iEndRow >= iTargetFirstRow)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                //some changes could be brought in -> reset back to previous state
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug("", MethodBase.GetCurrentMethod().Name);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            return;
                        }

                        // Both values stay 0 when the setting has no matching table on the sheet.
                        int iRows = 0;
                        int iListObjectLastRow = 0;
                        // code block to work with positional referenced table
                        ListObject objListObject = Globals.SSAddIn.Application.Worksheets[strCurrentOpenWorksheetName].ListObjects[currentExportSetting.RefersToFullRange];
                        if (objListObject != null)
                        {
                            iRows = objListObject.ListRows.Count;
                            // The table's last row is its top row plus the stored row count, e.g.
                            // a table at row 3 with 10 stored rows gives 13.
                            iListObjectLastRow = objListObject.Range.Row + currentExportSetting.iNumberOfRowsInTable;

                            // An area that exactly covers the table, matching top row, row count,
                            // first column and column count, while the list row count still equals
                            // the stored key count, is taken as a whole-table overwrite and
                            // undone.
                            if (objListObject.Range.Row == r.Row)
                            {
                                if (objListObject.Range.Rows.Count == r.Rows.Count && iStartCol == iTargetFirstCol)
                                {
                                    if (r.Columns.Count == objListObject.ListColumns.Count)
                                    {
                                        if (objListObject.ListRows.Count == currentExportSetting.lstPrimaryKeysBeforeChange.Count)
                                        {
                                            Globals.SSAddIn.Application.EnableEvents = false;
                                            try
                                            {
                                                //some changes could be brought in -> reset back to previous state
                                                Globals.SSAddIn.Application.Undo();
                                            }
                                            catch
                                            {
                                                LogHandler.LogInfoLevelDebug("", MethodBase.GetCurrentMethod().Name);
                                            }
                                            Globals.SSAddIn.Application.EnableEvents = true;
                                            return;
                                        }
                                    }
                                }
                            }

                            //insert a column into a table with an inner column
                            if (iEndCol > iTargetLastCol && iStartCol <= iTargetLastCol)
                            {
                                // When the area runs past the last column and the table now has
                                // more columns than stored, the added column is flagged for
                                // propagation and the Excel change is undone. Processing still
                                // goes on with that flag.
                                if (objListObject.ListColumns.Count > currentExportSetting.lstSpreadsheetColumns.Count) // number of columns have been incremented
                                {
                                    blnPropagateAddedColumn = true;
                                    Globals.SSAddIn.Application.EnableEvents = false;
                                    try
                                    {
                                        //some changes could be brought in -> reset back to previous state
                                        Globals.SSAddIn.Application.Undo();
                                    }
                                    catch
                                    {
                                        LogHandler.LogInfoLevelDebug("", MethodBase.GetCurrentMethod().Name);
                                    }
                                    Globals.SSAddIn.Application.EnableEvents = true;
                                }
                            }

                            // insert a row into a table
                            if (iRows > currentExportSetting.iNumberOfRowsInTable)
                            {
                                // When the table has grown past its stored row count and the area
                                // does not start at the table's top row, the edit is treated as a
                                // paste over the table border.
                                if (objListObject.Range.Row != r.Row)
                                {
                                    blnPasteOverTableBorder = true;
                                }
                            }

                            if (blnPasteOverTableBorder)
                            {
                                if (!pasteOverTableBorderFirstEventFired)
                                {
                                    // The first-event flag is set only when the selection
                                    // straddles the table's last row. For example, with last row
                                    // 13, a selection of rows 12-15 gives 12 <= 13 and 15 > 13, so
                                    // the flag is set.
                                    if (Globals.SSAddIn.Application.Selection.Row <= iListObjectLastRow) //first row of selection
                                    {
                                        if (Globals.SSAddIn.Application.Selection.Row + Globals.SSAddIn.Application.Selection.Rows.Count - 1 > iListObjectLastRow)
                                        {
                                            pasteOverTableBorderFirstEventFired = true;
                                        }
                                    }
                                }
                            }
                        }

                        // A true result marks invalid rows. It suppresses the resize, the
                        // row-count update and the undo clearing below.
                        blnMarkInvalidRows = GetDataFromCellsInRange(r, currentExportSetting, false, blnPasteOverTableBorder, pasteOverTableBorderFirstEventFired, blnPropagateAddedColumn);

                        // resize the table to take in rows pasted below it
                        if (objPersistedDocSettings.lstSSDesignerSettings.Find(d => d.LinkName == currentExportSetting.LinkName) != null && !blnMarkInvalidRows)
                        {
                            // Resizing applies only to export settings that have a designer
                            // setting with the same LinkName.
                            Range objRange = Target.Worksheet.get_Range(currentExportSetting.RefersToFullRange);

                            if (((ListObject)objRange.ListObject) != null)
                            {
                                // This is a ListObject
                                int iNumRowsAddedAtBottom = (r.Row + r.Rows.Count - 1) - ((ListObject)objRange.ListObject).DataBodyRange.Row - ((ListObject)objRange.ListObject).DataBodyRange.Rows.Count + 1;
                                int iLastChangedRow = r.Row + r.Rows.Count - 1;
                                int iFirstAffectedRow = ((ListObject)objRange.ListObject).DataBodyRange.Row;
                                int iLastAffectedRow = iFirstAffectedRow + ((ListObject)objRange.ListObject).DataBodyRange.Rows.Count - 1;

                                if (iNumRowsAddedAtBottom > 0)
                                {
                                    // Only if this affects the list object
                                    int iFirstChangedColumn = ((ListObject)objRange.ListObject).DataBodyRange.Column;
                                    int iLastChangedColumn = iFirstChangedColumn + ((ListObject)objRange.ListObject).DataBodyRange.Columns.Count - 1;
                                    int iFirstRangeColumn = r.Column;
                                    int iLastRangeColumn = iFirstRangeColumn + r.Columns.Count - 1;
                                    // The table is resized only if the area's first or last column
                                    // falls inside the body's columns. An area wider than the body
                                    // on both sides meets neither test.
                                    if ((iFirstRangeColumn >= iFirstChangedColumn && iFirstRangeColumn <= iLastChangedColumn) ||
                                        (iLastRangeColumn >= iFirstChangedColumn && iLastRangeColumn <= iLastChangedColumn))
                                    {
                                        // The stored row count runs from the body's first row to
                                        // the area's last row, e.g. 17 - 5 + 1 = 13. The resize
                                        // starts one row above the body, at the header, and events
                                        // stay off while it runs.
                                        currentExportSetting.iNumberOfRowsInTable = iLastChangedRow - iFirstAffectedRow + 1;
                                        Globals.SSAddIn.Application.EnableEvents = false;
                                        ((ListObject)objRange.ListObject).Resize(r.Worksheet.Range[r.Worksheet.Cells[iFirstAffectedRow - 1, iFirstChangedColumn], r.Worksheet.Cells[iLastChangedRow, iLastChangedColumn]]);
                                        Globals.SSAddIn.Application.EnableEvents = true;
                                    }
                                }
                            }

                            // The range object is released whether or not it held a table.
                            AddinUtilities.FinalReleaseComObject(objRange);
                        }

                        // Setting the status bar to false hands it back to Excel.
                        Globals.SSAddIn.Application.StatusBar = false;

                        if (blnPasteOverTableBorder)
                        {
                            if (!blnMarkInvalidRows)
                            {
                                // After a valid paste over the border, the stored row count is
                                // synced with the table's actual list rows.
                                currentExportSetting.iNumberOfRowsInTable = objListObject.ListRows.Count;
                            }
                        }

                        if (objDocumentUserMode == SSDocumentMode.SingleUser && !blnMarkInvalidRows) // clear undo in the worksheet
                        {
                            // In a single-user document with valid rows, undo history is cleared,
                            // except in the event that first straddled the table border.
                            if (pasteOverTableBorderFirstEventFired == false)
                            {
                                ExcelWorksheetUtilities.ClearUndo(r.Worksheet, objPersistedDocSettings);
                            }
                        }
                        // The shared border flag is cleared once each export setting that reaches
                        // this point has been processed.
                        pasteOverTableBorderFirstEventFired = false;

                        // A totals row on the table is switched off, with events disabled so the
                        // change does not re-enter this handler.
                        if (objListObject != null && objListObject.ShowTotals)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            objListObject.ShowTotals = false;
                            Globals.SSAddIn.Application.EnableEvents = true;
                        }

                        // The table object is released after each export setting, then the area,
                        // then the narrowed range.
                        AddinUtilities.FinalReleaseComObject(objListObject);
                    }

                    AddinUtilities.FinalReleaseComObject(r);
                }

                AddinUtilities.FinalReleaseComObject(validCells);
            }
            catch (Exception ex)
            {
                // Any exception restores the status bar, events and screen updating before the
                // error is logged and the user is warned.
                Globals.SSAddIn.Application.StatusBar = false;
                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Erroneous Excel operation: Please do not copy & paste over the managed areas. In case you would like to paste data into the corresponding area, please use 'Copy and Paste Refresh Macro' button in the ribbon menu. Macro will take care of the operation and will handle data conflicts.");
            }
        }
    }
}
