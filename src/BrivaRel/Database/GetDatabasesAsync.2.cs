/*
 * Fetches the list of database names for a SQL connection while a modal progress dialog is shown
 * over the Excel window, and lets the user cancel or switch to another server. The public
 * GetDatabases stores the connection and password. The private GetDatabases wires the dialog's
 * events to this class, shows the dialog, then unhooks and disposes it. GetDatabases_Async, wired
 * to OnStartExecute, queries Metadata on a thread-pool thread and retries while errors occur,
 * until it succeeds or a flag set by the cancel or switch handler stops it. When switch was
 * chosen, the connection dialog is shown and the whole cycle repeats with the updated settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Reflection;
using BrivaRel.GarvaNor;
using BrivaRel.GUI;

namespace BrivaRel.Database
{
    public class GetDatabasesAsync
    {

        #region " -------------------Local Fields ---------------------"

        /// <summary>
        /// Assigned after every query attempt in GetDatabases_Async, including attempts that
        /// reported an error.
        /// </summary>
        private List<string> _lstDatabases { get; set; }

        private SSDBConnection _dbConnection { get; set; }

        /// <summary>
        /// Password kept outside the document for the current connection; ShowChangeServer clears
        /// it to empty when the updated connection saves its password.
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// Replaced by a new instance on each pass of the private GetDatabases, so
        /// GetDatabases_Async captures the instance it started with.
        /// </summary>
        private dlgCallDatabaseProgress progressDialog { get; set; }

        //Marks if the work did not finish yet - maybe user closed dialog?
        private bool _userClosedDialog { get; set; }

        /// <summary>
        /// Read after the progress dialog closes to choose between recursing via ShowChangeServer
        /// and returning the dialog result.
        /// </summary>
        private bool _userClickedSwitchedServer { get; set; }

        /// <summary>
        /// Only ever set to true, in ShowChangeServer, so it stays true for later calls on the same
        /// instance once any change was accepted.
        /// </summary>
        private bool _userUpdatedDBConnection { get; set; }

        #endregion

        #region " ----------------- Public Properties ---------------------"

        public List<string> lstDatabases
        {
            get { return _lstDatabases; }
        }

        public bool UserUpdatedDBConnection
        {
            get { return _userUpdatedDBConnection; }
        }

        /// <summary>
        /// Holds the connection from an accepted server change, otherwise the one passed to
        /// GetDatabases.
        /// </summary>
        public SSDBConnection objUpdatedDBConnection
        {
            get { return _dbConnection; }
        }

        public string UpdatedSQLPassword
        {
            get { return _SQLPasswordNotSavedInDocument; }
        }

        #endregion


        //Event ProcessFinished used to communicate back to the progress dialog on UI thread when work on background thread finished
        public event Action<bool> OnProcessingFinished_WithReturnValue;

        /// <summary>
        /// Returns true only when the progress dialog finally closes with OK; an exception is
        /// logged, a warning is shown and false is returned.
        /// </summary>
        public bool GetDatabases(SSDBConnection dbConnection, string SQLPasswordNotSavedInDocument)
        {
            try
            {
                _userClosedDialog = false;
                _userClickedSwitchedServer = false;

                //Set local Connection object for Database connection
                _dbConnection = dbConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;

                if (GetDatabases())
                {
                    //Success
                    return true;
                }
                else
                {
                    //Cancelled by user
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Shared.ErrorTryingToEstablishConnection);
                return false;
            }
        }

        /// <summary>
        /// Each pass builds a fresh dialog, subscribes the handlers, shows it modally and blocks
        /// here until it closes.
        /// </summary>
        private bool GetDatabases()
        {
            try
            {
                _userClosedDialog = false;
                _userClickedSwitchedServer = false;

                //ProgressDialog Shows Progress bar
                progressDialog = new dlgCallDatabaseProgress(_dbConnection.SQLServerName);

                //Progress Dialog executes this code
                progressDialog.OnStartExecute += GetDatabases_Async;

                //Progress Dialog executes this code if user wants to switch Datbase
                progressDialog.OnShowChangeServer += ProgressDialog_OnUserClickedSwitchDatabase;

                //Progress Dialog executes this code if user Cancels while progress bar
                progressDialog.OnUserCanceled += ProgressDialog_OnUserCanceled;

                //Async Method reports results here
                OnProcessingFinished_WithReturnValue += progressDialog.OnProcessingFinished;

                // Owning the dialog with the Excel window makes it modal to Excel; the borrowed
                // handle is released once the dialog has closed.
                NativeWindow excelWrapperWindow = ExcelWorkbookUtilities.GetExcelWindow();
                var xlResult = progressDialog.ShowDialog(excelWrapperWindow);
                excelWrapperWindow.ReleaseHandle();

                // Unsubscribing before Dispose keeps the next recursive pass from also invoking
                // OnProcessingFinished on this disposed dialog, since the event lives on this
                // object.
                progressDialog.OnStartExecute -= GetDatabases_Async;
                progressDialog.OnShowChangeServer -= ProgressDialog_OnUserClickedSwitchDatabase;
                progressDialog.OnUserCanceled -= ProgressDialog_OnUserCanceled;
                OnProcessingFinished_WithReturnValue -= progressDialog.OnProcessingFinished;
                progressDialog.Dispose();

                // A switch request takes precedence over the dialog result. If the user cancels
                // the connection dialog, the connection is unchanged and the same server is simply
                // tried again; each switch nests one more call.
                if (_userClickedSwitchedServer)
                {
                    //Task communicates this value back asynchronously
                    //Show server selection dialog
                    ShowChangeServer();

                    //This is a recirsive call - check GetDatabases again.
                    if (GetDatabases())
                    {
                        //Success
                        return true;
                    }
                    else
                    {
                        //Cancelled by user
                        return false;
                    }
                }
                else
                {
                    //Task communicates this value back asynchronously
                    if (xlResult == DialogResult.OK)
                    {
                        //Success
                        return true;
                    }
                    else
                    {
                        //Cancelled by user
                        return false;
                    }
                }               
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Shared.ErrorTryingToEstablishConnection);
                return false;
            }
        }

        #region " -------------------Support Functions ---------------------"

        /// <summary>
        /// On OK copies the edited connection and password into this object; on any other result
        /// the current settings stay as they were.
        /// </summary>
        private void ShowChangeServer()
        {
            //Show the user the Database Server Settings dialog - for example the user choosed another 
            //Database or another user authentication (Database Server settings)

            try
            {
                dlgDatabaseConnection dialog = new dlgDatabaseConnection(_dbConnection, _SQLPasswordNotSavedInDocument, Globals.BrivaRelAddin.applicationMode, Globals.BrivaRelAddin.documentMode, false, true);
                // The Excel cursor is set to the default before and after the modal dialog.
                Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;
                NativeWindow excelWrapperWindow2 = ExcelWorkbookUtilities.GetExcelWindow();
                var xlResult = dialog.ShowDialog(excelWrapperWindow2);
                excelWrapperWindow2.ReleaseHandle();
                Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;

                if (dialog.DialogResult == DialogResult.OK)
                {
                    _dbConnection = dialog.objUpdatedDBConnection;

                    // With the password saved in the connection, the separately held password is
                    // cleared to empty.
                    if (dialog.objUpdatedDBConnection.SQLSavePassword)
                    {
                        _SQLPasswordNotSavedInDocument = "";
                    }
                    else
                    {
                        _SQLPasswordNotSavedInDocument = dialog.strSQLPasswordNotSavedInDocument;
                    }

                    _userUpdatedDBConnection = true;
                }
                dialog.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Shared.ErrorTryingToEstablishConnection);
            }
        }

        /// <summary>
        /// Declared async void, so the caller cannot observe failures; the try/catch here is the
        /// only place they are handled.
        /// </summary>
        public async void GetDatabases_Async()
        {
            //this starts something like a thread and remains non-blocking to UI thread
            //will be raised after work is finished on the threadpool thread (async!)

            try
            {

                string strDBError = "";
                bool processedSuccesfully = false;
                bool finishedReading = false;
                bool errorShown = false;
                // Later disposal checks refer to this captured instance rather than whatever
                // progressDialog points to by then.
                dlgCallDatabaseProgress currentDialog = progressDialog;

                while (!_userClosedDialog && !finishedReading && !currentDialog.IsDisposed)
                {
                    strDBError = "";

                    //Run the Code in parallel with UI Thread to show Progress bar
                    List<string> databases = null;
                    // The query runs on the thread pool while the UI thread keeps the dialog
                    // responsive; strDBError is filled by reference.
                    await Task.Run(() => { databases = Metadata.GetDatabases(ref strDBError, _dbConnection, _SQLPasswordNotSavedInDocument); });
                    // The dialog may be closed while awaiting; returning here avoids touching it
                    // or raising the finished event.
                    if (currentDialog.IsDisposed)
                        return;
                    _lstDatabases = databases;

                    // An empty error string counts as success; the continue re-tests the loop
                    // condition, which finishedReading now ends.
                    if (strDBError.Length == 0)
                    {
                        processedSuccesfully = true;
                        finishedReading = true;
                        continue;
                    }

                    processedSuccesfully = false;

                    // The error message box appears for the first failure only; later retries run
                    // without it.
                    if (!errorShown)
                    {
                        DialogResult result = MessageBox.Show(progressDialog, strDBError);
                        errorShown = true;
                    }

                    // Countdown from 7 to 1 at 100 ms per step, about 0.7 s, then 600 ms more, so
                    // roughly 1.3 s between attempts; closing or switching ends it early.
                    for (int i = 7; i > 0 && !_userClosedDialog && !currentDialog.IsDisposed; i--)
                    {
                        //Communicate back to progress dialog UI Thread
                        progressDialog.SetProgressText("Reading Databases ..." + i.ToString() + " seconds... you can close this dialog if you do not want to see all databses.");
                        progressDialog.Refresh();
                        await Task.Delay(100);
                    }

                    if (!currentDialog.IsDisposed)
                        currentDialog.SetProgressText("Wait a few more seconds... we're almost done");
                    await Task.Delay(600);
                }

                // Raised with false when the loop ended because the user closed or switched, and
                // with true after a successful read.
                if (OnProcessingFinished_WithReturnValue != null && !currentDialog.IsDisposed)
                {
                    //Communicate back to the progress dialog on UI thread
                    OnProcessingFinished_WithReturnValue(processedSuccesfully);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Shared.ErrorTryingToEstablishConnection);
            }
        }

        /// <summary>
        /// Setting both flags stops the retry loop and makes GetDatabases open the connection
        /// dialog after the progress dialog closes.
        /// </summary>
        private void ProgressDialog_OnUserClickedSwitchDatabase()
        {
            //Button is only visible in GetDatabaseDialog - when user AND background task are busy....
            try
            {
                _userClickedSwitchedServer = true;
                _userClosedDialog = true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.Shared.ErrorTryingToEstablishConnection);
            }
        }

        /// <summary>
        /// Only stops the retry loop; the return value still comes from the dialog's result.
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
                AddinUtilities.ShowWarningMsg(Resources.Shared.ErrorTryingToEstablishConnection);
            }
        }

        #endregion

    }
}
