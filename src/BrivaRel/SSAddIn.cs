/*
 * Starts and stops the add-in and keeps lstSSWorkbooks, the list of open Excel workbooks that are
 * BrivaRel documents. Start-up derives the folders, reads the application settings, reads and
 * checks the license, sets the plan and ribbon, then hooks the workbook events and runs the open
 * handler on workbooks that were already open. The open, activate and close handlers all find a
 * workbook's entry through GetSSWorkbook, and the close handler removes it. Shutdown writes the
 * application settings back to file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using BrivaRel.GarvaNor;
using BrivaRel.License;
using BrivaRel.Services.VersionUpdating;
using BrivaRel.Utilities;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class SSAddIn
    {
        #region Public Properties

        public PersistedApplicationSettings objPersistedApplicationSettings { get; set; }

        public SSAddInSettings objAddInSettings { get; set; }

        public BrivaRelLicense BrivaRelLicense { get; set; }

        public ActiveLicensePlan CurrentLicensePlan { get; set; }

        /// <summary>
        /// Entries are matched to host workbooks in GetSSWorkbook, and each one is removed in
        /// Application_WorkbookBeforeClose once its resources and task panes are released.
        /// </summary>
        public List<SSWorkbook> lstSSWorkbooks = new List<SSWorkbook>();

        public List<IntPtr> lstAutoSaveSwitchAttached = new List<IntPtr>();

        /// <summary>
        /// Reset to false by the close handler after every close, whether or not the closed
        /// workbook had an entry.
        /// </summary>
        public bool IsWorkbookClosedFromCode { get; set; }

        public bool PreventTrialUsersToOpenTheDesigner { get; set; }

        public InstallerType InstallerType { get; set; }

        public bool IsSharedMachineInstallation { get; set; }

        public ExcelVersion ExcelVersion { get; set; }

        public string applicationUserDataPath { get; set; }

        public string applicationInstallationPath { get; set; }

        public string applicationLogsPath { get; set; }

        public bool ShowHiddenNamedRangedForDebugging { get; set; }

        public bool ShowHiddenImportSheetdForDebugging { get; set; }

        public Icon DragIcon { get; set; }

        public Icon DragIconWithKey { get; set; }

        /// <summary>
        /// The pricing page, which the add-in's version is appended to.
        /// </summary>
        public static readonly string UpdateURL = Constants.ProductPricingAndPurchasingURL + "?";

        #endregion

        #region Intro dialogs

        public dlgIntro00ProgressExpanded objdlgIntroProgressExpanded { get; set; }

        public dlgIntro00ProgressMinimized objdlgIntroProgressMinimized { get; set; }

        public dlgIntro01ClickDesignMode objdlgClickDesignMode { get; set; }

        public dlgIntro3SelectTable objdlgIntro3SelectTable { get; set; }

        public dlgIntro3SelectTable objdlgSelectTable { get; set; }

        public dlgIntro10DropDownLists objdlgDropDownLists { get; set; }

        public dlgIntro05SaveAndRefresh objdlgDataUpdated { get; set; }

        public dlgIntroUpdateAValue objdlgUpdateFirstValue { get; set; }

        #endregion

        private void SSAddIn_Startup(object sender, System.EventArgs e)
        {
            try
            {
                // The install path is the folder of the running assembly, and user data lives
                // under the roaming ApplicationData folder in BrivaRel. Directory.CreateDirectory
                // also creates the missing parent and does nothing if the Logs folder already
                // exists.
                applicationInstallationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                applicationUserDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BrivaRel");
                applicationLogsPath = Path.Combine(applicationUserDataPath, "Logs");
                Directory.CreateDirectory(applicationLogsPath);

                DragIcon = SystemIcons.Application;
                DragIconWithKey = SystemIcons.Shield;

                //Settings; the settings of older versions are taken over when there is no settings file yet
                bool bSettingsFileExists = File.Exists(Path.Combine(applicationUserDataPath, "ApplicationSettings.xml"));
                // The existence check runs before this read, so the decision to migrate old
                // settings depends only on whether the file existed when start-up began.
                objPersistedApplicationSettings = new PersistedApplicationSettings().ReadAppSettingsFromFile();
                if (!bSettingsFileExists)
                {
                    objPersistedApplicationSettings.GetSettingsFromOldSettings();
                }
                objAddInSettings = new SSAddInSettings();

                //License
                BrivaRelLicense = new BrivaRelLicense();
                BrivaRelLicense.ReadLicenseSettingsFromFile();
                // A failed check leaves the status at NoLicense; the rest of the start-up still runs.
                try
                {
                    BrivaRelLicense.CheckLicenseStatus();
                    BrivaRelLicense.CheckLicenseDuringExcelStartup();
                }
                catch (Exception ex)
                {
                    AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                }

                // The plan is taken from the license key after the status checks, so it follows
                // whatever state those checks left, including a failed check.
                CurrentLicensePlan = new ActiveLicensePlan();
                CurrentLicensePlan.SetCurrentPlan(BrivaRelLicense.GetLicensePlanFromLicenseKey());

                objAddInSettings.objApplicationMode = BrivaRelLicense.IsLicenseDesignerOrEditor();
                objAddInSettings.IsTrialLicense = BrivaRelLicense.IsTrial();
                PreventTrialUsersToOpenTheDesigner = RegistryKeyUtilities.GetPreventTrialUsersToOpenTheDesigner();

                Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();

                UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep30_AddInStarted);

                //Workbooks
                this.Application.WorkbookOpen += Application_WorkbookOpen;
                // These events cover only workbooks opened or activated from now on; workbooks
                // that were open before start-up are passed to the open handler by the loop below.
                this.Application.WorkbookActivate += Application_WorkbookActivate;
                this.Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;

                foreach (Excel.Workbook objWB in this.Application.Workbooks)
                {
                    // The duplicate guard in the open handler means a workbook is wrapped only
                    // once, even if it is seen both here and through the event.
                    Application_WorkbookOpen(objWB);
                }

                VersionUpdateHandler.CheckForUpdate(true);

                if (objPersistedApplicationSettings.ShowIntroDuringStartup)
                {
                    Intro.ShowIntro();
                }
            }
            catch (Exception ex)
            {
                // An exception in any step above skips all later steps, so, for example, a failure
                // while setting the plan leaves the workbook events unhooked for the session.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void SSAddIn_Shutdown(object sender, System.EventArgs e)
        {
            try
            {
                // Errors while saving are only logged, so closing Excel goes ahead either way.
                objPersistedApplicationSettings.SaveAppSettingsToFile();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The add-in's workbook for the given host workbook, or null when it is no BrivaRel document.
        /// </summary>
        public SSWorkbook GetSSWorkbook(Excel.Workbook objWB)
        {
            // Compares with ==, which for these interop interface references is reference
            // equality. Returns the first match, or null when the workbook has no entry.
            return lstSSWorkbooks.Find(x => x.objWB == objWB);
        }

        private void Application_WorkbookOpen(Excel.Workbook Wb)
        {
            try
            {
                // Stops a second wrapper from being built for a workbook that already has an
                // entry.
                if (GetSSWorkbook(Wb) != null)
                {
                    return;
                }

                //Only documents that carry BrivaRel settings become BrivaRel workbooks when opened
                SSPersistedDocSettings objDocSettings = DocumentSettingsUtilities.ReadDocumentSettings(Wb);
                if (objDocSettings != null)
                {
                    // The new object is not kept here; the ribbon state below comes from looking
                    // the workbook up in lstSSWorkbooks again.
                    bool UserCanceled = false;
                    new SSWorkbook(Wb, objDocSettings, ref UserCanceled);
                }

                // The database panel is enabled only when the lookup finds an entry, so a workbook
                // without BrivaRel settings leaves it disabled.
                Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(GetSSWorkbook(Wb) != null);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void Application_WorkbookActivate(Excel.Workbook Wb)
        {
            try
            {
                SSWorkbook objSSWorkbook = GetSSWorkbook(Wb);

                Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(objSSWorkbook != null);
                Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonTurnDesignModeOnOrOff();
                // The && short-circuit avoids calling IsImportFilterPanelVisible on null, so a
                // non-BrivaRel workbook leaves the button unchecked.
                Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(objSSWorkbook != null && objSSWorkbook.IsImportFilterPanelVisible());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void Application_WorkbookBeforeClose(Excel.Workbook Wb, ref bool Cancel)
        {
            try
            {
                SSWorkbook objSSWorkbook = GetSSWorkbook(Wb);
                if (objSSWorkbook != null)
                {
                    // Resources and task panes are released before the entry is removed, so later
                    // lookups for this workbook return null.
                    objSSWorkbook.CleanupSSWorkbookResources();
                    objSSWorkbook.RemoveDesignerTaskPane();
                    objSSWorkbook.RemoveImportFilterTaskPane();
                    lstSSWorkbooks.Remove(objSSWorkbook);
                }
                IsWorkbookClosedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The object a workbook macro reaches through the add-in's COM object.
        /// </summary>
        private SSAddInUtilities _objAddInUtilities;

        /// <summary>
        /// Created once on the first request, after which every later request receives that same
        /// instance.
        /// </summary>
        protected override object RequestComAddInAutomationService()
        {
            if (_objAddInUtilities == null)
            {
                _objAddInUtilities = new SSAddInUtilities();
            }
            return _objAddInUtilities;
        }

        #region VSTO generated code

        private void InternalStartup()
        {
            // FinishInitialization calls this before OnStartup, so both handlers are attached
            // before Startup is raised.
            this.Startup += new System.EventHandler(SSAddIn_Startup);
            this.Shutdown += new System.EventHandler(SSAddIn_Shutdown);
        }

        #endregion
    }
}
