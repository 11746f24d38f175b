/*
 * Browses the tables on a SQL Server connection and shows a chosen table's columns for editing.
 * LoadDatabasesIntoTreeView fetches the database list off the UI thread, caches each database's
 * tables in _lstDatabasesAndTablesOnServer, and then has PopulateDatabaseTreeView build the tree.
 * The two filter predicates narrow the databases and tables by the current filter text.
 * DisplayTableStructure reads that cache to find the table, fetches its columns and constraints,
 * and fills gvTableColumns. It can also restore the earlier row selection and scroll position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        /// <summary>
        /// Predicate that matches a used-server entry when both its server name and its user name
        /// equal those of the current connection.
        /// </summary>
        private bool SortedListComparer(SSUsedServers x)
        {
            return x.SQLServerName == _objDBConnection.SQLServerName && x.SQLUserName == _objDBConnection.SQLUserName;
        }

        /// <summary>
        /// With the filter active, the database name is lowercased and searched for
        /// _currentDatabaseFilter, which is used as stored, so a filter holding capitals never
        /// matches. With the filter off, every database passes.
        /// </summary>
        private bool DatabaseMatchFilter(DatabaseInfo x)
        {
            if (_isDatabaseFilterActive)
                return x.DatabaseName.ToLower().Contains(_currentDatabaseFilter);
            return true;
        }

        /// <summary>
        /// Matches against "schema.name" in lowercase, so a lowercase filter "dbo.ord" matches
        /// schema dbo, table Orders. It also matches text that spans the dot.
        /// </summary>
        private bool TableMatchFilter(TableInfo y)
        {
            if (_isTableFilterActive)
                return (y.Schema.ToLower() + "." + y.Name.ToLower()).Contains(_currentTableFilter);
            return true;
        }

        /// <summary>
        /// Shows a placeholder node while the database list loads on a worker thread. After the
        /// await, the code resumes on the UI thread, so each database's tables are then read there,
        /// one database at a time.
        /// </summary>
        private async void LoadDatabasesIntoTreeView()
        {
            DisableColumnRelatedControls();
            var lstDatabases = new List<string>();
            var strErrorMsg = "";
            tvDatabaseAndTables.Nodes.Clear();
            var tmp = tvDatabaseAndTables.Nodes.Add(null, "Loading - Please Wait...", Globals.SSAddIn.TreeViewDatabaseImageIndex, Globals.SSAddIn.TreeViewDatabaseImageIndex);
            tvDatabaseAndTables.Nodes[0].ForeColor = Color.DarkGray;

            // strErrorMsg is a local captured by the lambda, so text the call writes to it is
            // visible after the await.
            await Task.Run(() => lstDatabases = Database.Metadata.GetDatabases(ref strErrorMsg, _objDBConnection, _SQLPasswordNotSavedInDocument)); // run the Task on a seperate thread so that the UI can continue running ;

            // Any error text means the connection failed. The tree then holds one grey message
            // node and the table cache is left unchanged.
            if (strErrorMsg.Length > 0)
            {
                tvDatabaseAndTables.Nodes.Clear();
                tmp = tvDatabaseAndTables.Nodes.Add(null, "Cannot connect to Microsoft Sql Server", Globals.SSAddIn.TreeViewDatabaseImageIndex, Globals.SSAddIn.TreeViewDatabaseImageIndex);
                tvDatabaseAndTables.Nodes[0].ForeColor = Color.DarkGray;
                lblSqlServer.Text = "(Unknown Server)";
                AddinUtilities.ShowInfoMsg("Unable to connect to Microsoft SQL. Check the Server Address, your credentials and that the Service is running" + Environment.NewLine + Environment.NewLine + strErrorMsg);
            }
            else
            {
                // The cache is rebuilt from scratch, so databases no longer on the server drop
                // out.
                _lstDatabasesAndTablesOnServer.Clear();
                var strTableErrorMsg = "";

                foreach (string strDatabase in lstDatabases)
                {
                    // Only entries of type Table are kept. One error string serves all databases
                    // and is checked once, after the loop.
                    var lstAllTables = Database.Metadata.GetDatabaseTables(strDatabase, false, ref strTableErrorMsg, _objDBConnection, _SQLPasswordNotSavedInDocument).Where(x => x.Type == TableTypes.Table).ToList();
                    // If no table is named dtproperties, Find returns null and Remove(null) just
                    // returns false, so nothing is removed.
                    lstAllTables.Remove(lstAllTables.Find(x => x.Name == "dtproperties"));
                    var objNewDatabase = new DatabaseInfo { DatabaseName = strDatabase, Tables = lstAllTables };
                    _lstDatabasesAndTablesOnServer.Add(objNewDatabase);
                }

                if (strTableErrorMsg.Length > 0)
                    AddinUtilities.ShowInfoMsg("Unable to retrieve database table metadata:" + Environment.NewLine + Environment.NewLine + strTableErrorMsg);

                PopulateDatabaseTreeView();
                lblSqlServer.Text = _objDBConnection.SQLServerName;

                var strRecentlyUsedDatabase = Globals.SSAddIn.objPersistedApplicationSettings.TableEditorLastUsedDatabase;
                // Restores the last-used database only if the server returned it. The key check
                // makes sure a tree node exists before it is selected and expanded.
                if (lstDatabases.Contains(strRecentlyUsedDatabase) == true)
                {
                    if (tvDatabaseAndTables.Nodes.ContainsKey(strRecentlyUsedDatabase) == true)
                    {
                        tvDatabaseAndTables.SelectedNode = tvDatabaseAndTables.Nodes[strRecentlyUsedDatabase];
                        tvDatabaseAndTables.SelectedNode.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the table in the cached server list, then loads its columns and constraints off
        /// the UI thread. It fills the grid with each column's name, type, flags and cleaned-up
        /// default value. Any exception is reported and the tree is enabled again. The
        /// selection-restore flag is cleared on every exit path.
        /// </summary>
        private async void DisplayTableStructure(string databaseName, string tableSchema, string tableName)
        {
            try
            {
                // If the database or table is not in the cached list, this throws. The catch then
                // reports the error and re-enables the tree.
                var objTable = _lstDatabasesAndTablesOnServer.FirstOrDefault(x => x.DatabaseName == databaseName).Tables
                    .First(x => x.Schema == tableSchema && x.Name == tableName);

                var strErrorMsg = "";

                // The old count is kept before _columnsOnServer is replaced, so the selection
                // restore below can tell whether the column count changed.
                var previousColumnsOnServerCount = _columnsOnServer.Count;
                _columnsOnServer = new List<DatabaseColumnInfo>();

                await Task.Run(() => _columnsOnServer =
                    Database.Metadata.GetTableColumns(databaseName, tableSchema, tableName, ref strErrorMsg, _objDBConnection, _SQLPasswordNotSavedInDocument));

                // Both fetches write to the same strErrorMsg, which is checked once, after the
                // second fetch.
                await Task.Run(() => _constraintsOnServer =
                    Database.Metadata.GetTableConstraints(databaseName, tableSchema, tableName, ref strErrorMsg, _objDBConnection, _SQLPasswordNotSavedInDocument));

                if (strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowInfoMsg("Unable to retrieve database column metadata:" + Environment.NewLine + Environment.NewLine + strErrorMsg);
                    tvDatabaseAndTables.Enabled = true;
                    return;
                }

                // Enable controls that are only relevent when some columns exists
                lnkAddColumn.Enabled = true;
                lnkDeleteColumn.Enabled = true;

                gvTableColumns.Rows.Clear();
                foreach (var objDatabaseColumn in _columnsOnServer)
                {
                    if (objDatabaseColumn.ColumnType == DatabaseColumnTypes.nvarchar ||
                        objDatabaseColumn.ColumnType == DatabaseColumnTypes.nchar)
                    {
                        if (objDatabaseColumn.Length > 0) // i.e. -1 = max
                        {
                            // For nvarchar and nchar, a positive length is halved, e.g. 100
                            // becomes 50. The value -1, which stands for max, is kept as it is.
                            objDatabaseColumn.Length /= 2;
                        }
                    }

                    // Only character and binary types keep a length. Every other type has its
                    // length set to 0.
                    switch (objDatabaseColumn.ColumnType)
                    {
                        case DatabaseColumnTypes.@char:
                        case DatabaseColumnTypes.nchar:
                        case DatabaseColumnTypes.nvarchar:
                        case DatabaseColumnTypes.varchar:
                        case DatabaseColumnTypes.binary:
                        case DatabaseColumnTypes.varbinary:
                            break;
                        default:
                            objDatabaseColumn.Length = 0;
                            break;
                    }

                    var intRow = gvTableColumns.Rows.Add(new DataGridViewRow());
                    gvTableColumns.Rows[intRow].Tag = objDatabaseColumn;
                    gvTableColumns.Rows[intRow].Cells["DatabaseColumnName"].Value = objDatabaseColumn.DatabaseColumnName;
                    gvTableColumns.Rows[intRow].Cells["DatabaseColumnType"].Value = objDatabaseColumn.ColumnType.ToString();
                    gvTableColumns.Rows[intRow].Cells["DatabaseColumnIsNullable"].Value = objDatabaseColumn.IsNullable.ToString();
                    gvTableColumns.Rows[intRow].Cells["DatabaseColumnIsPrimaryKey"].Value = objDatabaseColumn.IsPrimaryKey.ToString();
                    gvTableColumns.Rows[intRow].Cells["DatabaseColumnIsIdentity"].Value = objDatabaseColumn.IsIdentity.ToString();
                    gvTableColumns.Rows[intRow].Cells["DatabaseColumnHasDefaultValue"].Value = objDatabaseColumn.HasDefaultValue.ToString();

                    if (objDatabaseColumn.HasDefaultValue)
                    {
                        var strDefaultValue = objDatabaseColumn.DefaultValue;
                        // Strips two characters from each end, e.g. "((0))" gives Substring(2, 1)
                        // = "0".
                        if (strDefaultValue?.StartsWith("((") == true)
                            strDefaultValue = strDefaultValue.Substring(2, strDefaultValue.Length - 4);
                        // Strips nine characters from the start and nine from the end of a value
                        // that begins "(CONVERT".
                        if (strDefaultValue?.StartsWith("(CONVERT") == true)
                            strDefaultValue = strDefaultValue.Substring(9, strDefaultValue.Length - 18);
                        gvTableColumns.Rows[intRow].Cells["DatabaseColumnDefaultValue"].Value = strDefaultValue;
                    }
                }

                // The saved row index is reused only when the new column count equals the old one,
                // so the index stays within the rebuilt rows.
                if (_restoreColumnSelection && previousColumnsOnServerCount == _columnsOnServer.Count)
                {
                    gvTableColumns.Rows[_lastSelectedRowIndex].Selected = true;
                    gvTableColumns.Rows[_lastSelectedRowIndex].Cells[2].Selected = true;
                    gvTableColumns.FirstDisplayedScrollingRowIndex = _lastScrollPosition;
                }

                // Calls the cell-enter handler directly with null arguments, so it runs for the
                // current selection even though no grid event was raised.
                gvTableColumns_CellEnter(null, null);
                tvDatabaseAndTables.Enabled = true;
                tvDatabaseAndTables.Focus();
                lboValidationErrors.Visible = false;
                lboValidationErrors.Items.Clear();
            }
            catch (Exception ex)
            {
                AddinUtilities.ShowInfoMsg("Unable to display the table structure:" + Environment.NewLine + Environment.NewLine + ex.Message);
                tvDatabaseAndTables.Enabled = true;
            }
            finally
            {
                // Clears the flag after success, error or early return, so a restore applies to
                // one reload only.
                _restoreColumnSelection = false;
            }
        }
    }
}
