namespace BrivaRel.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public Settings()
        {
        }

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RibbonControlSizeLarge")]
        public global::Microsoft.Office.Core.RibbonControlSize SmallButton
        {
            get
            {
                return ((global::Microsoft.Office.Core.RibbonControlSize)(this["SmallButton"]));
            }
            set
            {
                this["SmallButton"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public string FirstLogin
        {
            get
            {
                return ((string)(this["FirstLogin"]));
            }
            set
            {
                this["FirstLogin"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultDBConnection
        {
            get
            {
                return ((string)(this["DefaultDBConnection"]));
            }
            set
            {
                this["DefaultDBConnection"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicenseKey
        {
            get
            {
                return ((string)(this["LicenseKey"]));
            }
            set
            {
                this["LicenseKey"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ClientID
        {
            get
            {
                return ((string)(this["ClientID"]));
            }
            set
            {
                this["ClientID"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string DesignerIntroShown
        {
            get
            {
                return ((string)(this["DesignerIntroShown"]));
            }
            set
            {
                this["DesignerIntroShown"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string ActivationReminderShown
        {
            get
            {
                return ((string)(this["ActivationReminderShown"]));
            }
            set
            {
                this["ActivationReminderShown"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1900-01-01")]
        public global::System.DateTime TrialFirstRunTimestamp
        {
            get
            {
                return ((global::System.DateTime)(this["TrialFirstRunTimestamp"]));
            }
            set
            {
                this["TrialFirstRunTimestamp"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string FeedbackDialogShownAfter2Days
        {
            get
            {
                return ((string)(this["FeedbackDialogShownAfter2Days"]));
            }
            set
            {
                this["FeedbackDialogShownAfter2Days"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string TrialAboutToExpireReminderShown
        {
            get
            {
                return ((string)(this["TrialAboutToExpireReminderShown"]));
            }
            set
            {
                this["TrialAboutToExpireReminderShown"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string TrialHasExpiredReminderShown
        {
            get
            {
                return ((string)(this["TrialHasExpiredReminderShown"]));
            }
            set
            {
                this["TrialHasExpiredReminderShown"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string FeedbackSent
        {
            get
            {
                return ((string)(this["FeedbackSent"]));
            }
            set
            {
                this["FeedbackSent"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string FeedbackDialogShownAfter5Days
        {
            get
            {
                return ((string)(this["FeedbackDialogShownAfter5Days"]));
            }
            set
            {
                this["FeedbackDialogShownAfter5Days"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string FeedbackDialogShownAfter8Days
        {
            get
            {
                return ((string)(this["FeedbackDialogShownAfter8Days"]));
            }
            set
            {
                this["FeedbackDialogShownAfter8Days"] = value;
            }
        }

        // The address of the version file the version check reads.
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://brivarel.com/resources/checkupdate/version.xml")]
        public string CheckForUpdateURL
        {
            get
            {
                return ((string)(this["CheckForUpdateURL"]));
            }
            set
            {
                this["CheckForUpdateURL"] = value;
            }
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }

        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
