/*
 * Shows the caller's database names in a drop-down list and returns the one the user picks. The
 * constructor stores the list and the preselected name. The Load handler fills the combo box and
 * selects that name, or the first entry if it is not in the list. OK copies the selection into
 * selectedDatabase and closes with DialogResult.OK. Cancel closes with Cancel and leaves
 * selectedDatabase at the constructor's value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Lets the user pick the default database of an Azure SQL Database connection when more
    /// than one can be reached. The caller reads selectedDatabase after OK.
    /// </summary>
    public class dlgSelectDBForAzureConnection : Form
    {
        private IContainer components = null;
        private Label lblSelectDatabase;
        private ComboBox comboDatabases;
        private Button btnOk;
        private Button btnCancel;

        public dlgSelectDBForAzureConnection(List<string> lstDatabases, string strPreselectedDatabase)
        {
            this._lstDatabases = lstDatabases;
            // A null preselection is stored as an empty string, so selectedDatabase is not null
            // after construction.
            this.selectedDatabase = strPreselectedDatabase ?? "";

            // The list is only read in the Load handler, which runs on first show, after the
            // controls exist.
            InitializeComponent();
        }

        public string selectedDatabase { get; set; }

        private List<string> _lstDatabases { get; set; }

        private void dlgSelectDBForAzureConnection_Load(object sender, EventArgs e)
        {
            try
            {
                comboDatabases.Items.Clear();
                foreach (string strDatabase in _lstDatabases)
                {
                    comboDatabases.Items.Add(strDatabase);
                }

                // The current default is preselected; otherwise the first database.
                int iIndex = comboDatabases.Items.IndexOf(selectedDatabase);
                // Example: list ["master", "sales"] and preselection "hr" gives IndexOf -1, so
                // index 0 selects "master". An empty list keeps -1, which leaves nothing selected.
                if (iIndex < 0 && comboDatabases.Items.Count > 0)
                {
                    iIndex = 0;
                }
                comboDatabases.SelectedIndex = iIndex;
            }
            catch (Exception ex)
            {
                // A failure while filling the list is only logged, and the dialog still opens.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With the DropDownList style the user cannot type a name, so SelectedItem is null
            // only when nothing is selected, as with an empty list. btnOk has no designer
            // DialogResult, so returning here keeps the dialog open.
            if (comboDatabases.SelectedItem == null)
            {
                AddinUtilities.ShowWarningMsg("Please select a database.");
                return;
            }

            selectedDatabase = comboDatabases.SelectedItem.ToString();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblSelectDatabase = new System.Windows.Forms.Label();
            this.comboDatabases = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSelectDatabase
            // 
            this.lblSelectDatabase.Location = new System.Drawing.Point(12, 12);
            this.lblSelectDatabase.Name = "lblSelectDatabase";
            this.lblSelectDatabase.Size = new System.Drawing.Size(300, 30);
            this.lblSelectDatabase.TabIndex = 0;
            this.lblSelectDatabase.Text = "Select the database to connect to:";
            // 
            // comboDatabases
            // 
            this.comboDatabases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDatabases.Location = new System.Drawing.Point(15, 45);
            this.comboDatabases.Name = "comboDatabases";
            this.comboDatabases.Size = new System.Drawing.Size(297, 21);
            this.comboDatabases.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(156, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 27);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // dlgSelectDBForAzureConnection
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 119);
            this.Controls.Add(this.lblSelectDatabase);
            this.Controls.Add(this.comboDatabases);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgSelectDBForAzureConnection";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Database";
            this.Load += new System.EventHandler(this.dlgSelectDBForAzureConnection_Load);
            this.ResumeLayout(false);

        }
    }
}
