/*
 * Implements the About dialog for the add-in. It shows the version and the license status, and
 * lets the user enter a key, release the license, switch the trial plan or open proxy settings.
 * Load runs a local license check and records the designer/editor mode. It then fills the controls
 * through UpdateControls, and for valid, expired or expiring licenses and subscriptions starts a
 * server check that refreshes the controls again when it finishes. License and plan state live on
 * Globals.SSAddIn (BrivaRelLicense, CurrentLicensePlan). Handlers that change that state end by
 * refreshing the view, and every handler logs failures through AddinUtilities.HandleError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgAbout : Form
    {
        public dlgAbout()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Set only after a key is accepted in dlgEnterLicenseKey and read by btnClose_Click. It
        /// defaults to false, so closing without entering a key never opens the status page.
        /// </summary>
        private bool IsFirstTimeCommercialLicense { get; set; }
        /// <summary>
        /// The mode recorded in Load after the local check and before the server check.
        /// UpdateControls compares the current mode with it to decide whether the ribbon must be
        /// set up again. It is assigned only in Load, so while the mode differs from it, each later
        /// UpdateControls call repeats the ribbon setup.
        /// </summary>
        private SSApplicationMode _licenseDesignerOrEditorBeforeLicenseCheck { get; set; }

        /// <summary>
        /// Public so the caller can read it after the dialog closes. Load resets it to false, and
        /// only a completed plan switch in lnkbtnSwitchPlan_LinkClicked sets it to true.
        /// </summary>
        public bool SwitchedToNewTrialPlan { get; set; }

        #endregion

        #region Interface Events

        private void dlgAbout_Load(object sender, EventArgs e)
        {
            try
            {
                // A machine-wide install is labelled x64 and any other installer type x86, giving
                // text such as "Version: <version>  (x64)" with two spaces before the bitness.
                string strBitness = Globals.SSAddIn.InstallerType == InstallerType.MachineWide ?
                        "(x64)" : "(x86)";
                lblVersion.Text = "Version: " + AddinUtilities.GetSSAddInVersion() + "  " +
                    strBitness;
                // Cleared on every load so that a reused form instance does not report a switch
                // from an earlier showing.
                this.SwitchedToNewTrialPlan = false;

                // The status is computed before the mode is recorded, so the recorded mode
                // reflects local settings only. A change the server check makes later then shows
                // up in UpdateControls as a mode difference.
                Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();

                _licenseDesignerOrEditorBeforeLicenseCheck =
                       Globals.SSAddIn.BrivaRelLicense.IsLicenseDesignerOrEditor();

                // Shows the locally known status at once; the server round trip below may update
                // it afterwards.
                UpdateControls();

                // The valid license plus every expired or expiring license and subscription state,
                // including the no-internet variants, gets the server check. Trial and other
                // states skip it and keep the text just set by UpdateControls.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseValid ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpired ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpiredNoInternet ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpiring ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpiringNoInternet ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpired ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionNearlyExpired ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpiredNoInternet ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionNearlyExpiredNoInternet ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpiring ||
                   Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpiringNoInternet)
                {
                    // Placeholder text that the UpdateControls call at the end of
                    // ValidateAndReactivateLicenseAsync overwrites. If that method throws, its
                    // catch only logs, so the placeholder remains.
                    txtLicense.Text = "Retrieving status...";
                    // Not awaited, because the method is async void. Load returns at its first
                    // await and the dialog becomes usable while the server calls run. Exceptions
                    // from it never reach the catch below, and its continuations resume on the UI
                    // thread, where the later control updates happen.
                    ValidateAndReactivateLicenseAsync();
                }
            }
            catch (Exception ex)
            {
                // Passes the full exception text and the current method's name, obtained by
                // reflection, to the error handler.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong storing your license details." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The browser is opened only after a first-time commercial key was entered during
                // this showing of the dialog, and never in a Remote Desktop (terminal server)
                // session.
                if (this.IsFirstTimeCommercialLicense && !SystemInformation.TerminalServerSession)
                {
                    switch (Globals.SSAddIn.BrivaRelLicense.LicenseStatus)
                    {
                        // Only these four statuses open the page. Every other status, including
                        // LicenseValid, falls out of the switch, which has no default case, and
                        // the dialog just closes.
                        case SSLicenseStatus.SubscriptionExpired:
                        case SSLicenseStatus.SubscriptionExpiring:
                        case SSLicenseStatus.SubscriptionNearlyExpired:
                        case SSLicenseStatus.LicenseExpiring:
                            // The license key and client id from the persisted application
                            // settings are appended as query parameters.
                            System.Diagnostics.Process.Start(
                                   "https://portal.example/license/status?licenseid=" +
                                   Globals.SSAddIn.objPersistedApplicationSettings.LicenseKey +
                                   "&clientid=" +
                                   Globals.SSAddIn.objPersistedApplicationSettings.ClientID
                               );
                            break;
                    }
                }


                // The designer also makes btnClose the form's CancelButton, so pressing Esc runs
                // this same handler.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong storing your license details." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }
        private void btnEnterKey_Click(object sender, EventArgs e)
        {
            try
            {
                dlgEnterLicenseKey dlgEnterLicenseKeyObj = new dlgEnterLicenseKey();
                // The result is read back through the dialog's DialogResult property, which holds
                // the same value ShowDialog returns.
                var dr = dlgEnterLicenseKeyObj.ShowDialog(this);

                if (dlgEnterLicenseKeyObj.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Settings are reread from the file before the status is recomputed, so the
                    // check works on what is currently on file rather than on values held before
                    // the key dialog opened.
                    Globals.SSAddIn.BrivaRelLicense.ReadLicenseSettingsFromFile();
                    bool b = Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();
                    // Copied here so btnClose_Click can decide whether to open the status page
                    // when the dialog closes.
                    this.IsFirstTimeCommercialLicense = dlgEnterLicenseKeyObj.IsFirstTimeCommercialLicense;

                    // A trial is reset to the Basic plan both in memory and in the stored
                    // trial-plan setting, and then saved. For a non-trial license the plan is
                    // derived from the key and nothing is saved here.
                    if (Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(PlanNames.Basic);

                        Globals.SSAddIn.BrivaRelLicense.SetCurrentTrialPlan(PlanNames.Basic.ToString());
                        Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                    }
                    else
                    {
                        Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(
                            Globals.SSAddIn.BrivaRelLicense.GetLicensePlanFromLicenseKey());
                    }
                    
                    // Refreshes the controls for the new status; in a trial state this relabels
                    // the key button to Upgrade.
                    this.UpdateControls();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong storing your license details." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }

        private void btnGenerateMachineKey_Click(object sender, EventArgs e)
        {
            try
            {
                dlgGenerateMachineKey dlgGenerateMachineKeyObj = new dlgGenerateMachineKey();
                // UpdateControls enables this button only in trial states; the dialog's result is
                // ignored and nothing is refreshed afterwards.
                var dr = dlgGenerateMachineKeyObj.ShowDialog(this);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong generating your machine code." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }

        private void btnReleaseLicense_Click(object sender, EventArgs e)
        {
            try
            {
                // Button2 (No) is the default, so pressing Enter does not release the license.
                var dr = MessageBox.Show("Are you sure you want to release this license?", "Release License",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (dr == DialogResult.Yes)
                {
                    // Local settings are cleared only when the server call returns true. On false
                    // the handler does nothing further and shows no message.
                    if (Globals.SSAddIn.BrivaRelLicense.ReleaseLicenseOnServer())
                    {
                        Globals.SSAddIn.BrivaRelLicense.ClearLicenseSettingsOnLocalMachine(true);

                        DialogResult dialogResult = MessageBox.Show(this,
                                "License released. 10 sec delay applied. Please restart the application");

                        // The status is recomputed after clearing, so UpdateControls shows the
                        // post-release state, for example the release button disabled again.
                        bool b = Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();

                        UpdateControls();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong releasing your license." +
                    " Pease check your connection and retry. If the problem continues, please contact support@product-support.example");
            }
        }

        private void btnAdvancedLicenseSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // The host window handle is wrapped as the owner of the settings dialog, and
                // ReleaseHandle detaches the wrapper afterwards without destroying the window.
                NativeWindow win = ExcelWorkbookUtilities.GetExcelWindow();
                dlgAdvancedLicenseSettings dlgObj = new dlgAdvancedLicenseSettings(
                        Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings);
                dlgObj.ShowDialog(win);
                win.ReleaseHandle();

                // The controls are refreshed, but the license status is not recomputed here.
                this.UpdateControls();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }

        }

        private void lnkbtnSwitchPlan_LinkClicked(object sender,
            LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The dialog opens with the current plan name preselected. UpdateControls shows
                // this link only in the TrialNotStarted state.
                dlgSwitchPlan dlgSwitchPlanObj = new dlgSwitchPlan(
                    Globals.SSAddIn.CurrentLicensePlan.CurrentPlanName);
                var dr = dlgSwitchPlanObj.ShowDialog(this);
                if (dlgSwitchPlanObj.DialogResult == DialogResult.OK)
                {
                    // The selection is compared as a string with the stored trial plan; choosing
                    // the plan already stored changes nothing.
                    if (dlgSwitchPlanObj.SelectedPlan.ToString() !=
                            Globals.SSAddIn.BrivaRelLicense.GetCurrentTrialPlan())
                    {
                        // The same list is passed by ref to the check for every open workbook and
                        // is never cleared. For example, if workbook A reports nothing and
                        // workbook B reports two features, the loop stops at B and the message
                        // lists those two.
                        List<Data.SSLicensePlanFeature> unAvailableFeaturesInPlan =
                            new List<Data.SSLicensePlanFeature>();
                        foreach (SSWorkbook ssWorkbook in Globals.SSAddIn.lstSSWorkbooks)
                        {
                            Globals.SSAddIn.CurrentLicensePlan.AreUnsupportedFeaturesUsedInDocument(ssWorkbook.objPersistedDocSettings,
                                ref unAvailableFeaturesInPlan, dlgSwitchPlanObj.SelectedPlan);
                            if (unAvailableFeaturesInPlan.Count > 0)
                            {
                                var result = MessageBox.Show("We can't switch the plan as your current workbook has used features which are not available in the new plan.\n\nThe following features are used in Excel workbook - " +
                                Environment.NewLine + Environment.NewLine + "Unavailable feature list:" + Environment.NewLine +
                                string.Join(Environment.NewLine, unAvailableFeaturesInPlan.Select(x => "-" + x.FeatureDescription + "-")));
                                // Returning here leaves the flag, the stored trial plan, the file
                                // and the in-memory plan unchanged.
                                return;
                            }
                        }

                        // Order: set the flag, store and save the trial plan, update the in-memory
                        // plan, then redraw only the logo. The status text and the buttons are not
                        // refreshed.
                        this.SwitchedToNewTrialPlan = true;
                        Globals.SSAddIn.BrivaRelLicense.SetCurrentTrialPlan(
                            dlgSwitchPlanObj.SelectedPlan.ToString());
                        Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                        Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(
                            dlgSwitchPlanObj.SelectedPlan);
                        this.UpdatePlanLogo();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong switching the plan." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }

        private void lnkBrivaRelWeb_LinkClicked(object sender,
            LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The site address with the add-in version as a query parameter is handed to
                // Process.Start.
                System.Diagnostics.Process.Start(
                    "https://www.product.example/?version=" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }
        #endregion

        #region Helper Methods

        private async void ValidateAndReactivateLicenseAsync()
        {
            try
            {
                // Retrieve updated license details from the server, reactivate if expired
                if (Globals.SSAddIn.BrivaRelLicense.IsSubscriptionExpired())
                {
                    // The server calls run on a thread-pool thread. A reactivation happens only
                    // for an expired subscription and is saved before the change check.
                    await Task.Run(() => Globals.SSAddIn.BrivaRelLicense.ReactivateSubscriptionOnServer());
                    Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                }
                await Task.Run(() => Globals.SSAddIn.BrivaRelLicense.CheckIfLicenseChangedOnServer());
                // A revoked license or an expired plan clears the local license settings. Any
                // other outcome saves whatever the server check left in memory.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseRevoked ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicensePlanExpired)
                {
                    Globals.SSAddIn.BrivaRelLicense.ClearLicenseSettingsOnLocalMachine(true);
                    LogHandler.LogInfo("License revoked", "License released. Please enter license key");
                }
                else
                {
                    Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                }
                // The status is recomputed from the updated settings, so UpdateControls reflects
                // the server result and replaces the placeholder text.
                Globals.SSAddIn.BrivaRelLicense.CheckLicenseStatus();
                this.UpdateControls();
            }
            catch (Exception ex)
            {
                // Only logged, with no warning box, since this runs in the background after the
                // dialog is already shown.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        private void UpdateControls()
        {
            try
            {
                this.UpdatePlanLogo();

                // The switch-plan link is shown only before a trial has started.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.TrialNotStarted)
                {
                    this.lnkbtnSwitchPlan.Visible = true;
                }
                else
                {
                    this.lnkbtnSwitchPlan.Visible = false;
                }

                // In the three trial states the key button reads Upgrade and the machine code
                // button is enabled; in any other state it is the reverse.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.TrialNotStarted ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.TrialExpired ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.TrialInUse)
                {
                    btnEnterKey.Text = "&Upgrade";
                    btnGenerateMachineKey.Enabled = true;
                }
                else
                {
                    btnEnterKey.Text = "&Enter New License Key";
                    btnGenerateMachineKey.Enabled = false;
                }

                // Release is enabled only for expired or expiring licenses and subscriptions.
                // LicenseValid is not in this list, so a plainly valid license cannot be released
                // from here.
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpired ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpiredNoInternet ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpiring ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.LicenseExpiringNoInternet ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpired ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionNearlyExpired ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpiredNoInternet ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpiring ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == SSLicenseStatus.SubscriptionExpiringNoInternet)
                {
                    this.btnReleaseLicense.Enabled = true;
                }
                else
                {
                    this.btnReleaseLicense.Enabled = false;
                }

                // Replaces any earlier text, including the Retrieving status placeholder, with the
                // license message.
                this.txtLicense.Text = Globals.SSAddIn.BrivaRelLicense.LicenseMessage;
                if (Globals.SSAddIn.BrivaRelLicense.IsUsingDevLicenseServer())
                {
                    this.txtLicense.Text = this.txtLicense.Text + Environment.NewLine +
                        "Super User: Using development license server";
                }

                // If the license mode has changed, then we need to call the ribbon setup again
                if (Globals.SSAddIn.BrivaRelLicense.IsLicenseDesignerOrEditor() !=
                        _licenseDesignerOrEditorBeforeLicenseCheck)
                {
                    // The ribbon is set up again whenever the mode changed in either direction.
                    // Moving to Editor first takes the active workbook out of Designer mode, if it
                    // is in that mode; a null workbook is skipped.
                    if (Globals.SSAddIn.BrivaRelLicense.IsLicenseDesignerOrEditor() ==
                            SSApplicationMode.Editor)
                    {
                        SSWorkbook ssWorkbook =
                            SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                        if (ssWorkbook != null)
                        {
                            if (ssWorkbook.objDocumentUserMode == SSDocumentMode.Designer)
                            {
                                ssWorkbook.objDocumentUserMode = SSDocumentMode.Editor;
                                ssWorkbook.DisableDesignerMode();
                            }
                        }
                    }
                    Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }

        private void UpdatePlanLogo()
        {
            try
            {
                // The logo is made visible every time. The plan flags are tested in order Basic,
                // Pro, Premium, Enterprise, Classic, and the first true one picks the image. If
                // none is true, the image set in the designer or by an earlier call stays.
                this.picPlanLogo.Visible = true;

                if (Globals.SSAddIn.CurrentLicensePlan.IsBasicPlan)
                {
                    this.picPlanLogo.Image = BrivaRel.Properties.Resources.BrivaRelBasicLogo;
                }
                else if (Globals.SSAddIn.CurrentLicensePlan.IsProPlan)
                {
                    this.picPlanLogo.Image = BrivaRel.Properties.Resources.BrivaRelProLogo;
                }
                else if (Globals.SSAddIn.CurrentLicensePlan.IsPremiumPlan)
                {
                    this.picPlanLogo.Image = BrivaRel.Properties.Resources.BrivaRelPremiumLogo;
                }
                else if (Globals.SSAddIn.CurrentLicensePlan.IsEnterprisePlan)
                {
                    this.picPlanLogo.Image = BrivaRel.Properties.Resources.BrivaRelEnterpriseLogo;
                }
                else if (Globals.SSAddIn.CurrentLicensePlan.IsClassicPlan)
                {
                    this.picPlanLogo.Image = BrivaRel.Properties.Resources.BrivaRelClassicLogo;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Uh-oh, something went wrong." +
                    " Pease retry. If the problem continues, please contact support@product-support.example");
            }
        }
        #endregion

    }
}
