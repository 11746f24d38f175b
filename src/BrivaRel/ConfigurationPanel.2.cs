/*
 * Refreshes the designer tabs of a configuration panel for the managed sheet whose static name is
 * passed in. When no designer setting matches that name, every tab is reset with empty settings.
 * When one does match, the method first checks that the mapped database and table still exist and
 * lets the user pick replacements in a dialog. A confirmed change rewrites cells B4 and B9 of the
 * mapped worksheet and regenerates the import and export definitions. It then loads the setting
 * into each tab, timing every step, and calls itself again whenever syncing with database changes
 * alters the setting.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using QlmLicenseLib;
using BrivaRel.GUI.Designer;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Database;
using BrivaRel.SSJsonConfig;
using BrivaRel.Utils;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {
        /// <summary>
        /// Every exit path puts the wait cursor back to Default: the normal end, the early return
        /// when table selection fails, and the catch block. Only the first two also call
        /// Invalidate.
        /// </summary>
        public void UpdateConfigurationPanel(string strCurrentWorksheetStaticSheetName)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                Invalidate();

                // Find returns the first setting whose managed sheet name matches, or null. If
                // names are duplicated, only the first one is ever shown.
                var SSDesignerSetting = this._objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strCurrentWorksheetStaticSheetName);
                if (SSDesignerSetting == null)
                {
                    // The name used here comes from the active sheet, not from the parameter, so
                    // the import and export check below follows whatever sheet Excel currently has
                    // active.
                    string stStaticSheetNameWithManualImportOrExport = this._objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                    // Table selection is locked only when an import or an export setting exists
                    // for that sheet. Sheets with neither stay selectable.
                    if (this._objDocSettings.lstSSImportSettings.Exists(x => x.ManagedSheetName == stStaticSheetNameWithManualImportOrExport)
                        || this._objDocSettings.lstSSExportSettings.Exists(x => x.ManagedSheetName == stStaticSheetNameWithManualImportOrExport))
                    {
                        this.ucSelectDatabase.DisableTableSelection();
                    }
                    else
                    {
                        this.ucSelectDatabase.EnableTableSelection();
                    }

                    // All five designer tabs are enabled in both branches. In this branch the
                    // Settings tab is then made the selected tab.
                    EnableTab(this.tcDesignerPanel.TabPages["tpgTableSelection"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgColumnSetup"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgFilters"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgSorting"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgPivoting"], true);

                    this.ucSelectDatabase.UpdatePreviewText(string.Empty, string.Empty);
                    this.ucFiltersTab.UpdatePreviewText(string.Empty, string.Empty);
                    this.tcDesignerPanel.SelectedTab = tcDesignerPanel.TabPages["tpgSettings"];

                    // Fresh, empty SSDesignerSetting instances and empty table names clear every
                    // sub-control, so nothing from a previously shown sheet stays visible.
                    this.ucSelectDatabase.ClearSelectedDatabaseTable();
                    this.ucTableColumns.UpdateColumnsTab(new GarvaNor.SSDesignerSetting(), this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    this.ucTableColumns.UpdateSelectedTableUC(string.Empty);
                    this.ucFiltersTab.UpdateFiltersTab(new GarvaNor.SSDesignerSetting());
                    this.ucFiltersTab.UpdateSelectedTableUC(string.Empty);
                    this.ucSortTab.UpdateSortTab(new GarvaNor.SSDesignerSetting());
                    this.ucSortTab.UpdateSelectedTableUC(string.Empty);
                    this.ucPivotTab.UpdatePivotingTab(new GarvaNor.SSDesignerSetting(), this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    this.ucPivotTab.UpdateSelectedTableUC(string.Empty);
                    this.ucSettingsTab.UpdateSelectedTableUC(string.Empty);
                    this.ucSettingsTab.UpdateSettingsTab(new SSDesignerSetting());
                }
                else
                {
                    this.ucSelectDatabase.EnableTableSelection();
                    EnableTab(this.tcDesignerPanel.TabPages["tpgTableSelection"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgColumnSetup"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgFilters"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgSorting"], true);
                    EnableTab(this.tcDesignerPanel.TabPages["tpgPivoting"], true);

                    // This stopwatch covers the existence checks, any dialog the user sits in, the
                    // cell rewrites and regeneration. Its reading is reported as "all" even though
                    // it stops before the per-tab loads.
                    Stopwatch sw = Stopwatch.StartNew();
                    // The old mapping is captured before a dialog can overwrite it. It is needed
                    // to repoint lookups and to recognise stale values in B4 and B9.
                    string selDatabase = SSDesignerSetting.MappedToDatabase;
                    string selSchema = SSDesignerSetting.MappedToSchema;
                    string selTable = SSDesignerSetting.MappedToTable;
                    string worksheetName = this._objDocSettings.lstSSManagedSheetNames.GetWorksheetName(Globals.SSAddIn.Application.ActiveWorkbook, SSDesignerSetting.ManagedSheetName);
                    bool isChanging = false;
                    string strError = "";

                    // The database check runs first. The table is checked only when the database
                    // is found, so at most one dialog is shown per refresh.
                    bool databaseExists = BrivaRel.Database.Metadata.DoesDatabaseExists(SSDesignerSetting.MappedToDatabase, ref strError, this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    if (strError.Length == 0) //if an Error message is returned here, an error occured and we can NOT detect whether the db exists or not
                    {
                        if (!databaseExists)
                        {
                            // The dialog opens in Database mode with the current mapping
                            // prefilled. Database, schema and table are all replaced from its
                            // result.
                            dlgChangeDatabaseAndTable dlgNewDatabaseAndTable = new dlgChangeDatabaseAndTable(this._objDocSettings.DatabaseConnection.SQLServerName, SSDesignerSetting.MappedToDatabase, SSDesignerSetting.MappedToSchema, SSDesignerSetting.MappedToTable, dlgChangeDatabaseAndTable.ChangeType.Database, this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                            var result = dlgNewDatabaseAndTable.ShowDialog();

                            // Only OK applies the change. Any other result leaves the mapping
                            // untouched and isChanging false, so the sheet is not rewritten.
                            if (dlgNewDatabaseAndTable.DialogResult == DialogResult.OK)
                            {
                                SSDesignerSetting.MappedToDatabase = dlgNewDatabaseAndTable.NewDatabase;
                                SSDesignerSetting.MappedToSchema = dlgNewDatabaseAndTable.NewSchema;
                                SSDesignerSetting.MappedToTable = dlgNewDatabaseAndTable.NewTable;
                                // Only column lookups that pointed at the old database are moved
                                // to the new one. For example, with old database Sales, a lookup
                                // in Sales is moved while a lookup in Ref keeps Ref.
                                foreach (BrivaRel.GarvaNor.Data.SSDesignerColumnLookup cl in SSDesignerSetting.lstColumnLookups)
                                {
                                    var repCl = cl;
                                    if (repCl.LookupInDatabase == selDatabase)
                                    {
                                        repCl.LookupInDatabase = dlgNewDatabaseAndTable.NewDatabase;
                                    }
                                }

                                isChanging = true;
                            }
                        }
                        else if (!BrivaRel.Database.Metadata.DoesTableExists(SSDesignerSetting.MappedToDatabase, SSDesignerSetting.MappedToSchema, SSDesignerSetting.MappedToTable, ref strError, this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc))
                        {
                            // This branch is reached when the database exists but the mapped table
                            // does not. The dialog opens in Table mode, and the result is applied
                            // the same way.
                            dlgChangeDatabaseAndTable dlgNewDatabaseAndTable = new dlgChangeDatabaseAndTable(this._objDocSettings.DatabaseConnection.SQLServerName, SSDesignerSetting.MappedToDatabase, SSDesignerSetting.MappedToSchema, SSDesignerSetting.MappedToTable, dlgChangeDatabaseAndTable.ChangeType.Table, this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                            var result = dlgNewDatabaseAndTable.ShowDialog();

                            if (dlgNewDatabaseAndTable.DialogResult == DialogResult.OK)
                            {
                                SSDesignerSetting.MappedToDatabase = dlgNewDatabaseAndTable.NewDatabase;
                                SSDesignerSetting.MappedToSchema = dlgNewDatabaseAndTable.NewSchema;
                                SSDesignerSetting.MappedToTable = dlgNewDatabaseAndTable.NewTable;
                                foreach (BrivaRel.GarvaNor.Data.SSDesignerColumnLookup cl in SSDesignerSetting.lstColumnLookups)
                                {
                                    if (cl.LookupInDatabase == selDatabase)
                                    {
                                        cl.LookupInDatabase = dlgNewDatabaseAndTable.NewDatabase;
                                    }
                                }

                                isChanging = true;
                            }
                        }

                        // isChanging is true only when the user confirmed one of the two dialogs.
                        if (isChanging)
                        {
                            Microsoft.Office.Interop.Excel.Worksheet ws = Globals.SSAddIn.Application.Worksheets[worksheetName];
                            // The protection state is remembered so it can be restored after the
                            // cell writes. Writing to a protected sheet would fail.
                            bool protecedWS = ws.ProtectContents;
                            if (protecedWS)
                            {
                                ws.UnProtectWorksheet(this._objDocSettings.ProtectionPassword);
                            }
                            // B4 is overwritten only when it is empty or still equals the old
                            // table name, ignoring case. For example, "orders" with old table
                            // Orders becomes the new table name, while a custom title is kept.
                            if (ws.Range["B4"].Value2 == null)
                            {
                                ws.Range["B4"].Value2 = SSDesignerSetting.MappedToTable;
                            }
                            else if (ws.Range["B4"].Value2.ToString().ToLower(CultureInfo.CurrentCulture) == selTable.ToLower(CultureInfo.CurrentCulture))
                            {
                                ws.Range["B4"].Value2 = SSDesignerSetting.MappedToTable;
                            }
                            if (ws.Range["B9"].Value2 != null)
                            {
                                // The old value is matched with or without the server suffix. For
                                // example "[Sales].[dbo].[Orders]" matches old values Sales, dbo and
                                // Orders in any case. The value written back carries "@server".
                                string oldB9 = $"[{selDatabase.ToLower(CultureInfo.CurrentCulture)}].[{selSchema.ToLower(CultureInfo.CurrentCulture)}].[{selTable.ToLower(CultureInfo.CurrentCulture)}]";
                                string curB9 = ws.Range["B9"].Value2.ToString().ToLower(CultureInfo.CurrentCulture);
                                if (curB9 == oldB9 || curB9 == $"{oldB9}@{this._objDocSettings.DatabaseConnection.SQLServerName.ToLower(CultureInfo.CurrentCulture)}")
                                {
                                    ws.Range["B9"].Value2 = $"[{SSDesignerSetting.MappedToDatabase}].[{SSDesignerSetting.MappedToSchema}].[{SSDesignerSetting.MappedToTable}]@{this._objDocSettings.DatabaseConnection.SQLServerName}";
                                }
                            }
                            // Protection is put back only if the sheet was protected before, using
                            // the same document password.
                            if (protecedWS)
                            {
                                ws.ProtectWorksheet(this._objDocSettings.ProtectionPassword);
                            }

                            // The database tab is refreshed before the import and export
                            // definitions are regenerated from the updated mapping. An empty
                            // SSExcelTableChanges is passed, since no column changes are known at
                            // this point.
                            var isConnected = this.ucSelectDatabase.RefreshDatabaseTab();
                            Designer.GenerateImportAndExportFromDesignSetting(SSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new GarvaNor.SSExcelTableChanges());

                            // The COM reference to the worksheet is released once the writes and
                            // regeneration are done.
                            ws.FinalReleaseComObject();
                        }

                        // If the table cannot be selected, the refresh stops here. The other tabs
                        // keep their earlier content and no usage is tracked.
                        if (!this.ucSelectDatabase.SelectDatabaseTable(SSDesignerSetting.MappedToDatabase, SSDesignerSetting.MappedToSchema, SSDesignerSetting.MappedToTable))
                        {
                            LogHandler.LogInfoLevelDebug("Could NOT select the table in the selectTable context. Aborting refreshing the configuration panel.", MethodBase.GetCurrentMethod().Name);
                            this.Cursor = Cursors.Default;
                            this.Invalidate();

                            return;
                        }

                        this.UpdatePreviewTexts(SSDesignerSetting);
                    }

                    // The display name always carries the server, for example
                    // "[Sales].[dbo].[Orders]@SRV01". It reflects any mapping chosen in a dialog
                    // above.
                    string strselDatabaseSelTable = $"[{SSDesignerSetting.MappedToDatabase}].[{SSDesignerSetting.MappedToSchema}].[{SSDesignerSetting.MappedToTable}]@{this._objDocSettings.DatabaseConnection.SQLServerName}";
                    sw.Stop();

                    Stopwatch sw2 = Stopwatch.StartNew();
                    // Each of the following blocks loads the setting into one tab and then shows
                    // the table name. Each block is timed separately for the usage report.
                    this.ucTableColumns.UpdateColumnsTab(SSDesignerSetting, this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    this.ucTableColumns.UpdateSelectedTableUC(strselDatabaseSelTable);
                    // The read-only icon is set after the columns tab has been filled from the
                    // setting.
                    this.ucTableColumns.SetDynamicReadOnlyIcon();
                    sw2.Stop();

                    Stopwatch sw3 = Stopwatch.StartNew();
                    this.ucFiltersTab.UpdateFiltersTab(SSDesignerSetting);
                    this.ucFiltersTab.UpdateSelectedTableUC(strselDatabaseSelTable);
                    sw3.Stop();

                    Stopwatch sw4 = Stopwatch.StartNew();
                    this.ucSortTab.UpdateSortTab(SSDesignerSetting);
                    this.ucSortTab.UpdateSelectedTableUC(strselDatabaseSelTable);
                    sw4.Stop();

                    Stopwatch sw5 = Stopwatch.StartNew();
                    this.ucPivotTab.UpdatePivotingTab(SSDesignerSetting, this._objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    this.ucPivotTab.UpdateSelectedTableUC(strselDatabaseSelTable);
                    sw5.Stop();

                    Stopwatch sw6 = Stopwatch.StartNew();
                    this.ucSettingsTab.UpdateSettingsTab(SSDesignerSetting);
                    this.ucSettingsTab.UpdateSelectedTableUC(strselDatabaseSelTable);
                    sw6.Stop();

                    Stopwatch sw7 = Stopwatch.StartNew();
                    // The sync call fills both lists through ref and returns whether it changed
                    // the setting to match the database.
                    var UpdatebleViewColumns = new List<UpdatebleViewColumn>();
                    var tableChanges = new SSExcelTableChanges();
                    var isSSDChanged = this.UpdateDesignerSettingWithCangesInDB(SSDesignerSetting, ref UpdatebleViewColumns, ref tableChanges);
                    // Updatable view columns are passed on only when the sync found some.
                    // Otherwise the columns tab keeps what it was given above.
                    if (UpdatebleViewColumns.Count > 0)
                    {
                        this.ucTableColumns.SetUpdatableViewColumns(UpdatebleViewColumns);
                    }

                    if (isSSDChanged)
                    {
                        // The regeneration receives the table changes collected by the sync,
                        // unlike the one after the dialog, which passes an empty set.
                        Designer.GenerateImportAndExportFromDesignSetting(SSDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, tableChanges, true);


                        // The recursive call reloads every tab from the updated setting.
                        // Refreshing repeats for as long as the sync reports a change. Each nested
                        // call also reports its own usage.
                        UpdateConfigurationPanel(strCurrentWorksheetStaticSheetName);

                        this.Cursor = Cursors.Default;
                        this.Invalidate();
                    }

                    sw7.Stop();


                    // The timings are in milliseconds and are reported only for mapped sheets that
                    // reach this point. Unmapped sheets, the early return and exceptions report
                    // nothing.
                    UsageTracking.TrackAction("ConfigurationPanel.UpdateConfigurationPanel",
                        "all:" + sw.ElapsedMilliseconds + "." +
                        " columnssetupTab: " + sw2.ElapsedMilliseconds + "." +
                        " filtersTab: " + sw3.ElapsedMilliseconds + "." +
                        " sortTab: " + sw4.ElapsedMilliseconds + "." +
                        " pivotTab: " + sw5.ElapsedMilliseconds + "." +
                        " settingsTab: " + sw6.ElapsedMilliseconds + "." +
                        " checkForChange: " + sw7.ElapsedMilliseconds
                    );
                }

                // Restores the cursor for both branches, including after a recursive refresh.
                this.Cursor = Cursors.Default;
                this.Invalidate();
            }
            catch (Exception ex)
            {
                // The full exception text is logged with the method name. The user sees only a
                // generic warning.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                this.Cursor = Cursors.Default;
                AddinUtilities.ShowWarningMsg("An error occurred while updating the configuration panel.");
            }
        }
	}
}
