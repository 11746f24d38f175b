/*
 * Loads the export dialog's metadata on BackgroundWorker threads and fills the mapping grid's
 * choices. The lookups form a chain: databases, then the tables of the chosen database, then the
 * columns of the chosen table. Each completed handler selects an item, and that item's change
 * handler starts the next worker. Every DoWork handler returns its list in e.Result and leaves any
 * server message in the shared _strErrorMsg, which its completed handler checks before using the
 * list. RefreshMappingsComboBox builds the mapping choices from the selected range's columns, and
 * RemapGrivView then turns the export's saved mappings back into grid values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// The background loading of databases, tables and columns, and the filling of the mapping
    /// grid from the selected range and the export being edited.
    /// </summary>
    public partial class dlgEditExport : Form
    {
        /// <summary>
        /// Runs on a worker thread, so it only reads stored settings and touches no control.
        /// </summary>
        private void bwGetDatabases_DoWork(object sender, DoWorkEventArgs e)
        {
            string strErrorMsg = "";
            // With the select item, index 0 is "SELECT", which the database combo ignores.
            e.Result = Database.Metadata.GetDatabases(ref strErrorMsg, _objParentSSWB.objPersistedDocSettings.DatabaseConnection, _objParentSSWB.SQLPasswordNotSavedInDocument, true);
            // The message travels in a field because e.Result already holds the list; an empty
            // string means the lookup succeeded.
            _strErrorMsg = strErrorMsg;
        }

        private void bwGetDatabases_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // An exception thrown inside DoWork arrives here as e.Error and is rethrown so the
                // catch below logs it like any other failure.
                if (e.Error != null)
                {
                    throw e.Error;
                }

                // A server message ends the load before the saved export is restored and before
                // the database combo is filled.
                if (_strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowInfoMsg(_strErrorMsg);
                    progressBar.Hide();
                    return;
                }

                // An export being edited shows its saved range and settings again.
                if (!IsNewRange && objModifiedSSExportSetting.Name.Length > 0)
                {
                    txtRangeName.Text = objModifiedSSExportSetting.Name;
                    txtRefersTo.Text = objModifiedSSExportSetting.RefersToFullRange;
                    // The saved managed sheet name is turned back into the sheet's present name
                    // for display.
                    txtRangeSheet.Text = SSStaticSheetNamesExtensions.GetWorksheetName(_objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames, _objParentSSWB.objWB, objModifiedSSExportSetting.ManagedSheetName);
                    chkFirstRowIsHeaders.Checked = objModifiedSSExportSetting.HeadersInFirstRow;
                    chkAllowInsertRows.Checked = objModifiedSSExportSetting.AllowRowInsert;
                    chkAllowDeleteRows.Checked = objModifiedSSExportSetting.AllowRowDelete;
                    chkExportAllRows.Checked = objModifiedSSExportSetting.ExportAllRows;
                    chkUpdateAllColumns.Checked = objModifiedSSExportSetting.UpdateAllColumns;
                    chkEnableConflictDetection.Checked = objModifiedSSExportSetting.IsConflictDetectionEnabled;
                    // Runs after the saved settings are copied, so the choices match the saved
                    // export's spreadsheet columns.
                    RefreshMappingsComboBox();
                }

                comboDatabases.Items.Clear();
                // A null result makes the foreach throw, and the catch below reports it.
                foreach (string strDatabase in (List<string>)e.Result)
                {
                    comboDatabases.Items.Add(strDatabase);
                }

                // Selecting the saved database loads its tables (comboDatabases_SelectedIndexChanged).
                int iIndex = comboDatabases.Items.IndexOf(objModifiedSSExportSetting.MappedToDatabase ?? "");
                // A saved database found at index 3 is selected. Not found (-1) and index 0 both
                // fall back to index 0, and an empty list gives -1, which means no selection.
                comboDatabases.SelectedIndex = (iIndex > 0) ? iIndex : ((comboDatabases.Items.Count > 0) ? 0 : -1);
                progressBar.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while loading the databases. Please see the error log or contact support.");
            }
        }

        /// <summary>
        /// Reads _strSelectedDatabase from the worker thread, so the field must be set before
        /// RunWorkerAsync.
        /// </summary>
        private void bwGetTables_DoWork(object sender, DoWorkEventArgs e)
        {
            string strErrorMsg = "";
            e.Result = Database.Metadata.GetDatabaseTables(_strSelectedDatabase, false, ref strErrorMsg, _objParentSSWB.objPersistedDocSettings.DatabaseConnection, _objParentSSWB.SQLPasswordNotSavedInDocument);
            _strErrorMsg = strErrorMsg;
        }

        private void bwGetTables_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // comboDatabases_SelectedIndexChanged adds both handlers on every run.
                _bwGetTables.DoWork -= bwGetTables_DoWork;
                _bwGetTables.RunWorkerCompleted -= bwGetTables_RunWorkerCompleted;

                if (e.Error != null)
                {
                    throw e.Error;
                }

                if (_strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowInfoMsg(_strErrorMsg);
                    progressBar.Hide();
                    return;
                }

                // Kept in a field; the combo holds the same TableInfo objects, each one place
                // later because of the blank first entry.
                _lstTablesInSelectedDB = (List<TableInfo>)e.Result;

                // Index 0 is an empty entry, which the table combo ignores.
                comboTables.Items.Clear();
                comboTables.Items.Add(new TableInfo());
                foreach (TableInfo objTable in _lstTablesInSelectedDB)
                {
                    comboTables.Items.Add(objTable);
                }

                // Selecting the saved table loads its columns (comboTables_SelectedIndexChanged).
                int iIndex = 0;
                // The saved table is chosen only when the loaded database is the one the export
                // was saved with. Its list position moves up by one for the blank entry: position
                // 2 becomes index 3, and not found (-1) becomes 0, the blank entry.
                if (_strSelectedDatabase == objModifiedSSExportSetting.MappedToDatabase)
                {
                    int iSaved = _lstTablesInSelectedDB.FindIndex(x => x.Schema == objModifiedSSExportSetting.MappedToSchema && x.Name == objModifiedSSExportSetting.MappedToTable);
                    iIndex = iSaved + 1;
                }
                comboTables.SelectedIndex = iIndex;
                progressBar.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UpdateExportOther);
            }
        }

        private void bwGetColumns_DoWork(object sender, DoWorkEventArgs e)
        {
            // comboTables_SelectedIndexChanged adds this handler on every run; the completed
            // handler removes itself.
            _bwGetColumns.DoWork -= bwGetColumns_DoWork;

            string strErrorMsg = "";
            // A null _tiSelectedTable throws here on the worker thread and reaches
            // RunWorkerCompleted as e.Error.
            e.Result = Database.Metadata.GetTableColumns(_strSelectedDatabase, _tiSelectedTable.Schema, _tiSelectedTable.Name, ref strErrorMsg, _objParentSSWB.objPersistedDocSettings.DatabaseConnection, _objParentSSWB.SQLPasswordNotSavedInDocument);
            _strErrorMsg = strErrorMsg;
        }

        /// <summary>
        /// Fills the mapping choices: the app columns, then the columns of the selected range. The
        /// conflict detection combo offers the range's columns.
        /// </summary>
        private void RefreshMappingsComboBox()
        {
            // A mapping cell still being edited would show the cleared choices.
            gvMappings.EndEdit();
            // The first nine items are fixed, in this order: unmapped, do-not-use, a separator,
            // five app columns and a second separator; spreadsheet column names follow them.
            MappedColumn.Items.Clear();
            MappedColumn.Items.Add(Properties.Resources.Unmapped);
            MappedColumn.Items.Add(Properties.Resources.DoNotUse);
            MappedColumn.Items.Add(Properties.Resources.SeparatorAppCols);
            MappedColumn.Items.Add(Properties.Resources.CreatedBy);
            MappedColumn.Items.Add(Properties.Resources.CreatedDate);
            MappedColumn.Items.Add(Properties.Resources.ModifedBy);
            MappedColumn.Items.Add(Properties.Resources.ModifedDate);
            MappedColumn.Items.Add(Properties.Resources.SQLUserName);
            MappedColumn.Items.Add(Properties.Resources.SeparatorSpreadsheet);

            comboLastSavedSpreadsheetCol.Items.Clear();
            foreach (SSColumnInfo objColumn in objModifiedSSExportSetting.lstSpreadsheetColumns)
            {
                // A name equal to a fixed item or to an earlier column is added to MappedColumn
                // only once, while the conflict combo receives every name, repeats and empty names
                // included.
                if (!MappedColumn.Items.Contains(objColumn.ColumnName))
                {
                    MappedColumn.Items.Add(objColumn.ColumnName);
                }
                comboLastSavedSpreadsheetCol.Items.Add(objColumn.ColumnName);
            }
        }

        /// <summary>
        /// Puts the saved mapping of each database column back on its grid row: the mapping
        /// choice, the key flag and the update-for-all-rows flag. A spreadsheet column that is not
        /// in the selected range any more shows as unmapped. Rows with no saved mapping keep their
        /// values.
        /// </summary>
        private void RemapGrivView()
        {
            // An empty list means the choices were never built; without them every saved
            // spreadsheet mapping would fall back to unmapped.
            if (MappedColumn.Items.Count == 0)
            {
                RefreshMappingsComboBox();
            }

            foreach (DataGridViewRow row in gvMappings.Rows)
            {
                // Rows are matched to saved mappings by the text of the database column name; a
                // row whose name cell is empty looks for a mapping named "".
                string strDatabaseColumn = (row.Cells[DatabaseField.Index].Value ?? "").ToString();
                SSColumnMapping objMapping = objModifiedSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == strDatabaseColumn);
                if (objMapping == null)
                {
                    continue;
                }

                string strMapping;
                switch (objMapping.MappingType)
                {
                    case MappingTypes.UnusedDBColumn:
                        strMapping = Properties.Resources.DoNotUse;
                        break;
                    case MappingTypes.CreatedBy:
                        strMapping = Properties.Resources.CreatedBy;
                        break;
                    case MappingTypes.CreatedDateTime:
                        strMapping = Properties.Resources.CreatedDate;
                        break;
                    case MappingTypes.ModifiedBy:
                        strMapping = Properties.Resources.ModifedBy;
                        break;
                    case MappingTypes.ModifiedDateTime:
                        strMapping = Properties.Resources.ModifedDate;
                        break;
                    case MappingTypes.InsertSQLUserName:
                        strMapping = Properties.Resources.SQLUserName;
                        break;
                    case MappingTypes.MapToSpreadsheet:
                        // A saved spreadsheet column is used only if it is still a choice, which
                        // also keeps the combo cell's value inside its item list. A mapping to
                        // "Price" after that header has left the range shows as unmapped.
                        strMapping = MappedColumn.Items.Contains(objMapping.SpreadsheetColumnName) ? objMapping.SpreadsheetColumnName : Properties.Resources.Unmapped;
                        break;
                    default:
                        strMapping = Properties.Resources.Unmapped;
                        break;
                }

                row.Cells[MappedColumn.Index].Value = strMapping;
                // The key and all-rows flags are copied even when the mapping falls back to
                // unmapped.
                row.Cells[IsKey.Index].Value = objMapping.IsKeyColumn;
                row.Cells[UpdateForAllRows.Index].Value = objMapping.UpdateForAllRows;
            }
        }
    }
}
