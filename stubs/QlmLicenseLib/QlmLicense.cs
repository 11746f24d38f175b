// STAND-IN for the third-party licence library (namespace QlmLicenseLib), which can't be had here.
// Its licence server can't be had either: every call that would reach the server (ping, activate,
// reactivate, release, "is activated", licence info, user data) refuses at once, the way a licence
// server that says no answers (false / an error response / a refusal message), with no network I/O.
// Local work is done for real on what the caller gives: settings and the product definition are
// kept, a key is checked and the status is computed from it, server responses are parsed. No key is
// made and none is accepted, so every validation ends in an invalid status; the add-in's own code
// runs the trial. Written from the add-in's calls only, with only the members it calls.
using System;
using System.Xml.Linq;

namespace QlmLicenseLib
{
    public enum ELicenseEngineLibrary
    {
        QLMV2,
        QLM_LicenseEngine15,
    }

    /// <summary>Kind of the validated licence; 0 (unnamed) while no licence has been validated.</summary>
    public enum ELicenseType
    {
        ELT_LIFETIME = 1,
        ELT_SUBSCRIPTION = 2,
        ELT_FLOATING = 4,
    }

    // The library reports one status word. The add-in reads it as ELicenseStatus (GetStatus) and also
    // compares its int value with EXQLMStatus flags, so both enums name bits of that one word; where
    // both name the same condition they share the bit (validation failed = key not found, expired,
    // evaluation = trial).

    /// <summary>Status word of the last validation (GetStatus).</summary>
    [Flags]
    public enum ELicenseStatus
    {
        QLM_NOTVALIDATEDYET = 0x1,
        QLM_VALIDATIONFAILED = 0x2,
        QLM_EXPIRED = 0x4,
        QLM_WRONGPRODUCT = 0x8,
        QLM_ENCRYPTIONMISMATCH = 0x10,
        QLM_NOVERIFY = 0x20,
        QLM_EVALUATION = 0x40,
        QLM_ACTIVATION = 0x80,
        QLM_STANDARD = 0x100,
        QLM_AUTORENEW = 0x200,
        QLM_AUTORENEW_ABORTED_DUE_TO_FAILURE = 0x400,
    }

    /// <summary>Extended status flags (same word as ELicenseStatus) and server error codes.</summary>
    [Flags]
    public enum EXQLMStatus
    {
        XQLM_NOT_FOUND = 0x2,
        XQLM_EXPIRED = 0x4,
        XQLM_TRIAL = 0x40,
        XQLM_OK = 0x1000,
        XQLM_ACTIVE = 0x2000,
        XQLM_SUBSCRIPTION_EXPIRED = 0x4000,
        XQLM_ACTIVATION_REQUIRED = 0x8000,
        XQLM_LICENSE_RENEWAL_DATE_DUE_OR_EXPIRED = 0x10000,
        XQLM_MAX_ACTIVATIONS_MET = 0x20000,
        XQLM_MAX_USERS_MET = 0x40000,
    }

    /// <summary>What a licence server's answer says about a licence (read from ParseResults / GetLicenseInfo).</summary>
    public interface ILicenseInfo
    {
        string ComputerKey { get; }
        EXQLMStatus ServerErrorCode { get; }
        string RegisteredComputerName { get; }
        DateTime ActivationDate { get; }
        string Features { get; }
        int NumLicenses { get; }
    }

    public class LicenseInfo : ILicenseInfo
    {
        public string ComputerKey { get; internal set; } = "";
        public EXQLMStatus ServerErrorCode { get; internal set; }
        public string RegisteredComputerName { get; internal set; } = "";
        public DateTime ActivationDate { get; internal set; }
        public string Features { get; internal set; } = "";
        public int NumLicenses { get; internal set; }
    }

    public class QlmLicense
    {
        // ---- settings the caller gives: kept (the server and proxy ones are never used, no server is reached)
        public ELicenseEngineLibrary LicenseEngineLibrary { get; set; }
        public string PublicKey { get; set; } = "";
        public string CommunicationEncryptionKey { get; set; } = "";
        public string EncryptionKey { get; set; } = "";
        public string DefaultWebServiceUrl { get; set; } = "";
        public int Timeout { get; set; }
        public bool ValidateOnServer { get; set; }
        public int MaxDaysOffline { get; set; }
        public bool MaxDaysOfflineTimerEnabled { get; set; }
        public bool BackwardCompatible { get; set; }
        public bool UseProxyServer { get; set; }
        public string ProxyUser { get; set; } = "";
        public string ProxyDomain { get; set; } = "";
        public string ProxyPassword { get; set; } = "";
        public bool UseProxyHost { get; set; }
        public string ProxyHost { get; set; } = "";
        public int ProxyPort { get; set; }

        // ---- the product the keys are checked against (DefineProduct)
        private int _productId;
        private string _productName = "";
        private int _majorVersion;
        private int _minorVersion;
        private string _productGuid = "";

        // ---- result of the last validation: nothing valid yet
        private ELicenseStatus _status = ELicenseStatus.QLM_NOTVALIDATEDYET;

        /// <summary>Kind of the validated licence; none (0), since no key is accepted.</summary>
        public ELicenseType LicenseType { get; private set; }
        /// <summary>Version of the validated key's format; empty while no key is valid.</summary>
        public string Version { get; private set; } = "";
        public int DaysLeft { get; private set; }
        public int Duration { get; private set; }
        public DateTime ExpiryDate { get; private set; }

        /// <summary>Defines the product that keys are checked against (local; kept for the next validation).</summary>
        public bool DefineProduct(int productId, string productName, int majorVersion, int minorVersion,
                                  string encryptionKey, string productGuid)
        {
            _productId = productId;
            _productName = productName ?? "";
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
            if (encryptionKey != null) EncryptionKey = encryptionKey;
            _productGuid = productGuid ?? "";
            return true;
        }

        /// <summary>Checks a licence key (local). No key is accepted: the status becomes invalid and the message says why.</summary>
        public string ValidateLicense(string licenseKey) => Validate(licenseKey, null);

        /// <summary>Checks a licence key bound to a computer key (local). No key is accepted.</summary>
        public string ValidateLicenseEx(string licenseKey, string computerKey) => Validate(licenseKey, computerKey ?? "");

        private string Validate(string licenseKey, string computerKey)
        {
            LicenseType = 0;
            Version = "";
            DaysLeft = 0;
            Duration = 0;
            ExpiryDate = default;
            _status = ELicenseStatus.QLM_VALIDATIONFAILED;

            string product = _productName.Length > 0
                ? $"{_productName} {_majorVersion}.{_minorVersion} (product {_productId}{(_productGuid.Length > 0 ? ", " + _productGuid : "")})"
                : "the product (none defined)";
            if (string.IsNullOrWhiteSpace(licenseKey))
                return $"No license key was given; there is no valid license for {product}.";
            return $"The license key is not valid for {product}{(computerKey != null ? " on this computer" : "")}: "
                 + "this license library is a stand-in that accepts no key.";
        }

        /// <summary>Status word of the last validation.</summary>
        public ELicenseStatus GetStatus() => _status;

        /// <summary>Whether the last validation found a valid licence (computed from the status word).</summary>
        public bool IsValid() =>
            (_status & (ELicenseStatus.QLM_NOTVALIDATEDYET | ELicenseStatus.QLM_VALIDATIONFAILED
                        | ELicenseStatus.QLM_EXPIRED | ELicenseStatus.QLM_WRONGPRODUCT)) == 0;

        /// <summary>Feature bits of the validated key in a feature set: none, as no key is valid.</summary>
        public int GetFeatures(int featureSet) => 0;

        /// <summary>Whether a feature of the validated key is enabled: no, as no key is valid.</summary>
        public bool IsFeatureEnabledEx(int featureSet, int feature) => false;

        // ---- licence server calls: all refused, at once, without network I/O

        /// <summary>Pings the licence server: refused.</summary>
        public bool PingEx(string webServiceUrl, ref string response, ref DateTime serverDate)
        {
            response = Refusal(webServiceUrl);
            return false;
        }

        /// <summary>Activates a key on the licence server: refused; <paramref name="response"/> is the refusal (read it with ParseResults).</summary>
        public void ActivateLicense(string webServiceUrl, string licenseKey, string computerKey, string computerName,
                                    string qlmVersion, string userData, ref string response)
        {
            response = RefusalResponse(webServiceUrl);
        }

        /// <summary>Reactivates a key on the licence server: refused; <paramref name="response"/> is the refusal (read it with ParseResults).</summary>
        public void ReactivateLicense(string webServiceUrl, string licenseKey, string computerKey, ref string response)
        {
            response = RefusalResponse(webServiceUrl);
        }

        /// <summary>Releases a key's activation on the licence server: refused; <paramref name="response"/> is the refusal.</summary>
        public void ReleaseLicense(string webServiceUrl, string licenseKey, string computerKey, ref string response)
        {
            response = RefusalResponse(webServiceUrl);
        }

        /// <summary>Asks the licence server whether a key is activated: refused, so false.</summary>
        public bool IsLicenseKeyActivated(string webServiceUrl, string licenseKey, string computerKey, ref string response)
        {
            response = Refusal(webServiceUrl);
            return false;
        }

        /// <summary>Gets a key's licence info from the licence server: refused, so null.</summary>
        public ILicenseInfo GetLicenseInfo(string webServiceUrl, string licenseKey, bool extendedInfo,
                                           out string validationExData, out string response)
        {
            validationExData = "";
            response = Refusal(webServiceUrl);
            return null;
        }

        /// <summary>Stores user data with a key on the licence server: refused, so false.</summary>
        public bool SetUserData(string webServiceUrl, string licenseKey, string userData, ref string response)
        {
            response = Refusal(webServiceUrl);
            return false;
        }

        /// <summary>Stores user data in a key's activation log on the licence server: refused, so false.</summary>
        public bool SetUserDataInActivationLog(string webServiceUrl, string licenseKey, string computerKey,
                                               string userData, ref string response)
        {
            response = Refusal(webServiceUrl);
            return false;
        }

        /// <summary>
        /// Reads a licence server response (local). An error response gives false, the server's message
        /// and its error code in <paramref name="licenseInfo"/>. Responses here are only ever refusals (no
        /// server answers and no key is accepted), so it never reports an activation.
        /// </summary>
        public bool ParseResults(string response, ref ILicenseInfo licenseInfo, ref string message)
        {
            var info = new LicenseInfo();
            licenseInfo = info;
            try
            {
                XElement error = XElement.Parse(response ?? "").Element("error");
                if (error == null)
                {
                    message = "The license server's response holds no activation.";
                    return false;
                }
                if (Enum.TryParse((string)error.Attribute("code") ?? "", out EXQLMStatus code))
                    info.ServerErrorCode = code;
                message = error.Value;
                return false;
            }
            catch (Exception ex)
            {
                message = "The license server's response could not be read: " + ex.Message;
                return false;
            }
        }

        private static string Refusal(string webServiceUrl) =>
            $"The license server{(string.IsNullOrEmpty(webServiceUrl) ? "" : " at " + webServiceUrl)} refused the request "
            + "(the license server can't be had here: this license library is a stand-in, and every server call is refused).";

        private static string RefusalResponse(string webServiceUrl) =>
            new XElement("response",
                new XElement("error", new XAttribute("code", EXQLMStatus.XQLM_NOT_FOUND.ToString()), Refusal(webServiceUrl)))
            .ToString(SaveOptions.DisableFormatting);
    }
}
