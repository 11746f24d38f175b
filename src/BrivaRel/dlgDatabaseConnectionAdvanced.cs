/*
 * Shows a modal dialog that edits two connection flags, two timeouts in seconds and a default
 * database name. The constructor stores the caller's values in the public properties, the Load
 * handler copies them into the controls, and the OK handler copies the controls back before
 * closing with OK. Cancel closes without writing to the properties, so they keep the values passed
 * in.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Advanced connection options for dlgDatabaseConnection. The caller reads the values back
    /// only when the dialog ends with OK.
    /// </summary>
    public class dlgDatabaseConnectionAdvanced : Form
    {
        private IContainer components = null;
        private CheckBox chkEncryptConnection;
        private CheckBox chkTrustServerCertificate;
        private Label lblConnectionTimeout;
        private NumericUpDown numConnectionTimeout;
        private Label lblExecutionTimeout;
        private NumericUpDown numExecutionTimeout;
        private Label lblDefaultDatabase;
        private TextBox txtDefaultDatabase;
        private Button btnOk;
        private Button btnCancel;

        public dlgDatabaseConnectionAdvanced(bool EncryptConnection, bool TrustServerCertificate, int ConnectionTimeout, int ExecutionTimeout, string DefaultDatabase)
        {
            this.bEncryptConnection = EncryptConnection;
            this.bTrustServerCertificate = TrustServerCertificate;
            this.iConnectionTimeout = ConnectionTimeout;
            this.iExecutionTimeout = ExecutionTimeout;
            // A null name becomes an empty string, so Load always puts a string into the text box.
            this.strDefaultDatabase = DefaultDatabase ?? "";

            // The properties are filled before the controls exist. Load reads them only later,
            // when the form is shown.
            InitializeComponent();
        }

        public bool bEncryptConnection { get; set; }
        public bool bTrustServerCertificate { get; set; }
        public int iConnectionTimeout { get; set; }
        public int iExecutionTimeout { get; set; }
        public string strDefaultDatabase { get; set; }

        private void dlgDatabaseConnectionAdvanced_Load(object sender, EventArgs e)
        {
            try
            {
                chkEncryptConnection.Checked = bEncryptConnection;
                chkTrustServerCertificate.Checked = bTrustServerCertificate;
                // Setting Value outside Minimum..Maximum throws, so the stored value is clamped
                // first. With the default Minimum of 0 and a Maximum of 3600, -5 becomes 0 and
                // 5000 becomes 3600.
                numConnectionTimeout.Value = Math.Min(Math.Max(iConnectionTimeout, (int)numConnectionTimeout.Minimum), (int)numConnectionTimeout.Maximum);
                // The same clamp applies here, with an upper bound of 86400.
                numExecutionTimeout.Value = Math.Min(Math.Max(iExecutionTimeout, (int)numExecutionTimeout.Minimum), (int)numExecutionTimeout.Maximum);
                txtDefaultDatabase.Text = strDefaultDatabase;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                bEncryptConnection = chkEncryptConnection.Checked;
                bTrustServerCertificate = chkTrustServerCertificate.Checked;
                iConnectionTimeout = (int)numConnectionTimeout.Value;
                iExecutionTimeout = (int)numExecutionTimeout.Value;
                // Surrounding spaces are removed, so an entry of only spaces comes back as an
                // empty string.
                strDefaultDatabase = txtDefaultDatabase.Text.Trim();

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // DialogResult is not set on this path, so the dialog stays open and the user can
                // retry or cancel.
                AddinUtilities.ShowWarningMsg("Failed to change the advanced settings.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // This button is also the form's CancelButton, so pressing Esc comes through here as
            // well.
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
            this.chkEncryptConnection = new System.Windows.Forms.CheckBox();
            this.chkTrustServerCertificate = new System.Windows.Forms.CheckBox();
            this.lblConnectionTimeout = new System.Windows.Forms.Label();
            this.numConnectionTimeout = new System.Windows.Forms.NumericUpDown();
            this.lblExecutionTimeout = new System.Windows.Forms.Label();
            this.numExecutionTimeout = new System.Windows.Forms.NumericUpDown();
            this.lblDefaultDatabase = new System.Windows.Forms.Label();
            this.txtDefaultDatabase = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numConnectionTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numExecutionTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEncryptConnection
            // 
            this.chkEncryptConnection.AutoSize = true;
            this.chkEncryptConnection.Location = new System.Drawing.Point(15, 15);
            this.chkEncryptConnection.Name = "chkEncryptConnection";
            this.chkEncryptConnection.Size = new System.Drawing.Size(120, 17);
            this.chkEncryptConnection.TabIndex = 0;
            this.chkEncryptConnection.Text = "Encrypt connection";
            this.chkEncryptConnection.UseVisualStyleBackColor = true;
            // 
            // chkTrustServerCertificate
            // 
            this.chkTrustServerCertificate.AutoSize = true;
            this.chkTrustServerCertificate.Location = new System.Drawing.Point(15, 40);
            this.chkTrustServerCertificate.Name = "chkTrustServerCertificate";
            this.chkTrustServerCertificate.Size = new System.Drawing.Size(135, 17);
            this.chkTrustServerCertificate.TabIndex = 1;
            this.chkTrustServerCertificate.Text = "Trust server certificate";
            this.chkTrustServerCertificate.UseVisualStyleBackColor = true;
            // 
            // lblConnectionTimeout
            // 
            this.lblConnectionTimeout.AutoSize = true;
            this.lblConnectionTimeout.Location = new System.Drawing.Point(12, 72);
            this.lblConnectionTimeout.Name = "lblConnectionTimeout";
            this.lblConnectionTimeout.Size = new System.Drawing.Size(150, 13);
            this.lblConnectionTimeout.TabIndex = 2;
            this.lblConnectionTimeout.Text = "Connection timeout (seconds)";
            // 
            // numConnectionTimeout
            // 
            this.numConnectionTimeout.Location = new System.Drawing.Point(200, 70);
            this.numConnectionTimeout.Maximum = new decimal(new int[] { 3600, 0, 0, 0 });
            this.numConnectionTimeout.Name = "numConnectionTimeout";
            this.numConnectionTimeout.Size = new System.Drawing.Size(80, 20);
            this.numConnectionTimeout.TabIndex = 3;
            // 
            // lblExecutionTimeout
            // 
            this.lblExecutionTimeout.AutoSize = true;
            this.lblExecutionTimeout.Location = new System.Drawing.Point(12, 100);
            this.lblExecutionTimeout.Name = "lblExecutionTimeout";
            this.lblExecutionTimeout.Size = new System.Drawing.Size(145, 13);
            this.lblExecutionTimeout.TabIndex = 4;
            this.lblExecutionTimeout.Text = "Execution timeout (seconds)";
            // 
            // numExecutionTimeout
            // 
            this.numExecutionTimeout.Location = new System.Drawing.Point(200, 98);
            this.numExecutionTimeout.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.numExecutionTimeout.Name = "numExecutionTimeout";
            this.numExecutionTimeout.Size = new System.Drawing.Size(80, 20);
            this.numExecutionTimeout.TabIndex = 5;
            // 
            // lblDefaultDatabase
            // 
            this.lblDefaultDatabase.AutoSize = true;
            this.lblDefaultDatabase.Location = new System.Drawing.Point(12, 130);
            this.lblDefaultDatabase.Name = "lblDefaultDatabase";
            this.lblDefaultDatabase.Size = new System.Drawing.Size(90, 13);
            this.lblDefaultDatabase.TabIndex = 6;
            this.lblDefaultDatabase.Text = "Default database";
            // 
            // txtDefaultDatabase
            // 
            this.txtDefaultDatabase.Location = new System.Drawing.Point(120, 127);
            this.txtDefaultDatabase.Name = "txtDefaultDatabase";
            this.txtDefaultDatabase.Size = new System.Drawing.Size(160, 20);
            this.txtDefaultDatabase.TabIndex = 7;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(124, 165);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 27);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 165);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // dlgDatabaseConnectionAdvanced
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(294, 204);
            this.Controls.Add(this.chkEncryptConnection);
            this.Controls.Add(this.chkTrustServerCertificate);
            this.Controls.Add(this.lblConnectionTimeout);
            this.Controls.Add(this.numConnectionTimeout);
            this.Controls.Add(this.lblExecutionTimeout);
            this.Controls.Add(this.numExecutionTimeout);
            this.Controls.Add(this.lblDefaultDatabase);
            this.Controls.Add(this.txtDefaultDatabase);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDatabaseConnectionAdvanced";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Settings";
            this.Load += new System.EventHandler(this.dlgDatabaseConnectionAdvanced_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numConnectionTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numExecutionTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
