namespace BrivaRel
{
    partial class dlgAbout
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgAbout));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnEnterKey = new System.Windows.Forms.Button();
            this.btnGenerateMachineKey = new System.Windows.Forms.Button();
            this.txtLicense = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.grpLicense = new System.Windows.Forms.GroupBox();
            this.lnkbtnSwitchPlan = new System.Windows.Forms.LinkLabel();
            this.btnReleaseLicense = new System.Windows.Forms.Button();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lnkBrivaRelWeb = new System.Windows.Forms.LinkLabel();
            this.grAbout = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.picPlanLogo = new System.Windows.Forms.PictureBox();
            this.btnAdvancedLicenseSettings = new System.Windows.Forms.Button();
            this.grpLicense.SuspendLayout();
            this.grAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(377, 430);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 28);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnEnterKey
            // 
            this.btnEnterKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEnterKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnterKey.Location = new System.Drawing.Point(15, 165);
            this.btnEnterKey.Name = "btnEnterKey";
            this.btnEnterKey.Size = new System.Drawing.Size(150, 28);
            this.btnEnterKey.TabIndex = 1;
            this.btnEnterKey.Text = "&Enter New License Key";
            this.btnEnterKey.UseVisualStyleBackColor = true;
            this.btnEnterKey.Click += new System.EventHandler(this.btnEnterKey_Click);
            // 
            // btnGenerateMachineKey
            // 
            this.btnGenerateMachineKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnGenerateMachineKey.Enabled = false;
            this.btnGenerateMachineKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGenerateMachineKey.Location = new System.Drawing.Point(171, 165);
            this.btnGenerateMachineKey.Name = "btnGenerateMachineKey";
            this.btnGenerateMachineKey.Size = new System.Drawing.Size(120, 28);
            this.btnGenerateMachineKey.TabIndex = 2;
            this.btnGenerateMachineKey.Text = "&Machine Code";
            this.btnGenerateMachineKey.UseVisualStyleBackColor = true;
            this.btnGenerateMachineKey.Click += new System.EventHandler(this.btnGenerateMachineKey_Click);
            // 
            // txtLicense
            // 
            this.txtLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLicense.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLicense.ForeColor = System.Drawing.Color.DimGray;
            this.txtLicense.Location = new System.Drawing.Point(15, 65);
            this.txtLicense.Multiline = true;
            this.txtLicense.Name = "txtLicense";
            this.txtLicense.ReadOnly = true;
            this.txtLicense.Size = new System.Drawing.Size(410, 90);
            this.txtLicense.TabIndex = 0;
            this.txtLicense.Text = "License status";
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblInfo.Location = new System.Drawing.Point(15, 75);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(410, 80);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Update and edit database tables directly from Excel.";
            // 
            // grpLicense
            // 
            this.grpLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpLicense.Controls.Add(this.picPlanLogo);
            this.grpLicense.Controls.Add(this.lnkbtnSwitchPlan);
            this.grpLicense.Controls.Add(this.btnAdvancedLicenseSettings);
            this.grpLicense.Controls.Add(this.btnReleaseLicense);
            this.grpLicense.Controls.Add(this.btnEnterKey);
            this.grpLicense.Controls.Add(this.btnGenerateMachineKey);
            this.grpLicense.Controls.Add(this.txtLicense);
            this.grpLicense.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpLicense.Location = new System.Drawing.Point(12, 212);
            this.grpLicense.Name = "grpLicense";
            this.grpLicense.Size = new System.Drawing.Size(440, 205);
            this.grpLicense.TabIndex = 1;
            this.grpLicense.TabStop = false;
            this.grpLicense.Text = "License";
            // 
            // lnkbtnSwitchPlan
            // 
            this.lnkbtnSwitchPlan.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkbtnSwitchPlan.AutoSize = true;
            this.lnkbtnSwitchPlan.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkbtnSwitchPlan.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.Location = new System.Drawing.Point(355, 32);
            this.lnkbtnSwitchPlan.Name = "lnkbtnSwitchPlan";
            this.lnkbtnSwitchPlan.Size = new System.Drawing.Size(70, 15);
            this.lnkbtnSwitchPlan.TabIndex = 5;
            this.lnkbtnSwitchPlan.TabStop = true;
            this.lnkbtnSwitchPlan.Text = "Switch plan";
            this.lnkbtnSwitchPlan.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkbtnSwitchPlan_LinkClicked);
            // 
            // btnReleaseLicense
            // 
            this.btnReleaseLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReleaseLicense.Enabled = false;
            this.btnReleaseLicense.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReleaseLicense.Location = new System.Drawing.Point(297, 165);
            this.btnReleaseLicense.Name = "btnReleaseLicense";
            this.btnReleaseLicense.Size = new System.Drawing.Size(100, 28);
            this.btnReleaseLicense.TabIndex = 3;
            this.btnReleaseLicense.Text = "Release License";
            this.btnReleaseLicense.UseVisualStyleBackColor = true;
            this.btnReleaseLicense.Click += new System.EventHandler(this.btnReleaseLicense_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.ForeColor = System.Drawing.Color.DimGray;
            this.lblVersion.Location = new System.Drawing.Point(200, 30);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(225, 20);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "Version:";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lnkBrivaRelWeb
            // 
            this.lnkBrivaRelWeb.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.AutoSize = true;
            this.lnkBrivaRelWeb.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkBrivaRelWeb.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.Location = new System.Drawing.Point(12, 160);
            this.lnkBrivaRelWeb.Name = "lnkBrivaRelWeb";
            this.lnkBrivaRelWeb.Size = new System.Drawing.Size(100, 15);
            this.lnkBrivaRelWeb.TabIndex = 2;
            this.lnkBrivaRelWeb.TabStop = true;
            this.lnkBrivaRelWeb.Text = "Visit our website";
            this.lnkBrivaRelWeb.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkBrivaRelWeb_LinkClicked);
            // 
            // grAbout
            // 
            this.grAbout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grAbout.Controls.Add(this.pictureBox1);
            this.grAbout.Controls.Add(this.lblVersion);
            this.grAbout.Controls.Add(this.lblInfo);
            this.grAbout.Controls.Add(this.lnkBrivaRelWeb);
            this.grAbout.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grAbout.ForeColor = System.Drawing.Color.Gray;
            this.grAbout.Location = new System.Drawing.Point(12, 12);
            this.grAbout.Name = "grAbout";
            this.grAbout.Size = new System.Drawing.Size(440, 190);
            this.grAbout.TabIndex = 0;
            this.grAbout.TabStop = false;
            this.grAbout.Text = "About";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::BrivaRel.Properties.Resources.BrivaRelLogo180x38;
            this.pictureBox1.Location = new System.Drawing.Point(15, 25);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(180, 38);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // picPlanLogo
            // 
            this.picPlanLogo.ErrorImage = null;
            this.picPlanLogo.Image = ((System.Drawing.Image)(resources.GetObject("picPlanLogo.Image")));
            this.picPlanLogo.InitialImage = null;
            this.picPlanLogo.Location = new System.Drawing.Point(15, 25);
            this.picPlanLogo.Name = "picPlanLogo";
            this.picPlanLogo.Size = new System.Drawing.Size(120, 30);
            this.picPlanLogo.TabIndex = 6;
            this.picPlanLogo.TabStop = false;
            // 
            // btnAdvancedLicenseSettings
            // 
            this.btnAdvancedLicenseSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdvancedLicenseSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAdvancedLicenseSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnAdvancedLicenseSettings.Image")));
            this.btnAdvancedLicenseSettings.Location = new System.Drawing.Point(403, 165);
            this.btnAdvancedLicenseSettings.Name = "btnAdvancedLicenseSettings";
            this.btnAdvancedLicenseSettings.Size = new System.Drawing.Size(28, 28);
            this.btnAdvancedLicenseSettings.TabIndex = 4;
            this.btnAdvancedLicenseSettings.UseVisualStyleBackColor = true;
            this.btnAdvancedLicenseSettings.Click += new System.EventHandler(this.btnAdvancedLicenseSettings_Click);
            // 
            // dlgAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(464, 470);
            this.Controls.Add(this.grAbout);
            this.Controls.Add(this.grpLicense);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAbout";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.Load += new System.EventHandler(this.dlgAbout_Load);
            this.grpLicense.ResumeLayout(false);
            this.grpLicense.PerformLayout();
            this.grAbout.ResumeLayout(false);
            this.grAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnEnterKey;
        private System.Windows.Forms.Button btnGenerateMachineKey;
        private System.Windows.Forms.TextBox txtLicense;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.GroupBox grpLicense;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.LinkLabel lnkBrivaRelWeb;
        private System.Windows.Forms.Button btnReleaseLicense;
        private System.Windows.Forms.LinkLabel lnkbtnSwitchPlan;
        private System.Windows.Forms.GroupBox grAbout;
        private System.Windows.Forms.Button btnAdvancedLicenseSettings;
        private System.Windows.Forms.PictureBox picPlanLogo;
    }
}
