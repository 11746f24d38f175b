/*
 * Handles three edits on an existing table: renaming it, copying a typed default value into the
 * column grid, and applying column changes. Both the rename and the apply path find the target the
 * same way: the label's Tag holds the database name, its Text the qualified table name, and both
 * are matched against the cached _lstDatabasesAndTablesOnServer. The rename runs one statement in
 * a transaction, then updates the cached TableInfo, the label and the tree view. ApplyChanges
 * first validates the grid and pairs each row's loaded column with its edited version.
 * TableEditorManager turns these pairs into alter commands, which the user previews before they
 * run through a progress dialog wired to the manager by events. Both paths set
 * ExistingTableUpdated only after the database change succeeds.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using BrivaRel.Database;
using BrivaRel.GarvaNor;

using BrivaRel.GUI.TableCreator;


namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : System.Windows.Forms.Form
    {

        /// <summary>
        /// Renames the table shown in lblDatabaseAndTable using the name entered in
        /// dlgRenameExistingTable; after a successful commit it refreshes the tree view and sets
        /// this form's DialogResult to OK.
        /// </summary>
        private void lnkRenameTable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                string databaseName;
                string schemaAndName;

                // "(none selected)" is the placeholder text for no table, so a missing Tag or that
                // text sends the user to the error message below.
                if (lblDatabaseAndTable.Tag != null && lblDatabaseAndTable.Text != "(none selected)")
                {
                    databaseName = lblDatabaseAndTable.Tag.ToString();
                    DatabaseInfo objDatabase = _lstDatabasesAndTablesOnServer.FirstOrDefault(p => p.Name == databaseName);
                    // Strips the "database." prefix to leave "schema.table"; for example Tag
                    // "Sales" and Text "Sales.dbo.Orders" give "dbo.Orders". If the text lacks the
                    // prefix it is used whole.
                    schemaAndName = lblDatabaseAndTable.Text.StartsWith(databaseName + ".") ? lblDatabaseAndTable.Text.Substring(databaseName.Length + 1) : lblDatabaseAndTable.Text;


                    // First throws when no table's ToString matches the label, which lands in the
                    // outer catch and shows the table modification warning.
                    TableInfo objTableInfo = objDatabase.Tables.First(p => p.ToString() == schemaAndName);

                    GUI.TableCreator.dlgRenameExistingTable objdlg = new GUI.TableCreator.dlgRenameExistingTable(databaseName, objTableInfo.Schema, objTableInfo.Name);
                    System.Windows.Forms.DialogResult objdr = objdlg.ShowDialog(this);

                    // The dialog's own DialogResult is checked; objdr holds the same value
                    // returned by ShowDialog.
                    if (objdlg.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        string newTableName = objdlg.NewTableName;
                        // Stays empty on success; either catch below fills it, and its length then
                        // decides between rollback and commit.
                        string addInfoToWarnGrid = "";

                        Database.SSDbCommand objDBCommand = new SSDbCommand(_objDBConnection, _SQLPasswordNotSavedInDocument);
                        objDBCommand.BeginTransaction();

                        // Each identifier is wrapped in brackets with any "]" inside doubled, so a
                        // name "a]b" becomes "[a]]b]" and cannot close its bracket early.
                        string strSql = "ALTER TABLE [" + databaseName.Replace("]", "]]") + "].[" + objTableInfo.Schema.Replace("]", "]]") + "].[" + objTableInfo.Name.Replace("]", "]]") + "] " + "RENAME TO [" + newTableName.Replace("]", "]]") + "];";

                        try
                        {
                            objDBCommand.CommandText = strSql;
                            int result = objDBCommand.ExecuteNonQuery();
                        }
                        catch (Microsoft.Data.SqlClient.SqlException ex)
                        {
                            // Only the first entry of the SQL error collection is logged and
                            // shown, with its line number, message and the full statement.
                            LogHandler.LogInfoLevelDebug("ALTER ERROR: " +
                                                            ex.Errors[0].LineNumber.ToString() + ", " +
                                                            " Msg: " + ex.Errors[0].Message + ", " +
                                                            Environment.NewLine + "SQL Statement: " + Environment.NewLine + strSql, MethodBase.GetCurrentMethod().Name);

                            addInfoToWarnGrid = "Alter Statement Error: " + Environment.NewLine + Environment.NewLine + ex.Errors[0].Message;
                            AddinUtilities.ShowWarningMsg(addInfoToWarnGrid);
                        }
                        catch (Exception ex)
                        {
                            LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                            addInfoToWarnGrid = "General Statement Error";
                            AddinUtilities.ShowWarningMsg(addInfoToWarnGrid);
                        }

                        // A non-empty message means the statement failed; rollback and close
                        // happen here and the method returns before the label, tree or cached
                        // TableInfo are touched.
                        if (addInfoToWarnGrid.Length > 0)
                        {
                            objDBCommand.RollbackTransaction();
                            objDBCommand.Close();
                            return;
                        }

                        objDBCommand.CommitTransaction();
                        objDBCommand.Close();

                        // Updating the cached TableInfo keeps later lookups by "schema.name", such
                        // as the one in ApplyChanges, matching the renamed table.
                        objTableInfo.Name = newTableName;//for additional column changes

                        lblDatabaseAndTable.Text = databaseName + "." + objTableInfo.Schema + "." + newTableName;

                        ExistingTableUpdated = true;

                        // The selection is captured first because PopulateDatabaseTreeView
                        // rebuilds the nodes, and the old node is then only used for its Name,
                        // Level, Parent and expanded state.
                        var nodeBefore = tvDatabaseAndTables.SelectedNode;

                        PopulateDatabaseTreeView();

                        if (nodeBefore != null)
                        {
                            // Level 0 nodes are databases; the rebuilt node is found again by its
                            // Name key and re-expanded if the old one was open.
                            if (nodeBefore.Level == 0)//selected Database
                            {
                                tvDatabaseAndTables.SelectedNode = this.tvDatabaseAndTables.Nodes[nodeBefore.Name];

                                if (nodeBefore.IsExpanded)
                                {
                                    tvDatabaseAndTables.SelectedNode.Expand();
                                }
                            }

                            else if (nodeBefore.Level == 1)//selected table
                            {
                                (tvDatabaseAndTables.Nodes[nodeBefore.Parent.Name]).Expand();//parent database
                                // Table nodes are keyed "schema.table", so the new table name is
                                // used for the lookup after expanding the parent database node.
                                tvDatabaseAndTables.SelectedNode = this.tvDatabaseAndTables.Nodes[nodeBefore.Parent.Name].Nodes[objTableInfo.Schema + "." + newTableName];
                            }
                        }


                        string strConfirm = "Table updated successfully.";
                        // Setting DialogResult on a modally shown form closes it once this handler
                        // returns, after the success message is dismissed.
                        this.DialogResult = DialogResult.OK;
                        MessageBox.Show(
                            this,
                            strConfirm,
                            Globals.Strings.strMsgCatptionOperationSucceeded,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }


                }
                else
                {
                    // Shown when the label carries no database Tag or only the placeholder text.
                    string s = "No server connection/database available";

                    DialogResult res = MessageBox.Show(this, s, Globals.Strings.strMsgCatprionError,
                      MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Globals.Strings.strMsgTableModificationErr);
            }
        }

        /// <summary>
        /// On each key release, copies the textbox into the ColumnDefault cell of the row holding
        /// the grid's current cell, keeping the grid in step with typing. With no current cell the
        /// access throws and the catch reports it.
        /// </summary>
        private void txtDefaultValue_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                //apply the defaultValue for the selected (current) Cell..
                int rowIndex = gvTableColumns.CurrentCell.RowIndex;
                gvTableColumns.Rows[rowIndex].Cells["ColumnDefault"].Value = txtDefaultValue.Text;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Globals.Strings.strMsgErrorPrepareColumnComparison);
            }
        }


        /// <summary>
        /// Validates the grid, builds the change list, previews it and executes it. Returns true
        /// after a successful run and also when the user declines the preview; returns false on
        /// validation failure, no changes, errors or cancellation during execution.
        /// showNoChangesNotification decides whether an empty change set gets a message.
        /// </summary>
        private bool ApplyChanges(bool showNoChangesNotification)
        {

            // A composite primary key problem is only a warning: answering Yes continues with the
            // remaining validation.
            string msgInvalidEntry = ExtraValidateCompositePrimaryKey();
            if (msgInvalidEntry.Length > 0)
            {
                DialogResult res = MessageBox.Show(this, msgInvalidEntry, Globals.Strings.strMsgCatprionInvalidTableStructureAnyway,
                          MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (res != DialogResult.Yes)
                {
                    return false;
                }
            }
            //First: Validate -->
            string validationErrors = ValidateColumnsTable(true);

            // Hard validation errors are put in the list box, shown as a warning, and stop the
            // apply before anything is built.
            if (validationErrors.Length > 0)
            {
                lboValidationErrors.Items.Clear();
                int index = lboValidationErrors.Items.Add(validationErrors);
                lboValidationErrors.Visible = true;

                AddinUtilities.ShowWarningMsg(validationErrors);

                return false;
            }

            else
            {
                lboValidationErrors.Visible = false;

                var lstkvpTableColumns = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>();
                //Second --> Prepare lstkvpTableColumns for TableEditor
                foreach (DataGridViewRow row in gvTableColumns.Rows)
                {
                    // A row's Tag holds the column as loaded from the server; rows without one are
                    // new columns, so their pair has a null old side while the new side reflects
                    // the grid's current values.
                    DatabaseColumnInfo oldColumn = row.Tag == null ? null : (DatabaseColumnInfo)row.Tag;
                    DatabaseColumnInfo newColumn = GetDatabaseColumnInfoFromGrid(row);

                    lstkvpTableColumns.Add(item: new System.Collections.Generic.KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>(oldColumn, newColumn));
                }

                //Third --> Check if Existing Table on Server fits
                //Actually not really needed, but just to make sure.. Table has been preloaded from Server/DB and column info was loaded just recently!
                if (lblDatabaseAndTable.Tag == null || lblDatabaseAndTable.Text == "(none selected)")
                {
                    // Same guard as in the rename handler, here reported as an internal error.
                    string s = "No server connection/database available";

                    DialogResult res = MessageBox.Show(this, s, Globals.Strings.strMsgCatptionInternalError,
                      MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return false;
                }

                string databaseName = lblDatabaseAndTable.Tag.ToString();
                DatabaseInfo objDatabase = _lstDatabasesAndTablesOnServer.FirstOrDefault(p => p.Name == databaseName);

                //schemaAndTableName is in form "schema.tablename"
                string schemaAndName = lblDatabaseAndTable.Text.StartsWith(databaseName + ".") ? lblDatabaseAndTable.Text.Substring(databaseName.Length + 1) : lblDatabaseAndTable.Text;

                // The table is looked up by its "schema.name" ToString, the same form the rename
                // handler writes back to the label.
                TableInfo objTableInfo = objDatabase.Tables.FirstOrDefault(p => p.ToString() == schemaAndName);

                // The chosen database is remembered and written to the settings file before any
                // change is prepared.
                Globals.SSAddIn.objPersistedApplicationSettings.TableEditorLastUsedDatabase = lblDatabaseAndTable.Tag.ToString();
                Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

                //Prepare Update
                
                TableEditorManager tableEditorManager = new TableEditorManager()
                {
                    DatabaseConnection = this._objDBConnection,
                    SQLPasswordNotSavedInDocument = this._SQLPasswordNotSavedInDocument, 
                    DatabaseName = databaseName, 
                    SchemaName = objTableInfo.Schema, 
                    TableName = objTableInfo.Name, 
                    lstkvpTableColumns = lstkvpTableColumns, 
                    columnsOnServer = this._columnsOnServer, 
                    constraintsOnServer = this._constraintsOnServer
                };

                //Prepare alters...
                var alterCommands = tableEditorManager.PrepareAlterActions();
                // PrepareAlterActions reports problems through ErrorMessage rather than an
                // exception; any message aborts before the preview.
                if (tableEditorManager.ErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(tableEditorManager.ErrorMessage);
                    return false;
                }

                // An empty command list either shows the no-changes message or, when notification
                // is off, returns false silently; both leave the table untouched.
                if (alterCommands.Count == 0 && (showNoChangesNotification == true))
                {
                    string strConfirm = Globals.Strings.strMsgNoChanges;
                    DialogResult res = MessageBox.Show(this, strConfirm, Globals.Strings.strMsgCatprionNoChanges,
                       MessageBoxButtons.OK, MessageBoxIcon.Information);

                    return false;//No Cancle...
                }
                else if (alterCommands.Count == 0 && (showNoChangesNotification == false))
                {
                    //just proceed.. (unholded from preview)
                    return false;
                }


                //And show to User..
                try
                {
                    // Dotted "database.schema.table" name passed to the preview dialog with the
                    // commands.
                    string qualifiedTableName = databaseName + "." + objTableInfo.Schema + "." + objTableInfo.Name;

                    GUI.TableCreator.dlgEditChangesConfirmation objdlgConfirm = new GUI.TableCreator.dlgEditChangesConfirmation(alterCommands, qualifiedTableName);
                    System.Windows.Forms.DialogResult objdr = objdlgConfirm.ShowDialog();

                    // Any result other than OK from the preview returns here without executing a
                    // command.
                    if ((objdlgConfirm.DialogResult != System.Windows.Forms.DialogResult.OK))
                    {
                        return true;//Cancle...
                    }

                    //Begin: Apply Changes when OK
                    string addInfoToWarnGrid = "";
                    addInfoToWarnGrid = tableEditorManager.ErrorMessage;//should be nothing ...

                    // The manager's progress, maximum and finished events drive the dialog, the
                    // dialog's cancel event calls SetUserHasCanceled, and OnStartExecute starts
                    // AlterTable, so execution begins only through the dialog.
                    _progressDialog = new GUI.dlgNewProgressPanel("");
                    _progressDialog.OnUserCanceled += tableEditorManager.SetUserHasCanceled;
                    tableEditorManager.OnSetMaxProgress += _progressDialog.SetMaxProgress;
                    tableEditorManager.OnProcessingFinished += _progressDialog.ProcessingFinished;

                    _progressDialog.ProgressText = Globals.Strings.strMsgProgressUpdateTable;

                    tableEditorManager.OnUpdateProgress += _progressDialog.SetCurrentProgress;


                    //Execute...
                    _progressDialog.OnStartExecute += tableEditorManager.AlterTable;

                    // Blocks until the dialog closes, which is when AlterTable's run and its
                    // progress reporting are over.
                    DialogResult dr = _progressDialog.ShowDialog(this);

                    // Every handler is detached after the dialog closes, so this manager and
                    // dialog no longer reference each other.
                    _progressDialog.OnStartExecute -= tableEditorManager.AlterTable;
                    tableEditorManager.OnUpdateProgress -= _progressDialog.SetCurrentProgress;

                    _progressDialog.OnUserCanceled -= tableEditorManager.SetUserHasCanceled;
                    tableEditorManager.OnSetMaxProgress -= _progressDialog.SetMaxProgress;
                    tableEditorManager.OnProcessingFinished -= _progressDialog.ProcessingFinished;

                    //Post Processing..

                    if (tableEditorManager.UserHasCanceled)
                    {
                        // Cancellation returns false with no message and leaves
                        // ExistingTableUpdated unchanged.
                        return false;
                    }
                    else
                    {
                        //Execution successfull
                        addInfoToWarnGrid = tableEditorManager.ErrorMessage;

                        // Errors recorded during AlterTable are shown and return false, so
                        // ExistingTableUpdated is only set when execution left no message.
                        if (addInfoToWarnGrid.Length > 0)
                        {
                            AddinUtilities.ShowWarningMsg(addInfoToWarnGrid);
                            return false;
                        }
                        //if no error do normal (inform parent gui that it has to update...)

                        ExistingTableUpdated = true;

                        string strConfirm = Globals.Strings.strMsgTableChangesSuccessful;
                        DialogResult res = MessageBox.Show(this, strConfirm, Globals.Strings.strMsgCatptionOperationSucceeded,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return true;

                    }

                }
                catch (Exception ex)
                {
                    // Any exception during preview or execution is logged and shown as the table
                    // modification warning, and the method returns false.
                    AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                    AddinUtilities.ShowWarningMsg(Globals.Strings.strMsgTableModificationErr);
                    return false;
                }
            }

        }

    }
}
