/*
 * Hosts the Database tab's controls and keeps the current connection and SQL password, which every
 * metadata lookup here passes to Metadata. InitDatabaseTab stores them from the document settings
 * and then calls RefreshDatabaseTab. That call fills the database list and restores the earlier
 * database and table when the server still has them. Choices the user makes become events for the
 * host: table picked, show-all toggled, server changed and refresh clicked. Changes made by code
 * are kept quiet through _bUpdatedFromCode, which must be set around every programmatic change to
 * the lists and reset afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// The designer pane's Database tab: the server connection (changed through dlgDatabaseConnection),
    /// the database and the table or view the sheet is bound to, and the preview row count.
    /// </summary>
    public class DatabaseTabContent : UserControl
    {
        #region EventStuff

        public delegate void OnTableSelectionChangedEventHandler(object sender, OnTableSelectionChangedHandlerEventArgs e);

        /// <summary>
        /// Listeners get the database from the combo box, and the schema, name and type from the
        /// picked TableInfo.
        /// </summary>
        public class OnTableSelectionChangedHandlerEventArgs : EventArgs
        {
            public string DatabaseName { get; set; }
            public string SchemaName { get; set; }
            public string TableName { get; set; }
            public TableType TableType { get; set; }
        }

        /// <summary>
        /// The handler takes the preview-rows args. Its bShowAllRows is copied from
        /// PreviewRows.ShowAllRows when that control reports a change.
        /// </summary>
        public delegate void OnShowAllChangedEventHandler(object sender, OnPreviewRowsChangedEventHandlerEventArgs e);

        public class OnPreviewRowsChangedEventHandlerEventArgs : EventArgs
        {
            public bool bShowAllRows { get; set; }
        }

        public delegate void OnServerConnectionChangedEventHandler(object sender, OnServerConnectionChangedEventArgs e);

        /// <summary>
        /// Carries the new connection and the password kept outside the document.
        /// ChangeServerConnection always sets bUpdateConfigPanel to true.
        /// </summary>
        public class OnServerConnectionChangedEventArgs : EventArgs
        {
            public SSDBConnection objDBConnection { get; set; }
            public string SQLPasswordNotSavedInDocument { get; set; }
            public bool bUpdateConfigPanel { get; set; }
        }

        /// <summary>
        /// Takes no event args. The tab does no reloading of its own on Refresh; it only tells the
        /// host.
        /// </summary>
        public delegate void OnRefreshClickedEventHandler(object sender);

        /// <summary>
        /// Fired when the user picks another table or view
        /// </summary>
        public event OnTableSelectionChangedEventHandler OnTableSelectionChanged;

        /// <summary>
        /// Fired when the user checks or unchecks "show all rows"
        /// </summary>
        public event OnShowAllChangedEventHandler OnShowAllRowsChanged;

        /// <summary>
        /// Fired when the user has changed the server connection
        /// </summary>
        public event OnServerConnectionChangedEventHandler OnServerConnectionChanged;

        /// <summary>
        /// Fired when the user clicks Refresh
        /// </summary>
        public event OnRefreshClickedEventHandler OnRefreshClicked;

        #endregion

        #region Controls

        private TableLayoutPanel tblLayoutDatabase;
        private Label lblServer;
        private LinkLabel lnkChangeServer;
        private Label lblDatabase;
        private ComboBox comboDatabase;
        private Label lblTable;
        private ListBox lstTables;
        private Button btnRefresh;
        private PreviewRows ucPreviewRows;

        #endregion

        #region Properties

        /// <summary>
        /// Set by InitDatabaseTab and ChangeServerConnection. RefreshDatabaseTab reads
        /// SQLServerName from it first, so calling that before a connection is set throws inside
        /// its try and shows the general error.
        /// </summary>
        private SSDBConnection _objDBConnection { get; set; }
        /// <summary>
        /// Handed to Metadata together with the connection on every lookup, and passed back to the
        /// host in OnServerConnectionChanged.
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// While true, selection changes come from code and raise no events
        /// </summary>
        private bool _bUpdatedFromCode { get; set; }

        /// <summary>
        /// The database picked in the list, or null when none is
        /// </summary>
        public string SelectedDatabase => comboDatabase.SelectedItem as string;

        #endregion

        #region Constructor

        public DatabaseTabContent()
        {
            _bUpdatedFromCode = false;
            InitializeComponent();
        }

        /// <summary>
        /// Lays out one column of eight rows. Only row 5, which holds lstTables, is sized by
        /// percentage, so the table list takes all spare height while the other rows size to their
        /// content.
        /// </summary>
        private void InitializeComponent()
        {
            this.tblLayoutDatabase = new TableLayoutPanel();
            this.lblServer = new Label();
            this.lnkChangeServer = new LinkLabel();
            this.lblDatabase = new Label();
            this.comboDatabase = new ComboBox();
            this.lblTable = new Label();
            this.lstTables = new ListBox();
            this.btnRefresh = new Button();
            this.ucPreviewRows = new PreviewRows();
            this.tblLayoutDatabase.SuspendLayout();
            this.SuspendLayout();

            this.tblLayoutDatabase.ColumnCount = 1;
            this.tblLayoutDatabase.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblLayoutDatabase.Dock = DockStyle.Fill;
            this.tblLayoutDatabase.Name = "tblLayoutDatabase";
            this.tblLayoutDatabase.RowCount = 8;
            for (int i = 0; i < 8; i++)
            {
                this.tblLayoutDatabase.RowStyles.Add(i == 5 ? new RowStyle(SizeType.Percent, 100F) : new RowStyle(SizeType.AutoSize));
            }
            this.tblLayoutDatabase.Controls.Add(this.lblServer, 0, 0);
            this.tblLayoutDatabase.Controls.Add(this.lnkChangeServer, 0, 1);
            this.tblLayoutDatabase.Controls.Add(this.lblDatabase, 0, 2);
            this.tblLayoutDatabase.Controls.Add(this.comboDatabase, 0, 3);
            this.tblLayoutDatabase.Controls.Add(this.lblTable, 0, 4);
            this.tblLayoutDatabase.Controls.Add(this.lstTables, 0, 5);
            this.tblLayoutDatabase.Controls.Add(this.btnRefresh, 0, 6);
            this.tblLayoutDatabase.Controls.Add(this.ucPreviewRows, 0, 7);

            this.lblServer.AutoSize = true;
            this.lblServer.Name = "lblServer";
            this.lblServer.Text = "Server:";

            this.lnkChangeServer.AutoSize = true;
            this.lnkChangeServer.Name = "lnkChangeServer";
            this.lnkChangeServer.Text = "Change server connection...";
            this.lnkChangeServer.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkChangeServer_LinkClicked);

            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Text = "Database:";

            this.comboDatabase.Dock = DockStyle.Fill;
            this.comboDatabase.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboDatabase.Name = "comboDatabase";
            this.comboDatabase.SelectedIndexChanged += new EventHandler(this.comboDatabase_SelectedIndexChanged);

            this.lblTable.AutoSize = true;
            this.lblTable.Name = "lblTable";
            this.lblTable.Text = "Table or view:";

            this.lstTables.Dock = DockStyle.Fill;
            this.lstTables.IntegralHeight = false;
            this.lstTables.Name = "lstTables";
            this.lstTables.SelectedIndexChanged += new EventHandler(this.lstTables_SelectedIndexChanged);

            this.btnRefresh.AutoSize = true;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);

            this.ucPreviewRows.Dock = DockStyle.Fill;
            this.ucPreviewRows.Name = "ucPreviewRows";
            this.ucPreviewRows.OnPreviewRowsChanged += new PreviewRows.OnPreviewRowsChangedEventHandler(this.ucPreviewRows_OnPreviewRowsChanged);

            this.Controls.Add(this.tblLayoutDatabase);
            this.Name = "DatabaseTabContent";
            this.Size = new Size(280, 500);
            this.tblLayoutDatabase.ResumeLayout(false);
            this.tblLayoutDatabase.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Keeps the document's connection and lists its databases and tables
        /// </summary>
        public bool InitDatabaseTab(SSPersistedDocSettings objDocSettings, string SQLPasswordNotSavedInDocument)
        {
            try
            {
                // Both values must be stored before RefreshDatabaseTab, which uses them for the
                // server label and the lookups.
                _objDBConnection = objDocSettings.DatabaseConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
                RefreshDatabaseTab();
                // RefreshDatabaseTab's result is not checked, so true is returned even when the
                // server could not be read. False comes only from an exception here, such as a
                // null objDocSettings.
                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
                return false;
            }
        }

        /// <summary>
        /// Reloads the databases of the server and the tables of the selected database; false when the server could not be read
        /// </summary>
        public bool RefreshDatabaseTab()
        {
            try
            {
                lblServer.Text = "Server: " + _objDBConnection.SQLServerName;
                // The current choices are captured before the combo box is cleared below, so they
                // can be restored afterwards.
                string strSelectedDatabase = comboDatabase.SelectedItem as string;
                TableInfo objSelectedTable = lstTables.SelectedItem as TableInfo;

                string strErrorMessage = "";
                // Failure is signalled through strErrorMessage rather than an exception. A
                // non-empty message stops the refresh and leaves the lists as they were.
                List<string> lstDatabases = Metadata.GetDatabases(ref strErrorMessage, _objDBConnection, _SQLPasswordNotSavedInDocument, false);
                if (strErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(strErrorMessage);
                    return false;
                }

                // Any SelectedIndexChanged raised while the items are replaced returns at once
                // because of the flag, so no tables are loaded in the middle of the refresh.
                _bUpdatedFromCode = true;
                comboDatabase.Items.Clear();
                comboDatabase.Items.AddRange(lstDatabases.ToArray());
                _bUpdatedFromCode = false;

                // The earlier database is re-selected only if the server still lists it. When no
                // table was picked, the empty schema and name match no entry, because GetTables
                // drops rows with an empty schema.
                if (strSelectedDatabase != null && lstDatabases.Contains(strSelectedDatabase))
                {
                    SelectDatabaseTable(strSelectedDatabase, objSelectedTable?.Schema ?? "", objSelectedTable?.Name ?? "");
                }
                else
                {
                    // Only the table list's selection is cleared, and quietly.
                    ClearSelectedDatabaseTable();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Resets the flag in case the exception struck while it was set; otherwise later
                // selections by the user would be ignored.
                _bUpdatedFromCode = false;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
                return false;
            }
        }

        /// <summary>
        /// Every database of the server with its tables and views
        /// </summary>
        public List<DatabaseInfo> GetDatabasesAndTables()
        {
            // Costs one lookup for the database list plus one GetTables query per database.
            List<DatabaseInfo> lstDatabasesAndTables = new List<DatabaseInfo>();
            string strErrorMessage = "";
            foreach (string strDatabase in Metadata.GetDatabases(ref strErrorMessage, _objDBConnection, _SQLPasswordNotSavedInDocument, false))
            {
                DatabaseInfo objDatabase = new DatabaseInfo();
                objDatabase.Name = strDatabase;
                objDatabase.Tables = GetTables(strDatabase);
                lstDatabasesAndTables.Add(objDatabase);
            }
            return lstDatabasesAndTables;
        }

        /// <summary>
        /// Shows the given database and table as selected without raising OnTableSelectionChanged; false when not found
        /// </summary>
        public bool SelectDatabaseTable(string strDatabaseName, string strSchemaName, string strTableName)
        {
            try
            {
                // The flag stays set on every path, including the early return, and finally clears
                // it. This way neither list runs its user-selection logic while code changes it.
                _bUpdatedFromCode = true;
                comboDatabase.SelectedItem = strDatabaseName;
                // The read-back confirms that the combo box now shows strDatabaseName. If it does
                // not, no tables are loaded and false is returned.
                if (!string.Equals(comboDatabase.SelectedItem as string, strDatabaseName))
                {
                    return false;
                }
                // Tables are reloaded even when the same database was already shown, so the list
                // reflects the server's current tables.
                LoadTables(strDatabaseName);
                TableInfo objTable = lstTables.Items.Cast<TableInfo>().FirstOrDefault(x => x.Schema == strSchemaName && x.Name == strTableName);
                lstTables.SelectedItem = objTable;
                // objTable is null when no listed table has that schema and name, which makes the
                // result false.
                return objTable != null;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return false;
            }
            finally
            {
                _bUpdatedFromCode = false;
            }
        }

        /// <summary>
        /// Runs under the flag, so OnTableSelectionChanged is not raised. The database choice and
        /// the listed tables stay as they are.
        /// </summary>
        public void ClearSelectedDatabaseTable()
        {
            _bUpdatedFromCode = true;
            lstTables.ClearSelected();
            _bUpdatedFromCode = false;
        }

        /// <summary>
        /// Only the two lists are switched; the server link, Refresh and the preview control keep
        /// their state.
        /// </summary>
        public void EnableTableSelection()
        {
            comboDatabase.Enabled = true;
            lstTables.Enabled = true;
        }

        public void DisableTableSelection()
        {
            comboDatabase.Enabled = false;
            lstTables.Enabled = false;
        }

        /// <summary>
        /// Shows the number of rows of the table against the preview limit
        /// </summary>
        public void UpdatePreviewText(int iNumberOfRows, int iPreviewLimit)
        {
            // Formatting and the show-all checkbox are left to PreviewRows.
            ucPreviewRows.UpdatePreviewRowsAndShowAllChk(iNumberOfRows, iPreviewLimit);
        }

        /// <summary>
        /// Shows a message in place of the row count
        /// </summary>
        public void UpdatePreviewText(string strHeader, string strText)
        {
            ucPreviewRows.UpdatePreviewText(strHeader, strText);
        }

        #endregion

        #region Private Methods

        private List<TableInfo> GetTables(string strDatabaseName)
        {
            string strErrorMessage = "";
            // The first entry is a header row with an empty schema
            return Metadata.GetDatabaseTables(strDatabaseName, true, ref strErrorMessage, _objDBConnection, _SQLPasswordNotSavedInDocument)
                .FindAll(x => x.Schema.Length > 0);
        }

        /// <summary>
        /// Replacing the items wholesale is a list change. Callers that must stay quiet set
        /// _bUpdatedFromCode first, as SelectDatabaseTable does.
        /// </summary>
        private void LoadTables(string strDatabaseName)
        {
            lstTables.Items.Clear();
            lstTables.Items.AddRange(GetTables(strDatabaseName).ToArray());
        }

        #endregion

        #region Eventhandler

        private void comboDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Programmatic changes and a cleared selection are ignored, so only the user's own
                // pick loads the tables.
                if (_bUpdatedFromCode || comboDatabase.SelectedItem == null)
                {
                    return;
                }
                // The wait cursor covers the metadata lookup and is reset on both the normal path
                // and the error path.
                this.Cursor = Cursors.WaitCursor;
                LoadTables(comboDatabase.SelectedItem.ToString());
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        private void lstTables_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                TableInfo objTable = lstTables.SelectedItem as TableInfo;
                // Only a pick by the user with at least one listener raises the event. Changes
                // made by code, a cleared selection and a missing subscriber all return quietly.
                if (_bUpdatedFromCode || objTable == null || OnTableSelectionChanged == null)
                {
                    return;
                }
                // A null comboDatabase.SelectedItem would throw here and end in the general error
                // message.
                OnTableSelectionChanged(this, new OnTableSelectionChangedHandlerEventArgs()
                {
                    DatabaseName = comboDatabase.SelectedItem.ToString(),
                    SchemaName = objTable.Schema,
                    TableName = objTable.Name,
                    TableType = objTable.Type
                });
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        private void lnkChangeServer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The using declaration inside try disposes the dialog whenever the try block is left.
            try
            {
                using dlgDatabaseConnection objDlg = new dlgDatabaseConnection(_objDBConnection, _SQLPasswordNotSavedInDocument, AddinUtilities.GetAddInSettings().objApplicationMode, SSDocumentMode.DesignMode, false, true);
                // Any result other than OK keeps the current connection unchanged.
                if (objDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Goes through ChangeServerConnection, so the host hears of the change the same
                // way as for an outside call.
                ChangeServerConnection(objDlg.objUpdatedDBConnection, objDlg.strSQLPasswordNotSavedInDocument);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        /// <summary>
        /// Works on the given connection from now on (from the link above or the ribbon's Database Connection)
        /// </summary>
        public void ChangeServerConnection(SSDBConnection objDBConnection, string SQLPasswordNotSavedInDocument)
        {
            // Only the label is refreshed here. The database and table lists keep showing the
            // earlier server until RefreshDatabaseTab runs.
            _objDBConnection = objDBConnection;
            _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
            lblServer.Text = "Server: " + _objDBConnection.SQLServerName;

            // The host receives the same connection object the tab now holds, with
            // bUpdateConfigPanel set to true.
            if (OnServerConnectionChanged != null)
            {
                OnServerConnectionChanged(this, new OnServerConnectionChangedEventArgs()
                {
                    objDBConnection = _objDBConnection,
                    SQLPasswordNotSavedInDocument = _SQLPasswordNotSavedInDocument,
                    bUpdateConfigPanel = true
                });
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            if (OnRefreshClicked != null)
            {
                OnRefreshClicked(this);
            }
        }

        /// <summary>
        /// Forwards the checkbox state read from PreviewRows at the moment of the change.
        /// </summary>
        private void ucPreviewRows_OnPreviewRowsChanged()
        {
            if (OnShowAllRowsChanged != null)
            {
                OnShowAllRowsChanged(this, new OnPreviewRowsChangedEventHandlerEventArgs() { bShowAllRows = ucPreviewRows.ShowAllRows });
            }
        }

        #endregion
    }
}
