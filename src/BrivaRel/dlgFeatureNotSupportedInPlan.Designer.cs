using System;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    partial class dlgFeatureNotSupportedInPlan
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgFeatureNotSupportedInPlan));
            this.btnOk = new System.Windows.Forms.Button();
            this.lblUpgradeText = new System.Windows.Forms.Label();
            this.lblCurrentPlan = new System.Windows.Forms.Label();
            this.picPlanLogo = new System.Windows.Forms.PictureBox();
            this.lnkPricePlanDetails = new System.Windows.Forms.LinkLabel();
            this.lblUnsupportedFeatureText = new System.Windows.Forms.Label();
            this.grUpgrade = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblUnsupportedFeatureName = new System.Windows.Forms.Label();
            this.grpCurrentPlan = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).BeginInit();
            this.grUpgrade.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(483, 305);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(68, 29);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblUpgradeText
            // 
            this.lblUpgradeText.AutoSize = false;
            this.lblUpgradeText.Font = new System.Drawing.Font("Georgia", 9.75F);
            this.lblUpgradeText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblUpgradeText.Location = new System.Drawing.Point(54, 106);
            this.lblUpgradeText.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUpgradeText.Name = "lblUpgradeText";
            this.lblUpgradeText.Size = new System.Drawing.Size(290, 48);
            this.lblUpgradeText.TabIndex = 12;
            this.lblUpgradeText.Text = "You must upgrade to";
            // 
            // lblCurrentPlan
            // 
            this.lblCurrentPlan.AutoSize = true;
            this.lblCurrentPlan.Font = new System.Drawing.Font("Georgia", 9.75F);
            this.lblCurrentPlan.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCurrentPlan.Location = new System.Drawing.Point(54, 53);
            this.lblCurrentPlan.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCurrentPlan.Name = "lblCurrentPlan";
            this.lblCurrentPlan.Size = new System.Drawing.Size(281, 48);
            this.lblCurrentPlan.TabIndex = 15;
            this.lblCurrentPlan.Text = "Your current plan is";
            // 
            // picPlanLogo
            // 
            this.picPlanLogo.ErrorImage = null;
            this.picPlanLogo.Image = ((System.Drawing.Image)(resources.GetObject("picPlanLogo.Image")));
            this.picPlanLogo.InitialImage = null;
            this.picPlanLogo.Location = new System.Drawing.Point(354, 26);
            this.picPlanLogo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.picPlanLogo.Name = "picPlanLogo";
            this.picPlanLogo.Size = new System.Drawing.Size(138, 128);
            this.picPlanLogo.TabIndex = 17;
            this.picPlanLogo.TabStop = false;
            // 
            // lnkPricePlanDetails
            // 
            this.lnkPricePlanDetails.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkPricePlanDetails.AutoSize = true;
            this.lnkPricePlanDetails.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkPricePlanDetails.Font = new System.Drawing.Font("Georgia", 9.75F);
            this.lnkPricePlanDetails.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkPricePlanDetails.Location = new System.Drawing.Point(54, 240);
            this.lnkPricePlanDetails.Name = "lnkPricePlanDetails";
            this.lnkPricePlanDetails.Size = new System.Drawing.Size(152, 48);
            this.lnkPricePlanDetails.TabIndex = 18;
            this.lnkPricePlanDetails.TabStop = true;
            this.lnkPricePlanDetails.Text = "Price Plan Details";
            this.lnkPricePlanDetails.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkPricePlanDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkPricePlanDetails_LinkClicked);
            // 
            // lblUnsupportedFeatureText
            // 
            this.lblUnsupportedFeatureText.AutoSize = true;
            this.lblUnsupportedFeatureText.Font = new System.Drawing.Font("Georgia", 9.75F);
            this.lblUnsupportedFeatureText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblUnsupportedFeatureText.Location = new System.Drawing.Point(123, 0);
            this.lblUnsupportedFeatureText.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUnsupportedFeatureText.Name = "lblUnsupportedFeatureText";
            this.lblUnsupportedFeatureText.Size = new System.Drawing.Size(63, 48);
            this.lblUnsupportedFeatureText.TabIndex = 1;
            this.lblUnsupportedFeatureText.Text = "text";
            // 
            // grUpgrade
            // 
            this.grUpgrade.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.grUpgrade.Controls.Add(this.picPlanLogo);
            this.grUpgrade.Controls.Add(this.lblUpgradeText);
            this.grUpgrade.Controls.Add(this.lnkPricePlanDetails);
            this.grUpgrade.Controls.Add(this.tableLayoutPanel1);
            this.grUpgrade.Controls.Add(this.lblCurrentPlan);
            this.grUpgrade.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grUpgrade.ForeColor = System.Drawing.Color.Gray;
            this.grUpgrade.Location = new System.Drawing.Point(17, 11);
            this.grUpgrade.Name = "grUpgrade";
            this.grUpgrade.Size = new System.Drawing.Size(534, 284);
            this.grUpgrade.TabIndex = 18;
            this.grUpgrade.TabStop = false;
            this.grUpgrade.Text = "Upgrade Required ";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.Bottom)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblUnsupportedFeatureName, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblUnsupportedFeatureText, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 156);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 48.95728F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(500, 70);
            this.tableLayoutPanel1.TabIndex = 19;
            // 
            // lblUnsupportedFeatureName
            // 
            this.lblUnsupportedFeatureName.AutoSize = true;
            this.lblUnsupportedFeatureName.Font = new System.Drawing.Font("Georgia", 9.75F);
            this.lblUnsupportedFeatureName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblUnsupportedFeatureName.Location = new System.Drawing.Point(4, 0);
            this.lblUnsupportedFeatureName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUnsupportedFeatureName.Name = "lblUnsupportedFeatureName";
            this.lblUnsupportedFeatureName.Size = new System.Drawing.Size(111, 48);
            this.lblUnsupportedFeatureName.TabIndex = 2;
            this.lblUnsupportedFeatureName.Text = "name";
            // 
            // grpCurrentPlan
            // 
            this.grpCurrentPlan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.grpCurrentPlan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grpCurrentPlan.ForeColor = System.Drawing.Color.Gray;
            this.grpCurrentPlan.Location = new System.Drawing.Point(23, -67);
            this.grpCurrentPlan.Name = "grpCurrentPlan";
            this.grpCurrentPlan.Size = new System.Drawing.Size(534, 284);
            this.grpCurrentPlan.TabIndex = 19;
            this.grpCurrentPlan.TabStop = false;
            this.grpCurrentPlan.Text = "Upgrade Required";
            this.grpCurrentPlan.Visible = false;
            // 
            // dlgFeatureNotSupportedInPlan
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(576, 345);
            this.Controls.Add(this.grpCurrentPlan);
            this.Controls.Add(this.grUpgrade);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgFeatureNotSupportedInPlan";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Upgrade Required";
            this.Load += new System.EventHandler(this.dlgFeatureNotSupportedInPlan_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).EndInit();
            this.grUpgrade.ResumeLayout(false);
            this.grUpgrade.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.PictureBox picPlanLogo;

        #region Private fields and properties

        /// <summary>
        /// Address of the price plan details page
        /// </summary>
        private const string cPRICEPLANDETAILSURL = "https://www.pricing.example/plans?version=";

        /// <summary>
        /// The current plan
        /// </summary>
        private BrivaRel.GarvaNor.PlanNames _selectedPlan { get; set; }

        /// <summary>
        /// The plan needed for the feature
        /// </summary>
        private BrivaRel.GarvaNor.PlanNames _upgradeToPlan { get; set; }

        private BrivaRel.GarvaNor.FeatureNames _feature { get; set; }

        // Private Variable to determine the behavior of the Dialog Window
        private DialogViewEnum _showDialogType { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates an instance of the upgrade dialog
        /// </summary>
        /// <param name="Feature"></param>
        /// <param name="CurrentPlan"></param>
        /// <param name="PlanThatIsNeededForFeature"></param>
        /// <param name="ShowDialogType"></param>
        public dlgFeatureNotSupportedInPlan(
            BrivaRel.GarvaNor.FeatureNames Feature, 
            BrivaRel.GarvaNor.PlanNames CurrentPlan, 
            BrivaRel.GarvaNor.PlanNames PlanThatIsNeededForFeature,
            DialogViewEnum ShowDialogType)
        {
            _feature = Feature;
            _selectedPlan = CurrentPlan;
            _upgradeToPlan = PlanThatIsNeededForFeature;
            _showDialogType = ShowDialogType;
            InitializeComponent();
        }

        /// <summary>
        /// Creates an instance of the upgrade dialog without a specific feature
        /// </summary>
        /// <param name="CurrentPlan"></param>
        public dlgFeatureNotSupportedInPlan(
            BrivaRel.GarvaNor.PlanNames CurrentPlan, 
            BrivaRel.GarvaNor.PlanNames PlanThatIsNeededForFeature,
            DialogViewEnum ShowDialogType)
        {
            _selectedPlan = CurrentPlan;
            _upgradeToPlan = PlanThatIsNeededForFeature;
            _showDialogType = ShowDialogType;
            InitializeComponent();
        }

        #endregion

        #region Event Handlers
        private void dlgFeatureNotSupportedInPlan_Load(object sender, EventArgs e)
        {
            try
            {
                string PlanNameForMessage = Globals.SSAddIn.CurrentLicensePlan.GetPlanName(_upgradeToPlan);
                if (_showDialogType == DialogViewEnum.SelectedFeatureNotSupported)
                {
                    string FeatureDescription = Globals.SSAddIn.CurrentLicensePlan.GetFeatureDescription(_feature);
                    lblUnsupportedFeatureText.Text = Constants.cNOEXCEPTION;
                    lblUpgradeText.Text = Constants.cUPGRADETOMESSAGE + FeatureDescription + Constants.cTOUSEFEATUREMESSAGE + PlanNameForMessage + "?";
                    lblUnsupportedFeatureName.Text = FeatureDescription;
                    lnkPricePlanDetails.Text = Constants.cPLANDETAILSLABEL1 + PlanNameForMessage + "?";
                }
                if (_showDialogType == DialogViewEnum.DocumentWithUnsupportedFeatureOpened)
                {
                    lblUnsupportedFeatureText.Text = Constants.cUNSUPPORTEDFEATURESEXCEPTION1 + PlanNameForMessage + Constants.cUNSUPPORTEDFEATURESEXCEPTION2;
                    lblUpgradeText.Text = Constants.cUPGRADETOMESSAGE + PlanNameForMessage + Constants.cTOUSEDOCTESTFEATURESMESSAGE;
                    lblUnsupportedFeatureName.Text = "";
                }

                // set the plan logo for the current plan
                switch (_selectedPlan)
                {
                    case GarvaNor.PlanNames.Classic:
                        picPlanLogo.Image = global::BrivaRel.Properties.Resources.BrivaRelClassicLogo;
                        break;
                    case GarvaNor.PlanNames.Basic:
                        picPlanLogo.Image = global::BrivaRel.Properties.Resources.BrivaRelBasicLogo;
                        break;
                    case GarvaNor.PlanNames.Pro:
                        picPlanLogo.Image = global::BrivaRel.Properties.Resources.BrivaRelProLogo;
                        break;
                    case GarvaNor.PlanNames.Premium:
                        picPlanLogo.Image = global::BrivaRel.Properties.Resources.BrivaRelPremiumLogo;
                        break;
                    case GarvaNor.PlanNames.Enterprise:
                        picPlanLogo.Image = global::BrivaRel.Properties.Resources.BrivaRelEnterpriseLogo;
                        break;
                }


            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.cOPENAREVIEWEXCEPTION);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.cOPENAREVIEWEXCEPTION);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.cOPENAREVIEWEXCEPTION);
            }
        }

        private void lnkPricePlanDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(cPRICEPLANDETAILSURL + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.cOPENAREVIEWEXCEPTION);
            }
        }
        #endregion


        /// <summary>
        /// This Enum defines how the dialog is shown.
        /// </summary>
        public enum DialogViewEnum
        {
            SelectedFeatureNotSupported = 0,
            DocumentWithUnsupportedFeatureOpened = 1
        }

        private System.Windows.Forms.LinkLabel lnkPricePlanDetails;
        private System.Windows.Forms.Label lblUnsupportedFeatureText;
        private System.Windows.Forms.GroupBox grUpgrade;
        private System.Windows.Forms.Label lblUnsupportedFeatureName;
        private System.Windows.Forms.GroupBox grpCurrentPlan;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblCurrentPlan;
        private System.Windows.Forms.Label lblUpgradeText;
    }
}
