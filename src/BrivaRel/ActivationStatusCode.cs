using BrivaRel.License;

namespace BrivaRel
{
    /// <summary>
    /// The licence states under the names the About dialog uses (the licence server's activation
    /// codes). Each name stands for the state of BrivaRelLicense.enumLicenseStatus it means; the
    /// codes that no state of BrivaRelLicense means (the licence engine never reports them) get a
    /// value outside that enum, so no licence status equals them.
    /// </summary>
    public static class ActivationStatusCode
    {
        public const BrivaRelLicense.enumLicenseStatus FREE_EVALUATION = BrivaRelLicense.enumLicenseStatus.EvaluationValid;
        public const BrivaRelLicense.enumLicenseStatus EXPIRED_TRIAL = BrivaRelLicense.enumLicenseStatus.EvaluationExpired;
        public const BrivaRelLicense.enumLicenseStatus INVALID_ACTIVATION_CODE = BrivaRelLicense.enumLicenseStatus.NoLicense;
        public const BrivaRelLicense.enumLicenseStatus LICENSE_OK = BrivaRelLicense.enumLicenseStatus.LifetimeActivated;
        public const BrivaRelLicense.enumLicenseStatus VALID_SUBSCRIPTION = BrivaRelLicense.enumLicenseStatus.SubscriptionActivated;
        public const BrivaRelLicense.enumLicenseStatus EXPIRED_SUBSCRIPTION = BrivaRelLicense.enumLicenseStatus.SubscriptionExpired;
        public const BrivaRelLicense.enumLicenseStatus ALL_SEATS_IN_USE = BrivaRelLicense.enumLicenseStatus.LifetimeNeedsActivation;
        public const BrivaRelLicense.enumLicenseStatus INVALID_CACHED_LICENSE = BrivaRelLicense.enumLicenseStatus.SubscriptionActivatedValidationExpired;
        public const BrivaRelLicense.enumLicenseStatus REACTIVATION_DENIED = BrivaRelLicense.enumLicenseStatus.SubscriptionDeactivated;
        public const BrivaRelLicense.enumLicenseStatus LICENSE_CORRUPTED = BrivaRelLicense.enumLicenseStatus.LifetimeDeactivated;
        public const BrivaRelLicense.enumLicenseStatus ALREADY_ACTIVATED = BrivaRelLicense.enumLicenseStatus.V4_ValidActivation;

        // never reported by BrivaRelLicense
        public const BrivaRelLicense.enumLicenseStatus LICENSE_OK_TEMP = (BrivaRelLicense.enumLicenseStatus)(-1);
        public const BrivaRelLicense.enumLicenseStatus DEV_LICENSE = (BrivaRelLicense.enumLicenseStatus)(-2);
        public const BrivaRelLicense.enumLicenseStatus INVALID_TRIAL = (BrivaRelLicense.enumLicenseStatus)(-3);
        public const BrivaRelLicense.enumLicenseStatus NEW_KEY_FORMAT = (BrivaRelLicense.enumLicenseStatus)(-4);
        public const BrivaRelLicense.enumLicenseStatus INVALID_ALIASKEY = (BrivaRelLicense.enumLicenseStatus)(-5);
        public const BrivaRelLicense.enumLicenseStatus VM_NOT_ALLOWED = (BrivaRelLicense.enumLicenseStatus)(-6);
    }

    /// <summary>
    /// The licence states under the names the Enter License Key dialog uses. Each name stands for
    /// the state of BrivaRelLicense.enumLicenseStatus it means; the trial states that BrivaRelLicense
    /// has no counterpart for (a trial not started yet or inactive) get a value outside that enum, so
    /// no licence status equals them.
    /// </summary>
    public static class LicenseStatus
    {
        public const BrivaRelLicense.enumLicenseStatus TrialActive = BrivaRelLicense.enumLicenseStatus.EvaluationValid;
        public const BrivaRelLicense.enumLicenseStatus TrialExpired = BrivaRelLicense.enumLicenseStatus.EvaluationExpired;
        public const BrivaRelLicense.enumLicenseStatus Active = BrivaRelLicense.enumLicenseStatus.LifetimeActivated;

        // never reported by BrivaRelLicense
        public const BrivaRelLicense.enumLicenseStatus TrialNotStarted = (BrivaRelLicense.enumLicenseStatus)(-11);
        public const BrivaRelLicense.enumLicenseStatus TrialInactive = (BrivaRelLicense.enumLicenseStatus)(-12);
    }
}
