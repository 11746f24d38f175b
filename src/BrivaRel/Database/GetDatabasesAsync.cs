/*
 * Fetches the list of databases on a SQL server while a modal progress dialog is shown over the
 * Excel window, retrying after failures and letting the user switch to another server. The public
 * GetDatabases stores the connection and password, then the private GetDatabases creates the
 * dialog and wires its events. GetDatabases_Async is subscribed to the dialog's OnStartExecute; it
 * loops background fetches and reports the outcome through OnProcessingFinished_WithReturnValue.
 * The cancel and switch handlers set flags that the loop polls. After the dialog closes, a switch
 * request opens the connection dialog and the fetch starts over.
 */
using BrivaRel.GUI;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.Database
{
    public class GetDatabasesAsync
    {
        /// <summary>
        /// Raised with the loop's success flag; during a dialog run it is wired to that dialog's
        /// OnProcessingFinished handler.
        /// </summary>
        public event Action<bool> OnProcessingFinished_WithReturnValue;
        private List<string> _lstDatabases { get; set; }
        private SSDBConnection _dbConnection { get; set; }
        /// <summary>
        /// Password kept outside the document; it is set to an empty string when the chosen
        /// connection saves its password.
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        private dlgCallDatabaseProgress progressDialog { get; set; }
        /// <summary>
        /// Set by the cancel or switch handlers; the retry loop checks it before each attempt and
        /// during each countdown so it can stop.
        /// </summary>
        private bool _userClosedDialog;
        /// <summary>
        /// Tells the private GetDatabases, after the dialog closes, to open the server dialog and
        /// run again.
        /// </summary>
        private bool _userClickedSwitchedServer;
        /// <summary>
        /// Set only when the server dialog ends with OK and never reset in this class, so it stays
        /// true on a reused instance.
        /// </summary>
        private bool _userUpdatedDBConnection;

        public List<string> lstDatabases
        {
            get
            {
                return _lstDatabases;
            }
        }

        public bool UserUpdatedDBConnection
        {
            get
            {
                return _userUpdatedDBConnection;
            }
        }

        /// <summary>
        /// Returns the connection passed in, or the one chosen in the server dialog.
        /// </summary>
        public SSDBConnection objUpdatedDBConnection
        {
            get
            {
                return _dbConnection;
            }
        }

        public string UpdatedSQLPassword
        {
            get
            {
                return _SQLPasswordNotSavedInDocument;
            }
        }

        public GetDatabasesAsync()
        {

        }

        /// <summary>
        /// Returns the private GetDatabases result: true when the last progress dialog closed with
        /// any result other than Cancel, false on Cancel or on an exception.
        /// </summary>
        public bool GetDatabases(SSDBConnection dbConnection, string SQLPasswordNotSavedInDocument)
        {
            try
            {
                _userClosedDialog = false;
                _userClickedSwitchedServer = false;

                _dbConnection = dbConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;

                if (GetDatabases())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorMsgContactSupport);
                return false;
            }
        }

        /// <summary>
        /// Shows one progress dialog per call and recurses once per switch-server round, so each
        /// new server gets a fresh dialog.
        /// </summary>
        private bool GetDatabases()
        {
            try
            {
                _userClosedDialog = false;
                _userClickedSwitchedServer = false;

                progressDialog = new dlgCallDatabaseProgress(_dbConnection.SQLServerName);

                progressDialog.OnStartExecute += GetDatabases_Async;
                progressDialog.OnShowChangeServer += ProgressDialog_OnUserClickedSwitchDatabase;
                progressDialog.OnUserCanceled += ProgressDialog_OnUserCanceled;
                // Lets the async loop notify this dialog of the outcome; it is removed after the
                // dialog closes so later runs never call a disposed dialog's handler.
                OnProcessingFinished_WithReturnValue += progressDialog.OnProcessingFinished;

                // Excel's window is the owner so the dialog is modal over it; the handle is
                // released once the dialog returns.
                NativeWindow win = ExcelWorkbookUtilities.GetExcelWindow();
                DialogResult r = progressDialog.ShowDialog(win);
                win.ReleaseHandle();

                progressDialog.OnStartExecute -= GetDatabases_Async;
                progressDialog.OnShowChangeServer -= ProgressDialog_OnUserClickedSwitchDatabase;
                progressDialog.OnUserCanceled -= ProgressDialog_OnUserCanceled;
                OnProcessingFinished_WithReturnValue -= progressDialog.OnProcessingFinished;
                progressDialog.Dispose();


                // The switch flag is checked before the dialog result, so a switch request wins
                // even when the result is Cancel.
                if (_userClickedSwitchedServer)
                {
                    ShowChangeServer();
                    if (GetDatabases())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (r == DialogResult.Cancel)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorMsgContactSupport);
                return false;
            }
        }


        private void ShowChangeServer()
        {
            try
            {
                // Opens the connection dialog preloaded with the current connection and password.
                dlgDatabaseConnection dlgSwitchServer = new dlgDatabaseConnection(_dbConnection, _SQLPasswordNotSavedInDocument,
                    SSApplicationMode.SSApplicationModeExcel, SSDocumentMode.CLIENT, true, false);

                // The Excel cursor is reset to the default both before and after the dialog.
                Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;

                NativeWindow win = ExcelWorkbookUtilities.GetExcelWindow();
                DialogResult r = dlgSwitchServer.ShowDialog(win);
                win.ReleaseHandle();

                Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;

                // Only OK replaces the connection; any other result keeps it, and the following
                // recursive call retries the same server.
                if (dlgSwitchServer.DialogResult == DialogResult.OK)
                {
                    _dbConnection = dlgSwitchServer.objUpdatedDBConnection;
                    if (dlgSwitchServer.objUpdatedDBConnection.SQLSavePassword)
                    {
                        _SQLPasswordNotSavedInDocument = "";
                    }
                    else
                    {
                        _SQLPasswordNotSavedInDocument = dlgSwitchServer.strSQLPasswordNotSavedInDocument;
                    }

                    _userUpdatedDBConnection = true;
                }
                dlgSwitchServer.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorMsgContactSupport);
            }
        }

        /// <summary>
        /// Uses async void so it can serve as an event handler; exceptions are caught inside
        /// because no caller awaits it. The code between awaits resumes on the calling context
        /// while each fetch runs on a pool thread.
        /// </summary>
        public async void GetDatabases_Async()
        {
            try
            {
                string strDBError;
                bool success;

                bool userProceeded;
                bool getDBfinished;

                userProceeded = false;
                getDBfinished = false;

                strDBError = "";

                success = false;

                // Captures this run's dialog so the disposal checks refer to it even if
                // progressDialog is later reassigned by a switch-server round.
                dlgCallDatabaseProgress ownDialog = progressDialog;

                // Ends when the user closes or cancels, when a fetch succeeds, or when the dialog
                // has been disposed.
                while (!_userClosedDialog && !getDBfinished && !ownDialog.IsDisposed)
                {
                    strDBError = "";

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        // Runs off the calling thread; the error text is written back through the
                        // captured local, and an empty string means success.
                        _lstDatabases = Metadata.GetDatabases(ref strDBError, _dbConnection, _SQLPasswordNotSavedInDocument, true);

                    });

                    // Returns without raising the outcome event if the dialog was closed and
                    // disposed during the fetch.
                    if (ownDialog.IsDisposed) return;

                    if (strDBError.Length == 0)
                    {
                        getDBfinished = true;
                        success = true;
                    }
                    else
                    {
                        success = false;

                        // The error text is shown in a message box only after the first failure;
                        // later failures just count down and retry.
                        if (!userProceeded)
                        {
                            DialogResult result = MessageBox.Show(progressDialog, strDBError);
                            userProceeded = true;
                        }

                        // Counts down from 3: the texts read 3, 2 and 1 seconds, each followed by
                        // a one second delay, then "now" plus another second, so attempts are
                        // about four seconds apart.
                        for (int i = 3; i > 0 && !_userClosedDialog && !ownDialog.IsDisposed; i--)
                        {
                            progressDialog.SetProgressText("Failed. Trying again in " + i.ToString() + " seconds.");
                            progressDialog.Refresh();
                            await System.Threading.Tasks.Task.Delay(1000);
                        }
                        if (ownDialog.IsDisposed) return;
                        progressDialog.SetProgressText("Failed. Trying again now.");
                        await System.Threading.Tasks.Task.Delay(1000);
                    }
                }

                // Tells the dialog the outcome. It does not fire once the dialog of this run has
                // been closed and disposed.
                if (!ownDialog.IsDisposed) OnProcessingFinished_WithReturnValue?.Invoke(success);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorMsgContactSupport);
            }
        }

        /// <summary>
        /// Also sets _userClosedDialog so the retry loop stops at its next check.
        /// </summary>
        private void ProgressDialog_OnUserClickedSwitchDatabase()
        {
            try
            {
                _userClickedSwitchedServer = true;
                _userClosedDialog = true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorMsgContactSupport);
            }
        }

        /// <summary>
        /// Only stops the retry loop; the return value of GetDatabases still follows the dialog's
        /// result.
        /// </summary>
        private void ProgressDialog_OnUserCanceled()
        {
            try
            {
                _userClosedDialog = true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorMsgContactSupport);
            }
        }
    }
}
