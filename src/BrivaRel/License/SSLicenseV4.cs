using System;
using BrivaRel.GarvaNor;

namespace BrivaRel.License
{
    /// <summary>
    /// Class for managing server licenses.
    /// </summary>
    public class SSLicenseV4
    {
        /// <summary>
        /// Enum for license status.
        /// </summary>
        public enum enumLicenseStatusV4
        {
            /// <summary>
            /// Not Valid License
            /// </summary>
            NotValid = 0,

            /// <summary>
            /// Valid Evaluation
            /// </summary>
            ValidEvaluation = 1,

            /// <summary>
            /// Expired Evaluation
            /// </summary>
            ExpiredEvaluation = 2,
            
            /// <summary>
            /// Valid Activation
            /// </summary>
            ValidActivation = 3,

            /// <summary>
            /// Expired Activation
            /// </summary>
            ExpiredActivation = 4,
            
            /// <summary>
            /// Valid Full Version
            /// </summary>
            ValidFullVersion = 5,
                        
            /// <summary>
            /// Expired Subscription
            /// </summary>
            ExpiredSubscription = 9
        }

        /// <summary>
        /// Enum for license mode.
        /// </summary>
        public enum enumLicenseModeV4
        {
            /// <summary>
            /// User mode
            /// </summary>
            UserMode,
            
            /// <summary>
            /// Server Mode
            /// </summary>
            ServerMode
        }


        private string _qlmClassic_ProductName = "QLM_CLASSIC_PRODUCT_NAME";
        private int _qlmClassic_ProductID = 0;

        private string _qlmTieredPricing_ProductName = "QLM_TIERED_PRODUCT_NAME";
        private int _qlmTieredPricing_ProductID = 0;

        private int _qlmTieredPricing_MajorVersion = 4;
        private int _qlmTieredPricing_MinorVersion;

        /// <summary>
        /// Initialize an instance of the <see cref="SSLicenseV4"/> class.
        /// </summary>
        public SSLicenseV4()
        {
            LicenseStatus = enumLicenseStatusV4.NotValid;
            ApplicationRoleMode = SSApplicationMode.None;
            LicenseMessage = "";
        }

        /// <summary>
        /// Gets or sets the license status.
        /// </summary>
        /// <value>
        /// The license status.
        /// </value>
        public enumLicenseStatusV4 LicenseStatus { get; set; }

        /// <summary>
        /// Gets or sets the license role.
        /// </summary>
        /// <value>
        /// The license role.
        /// </value>
        public SSApplicationMode ApplicationRoleMode { get; set; }

        /// <summary>
        /// Gets or sets the license mode.
        /// </summary>
        /// <value>
        /// The license mode.
        /// </value>
        public enumLicenseModeV4 LicenseMode { get; set; }

        /// <summary>
        /// Gets or sets the license message.
        /// </summary>
        /// <value>
        /// The license message.
        /// </value>
        public string LicenseMessage { get; set; }

        /// <summary>
        /// Gets or sets the days left.
        /// </summary>
        /// <value>
        /// The days left.
        /// </value>
        public int DaysLeft { get; set; }

        /// <summary>
        /// Gets or sets the total days.
        /// </summary>
        /// <value>
        /// The total days.
        /// </value>
        public int TotalDays { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is common license key.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is common license key; otherwise, <c>false</c>.
        /// </value>
        public bool IsCommonLicenseKey { get; set; }

        /// <summary>
        /// Uses QLM to validate the license key.
        /// </summary>
        /// <param name="strLicenseKey">License Key entered by the user</param>
        /// <param name="useLegacyEncryption">true to use legacy 3DES encryption for QLM license subscription key validation, false to use AES-256</param>
        public void ValidateLicenseKey(string strLicenseKey, bool useLegacyEncryption)
        {
            ValidateLicenseKey(strLicenseKey, "", useLegacyEncryption);
        }

        /// <summary>
        /// Uses QLM to validate the license key, using specified ServerName for ServerMode machines. When Application is in desktop mode, pass <b>BLANK</b> as serverName
        /// </summary>
        /// <param name="strLicenseKey">License Key entered by the user</param>
        /// <param name="strServerName">Blank for Address or Hostname of the Server in which license key is being activated/validated</param>
        /// <param name="useLegacyEncryption">true to use legacy 3DES encryption for QLM license subscription key validation, false to use AES-256</param>
        public void ValidateLicenseKey(string strLicenseKey, string strServerName, bool useLegacyEncryption)
        {
            try
            {
                QlmLicenseLib.QlmLicense qlmLicense = new QlmLicenseLib.QlmLicense();
                qlmLicense.LicenseEngineLibrary = QlmLicenseLib.ELicenseEngineLibrary.QLM_LicenseEngine15;
                qlmLicense.BackwardCompatible = true;

                qlmLicense.DefineProduct(_qlmTieredPricing_ProductID, _qlmTieredPricing_ProductName, _qlmTieredPricing_MajorVersion,
                                            _qlmTieredPricing_MinorVersion, PropertiesStore.QLM_V4_EncryptionKey, strLicenseKey);
                
                var validationStatus = qlmLicense.ValidateLicense(strLicenseKey);                
                
                // Check to Ensure it is not a Classic key...if so, define Classic Product
                if((qlmLicense.GetStatus() & QlmLicenseLib.ELicenseStatus.QLM_ENCRYPTIONMISMATCH) == QlmLicenseLib.ELicenseStatus.QLM_ENCRYPTIONMISMATCH)
                {
                    bool blnClassicProductDefined = qlmLicense.DefineProduct(_qlmClassic_ProductID, _qlmClassic_ProductName, 0, 0,
                                            PropertiesStore.QLM_V4_EncryptionKey, strLicenseKey);

                    validationStatus = qlmLicense.ValidateLicense(strLicenseKey);
                }

                // Returns the status of all License objects
                QlmLicenseLib.ELicenseStatus eLicenseStatus = qlmLicense.GetStatus();

                // If 'Community' User License
                if ((int)qlmLicense.LicenseType == 3 && ((eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_NOVERIFY) == QlmLicenseLib.ELicenseStatus.QLM_NOVERIFY))
                {
                    ApplicationRoleMode = GetLicenseType(qlmLicense);                                       


                    // Compute Edition Machine Key for verication
                    string strMachineKey = GetMachineKey(ApplicationRoleMode, useLegacyEncryption);
                    string strOutput = qlmLicense.ValidateLicenseEx(strLicenseKey, strMachineKey);

                    // Recompute Status based on Status of Classic License
                    eLicenseStatus = qlmLicense.GetStatus();
                }

                bool blnIsValid = qlmLicense.IsValid();
                
                // Check for invalid eLicenseStatus == NotValidatedYet OR ValidationFailed OR Expired OR AutoRenewAbortedDueToFailure
                if ((eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_NOTVALIDATEDYET) != QlmLicenseLib.ELicenseStatus.QLM_NOTVALIDATEDYET &&
                    (eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_VALIDATIONFAILED) != QlmLicenseLib.ELicenseStatus.QLM_VALIDATIONFAILED &&
                    (eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_EXPIRED) != QlmLicenseLib.ELicenseStatus.QLM_EXPIRED &&
                    (eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_AUTORENEW_ABORTED_DUE_TO_FAILURE) != QlmLicenseLib.ELicenseStatus.QLM_AUTORENEW_ABORTED_DUE_TO_FAILURE)
                { // License Status is OK
                    ApplicationRoleMode = GetLicenseType(qlmLicense);
                    IsCommonLicenseKey = CheckIfIsCommonKey(qlmLicense);

                    // Check for Evaluation License
                    if ((eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_EVALUATION) == QlmLicenseLib.ELicenseStatus.QLM_EVALUATION)
                    {
                        if (qlmLicense.IsValid() && (eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_WRONGPRODUCT) != QlmLicenseLib.ELicenseStatus.QLM_WRONGPRODUCT)
                        {
                            if (ApplicationRoleMode == SSApplicationMode.Client)
                            {
                                LicenseStatus = enumLicenseStatusV4.ValidEvaluation;
                                LicenseMessage = string.Format("Full Feature Trial");
                            }
                            else
                            { // Server Add-In, so switch to Licensing Status
                                LicenseStatus = enumLicenseStatusV4.ValidActivation;
                                LicenseMessage = string.Format("'Full Feature Trial' (Concurrent over Network)");
                            }
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatusV4.NotValid;
                            LicenseMessage = "Wrong License Type - Please Contact Velsafen";
                            LogHandler.LogInfo("QLM Validation Status: " + eLicenseStatus.GetHashCode().ToString(), "SSLicenseV4.cs");
                        }
                    }
                    else // Non-Evaluation License Types                        
                    {
                        // Check for Activated License; either Activated for Full Usage or Activated for Limited Usage because of Expiry within 30 days
                        if ((eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_ACTIVATION) == 
                            QlmLicenseLib.ELicenseStatus.QLM_ACTIVATION &&
                            (int)qlmLicense.LicenseType == Convert.ToInt32(3)) // Standard License
                        {
                            // VALIDATE SSLicenseInfo.Usage and SSLicenseInfo.Role
                            if (qlmLicense.IsValid() && 
                                (eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_WRONGPRODUCT) !=
                                QlmLicenseLib.ELicenseStatus.QLM_WRONGPRODUCT)
                            {
                                if (qlmLicense.ExpiryDate >= System.DateTime.Now)
                                { // License expiry date is greater than Current Date
                                    if (ApplicationRoleMode == SSApplicationMode.Client)
                                    {
                                        LicenseStatus = enumLicenseStatusV4.ValidActivation;
                                        LicenseMessage = string.Format(@"License type: 'Node-locked License'; Activation is valid until: " + qlmLicense.ExpiryDate.ToShortDateString() + ".");
                                        DaysLeft = qlmLicense.DaysLeft;
                                        TotalDays = qlmLicense.Duration;
                                    }
                                    else
                                    { // Server Add-In, so switch to Full Version Licensing Status
                                        LicenseStatus = enumLicenseStatusV4.ValidFullVersion;
                                        LicenseMessage = string.Format(@"License type: 'Full Version Licensing' (Concurrent over Network); Activation is valid until: " + qlmLicense.ExpiryDate.ToShortDateString() + ".");
                                    }
                                }
                                else
                                {
                                    LicenseStatus = enumLicenseStatusV4.ExpiredActivation;
                                    LicenseMessage = "Last License expiry date: " + qlmLicense.ExpiryDate.ToShortDateString() + ".";
                                }
                            }
                            else
                            {
                                LicenseStatus = enumLicenseStatusV4.NotValid;
                                LicenseMessage = "Wrong License Type - Please Contact Velsafen";
                                LogHandler.LogInfo("QLM Validation Status: " + eLicenseStatus.GetHashCode().ToString(), "SSLicenseV4.cs");
                            }
                        }
                        else // Check for Active Subscription
                        if ((eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_AUTORENEW) == QlmLicenseLib.ELicenseStatus.QLM_AUTORENEW)
                        {
                            if (qlmLicense.DaysLeft <= 0)
                            {
                                LicenseStatus = enumLicenseStatusV4.ExpiredSubscription;
                                LicenseMessage = "Current Subscription is Expired";
                            }
                            else
                            {                                
                                LicenseStatus = enumLicenseStatusV4.ValidFullVersion;
                                LicenseMessage = string.Format("License type: 'Subscription'; Subscription is active; Subscription key expires in {0} days.", qlmLicense.DaysLeft);
                                DaysLeft = qlmLicense.DaysLeft;
                                TotalDays = qlmLicense.Duration;
                            }
                        }
                        else
                        // Check for Active Standard License (non-subscription, non-activation)
                        if ((eLicenseStatus & QlmLicenseLib.ELicenseStatus.QLM_STANDARD) == QlmLicenseLib.ELicenseStatus.QLM_STANDARD)
                        {
                            if (qlmLicense.DaysLeft <= 0)
                            {
                                LicenseStatus = enumLicenseStatusV4.ExpiredSubscription;
                                LicenseMessage = "Current Subscription is Expired";
                            }
                            else
                            {
                                LicenseStatus = enumLicenseStatusV4.ValidFullVersion;
                                LicenseMessage = string.Format("Subscription is active ({0} days left)", qlmLicense.DaysLeft);
                                DaysLeft = qlmLicense.DaysLeft;
                                TotalDays = qlmLicense.Duration;
                            }
                        }
                        else
                        { // License Status is Not Valid, for some other reason..
                            LicenseStatus = enumLicenseStatusV4.NotValid;
                            LicenseMessage = "Wrong License Type - Please Contact Velsafen";
                            LogHandler.LogInfo("QLM Validation Status: " + eLicenseStatus.GetHashCode().ToString(), "SSLicenseV4.cs");
                        }
                    }
                }
                else
                { // License Status is Not Valid, for some other reason..
                    LicenseStatus = enumLicenseStatusV4.NotValid;
                    LicenseMessage = "Wrong License Type - Please Contact Velsafen";
                    LogHandler.LogInfo("QLM Validation Status: " + eLicenseStatus.GetHashCode().ToString(), "SSLicenseV4.cs");
                }
            }
            catch (Exception ex)
            {                
                LicenseStatus = enumLicenseStatusV4.NotValid;                
                throw ex;
            }
        }

        /// <summary>
        /// Determines whether [is license valid].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is license valid]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLicenseValid()
        {
            // Returns TRUE if LicenseStatus is <see cref="enumLicenseStatusV4.ValidEvaluation">Valid Evaluation</see>, <see cref="enumLicenseStatusV4.ValidActivation">Valid Activation</see> or <see cref="enumLicenseStatusV4.ValidFullVersion">Valid Full Version</see>, FALSE otherwise
            if (LicenseStatus == enumLicenseStatusV4.ValidEvaluation ||
                LicenseStatus == enumLicenseStatusV4.ValidActivation ||
                LicenseStatus == enumLicenseStatusV4.ValidFullVersion)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the machine key.
        /// </summary>
        /// <param name="objAppMode">The object application mode.</param>
        /// <param name="useLegacyEncryption">true to use legacy 3DES encryption for QLM license subscription key validation, false to use AES-256</param>
        /// <returns>
        /// Valid Machine Key
        /// </returns>
        public string GetMachineKey(SSApplicationMode objAppMode, bool useLegacyEncryption)
        {            
            string strMachineKey = "";                        
            string strMachineName = Environment.MachineName;
            string strDomainName = Environment.UserDomainName;
            string strLoginUserName = Environment.UserName;
            string strAppMode = objAppMode.ToString();

            if (Globals.SSAddIn.InstallerType == InstallerType.PerUser)
            { // No Domain Name or Login User Name fed (embedded Environment) for Launch Addin
                strMachineKey = (strMachineName + strAppMode).Replace(((char)0).ToString(), "");
            }
            else
            {                
                bool blnUsedAppDataFolderEnvVar = false;
                if (Globals.SSAddIn.IsSharedMachineInstallation)
                {
                    if (Environment.GetEnvironmentVariable("APPDATA") != null)
                    {
                        if (Environment.GetEnvironmentVariable("APPDATA").ToUpper().StartsWith("C:\\USERS\\"))
                        { // Application data folder is in a local user profile
                            blnUsedAppDataFolderEnvVar = true;
                            // No Domain Name or Login User Name fed
                            strMachineKey = (strMachineName + strAppMode).Replace(((char)0).ToString(), "");
                        }
                    }
                }

                if (!blnUsedAppDataFolderEnvVar)
                {
                    strMachineKey = (strMachineName + strDomainName + strLoginUserName + "XX" + strAppMode).Replace(((char)0).ToString(), "");
                }
            }

            if (useLegacyEncryption)
            {
                return BrivaRel.GarvaNor.Common.EncryptString3Des(strMachineKey);
            }
            else
            {
                return BrivaRel.GarvaNor.Common.EncryptStringAES(strMachineKey);
            }            
        }

        private static enumLicenseModeV4 GetLicenseMode(QlmLicenseLib.QlmLicense license)
        {
            if (license.GetFeatures(0) == 1 || license.GetFeatures(1) == 1)
            { 
                return enumLicenseModeV4.ServerMode;
            }
            else
            {
                return enumLicenseModeV4.UserMode;
            }
        }

        /// <summary>
        /// Gets the name of the license mode.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns></returns>
        public static SSApplicationMode GetLicenseType(QlmLicenseLib.QlmLicense license)
        {
            switch (license.GetFeatures(0))
            {
                case 0:
                    return SSApplicationMode.Client;
                case 1:
                    return SSApplicationMode.Server;
                default:
                    return SSApplicationMode.None;
            }
        }

        /// <summary>
        /// Checks the if is common key.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns></returns>
        private static bool CheckIfIsCommonKey(QlmLicenseLib.QlmLicense license)
        {
            if ((license.GetFeatures(2) & 1) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
