/*
 * Lets the user pick a replacement database and table, or only a replacement table, for a mapping
 * whose target was not found on the server. The constructor writes the explanation into lblInfo,
 * loads the database list and preselects the old database when it exists. Selecting that item runs
 * comboDatabase_SelectedIndexChanged, which fills the table list and preselects the old schema and
 * table if they are present. OK requires both a database and a table and copies them into
 * NewDatabase, NewSchema and NewTable. Those properties start out holding the old names.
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
    /// Asks for another database and table (or another table of the same database) when the one a
    /// designer setting is mapped to no longer exists on the server. The caller reads NewDatabase,
    /// NewSchema and NewTable after OK.
    /// </summary>
    public class dlgChangeDatabaseAndTable : Form
    {
        /// <summary>
        /// AllDatabases leaves the database combo enabled, and AllTables locks it to the current
        /// database.
        /// </summary>
        public enum ChangeType
        {
            AllDatabases,
            AllTables
        }

        #region Controls

        private Label lblInfo;
        private Label lblDatabase;
        private ComboBox comboDatabase;
        private Label lblTable;
        private ListBox lstTables;
        private Button btnOk;
        private Button btnCancel;

        #endregion

        #region Properties

        /// <summary>
        /// These are preset to the old names in the constructor, so after Cancel they still hold
        /// them.
        /// </summary>
        public string NewDatabase { get; set; }
        public string NewSchema { get; set; }
        public string NewTable { get; set; }

        /// <summary>
        /// The connection and password are passed unchanged to every Metadata call in this dialog.
        /// </summary>
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }

        #endregion

        #region Constructor

        public dlgChangeDatabaseAndTable(string strSQLServerName, string strDatabase, string strSchema, string strTable, ChangeType objChangeType, SSDBConnection objDBConnection, string SQLPasswordNotSavedInDocument)
        {
            // The controls must exist before the assignments below use them.
            InitializeComponent();
            _objDBConnection = objDBConnection;
            _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
            // NewSchema and NewTable have to be set before the database is selected at
            // SelectedItem, because the selection handler uses them to preselect the old table.
            NewDatabase = strDatabase;
            NewSchema = strSchema;
            NewTable = strTable;

            try
            {
                if (objChangeType == ChangeType.AllDatabases)
                {
                    lblInfo.Text = "The database [" + strDatabase + "] was not found on " + strSQLServerName + ". Select the database and table to use instead of [" + strDatabase + "].[" + strSchema + "].[" + strTable + "]:";
                }
                else
                {
                    lblInfo.Text = "The table [" + strSchema + "].[" + strTable + "] was not found in the database [" + strDatabase + "] on " + strSQLServerName + ". Select the table to use instead:";
                }

                string strErrorMessage = "";
                List<string> lstDatabases = Metadata.GetDatabases(ref strErrorMessage, _objDBConnection, _SQLPasswordNotSavedInDocument, false);
                comboDatabase.Items.AddRange(lstDatabases.ToArray());
                // When the database is missing from the list, for example in the AllDatabases
                // case, nothing is selected and the table list stays empty until the user picks a
                // database.
                if (lstDatabases.Contains(strDatabase))
                {
                    // This raises comboDatabase_SelectedIndexChanged synchronously, which loads
                    // the table list during construction.
                    comboDatabase.SelectedItem = strDatabase;
                }
                // Only a missing database lets the user pick another database
                comboDatabase.Enabled = (objChangeType == ChangeType.AllDatabases);
            }
            catch (Exception ex)
            {
                // A failure is logged and reported, but the dialog is still constructed and can be
                // shown.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.lblDatabase = new Label();
            this.comboDatabase = new ComboBox();
            this.lblTable = new Label();
            this.lstTables = new ListBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Size = new Size(340, 45);
            this.lblInfo.Name = "lblInfo";

            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new Point(12, 60);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Text = "Database:";

            this.comboDatabase.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboDatabase.Location = new Point(12, 78);
            this.comboDatabase.Size = new Size(340, 21);
            this.comboDatabase.Name = "comboDatabase";
            this.comboDatabase.SelectedIndexChanged += new EventHandler(this.comboDatabase_SelectedIndexChanged);

            this.lblTable.AutoSize = true;
            this.lblTable.Location = new Point(12, 108);
            this.lblTable.Name = "lblTable";
            this.lblTable.Text = "Table or view:";

            this.lstTables.Location = new Point(12, 126);
            this.lstTables.Size = new Size(340, 160);
            this.lstTables.Name = "lstTables";

            this.btnOk.Location = new Point(196, 296);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(277, 296);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";

            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(364, 331);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblDatabase);
            this.Controls.Add(this.comboDatabase);
            this.Controls.Add(this.lblTable);
            this.Controls.Add(this.lstTables);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgChangeDatabaseAndTable";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Change database and table";
            this.ResumeLayout(false);
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// The table list is cleared and reloaded on every database change, so tables never mix
        /// across databases.
        /// </summary>
        private void comboDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                lstTables.Items.Clear();
                if (comboDatabase.SelectedItem == null)
                {
                    return;
                }
                string strErrorMessage = "";
                // The first entry is a header row with an empty schema
                List<TableInfo> lstTablesInDatabase = Metadata.GetDatabaseTables(comboDatabase.SelectedItem.ToString(), true, ref strErrorMessage, _objDBConnection, _SQLPasswordNotSavedInDocument)
                    .FindAll(x => x.Schema.Length > 0);
                lstTables.Items.AddRange(lstTablesInDatabase.ToArray());
                // FirstOrDefault yields null when the old table is absent, for example when
                // dbo.Orders was dropped, and then nothing is selected.
                lstTables.SelectedItem = lstTablesInDatabase.FirstOrDefault(x => x.Schema == NewSchema && x.Name == NewTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The as cast gives null when no table is selected, which the check below treats the
            // same as a missing database.
            TableInfo objTable = lstTables.SelectedItem as TableInfo;
            if (comboDatabase.SelectedItem == null || objTable == null)
            {
                AddinUtilities.ShowWarningMsg(this, "Select a database and a table.");
                return;
            }
            NewDatabase = comboDatabase.SelectedItem.ToString();
            NewSchema = objTable.Schema;
            NewTable = objTable.Name;
            // Setting DialogResult before Close makes ShowDialog return OK, so the caller knows to
            // read the New* properties.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion
    }
}
