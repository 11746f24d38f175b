/*
 * Creates or edits one SQL query import setting for a workbook. When the form loads, its controls
 * are filled either from the setting being edited or, for a new import, from the active Excel
 * selection. While the form is open it listens to the workbook's import-into-cell address event,
 * so the user can pick the target cell by clicking in Excel. OK validates the name, writes the
 * control values into objUpdatedSSImportSetting and puts that object into the caller's list.
 * Execute runs the query on a BackgroundWorker and shows the rows in a preview grid on the UI
 * thread. OK, Cancel and FormClosed each remove the address subscription and clear the workbook's
 * cell-picking flag.
 */
using Microsoft.Office.Interop.Excel;
using BrivaRel;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditImport : Form
    {
        // PRIVATE DATA
        private CloseEditImport FormClosedEvent;

        /// <summary>
        /// Load points the delegate field at HideProgressBar, and ThreadSafeHideProgressBar invokes
        /// it on the UI thread. Load assigns the field rather than combining with it, so any
        /// handler added through OnHideProgressBar before Load is dropped.
        /// </summary>
        public delegate void DelegateHideProgressBar();
        private DelegateHideProgressBar _delegateHideProgressBar;
        /// <summary>
        /// Execute adds every worker it starts to this list, and nothing removes them, so Stop also
        /// reaches workers that have already finished.
        /// </summary>
        private List<BackgroundWorker> lstExecuteSQLBW = new List<BackgroundWorker>();

        // CONSTRUCTORS
        public dlgEditImport(SSWorkbook objCurrentSSWB, SSImportSetting objSelectedImportSettings, List<SSImportSetting> lstUpdatedSSImportSetting)
        {
            // Edits an existing setting; OK puts the new object at the edited setting's position
            // in the list.
            EditImportConstructor(objCurrentSSWB, objSelectedImportSettings, lstUpdatedSSImportSetting);
        }
        public dlgEditImport(SSWorkbook objCurrentSSWB, List<SSImportSetting> lstUpdatedSSImportSetting)
        {
            // Passing null marks a new import: Load fills in defaults from the Excel selection and
            // OK appends to the list instead of replacing an entry.
            EditImportConstructor(objCurrentSSWB, null, lstUpdatedSSImportSetting);
        }

        // EVENTS
        public event CloseEditImport OnCloseEditImport
        {
            // Handlers are stored in FormClosedEvent, which FormClosed invokes only when the close
            // reason is UserClosing.
            add { FormClosedEvent = (CloseEditImport)System.Delegate.Combine(FormClosedEvent, value); }
            remove { FormClosedEvent = (CloseEditImport)System.Delegate.Remove(FormClosedEvent, value); }
        }
        public event DelegateHideProgressBar OnHideProgressBar
        {
            add { _delegateHideProgressBar = (DelegateHideProgressBar)System.Delegate.Combine(_delegateHideProgressBar, value); }
            remove { _delegateHideProgressBar = (DelegateHideProgressBar)System.Delegate.Remove(_delegateHideProgressBar, value); }
        }

        /// <summary>
        /// The dialog passes itself to the handler, so a subscriber can read
        /// objUpdatedSSImportSetting and lstUpdatedSSImportSetting afterwards.
        /// </summary>
        public delegate void CloseEditImport(dlgEditImport sender);

        // PROPERTIES
        public SSImportSetting objUpdatedSSImportSetting { get; set; }
        /// <summary>
        /// Null when the dialog creates a new import. Otherwise this is the entry in
        /// lstUpdatedSSImportSetting that OK replaces.
        /// </summary>
        public SSImportSetting objPreviousSSImportSetting { get; set; }
        /// <summary>
        /// This is the caller's list, changed in place by OK; no copy is made.
        /// </summary>
        public List<SSImportSetting> lstUpdatedSSImportSetting { get; set; }
        public SSWorkbook objSSWB { get; set; }
        /// <summary>
        /// Holds the IDs of designer settings the user agreed to erase while picking a target
        /// sheet. They stay local until OK copies them into
        /// objSSWB.lstSSDesignerSettingsToBeDeleted, so Cancel drops them.
        /// </summary>
        private List<Guid> _lstSSDesignerSettingsToBeDeletedFromEditImport { get; set; }
        private String BrivaRelAddInVersion { get; set; }
        private Boolean IsTreeViewPopulated { get; set; }
        private Boolean UsersCanCreateSQLQueryImports { get; set; }
        /// <summary>
        /// Parameter values kept between Execute runs. They seed the values dialog and are read by
        /// the worker thread.
        /// </summary>
        private Dictionary<String, String> _lstParameterValues { get; set; }
        /// <summary>
        /// Written by the worker on its thread and read by the completion handler on the UI thread.
        /// </summary>
        private String _strErrorMsg { get; set; }

        // METHODS
        private void EditImportConstructor(SSWorkbook objCurrentSSWB, SSImportSetting objSelectedImportSettings, List<SSImportSetting> lstSSImportSetting)
        {
            objSSWB = objCurrentSSWB;
            _lstSSDesignerSettingsToBeDeletedFromEditImport = new List<Guid>();
            lstUpdatedSSImportSetting = lstSSImportSetting;
            BrivaRelAddInVersion = AddinUtilities.GetSSAddInVersion();
            objPreviousSSImportSetting = objSelectedImportSettings;
            // A fresh object, not a copy of the previous setting. Execute also writes the query
            // text and minimum rows into it so the worker can read them.
            objUpdatedSSImportSetting = new SSImportSetting();
            UsersCanCreateSQLQueryImports = true;
            _lstParameterValues = new Dictionary<String, String>();

            // The subscription is made at construction, before the form is shown. OK, Cancel and
            // FormClosed each remove it again.
            objSSWB.OnImportIntoCellAddressChanged += UpdateControl_ImportIntoCell;
            Font = new System.Drawing.Font("Calibri", 11F);
            InitializeComponent();
        }

        private void dlgEditImport_Load(Object sender, EventArgs e)
        {
            try
            {
                // Form.Size includes the border and caption, so this makes the outer window as
                // large as the designed client area, 873 by 800.
                this.Size = new System.Drawing.Size(this.ClientRectangle.Width, this.ClientRectangle.Height);

                SSAddInSettings settings = AddinUtilities.GetAddInSettings();

                if (objPreviousSSImportSetting != null)
                {
                    // Stored SQL text may use any line-break form. Converting every match of
                    // strAnyNewLine to Environment.NewLine makes the multiline TextBox show real
                    // line breaks.
                    String strFixedSQLText = Regex.Replace(objPreviousSSImportSetting.SQLQueryText, Resources.strAnyNewLine, Environment.NewLine);

                    // The setting stores a managed sheet name, not the visible one. This maps it
                    // back to the current worksheet name so the target reads as sheet!cell, the
                    // form OK later splits on '!'.
                    String strSQLQueryName = SSStaticSheetNamesExtensions.GetWorksheetName(objSSWB.objPersistedDocSettings.lstSSManagedSheetNames, objSSWB.objWB, objPreviousSSImportSetting.ManagedSheetName);

                    txtName.Text = objPreviousSSImportSetting.ImportName;
                    txtInsertIntoCell.Text = strSQLQueryName + "!" + objPreviousSSImportSetting.InsertIntoCell;
                    // This value is set before chkClearImportRows. If ClearImportRows is false,
                    // the CheckedChanged handler then enables these fields and keeps their values;
                    // if it is true, no change event fires and they stay disabled.
                    numericMinimumNumberOfReturnedRows.Value = objPreviousSSImportSetting.MinimumNumberOfReturnedRows;
                    chkInsertHeaders.Checked = objPreviousSSImportSetting.InsertHeaderRow;
                    chkClearImportRows.Checked = objPreviousSSImportSetting.ClearImportRows;
                    // Shows formula rows comma-joined, for example [3, 7] becomes "3,7". OK parses
                    // this text back into a list.
                    txtFormulaRows.Text = String.Join(",", objPreviousSSImportSetting.lstFormulaRows.Select(n => n.ToString()).ToArray());
                    chkAutoSizeExcelTable.Checked = objPreviousSSImportSetting.AutoSizeExcelTable;
                    txtSQLQuery.Text = strFixedSQLText;
                }
                else
                {
                    // The active sheet's managed name is used to find a designer setting that
                    // already sits on that sheet.
                    String strCurrentWorksheetManagedName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                    SSDesignerSetting objSSDesignerSetting = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strCurrentWorksheetManagedName);

                    // A sheet with a live designer setting gets no default target. The user must
                    // click a cell instead, and that goes through the erase confirmation in
                    // UpdateControl_ImportIntoCell.
                    if (objSSDesignerSetting != null && !objSSWB.lstSSDesignerSettingsToBeDeleted.Contains(objSSDesignerSetting.SSDesignerSettingID) && !_lstSSDesignerSettingsToBeDeletedFromEditImport.Contains(objSSDesignerSetting.SSDesignerSettingID))
                    {
                        txtInsertIntoCell.Text = "";
                    }

                    else if (Globals.SSAddIn.Application.Selection != null)
                    {
                        // The default target is the top-left cell of the selection. With the
                        // defaults, get_Address returns an absolute A1 address, for example
                        // "Sheet1!$C$4".
                        txtInsertIntoCell.Text = ((Worksheet)Globals.SSAddIn.Application.Selection.Worksheet).Name + "!" + ((Range)Globals.SSAddIn.Application.Selection.Cells[1, 1]).get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
                    }

                    // Only a default name; OK still checks it for uniqueness and format.
                    txtName.Text = "SQLQuery";
                }

                _delegateHideProgressBar = new DelegateHideProgressBar(HideProgressBar);

                // Set to true for as long as the dialog is open. Each exit path sets it back to
                // false.
                objSSWB.UpdateIsImportIntoCellBeingSelected((true));

                SSToolTip objSSToolTip = new SSToolTip();
                // The tool tip shows an example formula for txtFormulaRows.
                objSSToolTip.SetToolTip(txtFormulaRows, "Empty rows as a formula, e.g. IF(E2<> \"\", CONCATENATE(B2,C2,D2,E2),\"\")");
            }

            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.CreateNewSQLExportException);
            }
        }

        // SAVE
        private void btnOk_Click(Object sender, EventArgs e)
        {
            try
            {
                // A target is required, and the Split('!') calls below expect the sheet!cell form.
                if (txtInsertIntoCell.Text.Length == 0)
                {
                    AddinUtilities.ShowWarningMsg(Resources.strPopulateQueryFirst);
                    return;
                }

                String strName = txtName.Text;
                // Looks for another setting with the same name. Finding the setting being edited
                // is allowed, so saving without renaming passes.
                SSImportSetting objSSImportSetting = lstUpdatedSSImportSetting.Find(x => x.ImportName == strName);

                // The name must have at least 3 characters and match the allowed-character
                // pattern. Its first three letters, ignoring case, must differ from the first
                // three of each reserved prefix. Because || stops early, a name shorter than 3 is
                // rejected before Substring(0, 3) could throw.
                if ((objSSImportSetting != null && objSSImportSetting != objPreviousSSImportSetting) || (strName.Length < 3) || (!Regex.IsMatch(strName, Resources.strSQLQueryNamesAllowedAlphaNumericCharacters))
                    || (strName.Substring(0, 3).ToLower() == Resources.strSQLSkinnySpreadsWorksheetPrefix.Substring(0, 3).ToLower())
                    || (strName.Substring(0, 3).ToLower() == Resources.strNamedRangePrefix.Substring(0, 3).ToLower())
                    || (strName.Substring(0, 3).ToLower() == Resources.strSQLSkinnySpreadsWorksheetPrefix.Substring(0, 3).ToLower())
                    || (strName.Substring(0, 3).ToLower() == Resources.strNamedRangePrefix.Substring(0, 3).ToLower())
                    || strName.Length == 0)
                {
                    AddinUtilities.ShowWarningMsg(Resources.strEnterUniqueValidSQLQueryName);
                    return;
                }

                // Dispose of event binding
                objSSWB.OnImportIntoCellAddressChanged -= UpdateControl_ImportIntoCell;
                objSSWB.UpdateIsImportIntoCellBeingSelected((false));

                // The worksheet is found by the text before '!' and given a managed name, created
                // if needed. The cell part after '!' is stored separately below.
                String strManagedSheetName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Worksheet)objSSWB.objWB.Worksheets[txtInsertIntoCell.Text.Split('!')[0]]);

                objUpdatedSSImportSetting.ImportName = txtName.Text;
                objUpdatedSSImportSetting.IsEnabled = chkIsEnabled.Checked;
                objUpdatedSSImportSetting.ManagedSheetName = strManagedSheetName;
                objUpdatedSSImportSetting.InsertIntoCell = txtInsertIntoCell.Text.Split('!')[1];

                // In data-user application mode or user document mode, only the name, enabled
                // flag, sheet and cell are filled in. The dialog then closes without changing
                // lstUpdatedSSImportSetting.
                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.DataUser || objSSWB.objDocumentUserMode == SSDocumentMode.UserMode)
                {
                    this.Hide();
                    Close();
                    return;
                }
                objUpdatedSSImportSetting.SQLQueryText = txtSQLQuery.Text;
                objUpdatedSSImportSetting.MinimumNumberOfReturnedRows = (Int32)numericMinimumNumberOfReturnedRows.Value;
                objUpdatedSSImportSetting.InsertHeaderRow = chkInsertHeaders.Checked;
                objUpdatedSSImportSetting.ClearImportRows = chkClearImportRows.Checked;
                objUpdatedSSImportSetting.AutoSizeExcelTable = chkAutoSizeExcelTable.Checked;

                Int32 mos = 0;

                Int32 currentFormulaRowsCount = objPreviousSSImportSetting == null ? 0 : objPreviousSSImportSetting.lstFormulaRows.Count;
                // Splits on commas and keeps only the parts int.TryParse accepts, which may have
                // surrounding spaces. For example, "2, x, 5" gives [2, 5], and empty text gives an
                // empty list.
                objUpdatedSSImportSetting.lstFormulaRows = txtFormulaRows.Text.Split(',')
                                                                            .Where(m => int.TryParse(m, out mos))
                                                                            .Select(m => int.Parse(m))
                                                                            .ToList();

                // Warns only when formula rows are added to a setting that had none before; a new
                // import counts as having none.
                if (objUpdatedSSImportSetting.lstFormulaRows.Count > 0 && currentFormulaRowsCount == 0)
                {
                    AddinUtilities.ShowWarningMsg("Please note that there are no 'Dynamic Rows in Consumer sheet' or 'Named SkinnySpreads Worksheets' defined in this report. You probably want this behaviour so that you can create a single formula row that is the same for any number of consumer rows. If you do want this please no further action is needed. You will need to press the 'Save' button for other Designers to also have to set this up.");
                }

                if (objPreviousSSImportSetting != null)
                {
                    // The previous setting must be in the list. IndexOf returns -1 otherwise, and
                    // Insert(-1) throws, which the catch below reports.
                    Int32 indexOfRemoval = lstUpdatedSSImportSetting.IndexOf(objPreviousSSImportSetting);
                    lstUpdatedSSImportSetting.Remove(objPreviousSSImportSetting);
                    // Replacing at the same index keeps the import's position in the list.
                    lstUpdatedSSImportSetting.Insert(indexOfRemoval, objUpdatedSSImportSetting);
                }
                else
                {
                    lstUpdatedSSImportSetting.Add(objUpdatedSSImportSetting);
                }

                // Erasures of designer settings take effect only here. Clearing the local list
                // stops them from being added twice.
                objSSWB.lstSSDesignerSettingsToBeDeleted.AddRange(_lstSSDesignerSettingsToBeDeletedFromEditImport);
                _lstSSDesignerSettingsToBeDeletedFromEditImport.Clear();

                this.Hide();
                Close();
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.SaveNewSQLQueryFailed);
            }
        }
        // CANCEL
        private void btnCancel_Click(Object sender, EventArgs e)
        {
            try
            {
                // Dispose of event binding
                objSSWB.OnImportIntoCellAddressChanged -= UpdateControl_ImportIntoCell;
                objSSWB.UpdateIsImportIntoCellBeingSelected((false));

                this.Hide();
                Close();
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.CancelempickSQLquerydestinationFailed);
            }
        }

        /// <summary>
        /// Runs for every close, including the Hide and Close done by OK and Cancel, so the
        /// unsubscribe and flag reset always happen.
        /// </summary>
        private void dlgEditImport_FormClosed(Object sender, FormClosedEventArgs e)
        {
            // Dispose of event binding
            objSSWB.OnImportIntoCellAddressChanged -= UpdateControl_ImportIntoCell;
            objSSWB.UpdateIsImportIntoCellBeingSelected((false));

            // Subscribers are notified only for UserClosing, and they receive this dialog.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                FormClosedEvent(this);
            }
        }

        /// <summary>
        /// Raised by the workbook when the user picks a cell while the picking flag is set. The
        /// designer-setting check looks at the active sheet, not the sheet named in
        /// strNewSheetAndCellAddress.
        /// </summary>
        public void UpdateControl_ImportIntoCell(String strNewSheetAndCellAddress)
        {
            String strCurrentWorksheetManagedName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)Globals.SSAddIn.Application.ActiveSheet);
            SSDesignerSetting objSSDesignerSetting = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strCurrentWorksheetManagedName);

            // A designer setting already queued for deletion, in the workbook or in this dialog,
            // does not prompt again.
            if (objSSDesignerSetting != null && !objSSWB.lstSSDesignerSettingsToBeDeleted.Contains(objSSDesignerSetting.SSDesignerSettingID) && !_lstSSDesignerSettingsToBeDeletedFromEditImport.Contains(objSSDesignerSetting.SSDesignerSettingID))
            {
                // In case the worksheet has something else on it like an import or an input field the user has to cancel that decision
                if (MessageBox.Show(@"The worksheet you selected: " + Environment.NewLine + Environment.NewLine +
                                    @"Contains existing Skinnyspreads settings. These settings will be erased if you select this worksheet as the target insert worksheet for this import." + Environment.NewLine + Environment.NewLine +
                                    @"Are you sure you want to continue?",
                    "", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                {
                    // Answering No leaves the target unchanged and returns focus to the dialog.
                    BringWindowToFront();
                    return;
                }
                else
                {
                    // The ID is only queued here; the setting is erased later, and only if OK
                    // commits.
                    _lstSSDesignerSettingsToBeDeletedFromEditImport.Add(objSSDesignerSetting.SSDesignerSettingID);
                }
            }
            // Even after the erase confirmation, the cell itself must be confirmed before it
            // replaces the current target.
            if (MessageBox.Show(this, @"Please confirm import start cell: " + strNewSheetAndCellAddress + @"?", "Confirm start cell", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                txtInsertIntoCell.Text = strNewSheetAndCellAddress;
            }
            BringWindowToFront();
        }
        /// <summary>
        /// Clearing before insert makes minimum rows and formula rows meaningless, so those fields
        /// are disabled and reset to 0 and empty. Unchecking enables them again but does not
        /// restore earlier values.
        /// </summary>
        private void chkClearImportRows_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            lblMinimumRows.Enabled = !chkClearImportRows.Checked;
            numericMinimumNumberOfReturnedRows.Enabled = !chkClearImportRows.Checked;
            lblFormulaRows.Enabled = !chkClearImportRows.Checked;
            txtFormulaRows.Enabled = !chkClearImportRows.Checked;

            if (chkClearImportRows.Checked)
            {
                numericMinimumNumberOfReturnedRows.Value = 0;
                txtFormulaRows.Text = "";
            }
        }
        private void ThreadSafeHideProgressBar()
        {
            // Invoke blocks the calling thread until HideProgressBar has run on the UI thread.
            this.Invoke(_delegateHideProgressBar);
        }
        private void HideProgressBar()
        {
            progressBar.Hide();
        }
        private void BringWindowToFront()
        {
            try
            {
                // Message boxes and clicks in Excel take focus away, so the dialog is activated
                // again after each prompt.
                this.Activate();
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to bring BrivaRel window to the front. Please locate the BrivaRel window and click OK to proceed.");
            }
        }

        /// <summary>
        /// Builds the placeholder dialog from the active workbook's import filters, its visible
        /// sheets and its tree filter groups. On OK, Paste inserts the chosen placeholder at the
        /// caret, replacing any selected text.
        /// </summary>
        private void lnkInsertParameter_LinkClicked(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Dictionary<String, String> lstInputValues = new Dictionary<String, String>();
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                List<String> lstSheetsInWorkbook = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();
                Dictionary<String, HashSet<String>> lstTreeFilterGroups = objSSWorkbook.GetImportFilterControl(true)._TreeFilterGroupParameters;
                dlgInsertParameter objInsertParameter = new dlgInsertParameter(lstInputValues, objSSWorkbook.objPersistedDocSettings.lstSSImportFilters, lstSheetsInWorkbook, lstTreeFilterGroups, dlgInsertParameter.InsertFromDialog.DatabaseImport);
                DialogResult result = objInsertParameter.ShowDialog();

                if (objInsertParameter.DialogResult == DialogResult.OK)
                {
                    txtSQLQuery.Paste(objInsertParameter.InsertedParameter);
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.strFailedToInsertDateFilterParameter);
            }

        }

        private void btnExecute_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty query does nothing: no dialog, no worker.
                if (txtSQLQuery.Text.Length == 0)
                {
                    return;
                }

                // Check parameters in use
                Dictionary<String, String> lstParameterPlaceholderValues = DBUtilities.GetSQLParametersInUse(txtSQLQuery.Text,
                    objSSWB.objPersistedDocSettings.lstSSImportFilters);

                String strErrorMsgBlank = "";

                // Cell parameters are read from the query text and tied to the current name. Any
                // error message stops the run before a worker starts.
                List<CellParameter> lstCellParameters = CellParameter.GetCellParametersInQuery(txtSQLQuery.Text, txtName.Text, ref strErrorMsgBlank);

                if (strErrorMsgBlank.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(strErrorMsgBlank);
                    return;
                }

                foreach (CellParameter objCellParameter in lstCellParameters)
                {
                    // Dictionary.Add throws if a cell parameter name is already a key. The catch
                    // below handles it and no worker starts.
                    lstParameterPlaceholderValues.Add(objCellParameter.strParameterName, objCellParameter.strParameterValue);
                }

                // A values dialog is shown only when the query uses placeholders. It is seeded
                // with the values from the last run, and Cancel stops the run.
                if (lstParameterPlaceholderValues.Count > 0)
                {
                    dlgSQLParameterValues objSQLParameterValues =
                        new dlgSQLParameterValues(
                            lstParameterPlaceholderValues,
                            _lstParameterValues);

                    DialogResult result = objSQLParameterValues.ShowDialog(this);

                    if (objSQLParameterValues.DialogResult == DialogResult.OK)
                    {
                        _lstParameterValues = objSQLParameterValues.lstParameters;
                    }
                    else
                    {
                        return;
                    }
                }


                // The worker reads these two values from the setting object, not from the
                // controls, since it runs off the UI thread.
                objUpdatedSSImportSetting.SQLQueryText = txtSQLQuery.Text;
                objUpdatedSSImportSetting.MinimumNumberOfReturnedRows = (Int32)numericMinimumNumberOfReturnedRows.Value;

                // Each click starts a new worker. Earlier workers keep running and stay in
                // lstExecuteSQLBW.
                BackgroundWorker bwExecuteSQL = new BackgroundWorker();
                bwExecuteSQL.WorkerSupportsCancellation = true;
                bwExecuteSQL.RunWorkerCompleted += bwExecuteSQL_RunWorkerCompleted;
                bwExecuteSQL.DoWork += bwExecuteSQL_DoWork;
                lstExecuteSQLBW.Add(bwExecuteSQL);
                progressBar.Show();
                // The import name goes to DoWork as e.Argument, so the worker never reads txtName.
                bwExecuteSQL.RunWorkerAsync(txtName.Text);
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.ErrorNotifyingUsersOfNewVersion);
            }
        
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                // Both handlers are removed before CancelAsync, so the completion handler does not
                // run for these workers and the grid keeps its last result. CancelAsync only sets
                // CancellationPending, which DoWork does not check.
                foreach (BackgroundWorker bwExecuteSQL in lstExecuteSQLBW)
                {
                    bwExecuteSQL.RunWorkerCompleted -= bwExecuteSQL_RunWorkerCompleted;
                    bwExecuteSQL.DoWork -= bwExecuteSQL_DoWork;
                    bwExecuteSQL.CancelAsync();
                }
                progressBar.Hide();
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.strFailedToCancelSQLQueryExecution);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The handler removes itself first, so it runs at most once per
        /// worker.
        /// </summary>
        private void bwExecuteSQL_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker bwExecuteSQL = (BackgroundWorker)sender;
                bwExecuteSQL.DoWork -= bwExecuteSQL_DoWork;

                // Placeholder values from the parameter dialog are substituted first; cell
                // parameters are resolved further down.
                String strQuery = DBUtilities.AddParameterValuesToSQLQuery(objUpdatedSSImportSetting.SQLQueryText,
                    _lstParameterValues);

                if (strQuery.Contains(Resources.strWindowsLoginToken))
                {
                    // The login token becomes the quoted Windows login with single quotes doubled.
                    // For example, O'Neil becomes 'O''Neil', and a null login becomes ''.
                    strQuery = strQuery.Replace(Resources.strWindowsLoginToken, '\'' + (AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin ?? "").Replace("'", "''") + '\'');
                }

                if (strQuery.Contains(Resources.strWindowsLoginToken))
                {
                    strQuery = strQuery.Replace(Resources.strWindowsLoginToken, '\'' + (AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin ?? "").Replace("'", "''") + '\'');
                }

                String strErrorMsg = "";
                String strImportName = (String)e.Argument;
                List<CellParameter> lstCellParameters = CellParameter.GetCellParametersInQuery(strQuery, strImportName, ref strErrorMsg);

                // Only cell parameters whose query name equals this import's name are substituted
                // into the text.
                strQuery = CellParameter.InsertCellParameterValues(
                    strQuery,
                    lstCellParameters.FindAll(x => x.strSQLQyeryName == strImportName));

                // This check comes after the substitution. A non-null, empty response is returned
                // so the completion handler reaches its error branch instead of the null-result
                // branch.
                if (strErrorMsg.Length > 0)
                {
                    e.Result = new ExecuteSQLQueryResponse();
                    _strErrorMsg = strErrorMsg;
                    return;
                }

                ExecuteSQLQueryResponse objResponse = new ExecuteSQLQueryResponse();
                String strErrorMsgBlank = "";

                // The query runs with the minimum row count, the current login, the document's
                // connection and the password that is not saved in the document. Columns and rows
                // come back through objResponse.
                ExecuteSQL.GetColumnsAndData(
                    strQuery,
                    objUpdatedSSImportSetting.MinimumNumberOfReturnedRows,
                    ref objResponse,
                    ref strErrorMsgBlank,
                    AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin,
                    objSSWB.objPersistedDocSettings.DatabaseConnection,
                    objSSWB.SQLPasswordNotSavedInDocument);

                e.Result = objResponse;
                _strErrorMsg = strErrorMsgBlank;
            }

            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                switch (exp)
                {
                    case TimeoutException _:
                        AddinUtilities.ShowWarningMsg(Resources.SQLQueryExecutionFailedTimeout);
                        break;
                    default:
                        AddinUtilities.ShowWarningMsg(Resources.SQLQueryExecutionFailedGeneric);
                        break;
                }
            }
        }

        private void bwExecuteSQL_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                BackgroundWorker bwExecuteSQL = (BackgroundWorker)sender;
                // Removing the handler first makes it run once per worker. When the call is
                // re-posted through BeginInvoke, the second removal finds nothing to remove.
                bwExecuteSQL.RunWorkerCompleted -= bwExecuteSQL_RunWorkerCompleted;

                // If this runs off the UI thread, it re-posts itself to the UI thread, since it
                // touches the grid and progress bar.
                if (this.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => bwExecuteSQL_RunWorkerCompleted(sender, e)));

                }
                else
                {
                    // A null result comes from DoWork's catch path; the error has already been
                    // shown there.
                    if (e.Result == null)
                    {
                        progressBar.Hide();
                        return;
                    }

                    // A cancelled worker's result is thrown away.
                    if (bwExecuteSQL.CancellationPending)
                    {
                        progressBar.Hide();
                        return;
                    }

                    // Errors reported by the worker are shown as information, and the grid keeps
                    // its earlier contents.
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    ExecuteSQLQueryResponse objSSResponse = (ExecuteSQLQueryResponse)e.Result;

                    DataSet oDataSet = new DataSet();
                    System.Data.DataTable oDataTable = oDataSet.Tables.Add("Export Results");

                    // Add column names
                    foreach (SSColumnInfo objColumn in objSSResponse.lstColumns)
                    {
                        // Columns are added without a type, so each one holds strings and the grid
                        // shows the values as returned.
                        DataColumn oDtColumn = oDataTable.Columns.Add(objColumn.ColumnName);
                    }

                    // Add data rows
                    foreach (DCR row in objSSResponse.lstDataRows)
                    {                      
                        string[] arrayStrings = new string[row.C.Count];
                        for (int i = 0; i < row.C.Count; i += 1)
                        {                                
                            arrayStrings[i] = row.C[i].V;
                        }
                        DataRowCollection test = oDataTable.Rows;
                        // Values are added by position: cell i of the row goes into column i. A
                        // row with more values than columns throws, and the catch below reports
                        // it.
                        test.Add(arrayStrings);
                    }
                    // The new table replaces the earlier preview, and the columns are then sized
                    // to fit their contents.
                    gridResults.DataSource = oDataTable;
                    gridResults.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
                    progressBar.Hide();
                }
            }
            catch (Exception exp)
            {
                AddinUtilities.HandleError(exp.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.strSQLQueryPreviewFailed);
            }
        }
    }
}
