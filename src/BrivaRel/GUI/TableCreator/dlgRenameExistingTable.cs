/*
 * Asks for a new table name, showing database.schema.table and filling the box with the current
 * name. The OK button has no DialogResult of its own, so a click or Enter runs btnOk_Click, which
 * alone decides whether the dialog closes. Cancel and Escape close with Cancel and leave
 * NewTableName null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel.GUI.TableCreator
{
    /// <summary>
    /// Modal dialog that asks for the new name of an existing table. The caller renames the table
    /// with NewTableName when the result is OK.
    /// </summary>
    public class dlgRenameExistingTable : Form
    {
        private IContainer components = null;
        private Button btnCancel;
        private Button btnOk;
        private Label lblCurrentTable;
        private Label lblNewTableName;
        private TextBox txtNewTableName;

        public dlgRenameExistingTable(string strDatabaseName, string strSchemaName, string strTableName)
        {
            InitializeComponent();
            _strTableName = strTableName;
            lblCurrentTable.Text = "Table: " + strDatabaseName + "." + strSchemaName + "." + strTableName;
            txtNewTableName.Text = strTableName;
        }

        /// <summary>
        /// The starting name, kept so btnOk_Click can reject a name that was not changed.
        /// </summary>
        private string _strTableName { get; set; }

        /// <summary>
        /// The name typed by the user, without surrounding spaces.
        /// </summary>
        public string NewTableName { get; private set; }

        #region " private Event Handler "

        /// <summary>
        /// An empty or unchanged name keeps the dialog open.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string strNewTableName = txtNewTableName.Text.Trim();
            // The check runs on the trimmed text, and == compares ordinally. For table "Orders", "
            // Orders " is refused as unchanged, while "orders" is accepted.
            if (strNewTableName.Length == 0 || strNewTableName == _strTableName)
            {
                AddinUtilities.ShowWarningMsg("Please enter a new name for the table.");
                // None keeps ShowDialog from returning, so the user can correct the name after the
                // warning.
                DialogResult = DialogResult.None;
                return;
            }

            NewTableName = strNewTableName;
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Windows Form Designer generated code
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
            this.lblCurrentTable = new Label();
            this.lblNewTableName = new Label();
            this.txtNewTableName = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblCurrentTable
            // 
            this.lblCurrentTable.AutoEllipsis = true;
            this.lblCurrentTable.Location = new Point(12, 12);
            this.lblCurrentTable.Name = "lblCurrentTable";
            this.lblCurrentTable.Size = new Size(360, 20);
            this.lblCurrentTable.TabIndex = 0;
            // 
            // lblNewTableName
            // 
            this.lblNewTableName.Location = new Point(12, 40);
            this.lblNewTableName.Name = "lblNewTableName";
            this.lblNewTableName.Size = new Size(100, 20);
            this.lblNewTableName.TabIndex = 1;
            this.lblNewTableName.Text = "New name:";
            // 
            // txtNewTableName
            // 
            this.txtNewTableName.Location = new Point(118, 37);
            this.txtNewTableName.Name = "txtNewTableName";
            this.txtNewTableName.Size = new Size(254, 20);
            this.txtNewTableName.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(216, 72);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgRenameExistingTable
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 107);
            this.Controls.Add(this.lblCurrentTable);
            this.Controls.Add(this.lblNewTableName);
            this.Controls.Add(this.txtNewTableName);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgRenameExistingTable";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Rename Table";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
