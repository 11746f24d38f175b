using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.License;

namespace BrivaRel
{
    /// <summary>
    /// Shown when a refresh or save is blocked by the license: the license status, the days left
    /// and the license message with its details.
    /// </summary>
    public class dlgLicenseInfo : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblLicenseStatus;
        private TextBox txtLicenseMessage;
        private Button btnOk;

        public dlgLicenseInfo(BrivaRelLicense.enumLicenseStatus LicenseStatus, int DaysLeft, string LicenseMessage)
        {
            _licenseStatus = LicenseStatus;
            _daysLeft = DaysLeft;
            _licenseMessage = LicenseMessage;
            InitializeComponent();
        }

        private BrivaRelLicense.enumLicenseStatus _licenseStatus { get; set; }
        private int _daysLeft { get; set; }
        private string _licenseMessage { get; set; }

        #region Events
        private void dlgLicenseInfo_Load(object sender, EventArgs e)
        {
            try
            {
                lblLicenseStatus.Text = "License status: " + _licenseStatus.ToString()
                    + (_daysLeft > 0 ? " (" + _daysLeft.ToString() + " day(s) left)" : "");
                txtLicenseMessage.Text = _licenseMessage;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Load of the window failed.");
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

        private void InitializeComponent()
        {
            this.lblLicenseStatus = new Label();
            this.txtLicenseMessage = new TextBox();
            this.btnOk = new Button();
            this.SuspendLayout();
            // 
            // lblLicenseStatus
            // 
            this.lblLicenseStatus.AutoSize = true;
            this.lblLicenseStatus.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblLicenseStatus.Location = new Point(12, 12);
            this.lblLicenseStatus.Name = "lblLicenseStatus";
            this.lblLicenseStatus.TabIndex = 0;
            // 
            // txtLicenseMessage
            // 
            this.txtLicenseMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLicenseMessage.BackColor = Color.White;
            this.txtLicenseMessage.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtLicenseMessage.Location = new Point(12, 36);
            this.txtLicenseMessage.Multiline = true;
            this.txtLicenseMessage.Name = "txtLicenseMessage";
            this.txtLicenseMessage.ReadOnly = true;
            this.txtLicenseMessage.ScrollBars = ScrollBars.Vertical;
            this.txtLicenseMessage.Size = new Size(410, 110);
            this.txtLicenseMessage.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnOk.Location = new Point(347, 156);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // dlgLicenseInfo
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnOk;
            this.ClientSize = new Size(434, 191);
            this.Controls.Add(this.lblLicenseStatus);
            this.Controls.Add(this.txtLicenseMessage);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgLicenseInfo";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License information";
            this.Load += new EventHandler(this.dlgLicenseInfo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
