/*
 * Saves the add-in's application settings as XML in the user data folder and provides helpers
 * built on that file. Saving serializes a copy whose default-connection password is blanked.
 * Reading prefers the user file; for per-machine installs it falls back to the installation
 * folder, otherwise it returns new defaults stamped with the current add-in version. One shared
 * lock keeps reads and writes in this process from interleaving. License data is stored encrypted
 * in the settings, and the cipher is chosen by whether SSAddInVersion is empty. Failures are
 * reported as warnings rather than thrown.
 */
using System;
using System.IO;
using System.Reflection;
using BrivaRel.Properties;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel;

public static class PersistedApplicationSettingsExtensions
{
	/// <summary>
	/// Shared by save and read, so a write and a read cannot overlap within this process.
	/// </summary>
	private static object lockObject = new object();

	public static void SaveAppSettingsToFile(this PersistedApplicationSettings objSettings)
	{
		try
		{
			lock (lockObject)
			{
				// The object initializer blanks SQLPassword and clears SQLSavePassword on the
				// DefaultDBConnection reached through the new object, so the serialized XML
				// carries no saved password.
				string text = Serializing.SerializeToXMLString(new PersistedApplicationSettings(objSettings)
				{
					DefaultDBConnection = 
					{
						SQLPassword = "",
						SQLSavePassword = false
					}
				});
				// append: false means every save replaces the whole file.
				StreamWriter streamWriter = new StreamWriter(Globals.SSAddIn.applicationUserDataPath + "\\ApplicationSettings.xml", append: false);
				try
				{
					streamWriter.AutoFlush = true;
					streamWriter.WriteLine(text);
					streamWriter.Flush();
					streamWriter.Close();
				}
				finally
				{
					if (streamWriter != null)
					{
						streamWriter.Dispose();
					}
				}
			}
		}
		catch (Exception ex3)
		{
			// The error is logged and shown as a warning; the caller is not told that saving
			// failed.
			AddinUtilities.HandleError(ex3.ToString(), MethodBase.GetCurrentMethod().Name);
			AddinUtilities.ShowWarningMsg("Error saving the ApplicationSettings.xml file!");
		}
	}

	/// <summary>
	/// The argument is not read. The result comes from the user file, or for PerMachine installs
	/// from the installation-folder file, or else from fresh defaults.
	/// </summary>
	public static PersistedApplicationSettings ReadAppSettingsFromFile(this PersistedApplicationSettings objSettingsIn)
	{
		string path = "";
		try
		{
			PersistedApplicationSettings result = new PersistedApplicationSettings();
			lock (lockObject)
			{
				path = Globals.SSAddIn.applicationUserDataPath + "\\ApplicationSettings.xml";
				if (File.Exists(path))
				{
					string text;
					using (StreamReader streamReader = new StreamReader(path))
					{
						text = streamReader.ReadToEnd();
						streamReader.Close();
					}
					result = Serializing.DeserializeFromXMLString<PersistedApplicationSettings>(text);
				}
				else if (Globals.SSAddIn.InstallerType == InstallerType.PerMachine)
				{
					path = Globals.SSAddIn.applicationInstallationPath + "\\ApplicationSettings.xml";
					if (File.Exists(path))
					{
						string text;
						using (StreamReader streamReader2 = new StreamReader(path))
						{
							text = streamReader2.ReadToEnd();
							streamReader2.Close();
						}
						result = Serializing.DeserializeFromXMLString<PersistedApplicationSettings>(text);
					}
					else
					{
						// With no file found, the defaults carry the current version, so a
						// non-empty SSAddInVersion selects AES in the license helpers.
						result.SSAddInVersion = AddinUtilities.GetSSAddInVersion();
					}
				}
				else
				{
					result.SSAddInVersion = AddinUtilities.GetSSAddInVersion();
				}
			}
			return result;
		}
		catch (Exception ex)
		{
			AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
			AddinUtilities.ShowWarningMsg("Error reading the ApplicationSettings.xml file!" + Environment.NewLine + "Path: " + path + Environment.NewLine + "After pressing ''OK'' Excel and SQL Spreads will close down!" + Environment.NewLine + Environment.NewLine + "Error: " + Environment.NewLine + (ex.InnerException ?? ex).Message);
			// Returns null after the warning, so callers must check for null.
			return null;
		}
	}

	/// <summary>
	/// Copies values from the older Settings.Default store into these settings.
	/// </summary>
	public static void GetSettingsFromOldSettings(this PersistedApplicationSettings objSettings)
	{
		try
		{
			SSLicenseInfo sSLicenseInfo = new SSLicenseInfo();
			sSLicenseInfo.LicenseKey = Settings.Default.LicenseKey;
			// This call already writes the settings file, before the remaining fields are copied.
			objSettings.SaveLicenseInfoToAppSettings(sSLicenseInfo);
			// Stored connection text of 10 characters or fewer counts as no saved connection; for
			// example "" (length 0) gives a new SSDBConnection.
			objSettings.DefaultDBConnection = ((Settings.Default.DefaultDBConnection.Length <= 10) ? new SSDBConnection() : Serializing.DeserializeFromXMLString<SSDBConnection>(Settings.Default.DefaultDBConnection));
			objSettings.ClientID = Settings.Default.ClientID;
			// bool.Parse throws on text other than true/false; the catch below then reports the
			// error, and fields assigned before the failing line keep their new values.
			objSettings.ActivationReminderShown = bool.Parse(Settings.Default.ActivationReminderShown);
			objSettings.InfoDialogShownAfter3Days = bool.Parse(Settings.Default.FeedbackDialogShownAfter2Days);
			objSettings.TrialAboutToExpireReminderShown = bool.Parse(Settings.Default.TrialAboutToExpireReminderShown);
			objSettings.TrialHasExpiredReminderShown = bool.Parse(Settings.Default.TrialHasExpiredReminderShown);
		}
		catch (Exception ex)
		{
			AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
			AddinUtilities.ShowWarningMsg("Error retrieving the user settings!" + Environment.NewLine + "After pressing ''OK'' Excel and SQL Spreads will close down!");
		}
	}

	public static void SaveLicenseInfoToAppSettings(this PersistedApplicationSettings objAppSettings, SSLicenseInfo SSLicenseInfo)
	{
		// An empty SSAddInVersion selects 3DES, anything else selects AES.
		// GetLicenseInfoFromAppSettings uses the same test, so SSAddInVersion must not change
		// between saving and reading.
		string licenseInfo = ((!(objAppSettings.SSAddInVersion == "")) ? Common.EncryptStringAES(Serializing.SerializeToString(SSLicenseInfo)) : Common.EncryptString3Des(Serializing.SerializeToString(SSLicenseInfo)));
		objAppSettings.LicenseInfo = licenseInfo;
		objAppSettings.SaveAppSettingsToFile();
	}

	public static SSLicenseInfo GetLicenseInfoFromAppSettings(this PersistedApplicationSettings objAppSettings)
	{
		// The emptiness check reads LicenseInfo on the global settings instance; when it is null
		// or empty, a blank SSLicenseInfo is returned without decrypting.
		if (Globals.SSAddIn.objPersistedApplicationSettings.LicenseInfo == null || Globals.SSAddIn.objPersistedApplicationSettings.LicenseInfo.Length == 0)
		{
			return new SSLicenseInfo();
		}
		return (!(objAppSettings.SSAddInVersion == "")) ? Serializing.DeserializeFromString<SSLicenseInfo>(Common.DecryptStringAES(objAppSettings.LicenseInfo)) : Serializing.DeserializeFromString<SSLicenseInfo>(Common.DecryptString3Des(objAppSettings.LicenseInfo));
	}

	public static void UpdateLastTimeSavedToDB(this PersistedApplicationSettings objAppSettings)
	{
		// Stores UTC Unix seconds; for example, 1970-01-01 00:01:00 UTC gives 60.
		objAppSettings.LastTimeSavedToDB = new DateTimeOffset(DateTime.Now.ToUniversalTime()).ToUnixTimeSeconds();
		objAppSettings.SaveAppSettingsToFile();
	}
}
