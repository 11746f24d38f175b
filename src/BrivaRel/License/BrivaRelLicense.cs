/*
 * Tracks the add-in's license state and talks to the license server through one configured
 * QlmLicense instance. CheckLicenseStatus validates the stored key locally and sets the public
 * status, message and application mode. The activate, revalidate, reactivate, release and rebind
 * operations each have a synchronous core method. Each core is run by an async void wrapper on a
 * worker thread, which then saves settings and raises OnProcessingFinished, and several of these
 * wrappers are started by a _ShowProgress method that shows a modal progress dialog wired to those
 * events. All of them share _licenseDetails, which is loaded from and saved to the persisted
 * application settings. The startup and refresh entry points call CheckLicenseStatus before and
 * after server calls so the status reflects what the server returned.
 */
using Microsoft.Win32;
using QlmLicenseLib;
using BrivaRel.GUI;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static BrivaRel.GarvaNor.Data.SSLicenseInfo;

namespace BrivaRel.License
{
    /// <summary>
    /// The server cores run inside Task.Run from the async wrappers, so they write LicenseStatus,
    /// the messages and _licenseDetails on a worker thread. The _ShowProgress callers read those
    /// values only after the modal dialog has closed.
    /// </summary>
    public class BrivaRelLicense
    {
        # region public properties
        /// <summary>
        /// Values are compared by name throughout this class, never by number. IsLicenseValid lists
        /// the invalid values and treats every other one as valid, so any new member counts as
        /// valid unless it is added to that list.
        /// </summary>
        public enum enumLicenseStatus
        {
            NoLicense = 0,
            /// <summary>
            /// Set by CheckLicenseStatus for a license whose type is neither subscription nor
            /// floating, whose status falls within TRIAL, ACTIVE or OK, and which has more than
            /// zero days left. The V4 mapping also sets it.
            /// </summary>
            EvaluationValid = 1,
            EvaluationExpired = 2,
            /// <summary>
            /// Set only when the server refuses an activation because the maximum number of
            /// activations or users has been reached. NeedsActivation then makes the refresh path
            /// try activation again.
            /// </summary>
            LifetimeNeedsActivation = 3,
            LifetimeActivated = 4,
            /// <summary>
            /// Never assigned in this class, but NeedsValidation, IsLicenseValid and
            /// ReleaseLicenseOnServer still test for it.
            /// </summary>
            LifetimeActivatedNeedsValidation = 5,
            LifetimeActivatedValidationExpired = 6,
            LifetimeDeactivated = 7,
            SubscriptionNeedsActivation = 8,
            SubscriptionActivated = 9,
            SubscriptionActivatedNeedsValidation = 10,
            SubscriptionActivatedValidationExpired = 11,
            SubscriptionDeactivated = 12,
            /// <summary>
            /// Set when a subscription expired no more than _subscriptionAllowedDaysAfterExpiration
            /// days ago and a refresh is not yet due. IsLicenseValid counts it as valid.
            /// </summary>
            SubscriptionExpiredWithinGrase = 13,
            /// <summary>
            /// Same grace period as the value above, but the last subscription refresh is at least
            /// _daysBetweenSubscriptionRefreshOnServer days old.
            /// </summary>
            SubscriptionExpiredWithinGraseNeedsRefresh = 14,
            SubscriptionExpired = 15,
            /// <summary>
            /// The four V4_ values are produced only by the V4 switch in CheckLicenseStatus, which
            /// maps them from SSLicenseV4.enumLicenseStatusV4.
            /// </summary>
            V4_ValidActivation = 16,
            V4_ValidFullVersion = 17,
            V4_ExpiredActivation = 18,
            V4_ExpiredSubscription = 19,
        }

        public enumLicenseStatus LicenseStatus { get; set; }
        /// <summary>
        /// Starts as DataUser. It is normally derived from feature set 3 by
        /// IsLicenseDesignerOrEditor, and CheckIfLicenseChangedOnServer can replace it from the
        /// server's feature string.
        /// </summary>
        public SSApplicationMode LicenseApplicationMode { get; set; }
        /// <summary>
        /// Text shown to the user in warnings and in dlgLicenseInfo. It is set by whichever method
        /// changed the status last, so it can describe an earlier step.
        /// </summary>
        public string LicenseMessage { get; set; }
        /// <summary>
        /// Appended after two blank lines to LicenseMessage when the license info dialog is built.
        /// Only some server paths set it, so it can keep text from an earlier call.
        /// </summary>
        public string LicenseMessageDetails { get; set; }
        /// <summary>
        /// Assigned only in the offline-but-within-limit subscription branch of CheckLicenseStatus.
        /// Every other branch leaves the previous value in place.
        /// CheckIfLicenseChangedOnServer_Async reads it to decide whether a failed validation warns
        /// the user.
        /// </summary>
        public bool ShowOfflineWarning { get; set; }
        /// <summary>
        /// Set only for evaluation licenses and by the V4 branch. It is passed to dlgLicenseInfo
        /// together with the status.
        /// </summary>
        public int DaysLeft { get; set; }
        public int TotalDays { get; set; }
        #endregion
        # region events
        /// <summary>
        /// Raised at the end of the successful path of each async wrapper. The progress dialogs
        /// subscribe to it while they are shown. It is not raised when a wrapper's catch block
        /// runs.
        /// </summary>
        public event Action OnProcessingFinished;
        /// <summary>
        /// Raised only by ActivateLicenseOnServer_Async and carries the activation result.
        /// ActivateLicenseOnServer_ShowProgress hooks it to the dialog so the dialog can report
        /// success or failure.
        /// </summary>
        public event Action<bool> OnProcessingFinished_WithReturnValue;
        # endregion
        # region private fields
        /// <summary>
        /// One instance is reused for every call. DefineProduct in CheckLicenseStatus changes which
        /// product it validates against. ValidateLicense and ValidateLicenseEx set the Version,
        /// LicenseType, status and DaysLeft that later code reads, so the order of calls matters.
        /// </summary>
        private QlmLicense _qlmLicense { get; set; }
        /// <summary>
        /// Holds the license key, the server-issued activation key, the binding type, the
        /// encryption flag, the validation and refresh dates, and the trial plan.
        /// ReadLicenseSettingsFromFile and ClearLicenseSettingsOnLocalMachine replace it as a
        /// whole.
        /// </summary>
        private SSLicenseInfo _licenseDetails { get; set; }

        /// <summary>
        /// The server URL and the three keys come from PropertiesStore and are copied onto
        /// _qlmLicense in the constructor. The server URL is also passed explicitly to each server
        /// call.
        /// </summary>
        private string _defaultQLMLicenseServerUrl;
        private string _qlmCommunicationEncryptionKey;
        private string _publicKey;
        private string _qlmEncryptionKeyEngine4Licenses;

        /// <summary>
        /// Classic product definition, used as a fallback when validation against the tiered
        /// product reports not found or expired.
        /// </summary>
        private string _qlmClassic_ProductName;
        private int _qlmClassic_ProductID;
        private string _qlmClassic_ProductGUID;

        /// <summary>
        /// Tiered product definition, applied first on every CheckLicenseStatus call.
        /// _qlmTieredPricing_MinorVersion is never assigned, so it stays at the int default of 0.
        /// </summary>
        private string _qlmTieredPricing_ProductName;
        private int _qlmTieredPricing_ProductID;
        private string _qlmTieredPricing_ProductGUID;
        private int _qlmTieredPricing_MajorVersion;
        private int _qlmTieredPricing_MinorVersion;

        /// <summary>
        /// Also given to QlmLicense.MaxDaysOffline. CheckLicenseStatus compares whole days since
        /// the last successful validation against it. More than 15 days means validation has
        /// expired.
        /// </summary>
        private int _offlineTotalAllowedDays;
        private int _offlineDaysLeftWhenWarningIsShown;
        private int _intervallBetweenValidatingLicenseOnServer;
        /// <summary>
        /// Gates server attempts in CheckLicenseDuringRefreshAndSumbit by the last attempt time.
        /// For example, with a last attempt at 09:00, the next attempt happens only after 13:00.
        /// </summary>
        private int _hoursBetweenValidationOnServerAttempt;
        /// <summary>
        /// Grace period after a subscription's expiry date. For example, an expiry 3 days ago gives
        /// diffExpired 3, which is 7 or less, so 4 days remain and the license stays usable.
        /// </summary>
        private int _subscriptionAllowedDaysAfterExpiration;
        /// <summary>
        /// Minimum whole days since LastSubscriptionRefresh before a grace-period license is marked
        /// as needing a refresh.
        /// </summary>
        private int _daysBetweenSubscriptionRefreshOnServer;

        /// <summary>
        /// Passed as the version argument of ActivateLicense.
        /// </summary>
        private string _qlmVersion;
        # endregion
        /// <summary>
        /// Reads the proxy settings from Globals.SSAddIn.objPersistedApplicationSettings, so the
        /// add-in's persisted settings must already be loaded before an instance is created.
        /// </summary>
        public BrivaRelLicense()
        {
            _defaultQLMLicenseServerUrl = PropertiesStore.QLM_LicenseServerURL;
            _qlmCommunicationEncryptionKey = PropertiesStore.QLM_CommunicationKey;
            _publicKey = PropertiesStore.QLM_PublicKey;
            _qlmEncryptionKeyEngine4Licenses = PropertiesStore.QLM_V4_EncryptionKey;

            _qlmClassic_ProductName = "SQL Spreads";
            _qlmClassic_ProductID = 1111;
            _qlmClassic_ProductGUID = PropertiesStore.QLM_ProductGuid_Classic;


            _qlmTieredPricing_ProductName = "SQL Spreads Lite (Tiered Pricing)";
            _qlmTieredPricing_ProductID = 1115;
            _qlmTieredPricing_ProductGUID = PropertiesStore.QLM_ProductGuid_Tiered;
            _qlmTieredPricing_MajorVersion = 5;

            _offlineTotalAllowedDays = 15;       // if user is offline wisha subscription license for more than 15 days, his license becomes invalid
            _offlineDaysLeftWhenWarningIsShown = 14;         // when to start issue warning
            _intervallBetweenValidatingLicenseOnServer = 14; // after offline these days, BrivaRel tries to validate license on server, we set it smaller than _offlineTotalAllowedDays otherwise 
                                                             // we would get the offline error message
            _hoursBetweenValidationOnServerAttempt = 4;     // if no connection could be established tro the license server, then we wait a little longer before validating again

            _subscriptionAllowedDaysAfterExpiration = 7;
            _daysBetweenSubscriptionRefreshOnServer = 4;

            _qlmVersion = "3.0";

            LicenseStatus = enumLicenseStatus.NoLicense;
            LicenseApplicationMode = SSApplicationMode.DataUser;
            LicenseMessage = "";
            LicenseMessageDetails = "";
            ShowOfflineWarning = false;

            _licenseDetails = new SSLicenseInfo();
            // New instances start with this trial plan. ReadLicenseSettingsFromFile later replaces
            // the whole object, including this value.
            _licenseDetails.CurrentTrialPlan = PlanNames.Minus_TWENTY_SIX.ToString();

            // Selects the QLMV2 license engine and installs the keys and server URL. Timeout is
            // 30000 ms, which is 30 seconds per server call.
            _qlmLicense = new QlmLicense();
            _qlmLicense.LicenseEngineLibrary = ELicenseEngineLibrary.QLMV2;
            _qlmLicense.PublicKey = _publicKey;
            _qlmLicense.CommunicationEncryptionKey = _qlmCommunicationEncryptionKey;
            _qlmLicense.EncryptionKey = _qlmEncryptionKeyEngine4Licenses;
            _qlmLicense.DefaultWebServiceUrl = _defaultQLMLicenseServerUrl;
            _qlmLicense.Timeout = 30000;
            _qlmLicense.ValidateOnServer = true;
            _qlmLicense.MaxDaysOffline = _offlineTotalAllowedDays;
            // The library's offline timer is off. This class works out offline days itself from
            // LastSuccessfulValidationDate in CheckLicenseStatus.
            _qlmLicense.MaxDaysOfflineTimerEnabled = false;
            _qlmLicense.BackwardCompatible = false;

            // Proxy values are copied only when a proxy is enabled. Otherwise the QlmLicense
            // defaults stay in place.
            if (Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Use_Proxy)
            {
                _qlmLicense.UseProxyServer = true;
                _qlmLicense.ProxyUser = Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_User;
                _qlmLicense.ProxyDomain = Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_Domain;
                // An empty stored password stays empty. Any other value is stored encrypted and is
                // decrypted with Common.DecryptStringAES before it is handed to the library.
                _qlmLicense.ProxyPassword = Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_Password == "" ? "" : Common.DecryptStringAES(Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_Password);

                // An explicit host and port are applied only when the settings ask for them.
                // Otherwise only the credentials are set.
                if (Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_SpecifyHostAndPort)
                {
                    _qlmLicense.UseProxyHost = true;
                    _qlmLicense.ProxyHost = Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_Host;
                    _qlmLicense.ProxyPort = Globals.SSAddIn.objPersistedApplicationSettings.ProxySettings.Proxy_Port;
                }
            }
        }
        #region public methods
        /// <summary>
        /// Shows a modal progress dialog whose OnStartExecute runs ActivateLicenseOnServer_Async.
        /// The dialog's OnProcessingFinished receives the activation result through
        /// OnProcessingFinished_WithReturnValue. Both handlers are removed after the dialog closes
        /// so repeated calls do not stack subscriptions. Returns true only when the dialog closes
        /// with DialogResult.OK.
        /// </summary>
        public bool ActivateLicenseOnServer_ShowProgress()
        {
            var dlgProgress = new dlgNewProgressPanel("");
            dlgProgress.ProgressText = "Activating license on license server, please wait...";
            dlgProgress.OnStartExecute += ActivateLicenseOnServer_Async;
            this.OnProcessingFinished_WithReturnValue += dlgProgress.OnProcessingFinished;
            dlgProgress.ShowDialog();
            dlgProgress.OnStartExecute -= ActivateLicenseOnServer_Async;
            this.OnProcessingFinished_WithReturnValue -= dlgProgress.OnProcessingFinished;
            if (dlgProgress.DialogResult == DialogResult.OK) return true;
            else return false;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. They learn the outcome only
        /// through the two events. Exceptions are caught here, logged and shown as a warning, and
        /// in that case neither event is raised.
        /// </summary>
        public async void ActivateLicenseOnServer_Async()
        {
            bool activationResult = false;
            try
            {
                // ActivateNewLicenseKey blocks on network calls, so it runs on a worker thread.
                // The captured local variable carries its result back.
                await Task.Run(() =>
                {
                    activationResult = ActivateNewLicenseKey();
                });

                if (activationResult)
                {
                    // Persists the activation key and validation dates that ActivateNewLicenseKey
                    // has just written into _licenseDetails.
                    SaveLicenseSettingsToFile();
                    Globals.SSAddIn.objAddInSettings.objApplicationMode = this.LicenseApplicationMode;
                    // IsTrial reads LicenseStatus as ActivateNewLicenseKey left it, which is
                    // before any new CheckLicenseStatus call.
                    Globals.SSAddIn.objAddInSettings.IsTrialLicense = this.IsTrial();

                    Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();
                }
                // notify ProgressForm
                if (OnProcessingFinished != null)
                    OnProcessingFinished();

                if (OnProcessingFinished_WithReturnValue != null)
                    OnProcessingFinished_WithReturnValue(activationResult);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while trying to activate your license, please try again later!");
            }
        }

        /// <summary>
        /// Only a lifetime license whose status includes XQLM_ACTIVATION_REQUIRED reaches the
        /// server; every other license ends in NoLicense and false. Returns true on a successful
        /// activation. It also returns true on the two server refusals it recognises (renewal due
        /// or expired, and maximum activations or users met), after setting the status and message.
        /// Connection failures, other refusals and exceptions return false. Exceptions also show a
        /// warning here.
        /// </summary>
        private bool ActivateNewLicenseKey()
        {
            DateTime serverDate = default(DateTime);
            try
            {
                // The binding key must match the one used for this license on the server, so it is
                // rebuilt from the stored binding type and encryption flag.
                string binding = GetLicenseBindingKey(_licenseDetails.LicenseBinding, _licenseDetails.UseLegacyBindingEncryption);
                // ValidateLicense fills in Version, LicenseType and the status flags that the
                // checks below read. The returned text is only logged.
                string validationResult = _qlmLicense.ValidateLicense(_licenseDetails.LicenseKey);
                # region V4
                // Activation is not attempted for engine version 4.0, so nothing in
                // _licenseDetails is changed on this path.
                if (_qlmLicense.Version == "4.0")
                {
                    LogHandler.LogInfo("License activation is not supported for license engine version 4.0", MethodBase.GetCurrentMethod().Name);
                    return false;
                }
                #endregion
                # region V3
                // The activation key is cleared before the attempt, so any path that does not
                // store a new one leaves it empty. CheckLicenseStatus then validates the plain
                // license key.
                _licenseDetails.LicenseActivationKey = "";

                LicenseApplicationMode = IsLicenseDesignerOrEditor();

                _licenseDetails.LastSuccessfulValidationDate = new SSLicenseInfo().LastSuccessfulValidationDate;   // use default value, so license will be re-validated after activation
                _licenseDetails.LastValidationAttempt = new SSLicenseInfo().LastValidationAttempt;   // use default value, so license will be re-validated after activation

                // now there has to happen a check if license needs server activation, i.e. see if it is a lifetime license that needs activation                    
                var licenseType = _qlmLicense.LicenseType;
                // The status flags are cast to int so that CompareStatusFlagValues can test them
                // as bit sets.
                var licenseStatus = (int)_qlmLicense.GetStatus();
                if (_qlmLicense.LicenseType == ELicenseType.ELT_LIFETIME)
                {
                    if (CompareStatusFlagValues(licenseStatus, (int)EXQLMStatus.XQLM_ACTIVATION_REQUIRED))
                    {
                        string ping_result = String.Empty;
                        // The server is pinged before activating. An unreachable server returns
                        // false and leaves LicenseStatus and the messages unchanged.
                        if (_qlmLicense.PingEx(_defaultQLMLicenseServerUrl, ref ping_result, ref serverDate) == false)
                        {
                            LogHandler.LogInfo("Activation failed, could not connect to the license server, error: " + ping_result, MethodBase.GetCurrentMethod().Name);
                            return false;
                        }

                        // These user details are serialised to an XML string and sent with the
                        // activation so the server can record who activated.
                        var userData = new SSLicenseUserData
                        {
                            WindowsLoginName = Common.GetWidnowsUserNameWithDomain(),
                            LastTimeSavedToDB = Globals.SSAddIn.objPersistedApplicationSettings.LastTimeSavedToDB.ToString(),
                            BrivaRelVersion = AddinUtilities.GetSSAddInVersion(),
                            ClientID = Globals.SSAddIn.objPersistedApplicationSettings.ClientID
                        };
                        string output = String.Empty;
                        // The reply text is written into output and interpreted by ParseResults
                        // below.
                        _qlmLicense.ActivateLicense(
                            _defaultQLMLicenseServerUrl,
                            _licenseDetails.LicenseKey,
                            binding,
                            Environment.MachineName,
                            _qlmVersion,
                            Serializing.SerializeToXMLString(userData),
                            ref output);

                        ILicenseInfo license_info = new LicenseInfo();
                        string strMessages = String.Empty;

                        // On success the server's computer key becomes the activation key. From
                        // then on CheckLicenseStatus validates with ValidateLicenseEx against that
                        // key and the binding.
                        if (_qlmLicense.ParseResults(output, ref license_info, ref strMessages) == true)
                        {
                            _licenseDetails.LicenseActivationKey = license_info.ComputerKey;
                            _licenseDetails.LastSuccessfulValidationDate = DateTime.Now;  // this line is important, as SaveLicenseSettingsToFile in the calling method uses this properties
                            _licenseDetails.LastValidationAttempt = DateTime.Now;           // this line is important, as SaveLicenseSettingsToFile in the calling method uses this properties

                            LogHandler.LogInfo("Activation successful", MethodBase.GetCurrentMethod().Name);
                            return true;
                        }
                        else
                        {
                            // The server reports a renewal date due or expired. The status and
                            // message record the computer and the date of the existing activation,
                            // and the method returns true.
                            if (license_info.ServerErrorCode == EXQLMStatus.XQLM_LICENSE_RENEWAL_DATE_DUE_OR_EXPIRED)
                            {
                                LicenseStatus = enumLicenseStatus.SubscriptionNeedsActivation;
                                LicenseMessage = "Sorry, but your lifetime license expired."
                                    + Environment.NewLine
                                    + "This licenses was already activated on a computer named " + license_info.RegisteredComputerName + Environment.NewLine
                                    + "On the " + license_info.ActivationDate.ToShortDateString();
                                LogHandler.LogInfo("Lifetime license is already activated, activated computer name: " + license_info.RegisteredComputerName
                                    + " (on the " + license_info.ActivationDate.ToShortDateString(), MethodBase.GetCurrentMethod().Name);
                                return true;
                            }
                            else if (license_info.ServerErrorCode == EXQLMStatus.XQLM_MAX_ACTIVATIONS_MET ||
                                license_info.ServerErrorCode == EXQLMStatus.XQLM_MAX_USERS_MET)
                            {
                                LicenseStatus = enumLicenseStatus.LifetimeNeedsActivation;
                                LicenseApplicationMode = IsLicenseDesignerOrEditor();
                                LicenseMessage = "No additional activiations are allowed for this license!";
                                LicenseMessageDetails = "QLM Message: " + strMessages;
                                LogHandler.LogInfo("Activation failed, no additional activiations are allowed for this license: " + strMessages, MethodBase.GetCurrentMethod().Name);
                                return true;
                            }
                            else
                            {
                                // Any other server error. The status falls back to NoLicense and
                                // the method returns false, so the caller saves nothing.
                                LicenseMessage = "Error while activating the license online!";
                                LicenseMessageDetails = "QLM Message: " + strMessages;
                                LogHandler.LogInfo("Error while activating the license online: "
                                    + strMessages
                                    + ", " + license_info.ServerErrorCode.ToString(),
                                    MethodBase.GetCurrentMethod().Name);

                                LicenseStatus = enumLicenseStatus.NoLicense;
                                return false;
                            }
                        }
                    }   // LIFETIME License, needs activation
                }   // LIFTIME License
                // Reached for non-lifetime licenses and for lifetime licenses that do not require
                // activation. The method returns false and leaves the status as NoLicense until
                // the next CheckLicenseStatus call recomputes it.
                LicenseMessage = "No important license status change (NoLicense, lifetime-online-activation, or subscription-expired) found on the server, nothing to do.";
                LicenseStatus = enumLicenseStatus.NoLicense;
                LogHandler.LogInfo("Results of license validation online: " + validationResult, MethodBase.GetCurrentMethod().Name);
                return false;
                #endregion
            }
            catch (Exception ex)
            {
                // The longer offline and proxy hint is shown only when the inner exception is a
                // WebException and the message says the remote name could not be resolved. Any
                // other failure shows the generic warning.
                bool newerror_message = false;
                if (ex.InnerException is System.Net.WebException && ex.Message.IndexOf("The remote name could not be resolved:") != -1)
                {
                    newerror_message = true;
                }

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (newerror_message)
                {
                    AddinUtilities.ShowWarningMsg(
                    "An error occurred while trying to activate the license, please try again later." +
                    Environment.NewLine +
                    Environment.NewLine +
                    "Possible reasons can be: You use a Lifetime License but are offline. Please connect to the internet to activate the license on the license server. " +
                    "Additionally, if you use Proxy Servers, please make sure that you specified your Proxy Credentials in the License and Proxy Settings.");
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An error occurred while trying to activate your license, please try again later!");
                }

                return false;
            }
        }

        /// <summary>
        /// Runs CheckIfLicenseChangedOnServer_Async behind a modal progress dialog. The dialog
        /// closes through ProcessingFinished, and its result is not used. The outcome is read
        /// afterwards from LicenseStatus and LicenseMessage.
        /// </summary>
        public void CheckIfLicenseChangedOnServer_ShowProgress()
        {
            try
            {
                var dlgProgress = new dlgNewProgressPanel("");
                dlgProgress.ProgressText = "Validating license, please wait...";
                dlgProgress.OnStartExecute += CheckIfLicenseChangedOnServer_Async;
                this.OnProcessingFinished += dlgProgress.ProcessingFinished;
                DialogResult dialogResult = dlgProgress.ShowDialog();
                dlgProgress.OnStartExecute -= CheckIfLicenseChangedOnServer_Async;
                this.OnProcessingFinished -= dlgProgress.ProcessingFinished;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Runs the server check on a worker thread, then acts on the resulting state. A failed
        /// check warns only when ShowOfflineWarning is set. A deactivated license is wiped locally.
        /// Any other result is saved to the application settings.
        /// </summary>
        public async void CheckIfLicenseChangedOnServer_Async()
        {
            bool validationSucceeded = false;
            try
            {
                await Task.Run(() =>
                {
                    validationSucceeded = CheckIfLicenseChangedOnServer();
                });
                if (validationSucceeded == false && ShowOfflineWarning == true)
                {
                    AddinUtilities.ShowWarningMsg(LicenseMessage);
                }

                // LifetimeDeactivated comes from the check just run. SubscriptionDeactivated can
                // only come from an earlier CheckLicenseStatus, since the server check never sets
                // it.
                if (this.LicenseStatus == enumLicenseStatus.LifetimeDeactivated || this.LicenseStatus == enumLicenseStatus.SubscriptionDeactivated)
                {
                    // the user has no access to this license at all any more. For offline license it means that the server administrator clicked on the "Block" button in the administration tool
                    ClearLicenseSettingsOnLocalMachine(LicenseReleasedOnServer: true);
                    LogHandler.LogInfo("The license has been blocked and deleted from the local machine. User should contact is administrator to find out why this License was blocked and deleted.", MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    // Saves the validation dates and any new activation key that the check wrote
                    // into _licenseDetails.
                    PersistedApplicationSettingsExtensions.SaveLicenseInfoToAppSettings(Globals.SSAddIn.objPersistedApplicationSettings, this._licenseDetails);
                }

                if (OnProcessingFinished != null) OnProcessingFinished();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }   // CheckIfLicenseChangedOnServer_Async

        /// <summary>
        /// Returns true only when the server confirms the key is still activated for this binding.
        /// It returns false when the ping fails, when the key is no longer activated, or when an
        /// exception is caught. On success it refreshes the application mode, sends user data and
        /// saves the validation dates.
        /// </summary>
        public bool CheckIfLicenseChangedOnServer()
        {
            DateTime serverDate = default(DateTime);
            try
            {
                string binding = GetLicenseBindingKey(_licenseDetails.LicenseBinding, _licenseDetails.UseLegacyBindingEncryption);
                // ValidateLicense is called for its side effects on _qlmLicense. The returned text
                // is not used further in this method.
                string validationResult = _qlmLicense.ValidateLicense(_licenseDetails.LicenseKey);
                string result = string.Empty;
                string ping_result = String.Empty;

                // otherwise there is no connection to the server, and we handle this as offline license
                if (_qlmLicense.PingEx(_defaultQLMLicenseServerUrl, ref ping_result, ref serverDate) == false) // <============= PING
                {
                    LicenseMessage = "License validation on the license server failed.";
                    _licenseDetails.LastValidationAttempt = DateTime.Now; // Server could not be reached, so we update last validation date, to wait longer before the next try
                    LogHandler.LogInfo("Server Validation failed, could not connect to the license server, error: " + ping_result, MethodBase.GetCurrentMethod().Name);
                    return false;
                }

                # region V3
                // The binding key is passed so that the server checks the activation belonging to
                // this user or computer.
                if (!_qlmLicense.IsLicenseKeyActivated(_defaultQLMLicenseServerUrl, _licenseDetails.LicenseKey, binding, ref result))  // <============= VALIDATE
                {
                    // With no license or an evaluation, the status becomes NoLicense and the
                    // deactivation message is set, but nothing is cleared locally.
                    if (LicenseStatus == enumLicenseStatus.NoLicense ||
                            LicenseStatus == enumLicenseStatus.EvaluationValid || LicenseStatus == enumLicenseStatus.EvaluationExpired)
                    {
                        // dont change it, keep it in Evaluation mode!
                        LicenseStatus = enumLicenseStatus.NoLicense;
                    }
                    else if (_licenseDetails.LicenseActivationKey.Length > 0)
                    {
                        LicenseStatus = enumLicenseStatus.LifetimeDeactivated;
                    }
                    else
                    {
                        // No activation key and a non-evaluation status: the method returns false
                        // without changing the status or the message.
                        return false;
                    }

                    LicenseMessage = "Sorry, but your license key has been deactivated.";
                    LicenseMessageDetails = "";
                    LogHandler.LogInfo("License has been deactivated (probably the license was deleted on the server by the administrator)", MethodBase.GetCurrentMethod().Name);
                    LogHandler.LogInfoLevelDebug("License has been deactivated, here is more info: " + result, MethodBase.GetCurrentMethod().Name);
                    return false;
                }
                else  // License Key is still valid, i.e. ACTIVATED on the server
                {
                    string strValidationExData;
                    // If this returns null, the mode update and the user-data upload are skipped,
                    // but the dates below are still set and saved as a success.
                    ILicenseInfo licenseInfo = _qlmLicense.GetLicenseInfo(_defaultQLMLicenseServerUrl, _licenseDetails.LicenseKey, false, out strValidationExData, out result);
                    if (licenseInfo != null)
                    {
                        string licenseFeatures = licenseInfo.Features;
                        // The mode is read from the character at index 3 of the features string.
                        // For example, a '7' there gives DataUser.
                        SSApplicationMode newApplicationMode = GetApplicationModeFromFeatureString(licenseFeatures);
                        if (newApplicationMode != LicenseApplicationMode)
                        {
                            LicenseApplicationMode = newApplicationMode;
                            Globals.SSAddIn.objAddInSettings.objApplicationMode = newApplicationMode;
                            // The computer key is copied only when the mode changes. Otherwise the
                            // stored activation key stays as it was.
                            _licenseDetails.LicenseActivationKey = licenseInfo.ComputerKey;
                        }

                        SSLicenseUserData userData = new SSLicenseUserData
                        {
                            WindowsLoginName = Common.GetWidnowsUserNameWithDomain(),
                            LastTimeSavedToDB = Globals.SSAddIn.objPersistedApplicationSettings.LastTimeSavedToDB.ToString(),
                            BrivaRelVersion = AddinUtilities.GetSSAddInVersion(),
                            ClientID = Globals.SSAddIn.objPersistedApplicationSettings.ClientID
                        };

                        // A NumLicenses of -1 takes the branch that writes the user data with
                        // SetUserData. Every other value writes it into the activation log entry
                        // for this binding. A failure in either is only logged at debug level.
                        if (licenseInfo.NumLicenses == -1)
                        {
                            // OnPremise License, might be system user specific, so unsing user data to indentify all system user specific activations, not only the current one
                            if (!_qlmLicense.SetUserData(_defaultQLMLicenseServerUrl, _licenseDetails.LicenseKey, Serializing.SerializeToXMLString(userData), ref result))
                            {
                                LogHandler.LogInfoLevelDebug("Setting user data fo the license server failed: " + result, MethodBase.GetCurrentMethod().Name);
                            }
                        }
                        else
                        {
                            if (!_qlmLicense.SetUserDataInActivationLog(_defaultQLMLicenseServerUrl, _licenseDetails.LicenseKey, binding, Serializing.SerializeToXMLString(userData), ref result))
                            {
                                LogHandler.LogInfoLevelDebug("Setting user data fo the license server failed: " + result, MethodBase.GetCurrentMethod().Name);
                            }
                        }
                    }

                    // line below is important - without it, the license will be validated every two seconds
                    _licenseDetails.LastValidationAttempt = DateTime.Now;
                    _licenseDetails.LastSuccessfulValidationDate = DateTime.Now;  // this line is important, as SaveLicenseSettingsToFile in the calling method uses this properties
                    // Saves straight away, so a successful check is persisted even if the caller's
                    // later save is skipped.
                    PersistedApplicationSettingsExtensions.SaveLicenseInfoToAppSettings(Globals.SSAddIn.objPersistedApplicationSettings, _licenseDetails);

                    LogHandler.LogInfoLevelDebug("License key is still valid (onpremise or floating or activated subscription), license validated successfully, i.e. we are still ACTIVATED on the server", MethodBase.GetCurrentMethod().Name);
                    return true;
                }  // License still ACTIVATED on the server
                #endregion
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return false;
            }
        } // method CheckIfLicenseChangedOnServer()

        /// <summary>
        /// Runs ReactivateSubscriptionOnServer_Async behind a modal progress dialog that closes
        /// through ProcessingFinished. The outcome is read afterwards from LicenseStatus and
        /// LicenseMessage.
        /// </summary>
        public void ReactivateSubscriptionOnServer_ShowProgress()
        {
            try
            {
                var dlgProgress = new dlgNewProgressPanel("");
                dlgProgress.ProgressText = "Refreshing the subscription, please wait...";
                dlgProgress.OnStartExecute += ReactivateSubscriptionOnServer_Async;
                this.OnProcessingFinished += dlgProgress.ProcessingFinished;
                DialogResult dialogResult = dlgProgress.ShowDialog();
                dlgProgress.OnStartExecute -= CheckIfLicenseChangedOnServer_Async;
                this.OnProcessingFinished -= dlgProgress.ProcessingFinished;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        } // method ReactivateSubscriptionOnServer_ShowProgress

        /// <summary>
        /// Always saves _licenseDetails after the attempt, including when the server was
        /// unreachable. The LastSubscriptionRefresh stamp set at the start of the attempt is
        /// therefore persisted every time.
        /// </summary>
        public async void ReactivateSubscriptionOnServer_Async()
        {
            try
            {
                await Task.Run(() =>
                {
                    ReactivateSubscriptionOnServer();
                });
                SaveLicenseSettingsToFile();
                if (OnProcessingFinished != null) OnProcessingFinished();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }   // ReactivateSubscriptionOnServer_Async

        /// <summary>
        /// Returns nothing. The result is visible only through LicenseStatus, LicenseMessage and
        /// _licenseDetails. A network or server failure leaves the status as it was, except for an
        /// expired subscription.
        /// </summary>
        public void ReactivateSubscriptionOnServer()
        {
            DateTime serverDate = default(DateTime);
            try
            {
                string binding = GetLicenseBindingKey(_licenseDetails.LicenseBinding, _licenseDetails.UseLegacyBindingEncryption);
                // The refresh time is stamped before the ping, so a failed attempt also delays the
                // next grace-period refresh by _daysBetweenSubscriptionRefreshOnServer days.
                _licenseDetails.LastSubscriptionRefresh = DateTime.Now;     // update the last refresh date!

                string ping_result = string.Empty;
                if (_qlmLicense.PingEx(_defaultQLMLicenseServerUrl, ref ping_result, ref serverDate) == false) // <============= PING
                {
                    LicenseMessage = "License validation on the license server failed.";
                    LicenseMessageDetails = "Please connect to the internet and restart Excel to have your license validated. Error: " + ping_result;

                    LogHandler.LogInfo("Activation failed, could not connect to the license server, error: " + ping_result, MethodBase.GetCurrentMethod().Name);
                    return;
                }

                string result = string.Empty;
                // Asks the server to reactivate the key for this binding. The reply in result is
                // parsed below.
                _qlmLicense.ReactivateLicense(_defaultQLMLicenseServerUrl, _licenseDetails.LicenseKey, binding, ref result);

                # region dump license info
                ILicenseInfo license_info = new LicenseInfo();
                string strMessages = String.Empty;

                if (_qlmLicense.ParseResults(result, ref license_info, ref strMessages) == true)
                {
                    _licenseDetails.LicenseActivationKey = license_info.ComputerKey;
                    _licenseDetails.LastSuccessfulValidationDate = DateTime.Now;  // this line is important, as SaveLicenseSettingsToFile in the calling method uses this properties
                    _licenseDetails.LastValidationAttempt = DateTime.Now;          // this line is important, as SaveLicenseSettingsToFile in the calling method uses this properties
                    // Resetting the counter allows CheckLicenseDuringExcelStartup to attempt a
                    // reactivation again on the next startup.
                    Globals.SSAddIn.objPersistedApplicationSettings.StartupSubscriptionReactivationCount = 0;
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    LogHandler.LogInfo("Reactivation successful", MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    // The subscription really has expired on the server, so the status becomes
                    // SubscriptionExpired, which IsLicenseValid treats as invalid.
                    if (license_info.ServerErrorCode == EXQLMStatus.XQLM_LICENSE_RENEWAL_DATE_DUE_OR_EXPIRED)
                    {
                        LicenseStatus = enumLicenseStatus.SubscriptionExpired;
                        LicenseMessage = "Sorry, but your subscription expired."
                            + Environment.NewLine
                            + "This licenses was already activated on a computer named " + license_info.RegisteredComputerName + Environment.NewLine
                            + "On the " + license_info.ActivationDate.ToShortDateString();
                        LogHandler.LogInfo("Reactivation error: Subscription expired, activated computer name: " + license_info.RegisteredComputerName
                             + " (on the " + license_info.ActivationDate.ToShortDateString(), MethodBase.GetCurrentMethod().Name);
                    }
                    else if (license_info.ServerErrorCode == EXQLMStatus.XQLM_MAX_ACTIVATIONS_MET ||
                      license_info.ServerErrorCode == EXQLMStatus.XQLM_MAX_USERS_MET)
                    {
                        // Only the message changes here. LicenseStatus keeps its previous value.
                        LicenseMessage = "No additional activiations are allowed for this license! Activation was valid before, but has become invaild.";
                        LogHandler.LogInfo("Activation failed, no additional activiations are allowed for this license: " + LicenseMessage, MethodBase.GetCurrentMethod().Name);
                    }
                    else
                    {
                        LicenseMessage = "Error while activating the license online!";
                        LogHandler.LogInfo("Error while reactivating the license online.",
                           MethodBase.GetCurrentMethod().Name);
                    }
                }

                # endregion
            }

            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // The user is told the license is still valid, and the status is left unchanged.
                AddinUtilities.ShowWarningMsg("A problem occurred while trying to reactivae the license Key on the license server, please try again later, "
                    + "your license is still valid.");
                return;
            }
        }   // method ReactivateSubscriptionOnServer

        /// <summary>
        /// Runs the release on a worker thread, then raises OnProcessingFinished. Unlike the
        /// activation wrapper, it neither clears nor saves the local license settings.
        /// </summary>
        public async void ReleaseLicenseOnServer_Async()
        {
            bool ReleaseResults = false;
            try
            {
                await Task.Run(() =>
                {
                    ReleaseResults = ReleaseLicenseOnServer();
                });

                if (OnProcessingFinished != null)
                    OnProcessingFinished();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }   // ReleaseLicenseOnServer_Async

        /// <summary>
        /// used for Subscription and Lifetime Licenses only, releases the license key activation for a given license. Returns true on success, false on failure.
        /// </summary>
        public bool ReleaseLicenseOnServer()
        {
            // Returns false only when the ping fails, and in that case it shows a warning.
            // Statuses outside the listed ones skip the server and return true. A completed
            // release call and a caught exception also return true, which
            // SwitchLicenseBinding_Async takes as permission to re-activate.
            DateTime serverDate = default(DateTime);
            try
            {
                string binding = GetLicenseBindingKey(_licenseDetails.LicenseBinding, _licenseDetails.UseLegacyBindingEncryption);
                if (LicenseStatus == enumLicenseStatus.LifetimeActivated ||
                    LicenseStatus == enumLicenseStatus.LifetimeActivatedNeedsValidation ||
                    LicenseStatus == enumLicenseStatus.LifetimeActivatedValidationExpired ||
                    LicenseStatus == enumLicenseStatus.SubscriptionActivated ||
                    LicenseStatus == enumLicenseStatus.SubscriptionActivatedNeedsValidation ||
                    LicenseStatus == enumLicenseStatus.SubscriptionActivatedValidationExpired ||
                    LicenseStatus == enumLicenseStatus.SubscriptionExpiredWithinGrase ||
                    LicenseStatus == enumLicenseStatus.SubscriptionExpiredWithinGraseNeedsRefresh ||
                    LicenseStatus == enumLicenseStatus.V4_ValidActivation)
                {
                    // Loads the key into _qlmLicense before the release. The returned text is not
                    // used.
                    _qlmLicense.ValidateLicense(_licenseDetails.LicenseKey);

                    string ping_result = string.Empty;
                    if (_qlmLicense.PingEx(_defaultQLMLicenseServerUrl, ref ping_result, ref serverDate) == false) // <============= PING
                    {
                        AddinUtilities.ShowWarningMsg("License validation on the license server failed."
                            + Environment.NewLine + Environment.NewLine
                            + "Please connect to the internet and try again.");
                        LogHandler.LogInfo("Cannot release the license, Server-Validation failed, could not connect to the license server, error: " + ping_result + ".", MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    string result = "";
                    // The reply in result is not parsed. The success entry below is logged
                    // whenever this call returns without throwing.
                    _qlmLicense.ReleaseLicense(_defaultQLMLicenseServerUrl, _licenseDetails.LicenseKey, binding, ref result);
                    LogHandler.LogInfo("License released successfully on the server", MethodBase.GetCurrentMethod().Name);
                }
                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("A problem occurred while trying to release the license, please try again later, " +
                    "your license is still valid. " +
                    "If the problem persists, please contact support@elvetra.de");
                return true;
            }
        }   // method ReleaseLicenseOnServer
        /// <summary>
        /// Runs each server action at most once per persisted counter.
        /// StartupLinceseActivationCount limits activation. StartupSubscriptionReactivationCount
        /// limits reactivation and is reset to 0 only after a successful reactivation.
        /// LicenseStatus must already be set by CheckLicenseStatus before this is called.
        /// </summary>
        public void CheckLicenseDuringExcelStartup()
        {
            if (this.NeedsActivation())
            {
                if (Globals.SSAddIn.objPersistedApplicationSettings.StartupLinceseActivationCount == 0)
                {
                    LogHandler.LogInfoLevelDebug("Activating license once at Excel startup", MethodBase.GetCurrentMethod().Name);
                    ActivateLicenseOnServer_Async();
                    Globals.SSAddIn.objPersistedApplicationSettings.StartupLinceseActivationCount += 1;
                    // The counter is saved immediately so that a crash or restart does not repeat
                    // the startup activation.
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    CheckLicenseStatus();       // this has to be called, since ActivateLicenseOnServer_Async() is asynchronous with no return value
                }
            }
            if (this.IsSubscriptionExpired())
            {
                if (Globals.SSAddIn.objPersistedApplicationSettings.StartupSubscriptionReactivationCount == 0)
                {
                    LogHandler.LogInfoLevelDebug("Re-Activating Subscription License once at Excel startup", MethodBase.GetCurrentMethod().Name);
                    // Revalidates first, behind a dialog, and recomputes the status. A
                    // reactivation is attempted only if the subscription still counts as expired
                    // afterwards.
                    CheckIfLicenseChangedOnServer_ShowProgress();
                    CheckLicenseStatus();

                    if (IsSubscriptionExpired())
                    {
                        ReactivateSubscriptionOnServer_Async();     // This is asynchronous, so we cannot check the result here
                        Globals.SSAddIn.objPersistedApplicationSettings.StartupSubscriptionReactivationCount += 1;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                        bool validation_result = this.CheckLicenseStatus();
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when the license is usable, or early when a background validation has been
        /// started. Otherwise it shows the expired-trial or license info dialog and returns false.
        /// Order: check the status, then validation, then expired validation, then activation, then
        /// subscription reactivation, then check the status again and reconcile the ribbon if the
        /// mode changed.
        /// </summary>
        public bool CheckLicenseDuringRefreshAndSumbit()
        {
            // Captures the application mode before any server call, so a mode change caused by the
            // server steps can be detected at the end.
            bool licenseStatus = CheckLicenseStatus();
            SSApplicationMode licenseApplicationMode = IsLicenseDesignerOrEditor();
            if (this.NeedsValidation())
            {
                // Waits _hoursBetweenValidationOnServerAttempt hours after the last attempt. An
                // unreachable server updates LastValidationAttempt, so it is not retried on every
                // refresh.
                if (DateTime.Now > _licenseDetails.LastValidationAttempt.AddHours(_hoursBetweenValidationOnServerAttempt))
                {
                    LogHandler.LogInfoLevelDebug("Validating License ...", MethodBase.GetCurrentMethod().Name);
                    // if license needs validation but no validation (i.e. license state changed) occurred, we do not need to check the license further, it will be retried 
                    // during next refresh / submit for sure
                    CheckIfLicenseChangedOnServer_Async();
                    // Returns without waiting for the background check. Its result is saved by the
                    // async wrapper and read on the next refresh or submit.
                    return true;
                }
            }
            // Expired validation blocks use of the license, so this check runs with a modal dialog
            // and the code continues to recompute the status.
            if (this.IsValidationExpired())
            {
                if (DateTime.Now > _licenseDetails.LastValidationAttempt.AddHours(_hoursBetweenValidationOnServerAttempt))
                {
                    LogHandler.LogInfoLevelDebug("Validating License during refresh...", MethodBase.GetCurrentMethod().Name);
                    CheckIfLicenseChangedOnServer_ShowProgress();
                    // no return statement here, so when license has been re-validated, we check status and show offline warning if refreshed validation failed
                }
            }
            // Uses the status as it stood before this method, since the validation steps above do
            // not run CheckLicenseStatus.
            if (NeedsActivation())
            {
                LogHandler.LogInfoLevelDebug("Activating License during refresh", MethodBase.GetCurrentMethod().Name);
                var activationResult = ActivateLicenseOnServer_ShowProgress();
                // no return statement here, so when license has been activated, we check status, set application mode etc.
            }
            // Only the fully expired state triggers a reactivation here. The grace states are
            // handled elsewhere or left as they are.
            if (this.LicenseStatus == enumLicenseStatus.SubscriptionExpired)
            {
                LogHandler.LogInfoLevelDebug("Re-Activating Subscription License during refresh", MethodBase.GetCurrentMethod().Name);
                ReactivateSubscriptionOnServer_ShowProgress();
                // no return statement here, so when license has been activated, we check status, set application mode etc.
            }

            // Recomputes the status after all server steps so the checks below see the result of
            // those steps.
            bool refreshResults = this.CheckLicenseStatus();
            // Compares against the mode captured at the start. The ribbon is rebuilt only when the
            // mode actually changed.
            if (this.IsLicenseDesignerOrEditor() != licenseApplicationMode)
            {
                // in case a normal user tries to use license for editor features, we set the app to half-local mode
                if (IsLicenseDesignerOrEditor() == SSApplicationMode.Designer)
                {
                    // Only the workbook that is active in Excel is checked. A null result, meaning
                    // it is not one of the add-in's workbooks, skips the design-mode handling.
                    var activeSSWorkbook = Globals.SSAddIn.Application.ActiveWorkbook.GetActiveSSWorkbook();
                    if (activeSSWorkbook != null)
                    {
                        if (activeSSWorkbook.objDocumentUserMode == SSDocumentMode.DesignMode) // take special care for designer mode
                        {
                            activeSSWorkbook.objDocumentUserMode = SSDocumentMode.DesignMode;
                            activeSSWorkbook.DisableDesignerMode();
                        }
                    }
                }
                Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();
            }
            if (IsLicenseValid())
            {
                LogHandler.LogInfoLevelDebug(("License valid: " + LicenseMessage + LicenseMessageDetails + ".").Replace(Environment.NewLine, ""), MethodBase.GetCurrentMethod().Name);
                return true;
            }
            else if (IsExpiredTrial())
            {
                // The count of saves to the database made during the trial picks the dialog. At 2
                // or more the plain expired reminder appears. Below 2 the reminder that offers a
                // trial extension appears.
                if (Globals.SSAddIn.objPersistedApplicationSettings.NumberOfTimesUserHasSavedToDBInTrial >= 2)
                {
                    var dlgTrial = new dlgTrialReminderExpired();
                    var excelWindowReminder = ExcelWorkbookUtilities.GetExcelWindow();
                    DialogResult DlgResult = dlgTrial.ShowDialog(excelWindowReminder);
                    // The handle of the Excel owner window is released after the modal dialog
                    // closes.
                    excelWindowReminder.ReleaseHandle();
                }
                else
                {
                    var dlgTrial = new dlgTrialReminderExpiredExtendTrial();
                    var excelWindowReminder = ExcelWorkbookUtilities.GetExcelWindow();
                    DialogResult DlgResult = dlgTrial.ShowDialog(excelWindowReminder);
                    excelWindowReminder.ReleaseHandle();
                }
                return false;
            }
            // Any status not valid and not an expired trial ends here, with the message and
            // details in one text and DaysLeft for the dialog.
            var licenseMsgAndDetails = LicenseMessage + Environment.NewLine + Environment.NewLine + LicenseMessageDetails;
            dlgLicenseInfo dlg = new dlgLicenseInfo(LicenseStatus, DaysLeft, licenseMsgAndDetails);
            var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
            DialogResult dialogResult = dlg.ShowDialog(excelWindow);
            excelWindow.ReleaseHandle();
            return false;
        }

        /// <summary>
        /// Validates the stored key and sets LicenseStatus, LicenseMessage, LicenseApplicationMode
        /// and, for trials and V4, DaysLeft and TotalDays. The order is V3 validation with a
        /// classic-product fallback, then V4, then single user, evaluation, lifetime, subscription,
        /// and finally NoLicense. The returned bool is not a validity flag. NoLicense and
        /// deactivated subscriptions also return true, so callers that need validity use
        /// IsLicenseValid.
        /// </summary>
        public bool CheckLicenseStatus()
        {
            # region check the license key for the format of the actual product version
            string binding = GetLicenseBindingKey(_licenseDetails.LicenseBinding, _licenseDetails.UseLegacyBindingEncryption);
            // The tiered product is defined anew on each call, undoing any fallback to the classic
            // product left by an earlier call.
            bool definedProduct = _qlmLicense.DefineProduct(_qlmTieredPricing_ProductID, _qlmTieredPricing_ProductName,
                                           _qlmTieredPricing_MajorVersion, _qlmTieredPricing_MinorVersion,
                                           _qlmEncryptionKeyEngine4Licenses, _qlmTieredPricing_ProductGUID);

            string validationResult = "";   // contains validation result in all failure cases

            # region V3 check
            // No activation key means the license was never activated on this machine, so only the
            // plain key is validated.
            if (_licenseDetails.LicenseActivationKey.Length == 0)
            {
                validationResult = _qlmLicense.ValidateLicense(_licenseDetails.LicenseKey);
                // With the two flags combined, a status that is exactly NOT_FOUND, exactly EXPIRED
                // or both passes CompareStatusFlagValues. In that case validation is repeated
                // against the classic product with version 3.0.
                if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)(EXQLMStatus.XQLM_EXPIRED | EXQLMStatus.XQLM_NOT_FOUND)))
                {
                    // WAS NOT FOUND OR WAS EXPIRED, MOST LIKELY BECAUSE THE CUSTOMER HAS A V1 license AND is usign the V2 license engine

                    // Attempt to read the license as a v1 license
                    _qlmLicense.DefineProduct(_qlmClassic_ProductID, _qlmClassic_ProductName, 3, 0,
                                              _qlmEncryptionKeyEngine4Licenses, _qlmClassic_ProductGUID);
                    validationResult = _qlmLicense.ValidateLicense(_licenseDetails.LicenseKey);
                }
            }
            else // otherwise license activation key has already been obtained, and the license has to be validated against it
            {
                // Validates the computer key issued at activation against the current binding. The
                // binding key has to match the one used when the key was issued.
                validationResult = _qlmLicense.ValidateLicenseEx(_licenseDetails.LicenseActivationKey, binding);
                if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)(EXQLMStatus.XQLM_SUBSCRIPTION_EXPIRED | EXQLMStatus.XQLM_NOT_FOUND)))
                {
                    // WAS NOT FOUND OR WAS EXPIRED, MOST LIKELY BECAUSE THE CUSTOMER HAS A V1 license AND is usign the V2 license engine

                    // Attempt to read the license as a v1 license
                    _qlmLicense.DefineProduct(_qlmClassic_ProductID, _qlmClassic_ProductName, 3, 0,
                                              _qlmEncryptionKeyEngine4Licenses, _qlmClassic_ProductGUID);
                    validationResult = _qlmLicense.ValidateLicenseEx(_licenseDetails.LicenseActivationKey, binding);
                }
            }

            # endregion
            # endregion

            # region V4 check
            // Version is the value left by the validation just performed. For 4.0 the V3 status
            // logic below is skipped.
            if (_qlmLicense.Version == "4.0")
            {
                var licenseV4 = new SSLicenseV4();
                // SSLicenseV4 does its own validation of the key and supplies the mode, message
                // and day counts.
                licenseV4.ValidateLicenseKey(_licenseDetails.LicenseKey, _licenseDetails.UseLegacyBindingEncryption);
                LicenseApplicationMode = licenseV4.ApplicationRoleMode;
                LicenseMessage = licenseV4.LicenseMessage;
                DaysLeft = licenseV4.DaysLeft;
                TotalDays = licenseV4.TotalDays;

                // A V4 status with no case here leaves LicenseStatus at its previous value.
                switch (licenseV4.LicenseStatus)
                {
                    case SSLicenseV4.enumLicenseStatusV4.NotValid: { LicenseStatus = enumLicenseStatus.NoLicense; break; }
                    case SSLicenseV4.enumLicenseStatusV4.ValidEvaluation: { LicenseStatus = enumLicenseStatus.EvaluationValid; break; }
                    case SSLicenseV4.enumLicenseStatusV4.ExpiredEvaluation: { LicenseStatus = enumLicenseStatus.EvaluationExpired; break; }
                    case SSLicenseV4.enumLicenseStatusV4.ValidActivation: { LicenseStatus = enumLicenseStatus.V4_ValidActivation; break; }
                    case SSLicenseV4.enumLicenseStatusV4.ExpiredActivation: { LicenseStatus = enumLicenseStatus.V4_ExpiredActivation; break; }
                    case SSLicenseV4.enumLicenseStatusV4.ValidFullVersion: { LicenseStatus = enumLicenseStatus.V4_ValidFullVersion; break; }
                    case SSLicenseV4.enumLicenseStatusV4.ExpiredSubscription: { LicenseStatus = enumLicenseStatus.V4_ExpiredSubscription; break; }
                }
                if (LicenseStatus == enumLicenseStatus.EvaluationValid
                    || LicenseStatus == enumLicenseStatus.V4_ValidActivation
                    || LicenseStatus == enumLicenseStatus.V4_ValidFullVersion)
                    return true;
                else
                    return false;
            }
            # endregion

            // Feature set 3 decides the mode for every V3 branch below.
            LicenseApplicationMode = IsLicenseDesignerOrEditor();

            // Single-user licenses are accepted before any type or date check, with no server
            // validation.
            if (IsSingleUserLicense())
            {
                LicenseStatus = enumLicenseStatus.LifetimeActivated;
                LicenseMessage = "License is valid.";
                LogHandler.LogInfo("Single user release version (no internet validation needed)", MethodBase.GetCurrentMethod().Name);
                return true;
            }

            // Any license that is neither subscription nor floating and whose status falls within
            // TRIAL, ACTIVE or OK is handled as an evaluation license, based only on its remaining
            // days.
            if (_qlmLicense.LicenseType != ELicenseType.ELT_SUBSCRIPTION && _qlmLicense.LicenseType != ELicenseType.ELT_FLOATING
                && CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)(EXQLMStatus.XQLM_TRIAL | EXQLMStatus.XQLM_ACTIVE | EXQLMStatus.XQLM_OK)))
            {
                // Zero or negative days left means expired. For example, DaysLeft 0 gives
                // EvaluationExpired and false.
                if (_qlmLicense.DaysLeft <= 0)
                {
                    LicenseStatus = enumLicenseStatus.EvaluationExpired;
                    LicenseMessage = "Sorry, but your evaluation license expired. Please contact sales@brivarel.com to get an extension or to upgrade to a fully functional version of this software.";
                    return false;
                }
                else
                {
                    LicenseStatus = enumLicenseStatus.EvaluationValid;
                    // For example, DaysLeft 5 and Duration 30 give "Number of days left: 5 (of
                    // 30)".
                    LicenseMessage = string.Format("License is valid. Number of days left: {0} (of {1})", _qlmLicense.DaysLeft, _qlmLicense.Duration);
                    DaysLeft = _qlmLicense.DaysLeft;
                    TotalDays = _qlmLicense.Duration;
                    return true;
                }
            }
            // A lifetime license needs the OK flag. ACTIVE then picks activated or deactivated.
            // Without OK it falls through to the final NoLicense block.
            if (_qlmLicense.LicenseType == ELicenseType.ELT_LIFETIME)
            {
                if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_OK))
                {
                    if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_ACTIVE))
                        LicenseStatus = enumLicenseStatus.LifetimeActivated;
                    else
                        LicenseStatus = enumLicenseStatus.LifetimeDeactivated;
                    LicenseMessage = "License is valid, this is a lifetime license.";
                    return true;
                }
            }
            // Subscriptions first check the expiry date, then how long they have gone without a
            // successful server validation, then the ACTIVE and SUBSCRIPTION_EXPIRED flags.
            if (_qlmLicense.LicenseType == ELicenseType.ELT_SUBSCRIPTION)
            {
                if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_OK))
                {
                    // The expiry check runs only when the status includes OK. Other statuses skip
                    // directly to the offline-days check.
                    if (_qlmLicense.ExpiryDate < DateTime.Now)
                    {
                        // license expired, but under allowedGraceDays?
                        var diffExpired = (DateTime.Today - _qlmLicense.ExpiryDate.Date).Days;
                        // For example, an expiry 8 days ago gives diffExpired 8, which is more
                        // than 7, so the status is SubscriptionExpired and the method returns
                        // false.
                        if (diffExpired > _subscriptionAllowedDaysAfterExpiration)
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionExpired;
                            LicenseMessage = "Sorry, but your license key expired. Please contact sales@brivarel.com to renew your subscription.";
                            return false;
                        }
                        else
                        {
                            LicenseMessage = "Sorry, but your license key expired. However, you are still "
                                + (_subscriptionAllowedDaysAfterExpiration - diffExpired).ToString()
                                + " day(s) left until the application will stop working. "
                                + "Please contact sales@brivarel.com to renew your subscription.";

                            // Uses whole days elapsed between two timestamps, not calendar dates.
                            // A refresh 3 days and 23 hours ago counts as 3, which is below 4.
                            if ((DateTime.Now - _licenseDetails.LastSubscriptionRefresh).Days >= _daysBetweenSubscriptionRefreshOnServer)
                            {
                                LicenseStatus = enumLicenseStatus.SubscriptionExpiredWithinGraseNeedsRefresh;
                            }
                            else
                            {
                                LicenseStatus = enumLicenseStatus.SubscriptionExpiredWithinGrase;
                            }
                            return true;
                        }
                    }
                }
                // Calendar days since the last successful validation. For example, 10 days skips
                // to the ACTIVE check, 14 or 15 days means validation is needed, and 16 or more
                // means validation has expired.
                var diffValidation = (DateTime.Today - _licenseDetails.LastSuccessfulValidationDate.Date).Days;
                if (diffValidation >= _intervallBetweenValidatingLicenseOnServer)
                {
                    if (diffValidation > _offlineTotalAllowedDays)
                    {
                        // offline limit over - no license validation possible any more - Warn the user!
                        if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_OK))
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionActivatedValidationExpired;
                            LicenseMessage = string.Format("You are working in offline mode for longer than allowed ({0} days so far), the following have been disabled: "
                                + ((LicenseApplicationMode == SSApplicationMode.Designer) ? "Designer Features" : "Editor Features")
                                + "."
                                + Environment.NewLine
                                + "Please connect to the internet and restart Excel to have your license validated.", diffValidation);
                        }
                        else if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_SUBSCRIPTION_EXPIRED))
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionExpired;
                            LicenseMessage = string.Format("You are working in offline mode for longer than allowed ({0} days so far), the following have been disabled: "
                               + ((LicenseApplicationMode == SSApplicationMode.Designer) ? "Designer Features" : "Editor Features")
                               + Environment.NewLine
                               + "Note: Your subscription expired on the " + _qlmLicense.ExpiryDate.ToShortDateString()
                               + "."
                               + Environment.NewLine
                               + "Please connect to the internet and restart Excel to have your license validated.", diffValidation);
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionDeactivated;
                            LicenseMessage = "No important license status change found on the server, nothing to do.";
                        }
                        // Returns true for all three offline-expired outcomes. Validity is judged
                        // from LicenseStatus.
                        return true;
                    }
                    else
                    {
                        // offline limit not over yet - the license has to be validated on the server soon
                        if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_ACTIVE))
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionActivatedNeedsValidation;
                            // Remaining days equal 15 minus diffValidation. For example, 14 days
                            // since the last validation leaves 1 day.
                            LicenseMessage = string.Format("You are working in offline mode. Your license has to be validated on the license server within {0} day(s)."
                                + Environment.NewLine + Environment.NewLine
                                + "Please connect to the internet and restart Excel to have your license validated.", _offlineTotalAllowedDays - diffValidation);
                        }
                        else if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_SUBSCRIPTION_EXPIRED))
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionExpired;
                            LicenseMessage = string.Format("You are working in offline mode. Your license has to be validated on the license server within {0} day(s)."
                                + Environment.NewLine + Environment.NewLine
                                + "Please connect to the internet and restart Excel to have your license validated.", _offlineTotalAllowedDays - diffValidation);
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatus.SubscriptionDeactivated;
                            LicenseMessage = "No important license status change found on the server, nothing to do.";
                            return true;
                        }

                        // In this branch diffValidation is only ever 14 or 15, so the warning flag
                        // is set only at 15.
                        if (diffValidation > _offlineDaysLeftWhenWarningIsShown)
                        {
                            ShowOfflineWarning = true;
                        }
                        else
                        {
                            ShowOfflineWarning = false;
                        }
                        return true; // offline activity allowed anyways
                    }
                }
                // Recently validated subscription: ACTIVE counts as fully activated.
                // SUBSCRIPTION_EXPIRED keeps the features enabled but notes the expiry date.
                if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_ACTIVE))
                {
                    // everything is alright!
                    LicenseStatus = enumLicenseStatus.SubscriptionActivated;
                    LicenseMessage = (LicenseApplicationMode == SSApplicationMode.Designer) ? "Designer Features" : "Editor Features";
                    LicenseMessage += " have been enabled. ";
                }
                else if (CompareStatusFlagValues((int)_qlmLicense.GetStatus(), (int)EXQLMStatus.XQLM_SUBSCRIPTION_EXPIRED))
                {
                    // everything would be alright if only the server validation had passed before
                    LicenseStatus = enumLicenseStatus.SubscriptionExpired;
                    LicenseMessage = (LicenseApplicationMode == SSApplicationMode.Designer) ? "Designer Features" : "Editor Features";
                    LicenseMessage += " have been enabled." + Environment.NewLine + "Note: Your subscription will expire on the " + _qlmLicense.ExpiryDate.ToShortDateString();
                }
                else
                {
                    // Neither ACTIVE nor SUBSCRIPTION_EXPIRED: the license is deactivated, but the
                    // method still returns true.
                    LicenseStatus = enumLicenseStatus.SubscriptionDeactivated;
                    LicenseMessage = "No important license status change found on the server, nothing to do.";
                    // we can still use it as formula provider even when license is not valid
                    return true;
                }
                return true;
            }
            // Reached by any license that none of the branches above matched, including lifetime
            // licenses without OK and floating licenses.
            LicenseStatus = enumLicenseStatus.NoLicense;
            // The flag is set by ClearLicenseSettingsOnLocalMachine, so after a server block the
            // user sees the release message instead of the generic one.
            if (_licenseDetails.LicenseWasReleasedOnServer)
            {
                LicenseMessage = "Your license was released on the server, because you requested it. If you have not intentionally done so, please save your data and restart Excel. If the problem persists, please contact support@elvetra.de.";
                LogHandler.LogInfo("License released on the server: " + validationResult, MethodBase.GetCurrentMethod().Name);
            }
            else
            {
                LicenseMessage = "Sorry, but you dont have a valid license. Please contact sales@brivarel.com to get a license.";
                LogHandler.LogInfo("License invalid, validation results: " + validationResult, MethodBase.GetCurrentMethod().Name);
            }
            return true;
        }
        /// <summary>
        /// The trial plan lives in _licenseDetails, so a change is persisted only by a later
        /// SaveLicenseSettingsToFile.
        /// </summary>
        public string GetCurrentTrialPlan()
        {
            return _licenseDetails.CurrentTrialPlan;
        }
        public void SetCurrentTrialPlan(string newTrialPlan)
        {
            _licenseDetails.CurrentTrialPlan = newTrialPlan;
        }
        /// <summary>
        /// Reads feature set 3 from the last validated key. Values 23 and 27 map to Standard, and 7
        /// and any other value map to Lite. IsLicenseDesignerOrEditor maps unknown values to
        /// Designer instead.
        /// </summary>
        public PlanNames GetLicensePlanFromLicenseKey()
        {
            int featureString = _qlmLicense.GetFeatures(3); // 7 = lite, 23 = standard, ... perpetual 27

            switch (featureString)
            {
                case 7: return PlanNames.Lite;
                case 23: return PlanNames.Standard;
                case 27: return PlanNames.Standard;
                default: return PlanNames.Lite;
            }
        }
        public SSLicenseInfo.LicenseBindingType GetLicenseBinding()
        {
            return _licenseDetails.LicenseBinding;
        }
        /// <summary>
        /// Replaces _licenseDetails with the copy held in the persisted settings. If reading fails,
        /// the previous object stays in use and a warning is shown.
        /// </summary>
        public void ReadLicenseSettingsFromFile()
        {
            try
            {
                _licenseDetails = Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not read or save license settings");
            }
        }
        /// <summary>
        /// Writes _licenseDetails into the persisted application settings. A failure is logged and
        /// shown, but not passed on to the caller.
        /// </summary>
        public void SaveLicenseSettingsToFile()
        {
            try
            {
                Globals.SSAddIn.objPersistedApplicationSettings.SaveLicenseInfoToAppSettings(_licenseDetails);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not read or save license settings");
            }
        }
        /// <summary>
        /// Resets every license detail, marks whether the server released the license, saves the
        /// details, and clears the license key kept directly in the application settings. The next
        /// CheckLicenseStatus then finds no license.
        /// </summary>
        public void ClearLicenseSettingsOnLocalMachine(bool LicenseReleasedOnServer = false)
        {
            try
            {
                _licenseDetails = new SSLicenseInfo();     // this rests all the license details to the default values (empty license key)
                _licenseDetails.LicenseWasReleasedOnServer = LicenseReleasedOnServer;
                _licenseDetails.UseLegacyBindingEncryption = false;  // always use new AES encoding for new trials etc
                SaveLicenseSettingsToFile();
                Globals.SSAddIn.objPersistedApplicationSettings.LicenseKey = "";
                Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not read or save license settings");
            }
        }
        /// <summary>
        /// Resets the validation, attempt and refresh dates to their defaults so the new key is
        /// checked on the server at the next opportunity. It clears the activation key so
        /// CheckLicenseStatus validates the plain key. Nothing is saved here.
        /// </summary>
        public void UpdateLicenseKey(string NewLicenseKey)
        {
            try
            {
                _licenseDetails.LicenseKey = NewLicenseKey;
                _licenseDetails.UseLegacyBindingEncryption = false;  // always use new AES encoding for new license keys
                _licenseDetails.LastSuccessfulValidationDate = new SSLicenseInfo().LastSuccessfulValidationDate;
                _licenseDetails.LastValidationAttempt = new SSLicenseInfo().LastValidationAttempt;
                _licenseDetails.LastSubscriptionRefresh = new SSLicenseInfo().LastSubscriptionRefresh; ;
                _licenseDetails.LicenseActivationKey = "";
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Could not save new license key.");
                return;
            }
        }
        # endregion
        # region private methods
        /// <summary>
        /// Every status not listed counts as valid. That includes both *NeedsValidation states, the
        /// two grace states and all four V4_ values.
        /// </summary>
        public bool IsLicenseValid()
        {
            return !(LicenseStatus == enumLicenseStatus.EvaluationExpired
                || LicenseStatus == enumLicenseStatus.LifetimeActivatedValidationExpired || LicenseStatus == enumLicenseStatus.LifetimeDeactivated
                || LicenseStatus == enumLicenseStatus.LifetimeNeedsActivation || LicenseStatus == enumLicenseStatus.NoLicense
                || LicenseStatus == enumLicenseStatus.SubscriptionActivatedValidationExpired || LicenseStatus == enumLicenseStatus.SubscriptionDeactivated
                || LicenseStatus == enumLicenseStatus.SubscriptionNeedsActivation || LicenseStatus == enumLicenseStatus.SubscriptionExpired);
        }
        /// <summary>
        /// True for valid and expired evaluations. After activation this sets the add-in's trial
        /// flag.
        /// </summary>
        public bool IsTrial()
        {
            if (LicenseStatus == enumLicenseStatus.EvaluationValid || LicenseStatus == enumLicenseStatus.EvaluationExpired)
                return true;
            else
                return false;
        }
        public bool IsValidTrial()
        {
            if (LicenseStatus == enumLicenseStatus.EvaluationValid)
                return true;
            else
                return false;
        }
        public bool IsExpiredTrial()
        {
            if (LicenseStatus == enumLicenseStatus.EvaluationExpired)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Includes the two grace states, so CheckLicenseDuringExcelStartup also tries a
        /// reactivation while a subscription is still in its grace days.
        /// </summary>
        public bool IsSubscriptionExpired()
        {
            if (LicenseStatus == enumLicenseStatus.SubscriptionExpired || LicenseStatus == enumLicenseStatus.SubscriptionExpiredWithinGrase
                || LicenseStatus == enumLicenseStatus.SubscriptionExpiredWithinGraseNeedsRefresh)
                return true;
            else
                return false;
        }
        /// <summary>
        /// These statuses make the refresh path start a background server validation, limited by
        /// the hour gate.
        /// </summary>
        public bool NeedsValidation()
        {
            if (LicenseStatus == enumLicenseStatus.LifetimeActivatedNeedsValidation || LicenseStatus == enumLicenseStatus.SubscriptionActivatedNeedsValidation)
                return true;
            else
                return false;
        }
        /// <summary>
        /// These statuses make the refresh path run a blocking server validation, limited by the
        /// hour gate.
        /// </summary>
        public bool IsValidationExpired()
        {
            if (LicenseStatus == enumLicenseStatus.SubscriptionActivatedValidationExpired || LicenseStatus == enumLicenseStatus.LifetimeActivatedValidationExpired)
                return true;
            else
                return false;
        }
        /// <summary>
        /// These statuses make startup, once, and refresh, each time, attempt a server activation.
        /// </summary>
        public bool NeedsActivation()
        {
            if (LicenseStatus == enumLicenseStatus.SubscriptionNeedsActivation || LicenseStatus == enumLicenseStatus.LifetimeNeedsActivation)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Feature set 3 value 7 gives DataUser. Any other value, 23 included, gives Designer.
        /// </summary>
        public SSApplicationMode IsLicenseDesignerOrEditor()
        {
            switch (_qlmLicense.GetFeatures(3))
            {
                case 7:
                    return SSApplicationMode.DataUser;    // Lite = Editor
                case 23:
                    return SSApplicationMode.Designer;  // Standard = Designer
                default:
                    return SSApplicationMode.Designer;  // default = Designer
            }
        }
        /// <summary>
        /// True only when IsFeatureEnabledEx(7, 2) holds and feature set 1 equals 1. Otherwise
        /// CheckLicenseStatus continues with its type checks.
        /// </summary>
        public bool IsSingleUserLicense()
        {
            if (_qlmLicense.IsFeatureEnabledEx(7, 2))
            {
                var license_type = _qlmLicense.GetFeatures(0);
                if (_qlmLicense.GetFeatures(1) == 1)
                    return true;
                else
                    return false;
            }
            return false;
        }
        /// <summary>
        /// Uses the character at index 3 of the features string. A string shorter than four
        /// characters makes Substring throw, and the caller's catch handles it.
        /// </summary>
        public SSApplicationMode GetApplicationModeFromFeatureString(string licenseFeatures)
        {
            switch (licenseFeatures.Substring(3, 1))
            {
                case "7":
                    return SSApplicationMode.DataUser;    // Lite = Editor
                case "2":
                    return SSApplicationMode.Designer;  // Standard = Designer
                default:
                    return SSApplicationMode.Designer;  // default = Designer
            }
        }
        /// <summary>
        /// Case-insensitive test of whether the configured server URL contains the fixed
        /// development host name.
        /// </summary>
        public bool IsUsingDevLicenseServer()
        {
            if (_defaultQLMLicenseServerUrl.ToLower().Contains("dev-license.brivarel.com"))
                return true;
            return false;
        }

        /// <summary>
        /// Builds the identity the license is bound to. That is either the domain name plus a
        /// backslash plus the uppercased machine name, or the uppercased Windows user name with its
        /// domain. It is then encrypted with 3DES when the legacy flag is set and with AES
        /// otherwise. Any change to the binding type or the flag produces a different key, which
        /// the server will not match to the existing activation.
        /// </summary>
        public string GetLicenseBindingKey(LicenseBindingType licenseBinding, bool useLegacyBindingEncryption)
        {
            string binding = "";
            if (licenseBinding == LicenseBindingType.Domain_User_and_Computer_Name)
                binding = Environment.UserDomainName + @"\" + Environment.MachineName.ToUpper();
            else
                binding = Common.GetWidnowsUserNameWithDomain().ToUpper();

            if (useLegacyBindingEncryption)
                return Common.EncryptString3Des(binding);
            else
                return Common.EncryptStringAES(binding);
        }

        /// <summary>
        /// True when all bits of one value are contained in the other. For example, 5 and 4 give 5
        /// AND 4 = 4, which equals the second value, so true. A zero on either side always gives
        /// true, because the AND is then zero.
        /// </summary>
        private bool CompareStatusFlagValues(int nVal1, int nVal2)
        {

            if (((nVal1 & nVal2) == nVal1) || ((nVal1 & nVal2) == nVal2))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs SwitchLicenseBinding_Async behind a modal progress dialog that closes through
        /// ProcessingFinished. The dialog result is not used.
        /// </summary>
        public void SwitchLicenseBindingOnServer_ShowProgress()
        {
            try
            {
                var dlgProgress = new dlgNewProgressPanel("");
                dlgProgress.ProgressText = "Switching binding, please wait...";
                dlgProgress.OnStartExecute += SwitchLicenseBinding_Async;
                this.OnProcessingFinished += dlgProgress.ProcessingFinished;
                DialogResult dialogResult = dlgProgress.ShowDialog();
                dlgProgress.OnStartExecute -= SwitchLicenseBinding_Async;
                this.OnProcessingFinished -= dlgProgress.ProcessingFinished;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }   // method SwitchLicenseBindingOnServer_ShowProgress

        /// <summary>
        /// Releases the activation under the old binding, then switches the binding type, turns on
        /// AES encryption and activates again. If the release returns false, nothing changes
        /// locally.
        /// </summary>
        public async void SwitchLicenseBinding_Async()
        {
            bool releaseResult = false;
            try
            {
                var licenseBinding = (_licenseDetails.LicenseBinding == LicenseBindingType.Domain_User_and_Computer_Name)
                    ? LicenseBindingType.Windows_User_Name : LicenseBindingType.Domain_User_and_Computer_Name;   // this fct changes the binding
                await Task.Run(() =>
                {
                    releaseResult = ReleaseLicenseOnServer();
                });

                if (releaseResult == true)
                {
                    // The binding changes only after the release, because ReleaseLicenseOnServer
                    // builds its binding key from the binding that is stored at that time.
                    _licenseDetails.LicenseBinding = licenseBinding;
                    _licenseDetails.UseLegacyBindingEncryption = false;

                    bool activationResult = false;
                    await Task.Run(() =>
                    {
                        // ActivateNewLicenseKey contacts the server only for a lifetime license
                        // that requires activation. Otherwise it returns false, and the new
                        // binding is kept in memory without being saved here.
                        activationResult = ActivateNewLicenseKey();
                    });
                    if (activationResult)
                    {
                        SaveLicenseSettingsToFile();
                        Globals.SSAddIn.objAddInSettings.objApplicationMode = this.LicenseApplicationMode;
                        Globals.SSAddIn.objAddInSettings.IsTrialLicense = this.IsTrial();

                        Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();
                    }

                }
                // Raised whether or not the release and activation succeeded, so the progress
                // dialog always closes unless an exception is caught.
                if (OnProcessingFinished != null) OnProcessingFinished();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }   // method SwitchLicenseBinding_Async
        # endregion
    }
}
