/*
 * The Settings-tab handlers apply a user's choices to the designer setting of a managed sheet,
 * then rebuild that sheet's import and export and save the document settings. OnSettingsChanged
 * finds the setting by sheet name and asks OverwriteDataChanges for consent when the sheet's
 * export holds unsaved database changes. It then copies the flags and, for a changed tracking
 * column, uses GetChangeTrackingChanges to work out sheet column positions. UpdatePreviewTexts
 * builds a WHERE clause from designer filters, import filter values and cell parameters, and
 * counts the matching rows. It caches that count per setting ID in _lstPreviewModeRowCounts until
 * ClearPreviewModeRowCount drops it. ValidateCustomWHEREFilter runs the same pipeline on candidate
 * filters to test whether the database accepts them.
 */
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BrivaRel
{
  public partial class ConfigurationPanel : UserControl
  {
    #region Settings Tab
    /// <summary>
    /// Nothing happens when no designer setting has this sheet name. The event names at most one
    /// tracking column, so at most one of the four tracking branches runs. With none,
    /// objExcelTableChanges stays a fresh, empty instance.
    /// </summary>
    private void OnSettingsChanged(object sender, SettingsTabContent.OnSettingsChangedEventArgs e)
    {
      try
      {
        SSDesignerSetting objDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(delegate (SSDesignerSetting bk) {
          return bk.ManagedSheetName == e.strSheetName;
        });

        if (objDesignerSetting != null)
        {
          SSExcelTableChanges objExcelTableChanges = new SSExcelTableChanges();

          // Consent is asked before any field is written, so declining leaves the setting
          // untouched. OverwriteDataChanges has then already refreshed the panel.
          if (!OverwriteDataChanges(objDesignerSetting))
          {
            return;
          }

          UsageTracking.TrackAction(System.Reflection.MethodBase.GetCurrentMethod().Name);

          objDesignerSetting.AllowRowInsert = e.bAllowInsertRows;
          objDesignerSetting.AllowRowDelete = e.bAllowDeleteRows;
          objDesignerSetting.OnlyAllowInserts = e.bOnlyAllowInsertRows;
          objDesignerSetting.AutoSizeExcelColumns = e.bAutoSizeExcelColumns;
          objDesignerSetting.AutoSizeExcelTable = e.bAutoSizeExcelTable;
          objDesignerSetting.WrapTextInCells = e.bWrapCellText;
          objDesignerSetting.IsConflictDetectionEnabled = e.IsConflictDetectionEnabled;

          //Change Tracking Stuff
          if (e.changedTrackingColumn == ChangeTrackingColumn.CreatedBy)
          {
            // The old column name is read here before the next line overwrites it, because
            // GetChangeTrackingChanges finds the old column by that name. The same order holds in
            // the three branches below.
            objExcelTableChanges = GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.CreatedByColumnName, e.strNewCreatedByColumn);
            objDesignerSetting.CreatedByColumnName = e.strNewCreatedByColumn;
          }
          if (e.changedTrackingColumn == ChangeTrackingColumn.CreatedOn)
          {
            objExcelTableChanges = GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.CreatedDateColumnName, e.strNewCreatedOnColumn);
            objDesignerSetting.CreatedDateColumnName = e.strNewCreatedOnColumn;
          }
          if (e.changedTrackingColumn == ChangeTrackingColumn.ModifiedBy)
          {
            objExcelTableChanges = GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.ModifiedByColumnName, e.strNewModifiedByColumn);
            objDesignerSetting.ModifiedByColumnName = e.strNewModifiedByColumn;
          }
          if (e.changedTrackingColumn == ChangeTrackingColumn.ModifiedOn)
          {
            objExcelTableChanges = GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.ModifiedDateColumnName, e.strNewModifiedOnColumn);
            objDesignerSetting.ModifiedDateColumnName = e.strNewModifiedOnColumn;
          }

          // UpdatedByUser is only ever set to true here. Turning off both insert and delete with
          // no tracking change keeps whatever value it had.
          if (objDesignerSetting.AllowRowInsert == true || objDesignerSetting.AllowRowDelete == true || e.changedTrackingColumn != ChangeTrackingColumn.None)
          {
            objDesignerSetting.UpdatedByUser = true;
          }

          // The Columns tab is refreshed with scroll index 0 before the sheet is rebuilt.
          ucTableColumns.UpdateColumnsTab(objDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, 0);
          // The column move computed above reaches the rebuild here. It is empty when no tracking
          // column changed.
          Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, objExcelTableChanges, e.bDeleteColumns);

          //Save setting after every change in the designer
          SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg("There was an error preserving data in the columns that could not be found in the database. See Error Logs for more details");
      }
    }

    /// <summary>
    /// The outgoing tracking column becomes editable and the incoming one read-only, and both sheet
    /// column numbers are recorded. A column at table index 2 in a table starting in column 3 gives
    /// 2 + 3 - 1 = 4.
    /// </summary>
    private SSExcelTableChanges GetChangeTrackingChanges(SSDesignerSetting designerSettings, string strOldColumnName, string strNewColumnName)
    {
      try
      {
        SSExcelTableChanges objTableChanges = new SSExcelTableChanges();
        objTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.ConflictDetectionColumnChanged;

        SSDesignerColumn objOldColumn = designerSettings.lstColumnSettings.Find(delegate (SSDesignerColumn designer)
        { return designer.DatabaseColumnInfo.DatabaseColumnName == strOldColumnName; });
        SSDesignerColumn objNewColumn = designerSettings.lstColumnSettings.Find(delegate (SSDesignerColumn designer)
        { return designer.DatabaseColumnInfo.DatabaseColumnName == strNewColumnName; });

        int upperLeftCellColumnNumber = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(designerSettings.UpperLeftCell);

        // A name that matches no column, such as an empty one, leaves that index at the default of
        // SSExcelTableChanges.
        if (objOldColumn != null)
        {
          objOldColumn.IsReadOnly = false;
          objTableChanges.CurrentExcelColumnIndex = (designerSettings.GetExcelTableIndexForColumn(objOldColumn) + upperLeftCellColumnNumber) - 1;
        }
        if (objNewColumn != null)
        {
          objNewColumn.IsReadOnly = true;
          objTableChanges.NewExcelColumnIndex = (designerSettings.GetExcelTableIndexForColumn(objNewColumn) + upperLeftCellColumnNumber) - 1;
        }

        return objTableChanges;
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg("There was an error setting change tracking options. See Error Logs for more details");
        // An empty change is returned on failure, so the caller still assigns the new column name
        // and rebuilds without moving columns.
        return new SSExcelTableChanges();
      }
    }

    /// <summary>
    /// Returns true when the sheet has no export setting or the export has no unsaved database
    /// changes. Otherwise the user is asked, and any answer other than Yes gives false.
    /// </summary>
    private bool OverwriteDataChanges(SSDesignerSetting objDesignerSetting)
    {
      SSExportSetting currentSSExportSetting = _objDocSettings.lstSSExportSettings.Find(delegate (SSExportSetting exp) {
        return exp.SpecificSheetName == objDesignerSetting.ManagedSheetName;
      });

      if (currentSSExportSetting != null)
      {
        //If existing table has any unsave changes give user a chance to see if they want to just overwrite whatever changes in the data
        if (currentSSExportSetting.ExportHasUnsavedDBChanges)
        {
          if (System.Windows.Forms.MessageBox.Show("This table may contain unsaved changes. Proceeding will overwrite any changes in your table." + System.Environment.NewLine + System.Environment.NewLine +
                                 "Are you sure you want to proceed?", "Overwrite Unsaved Changes?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
          {
            // The panel is rebuilt from the stored setting so the controls go back to match it
            // after the user declines.
            UpdateConfigurationPanel(objDesignerSetting.ManagedSheetName);
            return false;
          }
        }
      }
      return true;
    }
    #endregion

    /// <summary>
    /// Only the page's direct child controls are toggled. In Windows Forms a disabled container
    /// also makes its nested controls unusable.
    /// </summary>
    public static void EnableTab(TabPage page, bool enable)
    {
      try
      {
        // Enable or disable all tab controls.
        foreach (Control ctl in page.Controls)
        {
          ctl.Enabled = enable;
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg("There was an error loading the designer. See Error Logs for more details");
      }
    }

    /// <summary>
    /// The row count shown in the preview texts is computed at most once per designer setting ID.
    /// Later calls reuse the cached entry until ClearPreviewModeRowCount removes it.
    /// </summary>
    public void UpdatePreviewTexts(SSDesignerSetting objDesignerSetting)
    {
      string DBError = "";
      try
      {
        DesignerPreviewRowCount objRowCount = _lstPreviewModeRowCounts.Find(delegate (DesignerPreviewRowCount designerCount) {
          return designerCount.DesignerSettingID == objDesignerSetting.SSDesignerSettingID;
        });

        // A cache miss builds the filter SQL and queries the database. The count is cached only if
        // every step succeeds.
        if (objRowCount == null)
        {
          objRowCount = new DesignerPreviewRowCount();
          objRowCount.DesignerSettingID = objDesignerSetting.SSDesignerSettingID;

          //a good facsimile of the query for performance reasons
          List<SSFilter> lstTreeFilters = new List<SSFilter>();
          List<SSFilterSelectedValue> selectedFilterValues = new List<SSFilterSelectedValue>();
          bool bIsMultiSelect = false;
          var ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
          // Without an active workbook wrapper, the import filter lists stay empty and
          // multi-select stays off.
          if (ssWorkbook != null)
          {
            lstTreeFilters = ssWorkbook.GetImportFilterControl(true).lstTreeFilters;
            selectedFilterValues = ssWorkbook.GetImportFilterControl(true).SelectedFilterValues;
            bIsMultiSelect = ssWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter;
          }

          // The table name is wrapped in square brackets for the generated clause.
          string strSQLStatement = Designer.GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, objDesignerSetting.lstFilterSettings,
            objDesignerSetting.FilterOperator, "[" + objDesignerSetting.MappedToTable + "]", objDesignerSetting.OnlyAllowInserts);
          strSQLStatement = DBUtilities.InsertSQLParameterValues(strSQLStatement, lstTreeFilters, selectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, bIsMultiSelect);
          string ErrorMessage = "";
          // The cell-parameter lookup reports problems through ErrorMessage by ref. That is
          // checked only after the pivot handling below.
          strSQLStatement = CellParameter.InsertCellParameterValues(strSQLStatement,
            CellParameter.GetCellParametersInQuery(strSQLStatement, "WHERE", ref ErrorMessage));
          if (objDesignerSetting.HasPivotedColumns())
          {
            // For pivoted settings the WHERE keyword is stripped in both spellings before the
            // count query.
            strSQLStatement = StringUtilities.ReplaceCaseInsensative(strSQLStatement, "WHERE", "");
            strSQLStatement = StringUtilities.ReplaceCaseInsensative(strSQLStatement, "Where", "");
          }
          //Check if error message contains any cell paramter values, if so show as is
          if (ErrorMessage.Length > 0)
          {
            // Returning here caches nothing, so the next call tries the whole pipeline again.
            AddinUtilities.ShowWarningMsg(ErrorMessage);
            return;
          }

          objRowCount.RowCount = Metadata.GetNumberOfDataRows(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema,
            objDesignerSetting.MappedToTable, strSQLStatement, out DBError, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);

          // A database error is turned into an exception. The catch sees DBError is set and shows
          // the detailed message, and the count is not cached.
          if (DBError.Length > 0)
          {
            throw new Exception("There was an error getting the number of records from the database: " + DBError);
          }
          _lstPreviewModeRowCounts.Add(objRowCount);
        }

        // Both tabs get the same count together with the setting's PreviewLimit.
        ucSelectDatabase.UpdatePreviewText(objRowCount.RowCount, objDesignerSetting.PreviewLimit);
        ucFiltersTab.UpdatePreviewText(objRowCount.RowCount, objDesignerSetting.PreviewLimit);
      }
      catch (Exception ex)
      {
        // DBError is non-empty only when the count query itself reported an error. Other failures
        // get the generic message.
        if (DBError.Length > 0)
        {
          AddinUtilities.ShowWarningMsg("There was an error getting the number of records from the database:" + System.Environment.NewLine + DBError + System.Environment.NewLine + System.Environment.NewLine + "This is likely a permissions issue. If this table is in a different database or schema than the current user has rights to, we recommend setting the database and schema for the user in the Settings tab of the Add-In to avoid this error.");
        }
        else
        {
          AddinUtilities.ShowWarningMsg("There was an error getting the number of records from the database. This is likely a permissions issue. If this table is in a different database or schema than the current user has rights to, we recommend setting the database and schema for the user in the Settings tab of the Add-In to avoid this error.");
        }
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// After removal, the next UpdatePreviewTexts for this setting queries the database again. An
    /// ID with no cached entry leaves the list unchanged.
    /// </summary>
    public void ClearPreviewModeRowCount(SSDesignerSetting objDesignerSetting)
    {
      try
      {
        _lstPreviewModeRowCounts.RemoveAll(delegate (DesignerPreviewRowCount designerCount) {
          return designerCount.DesignerSettingID == objDesignerSetting.SSDesignerSettingID;
        });
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Runs the same SQL pipeline as UpdatePreviewTexts but with candidate filters in place of the
    /// stored ones. It caches nothing and discards the count, so success means only that no error
    /// message came back. Exceptions are logged and give false.
    /// </summary>
    public bool ValidateCustomWHEREFilter(SSDesignerSetting objDesignerSetting, List<SSDesignerFilter> lstCustomDesignerFilters, ref string ErrorMessage)
    {
      try
      {

        List<SSFilter> lstTreeFilters = new List<SSFilter>();
        List<SSFilterSelectedValue> selectedFilterValues = new List<SSFilterSelectedValue>();
        bool bIsMultiSelect = false;
        var ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
        if (ssWorkbook != null)
        {
          lstTreeFilters = ssWorkbook.GetImportFilterControl(true).lstTreeFilters;
          selectedFilterValues = ssWorkbook.GetImportFilterControl(true).SelectedFilterValues;
          bIsMultiSelect = ssWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter;
        }

        string strSQLStatement = Designer.GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, lstCustomDesignerFilters,
          objDesignerSetting.FilterOperator, "[" + objDesignerSetting.MappedToTable + "]", objDesignerSetting.OnlyAllowInserts);
        strSQLStatement = DBUtilities.InsertSQLParameterValues(strSQLStatement, lstTreeFilters, selectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, bIsMultiSelect);
        strSQLStatement = CellParameter.InsertCellParameterValues(strSQLStatement,
            CellParameter.GetCellParametersInQuery(strSQLStatement, "WHERE", ref ErrorMessage));

        // ErrorMessage comes in by ref, so a non-empty value passed by the caller also ends here
        // with false.
        if (ErrorMessage.Length > 0)
        {
          return false;
        }
        else
        {
          if (objDesignerSetting.HasPivotedColumns())
          {
            strSQLStatement = StringUtilities.ReplaceCaseInsensative(strSQLStatement, "WHERE", "");
            strSQLStatement = StringUtilities.ReplaceCaseInsensative(strSQLStatement, "Where", "");
          }
          // The out argument replaces ErrorMessage with the database error text, which the caller
          // receives.
          int iNumberOfDataRows = Metadata.GetNumberOfDataRows(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema,
            objDesignerSetting.MappedToTable, strSQLStatement, out ErrorMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);

          if (ErrorMessage.Length > 0)
          {
            return false;
          }

          return true;
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        return false;
      }
    }

    /// <summary>
    /// The designer's components container is disposed only on an explicit dispose. The base
    /// control is released in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
