/*
 * Handles the user picking a database table or view. It checks the license for views, loads the
 * columns, asks for key columns when there is no primary key, and then decides whether the active
 * sheet's setting is reused, reset or moved to a new sheet. On the paths that reach the end, a
 * fresh designer setting gets one column entry per database column in database order. On those
 * paths, non-updatable view columns are marked read-only, the sheet is renamed, the import and
 * export are regenerated, and every tab is refreshed with the setting. The ReUseSheetNewDesign
 * choice instead keeps the existing setting, merges database changes into it and returns early.
 * Settings are saved at the end, and the selection is tracked together with its elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using QlmLicenseLib;
using BrivaRel.GarvaNor;
using Microsoft.Office.Tools;
using BrivaRel.Database;
using BrivaRel.Utilities;
using Excel = Microsoft.Office.Interop.Excel;
using System.Diagnostics;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {
        private void OnTableSelectionChanged(object sender, DatabaseTabContent.OnTableSelectionChangedHandlerEventArgs e)
        {
            try
            {
                // The add-in's intro dialog is hidden, not closed, and is skipped when it was
                // never created or has already been disposed.
                if (Globals.SSAddIn.objdlgIntro3SelectTable != null)
                {
                    if (!Globals.SSAddIn.objdlgIntro3SelectTable.IsDisposed)
                    {
                        Globals.SSAddIn.objdlgIntro3SelectTable.Hide();
                    }
                }
                // The setting is matched by exact, case-sensitive sheet name; null means the
                // active sheet has no setting yet, which selects the last branch further down.
                SSDesignerSetting objDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(m => m.ManagedSheetName == ExcelWorksheetUtilities.GetNameForSheet(Globals.SSAddIn.Application.ActiveSheet));

                //Enterprise restriction
                if (e.TableType == TableType.View)
                {
                    // Without the updatable-views feature, the database tab is put back on the
                    // previously mapped table (if the sheet has one) and nothing else changes.
                    if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.UpdateableViews))
                    {
                        LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.UpdateableViews);
                        if (objDesignerSetting != null)
                        {
                            ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                        }
                        return;
                    }
                }

                // From here on, every exit restores the default cursor, and so does the catch
                // block.
                this.Cursor = Cursors.WaitCursor;
                this.Invalidate();

                // The stopwatch times the whole selection for the usage record at the end.
                var sw = Stopwatch.StartNew();

                string sErrorMessage = "";
                List<DatabaseColumnInfo> lstDatabaseColumns = Metadata.GetTableColumns(e.DatabaseName, e.SchemaName, e.TableName, ref sErrorMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                // Any error message from the column load stops the method before the sheet or
                // settings are touched.
                if (sErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(sErrorMessage);
                    this.Cursor = Cursors.Default;
                    this.Invalidate();
                    this.Refresh();
                    return;
                }


                // This list stays empty when the table has a primary key; otherwise it receives
                // the dialog's choice, which is applied to the new column settings further down.
                List<string> lstSelectedKeyColumns = new List<string>();
                //Check tables keys and ask user
                if (lstDatabaseColumns.Find(x => x.IsPrimaryKey) == null)
                {
                    //Show the user the dialog to select key columns
                    var dlgSKC = new dlgSelectKeyColumn(e.DatabaseName, e.SchemaName, e.TableName, lstDatabaseColumns, new List<string>(), _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    // The Excel main window becomes the dialog's owner, and its handle is released
                    // right after the dialog closes, as with the other dialogs here.
                    NativeWindow objWindow = ExcelWorkbookUtilities.GetExcelWindow();
                    DialogResult dr = dlgSKC.ShowDialog(objWindow);
                    objWindow.ReleaseHandle();
                    // Any result other than OK counts as a cancel: the dialog is disposed, the
                    // previous table is reselected if the sheet has a setting, and nothing else
                    // changes.
                    if (dlgSKC.DialogResult != System.Windows.Forms.DialogResult.OK)
                    {
                        dlgSKC.Dispose();
                        //user has canceled so set prior selection and return
                        if (objDesignerSetting != null)
                        {
                            bool bSuccess = ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                        }
                        this.Cursor = Cursors.Default;
                        this.Invalidate();
                        return;
                    }
                    lstSelectedKeyColumns = dlgSKC.lstSelectedKeyColumns;
                    dlgSKC.Dispose();
                }


                if (objDesignerSetting != null)
                {
                    // With UpdatedByUser set, a confirmation dialog chooses one of three outcomes
                    // through SelectedChange; without it, the setting is reset directly.
                    if (objDesignerSetting.UpdatedByUser)
                    {
                        //Overwrite it
                        var dlg = new dlgSelectNewTableOverwriteConfirmation();
                        NativeWindow objWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        DialogResult dr = dlg.ShowDialog(objWindow);
                        objWindow.ReleaseHandle();
                        // SelectedChange is read before the dialog is disposed.
                        var selectedChange = dlg.SelectedChange;
                        dlg.Dispose();
                        if (dr == System.Windows.Forms.DialogResult.OK)
                        {
                            if (selectedChange == SSDesignerChanges.NewSheet)
                            {
                                // NewSheet: inserting a worksheet after the active one makes the
                                // new sheet active, so the old sheet and its setting stay as they
                                // were and the rest of the method fills the new sheet.
                                Globals.SSAddIn.Application.Worksheets.Add(Type.Missing, Globals.SSAddIn.Application.ActiveSheet, Type.Missing, Type.Missing);
                                objDesignerSetting = new SSDesignerSetting();
                                _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                                bool bSuccess = ucSelectDatabase.SelectDatabaseTable(e.DatabaseName, e.SchemaName, e.TableName);
                            }
                            else if (selectedChange == SSDesignerChanges.ReUseSheetNewDesign)
                            {
                                //First check if the columns still exists, if yes, then the original sheet name should not be changed
                                //Add the new column, Keep old sheet name, then replace the settings with new ones.
                                string sPrevDBName = objDesignerSetting.MappedToDatabase;
                                string sPrevSchemaName = objDesignerSetting.MappedToSchema;
                                string sPrevTableName = objDesignerSetting.MappedToTable;
                                string sErrorMsg = "";
                                // Columns of the new table are fetched again so the current key
                                // columns can be checked against them.
                                List<DatabaseColumnInfo> lstNewTableColumns = Metadata.GetTableColumns(e.DatabaseName, e.SchemaName, e.TableName, ref sErrorMsg, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                                // Every key column of the current design must exist by name in the
                                // new table; for example, a design keyed on CustomerID cannot move
                                // to a table without that column, and the old table is then
                                // reselected.
                                foreach (var item in objDesignerSetting.lstColumnSettings.FindAll(x => x.IsKeyColumn))
                                {
                                    if (lstNewTableColumns.Find(y => y.DatabaseColumnName == item.DatabaseColumnInfo.DatabaseColumnName) == null)
                                    {
                                        System.Windows.Forms.MessageBox.Show("Failed to update your configuration panel because a key column in your spreadsheet does not exist in the new database table selected ( Key column: " + item.DatabaseColumnInfo.DatabaseColumnName + ")", "Error updating table", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        bool bSuccess = ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                                        this.Cursor = Cursors.Default;
                                        this.Invalidate();
                                        return;
                                    }
                                }

                                //Save connection, orientation and design settings
                                objDesignerSetting.MappedToDatabase = e.DatabaseName;
                                objDesignerSetting.MappedToSchema = e.SchemaName;
                                objDesignerSetting.MappedToTable = e.TableName;
                                objDesignerSetting.TableType = e.TableType;


                                // objEmpty is passed by reference to
                                // UpdateDesignerSettingWithCangesInDB, and whatever it holds
                                // afterwards is what regeneration receives.
                                SSExcelTableChanges objEmpty = new SSExcelTableChanges();
                                List<UpdatebleViewColumn> lstOriginalViewColumns = new List<UpdatebleViewColumn>();
                                UpdateDesignerSettingWithCangesInDB(objDesignerSetting, ref lstOriginalViewColumns, ref objEmpty);

                                // Events stay off while the title cells are written and are
                                // switched back on after regeneration.
                                Globals.SSAddIn.Application.EnableEvents = false;

                                Worksheet objWorksheet = Globals.SSAddIn.Application.ActiveSheet;

                                // A1 is set to the new table name when it is empty or still shows
                                // the old table name, so a custom title is kept.
                                if (objWorksheet.Range["A1"].Value2 == null || objWorksheet.Range["A1"].Value2.ToString() == sPrevTableName)
                                {
                                    objWorksheet.Range["A1"].Value2 = objDesignerSetting.MappedToTable;
                                }

                                // A2 becomes "database.schema.table on server" when it is empty or
                                // still starts with the old dotted name; for example,
                                // "Sales.dbo.Orders on SRV1".
                                if (objWorksheet.Range["A2"].Value2 == null || objWorksheet.Range["A2"].Value2.ToString().StartsWith(sPrevDBName + "." + sPrevSchemaName + "." + sPrevTableName))
                                {
                                    objWorksheet.Range["A2"].Value2 = objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "." + objDesignerSetting.MappedToTable + " on " + _objDocSettings.DatabaseConnection.SQLServerName;
                                }


                                Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, objEmpty);
                                AddinUtilities.FinalReleaseComObject(objWorksheet);

                                Globals.SSAddIn.Application.EnableEvents = true;

                                // The panel is rebuilt from the updated setting, and the method
                                // returns before the fresh-setting steps below.
                                UpdateConfigurationPanel(objDesignerSetting.ManagedSheetName);
                                this.Cursor = Cursors.Default;
                                this.Invalidate();
                                return;
                            }
                            else
                            {
                                //Need to reset everything and initalise it as if it was fresh
                                bool bContinue = OverwriteDataChanges(objDesignerSetting);
                                // If OverwriteDataChanges returns false, the switch is cancelled
                                // and the setting stays untouched.
                                if (bContinue == false) { this.Cursor = Cursors.Default; this.Invalidate(); return; }

                                // A blank setting takes over the old setting's ID; RemoveAll drops
                                // every entry with that ID before the blank one is added, so only
                                // the blank setting remains under that ID.
                                Guid guidCurrent = objDesignerSetting.SSDesignerSettingID;
                                objDesignerSetting = new SSDesignerSetting();
                                objDesignerSetting.SSDesignerSettingID = guidCurrent;
                                int iRemoved = _objDocSettings.lstSSDesignerSettings.RemoveAll(m => m.SSDesignerSettingID == guidCurrent);
                                _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);

                            }
                        }
                        else
                        {
                            // Declining the confirmation reselects the old table and changes
                            // nothing.
                            bool bSuccess = ucSelectDatabase.SelectDatabaseTable(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable);
                            this.Cursor = Cursors.Default;
                            this.Invalidate();
                            return;
                        }
                    }
                    else
                    {
                        //Need to reset everything and initalise it as if it was fresh
                        bool bContinue = OverwriteDataChanges(objDesignerSetting);
                        // Same reset as the full-reset choice above: it needs OverwriteDataChanges
                        // to agree and keeps the setting's ID.
                        if (bContinue == false) { this.Cursor = Cursors.Default; this.Invalidate(); return; }

                        Guid guidCurrent = objDesignerSetting.SSDesignerSettingID;
                        objDesignerSetting = new SSDesignerSetting();
                        objDesignerSetting.SSDesignerSettingID = guidCurrent;
                        int iRemoved = _objDocSettings.lstSSDesignerSettings.RemoveAll(m => m.SSDesignerSettingID == guidCurrent);
                        _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);

                    }
                }
                else
                {
                    //It could be a sheet in the workbook, but unused. In which case we should check if its empty as well
                    if (ExcelWorksheetUtilities.IsWorksheetEmpty(Globals.SSAddIn.Application.ActiveSheet))
                    {
                        // An empty sheet with no setting is used as it is.
                        objDesignerSetting = new SSDesignerSetting();
                        _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                    }
                    else
                    {
                        //Create a sheet
                        Globals.SSAddIn.Application.Worksheets.Add(Type.Missing, Globals.SSAddIn.Application.ActiveSheet, Type.Missing, Type.Missing);
                        // A non-empty sheet with no setting is kept, and a new sheet inserted
                        // after it becomes active and receives the design.
                        objDesignerSetting = new SSDesignerSetting();
                        _objDocSettings.lstSSDesignerSettings.Add(objDesignerSetting);
                        bool bSuccess = ucSelectDatabase.SelectDatabaseTable(e.DatabaseName, e.SchemaName, e.TableName);
                    }
                }

                // EnablePreviewMode is called on each fresh setting before its mapping is stored.
                objDesignerSetting.EnablePreviewMode();
                //Save connection, orientation and design settings
                objDesignerSetting.MappedToDatabase = e.DatabaseName;
                objDesignerSetting.MappedToSchema = e.SchemaName;
                objDesignerSetting.MappedToTable = e.TableName;
                objDesignerSetting.TableType = e.TableType;



                // The active sheet, which may be the one just inserted, gets or registers its
                // managed name before the sheet is renamed further down.
                string sManagedSheetName = _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                // All six tabs are enabled once the sheet has a table.
                EnableTab(tcDesignerPanel.TabPages["tpDatabase"], true);
                EnableTab(tcDesignerPanel.TabPages["tpColumns"], true);
                EnableTab(tcDesignerPanel.TabPages["tpFilters"], true);
                EnableTab(tcDesignerPanel.TabPages["tpSort"], true);
                EnableTab(tcDesignerPanel.TabPages["tpPivot"], true);
                EnableTab(tcDesignerPanel.TabPages["tpSettings"], true);

                // Each database column gets one column setting that is shown, writable and named
                // as in the database. ColumnOrder is 1-based, so the third column gets 3, and
                // primary key or identity columns start as key columns.
                foreach (var itm in lstDatabaseColumns)
                {
                    bool bIsKeyColumn = false;
                    if (itm.IsPrimaryKey || itm.IsIdentity)
                    {
                        bIsKeyColumn = true;
                    }
                    objDesignerSetting.lstColumnSettings.Add(new SSDesignerColumn()
                    {
                        DatabaseColumnInfo = itm,
                        CustomColumnName = itm.DatabaseColumnName,
                        ColumnOrder = lstDatabaseColumns.IndexOf(itm) + 1,
                        ShowColumn = true,
                        IsReadOnly = false,
                        IsKeyColumn = bIsKeyColumn
                    });
                }

                //identity column, if any settings
                if (lstDatabaseColumns.Find(x => x.IsIdentity) != null)
                {
                    // When there are several identity columns, only the first one found is
                    // recorded.
                    objDesignerSetting.IdentityColumn = lstDatabaseColumns.Find(x => x.IsIdentity).DatabaseColumnName;
                }

                //If there were no primary keys, and no keycolumns exists, then the array would have atleast 1 item
                if (lstDatabaseColumns.Find(x => x.IsPrimaryKey) == null)
                {
                    //User wants these columns as keys
                    foreach (var keyColumn in lstSelectedKeyColumns)
                    {
                        // Key columns chosen in the dialog are marked by matching the database
                        // column name.
                        objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == keyColumn).IsKeyColumn = true;
                    }

                }




                objDesignerSetting.ManagedSheetName = sManagedSheetName;
                // The design is anchored at cell A3.
                objDesignerSetting.UpperLeftCell = "A3";

                //For update-able views
                if (e.TableType == TableType.View)
                {
                    TableInfo objTableInfoTemp = new TableInfo();
                    // For views, the definition is read. An empty definition shows guidance to the
                    // user, but processing still continues with it.
                    string viewDefinition = Metadata.GetViewDefinition(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable, ref sErrorMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    if (viewDefinition.Length == 0)
                    {
                        var objWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        AddinUtilities.ShowInfoMsg(objWindow, "Your view is not-updatable.  Try using SSMS to see the view definition." + Environment.NewLine + Environment.NewLine + "Simplify the select list for the columns you want to use.  Ensure your view has no joins, no aggregations, no group by, and no distinct used." + Environment.NewLine + Environment.NewLine + "Identifying update-able columns in the dictionary and in positions 1->n.");
                        objWindow.ReleaseHandle();
                    }
                    // objTableInfoTemp is passed by reference and, when columns come back, is
                    // stored as the view's base table.
                    List<UpdatebleViewColumn> lstUpdatableViewColumns = Metadata.GetTablesColumnsFromViewDefinition(viewDefinition, ref objTableInfoTemp);

                    if (lstUpdatableViewColumns.Count > 0)
                    {
                        ucTableColumns.SetUpdatableViewColumns(lstUpdatableViewColumns);
                        //Mark those designer columns which are readonly with isreadonly
                        List<UpdatebleViewColumn> lstUpdatableOnly = lstUpdatableViewColumns.FindAll(x => x.Updateable == true);
                        objDesignerSetting.ViewsUpdatableBaseTable = objTableInfoTemp;
                        // A column is writable only when an updatable view column matches its
                        // column, schema and table name; for example, a column whose table name
                        // matches no updatable entry becomes read-only. When no view columns come
                        // back, every column keeps IsReadOnly false.
                        foreach (var itemDesignerColumn in objDesignerSetting.lstColumnSettings)
                        {
                            if (lstUpdatableOnly.Find(m => m.ColumnName == itemDesignerColumn.DatabaseColumnInfo.DatabaseColumnName && m.SchemaName == itemDesignerColumn.DatabaseColumnInfo.SchemaName && m.TableName == itemDesignerColumn.DatabaseColumnInfo.TableName) == null)
                            {
                                //Not in updatable list, hence read-only
                                itemDesignerColumn.IsReadOnly = true;
                            }
                            else
                            {
                                //its updateable
                                itemDesignerColumn.IsReadOnly = false;
                            }
                        }
                    }


                }

                // The sheet takes a name that the helper derives from the table name and makes
                // unique in the workbook.
                string sTempTableName = ExcelWorkbookUtilities.GenerateUniquieWorksheetName(objDesignerSetting.MappedToTable);
                Globals.SSAddIn.Application.ActiveSheet.Name = sTempTableName;
                // Regeneration runs after the rename and the column setup, with no recorded
                // changes and the last argument set to true.
                Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new SSExcelTableChanges(), true);

                // The row count, taken with an empty filter string, is shown in the preview text
                // together with the setting's preview limit.
                int iNumberOfRows = Metadata.GetNumberOfDataRows(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable, "", out sErrorMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                ucSelectDatabase.UpdatePreviewText(iNumberOfRows, objDesignerSetting.PreviewLimit);

                //Update all tabs with the selected table
                string sSelectedTable = objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "." + objDesignerSetting.MappedToTable + " on " + _objDocSettings.DatabaseConnection.SQLServerName;
                // Every tab receives the setting and the "database.schema.table on server" label;
                // the columns tab also receives the connection and the value 0.
                ucTableColumns.UpdateColumnsTab(objDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc, 0);
                ucTableColumns.UpdateSelectedTableUC(sSelectedTable);
                ucFiltersTab.UpdateFiltersTab(objDesignerSetting);
                ucFiltersTab.UpdateSelectedTableUC(sSelectedTable);
                ucSortTab.UpdateSortTab(objDesignerSetting);
                ucSortTab.UpdateSelectedTableUC(sSelectedTable);
                ucPivotTab.UpdatePivotingTab(objDesignerSetting, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                ucPivotTab.UpdateSelectedTableUC(sSelectedTable);
                ucSettingsTab.UpdateSettingsTab(objDesignerSetting);
                ucSettingsTab.UpdateSelectedTableUC(sSelectedTable);

                //First-use tips
                if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroTableLoadedShown)
                {
                    // Each selection shows at most one intro dialog: the table-loaded tip until it
                    // has been shown once, after that the preview tip once for a table with rows.
                    // Each flag is saved to the settings file right away.
                    var dlgIntro = new dlgIntroUpdateAValue();
                    NativeWindow objWindowIntro = ExcelWorkbookUtilities.GetExcelWindow();
                    DialogResult dr = dlgIntro.ShowDialog(objWindowIntro);
                    objWindowIntro.ReleaseHandle();
                    dlgIntro.Dispose();
                    Globals.SSAddIn.objPersistedApplicationSettings.IntroTableLoadedShown = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                }
                else if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroPreviewInfoShown && iNumberOfRows > 0)
                {
                    var dlgPreview = new dlgIntroPreview();
                    NativeWindow objWindowPreview = ExcelWorkbookUtilities.GetExcelWindow();
                    DialogResult dr = dlgPreview.ShowDialog(objWindowPreview);
                    objWindowPreview.ReleaseHandle();
                    dlgPreview.Dispose();
                    Globals.SSAddIn.objPersistedApplicationSettings.IntroPreviewInfoShown = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                }

                // The document settings, now including the new or replaced setting, are saved to
                // the active workbook.
                SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).SaveSSDocSetting();

                UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep80_TableSelected, "");
                // The usage record carries the full table name, the column count and the elapsed
                // milliseconds.
                UsageTracking.TrackAction("Table selected", "Selected table " + objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "." + objDesignerSetting.MappedToTable + ", columns: " + lstDatabaseColumns.Count.ToString() + ", time (ms): " + sw.ElapsedMilliseconds.ToString());

                this.Cursor = Cursors.Default;
                this.Invalidate();
                this.Refresh();
            }
            catch (Exception ecp)
            {
                // On failure, events are switched back on (the reuse path may have turned them
                // off) and the cursor is restored before the error is logged and reported.
                Globals.SSAddIn.Application.EnableEvents = true;
                this.Cursor = Cursors.Default;
                AddinUtilities.HandleError(ecp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to change table, please try again. If the issue continues please contact customer support.");
            }
        }
    }
}
