namespace BrivaRel
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GarvaNor;
using Properties;
using Process = System.Diagnostics.Process;


    /// <summary>
    /// Form for configuring the details of an Import Filter
    /// The user will enter a Name and a SQL query and should be able to preview the data
    /// </summary>
    public partial class dlgEditImportFilter : Form
    {
        #region Fields and Properties

        private List<BackgroundWorker> lstExecuteSQLBW = new List<BackgroundWorker>();

        /// <summary>
        /// Contains the BrivaRel AddIn Version
        /// </summary>
        private string BrivaRelAddInVersion { get; set; }

        /// <summary>
        /// If this value is null, then this is a new import filter being created
        /// If this value is NOT null, then we are editing an existing Import Filter Configuration
        /// </summary>
        private SSFilter _objImportFilterToUpdate { get; set; }

        /// <summary>
        /// A list of the existing Import Filters so we can make sure the user isn't creating an Import Filter Name that already exists
        /// </summary>
        private List<SSFilter> _lstExistingImportFilters { get; set; }

        /// <summary>
        /// If the user creates a new filter, or updates an existing filter, this property
        /// will be populated.  It is up to the caller of this class to examine this property.
        /// </summary>
        public SSFilter objUpdatedImportFilter { get; set; }

        private SSWorkbook _objSSWB { get; set; }

        private string _strErrorMsg { get; set; }



        #endregion

        #region Delegate declaration and event declaration
        public delegate void DelegateHideProgressBar();
        public event DelegateHideProgressBar OnHideProgressBar;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor if this dialog is to be used to update an existing saved query
        /// </summary>
        /// <param name="objCurrentSSWB"></param>
        /// <param name="objImportFilterToUpdate"></param>
        /// <param name="lstExistingImportFilters"></param>
        public dlgEditImportFilter(SSWorkbook objCurrentSSWB, SSFilter objImportFilterToUpdate, List<SSFilter> lstExistingImportFilters)
        {
            EditImportFilterConstructor(objCurrentSSWB, objImportFilterToUpdate, lstExistingImportFilters);
        }

        /// <summary>
        /// Constructor if this dialog is used to create a new saved query
        /// </summary>
        /// <param name="objCurrentSSWB"></param>
        /// <param name="lstExistingImportFilters"></param>
        public dlgEditImportFilter(SSWorkbook objCurrentSSWB, List<SSFilter> lstExistingImportFilters)
        {
            EditImportFilterConstructor(objCurrentSSWB, null, lstExistingImportFilters);
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Main constructor that is called by the overloaded constructors
        /// </summary>
        /// <param name="objCurrentSSWB"></param>
        /// <param name="objImportFilterToUpdate"></param>
        /// <param name="lstExistingImportFilters"></param>
        private void EditImportFilterConstructor(SSWorkbook objCurrentSSWB, SSFilter objImportFilterToUpdate, List<SSFilter> lstExistingImportFilters)
        {
            BrivaRelAddInVersion = AddinUtilities.GetSSAddInVersion();
            _objSSWB = objCurrentSSWB;

            // Null means a new filter is being created. btnOk_Click compares against this by
            // reference.
            _objImportFilterToUpdate = objImportFilterToUpdate;
            _lstExistingImportFilters = lstExistingImportFilters;

            //create a copy of the filter we are updating so we don't 
            //directly update the existing object until the calling code is ready to ask for the new updated version
            objUpdatedImportFilter = new SSFilter(_objImportFilterToUpdate);

            InitializeComponent();
        }

        private void dlgEditImport_Load(object sender, EventArgs e)
        {
            try
            {
              
                SSAddInSettings objSettings = AddinUtilities.GetAddInSettings();

                //set visibility of the link to the pricing page to upgrade to a Pro plan
                if (!Globals.SSAddIn.BrivaRelLicense.IsTrial())
                {
                    // The pro-plan link stays visible only for trial licenses.
                    picProFeatureTreeFilters.Visible = false;
                }

                //set the visibility of the Select First Row As Default component
                if (_objSSWB.objPersistedDocSettings.EnableMultiSelectImportFilter)
                {
                    chkFirstItemAsDefault.Visible = true;
                }
       
  
                //get the name for the passed import filter and put it 
                if (_objImportFilterToUpdate != null)
                {
                    // Each line break (\r\n, \n or \r) becomes one NewLine, so "A\nB" shows on two
                    // lines in the text box; tabs are kept. Only the text box gets this text, and OK
                    // saves what the text box holds.
                    String strSQLQuery = (Regex.Replace(_objImportFilterToUpdate.SQLQuery, @"\r\n|\n|\r", Environment.NewLine));
                    
                    txtName.Text = _objImportFilterToUpdate.FilterName;
                    chkExpandTopNode.Checked = _objImportFilterToUpdate.IsExpanded;
                    chkExpandedSelectedNodes.Checked = objUpdatedImportFilter.ExpandNodeTreesWithSelections;
                    chkFirstItemAsDefault.Checked = objUpdatedImportFilter.SelectFirstItemAsDefaultSelection;
                    txtSQLQuery.Text = strSQLQuery;
         
                   
                }
                else //put a sample query in if we are creating a new query
                {
                    txtName.Text = Resources.txtName_Text;
                    string strSQLSample = @"/*new widgets by body style*/" + Environment.NewLine +
                                             "SELECT [body_style],[widget_name],[name],[price],[msrp]" + Environment.NewLine +
                                      "FROM [sales].[fnGetNewWidgetsByDate]('" + Resources.strWindowsLoginToken + "','20120401','') " + Environment.NewLine +
                                         "ORDER BY [body_style]" + Environment.NewLine +
                                                ",[widget_name]";
                    txtSQLQuery.Text = strSQLSample;
                }

                // This must be set before ThreadSafeHideProgressBar is used, since it is the
                // delegate that method passes to Invoke.
                OnHideProgressBar = HideProgressBar;
            

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.errorOpeningImportFilterDataSource);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {

            try
            {

                //dont allow them to use a name of a view that already exists
                String strName = txtName.Text;
                SSFilter objExistingImportFilter = _lstExistingImportFilters.Find(x => x.FilterName == strName);
                // Renaming is blocked only when the name belongs to a different filter. The filter
                // being edited may keep its own name (reference comparison). Names are compared
                // exactly, so "Sales" and "sales" are treated as different.
                if (objExistingImportFilter != null && objExistingImportFilter != _objImportFilterToUpdate)
                {
                    AddinUtilities.ShowWarningMsg(Resources.FilterNameAlreadyInUse);
                    return;
                }

                //if were just previewing formatting, we close
                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.Production
                   || _objSSWB.objDocumentUserMode == SSDocumentMode.UserMode)
                {
                    DialogResult = DialogResult.OK;
                    this.Hide();
                    Close();
                }

                DialogResult = DialogResult.OK;
                //update the filter with the new config settings
                objUpdatedImportFilter.FilterName = txtName.Text;
                objUpdatedImportFilter.IsExpanded = chkExpandTopNode.Checked;
                objUpdatedImportFilter.ExpandNodeTreesWithSelections = chkExpandedSelectedNodes.Checked;
                objUpdatedImportFilter.SelectFirstItemAsDefaultSelection = chkFirstItemAsDefault.Checked;
                objUpdatedImportFilter.SQLQuery = txtSQLQuery.Text;

                //if we are creating a new import filter, set FilterOrder to the count +1 of the existing filters
                if (_objImportFilterToUpdate == null)
                {
                    // Example: with 3 existing filters, the new one gets FilterOrder 4.
                    objUpdatedImportFilter.FilterOrder = _lstExistingImportFilters.Count + 1;
                }

                this.Hide();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.ErrorSavingTreeFilter);
            }
        }

        /// <summary>
        /// If user chooses to cancel the dialog, then we set the status to cancel, and close the form
        /// without further validation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                this.Hide();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.errorOccurredCanceling);
            }
        }

        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                //Create a new Dictionary<string,string> to populate the lstAvailableParamters
                Dictionary<string, string> dctCustomQueryParameterInfo = new Dictionary<string, string>();

                // The parameter dialog lists filters from the active workbook, which is looked up
                // fresh here rather than taken from _objSSWB.
                SSWorkbook objCurrentWB = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                //get the import filters and the visible sheets as a list
                List<String> lstVisibleSheetsInWorkbook = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();

                dlgInsertParameter frmInsertCellparm = new dlgInsertParameter(dctCustomQueryParameterInfo, objCurrentWB.objPersistedDocSettings.lstSSImportFilters, lstVisibleSheetsInWorkbook, objCurrentWB.GetImportFilterControl(true)._TreeFilterGroupParameters, dlgInsertParameter.InsertFromDialog.TreeFilters);

                DialogResult dlgResult = frmInsertCellparm.ShowDialog();
                if (frmInsertCellparm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    //insert the parameter at the cursor position of the query
                    this.txtSQLQuery.Paste(frmInsertCellparm.InsertedParameter);
                    this.txtSQLQuery.Focus();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.errorLinkInsertParameters);
            }
        }

        private void dlgEditImportFilter_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The workbook flag is cleared however the dialog closes, whether by OK, Cancel or the
            // window's close button.
            this._objSSWB.UpdateIsImportIntoCellBeingSelected(false);
        }


        private void ThreadSafeHideProgressBar()
        {
            // Invoke blocks the calling thread until HideProgressBar has run on the UI thread.
            object result = this.Invoke(OnHideProgressBar);
        }
        private void HideProgressBar()
        {
            this.progressBar.Hide();
        }

        #region btn execute sql and stop

        private void btnExecute_Click(object sender, System.EventArgs e)
        {

            try
            {
                // Resetting from the text box drops any substitutions left by an earlier preview
                // run.
                objUpdatedImportFilter.SQLQuery = txtSQLQuery.Text;

                var bwExecuteSQL = new BackgroundWorker();
                bwExecuteSQL.WorkerSupportsCancellation = true;
                bwExecuteSQL.RunWorkerCompleted += bwExecuteSQL_RunWorkerCompleted;
                bwExecuteSQL.DoWork += bwExecuteSQL_DoWork;
                // Every worker started is kept so Stop can reach all of them. Entries are never
                // removed.
                lstExecuteSQLBW.Add(bwExecuteSQL);
                progressBar.Show();
                // Each run shows the shared progress bar, and whichever run completes first hides
                // it, even if others are still running.
                bwExecuteSQL.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.ErrorOccurredExecutingSQL);
            }
        }


        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                // Handlers are detached before CancelAsync because DoWork never checks
                // CancellationPending. The query still runs to the end on its thread, but its
                // result can no longer reach the grid.
                foreach (BackgroundWorker bwExecuteSQL in lstExecuteSQLBW)
                {
                    bwExecuteSQL.RunWorkerCompleted -= bwExecuteSQL_RunWorkerCompleted;
                    bwExecuteSQL.DoWork -= bwExecuteSQL_DoWork;
                    bwExecuteSQL.CancelAsync();
                }

                progressBar.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.errorStopSQLExecution);
            }
        }
        #endregion

        #region picProFeature
        private void picProFeatureTreeFilters_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(@"https://addin-vendor.example/pricing/#compare?plan=" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error attempting to go to the pricing page while clicking on pro plan link.");
            }
        }
        #endregion

        #endregion

        #region Background Worker

        private void bwExecuteSQL_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ((BackgroundWorker)sender).DoWork -= bwExecuteSQL_DoWork;
                ExecuteSQLQueryResponse objResponse = new ExecuteSQLQueryResponse();


                string strErrorMessage = "";

                // replace [USER] with the Windows Login
                if  (objUpdatedImportFilter.SQLQuery.Contains(Resources.strWindowsLoginToken))
                {
                    // The placeholder is replaced only in the working copy. btnExecute_Click and
                    // btnOk_Click both reload SQLQuery from the text box, so the saved query keeps
                    // the placeholder.
                    objUpdatedImportFilter.SQLQuery = objUpdatedImportFilter.SQLQuery.Replace(Resources.strWindowsLoginToken,
                    '[' + AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin + ']');
                }


                string strDynamicParameters = "";
                List<CellParameter> lstCellParameters = CellParameter.GetCellParametersInQuery(objUpdatedImportFilter.SQLQuery, txtName.Text, ref strDynamicParameters);
                // Only the cell parameters whose query name equals this filter's name are
                // substituted.
                objUpdatedImportFilter.SQLQuery = CellParameter.InsertCellParameterValues(objUpdatedImportFilter.SQLQuery, lstCellParameters.FindAll(x => x.strSQLQyeryName == txtName.Text));


                if (strDynamicParameters.Length> 0)
                {
                    // The result here is the dynamic parameter text, not an
                    // ExecuteSQLQueryResponse, and no query is run. The completed handler shows
                    // it as the error message.
                    e.Result = strDynamicParameters;
                    this._strErrorMsg = strDynamicParameters;
                    return;
                }
                //get the columns and data and store it in a DataGridView
                BrivaRel.Database.ExecuteSQL.GetColumnsAndData(objUpdatedImportFilter.SQLQuery, 1000, ref objResponse, ref strErrorMessage, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, _objSSWB.objPersistedDocSettings.DatabaseConnection, _objSSWB.SQLPasswordNotSavedInDocument);


                e.Result = objResponse;
                // This field is shared by every worker and is read by the completed handler on the
                // UI thread.
                this._strErrorMsg = strErrorMessage;

              

            }
            catch (Exception ex)
            {
                //if we get a TimeOutException, then set it
                //otherwise show user that there was a problem getting the SQL configuration
                Globals.SSAddIn.Application.StatusBar = false;
                // Excel's status bar and cursor are restored before the warning is shown.
                Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // A timeout gets its own message. Every other failure gets the generic SQL error.
                if (ex is TimeoutException)
                    AddinUtilities.ShowWarningMsg(Resources.DatabaseNotResponding);
                else
                    AddinUtilities.ShowWarningMsg(Resources.ErrorOccurredExecutingSQL);
            }
        }



        private void bwExecuteSQL_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                //execute the RunWorkCompleted on the main thread
                var worker = (BackgroundWorker)sender;
                worker.RunWorkerCompleted -= bwExecuteSQL_RunWorkerCompleted;
                if (this.InvokeRequired)
                {
                    // BackgroundWorker can raise this event off the UI thread here. When it does,
                    // the call is re-queued onto the UI thread and this pass ends. Removing the
                    // handler twice is harmless.
                    this.BeginInvoke((MethodInvoker)(() => bwExecuteSQL_RunWorkerCompleted(sender, e)));
                    return;
                }

              // A null result means DoWork threw and its catch already showed a warning, so only
              // the progress bar is hidden.
              if (e.Result == null)
                {
                    progressBar.Hide();
                    return;
                }

                // Stop can cancel a worker after its completion call was queued above. That result
                // is discarded here instead of reaching the grid.
                if (worker.CancellationPending)
                {
                    progressBar.Hide();
                    return;
                }

                if (_strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowInfoMsg(_strErrorMsg);
                    progressBar.Hide();
                    return;
                }

                ExecuteSQLQueryResponse objResponse = (ExecuteSQLQueryResponse)e.Result;



                DataSet objDataSet = new DataSet();

                DataTable dtbl = objDataSet.Tables.Add(Resources.QuerytResults);

                foreach (SSColumnInfo objSSColumnInfo in objResponse.lstColumns)
                {
                    dtbl.Columns.Add(objSSColumnInfo.ColumnName);
                }

                foreach (DCR objDCR in objResponse.lstDataRows)
                {
                    // Columns are created untyped and every value is stored as a string. A row
                    // with more values than columns makes Rows.Add throw, which lands in the catch
                    // below.
                    var strFieldValues = new string[objDCR.C.Count];

                    for (var i = 0; i < objDCR.C.Count; i++)
                    {
                        //create an array of the values of the DCR for this row
                        strFieldValues[i] = objDCR.C[i].V;

                    }

                    //populate theh rows object with the values
                    DataRow row = dtbl.Rows.Add(strFieldValues);
                }

                //populate the grid that executed the query
                gridResults.DataSource = dtbl;
                gridResults.AutoResizeColumns();
                progressBar.Hide();



                //warn the user if the SQL returned no BrivaRel Primary Keys
                if (objResponse.lstColumns.FindAll(x => (String.Equals(x.ColumnName,Properties.Resources.SSUniqueKey, StringComparison.CurrentCulture))
                  || string.Equals(x.ColumnName, Properties.Resources.SSUniqueKey2, StringComparison.CurrentCulture)).Count != 1)
                {
                    DialogResult msgResult = MessageBox.Show(Resources.TheSystemCouldNotLocateTheSSUniqueKeyInTheResultSetGeneratedFromTheQueryDetails);
                }

                //see if the user is not licensed to use the BrivaRel Helper Functions

                int intSSHelperFuncCount = objResponse.lstColumns.FindAll( x => x.ColumnName.Length >= 8 && 
                                string.Equals(x.ColumnName.Substring(0, 8), "SSHFuncs", StringComparison.CurrentCulture)).Count;

                if (intSSHelperFuncCount > 0)
                {
                    if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.BrivaRelHelperFunctions))
                    {
                        LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.BrivaRelHelperFunctions);
                    }
                }


            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.ErrorShowingDataGrid);
            }
           
        }
      
        #endregion
    }

}
