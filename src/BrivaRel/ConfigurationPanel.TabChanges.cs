/*
 * Handles the change events raised by the configuration panel's Refresh button and its Columns,
 * Filters, Sort and Pivot tabs for the active worksheet. Each tab handler finds the active sheet's
 * designer setting by its static managed sheet name in _objDocSettings and changes that setting in
 * place. It then calls Designer.GenerateImportAndExportFromDesignSetting to rebuild the sheet and
 * saves the workbook's document settings. Most paths first ask OverwriteDataChanges and stop if it
 * returns false, so a declined prompt leaves the setting untouched. Any exception is logged with
 * the handler's name and shown to the user as a generic warning, and the save is skipped.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Excel = Microsoft.Office.Interop.Excel;


namespace BrivaRel
{
  public partial class ConfigurationPanel : UserControl
  {
    /// <summary>
    /// Reloads the database tab, then rebuilds the whole panel for whichever worksheet is active at
    /// the moment of the click.
    /// </summary>
    private void OnRefreshClicked(object sender)
    {
      try
      {
        // Refresh the SelectDatabase tab
        bool bVersionCompatibleWithExcelDCPlugin = ucSelectDatabase.RefreshDatabaseTab();

        SSManagedSheetNames LstSSManagedSheetNames = _objDocSettings.lstSSManagedSheetNames;
        // Instead of returning wsSheetName.Name; we fetch the corresponding static name for this worksheet from its name collection.
        string CurrentSheetName = LstSSManagedSheetNames.GetOrAddStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

        UpdateConfigurationPanel(CurrentSheetName);
      }
      catch (Exception ex)
      {
        // The full exception text is logged under the current method's name, taken by reflection,
        // before the user sees the generic warning.
        AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(
            "Excel DataConnectPlugin has encountered an internal error. Please retry the operation and contact DataConnectPlugin team at support@helpdesk.example if the problem persists.");
      }

    }

    #region Columns tab subs for Add/Modify columns
    /// <summary>
    /// Works in one of three ways: a key-column-only change with no prompt, a full column
    /// replacement after OverwriteDataChanges agrees, or an early return when the user declines.
    /// </summary>
    private void OnColumnsChanged(object sender, ColumnsTabContent.OnColumnSettingsChangedEventArgs e)
    {
      try
      {
        // Locate the current designer setting for _objDocSettings
        SSDesignerSetting objSSDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(
            x => x.ManagedSheetName == _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));
        // Passed to the generator below; it becomes true only when the set of key columns really
        // changes.
        bool bShouldDisregardCurrentHeaderRows = false;

        // If the active sheet has no designer setting, nothing happens: there is no prompt, no
        // regeneration and no save.
        if (objSSDesignerSetting != null)
        {
          // Note: We bypass the user prompt "This action will overwrite your current designer settings; do you want to contine?"...
          //   if column option edits are only about changing the order of key columns ...
          //   ... and that the order of key columns are detected to be different.
          if (e.lstNewKeyColumns.Count > 0)
          {
            // This branch runs when new key columns come in. It changes nothing but
            // the key flags and never asks OverwriteDataChanges. If the joined names match,
            // nothing changes, yet the sheet is still regenerated and saved below.
            List<string> lstCurrentlyMarkedKeyColumns = 
              objSSDesignerSetting.lstColumnSettings
                .FindAll(x => x.IsKeyColumn)
                  .Select(x => x.DatabaseColumnInfo.DatabaseColumnName)
                    .OrderBy(x => x).ToList();

            // Names are joined with no separator, so the sorted current list and the incoming
            // list, in the order given, are compared as single strings; for example, sorted
            // current keys Code and Id give "CodeId", which equals an incoming list Code, Id but
            // not Id, Code.
            if (string.Join("", lstCurrentlyMarkedKeyColumns) != string.Join("", e.lstNewKeyColumns))
            {
              // A changed key set makes the existing header rows stale, so the generator is told
              // to ignore them.
              bShouldDisregardCurrentHeaderRows = true;

              foreach (SSDesignerColumn objColumnSetting in objSSDesignerSetting.lstColumnSettings)
              {

                // Key columns are also made read-only, and a column that loses key status becomes
                // editable again; columns that were never keys keep their read-only flag as it
                // was.
                if (e.lstNewKeyColumns.Contains(objColumnSetting.DatabaseColumnInfo.DatabaseColumnName))
                {
                  // Designate this column as a key column.
                  objColumnSetting.IsKeyColumn = true;
                  objColumnSetting.IsReadOnly = true;
                }
                else if (objColumnSetting.IsKeyColumn)
                {
                  objColumnSetting.IsKeyColumn = false;
                  objColumnSetting.IsReadOnly = false;
                }
              }
            }
          }
          else if (OverwriteDataChanges(objSSDesignerSetting))
          {
            // The usage event is recorded only while the setting has not yet been marked as edited
            // by the user, so repeated edits are not counted again.
            if (!objSSDesignerSetting.UpdatedByUser)
            {
              // Track this event of design setting modification (LogUseCaseUsage)
              UsageTracking.TrackAction("Change Columns Config");
            }

            // The column list is replaced as a whole with the tab's list rather than merged, so
            // any column left out of e.lstColumnSettings drops out of the setting.
            objSSDesignerSetting.lstColumnSettings.Clear();
            objSSDesignerSetting.lstColumnSettings.AddRange(e.lstColumnSettings);

            objSSDesignerSetting.UpdatedByUser = e.UpdatedByUser;
            objSSDesignerSetting.ViewsUpdatableBaseTable = e.UpdatableBaseTable;

            // IdentityColumn is recomputed only for plain tables; for any other TableType it keeps
            // its previous value.
            if (objSSDesignerSetting.TableType == TableType.Table)
            {
              if (objSSDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity) != null)
              {
                // The first column flagged as identity supplies the name; if no column is flagged,
                // the empty string below clears it.
                objSSDesignerSetting.IdentityColumn =
                  objSSDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity).DatabaseColumnInfo.DatabaseColumnName;
              }
              else
              {
                objSSDesignerSetting.IdentityColumn = "";
              }
            }
            
            // An empty lookup column name means this event carries no lookup edit, so the lookup
            // list is left as it is.
            if (e.DesignerLookup.DatabaseColumnName.Length > 0) // not empty
            {
              // Any lookup with the same column name is dropped first, so at most one lookup per
              // column name stays after the add.
              int intIndex = objSSDesignerSetting.lstColumnLookups.RemoveAll(x => x.DatabaseColumnName == e.DesignerLookup.DatabaseColumnName);

              // A deletion is the RemoveAll above with no re-add; otherwise a new
              // SSDesignerColumnLookup is built from the event's lookup and added.
              if (!e.IsLookupDeleted) //if true then it gets not added.
                objSSDesignerSetting.lstColumnLookups.Add(new SSDesignerColumnLookup(e.DesignerLookup));
              // After any lookup edit, the warning about non-unique drop-down values is switched
              // off in the document settings.
              this._objDocSettings.ShowWarningForNonUniqueDDLValues = false;
            }
          }
          else
            return;

          // Both the key-only path and the prompted path reach this point. The tab's own
          // ExcelTableColumnChange and the header flag tell the generator how the sheet's columns
          // moved.
          Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook,
              _SQLPasswordNotStoredInDoc, e.ExcelTableColumnChange, bShouldDisregardCurrentHeaderRows);

          // The Columns tab is redrawn from the updated setting and returned to the row it was
          // scrolled to.
          ucTableColumns.UpdateColumnsTab(objSSDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc,
              e.FirstDisplayedScrollingRowIndex);

          // Added the below code to refresh the Settings tab fields whenever user does a refresh from
          // the Columns tab. 
          ucSettingsTab.UpdateSettingsTab(objSSDesignerSetting);

          // Settings are saved only after the sheet is regenerated, so an exception during
          // regeneration reaches the catch block and nothing is saved.
          SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
          // Focus goes back to the Columns tab, which stays in view after a refresh.
          ucTableColumns.Focus();
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

        AddinUtilities.ShowWarningMsg(
            "Excel DataConnectPlugin has encountered an internal error. Please retry the operation and contact DataConnectPlugin team at support@helpdesk.example if the problem persists.");
      }
    }
    #endregion Columns tab subs for Add/Modify columns

    // All filters
    void OnFiltersChanged(object sender, FiltersTabContent.OnFilterSettingsChangedEventArgs e)
    {
      // Replaces the sheet's filter list with the tab's filters, sets the preview row limit, and
      // then regenerates and saves.
      try
      {
        // Locate the current designer setting for _objDocSettings
        SSDesignerSetting objSSDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(
                                                    x => x.ManagedSheetName ==
                                                         _objDocSettings.lstSSManagedSheetNames
                                                            .GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));

        if (objSSDesignerSetting != null)
        {
          // The prompt comes before any change, so declining leaves filters, the preview limit and
          // the UpdatedByUser flag exactly as they were.
          if (!OverwriteDataChanges(objSSDesignerSetting))
            return;

          // The usage event is recorded only when the sheet had no filters before this change.
          if (objSSDesignerSetting.lstFilterSettings.Count == 0)
            UsageTracking.TrackAction("Filter (right click last column cell value)");

          objSSDesignerSetting.lstFilterSettings.Clear();

          foreach (SSDesignerFilter objSSDesignerFilter in e.lstFiltersSettings)
          {
            // Each filter is added through the SSDesignerFilter copy constructor instead of adding
            // the event's instance.
            objSSDesignerSetting.lstFilterSettings.Add(new SSDesignerFilter(objSSDesignerFilter));
          }
          // UpdatedByUser is set only when at least one filter remains; removing every filter does
          // not set it back to false.
          if (objSSDesignerSetting.lstFilterSettings.Count > 0)
          {
            objSSDesignerSetting.UpdatedByUser = true;
          }

          // Added to handle the limit out of the box feature.
          if (e.bShowAllRows)
            objSSDesignerSetting.PreviewLimit = -1;
          else
            objSSDesignerSetting.PreviewLimit = 1000;

          // Uses an empty SSExcelTableChanges and false for the header flag, because a filter
          // change has no column changes to report; PreviewLimit is -1 when all rows are to be
          // shown and 1000 otherwise.
          Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook,
              _SQLPasswordNotStoredInDoc, new SSExcelTableChanges(), false, true);
          SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

        AddinUtilities.ShowWarningMsg(
            "Excel DataConnectPlugin has encountered an internal error. Please retry the operation and contact DataConnectPlugin team at support@helpdesk.example if the problem persists.");
      }
    }

    // Sort tab
    void OnSortingChanged(object sender, SortTabContent.OnSortSettingsChangedEventArgs e)
    {
      // Works like the filter handler, but for the sheet's sort settings.
      try
      {
        // Locate the current designer setting for _objDocSettings
        SSDesignerSetting objSSDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(
                                                    x => x.ManagedSheetName ==
                                                         _objDocSettings.lstSSManagedSheetNames
                                                            .GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));

        if (objSSDesignerSetting != null)
        {
          // The prompt comes before any change, so declining leaves the sort list untouched.
          if (!OverwriteDataChanges(objSSDesignerSetting))
            return;

          // The usage event is recorded only when the sheet had no sort settings before.
          if (objSSDesignerSetting.lstSortSettings.Count == 0)
            UsageTracking.TrackAction("Sorting (right click last column cell value)");

          objSSDesignerSetting.lstSortSettings.Clear();
          // The event's sort entries are added as given, without the copy constructor that the
          // filter handler uses.
          objSSDesignerSetting.lstSortSettings.AddRange(e.lstSortsSettings);

          // As with filters, an empty sort list leaves UpdatedByUser as it was.
          if (objSSDesignerSetting.lstSortSettings.Count > 0)
          {
            objSSDesignerSetting.UpdatedByUser = true;
          }

          // Regenerates with no column changes and without ignoring the headers, then saves.
          Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook,
              _SQLPasswordNotStoredInDoc, new SSExcelTableChanges(), false, true);
          SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

        AddinUtilities.ShowWarningMsg(
            "Excel DataConnectPlugin has encountered an internal error. Please retry the operation and contact DataConnectPlugin team at support@helpdesk.example if the problem persists.");
      }
    }
    #region Pivot tab subs
    /// <summary>
    /// Either removes the pivot or applies a new or changed one, and picks the column change report
    /// passed to the generator from how the pivot keys differ.
    /// </summary>
    void OnPivotingChanged(object sender, PivotTabContent.OnPivotingChangedEventArgs e)
    {
      try
      {
        // Both stay at their defaults, meaning no column change and keep the headers, unless a
        // case below sets them.
        bool bShouldDisregardCurrentHeaderRows = false;
        SSExcelTableChanges objExcelTableChanges = new SSExcelTableChanges();
        // Locate the current designer setting for _objDocSettings
        SSDesignerSetting objSSDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(
                                                    x => x.ManagedSheetName ==
                                                         _objDocSettings.lstSSManagedSheetNames
                                                            .GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));

        // Pivoting is switched off when any of the key list, the pivot key column or the pivot
        // value column is empty.
        if (objSSDesignerSetting != null)
        {

          // See if pivoting is needed
          if (e.lstPivotKeys.Count == 0 || e.strNewPivotKeyColumn.Length == 0 || e.strNewPivotValueColumn.Length == 0)
          {
            // Remove the pivoted columns
            if (objSSDesignerSetting.HasPivotedColumns() == true)
            {
              // Removal path: the value column gets back its database name as its header, the key
              // column is hidden, and the pivot lists and names are cleared.
              var objPivotValueColumn = objSSDesignerSetting.GetPivotValueColumn();
              objPivotValueColumn.CustomColumnName = objPivotValueColumn.DatabaseColumnInfo.DatabaseColumnName;

              objSSDesignerSetting.GetPivotKeyColumn().ShowColumn = false;

              objSSDesignerSetting.lstPivotedColumns.Clear();

              objSSDesignerSetting.PivotKeyColumn = "";
              objSSDesignerSetting.PivotValueColumn = "";

              // Open the Identity column back up
              SSDesignerColumn objDesignerColumn =
                  objSSDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity);
              // The identity column, if any, is shown again.
              if (objDesignerColumn != null)
              {
                objDesignerColumn.ShowColumn = true;
              }

              objSSDesignerSetting.UpdatedByUser = true;
              // The tab is redrawn with -1 as the scroll row, and the sheet is then regenerated
              // with the default change report and saved.
              ucTableColumns.UpdateColumnsTab(objSSDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, -1);

              Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook,
                  _SQLPasswordNotStoredInDoc, objExcelTableChanges, false, true);
              SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
            }

            // This return also runs when there was no pivot to remove. The removal path never
            // calls OverwriteDataChanges.
            return;
          }

          // The prompt comes before the key chooser and before any pivot state is touched.
          if (!OverwriteDataChanges(objSSDesignerSetting))
            return;

          // Collect the currently selected key columns
          List<string> lstSelectedKeyColumns = (
                  from SSDesignerColumn column in objSSDesignerSetting.lstColumnSettings.FindAll(
                          x => x.IsKeyColumn)
                  select column.DatabaseColumnInfo.DatabaseColumnName
          ).ToList();

          // If the user has picked a column that is not unique then allow them to select a key
          string strErrMsg = "";

          // The key chooser opens when AreTableRowsUnique returns a non-empty collection for the
          // current keys, or when non-unique keys are allowed and fewer than two key columns are
          // marked.
          if (Database.Metadata.AreTableRowsUnique(
              objSSDesignerSetting.MappedToDatabase,
              objSSDesignerSetting.MappedToSchema,
              objSSDesignerSetting.MappedToTable,
              lstSelectedKeyColumns,
              _objDocSettings.DatabaseConnection,
              _SQLPasswordNotStoredInDoc,
              ref strErrMsg).Count > 0 || 
            (objSSDesignerSetting.PivotAllowNonUniqueKeys && lstSelectedKeyColumns.Count < 2))  // or if non-unique columns selected and
                                                                                                // only one key column has been selected.
          {
            // Get a list of unassigned columns
            List<BrivaRel.GarvaNor.DatabaseColumnInfo> lstColumns = (
                    from obj in objSSDesignerSetting.lstColumnSettings
                    select obj.DatabaseColumnInfo
            ).ToList();

            // Add a new dlg for column chooser
            dlgSelectKeyColumn dlg = new dlgSelectKeyColumn(
                objSSDesignerSetting.MappedToDatabase,
                objSSDesignerSetting.MappedToSchema,
                objSSDesignerSetting.MappedToTable,
                lstColumns,
                lstSelectedKeyColumns,
                _objDocSettings.DatabaseConnection,
                _SQLPasswordNotStoredInDoc,
                true,
                e.strNewPivotKeyColumn,
                e.strNewPivotValueColumn,
                objSSDesignerSetting.PivotAllowNonUniqueKeys);

            // The dialog is modal and owned by the Excel window; the window handle is released
            // once the dialog closes.
            var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
            dlg.ShowDialog(excelWindow);
            excelWindow.ReleaseHandle();

            // On cancel, nothing has been changed since the prompt, so the panel is rebuilt from
            // the unchanged setting and the method returns.
            if (dlg.DialogResult != DialogResult.OK)
            {
              dlg.Dispose();
              UpdateConfigurationPanel(objSSDesignerSetting.ManagedSheetName);
              return;
            }

            // Every existing key flag is cleared, then the dialog's choices become key columns and
            // are made read-only; columns that lose key status keep their read-only flag.
            objSSDesignerSetting.PivotAllowNonUniqueKeys = dlg.AllowNonUniqueKeys;

            foreach (SSDesignerColumn column in objSSDesignerSetting.lstColumnSettings.FindAll(x => x.IsKeyColumn == true))
            {
              column.IsKeyColumn = false;
            }

            foreach (string keyColumn in dlg.lstSelectedKeyColumns)
            {
              objSSDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == keyColumn).IsKeyColumn = true;
              objSSDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == keyColumn).IsReadOnly = true;
            }
            dlg.Dispose();
          }

          // Before pivoting; clear out all the formula columns
          foreach (SSDesignerColumn column in objSSDesignerSetting.lstColumnSettings.FindAll(x => x.IsFormulaColumn == true))
          {
            // Every formula column is turned into an ordinary column before the pivot is applied.
            column.IsFormulaColumn = false;  // Flush out all formula columns before pivoting.
          }

          // This column number of UpperLeftCell is added into the column index passed to the
          // generator below.
          int lngPivotKeyColumnExcelIndex = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(objSSDesignerSetting.UpperLeftCell);

          // A new key or value column means the pivot layout is entirely new, so the headers are
          // rebuilt and no column count change is reported.
          if (objSSDesignerSetting.PivotKeyColumn != e.strNewPivotKeyColumn ||
            objSSDesignerSetting.PivotValueColumn != e.strNewPivotValueColumn)
          {
            bShouldDisregardCurrentHeaderRows = true;
          }
          else if (e.lstPivotKeys.Count > objSSDesignerSetting.lstPivotedColumns.Count)
          {
            objExcelTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.PivotColumnsAdded;
            // Same key and value columns but more keys: for example, with the value column at
            // table index 3, two pivoted columns now, four keys incoming and an upper-left column
            // number of 2, the count is 4 - 2 = 2 and the index is 3 + 2 - 1 + 2 - 1 = 5.
            objExcelTableChanges.PivotColumnsChangeCount = e.lstPivotKeys.Count -
                                                           objSSDesignerSetting.lstPivotedColumns.Count;
            objExcelTableChanges.CurrentExcelColumnIndex =
                objSSDesignerSetting.GetExcelTableIndexForColumn(objSSDesignerSetting.GetPivotValueColumn()) +
                  objSSDesignerSetting.lstPivotedColumns.Count - 1 + lngPivotKeyColumnExcelIndex - 1;
          }
          else if (e.lstPivotKeys.Count < objSSDesignerSetting.lstPivotedColumns.Count)
          {
            // Fewer keys use the same index formula, with the count being the old number of
            // pivoted columns minus the new number; when the counts are equal, the default
            // no-change report is kept.
            objExcelTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.PivotColumnsRemoved;
            objExcelTableChanges.PivotColumnsChangeCount = objSSDesignerSetting.lstPivotedColumns.Count -
                                                           e.lstPivotKeys.Count;
            objExcelTableChanges.CurrentExcelColumnIndex =
                objSSDesignerSetting.GetExcelTableIndexForColumn(objSSDesignerSetting.GetPivotValueColumn()) +
                objSSDesignerSetting.lstPivotedColumns.Count - 1 + lngPivotKeyColumnExcelIndex - 1;
          }

          // Clear out the existing pivoted columns
            if (objSSDesignerSetting.lstPivotedColumns.Count > 0)
            {
              // Before the old pivot is dropped, its key column is shown again and its value
              // column gets back its database name as header.
              SSDesignerColumn objOldPivotKeyColumn = objSSDesignerSetting.GetPivotKeyColumn();
              if (objOldPivotKeyColumn != null)
              {
                objOldPivotKeyColumn.ShowColumn = true;
              }
              SSDesignerColumn objOldPivotValueColumn = objSSDesignerSetting.GetPivotValueColumn();
              if (objOldPivotValueColumn != null)
              {
                objOldPivotValueColumn.CustomColumnName =
                    objOldPivotValueColumn.DatabaseColumnInfo.DatabaseColumnName;
              }
              objSSDesignerSetting.lstPivotedColumns.Clear();
            }

            // Add the new values
            objSSDesignerSetting.lstPivotedColumns.AddRange(e.lstPivotKeys);
            // The old key column loses its key flag only when the pivot key column changes. This
            // check runs before PivotKeyColumn is overwritten below, while GetPivotKeyColumn can
            // still see the old name.
            if (objSSDesignerSetting.PivotKeyColumn.Length > 0)
            {
              if (objSSDesignerSetting.PivotKeyColumn != e.strNewPivotKeyColumn)
              {
                objSSDesignerSetting.GetPivotKeyColumn().IsKeyColumn = false;
              }
            }

            objSSDesignerSetting.PivotKeyColumn = e.strNewPivotKeyColumn;
            objSSDesignerSetting.PivotValueColumn = e.strNewPivotValueColumn;

            // Close the Identity column
            {
              // The identity column, if any, is shown and marked as a key column.
              SSDesignerColumn objDesignerColumn =
                  objSSDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.IsIdentity);
              if (objDesignerColumn != null)
              {
                objDesignerColumn.ShowColumn = true;

                objDesignerColumn.IsKeyColumn = true;
              }
            }

            // Close the PivotValueColumn
            {
              // When User clicks and updates the pivot column drop down configuration;; we need to see the PivotKeyColumn show up.
              SSDesignerColumn objSSDesignerColumnMarkedPivotKeyColumn = objSSDesignerSetting.GetPivotKeyColumn();
              // The pivot key column is shown and marked as a key column.
              if (objSSDesignerColumnMarkedPivotKeyColumn != null)
              {
                objSSDesignerColumnMarkedPivotKeyColumn.ShowColumn = true;
                objSSDesignerColumnMarkedPivotKeyColumn.IsKeyColumn = true;
              }

              SSDesignerColumn objSSDesignerColumnMarkedPivotValueColumn = objSSDesignerSetting.GetPivotValueColumn();
              if (objSSDesignerColumnMarkedPivotValueColumn != null)
              {
                // The pivot value column gets the fixed header "All keys" and is made read-only.
                objSSDesignerColumnMarkedPivotValueColumn.CustomColumnName = "All keys";
                objSSDesignerColumnMarkedPivotValueColumn.IsReadOnly = true;
              }
            }

            // This ensures that each key has unique values in each. That is necessary to not lose data when
            // user changes a non-key column
            if (bShouldDisregardCurrentHeaderRows)
            {
              // When the headers are rebuilt, every column that is not a key and is not the pivot
              // value column is made read-only.
              foreach (SSDesignerColumn objColumn in objSSDesignerSetting.lstColumnSettings)
              {
                if (!objColumn.IsKeyColumn && objColumn.DatabaseColumnInfo.DatabaseColumnName != objSSDesignerSetting.PivotValueColumn)
                {
                  objColumn.IsReadOnly = true;
                }
              }
            }

            // The tab is redrawn, and then the sheet is regenerated with the change report and
            // header flag worked out above and saved.
            objSSDesignerSetting.UpdatedByUser = true;
            ucTableColumns.UpdateColumnsTab(objSSDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, -1);

            Designer.GenerateImportAndExportFromDesignSetting(objSSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook,
                _SQLPasswordNotStoredInDoc, objExcelTableChanges, bShouldDisregardCurrentHeaderRows, true);
            SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
        }
      }
      catch (Exception ex)
      {
        // Any failure in the dialog, the database check or regeneration ends here, after whatever
        // setting changes were already made in memory, with nothing saved.
        AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

        AddinUtilities.ShowWarningMsg(
            "Excel DataConnectPlugin has encountered an internal error. Please retry the operation and contact DataConnectPlugin team at support@helpdesk.example if the problem persists.");
      }
    }
    #endregion Pivot tab subs
  }
}
