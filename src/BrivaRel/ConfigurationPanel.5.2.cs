/*
 * Handles the change events raised by the configuration panel's tabs (refresh, columns, filters,
 * sorting, pivoting) and applies them to the designer settings of one managed sheet held in
 * _objDocSettings. Each handler finds the matching SSDesignerSettingData, calls
 * OverwriteDataChanges before replacing most settings, and copies the event's new values into it.
 * It then calls Designer.GenerateImportAndExportFromDesignSetting with the workbook and
 * _SQLPasswordNotStoredInDoc. Most paths then save the document settings and refresh the affected
 * tabs. Every handler catches all exceptions, logs the full exception text under the current
 * method name, and shows one generic warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Database;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {
        /// <summary>
        /// Refreshes the database tab, then maps the active worksheet to its managed static sheet
        /// name through GetOrAddStaticSheetName and rebuilds the whole panel for that name.
        /// </summary>
        private void OnRefreshClicked(object sender)
        {
            try
            {
                ucSelectDatabase.RefreshDatabaseTab();

                var activeStaticSheetName = _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                UpdateConfigurationPanel(activeStaticSheetName);
            }
            catch (Exception ex)
            {
                // The full exception text goes only to the log, tagged with this method's name;
                // the user sees only the fixed friendly message.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(RangeUpdateUtilities.FriendlyErrorNoLogMsg);
            }
        }

        /// <summary>
        /// Has two paths. When the event carries new key column names, only the key and read-only
        /// flags are rewritten. Otherwise the whole column list, lookups and identity column are
        /// replaced after the overwrite check. Both paths then regenerate import/export, refresh
        /// the Columns and Settings tabs, and save.
        /// </summary>
        private void OnColumnsChanged(object sender, ColumnsTabContent.OnColumnSettingsChangedEventArgs e)
        {
            try
            {
                // The setting is found through the lookup's MatchingManagedSheetName, not the
                // active sheet; when nothing matches, the event is ignored.
                var objSSDesignerSettingData = _objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == e.DesignerLookup.MatchingManagedSheetName);
                var bNewIsKeyFound = false;
                if (objSSDesignerSettingData != null)
                {
                    //Check if there are keys changed
                    if (e.lstNewKeyColumns.Count > 0)
                    {
                        //Check if some of the columns changed
                        var lstTemp = objSSDesignerSettingData.lstColumnSettings.FindAll(x => x.IsKeyColumn).Select(x => x.DatabaseColumnInfo.DatabaseColumnName).OrderBy(x => x).ToList();
                        // Existing keys are sorted before joining, but the new list is joined in
                        // the order given. For example, existing keys Id and Code give "CodeId",
                        // and new keys [Code, Id] also give "CodeId", so nothing changes. New keys
                        // [Id, Code] give "IdCode", so that order is treated as a change.
                        if (string.Join("", lstTemp) != string.Join("", e.lstNewKeyColumns))
                        {
                            // This flag reaches the generator as its last argument; it is true
                            // only when the key set was rewritten here.
                            bNewIsKeyFound = true;
                            foreach (var objColumnSetting in objSSDesignerSettingData.lstColumnSettings)
                            {
                                // New keys become key and read-only columns, and former keys that
                                // were dropped lose both flags. Columns that were never keys keep
                                // their current read-only state.
                                if (e.lstNewKeyColumns.Contains(objColumnSetting.DatabaseColumnInfo.DatabaseColumnName))
                                {
                                    objColumnSetting.IsKeyColumn = true;
                                    objColumnSetting.IsReadOnly = true;
                                }
                                else
                                {
                                    if (objColumnSetting.IsKeyColumn)
                                    {
                                        objColumnSetting.IsKeyColumn = false;
                                        objColumnSetting.IsReadOnly = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A false result leaves every setting untouched and skips regeneration and
                        // saving.
                        if (!OverwriteDataChanges(objSSDesignerSettingData))
                            return;

                        // The action is tracked only while the setting is not yet marked as edited
                        // by the user.
                        if (!objSSDesignerSettingData.UpdatedByUser)
                            UsageTracking.TrackAction("Configuration_Changed");

                        // The list is emptied and refilled rather than reassigned, so the setting
                        // keeps the same list object, now holding the event's column objects.
                        objSSDesignerSettingData.lstColumnSettings.Clear();
                        objSSDesignerSettingData.lstColumnSettings.AddRange(e.lstColumnSettings);

                        objSSDesignerSettingData.UpdatedByUser = e.UpdatedByUser;

                        objSSDesignerSettingData.ViewsUpdatableBaseTable = e.UpdatableBaseTable;

                        // The identity column is recomputed only for TABLE settings: it is set to
                        // the first column flagged IsIdentity, or to an empty string when there is
                        // none.
                        if (objSSDesignerSettingData.TableType == SSTableType.TABLE)
                        {
                            if (objSSDesignerSettingData.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity) != null)
                                objSSDesignerSettingData.IdentityColumn = objSSDesignerSettingData.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity).DatabaseColumnInfo.DatabaseColumnName;
                            else
                                objSSDesignerSettingData.IdentityColumn = "";

                        }

                        // A non-empty column name on the lookup means a lookup was edited or
                        // deleted. Every stored lookup for that column is removed, and one copy is
                        // added back unless it was deleted, so at most one remains for that column
                        // afterwards.
                        if (e.DesignerLookup.DatabaseColumnName.Length > 0)
                        {
                            //Lookup was deleted or modified
                            int intCountDeleted = objSSDesignerSettingData.lstColumnLookups.RemoveAll(x => x.DatabaseColumnName == e.DesignerLookup.DatabaseColumnName);

                            if (!e.IsLookupDeleted)//Lookup was changed
                                objSSDesignerSettingData.lstColumnLookups.Add(new SSDesignerColumnLookup(e.DesignerLookup));

                            _objDocSettings.ShowWarningForNonUniqueDDLValues = false;
                        }
                    }

                    // The event's ExcelTableColumnChange and the key-change flag are passed
                    // through to the generator. The Columns tab is redrawn afterwards using the
                    // event's first displayed scrolling row index.
                    Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSettingData, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, e.ExcelTableColumnChange, bNewIsKeyFound);

                    ucTableColumns.UpdateColumnsTab(objSSDesignerSettingData, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, e.FirstDisplayedScrollingRowIndex);
                    ucSettingsTab.UpdateSettingsTab(objSSDesignerSettingData);

                    // Saves the document settings of the active workbook, so the new configuration
                    // persists after the tabs are refreshed.
                    SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();

                    ucTableColumns.Focus();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(RangeUpdateUtilities.FriendlyErrorNoLogMsg);
            }
        }

        private void OnFiltersChanged(object sender, FiltersTabContent.OnFilterSettingsChangedEventArgs e)
        {
            try
            {
                // Unlike the columns handler, the setting is resolved from the active worksheet
                // through GetStaticSheetName.
                var objSSDesignerSettingData = _objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet));
                if (objSSDesignerSettingData != null)
                {
                    if (!OverwriteDataChanges(objSSDesignerSettingData))
                        return;

                    // Tracks only the change that adds filters to a setting that had none.
                    if (objSSDesignerSettingData.lstFilterSettings.Count == 0)
                        UsageTracking.TrackAction("Filter_changed");

                    objSSDesignerSettingData.lstFilterSettings.Clear();

                    // Each incoming filter is wrapped in a new SSDesignerFilter instead of being
                    // stored directly.
                    foreach (var objFilterSetting in e.lstFiltersSettings)
                        objSSDesignerSettingData.lstFilterSettings.Add(new SSDesignerFilter(objFilterSetting));

                    // Only a non-empty filter list marks the setting as edited; removing all
                    // filters leaves UpdatedByUser as it was.
                    if (objSSDesignerSettingData.lstFilterSettings.Count > 0)
                        objSSDesignerSettingData.UpdatedByUser = true;

                    // A preview limit of -1 is stored when all rows are requested; otherwise the
                    // limit is 10000.
                    if (e.bShowAllRows)
                        objSSDesignerSettingData.PreviewLimit = -1;
                    else
                        objSSDesignerSettingData.PreviewLimit = 10000;

                    // A new, empty SSExcelTableChanges is passed because filters do not add or
                    // remove table columns.
                    Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSettingData, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new BrivaRel.GarvaNor.SSExcelTableChanges(), true);
                    SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(RangeUpdateUtilities.FriendlyErrorNoLogMsg);
            }
        }

        private void OnSortingChanged(object sender, SortTabContent.OnSortSettingsChangedEventArgs e)
        {
            try
            {
                // As with filters, the setting is taken from the active worksheet's static name.
                var objSSDesignerSettingData = _objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet));
                if (objSSDesignerSettingData != null)
                {
                    if (!OverwriteDataChanges(objSSDesignerSettingData))
                        return;

                    // Tracks only the first time sorting is set on a setting that had none.
                    if (objSSDesignerSettingData.lstSortSettings.Count == 0)
                        UsageTracking.TrackAction("Sort_changed");

                    objSSDesignerSettingData.lstSortSettings.Clear();
                    // Unlike filters, the event's sort objects are added as they are, so the
                    // setting and the event share the same instances.
                    objSSDesignerSettingData.lstSortSettings.AddRange(e.lstSortsSettings);
                    // Clearing all sorts does not reset UpdatedByUser.
                    if (objSSDesignerSettingData.lstSortSettings.Count > 0)
                        objSSDesignerSettingData.UpdatedByUser = true;

                    // Sorting changes no table columns, so an empty change record is passed, as in
                    // the filters handler.
                    Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSettingData, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new BrivaRel.GarvaNor.SSExcelTableChanges(), true);
                    SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(RangeUpdateUtilities.FriendlyErrorNoLogMsg);
            }
        }

        /// <summary>
        /// An empty key list or an empty key or value column name turns pivoting off. Otherwise the
        /// key columns are confirmed or chosen, the column insert or delete between old and new
        /// pivot keys is worked out, the old pivot is reset, and the new pivot key and value
        /// columns are applied. The setting is then regenerated and saved.
        /// </summary>
        private void OnPivotingChanged(object sender, PivotTabContent.OnPivotingChangedEventArgs e)
        {
            // Set when the pivot key or value column itself changes. It makes non-key columns
            // read-only and is passed to the generator.
            bool blIsContinuousKeyInSelection = false;
            // Stays as a "no column change" record unless only the number of pivot keys differs.
            SSExcelTableChanges objExcelTableChanges = new SSExcelTableChanges();

            try
            {
                var objSSDesignerSettingData = _objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == e.DesignerLookup.MatchingManagedSheetName);
                if (objSSDesignerSettingData != null)
                {
                    // With no pivot to remove, this branch does nothing but return.
                    if (e.lstPivotKeys.Count == 0 || e.strNewPivotKeyColumn.Length == 0 || e.strNewPivotValueColumn.Length == 0)
                    {
                        //Pivot disabled, or it is being opened
                        if (objSSDesignerSettingData.HasPivotedColumns())
                        {
                            //Reset the formatting for custom columns back to the original column attributes
                            SSDesignerColumn objPivotValueSettingDataElement = objSSDesignerSettingData.GetPivotValueColumn();
                            // Restores the value column's header to its database name and hides
                            // the pivot key column before both names are cleared.
                            objPivotValueSettingDataElement.CustomColumnName = objPivotValueSettingDataElement.DatabaseColumnInfo.DatabaseColumnName;

                            objSSDesignerSettingData.GetPivotKeyColumn().ShowColumn = false;

                            //Clear setting to disable pivoting
                            objSSDesignerSettingData.lstPivotedColumns.Clear();
                            objSSDesignerSettingData.PivotKeyColumn = "";
                            objSSDesignerSettingData.PivotValueColumn = "";

                            // The identity column, hidden while pivoting, is shown again.
                            var objSSDesignerColumn = objSSDesignerSettingData.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity);
                            if (objSSDesignerColumn != null)
                                objSSDesignerColumn.ShowColumn = true;

                            objSSDesignerSettingData.UpdatedByUser = false;

                            // Here the Columns tab is refreshed before regeneration, and false is
                            // passed as the generator's last argument.
                            ucTableColumns.UpdateColumnsTab(objSSDesignerSettingData, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                            Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSettingData, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, objExcelTableChanges, false);
                        }
                        return;

                    }

                    List<string> lstKeyColumns = objSSDesignerSettingData.lstColumnSettings.FindAll(x => x.IsKeyColumn).Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToList();
                    var strPrimaryKeyUsed = "";
                    // The key dialog opens when AreTableRowsUnique returns a non-empty list, or
                    // when non-unique keys are allowed and fewer than two keys are set. Only the
                    // list's count is used; strPrimaryKeyUsed is filled but not read here.
                    if (Database.Metadata.AreTableRowsUnique(objSSDesignerSettingData.MappedToDatabase, objSSDesignerSettingData.MappedToSchema, objSSDesignerSettingData.MappedToTable, lstKeyColumns, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, ref strPrimaryKeyUsed).Count > 0 || (objSSDesignerSettingData.PivotAllowNonUniqueKeys && lstKeyColumns.Count < 2))
                    {
                        List<DatabaseColumnInfo> lstAllColumns = objSSDesignerSettingData.lstColumnSettings.Select(x => x.DatabaseColumnInfo).ToList();
                        dlgSelectKeyColumn objdlgSelectKeyColumn = new dlgSelectKeyColumn(objSSDesignerSettingData.MappedToDatabase, objSSDesignerSettingData.MappedToSchema, objSSDesignerSettingData.MappedToTable, lstAllColumns, lstKeyColumns, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, true, e.strNewPivotKeyColumn, e.strNewPivotValueColumn, objSSDesignerSettingData.PivotAllowNonUniqueKeys);

                        // The dialog is shown modally, owned by the Excel window, and that window
                        // handle is released afterwards.
                        NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        objdlgSelectKeyColumn.ShowDialog(objExcelWindow);
                        objExcelWindow.ReleaseHandle();

                        // Cancelling rebuilds the panel from the stored setting, so the tab's
                        // pending pivot choice is dropped.
                        if (objdlgSelectKeyColumn.DialogResult != System.Windows.Forms.DialogResult.OK)
                        {
                            UpdateConfigurationPanel(objSSDesignerSettingData.ManagedSheetName);
                            return;
                        }

                        // All key flags are cleared first, then only the dialog's selected columns
                        // become keys and read-only. A selected name with no matching column makes
                        // Find return null, and the exception lands in the catch below.
                        objSSDesignerSettingData.PivotAllowNonUniqueKeys = objdlgSelectKeyColumn.AllowNonUniqueKeys;

                        foreach (SSDesignerColumn objSetting in objSSDesignerSettingData.lstColumnSettings.FindAll(x => x.IsKeyColumn))
                        {
                            objSetting.IsKeyColumn = false;
                        }

                        foreach (string strKeyColumn in objdlgSelectKeyColumn.lstSelectedKeyColumns)
                        {
                            objSSDesignerSettingData.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == strKeyColumn).IsKeyColumn = true;
                            objSSDesignerSettingData.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == strKeyColumn).IsReadOnly = true;
                        }
                    }


                    // Pivoting clears the formula flag on every column.
                    foreach (SSDesignerColumn objSetting in objSSDesignerSettingData.lstColumnSettings.FindAll(x => x.IsFormulaColumn))
                    {
                        objSetting.IsFormulaColumn = false;
                    }


                    // The column number of the upper-left cell is used to shift table-relative
                    // column indexes into worksheet positions below.
                    int intIndex = objSSDesignerSettingData.UpperLeftCell.GetExcelColumnNumberFromName();

                    //Determine if SQL table insert or update commands will need to take place, to complete the pivoting
                    if (objSSDesignerSettingData.PivotKeyColumn != e.strNewPivotKeyColumn || objSSDesignerSettingData.PivotValueColumn != e.strNewPivotValueColumn)
                    {
                        // A different key or value column counts as a full re-pivot, so the insert
                        // and delete counting below is skipped.
                        blIsContinuousKeyInSelection = true;
                    }
                    else
                    {
                        //Determine columns deleted, and new columns inserted
                        if (e.lstPivotKeys.Count > objSSDesignerSettingData.lstPivotedColumns.Count)
                        {
                            // For example, 3 pivoted columns and 5 new keys record an insert of 2.
                            // The index is the value column's table index plus the old pivot count
                            // minus 1, plus intIndex minus 1. So a table index of 4 with intIndex
                            // 2 gives 4 + 3 - 1 + 2 - 1 = 7.
                            objExcelTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.NewColumnsInserted;
                            objExcelTableChanges.PivotColumnsChangeCount = e.lstPivotKeys.Count - objSSDesignerSettingData.lstPivotedColumns.Count;

                            objExcelTableChanges.CurrentExcelColumnIndex = objSSDesignerSettingData.GetExcelTableIndexForColumn(objSSDesignerSettingData.GetPivotValueColumn()) + objSSDesignerSettingData.lstPivotedColumns.Count - 1 + intIndex - 1;
                        }
                        if (e.lstPivotKeys.Count < objSSDesignerSettingData.lstPivotedColumns.Count)
                        {
                            // For example, 5 pivoted columns and 3 new keys record a deletion of
                            // 2, with the index computed the same way from the old pivot count.
                            objExcelTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnsDeleted;
                            objExcelTableChanges.PivotColumnsChangeCount = objSSDesignerSettingData.lstPivotedColumns.Count - e.lstPivotKeys.Count;

                            objExcelTableChanges.CurrentExcelColumnIndex = objSSDesignerSettingData.GetExcelTableIndexForColumn(objSSDesignerSettingData.GetPivotValueColumn()) + objSSDesignerSettingData.lstPivotedColumns.Count - 1 + intIndex - 1;
                        }
                    }

                    // Declining returns before the pivot list, key and value columns are replaced.
                    if (!OverwriteDataChanges(objSSDesignerSettingData))
                        return;

                    // The old pivot is reset: its key column is hidden and its value column gets
                    // its database name back. Both lookups are null-checked because either column
                    // may not be found.
                    if (objSSDesignerSettingData.lstPivotedColumns.Count > 0)
                    {
                        //Reset the formatting for custom columns back to the original column attributes
                        var pivotKeyColumn = objSSDesignerSettingData.GetPivotKeyColumn();
                        if (pivotKeyColumn != null) pivotKeyColumn.ShowColumn = false;

                        var pivotValueColumn = objSSDesignerSettingData.GetPivotValueColumn();
                        if (pivotValueColumn != null) pivotValueColumn.CustomColumnName = pivotValueColumn.DatabaseColumnInfo.DatabaseColumnName;

                        objSSDesignerSettingData.lstPivotedColumns.Clear();
                    }

                    // The new pivot list is the event's keys in the order given.
                    objSSDesignerSettingData.lstPivotedColumns.AddRange(e.lstPivotKeys);

                    // This must run before PivotKeyColumn is reassigned below, so that
                    // GetPivotKeyColumn still returns the old key column, which then loses its key
                    // flag.
                    if (objSSDesignerSettingData.PivotKeyColumn.Length > 0)
                    {
                        if (objSSDesignerSettingData.PivotKeyColumn != e.strNewPivotKeyColumn)
                        {
                            objSSDesignerSettingData.GetPivotKeyColumn().IsKeyColumn = false;
                        }
                    }

                    objSSDesignerSettingData.PivotKeyColumn = e.strNewPivotKeyColumn;
                    objSSDesignerSettingData.PivotValueColumn = e.strNewPivotValueColumn;

                    //Pivot settings changed, update the values
                    var objSSDesignerColumn = objSSDesignerSettingData.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity);
                    if (objSSDesignerColumn != null)
                    {
                        objSSDesignerColumn.ShowColumn = false;
                        objSSDesignerColumn.IsKeyColumn = false;
                    }

                    // The pivot key column's values become headers, so the column itself is hidden
                    // and is not a key.
                    var pivotColumnSetting = objSSDesignerSettingData.GetPivotKeyColumn();
                    if (pivotColumnSetting != null)
                    {
                        pivotColumnSetting.ShowColumn = false;
                        pivotColumnSetting.IsKeyColumn = false;
                    }

                    var pivotValueColumnSetting = objSSDesignerSettingData.GetPivotValueColumn();
                    if (pivotValueColumnSetting != null)
                    {
                        // The value column gets the default pivot header name and stays editable,
                        // since its cells carry the pivoted values.
                        pivotValueColumnSetting.CustomColumnName = SSConfigurationSettings.DefaultPivotValueColumnName;
                        pivotValueColumnSetting.IsReadOnly = false;
                    }

                    //Make all non-key columns read-only since a continuous pivoted key range is in the selection
                    if (blIsContinuousKeyInSelection)
                    {
                        // After a re-pivot, every column that is neither a key nor the pivot value
                        // column becomes read-only.
                        foreach(SSDesignerColumn objSSDesignerColumnDef in objSSDesignerSettingData.lstColumnSettings)
                        {
                            if (!objSSDesignerColumnDef.IsKeyColumn)
                            {
                                if (objSSDesignerColumnDef.DatabaseColumnInfo.DatabaseColumnName != objSSDesignerSettingData.PivotValueColumn)
                                    objSSDesignerColumnDef.IsReadOnly = true;
                            }
                        }
                    }

                    // UpdatedByUser is reset after every pivot change.
                    objSSDesignerSettingData.UpdatedByUser = false;

                    ucTableColumns.UpdateColumnsTab(objSSDesignerSettingData, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    // The change record and re-pivot flag computed above decide how the generator
                    // adjusts the Excel table's columns.
                    Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSettingData, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, objExcelTableChanges, blIsContinuousKeyInSelection);
                    SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();

                }
            }
            catch (Exception ex)
            {
                // Errors from any step, including the dialog and the metadata query, end up here
                // and leave earlier in-memory changes as they were.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(RangeUpdateUtilities.FriendlyErrorNoLogMsg);
            }
        }
    }
}
