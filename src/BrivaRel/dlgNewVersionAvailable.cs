/*
 * Shows a fixed modal notice with the current and latest version strings and an optional message,
 * closed by a single OK button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Tells the user that a newer version of the add-in is available, with the message the
    /// version file gives for it.
    /// </summary>
    public class dlgNewVersionAvailable : Form
    {
        private IContainer components = null;
        private Label lblVersions;
        private Label lblCustomMessage;
        private Button btnOk;

        /// <summary>
        /// A null customMessage shows as an empty label. Both version strings are inserted as
        /// given.
        /// </summary>
        public dlgNewVersionAvailable(string currentVersion, string latestVersion, string customMessage)
        {
            InitializeComponent();
            lblVersions.Text = "A new version is available: " + latestVersion + Environment.NewLine +
                "Your version: " + currentVersion;
            lblCustomMessage.Text = customMessage ?? "";
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnOk is both AcceptButton and CancelButton, so Enter and Esc each close the form with
        /// DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblVersions = new Label();
            this.lblCustomMessage = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();
            // 
            // lblVersions
            // 
            this.lblVersions.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblVersions.Location = new Point(12, 12);
            this.lblVersions.Name = "lblVersions";
            this.lblVersions.Size = new Size(400, 44);
            this.lblVersions.TabIndex = 0;
            // 
            // lblCustomMessage
            // 
            this.lblCustomMessage.Font = new Font("Segoe UI", 9F);
            this.lblCustomMessage.Location = new Point(12, 62);
            this.lblCustomMessage.Name = "lblCustomMessage";
            this.lblCustomMessage.Size = new Size(400, 80);
            this.lblCustomMessage.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(337, 150);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // dlgNewVersionAvailable
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnOk;
            this.ClientSize = new Size(424, 187);
            this.Controls.Add(this.lblVersions);
            this.Controls.Add(this.lblCustomMessage);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgNewVersionAvailable";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New Version Available";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
