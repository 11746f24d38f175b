// The licence code run through Globals.SSAddIn, set up as the host does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.License;
using Xunit;

namespace BrivaRel.Tests
{
    // The licence and trial machinery on the licence-library stand-in, whose
    // licence server refuses every call and which accepts no key.
    [Collection("Globals.SSAddIn")]
    public class LicenseTests
    {
#if BRIVAREL_UI
        // Off: CheckLicenseStatus (and the start-up's settings save) throws a FormatException before it
        // reaches the licence library, because the encryption keys in GarvaNor/PropertyStore.cs are
        // placeholders ("<TRIPLEDES_KEY_NO_MD5>", "<AES_KEY_BASE64>" parts), not Base-64 keys.

        // Every test gives the shared add-in fresh settings.
        private static void FreshMachine()
        {
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings();
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
        }

        // As the start-up joins them: the licence from the stored settings, its status, then the plan.
        private static BrivaRelLicense StartLicense(out ActiveLicensePlan plan)
        {
            var license = new BrivaRelLicense();
            license.ReadLicenseSettingsFromFile();
            license.CheckLicenseStatus();
            plan = new ActiveLicensePlan();
            plan.SetCurrentPlan(license.GetLicensePlanFromLicenseKey());
            return license;
        }

        // Runs action while closing the first form of type T that it opens; returns that form's text.
        private static string CloseDialogOpenedBy<T>(Action action) where T : Form
        {
            string shownText = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var dlg = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (dlg == null || !dlg.Visible) return;
                    shownText = string.Join(Environment.NewLine, dlg.Controls.Cast<Control>().Select(c => c.Text));
                    dlg.Close();
                };
                timer.Start();
                action();
            }
            return shownText;
        }

        [Fact]
        public void FreshMachineStartsWithoutLicenseOrTrial()
        {
            // The code runs a trial only for an evaluation key the licence library validates; it
            // starts none by itself, and the stand-in validates no key.
            FreshMachine();
            var license = StartLicense(out var plan);

            Assert.Equal(BrivaRelLicense.enumLicenseStatus.NoLicense, license.LicenseStatus);
            Assert.False(license.IsTrial());
            Assert.False(license.IsLicenseValid());
            Assert.Equal(0, license.DaysLeft);
            Assert.StartsWith("Sorry, but you dont have a valid license", license.LicenseMessage);
            Assert.Equal(PlanNames.Lite, plan.CurrentPlanName);
        }

        [Fact]
        public void RefreshAndSubmitAreBlockedWithoutLicense()
        {
            FreshMachine();
            var license = StartLicense(out _);
            bool allowed = true;

            string shown = CloseDialogOpenedBy<dlgLicenseInfo>(() => allowed = license.CheckLicenseDuringRefreshAndSumbit());

            Assert.False(allowed);
            Assert.NotNull(shown);
            Assert.Contains("Sorry, but you dont have a valid license", shown);
        }

        [Fact]
        public void StatusSetFromOutsideDoesNotPassTheCheck()
        {
            // A status claimed by a setting or another class is recomputed before refresh/submit.
            FreshMachine();
            var license = StartLicense(out _);
            license.LicenseStatus = BrivaRelLicense.enumLicenseStatus.SubscriptionActivated;
            bool allowed = true;

            CloseDialogOpenedBy<dlgLicenseInfo>(() => allowed = license.CheckLicenseDuringRefreshAndSumbit());

            Assert.False(allowed);
            Assert.Equal(BrivaRelLicense.enumLicenseStatus.NoLicense, license.LicenseStatus);
        }

        [Fact]
        public void EnteredKeyIsRefusedWithTheServersAnswer()
        {
            // As dlgEnterLicenseKey checks a new key.
            FreshMachine();
            var newLicense = new BrivaRelLicense();
            newLicense.UpdateLicenseKey("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY");
            newLicense.CheckLicenseStatus();

            Assert.Equal(BrivaRelLicense.enumLicenseStatus.NoLicense, newLicense.LicenseStatus);
            Assert.False(newLicense.NeedsActivation());
            Assert.DoesNotContain(newLicense.LicenseStatus, new[] { LicenseStatus.Active, LicenseStatus.TrialActive,
                                                                    LicenseStatus.TrialNotStarted, LicenseStatus.TrialInactive });

            // Asked about the key, the licence server refuses.
            Assert.False(newLicense.CheckIfLicenseChangedOnServer());
            Assert.Equal("License validation on the license server failed.", newLicense.LicenseMessage);
            newLicense.ReactivateSubscriptionOnServer();
            Assert.Contains("refused the request", newLicense.LicenseMessageDetails);
            Assert.False(newLicense.IsLicenseValid());
        }
#endif

        // Runs action while closing every message box it shows; returns the text of the first one.
        // (Mono's MessageBox is a form of its own, MessageBoxForm, with its text in msgbox_text.)
        internal static string MessageShownBy(Action action)
        {
            string shownText = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box == null) return;
                    var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    shownText = shownText ?? (string)field?.GetValue(box) ?? box.Text;
                    box.Close();
                };
                timer.Start();
                action();
            }
            return shownText;
        }

        [Fact]
        public void EnteredKeyStopsAtThePlaceholderBindingKeyAndIsNotSaved()
        {
            // A key typed into the Enter License Key dialog: its status check first encrypts the
            // licence binding with the key of PropertyStore.cs, a placeholder here, which throws
            // before the licence library is asked. The dialog shows its error and stays open;
            // nothing is saved and the add-in's licence stays as it was.
            var dlg = new dlgEnterLicenseKey();
            dlg.Show();
            dlg.Controls.Find("txtKey", true)[0].Text = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY";
            var btnOk = (Button)dlg.Controls.Find("btnOk", true)[0];

            string shown = MessageShownBy(() => btnOk.PerformClick());

            Assert.Equal("Error while saving data.  Please see transaction log.", shown);
            Assert.True(dlg.Visible);
            Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
            Assert.Equal(BrivaRelLicense.enumLicenseStatus.NoLicense, Globals.SSAddIn.BrivaRelLicense.LicenseStatus);
            Assert.False(Globals.SSAddIn.BrivaRelLicense.IsLicenseValid());
            Assert.Equal("", Globals.SSAddIn.objPersistedApplicationSettings.LicenseKey);
            dlg.Close();
        }

        [Theory]
        [InlineData(PlanNames.Basic, FeatureNames.USER_DEFINED_DEFAULTS, FeatureNames.CONFLICT_DETECTION_ALLOWED)]
        public void PlanSupportsOnlyItsOwnFeatures(PlanNames planName, FeatureNames supported, FeatureNames unsupported)
        {
            var plan = new ActiveLicensePlan();
            plan.SetCurrentPlan(planName);

            Assert.True(plan.IsFeatureSupportedByCurrentPlan(supported));
            Assert.False(plan.IsFeatureSupportedByCurrentPlan(unsupported));
        }

        [Theory]
        [InlineData(PlanNames.Lite)]
        public void PlanWithoutFeatureListSupportsNone(PlanNames planName)
        {
            var plan = new ActiveLicensePlan();
            plan.SetCurrentPlan(planName);

            Assert.False(plan.IsFeatureSupportedByCurrentPlan(FeatureNames.CONFLICT_DETECTION_ALLOWED));
            Assert.False(plan.IsFeatureSupportedByCurrentPlan(FeatureNames.USER_DEFINED_DEFAULTS));
        }

        [Fact]
        public void SwitchingDownIsRefusedForWorkbookUsingHigherPlanFeature()
        {
            // As dlgAbout/dlgEnterLicenseKey check the open workbooks before a plan change.
            var docSettings = new SSPersistedDocSettings();
            docSettings.lstSSDesignerSettings.Add(new SSDesignerSetting { IsConflictDetectionEnabled = true });
            var plan = new ActiveLicensePlan();

            var toBasic = new List<SSLicensePlanFeature>();
            plan.AreUnsupportedFeaturesUsedInDocument(docSettings, ref toBasic, PlanNames.Basic);
            var toPro = new List<SSLicensePlanFeature>();
            plan.AreUnsupportedFeaturesUsedInDocument(docSettings, ref toPro, PlanNames.Pro);

            Assert.Equal(FeatureNames.CONFLICT_DETECTION_ALLOWED, Assert.Single(toBasic).FeatureName);
            Assert.Empty(toPro);
        }
    }
}
