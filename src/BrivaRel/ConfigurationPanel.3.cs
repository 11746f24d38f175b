/*
 * Turns a database table or view picked in the designer panel into a designer setting bound to the
 * active worksheet. The handler reads the object's columns and asks for key columns when it has no
 * primary key. It then reuses, replaces, retargets or adds an entry in the document's setting
 * list, depending on whether a setting already maps to that object and whether the user customized
 * it. Next it builds column settings, marks read-only columns for views, renames the sheet and
 * generates the import and export. Finally it refreshes every configuration tab with the new
 * setting, saves the document settings and records usage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.Database;
using BrivaRel.Utilities;
using static BrivaRel.Utilities.UsageTrackingUtilities;
using Microsoft.Data.SqlClient;
using System.Drawing.Drawing2D;
using Excel = Microsoft.Office.Interop.Excel;
using System.Net.Http;
using BrivaRel.WinFormsServices;
using System.Reflection;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {

        /// <summary>
        /// Runs when the database picker reports a new selection; the event args carry the
        /// database, schema and table names plus whether the object is a table or a view.
        /// </summary>
        private void OnTableSelectionChanged(object sender, DatabaseTabContent.OnTableSelectionChangedHandlerEventArgs e)
        {
            // Everything runs inside one try so that any exception ends in the catch block, which
            // resets the cursor and re-enables Excel events before reporting the error.
            try
            {
                //figure out if a setting exists
                SSDesignerSetting objDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(x => x.MappedToDatabase == e.DatabaseName && x.MappedToSchema == e.SchemaName && x.MappedToTable == e.TableName);
                // Views are refused before any state changes when the license plan lacks updatable
                // views; the previous mapping, if any, is reselected so the picker does not show
                // an object that was never applied.
                if (e.TableType == QObjectType.View && !Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.UpdatableViews))
                {
                    LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.UpdatableViews);
                    //Re set the database table.
                    if (objDesignerSetting != null)
                        ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                    return;
                }
                // The wait cursor covers the metadata queries and dialogs; each later exit resets
                // it to the default.
                this.Cursor = Cursors.WaitCursor;
                this.Invalidate();
                // Timing starts here and is reported as load time in the usage record at the end.
                var stopWatch = Stopwatch.StartNew();


                String strErrorMsg = "";
                #region "Get Columns for table selected"
                List<DatabaseColumnInfo> lstColumnInfo;
                // Failure is reported through the error string rather than an exception, so a
                // non-empty message aborts before any setting is touched.
                lstColumnInfo = Metadata.GetTableColumns(e.DatabaseName,
                    e.SchemaName, e.TableName, ref strErrorMsg, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);

                if (strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(strErrorMsg);
                    this.Cursor = Cursors.Default;
                    this.Invalidate();
                    this.Refresh();
                    return;
                }
                #endregion
                //get the keycolumn from the database
                List<String> lstDBKeyColumns = new List<String>();
                // When no column is a primary key, the user must choose key columns; with a
                // primary key the dialog is skipped and the chosen-key list stays empty.
                if (lstColumnInfo.Find(x => x.IsPrimaryKey == true) == null)
                {
                    dlgSelectKeyColumn frmSelectKeyColumn = new dlgSelectKeyColumn(e.DatabaseName,
                        e.SchemaName, e.TableName, lstColumnInfo, new List<String>(), _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    // The dialog is shown modally with the Excel window as owner, and the
                    // wrapper's handle is released afterwards.
                    var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                    frmSelectKeyColumn.ShowDialog(excelWindow);
                    excelWindow.ReleaseHandle();
                    // Cancelling the key dialog restores the earlier selection, if any, and
                    // abandons the change.
                    if (frmSelectKeyColumn.DialogResult != DialogResult.OK)
                    {
                        if (objDesignerSetting != null)
                            ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                        frmSelectKeyColumn.Dispose();
                        this.Cursor = Cursors.Default;
                        this.Invalidate();
                        return;
                    }
                    lstDBKeyColumns = frmSelectKeyColumn.lstSelectedKeyColumns;
                    frmSelectKeyColumn.Dispose();
                }
                // An existing setting for this object is either kept and retargeted, replaced in
                // place, or left alone in favour of a new sheet.
                if (objDesignerSetting != null)
                {
                    // A setting the user has customized is not replaced silently; the confirmation
                    // dialog offers a new sheet, the current sheet, or another option handled by
                    // the final else.
                    if (objDesignerSetting.UpdatedByUser)
                    {
                        //ask user 
                        var confOverwrite = new dlgSelectNewTableOverwriteConfirmation();
                        var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        confOverwrite.ShowDialog(excelWindow);
                        excelWindow.ReleaseHandle();
                        if (confOverwrite.DialogResult == DialogResult.Yes)
                        {
                            if (confOverwrite.SelectedChange == dlgSelectNewTableOverwriteConfirmation.NewTableOption.NewTable)
                            {
                                //create new spreadsheet
                                Globals.SSAddIn.Application.Worksheets.Add(Type.Missing, Globals.SSAddIn.Application.ActiveSheet, Type.Missing, Type.Missing);
                                // The fresh setting is appended alongside the old one and then
                                // filled in by the common setup further down.
                                objDesignerSetting = new SSDesignerSetting();
                                _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                                ucSelectDatabase.SelectDatabaseTable(e.DatabaseName, e.SchemaName, e.TableName);
                            }
                            else if (confOverwrite.SelectedChange == dlgSelectNewTableOverwriteConfirmation.NewTableOption.CurrentTable)
                            {
                                //Overwrite the current spreasheet, make sure the table is the matching one
                                var orginalDatabase = objDesignerSetting.MappedToDatabase;
                                var orginalSchema = objDesignerSetting.MappedToSchema;
                                var orginalTable = objDesignerSetting.MappedToTable;
                                String strMatchingTableErrors = "";
                                // Reads the newly chosen object's columns to check that the
                                // current key columns still exist there.
                                var newDBColumns = Metadata.GetTableColumns(e.DatabaseName,
                                   e.SchemaName, e.TableName, ref strMatchingTableErrors, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);

                                // Each key column of the current setting must exist by name in the
                                // new object; if one is missing, the user is told, the old
                                // selection is restored and nothing is changed.
                                foreach (var currentDesignerColumn in objDesignerSetting.lstColumnSettings.FindAll(x => x.IsKeyColumn == true))
                                {
                                    if (newDBColumns.Find(x => x.DatabaseColumnName == currentDesignerColumn.DatabaseColumnInfo.DatabaseColumnName) == null)
                                    {
                                        MessageBox.Show("This Excel table has been customized to use the column [" + currentDesignerColumn.DatabaseColumnInfo.DatabaseColumnName +
                                            "] as the unique key column, therefore this table cannot be overwritten.");
                                        ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                                        this.Cursor = Cursors.Default;
                                        this.Invalidate();
                                        return;
                                    }
                                }
                                //keep the old setting, update the table information, everything else remains untouched
                                objDesignerSetting.MappedToDatabase = e.DatabaseName;
                                objDesignerSetting.MappedToSchema = e.SchemaName;
                                objDesignerSetting.MappedToTable = e.TableName;
                                objDesignerSetting.TableType = e.TableType;
                                var objChanges = new SSExcelTableChanges();
                                List<UpdatebleViewColumn> lstViewColumnsUsed = new List<UpdatebleViewColumn>();

                                // Brings the retargeted setting in line with the database; the
                                // collected changes are passed to the import and export generation
                                // below.
                                UpdateDesignerSettingWithCangesInDB(objDesignerSetting, ref lstViewColumnsUsed, ref objChanges);
                                // Events are off while cells are written so sheet-change handlers
                                // do not react to these edits; they are turned back on once
                                // generation finishes.
                                Globals.SSAddIn.Application.EnableEvents = false;
                                var workSheet = Globals.SSAddIn.Application.ActiveSheet;
                                // K1 gets the new table name only when it is empty or does not
                                // hold the original table name.
                                if (workSheet.Range["K1"].Value2 == null || workSheet.Range["K1"].Value2.ToString() != orginalTable)
                                    workSheet.Range["K1"].Value2 = objDesignerSetting.MappedToTable;

                                // M1 holds the three-part name, the note text and the server name;
                                // it is rewritten under the same rule, compared against the
                                // original database.schema.table.
                                if (workSheet.Range["M1"].Value2 == null || (workSheet.Range["M1"].Value2.ToString() != orginalDatabase + "." + orginalSchema + "." + orginalTable))
                                    workSheet.Range["M1"].Value2 = objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "." +
                                        objDesignerSetting.MappedToTable + "!Note__:__Do__not__delete__this__sheet__or__move__the__data__used__to__populate__this" +
                                        " - Using the spreadsheet to __alter__t__his__data__will__also__break__the__database__connection -  " + _objDocSettings.DatabaseConnection.SQLServerName;

                                // Regenerates the import and export for the retargeted setting
                                // using the collected changes.
                                Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, objChanges);

                                // Releases the COM reference to the worksheet obtained above.
                                AddinUtilities.FinalReleaseComObject(workSheet);
                                // Re-enable after we finish updating the worksheet.
                                Globals.SSAddIn.Application.EnableEvents = true;
                                // The retarget path ends here and skips the common setup below,
                                // because the existing setting already has its columns and sheet.
                                UpdateConfigurationPanel(objDesignerSetting.ManagedSheetName);


                                this.Cursor = Cursors.Default;
                                this.Invalidate();
                                return;
                            }
                            else
                            {
                                // Replacing discards the current setting; if OverwriteDataChanges
                                // returns false, the change is abandoned.
                                if (!OverwriteDataChanges(objDesignerSetting))
                                {
                                    this.Cursor = Cursors.Default;
                                    this.Invalidate();
                                    return;
                                }
                                // The replacement keeps the old setting's ID. Removing by ID and
                                // then adding leaves exactly one entry with that ID, now at the
                                // end of the list.
                                Guid guidDesignerSetting = objDesignerSetting.SSDesignerSettingID;
                                objDesignerSetting = new SSDesignerSetting();
                                objDesignerSetting.SSDesignerSettingID = guidDesignerSetting;

                                _objDocSettings.lstSSDesignerSettings.RemoveAll(x => x.SSDesignerSettingID == guidDesignerSetting);
                                _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                            }
                        }
                        else
                        {
                            // The user declined, so the picker goes back to the mapped object and
                            // nothing changes.
                            ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);


                            this.Cursor = Cursors.Default;
                            this.Invalidate();
                            return;
                        }
                    }
                    else
                    {


                        // A setting the user never customized is replaced without the confirmation
                        // dialog, but still only if OverwriteDataChanges agrees.
                        if (!OverwriteDataChanges(objDesignerSetting))
                        {
                            this.Cursor = Cursors.Default;
                            this.Invalidate();
                            return;
                        }
                        Guid guidDesignerSetting = objDesignerSetting.SSDesignerSettingID;
                        objDesignerSetting = new SSDesignerSetting();
                        objDesignerSetting.SSDesignerSettingID = guidDesignerSetting;


                        _objDocSettings.lstSSDesignerSettings.RemoveAll(x => x.SSDesignerSettingID == guidDesignerSetting);
                        _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                    }
                }
                else
                {
                    // With no existing setting, the active sheet is reused only when it has no
                    // list objects and the used-range check returns false; otherwise a new sheet
                    // is added after it.
                    if (Globals.SSAddIn.Application.ActiveSheet.ListObjects.Count == 0 && ExcelWorksheetUtilities.GetCellValueBoolean(Globals.SSAddIn.Application.ActiveSheet.Range(ExcelWorkbookUtilities.ExcelUsedRange)) == false)
                    {
                        objDesignerSetting = new SSDesignerSetting();
                        _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                    }
                    else
                    {
                        //create a new settings and select the table
                        Globals.SSAddIn.Application.Worksheets.Add(Type.Missing, Globals.SSAddIn.Application.ActiveSheet, Type.Missing, Type.Missing);
                        objDesignerSetting = new SSDesignerSetting();
                        _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                        ucSelectDatabase.SelectDatabaseTable(e.DatabaseName, e.SchemaName, e.TableName);
                    }
                }


                // Every path that reaches here has a setting in the document list whose target and
                // columns still need to be filled.
                objDesignerSetting.EnablePreviewMode();

                objDesignerSetting.MappedToDatabase = e.DatabaseName;
                objDesignerSetting.MappedToSchema = e.SchemaName;
                objDesignerSetting.MappedToTable = e.TableName;
                objDesignerSetting.TableType = e.TableType;
                // The name returned here for the active sheet becomes the setting's
                // ManagedSheetName further down.
                String strShortTableName = _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                //Now that we know the designer was set up correctly assign new cofiguration panel tabs
                EnableTab(tcDesignerPanel.TabPages["tpColumns"], false);
                EnableTab(tcDesignerPanel.TabPages["tpAppearance"], false);
                EnableTab(tcDesignerPanel.TabPages["tpSort"], false);
                EnableTab(tcDesignerPanel.TabPages["tpTools"], false);
                EnableTab(tcDesignerPanel.TabPages["tpPivot"], false);

                #region Table Setting
                //get the databasetable information
                foreach (DatabaseColumnInfo col in lstColumnInfo)
                {
                    // Primary key and identity columns start as key columns; every other column
                    // does not.
                    bool blnIsReadOnlyDefault = false;
                    if (col.IsPrimaryKey || col.IsIdentity)
                    {
                        blnIsReadOnlyDefault = true;
                    }

                    // One column setting is added per database column. Its display name is the
                    // database name and it starts visible and writable; ColumnOrder is 1-based, so
                    // the third column gets order 3.
                    objDesignerSetting.lstColumnSettings.Add(new SSDesignerColumn()
                    {
                        DatabaseColumnInfo = col,
                        CustomColumnName = col.DatabaseColumnName,
                        ColumnOrder = lstColumnInfo.IndexOf(col) + 1,
                        ShowColumn = true,
                        IsReadOnly = false,
                        IsKeyColumn = blnIsReadOnlyDefault
                    });

                }

                // Only the first identity column found is recorded.
                if (lstColumnInfo.Find(x => x.IsIdentity == true) != null)
                {
                    objDesignerSetting.IdentityColumn = lstColumnInfo.Find(x => x.IsIdentity == true).DatabaseColumnName;
                }
                // Without a primary key, the columns picked in the key dialog are marked as keys,
                // matched by database column name.
                if (lstColumnInfo.Find(x => x.IsPrimaryKey == true) == null)
                {
                    foreach (string keyColumn in lstDBKeyColumns)
                    {
                        objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == keyColumn).IsKeyColumn = true;
                    }

                }
                #endregion

                #region "Designer Setting"
                objDesignerSetting.ManagedSheetName = strShortTableName;
                // The generated table is anchored at A1 of the sheet.
                objDesignerSetting.UpperLeftCell = "A1";

                #endregion

                #region "Updatable Views"
                // For a view, only the columns that come from the first base table in its
                // definition stay writable.
                if (e.TableType == QObjectType.View)
                {

                    
                    TableInfo viewFirstBaseTable = new TableInfo();


                    //get view definition and store in DesignerSetting if the view is updatable
                    var strViewQuery = Metadata.GetViewDefinition(objDesignerSetting.MappedToDatabase,
                        objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable, ref strErrorMsg, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);

                    // An empty view definition only triggers an information message; processing
                    // continues with that empty definition.
                    if (strViewQuery.Length == 0)
                    {

                        var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        AddinUtilities.ShowInfoMsg(excelWindow, "Please note that not all SQL Server views may allow updates. Please refer to the feature notes for more details " + System.Environment.NewLine + System.Environment.NewLine +
                        @"https://learn.microsoft.com/en-us/office/vba/excel/concepts/connectivity/data-tables-and-excel-workbooks#updating-data" + System.Environment.NewLine + System.Environment.NewLine +
                        @"It seems that the current version of SQL Spreads does not allow SQL Spreads to retrieve a view definition SQL from this database version.Due to import settings being stored on the spreadsheet" +
                        ", single base table views cannot be updated from the sql spreads in this version of Excel/SQL Server because only the view definition was structured to be un-updatable.");
                        excelWindow.ReleaseHandle();

                    }
                   
                    // Parses the view SQL into source columns and fills viewFirstBaseTable through
                    // the ref argument.
                    var lstViewBaseTableColumns = Metadata.GetTablesColumnsFromViewDefinition(strViewQuery, ref viewFirstBaseTable);

                    //Instead of not loading this, run a quick check to see if the view id updatable. The first sub query reference table. So is it table columns does not equal the column count in the view def.
                    // it is not updatable. If it is ok then proceed
                    if (lstViewBaseTableColumns.Count > 0)
                    {
                        // The column list is handed to the columns tab before the read-only flags
                        // are set.
                        ucTableColumns.SetUpdatableViewColumns(lstViewBaseTableColumns);
                        // Keeps columns whose source database, schema and table all match the
                        // first base table. For example, if a view joins Orders first and
                        // Customers second, only Orders columns stay editable.
                        var lstUpdateableCols = lstViewBaseTableColumns.FindAll(x => x.SourceTable == viewFirstBaseTable.SourceTable
                        && x.SourceSchema == viewFirstBaseTable.SourceSchema
                        && x.SourceDatabase == viewFirstBaseTable.SourceDatabase);

                        // Each designer column becomes read-only unless its database name appears
                        // among those first-base-table columns.
                        foreach (var designerCol in objDesignerSetting.lstColumnSettings)
                        {
                            if (lstUpdateableCols.Find(x => x.ColumnName == designerCol.DatabaseColumnInfo.DatabaseColumnName) != null)
                            {
                                designerCol.IsReadOnly = false;
                            }
                            else
                            {
                                designerCol.IsReadOnly = true;
                            }
                        }

                        //store the view name selected to show warning to user

                        objDesignerSetting.ViewsUpdatableBaseTable = viewFirstBaseTable;
                    }
                }

                #endregion



                // The sheet is renamed to a unique name generated from the table name.
                String strShortGUID = ExcelWorkbookUtilities.GenerateUniquieWorksheetName(objDesignerSetting.MappedToTable);

                var oSheet = Globals.SSAddIn.Application.ActiveSheet;
                oSheet.Name = strShortGUID;

                // A brand-new setting has no earlier state to compare against, so an empty change
                // set is passed.
                Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new SSExcelTableChanges());

                // now update rowcount
                int iTotalRows = Metadata.GetNumberOfDataRows(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable
                        , "", ref strErrorMsg, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                ucSelectDatabase.UpdatePreviewText(iTotalRows, objDesignerSetting.PreviewLimit);

                // Builds the same text written to M1 on the retarget path; each tab receives it as
                // the selected-table label.
                var keyValue = objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "." + objDesignerSetting.MappedToTable +
                    "!Note__:__Do__not__delete__this__sheet__or__move__the__data__used__to__populate__this - Using the spreadsheet to __alter__t__his__data__will__also__break_" +
                    "_the__database__connection -  " + _objDocSettings.DatabaseConnection.SQLServerName;

                // Every tab is loaded with the new setting before the document settings are saved,
                // so the saved list matches what the panel shows.
                ucTableColumns.UpdateColumnsTab(objDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                ucTableColumns.UpdateSelectedTableUC(keyValue);
                ucTableColumns.SetDynamicReadOnlyIcon();
                ucFiltersTab.UpdateFiltersTab(objDesignerSetting);
                ucFiltersTab.UpdateSelectedTableUC(keyValue);

                ucSortTab.UpdateSortTab(objDesignerSetting);
                ucSortTab.UpdateSelectedTableUC(keyValue);

                ucPivotTab.UpdatePivotingTab(objDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                ucPivotTab.UpdateSelectedTableUC(keyValue);

                ucSettingsTab.UpdateSettingsTab(objDesignerSetting);
                ucSettingsTab.UpdateSelectedTableUC(keyValue);
                // Persists the document settings to the active workbook, including the setting
                // added or replaced above.
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                objSSWorkbook.SaveSSDocSetting();

                // Records the new-designer funnel step and an action whose properties look like
                // Database:db.schema.table#columns:12#loadTimeMillis:850 for a 12-column table
                // loaded in 850 ms.
                UsageTrackingUtilities.TrackFunnelStep(ActivationFunnelSteps.NewDesigner);

                string strUsageTrackName = "New Designer Created";
                var strUsageProps = $"Database:{objDesignerSetting.MappedToDatabase}.{objDesignerSetting.MappedToSchema}.{objDesignerSetting.MappedToTable}" +
                    $"#columns:{lstColumnInfo.Count.ToString()}#loadTimeMillis:{stopWatch.ElapsedMilliseconds.ToString()}";
                UsageTracking.TrackAction(strUsageTrackName, strUsageProps);

                // Invalidate only queues a repaint, while Refresh forces one now, so the restored
                // cursor and updated panel show at once.
                this.Cursor = Cursors.Default;
                this.Invalidate();
                this.Refresh();

            }
            catch (Exception ex)
            {
                // Events may still be off if the exception came during the retarget worksheet
                // update, so they are re-enabled first.
                Globals.SSAddIn.Application.EnableEvents = true;
                this.Cursor = Cursors.Default;
                // The full exception text and method name are passed to the error handler; the
                // user sees only a generic message.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(ResourceTableDesigner.MsgUnexpectedError);
            }
        }

    }
}
