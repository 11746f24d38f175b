// STAND-IN for the older form of the third-party licence library (namespaces InteractiveStudios and
// InteractiveStudios.QlmLicenseLib), which can't be had here; its licence server can't be had either,
// and every server call refuses (the calls made through this form are all local). Local work is done
// for real: the product definition given is kept and a key is checked against it. No key is made and
// none is accepted, so every validation ends invalid; the add-in's own code runs the trial.
// Written from the add-in's calls only (SSLicense.cs), with only the members it calls.
using System;

namespace InteractiveStudios
{
    /// <summary>
    /// Product information handed to DefineProduct. The product's real values are not available here;
    /// they stay empty, which decides nothing, as no key is accepted anyway.
    /// </summary>
    public static class CInfo
    {
        public static int ProductCode => 0;
        public static string ProductName => "";
        public static string PublicKey => "";
    }
}

namespace InteractiveStudios.QlmLicenseLib
{
    /// <summary>Status flags of the last validation (GetStatus); 0 = bound to nothing.</summary>
    [Flags]
    public enum ELicenseStatus
    {
        BOUNDTOLOCALMACHINE = 0x1,
        BOUNDTOTIMEBOMB = 0x2,
        BOUNDTOFLOATINGUSER = 0x4,
        BOUNDTOSITE = 0x8,
        ISCOPIED = 0x10,
        INVALIDLOCALMACHINE = 0x20,
        INVALIDUSER = 0x40,
        INVALIDSITE = 0x80,
    }

    /// <summary>Kind of the validated licence; 0 (unnamed) while no licence has been validated.</summary>
    public enum ELicenseType
    {
        LICENSETYPE_PERMANENT = 1,
    }

    public class QlmLicense
    {
        private int _productCode;
        private string _productName = "";
        private bool _valid;
        private ELicenseStatus _status;

        public ELicenseType LicenseType { get; private set; }
        public DateTime ExpiryDate { get; private set; }
        public int DaysLeft { get; private set; }
        public int Duration { get; private set; }

        /// <summary>Defines the product that keys are checked against (local; the caller passes arguments 2 and 5 empty).</summary>
        public bool DefineProduct(int productCode, string productVersion, string productName, string publicKey,
                                  string encryptionKey, string licenseKey)
        {
            _productCode = productCode;
            _productName = productName ?? "";
            return true;
        }

        /// <summary>Checks a licence key (local). No key is accepted.</summary>
        public string ValidateLicense(string licenseKey) => Validate(licenseKey, null);

        /// <summary>Checks a licence key bound to a computer or server name (local). No key is accepted.</summary>
        public string ValidateLicenseEx(string licenseKey, string computerKey) => Validate(licenseKey, computerKey ?? "");

        private string Validate(string licenseKey, string computerKey)
        {
            _valid = false;
            _status = 0;
            LicenseType = 0;
            ExpiryDate = default;
            DaysLeft = 0;
            Duration = 0;
            string product = _productName.Length > 0 ? $"{_productName} (product {_productCode})" : "the product";
            if (string.IsNullOrWhiteSpace(licenseKey))
                return $"No license key was given; there is no valid license for {product}.";
            return $"The license key is not valid for {product}{(computerKey != null ? " on this computer" : "")}: "
                 + "this license library is a stand-in that accepts no key.";
        }

        /// <summary>Status flags of the last validation.</summary>
        public int GetStatus() => (int)_status;

        /// <summary>Whether the last validation found a valid licence: never, as no key is accepted.</summary>
        public bool IsValid() => _valid;

        /// <summary>Feature bits of the validated key in a feature set: none, as no key is valid.</summary>
        public int GetFeatures(int featureSet) => 0;
    }
}
