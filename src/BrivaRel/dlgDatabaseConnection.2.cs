/*
 * Runs a modal dialog that collects a SQL Server name, an authentication mode and credentials,
 * tests them on a BackgroundWorker and, on OK, stores the result in objUpdatedDBConnection and in
 * the persisted application settings. Load fills the server list from saved servers plus local
 * instances found in the registry, then restores the choices of the existing connection. OK and
 * the Test link both go through TestConnection, which copies control values into
 * objUpdatedDBConnection before the worker opens a SqlConnection. The completion handler, back on
 * the UI thread, either reports the result or, for OK, may pick an Azure SQL database and then
 * calls CloseAfterOK. Flags shared across handlers keep changes made from code from triggering
 * user-change logic.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Callers read objUpdatedDBConnection and strSQLPasswordNotSavedInDocument after the dialog
    /// closes; DialogResult becomes OK only in CloseAfterOK or on the Azure path where no user
    /// database is found.
    /// </summary>
    public class dlgDatabaseConnection : Form
    {

        #region Declarations

        /// <summary>
        /// InitializeComponent never creates this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private RadioButton rbSQLServerAuthentication;
        private RadioButton rbWindowsAuthentication;
        private CheckBox chkSavePassword;
        private Label lblSQLServerName;
        private TextBox txtUserName;
        private Label lblUserName;
        private TextBox txtPassword;
        private Label lblPassword;
        private ProgressBar progressBar;
        private ComboBox cbSQLServer;
        private LinkLabel lnkTestConnection;
        private LinkLabel lnkAdvancedSettings;
        private Label lblConnecting;
        private CheckBox chkRemeberPasswordForLocalUser;
        private RadioButton rbAzureADAuthentication;

        /// <summary>
        /// The connection passed in by the caller; this class only reads it, in Load, to restore
        /// the previous server, authentication and password choices.
        /// </summary>
        private GarvaNor.SSDBConnection _objExistingDBConnection { get; set; }
        /// <summary>
        /// Working connection edited by the dialog: authentication fields, advanced settings and
        /// ServerEdition are written here, and the caller reads it back after closing.
        /// </summary>
        public GarvaNor.SSDBConnection objUpdatedDBConnection { get; set; }

        /// <summary>
        /// Password kept out of the document: set by GetValuesFromGUIControls when 'Save password
        /// in document' is unchecked, or filled from a password saved on this machine. It is passed
        /// next to objUpdatedDBConnection whenever a connection string is built.
        /// </summary>
        public string strSQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// Replaced by a new worker on every TestConnection call; Cancel disposes whichever
        /// instance is current at that moment.
        /// </summary>
        private BackgroundWorker _bwTestConnection { get; set; }
        /// <summary>
        /// Written by the worker thread and read by the completion handler; any edit of the server,
        /// user or password text clears it.
        /// </summary>
        private bool _bConnectionSucceeded { get; set; }
        /// <summary>
        /// True when OK started the test, false for the Test link; decides whether a successful
        /// test closes the dialog or only reports success.
        /// </summary>
        private bool _bCloseDialogAfterConnectionTest { get; set; }
        /// <summary>
        /// When set, Shown displays a notice about sharing the workbook and then moves focus to the
        /// password box.
        /// </summary>
        private bool _bShowMsgBoxToInputPwd { get; set; }
        /// <summary>
        /// False hides 'Save password in document' in Load, whatever the application mode.
        /// </summary>
        private bool _bShowCheckBoxToSavePasswordInDocument { get; set; }
        /// <summary>
        /// Raised while Load fills the server combo, so the combo handlers neither load saved
        /// settings nor reset the advanced options.
        /// </summary>
        private bool _bServerNameChangedFromCode { get; set; }
        /// <summary>
        /// While true, rbAzureADAuthentication_CheckedChanged returns at once without enabling
        /// fields or checking the license.
        /// </summary>
        private bool _AzureADChangedFromCode { get; set; }
        /// <summary>
        /// Message of the first SqlException error from the last failed test; it is appended to the
        /// failure warning.
        /// </summary>
        private string _connectionFailedMsg { get; set; }
        private GarvaNor.SSApplicationMode _objApplicationMode { get; set; }
        private GarvaNor.SSDocumentMode _objDocumentMode { get; set; }
        /// <summary>
        /// False stops CloseAfterOK from changing the last-used server list and the default
        /// connection; the machine password is still saved when its box is checked.
        /// </summary>
        private bool _updateDefaultDbConnection { get; set; }

        #endregion

        #region Init

        /// <summary>
        /// Six-argument form: a confirmed connection also updates the saved server list and the
        /// default connection.
        /// </summary>
        public dlgDatabaseConnection(GarvaNor.SSDBConnection objExistingDBConnection, string paramSQLPasswordNotSavedInDocument, GarvaNor.SSApplicationMode objApplicationMode, GarvaNor.SSDocumentMode objDocumentMode, bool ShowMsgBoxToInputPwd, bool ShowCheckBoxToSavePasswordInDocument)
        {
            _updateDefaultDbConnection = true;
            dlgDatabaseConnectionInit(objExistingDBConnection, paramSQLPasswordNotSavedInDocument, objApplicationMode, objDocumentMode, ShowMsgBoxToInputPwd, ShowCheckBoxToSavePasswordInDocument);
        }

        /// <summary>
        /// Seven-argument form lets the caller decide whether CloseAfterOK writes the server list
        /// and the default connection.
        /// </summary>
        public dlgDatabaseConnection(GarvaNor.SSDBConnection objExistingDBConnection, string paramSQLPasswordNotSavedInDocument, GarvaNor.SSApplicationMode objApplicationMode, GarvaNor.SSDocumentMode objDocumentMode, bool ShowMsgBoxToInputPwd, bool ShowCheckBoxToSavePasswordInDocument, bool updateDefaultDbConnection)
        {
            _updateDefaultDbConnection = updateDefaultDbConnection;
            dlgDatabaseConnectionInit(objExistingDBConnection, paramSQLPasswordNotSavedInDocument, objApplicationMode, objDocumentMode, ShowMsgBoxToInputPwd, ShowCheckBoxToSavePasswordInDocument);
        }

        /// <summary>
        /// Shared by both constructors. The BackgroundWorker created here is only a starting
        /// instance that Cancel can dispose if no test has run yet.
        /// </summary>
        public void dlgDatabaseConnectionInit(GarvaNor.SSDBConnection objExistingDBConnection, string paramSQLPasswordNotSavedInDocument, GarvaNor.SSApplicationMode objApplicationMode, GarvaNor.SSDocumentMode objDocumentMode, bool ShowMsgBoxToInputPwd, bool ShowCheckBoxToSavePasswordInDocument)
        {
            _objExistingDBConnection = objExistingDBConnection;
            _bShowMsgBoxToInputPwd = ShowMsgBoxToInputPwd;
            _bShowCheckBoxToSavePasswordInDocument = ShowCheckBoxToSavePasswordInDocument;

            // The dialog edits this new instance only; _objExistingDBConnection is just read from
            // here on.
            objUpdatedDBConnection = new GarvaNor.SSDBConnection(objExistingDBConnection);
            strSQLPasswordNotSavedInDocument = paramSQLPasswordNotSavedInDocument;

            _objApplicationMode = objApplicationMode;
            _objDocumentMode = objDocumentMode;

            _bwTestConnection = new BackgroundWorker();

            InitializeComponent();
        }

        /// <summary>
        /// Populates the dialog before it is first displayed. Both suppression flags are raised
        /// first, because setting the combo text and the radio buttons below fires their change
        /// handlers.
        /// </summary>
        private void dlgDatabaseConnection_Load(object sender, EventArgs e)
        {
            try
            {
                _bServerNameChangedFromCode = true;
                _AzureADChangedFromCode = true;

                // In ConnectedToDB mode the advanced link and the server combo are forced on and
                // the in-document password box is hidden; other modes keep the designer settings.
                switch (_objApplicationMode)
                {
                    case GarvaNor.SSApplicationMode.ConnectedToDB:
                        lnkAdvancedSettings.Visible = true;
                        cbSQLServer.Enabled = true;
                        chkSavePassword.Visible = false;
                        break;
                    default:
                        break;
                }

                if (! _bShowCheckBoxToSavePasswordInDocument)
                {
                    chkSavePassword.Visible = false;
                }

                #region cbSQLServer

                // Saved server names go into the combo first, followed by the local instances that
                // are not already listed.
                List<string> lstLastUsedSQLServers = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.GetUsedDistinctServersNames();

                List<string> lstLocalMachineSQLServo = GetLocalServers();

                cbSQLServer.Items.AddRange(lstLastUsedSQLServers.ToArray());

                // Add only the local servers that are not already in the last used list
                foreach (string strLocalMachineSQLServer in lstLocalMachineSQLServo)
                {
                    // Contains compares exactly and case-sensitively, so 'PC1' and 'pc1' would
                    // both be listed.
                    if (!lstLastUsedSQLServers.Contains(strLocalMachineSQLServer))
                    {
                        int iNewItemPos = cbSQLServer.Items.Add(strLocalMachineSQLServer);
                    }
                }

                // The existing server name takes priority; otherwise the first listed server is
                // used, and with an empty list the text 'localhost'. Selecting index 0 fires
                // SelectedIndexChanged, which returns early because the flag is still set.
                if (_objExistingDBConnection.SQLServerName.Length > 0)
                {
                    cbSQLServer.Text = _objExistingDBConnection.SQLServerName;
                }
                else
                {
                    if (cbSQLServer.Items.Count > 0)
                    {
                        cbSQLServer.SelectedIndex = 0;
                    }
                    else
                    {
                        cbSQLServer.Text = "localhost";
                    }
                }

                // InitialDelay 0 shows the hint as soon as the pointer rests on the combo.
                SSToolTip tto = new SSToolTip
                {
                    InitialDelay = 0
                };
                tto.SetToolTip(cbSQLServer, "You can enter a full-qualified domain name and the TCP port, or a local server name like" + Environment.NewLine +
                    "localhost" + Environment.NewLine +
                    "Example:" + Environment.NewLine +
                    "myclouddatabase.database.windows.net,1433");
                #endregion


                // Azure AD is stored as its own flag on top of AuthenticationType, so it is tested
                // first; GetValuesFromGUIControls writes AuthenticationType SQL for Azure AD.
                if (_objExistingDBConnection.AuthenticationTypeIsAzureAD)
                {
                    rbWindowsAuthentication.Checked = false;
                    rbSQLServerAuthentication.Checked = false;
                    rbAzureADAuthentication.Checked = true;
                }
                else
                {
                    // The Windows handler disables the credential fields whether its button turns
                    // on or off. Unchecking it before checking SQL lets the SQL handler run last
                    // and re-enable them.
                    rbWindowsAuthentication.Checked = _objExistingDBConnection.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.Integrated;
                    rbSQLServerAuthentication.Checked = _objExistingDBConnection.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.SQL;
                    rbAzureADAuthentication.Checked = false;
                }

                // Only SQL authentication fills the credential boxes. Connections saved with Azure
                // AD by this dialog also carry AuthenticationType SQL, so they enter this block
                // too.
                if (_objExistingDBConnection.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.SQL)
                {
                    bool bSavedPasswordFoundForUser = false;

                    txtUserName.Text = _objExistingDBConnection.SQLUserName;
                    // A password stored in the connection is shown directly; otherwise the code
                    // looks for a password saved on this machine for the server and user shown.
                    if (_objExistingDBConnection.SQLSavePassword)
                    {
                        txtPassword.Text = _objExistingDBConnection.SQLPassword;
                    }
                    else
                    {
                        string strSQLPasswordToExtractFromSettingsFile = "";

                        // The lookup uses cbSQLServer.Text, which was set above, and returns the
                        // found password through the ref argument.
                        bSavedPasswordFoundForUser = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(cbSQLServer.Text, txtUserName.Text, ref strSQLPasswordToExtractFromSettingsFile);
                        {
                            if (bSavedPasswordFoundForUser)
                            {
                                // Use the SQL password from local settings file
                                strSQLPasswordNotSavedInDocument = strSQLPasswordToExtractFromSettingsFile;
                                txtPassword.Text = strSQLPasswordNotSavedInDocument;
                            }
                        }
                    }

                    // The two boxes are independent: one keeps the password in the document, the
                    // other keeps it on this machine for the current user.
                    chkSavePassword.Checked = _objExistingDBConnection.SQLSavePassword;
                    chkRemeberPasswordForLocalUser.Checked = bSavedPasswordFoundForUser;
                }

                _bServerNameChangedFromCode = false;
            }
            catch (Exception ex)
            {
                // The failure is logged and a warning is shown; the dialog still opens with
                // whatever was filled in before the exception.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during opening the window. For more info please check the log file.");
            }
        }
        /// <summary>
        /// Runs once the form is visible, after Load has filled the controls.
        /// </summary>
        private void dlgDatabaseConnection_Shown(object sender, EventArgs e)
        {
            try
            {
                // The intro is shown only until the flag is set, and the flag is written to the
                // settings file right after the intro closes.
                if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroDBConnectionShown)
                {
                    dlgIntro2Connect dlgIntro = new dlgIntro2Connect();
                    NativeWindow nativeWindow = ExcelWorkbookUtilities.GetExcelWindow(); // To set owner window
                    DialogResult drResult = dlgIntro.ShowDialog(nativeWindow);
                    // ReleaseHandle detaches the NativeWindow wrapper from Excel's window once the
                    // modal intro has returned.
                    nativeWindow.ReleaseHandle();

                    Globals.SSAddIn.objPersistedApplicationSettings.IntroDBConnectionShown = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                }

                if (_bShowMsgBoxToInputPwd)
                {
                    DialogResult drResult = MessageBox.Show(this, "To share this workbook with other users" + Environment.NewLine +
                                                                    "please uncheck 'Save password on machine...'.");
                    // After the notice, focus goes to the password box so the user can type the
                    // password right away.
                    txtPassword.Select();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during opening the dialog. For more info please check the log file.");
            }
        }
        #endregion


        #region Steer GUI Controls

        /// <summary>
        /// Runs when a listed server is picked. A saved entry with that exact name restores its
        /// user, authentication mode, machine password and advanced settings; an unknown name
        /// resets all of these to defaults and to Windows authentication.
        /// </summary>
        private void cbSQLServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (_bServerNameChangedFromCode)
                {
                    return;
                }

                // Find returns the first entry with this server name. CloseAfterOK inserts new
                // entries at index 0, so for entries saved by this dialog this is the most recent
                // one.
                GarvaNor.SSUsedServers lastUsedServer = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(x => x.SQLServerName == cbSQLServer.Text);
                if (lastUsedServer != null)
                {
                    txtUserName.Text = lastUsedServer.SQLUserName;
                    // Both password boxes and the password text are cleared first; only the SQL
                    // branch below may fill them again.
                    chkRemeberPasswordForLocalUser.Checked = false;
                    chkSavePassword.Checked = false; // Not wanted in a doc by default
                    txtPassword.Text = "";

                    if (lastUsedServer.AuthenticationTypeIsAzureAD)
                    {
                        rbWindowsAuthentication.Checked = false;
                        rbSQLServerAuthentication.Checked = false;
                        rbAzureADAuthentication.Checked = true;
                    }
                    else if (lastUsedServer.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.Integrated)
                    {
                        rbWindowsAuthentication.Checked = true;
                        rbSQLServerAuthentication.Checked = false;
                        rbAzureADAuthentication.Checked = false;
                    }
                    else if (lastUsedServer.AuthenticationType == GarvaNor.SSDBConnection.AuthenticationTypes.SQL)
                    {
                        rbWindowsAuthentication.Checked = false;
                        rbSQLServerAuthentication.Checked = true;
                        rbAzureADAuthentication.Checked = false;

                        string strSQLPasswordToExtractFromSettingsFile = "";
                        if (Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(cbSQLServer.Text, txtUserName.Text, ref strSQLPasswordToExtractFromSettingsFile))
                        {
                            // Use the SQL password from local settings file
                            chkRemeberPasswordForLocalUser.Checked = true;
                            strSQLPasswordNotSavedInDocument = strSQLPasswordToExtractFromSettingsFile;
                            txtPassword.Text = strSQLPasswordNotSavedInDocument;
                        }
                        else
                        {
                            chkRemeberPasswordForLocalUser.Checked = false;
                        }
                    }

                    // Advanced settings have no controls on this form, so they go straight into
                    // objUpdatedDBConnection, where the Advanced dialog reads them.
                    objUpdatedDBConnection.iConnectionTimeout = lastUsedServer.iConnectionTimeout;
                    objUpdatedDBConnection.iExecutionTimeout = lastUsedServer.iExecutionTimeout;

                    objUpdatedDBConnection.EncryptConnection = lastUsedServer.EncryptConnection;
                    objUpdatedDBConnection.TrustServerCertificate = lastUsedServer.TrustServerCertificate;
                    // The entry's DefaultDatabaseForAzure maps to the connection's
                    // DefaultDatabase, and CloseAfterOK writes it back the same way.
                    objUpdatedDBConnection.DefaultDatabase = lastUsedServer.DefaultDatabaseForAzure;
                }
                else
                {
                    // if not 'LastUsedSQLServer' then reset advanced params to default
                    GarvaNor.SSDBConnection dbConnDefaultValues = new GarvaNor.SSDBConnection();
                    objUpdatedDBConnection.iConnectionTimeout = dbConnDefaultValues.iConnectionTimeout;
                    objUpdatedDBConnection.iExecutionTimeout = dbConnDefaultValues.iExecutionTimeout;

                    objUpdatedDBConnection.EncryptConnection = dbConnDefaultValues.EncryptConnection;
                    objUpdatedDBConnection.TrustServerCertificate = dbConnDefaultValues.TrustServerCertificate;
                    objUpdatedDBConnection.DefaultDatabase = dbConnDefaultValues.DefaultDatabase;

                    // If Windows was not already checked, checking it unchecks the sibling
                    // buttons, and its handler disables the credential fields.
                    rbWindowsAuthentication.Checked = true;
                    txtUserName.Text = "";
                    strSQLPasswordNotSavedInDocument = "";
                    txtPassword.Text = "";
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during opening the dialog. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Any change of the combo text, typed or caused by a selection, invalidates an earlier
        /// successful test. Unless the change comes from Load, it also resets the advanced settings
        /// to the defaults of a new SSDBConnection.
        /// </summary>
        private void cbSQLServer_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _bConnectionSucceeded = false;
                if (!_bServerNameChangedFromCode)
                {
                    GarvaNor.SSDBConnection dbConnDefaultValues = new GarvaNor.SSDBConnection();
                    objUpdatedDBConnection.iConnectionTimeout = dbConnDefaultValues.iConnectionTimeout;
                    objUpdatedDBConnection.iExecutionTimeout = dbConnDefaultValues.iExecutionTimeout;

                    objUpdatedDBConnection.EncryptConnection = dbConnDefaultValues.EncryptConnection;
                    objUpdatedDBConnection.TrustServerCertificate = dbConnDefaultValues.TrustServerCertificate;
                    objUpdatedDBConnection.DefaultDatabase = dbConnDefaultValues.DefaultDatabase;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during changing the server name. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Changing the user name invalidates an earlier successful test.
        /// </summary>
        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _bConnectionSucceeded = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during changing the user name. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Changing the password invalidates an earlier successful test.
        /// </summary>
        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _bConnectionSucceeded = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during changing the password. For more info please check the log file.");
            }
        }

        #endregion


        #region Buttons

        /// <summary>
        /// OK never closes the dialog directly: it runs the connection test with the close flag
        /// set, and the completion handler closes the dialog only after a successful test.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                _bCloseDialogAfterConnectionTest = true;
                TestConnection();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during clicking the OK button. For more info please check the log file.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The handlers are detached before disposing, so a test still running finishes
                // without reaching the completion handler and cannot show messages or close this
                // dialog.
                _bwTestConnection.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwTestConnection_RunWorkerCompleted);
                _bwTestConnection.DoWork -= new DoWorkEventHandler(bwTestConnection_DoWork);
                _bwTestConnection.Dispose();

                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during closing the window. For more info please check the log file.");
            }
        }
        /// <summary>
        /// The advanced dialog starts from the working connection's values, which are written back
        /// only on OK; a later change of server text may reset them to defaults again.
        /// </summary>
        private void lnkAdvancedSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                dlgDatabaseConnectionAdvanced dlgNewQry = new dlgDatabaseConnectionAdvanced(objUpdatedDBConnection.EncryptConnection,
                                                                                            objUpdatedDBConnection.TrustServerCertificate,
                                                                                            objUpdatedDBConnection.iConnectionTimeout,
                                                                                            objUpdatedDBConnection.iExecutionTimeout,
                                                                                            objUpdatedDBConnection.DefaultDatabase);
                DialogResult drSQLQryDef = dlgNewQry.ShowDialog(this);
                if (dlgNewQry.DialogResult == DialogResult.OK)
                {
                    objUpdatedDBConnection.EncryptConnection = dlgNewQry.bEncryptConnection;
                    objUpdatedDBConnection.TrustServerCertificate = dlgNewQry.bTrustServerCertificate;
                    objUpdatedDBConnection.iConnectionTimeout = dlgNewQry.iConnectionTimeout;
                    objUpdatedDBConnection.iExecutionTimeout = dlgNewQry.iExecutionTimeout;
                    objUpdatedDBConnection.DefaultDatabase = dlgNewQry.strDefaultDatabase;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during opening the Advanced Settings window. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Runs on both checking and unchecking, and disables the credential fields either way.
        /// </summary>
        private void rbWindowsAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                lblUserName.Enabled = false;
                txtUserName.Enabled = false;
                lblPassword.Enabled = false;
                txtPassword.Enabled = false;
                chkSavePassword.Enabled = false;
                chkRemeberPasswordForLocalUser.Enabled = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during selecting Windows authentication. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Runs on both checking and unchecking, and enables the credential fields either way.
        /// </summary>
        private void rbSQLServerAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                lblUserName.Enabled = true;
                txtUserName.Enabled = true;
                lblPassword.Enabled = true;
                txtPassword.Enabled = true;
                chkSavePassword.Enabled = true;
                chkRemeberPasswordForLocalUser.Enabled = true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during selecting SQL Server authentication. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Enables the credential fields and then checks the license plan. Without the Azure AD
        /// feature, the choice is undone and SQL authentication is selected instead.
        /// </summary>
        private void rbAzureADAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (_AzureADChangedFromCode)
                {
                    return;
                }

                lblUserName.Enabled = true;
                txtUserName.Enabled = true;
                lblPassword.Enabled = true;
                txtPassword.Enabled = true;
                chkSavePassword.Enabled = true;
                chkRemeberPasswordForLocalUser.Enabled = true;

                if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(GarvaNor.FeatureNames.AzureActiveDirectoryAuthentication))
                {
                    // The flag is raised around the unchecking done from code, so this handler
                    // does not act on its own change; it is cleared before SQL is checked.
                    _AzureADChangedFromCode = true;

                    LicenseUtilities.ShowUnsupportedFeatureDialog(GarvaNor.FeatureNames.AzureActiveDirectoryAuthentication);
                    rbAzureADAuthentication.Checked = false;

                    _AzureADChangedFromCode = false;

                    rbSQLServerAuthentication.Checked = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during selecting Azure AD authentication. For more info please check the log file.");
            }
        }


        /// <summary>
        /// Same test as OK, but the dialog stays open and reports the outcome.
        /// </summary>
        private void lnkTestConnection_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                _bCloseDialogAfterConnectionTest = false;
                TestConnection();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during clicking the Test Connection link. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Saves the confirmed connection and closes with OK. It is called only from the completion
        /// handler after a successful test started by OK.
        /// </summary>
        private void CloseAfterOK()
        {
            try
            {
                // The saved list and the default connection are updated when no database is
                // connected yet, or when one is connected and the machine-password box is checked;
                // _updateDefaultDbConnection can still block both.
                if (_objApplicationMode == GarvaNor.SSApplicationMode.NotConnectedToDB ||
                    (_objApplicationMode == GarvaNor.SSApplicationMode.ConnectedToDB && chkRemeberPasswordForLocalUser.Checked))
                {
                    if (_updateDefaultDbConnection)
                    {
                        // Keep only one instance per SQL Server & SQL User pair
                        int n_saved = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.RemoveAll(IsSameServerAndUser);

                        GarvaNor.SSUsedServers objUsedServer = new GarvaNor.SSUsedServers
                        {
                            AuthenticationType = objUpdatedDBConnection.AuthenticationType,
                            AuthenticationTypeIsAzureAD = objUpdatedDBConnection.AuthenticationTypeIsAzureAD,
                            SQLServerName = objUpdatedDBConnection.SQLServerName,
                            SQLUserName = objUpdatedDBConnection.SQLUserName,
                            SavePasswordOnMachine = chkRemeberPasswordForLocalUser.Checked,

                            iConnectionTimeout = objUpdatedDBConnection.iConnectionTimeout,
                            iExecutionTimeout = objUpdatedDBConnection.iExecutionTimeout,
                            EncryptConnection = objUpdatedDBConnection.EncryptConnection,
                            TrustServerCertificate = objUpdatedDBConnection.TrustServerCertificate,
                            DefaultDatabaseForAzure = objUpdatedDBConnection.DefaultDatabase
                        };

                        // Inserting at index 0 keeps the list in most-recent-first order, which
                        // Find in cbSQLServer_SelectedIndexChanged depends on.
                        Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Insert(0, objUsedServer);

                        Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection = new GarvaNor.SSDBConnection(objUpdatedDBConnection);

                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                }

                // The machine password is stored whenever this box is checked, regardless of mode
                // and of _updateDefaultDbConnection. It is keyed by the combo text and the user
                // name text.
                if (chkRemeberPasswordForLocalUser.Checked)
                {
                    Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.SavedPasswordOnLocalMachine(cbSQLServer.Text, txtUserName.Text, txtPassword.Text);
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during saving the database connection. For more info please check the log file.");
            }
        }
        #endregion


        #region Test Connection

        /// <summary>
        /// Starts an asynchronous test. The controls switch to their connecting state and stay that
        /// way until the completion handler restores them or closes the dialog.
        /// </summary>
        private void TestConnection()
        {
            try
            {
                ShowTestingConnectionControls();
                // Control values are copied on the UI thread before the worker starts, because
                // DoWork reads only objUpdatedDBConnection and strSQLPasswordNotSavedInDocument
                // and never touches controls.
                GetValuesFromGUIControls();

                UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.DBConnectionTestConnection);

                // A new worker is created for each test and both handlers are attached here; each
                // handler detaches itself when it runs.
                _bwTestConnection = new BackgroundWorker();
                _bwTestConnection.DoWork += new DoWorkEventHandler(bwTestConnection_DoWork);
                _bwTestConnection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwTestConnection_RunWorkerCompleted);
                _bwTestConnection.RunWorkerAsync();

                UsageTracking.TrackAction("TestConnection", "SQLServerName: " + objUpdatedDBConnection.SQLServerName);

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during testing the database connection. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Moves the control state into objUpdatedDBConnection. If no authentication button is
        /// checked, only the server name is updated.
        /// </summary>
        private void GetValuesFromGUIControls()
        {
            try
            {
                objUpdatedDBConnection.SQLServerName = cbSQLServer.Text;
                // Windows authentication clears every stored credential field.
                if (rbWindowsAuthentication.Checked)
                {
                    objUpdatedDBConnection.AuthenticationType = GarvaNor.SSDBConnection.AuthenticationTypes.Integrated;
                    objUpdatedDBConnection.AuthenticationTypeIsAzureAD = false;
                    objUpdatedDBConnection.SQLUserName = "";
                    objUpdatedDBConnection.SQLPassword = "";
                    objUpdatedDBConnection.SQLSavePassword = false;
                }
                else if (rbSQLServerAuthentication.Checked)
                {
                    objUpdatedDBConnection.AuthenticationType = GarvaNor.SSDBConnection.AuthenticationTypes.SQL;
                    objUpdatedDBConnection.AuthenticationTypeIsAzureAD = false;
                    objUpdatedDBConnection.SQLUserName = txtUserName.Text;
                    objUpdatedDBConnection.SQLSavePassword = chkSavePassword.Checked;
                    // The password ends up in exactly one place: in the connection when 'Save
                    // password in document' is checked, otherwise in
                    // strSQLPasswordNotSavedInDocument, and the other place is cleared.
                    if (chkSavePassword.Checked)
                    {
                        objUpdatedDBConnection.SQLPassword = txtPassword.Text;
                        strSQLPasswordNotSavedInDocument = "";
                    }
                    else
                    {
                        strSQLPasswordNotSavedInDocument = txtPassword.Text;
                        objUpdatedDBConnection.SQLPassword = "";
                    }
                }
                else if (rbAzureADAuthentication.Checked)
                {
                    // Azure AD is stored as AuthenticationType SQL plus the Azure flag, with no
                    // stored credentials and encryption turned on.
                    objUpdatedDBConnection.AuthenticationTypeIsAzureAD = true;
                    objUpdatedDBConnection.AuthenticationType = GarvaNor.SSDBConnection.AuthenticationTypes.SQL;
                    objUpdatedDBConnection.SQLUserName = "";
                    objUpdatedDBConnection.SQLPassword = "";
                    objUpdatedDBConnection.SQLSavePassword = false;
                    objUpdatedDBConnection.EncryptConnection = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during reading the connection settings. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Runs on a worker thread and reports only through _bConnectionSucceeded and
        /// _connectionFailedMsg.
        /// </summary>
        private void bwTestConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _bwTestConnection.DoWork -= new DoWorkEventHandler(bwTestConnection_DoWork);

                // The connection string is built from the working connection plus the password
                // kept out of the document.
                string strConnString = objUpdatedDBConnection.GetConnectionString(strSQLPasswordNotSavedInDocument);

                try
                {
                    using (SqlConnection SQLConnection = new SqlConnection(strConnString))
                    {
                        SQLConnection.Open();
                        // The edition is fetched only after Open succeeds and is kept for the
                        // Azure check in the completion handler.
                        objUpdatedDBConnection.ServerEdition = Database.Metadata.GetServerEdition(objUpdatedDBConnection, strSQLPasswordNotSavedInDocument);
                    }

                    _bConnectionSucceeded = true;
                }
                catch (SqlException ex)
                {
                    _bConnectionSucceeded = false;
                    // Only the first error of the SqlException is kept for the warning.
                    _connectionFailedMsg = ex.Errors[0].Message;
                }
            }
            catch
            {
                // Any other failure marks the test as failed and is logged.
                _bConnectionSucceeded = false;
                LogHandler.LogInfoLevelHigh("Error testing DB connection. Please contact support.", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Handles the test result on the UI thread, either reporting it or, for OK, finishing the
        /// save.
        /// </summary>
        private void bwTestConnection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Detaches itself first. If the call is re-queued through BeginInvoke, the second
                // pass removes a handler that is no longer attached, which has no effect.
                _bwTestConnection.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwTestConnection_RunWorkerCompleted);
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() => bwTestConnection_RunWorkerCompleted(sender, e)));
                }
                else
                {
                    // On success with the close flag set (OK pressed), the dialog may ask for an
                    // Azure database, then saves and closes; with the Test link it only reports
                    // success.
                    if (_bConnectionSucceeded)
                    {
                        UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.DBConnectionTestConnectionSucccedded);

                        if (_bCloseDialogAfterConnectionTest)
                        {
                            // A database is chosen only for Azure SQL Database in Default document
                            // mode; other servers go straight to saving.
                            if (objUpdatedDBConnection.ServerEdition == GarvaNor.SSDBConnection.ServerEditions.AzureSQLDatabase)
                            {
                                if (_objDocumentMode == GarvaNor.SSDocumentMode.Default)
                                {
                                    // Databases are listed through a second connection with a
                                    // blank DefaultDatabase, so the working connection keeps its
                                    // own value.
                                    GarvaNor.SSDBConnection objUpdatedDBConnectionNoDefaultDB = new GarvaNor.SSDBConnection(objUpdatedDBConnection);
                                    objUpdatedDBConnectionNoDefaultDB.DefaultDatabase = "";
                                    string strLoadDBsErrMsg = "";
                                    List<string> lstDbsAvailable = Database.Metadata.GetDatabases(ref strLoadDBsErrMsg, objUpdatedDBConnectionNoDefaultDB, strSQLPasswordNotSavedInDocument);
                                    // A listing error keeps the dialog open only when no database
                                    // was entered; if one is set, control falls through and the
                                    // dialog saves with it.
                                    if (strLoadDBsErrMsg.Length > 0)
                                    {
                                        if (objUpdatedDBConnection.DefaultDatabase.Length == 0)
                                        {
                                            AddinUtilities.ShowWarningMsg("Error loading the available Databases(s. " + Environment.NewLine + Environment.NewLine +
                                                                        "Please specify the DB in the text box");
                                            HideTestingConnectionControls();
                                            return;
                                        }
                                    }
                                    else
                                    if (lstDbsAvailable.Count == 0)
                                    {
                                        // The login reaches no user database: after the warning
                                        // the dialog is closed with OK.
                                        AddinUtilities.ShowWarningMsg("The admin user is not configured to be used with this workbook" + Environment.NewLine +
                                                                        "because user doesn't have access to any user DBs.");

                                        DialogResult = DialogResult.OK;
                                        Close();
                                    }
                                    else
                                    if (lstDbsAvailable.Count == 1)
                                    {
                                        // A single database is taken without asking.
                                        objUpdatedDBConnection.DefaultDatabase = lstDbsAvailable[0];
                                    }
                                    else
                                    {
                                        // With several databases the user picks one, starting from
                                        // the current default; Cancel counts as a failed test and
                                        // keeps the dialog open.
                                        dlgSelectDBForAzureConnection dlgSelectDBForAzure = new dlgSelectDBForAzureConnection(lstDbsAvailable, objUpdatedDBConnection.DefaultDatabase);
                                        dlgSelectDBForAzure.ShowDialog(this);
                                        if (dlgSelectDBForAzure.DialogResult == DialogResult.Cancel)
                                        {
                                            _bConnectionSucceeded = false;
                                            HideTestingConnectionControls();
                                            return;
                                        }

                                        objUpdatedDBConnection.DefaultDatabase = dlgSelectDBForAzure.selectedDatabase;
                                    }
                                }
                            }
                            // Pauses the UI thread for 300 ms before saving and closing.
                            Thread.Sleep(300);
                            CloseAfterOK();
                        }
                        else
                        {
                            HideTestingConnectionControls();
                            AddinUtilities.ShowInfoMsg(this, "Successfully tested the database connection");
                        }
                    }
                    else
                    {
                        // Restores the controls and shows the generic failure text followed by the
                        // SQL error captured by the worker.
                        HideTestingConnectionControls();
                        AddinUtilities.ShowWarningMsg(this, "Failed to connect to the database server. The server may be unreachable, " +
                                                            "the server name may not be correctly entered, " +
                                                            "or it may not exist.\r\n\r\n" + _connectionFailedMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while handling the result is logged; a TimeoutException gets a
                // message about slow responses, any other exception gets the generic failure text.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg("Failed to connect to the database server. The server may be unreachable or " +
                                                  "the server/database may be taking too long to respond due to network " +
                                                  "isses or the system load.");
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("Failed to connect to the database server. The server may be unreachable, " +
                                                  "the server name may not be correctly entered, " +
                                                  "or it may not exist.");
                }
            }
        }

        /// <summary>
        /// Swaps the Test link for the 'Connecting...' label at the same position, disables OK and
        /// shows the marquee bar while the worker runs.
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
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during clicking the Test Connection link. For more info please check the log file.");
            }
        }

        /// <summary>
        /// Reverses ShowTestingConnectionControls; called on the paths that keep the dialog open
        /// after a test.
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
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Issue during updating the dialog. For more info please check the log file.");
            }
        }

        #endregion


        #region Utilities

        /// <summary>
        /// Lists local SQL Server instances from the registry as names that can be typed as a
        /// server. Any failure yields an empty list, so Load still shows the saved servers.
        /// </summary>
        private List<string> GetLocalServers()
        {
            try
            {
                List<string> lstLocalServerInstances = new List<string>();

                // The view follows the OS bitness, so a 32-bit process on 64-bit Windows still
                // reads the 64-bit registry.
                RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    RegistryKey instanceKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
                    if (instanceKey != null)
                    {
                        // Each value name is an instance: MSSQLSERVER, the default instance,
                        // becomes the machine name, and the others become machine\instance. For
                        // example, on PC1 the values MSSQLSERVER and SQLEXPRESS give 'PC1' and
                        // 'PC1\SQLEXPRESS'.
                        foreach (var instanceName in instanceKey.GetValueNames())
                        {
                            if (instanceName == "MSSQLSERVER")
                                lstLocalServerInstances.Add(Environment.MachineName);
                            else
                                lstLocalServerInstances.Add(Environment.MachineName + @"\" + instanceName);
                        }
                        instanceKey.Dispose();
                    }

                    // The SQLServer key is read the same way; an instance listed under both keys
                    // appears twice in the result.
                    var serverKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQLServer", false);
                    if (serverKey != null)
                    {
                        foreach (var instanceName in serverKey.GetValueNames())
                        {
                            if (instanceName == "MSSQLSERVER")
                                lstLocalServerInstances.Add(Environment.MachineName);
                            else
                                lstLocalServerInstances.Add(Environment.MachineName + @"\" + instanceName);
                        }
                        serverKey.Dispose();
                    }
                }

                return lstLocalServerInstances;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return new List<string>();
            }
        }

        /// <summary>
        /// Predicate for RemoveAll in CloseAfterOK: true when both the server name and the user
        /// name equal those of the working connection, compared case-sensitively.
        /// </summary>
        private bool IsSameServerAndUser(GarvaNor.SSUsedServers x)
        {
            if (x.SQLServerName == objUpdatedDBConnection.SQLServerName)
                return x.SQLUserName == objUpdatedDBConnection.SQLUserName;
            else
                return false;
        }
        /// <summary>
        /// Matches a saved entry whose server name equals the combo text exactly.
        /// </summary>
        private bool IsSelectedServer(GarvaNor.SSUsedServers x)
        {
            return x.SQLServerName == cbSQLServer.Text;
        }
        #endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// Releases the component container when one exists, then lets Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their event handlers. Windows authentication starts
        /// checked with the credential fields disabled, and the hidden 'Connecting...' label sits
        /// at the same point as the Test link so the two can swap.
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
            this.btnOk.Location = new System.Drawing.Point(214, 300);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 27);
            this.btnOk.TabIndex = 11;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(295, 300);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // rbSQLServerAuthentication
            // 
            this.rbSQLServerAuthentication.AutoSize = true;
            this.rbSQLServerAuthentication.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.rbSQLServerAuthentication.Location = new System.Drawing.Point(15, 95);
            this.rbSQLServerAuthentication.Name = "rbSQLServerAuthentication";
            this.rbSQLServerAuthentication.Size = new System.Drawing.Size(163, 19);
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
            this.rbWindowsAuthentication.Location = new System.Drawing.Point(15, 70);
            this.rbWindowsAuthentication.Name = "rbWindowsAuthentication";
            this.rbWindowsAuthentication.Size = new System.Drawing.Size(156, 19);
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
            this.chkSavePassword.Location = new System.Drawing.Point(115, 208);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Size = new System.Drawing.Size(174, 19);
            this.chkSavePassword.TabIndex = 6;
            this.chkSavePassword.Text = "Save password in document";
            this.chkSavePassword.UseVisualStyleBackColor = true;
            // 
            // lblSQLServerName
            // 
            this.lblSQLServerName.AutoSize = true;
            this.lblSQLServerName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSQLServerName.Location = new System.Drawing.Point(12, 15);
            this.lblSQLServerName.Name = "lblSQLServerName";
            this.lblSQLServerName.Size = new System.Drawing.Size(97, 15);
            this.lblSQLServerName.TabIndex = 13;
            this.lblSQLServerName.Text = "SQL Server name:";
            // 
            // txtUserName
            // 
            this.txtUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUserName.Enabled = false;
            this.txtUserName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtUserName.Location = new System.Drawing.Point(115, 147);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(255, 23);
            this.txtUserName.TabIndex = 4;
            this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Enabled = false;
            this.lblUserName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblUserName.Location = new System.Drawing.Point(32, 150);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(66, 15);
            this.lblUserName.TabIndex = 14;
            this.lblUserName.Text = "User name:";
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.Enabled = false;
            this.txtPassword.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtPassword.Location = new System.Drawing.Point(115, 177);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(255, 23);
            this.txtPassword.TabIndex = 5;
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Enabled = false;
            this.lblPassword.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPassword.Location = new System.Drawing.Point(32, 180);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(60, 15);
            this.lblPassword.TabIndex = 15;
            this.lblPassword.Text = "Password:";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(15, 270);
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Maximum = 100;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(355, 10);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 16;
            this.progressBar.Tag = "";
            this.progressBar.Value = 0;
            this.progressBar.Visible = false;
            // 
            // cbSQLServer
            // 
            this.cbSQLServer.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cbSQLServer.FormattingEnabled = true;
            this.cbSQLServer.Location = new System.Drawing.Point(15, 35);
            this.cbSQLServer.Name = "cbSQLServer";
            this.cbSQLServer.Size = new System.Drawing.Size(355, 23);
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
            this.lnkTestConnection.Location = new System.Drawing.Point(12, 306);
            this.lnkTestConnection.Name = "lnkTestConnection";
            this.lnkTestConnection.Size = new System.Drawing.Size(91, 15);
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
            this.lnkAdvancedSettings.Location = new System.Drawing.Point(12, 244);
            this.lnkAdvancedSettings.Name = "lnkAdvancedSettings";
            this.lnkAdvancedSettings.Size = new System.Drawing.Size(103, 15);
            this.lnkAdvancedSettings.TabIndex = 8;
            this.lnkAdvancedSettings.TabStop = true;
            this.lnkAdvancedSettings.Text = "Advanced settings";
            this.lnkAdvancedSettings.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAdvancedSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAdvancedSettings_LinkClicked);
            // 
            // lblConnecting
            // 
            this.lblConnecting.AutoSize = true;
            this.lblConnecting.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConnecting.ForeColor = System.Drawing.Color.DimGray;
            this.lblConnecting.Location = new System.Drawing.Point(12, 306);
            this.lblConnecting.Name = "lblConnecting";
            this.lblConnecting.Size = new System.Drawing.Size(79, 15);
            this.lblConnecting.TabIndex = 10;
            this.lblConnecting.Text = "Connecting...";
            this.lblConnecting.Visible = false;
            // 
            // chkRemeberPasswordForLocalUser
            // 
            this.chkRemeberPasswordForLocalUser.AutoSize = true;
            this.chkRemeberPasswordForLocalUser.Enabled = false;
            this.chkRemeberPasswordForLocalUser.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkRemeberPasswordForLocalUser.Location = new System.Drawing.Point(115, 232);
            this.chkRemeberPasswordForLocalUser.Name = "chkRemeberPasswordForLocalUser";
            this.chkRemeberPasswordForLocalUser.Size = new System.Drawing.Size(235, 19);
            this.chkRemeberPasswordForLocalUser.TabIndex = 7;
            this.chkRemeberPasswordForLocalUser.Text = "Save password on machine (current user)";
            this.chkRemeberPasswordForLocalUser.UseVisualStyleBackColor = true;
            // 
            // rbAzureADAuthentication
            // 
            this.rbAzureADAuthentication.AutoSize = true;
            this.rbAzureADAuthentication.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.rbAzureADAuthentication.Location = new System.Drawing.Point(15, 120);
            this.rbAzureADAuthentication.Name = "rbAzureADAuthentication";
            this.rbAzureADAuthentication.Size = new System.Drawing.Size(159, 19);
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
            this.ClientSize = new System.Drawing.Size(384, 339);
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
            this.Text = "Database Connection";
            this.Load += new System.EventHandler(this.dlgDatabaseConnection_Load);
            this.Shown += new System.EventHandler(this.dlgDatabaseConnection_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
