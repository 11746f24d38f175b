/*
 * Handles a change of SQL Server connection made on the database tab. It stores the new connection
 * and the password-storage choice in the document settings and in the workbook wrapper. When the
 * event asks for a panel update, it checks every designer setting against the refreshed server's
 * databases and tables, and asks the user to remap any setting whose target is missing. For each
 * setting that was remapped, or for every setting when the server name changed, it rewrites the
 * managed sheet's table and source cells and regenerates the import and export settings. It then
 * refreshes the panel for the active sheet and saves the document settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GUI.Designer;
using Microsoft.Office.Interop.Excel;
using System.Text;
using static BrivaRel.GUI.Designer.dlgChangeDatabaseAndTable;
using BrivaRel.GarvaNor.Data;
using BrivaRel.SSExcel;
using System.Data.SqlClient;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {
        private void OnServerConnectionChanged(object sender, DatabaseTabContent.OnServerConnectionChangedEventArgs e)
        {
            try
            {
                // The server name is captured before the connection is replaced, so each setting
                // can later be flagged as changed when the name differs, e.g. "SRV1" before and
                // "SRV2" after.
                String oldServer = _objDocSettings.DatabaseConnection.SQLServerName;
                _objDocSettings.DatabaseConnection = e.objDBConnection;

                _SQLPasswordNotStoredInDoc = e.SQLPasswordNotSavedInDocument;
                // The workbook wrapper gets the same password flag as the panel field, so both
                // hold the same choice when the settings are saved at the end.
                SSWorkbook objSSWorkbook =
                    SSWorkbookUtilities.GetActiveOrNewSSWorkbook(
                    BrivaRel.Globals.SSAddIn.Application.ActiveWorkbook, true);
                objSSWorkbook.SQLPasswordNotSavedInDocument = _SQLPasswordNotStoredInDoc;

                if (e.bUpdateConfigPanel)
                {
                    // If the tab cannot be refreshed, the method returns here, so no setting is
                    // remapped, the panel is not updated and nothing is saved.
                    if (!ucSelectDatabase.RefreshDatabaseTab())
                    {
                        this.Cursor = Cursors.Default;
                        this.Invalidate();
                        return;
                    }

                    // The database and table list is read once and reused for every setting in the
                    // loop.
                    List<DatabaseInfo> listDatabases = ucSelectDatabase.GetDatabasesAndTables();
                    //Update databases and tables
                    foreach (SSDesignerSetting item in _objDocSettings.lstSSDesignerSettings)
                    {
                        bool bHasUpdated = false;
                        // Excel events stay off while sheets are activated and cells written, and
                        // are switched back on at the end of each pass or in the error handler.
                        Globals.SSAddIn.Application.EnableEvents = false;
                        TableInfo objTargetTable = new TableInfo { Schema = item.MappedToSchema };
                        objTargetTable.Name = item.MappedToTable;
                        
                        // The old names are kept so lookups, the table cell and the source cell
                        // can be matched against what they held before the dialog changes the
                        // mapping.
                        string oldDatabase = item.MappedToDatabase;
                        string oldSchema = item.MappedToSchema;
                        string oldTable = item.MappedToTable;

                        if (oldServer != _objDocSettings.DatabaseConnection.SQLServerName)
                            bHasUpdated = true;

                        // Resolves the setting's stored sheet name to the real worksheet name in
                        // the active workbook, and activates that sheet.
                        String ManagedSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(
                            BrivaRel.Globals.SSAddIn.Application.ActiveWorkbook, item.ManagedSheetName);
                        BrivaRel.Globals.SSAddIn.Application.ActiveWorkbook.Worksheets[ManagedSheetName].Activate();
                        #region "Update databases and tables"

                        // The database is checked first. If the user cancels the dialog, the
                        // mapping stays as it is, and the setting counts as changed only if the
                        // server changed.
                        if (listDatabases.Find(db => db.Name == item.MappedToDatabase) == null) //First search for the database
                        {
                            dlgChangeDatabaseAndTable dlg = new dlgChangeDatabaseAndTable(_objDocSettings.DatabaseConnection.SQLServerName,
                                item.MappedToDatabase, item.MappedToSchema, item.MappedToTable, ChangeType.DATABASE, _objDocSettings.DatabaseConnection,
                                _SQLPasswordNotStoredInDoc);

                            dlg.ShowDialog();

                            if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
                            {
                                item.MappedToDatabase = dlg.NewDatabase;
                                item.MappedToSchema = dlg.NewSchema;
                                item.MappedToTable = dlg.NewTable;

                                //Replace lookup columns
                                foreach (var objLookup in item.lstColumnLookups)
                                {
                                    // Only lookups that pointed at the old database are
                                    // redirected. For example, with old "Sales" and new "Sales2",
                                    // a lookup in "Sales" moves to "Sales2" and a lookup in "HR"
                                    // stays.
                                    if (objLookup.LookupInDatabase == oldDatabase)
                                        objLookup.LookupInDatabase = dlg.NewDatabase;
                                }
                                
                                bHasUpdated = true;
                            }
                        }
                        else if (listDatabases.Find(db => db.Name == item.MappedToDatabase).Tables.Find(tbl => tbl.Name == item.MappedToTable) == null)
                        {// Then the table
                            dlgChangeDatabaseAndTable dlg = new dlgChangeDatabaseAndTable(_objDocSettings.DatabaseConnection.SQLServerName,
                                item.MappedToDatabase, item.MappedToSchema, item.MappedToTable, ChangeType.TABLE, _objDocSettings.DatabaseConnection,
                                _SQLPasswordNotStoredInDoc);

                            dlg.ShowDialog();

                            if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
                            {
                                item.MappedToDatabase = dlg.NewDatabase;
                                item.MappedToSchema = dlg.NewSchema;
                                item.MappedToTable = dlg.NewTable;

                                //Replace lookup columns
                                foreach (var objLookup in item.lstColumnLookups)
                                {
                                    if (objLookup.LookupInDatabase == oldDatabase)
                                        objLookup.LookupInDatabase = dlg.NewDatabase;
                                }

                                bHasUpdated = true;
                            }
                        }
                        #endregion
                        if (bHasUpdated)
                        {
                            //Update the connection sheets 
                            Worksheet objWorksheet = BrivaRel.Globals.SSAddIn.Application.ActiveWorkbook.Worksheets[ManagedSheetName];
                            // The protection state is remembered so the sheet is protected again
                            // only if it was protected before.
                            bool bIsProtected = objWorksheet.ProtectContents;
                            if (bIsProtected)
                                ExcelWorksheetUtilities.UnProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);

                            // The table cell is overwritten only while it still holds the old
                            // table name, so any other value is left alone.
                            var strTable = objWorksheet.Range["A" + Globals.USER_SETTINGS_ROW_TABLE].Value2;

                            if (strTable != null && strTable.ToString() == oldTable)
                                objWorksheet.Range["A" + Globals.USER_SETTINGS_ROW_TABLE].Value2 = item.MappedToTable;

                            // Builds "Database.Schema.Table on Server", e.g. "Sales.dbo.Orders on
                            // SRV2". B3 is replaced only when its text contains the old
                            // "Sales.dbo.Orders" triple.
                            var strSource = objWorksheet.Range["B3"].Value2;
                            StringBuilder sbNewSource = new StringBuilder();
                            sbNewSource.Append(item.MappedToDatabase).
                                Append(".");
                            sbNewSource.Append(item.MappedToSchema).Append(".");
                            sbNewSource.Append(item.MappedToTable).Append(" on ").
                                Append(_objDocSettings.DatabaseConnection.SQLServerName);

                            if (strSource != null &&
                                strSource.ToString().Contains(oldDatabase + "." + oldSchema + "." + oldTable))
                                objWorksheet.Range["B3"].Value2 = sbNewSource.ToString();

                            if (bIsProtected)
                                ExcelWorksheetUtilities.ProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);

                            //Creates new import and export settings based on the connection settings. New because the existing settings will be for the old table
                            Designer.GenerateImportAndExportFromDesignSetting(item, BrivaRel.Globals.SSAddIn.Application.ActiveWorkbook,
                                _SQLPasswordNotStoredInDoc, new SSExcelTableChanges(), false, false);
                            
                            // Releases the COM reference to the worksheet taken for this setting.
                            AddinUtilities.FinalReleaseComObject(objWorksheet);
                        }
                        Globals.SSAddIn.Application.EnableEvents = true;
                    } //foreach
                }//if (e.bUpdateConfigPanel)

                // This step runs whether or not the update branch ran. The active sheet's name is
                // looked up, or registered if it is new, before the panel is refreshed for it.
                SSManagedSheetNames objManagedSheetNames = _objDocSettings.lstSSManagedSheetNames;
                string currentWorksheetName = objManagedSheetNames.GetOrAddStaticSheetName(
                    BrivaRel.Globals.SSAddIn.Application.ActiveSheet);
                UpdateConfigurationPanel(currentWorksheetName);

                // Saving comes last, so the stored settings include both the new connection and
                // every remapped setting.
                objSSWorkbook.SaveSSDocSetting();
            }
            catch (Exception ex)
            {
                // Events are switched back on in case the failure happened inside the loop while
                // they were off. Nothing is saved on this path.
                Globals.SSAddIn.Application.EnableEvents = true;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error has occured please look at the logs.");
                
            }
        }
    }
}
