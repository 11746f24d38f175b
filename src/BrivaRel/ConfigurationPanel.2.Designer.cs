using System;
using System.Collections.Generic;
using System.Reflection;
using BrivaRel.Utilities;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {
        private void OnSettingsChanged(object sender, SettingsTabContent.OnSettingsChangedEventArgs settingsChanges)
        {
            try
            {
                var objDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(x => x.SSDesignerSettingID == settingsChanges.SSDesignerSettingID);
                if (objDesignerSetting != null)
                {
                    SSExcelTableChanges tableChanges = new SSExcelTableChanges();
                    if (!this.OverwriteDataChanges(objDesignerSetting))
                        return;

                    UsageTracking.TrackAction("SSGeneralSettings - Saved");

                    objDesignerSetting.AllowRowInsert = settingsChanges.bAllowInsertRows;
                    objDesignerSetting.AllowRowDelete = settingsChanges.bAllowDeleteRows;
                    objDesignerSetting.OnlyAllowInserts = settingsChanges.bOnlyAllowInsertRows;
                    objDesignerSetting.AutoSizeExcelColumns = settingsChanges.bAutoSizeExcelColumns;
                    objDesignerSetting.AutoSizeExcelTable = settingsChanges.bAutoSizeExcelTable;
                    objDesignerSetting.WrapTextInCells = settingsChanges.bWrapCellText;
                    objDesignerSetting.IsConflictDetectionEnabled = settingsChanges.IsConflictDetectionEnabled;

                    if (settingsChanges.changedTrackingColumn == ChangedTrackingColumn.CreatedByColumns)
                    {
                        tableChanges = this.GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.CreatedByColumnName, settingsChanges.strNewCreatedByColumn);
                        objDesignerSetting.CreatedByColumnName = settingsChanges.strNewCreatedByColumn;
                    }
                    if (settingsChanges.changedTrackingColumn == ChangedTrackingColumn.CreatedOnColumn)
                    {
                        tableChanges = this.GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.CreatedDateColumnName, settingsChanges.strNewCreatedOnColumn);
                        objDesignerSetting.CreatedDateColumnName = settingsChanges.strNewCreatedOnColumn;
                    }
                    if (settingsChanges.changedTrackingColumn == ChangedTrackingColumn.ModifiedByColumn)
                    {
                        tableChanges = this.GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.ModifiedByColumnName, settingsChanges.strNewModifiedByColumn);
                        objDesignerSetting.ModifiedByColumnName = settingsChanges.strNewModifiedByColumn;
                    }
                    if (settingsChanges.changedTrackingColumn == ChangedTrackingColumn.ModifiedOnColumn)
                    {
                        tableChanges = this.GetChangeTrackingChanges(objDesignerSetting, objDesignerSetting.ModifiedDateColumnName, settingsChanges.strNewModifiedOnColumn);
                        objDesignerSetting.ModifiedDateColumnName = settingsChanges.strNewModifiedOnColumn;
                    }
                    if ((objDesignerSetting.AllowRowInsert || objDesignerSetting.AllowRowDelete) && settingsChanges.changedTrackingColumn == ChangedTrackingColumn.None)
                    {
                        objDesignerSetting.UpdatedByUser = false;
                    }

                    ucTableColumns.UpdateColumnsTab(objDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, false);

                    Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting,
                                        Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, tableChanges, checkBoxChangeTracking.Checked, checkBoxConflictDetection.Checked);

                    SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                    ssWorkbook.SaveSSDocSetting();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an error saving your Sheet-level Settings. " + Environment.NewLine +
                                        "Please verify that your settings are correct.");
            }
        }

        private SSExcelTableChanges GetChangeTrackingChanges(SSDesignerSetting designerSettings, string strOldColumnName, string strNewColumnName)
        {
            try
            {
                SSExcelTableChanges tableChanges = new SSExcelTableChanges();
                tableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnIndexMoved;

                SSDesignerColumn oldColumn = designerSettings.lstColumnSettings.Find(x => x.ColumnName == strOldColumnName);
                SSDesignerColumn newColumn = designerSettings.lstColumnSettings.Find(x => x.ColumnName == strNewColumnName);

                int iExcelTableStartColumn = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(designerSettings.UpperLeftCell);

                if (oldColumn != null)
                {
                    oldColumn.IsReadOnly = false;
                    tableChanges.CurrentExcelColumnIndex = designerSettings.GetExcelTableIndexForColumn(oldColumn) + iExcelTableStartColumn - 1;
                }
                if (newColumn != null)
                {
                    newColumn.IsReadOnly = true;
                    tableChanges.NewExcelColumnIndex = designerSettings.GetExcelTableIndexForColumn(newColumn) + iExcelTableStartColumn - 1;
                }

                return tableChanges;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an error updating the desinger settings after change tracking occurred. " + Environment.NewLine +
                                        "Please re-open the Configure Panel to revert to the previous settings.");
                return new SSExcelTableChanges();
            }
        }

        private bool OverwriteDataChanges(SSDesignerSetting objDesignerSetting)
        {
            SSExportSetting objExportSetting = _objDocSettings.lstSSExportSettings.Find(x => x.SSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);
            if (objExportSetting != null && objExportSetting.ExportHasUnsavedDBChanges)
            {
                if (MessageBox.Show("There are unsaved database changes for sheet '" + objDesignerSetting.ManagedSheetName + "'." + Environment.NewLine + Environment.NewLine + 
                                "If you change any settings your unsaved changes will be lost. Continue?", 
                                "Warning: Changes not saved to database, open Configuration Panel?",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Cancel)
                {
                    this.UpdateConfigurationPanel(objDesignerSetting.ManagedSheetName);
                    return false;
                }
            }
            return true;
        }

        public static void EnableTab(TabPage page, bool enable)
        {
            try
            {
                // Gets a CollectionControl that contains all the controls on the System.Windows.Forms.TabPage.
                ControlCollection controlCollection = page.Controls;

                // Repeats the procedure for each control in ControlCollection.
                foreach (Control c in controlCollection)
                    c.Enabled = enable;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an error enabling a tab of the configure panel.");
            }
        }

        public void UpdatePreviewTexts(SSDesignerSetting objDesignerSetting)
        {
            string ErrorMessage = "";

            try
            {
                /* get an existing row count, to avoid recalculating the number of rows in preview mode */
                DesignerPreviewRowCount objRowCount = _lstPreviewModeRowCounts.Find(x => x.DesignerSettingID == objDesignerSetting.SSDesignerSettingID);

                if (objRowCount == null)
                {
                    objRowCount = new DesignerPreviewRowCount();
                    objRowCount.DesignerSettingID = objDesignerSetting.SSDesignerSettingID;

                    List<SSFilter> lstAvailableFilterValues = new List<SSFilter>();
                    List<SSFilterSelectedValue> lstSelectedFilterValues = new List<SSFilterSelectedValue>();
                    Boolean bUsesMultiSelectImportFilters = false;

                    SSWorkbook activeWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                    if (activeWorkbook != null)
                    {
                        lstAvailableFilterValues = activeWorkbook.GetImportFilterControl(true).lstTreeFilters;
                        lstSelectedFilterValues = activeWorkbook.GetImportFilterControl(true).SelectedFilterValues;
                        bUsesMultiSelectImportFilters = activeWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter;
                    }

                    /* insert the values of the users' selected filters from the userlookup filter drop down */ 
                    string sWHEREQuery = Designer.GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, objDesignerSetting.lstFilterSettings, objDesignerSetting.FilterOperator, 
                                                                                                "", objDesignerSetting.OnlyAllowInserts);
                    sWHEREQuery = DBUtilities.InsertSQLParameterValues(sWHEREQuery, 
                                                                        lstAvailableFilterValues, lstSelectedFilterValues, 
                                                                        AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, bUsesMultiSelectImportFilters);

                    /* insert the values of the cell parameters, if they are used in the query */
                    string strParameterError = "";
                    sWHEREQuery = CellParameter.InsertCellParameterValues(sWHEREQuery, CellParameter.GetCellParametersInQuery(sWHEREQuery, "WHERE", ref strParameterError));

                    /* if it is a pivot table, remove the pivot table parameters so a count does not fail, because we aren't actually inserting them, just getting a record count */
                    if (objDesignerSetting.HasPivotedColumns())
                    {
                        sWHEREQuery = sWHEREQuery.ReplaceCaseInsensative(DesignerSQL.PivotColumnValToken, "");
                        sWHEREQuery = sWHEREQuery.ReplaceCaseInsensative(DesignerSQL.PivotColumnNameToken, "");
                    }

                    if (strParameterError.Length > 0)
                    {
                        AddinUtilities.ShowWarningMsg(strParameterError);
                        return;
                    }
                    /* active workbook's database connection is used to check if this is a cloud database */
                    objRowCount.RowCount = Metadata.GetNumberOfDataRows(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, 
                                                                        objDesignerSetting.MappedToTable, sWHEREQuery, 
                                                                        ref ErrorMessage, this._objDocSettings.DatabaseConnection, this._SQLPasswordNotStoredInDoc);

                    if (ErrorMessage.Length > 0)
                        throw new Exception("Error calculating the number of db rows matching the filter: " + ErrorMessage);

                    _lstPreviewModeRowCounts.Add(objRowCount);
                }

                ucSelectDatabase.UpdatePreviewText(objRowCount.RowCount, objDesignerSetting.PreviewLimit);
                ucFiltersTab.UpdatePreviewText(objRowCount.RowCount, objDesignerSetting.PreviewLimit);
            }
            catch (Exception ex)
            {
                if (ErrorMessage.Length > 0)
                    AddinUtilities.ShowWarningMsg("Could not lookup database table name in metadata, error: " + Environment.NewLine + ErrorMessage);
                else
                    AddinUtilities.ShowWarningMsg("There was an error attempting to show the number of rows matching the filter that will be shown in preview mode." + Environment.NewLine +
                                                "Please verify your filter is valid, or clear your filter and try again.");

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        public void ClearPreviewModeRowCount(SSDesignerSetting objDesignerSetting)
        {
            try
            {
                /* remove unfiltered row count if it exists */
                int ReturnValue = _lstPreviewModeRowCounts.RemoveAll(x => x.DesignerSettingID == objDesignerSetting.SSDesignerSettingID);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        public Boolean ValidateCustomWHEREFilter(SSDesignerSetting objDesignerSetting, List<SSDesignerFilter> lstCustomDesignerFilters, ref string ErrorMessage)
        {
            try
            {
                List<SSFilter> lstAvailableFilterValues = new List<SSFilter>();
                List<SSFilterSelectedValue> lstSelectedFilterValues = new List<SSFilterSelectedValue>();
                Boolean bUsesMultiSelectImportFilters = false;

                SSWorkbook activeWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                if (activeWorkbook != null)
                {
                    lstAvailableFilterValues = activeWorkbook.GetImportFilterControl(true).lstTreeFilters;
                    lstSelectedFilterValues = activeWorkbook.GetImportFilterControl(true).SelectedFilterValues;
                    bUsesMultiSelectImportFilters = activeWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter;
                }

                /* insert the values of the users' selected filters from the userlookup filter drop down */            
                string sWHEREQuery = Designer.GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, lstCustomDesignerFilters, objDesignerSetting.FilterOperator,
                                                                                            "", objDesignerSetting.OnlyAllowInserts);

                sWHEREQuery = DBUtilities.InsertSQLParameterValues(sWHEREQuery, 
                                                                    lstAvailableFilterValues, lstSelectedFilterValues, 
                                                                    AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, bUsesMultiSelectImportFilters);

                /* insert the values of the cell parameters, if they are used in the query */
                sWHEREQuery = CellParameter.InsertCellParameterValues(sWHEREQuery, CellParameter.GetCellParametersInQuery(sWHEREQuery, "WHERE", ref ErrorMessage));
                
                if (ErrorMessage.Length > 0)
                    return false;

                /* if it is a pivot table, remove the pivot table parameters so a count does not fail, because we aren't actually inserting them, just getting a record count */
                if (objDesignerSetting.HasPivotedColumns())
                {
                    sWHEREQuery = sWHEREQuery.ReplaceCaseInsensative(DesignerSQL.PivotColumnValToken, "");
                    sWHEREQuery = sWHEREQuery.ReplaceCaseInsensative(DesignerSQL.PivotColumnNameToken, "");
                }

                /* active workbook's database connection is used to check if this is a cloud database */
                Metadata.GetNumberOfDataRows(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema,
                                                    objDesignerSetting.MappedToTable, sWHEREQuery, 
                                                    ref ErrorMessage, this._objDocSettings.DatabaseConnection, this._SQLPasswordNotStoredInDoc);

                if (ErrorMessage.Length > 0)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
