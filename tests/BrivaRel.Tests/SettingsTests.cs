// The add-in's settings, the used servers' saved passwords and version numbers, through the
// project's own classes as the add-in joins them (Globals.SSAddIn, set up as the host does).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivaRel.GarvaNor;
using Xunit;

namespace BrivaRel.Tests
{
    [Collection("Globals.SSAddIn")]
    public class SettingsTests
    {
        // Application settings saved to ApplicationSettings.xml and read back: every value comes back,
        // except the default connection's password, which is never written (and stays in the live settings).
        [Fact]
        public void AppSettingsSavedAndReadBackWithoutPassword()
        {
            var settings = new PersistedApplicationSettings();
            settings.ClientID = Guid.NewGuid().ToString();
            settings.IntroSavedToDBShown = true;
            settings.NumberOfTimesUserHasSavedToDBInTrial = 3;
            settings.LogLevel = LogLevel.Debug;
            settings.CheckForUpdateSettings.SkippedReleaseVersion = "2.1.0.0";
            settings.DefaultDBConnection = new SSDBConnection { SQLServerName = "127.0.0.1,14333", AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer, SQLUserName = "sa", SQLPassword = "secret", SQLSavePassword = true };
            settings.LastUsedSQLServerInstances.Add(new SSUsedServers { SQLServerName = "127.0.0.1,14333", SQLUserName = "sa", AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer, SavePasswordOnMachine = true });
            Globals.SSAddIn.objPersistedApplicationSettings = settings;

            settings.SaveAppSettingsToFile();
            PersistedApplicationSettings read = new PersistedApplicationSettings().ReadAppSettingsFromFile();

            Assert.Equal(settings.ClientID, read.ClientID);
            Assert.True(read.IntroSavedToDBShown);
            Assert.Equal(3, read.NumberOfTimesUserHasSavedToDBInTrial);
            Assert.Equal(LogLevel.Debug, read.LogLevel);
            Assert.Equal("2.1.0.0", read.CheckForUpdateSettings.SkippedReleaseVersion);
            Assert.Equal("127.0.0.1,14333", read.DefaultDBConnection.SQLServerName);
            Assert.Equal("sa", read.DefaultDBConnection.SQLUserName);
            Assert.Equal("", read.DefaultDBConnection.SQLPassword);
            Assert.False(read.DefaultDBConnection.SQLSavePassword);
            Assert.Single(read.LastUsedSQLServerInstances);
            Assert.True(read.LastUsedSQLServerInstances[0].SavePasswordOnMachine);
            Assert.Equal("secret", settings.DefaultDBConnection.SQLPassword);
            Assert.True(settings.DefaultDBConnection.SQLSavePassword);
        }

        // A password saved on this machine is found again only for a SQL Server login of a server
        // used with "save password"; an older server-wide entry is moved to the user's own entry.
#if BRIVAREL_UI
        // Off: saved passwords are encrypted with the AES key of PropertyStore.cs, which is a
        // placeholder in this source (not base64), so saving one throws.
        [Fact]
        public void SavedPasswordRulesOfUsedServers()
        {
            string server = "srv-" + Guid.NewGuid().ToString("N");
            var servers = new List<SSUsedServers>
            {
                new SSUsedServers { SQLServerName = server, SQLUserName = "saver", AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer, SavePasswordOnMachine = true },
                new SSUsedServers { SQLServerName = server, SQLUserName = "nosave", AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer, SavePasswordOnMachine = false },
                new SSUsedServers { SQLServerName = server, SQLUserName = "win", AuthenticationType = SSDBConnection.AuthenticationTypes.Windows, SavePasswordOnMachine = true },
            };
            servers.SavedPasswordOnLocalMachine(server, "saver", "pw1");
            servers.SavedPasswordOnLocalMachine(server, "nosave", "pw2");
            servers.SavedPasswordOnLocalMachine(server, "win", "pw3");

            string password = "";
            Assert.True(servers.DoesSavedPasswordExists(server, "saver", ref password));
            Assert.Equal("pw1", password);

            password = "";
            Assert.False(servers.DoesSavedPasswordExists(server, "nosave", ref password));
            Assert.False(servers.DoesSavedPasswordExists(server, "win", ref password));
            Assert.False(servers.DoesSavedPasswordExists(server, "unknown", ref password));
            Assert.Equal("", password);

            // An older entry kept under the server name alone, with no user name.
            servers.Add(new SSUsedServers { SQLServerName = server, SQLUserName = "olduser", AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer, SavePasswordOnMachine = true });
            CredentialManager.WriteCredential(Common.CredentialManagerTag + server, "", Common.EncryptStringAES("oldpw"));
            Assert.True(servers.DoesSavedPasswordExists(server, "olduser", ref password));
            Assert.Equal("oldpw", password);
            Credential moved = CredentialManager.ReadCredential(Common.CredentialManagerTag + server + Common.CredentialManagerUserSeparator + "olduser");
            Assert.NotNull(moved);
            Assert.Equal("olduser", moved.UserName);
        }

#endif
        // Help > Intro: the progress list and the design-mode step open; turning design mode on in the
        // ribbon closes that step and moves the progress on (its pictures are blank placeholders,
        // so the step is read from the list itself).
        [Fact]
        public void IntroStepsFollowDesignModeClick()
        {
            Globals.SSAddIn.Application.Workbooks.Add().Activate();
            // The intro dialogs are owned by the host's window, which the host sets up before the add-in starts.
            var hostWindow = new System.Windows.Forms.Form();
            hostWindow.Show();
            int hwnd = Globals.SSAddIn.Application.Hwnd;
            Globals.SSAddIn.Application.Hwnd = hostWindow.Handle.ToInt32();
            // The fixture's start-up had no host window: the intro it began there could not be shown.
            Globals.SSAddIn.objdlgIntroProgressExpanded = null;
            Globals.SSAddIn.objdlgClickDesignMode = null;
            BrivaRelRibbon ribbon = Globals.Ribbons.BrivaRelRibbon;
            ribbon.btnIntro.PerformClick();
            dlgIntro00ProgressExpanded progress = Globals.SSAddIn.objdlgIntroProgressExpanded;
            var step = typeof(dlgIntro00ProgressExpanded).GetField("_currentStep", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.True(progress.Visible);
            Assert.True(Globals.SSAddIn.objdlgClickDesignMode.Visible);
            Assert.True(Globals.SSAddIn.objPersistedApplicationSettings.ShowIntroDuringStartup);
            Assert.Equal(1, step.GetValue(progress));

            // The designer may ask for a connection: every dialog it opens is closed.
            CloseModalFormsWhile(() => ribbon.tglDesignMode.PerformClick());

            Assert.True(Globals.SSAddIn.objdlgClickDesignMode.IsDisposed);
            Assert.Equal(2, step.GetValue(progress));

            if (ribbon.tglDesignMode.Checked) CloseModalFormsWhile(() => ribbon.tglDesignMode.PerformClick());
            Intro.HideIntro();
            progress.Close();
            Globals.SSAddIn.Application.Hwnd = hwnd;
            hostWindow.Dispose();
        }

        private static void CloseModalFormsWhile(Action action)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
        }

        // Help > System info: what GetSystemInfo gathers on this machine, shown in the info dialog.
        [Fact]
        public void SystemInfoGatheredAndShown()
        {
            string info = AddinUtilities.GetSystemInfo();

            Assert.StartsWith("BrivaRel environment details", info);
            Assert.Contains("Installed BrivaRel version: " + AddinUtilities.GetSSAddInVersion(), info);
            Assert.Contains("Running on: Excel ", info);
            Assert.Contains("Referenced assemblies:", info);
            Assert.Contains("Assembly name: mscorlib.dll", info);

            var dlg = new dlgShowInfo(info);
            dlg.Show();
            Assert.Equal(info, dlg.Controls.OfType<System.Windows.Forms.TableLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.TextBox>().Single().Text);
            dlg.Close();
        }

        // Version numbers (major.minor.build.revision) compare part by part as numbers.
        [Fact]
        public void VersionNumbersCompareByParts()
        {
            Assert.True(CompareVersionNumbers.IsDocumentVersionBefore("1.9.0.0", "1.10.0.0"));
            Assert.False(CompareVersionNumbers.IsDocumentVersionBefore("1.10.0.0", "1.9.0.0"));
            Assert.True(CompareVersionNumbers.IsDocumentVersionBefore("2.0.3.0", "2.0.3.1"));
            Assert.False(CompareVersionNumbers.IsDocumentVersionBefore("2.0.3.1", "2.0.3.1"));
            Assert.False(CompareVersionNumbers.IsDocumentVersionBefore("3.0.0.0", "2.9.9.9"));
        }

        // A version with fewer than three parts compares with the missing parts as 0.
        [Fact]
        public void ShortVersionNumbersCompareWithoutFailing()
        {
            Assert.True(CompareVersionNumbers.IsDocumentVersionBefore("7.0", "7.0.4"));
            Assert.False(CompareVersionNumbers.IsDocumentVersionBefore("8", "7.0.4"));
        }
    }
}
