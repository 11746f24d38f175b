/*
 * Refreshes the designer panel for the worksheet whose static sheet name is passed in, using the
 * designer setting stored for that name in the shared document settings. When no setting exists,
 * every tab is reset with empty settings and only the database tab is left enabled. Otherwise the
 * mapped database and table are checked on the server, and the user may pick a replacement, which
 * rewrites cells A2/A3 and regenerates the import and export SQL. The setting is then pushed into
 * each tab, changes found in the database are merged back in, and per-step timings are sent to
 * usage tracking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {

        #region UpdateConfigurationPanel UpdateConfigurationPanel UpdateConfigurationPanel UpdateConfigurationPanel UpdateConfigurationPanel 

        public void UpdateConfigurationPanel(string strCurrentWorksheetStaticSheetName)
        {
            // Any exception from the refresh is logged with its full text and a warning is shown.
            // Nothing is rethrown, so callers cannot tell a failed refresh from a successful one.
            try
            {
                // The wait cursor is set by hand, not in a finally block, so every exit path below
                // (both early returns, the normal end and the catch) resets it to Cursors.Default
                // itself.
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                this.Invalidate();


                // Get the document settings for the current worksheet
                //
                SSDesignerSetting objDesignerSettings = _objDocSettings.lstSSDesignerSettings.Find(retSSDesignerSetting => retSSDesignerSetting.ManagedSheetName == strCurrentWorksheetStaticSheetName);

                // If the designer settings for the current worksheet were not found. Reset the configuration panel
                //
                if (objDesignerSettings == null)
                {


                    // This branch looks up the static name of the currently active Excel sheet
                    // rather than reusing the parameter, so it checks the import and export
                    // settings of whatever sheet is active.
                    string strStaticSheetNameWithManualImportOrExport = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                    // Data cannot be retrievede for this worksheet since we do not have designer configurations for this worksheet
                    //
                    if (_objDocSettings.lstSSImportSettings.Exists(retSSImportSetting => retSSImportSetting.ManagedSheetName == strStaticSheetNameWithManualImportOrExport) ||
                        _objDocSettings.lstSSExportSettings.Exists(retSSExportSetting => retSSExportSetting.ManagedSheetName == strStaticSheetNameWithManualImportOrExport))
                    {
                        // Table selection is disabled when the active sheet has an import setting
                        // or an export setting; it is enabled only when it has neither.
                        ucSelectDatabase.DisableTableSelection();
                    }
                    else
                    {
                        ucSelectDatabase.EnableTableSelection();
                    }

                    // Not a SQL Spreads sheet - Disable panels
                    //
                    EnableTab(tcDesignerPanel.TabPages["tpDatabase"], true);
                    // Only the database tab stays enabled for an unconfigured sheet; the other
                    // four are switched off.
                    EnableTab(tcDesignerPanel.TabPages["tpColumns"], false);
                    EnableTab(tcDesignerPanel.TabPages["tpFilters"], false);
                    EnableTab(tcDesignerPanel.TabPages["tpSort"], false);
                    EnableTab(tcDesignerPanel.TabPages["tpSettings"], false);

                    // The database and filter tabs show the disabled preview text in place of a
                    // preview.
                    ucSelectDatabase.UpdatePreviewText("SQL Spreads is disabled", @"Click on the DB Table button to setup a SQL Spreads sheet.");
                    ucFiltersTab.UpdatePreviewText("SQL Spreads filters are disabled", @"Click on the DB Table button to setup a SQL Spreads sheet.");

                    // Not a SQL Spreads sheet - Disable buttons and preview
                    //
                    tcDesignerPanel.SelectedTab = tcDesignerPanel.TabPages["tpDatabase"];

                    // Clear the DB controls
                    //
                    ucSelectDatabase.ClearSelectedDatabaseTable();

                    // Reset columns tab
                    //
                    ucTableColumns.UpdateColumnsTab(new SSDesignerSetting(), _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, 0);
                    // Each tab is given a fresh, empty SSDesignerSetting and an empty table
                    // identifier, so nothing from a previously shown sheet remains visible.
                    ucTableColumns.UpdateSelectedTableUC("");

                    // Reset filters tab
                    //
                    ucFiltersTab.UpdateFiltersTab(new SSDesignerSetting());
                    ucFiltersTab.UpdateSelectedTableUC("");

                    // Reset sorting tab
                    //
                    ucSortTab.UpdateSortTab(new SSDesignerSetting());
                    ucSortTab.UpdateSelectedTableUC("");

                    // Reset pivoting tab
                    ucPivotTab.UpdatePivotingTab(new SSDesignerSetting(), _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    ucPivotTab.UpdateSelectedTableUC("");

                    // Reset settings tab
                    //
                    ucSettingsTab.UpdateSelectedTableUC("");
                    ucSettingsTab.UpdateSettingsTab(new SSDesignerSetting());

                    // The cursor is restored here because the early return skips the reset at the
                    // end of the method.
                    this.Cursor = Cursors.Default;
                    this.Invalidate();
                    return;
                }

                // Enable table selection
                //
                ucSelectDatabase.EnableTableSelection();

                // Enable the tabs
                //
                EnableTab(tcDesignerPanel.TabPages["tpDatabase"], true);
                // A configured sheet gets all five tabs enabled before any server check runs.
                EnableTab(tcDesignerPanel.TabPages["tpColumns"], true);
                EnableTab(tcDesignerPanel.TabPages["tpFilters"], true);
                EnableTab(tcDesignerPanel.TabPages["tpSort"], true);
                EnableTab(tcDesignerPanel.TabPages["tpSettings"], true);

                // Start the timer for the timer process
                //
                Stopwatch tmr = Stopwatch.StartNew();

                // The old database, schema and table are copied before the dialogs can overwrite
                // objDesignerSettings. The cell updates and lookup redirects below compare against
                // these old values.
                string strCurrentDatabase = objDesignerSettings.MappedToDatabase;
                string strCurrentSchema = objDesignerSettings.MappedToSchema;
                string strCurrentTable = objDesignerSettings.MappedToTable;
                // Turns the managed sheet name into the workbook's worksheet name; the Worksheets
                // lookup uses it if the mapping changes.
                string strWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(Globals.SSAddIn.Application.ActiveWorkbook, objDesignerSettings.ManagedSheetName);
                bool bDesignerSettingsNeedSaving = false;

                // Check first if the saved database exists
                //
                string strMessage = "";
                // An empty strMessage means the existence check itself succeeded. If a message
                // comes back, the whole block below is skipped: no dialog, no table selection and
                // no preview update. The tabs are still filled from the unchanged setting.
                bool bDatabasExists = Database.Metadata.DoesDatabaseExists(objDesignerSettings.MappedToDatabase, ref strMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);

                // The database could be checked
                //
                if (strMessage.Length == 0)
                {

                    // Database does not exists, ask for another database
                    //
                    if (bDatabasExists == false)
                    {

                        // AllDatabases lets the user choose a new database together with a schema
                        // and table, starting from the current mapping.
                        dlgChangeDatabaseAndTable objSelectListItem = new dlgChangeDatabaseAndTable(_objDocSettings.DatabaseConnection.SQLServerName, objDesignerSettings.MappedToDatabase, objDesignerSettings.MappedToSchema, objDesignerSettings.MappedToTable, dlgChangeDatabaseAndTable.ChangeType.AllDatabases, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                        System.Windows.Forms.DialogResult dlgResult;

                        // The dialog is modal; the code acts on its DialogResult property, not on
                        // the returned value.
                        dlgResult = objSelectListItem.ShowDialog();

                        // User clicked ok
                        //
                        if (objSelectListItem.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {

                            // Save new database
                            //
                            objDesignerSettings.MappedToDatabase = objSelectListItem.NewDatabase;
                            objDesignerSettings.MappedToSchema = objSelectListItem.NewSchema;
                            objDesignerSettings.MappedToTable = objSelectListItem.NewTable;

                            // Update any lookup tables
                            foreach (SSDesignerColumnLookup objSSDesignerColumnLookup in objDesignerSettings.lstColumnLookups)
                            {
                                // Only lookups that pointed at the old database are moved. For
                                // example, with the old database Sales, a lookup in Sales is
                                // changed to the new database while a lookup in HR keeps HR.
                                if (objSSDesignerColumnLookup.LookupInDatabase == strCurrentDatabase)
                                {
                                    objSSDesignerColumnLookup.LookupInDatabase = objSelectListItem.NewDatabase;
                                }
                            }

                            // This flag is what later triggers the A2/A3 rewrite and the SQL
                            // regeneration; a cancelled dialog leaves it false and the setting
                            // untouched.
                            bDesignerSettingsNeedSaving = true;
                        }
                        // The dialog is disposed whether the user confirmed or cancelled.
                        objSelectListItem.Dispose();

                    }
                    else
                    {
                        // The table check runs only when the database exists. It reuses
                        // strMessage, which is not inspected again afterwards.
                        if (Database.Metadata.DoesTableExists(objDesignerSettings.MappedToDatabase, objDesignerSettings.MappedToSchema, objDesignerSettings.MappedToTable, ref strMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc) == false)
                        {

                            // Table does not exists, ask for another table
                            //
                            dlgChangeDatabaseAndTable objSelectListItem = new dlgChangeDatabaseAndTable(_objDocSettings.DatabaseConnection.SQLServerName, objDesignerSettings.MappedToDatabase, objDesignerSettings.MappedToSchema, objDesignerSettings.MappedToTable, dlgChangeDatabaseAndTable.ChangeType.AllTables, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                            System.Windows.Forms.DialogResult dlgResult;

                            // Same flow as the database case, but AllTables limits the choice to a
                            // table (and schema) under the current mapping.
                            dlgResult = objSelectListItem.ShowDialog();

                            // User clicked ok
                            //
                            if (objSelectListItem.DialogResult == System.Windows.Forms.DialogResult.OK)
                            {

                                // Save new database
                                //
                                objDesignerSettings.MappedToDatabase = objSelectListItem.NewDatabase;
                                objDesignerSettings.MappedToSchema = objSelectListItem.NewSchema;
                                objDesignerSettings.MappedToTable = objSelectListItem.NewTable;

                                // Update any lookup tables
                                foreach (SSDesignerColumnLookup objSSDesignerColumnLookup in objDesignerSettings.lstColumnLookups)
                                {
                                    if (objSSDesignerColumnLookup.LookupInDatabase == strCurrentDatabase)
                                    {
                                        objSSDesignerColumnLookup.LookupInDatabase = objSelectListItem.NewDatabase;
                                    }
                                }

                                // The flag is set only on OK; cancelling leaves the setting and
                                // the flag unchanged.
                                bDesignerSettingsNeedSaving = true;
                            }
                            objSelectListItem.Dispose();

                        }

                    }



                    #region Update total import and export SQL now, to make sure we have valid strings on the preview pain

                    // Runs only after the user confirmed a replacement database or table in one of
                    // the dialogs above.
                    if (bDesignerSettingsNeedSaving == true)
                    {
                        // The worksheet is fetched by its display name, resolved earlier from the
                        // managed sheet name.
                        Microsoft.Office.Interop.Excel.Worksheet objWorksheet = Globals.SSAddIn.Application.Worksheets[strWorksheetName];


                        // If the worksheet is protected, unprotect it
                        //
                        bool b = objWorksheet.ProtectContents;
                        // A protected sheet is unprotected with the document's protection password
                        // so that A2 and A3 can be written. The finally block below protects it
                        // again even if a write throws.
                        if (b == true)
                        {
                            ExcelWorksheetUtilities.UnProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);
                        }

                        // Cells A2 and A3 are rewritten only if they still hold the old table; any
                        // other content is left alone.
                        try
                        {
                        // Update the table name if it still points to the previous table
                        //
                        if (objWorksheet.get_Range("A2").Value2 != null && objWorksheet.get_Range("A2").Value2.ToString() == strCurrentTable)
                        {
                            // A2 holds the bare table name and is replaced only on an exact match
                            // with the old table, e.g. "Orders" becomes "Orders2".
                            objWorksheet.get_Range("A2").Value2 = objDesignerSettings.MappedToTable;
                        }

                        // Update the full table name if it still points to the previous table
                        //
                        if (objWorksheet.get_Range("A3").Value2 != null && objWorksheet.get_Range("A3").Value2.ToString().StartsWith(strCurrentDatabase + "." + strCurrentSchema + "." + strCurrentTable))
                        {
                            // A3 is matched by its old database.schema.table prefix and replaced
                            // as a whole. For example, "Sales.dbo.Orders:DBSQLServer:SRV1" becomes
                            // "Sales2.dbo.Orders2:DBSQLServer:" followed by the connection's
                            // current server name.
                            objWorksheet.get_Range("A3").Value2 = objDesignerSettings.MappedToDatabase + "." + objDesignerSettings.MappedToSchema + "." + objDesignerSettings.MappedToTable + ":DBSQLServer:" + _objDocSettings.DatabaseConnection.SQLServerName;
                        }

                        }
                        finally
                        {
                        // Protect the worksheet again
                        //
                        if (b == true)
                        {
                            // Protection is restored only if the sheet was protected when this
                            // block started.
                            ExcelWorksheetUtilities.ProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);
                        }
                        }


                        // GenerateImportAndExportFromDesignSetting
                        //
                        bool bHasSelectionListLookup = ucSelectDatabase.RefreshDatabaseTab();

                        // Update import and export SQL in designer settings
                        //
                        Designer.GenerateImportAndExportFromDesignSetting(objDesignerSettings, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new SSExcelTableChanges());

                        // The COM reference to the worksheet is released only after both the cell
                        // writes and the SQL regeneration.
                        AddinUtilities.FinalReleaseComObject(objWorksheet);
                    }

                    // If the database tab cannot select the mapped table, the refresh stops after
                    // logging. The cursor is reset, and the other tabs keep whatever they showed
                    // before.
                    if (!ucSelectDatabase.SelectDatabaseTable(objDesignerSettings.MappedToDatabase, objDesignerSettings.MappedToSchema, objDesignerSettings.MappedToTable))
                    {
                        LogHandler.LogInfoLevelDebug("Could not select db table", MethodBase.GetCurrentMethod().Name);
                        this.Cursor = Cursors.Default;
                        this.Invalidate();
                        return;
                    }

                    // Preview texts are built from the setting as it stands after any replacement.
                    UpdatePreviewTexts(objDesignerSettings);
                    #endregion
                }


                #region Update column tab
                // Builds the same database.schema.table:DBSQLServer:server identifier used in A3,
                // and every tab receives it as its selected table.
                string strCurrentTable2 = string.Concat(objDesignerSettings.MappedToDatabase, ".", objDesignerSettings.MappedToSchema, ".", objDesignerSettings.MappedToTable, ":DBSQLServer:", _objDocSettings.DatabaseConnection.SQLServerName);
                // The "Total load" time covers only the span from enabling the tabs to here,
                // including the server checks and any time the user spent in a dialog.
                tmr.Stop();

                Stopwatch tmrImportExport2 = Stopwatch.StartNew();
                // Tab updates run in a fixed order: columns, filters, sort, pivot, settings. Each
                // tab is given the full setting and then the identifier, and each pair has its own
                // stopwatch.
                ucTableColumns.UpdateColumnsTab(objDesignerSettings, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, 0);
                ucTableColumns.UpdateSelectedTableUC(strCurrentTable2);

                // tmrImportExport2 times the columns tab update.
                tmrImportExport2.Stop();
                Stopwatch tmrImportExport3 = Stopwatch.StartNew();
                ucFiltersTab.UpdateFiltersTab(objDesignerSettings);
                ucFiltersTab.UpdateSelectedTableUC(strCurrentTable2);
                tmrImportExport3.Stop();

                Stopwatch tmrImportExport4 = Stopwatch.StartNew();
                ucSortTab.UpdateSortTab(objDesignerSettings);
                ucSortTab.UpdateSelectedTableUC(strCurrentTable2);
                tmrImportExport4.Stop();

                Stopwatch tmrImportExport5 = Stopwatch.StartNew();
                ucPivotTab.UpdatePivotingTab(objDesignerSettings, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                ucPivotTab.UpdateSelectedTableUC(strCurrentTable2);
                tmrImportExport5.Stop();

                Stopwatch tmrImportExport6 = Stopwatch.StartNew();
                ucSettingsTab.UpdateSettingsTab(objDesignerSettings);
                ucSettingsTab.UpdateSelectedTableUC(strCurrentTable2);
                tmrImportExport6.Stop();

                Stopwatch tmrImportExport7 = Stopwatch.StartNew();

                // Filled by UpdateDesignerSettingWithCangesInDB with columns that failed while
                // updatable views were being prepared.
                List<UpdatebleViewColumn> alstTempColumnsWithError = new List<UpdatebleViewColumn>();


                // Find the changes in the ExcelTable that have been set in the DB
                //
                SSExcelTableChanges objSSExcelTableChanges2 = new SSExcelTableChanges();
                // Returns true when database-side changes were merged into objDesignerSettings,
                // and records those changes in objSSExcelTableChanges2 for the SQL regeneration.
                bool bNeedSave = UpdateDesignerSettingWithCangesInDB(objDesignerSettings, ref alstTempColumnsWithError, ref objSSExcelTableChanges2);


                // Errors must have been found while prepering updatable views
                //
                if (alstTempColumnsWithError.Count > 0)
                {
                    // The error columns go to the columns tab only when at least one was reported.
                    ucTableColumns.SetUpdatableViewColumns(alstTempColumnsWithError);
                }


                // When the setting changed, the import and export SQL are regenerated with the
                // recorded changes, and the whole panel is rebuilt from the updated setting.
                if (bNeedSave == true)
                {

                    // Update ImportSheet and ExportSheet
                    //
                    Designer.GenerateImportAndExportFromDesignSetting(objDesignerSettings, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, objSSExcelTableChanges2, true);

                    // The nested call repeats every step, including its own timing, tracking and
                    // cursor reset. It recurses again for as long as the merge keeps reporting
                    // changes, and this outer call resumes afterwards.
                    UpdateConfigurationPanel(strCurrentWorksheetStaticSheetName);


                }
                // tmrImportExport7 covers the database merge plus any regeneration and nested
                // refresh.
                tmrImportExport7.Stop();


                // On the normal path the cursor is restored before the tracking message is built
                // and sent.
                this.Cursor = Cursors.Default;
                this.Invalidate();


                // Usage tracking
                //

                string functionName = "ConfigurationPanel.UpdateConfigurationPanel";
                // All timer values are reported in milliseconds in a single semicolon-separated
                // message.
                string strMsg2 = "Time taken - Total load: " + tmr.ElapsedMilliseconds.ToString() + "; " +
                    "Updating select db tab: " + tmrImportExport2.ElapsedMilliseconds.ToString() + "; " +
                    "Updating filters: " + tmrImportExport3.ElapsedMilliseconds.ToString() + "; " +
                    "Updating sorting: " + tmrImportExport4.ElapsedMilliseconds.ToString() + "; " +
                    "Updating pivoting: " + tmrImportExport5.ElapsedMilliseconds.ToString() + "; " +
                    "Updating settings: " + tmrImportExport6.ElapsedMilliseconds.ToString() + "; " +
                    "Updating importsheet SQL: " + tmrImportExport7.ElapsedMilliseconds.ToString()
                    ;
                // Usage is tracked only on this normal path; the early returns and the catch send
                // nothing.
                UsageTracking.TrackAction(functionName, strMsg2);
                #endregion

            }
            catch (Exception ex)
            {
                // The full exception text is logged under this method's name before the user sees
                // a generic warning.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"A danger has occured.");
                this.Cursor = Cursors.Default;
                this.Invalidate();
            }


        }

        #endregion

    }
}
