/*
 * Displays a key built from this computer's license binding in a read-only box and lets the user
 * copy it. On Load it asks Globals.SSAddIn.BrivaRelLicense for the current binding and turns it
 * into the key text, and the Copy link puts that text on the clipboard. Both handlers log failures
 * through AddinUtilities and show a warning instead of throwing.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Shows the machine key of this computer: the (AES-encrypted) license binding the license
    /// server activates a key for, to be sent in for an activation done offline.
    /// </summary>
    public class dlgGenerateMachineKey : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblMachineKey;
        private TextBox txtMachineKey;
        private LinkLabel lnkCopy;
        private Button btnClose;

        public dlgGenerateMachineKey()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Runs when the dialog is first shown, so the key is worked out again each time the dialog
        /// opens.
        /// </summary>
        private void dlgGenerateMachineKey_Load(object sender, EventArgs e)
        {
            try
            {
                // new keys are always bound with AES (see BrivaRelLicense.UpdateLicenseKey)
                txtMachineKey.Text = Globals.SSAddIn.BrivaRelLicense.GetLicenseBindingKey(Globals.SSAddIn.BrivaRelLicense.GetLicenseBinding(), false);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // On failure the box stays empty and the dialog still opens.
                AddinUtilities.ShowWarningMsg("Generating the machine key failed.");
            }
        }

        private void lnkCopy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Copies whatever the box holds at click time. Clipboard errors, such as another
                // process holding it, are reported below instead of being thrown.
                Clipboard.SetText(txtMachineKey.Text);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Copying the machine key failed.");
            }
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

        /// <summary>
        /// btnClose is both AcceptButton and CancelButton and carries DialogResult.OK, so Enter,
        /// Esc and the button all close the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMachineKey = new Label();
            this.txtMachineKey = new TextBox();
            this.lnkCopy = new LinkLabel();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lblMachineKey
            // 
            this.lblMachineKey.AutoSize = true;
            this.lblMachineKey.Location = new Point(12, 12);
            this.lblMachineKey.Name = "lblMachineKey";
            this.lblMachineKey.Text = "Machine key:";
            // 
            // txtMachineKey
            // 
            this.txtMachineKey.BackColor = Color.White;
            this.txtMachineKey.Location = new Point(12, 34);
            this.txtMachineKey.Name = "txtMachineKey";
            this.txtMachineKey.ReadOnly = true;
            this.txtMachineKey.Size = new Size(410, 20);
            this.txtMachineKey.TabIndex = 0;
            // 
            // lnkCopy
            // 
            this.lnkCopy.AutoSize = true;
            this.lnkCopy.Location = new Point(12, 66);
            this.lnkCopy.Name = "lnkCopy";
            this.lnkCopy.TabIndex = 1;
            this.lnkCopy.TabStop = true;
            this.lnkCopy.Text = "Copy to clipboard";
            this.lnkCopy.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkCopy_LinkClicked);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(347, 62);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // dlgGenerateMachineKey
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(434, 99);
            this.Controls.Add(this.lblMachineKey);
            this.Controls.Add(this.txtMachineKey);
            this.Controls.Add(this.lnkCopy);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgGenerateMachineKey";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Generate machine key";
            this.Load += new EventHandler(this.dlgGenerateMachineKey_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
