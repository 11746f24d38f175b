/*
 * Runs one of two database tasks, import or submit, behind a small progress window and closes the
 * window when the task reports success, failure or cancellation. Every constructor funnels into
 * ProgressConstructor, which stores the workbook, task and options; the Load handler later reads
 * them, creates the task object, subscribes to its callbacks and starts it. The workbook's Saved
 * flag is recorded before the task starts and restored on success. Progress callbacks may arrive
 * on another thread, so label updates are marshalled through BeginInvoke.
 * DataWasSubmittedToDatabase becomes true only after a submit reports success.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.License;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public class dlgProgress : Form
    {
        private System.ComponentModel.IContainer components;
        private LinkLabel lnkCancel;
        private Label lblProgress;
        private PictureBox LoadingImage;

        public dlgProgress(enumProcessTasks Task)
        {
            ProgressConstructor(Task, null, "", false, false, "", null);
        }

        public dlgProgress(enumProcessTasks Task, string NewLicenseKey)
        {
            ProgressConstructor(Task, null, "", false, false, NewLicenseKey, null);
        }

        public dlgProgress(enumProcessTasks Task, SSWorkbook objSSWB, bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating)
        {
            ProgressConstructor(Task, objSSWB, "", bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, "", null);
        }

        public dlgProgress(enumProcessTasks Task, SSWorkbook objSSWB, bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating, string refreshOnlyThisFilter)
        {
            ProgressConstructor(Task, objSSWB, "", bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, "", refreshOnlyThisFilter);
        }

        public dlgProgress(enumProcessTasks Task, SSWorkbook objSSWB, string NewImportName, bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating)
        {
            ProgressConstructor(Task, objSSWB, NewImportName, bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, "", null);
        }

        /// <summary>
        /// Chooses which branch of dlgProgress_Load runs and which object receives cancel requests.
        /// </summary>
        public enum enumProcessTasks
        {
            ImportFromDatabase,
            SubmitToDatabase
        }

        private enumProcessTasks _SelectedTask { get; set; }
        private System.ComponentModel.BackgroundWorker _objBW { get; set; }
        private ImportFromDatabase _objImport { get; set; }
        private SubmitToDatabase _objSubmit { get; set; }
        private string _currentDesignerImportName { get; set; }
        private SSWorkbook _objSSWB { get; set; }
        /// <summary>
        /// Running total built from the deltas passed to SetCurrentProgress, not an absolute
        /// position.
        /// </summary>
        private int _iCurrentProgress { get; set; }
        private int _iMaxProgress { get; set; }
        private bool _bSaveAndRefreshDataForAllSheets { get; set; }
        private string _refreshOnlyThisFilter { get; set; }
        /// <summary>
        /// Workbook Saved flag captured just before the task starts, so OnSuccess can put it back
        /// after the task's edits.
        /// </summary>
        private bool _bWorkbookIsSaved { get; set; }
        private bool _switchEventsAndScreenupdating { get; set; }
        private string _newLicenseKey { get; set; }
        public bool DataWasSubmittedToDatabase { get; set; }
        public BrivaRelLicense BrivaRelLicense { get; internal set; }
        public SSLicenseInfo LicenseInfo { get; internal set; }

        /// <summary>
        /// InitializeComponent must run first because it creates lblProgress and hooks the Load
        /// event; the task itself starts only when Load fires, so every value stored here is in
        /// place by then. A null refreshOnlyThisFilter is what most constructors pass.
        /// </summary>
        public void ProgressConstructor(enumProcessTasks Task, SSWorkbook objSSWB, string CurrentDesignerImportName, bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating, string newLicenseKey, string refreshOnlyThisFilter)
        {
            InitializeComponent();
            _objSSWB = objSSWB;
            _SelectedTask = Task;
            _currentDesignerImportName = CurrentDesignerImportName;
            DataWasSubmittedToDatabase = false;
            _bSaveAndRefreshDataForAllSheets = bSaveAndRefreshDataForAllSheets;
            _switchEventsAndScreenupdating = switchEventsAndScreenupdating;
            _newLicenseKey = newLicenseKey;
            _refreshOnlyThisFilter = refreshOnlyThisFilter;

            _objBW = new System.ComponentModel.BackgroundWorker();
        }

        /// <summary>
        /// Both branches dereference _objSSWB, so a workbook must have been supplied; any exception
        /// is caught below and closes the form with DialogResult.Cancel.
        /// </summary>
        private void dlgProgress_Load(object sender, EventArgs e)
        {
            try
            {
                if (_SelectedTask == enumProcessTasks.ImportFromDatabase)
                {
                    LogHandler.LogInfoLevelDebug("Loading import data.", MethodBase.GetCurrentMethod().Name);
                    lblProgress.Text = "Loading import data.";
                    _bWorkbookIsSaved = _objSSWB.objWB.Saved; // save saved-status of AddInApp
                    _objImport = new ImportFromDatabase();
                    _objImport.OnSuccess += OnSuccess;
                    _objImport.OnFail += OnFail;
                    // Only success and failure are wired for import, so the label keeps the text
                    // set above until the form closes.
                    _objImport.Load(_objSSWB.objPersistedDocSettings, _objSSWB, _objSSWB.VBAAPI_ImportDataLoadedEventEnabled, _currentDesignerImportName, _bSaveAndRefreshDataForAllSheets, _switchEventsAndScreenupdating, _refreshOnlyThisFilter);
                }

                if (_SelectedTask == enumProcessTasks.SubmitToDatabase)
                {
                    LogHandler.LogInfoLevelDebug("Submitting data changes to database.", MethodBase.GetCurrentMethod().Name);
                    lblProgress.Text = "Submitting data changes to database.";
                    _bWorkbookIsSaved = _objSSWB.objWB.Saved; // save saved-status of AddInApp
                    _objSubmit = new SubmitToDatabase();
                    _objSubmit.OnSuccess += OnSuccess;
                    _objSubmit.OnFail += OnFail;
                    _objSubmit.OnCancel += OnCancel;
                    // Progress and cancel handlers are attached before PrepareExportToDatabase
                    // runs so no callback it raises is missed.
                    _objSubmit.OnSetMaxProgress += SetMaxProgress;
                    _objSubmit.OnSetCurrentProgress += SetCurrentProgress;
                    _objSubmit.OnSetProgressText += SetProgressText;
                    _objSubmit.PrepareExportToDatabase(_objSSWB.objPersistedDocSettings, _objSSWB, _bSaveAndRefreshDataForAllSheets);
                }


            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error while loading import or submitting data changes.");
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// Adds the delta to the running total: calls with 10 and then 5 leave 15, shown as "15/100
        /// rows updated." once the maximum is 100.
        /// </summary>
        public void SetCurrentProgress(int iCurrent)
        {
            _iCurrentProgress = _iCurrentProgress + iCurrent;
            this.RefreshProgress();
        }

        /// <summary>
        /// Replaces the maximum without resetting the current total.
        /// </summary>
        public void SetMaxProgress(int iMax)
        {
            _iMaxProgress = iMax;
            this.RefreshProgress();
        }

        private void SetProgressText(string strProgress)
        {
            // Set progress from another thread
            if (this.InvokeRequired == true)
            {
                // Queues the same call on the UI thread and returns at once; the returned
                // IAsyncResult is not waited on.
                IAsyncResult result = this.BeginInvoke(new MethodInvoker(() => { SetProgressText(strProgress); }));
            }
            else
            {
                lblProgress.Text = strProgress;
            }
        }

        private void RefreshProgress()
        {
            // Refresh progress from another thread
            if (this.InvokeRequired == true)
            {
                // Re-enters this method on the UI thread, where InvokeRequired is false and the
                // label is written.
                IAsyncResult result = this.BeginInvoke(new MethodInvoker(() => { RefreshProgress(); }));
            }
            else
            {
                lblProgress.Text = this._iCurrentProgress.ToString() + "/" + this._iMaxProgress.ToString() + " rows updated.";
            }
        }

        public void OnSuccess()
        {
            // Both enum values pass this check, so the Saved flag is restored after either task
            // succeeds.
            if (_SelectedTask == enumProcessTasks.SubmitToDatabase || _SelectedTask == enumProcessTasks.ImportFromDatabase)
            {
                _objSSWB.objWB.Saved = _bWorkbookIsSaved;  // restore saved-status of AddInApp
                if (_SelectedTask == enumProcessTasks.SubmitToDatabase)
                    DataWasSubmittedToDatabase = true;
            }

            this.Close();
        }

        /// <summary>
        /// Logs the error, shows it only while the form is not yet disposed, and closes the form in
        /// either case.
        /// </summary>
        public void OnFail(string strError)
        {
            LogHandler.LogInfoLevelDebug("Error during submit / import process. Error message: " + strError, MethodBase.GetCurrentMethod().Name);
            if (!this.IsDisposed)
            {
                AddinUtilities.ShowWarningMsg(this, strError);
            }

            this.Close();
        }

        /// <summary>
        /// Sets DialogResult to Cancel before the shared cleanup so the caller sees a cancelled
        /// result.
        /// </summary>
        public void OnCancel()
        {
            this.DialogResult = DialogResult.Cancel;
            CancelTask();
        }

        private void lnkCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CancelTask();
        }

        /// <summary>
        /// Only the task object created in dlgProgress_Load is non-null, so only that one is
        /// cleaned up or cancelled before the form closes.
        /// </summary>
        private void CancelTask()
        {
            if (_objImport != null) _objImport.CleanUp();
            if (_objSubmit != null) _objSubmit.CancelSubmitData();
            this.Close();
        }

        /// <summary>
        /// Releases designer components before the base form disposes its controls.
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
        /// Builds a fixed 350x110 dialog with no control box, so the Cancel link is the only
        /// control on the form that closes it; this is also where the Load event that starts the
        /// task is hooked.
        /// </summary>
        private void InitializeComponent()
        {
            this.lnkCancel = new LinkLabel();
            this.lblProgress = new Label();
            this.LoadingImage = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)this.LoadingImage).BeginInit();
            this.SuspendLayout();
            // 
            // lnkCancel
            // 
            this.lnkCancel.ActiveLinkColor = System.Drawing.Color.Gray;
            this.lnkCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lnkCancel.AutoSize = true;
            this.lnkCancel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lnkCancel.LinkBehavior = LinkBehavior.NeverUnderline;
            this.lnkCancel.LinkColor = System.Drawing.Color.Gray;
            this.lnkCancel.Location = new System.Drawing.Point(300, 90);
            this.lnkCancel.Name = "lnkCancel";
            this.lnkCancel.Size = new System.Drawing.Size(41, 13);
            this.lnkCancel.TabIndex = 1;
            this.lnkCancel.TabStop = true;
            this.lnkCancel.Text = "Cancel";
            this.lnkCancel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkCancel_LinkClicked);
            // 
            // lblProgress
            // 
            this.lblProgress.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblProgress.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lblProgress.Location = new System.Drawing.Point(12, 55);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(326, 30);
            this.lblProgress.TabIndex = 0;
            this.lblProgress.Text = "Loading import data.";
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LoadingImage
            // 
            this.LoadingImage.Image = (System.Drawing.Image)BrivaRel.Properties.Resources.ajaxloader;
            this.LoadingImage.Location = new System.Drawing.Point(159, 15);
            this.LoadingImage.Name = "LoadingImage";
            this.LoadingImage.Size = new System.Drawing.Size(32, 32);
            this.LoadingImage.SizeMode = PictureBoxSizeMode.CenterImage;
            this.LoadingImage.TabIndex = 2;
            this.LoadingImage.TabStop = false;
            // 
            // dlgProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(350, 110);
            this.ControlBox = false;
            this.Controls.Add(this.LoadingImage);
            this.Controls.Add(this.lnkCancel);
            this.Controls.Add(this.lblProgress);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgProgress";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.dlgProgress_Load);
            ((System.ComponentModel.ISupportInitialize)this.LoadingImage).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
