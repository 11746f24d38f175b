/*
 * Shows the add-in's About dialog: the version with installer type, the current license message
 * and plan logo, and buttons to enter a key, generate a machine key, deactivate the license, edit
 * proxy settings or switch the trial plan. Every action works on the shared license object and
 * plan held in Globals.SSAddIn, then calls UpdateControls to re-check the status and refresh which
 * controls are visible, enabled or labelled. On load, a listed set of evaluation, trial, expired
 * and invalid statuses starts ValidateAndReactivateLicenseAsync, which talks to the server in
 * background tasks and refreshes the dialog when it finishes. UpdateControls also compares the
 * license's application mode against the value captured at load and resets the active workbook and
 * ribbon when it differs. Each handler catches its own exceptions, logs them with the method name
 * and shows a warning instead of letting them escape.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Properties;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public class dlgAbout : Form
    {
        /// <summary>
        /// Disposed in Dispose; InitializeComponent never assigns it, so the null check there is
        /// what keeps Dispose from failing.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btnClose;
        private Button btnEnterKey;
        private Button btnGenerateMachineKey;
        private TextBox txtLicense;
        private Label lblInfo;
        private GroupBox grpLicense;
        private PictureBox pictureBox1;
        private Label lblVersion;
        private LinkLabel lnkBrivaRelWeb;
        private Button btnReleaseLicense;
        private LinkLabel lnkbtnSwitchPlan;
        private GroupBox grAbout;
        private Button btnAdvancedLicenseSettings;
        private PictureBox picPlanLogo;

        public dlgAbout()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Copied from the enter-key dialog after a key is accepted; when true, btnClose_Click
        /// opens the activation page in the browser, provided the status is an active one.
        /// </summary>
        private bool IsFirstTimeCommercialLicense { get; set; }
        /// <summary>
        /// Application mode captured in Load right after CheckLicenseStatus; UpdateControls
        /// compares the current mode against it to detect a change from any later license action.
        /// It is never reassigned, so after a change every later UpdateControls call repeats the
        /// workbook and ribbon update.
        /// </summary>
        private SSApplicationMode _licenseDesignerOrEditorBeforeLicenseCheck { get; set; }
        /// <summary>
        /// Reset to false in Load and set to true only when the user switches to a different trial
        /// plan; public so it can be read once the dialog has returned.
        /// </summary>
        public bool SwitchedToNewTrialPlan { get; set; }

        #region Events
        private void dlgAbout_Load(object sender, EventArgs e)
        {
            try
            {
                // Per-machine installs are labelled with the InnoSetup resource string, every
                // other installer type with the MSI one.
                string installerType;
                if (Globals.SSAddIn.InstallerType == InstallerType.PerMachine)
                    installerType = Resources.InnoSetup;
                else
                    installerType = Resources.MSI;
                var debugInfo = installerType;

                // Built from the version prefix resource, the add-in version, a space and the
                // installer label.
                lblVersion.Text = Resources.BrivaRelVersion + AddinUtilities.GetSSAddInVersion() + " " + debugInfo;
                SwitchedToNewTrialPlan = false;
                // The status must be checked before the mode is captured and before
                // UpdateControls, because both read state that this call sets on the license
                // object.
                var licenseIsValid=Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();
                _licenseDesignerOrEditorBeforeLicenseCheck = Globals.SSAddIn.BrivaRelLicense.IsLicenseDesignerOrEditor();

                // Controls first show the locally known status; the server check below may replace
                // them later.
                UpdateControls();
                // For these statuses the license text is replaced by a validating message and the
                // server check starts; for any other status, such as LICENSE_OK, the local result
                // stands.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.FREE_EVALUATION ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.DEV_LICENSE ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_TRIAL ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.EXPIRED_TRIAL ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_ACTIVATION_CODE ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.NEW_KEY_FORMAT ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_ALIASKEY ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.EXPIRED_SUBSCRIPTION ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.ALL_SEATS_IN_USE ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.VM_NOT_ALLOWED ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_CACHED_LICENSE
                )
                {
                    txtLicense.Text = Resources.ValidatingLicense;
                    // Not awaited: the async void method returns at its first await, so Load
                    // finishes and the dialog appears while the server calls run, and it resumes
                    // on the UI thread to refresh the controls.
                    ValidateAndReactivateLicenseAsync();
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and a warning shown, but the exception is swallowed, so the
                // dialog still opens.
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.OccurredWhenActivatedClose);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // open the activation page if this is the first commercial license activation
                if (IsFirstTimeCommercialLicense)
                {
                    // The browser page is skipped in a Remote Desktop session.
                    if (!SystemInformation.TerminalServerSession)
                    {
                        // Only these four active statuses open the page; any other result of the
                        // new key skips it.
                        if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.LICENSE_OK || 
                            Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.LICENSE_OK_TEMP ||
                            Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.ALREADY_ACTIVATED ||
                            Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.VALID_SUBSCRIPTION)
                        {
                            // The key and client ID in the query are read from the persisted
                            // application settings.
                            Process.Start("http://www.vendor.example/activationSuccess.aspx?activationKey="+ Globals.SSAddIn.objPersistedApplicationSettings.LicenseKey+"&clientID="+ Globals.SSAddIn.objPersistedApplicationSettings.ClientID);
                        }
                    }
                }

                // The ribbon's trial info button is brought in line with the final license state
                // every time the dialog closes through this handler.
                if (Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    Globals.Ribbons.BrivaRelRibbon.btnTrialInfo.Visible = true;
                else
                    Globals.Ribbons.BrivaRelRibbon.btnTrialInfo.Visible = false;

                // Sets OK although the designer gives btnClose a Cancel result, because this
                // assignment runs after the click and before Close.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.ClosingAboutDialog);
            }
        }

        private void btnEnterKey_Click(object sender, EventArgs e)
        {
            try
            {
                // The key dialog handles entry; this handler only reacts when it returns OK.
                dlgEnterLicenseKey dlgEnterKey = new dlgEnterLicenseKey();
                DialogResult result = dlgEnterKey.ShowDialog(this);
                // Checks the child dialog's DialogResult, which holds the same value ShowDialog
                // returned.
                if (dlgEnterKey.DialogResult == DialogResult.OK)
                {
                    // Reload from file and then re-check, in this order, so IsTrial and the plan
                    // lookup below see the newly entered key rather than the state read on open.
                    Globals.SSAddIn.BrivaRelLicense.ReadLicenseSettingsFromFile();
                    Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();
                    IsFirstTimeCommercialLicense = dlgEnterKey.IsFirstTimeCommercialLicense;
                    // save the plan
                    if (Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        // A key that leaves the license in trial always starts on the Classic
                        // plan, set in memory and as the trial plan saved to the settings file.
                        Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(PlanNames.Classic);
                        Globals.SSAddIn.BrivaRelLicense.SetCurrentTrialPlan(PlanNames.Classic.ToString());
                        Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                    }
                    else
                    {
                        // A paid key takes its plan from the key itself; nothing is written back
                        // to the file here.
                        Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(Globals.SSAddIn.BrivaRelLicense.GetLicensePlanFromLicenseKey());
                    }

                    UpdateControls();
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.EnteringLicenseKey);
            }
        }

        private void btnGenerateMachineKey_Click(object sender, EventArgs e)
        {
            try
            {
                // Modal over this dialog; no refresh follows, so the displayed status stays as it
                // was until another action calls UpdateControls.
                dlgGenerateMachineKey dlgCreateKey = new dlgGenerateMachineKey();
                dlgCreateKey.ShowDialog(this);
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.GeneratingMachineKey);
            }
        }

        private void btnReleaseLicense_Click(object sender, EventArgs e)
        {
            try
            {
                // OK is the default button, so Enter confirms the deactivation.
                if (MessageBox.Show(Resources.ConfirmDeactivateLicense,Resources.DeactivateLicense, MessageBoxButtons.OKCancel, 
                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                {
                    // Local settings are cleared only when the server confirms the release; on
                    // false nothing changes locally and no message is shown here.
                    if (Globals.SSAddIn.BrivaRelLicense.ReleaseLicenseOnServer())
                    {
                        Globals.SSAddIn.BrivaRelLicense.ClearLicenseSettingsOnLocalMachine(true);
                        MessageBox.Show(this, Resources.ShortSuccessfullyDeactivated);
                        // Read empty local settings and call Check license
                        Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();
                        // Runs after the re-check so the buttons and text match the now empty
                        // license state.
                        UpdateControls();
                    }
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.ReleasingYourLicense);
            }
        }

        private void btnAdvancedLicenseSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // The advanced dialog is owned by the Excel window rather than this form, and that
                // handle is released once the modal call returns.
                var xl = ExcelWorkbookUtilities.GetExcelWindow();
                // Receives the proxy settings object from the persisted application settings.
                dlgAdvancedLicenseSettings dlgAdvancedLicenseSettings = new dlgAdvancedLicenseSettings(Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings);
                dlgAdvancedLicenseSettings.ShowDialog(xl);
                xl.ReleaseHandle();
                // Refreshes afterwards so the dialog reflects any change made there.
                UpdateControls();
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.OccurredWhileUpdatingAdvLicSettings);
            }
        }

        private void lnkbtnSwitchPlan_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                dlgSwitchPlan dlgSwitchPlan = new dlgSwitchPlan(Globals.SSAddIn.CurrentLicensePlan.CurrentPlanName);
                DialogResult result = dlgSwitchPlan.ShowDialog(this);
                if (dlgSwitchPlan.DialogResult == DialogResult.OK)
                {
                    // Only lower plans have unsupported features and we need
                    // to check each workbook for unsupported features
                    if (dlgSwitchPlan.SelectedPlan.ToString() != Globals.SSAddIn.BrivaRelLicense.GetCurrentTrialPlan())
                    {
                        // Passed by ref into each workbook check; as soon as it holds any entry
                        // after a check, the features are listed and the handler returns without
                        // saving a plan or switching.
                        var unsupportedFeaturesInPlan = new System.Collections.Generic.List<SSLicensePlanFeature>();
                        foreach (var ssWb in Globals.SSAddIn.lstSSWorkbooks)
                        {
                            Globals.SSAddIn.CurrentLicensePlan.AreUnsupportedFeaturesUsedInDocument(ssWb.objPersistedDocSettings, ref unsupportedFeaturesInPlan, dlgSwitchPlan.SelectedPlan);
                            if (unsupportedFeaturesInPlan.Count > 0)
                            {
                                // One feature per line, each description wrapped in bullet
                                // characters, under two heading resources.
                                string msg = Resources.FeaturesNotSupported + Environment.NewLine +
                                             Environment.NewLine +
                                             Resources.FeaturesNotSupportedInPlans + Environment.NewLine +
                                             string.Join(Environment.NewLine,unsupportedFeaturesInPlan.Select(x=>"• "+x.FeatureDescription+"• "));

                                var res = MessageBox.Show(msg);
                                return;
                            }
                        }

                        // Order: flag, trial plan on the license object, save to file, then
                        // current plan in memory; only the logo is refreshed afterwards, not the
                        // other controls.
                        SwitchedToNewTrialPlan = true;
                        Globals.SSAddIn.BrivaRelLicense.SetCurrentTrialPlan(dlgSwitchPlan.SelectedPlan.ToString());
                        Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                        Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(dlgSwitchPlan.SelectedPlan);
                        
                        UpdatePlanLogo();
                    }
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.MessageSwitchingPlan);
            }
        }

        private void lnkBrivaRelWeb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the release notes page in the default browser with the running add-in
                // version as a query value.
                System.Diagnostics.Process.Start("http://www.vendor.example/releaseNotes.aspx?InAppVersion=" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.OccurredWhileUpdatingAdvLicSettings);
            }
        }

        private void dlgAbout_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Escape is also handled by CancelButton, which clicks btnClose.
                if (e.KeyCode == Keys.Escape)
                {
                    // Close the dialog
                    if (InvokeRequired)
                    {
                        // Off the UI thread the form is closed through BeginInvoke, which bypasses
                        // btnClose_Click and its ribbon update.
                        BeginInvoke(new Action(() => Close()));
                    }
                    else
                    {
                        // On the UI thread the normal close path runs, so the ribbon button and
                        // DialogResult are set as for a click.
                        btnClose.PerformClick();
                    }
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.OccurredWhenClosingBrivaRel);
            }
        }

        #endregion
        

        #region Private Functions
        private async void ValidateAndReactivateLicenseAsync()
        {
            // An expired subscription is first renewed on the server in a background task, then
            // saved to file back on the UI thread.
            if (Globals.SSAddIn.BrivaRelLicense.IsSubscriptionExpired())
            {
                await System.Threading.Tasks.Task.Run(() => Globals.SSAddIn.BrivaRelLicense.ReactivateSubscriptionOnServer());
                Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
            }

            // The server check runs off the UI thread; its return value is dropped and the outcome
            // is read from LicenseStatus afterwards.
            await System.Threading.Tasks.Task.Run(() => {var licenseChanged = Globals.SSAddIn.BrivaRelLicense.CheckIfLicenseChangedOnServer(); });
            // A denied or corrupted license clears local settings and logs it; any other status is
            // saved to file.
            if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.REACTIVATION_DENIED || Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.LICENSE_CORRUPTED)
            {
                // License was deactivated on server. remove license settings on client
                Globals.SSAddIn.BrivaRelLicense.ClearLicenseSettingsOnLocalMachine(false);
                LogHandler.LogInfo($"License was deactivated on server. Need to clear license on client", "License settings cleared on client");
            }
            else
                Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();

            // Re-checks after the clear or save so UpdateControls shows the final status and
            // message in place of the validating text.
            Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();
            UpdateControls();
        }

        private void UpdateControls()
        {
            try
            {
                // Logo first, because UpdatePlanLogo may reset the current plan from settings
                // before anything else reads it.
                UpdatePlanLogo();

                // Show Switch plan link depending on Trial status
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.FREE_EVALUATION)
                {
                    // The switch plan link is hidden only for FREE_EVALUATION; every other status
                    // shows it.
                    lnkbtnSwitchPlan.Visible = false;
                }
                else
                {
                    lnkbtnSwitchPlan.Visible = true;
                }

                // Key-format errors relabel the enter button for another attempt and disable
                // machine key generation, which every other status enables.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_ACTIVATION_CODE
                    || Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_ALIASKEY
                    || Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.NEW_KEY_FORMAT)
                {
                    btnEnterKey.Text = Resources.EnterKeyAgain;
                    btnGenerateMachineKey.Enabled = false;
                }
                else
                {
                    btnEnterKey.Text = Resources.EnterKey;
                    btnGenerateMachineKey.Enabled = true;
                }

                // Deactivation is enabled only for statuses outside this list; the designer starts
                // the button disabled until this runs.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.FREE_EVALUATION ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_TRIAL ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.EXPIRED_TRIAL ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.EXPIRED_SUBSCRIPTION ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.DEV_LICENSE ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_ACTIVATION_CODE ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.NEW_KEY_FORMAT ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_ALIASKEY ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == ActivationStatusCode.INVALID_CACHED_LICENSE)
                {
                    btnReleaseLicense.Enabled = false;
                }
                else
                {
                    btnReleaseLicense.Enabled = true;
                }

                // The license message overwrites any earlier text, including the validating
                // message set in Load.
                txtLicense.Text = Globals.SSAddIn.BrivaRelLicense.LicenseMessage;
                // A note is appended on a new line when the license came from the development
                // server.
                if (Globals.SSAddIn.BrivaRelLicense.IsUsingDevLicenseServer())
                {
                    txtLicense.Text += Environment.NewLine+Resources.NOTE_ThisIsALicenseFromDevelopmentServer;
                }

                // If license changed from Designer/Editor or vice-versa, we need to update our ribbon including our user mode dependent ribbon
                if (Globals.SSAddIn.BrivaRelLicense.IsLicenseDesignerOrEditor() != _licenseDesignerOrEditorBeforeLicenseCheck)
                {
                    // If ActiveWorkbook was DESIGNER and license changed to EDITOR then need to change our app mode to EDITOR
                    // Otherwise DESIGNER mode will be enabled until user clicks on a worksheet that will trigger our mode check
                    if (Globals.SSAddIn.BrivaRelLicense.IsLicenseDesignerOrEditor() == SSApplicationMode.DataUser)
                    {
                        // Only a tracked active workbook that is in design mode is switched to
                        // user mode; a null result is skipped.
                        var ssWb = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                        if (ssWb != null && ssWb.objDocumentUserMode == SSDocumentMode.DesignMode)
                        {
                            ssWb.objDocumentUserMode = SSDocumentMode.UserMode;
                            ssWb.DisableDesignerMode();
                        }
                    }

                    // The ribbon is set up again whenever the mode differs from the one captured
                    // at load, in either direction.
                    Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.OccurredWhileUpdatingAdvLicSettings);
            }
        }
        private void UpdatePlanLogo()
        {
            try
            {
                picPlanLogo.Visible = true;
                // Outside a valid or expired trial, the plan is reset from the CurrentTrialPlan
                // setting; Enum.Parse throws on a name that is not a PlanNames member, and the
                // catch then shows a warning and leaves the logo as it was.
                if (!Globals.SSAddIn.BrivaRelLicense.IsValidTrial() && !Globals.SSAddIn.BrivaRelLicense.IsExpiredTrial())
                {
                    var currentTrialPlan=(PlanNames) Enum.Parse(typeof(PlanNames),Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings().CurrentTrialPlan);
                    Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(currentTrialPlan);
                }

                // The first matching plan flag picks the image; if none matches, the previous
                // image stays.
                if (Globals.SSAddIn.CurrentLicensePlan.IsBasicPlan)
                    picPlanLogo.Image = Resources.BrivaRelBasicLogo;
                else if (Globals.SSAddIn.CurrentLicensePlan.IsProPlan)
                    picPlanLogo.Image = Resources.BrivaRelProLogo;
                else if (Globals.SSAddIn.CurrentLicensePlan.IsPremiumPlan)
                    picPlanLogo.Image = Resources.BrivaRelPremiumLogo;
                else if (Globals.SSAddIn.CurrentLicensePlan.IsEnterprisePlan)
                    picPlanLogo.Image = Resources.BrivaRelEnterpriseLogo;
                else if (Globals.SSAddIn.CurrentLicensePlan.IsClassicPlan)
                    picPlanLogo.Image = Resources.BrivaRelClassicLogo;
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.OccurredWhileUpdatingAdvLicSettings);
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes the designer container when present, then lets the base form dispose itself and
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout; the deactivate and machine key buttons start disabled so that their
        /// real state comes from UpdateControls in Load. btnClose is the CancelButton, and Load and
        /// KeyDown are wired near the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgAbout));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnEnterKey = new System.Windows.Forms.Button();
            this.btnGenerateMachineKey = new System.Windows.Forms.Button();
            this.txtLicense = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.grpLicense = new System.Windows.Forms.GroupBox();
            this.picPlanLogo = new System.Windows.Forms.PictureBox();
            this.lnkbtnSwitchPlan = new System.Windows.Forms.LinkLabel();
            this.btnAdvancedLicenseSettings = new System.Windows.Forms.Button();
            this.btnReleaseLicense = new System.Windows.Forms.Button();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lnkBrivaRelWeb = new System.Windows.Forms.LinkLabel();
            this.grAbout = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.grpLicense.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).BeginInit();
            this.grAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(397, 426);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 27);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnEnterKey
            // 
            this.btnEnterKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEnterKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnterKey.Location = new System.Drawing.Point(15, 185);
            this.btnEnterKey.Name = "btnEnterKey";
            this.btnEnterKey.Size = new System.Drawing.Size(110, 27);
            this.btnEnterKey.TabIndex = 1;
            this.btnEnterKey.Text = "Enter key";
            this.btnEnterKey.UseVisualStyleBackColor = true;
            this.btnEnterKey.Click += new System.EventHandler(this.btnEnterKey_Click);
            // 
            // btnGenerateMachineKey
            // 
            this.btnGenerateMachineKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnGenerateMachineKey.Enabled = false;
            this.btnGenerateMachineKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGenerateMachineKey.Location = new System.Drawing.Point(131, 185);
            this.btnGenerateMachineKey.Name = "btnGenerateMachineKey";
            this.btnGenerateMachineKey.Size = new System.Drawing.Size(150, 27);
            this.btnGenerateMachineKey.TabIndex = 2;
            this.btnGenerateMachineKey.Text = "Generate machine key";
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
            this.txtLicense.Location = new System.Drawing.Point(15, 25);
            this.txtLicense.Multiline = true;
            this.txtLicense.Name = "txtLicense";
            this.txtLicense.ReadOnly = true;
            this.txtLicense.Size = new System.Drawing.Size(430, 100);
            this.txtLicense.TabIndex = 0;
            this.txtLicense.Text = "License information";
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblInfo.Location = new System.Drawing.Point(15, 72);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(430, 66);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Update and insert data in SQL Server databases directly from your Excel spreadsheets.";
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
            this.grpLicense.Location = new System.Drawing.Point(12, 190);
            this.grpLicense.Name = "grpLicense";
            this.grpLicense.Size = new System.Drawing.Size(460, 225);
            this.grpLicense.TabIndex = 2;
            this.grpLicense.TabStop = false;
            this.grpLicense.Text = "License";
            // 
            // picPlanLogo
            // 
            this.picPlanLogo.ErrorImage = null;
            this.picPlanLogo.Image = ((System.Drawing.Image)(resources.GetObject("picPlanLogo.Image")));
            this.picPlanLogo.InitialImage = null;
            this.picPlanLogo.Location = new System.Drawing.Point(15, 135);
            this.picPlanLogo.Name = "picPlanLogo";
            this.picPlanLogo.Size = new System.Drawing.Size(150, 40);
            this.picPlanLogo.TabIndex = 6;
            this.picPlanLogo.TabStop = false;
            // 
            // lnkbtnSwitchPlan
            // 
            this.lnkbtnSwitchPlan.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkbtnSwitchPlan.AutoSize = true;
            this.lnkbtnSwitchPlan.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkbtnSwitchPlan.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.Location = new System.Drawing.Point(180, 148);
            this.lnkbtnSwitchPlan.Name = "lnkbtnSwitchPlan";
            this.lnkbtnSwitchPlan.Size = new System.Drawing.Size(70, 15);
            this.lnkbtnSwitchPlan.TabIndex = 5;
            this.lnkbtnSwitchPlan.TabStop = true;
            this.lnkbtnSwitchPlan.Text = "Switch plan";
            this.lnkbtnSwitchPlan.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnSwitchPlan.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkbtnSwitchPlan_LinkClicked);
            // 
            // btnAdvancedLicenseSettings
            // 
            this.btnAdvancedLicenseSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdvancedLicenseSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAdvancedLicenseSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnAdvancedLicenseSettings.Image")));
            this.btnAdvancedLicenseSettings.Location = new System.Drawing.Point(415, 185);
            this.btnAdvancedLicenseSettings.Name = "btnAdvancedLicenseSettings";
            this.btnAdvancedLicenseSettings.Size = new System.Drawing.Size(30, 27);
            this.btnAdvancedLicenseSettings.TabIndex = 4;
            this.btnAdvancedLicenseSettings.UseVisualStyleBackColor = true;
            this.btnAdvancedLicenseSettings.Click += new System.EventHandler(this.btnAdvancedLicenseSettings_Click);
            // 
            // btnReleaseLicense
            // 
            this.btnReleaseLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReleaseLicense.Enabled = false;
            this.btnReleaseLicense.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReleaseLicense.Location = new System.Drawing.Point(287, 185);
            this.btnReleaseLicense.Name = "btnReleaseLicense";
            this.btnReleaseLicense.Size = new System.Drawing.Size(122, 27);
            this.btnReleaseLicense.TabIndex = 3;
            this.btnReleaseLicense.Text = "Deactivate license";
            this.btnReleaseLicense.UseVisualStyleBackColor = true;
            this.btnReleaseLicense.Click += new System.EventHandler(this.btnReleaseLicense_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.ForeColor = System.Drawing.Color.DimGray;
            this.lblVersion.Location = new System.Drawing.Point(205, 30);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(240, 23);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "Version";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lnkBrivaRelWeb
            // 
            this.lnkBrivaRelWeb.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.AutoSize = true;
            this.lnkBrivaRelWeb.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkBrivaRelWeb.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkBrivaRelWeb.Location = new System.Drawing.Point(15, 145);
            this.lnkBrivaRelWeb.Name = "lnkBrivaRelWeb";
            this.lnkBrivaRelWeb.Size = new System.Drawing.Size(80, 15);
            this.lnkBrivaRelWeb.TabIndex = 2;
            this.lnkBrivaRelWeb.TabStop = true;
            this.lnkBrivaRelWeb.Text = "Release notes";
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
            this.grAbout.Size = new System.Drawing.Size(460, 170);
            this.grAbout.TabIndex = 1;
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
            // dlgAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(484, 465);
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
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgAbout_KeyDown);
            this.grpLicense.ResumeLayout(false);
            this.grpLicense.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPlanLogo)).EndInit();
            this.grAbout.ResumeLayout(false);
            this.grAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
