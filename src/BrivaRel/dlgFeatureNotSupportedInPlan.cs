/*
 * Shows an upgrade prompt saying that a feature, or an opened document, needs a higher license
 * plan than the user's current one. The constructors store the feature, current plan, required
 * plan and view mode, then build the controls. The Load handler later reads those stored values to
 * fill the labels, the link text and the plan logo through the add-in's license plan lookups. The
 * OK button closes the dialog with an OK result, and the link opens a plans web page tagged with
 * the add-in version. Errors in each handler are logged and shown as warnings rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using static BrivaRel.GarvaNor;

namespace BrivaRel
{
    public class dlgFeatureNotSupportedInPlan : Form
    {
        private System.ComponentModel.IContainer components;
        private Button btnOk;
        private PictureBox picPlanLogo;
        private Label lblCurrentPlan;
        private Label lblUpgradeText;
        private LinkLabel lnkPricePlanDetails;
        private Label lblUnsupportedFeatureText;
        private GroupBox grUpgrade;
        private Label lblUnsupportedFeatureName;
        private GroupBox grpCurrentPlan;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Set only by the constructors and read only in the Load handler, which runs after the
        /// controls exist.
        /// </summary>
        private FeatureNames _feature { get; set; }
        private PlanNames _selectedPlan { get; set; }
        private PlanNames _upgradeToPlan { get; set; }
        private DialogViewEnum _showDialogType { get; set; }

        public dlgFeatureNotSupportedInPlan(
            FeatureNames Feature,
            PlanNames CurrentPlan,
            PlanNames PlanThatIsNeededForFeature,
            DialogViewEnum ShowDialogType)
        {
            _feature = Feature;
            _selectedPlan = CurrentPlan;
            _upgradeToPlan = PlanThatIsNeededForFeature;
            _showDialogType = ShowDialogType;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves _feature at its FeatureNames default. Load reads _feature only in the
        /// SelectedFeatureNotSupported view, so this overload suits the document view.
        /// </summary>
        public dlgFeatureNotSupportedInPlan(
            PlanNames CurrentPlan,
            PlanNames PlanThatIsNeededForFeature,
            DialogViewEnum ShowDialogType)
        {
            _selectedPlan = CurrentPlan;
            _upgradeToPlan = PlanThatIsNeededForFeature;
            _showDialogType = ShowDialogType;
            InitializeComponent();
        }

        private void dlgFeatureNotSupportedInPlan_Load(object sender, EventArgs e)
        {
            try
            {
                // Looked up once before branching because both views put the required plan's name
                // into their text. If the lookup throws, the catch runs and the designer
                // placeholder text stays visible.
                string PlanNameForNeededFeature = Globals.SSAddIn.CurrentLicensePlan.GetPlanName(_upgradeToPlan);

                if (_showDialogType == DialogViewEnum.SelectedFeatureNotSupported)
                {
                    string FeatureName = Globals.SSAddIn.CurrentLicensePlan.GetFeatureDescription(_feature);

                    lblUnsupportedFeatureText.Text = "The feature that you are trying to use is not available with your current plan:";
                    lblUpgradeText.Text = "Unavailable Feature: " + FeatureName + "\r\n\r\nIf you wish to use this feature, the minimum" +
                                                       " plan needed is " + PlanNameForNeededFeature + " plan";

                    lblUnsupportedFeatureName.Text = FeatureName;
                    lnkPricePlanDetails.Text = "Buy " + PlanNameForNeededFeature + " plan";
                }

                // The link text is not changed here, so in this view it keeps the designer's "Buy
                // plan" text. A view value matching neither branch leaves every label as designed.
                if (_showDialogType == DialogViewEnum.DocumentWithUnsupportedFeatureOpened)
                {
                    lblUnsupportedFeatureText.Text = "This document cannot be opened by your current plan. You must upgrade to " + PlanNameForNeededFeature + " in order to use this document.";
                    lblUpgradeText.Text = "You must upgrade to at least " + PlanNameForNeededFeature + " in order to use this document.";
                    lblUnsupportedFeatureName.Text = "";
                }

                //The logo of the plan
                if (_selectedPlan == PlanNames.Classic)
                {
                    // The logo follows the current plan, not the required one. Any plan outside
                    // these five keeps the image loaded from resources in InitializeComponent.
                    picPlanLogo.Image = Properties.Resources.BrivaRelClassicLogo;
                }
                else if (_selectedPlan == PlanNames.Basic)
                {
                    picPlanLogo.Image = Properties.Resources.BrivaRelBasicLogo;
                }
                else if (_selectedPlan == PlanNames.Pro)
                {
                    picPlanLogo.Image = Properties.Resources.BrivaRelProLogo;
                }
                else if (_selectedPlan == PlanNames.Premium)
                {
                    picPlanLogo.Image = Properties.Resources.BrivaRelPremiumLogo;
                }
                else if (_selectedPlan == PlanNames.Enterprise)
                {
                    picPlanLogo.Image = Properties.Resources.BrivaRelEnterpriseLogo;
                }
            }
            catch (Exception ee)
            {
                // Logs the full exception with this handler's name, then warns. The form still
                // opens, showing whatever text was set before the failure.
                AddinUtilities.HandleError(ee.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not load dialog. See add-in logs for details.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // btnOk also has DialogResult.OK set in the designer and is both AcceptButton and
                // CancelButton, so Enter, Esc and this click all end with an OK result.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ee)
            {
                AddinUtilities.HandleError(ee.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not load parent dialog. See add-in logs for details.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ee)
            {
                AddinUtilities.HandleError(ee.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not cancel dialog. See add-in logs for details.");
            }
        }

        private void lnkPricePlanDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Appends the add-in version as a query value. A failure to start the browser is
                // logged and reported instead of closing the dialog.
                Process.Start(@"https://www.vendor.example/BrivaRelPlans?ver=" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ee)
            {
                AddinUtilities.HandleError(ee.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not open website. See add-in logs for details.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on explicit disposal; the base call releases
            // the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The upgrade group holds the logo, texts, link and a two-row table, with the explanation
        /// in row 0 and the bold feature name in row 1. The current-plan group sits at the same
        /// position but is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgFeatureNotSupportedInPlan));
            this.btnOk = new Button();
            this.lblUpgradeText = new Label();
            this.lblCurrentPlan = new Label();
            this.picPlanLogo = new PictureBox();
            this.lnkPricePlanDetails = new LinkLabel();
            this.lblUnsupportedFeatureText = new Label();
            this.grUpgrade = new GroupBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.lblUnsupportedFeatureName = new Label();
            this.grpCurrentPlan = new GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).BeginInit();
            this.grUpgrade.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new Point(389, 227);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // lblUpgradeText
            // 
            this.lblUpgradeText.AutoSize = true;
            this.lblUpgradeText.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblUpgradeText.ForeColor = SystemColors.ControlText;
            this.lblUpgradeText.Location = new Point(15, 80);
            this.lblUpgradeText.Margin = new Padding(3, 0, 3, 0);
            this.lblUpgradeText.Name = "lblUpgradeText";
            this.lblUpgradeText.Size = new Size(75, 15);
            this.lblUpgradeText.TabIndex = 1;
            this.lblUpgradeText.Text = "Upgrade text";
            // 
            // lblCurrentPlan
            // 
            this.lblCurrentPlan.AutoSize = true;
            this.lblCurrentPlan.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentPlan.ForeColor = SystemColors.ControlText;
            this.lblCurrentPlan.Location = new Point(15, 170);
            this.lblCurrentPlan.Margin = new Padding(3, 0, 3, 0);
            this.lblCurrentPlan.Name = "lblCurrentPlan";
            this.lblCurrentPlan.Size = new Size(120, 15);
            this.lblCurrentPlan.TabIndex = 2;
            this.lblCurrentPlan.Text = "Your current plan is";
            // 
            // picPlanLogo
            // 
            this.picPlanLogo.ErrorImage = null;
            this.picPlanLogo.Image = ((Image)(resources.GetObject("picPlanLogo.Image")));
            this.picPlanLogo.InitialImage = null;
            this.picPlanLogo.Location = new Point(326, 22);
            this.picPlanLogo.Margin = new Padding(3, 3, 3, 3);
            this.picPlanLogo.Name = "picPlanLogo";
            this.picPlanLogo.Size = new Size(120, 40);
            this.picPlanLogo.TabIndex = 3;
            this.picPlanLogo.TabStop = false;
            // 
            // lnkPricePlanDetails
            // 
            this.lnkPricePlanDetails.ActiveLinkColor = Color.SteelBlue;
            this.lnkPricePlanDetails.AutoSize = true;
            this.lnkPricePlanDetails.DisabledLinkColor = Color.SteelBlue;
            this.lnkPricePlanDetails.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lnkPricePlanDetails.LinkColor = Color.SteelBlue;
            this.lnkPricePlanDetails.Location = new Point(15, 145);
            this.lnkPricePlanDetails.Name = "lnkPricePlanDetails";
            this.lnkPricePlanDetails.Size = new Size(55, 15);
            this.lnkPricePlanDetails.TabIndex = 4;
            this.lnkPricePlanDetails.TabStop = true;
            this.lnkPricePlanDetails.Text = "Buy plan";
            this.lnkPricePlanDetails.VisitedLinkColor = Color.SteelBlue;
            this.lnkPricePlanDetails.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkPricePlanDetails_LinkClicked);
            // 
            // lblUnsupportedFeatureText
            // 
            this.lblUnsupportedFeatureText.AutoSize = true;
            this.lblUnsupportedFeatureText.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblUnsupportedFeatureText.ForeColor = SystemColors.ControlText;
            this.lblUnsupportedFeatureText.Location = new Point(3, 0);
            this.lblUnsupportedFeatureText.Margin = new Padding(3, 0, 3, 0);
            this.lblUnsupportedFeatureText.Name = "lblUnsupportedFeatureText";
            this.lblUnsupportedFeatureText.Size = new Size(280, 30);
            this.lblUnsupportedFeatureText.TabIndex = 5;
            this.lblUnsupportedFeatureText.Text = "The feature that you are trying to use is not available with your current plan:";
            // 
            // grUpgrade
            // 
            this.grUpgrade.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.grUpgrade.Controls.Add(this.picPlanLogo);
            this.grUpgrade.Controls.Add(this.lblUpgradeText);
            this.grUpgrade.Controls.Add(this.lnkPricePlanDetails);
            this.grUpgrade.Controls.Add(this.tableLayoutPanel1);
            this.grUpgrade.Controls.Add(this.lblCurrentPlan);
            this.grUpgrade.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.grUpgrade.ForeColor = Color.Gray;
            this.grUpgrade.Location = new Point(12, 12);
            this.grUpgrade.Name = "grUpgrade";
            this.grUpgrade.Size = new Size(452, 205);
            this.grUpgrade.TabIndex = 1;
            this.grUpgrade.TabStop = false;
            this.grUpgrade.Text = "Upgrade plan";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblUnsupportedFeatureName, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblUnsupportedFeatureText, 0, 0);
            this.tableLayoutPanel1.Location = new Point(12, 22);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(300, 50);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // lblUnsupportedFeatureName
            // 
            this.lblUnsupportedFeatureName.AutoSize = true;
            this.lblUnsupportedFeatureName.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblUnsupportedFeatureName.ForeColor = SystemColors.ControlText;
            this.lblUnsupportedFeatureName.Location = new Point(3, 30);
            this.lblUnsupportedFeatureName.Margin = new Padding(3, 0, 3, 0);
            this.lblUnsupportedFeatureName.Name = "lblUnsupportedFeatureName";
            this.lblUnsupportedFeatureName.Size = new Size(85, 15);
            this.lblUnsupportedFeatureName.TabIndex = 7;
            this.lblUnsupportedFeatureName.Text = "Feature name";
            // 
            // grpCurrentPlan
            // 
            this.grpCurrentPlan.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.grpCurrentPlan.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.grpCurrentPlan.ForeColor = Color.Gray;
            this.grpCurrentPlan.Location = new Point(12, 12);
            this.grpCurrentPlan.Name = "grpCurrentPlan";
            this.grpCurrentPlan.Size = new Size(452, 60);
            this.grpCurrentPlan.TabIndex = 2;
            this.grpCurrentPlan.TabStop = false;
            this.grpCurrentPlan.Text = "Current plan";
            this.grpCurrentPlan.Visible = false;
            // 
            // dlgFeatureNotSupportedInPlan
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.White;
            this.CancelButton = this.btnOk;
            this.ClientSize = new Size(476, 264);
            this.Controls.Add(this.grpCurrentPlan);
            this.Controls.Add(this.grUpgrade);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgFeatureNotSupportedInPlan";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Upgrade plan";
            this.Load += new EventHandler(this.dlgFeatureNotSupportedInPlan_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).EndInit();
            this.grUpgrade.ResumeLayout(false);
            this.grUpgrade.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Selects which set of texts Load writes. Only these two values change the labels.
        /// </summary>
        public enum DialogViewEnum
        {
            SelectedFeatureNotSupported,
            DocumentWithUnsupportedFeatureOpened
        }
    }
}
