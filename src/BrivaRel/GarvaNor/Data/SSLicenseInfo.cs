using System;

namespace BrivaRel.GarvaNor.Data
{
    /// <summary>
    /// The license details kept (encrypted) in the application settings: the key, its activation
    /// on this machine, the dates of the last validations and the trial plan.
    /// </summary>
    [Serializable]
    public class SSLicenseInfo
    {
        public enum LicenseBindingType : int
        {
            Domain_User_and_Computer_Name,
            Windows_User_Name
        }

        public SSLicenseInfo()
        {
            LicenseKey = "";
            LicenseActivationKey = "";
            LicenseBinding = LicenseBindingType.Domain_User_and_Computer_Name;
            // settings stored before AES binding keep the legacy 3DES binding; new licenses and trials set this to false
            UseLegacyBindingEncryption = true;
            LastSuccessfulValidationDate = DateTime.MinValue;
            LastValidationAttempt = DateTime.MinValue;
            LastSubscriptionRefresh = DateTime.MinValue;
            LicenseWasReleasedOnServer = false;
            CurrentTrialPlan = "";
            ApplicationModeOverride = SSApplicationMode.None;
        }

        public string LicenseKey { get; set; }
        public string LicenseActivationKey { get; set; }
        public LicenseBindingType LicenseBinding { get; set; }
        public bool UseLegacyBindingEncryption { get; set; }
        public DateTime LastSuccessfulValidationDate { get; set; }
        public DateTime LastValidationAttempt { get; set; }
        public DateTime LastSubscriptionRefresh { get; set; }
        public bool LicenseWasReleasedOnServer { get; set; }
        public string CurrentTrialPlan { get; set; }
        public SSApplicationMode ApplicationModeOverride { get; set; }
    }

    /// <summary>
    /// User data sent with a license activation to the license server (as XML).
    /// </summary>
    [Serializable]
    public class SSLicenseUserData
    {
        public SSLicenseUserData()
        {
            WindowsLoginName = "";
            LastTimeSavedToDB = "";
            BrivaRelVersion = "";
            ClientID = "";
        }

        public string WindowsLoginName { get; set; }
        public string LastTimeSavedToDB { get; set; }
        public string BrivaRelVersion { get; set; }
        public string ClientID { get; set; }
    }
}
