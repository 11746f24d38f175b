/*
 * Loads database server metadata into the table-editor dialog and filters it.
 * RetrieveDatabasesAndTables fills _lstDatabasesAndTablesOnServer with each database and its
 * tables, then builds the tree view. RetrieveTableColumns looks the chosen table up in that list,
 * fetches its columns and constraints, and loads them into the column grid. The filter predicates
 * test cached entries against the current filter text. Both loaders are async void: they handle
 * their own errors and re-enable the tree view, and callers cannot await them.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Generic;

using Microsoft.Office.Tools.Ribbon;
using Cursor = System.Windows.Forms.Cursor;
using Excel = Microsoft.Office.Interop.Excel;

using BrivaRel.GarvaNor;
using Microsoft.CSharp;


namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        #region IsCurrentServer


        /// <summary>
        /// A saved server entry matches only if both the server name and the SQL user name equal
        /// the active connection's.
        /// </summary>
        private bool IsCurrentServer(SSUsedServers x)
        {
            return x.SQLServerName == _objDBConnection.SQLServerName && x.SQLUserName == _objDBConnection.SQLUserName;

        }
        #endregion
        #region MatchesDatabaseFilter


        /// <summary>
        /// Only the database name is lower-cased, so a match needs _currentDatabaseFilter to
        /// already be lower case. When the filter is inactive, every database passes.
        /// </summary>
        private bool MatchesDatabaseFilter(DatabaseInfo x)
        {
            return _isDatabaseFilterActive ? x.Name.ToLower().Contains(_currentDatabaseFilter) : true;

        }
        #endregion
        #region MatchesTableFilter


        /// <summary>
        /// Matches against "schema.name" in lower case. For example, filter "dbo.ord" matches
        /// schema "dbo" with table "Orders", because "dbo.orders" contains it.
        /// </summary>
        private bool MatchesTableFilter(TableInfo y)
        {
            return _isTableFilterActive ? (y.Schema.ToLower() + "." + (y.Name.ToLower())).Contains(_currentTableFilter) : true;
        }
        #endregion
        #region RetrieveTableColumns


        private async void RetrieveTableColumns(string databaseName, string tableSchema, string tableName)
        {
            try
            {
                // If the database or table is missing from the cached list, this lookup throws,
                // and the catch only re-enables the tree view.
                TableInfo X = (_lstDatabasesAndTablesOnServer.FirstOrDefault((DatabaseInfo x) => x.Name == databaseName).Tables
                .First((TableInfo y) => y.Schema == tableSchema && y.Name == tableName));
                string strErrorMsg = "";

                // The count of the previous grid contents is captured before the list is replaced.
                // It decides below whether the old row selection can be restored.
                var previousColumnsOnServerCount = _columnsOnServer.Count;
                this._columnsOnServer = new List<DatabaseColumnInfo>();
                // Both fetches run off the UI thread, one after the other, and write errors to the
                // same string. That string is checked only once both have finished.
                await Task.Run(() => _columnsOnServer = Database.Metadata.GetTableColumns(databaseName, tableSchema, tableName, ref strErrorMsg, this._objDBConnection, this._SQLPasswordNotSavedInDocument));

                await Task.Run(() => _constraintsOnServer = Database.Metadata.GetTableConstraints(databaseName, tableSchema, tableName, ref strErrorMsg, this._objDBConnection, this._SQLPasswordNotSavedInDocument));

                if (strErrorMsg.Length > 0)
                {
                    // On error the grid keeps its previous rows and the column links stay as they
                    // were.
                    AddinUtilities.ShowInfoMsg(("Error while retrieving column information:" + (Environment.NewLine + (Environment.NewLine + strErrorMsg))));
                    tvDatabaseAndTables.Enabled = true;
                    return;
                }

                lnkAddColumn.Enabled = true;
                this.lnkDeleteColumn.Enabled = true;
                this.gvTableColumns.Rows.Clear();

                for (int i = 0; i < _columnsOnServer.Count; i++)
                {
                    DatabaseColumnInfo objColumn = this._columnsOnServer[i];

                    // Because SQL column max length is a byte, not a character length,
                    // the number of characters that can be stored is half (except for (n)text and (n)varchar(max))
                    if (objColumn.ColumnType == DatabaseColumnTypes.Nvarchar ||
                        objColumn.ColumnType == DatabaseColumnTypes.Nchar)
                    {
                        // A non-positive length is left unchanged. For example, nvarchar(50) is
                        // reported as 100 bytes and shown as 50.
                        if (objColumn.Length > 0)
                        {
                            objColumn.Length = objColumn.Length / 2;
                        }
                    }

                    // Only character, binary and decimal types keep their length/precision/scale
                    if (objColumn.ColumnType != DatabaseColumnTypes.Char &&
                        objColumn.ColumnType != DatabaseColumnTypes.Varchar &&
                        objColumn.ColumnType != DatabaseColumnTypes.Nchar &&
                        objColumn.ColumnType != DatabaseColumnTypes.Nvarchar &&
                        objColumn.ColumnType != DatabaseColumnTypes.Binary &&
                        objColumn.ColumnType != DatabaseColumnTypes.Varbinary &&
                        objColumn.ColumnType != DatabaseColumnTypes.Decimal &&
                        objColumn.ColumnType != DatabaseColumnTypes.Numeric)
                    {
                        // Any other type, such as int or datetime, has its length cleared to 0.
                        objColumn.Length = 0;
                    }

                    // Rows.Add returns the new row's index. The Tag keeps the column object with
                    // its row.
                    var intRow = this.gvTableColumns.Rows.Add(new DataGridViewRow());
                    this.gvTableColumns.Rows[intRow].Tag = objColumn;

                    this.gvTableColumns.Rows[intRow].Cells["ColumnName"].Value = objColumn.DatabaseColumnName;
                    this.gvTableColumns.Rows[intRow].Cells["ColumnDataType"].Value = objColumn.ColumnType.ToString();
                    this.gvTableColumns.Rows[intRow].Cells["AllowNull"].Value = objColumn.IsNullable;
                    this.gvTableColumns.Rows[intRow].Cells["IsPrimaryKey"].Value = objColumn.IsPrimaryKey;
                    // Identity and default flags are stored as strings, while AllowNull and
                    // IsPrimaryKey hold booleans.
                    this.gvTableColumns.Rows[intRow].Cells["IsIdentity"].Value = objColumn.IsIdentity.ToString();
                    this.gvTableColumns.Rows[intRow].Cells["HasDefaultValue"].Value = objColumn.HasDefaultValue.ToString();

                    // The DefaultValue cell is only filled when the column has a default, so it
                    // stays empty in the other new rows.
                    if (objColumn.HasDefaultValue)
                    {
                        string strdefault = objColumn.DefaultValue;
                        if (strdefault != null && strdefault.StartsWith("default"))
                        {
                            strdefault = strdefault.Substring(1, strdefault.Length - 2);
                        }
                        if (strdefault != null && strdefault.StartsWith("create"))
                        {
                            strdefault = strdefault.Substring(1, strdefault.Length - 2);
                        }

                        this.gvTableColumns.Rows[intRow].Cells["DefaultValue"].Value = strdefault;
                    }


                }
                // The first cell went into edit mode (EditOnEnter) before its name was set: the editor shows the name.
                this.gvTableColumns.RefreshEdit();

                if (_restoreColumnSelection)
                {
                    // Selection and scroll position are restored only when the row count is
                    // unchanged, which keeps _lastSelectedRowIndex inside the new grid. For
                    // example, 5 columns before and 5 after.
                    if (previousColumnsOnServerCount == _columnsOnServer.Count)
                    {
                        this.gvTableColumns.Rows[_lastSelectedRowIndex].Selected = true;
                        this.gvTableColumns.Rows[_lastSelectedRowIndex].Cells[0].Selected = true;
                        this.gvTableColumns.FirstDisplayedScrollingRowIndex = _lastScrollPosition;

                    }
                }

                // Calls the grid's cell-enter handler directly, with null sender and arguments,
                // once all rows are loaded.
                gvTableColumns_CellEnter(null, null);
                tvDatabaseAndTables.Enabled = true;
                bool xs = tvDatabaseAndTables.Focus();

                lboValidationErrors.Visible = false;
                lboValidationErrors.Items.Clear();
            }
            catch
            {
                tvDatabaseAndTables.Enabled = true;
            }
            finally
            {
                // The restore flag is cleared on every exit path, so it affects one load only.
                this._restoreColumnSelection = false;
            }

        }
        #endregion
        #region RetrieveDatabasesAndTables


        private async void RetrieveDatabasesAndTables()
        {
            // Column controls stay disabled until a table's columns are loaded.
            this.DisableColumnRelatedControls();

            List<string> lstDatabases = new List<string>();
            string strErrorMsg = "";

            this.tvDatabaseAndTables.Nodes.Clear();
            this.tvDatabaseAndTables.Nodes.Add(null, "(Retrieving Databases and Tables...)", 0, 0);
            this.tvDatabaseAndTables.Nodes[0].ForeColor = Color.DarkGray;

            // Only the database list is fetched on a background thread; the UI shows a placeholder
            // node meanwhile.
            await Task.Run(() => lstDatabases = Database.Metadata.GetDatabases(ref strErrorMsg, this._objDBConnection, this._SQLPasswordNotSavedInDocument, false));

            if (strErrorMsg.Length > 0)
            {
                // On failure, the tree goes back to its idle placeholder and the server label is
                // cleared, leaving the cached list untouched.
                this.tvDatabaseAndTables.Nodes.Clear();
                this.tvDatabaseAndTables.Nodes.Add(null, "(Ready to retrieve Data...)", 0, 0);
                this.tvDatabaseAndTables.Nodes[0].ForeColor = Color.DarkGray;
                this.lblSqlServer.Text = "";
                AddinUtilities.ShowInfoMsg("Error while retrieving Databases and Tables:" + Environment.NewLine + Environment.NewLine + strErrorMsg);
                return;
            }
            // The cache is rebuilt from scratch so that databases no longer returned disappear.
            this._lstDatabasesAndTablesOnServer.Clear();
            string strError3 = "";
            foreach (string xxdatabase in lstDatabases)
            {
                // These per-database table calls are not wrapped in Task.Run, so they run one
                // database at a time on the thread that resumed after the await. Only entries of
                // type Table are kept.
                var XX = new DatabaseInfo()
                {
                    Name = xxdatabase,
                    Tables = Database.Metadata.GetDatabaseTables(xxdatabase, true, ref strError3, this._objDBConnection, this._SQLPasswordNotSavedInDocument).Where(x => x.Type == TableType.Table).ToList()
                };
                // If no "__RefactorLog" table exists, Find returns null and Remove simply returns
                // false.
                bool removed = XX.Tables.Remove(XX.Tables.Find(x => x.Name == "__RefactorLog"));
                this._lstDatabasesAndTablesOnServer.Add(XX);
            }

            // strError3 is shared by every database, so one message is shown after the loop.
            // Databases whose lookup failed are still listed.
            if (strError3.Length > 0)
                AddinUtilities.ShowInfoMsg("Unable to retrieve database table metadata:" + Environment.NewLine + Environment.NewLine + strError3);

            this.PopulateDatabaseTreeView();
            this.lblSqlServer.Text = this._objDBConnection.SQLServerName;

            string strLastUsedDB = ((Globals.SSAddIn.objPersistedApplicationSettings).TableEditorLastUsedDatabase);

            // The last used database is selected and expanded only if the server still returns it
            // and the tree has a root node keyed by that name.
            if (lstDatabases.Contains(strLastUsedDB))
            {
                if (this.tvDatabaseAndTables.Nodes.ContainsKey(strLastUsedDB))
                {
                    this.tvDatabaseAndTables.SelectedNode = this.tvDatabaseAndTables.Nodes[strLastUsedDB];
                    this.tvDatabaseAndTables.SelectedNode.Expand();
                }
            }
        }
        #endregion




    }
}
