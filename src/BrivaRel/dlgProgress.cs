/*
 * Shows a small progress window that runs one database task against an Excel workbook, either an
 * import or a submit, and reports the outcome through public flags. Every constructor passes its
 * arguments to ProgressConstructor, which builds the controls and stores the settings. The work
 * starts only when the form's Load event fires. The task objects call back into OnSuccess, OnFail
 * and OnCancel, and the submit task also pushes progress counts and text; each label update is
 * marshalled onto the form's thread. The workbook's Saved flag is captured before the task starts
 * and restored on success.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor.Data;
using BrivaRel;
using System.Data.SqlClient;
using BrivaRel.License;

namespace BrivaRel
{
    public class dlgProgress : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel lnkCancel;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.PictureBox LoadingImage;

        public dlgProgress(enumProcessTasks Task)
        {
            ProgressConstructor(Task, null, "", false, false, "", null, null);
        }

        /// <summary>
        /// Stores only the license key; the workbook stays null and the import name and filter are
        /// empty or null.
        /// </summary>
        public dlgProgress(enumProcessTasks Task, string NewLicenseKey)
        {
            ProgressConstructor(Task, null, "", false, false, NewLicenseKey, null, null);
        }

        public dlgProgress(enumProcessTasks Task, SSWorkbook objSSWB, bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating, List<string> sheetsPreLoadingScriptToExecute = null)
        {
            ProgressConstructor(Task, objSSWB, "", bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, "", null, sheetsPreLoadingScriptToExecute);
        }

        public dlgProgress(enumProcessTasks Task, SSWorkbook objSSWB, bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating, 
            string refreshOnlyThisFilter, List<string> sheetsPreLoadingScriptToExecute)
        {
            ProgressConstructor(Task, objSSWB, "", bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, "", refreshOnlyThisFilter, sheetsPreLoadingScriptToExecute);
        }

        /// <summary>
        /// NewImportName is passed on as CurrentDesignerImportName, which dlgProgress_Load later
        /// hands to ImportFromDatabase.Load.
        /// </summary>
        public dlgProgress(enumProcessTasks Task, SSWorkbook objSSWB, string NewImportName, bool bSaveAndRefreshDataForAllSheets,
             bool switchEventsAndScreenupdating, List<string> sheetsPreLoadingScriptToExecute)
        {
            ProgressConstructor(Task, objSSWB, NewImportName, bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, "", null, sheetsPreLoadingScriptToExecute);
        }

        private enumProcessTasks _SelectedTask { get; set; }
        private BackgroundWorker _objBW { get; set; }
        private ImportFromDatabase _objImport { get; set; }
        private SubmitToDatabase _objSubmit { get; set; }
        private string _currentDesignerImportName { get; set; }
        private SSWorkbook _objSSWB { get; set; }
        public bool DataWasSubmittedToDatabase { get; set; }
        /// <summary>
        /// Set by OnFail or by an exception in dlgProgress_Load; callers read it after the form
        /// closes.
        /// </summary>
        public bool TaskFailed { get; set; }
        /// <summary>
        /// Running total that SetCurrentProgress builds up from increments.
        /// </summary>
        private int _iCurrentProgress { get; set; }
        private int _iMaxProgress { get; set; }
        private bool _bSaveAndRefreshDataForAllSheets { get; set; }
        private string _refreshOnlyThisFilter { get; set; }
        /// <summary>
        /// Holds the workbook's Saved state from before the task starts, so OnSuccess can put it
        /// back.
        /// </summary>
        private bool _bWorkbookIsSaved { get; set; }
        private bool _switchEventsAndScreenupdating { get; set; }
        private string _newLicenseKey { get; set; }
        private List<string> _sheetsPreLoadingScriptToExecute { get; set; }
        public BrivaRelLicense BrivaRelLicense { get; internal set; }
        public SSLicenseInfo LicenseInfo { get; internal set; }

        /// <summary>
        /// Shared body of all constructors. InitializeComponent runs first so the labels exist
        /// before Load writes to them. Both result flags are reset to false, so each dialog starts
        /// with no failure and no submit recorded.
        /// </summary>
        public void ProgressConstructor(enumProcessTasks Task, SSWorkbook objSSWB, string CurrentDesignerImportName, bool bSaveAndRefreshDataForAllSheets,
            bool switchEventsAndScreenupdating, string newLicenseKey, string refreshOnlyThisFilter, List<string> sheetsPreLoadingScriptToExecute = null)
        {
            InitializeComponent();

            _objSSWB = objSSWB;
            _SelectedTask = Task;
            _currentDesignerImportName = CurrentDesignerImportName;
            DataWasSubmittedToDatabase = false;
            TaskFailed = false;

            _bSaveAndRefreshDataForAllSheets = bSaveAndRefreshDataForAllSheets;
            _switchEventsAndScreenupdating = switchEventsAndScreenupdating;
            _newLicenseKey = newLicenseKey;
            _refreshOnlyThisFilter = refreshOnlyThisFilter;
            _sheetsPreLoadingScriptToExecute = sheetsPreLoadingScriptToExecute;
            _objBW = new BackgroundWorker();
        }


        /// <summary>
        /// Handlers are attached before Load or PrepareExportToDatabase is called, so a callback
        /// raised during that call still reaches this form. Only the submit task wires cancel and
        /// progress events; an import reports just success or failure.
        /// </summary>
        private void dlgProgress_Load(object sender, EventArgs e)
        {
            try
            {
                if (_SelectedTask == enumProcessTasks.ImportFromDatabase)
                {
                    LogHandler.LogInfoLevelDebug("Import from database", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    lblProgress.Text = "Import from database";
                    _bWorkbookIsSaved = ((Excel.Workbook)_objSSWB.objWB).Saved;
                    _objImport = new ImportFromDatabase();
                    _objImport.OnSuccess += new ImportFromDatabase.Success(OnSuccess);
                    _objImport.OnFail += new ImportFromDatabase.Fail(OnFail);
                    _objImport.Load(_objSSWB.objPersistedDocSettings, _objSSWB, _objSSWB.VBAAPI_ImportDataLoadedEventEnabled, _currentDesignerImportName, _bSaveAndRefreshDataForAllSheets,
                                    _switchEventsAndScreenupdating, _refreshOnlyThisFilter, _sheetsPreLoadingScriptToExecute);
                }
                if (_SelectedTask == enumProcessTasks.SubmitToDatabase)
                {
                    LogHandler.LogInfoLevelDebug("Submit To Database", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    lblProgress.Text = "Submit To Database";
                    _bWorkbookIsSaved = ((Excel.Workbook)_objSSWB.objWB).Saved;
                    _objSubmit = new SubmitToDatabase();
                    _objSubmit.OnSuccess += new SubmitToDatabase.Success(OnSuccess);
                    _objSubmit.OnFail += new SubmitToDatabase.Fail(OnFail);
                    _objSubmit.OnCancel += new SubmitToDatabase.Cancel(OnCancel);
                    _objSubmit.OnSetMaxProgress += new SubmitToDatabase.SetMaxProgress(SetMaxProgress);
                    _objSubmit.OnSetCurrentProgress += new SubmitToDatabase.SetCurrentProgress(SetCurrentProgress);
                    _objSubmit.OnSetProgressText += new SubmitToDatabase.SetProgressText(SetProgressText);
                    _objSubmit.PrepareExportToDatabase(_objSSWB.objPersistedDocSettings, _objSSWB, _bSaveAndRefreshDataForAllSheets);


                }
            }
            catch (Exception err)
            {
                // Any exception while starting the task closes the dialog with DialogResult OK but
                // TaskFailed set, so callers must check TaskFailed rather than the dialog result.
                AddinUtilities.HandleError(err.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error has occurred. Please refer to the SQL Spreads log file for more information.");
                TaskFailed = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }


        }

        /// <summary>
        /// Adds iCurrent to the running count instead of replacing it, so each call is an
        /// increment: after SetMaxProgress(10) and three calls with 1, the label reads 3 of 10
        /// Completed.
        /// </summary>
        public void SetCurrentProgress(int iCurrent)
        {
            _iCurrentProgress = _iCurrentProgress + iCurrent;
            RefreshProgress();
        }

        public void SetMaxProgress(int iMax)
        {
            _iMaxProgress = iMax;
            RefreshProgress();
        }

        private void SetProgressText(string strProgress)
        {

            // From another thread this re-posts itself to the UI thread and returns, so the label
            // is only written on the thread that owns it.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() => SetProgressText(strProgress)));
                return;
            }
            lblProgress.Text = strProgress;
        }

        private void RefreshProgress()
        {
            // Same marshalling as SetProgressText, so the submit task can report progress from any
            // thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() => RefreshProgress()));
                return;
            }
            // Both counters start at zero, so the label reads 0 of 0 Completed until
            // SetMaxProgress and SetCurrentProgress have been called.
            lblProgress.Text = _iCurrentProgress.ToString() + " of " + _iMaxProgress.ToString() + " Completed";
        }

        /// <summary>
        /// Success is reported only through the flags and the closing of the form; DialogResult is
        /// not set here.
        /// </summary>
        public void OnSuccess()
        {
            // Both tasks put back the Saved flag recorded in dlgProgress_Load.
            if (_SelectedTask == enumProcessTasks.ImportFromDatabase || _SelectedTask == enumProcessTasks.SubmitToDatabase)
            {
                ((Excel.Workbook)_objSSWB.objWB).Saved = _bWorkbookIsSaved;
                // Only a completed submit marks data as written; an import leaves
                // DataWasSubmittedToDatabase false.
                if (_SelectedTask == enumProcessTasks.SubmitToDatabase)
                {
                    DataWasSubmittedToDatabase = true;
                }
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
                return;
            }
            this.Close();
        }

        public void OnFail(string strError)
        {
            // The failure flag is set before any disposed check, so it is recorded even if the
            // form is already gone. The warning is skipped for a blank message or a disposed form,
            // but the close is still attempted.
            TaskFailed = true;
            LogHandler.LogInfoLevelDebug("Error:" + strError, System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (!this.IsDisposed)
            {
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    if (this.InvokeRequired)
                    {
                        this.BeginInvoke(new Action(() => AddinUtilities.ShowWarningMsg(this, strError)));
                    }
                    else
                    {
                        AddinUtilities.ShowWarningMsg(this, strError);
                    }
                }
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => this.Close()));
                return;
            }
            this.Close();
        }

        /// <summary>
        /// Raised by the submit task; it sets DialogResult to OK before closing, whereas the Cancel
        /// link closes without setting it.
        /// </summary>
        public void OnCancel()
        {
            DialogResult = DialogResult.OK;
            CancelTask();
        }

        private void lnkCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CancelTask();
        }

        /// <summary>
        /// Stops whichever task dlgProgress_Load created, then closes. Both fields are null-checked
        /// because each Load branch assigns only one of them.
        /// </summary>
        private void CancelTask()
        {
            if (_objImport != null)
                _objImport.CleanUp();
            if (_objSubmit != null)
                _objSubmit.CancelSubmitData();

            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only when disposing is true, then lets the base form
            // release its own resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed dialog with no title-bar buttons, leaving the Cancel link as the
        /// visible way to close it. It also hooks dlgProgress_Load, which is what starts the task.
        /// </summary>
        private void InitializeComponent()
        {
            this.lnkCancel = new System.Windows.Forms.LinkLabel();
            this.lblProgress = new System.Windows.Forms.Label();
            this.LoadingImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.LoadingImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lnkCancel
            // 
            this.lnkCancel.ActiveLinkColor = System.Drawing.Color.Gray;
            this.lnkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkCancel.AutoSize = true;
            this.lnkCancel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkCancel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkCancel.LinkColor = System.Drawing.Color.Gray;
            this.lnkCancel.Location = new System.Drawing.Point(258, 100);
            this.lnkCancel.Name = "lnkCancel";
            this.lnkCancel.Size = new System.Drawing.Size(43, 15);
            this.lnkCancel.TabIndex = 0;
            this.lnkCancel.TabStop = true;
            this.lnkCancel.Text = "Cancel";
            this.lnkCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCancel_LinkClicked);
            // 
            // lblProgress
            // 
            this.lblProgress.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProgress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblProgress.Location = new System.Drawing.Point(12, 62);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(289, 23);
            this.lblProgress.TabIndex = 1;
            this.lblProgress.Text = "Import from database";
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LoadingImage
            // 
            this.LoadingImage.Image = global::BrivaRel.Properties.Resources.ajaxloader;
            this.LoadingImage.Location = new System.Drawing.Point(139, 20);
            this.LoadingImage.Name = "LoadingImage";
            this.LoadingImage.Size = new System.Drawing.Size(32, 32);
            this.LoadingImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.LoadingImage.TabIndex = 2;
            this.LoadingImage.TabStop = false;
            // 
            // dlgProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(313, 124);
            this.ControlBox = false;
            this.Controls.Add(this.LoadingImage);
            this.Controls.Add(this.lnkCancel);
            this.Controls.Add(this.lblProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgProgress";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.dlgProgress_Load);
            ((System.ComponentModel.ISupportInitialize)(this.LoadingImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Selects which branch dlgProgress_Load runs and which result flags OnSuccess sets.
        /// </summary>
        public enum enumProcessTasks
        {
            ImportFromDatabase,
            SubmitToDatabase
        }
    }
}
