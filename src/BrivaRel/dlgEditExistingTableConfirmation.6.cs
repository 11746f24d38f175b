/*
 * A dialog for choosing a table on a SQL Server and editing its columns in a grid. The constructor
 * stores the password and creates empty lists. Load works out the connection, using a password
 * saved on the machine or prompting through dlgDatabaseConnection; it then fills the data type
 * list from DatabaseColumnTypes, rearranges the layout and calls GetDatabasesAsync. Edit Server
 * and Cancel compare the grid rows with _columnsOnServer to find unsaved edits and ask before
 * discarding them. Apply and OK both call ApplyChanges(true): Apply stays open and reloads the
 * columns, while OK closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using BrivaRel.GarvaNor;
using QlmLicenseLib;
using BrivaRel.GarvaNor.Mle;
using Microsoft.Office.Interop.Excel;
using BrivaRel.GUI;
using BrivaRel.Mle;
using BrivaRel.Utilities;
using System.Data.SqlClient;
using System.Reflection;
using BrivaRel.Properties;
using System.Drawing;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : System.Windows.Forms.Form
    {
        /// <summary>
        /// Connection in use. Load takes it from the persisted default connection, and it is
        /// replaced only when the connection dialog returns OK.
        /// </summary>
        SSDBConnection _objDBConnection { get; set; }
        /// <summary>
        /// Password kept outside the document. Load may overwrite it with a password saved on the
        /// machine or with the one returned by the connection dialog.
        /// </summary>
        string _SQLPasswordNotSavedInDocument { get; set; }
        List<DatabaseInfo> _lstDatabasesAndTablesOnServer { get; set; }
        /// <summary>
        /// Columns as loaded from the server. Their count is compared with the grid's row count to
        /// decide whether the user has unsaved edits.
        /// </summary>
        List<DatabaseColumnInfo> _columnsOnServer { get; set; }
        public List<ColumnConstraintInfo> _constraintsOnServer { get; set; }
        dlgNewProgressPanel _progressDialog { get; set; }
        private string selectedNode;
        private string selectedParentNode;
        /// <summary>
        /// Set by Apply just before the columns are reloaded, together with the scroll position and
        /// row index below, so the reload can bring back the user's place in the grid.
        /// </summary>
        private bool _restoreColumnSelection;
        private int _lastSelectedRowIndex;
        private int _lastScrollPosition;
        /// <summary>
        /// Set to true at the end of Load, just before the database list is requested.
        /// </summary>
        private bool setDatabasesAndTablesFocus;
        public bool ExistingTableUpdated { get; set; }

        /// <summary>
        /// The password is stored before InitializeComponent. Any exception is logged and a general
        /// warning is shown instead of being rethrown, so the form can still be constructed when a
        /// step fails.
        /// </summary>
        public dlgEditExistingTableConfirmation(string SQLPasswordNotSavedInDocument)
        {
            try
            {
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
                InitializeComponent();

                // The filter strings start empty rather than null.
                _currentDatabaseFilter = string.Empty;
                _currentTableFilter = string.Empty;

                _lstDatabasesAndTablesOnServer = new List<DatabaseInfo>();
                _columnsOnServer = new List<DatabaseColumnInfo>();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Functions_GeneralErrorMsg);
            }
        }

        /// <summary>
        /// Resolves the connection first, then prepares the grid and layout, and only then requests
        /// the databases. Any exception in these steps is logged and reported through the catch
        /// block.
        /// </summary>
        private void dlgEditExistingTableConfirmation_Load(object sender, EventArgs e)
        {
            try
            {
                this.gvTableColumns.DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                chkIdentity.ForeColor = System.Drawing.Color.Black;
                chkDefaultValue.ForeColor = System.Drawing.Color.Black;
                txtDefaultValue.ForeColor = System.Drawing.Color.Black;

                // If no default connection is set, reading its properties below throws, and the
                // catch block reports it.
                _objDBConnection = Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection;

                // Azure AD connections skip both the saved-password lookup and the connection
                // prompt.
                if (!_objDBConnection.AuthenticationTypeIsAzureAD)
                {
                    //Find any passwords that are saved on the machine and skip manual entry.
                    if (_objDBConnection.AuthenticationType == AuthenticationType.SQLServerAuthentication)
                    {
                        // The saved entry must match both the server name and the user name. When
                        // none matches, lastUsed is null and the password is left as passed in.
                        var lastUsed = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(x => x.ServerName == _objDBConnection.SQLServerName && x.UserName == _objDBConnection.SQLUserName);
                        if (lastUsed != null)
                        {
                            if (lastUsed.SavePasswordOnMachine)
                            {
                                string savedPassword = "";
                                // The saved password replaces the current one only when
                                // DoesSavedPasswordExists returns true.
                                bool hasSavedPassword = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(_objDBConnection.SQLServerName, _objDBConnection.SQLUserName, ref savedPassword);
                                if (hasSavedPassword)
                                    _SQLPasswordNotSavedInDocument = savedPassword;
                            }
                        }
                    }

                    //Set up database connection with default database connection.
                    bool passwordMissing = _objDBConnection.AuthenticationType == AuthenticationType.SQLServerAuthentication && _SQLPasswordNotSavedInDocument.Length == 0;
                    // Prompts when the server name is empty, or when SQL authentication has an
                    // empty password. For example, Windows authentication with a server name set
                    // goes straight on without a dialog.
                    if (_objDBConnection.SQLServerName.Length == 0 || passwordMissing)
                    {
                        // When both conditions hold, the tracked action records the missing
                        // password.
                        UsageTracking.TrackAction("EditExistingTable", passwordMissing ? "DialogOpenedPasswordMissing" : "DialogOpenedServerNameBlank");
                        //Password is required for SQL Authentication. Establish a connection
                        dlgDatabaseConnection dlgForm = new dlgDatabaseConnection(_objDBConnection, _SQLPasswordNotSavedInDocument, SSApplicationMode.TableDesignerMode, SSDocumentMode.SQLDocument, false, true, true);

                        Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;
                        // The Excel cursor is reset before and after the modal dialog.
                        DialogResult dlgResult = dlgForm.ShowDialog(this);
                        Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;
                        // The updated connection and password are adopted only on OK. Otherwise
                        // the original values stay in place and loading continues with them.
                        if (dlgForm.DialogResult == DialogResult.OK)
                        {
                            _objDBConnection = dlgForm.objUpdatedDBConnection;
                            _SQLPasswordNotSavedInDocument = dlgForm.strSQLPasswordNotSavedInDocument;
                        }
                        // A form shown with ShowDialog is not disposed when it closes, so it is
                        // disposed here.
                        dlgForm.Dispose();
                    }
                }
                //ColumnDataType
                DataGridViewComboBoxColumn dataTypeCol = (DataGridViewComboBoxColumn)gvTableColumns.Columns["ColumnDataType"];
                // The designer's items are cleared, and then each enum member name is added in
                // declaration order. The grid's combo cells therefore hold these strings.
                dataTypeCol.Items.Clear();
                foreach (string dataType in Enum.GetValues(typeof(DatabaseColumnTypes)).Cast<DatabaseColumnTypes>().Select(x => x.ToString()).ToList())
                {
                    int index = dataTypeCol.Items.Add(dataType);
                }

                lnkAddColumn.Enabled = true;
                lnkDeleteColumn.Enabled = true;

                //Flexible button resizing.
                var arrButtons = new Control[] { btnApply, btnCancel, btnOk };

                // The three dialog buttons are passed to ScaleDialogButtons on Panel2.
                Size newButtonsSize = splitContainer1.Panel2.ScaleDialogButtons(arrButtons);

                //Resize the Table Server GroupBox
                int currentGrpSqlServerHeight = lnkEditServer.Height;
                lnkEditServer.AutoSize = true;
                int linkEditServerDeltaHeight = lnkEditServer.Height - currentGrpSqlServerHeight;

                // The group's right padding reserves the link width plus 8 pixels, so the docked
                // server label ends before the Edit link.
                var padding = lnkEditServer.Width + 8;

                lblSqlServer.Height = lnkEditServer.Height;
                lblSqlServer.Padding = new Padding(4, 4, 4, 4);
                grpSqlServer.Padding = new Padding(0, 15, padding, 5); //padding for the label
                grpSqlServer.Height += linkEditServerDeltaHeight;

                //Rename Link Label
                var widthRenameLink = lnkRenameTable.Size.Width;
                var heightRenameLink = lnkRenameTable.Size.Height;
                lnkRenameTable.AutoSize = true;
                var renameLinkWidthDelta = lnkRenameTable.Size.Width - widthRenameLink;
                var renameLinkHeightDelta = lnkRenameTable.Size.Height - heightRenameLink;
                lnkRenameTable.LocationAddX(-renameLinkWidthDelta);
                
                //Resize the Select Table GroupBox
                var batchHeightDelta = txtTableFilter.Height - 9;
                tvDatabaseAndTables.LocationAddY(batchHeightDelta);
                grpSelectTable.LocationAddY(batchHeightDelta);
                grpSelectTable.Height = splitContainer1.Panel1.Height - grpSelectTable.Location.Y - 8 - btnCancel.Height - 2; //btnCancel.Height: For some reason this fits the dialog box height in different display sizes
                // The tree gives back the offset plus any height the rename link gained, so it
                // stays inside the group.
                tvDatabaseAndTables.Height -= batchHeightDelta + renameLinkHeightDelta; //The extra height provided by renaming.
                lnkRenameTable.LocationSetY(grpSelectTable.Height - 8 - lnkRenameTable.Height);            //padding for the label

                //Resize the Table Name Filters.
                var halfheightDelta = batchHeightDelta / 2;
                txtDatabaseFilter.LocationAddY(halfheightDelta);
                txtTableFilter.LocationAddY(halfheightDelta);
                picShowDBFilter.LocationAddY(halfheightDelta);
                tvDatabaseAndTables.LocationAddY(halfheightDelta);
                tvDatabaseAndTables.Height -= halfheightDelta;

                //Resize the Table Columns Group Box.
                var currentAddColumnsSize = lnkAddColumn.Size.Width;
                var currentDeleteColumnsSize = lnkDeleteColumn.Size.Width;

                lnkAddColumn.AutoSize = true;
                lnkDeleteColumn.AutoSize = true;

                // Computed after AutoSize, so the new link height places both links 8 pixels above
                // the group's bottom.
                var bottomLinks = grpEditTable.Height - 8 - lnkDeleteColumn.Height;
                var linkAddSizeDelta = lnkAddColumn.Size.Width - currentAddColumnsSize;
                var linkDeleteSizeDelta = lnkDeleteColumn.Size.Width - currentDeleteColumnsSize;

                lnkAddColumn.LocationSetY(bottomLinks);
                // The links stay right-aligned with their gap kept. Delete moves left by its own
                // growth, and Add moves left by both growths. For example, growths of 10 and 15
                // move Delete 15 pixels and Add 25 pixels.
                lnkAddColumn.LocationAddX(-(linkAddSizeDelta + linkDeleteSizeDelta));

                lnkDeleteColumn.LocationSetY(bottomLinks);
                lnkDeleteColumn.LocationAddX(-linkDeleteSizeDelta);

                //Resize the Selected Table Group Box.
                lblDatabaseAndTable.Height = lnkEditServer.Height;
                lblDatabaseAndTable.Padding = new Padding(4, 4, 4, 4);
                grpSelectedTable.Padding = new Padding(8, 15, 8, 8);
                grpSelectedTable.Height += linkEditServerDeltaHeight;
                grpSelectedTable.Width = splitContainer1.Panel2.Width - grpSelectedTable.Location.X - 4;
                // The edit group is aligned to the select group's Y and height, so both panes line
                // up. Its width matches the selected-table group.
                grpEditTable.LocationSetY(grpSelectTable.Location.Y);
                grpEditTable.Height = grpSelectTable.Height;
                grpEditTable.Width = grpSelectedTable.Width;

                int original = tbllayoutDefaultValue.Location.Y;
                chkDefaultValue.AutoSize = true;
                gvTableColumns.LocationSetY(txtDatabaseFilter.Location.Y);
                tbllayoutDefaultValue.AutoSize = true;
                chkIdentity.Height = tbllayoutDefaultValue.Height;
                chkIdentity.Margin = chkDefaultValue.Margin; //We want these controls to be same distance from the tbllayoutDefaultValue
                tbllayoutIdentity.Height = tbllayoutDefaultValue.Height;
                // Stacked from the bottom up: the validation list is placed from the Add link, the
                // identity row above the list, and the default-value row above that. Each
                // placement reads the previous one's location, so this order must be kept.
                lboValidationErrors.LocationSetY((lnkAddColumn.Location.Y - tbllayoutDefaultValue.Height) + 3); //Adjust for visual appearance
                tbllayoutIdentity.LocationSetY(lboValidationErrors.Location.Y - tbllayoutDefaultValue.Height);
                tbllayoutDefaultValue.LocationSetY(tbllayoutIdentity.Location.Y - tbllayoutDefaultValue.Size.Height - 3); //Adjust for visual appearance
                // The grid fills the space down to 5 pixels above the default-value row.
                gvTableColumns.Height = tbllayoutDefaultValue.Location.Y - gvTableColumns.Location.Y - 5;

                // DPI scaling settings are reapplied after the manual layout.
                AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
                AutoScaleMode = AutoScaleMode.Dpi;

                // The first image in imlstFilterButtonImage becomes the filter icon, and its
                // tooltip is set.
                picShowDBFilter.Image = imlstFilterButtonImage.Images[0];
                tooltipFilterButton.SetToolTip(picShowDBFilter, "Click to show table name filter.");
                setDatabasesAndTablesFocus = true;

                // The call is not awaited, so Load returns without waiting for it.
                GetDatabasesAsync();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Functions_GeneralErrorMsg);
            }
        }

        #region Properties

        /// <summary>
        /// Filter state. The current filter strings are initialised to empty in the constructor.
        /// </summary>
        private bool _isDatabaseFilterActive { get; set; }
        private string _currentDatabaseFilter { get; set; }
        private bool _isTableFilterActive { get; set; }
        private string _currentTableFilter { get; set; }

        #endregion

        /// <summary>
        /// Asks before discarding edits, then calls CreateNewConnection. A count mismatch counts as
        /// a change only when the grid has rows. For example, 5 server columns and an empty grid
        /// give no prompt.
        /// </summary>
        private void lnkEditServer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                bool userChangedColumns = false;

                if ((_columnsOnServer.Count != gvTableColumns.Rows.Count) && gvTableColumns.Rows.Count != 0)
                {
                    userChangedColumns = true;
                }
                else
                {
                    foreach (DataGridViewRow row in gvTableColumns.Rows)
                    {
                        // A row without a Tag has no server column to compare with, so it counts
                        // as a change.
                        if (row.Tag == null)
                        {
                            userChangedColumns = true;
                            break;
                        }

                        DatabaseColumnInfo column = (DatabaseColumnInfo)row.Tag;

                        // Each tagged row is rebuilt from its grid cells and compared with the
                        // column stored in its Tag. The first difference stops the scan.
                        bool columnFound = TableEditorManager.IsDatabaseColumnInfoEqual(GetDatabaseColumnInfoFromGrid(row), column);

                        if (!columnFound)
                        {
                            userChangedColumns = true;
                            break;
                        }
                    }
                }

                if (userChangedColumns)
                {
                    string msg = @"Are you sure you want to switch database connections and lose your changes?";
                    // If the user answers Cancel, nothing changes and the current connection
                    // stays.
                    if (MessageBox.Show(this, msg, "Edit an Existing Table", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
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
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.dlgEditExistingTableConfirmation_UnableToSelectDatabaseTable);
            }
        }

        /// <summary>
        /// Apply keeps the dialog open. After a successful apply it records the scroll position and
        /// current row, then reloads the table's columns.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                bool applied = ApplyChanges(true);

                if (applied)
                {
                    //Refresh grid.
                    _lastScrollPosition = this.gvTableColumns.FirstDisplayedScrollingRowIndex;
                    _lastSelectedRowIndex = this.gvTableColumns.CurrentRow.Index;
                    _restoreColumnSelection = true;

                    // The database name comes from the label's Tag. A leading "database." is
                    // removed from the label text before it is matched against TableInfo.Name. For
                    // example, Tag "Sales" and text "Sales.dbo.Orders" give "dbo.Orders".
                    string databaseName = lblDatabaseAndTable.Tag.ToString();
                    DatabaseInfo table = _lstDatabasesAndTablesOnServer.FirstOrDefault(x => x.Name == databaseName);
                    string schemaAndName = lblDatabaseAndTable.Text.StartsWith(databaseName + ".") ? lblDatabaseAndTable.Text.Substring(databaseName.Length + 1) : lblDatabaseAndTable.Text;
                    TableInfo extable = table.Tables.FirstOrDefault(x => x.Name == schemaAndName);
                    GetColumnsAsync(databaseName, extable.Schema, extable.Name);
                }

                // DialogResult is reset whether or not the apply succeeded, so the form never
                // closes from Apply.
                DialogResult = DialogResult.None;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.dlgEditExistingTable_ChangesCouldNotBeApplied);
            }
        }

        /// <summary>
        /// Uses the same unsaved-change check as the Edit link, then confirms before closing.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                bool userChangedColumns = false;

                if ((_columnsOnServer.Count != gvTableColumns.Rows.Count) && gvTableColumns.Rows.Count != 0)
                {
                    userChangedColumns = true;
                }
                else
                {
                    foreach (DataGridViewRow row in gvTableColumns.Rows)
                    {
                        if (row.Tag == null)
                        {
                            userChangedColumns = true;
                            break;
                        }

                        DatabaseColumnInfo column = (DatabaseColumnInfo)row.Tag;

                        bool columnFound = TableEditorManager.IsDatabaseColumnInfoEqual(GetDatabaseColumnInfoFromGrid(row), column);

                        if (!columnFound)
                        {
                            userChangedColumns = true;
                            break;
                        }
                    }
                }


                if (userChangedColumns)
                {
                    string msg = @"Are you sure you want to cancel and lose your changes?";
                    if (MessageBox.Show(this, msg, "Edit an Existing Table", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                        DialogResult = DialogResult.Cancel;
                        this.Close();
                    }
                    else
                    {
                        // The designer gives btnCancel DialogResult.Cancel, which WinForms assigns
                        // to the form before Click runs. Resetting it to None keeps the form open
                        // when the user declines.
                        this.DialogResult = DialogResult.None;
                    }
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Btn_Cancel_ErrorTxt);
            }
        }

        /// <summary>
        /// Closes with OK only if ApplyChanges(true) succeeds.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                bool applied = ApplyChanges(true);


                if (applied)
                {
                    DialogResult = DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // The designer gives btnOk DialogResult.OK, so it is reset to None here to
                    // keep the form open after a failed apply.
                    this.DialogResult = DialogResult.None;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Functions_GeneralErrorMsg);
            }
        }
    }
}
