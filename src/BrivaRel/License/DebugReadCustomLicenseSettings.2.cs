//Used for development.
using System;
using System.IO;
using BrivaRel.GarvaNor.Data;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.License
{
    /// <summary>
    /// Lets a local text file override the license timestamps and keys already loaded into an
    /// SSLicenseInfo, so that expired, stale or corrupt license states can be produced on demand.
    /// </summary>
    public static class DebugReadCustomLicenseSettings
    {
        /// <summary>
        /// override license info settings read from in memory settings or registry
        /// </summary>
        /// <param name="licenseInfo"></param>
        public static void ReadLicenseDebugSettings(SSLicenseInfo licenseInfo)
        {
            string settingsFilePath = "";
            try
            {
                // Every offset starts at zero, which means no override, and the keys start empty;
                // if the file is absent all of them stay that way and licenseInfo is left
                // unchanged.
                int nDaysInPastSinceLastValidationAttempt = 0;
                int nHoursInPastSinceLastValidationAttempt = 0;
                int nDaysInPastSinceLastSuccessfulValidation = 0;
                int nHoursInPastSinceLastSuccessfulValidation = 0;
                int nHoursInPastSinceLastSubscriptionRefresh = 0;

                string strLicenseKey = "";
                string strActivationKey = "";

                settingsFilePath = Globals.SSAddIn.applicationUserDataPath + @"\licensesettings.ssc";
                if (File.Exists(settingsFilePath))
                {
                    using (StreamReader oStreamReader = new StreamReader(settingsFilePath))
                    {
                        // The file is read by line position only: five integer lines, then the
                        // license key, then the activation key. TryParse writes 0 when a line is
                        // missing (ReadLine gives null at end of file) or is not a number, so that
                        // field is simply not applied.
                        bool bSuccess = int.TryParse(oStreamReader.ReadLine(), out nDaysInPastSinceLastValidationAttempt);
                        bSuccess = int.TryParse(oStreamReader.ReadLine(), out nHoursInPastSinceLastValidationAttempt);
                        bSuccess = int.TryParse(oStreamReader.ReadLine(), out nDaysInPastSinceLastSuccessfulValidation);
                        bSuccess = int.TryParse(oStreamReader.ReadLine(), out nHoursInPastSinceLastSuccessfulValidation);
                        bSuccess = int.TryParse(oStreamReader.ReadLine(), out nHoursInPastSinceLastSubscriptionRefresh);
                        // Past the end of the file these reads return null, which the null checks
                        // below treat as no override.
                        strLicenseKey = oStreamReader.ReadLine();
                        strActivationKey = oStreamReader.ReadLine();

                        oStreamReader.Close();
                    }
                }

                // nHoursInPastSinceLastValidationAttempt is the primary use
                if (nDaysInPastSinceLastValidationAttempt > 0)
                {
                    // Offsets count back from local time now; for example a value of 3 sets the
                    // attempt to DateTime.Now minus 3 days.
                    licenseInfo.LastValidationAttempt = DateTime.Now.AddDays(-nDaysInPastSinceLastValidationAttempt);
                }
                // Runs after the days check, so when both lines are positive the hours value wins;
                // days 2 and hours 5 give now minus 5 hours.
                if (nHoursInPastSinceLastValidationAttempt > 0)
                {
                    licenseInfo.LastValidationAttempt = DateTime.Now.AddHours(-nHoursInPastSinceLastValidationAttempt);
                }
                if (nDaysInPastSinceLastSuccessfulValidation > 0)
                {
                    licenseInfo.LastSuccessfulValidationDate = DateTime.Now.AddDays(-nDaysInPastSinceLastSuccessfulValidation);
                }
                // Same precedence as above: a positive hours line replaces any date set from the
                // days line.
                if (nHoursInPastSinceLastSuccessfulValidation > 0)
                {
                    licenseInfo.LastSuccessfulValidationDate = DateTime.Now.AddHours(-nHoursInPastSinceLastSuccessfulValidation);
                }
                if (nHoursInPastSinceLastSubscriptionRefresh > 0)
                {
                    licenseInfo.LastSubscriptionRefresh = DateTime.Now.AddHours(-nHoursInPastSinceLastSubscriptionRefresh);
                }
                if (strLicenseKey != null && strLicenseKey.Length > 0)
                {
                    // override existing license key and clear the activation key to flag the need to revalidate
                    licenseInfo.LicenseKey = strLicenseKey;
                    licenseInfo.LicenseActivationKey = "";
                }
                // Runs after the key override, so a file with both keys sets the new license key
                // and then puts back a non-empty activation key in place of the cleared one.
                if (strActivationKey != null && strActivationKey.Length > 0)
                {
                    // test a case where license is corrupt
                    licenseInfo.LicenseActivationKey = strActivationKey;
                }

            }
            catch (Exception ex)
            {
                // An exception from the read or from a setter is reported and shown, and the
                // method returns without rethrowing; any assignments made before the failure are
                // kept.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Shows the inner exception message when there is one, otherwise the outer
                // message.
                AddinUtilities.ShowWarningMsg("Error reading debug license settings: " + Environment.NewLine + (ex.InnerException?.Message ?? ex.Message));
            }
        }
    }
}
