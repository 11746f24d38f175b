/*
 * Handles each cell edit in the workbook. It first reverts edits that are not allowed at that
 * moment: while a range is being picked, when a dynamic read-only columns name no longer resolves,
 * when the change touches database-sync state, or before imports have been refreshed. It reverts
 * by undoing with events off. Edits that survive are split into visible areas. Each area is
 * checked against every export table on its sheet and passed to GetDataFromCellsInRange.
 * Afterwards the stored row counts, the table size and the undo stack are updated as needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// Target can hold several areas. Every rejection below undoes with EnableEvents off so
        /// that the undo does not raise this handler again, then turns events back on.
        /// </summary>
        private void Workbook_SheetChange(object Sh, Excel.Range Target)
        {
            try
            {
                // Marking a read-only workbook as saved stops Excel from prompting to save edits
                // that cannot be written back; the edit still goes through the checks below.
                if (objWB.ReadOnly)
                {
                    objWB.Saved = true;
                }

                // While the add-in waits for the user to pick a range or an import cell, any typed
                // edit is reverted and a warning is shown instead of being processed.
                if (IsRangeBeingSelected || IsImportIntoCellBeingSelected)
                {
                    Globals.SSAddIn.Application.EnableEvents = false;
                    objWB.Application.Undo();
                    Globals.SSAddIn.Application.EnableEvents = true;
                    AddinUtilities.ShowWarningMsg(EncryptedStrings.Get(101393));
                    return;
                }

                // Any designer setting with a non-empty dynamic read-only columns name turns on
                // the name checks below and the later dynamic-columns handling; an empty settings
                // list gives false.
                bool hasDynamicReadOnlyColumns = objPersistedDocSettings.lstSSDesignerSettings.Any(ds => ds.DynamicReadOnlyColumnsNamedRange.Length > 0);

                if (hasDynamicReadOnlyColumns)
                {
                    int nameCount = objWB.Names.Count;
                    // Excel's Names collection is 1-based, so indexes run from 1 to Count. If two
                    // settings carry the same name, SingleOrDefault throws and the outer catch
                    // reports it.
                    for (int nameIndex = 1; nameIndex <= nameCount; nameIndex++)
                    {
                        SSDesignerSetting designerSetting = objPersistedDocSettings.lstSSDesignerSettings.SingleOrDefault(ds => IsDesignerSettingForNameIndex(ds, nameIndex));
                        if (designerSetting != null)
                        {
                            // If a tracked name or its reference is no longer valid after this
                            // edit, the edit is undone and processing stops before anything is
                            // tracked.
                            if (!ExcelWorkbookUtilities.IsNameAndReferenceValid(objWB, designerSetting.DynamicReadOnlyColumnsNamedRange))
                            {
                                Globals.SSAddIn.Application.EnableEvents = false;
                                objWB.Application.Undo();
                                Globals.SSAddIn.Application.EnableEvents = true;
                                AddinUtilities.ShowWarningMsg(EncryptedStrings.Get(101577));
                                return;
                            }
                        }
                    }
                }

                // Designer mode needs both the add-in-wide mode and this document's own mode.
                bool isDesignerMode = AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.Designer && objDocumentUserMode == SSDocumentMode.DesignMode;
                CheckForChangeResults changeResults = DBSyncChangeTrackingUtility.CheckIfWorksheetChangeInfluenceDBSync(this, Target, isDesignerMode);

                if (changeResults.CancelPreviousOperation)
                {
                    // Row spans are recorded per area, keyed by the area's first row, keeping the
                    // largest last row. For example, areas at rows 5–7 and 5–9 give {5: 9], and
                    // areas starting on different rows stay separate entries.
                    Dictionary<int, int> changedRows = new Dictionary<int, int>();
                    int targetAreaCount = Target.Areas.Count;
                    for (int areaIndex = 1; areaIndex <= targetAreaCount; areaIndex++)
                    {
                        Excel.Range targetArea = Target.Areas[areaIndex];
                        int firstAreaRow = targetArea.Row;
                        int lastAreaRow = targetArea.Row + targetArea.Rows.Count - 1;
                        int existingLastRow;
                        if (!changedRows.TryGetValue(firstAreaRow, out existingLastRow) || existingLastRow < lastAreaRow)
                        {
                            changedRows[firstAreaRow] = lastAreaRow;
                        }
                        // Each area's COM object is released as soon as its rows are read.
                        AddinUtilities.FinalReleaseComObject(targetArea);
                    }

                    // Undo can fail, for example with nothing to undo; the failure is only logged
                    // and the change tracking is still rebuilt.
                    Globals.SSAddIn.Application.EnableEvents = false;
                    try
                    {
                        Globals.SSAddIn.Application.Undo();
                    }
                    catch
                    {
                        LogHandler.LogInfoLevelDebug(EncryptedStrings.Get(101825), MethodBase.GetCurrentMethod().Name);
                    }
                    Globals.SSAddIn.Application.EnableEvents = true;

                    // Both tracking lists are rebuilt from the workbook's current state rather
                    // than patched, so they match the reverted sheet.
                    lstExportChangeTracking.Clear();
                    lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objWB, objPersistedDocSettings));
                    lstImportChangeTracking.Clear();
                    lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objWB, objPersistedDocSettings));

                    // When the change involved a row deletion, the rows recorded before the undo
                    // are emptied across their whole width, with events off so that clearing does
                    // not re-enter this handler.
                    if (changeResults.IsRowDeleted)
                    {
                        Globals.SSAddIn.Application.EnableEvents = false;
                        foreach (KeyValuePair<int, int> rows in changedRows)
                        {
                            ((Excel.Range)Target.Worksheet.Range[Target.Worksheet.Cells[rows.Key, 1], Target.Worksheet.Cells[rows.Value, 1]]).EntireRow.ClearContents();
                        }
                        Globals.SSAddIn.Application.EnableEvents = true;
                    }
                    return;
                }

                // An insert or delete of rows or columns that was not cancelled above only clears
                // the undo stack; no per-area processing follows.
                if (changeResults.IsRowOrColumnInsertedOrDeleted)
                {
                    ExcelWorksheetUtilities.ClearUndo(Target.Worksheet, objPersistedDocSettings);
                    return;
                }

                // This stays null unless the active sheet has a designer setting with a dynamic
                // columns name. It is read by every area and export setting below.
                Excel.Name dynamicColumnsName = null;
                if (hasDynamicReadOnlyColumns)
                {
                    string staticSheetName = SSStaticSheetNamesExtensions.GetStaticSheetName(objPersistedDocSettings.lstSSManagedSheetNames, (Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                    SSDesignerSetting designerSettingWithDcl = SSDesignerSettingExtensions.GetDesignerSettingWithDCLBySheetName(this, staticSheetName);
                    if (designerSettingWithDcl != null)
                    {
                        dynamicColumnsName = objWB.Names.Item(designerSettingWithDcl.DynamicReadOnlyColumnsNamedRange, Type.Missing, Type.Missing);
                        if (!isDesignerMode)
                        {
                            // Outside designer mode, an edit whose A1 address equals the named
                            // range's address is reverted. That edit rewrites the cell holding the
                            // column list itself. When the name is null, the string address never
                            // equals null, so nothing is reverted.
                            if (Target.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing) ==
                                (dynamicColumnsName != null ? dynamicColumnsName.RefersToRange.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing) : null))
                            {
                                Globals.SSAddIn.Application.EnableEvents = false;
                                Globals.SSAddIn.Application.Undo();
                                Globals.SSAddIn.Application.EnableEvents = true;
                                AddinUtilities.ShowWarningMsg(EncryptedStrings.Get(101959));
                                AddinUtilities.FinalReleaseComObject(dynamicColumnsName);
                                return;
                            }
                        }

                        // When the named cell holds a value, its text is checked against the
                        // expected format for the active sheet. Invalid text stops processing
                        // without undoing the edit.
                        if (dynamicColumnsName != null && dynamicColumnsName.RefersToRange.Value2 != null)
                        {
                            string relativeAddress = ExcelWorkbookUtilities.GetRelativeCellAddress(objWB, dynamicColumnsName.Name);
                            bool isValid = ValidateDynamicReadOnyColumnsFormat(dynamicColumnsName.RefersToRange.Value2.ToString(), relativeAddress, ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Name);
                            if (!isValid)
                            {
                                AddinUtilities.FinalReleaseComObject(dynamicColumnsName);
                                return;
                            }
                        }
                    }
                }

                // Until import data has been refreshed after the export settings changed, every
                // edit is reverted and a two-part message is shown.
                if (!IsImportDataRefreshedAfterExportModified)
                {
                    Globals.SSAddIn.Application.EnableEvents = false;
                    try
                    {
                        Globals.SSAddIn.Application.Undo();
                    }
                    catch
                    {
                        LogHandler.LogInfoLevelDebug(EncryptedStrings.Get(101825), MethodBase.GetCurrentMethod().Name);
                    }
                    Globals.SSAddIn.Application.EnableEvents = true;
                    MessageBox.Show(string.Concat(EncryptedStrings.Get(102178), Environment.NewLine, Environment.NewLine, EncryptedStrings.Get(102324)), "", MessageBoxButtons.OK);
                    return;
                }

                Excel.Range changedRange;
                // On an unprotected sheet, only visible cells are processed, so rows hidden by
                // filters are skipped. If Intersect finds no overlap it returns null and the whole
                // Target is used. Protected sheets skip SpecialCells and use Target as it is.
                if (!Target.Worksheet.ProtectContents)
                {
                    changedRange = Globals.SSAddIn.Application.Intersect(Target, Target.SpecialCells(Excel.XlCellType.xlCellTypeVisible, Type.Missing));
                    if (changedRange == null)
                    {
                        changedRange = Target;
                    }
                }
                else
                {
                    changedRange = Target;
                }

                // Bounds are inclusive. For example, an area at C4 spanning 3 rows by 2 columns
                // gives columns 3 to 4 and rows 4 to 6.
                int areaCount = changedRange.Areas.Count;
                for (int areaIndex = 1; areaIndex <= areaCount; areaIndex++)
                {
                    Excel.Range area = changedRange.Areas[areaIndex];
                    int firstColumn = area.Column;
                    int lastColumn = firstColumn + area.Columns.Count - 1;
                    int firstRow = area.Row;
                    int lastRow = firstRow + area.Rows.Count - 1;
                    bool isPastedOverTableBorder = false;
                    bool isChangeReverted = false;
                    bool isColumnAddedToTable = false;
                    string worksheetName = area.Worksheet.Name;
                    string managedWorksheetName = SSStaticSheetNamesExtensions.GetStaticSheetName(objPersistedDocSettings.lstSSManagedSheetNames, area.Worksheet);

                    // Only export settings whose ManagedSheetName equals the area sheet's static
                    // managed name are checked.
                    foreach (SSExportSetting exportSetting in objPersistedDocSettings.lstSSExportSettings.FindAll(es => IsExportSettingForSheet(es, managedWorksheetName)))
                    {
                        int firstTableColumn = SSExportSettingsExtensions.GetFirstAbsoluteColumn(exportSetting, area.Worksheet);
                        int lastTableColumn = SSExportSettingsExtensions.GetLastAbsoluteColumn(exportSetting, area.Worksheet);
                        int firstDataRow = SSExportSettingsExtensions.GetFirstAbsoluteRow_ExclHeader(exportSetting, area.Worksheet);
                        // With headers, the table starts one row above its data. For example, data
                        // starting at row 5 gives a table start of row 4.
                        int firstTableRow = exportSetting.HeadersInFirstRow ? firstDataRow - 1 : firstDataRow;
                        int lastTableRow = SSExportSettingsExtensions.GetLastAbsoluteRow(exportSetting, area.Worksheet);

                        // An area fully left or right of this export table, or above its data,
                        // skips only this export setting; the others and the remaining areas are
                        // still handled.
                        if (firstColumn < firstTableColumn && lastColumn < firstTableColumn)
                        {
                            continue;
                        }
                        if (lastColumn > lastTableColumn && firstColumn > lastTableColumn)
                        {
                            continue;
                        }
                        // The above-the-data skip applies only with headers; without them, an area
                        // above the table still goes on to the checks below.
                        if (exportSetting.HeadersInFirstRow && lastRow < firstDataRow)
                        {
                            continue;
                        }

                        // An area anchored at the table's top-left cell that is smaller than the
                        // table is reverted, and the handler returns, skipping the remaining
                        // areas. Rows.Count - 1 discounts the header row: an 11-row area against
                        // 10 primary keys gives 10, which is not less than 10, so the area passes.
                        if (firstColumn == firstTableColumn && firstRow == firstTableRow)
                        {
                            if (area.Rows.Count - 1 < exportSetting.lstPrimaryKeysBeforeChange.Count || area.Columns.Count < exportSetting.lstSpreadsheetColumns.Count)
                            {
                                Globals.SSAddIn.Application.EnableEvents = false;
                                try
                                {
                                    Globals.SSAddIn.Application.Undo();
                                }
                                catch
                                {
                                    LogHandler.LogInfoLevelDebug(EncryptedStrings.Get(102433), MethodBase.GetCurrentMethod().Name);
                                }
                                Globals.SSAddIn.Application.EnableEvents = true;
                                return;
                            }
                        }

                        // An area anchored at the same corner but larger than the table stops the
                        // handler with no undo and no processing. For example, 12 rows against 10
                        // keys gives 11 > 10, so it returns.
                        if (firstColumn == firstTableColumn && firstRow == firstTableRow)
                        {
                            if (area.Rows.Count - 1 > exportSetting.lstPrimaryKeysBeforeChange.Count || area.Columns.Count > exportSetting.lstSpreadsheetColumns.Count)
                            {
                                return;
                            }
                        }

                        // With headers, an area that starts above the header row and reaches into
                        // the data rows is reverted.
                        if (exportSetting.HeadersInFirstRow && firstRow < firstDataRow - 1 && lastRow >= firstDataRow)
                        {
                            Globals.SSAddIn.Application.EnableEvents = false;
                            try
                            {
                                Globals.SSAddIn.Application.Undo();
                            }
                            catch
                            {
                                LogHandler.LogInfoLevelDebug(EncryptedStrings.Get(102514), MethodBase.GetCurrentMethod().Name);
                            }
                            Globals.SSAddIn.Application.EnableEvents = true;
                            return;
                        }

                        int tableRowCount = 0;
                        int tableEndRow = 0;
                        // The table is found through the sheet name and the setting's full range;
                        // it is null when that range is not inside a ListObject. tableEndRow is
                        // the table's first row plus the stored row count.
                        Excel.ListObject listObject = (Excel.ListObject)Globals.SSAddIn.Application.Worksheets[worksheetName].Range[exportSetting.RefersToFullRange].ListObject;
                        if (listObject != null)
                        {
                            tableRowCount = listObject.ListRows.Count;
                            tableEndRow = listObject.Range.Row + exportSetting.iNumberOfRowsInTable;

                            // An area that covers the whole table exactly, while the row count
                            // still equals the number of primary keys, is reverted and the handler
                            // returns.
                            if (listObject.Range.Row == area.Row)
                            {
                                if (listObject.Range.Rows.Count == area.Rows.Count && firstColumn == firstTableColumn)
                                {
                                    if (area.Columns.Count == listObject.ListColumns.Count)
                                    {
                                        if (listObject.ListRows.Count == exportSetting.lstPrimaryKeysBeforeChange.Count)
                                        {
                                            Globals.SSAddIn.Application.EnableEvents = false;
                                            try
                                            {
                                                Globals.SSAddIn.Application.Undo();
                                            }
                                            catch
                                            {
                                                LogHandler.LogInfoLevelDebug(EncryptedStrings.Get(102638), MethodBase.GetCurrentMethod().Name);
                                            }
                                            Globals.SSAddIn.Application.EnableEvents = true;
                                            return;
                                        }
                                    }
                                }
                            }

                            // An area running past the right edge, on a table that now has more
                            // columns than configured, is flagged and undone. Processing still
                            // continues so that GetDataFromCellsInRange sees the flag.
                            if (lastColumn > lastTableColumn && firstColumn <= lastTableColumn)
                            {
                                if (listObject.ListColumns.Count > exportSetting.lstSpreadsheetColumns.Count)
                                {
                                    isColumnAddedToTable = true;
                                    Globals.SSAddIn.Application.EnableEvents = false;
                                    try
                                    {
                                        Globals.SSAddIn.Application.Undo();
                                    }
                                    catch
                                    {
                                        LogHandler.LogInfoLevelDebug(EncryptedStrings.Get(102514), MethodBase.GetCurrentMethod().Name);
                                    }
                                    Globals.SSAddIn.Application.EnableEvents = true;
                                }
                            }

                            // The table has grown beyond its stored row count, and the area does
                            // not start at the table's top, so the paste is treated as crossing
                            // the table border.
                            if (tableRowCount > exportSetting.iNumberOfRowsInTable)
                            {
                                if (listObject.Range.Row != area.Row)
                                {
                                    isPastedOverTableBorder = true;
                                }
                            }

                            // The first event of such a paste is marked when the selection starts
                            // at or above tableEndRow and ends below it. For example, with
                            // tableEndRow 20 and a selection over rows 18 to 23, 18 <= 20 and 23 >
                            // 20, so the flag is set.
                            if (isPastedOverTableBorder && !pasteOverTableBorderFirstEventFired)
                            {
                                if (((Excel.Range)Globals.SSAddIn.Application.Selection).Row <= tableEndRow)
                                {
                                    int selectionRow = ((Excel.Range)Globals.SSAddIn.Application.Selection).Row;
                                    if (selectionRow + ((Excel.Range)Globals.SSAddIn.Application.Selection).Rows.Count - 1 > tableEndRow)
                                    {
                                        pasteOverTableBorderFirstEventFired = true;
                                    }
                                }
                            }
                        }

                        // The return value tells whether the area's change was reverted. The steps
                        // below act only on kept changes. The dynamic columns text is null when no
                        // name applies.
                        isChangeReverted = GetDataFromCellsInRange(area, exportSetting, false, isPastedOverTableBorder, pasteOverTableBorderFirstEventFired, isColumnAddedToTable,
                            dynamicColumnsName?.RefersToRange.Value2?.ToString(), objPersistedDocSettings.NullValueIdentifier);

                        // For exports created by a designer setting, the table grows to include
                        // changes below its data body that overlap the body's columns. For
                        // example, with a body on rows 5 to 14 and a change ending at row 16, the
                        // stored count becomes 12 and the table is resized from the header row 4
                        // to row 16.
                        if (objPersistedDocSettings.lstSSDesignerSettings.Find(ds => IsDesignerSettingForExport(ds, exportSetting)) != null && !isChangeReverted)
                        {
                            Excel.Range exportRange = Target.Worksheet.Range[exportSetting.RefersToFullRange];
                            if (exportRange.ListObject != null)
                            {
                                int lastChangedRow = area.Row + area.Rows.Count - 1;
                                int firstBodyRow = exportRange.ListObject.DataBodyRange.Row;
                                int lastBodyRow = firstBodyRow + exportRange.ListObject.DataBodyRange.Rows.Count - 1;
                                if (lastChangedRow > lastBodyRow)
                                {
                                    int firstBodyColumn = exportRange.ListObject.DataBodyRange.Column;
                                    int lastBodyColumn = firstBodyColumn + exportRange.ListObject.DataBodyRange.Columns.Count - 1;
                                    int firstChangedColumn = area.Column;
                                    int lastChangedColumn = firstChangedColumn + area.Columns.Count - 1;
                                    // Only the first or last changed column is tested against the
                                    // body, so an area wider than the body on both sides does not
                                    // resize the table.
                                    if (firstChangedColumn >= firstBodyColumn && firstChangedColumn <= lastBodyColumn || lastChangedColumn >= firstBodyColumn && lastChangedColumn <= lastBodyColumn)
                                    {
                                        exportSetting.iNumberOfRowsInTable = lastChangedRow - firstBodyRow + 1;
                                        Globals.SSAddIn.Application.EnableEvents = false;
                                        exportRange.ListObject.Resize(Target.Worksheet.Range[Target.Worksheet.Cells[firstBodyRow - 1, firstBodyColumn], Target.Worksheet.Cells[lastChangedRow, lastBodyColumn]]);
                                        Globals.SSAddIn.Application.EnableEvents = true;
                                    }
                                }
                            }
                            AddinUtilities.FinalReleaseComObject(exportRange);
                        }

                        // Setting StatusBar to false hands the status bar back to Excel.
                        Globals.SSAddIn.Application.StatusBar = false;

                        // After a border paste that was kept, the stored row count follows the
                        // table's actual row count.
                        if (isPastedOverTableBorder && !isChangeReverted)
                        {
                            exportSetting.iNumberOfRowsInTable = listObject.ListRows.Count;
                        }

                        // In user mode, each kept change clears the undo stack, except during the
                        // first event of a border paste.
                        if (objDocumentUserMode == SSDocumentMode.UserMode && !isChangeReverted)
                        {
                            if (!pasteOverTableBorderFirstEventFired)
                            {
                                ExcelWorksheetUtilities.ClearUndo(area.Worksheet, objPersistedDocSettings);
                            }
                        }
                        // The flag is reset after every export setting, so the next setting starts
                        // unflagged.
                        pasteOverTableBorderFirstEventFired = false;

                        if (listObject != null)
                        {
                            // The totals row is switched off with events disabled so that the
                            // change is not handled here again.
                            if (listObject.ShowTotals)
                            {
                                Globals.SSAddIn.Application.EnableEvents = false;
                                listObject.ShowTotals = false;
                                Globals.SSAddIn.Application.EnableEvents = true;
                            }
                        }
                        AddinUtilities.FinalReleaseComObject(listObject);
                    }
                    AddinUtilities.FinalReleaseComObject(area);
                }
                AddinUtilities.FinalReleaseComObject(changedRange);
                // Released once every area and export setting has read it.
                AddinUtilities.FinalReleaseComObject(dynamicColumnsName);
            }
            catch (Exception ex)
            {
                // Any exception above could leave events disabled partway through an undo, so
                // events, screen updating and the status bar are restored before the error is
                // logged and a warning is shown.
                Globals.SSAddIn.Application.StatusBar = false;
                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(EncryptedStrings.Get(102784));
            }
        }

        /// <summary>
        /// True when the workbook name at nameIndex is the setting's dynamic read-only columns name.
        /// </summary>
        private bool IsDesignerSettingForNameIndex(SSDesignerSetting designerSetting, int nameIndex)
        {
            // The length check comes first, so settings with an empty name never match. The name
            // at the given index is read through COM on every call.
            return designerSetting.DynamicReadOnlyColumnsNamedRange.Length > 0 &&
                   objWB.Names.Item(nameIndex, Type.Missing, Type.Missing).Name == designerSetting.DynamicReadOnlyColumnsNamedRange;
        }

        /// <summary>
        /// Matches on the static managed sheet name from GetStaticSheetName, not on the worksheet's
        /// current Name.
        /// </summary>
        private bool IsExportSettingForSheet(SSExportSetting exportSetting, string managedWorksheetName)
        {
            return exportSetting.ManagedSheetName == managedWorksheetName;
        }

        /// <summary>
        /// Links an export to the designer setting that created it by comparing their IDs.
        /// </summary>
        private bool IsDesignerSettingForExport(SSDesignerSetting designerSetting, SSExportSetting exportSetting)
        {
            return designerSetting.SSDesignerSettingID == exportSetting.CreatedBySSDesignerSettingID;
        }
    }
}
