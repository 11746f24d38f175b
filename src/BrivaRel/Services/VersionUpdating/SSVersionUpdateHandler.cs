/*
 * Checks a server-hosted XML file for a newer add-in release on a background worker, then reports
 * the result on the ribbon and in dialogs, and stores it in the add-in's persisted settings.
 * CheckForUpdate takes one of two paths. At Excel startup it reuses a same-day result to set red
 * dots, or else starts a background check. When not at startup, it starts a background check whose
 * completion may show a dialog. Each path subscribes its handler pair to the shared _objBGWorker
 * before RunWorkerAsync, and its completion handler unsubscribes them, so one pair is attached at
 * a time. NewVersionAvailable leaves its result in _isNewVersionAvailable and _objCheckForUpdate,
 * which the completion handlers and DisplayAvailableUpdate read. The check button is disabled
 * while a check runs and re-enabled in each completion handler's finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Office.Tools.Ribbon;
using BrivaRel.GUI;
using GarvaNor.Data.AddIn;

namespace BrivaRel.Services.VersionUpdating
{
    #region Description
    /// <summary>
    /// V1.0.0. Implements the <see cref="IVersionUpdateHandler"/>.
    /// To check if new version for BrivaRel available from Server.
    /// Prompts the dialog to user to decide need update or skip this new version if a new version available.
    /// </summary>
    #endregion
    internal partial class SSVersionUpdateHandler : IVersionUpdateHandler
    {
        #region Instance Fields
        /// <summary>
        /// Set by NewVersionAvailable: true when the running version is before the server version
        /// with ".1" appended.
        /// </summary>
        private bool _isNewVersionAvailable;
        /// <summary>
        /// One worker serves both paths; handlers are added for each check and removed again in the
        /// matching completion handler.
        /// </summary>
        private SSBackgroundWorker _objBGWorker = new SSBackgroundWorker();
        /// <summary>
        /// When non-empty, the startup completion leaves the settings untouched, and the ribbon
        /// completion shows this text to a user who clicked the button.
        /// </summary>
        private string _strErrorMsg = ""; 
        #endregion
        #region Instance Properties
        #region CheckForUpdate
        // Copy of the return of the current CheckForUpdate
        private CheckForUpdate _objCheckForUpdate { get; set; }
        #endregion
        #endregion
        #region Interface Implementations
        #region CheckUserCanGetUpdate()
        /// <summary>
        /// Gets whether user license can get update from BrivaRel server in SSVersionUpdateHandler.
        /// </summary>
        /// <returns>bool</returns>
        public bool CheckUserCanGetUpdate()
        {
            // Only LifetimeActivated and V4_ValidFullVersion return true; the listed expired or
            // deactivated statuses and every other status return false.
            switch (Globals.SSAddIn.BrivaRelLicense.LicenseStatus)
            {
                case License.BrivaRelLicense.enumLicenseStatus.LifetimeActivated:

                case License.BrivaRelLicense.enumLicenseStatus.V4_ValidFullVersion:
                    {
                        return true;
                    }

                case License.BrivaRelLicense.enumLicenseStatus.SubscriptionExpired:

                case License.BrivaRelLicense.enumLicenseStatus.LifetimeDeactivated:

                case License.BrivaRelLicense.enumLicenseStatus.LifetimeActivatedValidationExpired:
                    {
                        return false;
                    }

                default:
                    {
                        return false;
                    }
            }
        }
        #endregion
        #region CheckForUpdate (bool onExcelStartup)
        /// <summary>
        /// Checks for update from the BrivaRel server in SSVersionUpdateHandler.
        /// </summary>
        /// <param name="onExcelStartup">True if triggered by Excel startup</param>
        public void CheckForUpdate(bool onExcelStartup)
        {
            #region onExcelStartup = True
            if (onExcelStartup)
            {
                // If the date checked same of the day, compare version numbers between the new versions and skipped version
                if (Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LastCheckedDateForUpdate.Date == DateTime.Today)
                {
                    // The running version is not before the stored latest, so nothing newer is
                    // pending. Clearing the skip to "0.0.0.0" and storing the running version as
                    // latest keeps old values from raising red dots later.
                    if (!CompareVersionNumbers.IsDocumentVersionBefore(AddinUtilities.GetSSAddInVersion(), Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LatestReleaseVersion))
                    { 
                        Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.SkippedReleaseVersion = "0.0.0.0";
                        Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LatestReleaseVersion = AddinUtilities.GetSSAddInVersion();
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                        return;
                    }

                    if (CompareVersionNumbers.IsDocumentVersionBefore( 
                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.SkippedReleaseVersion,
                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LatestReleaseVersion))
                    {
                        SetRedDotsOnCorrespondingIcons();
                    }

                    // No server request is made, because a check already ran today.
                    return;
                }

                // If the date checked wasn't the day, launch a background thread to check the BrivaRel server
                if (Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LastCheckedDateForUpdate.Date < DateTime.Today)
                {
                    // Returning while busy keeps a second handler pair from being attached to a
                    // running worker.
                    if (_objBGWorker.IsBusy)
                        return;
                    // The button stays disabled until the completion handler's finally block
                    // re-enables it.
                    PreventUserFromManuallyCheckingForUpdates();
                    _objBGWorker.DoWork += CheckForUpdateDuringExcelStartup_DoWork;
                    _objBGWorker.RunWorkerCompleted += CheckForUpdateDuringExcelStartup_RunWorkerCompleted;
                    _objBGWorker.RunWorkerAsync();
                }
            } 
            #endregion
            #region onExcelStartup = False
            else
            {
                // The check runs on a manual click, when DesignerUpdateCheckedToday is false, or
                // when it is true but the last check date is not today. For example, a flag set
                // yesterday with a last check date of yesterday still triggers a check; a flag set
                // today does not, unless the user clicked.
                if ( Globals.Ribbons.BrivaRelRibbon.bUserCheckedForUpdateManually || 
                    (!Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateCheckedToday ||
                     (Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateCheckedToday && Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LastCheckedDateForUpdate.Date != DateTime.Today)))
                {
                    if (_objBGWorker.IsBusy)
                        return;
                    PreventUserFromManuallyCheckingForUpdates();
                    _objBGWorker.DoWork += CheckForUpdateOnTheRibbon_DoWork;
                    _objBGWorker.RunWorkerCompleted += CheckForUpdateOnTheRibbon_RunWorkerCompleted;
                    _objBGWorker.RunWorkerAsync();
                }                  
            }
            #endregion
        }
        #endregion
        #endregion
        #region Instance Methods
        #region DisplayAvailableUpdate (bool calledByUser = false)
        // Shows the new version dialog, or tells the user who checked manually that no newer version exists
        private void DisplayAvailableUpdate(bool calledByUser = false)
        {
            // Only a manual check reports that no newer version exists; checks that are not manual
            // stay silent.
            if (!_isNewVersionAvailable && calledByUser)
            {
                NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                AddinUtilities.ShowInfoMsg(objExcelWindow, "No newer version of BrivaRel exists: you are using the latest version.");
                objExcelWindow.ReleaseHandle();
                return;
            }

            if (_isNewVersionAvailable)
            {
                // The latest version is saved before the modal dialog opens. This needs
                // _objCheckForUpdate, which NewVersionAvailable sets.
                Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LatestReleaseVersion = _objCheckForUpdate.LatestReleaseVersion;
                Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                DisplayNewVersionAvailableDialog(AddinUtilities.GetSSAddInVersion(), _objCheckForUpdate.LatestReleaseVersion, _objCheckForUpdate.CustomMessage);
            }
        }
        #endregion
        #region NewVersionAvailable ()
        /// <summary>
        /// Blocks the calling thread until the download and deserialization finish; exceptions from
        /// the request or XmlSerializer pass to the caller.
        /// </summary>
        private CheckForUpdate NewVersionAvailable()
        {
            CheckForUpdate objCheckForUpdate;

            using (HttpClient httpClient = new HttpClient())
            {
                var response = httpClient.GetAsync(Properties.Settings.Default.CheckForUpdateURL).Result;

                XmlSerializer serializer = new XmlSerializer(typeof(CheckForUpdate));
                objCheckForUpdate = (CheckForUpdate)serializer.Deserialize(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result));
            }

            string strCurrentVersion = AddinUtilities.GetSSAddInVersion(); 
            string version = objCheckForUpdate.LatestReleaseVersion + ".1";
            _isNewVersionAvailable = CompareVersionNumbers.IsDocumentVersionBefore(strCurrentVersion, version);

            // The returned copy carries the extended version, so every later comparison and stored
            // setting uses that form.
            CheckForUpdate objReturnCheckForUpdate = new CheckForUpdate();
            objReturnCheckForUpdate.LatestReleaseVersion = version;
            objReturnCheckForUpdate.CustomMessage = objCheckForUpdate.CustomMessage;
            objReturnCheckForUpdate.ShowWhenOpeningDesigner = objCheckForUpdate.ShowWhenOpeningDesigner;
            // Cached for the completion handlers and DisplayAvailableUpdate.
            _objCheckForUpdate = objReturnCheckForUpdate;

            return objReturnCheckForUpdate;
        }
        #endregion
        #region DisplayNewVersionAvailableDialog (string currentVersion, string latestVersion, string customMessage)
        // Shows the new version dialog owned by the Excel window
        private void DisplayNewVersionAvailableDialog(string currentVersion, string latestVersion, string customMessage)
        {
            // The dialog is modal and owned by the Excel window; ReleaseHandle detaches the
            // NativeWindow once it closes.
            dlgNewVersionAvailable objNewVersionDialog = new dlgNewVersionAvailable(currentVersion, latestVersion, customMessage);
            NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow(); //V1.6.4
            objNewVersionDialog.ShowDialog(objExcelWindow);
            objExcelWindow.ReleaseHandle();
        }
        #endregion
        #region PreventUserFromManuallyCheckingForUpdates ()
        // Prevent user from manually checking for update
        private void PreventUserFromManuallyCheckingForUpdates()
        {
            Globals.Ribbons.BrivaRelRibbon.btnCheckForUpdates.Label = "Checking for update ...";
            Globals.Ribbons.BrivaRelRibbon.btnCheckForUpdates.Enabled = false;
        }
        #endregion
        #region EnableUserToManuallyCheckForUpdates ()
        // Allow user to check for update manually so he/she can choose the most recent update
        private void EnableUserToManuallyCheckForUpdates()
        {
            Globals.Ribbons.BrivaRelRibbon.btnCheckForUpdates.Label = "Check for updates";
            Globals.Ribbons.BrivaRelRibbon.btnCheckForUpdates.Enabled = true;
        }
        #endregion
        #region SetRedDotsOnCorrespondingIcons ()
        // V1.5.0; Added new method: To indicate a new update available via a red dot on corresponding icons 
        private void SetRedDotsOnCorrespondingIcons()
        {
            // Marks both the Help menu and the check button with red-dot images.
            Globals.Ribbons.BrivaRelRibbon.HelpMenu.Image = Properties.Resources.Help_reddot;
            Globals.Ribbons.BrivaRelRibbon.btnCheckForUpdates.Image = Properties.Resources.CheckForUpdate_RedDot;
        }
        #endregion
        #region IsCheckedDateWithinOneMonth (DateTime checkedDate)
        // V1.6.12 Added new method: To allow notications popup one a month for users with a login license
        private static bool IsCheckedDateWithinOneMonth (DateTime checkedDate)
        {
            // A date exactly one month back still counts as within; AddMonths clamps the day at
            // month end.
            DateTime today = DateTime.Today;
            DateTime lastMonth = today.AddMonths(-1);
            return checkedDate >= lastMonth;
        }
        #endregion
        #endregion
        #region Event Handling Methods
        // After check for update with the BrivaRel server during excel startup
        private void CheckForUpdateDuringExcelStartup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Removing this pair lets the next CheckForUpdate attach either pair without
                // doubling handlers.
                _objBGWorker.DoWork -= new DoWorkEventHandler(CheckForUpdateDuringExcelStartup_DoWork);
                _objBGWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(CheckForUpdateDuringExcelStartup_RunWorkerCompleted);

                // On the dispatcher's own thread the result is handled inline; otherwise the
                // handler re-invokes itself through Dispatcher.Invoke.
                if (Dispatcher.CurrentDispatcher.CheckAccess())
                {
                    // On an error the last checked date is not updated, so the next startup
                    // queries the server again.
                    if (_strErrorMsg.Length > 0) return;

                    // The startup DoWork result is expected to be a CheckForUpdate; any other type
                    // throws here and is logged below.
                    CheckForUpdate objCheckForUpdate = (CheckForUpdate)e.Result;

                    // Display the red dot in Help
                    if (_isNewVersionAvailable)
                    {
                        // Display this version if ignore version is not same with the latest one. Otherwise couldn't display
                        if (CompareVersionNumbers.IsDocumentVersionBefore(Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.SkippedReleaseVersion,
                                objCheckForUpdate.LatestReleaseVersion))
                        {
                            SetRedDotsOnCorrespondingIcons();  // V1.5.0; Use new method to indicate a new update available

                            // V1.5.0; Save latest version info to settings
                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LatestReleaseVersion = objCheckForUpdate.LatestReleaseVersion;
                        }
                    }
                    // V1.6.12; Save last checked date to settings
                    Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.LastCheckedDateForUpdate = DateTime.Today;
                    // Setting this at startup means, by the condition in CheckForUpdate, that no
                    // designer-triggered check runs again today unless the user clicks.
                    Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateCheckedToday = true;

                    // Save the whole setting to local file
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                }
                else
                {
                    object objResult = Dispatcher.CurrentDispatcher.Invoke(
                        (MethodInvoker)delegate { CheckForUpdateDuringExcelStartup_RunWorkerCompleted(sender, e); });
                }
            }
            catch (Exception ex)
            {
                // Startup failures are only logged; no message is shown.
                LogHandler.LogError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
            }
            finally
            {
                // The button is re-enabled whatever happened above, including an early return.
                if (Dispatcher.CurrentDispatcher.CheckAccess())
                {
                    EnableUserToManuallyCheckForUpdates();
                }
                else
                {
                    object objResult = Dispatcher.CurrentDispatcher.Invoke(
                        (MethodInvoker)EnableUserToManuallyCheckForUpdates);
                }
            }
        }

        // Handle CheckForUpdate and bind to it from BrivaRel.Addin_Startup
        private void CheckForUpdateOnTheRibbon_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _objBGWorker.DoWork -= new DoWorkEventHandler(CheckForUpdateOnTheRibbon_DoWork);
                _objBGWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(CheckForUpdateOnTheRibbon_RunWorkerCompleted);

                if (Dispatcher.CurrentDispatcher.CheckAccess())
                {
                    // A DoWorkOnTheRibbonArgs result signals a failed check; any other result type
                    // gives null through "as" and continues to the success path.
                    DoWorkOnTheRibbonArgs args = e.Result as DoWorkOnTheRibbonArgs;
                    if (args != null)
                    {
                        // An HTTP error shows an information box and any other failure shows a
                        // warning. Both show _strErrorMsg and appear only when the user clicked.
                        if (args.IsHttpError)
                        {
                            if (args.IsCalledByUser)
                            {
                                NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                                AddinUtilities.ShowInfoMsg(objExcelWindow, _strErrorMsg);  // V1.6.14; Made it user owned
                                objExcelWindow.ReleaseHandle();
                            }
                        }
                        else
                        {
                            if (args.IsCalledByUser)
                            {
                                NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                                AddinUtilities.ShowWarningMsg(objExcelWindow, _strErrorMsg);  // V1.6.14; To display a warning msg if necessary
                                objExcelWindow.ReleaseHandle();
                            }
                        }
                        // The finally block still runs after this return, resetting the manual
                        // flag and re-enabling the button.
                        return;
                    }

                    // User clicked the button for manually checking for update
                    if (Globals.Ribbons.BrivaRelRibbon.bUserCheckedForUpdateManually)
                    {
                        // Passing true makes DisplayAvailableUpdate report "no newer version" when
                        // nothing is newer.
                        DisplayAvailableUpdate(true);
                    }
                    else // Updates checked when SSArrayObject first time opened in designer
                    {
                        // Reads the cached server result, so NewVersionAvailable must have run
                        // during DoWork.
                        bool serverSaysToShow = _objCheckForUpdate.ShowWhenOpeningDesigner;

                        bool latestVersionHasChanged = CompareVersionNumbers.IsDocumentVersionBefore(
                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateLatestReleaseVersion,
                            _objCheckForUpdate.LatestReleaseVersion);

                        // Users are prompted again when the last designer prompt is more than a
                        // month old.
                        bool shouldRepromptUsers =
                            !IsCheckedDateWithinOneMonth(Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateRecentCheckDate);

                        bool skippedVersionNotCurrentVersion = CompareVersionNumbers.IsDocumentVersionBefore(
                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.SkippedReleaseVersion, 
                            _objCheckForUpdate.LatestReleaseVersion);

                        bool shouldShowDesigner = serverSaysToShow &&
                            (latestVersionHasChanged || shouldRepromptUsers) &&
                            skippedVersionNotCurrentVersion;

                        if (shouldShowDesigner) 
                        {
                            // The dialog appears only if _isNewVersionAvailable is true, but the
                            // prompt date and version below are recorded either way.
                            DisplayAvailableUpdate(); // Shows the new version dialog

                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateRecentCheckDate = DateTime.Today;
                            Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateLatestReleaseVersion = _objCheckForUpdate.LatestReleaseVersion;
                        }

                        // Set even when no dialog appeared, so the designer path does not query
                        // the server again today.
                        Globals.SSAddIn.objPersistedApplicationSettings.CheckForUpdateSettings.DesignerUpdateCheckedToday = true;

                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                }
                else
                {
                    object objResult = Dispatcher.CurrentDispatcher.Invoke(
                        (MethodInvoker)delegate { CheckForUpdateOnTheRibbon_RunWorkerCompleted(sender, e); });
                }
            }
            catch (Exception ex)
            {
                // The message appears only for a manual check and covers any exception, not only
                // network failures.
                if (Globals.Ribbons.BrivaRelRibbon.bUserCheckedForUpdateManually)
                {
                    AddinUtilities.ShowWarningMsg("Failed to communicate with BrivaRel server.");
                }
                LogHandler.LogError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
            }
            finally
            {
                // Always reset, so a later check that is not manual is not treated as a manual
                // one.
                Globals.Ribbons.BrivaRelRibbon.bUserCheckedForUpdateManually = false;
                if (Dispatcher.CurrentDispatcher.CheckAccess())
                {
                    EnableUserToManuallyCheckForUpdates();
                }
                else
                {
                    object objResult = Dispatcher.CurrentDispatcher.Invoke(
                        (MethodInvoker)EnableUserToManuallyCheckForUpdates);
                }
            }
        }
        #endregion
        #region Nested Types
        /// <summary>
        /// Result of the ribbon check when it fails: IsHttpError chooses an information box or a
        /// warning, and IsCalledByUser decides whether any message is shown.
        /// </summary>
        public class DoWorkOnTheRibbonArgs
        {
            public string ErrorMessage { get; set; }
            public bool IsHttpError { get; set; }   // V1.6.4
            public bool IsCalledByUser { get; set; }    // V1.6.4
        }
        #endregion
    }
}
