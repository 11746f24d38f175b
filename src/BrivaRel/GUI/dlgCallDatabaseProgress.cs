/*
 * A progress dialog for a database call whose work is driven by the caller through events. The
 * caller builds it with a server name, may set ProgressText, and subscribes to the events. Load
 * copies both strings into the labels, and Shown raises OnStartExecute, where the caller runs its
 * work. While the work runs it reports through SetProgressText and ends by calling
 * OnProcessingFinished, which closes the form with OK or Cancel. The Cancel button and the Change
 * Server link raise their own events and then close.
 */
using System;
using System.Windows.Forms;

namespace BrivaRel.GUI
{
    public partial class dlgCallDatabaseProgress : Form
    {
        public dlgCallDatabaseProgress(string SQLServerName)
        {
            try
            {
                // The name is only kept here; the label is filled in Load.
                _sqlServerName = SQLServerName;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Errors are logged and shown as a warning, not rethrown, so the caller still
                // receives a form object.
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in creating Database Progress Form. (MessageID: 0234)");
            }
        }

        public event Action OnStartExecute;
        public event Action OnShowChangeServer;
        public event Action OnUserCanceled;

        /// <summary>
        /// Text set through ProgressText before the form is shown reaches lblStatus only in Load;
        /// after that, SetProgressText updates the label directly.
        /// </summary>
        string _progressText { get; set; }
        string _sqlServerName { get; set; }

        public string ProgressText
        {
            get { return _progressText; }
            set { _progressText = value; }
        }

        private void dlgCallDatabaseProgress_Load(object sender, EventArgs e)
        {
            try
            {
                lblStatus.Text = _progressText;
                SetServerName(_sqlServerName);
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in creating Database Progress Form. (MessageID: 0234)");
            }
        }

        private void dlgCallDatabaseProgress_Shown(object sender, EventArgs e)
        {
            try
            {
                // Raising the event from Shown means the work starts only once the dialog is
                // visible. A handler must be attached before the form is shown, because the event
                // is raised without a null check.
                OnStartExecute();
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in Database Progress Form. (MessageID: 0236)");
            }
        }

        public void SetProgressText(string NewProgressText)
        {
            try
            {
                // Each progress step is also written to the info log.
                LogHandler.LogInfo(NewProgressText, System.Reflection.MethodBase.GetCurrentMethod().Name);
                _progressText = NewProgressText;
                lblStatus.Text = NewProgressText;
                // Pumps pending window messages so the new label text repaints, even when the work
                // runs on the UI thread.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in Database Progress Form. (MessageID: 0237)");
            }
        }

        public void SetServerName(string SQLServerName)
        {
            try
            {
                lblConnectingToSQLServer.Text = SQLServerName;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in Database Progress Form. (MessageID: 0352)");
            }
        }
        public void OnProcessingFinished(bool Result)
        {
            try
            {
                if (InvokeRequired) //If SQL Execution Happened in background.
                {
                    // Posts the same call to the UI thread without blocking the worker; the
                    // re-entered call then takes the else branch.
                    BeginInvoke(new MethodInvoker(delegate ()
                    {
                        OnProcessingFinished(Result);
                    }));
                }
                else
                {
                    // ShowDialog returns OK on success and Cancel on failure, the same result the
                    // Cancel button gives. A Cancel already set while the work ran is kept.
                    if (Result && this.DialogResult != DialogResult.Cancel)
                        this.DialogResult = DialogResult.OK;
                    else
                        this.DialogResult = DialogResult.Cancel;

                    // Ends the dialog; ShowDialog returns the result set just above.
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in closing Database Progress Form. (MessageID: 0238)");
            }
        }

        private void lnkChangeServer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The caller is told before the form closes. Closing a modal form this way makes
                // ShowDialog return Cancel.
                OnShowChangeServer();
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in changing the server. (MessageID: 0088)");
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The designer gives btnClose a Cancel DialogResult, so ShowDialog returns Cancel
                // after OnUserCanceled has run.
                OnUserCanceled();
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in closing Database Connectivity Progress Form. (MessageID: 0239)");
            }
        }
    }
}
