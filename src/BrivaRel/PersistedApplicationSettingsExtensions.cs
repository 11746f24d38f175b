/*
 * Saves and loads PersistedApplicationSettings as an XML file in the user data folder, and brings
 * values over from the older Properties.Settings store. It also keeps the license info as an
 * encrypted string inside the settings. Loading and saving in this class share one static lock, so
 * they cannot interleave on the file. The saved copy always has its SQL password blanked. Failures
 * are logged and shown as warnings instead of being thrown, and a failed load returns null.
 */
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BrivaRel
{
    public static class PersistedApplicationSettingsExtensions
    {
        /// <summary>
        /// Serializes the file reads and writes made by these methods across threads.
        /// </summary>
        static object lockObject = new object();

        public static void SaveAppSettingsToFile(this PersistedApplicationSettings objSettings)
        {
            try
            {
                lock (lockObject)
                {
                    PersistedApplicationSettings objSettingsCln = new PersistedApplicationSettings(objSettings);
                    // The password fields are blanked on the object handed to the serializer, so
                    // the written XML never holds the SQL password and never asks for it to be
                    // saved.
                    objSettingsCln.DefaultDBConnection.SQLPassword = "";
                    objSettingsCln.DefaultDBConnection.SQLSavePassword = false;

                    string sXML = Serializing.SerializeToXMLString(objSettingsCln);

                    // Passing false overwrites the file instead of appending, so every save
                    // replaces the whole file.
                    using (StreamWriter outputFile = new StreamWriter(Globals.SSAddIn.applicationUserDataPath + Properties.Resources.FILE_RegistrationInfo, false))
                    {
                        outputFile.AutoFlush = true;
                        outputFile.WriteLine(sXML);
                        outputFile.Flush();
                        outputFile.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                // The caller gets no return value or exception, so a failed save is visible only
                // through the log and the warning.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.MSG_Unable_to_write_Settings);

            }
        }

        /// <summary>
        /// Looks for settings in this order: the user data file; for the Exe installer, the file in
        /// the installation folder; otherwise fresh settings stamped with the current add-in
        /// version. The result is always a new object.
        /// </summary>
        public static PersistedApplicationSettings ReadAppSettingsFromFile(this PersistedApplicationSettings objSettingsIn)
        {
            string sFile = "";
            try
            {
                string sXML = "";
                PersistedApplicationSettings objSettings = new PersistedApplicationSettings();

                lock (lockObject)
                {
                    sFile = Globals.SSAddIn.applicationUserDataPath + Properties.Resources.FILE_RegistrationInfo;

                    if (File.Exists(sFile))
                    {
                        using (StreamReader sr = new StreamReader(sFile))
                        {
                            sXML = sr.ReadToEnd();
                            sr.Close();
                        }

                        objSettings = Serializing.DeserializeFromXMLString<PersistedApplicationSettings>(sXML);

                    }
                    else if (Globals.SSAddIn.InstallerType == InstallerType.Exe)
                    {
                        //fall back to the settings in the installation folder, e.g. if the user installed a newer version
                        //and cancelled the automatic start of the app
                        sFile = Globals.SSAddIn.applicationInstallationPath + Properties.Resources.FILE_RegistrationInfo;

                        if (File.Exists(sFile))
                        {
                            using (StreamReader sr = new StreamReader(sFile))
                            {
                                sXML = sr.ReadToEnd();
                                sr.Close();
                            }

                            objSettings = Serializing.DeserializeFromXMLString<PersistedApplicationSettings>(sXML);

                        }
                        else
                        {
                            // Stamping the version matters, because a non-empty SSAddInVersion
                            // makes license info use AES instead of 3DES.
                            objSettings.SSAddInVersion = AddinUtilities.GetSSAddInVersion();
                        }
                    }
                    else
                    {
                        //first time run
                        objSettings.SSAddInVersion = AddinUtilities.GetSSAddInVersion();
                    }

                }

                return objSettings;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.MSG_Unable_to_load_Settings + Environment.NewLine + Environment.NewLine + Properties.Resources.MSG_Source + ": " + sFile + Environment.NewLine + 
                                                                                            Environment.NewLine + Properties.Resources.MSG_Please_try_saving_settings_again + Environment.NewLine +
                                                                                            Environment.NewLine + Properties.Resources.MSG_Technical_Details + ": " + (ex.InnerException ?? ex).Message);

                // Callers must handle null, which also covers XML that is present but cannot be
                // deserialized.
                return null;
            }
        }

        /// <summary>
        /// Copies old stored values into objSettings. The license key is saved first, and that step
        /// writes the file before the later fields are set, so those fields reach disk only on the
        /// next save. bool.Parse accepts only "true" or "false" (any case, with surrounding
        /// whitespace); any other text throws, and every assignment after it is skipped.
        /// </summary>
        public static void GetSettingsFromOldSettings(this PersistedApplicationSettings objSettings)
        {
            try
            {
                //copy from old settings Member!
                SSLicenseInfo objSSLicenseInfo = new SSLicenseInfo();
                objSSLicenseInfo.LicenseKey = Properties.Settings.Default.LicenseKey;
                objSettings.SaveLicenseInfoToAppSettings(objSSLicenseInfo);

                // Stored connection strings of 10 characters or fewer count as no connection and
                // give an empty SSDBConnection.
                objSettings.DefaultDBConnection = Properties.Settings.Default.DefaultDBConnection.Length > 10 ? Serializing.DeserializeFromXMLString<SSDBConnection>(Properties.Settings.Default.DefaultDBConnection) : new SSDBConnection();
                objSettings.ClientID = Properties.Settings.Default.ClientID;
                objSettings.ActivationReminderShown = bool.Parse(Properties.Settings.Default.ActivationReminderShown);
                objSettings.InfoDialogShownAfter3Days = bool.Parse(Properties.Settings.Default.FeedbackDialogShownAfter2Days);
                objSettings.TrialAboutToExpireReminderShown = bool.Parse(Properties.Settings.Default.TrialAboutToExpireReminderShown);
                objSettings.TrialHasExpiredReminderShown = bool.Parse(Properties.Settings.Default.TrialHasExpiredReminderShown);

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.MSG_Unable_to_get_old_setting);
            }
        }

        /// <summary>
        /// An empty SSAddInVersion selects 3DES and any other value selects AES. Decryption has to
        /// see the same version value, or it will use the other cipher. The settings file is saved
        /// at once.
        /// </summary>
        public static void SaveLicenseInfoToAppSettings(this PersistedApplicationSettings objAppSettings,SSLicenseInfo SSLicenseInfo)
        {
            string LicenseInfo;
            if (objAppSettings.SSAddInVersion == "")
            {
                LicenseInfo = Common.EncryptString3Des(Serializing.SerializeToString(SSLicenseInfo));
            }
            else
            {
                LicenseInfo = Common.EncryptStringAES(Serializing.SerializeToString(SSLicenseInfo));
            }

            objAppSettings.LicenseInfo = LicenseInfo;

            SaveAppSettingsToFile(objAppSettings);
        }

        /// <summary>
        /// Returns a blank SSLicenseInfo when the global settings hold no license string. Otherwise
        /// it decrypts with 3DES or AES, following the same SSAddInVersion rule used when saving.
        /// </summary>
        public static SSLicenseInfo GetLicenseInfoFromAppSettings(this PersistedApplicationSettings objAppSettings)
        {
            if((Globals.SSAddIn.objPersistedApplicationSettings.LicenseInfo == null) || (Globals.SSAddIn.objPersistedApplicationSettings.LicenseInfo.Length == 0))
            {
                return new SSLicenseInfo();
            }

            if (objAppSettings.SSAddInVersion == "")
            {
                return Serializing.DeserializeFromString<SSLicenseInfo>(Common.DecryptString3Des(objAppSettings.LicenseInfo));
            }
            else
            {
                return Serializing.DeserializeFromString<SSLicenseInfo>(Common.DecryptStringAES(objAppSettings.LicenseInfo));
            }
        }

        public static void UpdateLastTimeSavedToDB(this PersistedApplicationSettings objAppSettings)
        {
            // Stores whole seconds since the Unix epoch, which does not depend on the machine's
            // UTC offset, and saves the file right away.
            objAppSettings.LastTimeSavedToDB = DateTimeOffset.Now.ToUnixTimeSeconds();
            objAppSettings.SaveAppSettingsToFile();
        }

    }
}
