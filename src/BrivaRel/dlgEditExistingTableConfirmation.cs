/*
 * A Windows Forms dialog inside an Excel add-in that lets the user pick a database table on a SQL
 * Server and edit its column definitions in a grid. Load resolves the connection's credentials,
 * either from a password saved on the machine or by prompting through dlgDatabaseConnection. It
 * then fills the data type combo column from an enum, lays out the controls and calls
 * RetrieveDatabasesAndTables. Each grid row loaded from the server keeps its DatabaseColumnInfo in
 * row.Tag, and the Edit Server link and Cancel compare rows against it to detect unsaved edits.
 * Apply and OK both go through ApplyChanges and differ only in whether the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Utilities;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        private string selectedNode;
        private string selectedParentNode;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grpEditTable;
        private System.Windows.Forms.Label lblDatabaseAndTable;
        private System.Windows.Forms.ImageList imlstDBIcons;
        private System.Windows.Forms.ImageList imlstFilterButtonImage;
        private System.Windows.Forms.ToolTip tooltipFilterButton;
        private System.Windows.Forms.LinkLabel lnkDeleteColumn;
        private System.Windows.Forms.LinkLabel lnkAddColumn;
        private System.Windows.Forms.DataGridView gvTableColumns;
        private System.Windows.Forms.PictureBox picShowDBFilter;
        private System.Windows.Forms.GroupBox grpSelectTable;
        private System.Windows.Forms.LinkLabel lnkEditServer;
        private System.Windows.Forms.TreeView tvDatabaseAndTables;
        private System.Windows.Forms.TextBox txtTableFilter;
        private System.Windows.Forms.TextBox txtDatabaseFilter;
        private System.Windows.Forms.GroupBox grpSqlServer;
        private System.Windows.Forms.Label lblSqlServer;
        private System.Windows.Forms.GroupBox grpSelectedTable;
        private System.Windows.Forms.LinkLabel lnkRenameTable;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.CheckBox chkDefaultValue;
        private System.Windows.Forms.TextBox txtDefaultValue;
        private System.Windows.Forms.ListBox lboValidationErrors;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnDataType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Length;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsPrimaryKey;
        private System.Windows.Forms.DataGridViewCheckBoxColumn AllowNull;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsIdentity;
        private System.Windows.Forms.DataGridViewCheckBoxColumn HasDefaultValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn DefaultValue;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tbllayoutDefaultValue;
        private System.Windows.Forms.TableLayoutPanel tbllayoutIdentity;
        private System.Windows.Forms.CheckBox chkIdentity;

        public dlgEditExistingTableConfirmation(string SQLPasswordNotSavedInDocument)
        {
            try
            {
                // Stored first so that Load can fall back on it; Load may replace it with a
                // machine-saved password or one entered in the prompt.
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
                InitializeComponent();
                // Filters start empty and the lists start empty rather than null, so the change
                // checks in lnkEditServer_LinkClicked and btnCancel_Click can read
                // _columnsOnServer.Count before any table is loaded.
                _currentDatabaseFilter = "";
                _currentTableFilter = "";
                _lstDatabasesAndTablesOnServer = new List<BrivaRel.GarvaNor.DatabaseInfo>();
                _columnsOnServer = new List<BrivaRel.GarvaNor.DatabaseColumnInfo>();
            }
            catch (Exception ex)
            {
                // A failure here is logged and shown as a warning, but the form is still
                // constructed and can still be shown.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Strings._62a90f964fa325b3fd35ec0ef0032fe521b140518eb64749ad9e7efd1dba31c2);
            }
        }

        /// <summary>
        /// Existing table has been updated
        /// </summary>
        public bool ExistingTableUpdated { get; set; }

        /// <summary>
        /// Server's details
        /// </summary>
        private GarvaNor.SSDBConnection _objDBConnection { get; set; }

        /// <summary>
        /// Password of the current server
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// List of databases and tables
        /// </summary>
        private List<GarvaNor.DatabaseInfo> _lstDatabasesAndTablesOnServer { get; set; }

        /// <summary>
        /// List of columns of the current table
        /// </summary>
        private List<GarvaNor.DatabaseColumnInfo> _columnsOnServer { get; set; }

        /// <summary>
        /// List of column constraints on the server
        /// </summary>
        public List<GarvaNor.ColumnConstraintInfo> _constraintsOnServer { get; set; }

        /// <summary>
        /// Progress dialog
        /// </summary>
        private GUI.dlgNewProgressPanel _progressDialog { get; set; }

        /// <summary>
        /// True for temporary filtered result set with database filter
        /// </summary>
        private bool _isDatabaseFilterActive { get; set; }

        /// <summary>
        /// Temporay Filter for displayed Database list
        /// </summary>
        private string _currentDatabaseFilter { get; set; }

        /// <summary>
        /// True for temporary filtered result set with table filter
        /// </summary>
        private bool _isTableFilterActive { get; set; }

        /// <summary>
        /// Temporay Filter for displayed Database and Schema list
        /// </summary>
        private string _currentTableFilter { get; set; }

        /// <summary>
        /// Set by btnApply_Click together with _lastSelectedRowIndex and _lastScrollPosition, just
        /// before the edited table is reloaded.
        /// </summary>
        private bool _restoreColumnSelection;

        /// <summary>
        /// Index of the grid's current row when Apply succeeded.
        /// </summary>
        private int _lastSelectedRowIndex;

        /// <summary>
        /// First displayed scrolling row index of the grid when Apply succeeded.
        /// </summary>
        private int _lastScrollPosition;

        private bool setDatabasesAndTablesFocus;

        /// <summary>
        /// Load event of the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dlgEditExistingTableConfirmation_Load(object sender, EventArgs e)
        {
            // Any exception in the credential, layout or retrieval steps below ends loading at
            // that point, logs the error and shows a warning, while the dialog itself stays open.
            try
            {
                //Make default DataGridView Font black color.
                gvTableColumns.DefaultCellStyle.ForeColor = Color.Black;
                //Make additional column options Font black color
                chkIdentity.ForeColor = Color.Black;
                chkDefaultValue.ForeColor = Color.Black;
                txtDefaultValue.ForeColor = Color.Black;

                //Prompt for password for Sql Server Authentication.
                _objDBConnection = Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection;
                // Azure AD connections skip both the saved-password lookup and the password
                // prompt.
                if (!_objDBConnection.AuthenticationTypeIsAzureAD)
                {
                    //Get password saved on machine for Sql Server Authentication.
                    if (_objDBConnection.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.SQLServer)
                    {
                        // A saved entry must match the connection on both server name and user
                        // name.
                        GarvaNor.SSUsedServers objUsedServer = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(s =>
                        s.SQLServerName == _objDBConnection.SQLServerName && s.SQLUserName == _objDBConnection.SQLUserName);
                        if (objUsedServer != null)
                        {
                            if (objUsedServer.SavePasswordOnMachine)
                            {
                                string strSQlPasswordSavedOnMachine = string.Empty;
                                // The password arrives through the ref argument and replaces the
                                // constructor's value only when it exists.
                                bool doesPasswordExists = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(_objDBConnection.SQLServerName, _objDBConnection.SQLUserName, ref strSQlPasswordSavedOnMachine);
                                if (doesPasswordExists)
                                {
                                    _SQLPasswordNotSavedInDocument = strSQlPasswordSavedOnMachine;
                                }
                            }
                        }
                    }

                    // Only SQL Server authentication needs a password, so an empty password with
                    // another authentication type does not trigger the prompt.
                    bool isPasswordNullOrEmpty = _objDBConnection.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.SQLServer && _SQLPasswordNotSavedInDocument.Length == 0;
                    //Prompt User if password isn't found.
                    if (_objDBConnection.SQLServerName.Length == 0 || isPasswordNullOrEmpty)
                    {
                        // The second value records which reason caused the prompt: one value for a
                        // missing password and another for a missing server name.
                        UsageTracking.TrackAction(Strings._3ce35669f1de58c54b7b151eefd87eb4a9d74b606387b54a06dc3b2403e17a8a, isPasswordNullOrEmpty ? Strings._4d3d24fa11eeeef33aaa5c11c28cbdc9f60d97087452a7bc88f0490d0214d8e5 : Strings._f239230b779d02a20023e68df49bf70e4be5fe6abb95cbc0de9c32e103dbf04b);
                        dlgDatabaseConnection objSQLServerPassword = new dlgDatabaseConnection(_objDBConnection, _SQLPasswordNotSavedInDocument, GarvaNor.SSApplicationMode.EditExistingTable, GarvaNor.SSDocumentMode.TemplateDocument, false, false, false);
                        // Excel shows a wait cursor while the modal connection dialog is open and
                        // is reset as soon as it returns.
                        Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;
                        DialogResult dlgDBConnectionResult = objSQLServerPassword.ShowDialog(this);
                        Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;

                        // Only OK takes over the updated connection and password. On Cancel the
                        // old values are kept, and loading still goes on to retrieve databases
                        // with them.
                        if (dlgDBConnectionResult == DialogResult.OK)
                        {
                            _objDBConnection = objSQLServerPassword.objUpdatedDBConnection;
                            _SQLPasswordNotSavedInDocument = objSQLServerPassword.strSQLPasswordNotSavedInDocument;
                        }
                        // Disposed whatever the dialog result, after its values have been copied
                        // out.
                        objSQLServerPassword.Dispose();
                    }
                }

                // This local shadows the designer field of the same name; the column is looked up
                // in the grid by the field's Name.
                DataGridViewComboBoxColumn ColumnDataType = (DataGridViewComboBoxColumn)gvTableColumns.Columns[this.ColumnDataType.Name];
                ColumnDataType.Items.Clear();
                // Each member of DatabaseColumnTypes becomes one combo item, using its name, in
                // enum declaration order.
                foreach (var columnDataType in ((GarvaNor.DatabaseColumnTypes[])Enum.GetValues(typeof(GarvaNor.DatabaseColumnTypes))).Cast<GarvaNor.DatabaseColumnTypes>().Select(x => x.ToString()).ToList())
                {
                    int sel = ColumnDataType.Items.Add(columnDataType);
                }
                lnkAddColumn.Enabled = true;
                lnkDeleteColumn.Enabled = true;

                Size set_size = Utilities.ScalingUtilities.ScaleDialogButtons(splitContainer1.Panel2, btnApply, btnCancel, btnOk);

                // Measured before AutoSize is switched on so the difference is the growth caused
                // by auto sizing. For example, a height of 17 that becomes 20 gives a delta of 3,
                // which is then added to the server group box.
                int originalEditServerHeight = lnkEditServer.Height;
                lnkEditServer.AutoSize = true;
                int deltaEditServerHeight = lnkEditServer.Height - originalEditServerHeight;
                lblSqlServer.Height = lnkEditServer.Height;
                lblSqlServer.Padding = new Padding(10, 8, 5, 0);
                // Right padding reserves the link's auto sized width plus 25 pixels so the server
                // caption does not run under the link.
                grpSqlServer.Padding = new Padding(15, 0, 25 + lnkEditServer.Width, 10);
                grpSqlServer.Height += deltaEditServerHeight;

                Size originalRenameTableSize = lnkRenameTable.Size;
                lnkRenameTable.AutoSize = true;
                int deltaRenameTableWidth = lnkRenameTable.Size.Width - originalRenameTableSize.Width;
                int deltaRenameTableHeight = lnkRenameTable.Size.Height - originalRenameTableSize.Height;
                // Moving left by the width growth keeps the link's right edge where it was; for
                // example, a width of 80 that becomes 92 moves the link 12 pixels left.
                lnkRenameTable.LocationAddX(-deltaRenameTableWidth);

                //Adjust spacing of databases filter box to match y-location of server caption
                int databaseFilterSpacing = txtTableFilter.Height - 1;
                tvDatabaseAndTables.LocationAddY(databaseFilterSpacing);
                grpSelectTable.LocationAddY(databaseFilterSpacing);
                // Fills Panel1 below the group's top, leaving two 8 pixel gaps and the Cancel
                // button's height. For example, a panel of 500 with the group at 60 and a button
                // of 23 gives 500 - 60 - 8 - 23 - 8 = 401.
                grpSelectTable.Height = splitContainer1.Panel1.Height - grpSelectTable.Location.Y - 8 - btnCancel.Height - 8;
                tvDatabaseAndTables.Height -= (databaseFilterSpacing + deltaRenameTableHeight);
                // Places the rename link at the bottom edge of the resized group, 1 pixel above
                // it.
                lnkRenameTable.LocationSetY(grpSelectTable.Height - 1 - lnkRenameTable.Height);

                //Adjust TableAndFilter controls to match Databases and Tables caption
                int controlAlignment = databaseFilterSpacing / 2;
                txtDatabaseFilter.LocationAddY(controlAlignment);
                txtTableFilter.LocationAddY(controlAlignment);
                picShowDBFilter.LocationAddY(controlAlignment);
                tvDatabaseAndTables.LocationAddY(controlAlignment);
                tvDatabaseAndTables.Height -= controlAlignment;

                //Adjust Add and Delete Column controls to match Edited Template button location
                Size originalAddColumnSize = lnkAddColumn.Size;
                Size originalDeleteColumnSize = lnkDeleteColumn.Size;
                lnkAddColumn.AutoSize = true;
                lnkDeleteColumn.AutoSize = true;
                // Both links sit 8 pixels above the bottom of the edit group; the delete link's
                // auto sized height is used for both.
                int lnkBottomAlignment = grpEditTable.Height - 8 - lnkDeleteColumn.Height;
                int addColumnLinkDifference = lnkAddColumn.Size.Width - originalAddColumnSize.Width;
                int deleteColumnLinkDifference = lnkDeleteColumn.Size.Width - originalDeleteColumnSize.Width;
                lnkAddColumn.LocationSetY(lnkBottomAlignment);
                // The add link moves left by both links' growth so it stays to the left of the
                // delete link, which moves only by its own growth.
                lnkAddColumn.LocationAddX(-(addColumnLinkDifference + deleteColumnLinkDifference));
                lnkDeleteColumn.LocationSetY(lnkBottomAlignment);
                lnkDeleteColumn.LocationAddX(-deleteColumnLinkDifference);

                //Adjust Database and Table Caption/Server to match Edit Template
                lblDatabaseAndTable.Height = lnkEditServer.Height;
                lblDatabaseAndTable.Padding = new Padding(15, 8, 5, 0);
                grpSelectedTable.Padding = new Padding(25, 15, 70, 30);
                grpSelectedTable.Height += deltaEditServerHeight;
                // Stretches the selected table group to the right edge of Panel2, leaving an 8
                // pixel margin.
                grpSelectedTable.Width = splitContainer1.Panel2.Width - grpSelectedTable.Location.X - 8;

                //Adjust Editor items to match Edit Template
                grpEditTable.LocationSetY(grpSelectTable.Location.Y);
                grpEditTable.Height = grpSelectTable.Height;
                grpEditTable.Width = grpSelectedTable.Width;
                int newColLocY = tbllayoutDefaultValue.Location.Y;
                chkDefaultValue.AutoSize = true;
                gvTableColumns.LocationSetY(txtDatabaseFilter.Location.Y);
                tbllayoutDefaultValue.AutoSize = true;
                chkIdentity.Height = tbllayoutDefaultValue.Height;
                chkIdentity.Margin = chkDefaultValue.Margin;
                tbllayoutIdentity.Height = tbllayoutDefaultValue.Height;
                // The bottom rows are stacked upward from the add column link: first the
                // validation list, then the identity row, then the default value row.
                lboValidationErrors.LocationSetY(lnkAddColumn.Location.Y - tbllayoutDefaultValue.Height + chkDefaultValue.Margin.Bottom);
                tbllayoutIdentity.LocationSetY(lboValidationErrors.Location.Y - tbllayoutDefaultValue.Height);
                tbllayoutDefaultValue.LocationSetY(tbllayoutIdentity.Location.Y - tbllayoutDefaultValue.Size.Height - chkIdentity.Margin.Bottom);
                // The grid fills the space between its top and the default value row, with an 8
                // pixel gap.
                gvTableColumns.Height = tbllayoutDefaultValue.Location.Y - gvTableColumns.Location.Y - 8;

                //Recalculate AutoSize (the mode first: a runtime that scales as soon as the dimensions are set would
                //otherwise scale the dialog by the font's size against 96)
                this.AutoScaleMode = AutoScaleMode.Dpi;
                this.AutoScaleDimensions = new SizeF(96F, 96F);

                //Initialize filter button images
                picShowDBFilter.Image = imlstFilterButtonImage.Images[0];
                tooltipFilterButton.SetToolTip(picShowDBFilter, Strings._c9fdbf8c1942e7407fe01cd4b49787ec125d0ff754c78cd230a6bb06bd6f30e2);

                //Grab list of databases and tables
                setDatabasesAndTablesFocus = true;
                RetrieveDatabasesAndTables();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Strings._62a90f964fa325b3fd35ec0ef0032fe521b140518eb64749ad9e7efd1dba31c2);
            }
        }

        /// <summary>
        /// Show Sql Connection form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkEditServer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Counts as changed when the grid and the loaded server columns differ in count, a
                // row has no Tag, or a row's values differ from its Tag.
                bool doesEditedTableHaveChanges = false;

                //Check if there are any changes to the current table
                if (_columnsOnServer.Count != gvTableColumns.Rows.Count)
                {
                    if (gvTableColumns.Rows.Count != 0)
                    {
                        doesEditedTableHaveChanges = true;
                    }
                }
                if (!doesEditedTableHaveChanges)
                {
                    //Check if any grid column has changed
                    foreach (DataGridViewRow row in gvTableColumns.Rows)
                    {
                        // A row without a Tag did not come from the server, so it is an added
                        // column.
                        if (row.Tag == null)
                        {
                            doesEditedTableHaveChanges = true;
                            break;
                        }

                        GarvaNor.DatabaseColumnInfo dbColumn = (GarvaNor.DatabaseColumnInfo)row.Tag;
                        // The row's current cell values are rebuilt into a DatabaseColumnInfo and
                        // compared with the column stored when the table was loaded.
                        if (!TableEditorManager.IsDatabaseColumnInfoEqual(GetDatabaseColumnInfoFromGrid(row), dbColumn))
                        {
                            doesEditedTableHaveChanges = true;
                            break;
                        }
                    }
                }

                if (doesEditedTableHaveChanges)
                {
                    string strApplyChanges = Strings._fc13d59f7d82f55fa552c02c241ac9e1ac202232f69585cea27a68305256a290;
                    // With unsaved edits, the connection dialog opens only if the user confirms
                    // with OK; on Cancel nothing happens and the edits stay in the grid.
                    if (MessageBox.Show(this, strApplyChanges, Strings._c0322b958c94e6c2e86050e16d549b400f670a22c96e84a9922b5b29b59162bb, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                    {
                        CreateNewConnection();
                    }
                }
                else
                {
                    CreateNewConnection();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Strings._b24a763c5e86212fb7f8e3406aa6e3b78b7f8b23b4719e19a55e677a284a02db);
            }
        }

        /// <summary>
        /// Apply the edits to the server.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // Called with true here and false from btnOk_Click; the reload below runs only
                // when ApplyChanges reports success.
                if (ApplyChanges(true))
                {
                    //Reload edited table and restore moved column selection if requested
                    _lastScrollPosition = gvTableColumns.FirstDisplayedScrollingRowIndex;
                    _lastSelectedRowIndex = gvTableColumns.CurrentRow.Index;
                    _restoreColumnSelection = true;

                    // The label's Tag holds the database name, while its Text may carry that name
                    // as a prefix.
                    String selectedDatabaseName = lblDatabaseAndTable.Tag.ToString();
                    GarvaNor.DatabaseInfo objSelectedDatabase = _lstDatabasesAndTablesOnServer.FirstOrDefault(x => x.Name == selectedDatabaseName);
                    //displays SchemaName.TableName
                    string strSelectedDatabaseAndTable = lblDatabaseAndTable.Text.StartsWith(selectedDatabaseName + ".") ? lblDatabaseAndTable.Text.Substring(selectedDatabaseName.Length + 1) : lblDatabaseAndTable.Text;
                    // The table is matched on its combined schema and name, and its separate
                    // Schema and Name are passed to RetrieveTableColumns.
                    GarvaNor.TableInfo objSelectedTable = objSelectedDatabase.Tables.FirstOrDefault(x => x.SchemaAndName == strSelectedDatabaseAndTable);
                    RetrieveTableColumns(selectedDatabaseName, objSelectedTable.Schema, objSelectedTable.Name);
                }
                // Setting None keeps the dialog open after Apply, whether or not the changes were
                // applied.
                DialogResult = System.Windows.Forms.DialogResult.None;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Strings._2c94e5e76956b33be47ec813f59f79646d2b7e5b2ba5b10dfeb45c0c134b2c16);
            }
        }

        /// <summary>
        /// Close edit existing table, asking before discarding unsaved changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Same change test as in lnkEditServer_LinkClicked: a count difference with a
                // non-empty grid, a row without a Tag, or a row whose values differ from its Tag.
                bool doesEditedTableHaveChanges = false;

                //Check if there are any changes to the current table
                if (_columnsOnServer.Count != gvTableColumns.Rows.Count)
                {
                    if (gvTableColumns.Rows.Count != 0)
                    {
                        doesEditedTableHaveChanges = true;
                    }
                }
                if (!doesEditedTableHaveChanges)
                {
                    //Check if any grid column has changed
                    foreach (DataGridViewRow row in gvTableColumns.Rows)
                    {
                        if (row.Tag == null)
                        {
                            doesEditedTableHaveChanges = true;
                            break;
                        }

                        GarvaNor.DatabaseColumnInfo dbColumn = (GarvaNor.DatabaseColumnInfo)row.Tag;
                        if (!TableEditorManager.IsDatabaseColumnInfoEqual(GetDatabaseColumnInfoFromGrid(row), dbColumn))
                        {
                            doesEditedTableHaveChanges = true;
                            break;
                        }
                    }
                }

                //Ask before discarding unsaved changes
                if (doesEditedTableHaveChanges)
                {
                    // Closing with unsaved edits needs the user's confirmation.
                    string strDiscardChanges = Strings._92d5a8edaf34d47322edc46392b392a76e1b6862ad580557ba595d21126b19e5;
                    if (MessageBox.Show(this, strDiscardChanges, Strings._c0322b958c94e6c2e86050e16d549b400f670a22c96e84a9922b5b29b59162bb, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                    {
                        // Confirmed: the dialog closes with Cancel and the grid edits are
                        // discarded without being applied.
                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                        Close();
                    }
                    else
                    {
                        // Declined: None keeps the dialog open with the edits intact.
                        DialogResult = System.Windows.Forms.DialogResult.None;
                    }
                }
                else
                {
                    // Nothing to lose, so the dialog closes at once with Cancel.
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    Close();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Strings._fda5845f73ed06ce1fc08177e65229f80b98f9e81c81c530a3061a59bdc88e06);
            }
        }

        /// <summary>
        /// Close edit existing table with changes applied
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                //Apply changes without stting DialogResult until close.
                if (ApplyChanges(false))
                {
                    // The dialog closes with OK only after ApplyChanges reports success.
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    Close();
                }
                else
                {
                    // When ApplyChanges fails, None keeps the dialog open so the edits can be
                    // corrected.
                    DialogResult = System.Windows.Forms.DialogResult.None;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves DialogResult as it was, so the dialog's state depends on how
                // far the steps above got.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Strings._2c94e5e76956b33be47ec813f59f79646d2b7e5b2ba5b10dfeb45c0c134b2c16);
            }
        }
    }
}
