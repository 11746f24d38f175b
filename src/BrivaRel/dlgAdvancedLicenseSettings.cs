/*
 * Shows the passed proxy settings for editing and, on OK, writes every field back into that same
 * object and saves the application settings file. The constructor stores the object before the
 * controls are built, Load copies its values into the controls, and UpdateEnabledState enables
 * each field from the two checkboxes. The password is decrypted on load and encrypted on save, and
 * an empty password stays empty both ways. Cancel closes the dialog through its DialogResult
 * without touching the object.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Edits the proxy settings the license server calls go through. OK writes them back to the
    /// given settings (the password AES-encrypted, "" for none) and saves the application settings;
    /// they take effect when the license is created the next time (next start of Excel).
    /// </summary>
    public class dlgAdvancedLicenseSettings : Form
    {
        private System.ComponentModel.IContainer components = null;
        private CheckBox chkUseProxy;
        private Label lblUser;
        private TextBox txtUser;
        private Label lblDomain;
        private TextBox txtDomain;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkSpecifyHostAndPort;
        private Label lblHost;
        private TextBox txtHost;
        private Label lblPort;
        private NumericUpDown numPort;
        private Button btnOk;
        private Button btnCancel;

        public dlgAdvancedLicenseSettings(ProxySettings proxySettings)
        {
            _proxySettings = proxySettings;
            InitializeComponent();
        }

        /// <summary>
        /// Holds the caller's object itself, so the assignments in btnOk_Click change the caller's
        /// settings directly.
        /// </summary>
        private ProxySettings _proxySettings { get; set; }

        #region Events
        private void dlgAdvancedLicenseSettings_Load(object sender, EventArgs e)
        {
            try
            {
                chkUseProxy.Checked = _proxySettings.Use_Proxy;
                txtUser.Text = _proxySettings.Proxy_User;
                txtDomain.Text = _proxySettings.Proxy_Domain;
                // An empty stored password is shown as empty without decrypting, which matches how
                // btnOk_Click stores an empty box.
                txtPassword.Text = _proxySettings.Proxy_Password == "" ? "" : Common.DecryptStringAES(_proxySettings.Proxy_Password);
                chkSpecifyHostAndPort.Checked = _proxySettings.Proxy_SpecifyHostAndPort;
                txtHost.Text = _proxySettings.Proxy_Host;
                // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the stored port
                // is clamped to 0..65535 first; for example 70000 becomes 65535 and -1 becomes 0.
                numPort.Value = Math.Max(numPort.Minimum, Math.Min(numPort.Maximum, _proxySettings.Proxy_Port));
                // Setting Checked raises CheckedChanged only when the value actually changes, so
                // this explicit call is needed when both boxes load unchecked.
                UpdateEnabledState();
            }
            catch (Exception ex)
            {
                // The error is logged and a warning shown, and the dialog stays open with whatever
                // fields were filled before the failure.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Load of the window failed.");
            }
        }

        /// <summary>
        /// Both checkboxes are wired to this handler in InitializeComponent, so either one
        /// refreshes the enabled state.
        /// </summary>
        private void chkUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                _proxySettings.Use_Proxy = chkUseProxy.Checked;
                _proxySettings.Proxy_User = txtUser.Text;
                _proxySettings.Proxy_Domain = txtDomain.Text;
                // Only a non-empty password is encrypted, so clearing the box stores "".
                _proxySettings.Proxy_Password = txtPassword.Text == "" ? "" : Common.EncryptStringAES(txtPassword.Text);
                _proxySettings.Proxy_SpecifyHostAndPort = chkSpecifyHostAndPort.Checked;
                _proxySettings.Proxy_Host = txtHost.Text;
                // The cast cannot overflow because numPort is limited to 0..65535.
                _proxySettings.Proxy_Port = (int)numPort.Value;
                // If the save throws, the fields assigned above stay changed on the object, and
                // the catch below keeps the dialog open.
                Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Saving of the license settings failed.");
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// User, domain, password and the host/port checkbox need the proxy box checked, while host
        /// and port also need the host/port box. Disabled fields keep their text, and OK still
        /// saves it.
        /// </summary>
        private void UpdateEnabledState()
        {
            txtUser.Enabled = chkUseProxy.Checked;
            txtDomain.Enabled = chkUseProxy.Checked;
            txtPassword.Enabled = chkUseProxy.Checked;
            chkSpecifyHostAndPort.Enabled = chkUseProxy.Checked;
            txtHost.Enabled = chkUseProxy.Checked && chkSpecifyHostAndPort.Checked;
            numPort.Enabled = chkUseProxy.Checked && chkSpecifyHostAndPort.Checked;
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
            this.chkUseProxy = new CheckBox();
            this.lblUser = new Label();
            this.txtUser = new TextBox();
            this.lblDomain = new Label();
            this.txtDomain = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.chkSpecifyHostAndPort = new CheckBox();
            this.lblHost = new Label();
            this.txtHost = new TextBox();
            this.lblPort = new Label();
            this.numPort = new NumericUpDown();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            this.SuspendLayout();
            // 
            // chkUseProxy
            // 
            this.chkUseProxy.AutoSize = true;
            this.chkUseProxy.Location = new Point(12, 12);
            this.chkUseProxy.Name = "chkUseProxy";
            this.chkUseProxy.TabIndex = 0;
            this.chkUseProxy.Text = "Use a proxy server";
            this.chkUseProxy.CheckedChanged += new EventHandler(this.chkUseProxy_CheckedChanged);
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new Point(28, 44);
            this.lblUser.Name = "lblUser";
            this.lblUser.Text = "User:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new Point(120, 41);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new Size(200, 20);
            this.txtUser.TabIndex = 1;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new Point(28, 70);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Text = "Domain:";
            // 
            // txtDomain
            // 
            this.txtDomain.Location = new Point(120, 67);
            this.txtDomain.Name = "txtDomain";
            this.txtDomain.Size = new Size(200, 20);
            this.txtDomain.TabIndex = 2;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(28, 96);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(120, 93);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(200, 20);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // chkSpecifyHostAndPort
            // 
            this.chkSpecifyHostAndPort.AutoSize = true;
            this.chkSpecifyHostAndPort.Location = new Point(28, 122);
            this.chkSpecifyHostAndPort.Name = "chkSpecifyHostAndPort";
            this.chkSpecifyHostAndPort.TabIndex = 4;
            this.chkSpecifyHostAndPort.Text = "Specify proxy host and port";
            this.chkSpecifyHostAndPort.CheckedChanged += new EventHandler(this.chkUseProxy_CheckedChanged);
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.Location = new Point(44, 152);
            this.lblHost.Name = "lblHost";
            this.lblHost.Text = "Host:";
            // 
            // txtHost
            // 
            this.txtHost.Location = new Point(120, 149);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new Size(200, 20);
            this.txtHost.TabIndex = 5;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(44, 178);
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "Port:";
            // 
            // numPort
            // 
            this.numPort.Location = new Point(120, 175);
            this.numPort.Maximum = 65535;
            this.numPort.Minimum = 0;
            this.numPort.Name = "numPort";
            this.numPort.Size = new Size(80, 20);
            this.numPort.TabIndex = 6;
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(164, 212);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(245, 212);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgAdvancedLicenseSettings
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(334, 249);
            this.Controls.Add(this.chkUseProxy);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.txtDomain);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkSpecifyHostAndPort);
            this.Controls.Add(this.lblHost);
            this.Controls.Add(this.txtHost);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.numPort);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAdvancedLicenseSettings";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License and proxy settings";
            this.Load += new EventHandler(this.dlgAdvancedLicenseSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
