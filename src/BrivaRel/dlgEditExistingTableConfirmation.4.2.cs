/*
 * Loads server metadata into this form: a tree of databases with their tables and views, and a
 * grid of columns for one chosen table. GetDatabasesAsync shows a wait node, fetches database info
 * into _lstDatabasesAndTablesOnServer and rebuilds the tree through PopulateDatabaseTreeView.
 * GetColumnsAsync fills the grid row by row and keeps each column's info in the row's Tag, which
 * UpdateLengthColumnValue reads to fill the Length cell. CreateNewConnection swaps in a confirmed
 * connection, clears the label and grid, and then reloads the databases.
 */
using QlmLicenseLib;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        /// <summary>
        /// Sets the Length cell and whether it can be edited, based on the type passed in. The
        /// stored value in the row's Tag is reused only when the stored column is of the same type
        /// family; otherwise a default is shown.
        /// </summary>
        private void UpdateLengthColumnValue(GarvaNor.DatabaseColumnTypes columnDataType, int rowIndex)
        {
            switch (columnDataType)
            {
                case GarvaNor.DatabaseColumnTypes.SSDatabaseColumnSqlType_CHAR:
                case GarvaNor.DatabaseColumnTypes.SSDatabaseColumnSqlType_NCHAR:

                    gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].ReadOnly = false;

                    if (gvTableColumns.Rows[rowIndex].Tag != null)
                    {
                        GarvaNor.DatabaseColumnInfo objColumn = (GarvaNor.DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag;

                        // The stored length is kept only when the stored column is itself CHAR or
                        // NCHAR. For example, a row whose stored column is INT but which is shown
                        // as CHAR gets 1.
                        if (objColumn.ColumnType == GarvaNor.SSDatabaseColumnType.SSDatabaseColumnType_CHAR
                            || objColumn.ColumnType == GarvaNor.SSDatabaseColumnType.SSDatabaseColumnType_NCHAR)
                        {
                            // This branch writes the raw number into the cell, while the VARCHAR
                            // branch writes a string, so the cell value's type depends on the
                            // branch taken.
                            gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = objColumn.Length;
                        }
                        else
                        {
                            gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = 1;
                        }
                    }
                    else
                    {
                        gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = 1;
                    }
                    break;

                case GarvaNor.DatabaseColumnTypes.SSDatabaseColumnSqlType_VARCHAR:
                case GarvaNor.DatabaseColumnTypes.SSDatabaseColumnSqlType_NVARCHAR:
                    gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].ReadOnly = false;

                    if (gvTableColumns.Rows[rowIndex].Tag != null)
                    {
                        GarvaNor.DatabaseColumnInfo objColumn = (GarvaNor.DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag;

                        if (objColumn.ColumnType == GarvaNor.SSDatabaseColumnType.SSDatabaseColumnType_VARCHAR
                            || objColumn.ColumnType == GarvaNor.SSDatabaseColumnType.SSDatabaseColumnType_NVARCHAR)
                        {
                            // A positive length is shown as text and anything else as "MAX". For
                            // example, 50 gives "50", and 0 or -1 gives "MAX".
                            gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value =
                                (objColumn.Length > 0 ? objColumn.Length.ToString() : "MAX");
                        }
                        else
                        {
                            gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = 1;
                        }
                    }
                    else
                    {
                        gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = 1;
                    }
                    break;

                case GarvaNor.DatabaseColumnTypes.SSDatabaseColumnSqlType_NUMERIC:
                case GarvaNor.DatabaseColumnTypes.SSDatabaseColumnSqlType_DECIMAL:
                    gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].ReadOnly = false;

                    if (gvTableColumns.Rows[rowIndex].Tag != null)
                    {
                        GarvaNor.DatabaseColumnInfo objColumn = (GarvaNor.DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag;
                        // There is no type-family check here, so any stored column's precision and
                        // scale are shown. For example, precision 10 and scale 2 give "(10, 2)".
                        gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = "(" + objColumn.Precision + ", " + objColumn.Scale + ")";
                    }
                    else
                    {
                        // When no column info is attached, the default is precision 1 and scale 0.
                        gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = "(1, 0)";
                    }
                    break;

                default:
                    // Types outside the three families above have no editable length, so the cell
                    // is locked and emptied.
                    gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].ReadOnly = true;
                    gvTableColumns.Rows[rowIndex].Cells[nameof(Length)].Value = "";
                    break;
            }
        }


        /// <summary>
        /// The method is async void, so exceptions are handled inside and cannot reach the caller.
        /// Grid changes made through Invoke run on the grid's thread.
        /// </summary>
        private async void GetColumnsAsync(string databaseName, string tableSchema, string tableName)
        {
            bool success = false;
            try
            {
                gvTableColumns.Invoke((Action)(() => { gvTableColumns.Rows.Clear(); }));
                // The selection handler is detached while rows are added and reattached only after
                // the loop.
                gvTableColumns.Invoke((Action)(() => { gvTableColumns.SelectionChanged -= gvTableColumns_SelectionChanged; }));

                Microsoft.Data.SqlClient.SqlConnection objDatabaseConnection = AddinUtilities.GetDatabaseConnection(_objDBConnection, databaseName);

                List<GarvaNor.DatabaseColumnInfo> lstColumns;
                try
                {
                    lstColumns = await GarvaNor.GetDatabaseColumnInfoAsync(objDatabaseConnection, tableSchema, tableName);
                }
                finally
                {
                    // The connection is closed in finally, so it is closed even when the column
                    // fetch throws.
                    objDatabaseConnection.Close();
                }

                foreach (GarvaNor.DatabaseColumnInfo objColumn in lstColumns)
                {
                    // Rows.Add runs through Invoke, and its returned index is used to address the
                    // new row.
                    int rowIndex = (int)gvTableColumns.Invoke((Func<int>)(() => gvTableColumns.Rows.Add()));
                    gvTableColumns.Rows[rowIndex].Tag = objColumn;

                    gvTableColumns.Rows[rowIndex].Cells[nameof(Name)].Value = objColumn.Name;
                    gvTableColumns.Rows[rowIndex].Cells[nameof(TableValueAddInInterop.Type)].Value = objColumn.DataTypeString;

                    // The Length cell is derived from the column's type through the switch in
                    // UpdateLengthColumnValue.
                    UpdateLengthColumnValue(objColumn.DataTypeString, rowIndex);
                }

                gvTableColumns.Invoke((Action)(() => { gvTableColumns.SelectionChanged += gvTableColumns_SelectionChanged; }));

                success = true;
            }
            catch (Exception exc)
            {
                // Removing the handler before adding it again means it ends up attached exactly
                // once, whether or not the failure happened before it was detached.
                gvTableColumns.Invoke((Action)(() => { gvTableColumns.SelectionChanged -= gvTableColumns_SelectionChanged; gvTableColumns.SelectionChanged += gvTableColumns_SelectionChanged; }));
                AddinUtilities.HandleError(exc.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("This table could not be loaded");
            }
            finally
            {
                // On success, the identity, default value and validation controls are reset
                // through DisableColumnRelatedControls.
                if (success)
                {
                    gvTableColumns.Invoke((Action)(() => { DisableColumnRelatedControls();  }));
                }
                else
                {
                    // On failure, the label's Tag is set to null, as CreateNewConnection also does
                    // when the connection changes.
                    gvTableColumns.Invoke((Action)(() => {lblDatabaseAndTable.Tag = null; }));
                }
            }
        }

        private async void GetDatabasesAsync()
        {
            try
            {
                // The "..." wait node is shown before the await. It stays in place if the fetch
                // fails, because PopulateDatabaseTreeView is reached only on success.
                tvDatabaseAndTables.BeginUpdate();
                tvDatabaseAndTables.Nodes.Clear();
                tvDatabaseAndTables.Nodes.Add("...", "...", (int)GarvaNor.SSDatabaseObjectTypeIcon.PleaseWait, (int)GarvaNor.SSDatabaseObjectTypeIcon.PleaseWait);
                tvDatabaseAndTables.EndUpdate();

                // The connection string is the SQL login one when ConnectionType is SQLLogIn, and
                // the Windows security one otherwise.
                _lstDatabasesAndTablesOnServer = await GarvaNor.GetDatabaseInfoAsync(
                    _objDBConnection.ConnectionType == GarvaNor.SSDBConnectionTypes.SSDBConnectionType_SQLLogIn ? _objDBConnection.strSQLLogInConnectionString : _objDBConnection.strWindowsSecurityConnectionString
                    , false);


                PopulateDatabaseTreeView();
            }
            catch (SqlException exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowErrorMsg("No Connection/Unable to Retrieve Databases");
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to load databases");
            }
        }

        /// <summary>
        /// Disable the identity and default value controls and hide the validation errors.
        /// </summary>
        private void DisableColumnRelatedControls()
        {
            chkIdentity.Enabled = false;
            tbllayoutDefaultValue.Enabled = false;
            lboValidationErrors.Visible = false;
        }

        /// <summary>
        /// Populate the TreeView with databases and tables.
        /// </summary>
        public void PopulateDatabaseTreeView()
        {
            try
            {
                tvDatabaseAndTables.BeginUpdate();
                tvDatabaseAndTables.Nodes.Clear();

                // A database is listed only if at least one of its entries passes the filter.
                // Views are dropped only when the server version is SQL Server 2000; on other
                // versions every table and view passes.
                foreach (GarvaNor.DatabaseInfo objDatabase in _lstDatabasesAndTablesOnServer.Where(d => d.Tables.Where(t => t.Type != GarvaNor.TableType.SSTableType_View || _objDBConnection.ServerVersion != SSArguments.SQLServerVersions.SQLServer2000).Count() > 0).ToList())
                {
                    List<GarvaNor.TableInfo> tables = objDatabase.Tables.Where(t => t.Type != GarvaNor.TableType.SSTableType_View || _objDBConnection.ServerVersion != SSArguments.SQLServerVersions.SQLServer2000).ToList();
                    if (tables.Count > 0)
                    {
                        TreeNode treeNodeDatabase = tvDatabaseAndTables.Nodes.Add(objDatabase.DatabaseName, objDatabase.DatabaseName, (int)GarvaNor.SSDatabaseObjectTypeIcon.Database, (int)GarvaNor.SSDatabaseObjectTypeIcon.Database);
                        foreach (GarvaNor.TableInfo objTable in tables)
                        {
                            // The node key and text are "schema.name", for example "dbo.Orders".
                            // The icon depends on whether the entry is a view, and the node's Tag
                            // holds the schema alone.
                            treeNodeDatabase.Nodes.Add(objTable.Schema + "." + objTable.Name,
                                objTable.Schema + "." + objTable.Name,
                                (objTable.Type == GarvaNor.TableType.SSTableType_View ? (int)GarvaNor.SSDatabaseObjectTypeIcon.View :
                                            (int)GarvaNor.SSDatabaseObjectTypeIcon.Table),
                                (objTable.Type == GarvaNor.TableType.SSTableType_View ? (int)GarvaNor.SSDatabaseObjectTypeIcon.View :
                                            (int)GarvaNor.SSDatabaseObjectTypeIcon.Table)).Tag = objTable.Schema;
                        }

                        if (_isTableFilterActive)
                        {
                            // Database nodes are expanded only for filters longer than two
                            // characters. For example, "ord" expands them, while "or" leaves them
                            // collapsed.
                            if (_currentTableFilter.Length > 2)
                            {
                                treeNodeDatabase.Expand();   // If it's a filter, expand the database node.
                            }
                        }
                    }
                }

                // With a single database, its node is expanded so its tables are visible at once.
                if (tvDatabaseAndTables.Nodes.Count == 1)  // If there's only one database, expand the first node.
                {
                    tvDatabaseAndTables.Nodes[0].Expand();
                }

                // An empty tree gets a greyed placeholder node instead of staying blank.
                if (tvDatabaseAndTables.Nodes.Count == 0)
                {
                    TreeNode treeNode = tvDatabaseAndTables.Nodes.Add("(No Databases Found)", "(No Databases Found)", (int)GarvaNor.SSDatabaseObjectTypeIcon.None, (int)GarvaNor.SSDatabaseObjectTypeIcon.None);
                    treeNode.ForeColor = System.Drawing.Color.DarkGray;
                }

                this.Invalidate();
                // EndUpdate pairs with the BeginUpdate above, and Refresh redraws the tree
                // afterwards. If an exception is thrown between them, EndUpdate is not reached.
                tvDatabaseAndTables.EndUpdate();
                tvDatabaseAndTables.Refresh();
                if (setDatabasesAndTablesFocus)
                {
                    // The flag is cleared before focusing, so the tree takes focus only once per
                    // request.
                    setDatabasesAndTablesFocus = false;
                    tvDatabaseAndTables.Focus();
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Databases could not be loaded");
            }
        }



        /// <summary>
        /// Opens the connection dialog modally. Only an OK result replaces the connection and
        /// password and reloads the databases; any other result leaves the current state unchanged.
        /// </summary>
        private void CreateNewConnection()
        {
            dlgDatabaseConnection dlgDatabaseConnection 
                = new dlgDatabaseConnection(_objDBConnection, _SQLPasswordNotSavedInDocument, GarvaNor.SSApplicationMode.SSApplicationMode_DataChangeTracking, GarvaNor.SSDocumentMode.SSDocumentMode_Default, false, false, false);

            // The Excel cursor is reset to default both before the dialog opens and after it
            // closes.
            Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;  // Workaround for weird cursor behaviour in Excel
            dlgDatabaseConnection.ShowDialog(this);
            Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (dlgDatabaseConnection.DialogResult == DialogResult.OK)
            {
                _objDBConnection = dlgDatabaseConnection.objUpdatedDBConnection;
                _SQLPasswordNotSavedInDocument = dlgDatabaseConnection.strSQLPasswordNotSavedInDocument;

                // The label and grid are cleared before the reload, so nothing from the old server
                // remains on screen.
                lblDatabaseAndTable.Tag = null;
                lblDatabaseAndTable.Text = "";
                gvTableColumns.Rows.Clear();
                // GetDatabasesAsync is not awaited, so this method returns while the databases are
                // still loading.
                GetDatabasesAsync();
            }
        }

        /// <summary>
        /// Components are disposed only on an explicit dispose, not during finalization, and then
        /// the base Form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
