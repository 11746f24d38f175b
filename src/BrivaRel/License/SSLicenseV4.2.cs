/*
 * Turns a license key into a status, a user-facing message and day counts using the QLM library.
 * It also builds the encrypted machine or user key that user licenses are bound to.
 * ValidateLicenseKey first defines the tiered-pricing product and validates. If the library
 * reports an invalid product, it redefines the classic product on the same QlmLicense and
 * validates again. A user-type license flagged with an invalid machine is validated a second time
 * with a key from GetMachineKey, whose role comes from GetLicenseType. The final status flags then
 * pick one branch, which writes the public properties that callers read afterward, for instance
 * through IsLicenseValid.
 */
using System;
using System.Windows.Forms;
using QlmLicenseLib;
using BrivaRel.GarvaNor;

namespace BrivaRel.License
{
    // Tiered Pricing Model
    public class SSLicenseV4
    {
        #region QLM 3 Parameters

        // Classic (V3)
        private string _qlmClassic_ProductName = "SQL Spreads Add-In for Excel"; // Same product as V3
        private int _qlmClassic_ProductID = 10; // Same as V3
        /// <summary>
        /// Never assigned in this class, so it stays 0 and is passed as the minor version for both
        /// product definitions.
        /// </summary>
        private int _qlmTieredPricing_MinorVersion; // Same as V3

        // Tiered Pricing (V4)
        private string _qlmTieredPricing_ProductName = "SQL Spreads"; // Same product as V3
        /// <summary>
        /// Tried first; the classic product ID above is used only when this one fails with an
        /// invalid-product status.
        /// </summary>
        private int _qlmTieredPricing_ProductID = 11; // New QLM product ID
        private int _qlmTieredPricing_MajorVersion = 4; // New V4 product version
        #endregion


        /// <summary>
        /// Starts as NotValid with no role and an empty message, so a caller reading the properties
        /// before any validation sees an invalid license.
        /// </summary>
        public SSLicenseV4()
        {
            LicenseStatus = enumLicenseStatusV4.NotValid;
            ApplicationRoleMode = SSApplicationMode.SSApplicationModeNone;
            LicenseMessage = "";
        }


        /// <summary>
        /// Every path through ValidateLicenseKey sets this, including the exception path.
        /// </summary>
        public enumLicenseStatusV4 LicenseStatus { get; set; }

        public SSApplicationMode ApplicationRoleMode { get; set; }

        public enumLicenseModeV4 LicenseMode { get; set; }

        public string LicenseMessage { get; set; }

        /// <summary>
        /// Set only when an evaluation is valid with no role, or when an expiry or subscription key
        /// has a positive day count. Other outcomes leave the previous value, which is 0 on a new
        /// instance.
        /// </summary>
        public int DaysLeft { get; set; }

        public int TotalDays { get; set; }

        /// <summary>
        /// Set only when the status flags pass all four failure checks in ValidateLicenseKey.
        /// </summary>
        public bool IsCommonLicenseKey { get; set; }

        public enum enumLicenseModeV4
        {
            UserMode = 0,
            ServerMode = 1
        }


        /// <summary>
        /// NotValid is 0, so a default value of this enum reads as an invalid license.
        /// </summary>
        public enum enumLicenseStatusV4
        {
            NotValid = 0,
            ValidEvaluation = 1,
            ExpiredEvaluation = 2,
            ValidActivation = 3,
            ExpiredActivation = 4,
            ValidFullVersion = 5,
            ExpiredSubscription = 9
        }

        /// <summary>
        /// Convenience overload that supplies an empty server name.
        /// </summary>
        public void ValidateLicenseKey(string strLicenseKey, bool useLegacyEncryption)
        {
            ValidateLicenseKey(strLicenseKey, "", useLegacyEncryption);
        }

        public void ValidateLicenseKey(string strLicenseKey, string strServerName, bool useLegacyEncryption)
        {
            try
            {
                var qlmLicense = new QlmLicense();
                qlmLicense.LicenseEngineLibrary = ELicenseEngineLibrary.LELNETLibrary;

                qlmLicense.BackwardCompatible = true;

                // Begin by trying to decrypt the v4 license
                bool blnDefinedProduct = qlmLicense.DefineProduct(_qlmTieredPricing_ProductID, _qlmTieredPricing_ProductName, _qlmTieredPricing_MajorVersion, _qlmTieredPricing_MinorVersion, PropertiesStore.QLM_V4_EncryptionKey, strLicenseKey);
                // Validates against the tiered-pricing product first. The status is a set of
                // flags, so each test below masks out a single bit with &.
                string strValidateLicense = qlmLicense.ValidateLicense(strLicenseKey);

                var qlmLicenseStatus = qlmLicense.GetStatus();

                // If the license key is not valid, try to decrypt the license based on V3 settings
                if ((qlmLicenseStatus & ELicenseStatus.LSInvalidProduct) == ELicenseStatus.LSInvalidProduct)
                {
                    // Try to decrypt the license based on V3 settings
                    blnDefinedProduct = qlmLicense.DefineProduct(_qlmClassic_ProductID, _qlmClassic_ProductName, 3, _qlmTieredPricing_MinorVersion, PropertiesStore.QLM_V4_EncryptionKey, strLicenseKey);
                    // Reached only when the first attempt flags an invalid product. It redefines
                    // the same object with the classic ID and name, major version 3 and the same
                    // encryption key, then validates again; the status is re-read afterward either
                    // way.
                    strValidateLicense = qlmLicense.ValidateLicense(strLicenseKey);
                }

                // Get the license
                qlmLicenseStatus = qlmLicense.GetStatus();

                // A user license that fails the machine check gets a second try with a computed
                // machine key. Any other license type or failure goes straight to the flag checks.
                if ((int)qlmLicense.LicenseType == (int)ELicenseType.LTUser && (qlmLicenseStatus & ELicenseStatus.LSInvalidMachine) == ELicenseStatus.LSInvalidMachine)
                {
                    ApplicationRoleMode = GetLicenseType(qlmLicense);

                    // The role must be known first because it is part of the string that the
                    // machine key is built from.
                    var qlmMachineKey = GetMachineKey(ApplicationRoleMode, useLegacyEncryption);
                    var qlmValidateLicenseEx = qlmLicense.ValidateLicenseEx(strLicenseKey, qlmMachineKey);
                    // Re-read so the checks below see the result of the machine-bound validation
                    // rather than the earlier failure.
                    qlmLicenseStatus = qlmLicense.GetStatus();
                }

                bool valid = qlmLicense.IsValid();

                // Any of these four failure bits sends the key to the NotValid branch. Only
                // otherwise are the role, the common-key flag and the license-type branches
                // evaluated.
                if ((qlmLicenseStatus & ELicenseStatus.LSInvalid) != ELicenseStatus.LSInvalid &&
                        (qlmLicenseStatus & ELicenseStatus.LSInvalidProduct) != ELicenseStatus.LSInvalidProduct &&
                        (qlmLicenseStatus & ELicenseStatus.LSInvalidSignature) != ELicenseStatus.LSInvalidSignature &&
                        (qlmLicenseStatus & ELicenseStatus.LSInvalidMachine) != ELicenseStatus.LSInvalidMachine)
                {
                    // Set again here so a license that passed without the machine retry still gets
                    // its role.
                    ApplicationRoleMode = GetLicenseType(qlmLicense);
                    IsCommonLicenseKey = CheckIfIsCommonKey(qlmLicense);

                    // Activation
                    if ((qlmLicenseStatus & ELicenseStatus.LSLicenseTypeActivation) == ELicenseStatus.LSLicenseTypeActivation)
                    {
                        // Needs both IsValid and no expired bit. An activation leaves DaysLeft and
                        // TotalDays untouched.
                        if (qlmLicense.IsValid() == true && (qlmLicenseStatus & ELicenseStatus.LSExpired) != ELicenseStatus.LSExpired)
                        {
                            // The status is ValidActivation either way; only the message depends
                            // on whether GetLicenseType found a role.
                            if (ApplicationRoleMode == SSApplicationMode.SSApplicationModeNone)
                            {
                                LicenseStatus = enumLicenseStatusV4.ValidActivation;
                                LicenseMessage = $"SQL Spreads Activation Server is valid or running in Preview mode.";
                            }
                            else
                            {
                                LicenseStatus = enumLicenseStatusV4.ValidActivation;
                                LicenseMessage = $"SQL Spreads Activation for the selected role is valid or running in Preview mode.";
                            }
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatusV4.NotValid;
                            LicenseMessage = "License not valid";

                            LogHandler.LogInfo("License Validation. Error Code - " + qlmLicenseStatus.GetHashCode().ToString(), nameof(ValidateLicenseKey));
                        }
                    }
                    // Evaluation
                    else if ((qlmLicenseStatus & ELicenseStatus.LSLicenseTypeEvaluation) == ELicenseStatus.LSLicenseTypeEvaluation && (int)qlmLicense.LicenseType == (int)ELicenseType.LTNetworkFloating)
                    {
                        // Only floating-type evaluation keys reach this branch. An evaluation flag
                        // on any other license type falls through to the expiry, subscription and
                        // unknown checks.
                        if (qlmLicense.IsValid() == true && (qlmLicenseStatus & ELicenseStatus.LSExpired) != ELicenseStatus.LSExpired)
                        {
                            // Compares the expiry date with local time as a second check after the
                            // library's expired flag. A date already past gives ExpiredEvaluation,
                            // with that date in the message.
                            if (qlmLicense.ExpiryDate >= DateTime.Now)
                            {
                                // Only the no-role evaluation records DaysLeft and TotalDays; the
                                // evaluation with a role leaves them unchanged.
                                if (ApplicationRoleMode == SSApplicationMode.SSApplicationModeNone)
                                {
                                    LicenseStatus = enumLicenseStatusV4.ValidEvaluation;
                                    LicenseMessage = $"SQL Spreads Evaluation Server is valid or running in Preview mode. Evaluation expiry date: {qlmLicense.ExpiryDate.ToShortDateString()}.";
                                    DaysLeft = qlmLicense.DaysLeft;
                                    TotalDays = qlmLicense.Duration;
                                }
                                else
                                {
                                    LicenseStatus = enumLicenseStatusV4.ValidEvaluation;
                                    LicenseMessage = $"SQL Spreads Evaluation for the selected role is valid or running in Preview mode. Evaluation expiry date: {qlmLicense.ExpiryDate.ToShortDateString()}.";
                                }
                            }
                            else
                            {
                                LicenseStatus = enumLicenseStatusV4.ExpiredEvaluation;
                                LicenseMessage = $"License expired on {qlmLicense.ExpiryDate.ToShortDateString()}.";
                            }
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatusV4.NotValid;
                            LicenseMessage = "License not valid";

                            LogHandler.LogInfo("License Validation. Error Code - " + qlmLicenseStatus.GetHashCode().ToString(), nameof(ValidateLicenseKey));
                        }
                    }
                    // Expiry
                    else if ((qlmLicenseStatus & ELicenseStatus.LSLicenseTypeExpiry) == ELicenseStatus.LSLicenseTypeExpiry)
                    {
                        // Decided by the day count alone, not by IsValid. For example, DaysLeft 12
                        // gives ValidActivation with "12 days left", while 0 or a negative count
                        // gives ExpiredActivation.
                        if (qlmLicense.DaysLeft <= 0)
                        {
                            LicenseStatus = enumLicenseStatusV4.ExpiredActivation;
                            LicenseMessage = "Your license has expired";
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatusV4.ValidActivation;
                            LicenseMessage = $"{qlmLicense.DaysLeft} days left";
                            DaysLeft = qlmLicense.DaysLeft;
                            TotalDays = qlmLicense.Duration;
                        }
                    }
                    // Subscription
                    else if ((qlmLicenseStatus & ELicenseStatus.LSLicenseTypeSubscription) == ELicenseStatus.LSLicenseTypeSubscription) // New tiered pricing license
                    {
                        // Same rule as the expiry branch, but an ended subscription maps to its
                        // own ExpiredSubscription status, which IsLicenseValid treats as invalid.
                        // A running subscription reports ValidActivation.
                        if (qlmLicense.DaysLeft <= 0)
                        {
                            LicenseStatus = enumLicenseStatusV4.ExpiredSubscription;
                            LicenseMessage = "Your subscription has expired";
                        }
                        else
                        {
                            LicenseStatus = enumLicenseStatusV4.ValidActivation;
                            LicenseMessage = $"{qlmLicense.DaysLeft} days left";
                            DaysLeft = qlmLicense.DaysLeft;
                            TotalDays = qlmLicense.Duration;
                        }
                    }
                    // Unknown
                    else
                    {
                        LicenseStatus = enumLicenseStatusV4.NotValid;
                        LicenseMessage = "License not valid";

                        // The key passed the failure checks but carries none of the type flags
                        // tested above.
                        LogHandler.LogInfo("License Validation. Error Code - " + qlmLicenseStatus.GetHashCode().ToString(), nameof(ValidateLicenseKey));
                    }

                }
                else
                {
                    LicenseStatus = enumLicenseStatusV4.NotValid;
                    LicenseMessage = "License not valid";

                    // Logs the status value's hash code together with the method name.
                    LogHandler.LogInfo("License Validation. Error Code - " + qlmLicenseStatus.GetHashCode().ToString(), nameof(ValidateLicenseKey));
                }
            }
            catch (Exception objException)
            {
                // Forces the status to NotValid before the exception reaches the caller. The
                // message, role and day counts keep whatever this call or an earlier one last set.
                LicenseStatus = enumLicenseStatusV4.NotValid;
                throw objException;
            }
        }


        /// <summary>
        /// Only the three valid statuses count. NotValid and the expired evaluation, activation and
        /// subscription statuses all return false.
        /// </summary>
        public bool IsLicenseValid()
        {
            return LicenseStatus == enumLicenseStatusV4.ValidEvaluation 
                || LicenseStatus == enumLicenseStatusV4.ValidActivation 
                || LicenseStatus == enumLicenseStatusV4.ValidFullVersion;
        }


        /// <summary>
        /// Builds a plain identity string from machine or user names plus the role, strips every
        /// hyphen, then encrypts it. ValidateLicenseKey passes the result to ValidateLicenseEx, so
        /// any change to how the string is built changes that key.
        /// </summary>
        public string GetMachineKey(SSApplicationMode objAppMode, bool useLegacyEncryption)
        {
            var strMachineKey = "";

            // Machine Name and ApplicationRoleMode
            string strMachineName = System.Environment.MachineName;
            string strUserDomain = System.Environment.UserDomainName;
            string strUserName = System.Environment.UserName;
            string strAppMode = objAppMode.ToString();

            // For a user install use the Machine serial number
            if (Globals.SSAddIn.InstallerType == InstallerType.User)
            {
                // Per-user installs key on machine name plus role. For example, machine WS-01 with
                // role SSApplicationModeExcel gives WS01SSApplicationModeExcel before encryption.
                strMachineKey = (strMachineName + strAppMode).Replace("-", "");
            }
            else // Machine install
            {
                // Check wether the installation is on a shared machine - eg. Citrix or noVNC
                if (Globals.SSAddIn.IsSharedMachineInstallation == true)
                {
                    // The variable name comes from PropertiesStore.MachineKey. A missing variable
                    // takes the user-name path. A present one is upper-cased and must start with
                    // Common.StringTrueValue, compared ordinally, to select the machine-name key.
                    var environmentVariable = System.Environment.GetEnvironmentVariable(BrivaRel.GarvaNor.PropertiesStore.MachineKey);
                    if (environmentVariable != null
                        && environmentVariable.ToUpper().StartsWith(BrivaRel.GarvaNor.Common.StringTrueValue, StringComparison.Ordinal))
                    {
                        // Install is on a shared computer - use Machine Name and Role for machine key
                        strMachineKey = (strMachineName + strAppMode).Replace("-", "");
                    }
                    else
                    {
                        // Install is on a multi-session server - use username and role for machine key
                        strMachineKey = (strUserDomain + @"\" + strUserName + "_" + strAppMode).Replace("-", "");
                    }
                }
                else
                {
                    // Install is on a client machine - use username and role for machine key
                    strMachineKey = (strUserDomain + @"\" + strUserName + "_" + strAppMode).Replace("-", "");
                }
            }

            // Example of the user form: domain DOM, user ab-c and role SSApplicationModeNone give
            // DOM\abc_SSApplicationModeNone, since hyphens are removed from the whole string. The
            // legacy flag picks the 3DES helper; otherwise the AES helper is used.
            return useLegacyEncryption ? Common.EncryptString3Des(strMachineKey) : Common.EncryptStringAES(strMachineKey);
        }


        private static enumLicenseModeV4 GetLicenseMode(QlmLicense license)
        {
            var qlmFeatures1 = license.GetFeatures(1);
            var qlmFeatures2 = license.GetFeatures(4);

            if (qlmFeatures1 == 1 || qlmFeatures2 == 4)
                return enumLicenseModeV4.ServerMode;
            else
                return enumLicenseModeV4.UserMode;
        }


        /// <summary>
        /// Maps the number GetFeatures(2) returns to a role: 2 gives SSApplicationModeSSConnect and
        /// 3 gives SSApplicationModeExcel. Any other value, such as 0, gives SSApplicationModeNone,
        /// which ValidateLicenseKey reports with the no-role messages.
        /// </summary>
        public static SSApplicationMode GetLicenseType(QlmLicense license)
        {
            const int excelAddInFeature = 2;
            const int excelFullFeature = 3;

            var qlmFeatures = license.GetFeatures(2);

            switch (qlmFeatures)
            {
                case excelAddInFeature:
                    return SSApplicationMode.SSApplicationModeSSConnect;
                
                case excelFullFeature:
                    return SSApplicationMode.SSApplicationModeExcel;

                default:
                    return SSApplicationMode.SSApplicationModeNone;
            }
        }


        /// <summary>
        /// True only when bit 256 is set in what GetFeatures(256) returns; for example 257 gives
        /// true and 255 gives false, and all other bits are ignored.
        /// </summary>
        private static bool CheckIfIsCommonKey(QlmLicense license)
        {
            var qlmFeatures = license.GetFeatures(256);

            if ((qlmFeatures & 256) == 256)
                return true;
            else
                return false;
        }
    }

}
