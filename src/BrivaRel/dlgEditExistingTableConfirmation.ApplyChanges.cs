/*
 * Lets the user change an existing SQL Server table from a form in three ways: renaming it with
 * sp_rename inside a transaction, copying a default-value text box into the column grid, and
 * applying column edits from the grid. The rename handler and ApplyChanges both find the selected
 * table the same way: lblDatabaseAndTable's Tag holds the database name, its Text holds
 * database.schema.table, and the schema.table part is matched against
 * _lstDatabasesAndTablesOnServer. ApplyChanges validates the grid and pairs each row's original
 * column with its edited one. It passes these pairs to TableEditorManager to build alter commands,
 * asks for confirmation, then runs the alter behind a progress dialog wired up by events. A
 * successful rename or alter sets ExistingTableUpdated.
 */
using Microsoft.Data.SqlClient;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using BrivaRel.Database;
using BrivaRel.GUI.TableCreator;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL quoted literal; for
        /// example a'b becomes a''b. A null input returns null, and string concatenation then
        /// treats it as empty text.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Asks for a new name through dlgRenameExistingTable, renames the table on the server,
        /// then updates the cached TableInfo, the label and the tree. Any exception not handled
        /// inside ends in the outer catch, which logs it and shows a generic warning.
        /// </summary>
        private void lnkRenameTable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                #region Validation

                // A null Tag or the default label text means no table has been picked yet.
                if (lblDatabaseAndTable.Tag == null || lblDatabaseAndTable.Text == Properties.Resources.DefaultDatabaseAndTableName)
                {
                    const string strMsg = "Please select an existing table to edit.";
                    MessageBox.Show(this, strMsg, Properties.Resources.MsgBoxCaptionCreateTable,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                #endregion Validation

                TableInfo currentTable = null;
                var databaseName = lblDatabaseAndTable.Tag.ToString();
                var databaseInfo = _lstDatabasesAndTablesOnServer.FirstOrDefault(d => d.Name == databaseName);
                // Strips the leading "database." so the rest can be compared with SchemaAndName;
                // with database "Sales" and text "Sales.dbo.Orders" this gives "dbo.Orders".
                // Without that prefix, the whole text is used.
                var schemaAndName = lblDatabaseAndTable.Text.StartsWith(databaseName + ".") ? lblDatabaseAndTable.Text.Substring(databaseName.Length + 1) : lblDatabaseAndTable.Text;
                // First throws when no table matches, and databaseInfo is null when the database
                // is not in the list; either way the outer catch reports the failure.
                currentTable = databaseInfo.Tables.First(t => t.SchemaAndName == schemaAndName);

                var dlg = new dlgRenameExistingTable(databaseName, currentTable.Schema, currentTable.Name);
                DialogResult result = dlg.ShowDialog(this);
                // The new name is read before Dispose, while the dialog object is still intact.
                var dlgNewTableName = dlg.NewTableName;
                dlg.Dispose();
                if (result == DialogResult.OK)
                {
                    var newTableName = dlgNewTableName;

                    // An empty string means success so far; each catch below sets it, and the
                    // check after the try decides between rollback and commit.
                    var errorMessage = "";
                    #region Rename table

                    var master = new SSDbCommand(_objDBConnection, _SQLPasswordNotSavedInDocument);
                    master.BeginTransaction();

                    // @objname is the full database.schema.table name, while @newname is only the
                    // bare table name, so the schema stays the same. Every part goes through
                    // EscapeSqlLiteral because the names are placed inside quoted literals.
                    // It runs in the table's database (sp_rename takes only names of the current
                    // database), whatever database the connection is on.
                    var queryString = "EXEC [" + databaseName.Replace("]", "]]") + "].sys.sp_rename @objname='" + EscapeSqlLiteral(databaseName) + "." + EscapeSqlLiteral(currentTable.Schema) + "." + EscapeSqlLiteral(currentTable.Name) + "', @newname='" + EscapeSqlLiteral(newTableName) + "';";
                    TreeNode selNode;
                    try
                    {
                        master.CommandText = queryString;
                        int rows = master.ExecuteNonQuery();
                    }
                    catch (SqlException exSQL)
                    {
                        // Only the first SQL error is used; the debug log also gets the full query
                        // text.
                        string strError = "Failed to rename table. Error #" + exSQL.Errors[0].Number + ", " + exSQL.Errors[0].Message + ", " + Environment.NewLine + Environment.NewLine + queryString;
                        LogHandler.LogInfoLevelDebug(strError, MethodBase.GetCurrentMethod().Name);

                        errorMessage = "Failed to rename" + Environment.NewLine + Environment.NewLine + exSQL.Errors[0].Message;
                        AddinUtilities.ShowWarningMsg(errorMessage);
                    }
                    catch (Exception exGeneral)
                    {
                        LogHandler.LogError(exGeneral.ToString(), MethodBase.GetCurrentMethod().Name);

                        errorMessage = "Failed to rename";
                        AddinUtilities.ShowWarningMsg(errorMessage);
                    }

                    // On failure the transaction is rolled back and the connection closed, leaving
                    // the cached table, label and tree unchanged.
                    if (errorMessage.Length > 0)
                    {
                        master.RollbackTransaction();
                        master.Close();
                        return;
                    }
                    else
                    {
                        try
                        {
                            // If the commit throws, a rollback is tried and the connection is
                            // closed even when that rollback throws. The exception is then
                            // rethrown to the outer catch.
                            master.CommitTransaction();
                        }
                        catch
                        {
                            try
                            {
                                master.RollbackTransaction();
                            }
                            finally
                            {
                                master.Close();
                            }
                            throw;
                        }
                        master.Close();

                        // Updates the cached TableInfo in place so later lookups by SchemaAndName
                        // find the new name.
                        currentTable.Name = newTableName;
                        lblDatabaseAndTable.Text = databaseName + "." + currentTable.Schema + "." + newTableName;
                        ExistingTableUpdated = true;

                        //Refresh the treeview
                        selNode = tvDatabaseAndTables.SelectedNode;

                        // The old selection was captured before the refresh and is matched
                        // afterwards by node key, through the Nodes string indexer.
                        PopulateDatabaseTreeView();
                        if (selNode != null)
                        {
                            // A level 0 node is a database keyed by its name. A level 1 node is a
                            // table under its database, keyed by "schema.table", so its key is
                            // rebuilt with the new table name.
                            if (selNode.Level == 0)
                            {
                                tvDatabaseAndTables.SelectedNode = tvDatabaseAndTables.Nodes[selNode.Name];

                                #region Restore expanded state
                                if (selNode.IsExpanded)
                                {
                                    tvDatabaseAndTables.SelectedNode.Expand();
                                }
                                #endregion Restore expanded state

                            }
                            else if (selNode.Level == 1)
                            {
                                #region Restore expanded state
                                tvDatabaseAndTables.Nodes[selNode.Parent.Name].Expand();
                                #endregion Restore expanded state

                                tvDatabaseAndTables.SelectedNode = tvDatabaseAndTables.Nodes[selNode.Parent.Name].Nodes[currentTable.Schema + "." + newTableName];

                            }
                        }

                        var strMsg = "Table Renamed";
                        DialogResult dlgResult = MessageBox.Show(this, strMsg, Properties.Resources.MsgBoxCaptionProvisionTable,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    #endregion Rename table
                }
            }
            catch (Exception exGeneral)
            {
                AddinUtilities.HandleError(exGeneral.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to rename table");
            }
        }

        /// <summary>
        /// Copies the text box into the DefaultValue cell of the grid's current row on every key
        /// release. If no cell is current, the exception is caught and reported as a failed update.
        /// </summary>
        private void txtDefaultValue_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                int currentRow = gvTableColumns.CurrentCell.RowIndex;
                gvTableColumns.Rows[currentRow].Cells["DefaultValue"].Value = txtDefaultValue.Text;
            }
            catch (Exception exGeneral)
            {
                AddinUtilities.HandleError(exGeneral.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to update default value");
            }
        }

        /// <summary>
        /// Returns false when the user declines the primary key adjustment, when validation finds
        /// errors, or when PrepareAlterActions or the alter reports an error, so the edits stay in
        /// the grid. Every other outcome returns true, including cancels and no changes.
        /// </summary>
        private bool ApplyChanges(bool showNoChangesNotification)
        {
            // A non-empty result describes primary key changes the user must accept before
            // anything else is checked.
            var strAdjustedPrimaryKeys = ExtraValidateCompositePrimaryKey();
            if (strAdjustedPrimaryKeys.Length > 0)
            {
                if (MessageBox.Show(this, strAdjustedPrimaryKeys, "Adjust Primary Keys and Continue?",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                {
                    return false;
                }
            }

            // Errors are shown both in the list box and in a warning; the list box is hidden again
            // once validation passes.
            var strValidationErrors = ValidateColumnsTable(false);
            if (strValidationErrors.Length > 0)
            {
                lboValidationErrors.Items.Clear();
                lboValidationErrors.Items.Add(strValidationErrors);
                lboValidationErrors.Visible = true;
                AddinUtilities.ShowWarningMsg(strValidationErrors);
                return false;
            }
            lboValidationErrors.Visible = false;

            // Each pair holds the column stored in the row's Tag as its key, or null for a row
            // with no Tag, and the column built from the row's current cell values as its value.
            var lstTableColumnRecords = new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>();
            foreach (DataGridViewRow dr in gvTableColumns.Rows)
            {
                var origCol = dr.Tag == null ? (DatabaseColumnInfo)null : (DatabaseColumnInfo)dr.Tag;
                var newCol = GetDatabaseColumnInfoFromGrid(dr);
                lstTableColumnRecords.Add(new KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>(origCol, newCol));
            }

            // This check comes after the grid has been read and returns true, so the caller does
            // not treat a missing table as a failed apply.
            if (lblDatabaseAndTable.Tag == null || lblDatabaseAndTable.Text == Properties.Resources.DefaultDatabaseAndTableName)
            {
                const string strMsg = "Please select an existing table to edit.";
                MessageBox.Show(this, strMsg, Properties.Resources.MsgBoxCaptionCreateTable,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            var databaseName = lblDatabaseAndTable.Tag.ToString();
            var selectedDatabaseRecord = _lstDatabasesAndTablesOnServer.FirstOrDefault(d => d.Name == databaseName);
            var schemaAndName = lblDatabaseAndTable.Text.StartsWith(databaseName + ".") ? lblDatabaseAndTable.Text.Substring(databaseName.Length + 1) : lblDatabaseAndTable.Text;
            var selectedTable = selectedDatabaseRecord.Tables.FirstOrDefault(t => t.SchemaAndName == schemaAndName);

            // The database choice is saved to file before any alter runs, so it is kept even if
            // the user later cancels or the alter fails.
            Globals.SSAddIn.objPersistedApplicationSettings.TableEditorLastUsedDatabase = lblDatabaseAndTable.Tag.ToString();
            Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

            var tableManager = new TableEditorManager
            {
                DatabaseConnection = _objDBConnection,
                SQLPasswordNotSavedInDocument = _SQLPasswordNotSavedInDocument,
                DatabaseName = databaseName,
                SchemaName = selectedTable.Schema,
                TableName = selectedTable.Name,

                lstkvpTableColumns = lstTableColumnRecords,

                columnsOnServer = _columnsOnServer,
                constraintsOnServer = _constraintsOnServer
            };

            // Failures from PrepareAlterActions come back through ErrorMessage, which is checked
            // straight after.
            var alterCommands = tableManager.PrepareAlterActions();

            if (tableManager.ErrorMessage.Length > 0)
            {
                AddinUtilities.ShowWarningMsg(tableManager.ErrorMessage);
                return false;
            }

            // Both empty-command cases return true; the flag only decides whether the user is told
            // there were no changes.
            if (alterCommands.Count == 0 && showNoChangesNotification)
            {
                var strMsg = "No changes were made.";
                MessageBox.Show(this, strMsg, Properties.Resources.MsgBoxCaptionCreateTable,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }

            if (alterCommands.Count == 0 && !showNoChangesNotification)
            {
                return true;
            }

            var origTableName = databaseName + "." + selectedTable.Schema + "." + selectedTable.Name;
            // The confirmation dialog lists the commands under the original full name. Any result
            // other than Yes returns true without running them.
            var dlgEditConfirm = new dlgEditChangesConfirmation(alterCommands, origTableName);
            dlgEditConfirm.ShowDialog();
            if (dlgEditConfirm.DialogResult != DialogResult.Yes)
            {
                return true;
            }

            var errorMessage = tableManager.ErrorMessage;

            _progressDialog = new GUI.dlgNewProgressPanel("");
            // All handlers are attached before ShowDialog because OnStartExecute starts AlterTable
            // from inside the dialog. Cancel in the dialog reaches the manager through
            // SetUserHasCanceled, and the manager sends maximum, progress and finish back to the
            // dialog.
            _progressDialog.OnUserCanceled += tableManager.SetUserHasCanceled;
            tableManager.OnSetMaxProgress += _progressDialog.SetMaxProgress;
            tableManager.OnProcessingFinished += _progressDialog.ProcessingFinished;

            _progressDialog.ProgressText = "Processing changes";
            tableManager.OnUpdateProgress += _progressDialog.SetCurrentProgress;
            _progressDialog.OnStartExecute += tableManager.AlterTable;
            DialogResult progresDialogResult = _progressDialog.ShowDialog(this);
            // Detaching every handler after the dialog closes removes the event links between the
            // manager and this progress dialog.
            _progressDialog.OnStartExecute -= tableManager.AlterTable;
            tableManager.OnUpdateProgress -= _progressDialog.SetCurrentProgress;

            _progressDialog.OnUserCanceled -= tableManager.SetUserHasCanceled;
            tableManager.OnSetMaxProgress -= _progressDialog.SetMaxProgress;
            tableManager.OnProcessingFinished -= _progressDialog.ProcessingFinished;

            // A cancel returns true without setting ExistingTableUpdated and without showing any
            // error.
            if (tableManager.UserHasCanceled)
            {
                return true;
            }

            errorMessage = tableManager.ErrorMessage;
            if (errorMessage.Length > 0)
            {
                AddinUtilities.ShowWarningMsg(errorMessage);
                return false;
            }

            // The flag is set only after a run that was neither cancelled nor reported an error.
            ExistingTableUpdated = true;
            return true;
        }
    }
}
