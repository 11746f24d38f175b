/*
 * Holds one user's add-in state in one serializable object: licence data, the default and recently
 * used servers, logging, proxy and update-check settings, usage counters, and flags for reminders,
 * intro screens and funnel steps already done. The parameterless constructor gives every
 * reference-typed property a value, so a new object has no null members. The copy constructor
 * makes a working copy whose connection and server list can be changed without touching the
 * source. Proxy and update-check settings stay shared between the copy and the source.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// The add-in's settings for this user, kept in ApplicationSettings.xml in the user data
    /// folder (see PersistedApplicationSettingsExtensions for reading and saving).
    /// </summary>
    [Serializable]
    public class PersistedApplicationSettings
    {
        /// <summary>
        /// Defaults: every string is "", the connection is new, the server list is empty, the proxy
        /// and update-check objects are new, and LogLevel is Normal. Booleans stay false and
        /// numbers 0, except ShowIntroDuringStartup, which starts true;
        /// UseLegacyEncryptionByDefault is not set and so is false.
        /// </summary>
        public PersistedApplicationSettings()
        {
            this.SSAddInVersion = "";
            this.ClientID = "";
            this.LicenseKey = "";
            this.LicenseInfo = "";
            this.DefaultDBConnection = new SSDBConnection();
            this.LastUsedSQLServerInstances = new List<SSUsedServers>();
            this.LogLevel = LogLevel.Normal;
            this.ProxySettings = new ProxySettings();
            this.CheckForUpdateSettings = new CheckForUpdateSettings();
            this.TableEditorLastUsedDatabase = "";
            this.ShowIntroDuringStartup = true;
        }

        /// <summary>
        /// Copies every setting. The default connection is copied into a new object, so changing
        /// the copy's connection (e.g. clearing its password before saving) leaves this object's
        /// connection as it is; the list of used servers is a new list of the same entries.
        /// </summary>
        public PersistedApplicationSettings(PersistedApplicationSettings objSettingsToCopyFrom)
        {
            this.SSAddInVersion = objSettingsToCopyFrom.SSAddInVersion;
            this.ClientID = objSettingsToCopyFrom.ClientID;
            this.LicenseKey = objSettingsToCopyFrom.LicenseKey;
            this.LicenseInfo = objSettingsToCopyFrom.LicenseInfo;
            this.UseLegacyEncryptionByDefault = objSettingsToCopyFrom.UseLegacyEncryptionByDefault;
            // The new connection copies each setting but not LstDatabasesAndTablesOnServer, so the
            // copy's server listing starts null.
            this.DefaultDBConnection = new SSDBConnection(objSettingsToCopyFrom.DefaultDBConnection);
            // Adding or removing entries on the copy leaves the source list alone, but editing an
            // SSUsedServers item changes it in both, since the items are the same objects.
            this.LastUsedSQLServerInstances = new List<SSUsedServers>(objSettingsToCopyFrom.LastUsedSQLServerInstances);
            this.LogLevel = objSettingsToCopyFrom.LogLevel;
            // ProxySettings and CheckForUpdateSettings are not copied: the copy holds the source's
            // own objects, so changing, say, the copy's Proxy_Password changes the source's too.
            this.ProxySettings = objSettingsToCopyFrom.ProxySettings;
            this.CheckForUpdateSettings = objSettingsToCopyFrom.CheckForUpdateSettings;
            this.LastTimeSavedToDB = objSettingsToCopyFrom.LastTimeSavedToDB;
            this.NumberOfTimesUserHasSavedToDBInTrial = objSettingsToCopyFrom.NumberOfTimesUserHasSavedToDBInTrial;
            this.StartupLinceseActivationCount = objSettingsToCopyFrom.StartupLinceseActivationCount;
            this.StartupSubscriptionReactivationCount = objSettingsToCopyFrom.StartupSubscriptionReactivationCount;
            this.TableEditorLastUsedDatabase = objSettingsToCopyFrom.TableEditorLastUsedDatabase;
            this.ActivationReminderShown = objSettingsToCopyFrom.ActivationReminderShown;
            this.InfoDialogShownAfter3Days = objSettingsToCopyFrom.InfoDialogShownAfter3Days;
            this.TrialAboutToExpireReminderShown = objSettingsToCopyFrom.TrialAboutToExpireReminderShown;
            this.TrialHasExpiredReminderShown = objSettingsToCopyFrom.TrialHasExpiredReminderShown;
            this.ShowIntroDuringStartup = objSettingsToCopyFrom.ShowIntroDuringStartup;
            this.IntroWelcomeScreenShown = objSettingsToCopyFrom.IntroWelcomeScreenShown;
            this.IntroDBConnectionShown = objSettingsToCopyFrom.IntroDBConnectionShown;
            this.IntroSelectTableShown = objSettingsToCopyFrom.IntroSelectTableShown;
            this.IntroTableLoadedShown = objSettingsToCopyFrom.IntroTableLoadedShown;
            this.IntroValueChangedShown = objSettingsToCopyFrom.IntroValueChangedShown;
            this.IntroPreviewInfoShown = objSettingsToCopyFrom.IntroPreviewInfoShown;
            this.IntroSavedToDBShown = objSettingsToCopyFrom.IntroSavedToDBShown;
            this.IntroSwitchTrialShown = objSettingsToCopyFrom.IntroSwitchTrialShown;
            this.IntroInsertDeleteShown = objSettingsToCopyFrom.IntroInsertDeleteShown;
            this.IntroColumnsTabClickedShown = objSettingsToCopyFrom.IntroColumnsTabClickedShown;
            this.IntroDropDownListsShown = objSettingsToCopyFrom.IntroDropDownListsShown;
            this.IntroPivotTabClickedShown = objSettingsToCopyFrom.IntroPivotTabClickedShown;
            this.IntroShareShown = objSettingsToCopyFrom.IntroShareShown;
            this.ActivationFunnelStep30Tracked = objSettingsToCopyFrom.ActivationFunnelStep30Tracked;
            this.ActivationFunnelStep40Tracked = objSettingsToCopyFrom.ActivationFunnelStep40Tracked;
            this.ActivationFunnelStep50Tracked = objSettingsToCopyFrom.ActivationFunnelStep50Tracked;
            this.ActivationFunnelStep60Tracked = objSettingsToCopyFrom.ActivationFunnelStep60Tracked;
            this.ActivationFunnelStep70Tracked = objSettingsToCopyFrom.ActivationFunnelStep70Tracked;
            this.ActivationFunnelStep80Tracked = objSettingsToCopyFrom.ActivationFunnelStep80Tracked;
            this.ActivationFunnelStep90Tracked = objSettingsToCopyFrom.ActivationFunnelStep90Tracked;
            this.ActivationFunnelStep100Tracked = objSettingsToCopyFrom.ActivationFunnelStep100Tracked;
            this.ActivationFunnelStep110Tracked = objSettingsToCopyFrom.ActivationFunnelStep110Tracked;
        }

        #region Add-in and licence
        // An empty version means the licence info was written with 3DES, any other value AES.
        public string SSAddInVersion { get; set; }
        public string ClientID { get; set; }
        public string LicenseKey { get; set; }
        // Encrypted, serialized SSLicenseInfo.
        public string LicenseInfo { get; set; }
        public bool UseLegacyEncryptionByDefault { get; set; }
        #endregion

        #region Connections
        public SSDBConnection DefaultDBConnection { get; set; }
        public List<SSUsedServers> LastUsedSQLServerInstances { get; set; }
        public string TableEditorLastUsedDatabase { get; set; }
        #endregion

        /// <summary>
        /// A new object starts at LogLevel.Normal; the copy constructor carries the level over as
        /// it is.
        /// </summary>
        public LogLevel LogLevel { get; set; }
        public ProxySettings ProxySettings { get; set; }
        public CheckForUpdateSettings CheckForUpdateSettings { get; set; }

        #region Usage counters
        // Whole seconds since the Unix epoch (UTC) of the last save to a database.
        public long LastTimeSavedToDB { get; set; }
        /// <summary>
        /// These counters start at 0 in a new object and are carried over unchanged by the copy
        /// constructor.
        /// </summary>
        public int NumberOfTimesUserHasSavedToDBInTrial { get; set; }
        public int StartupLinceseActivationCount { get; set; }
        public int StartupSubscriptionReactivationCount { get; set; }
        #endregion

        #region Reminders and intro
        /// <summary>
        /// Each reminder and intro flag starts false in a new object; ShowIntroDuringStartup is the
        /// only one in this group that starts true.
        /// </summary>
        public bool ActivationReminderShown { get; set; }
        public bool InfoDialogShownAfter3Days { get; set; }
        public bool TrialAboutToExpireReminderShown { get; set; }
        public bool TrialHasExpiredReminderShown { get; set; }
        public bool ShowIntroDuringStartup { get; set; }
        public bool IntroWelcomeScreenShown { get; set; }
        public bool IntroDBConnectionShown { get; set; }
        public bool IntroSelectTableShown { get; set; }
        public bool IntroTableLoadedShown { get; set; }
        public bool IntroValueChangedShown { get; set; }
        public bool IntroPreviewInfoShown { get; set; }
        public bool IntroSavedToDBShown { get; set; }
        public bool IntroSwitchTrialShown { get; set; }
        public bool IntroInsertDeleteShown { get; set; }
        public bool IntroColumnsTabClickedShown { get; set; }
        public bool IntroDropDownListsShown { get; set; }
        public bool IntroPivotTabClickedShown { get; set; }
        public bool IntroShareShown { get; set; }
        #endregion

        #region Activation funnel tracking
        /// <summary>
        /// One flag per step from 30 to 110 in steps of 10, nine in all; each starts false and the
        /// copy constructor copies each one as it is.
        /// </summary>
        public bool ActivationFunnelStep30Tracked { get; set; }
        public bool ActivationFunnelStep40Tracked { get; set; }
        public bool ActivationFunnelStep50Tracked { get; set; }
        public bool ActivationFunnelStep60Tracked { get; set; }
        public bool ActivationFunnelStep70Tracked { get; set; }
        public bool ActivationFunnelStep80Tracked { get; set; }
        public bool ActivationFunnelStep90Tracked { get; set; }
        public bool ActivationFunnelStep100Tracked { get; set; }
        public bool ActivationFunnelStep110Tracked { get; set; }
        #endregion
    }
}
