/*
 * Overrides license timestamps and keys on the passed-in licenseInfo from an optional text file in
 * the add-in's user data folder, for testing validation timing. The file is read line by line in a
 * fixed order: five integer offsets (validation attempt days and hours, successful validation days
 * and hours, subscription refresh hours), then a license key and an activation key. Each positive
 * offset sets the matching timestamp to that long before now. Zero, negative or unparsable lines
 * leave their field untouched, and with no file nothing changes.
 */
using System;
using System.IO;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel.License
{
    /// <summary>
    /// Class for reading custom license settings.
    /// </summary>
    public static class DebugReadCustomLicenseSettings
    {
        /// <summary>
        /// Method to read the custom license settings and modify the settings as per the file's contents; if the file doesn't exist, no changes are made
        /// to the license settings.
        /// </summary>
        /// <param name="licenseInfo"></param>
        public static void ReadLicenseDebugSettings(SSLicenseInfo licenseInfo)
        {
            string strLicFilePath = "";
            try
            {
                int intLastValidationAttemptDaysAgo = 0;
                int intLastValidationAttemptHoursAgo = 0;
                int intLastSuccessfulValidationDateDaysAgo = 0;
                int intLastSuccessfulValidationDateHoursAgo = 0;
                int intLastSubscriptionRefreshHoursAgo = 0;

                string tempLicenseKey = "";
                string tempLicenseActivationKey = "";

                strLicFilePath = Globals.SSAddIn.applicationUserDataPath + @"\LicTest.txt";

                if (File.Exists(strLicFilePath))
                {
                    using (StreamReader debugFile = new StreamReader(strLicFilePath))
                    {
                        // int.TryParse yields 0 on failure, including when ReadLine returns null
                        // at end of file, so a short file simply disables the later offsets.
                        int.TryParse(debugFile.ReadLine(), out intLastValidationAttemptDaysAgo);
                        int.TryParse(debugFile.ReadLine(), out intLastValidationAttemptHoursAgo);
                        int.TryParse(debugFile.ReadLine(), out intLastSuccessfulValidationDateDaysAgo);
                        int.TryParse(debugFile.ReadLine(), out intLastSuccessfulValidationDateHoursAgo);
                        int.TryParse(debugFile.ReadLine(), out intLastSubscriptionRefreshHoursAgo);
                        // ReadLine returns null past end of file; the IsNullOrEmpty checks below
                        // treat null and empty alike, so missing key lines change nothing.
                        tempLicenseKey = debugFile.ReadLine();
                        tempLicenseActivationKey = debugFile.ReadLine();

                        debugFile.Close();
                    }
                }

                if (intLastValidationAttemptDaysAgo > 0)
                {
                    licenseInfo.LastValidationAttempt = System.DateTime.Now.AddDays(-intLastValidationAttemptDaysAgo);
                }

                // Runs after the days check, so if both lines are positive the hours value wins;
                // e.g. 3 days and 5 hours gives now minus 5 hours.
                if (intLastValidationAttemptHoursAgo > 0)
                {
                    licenseInfo.LastValidationAttempt = System.DateTime.Now.AddHours(-intLastValidationAttemptHoursAgo);
                }

                if (intLastSuccessfulValidationDateDaysAgo > 0)
                {
                    licenseInfo.LastSuccessfulValidationDate = System.DateTime.Now.AddDays(-intLastSuccessfulValidationDateDaysAgo);
                }

                if (intLastSuccessfulValidationDateHoursAgo > 0)
                {
                    licenseInfo.LastSuccessfulValidationDate = System.DateTime.Now.AddHours(-intLastSuccessfulValidationDateHoursAgo);
                }

                if (intLastSubscriptionRefreshHoursAgo > 0)
                {
                    licenseInfo.LastSubscriptionRefresh = System.DateTime.Now.AddHours(-intLastSubscriptionRefreshHoursAgo);
                }
                
                if(!string.IsNullOrEmpty(tempLicenseKey))
                {
                    licenseInfo.LicenseKey = tempLicenseKey;
                    // Blank out the activation Key, so validation seeks to verify that license key online
                    licenseInfo.LicenseActivationKey = "";
                }

                // Applied after the key block, so a supplied activation key replaces the blank
                // written there; giving both lines keeps the new license key with this activation
                // key.
                if(!string.IsNullOrEmpty(tempLicenseActivationKey))
                {
                    licenseInfo.LicenseActivationKey = tempLicenseActivationKey;
                }
            }
            catch (Exception err)
            {                
                // Any exception, such as an unreadable file or a null licenseInfo, is logged and
                // shown as a warning rather than rethrown, leaving fields already set in place.
                AddinUtilities.HandleError(err.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Invalid debug file located at " + Environment.NewLine + (err.InnerException != null ? err.InnerException.Message : err.Message));                
            }
        }
    }
}
