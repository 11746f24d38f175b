/*
 * Shows a sign-in dialog that collects a SQL Server name and an authentication choice (Windows,
 * SQL Server login or Azure AD), tests the connection on a BackgroundWorker and, when the test
 * came from OK, stores the result in the persisted application settings. Load fills the server
 * combo from persisted servers plus local instances found in the registry, and restores
 * credentials from the existing connection; two flags keep the change handlers quiet during that
 * setup. OK and Test connection both go through TestConnection, which copies the controls into
 * objUpdatedDBConnection and strSQLPasswordNotSavedInDocument before the worker opens a
 * connection. The completed handler then reports the result, or, after OK, picks an Azure database
 * if needed and calls CloseAfterOK. The two public properties hold the values the dialog settles
 * on when it returns OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;

using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using Microsoft.Win32;
using Microsoft.Office.Tools.Ribbon;

namespace BrivaRel
{
    public class dlgDatabaseConnection : Form
    {

        #region ********** properties **********

        /// <summary>
        /// Connection the dialog edits. It is built in dlgDatabaseConnectionInit from the received
        /// one and filled from the controls by GetValuesFromGUIControls. Its advanced options are
        /// written directly by the combo handlers and by the Advanced settings dialog.
        /// </summary>
        public SSDBConnection objUpdatedDBConnection { get; set; }
        /// <summary>
        /// Holds the password when it is not kept in the connection object.
        /// GetValuesFromGUIControls puts the typed password here and blanks SQLPassword when Save
        /// password in document is unchecked, and clears this when it is checked. It is passed next
        /// to the connection to GetConnectionString and the metadata calls.
        /// </summary>
        public string strSQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// Received connection; only read, in Load, to prefill the controls.
        /// </summary>
        private SSDBConnection _objExistingDBConnection { get; set; }
        /// <summary>
        /// Replaced by a fresh worker on each TestConnection. The one built in
        /// dlgDatabaseConnectionInit is only touched if Cancel is pressed before any test.
        /// </summary>
        private BackgroundWorker _bwTestConnection { get; set; }
        /// <summary>
        /// Written on the worker thread in DoWork and read by the completed handler; every
        /// TextChanged handler clears it.
        /// </summary>
        private bool _bConnectionSucceeded { get; set; }
        /// <summary>
        /// true when the test came from OK, so a success closes the dialog; false for Test
        /// connection, where a success only shows a message.
        /// </summary>
        private bool _bCloseDialogAfterConnectionTest { get; set; }
        /// <summary>
        /// Constructor flags: this one makes Shown prompt for the password and focus its box; the
        /// next one, when false, hides Save password in document in Load.
        /// </summary>
        private bool _bShowMsgBoxToInputPwd { get; set; }
        private bool _bShowCheckBoxToSavePasswordInDocument { get; set; }
        /// <summary>
        /// While true, cbSQLServer_SelectedIndexChanged returns at once and cbSQLServer_TextChanged
        /// leaves the advanced options alone, so Load can set the combo without pulling saved
        /// credentials or resetting options.
        /// </summary>
        private bool _bServerNameChangedFromCode { get; set; }
        /// <summary>
        /// While true, rbAzureADAuthentication_CheckedChanged returns at once; raised during Load
        /// and around the license rollback in that handler.
        /// </summary>
        private bool _AzureADChangedFromCode { get; set; }
        /// <summary>
        /// Failure text captured in DoWork and shown by the completed handler.
        /// </summary>
        private string _connectionFailedMsg { get; set; }
        private SSApplicationMode _objApplicationMode { get; set; }
        private SSDocumentMode _objDocumentMode { get; set; }
        /// <summary>
        /// false skips the part of CloseAfterOK that rewrites the used-servers list and
        /// DefaultDBConnection; the six-argument constructor sets it to true.
        /// </summary>
        private bool _updateDefaultDbConnection { get; set; }

        /// <summary>
        /// Intro window, null unless Shown opened it; it is repositioned when this form moves and
        /// closed when this form closes.
        /// </summary>
        private dlgIntro02Connect _objdlgDBConnIntro { get; set; }
        #endregion ********** properties **********

        #region ********** Constructor **********

        /// <summary>
        /// Same as the seven-argument constructor with updateDefaultDbConnection set to true.
        /// </summary>
        public dlgDatabaseConnection(SSDBConnection objExistingDBConnection, string paramSQLPasswordNotSavedInDocument, SSApplicationMode objApplicationMode, SSDocumentMode objDocumentMode, bool ShowMsgBoxToInputPwd, bool ShowCheckBoxToSavePasswordInDocument)
        {
            this._updateDefaultDbConnection =  true;
            this.dlgDatabaseConnectionInit(objExistingDBConnection, paramSQLPasswordNotSavedInDocument, objApplicationMode, objDocumentMode, ShowMsgBoxToInputPwd, ShowCheckBoxToSavePasswordInDocument);
        }
        public dlgDatabaseConnection(SSDBConnection objExistingDBConnection, string paramSQLPasswordNotSavedInDocument, SSApplicationMode objApplicationMode, SSDocumentMode objDocumentMode, bool ShowMsgBoxToInputPwd, bool ShowCheckBoxToSavePasswordInDocument, bool updateDefaultDbConnection)
        {
            this._updateDefaultDbConnection = updateDefaultDbConnection;
            this.dlgDatabaseConnectionInit(objExistingDBConnection, paramSQLPasswordNotSavedInDocument, objApplicationMode, objDocumentMode, ShowMsgBoxToInputPwd, ShowCheckBoxToSavePasswordInDocument);
        }

        /// <summary>
        /// Shared setup for both constructors. All state is set before InitializeComponent builds
        /// the controls; Load reads these fields later to fill them.
        /// </summary>
        public void dlgDatabaseConnectionInit(SSDBConnection objExistingDBConnection, string paramSQLPasswordNotSavedInDocument, SSApplicationMode objApplicationMode, SSDocumentMode objDocumentMode, bool ShowMsgBoxToInputPwd, bool ShowCheckBoxToSavePasswordInDocument)
        {
            this._objExistingDBConnection = objExistingDBConnection; //as this doesn't get changed by diaog box UI
            this._bShowMsgBoxToInputPwd = ShowMsgBoxToInputPwd;
            this._bShowCheckBoxToSavePasswordInDocument = ShowCheckBoxToSavePasswordInDocument;
            this.objUpdatedDBConnection = new SSDBConnection(objExistingDBConnection); //--to avoid any update in the received object until it is accepted and updated by user
            this.strSQLPasswordNotSavedInDocument = paramSQLPasswordNotSavedInDocument;
            this._objApplicationMode = objApplicationMode;
            this._objDocumentMode = objDocumentMode;
            this._bwTestConnection = new BackgroundWorker();
            this._objdlgDBConnIntro = null;

            InitializeComponent();
        }

        #endregion ********** Constructor **********

        #region ********** events handlers **********

        /// <summary>
        /// Fills the dialog from persisted settings and the existing connection. Both suppress
        /// flags are raised first and lowered at the end of the try, so the combo and radio changes
        /// made here don't trigger the credential lookup, the option reset or the license check.
        /// </summary>
        private void dlgDatabaseConnection_Load(object sender, EventArgs e)
        {
            try
            {

                this._bServerNameChangedFromCode = true; //to prevent any event handling
                this._AzureADChangedFromCode = true; //to ignore event handling when updated from code

                // In AppStudio mode the server can't be changed, and the advanced settings link
                // and save-in-document box are hidden.
                if (this._objApplicationMode == SSApplicationMode.SSApplicationModeAppStudio)
                {
                    this.lnkAdvancedSettings.Visible = false;
                    this.cbSQLServer.Enabled = false;
                    this.chkSavePassword.Visible = false;
                }

                if (this._bShowCheckBoxToSavePasswordInDocument == false) this.chkSavePassword.Visible = false;

                //------------fill combo
                //populate from stored credentials
                List<string> lstFromSettings = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.GetUsedDistinctServersNames();
                List<string> lstManualLocal = this.GetLocalServers();

                // Persisted servers come first in their stored order; local instances are appended
                // only when not already present. List Contains compares case-sensitively, so 'PC1'
                // and 'pc1' would both appear.
                this.cbSQLServer.Items.AddRange(lstFromSettings.ToArray());
                foreach (string insName in lstManualLocal)
                {
                    if (!lstFromSettings.Contains(insName))
                    {
                        int i = this.cbSQLServer.Items.Add(insName);
                    }
                }

                //Load saved credentials
                if (this._objExistingDBConnection.SQLServerName.Length > 0) this.cbSQLServer.Text = this._objExistingDBConnection.SQLServerName;
                else if (this.cbSQLServer.Items.Count > 0) this.cbSQLServer.SelectedIndex = 0;
                else this.cbSQLServer.Text = ".";

                //show error message as tooltip
                SSToolTip ttError = new SSToolTip();
                // The tooltip lists accepted server name forms and appears after 100 ms.
                ttError.InitialDelay = 100;
                ttError.SetToolTip(this.cbSQLServer
                    , "examples: " + Environment.NewLine
                    + "." + Environment.NewLine
                    + @".\SQLEXPRESS ('SQLEXPRESS' is instance name)" + Environment.NewLine
                    + "ServerName\\InstanceName"
                );
                // Just above, the server text became the existing name if any, else the first
                // combo item, else '.'; selecting index 0 runs SelectedIndexChanged, but the
                // raised flag makes it return, so no saved credentials are loaded for it. Azure AD
                // has its own flag and is checked before AuthenticationType, because an Azure
                // connection also carries AuthenticationType SQLServer; the SQL Server branch
                // below therefore runs for Azure connections too.
                if (this._objExistingDBConnection.AuthenticationTypeIsAzureAD)
                {
                    this.rbWindowsAuthentication.Checked = false;
                    this.rbSQLServerAuthentication.Checked = false;
                    this.rbAzureADAuthentication.Checked = true;
                }
                else
                {
                    this.rbWindowsAuthentication.Checked = (this._objExistingDBConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.Windows);
                    this.rbSQLServerAuthentication.Checked = (this._objExistingDBConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer);
                    this.rbAzureADAuthentication.Checked = false;
                }

                if (this._objExistingDBConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer)
                {
                    bool bPwdExists = false;
                    this.txtUserName.Text = this._objExistingDBConnection.SQLUserName;
                    // A password stored in the connection is used as is; otherwise a password
                    // remembered on this machine for this server and user is looked up.
                    if (this._objExistingDBConnection.SQLSavePassword)
                    {
                        //find from hte saved credentials
                        this.txtPassword.Text = this._objExistingDBConnection.SQLPassword;
                    }
                    else
                    {
                        string strSavedPassword = "";

                        // Looks up with the combo text, which is the server name set above, and
                        // the user name just filled.
                        bPwdExists = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(this.cbSQLServer.Text, this.txtUserName.Text, ref strSavedPassword);
                        if (bPwdExists == true)
                        {
                            this.strSQLPasswordNotSavedInDocument = strSavedPassword;
                            this.txtPassword.Text = this.strSQLPasswordNotSavedInDocument;
                        }
                    }
                    // Remember on this computer is ticked only when a machine password was found,
                    // so it starts unticked when the password comes from the connection.
                    this.chkSavePassword.Checked = this._objExistingDBConnection.SQLSavePassword;
                    this.chkRemeberPasswordForLocalUser.Checked = bPwdExists;
                }

                this._bServerNameChangedFromCode = false; //to prevent any event handling
                this._AzureADChangedFromCode = false;

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error while processing Sign-in dialog box");
            }

        }

        /// <summary>
        /// Runs once the form is visible. The intro is shown only while IntroDBConnectionShown is
        /// false, and that flag is saved to the settings file at once, so the intro appears once
        /// across sessions.
        /// </summary>
        private void dlgDatabaseConnection_Shown(object sender, EventArgs e)
        {
            try
            {
                if (Globals.SSAddIn.objPersistedApplicationSettings.IntroDBConnectionShown == false)
                {
                    //preposition
                    this._objdlgDBConnIntro = new dlgIntro02Connect();
                    // Show(this) opens the intro as a non-modal window owned by this dialog, so
                    // this dialog stays usable.
                    this._objdlgDBConnIntro.Show(this); //if this is not shown yet
                    Globals.SSAddIn.objPersistedApplicationSettings.IntroDBConnectionShown = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                }

                // When the caller asked for a password, the message box comes first and focus then
                // moves to the password box.
                if (_bShowMsgBoxToInputPwd == true)
                {
                    MessageBox.Show(this, "This document needs SQL Server password for last savded connection. Please enter password below");
                    this.txtPassword.Select();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error while launching the Sign in window.");
            }
        }


        /// <summary>
        /// Prefills from the first persisted entry whose server name equals the chosen text
        /// exactly. A match sets user, authentication and the advanced options from that entry and
        /// clears the typed password, and for SQL Server auth reloads a machine-saved password. No
        /// match resets the advanced options to the values of a new SSDBConnection and falls back
        /// to Windows auth with empty credentials.
        /// </summary>
        private void cbSQLServer_SelectedIndexChanged(object sender, EventArgs e)
        {

            try
            {
                if (this._bServerNameChangedFromCode == true) return;

                // Find returns the first match; CloseAfterOK inserts at index 0, so this is the
                // most recently saved entry for the server, whatever its user.
                SSUsedServers objFoundObject = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(x => x.SQLServerName == this.cbSQLServer.Text);

                if (objFoundObject != null)
                {
                    this.txtUserName.Text = objFoundObject.SQLUserName;
                    // Ticked for any match; only the SQL Server branch below can untick it.
                    this.chkRemeberPasswordForLocalUser.Checked = true;
                    this.chkSavePassword.Checked = false;
                    this.txtPassword.Text = "";

                    if (objFoundObject.AuthenticationTypeIsAzureAD)
                    {
                        this.rbWindowsAuthentication.Checked = false;
                        this.rbSQLServerAuthentication.Checked = false;
                        this.rbAzureADAuthentication.Checked = true;
                    }
                    else if (objFoundObject.AuthenticationType == SSDBConnection.AuthenticationTypes.Windows)
                    {
                        this.rbWindowsAuthentication.Checked = true;
                        this.rbSQLServerAuthentication.Checked = false;
                        this.rbAzureADAuthentication.Checked = false;
                    }
                    else if (objFoundObject.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer)
                    {
                        this.rbWindowsAuthentication.Checked = false;
                        this.rbSQLServerAuthentication.Checked = true;
                        this.rbAzureADAuthentication.Checked = false;

                        //scenrio : user who created the document, and saved password on machine
                        string strSavedPassword = "";
                        bool bPwdExists = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(this.cbSQLServer.Text, this.txtUserName.Text, ref strSavedPassword);
                        if (bPwdExists == true)
                        {
                            this.chkRemeberPasswordForLocalUser.Checked = true;
                            this.strSQLPasswordNotSavedInDocument = strSavedPassword;
                            this.txtPassword.Text = this.strSQLPasswordNotSavedInDocument;
                        }
                        else this.chkRemeberPasswordForLocalUser.Checked = false;

                    }

                    //advanced options
                    this.objUpdatedDBConnection.iConnectionTimeout = objFoundObject.iConnectionTimeout;
                    // Advanced options come from the matched entry; its DefaultDatabaseForAzure
                    // becomes DefaultDatabase.
                    this.objUpdatedDBConnection.iExecutionTimeout = objFoundObject.iExecutionTimeout;
                    this.objUpdatedDBConnection.EncryptConnection = objFoundObject.EncryptConnection;
                    this.objUpdatedDBConnection.TrustServerCertificate = objFoundObject.TrustServerCertificate;
                    this.objUpdatedDBConnection.DefaultDatabase = objFoundObject.DefaultDatabaseForAzure;
                }
                else
                {
                    // A fresh SSDBConnection supplies the default values for the five advanced
                    // options.
                    SSDBConnection objTempDbConnection = new SSDBConnection();
                    this.objUpdatedDBConnection.iConnectionTimeout = objTempDbConnection.iConnectionTimeout;
                    this.objUpdatedDBConnection.iExecutionTimeout = objTempDbConnection.iExecutionTimeout;
                    this.objUpdatedDBConnection.EncryptConnection = objTempDbConnection.EncryptConnection;
                    this.objUpdatedDBConnection.TrustServerCertificate = objTempDbConnection.TrustServerCertificate;
                    this.objUpdatedDBConnection.DefaultDatabase = objTempDbConnection.DefaultDatabase;

                    // Checking Windows unchecks the other radio buttons in the same container. The
                    // remembered password held in strSQLPasswordNotSavedInDocument is cleared
                    // together with the fields.
                    this.rbWindowsAuthentication.Checked = true;
                    this.txtUserName.Text = "";
                    this.strSQLPasswordNotSavedInDocument = "";
                    this.txtPassword.Text = "";
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error while processing Sign-in dialog box");
            }

        }

        /// <summary>
        /// Any edit of the server text invalidates an earlier success. Edits not made from code
        /// also put the advanced options back to defaults, the same reset as the no-match branch of
        /// SelectedIndexChanged.
        /// </summary>
        private void cbSQLServer_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _bConnectionSucceeded = false;

                if (this._bServerNameChangedFromCode == false)
                {
                    //reset Advanced options that might got changed may SelectedIndexChanged event
                    SSDBConnection objTempDbConnection = new SSDBConnection();
                    this.objUpdatedDBConnection.iConnectionTimeout = objTempDbConnection.iConnectionTimeout;
                    this.objUpdatedDBConnection.iExecutionTimeout = objTempDbConnection.iExecutionTimeout;
                    this.objUpdatedDBConnection.EncryptConnection = objTempDbConnection.EncryptConnection;
                    this.objUpdatedDBConnection.TrustServerCertificate = objTempDbConnection.TrustServerCertificate;
                    this.objUpdatedDBConnection.DefaultDatabase = objTempDbConnection.DefaultDatabase;
                }
                
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("SQL Server instance name is not valid.");
            }
        }

        /// <summary>
        /// Changing the user name invalidates an earlier successful test, so it has to be tested
        /// again.
        /// </summary>
        private void txtUserName_TextChanged(object sender, EventArgs e)
        {

            try
            {
                _bConnectionSucceeded = false;
            }

            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Username is not correct.");
            }
        }

        /// <summary>
        /// Same rule as the user name: a new password needs a new test.
        /// </summary>
        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _bConnectionSucceeded = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Please enter correct password for the user.");
            }
        }


        /// <summary>
        /// Starts the test with close-on-success set; the dialog closes later in the completed
        /// handler, not here. The progress dialog notice runs as soon as TestConnection returns,
        /// which is when the worker has been started.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this._bCloseDialogAfterConnectionTest = true;
                this.TestConnection();

                //inform the Alert dialog box
                if (Globals.SSAddIn.objdlgIntroProgressExpanded != null)
                {
                    if (Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed == false)
                    {
                        Globals.SSAddIn.objdlgIntroProgressExpanded.DatabaseConnected();
                    }
                }
            }

            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Server error occured while trying to connect to the server. Please review 'Authentication' section on dialog box.");
            }
        }

        /// <summary>
        /// Detaches both handlers from the current worker before disposing it, so a test still
        /// running won't reach the completed handler and close or message the form after Cancel.
        /// DialogResult is set before Close so the caller sees Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this._bwTestConnection.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwTestConnection_RunWorkerCompleted);
                this._bwTestConnection.DoWork -= new DoWorkEventHandler(bwTestConnection_DoWork);
                this._bwTestConnection.Dispose();
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }
        }

        /// <summary>
        /// Hands the current advanced values to the sub-dialog and copies all five back only on OK;
        /// any other result leaves them as they were. The sub-dialog is disposed here because a
        /// form shown with ShowDialog is not disposed on close.
        /// </summary>
        private void lnkAdvancedSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                dlgDatabaseConnectionAdvanced objdlgAdv = new dlgDatabaseConnectionAdvanced(objUpdatedDBConnection.EncryptConnection, objUpdatedDBConnection.TrustServerCertificate, objUpdatedDBConnection.iConnectionTimeout, objUpdatedDBConnection.iExecutionTimeout, objUpdatedDBConnection.DefaultDatabase);
                objdlgAdv.ShowDialog(this);

                if (objdlgAdv.DialogResult == DialogResult.OK)
                {
                    this.objUpdatedDBConnection.EncryptConnection = objdlgAdv.bEncryptConnection;
                    this.objUpdatedDBConnection.TrustServerCertificate = objdlgAdv.bTrustServerCertificate;
                    this.objUpdatedDBConnection.iConnectionTimeout = objdlgAdv.iConnectionTimeout;
                    this.objUpdatedDBConnection.iExecutionTimeout = objdlgAdv.iExecutionTimeout;
                    this.objUpdatedDBConnection.DefaultDatabase = objdlgAdv.strDefaultDatabase;
                }
                objdlgAdv.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occurred in Advanced settings dialog box.");
            }
        }

        /// <summary>
        /// Disables the login fields and both password checkboxes; their values stay, and
        /// GetValuesFromGUIControls ignores them for Windows auth. It runs whenever Checked changes
        /// either way and does not read it.
        /// </summary>
        private void rbWindowsAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                //update the "Username and password if needed"
                this.lblUserName.Enabled = false;
                this.txtUserName.Enabled = false;
                this.lblPassword.Enabled = false;
                this.txtPassword.Enabled = false;
                this.chkSavePassword.Enabled = false;
                this.chkRemeberPasswordForLocalUser.Enabled = false;

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occurred while updating dialog box.");
            }
        }

        /// <summary>
        /// Enables the login fields; like the Windows handler it runs on both checking and
        /// unchecking without reading Checked.
        /// </summary>
        private void rbSQLServerAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.lblUserName.Enabled = true;
                this.txtUserName.Enabled = true;
                this.lblPassword.Enabled = true;
                this.txtPassword.Enabled = true;
                this.chkSavePassword.Enabled = true;
                this.chkRemeberPasswordForLocalUser.Enabled = true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occurred while updating dialog box.");
            }
        }

        /// <summary>
        /// Enables the login fields for Azure AD, then checks the license plan for
        /// FeatureNames.SQL_AUTH_UID_PWD. Without that feature the choice is rolled back to SQL
        /// Server authentication after the unsupported-feature dialog.
        /// </summary>
        private void rbAzureADAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (this._AzureADChangedFromCode == true) return;

                this.lblUserName.Enabled = true;
                this.txtUserName.Enabled = true;
                this.lblPassword.Enabled = true;
                this.txtPassword.Enabled = true;
                this.chkSavePassword.Enabled = true;
                this.chkRemeberPasswordForLocalUser.Enabled = true;


                //license
                if (Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.SQL_AUTH_UID_PWD) == false)
                {
                    // The flag is raised while Azure is unchecked so that change doesn't re-enter
                    // this check, and lowered before SQL Server is checked so
                    // rbSQLServerAuthentication_CheckedChanged runs normally.
                    _AzureADChangedFromCode = true;
                    LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.SQL_AUTH_UID_PWD);
                    this.rbAzureADAuthentication.Checked = false;
                    _AzureADChangedFromCode = false;
                    this.rbSQLServerAuthentication.Checked = true; 
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occurred while updating dialog box.");
            }
        }

        /// <summary>
        /// Tests without closing; a success only shows a message.
        /// </summary>
        private void lnkTestConnection_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                this._bCloseDialogAfterConnectionTest = false;
                this.TestConnection();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }
        }

        /// <summary>
        /// Lets the intro window place itself again through RePositionDialog whenever this form
        /// moves, as long as it is still open.
        /// </summary>
        private void dlgDatabaseConnection_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (this._objdlgDBConnIntro != null)
                {
                    if (this._objdlgDBConnIntro.IsDisposed == false)
                    {
                        this._objdlgDBConnIntro.RePositionDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }
        }
        /// <summary>
        /// Closes the intro window together with this form, whether the form closes by OK, Cancel
        /// or its close box.
        /// </summary>
        private void dlgDatabaseConnection_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this._objdlgDBConnIntro != null)
                {
                    if (this._objdlgDBConnIntro.IsDisposed == false)
                    {
                        this._objdlgDBConnIntro.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }
        }

        #endregion ********** events handlers **********

        /// <summary>
        /// Called from the completed handler after a successful test from OK. It persists the
        /// connection in AppStudio mode, or in Excel mode with Remember on this computer ticked,
        /// when _updateDefaultDbConnection allows it; then it saves the machine password if ticked
        /// and closes with OK.
        /// </summary>
        private void CloseAfterOK()
        {
            try
            {
                // Store the default database connection for the workbook
                // in the LastUsedSQLServerInstances list and save it.
                // This way the default database connection is used
                // whenever a new file is created independently whether
                // a database connection exists or not at the time the 
                // new document is created.
                if (this._objApplicationMode == SSApplicationMode.SSApplicationModeAppStudio
                    || (this._objApplicationMode == SSApplicationMode.SSApplicationModeExcel
                    && this.chkRemeberPasswordForLocalUser.Checked))
                {

                    // Any entry for the same server and user is removed before the new one goes in
                    // at index 0, so the list keeps one entry per pair with the latest first.
                    // Example: [('.', 'sa'), ('PC1', '')] after saving ('PC1', '') becomes
                    // [('PC1', ''), ('.', 'sa')].
                    if (this._updateDefaultDbConnection == true)
                    {
                        // We want to update the last used SQL Server
                        // instances, so that the information about the 
                        // default database is saved beyound the
                        // lifetime of the Excel application.
                        Globals.SSAddIn.objPersistedApplicationSettings
                            .LastUsedSQLServerInstances.RemoveAll(x =>
                                x.SQLServerName == this.objUpdatedDBConnection.SQLServerName
                                && x.SQLUserName == this.objUpdatedDBConnection.SQLUserName
                            );

                        // No password is set on this entry; SavePasswordOnMachine only records
                        // whether one is kept on this machine.
                        SSUsedServers objSS1 = new SSUsedServers
                        {
                            AuthenticationType = this.objUpdatedDBConnection.AuthenticationType,
                            AuthenticationTypeIsAzureAD = this.objUpdatedDBConnection.AuthenticationTypeIsAzureAD,
                            SQLServerName = this.objUpdatedDBConnection.SQLServerName,
                            SQLUserName = this.objUpdatedDBConnection.SQLUserName,
                            SavePasswordOnMachine = this.chkRemeberPasswordForLocalUser.Checked,
                            iConnectionTimeout = this.objUpdatedDBConnection.iConnectionTimeout,
                            iExecutionTimeout = this.objUpdatedDBConnection.iExecutionTimeout,
                            EncryptConnection = this.objUpdatedDBConnection.EncryptConnection,
                            TrustServerCertificate = this.objUpdatedDBConnection.TrustServerCertificate,
                            DefaultDatabaseForAzure = this.objUpdatedDBConnection.DefaultDatabase
                        };
                        Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Insert(0, objSS1);

                        //save to setting file
                        Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection = new SSDBConnection(this.objUpdatedDBConnection);
                        // DefaultDBConnection is set from a new SSDBConnection built from
                        // objUpdatedDBConnection, and the settings file is written once for both
                        // changes.
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                }


                // Uses the control texts rather than objUpdatedDBConnection, so the typed password
                // is saved even when it went to strSQLPasswordNotSavedInDocument. This step sits
                // outside the mode and _updateDefaultDbConnection checks.
                if (this.chkRemeberPasswordForLocalUser.Checked)
                {
                    Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances
                        .SavedPasswordOnLocalMachine(this.cbSQLServer.Text, this.txtUserName.Text, this.txtPassword.Text);
                }

                // DialogResult is set before Close so the caller sees OK.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR occurred while updating Server Connection values.");
            }

        }

        /// <summary>
        /// The controls are copied into objUpdatedDBConnection before the worker starts, since
        /// DoWork builds its connection string from that object and
        /// strSQLPasswordNotSavedInDocument. Each test gets a new BackgroundWorker, and both of its
        /// handlers detach themselves when they run.
        /// </summary>
        private void TestConnection()
        {
            //this functions creates a new thread to test connection and
            // update the Ui with result in the BackgroundWorker RunWorkerCompleted event


            try
            {
                // OK is disabled and the test link hidden until HideTestingConnectionControls runs
                // or the dialog closes, so these controls can't start a second test while one
                // runs.
                ShowTestingConnectionControls();
                GetValuesFromGUIControls();
                UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep60_DBConnectionTested);

                this._bwTestConnection = new BackgroundWorker();
                this._bwTestConnection.DoWork += new DoWorkEventHandler(bwTestConnection_DoWork);
                this._bwTestConnection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwTestConnection_RunWorkerCompleted);
                this._bwTestConnection.RunWorkerAsync();
                // Tracking reads the server name that GetValuesFromGUIControls has just set.
                UsageTracking.TrackAction("Connect to DB", "Connect clicked with " + this.objUpdatedDBConnection.SQLServerName);
            }

            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }

        }

        /// <summary>
        /// Writes the server name and the credentials of the checked authentication option into
        /// objUpdatedDBConnection. If no radio button is checked, only the server name changes.
        /// </summary>
        private void GetValuesFromGUIControls()
        {
            try
            {
                this.objUpdatedDBConnection.SQLServerName = this.cbSQLServer.Text;

                if (this.rbWindowsAuthentication.Checked)
                {
                    this.objUpdatedDBConnection.AuthenticationType = SSDBConnection.AuthenticationTypes.Windows;
                    this.objUpdatedDBConnection.AuthenticationTypeIsAzureAD = false; // switching back to windows or sql 
                    this.objUpdatedDBConnection.SQLUserName = "";
                    this.objUpdatedDBConnection.SQLPassword = "";
                    this.objUpdatedDBConnection.SQLSavePassword = false;
                }
                else if (this.rbSQLServerAuthentication.Checked)
                {
                    this.objUpdatedDBConnection.AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer;
                    this.objUpdatedDBConnection.AuthenticationTypeIsAzureAD = false; // switching back to windows or sql 
                    this.objUpdatedDBConnection.SQLUserName = this.txtUserName.Text;
                    this.objUpdatedDBConnection.SQLSavePassword = this.chkSavePassword.Checked;
                    // The password goes to one place: into the connection object when it may be
                    // saved in the document, otherwise into strSQLPasswordNotSavedInDocument, and
                    // the other is emptied.
                    if (this.chkSavePassword.Checked)
                    {
                        this.objUpdatedDBConnection.SQLPassword = this.txtPassword.Text;
                        this.strSQLPasswordNotSavedInDocument = "";
                    }
                    else
                    {
                        this.strSQLPasswordNotSavedInDocument = this.txtPassword.Text;
                        this.objUpdatedDBConnection.SQLPassword = "";
                    }
                }
                else if (this.rbAzureADAuthentication.Checked)
                {
                    // Azure AD is stored as AuthenticationType SQLServer with
                    // AuthenticationTypeIsAzureAD set, so readers check the flag first, as Load
                    // and SelectedIndexChanged do. Typed user name and password are not copied,
                    // and encryption is forced on over any Advanced setting.
                    this.objUpdatedDBConnection.AuthenticationTypeIsAzureAD = true;

                    this.objUpdatedDBConnection.AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer;
                    this.objUpdatedDBConnection.SQLUserName = "";
                    this.objUpdatedDBConnection.SQLPassword = "";
                    this.objUpdatedDBConnection.SQLSavePassword = false;

                    this.objUpdatedDBConnection.EncryptConnection = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occurred while testing connection.");
            }

        }

        /// <summary>
        /// Runs on a worker thread. It opens a connection, reads the server edition through
        /// Database.Metadata inside the using block, and records success or the failure text in
        /// fields for the completed handler; it touches no controls.
        /// </summary>
        private void bwTestConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this._bwTestConnection.DoWork -= new DoWorkEventHandler(bwTestConnection_DoWork);

                // The separate password is passed because SQLPassword in the connection is empty
                // when the password is not saved in the document.
                string strSqlConn = this.objUpdatedDBConnection.GetConnectionString(this.strSQLPasswordNotSavedInDocument);

                // Only SqlException counts as a failed connection, and its first error message is
                // what the user sees. Any other exception goes to the outer catch, which logs it,
                // marks the test as failed and keeps its message in _connectionFailedMsg.
                try
                {
                    using (SqlConnection conn = new SqlConnection(strSqlConn))
                    {
                        conn.Open();
                        // The completed handler compares ServerEdition with SQL_Azure to decide
                        // whether a database must be chosen.
                        this.objUpdatedDBConnection.ServerEdition = Database.Metadata.GetServerEdition(this.objUpdatedDBConnection, this.strSQLPasswordNotSavedInDocument);
                    }
                    this._bConnectionSucceeded = true;
                }
                catch (SqlException sqlEx)
                {
                    this._bConnectionSucceeded = false;
                    this._connectionFailedMsg = sqlEx.Errors[0].Message;
                }
            }
            catch (Exception ex)
            {
                this._bConnectionSucceeded = false;
                this._connectionFailedMsg = ex.Message;
                LogHandler.LogInfoLevelHigh("Cancelled by user.", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets back onto the UI thread: when called from another thread it re-posts itself with
        /// BeginInvoke. The handler is detached first, so the detach in the re-posted call does
        /// nothing. On success from Test connection it shows a message; on success from OK it may
        /// choose an Azure database and then calls CloseAfterOK; on failure it restores the
        /// controls and shows _connectionFailedMsg.
        /// </summary>
        private void bwTestConnection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //this is called from Usercontrol so has to invoke

            try
            {
                this._bwTestConnection.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwTestConnection_RunWorkerCompleted);

                if (this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)delegate { this.bwTestConnection_RunWorkerCompleted(sender, e); });
                }
                else
                {

                    if (this._bConnectionSucceeded == true)
                    {
                        //inform dll
                        UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep70_DBConnectionSucceeded);

                        if (this._bCloseDialogAfterConnectionTest)
                        {
                            //If SQL Azure DB, and it is a worksheet, then have user select the database.
                            if (this.objUpdatedDBConnection.ServerEdition == SQLServerEditions.SQL_Azure && this._objDocumentMode == SSDocumentMode.SSDocumentModeWorksheet)
                            {
                                SSDBConnection sSDBConnection = new SSDBConnection(objUpdatedDBConnection);
                                sSDBConnection.DefaultDatabase = "";

                                string strMsg = "";
                                List<string> lstDatabases = Database.Metadata.GetDatabases(ref strMsg, sSDBConnection, this.strSQLPasswordNotSavedInDocument, false);
                                // A non-empty strMsg means listing failed. With a DefaultDatabase
                                // already set the code falls through and closes with it; with
                                // none, the user is warned and the dialog stays open.
                                if (strMsg.Length > 0)
                                {
                                    if (this.objUpdatedDBConnection.DefaultDatabase.Length == 0)
                                    {
                                        AddinUtilities.ShowWarningMsg("Either explicitly specify DefaultDatabase or leave DefaultDatabase blank and grant VIEW ANY DEFINITION on this server in the master database. " + Environment.NewLine + Environment.NewLine + "Otherwise BrivaRel does not know where to create the database objects.");
                                        this.HideTestingConnectionControls();
                                        return;
                                    }
                                }
                                else if (lstDatabases.Count == 0)
                                {
                                    // No databases found closes the whole dialog as Cancel rather
                                    // than returning to editing.
                                    AddinUtilities.ShowWarningMsg("No database which you are authorized to connect to was found. Please check SQL Azure Firewall and Active Directory Settings.");
                                    this.DialogResult = DialogResult.Cancel;
                                    this.Close();
                                    return;
                                }
                                else if (lstDatabases.Count == 1)
                                {
                                    // Exactly one database is taken without asking; example: a
                                    // list of ['Sales'] sets DefaultDatabase to 'Sales'.
                                    this.objUpdatedDBConnection.DefaultDatabase = lstDatabases[0];
                                }
                                else
                                {
                                    // Two or more open a picker given the list and the current
                                    // DefaultDatabase. Cancelling it marks the test failed and
                                    // keeps this dialog open for edits.
                                    dlgSelectDBForAzureConnection objDlg = new dlgSelectDBForAzureConnection(lstDatabases, this.objUpdatedDBConnection.DefaultDatabase);
                                    var objDlgResult = objDlg.ShowDialog(this);
                                    if (objDlg.DialogResult == DialogResult.Cancel)
                                    {
                                        this._bConnectionSucceeded = false;
                                        this.HideTestingConnectionControls();
                                        return;
                                    }
                                    else
                                    {
                                        this.objUpdatedDBConnection.DefaultDatabase = objDlg.selectedDatabase;
                                    }
                                }
                            }


                            System.Threading.Thread.Sleep(200);
                            this.CloseAfterOK();
                        }
                        else
                        {
                            this.HideTestingConnectionControls();
                            AddinUtilities.ShowInfoMsg(this, "Connected Successfully");
                        }
                    }
                    else
                    {
                        // The message is the first SqlException error, or the message of any
                        // other exception, captured in DoWork.
                        this.HideTestingConnectionControls();
                        AddinUtilities.ShowWarningMsg(this, "Error while connecting to server:\n\n" + this._connectionFailedMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // TimeoutException gets a message about reachability and Windows privileges; any
                // other exception gets the general message.
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg("Sever is not accesible or windows user does not have privileges. \n\n Sever error occured while trying to connect to the server. Please review 'Signin to server' section on dialog box.");
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("Server error occured while trying to connect to the server. Please review 'Authentication' section on dialog box.");

                }

            }
        }


        /// <summary>
        /// Wait cursor, hidden test link, visible 'Connecting...' label and marquee bar; the label
        /// sits at the same position as the link it replaces.
        /// </summary>
        private void ShowTestingConnectionControls()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                lnkTestConnection.Visible = false;
                lblConnecting.Visible = true;
                btnOk.Enabled = false;
                progressBar.Show();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }
        }

        /// <summary>
        /// Reverses ShowTestingConnectionControls. The completed handler calls it on the failure
        /// path, after a Test connection success, when no default database can be found and when
        /// the picker is cancelled.
        /// </summary>
        private void HideTestingConnectionControls()
        {
            try
            {
                Cursor.Current = Cursors.Default;
                lnkTestConnection.Visible = true;
                lblConnecting.Visible = false;
                btnOk.Enabled = true;
                progressBar.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ERROR");
            }
        }

        /// <summary>
        /// Lists SQL Server instances installed on this machine from the value names under two HKLM
        /// registry keys, using the 64-bit registry view on 64-bit Windows. Any exception is logged
        /// and returns an empty list, so Load still fills the combo from persisted servers.
        /// </summary>
        private List<string> GetLocalServers()
        {
            try
            {
                List<string> lstServers = new List<string>();

                RegistryView eRegistryView;
                if (Environment.Is64BitOperatingSystem) eRegistryView = RegistryView.Registry64;
                else eRegistryView = RegistryView.Registry32;


                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, eRegistryView))
                {
                    RegistryKey instanceKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
                    if (instanceKey != null)
                    {

                        foreach (var instanceName in instanceKey.GetValueNames())
                        {
                            // MSSQLSERVER is the default instance, reached by the machine name
                            // alone; named instances become machine\instance. Example: on machine
                            // PC1 with values MSSQLSERVER and SQLEXPRESS the list gets 'PC1' and
                            // 'PC1\SQLEXPRESS'.
                            if (instanceName == @"MSSQLSERVER")
                            {
                                lstServers.Add(Environment.MachineName);
                            }
                            else
                            {
                                lstServers.Add(Environment.MachineName + @"\" + instanceName);
                            }
                        }
                        instanceKey.Dispose();
                    }


                    // This second key is read the same way, and its names are added after those of
                    // the first key, once per key in which they appear.
                    RegistryKey dmInstanceKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Desktop Engine\Instance Names\ssde", false);
                    if (dmInstanceKey != null)
                    {
                        foreach (var dmInstanceName in dmInstanceKey.GetValueNames())
                        {
                            if (dmInstanceName == @"MSSQLSERVER")
                            {
                                lstServers.Add(Environment.MachineName);
                            }
                            else
                            {
                                lstServers.Add(Environment.MachineName + @"\" + dmInstanceName);
                            }
                        }
                        dmInstanceKey.Dispose();
                    }
                }
                return lstServers;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new List<string>();
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer component container when disposing; the base Form then disposes
        /// the controls it holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Windows authentication starts checked, with the login fields and both
        /// password checkboxes disabled to match, before Load sets the real state. CancelButton
        /// makes Esc click btnCancel, which also carries DialogResult Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbSQLServerAuthentication = new System.Windows.Forms.RadioButton();
            this.rbWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.chkSavePassword = new System.Windows.Forms.CheckBox();
            this.lblSQLServerName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cbSQLServer = new System.Windows.Forms.ComboBox();
            this.lnkTestConnection = new System.Windows.Forms.LinkLabel();
            this.lnkAdvancedSettings = new System.Windows.Forms.LinkLabel();
            this.lblConnecting = new System.Windows.Forms.Label();
            this.chkRemeberPasswordForLocalUser = new System.Windows.Forms.CheckBox();
            this.rbAzureADAuthentication = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Location = new System.Drawing.Point(224, 340);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 28);
            this.btnOk.TabIndex = 10;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(312, 340);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 28);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // rbSQLServerAuthentication
            // 
            this.rbSQLServerAuthentication.AutoSize = true;
            this.rbSQLServerAuthentication.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.rbSQLServerAuthentication.Location = new System.Drawing.Point(20, 110);
            this.rbSQLServerAuthentication.Name = "rbSQLServerAuthentication";
            this.rbSQLServerAuthentication.Size = new System.Drawing.Size(165, 19);
            this.rbSQLServerAuthentication.TabIndex = 2;
            this.rbSQLServerAuthentication.Text = "SQL Server Authentication";
            this.rbSQLServerAuthentication.UseVisualStyleBackColor = true;
            this.rbSQLServerAuthentication.CheckedChanged += new System.EventHandler(this.rbSQLServerAuthentication_CheckedChanged);
            // 
            // rbWindowsAuthentication
            // 
            this.rbWindowsAuthentication.AutoSize = true;
            this.rbWindowsAuthentication.Checked = true;
            this.rbWindowsAuthentication.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.rbWindowsAuthentication.Location = new System.Drawing.Point(20, 85);
            this.rbWindowsAuthentication.Name = "rbWindowsAuthentication";
            this.rbWindowsAuthentication.Size = new System.Drawing.Size(157, 19);
            this.rbWindowsAuthentication.TabIndex = 1;
            this.rbWindowsAuthentication.TabStop = true;
            this.rbWindowsAuthentication.Text = "Windows Authentication";
            this.rbWindowsAuthentication.UseVisualStyleBackColor = true;
            this.rbWindowsAuthentication.CheckedChanged += new System.EventHandler(this.rbWindowsAuthentication_CheckedChanged);
            // 
            // chkSavePassword
            // 
            this.chkSavePassword.AutoSize = true;
            this.chkSavePassword.Enabled = false;
            this.chkSavePassword.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkSavePassword.Location = new System.Drawing.Point(120, 224);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Size = new System.Drawing.Size(180, 19);
            this.chkSavePassword.TabIndex = 6;
            this.chkSavePassword.Text = "Save password in document";
            this.chkSavePassword.UseVisualStyleBackColor = true;
            // 
            // lblSQLServerName
            // 
            this.lblSQLServerName.AutoSize = true;
            this.lblSQLServerName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSQLServerName.Location = new System.Drawing.Point(17, 20);
            this.lblSQLServerName.Name = "lblSQLServerName";
            this.lblSQLServerName.Size = new System.Drawing.Size(74, 15);
            this.lblSQLServerName.TabIndex = 12;
            this.lblSQLServerName.Text = "SQL Server:";
            // 
            // txtUserName
            // 
            this.txtUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUserName.Enabled = false;
            this.txtUserName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtUserName.Location = new System.Drawing.Point(120, 164);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(272, 23);
            this.txtUserName.TabIndex = 4;
            this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Enabled = false;
            this.lblUserName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblUserName.Location = new System.Drawing.Point(37, 167);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(63, 15);
            this.lblUserName.TabIndex = 13;
            this.lblUserName.Text = "User name:";
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.Enabled = false;
            this.txtPassword.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtPassword.Location = new System.Drawing.Point(120, 194);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(272, 23);
            this.txtPassword.TabIndex = 5;
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Enabled = false;
            this.lblPassword.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPassword.Location = new System.Drawing.Point(37, 197);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(60, 15);
            this.lblPassword.TabIndex = 14;
            this.lblPassword.Text = "Password:";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(20, 310);
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Maximum = 100;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(372, 10);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 15;
            this.progressBar.Tag = "";
            this.progressBar.Value = 0;
            this.progressBar.Visible = false;
            // 
            // cbSQLServer
            // 
            this.cbSQLServer.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cbSQLServer.FormattingEnabled = true;
            this.cbSQLServer.Location = new System.Drawing.Point(20, 45);
            this.cbSQLServer.Name = "cbSQLServer";
            this.cbSQLServer.Size = new System.Drawing.Size(372, 23);
            this.cbSQLServer.TabIndex = 0;
            this.cbSQLServer.SelectedIndexChanged += new System.EventHandler(this.cbSQLServer_SelectedIndexChanged);
            this.cbSQLServer.TextChanged += new System.EventHandler(this.cbSQLServer_TextChanged);
            // 
            // lnkTestConnection
            // 
            this.lnkTestConnection.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkTestConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkTestConnection.AutoSize = true;
            this.lnkTestConnection.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkTestConnection.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkTestConnection.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkTestConnection.Location = new System.Drawing.Point(17, 346);
            this.lnkTestConnection.Name = "lnkTestConnection";
            this.lnkTestConnection.Size = new System.Drawing.Size(92, 15);
            this.lnkTestConnection.TabIndex = 9;
            this.lnkTestConnection.TabStop = true;
            this.lnkTestConnection.Text = "Test connection";
            this.lnkTestConnection.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkTestConnection.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTestConnection_LinkClicked);
            // 
            // lnkAdvancedSettings
            // 
            this.lnkAdvancedSettings.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAdvancedSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkAdvancedSettings.AutoSize = true;
            this.lnkAdvancedSettings.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAdvancedSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkAdvancedSettings.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAdvancedSettings.Location = new System.Drawing.Point(17, 280);
            this.lnkAdvancedSettings.Name = "lnkAdvancedSettings";
            this.lnkAdvancedSettings.Size = new System.Drawing.Size(107, 15);
            this.lnkAdvancedSettings.TabIndex = 8;
            this.lnkAdvancedSettings.TabStop = true;
            this.lnkAdvancedSettings.Text = "Advanced settings";
            this.lnkAdvancedSettings.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAdvancedSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAdvancedSettings_LinkClicked);
            // 
            // lblConnecting
            // 
            this.lblConnecting.AutoSize = true;
            this.lblConnecting.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConnecting.ForeColor = System.Drawing.Color.DimGray;
            this.lblConnecting.Location = new System.Drawing.Point(17, 346);
            this.lblConnecting.Name = "lblConnecting";
            this.lblConnecting.Size = new System.Drawing.Size(78, 15);
            this.lblConnecting.TabIndex = 16;
            this.lblConnecting.Text = "Connecting...";
            this.lblConnecting.Visible = false;
            // 
            // chkRemeberPasswordForLocalUser
            // 
            this.chkRemeberPasswordForLocalUser.AutoSize = true;
            this.chkRemeberPasswordForLocalUser.Enabled = false;
            this.chkRemeberPasswordForLocalUser.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkRemeberPasswordForLocalUser.Location = new System.Drawing.Point(120, 249);
            this.chkRemeberPasswordForLocalUser.Name = "chkRemeberPasswordForLocalUser";
            this.chkRemeberPasswordForLocalUser.Size = new System.Drawing.Size(230, 19);
            this.chkRemeberPasswordForLocalUser.TabIndex = 7;
            this.chkRemeberPasswordForLocalUser.Text = "Remember password on this computer";
            this.chkRemeberPasswordForLocalUser.UseVisualStyleBackColor = true;
            // 
            // rbAzureADAuthentication
            // 
            this.rbAzureADAuthentication.AutoSize = true;
            this.rbAzureADAuthentication.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.rbAzureADAuthentication.Location = new System.Drawing.Point(20, 135);
            this.rbAzureADAuthentication.Name = "rbAzureADAuthentication";
            this.rbAzureADAuthentication.Size = new System.Drawing.Size(160, 19);
            this.rbAzureADAuthentication.TabIndex = 3;
            this.rbAzureADAuthentication.Text = "Azure AD Authentication";
            this.rbAzureADAuthentication.UseVisualStyleBackColor = true;
            this.rbAzureADAuthentication.CheckedChanged += new System.EventHandler(this.rbAzureADAuthentication_CheckedChanged);
            // 
            // dlgDatabaseConnection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(410, 385);
            this.Controls.Add(this.rbAzureADAuthentication);
            this.Controls.Add(this.chkRemeberPasswordForLocalUser);
            this.Controls.Add(this.lblConnecting);
            this.Controls.Add(this.lnkAdvancedSettings);
            this.Controls.Add(this.lnkTestConnection);
            this.Controls.Add(this.cbSQLServer);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkSavePassword);
            this.Controls.Add(this.rbSQLServerAuthentication);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.rbWindowsAuthentication);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.lblSQLServerName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDatabaseConnection";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sign in to SQL Server";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.dlgDatabaseConnection_FormClosing);
            this.Load += new System.EventHandler(this.dlgDatabaseConnection_Load);
            this.Shown += new System.EventHandler(this.dlgDatabaseConnection_Shown);
            this.LocationChanged += new System.EventHandler(this.dlgDatabaseConnection_LocationChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RadioButton rbSQLServerAuthentication;
        private System.Windows.Forms.RadioButton rbWindowsAuthentication;
        /// <summary>
        /// The 'Save password in document' box; in GetValuesFromGUIControls it decides whether the
        /// password goes into the connection or into strSQLPasswordNotSavedInDocument.
        /// </summary>
        private System.Windows.Forms.CheckBox chkSavePassword;
        private System.Windows.Forms.Label lblSQLServerName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.ProgressBar progressBar;
        /// <summary>
        /// Its Text is the server name. The combo is editable, so a typed name that is not in the
        /// list is also taken by GetValuesFromGUIControls.
        /// </summary>
        private System.Windows.Forms.ComboBox cbSQLServer;
        private System.Windows.Forms.LinkLabel lnkTestConnection;
        private System.Windows.Forms.LinkLabel lnkAdvancedSettings;
        private System.Windows.Forms.Label lblConnecting;
        /// <summary>
        /// The 'Remember password on this computer' box; CloseAfterOK reads it both to allow
        /// persisting in Excel mode and to save the machine password.
        /// </summary>
        private System.Windows.Forms.CheckBox chkRemeberPasswordForLocalUser;
        private System.Windows.Forms.RadioButton rbAzureADAuthentication;

        #endregion
    }
}
