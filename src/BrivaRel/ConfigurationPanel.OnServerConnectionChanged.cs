/*
 * Reacts to a changed SQL Server connection from the database tab. It first stores the new
 * connection in the document settings and the password-storage flag on the workbook. When the
 * event asks for a panel update, it refreshes the database list and checks every designer setting
 * against it. A setting whose database or table no longer exists gets a dialog to pick a
 * replacement. A setting that was remapped, or any setting when the server name changed, has its
 * header cells rewritten and its import and export regenerated. The panel is then rebuilt for the
 * active sheet and the document settings are saved.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class ConfigurationPanel: UserControl
    {
        #region "Event Handlers"

        private void OnServerConnectionChanged(object sender, DatabaseTabContent.OnServerConnectionChangedEventArgs e)
        {
            try
            {
                // The old server name is read before the connection is replaced, so each setting
                // can later tell whether the server itself changed.
                string OldSQLServer = _objDocSettings.DatabaseConnection.SQLServerName;
                _objDocSettings.DatabaseConnection = e.objDBConnection;
                _SQLPasswordNotStoredInDoc = e.SQLPasswordNotSavedInDocument;



                // The flag is copied to the workbook object before the early returns below, so it
                // is kept even when no setting is checked.
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveOrNewSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook, true);
                objSSWorkbook.SQLPasswordNotSavedInDocument = _SQLPasswordNotStoredInDoc;

                // With bUpdateConfigPanel false, the connection and flag are stored, but no
                // setting is checked and nothing is saved by this method.
                if (!e.bUpdateConfigPanel)
                {
                    return;
                }
                //This ucSelectDatabase.RefreshDatabaseTab() call may cancel this event entirely.
                if (!ucSelectDatabase.RefreshDatabaseTab())
                {
                    // When the refresh reports false, the cursor is reset and the method ends
                    // without remapping or saving any setting.
                    this.Cursor = Cursors.Default;
                    this.Invalidate();
                    return;
                }

                

                //Get a refreshed list of databases
                List<DatabaseInfo> lstDatabases = ucSelectDatabase.GetDatabasesAndTables();

                
                // Events are switched off for each pass, while that setting's sheet is activated
                // and edited, and switched back on at the end of the pass.
                foreach (SSDesignerSetting objDesignerSetting in _objDocSettings.lstSSDesignerSettings)
                {
                    bool ChangedSomething = false;
                    Globals.SSAddIn.Application.EnableEvents = false;
                    
                    TableInfo objTable = new TableInfo();
                    objTable.Schema = objDesignerSetting.MappedToSchema;
                    objTable.Name = objDesignerSetting.MappedToTable;

                    //Save the preiously used database and table so we can update the related settings
                    string previouslyUsedDatabase = objDesignerSetting.MappedToDatabase;
                    string previouslyUsedSchema = objDesignerSetting.MappedToSchema;
                    string previouslyUsedTable = objDesignerSetting.MappedToTable;

                    // A changed server name forces regeneration even when the database and table
                    // still exist under the same names.
                    if (OldSQLServer != _objDocSettings.DatabaseConnection.SQLServerName)
                    {
                        ChangedSomething = true;
                    }


                    // The setting holds a managed sheet name, which is resolved here to that
                    // worksheet's current name in the active workbook.
                    string SheetToActivate = SSStaticSheetNamesExtensions.GetWorksheetName(_objDocSettings.lstSSManagedSheetNames, Globals.SSAddIn.Application.ActiveWorkbook, objDesignerSetting.ManagedSheetName);
                    dynamic ws = Globals.SSAddIn.Application.Worksheets[SheetToActivate];
                    //Select the sheet we are going to change first so the dialog comes up for the right one.
                    ws.Activate();
                    // Database names are compared with ordinary string equality, which is
                    // case-sensitive, so a database named only in different case counts as missing
                    // and the dialog lists all databases.
                    if (lstDatabases.Find(x => x.Name == objDesignerSetting.MappedToDatabase) == null)
                    {
                        dlgChangeDatabaseAndTable frm = new dlgChangeDatabaseAndTable(_objDocSettings.DatabaseConnection.SQLServerName, objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable, dlgChangeDatabaseAndTable.ChangeType.AllDatabases, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                        DialogResult res = frm.ShowDialog();
                        // Only OK applies the choice. On cancel the old mapping is kept, and the
                        // setting is regenerated only if the server name changed.
                        if (frm.DialogResult == DialogResult.OK)
                        {
                            
                            objDesignerSetting.MappedToDatabase = frm.NewDatabase;
                            objDesignerSetting.MappedToSchema = frm.NewSchema;
                            objDesignerSetting.MappedToTable = frm.NewTable;
                            // Lookups that pointed at the old database are moved to the new one;
                            // lookups in any other database are left alone.
                            foreach (var item in objDesignerSetting.lstColumnLookups)
                            {
                                if (item.LookupInDatabase == previouslyUsedDatabase) { item.LookupInDatabase = frm.NewDatabase; }
                                
                            }
                            ChangedSomething = true;

                        }
                        // The dialog is disposed whichever button closed it.
                        frm.Dispose();

                    }
                    else if (lstDatabases.Find(x => x.Name == objDesignerSetting.MappedToDatabase).Tables.Find(x => x.Name == objDesignerSetting.MappedToTable) == null)
                    {
                        // The database exists but the table does not, so the dialog opens in
                        // AllTables mode; otherwise this case is handled like the missing-database
                        // case.
                        dlgChangeDatabaseAndTable frm = new dlgChangeDatabaseAndTable(_objDocSettings.DatabaseConnection.SQLServerName, objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable,  dlgChangeDatabaseAndTable.ChangeType.AllTables, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                        DialogResult res = frm.ShowDialog();
                        if (frm.DialogResult == DialogResult.OK)
                        {
                            objDesignerSetting.MappedToDatabase = frm.NewDatabase;
                            objDesignerSetting.MappedToSchema = frm.NewSchema;
                            objDesignerSetting.MappedToTable = frm.NewTable;
                            foreach (var item in objDesignerSetting.lstColumnLookups)
                            {
                                if (item.LookupInDatabase == previouslyUsedDatabase) { item.LookupInDatabase = frm.NewDatabase; }

                            }
                            ChangedSomething = true;
                        }
                        frm.Dispose();

                    }


                    if (ChangedSomething == true)
                    {
                        ChangedSomething = false;
                        //We need to change the named range from the previousDatabase and table to the new one.  The the stuff below won't work unless that's done first

                        //Lets do this so that they can change protected sheets
                        dynamic objSheet = Globals.SSAddIn.Application.Worksheets[SheetToActivate];
                        // The sheet's protection state is remembered, so the sheet is unprotected
                        // only for the cell edits and the finally block protects it again even if
                        // an edit throws.
                        bool setToTrue = objSheet.ProtectContents;
                        if (setToTrue) ExcelWorksheetUtilities.UnProtectWorksheet(objSheet, _objDocSettings.ProtectionPassword);
                        try
                        {

                        // A2 is rewritten only while it still holds the old table name, so a title
                        // the user has changed stays as it is.
                        if (objSheet.Range["A2"].Value2 != null && objSheet.Range["A2"].Value2.ToString() == previouslyUsedTable)
                        {
                            objSheet.Range["A2"].Value2 = objDesignerSetting.MappedToTable;
                        }

                        // A3 is replaced only if it starts with the old names joined by the
                        // quote-dot-quote separator; for example, with old values Db1, dbo and T1
                        // it must begin with Db1'.'dbo'.'T1.
                        if (objSheet.Range["A3"].Value2 != null && objSheet.Range["A3"].Value2.ToString().StartsWith(previouslyUsedDatabase + "'.'" + previouslyUsedSchema + "'.'" + previouslyUsedTable))
                        {
                            Range rngPK = objSheet.Range["A3"];
                            // The new A3 value ends with the '.ID' suffix followed by the current
                            // server name.
                            rngPK.Value2 = objDesignerSetting.MappedToDatabase + "'.'" + objDesignerSetting.MappedToSchema + "'.'" + objDesignerSetting.MappedToTable + "'.ID" + _objDocSettings.DatabaseConnection.SQLServerName;
                        }

                        }
                        finally
                        {
                            if (setToTrue) ExcelWorksheetUtilities.ProtectWorksheet(objSheet, _objDocSettings.ProtectionPassword);
                        }

                        // The import and export are rebuilt from the updated mapping after the
                        // cells are edited and protection is restored.
                        Designer.GenerateImportAndExportFromDesignSetting(objDesignerSetting, Globals.SSAddIn.Application.ActiveWorkbook, _SQLPasswordNotStoredInDoc, new SSExcelTableChanges(), false);

                        // Releases the COM sheet object that was fetched for the cell edits.
                        AddinUtilities.FinalReleaseComObject(objSheet);

                    }

                    // Events are switched back on here in each pass, and the next pass turns them
                    // off again.
                    Globals.SSAddIn.Application.EnableEvents = true;
                }

                

                // After the loop, the active sheet's managed name is looked up or registered, the
                // panel is rebuilt for that sheet, and only then are the document settings saved.
                SSManagedSheetNames lstSSManagedSheetNames = _objDocSettings.lstSSManagedSheetNames;
                string sheetName = lstSSManagedSheetNames.GetOrAddStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                UpdateConfigurationPanel(sheetName);
                objSSWorkbook.SaveSSDocSetting();
                
            }
            catch (Exception ex)
            {
                // Events are switched back on first because a failure inside the loop can leave
                // them off; the error is then logged and a warning shown.
                Globals.SSAddIn.Application.EnableEvents = true;
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.Warning_AnErrorHasOccurredConfiguringTheTool);
            }

        }

        #endregion
    }
}
