/*
 * Edits one SQL import of the workbook: its name, target sheet and cell, query text and import
 * options. While the dialog is open, cells picked in Excel arrive through the workbook's
 * OnImportIntoCellAddressChanged event and become the target once confirmed. If the active sheet
 * holds a live designer setting, the user must first agree to queue it for deletion in a
 * dialog-local list. Execute asks for parameter values, runs the query on a new BackgroundWorker
 * and shows the rows in a read-only grid. OK checks the name and cell, puts a new SSImportSetting
 * in place of the edited one in the caller's list, and hands over the deletion queue.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Text.RegularExpressions;
using BrivaRel.GarvaNor;
using BrivaRel.Database;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    // This form allows user to see their import settings
    public class dlgEditImport : Form
    {
        #region Properties

        /// <summary>
        /// A fresh object built on OK. It takes the place of objPreviousSSImportSetting in the list
        /// rather than editing that object.
        /// </summary>
        public SSImportSetting objUpdatedSSImportSetting { get; set; }
        /// <summary>
        /// The import being edited, or null for a new one. OK uses it both to let an import keep
        /// its own name and to find the list slot to replace.
        /// </summary>
        public SSImportSetting objPreviousSSImportSetting { get; set; }
        /// <summary>
        /// The caller's list itself, not a copy, so OK changes the caller's collection directly.
        /// </summary>
        public List<SSImportSetting> lstUpdatedSSImportSetting { get; set; }
        /// <summary>
        /// Set once in the constructor and used by every handler except
        /// lnkInsertParameter_LinkClicked, which looks up the active workbook again.
        /// </summary>
        public SSWorkbook objSSWB { get; set; }
        /// <summary>
        /// IDs of designer settings the user agreed to delete in this dialog. They move to the
        /// workbook's list only on OK.
        /// </summary>
        List<Guid> _lstSSDesignerSettingsToBeDeletedFromEditImport { get; set; }
        /// <summary>
        /// Every worker Execute has started, in start order; Stop walks this whole list.
        /// </summary>
        List<BackgroundWorker> lstExecuteSQLBW = new List<BackgroundWorker>();
        /// <summary>
        /// Filled in the constructor from AddinUtilities.GetSSAddInVersion.
        /// </summary>
        private string BrivaRelAddInVersion { get; set; }
        private bool IsTreeViewPopulated { get; set; }
        private bool UsersCanCreateSQLQueryImports { get; set; }
        /// <summary>
        /// Parameter values entered for Execute, kept between runs so they can be prefilled.
        /// </summary>
        private Dictionary<string, string> _lstParameterValues { get; set; }
        /// <summary>
        /// Written on the worker thread and read in the completed handler.
        /// </summary>
        private string _strErrorMsg { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Opens the dialog on an existing import.
        /// </summary>
        public dlgEditImport(SSWorkbook objCurrentSSWB, SSImportSetting objSelectedImportSettings, List<SSImportSetting> lstUpdatedSSImportSetting)
        {
            // Both constructors share EditImportConstructor, so field setup and the event
            // subscription live in one place.
            EditImportConstructor(objCurrentSSWB, objSelectedImportSettings, lstUpdatedSSImportSetting);
        }

        /// <summary>
        /// Opens the dialog for a new import, so objPreviousSSImportSetting stays null.
        /// </summary>
        public dlgEditImport(SSWorkbook objCurrentSSWB, List<SSImportSetting> lstUpdatedSSImportSetting)
        {
            EditImportConstructor(objCurrentSSWB, null, lstUpdatedSSImportSetting);
        }

        /// <summary>
        /// objSSWB is assigned first because the subscription below goes through it; the controls
        /// do not exist until InitializeComponent runs at the end.
        /// </summary>
        void EditImportConstructor(SSWorkbook objCurrentSSWB, SSImportSetting objSelectedImportSettings, List<SSImportSetting> lstSSImportSetting)
        {
            objSSWB = objCurrentSSWB;
            _lstSSDesignerSettingsToBeDeletedFromEditImport = new List<Guid>();
            lstUpdatedSSImportSetting = lstSSImportSetting;
            BrivaRelAddInVersion = AddinUtilities.GetSSAddInVersion();
            objPreviousSSImportSetting = objSelectedImportSettings;
            // A fresh object even when editing, so the edited import is never changed and Cancel
            // needs no undo. Execute also writes its query and minimum-row count here before OK
            // does.
            objUpdatedSSImportSetting = new SSImportSetting();
            UsersCanCreateSQLQueryImports = true;
            // Starts empty in each dialog, so the first Execute has nothing to prefill.
            _lstParameterValues = new Dictionary<string, string>();

            // Subscribed for the dialog's lifetime and detached on OK, Cancel and close.
            objSSWB.OnImportIntoCellAddressChanged += new SSWorkbook.ImportIntoCellAddressChanged(UpdateControl_ImportIntoCell);

            Font = new System.Drawing.Font("Segoe UI", 9);
            InitializeComponent();
        }
        #endregion

        #region EventHandlers
        public delegate void CloseEditImport(dlgEditImport sender);
        /// <summary>
        /// FormClosed raises this without a null check, so the opener must subscribe before the
        /// user can close the form.
        /// </summary>
        public event CloseEditImport OnCloseEditImport;

        private void dlgEditImport_Load(object sender, EventArgs e)
        {
            try
            {
                // The outer size becomes the old client size, so the client area ends up smaller
                // by the width of the frame and title bar.
                Size = new System.Drawing.Size(ClientRectangle.Width, ClientRectangle.Height);

                var SSAddInSettings = AddinUtilities.GetAddInSettings();
                // An existing import's saved values fill every field; a new import keeps the
                // designer defaults except for the name and target cell.
                if (objPreviousSSImportSetting != null)
                {
                    // Markers made of "@from_ss_dashboard:" followed by letters or underscores are
                    // replaced by a line break, so "a@from_ss_dashboard:x_y b" shows as "a", a new
                    // line, then " b". Whatever the editor holds is what OK saves.
                    var strSQLQueryText = Regex.Replace(objPreviousSSImportSetting.SQLQueryText, @"@from_ss_dashboard:[a-zA-Z_]+", System.Environment.NewLine);
                    // Together with the stored cell, this gives the same sheet!cell text that
                    // Excel picks produce, for example Data!$B$2.
                    string strManagedSheetName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetWorksheetName(objSSWB.objWB, objPreviousSSImportSetting.ManagedSheetName);

                    txtName.Text = objPreviousSSImportSetting.ImportName;
                    txtInsertIntoCell.Text = strManagedSheetName + "!" + objPreviousSSImportSetting.InsertIntoCell;
                    // Setting Value outside 0 to 2,000,000 throws, and the catch reports it as a
                    // load failure, with later fields left at their defaults.
                    numericMinimumNumberOfReturnedRows.Value = objPreviousSSImportSetting.MinimumNumberOfReturnedRows;
                    chkInsertHeaders.Checked = objPreviousSSImportSetting.InsertHeaderRow;
                    // The designer starts this box checked, so CheckedChanged fires here only when
                    // the saved value is false. That re-enables the minimum-rows and formula-rows
                    // controls.
                    chkClearImportRows.Checked = objPreviousSSImportSetting.ClearImportRows;
                    // Written as "3,5" so that the parsing in OK reads it back unchanged.
                    txtFormulaRows.Text = string.Join(",", objPreviousSSImportSetting.lstFormulaRows.Select(n => n.ToString()).ToArray());
                    chkAutoSizeExcelTable.Checked = objPreviousSSImportSetting.AutoSizeExcelTable;
                    txtSQLQuery.Text = strSQLQueryText;
                }
                else
                {
                    // For a new import the target comes from Excel. The active sheet is first
                    // checked for a live designer setting, with the same test that
                    // UpdateControl_ImportIntoCell uses.
                    var strCurrentWorksheetManagedName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                    SSDesignerSetting objUsedSSDesignerSetting = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strCurrentWorksheetManagedName);
                    
                    // If the active sheet already has a live designer setting, the cell is left
                    // blank so the user must pick one. OK refuses an empty cell.
                    if (objUsedSSDesignerSetting != null && !(objSSWB.lstSSDesignerSettingsToBeDeleted.Contains(objUsedSSDesignerSetting.SSDesignerSettingID)) && !(_lstSSDesignerSettingsToBeDeletedFromEditImport.Contains(objUsedSSDesignerSetting.SSDesignerSettingID)))
                    {
                        txtInsertIntoCell.Text = "";
                    }
                    else if (Globals.SSAddIn.Application.Selection != null)
                    {
                        // Defualted import into cell to currently selected cell
                        txtInsertIntoCell.Text = ((Excel.Worksheet)Globals.SSAddIn.Application.Selection.Worksheet).Name + "!" + ((Excel.Range)Globals.SSAddIn.Application.Selection.Cells[1, 1]).Address[ReferenceStyle: Excel.XlReferenceStyle.xlA1];

                    }
                    txtName.Text = "";
                }

                // Stored for ThreadSafeHideProgressBar, which runs it on the UI thread through
                // Invoke.
                OnHideProgressBar = new DelegateHideProgressBar(HideProgressBar);
                // Cell selections in the workbook are reported as import-cell picks from now on.
                // OK, Cancel and closing the form all reset this.
                objSSWB.UpdateIsImportIntoCellBeingSelected(true);

                SSToolTip tt = new SSToolTip();
                
                tt.SetToolTip(txtFormulaRows, Constants.FORMULA_ROWS_TOOL_TIP);
            }
            catch (Exception ex)
            {
                // A load failure leaves the dialog open with whatever fields were set before the
                // failing step.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.ERROR_EDIT_IMPORT_LOAD);
            }
        }

        // Add or overwrite current import setting to current edit import setting
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Only emptiness is checked here; text without '!' makes Split('!')[1] below
                // throw, which the catch reports.
                if (txtInsertIntoCell.Text.Length == 0)
                {
                    AddinUtilities.ShowWarningMsg(Constants.ADD_IMPORT_NOT_SELECTED_INSERTED_INTO_CELL);
                    return;
                }

                string strName = txtName.Text;
                // Names are compared exactly, so "Sales" and "sales" count as different imports.
                SSImportSetting objAlreadyExistingImport = lstUpdatedSSImportSetting.Find(x => x.ImportName == strName);

                // A name is rejected if another import in the list already uses it (the one being
                // edited may keep its own), if it is shorter than 4 characters, if it does not
                // start with an ASCII letter, or if it starts with "ss_" in any letter case. The
                // length test comes before Substring(0, 3), and || stops early, so Substring never
                // sees a short string. For example, "Sales" passes, while "abc", "1abc" and
                // "Ss_total" fail. Every failure shows the same message.
                if ((objAlreadyExistingImport != null && objAlreadyExistingImport != objPreviousSSImportSetting) || (strName.Length < 4 || !Regex.IsMatch(strName, @"^[a-zA-Z]") || strName.Substring(0, 3) == "ss_" || strName.Substring(0, 3) == "SS_" || strName.Substring(0, 3) == "Ss_" || strName.Substring(0, 3) == "sS_" || strName.Length == 0))
                {
                    AddinUtilities.ShowWarningMsg(Constants.ADD_EDIT_IMPORT_NAME_ALREADY_EXISTS);
                    return;
                }

                // Released before the mode check, so both the early exit and the full save stop
                // this dialog from receiving picks; a failure after this point also leaves it
                // detached.
                objSSWB.OnImportIntoCellAddressChanged -= new SSWorkbook.ImportIntoCellAddressChanged(UpdateControl_ImportIntoCell);
                objSSWB.UpdateIsImportIntoCellBeingSelected(false);
                // The sheet is stored by its managed name, which load turns back into the current
                // sheet name. Text before '!' is the sheet and text after it is the cell, so
                // "Data!$B$2" gives sheet "Data" and cell "$B$2".
                string strSheetManagedName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName(((Excel.Worksheet)objSSWB.objWB.Worksheets[txtInsertIntoCell.Text.Split('!')[0]]));

                objUpdatedSSImportSetting.ImportName = txtName.Text;
                objUpdatedSSImportSetting.IsEnabled = chkIsEnabled.Checked;
                objUpdatedSSImportSetting.ManagedSheetName = strSheetManagedName;
                // Only the part after '!' is stored as the cell; the sheet is kept separately
                // through its managed name.
                objUpdatedSSImportSetting.InsertIntoCell = txtInsertIntoCell.Text.Split('!')[1];
                
                // In these modes the dialog closes here: the remaining settings, the list update
                // and the deletion queue below do not run.
                if (AddinUtilities.GetAddInSettings().objApplicationMode == Constants.ApplicationMode.BrivaRel || objSSWB.objDocumentUserMode == Constants.DocumentUserMode.BrivaRelViewer)
                {
                    Hide();
                    Close();
                    return;
                }

                objUpdatedSSImportSetting.SQLQueryText = txtSQLQuery.Text;
                 // The decimal from the control fits in an int because the control's maximum is
                 // 2,000,000.
                 objUpdatedSSImportSetting.MinimumNumberOfReturnedRows = (int)numericMinimumNumberOfReturnedRows.Value;
                objUpdatedSSImportSetting.InsertHeaderRow = chkInsertHeaders.Checked;
                objUpdatedSSImportSetting.ClearImportRows = chkClearImportRows.Checked;
                objUpdatedSSImportSetting.AutoSizeExcelTable = chkAutoSizeExcelTable.Checked;

                // This is zero for a new import, so the warning below appears only when formula
                // rows are set on an import that had none.
                int iLengthOfPreviousFormulaRows = objPreviousSSImportSetting == null ? 0 : objPreviousSSImportSetting.lstFormulaRows.Count;
                // n only receives TryParse's output; Select parses each kept entry again.
                int n;
                // Entries that are not integers are dropped without warning. int.TryParse accepts
                // surrounding spaces, so "3, 5,x" gives [3, 5], and an empty box gives an empty
                // list.
                objUpdatedSSImportSetting.lstFormulaRows = txtFormulaRows.Text.Split(',').Where(m => int.TryParse(m, out n)).Select(m => int.Parse(m)).ToList();
                if (objUpdatedSSImportSetting.lstFormulaRows.Count > 0 && iLengthOfPreviousFormulaRows == 0)
                {
                    AddinUtilities.ShowWarningMsg(Constants.WARNING_FORMULA_ROWS_PERSIST);
                }

                if (objPreviousSSImportSetting != null)
                {
                    // The index must be read before Remove, because the object is gone from the
                    // list afterwards.
                    int iIndex = lstUpdatedSSImportSetting.IndexOf(objPreviousSSImportSetting);
                    // Editing B in [A, B, C] gives [A, B', C], so the import keeps its position.
                    bool isRemoved = lstUpdatedSSImportSetting.Remove(objPreviousSSImportSetting);
                    lstUpdatedSSImportSetting.Insert(iIndex, objUpdatedSSImportSetting); // same position as previous so any Sheet Settings that also used this import are updated
                }
                else
                {
                    // A new import goes to the end of the list.
                    lstUpdatedSSImportSetting.Add(objUpdatedSSImportSetting);
                }

                // Designer settings the user agreed to delete while picking a cell reach the
                // workbook only here. Cancel and the title-bar close discard them with the dialog.
                objSSWB.lstSSDesignerSettingsToBeDeleted.AddRange(_lstSSDesignerSettingsToBeDeletedFromEditImport);
                // Clearing after the hand-over keeps a repeated OK from adding the same IDs twice.
                _lstSSDesignerSettingsToBeDeletedFromEditImport.Clear();

                // Close Edit Import dialog                
                Hide();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.ERROR_EDIT_IMPORT_OK);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel changes neither lstUpdatedSSImportSetting nor the workbook's deletion
                // list; the new settings object is dropped with the form.
                objSSWB.OnImportIntoCellAddressChanged -= new SSWorkbook.ImportIntoCellAddressChanged(UpdateControl_ImportIntoCell);
                objSSWB.UpdateIsImportIntoCellBeingSelected(false);
                Hide();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.ERROR_EDIT_IMPORT_CANCEL);
            }
        }

        private void dlgEditImport_FormClosed(object sender, FormClosedEventArgs e)
        {
            // -= with a handler that is not attached does nothing, so repeating it after OK or
            // Cancel is harmless.
            objSSWB.OnImportIntoCellAddressChanged -= new SSWorkbook.ImportIntoCellAddressChanged(UpdateControl_ImportIntoCell);
            objSSWB.UpdateIsImportIntoCellBeingSelected(false);

            // Every close detaches, but only a user-initiated close raises OnCloseEditImport.
            if (e.CloseReason != CloseReason.UserClosing) { return; }

            Hide();
            OnCloseEditImport(this);
        }
        #endregion

        #region OtherMethods

        /// <summary>
        /// Raised by the workbook when the user selects a cell while the dialog is open. If the
        /// active sheet already has a designer setting not queued for deletion, the user must first
        /// agree to delete it. Declining keeps the current address, and agreeing only queues the
        /// deletion.
        /// </summary>
        public void UpdateControl_ImportIntoCell(string strNewSheetAndCellAddress)
        {
            // Inserted into Cell is already used in another import setting
            string strCurrentWorksheetManagedName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
            // As in load, only the first designer setting on the active sheet counts, and the
            // check looks at the active sheet, not at the sheet named in
            // strNewSheetAndCellAddress.
            SSDesignerSetting objUsedSSDesignerSetting = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strCurrentWorksheetManagedName);
            
            if (objUsedSSDesignerSetting != null && !(objSSWB.lstSSDesignerSettingsToBeDeleted.Contains(objUsedSSDesignerSetting.SSDesignerSettingID)) && !(_lstSSDesignerSettingsToBeDeletedFromEditImport.Contains(objUsedSSDesignerSetting.SSDesignerSettingID)))
            {
                if (MessageBox.Show(Constants.EDIT_SHEET_SETTING_ALREADY_HAS_INSERT_INTO_CELL + System.Environment.NewLine + System.Environment.NewLine + Constants.EDIT_SHEET_SETTING_DELETE_SHEET_SETTING + System.Environment.NewLine + System.Environment.NewLine + Constants.EDIT_SHEET_SETTING_DELETE_SHEET_SETTING2, "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Queued before the address question below, so answering No there keeps the
                    // old address but leaves the ID queued.
                    _lstSSDesignerSettingsToBeDeletedFromEditImport.Add(objUsedSSDesignerSetting.SSDesignerSettingID);
                }
                else
                {
                    // Now need to bring edit import dialog back into focus.
                    BringWindowToFront();
                    return;
                }
            }

            // Passing this as owner keeps the question over the dialog; the address is placed
            // between the constant and a closing "'?".
            if (MessageBox.Show(this, Constants.EDIT_IMPORT_INSERT_INTO_CELL + strNewSheetAndCellAddress + "'?", Constants.EDIT_IMPORT_ADD_INSERT_INTO_CELL, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                txtInsertIntoCell.Text = strNewSheetAndCellAddress;
            }

            BringWindowToFront();
        }

        /// <summary>
        /// With all rows cleared, the minimum-row count and formula rows do not apply, so they are
        /// disabled and reset to 0 and empty.
        /// </summary>
        private void chkClearImportRows_CheckedChanged(object sender, EventArgs e)
        {
            // The four controls follow the inverse of the checkbox, matching the designer defaults
            // of a checked box with those controls disabled.
            lblMinimumRows.Enabled = !chkClearImportRows.Checked;
            numericMinimumNumberOfReturnedRows.Enabled = !chkClearImportRows.Checked;
            lblFormulaRows.Enabled = !chkClearImportRows.Checked;
            txtFormulaRows.Enabled = !chkClearImportRows.Checked;

            if (chkClearImportRows.Checked)
            {
                // With these values, OK saves a minimum of 0 and an empty formula-row list while
                // the box is checked.
                numericMinimumNumberOfReturnedRows.Value = 0;
                txtFormulaRows.Text = "";
            }
        }

        public delegate void DelegateHideProgressBar();
        public event DelegateHideProgressBar OnHideProgressBar;
        private void HideProgressBar()
        {
            progressBar.Hide();
        }

        private void ThreadSafeHideProgressBar()
        {
            // Invoke runs the delegate on the UI thread and blocks the caller until it returns;
            // for this void delegate the returned object is null.
            var o = Invoke(OnHideProgressBar);
        }

        /// <summary>
        /// Returns focus to the dialog after a message box or a selection in Excel.
        /// </summary>
        private void BringWindowToFront()
        {
            try
            {
                // Activate focuses the form only when its application is already in the
                // foreground; otherwise Windows flashes the window instead.
                this.Activate();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.ERROR_DIALOG_COLUMN_FILTERS_BRING_WINDOW_TO_FRONT);
            }
        }
        #endregion

        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The parameter dialog gets an empty dictionary here, whereas Execute passes the
                // parameters found in the query.
                var _lstUsedSQLParameters = new Dictionary<string, string>();
                // This local hides the objSSWB property and holds the active workbook's object.
                var objSSWB = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                List<string> lstVisibleSheets = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();
                var objDlgInsertParameter = new dlgInsertParameter(_lstUsedSQLParameters, objSSWB.objPersistedDocSettings.lstSSImportFilters, lstVisibleSheets, dlgInsertParameter.InsertFromDialog.EditImport);
                var result = objDlgInsertParameter.ShowDialog();

                // Read from the form after ShowDialog returns; it equals result.
                if (objDlgInsertParameter.DialogResult == DialogResult.OK)
                {
                    // Paste replaces any selected text or inserts at the caret.
                    txtSQLQuery.Paste(objDlgInsertParameter.InsertedParameter);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.ERROR_INSERT_PARAMETER);
            }
        }

        private void btnExecute_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty query returns without a message; text made only of spaces still runs.
                if (txtSQLQuery.Text.Length == 0) { return; }

                var _lstUsedSQLParameters = DBUtilities.GetSQLParametersInUse(txtSQLQuery.Text, objSSWB.objPersistedDocSettings.lstSSImportFilters);

                string errMsg = "";
                // Cell parameters are looked up here with Constants.SQL_QUERY_PERSONAL_OWNER as
                // the query name, while the worker later passes the import name.
                var cellParameters = CellParameter.GetCellParametersInQuery(txtSQLQuery.Text, Constants.SQL_QUERY_PERSONAL_OWNER, ref errMsg);
                if (errMsg.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(errMsg);
                    return;
                }

                // Dictionary.Add throws when a cell parameter has the same name as one already
                // found, and the catch below reports it as a query problem.
                foreach (var cellParameter in cellParameters)
                    _lstUsedSQLParameters.Add(cellParameter.strParameterName, cellParameter.strParameterValue);

                // With no parameters, the dialog is skipped and _lstParameterValues goes to the
                // worker unchanged.
                if (_lstUsedSQLParameters.Count > 0)
                {
                    // Earlier values are passed in so the dialog can prefill them. Cancelling that
                    // dialog stops the run.
                    var dlgSQLParameterValues = new dlgSQLParameterValues(_lstUsedSQLParameters, _lstParameterValues);
                    var results = dlgSQLParameterValues.ShowDialog(this);
                    if (dlgSQLParameterValues.DialogResult == DialogResult.OK)
                    {
                        // The dialog's list replaces the stored values whole; DoWork reads this
                        // field, so it has to be set before RunWorkerAsync below.
                        _lstParameterValues = dlgSQLParameterValues.lstParameters;
                    }
                    else
                    {
                        return;
                    }
                }

                // All Fine and SQL query exists                
                objUpdatedSSImportSetting.SQLQueryText = txtSQLQuery.Text;
                // Both values go into objUpdatedSSImportSetting now because DoWork reads them from
                // there; OK later overwrites them from the controls again.
                objUpdatedSSImportSetting.MinimumNumberOfReturnedRows = (int)numericMinimumNumberOfReturnedRows.Value;

                // A new worker is created for each run. All of them are kept in lstExecuteSQLBW so
                // Stop can reach every run still in progress.
                var bw = new BackgroundWorker();
                // Needed for the CancelAsync call in Stop, which would otherwise throw
                // InvalidOperationException.
                bw.WorkerSupportsCancellation = true;
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwExecuteSQL_RunWorkerCompleted);
                bw.DoWork += new DoWorkEventHandler(bwExecuteSQL_DoWork);

                lstExecuteSQLBW.Add(bw);
                progressBar.Show();
                // The import name goes in as e.Argument, so later edits to txtName do not change
                // this run.
                bw.RunWorkerAsync(txtName.Text);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.WARNING_EDIT_IMPORT_CHECK_SQL_QUERY);
            }
        }

        /// <summary>
        /// Handlers are detached before CancelAsync so that a worker finishing later never touches
        /// the grid. CancelAsync only sets CancellationPending, which the DoWork handler never
        /// reads, so the query runs to its end and its result is dropped.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                foreach(var bw in lstExecuteSQLBW)
                {
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwExecuteSQL_RunWorkerCompleted);
                    bw.DoWork -= new DoWorkEventHandler(bwExecuteSQL_DoWork);
                    bw.CancelAsync();
                }
                
                progressBar.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.WARNING_STOP_EXECUTING);
            }
        }

        private void bwExecuteSQL_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ((BackgroundWorker)sender).DoWork -= new DoWorkEventHandler(bwExecuteSQL_DoWork);

                // Parameter values are put in first, so a value containing @windows_login is
                // itself replaced below.
                string strSQLQuery = DBUtilities.AddParameterValuesToSQLQuery(objUpdatedSSImportSetting.SQLQueryText, _lstParameterValues);

                // The login is wrapped in single quotes with embedded quotes doubled, so ab'c
                // becomes 'ab''c'. A null login becomes ''.
                if (strSQLQuery.Contains("@windows_login"))
                {
                    strSQLQuery = strSQLQuery.Replace("@windows_login", "'" + (AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin ?? "").Replace("'", "''") + "'");
                }

                if (strSQLQuery.Contains("@windows_login"))
                {
                    strSQLQuery = strSQLQuery.Replace("@windows_login", "'" + (AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin ?? "").Replace("'", "''") + "'");
                }

                string errMsg = "";
                string strImportName = (string)e.Argument;
                // Cell parameters are found in the query after those substitutions, using the
                // import name passed as e.Argument.
                var cellParameters = CellParameter.GetCellParametersInQuery(strSQLQuery, strImportName, ref errMsg);

                // Only cell parameters whose query name matches the current import name are filled
                // in.
                strSQLQuery = CellParameter.InsertCellParameterValues(strSQLQuery, cellParameters.FindAll(x => x.strSQLQyeryName == strImportName));
                // The error is checked only after the values are inserted. A blank response is
                // returned so that the completed handler gets past its null check and shows the
                // message.
                if (errMsg.Length > 0)
                {
                    e.Result = new ExecuteSQLQueryResponse();
                    _strErrorMsg = errMsg;
                    return;
                }

                var objExecuteSQLQueryResponse = new ExecuteSQLQueryResponse();
                string strErrorMessage = "";
                // strErrorMessage is what the completed handler uses to choose between showing a
                // message and filling the grid.
                bool blnQueryExecutedWithoutError = Database.ExecuteSQL.GetColumnsAndData(strSQLQuery, objUpdatedSSImportSetting.MinimumNumberOfReturnedRows, ref objExecuteSQLQueryResponse, ref strErrorMessage, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objSSWB.objPersistedDocSettings.DatabaseConnection, objSSWB.SQLPasswordNotSavedInDocument);

                // e.Result is set even when the query reported an error. The error text travels
                // separately through _strErrorMsg.
                e.Result = objExecuteSQLQueryResponse;
                _strErrorMsg = strErrorMessage;
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so the completed handler sees a null Result and
                // only hides the progress bar.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                // A timeout gets its own message, and every other exception shares one.
                if (ex is TimeoutException)
                    AddinUtilities.ShowWarningMsg(Constants.ERROR_SQL_TIME_OUT);
                else
                    AddinUtilities.ShowWarningMsg(Constants.ERROR_EXECUTE_SQL_QUERY_NOT_EXECUTED);
            }
        }

        private void bwExecuteSQL_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                BackgroundWorker worker = (BackgroundWorker)sender;
                worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwExecuteSQL_RunWorkerCompleted);
                // Off the UI thread, this handler re-posts itself through BeginInvoke. The
                // repeated -= in the second pass has no effect.
                if (this.InvokeRequired)
                {
                    // The lambda captures sender and e, so the second pass handles the same worker
                    // and result.
                    this.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => bwExecuteSQL_RunWorkerCompleted(sender, e)));
                }
                else
                {
                    // Checks run in this order: no result (the worker failed or stopped early),
                    // then a cancel, then a reported error message. Only after all three is the
                    // grid filled.
                    if (e.Result == null)
                    {
                        // A null result comes from DoWork's catch, after that catch has shown its
                        // own warning.
                        progressBar.Hide();
                        return;
                    }

                    if (worker.CancellationPending) // forcing the cancel
                    {
                        progressBar.Hide();
                        return;
                    }

                    // A server message is shown as information, and the grid keeps its earlier
                    // rows.
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    var objExecuteSQLQueryResponse = (ExecuteSQLQueryResponse)e.Result;
                    // A new DataSet and table are made for each run, so binding the table replaces
                    // the earlier results entirely.
                    DataSet ds = new DataSet();
                    // Columns are added by name only, so every column is a string column. A
                    // repeated column name makes Columns.Add throw, which the catch below reports.
                    DataTable table = ds.Tables.Add(Constants.IMPORT_RESULTS_TABLE_NAME);

                    // Columns are added in lstColumns order, and each row's values are matched to
                    // them by position.
                    foreach (var objSSColumnInfo in objExecuteSQLQueryResponse.lstColumns)
                    {
                        var Col = table.Columns.Add(objSSColumnInfo.ColumnName);
                    }

                    foreach (var objDataRowResponse in objExecuteSQLQueryResponse.lstDataRows)
                    {
                        // Each array is sized to its own row, so rows may differ in length.
                        var strArrayRow = new String[objDataRowResponse.C.Count];
                        for (int i = 0; i < objDataRowResponse.C.Count; i += 1)
                        {
                            strArrayRow[i] = objDataRowResponse.C[i].V;
                        }

                        // A row with more values than columns makes Rows.Add throw. A shorter row
                        // leaves its remaining cells empty.
                        var Row = table.Rows.Add(strArrayRow);
                    }

                    gridResults.DataSource = table;
                    // AllCells sizing measures every cell, so it takes longer as the row count
                    // grows.
                    gridResults.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
                    progressBar.Hide();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                            AddinUtilities.ShowWarningMsg(Constants.WARNING_CONTACT_SS_ADMIN_EDIT_IMPORT_EXECUTED_SQL_QUERY);
            }
        }


        /// <summary>
        /// The container owns both image lists, which InitializeComponent creates with
        /// this.components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
        /// Sets designer defaults that the handlers rely on. chkClearImportRows starts checked with
        /// its four dependent controls disabled. txtInsertIntoCell is disabled, so only code sets
        /// its text. The numeric box stops at 2,000,000, and CancelButton makes Esc click
        /// btnCancel. FormClosed and Load are wired at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditImport));
            imglstNodes = new System.Windows.Forms.ImageList(this.components);
            btnOk = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            progressBar = new System.Windows.Forms.ProgressBar();
            imagelstButtons = new System.Windows.Forms.ImageList(this.components);
            chkInsertHeaders = new System.Windows.Forms.CheckBox();
            numericMinimumNumberOfReturnedRows = new System.Windows.Forms.NumericUpDown();
            lblMinimumRows = new System.Windows.Forms.Label();
            chkIsEnabled = new System.Windows.Forms.CheckBox();
            txtInsertIntoCell = new System.Windows.Forms.TextBox();
            lblInsertIntoCell = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            lblName = new System.Windows.Forms.Label();
            chkClearImportRows = new System.Windows.Forms.CheckBox();
            splitContainer = new System.Windows.Forms.SplitContainer();
            txtSQLQuery = new System.Windows.Forms.TextBox();
            gridResults = new System.Windows.Forms.DataGridView();
            btnExecute = new System.Windows.Forms.Button();
            btnStop = new System.Windows.Forms.Button();
            txtFormulaRows = new System.Windows.Forms.TextBox();
            lblFormulaRows = new System.Windows.Forms.Label();
            grSettings = new System.Windows.Forms.GroupBox();
            chkAutoSizeExcelTable = new System.Windows.Forms.CheckBox();
            lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)numericMinimumNumberOfReturnedRows).BeginInit();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridResults).BeginInit();
            grSettings.SuspendLayout();
            SuspendLayout();
            // 
            // imglstNodes
            // 
            imglstNodes.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imglstNodes.ImageStream");
            imglstNodes.TransparentColor = System.Drawing.Color.Transparent;
            imglstNodes.Images.SetKeyName(0, "table_dark.png");
            imglstNodes.Images.SetKeyName(1, "db_dark.png");
            imglstNodes.Images.SetKeyName(2, "sheet_dark.png");
            // 
            // btnOk
            // 
            btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOk.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            btnOk.Location = new System.Drawing.Point(378, 455);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 9;
            btnOk.Text = "Add";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new System.EventHandler(btnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            btnCancel.Location = new System.Drawing.Point(377, 485);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 10;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // progressBar
            // 
            progressBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            progressBar.Cursor = System.Windows.Forms.Cursors.AppStarting;
            progressBar.Location = new System.Drawing.Point(383, 248);
            progressBar.MarqueeAnimationSpeed = 40;
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(60, 12);
            progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            progressBar.TabIndex = 26;
            progressBar.Visible = false;
            // 
            // imagelstButtons
            // 
            imagelstButtons.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imagelstButtons.ImageStream");
            imagelstButtons.TransparentColor = System.Drawing.Color.Transparent;
            imagelstButtons.Images.SetKeyName(0, "play.png");
            imagelstButtons.Images.SetKeyName(1, "stop.png");
            // 
            // chkInsertHeaders
            // 
            chkInsertHeaders.AutoSize = true;
            chkInsertHeaders.Checked = true;
            chkInsertHeaders.CheckState = System.Windows.Forms.CheckState.Checked;
            chkInsertHeaders.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            chkInsertHeaders.Location = new System.Drawing.Point(0, 0);
            chkInsertHeaders.Name = "chkInsertHeaders";
            chkInsertHeaders.Size = new System.Drawing.Size(106, 19);
            chkInsertHeaders.TabIndex = 1;
            chkInsertHeaders.Text = "Insert Headers";
            chkInsertHeaders.UseVisualStyleBackColor = true;
            // 
            // numericMinimumNumberOfReturnedRows
            // 
            numericMinimumNumberOfReturnedRows.Enabled = false;
            numericMinimumNumberOfReturnedRows.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            numericMinimumNumberOfReturnedRows.Location = new System.Drawing.Point(181, 0);
            numericMinimumNumberOfReturnedRows.Maximum = new decimal(new int[] { 2000000, 0, 0, 0 });
            numericMinimumNumberOfReturnedRows.Name = "numericMinimumNumberOfReturnedRows";
            numericMinimumNumberOfReturnedRows.Size = new System.Drawing.Size(70, 22);
            numericMinimumNumberOfReturnedRows.TabIndex = 3;
            numericMinimumNumberOfReturnedRows.ThousandsSeparator = true;
            // 
            // lblMinimumRows
            // 
            lblMinimumRows.AutoSize = true;
            lblMinimumRows.Enabled = false;
            lblMinimumRows.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            lblMinimumRows.Location = new System.Drawing.Point(111, 2);
            lblMinimumRows.Name = "lblMinimumRows";
            lblMinimumRows.Size = new System.Drawing.Size(99, 15);
            lblMinimumRows.TabIndex = 5;
            lblMinimumRows.Text = "Clear Empty Rows";
            // 
            // chkIsEnabled
            // 
            chkIsEnabled.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            chkIsEnabled.AutoSize = true;
            chkIsEnabled.Checked = true;
            chkIsEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            chkIsEnabled.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            chkIsEnabled.Location = new System.Drawing.Point(281, 456);
            chkIsEnabled.Name = "chkIsEnabled";
            chkIsEnabled.Size = new System.Drawing.Size(70, 19);
            chkIsEnabled.TabIndex = 8;
            chkIsEnabled.Text = "Refresh";
            chkIsEnabled.UseVisualStyleBackColor = true;
            chkIsEnabled.Visible = false;
            // 
            // txtInsertIntoCell
            // 
            txtInsertIntoCell.Enabled = false;
            txtInsertIntoCell.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            txtInsertIntoCell.Location = new System.Drawing.Point(367, 3);
            txtInsertIntoCell.Name = "txtInsertIntoCell";
            txtInsertIntoCell.Size = new System.Drawing.Size(85, 22);
            txtInsertIntoCell.TabIndex = 49;
            // 
            // lblInsertIntoCell
            // 
            lblInsertIntoCell.AutoSize = true;
            lblInsertIntoCell.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            lblInsertIntoCell.Location = new System.Drawing.Point(133, 6);
            lblInsertIntoCell.Name = "lblInsertIntoCell";
            lblInsertIntoCell.Size = new System.Drawing.Size(229, 15);
            lblInsertIntoCell.TabIndex = 48;
            lblInsertIntoCell.Text = "Insert into Excel sheet and cell moved to:";
            // 
            // txtName
            // 
            txtName.Font = new System.Drawing.Font("Segoe UI", 9F);
            txtName.Location = new System.Drawing.Point(47, 3);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(80, 22);
            txtName.TabIndex = 51;
            // 
            // lblName
            // 
            lblName.AutoSize = true;
            lblName.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblName.Location = new System.Drawing.Point(3, 6);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(39, 15);
            lblName.TabIndex = 50;
            lblName.Text = "Name";
            // 
            // chkClearImportRows
            // 
            chkClearImportRows.AutoSize = true;
            chkClearImportRows.Checked = true;
            chkClearImportRows.CheckState = System.Windows.Forms.CheckState.Checked;
            chkClearImportRows.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            chkClearImportRows.Location = new System.Drawing.Point(0, 0);
            chkClearImportRows.Name = "chkClearImportRows";
            chkClearImportRows.Size = new System.Drawing.Size(105, 19);
            chkClearImportRows.TabIndex = 2;
            chkClearImportRows.Text = "Clear All Rows";
            chkClearImportRows.UseVisualStyleBackColor = true;
            chkClearImportRows.CheckedChanged += new System.EventHandler(chkClearImportRows_CheckedChanged);
            // 
            // splitContainer
            // 
            splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            splitContainer.Font = new System.Drawing.Font("Segoe UI", 9F);
            splitContainer.Location = new System.Drawing.Point(1, 28);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.Controls.Add(txtSQLQuery);
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.Controls.Add(gridResults);
            splitContainer.Size = new System.Drawing.Size(450, 369);
            splitContainer.SplitterDistance = 190;
            splitContainer.TabIndex = 52;
            // 
            // txtSQLQuery
            // 
            txtSQLQuery.AcceptsReturn = true;
            txtSQLQuery.AcceptsTab = true;
            txtSQLQuery.AllowDrop = true;
            txtSQLQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            txtSQLQuery.Font = new System.Drawing.Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            txtSQLQuery.Location = new System.Drawing.Point(-1, 0);
            txtSQLQuery.Multiline = true;
            txtSQLQuery.Name = "txtSQLQuery";
            txtSQLQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtSQLQuery.Size = new System.Drawing.Size(450, 190);
            txtSQLQuery.TabIndex = 7;
            // 
            // gridResults
            // 
            gridResults.AllowUserToAddRows = false;
            gridResults.AllowUserToDeleteRows = false;
            gridResults.AllowUserToResizeRows = false;
            gridResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            gridResults.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            gridResults.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            gridResults.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            gridResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridResults.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            gridResults.Location = new System.Drawing.Point(-1, -1);
            gridResults.Name = "gridResults";
            gridResults.ReadOnly = true;
            gridResults.Size = new System.Drawing.Size(450, 176);
            gridResults.TabIndex = 0;
            gridResults.VirtualMode = true;
            // 
            // btnExecute
            // 
            btnExecute.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnExecute.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            btnExecute.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            btnExecute.ImageKey = "play.png";
            btnExecute.ImageList = imagelstButtons;
            btnExecute.Location = new System.Drawing.Point(3, 3);
            btnExecute.Name = "btnExecute";
            btnExecute.Size = new System.Drawing.Size(74, 22);
            btnExecute.TabIndex = 4;
            btnExecute.Text = "Execute";
            btnExecute.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnExecute.UseVisualStyleBackColor = true;
            btnExecute.Click += new System.EventHandler(btnExecute_Click);
            // 
            // btnStop
            // 
            btnStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnStop.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            btnStop.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            btnStop.ImageKey = "stop.png";
            btnStop.ImageList = imagelstButtons;
            btnStop.Location = new System.Drawing.Point(83, 3);
            btnStop.Name = "btnStop";
            btnStop.Size = new System.Drawing.Size(70, 22);
            btnStop.TabIndex = 0;
            btnStop.Text = "Stop ";
            btnStop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnStop.UseVisualStyleBackColor = true;
            btnStop.Click += new System.EventHandler(btnStop_Click);
            // 
            // txtFormulaRows
            // 
            txtFormulaRows.Enabled = false;
            txtFormulaRows.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            txtFormulaRows.Location = new System.Drawing.Point(182, 26);
            txtFormulaRows.Name = "txtFormulaRows";
            txtFormulaRows.Size = new System.Drawing.Size(70, 22);
            txtFormulaRows.TabIndex = 7;
            // 
            // lblFormulaRows
            // 
            lblFormulaRows.AutoSize = true;
            lblFormulaRows.Enabled = false;
            lblFormulaRows.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            lblFormulaRows.Location = new System.Drawing.Point(111, 29);
            lblFormulaRows.Name = "lblFormulaRows";
            lblFormulaRows.Size = new System.Drawing.Size(72, 15);
            lblFormulaRows.TabIndex = 6;
            lblFormulaRows.Text = "Formula Rows";
            // 
            // grSettings
            // 
            grSettings.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            grSettings.Controls.Add(chkAutoSizeExcelTable);
            grSettings.Controls.Add(numericMinimumNumberOfReturnedRows);
            grSettings.Controls.Add(chkInsertHeaders);
            grSettings.Controls.Add(txtFormulaRows);
            grSettings.Controls.Add(chkClearImportRows);
            grSettings.Controls.Add(lblFormulaRows);
            grSettings.Controls.Add(lblMinimumRows);
            grSettings.Font = new System.Drawing.Font("Segoe UI", 9F);
            grSettings.Location = new System.Drawing.Point(3, 403);
            grSettings.Name = "grSettings";
            grSettings.Size = new System.Drawing.Size(449, 50);
            grSettings.TabIndex = 53;
            grSettings.TabStop = false;
            grSettings.Text = "Import Settings";
            // 
            // chkAutoSizeExcelTable
            // 
            chkAutoSizeExcelTable.AutoSize = true;
            chkAutoSizeExcelTable.Checked = true;
            chkAutoSizeExcelTable.CheckState = System.Windows.Forms.CheckState.Checked;
            chkAutoSizeExcelTable.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            chkAutoSizeExcelTable.Location = new System.Drawing.Point(0, 26);
            chkAutoSizeExcelTable.Name = "chkAutoSizeExcelTable";
            chkAutoSizeExcelTable.Size = new System.Drawing.Size(104, 19);
            chkAutoSizeExcelTable.TabIndex = 4;
            chkAutoSizeExcelTable.Text = "Auto Size Table";
            chkAutoSizeExcelTable.UseVisualStyleBackColor = true;
            // 
            // lnkInsertParameter
            // 
            lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            lnkInsertParameter.AutoSize = true;
            lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.Font = new System.Drawing.Font("Segoe UI", 9F);
            lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.Location = new System.Drawing.Point(245, 486);
            lnkInsertParameter.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            lnkInsertParameter.Name = "lnkInsertParameter";
            lnkInsertParameter.Size = new System.Drawing.Size(36, 15);
            lnkInsertParameter.TabIndex = 54;
            lnkInsertParameter.TabStop = true;
            lnkInsertParameter.Text = "Params";
            lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(lnkInsertParameter_LinkClicked);
            // 
            // dlgEditImport
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(458, 508);
            Controls.Add(lnkInsertParameter);
            Controls.Add(grSettings);
            Controls.Add(splitContainer);
            Controls.Add(btnStop);
            Controls.Add(btnExecute);
            Controls.Add(txtInsertIntoCell);
            Controls.Add(lblInsertIntoCell);
            Controls.Add(txtName);
            Controls.Add(lblName);
            Controls.Add(chkIsEnabled);
            Controls.Add(progressBar);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Name = "dlgEditImport";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Edit Import";
            FormClosed += new System.Windows.Forms.FormClosedEventHandler(dlgEditImport_FormClosed);
            Load += new System.EventHandler(dlgEditImport_Load);
            ((System.ComponentModel.ISupportInitialize)numericMinimumNumberOfReturnedRows).EndInit();
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel1.PerformLayout();
            splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridResults).EndInit();
            grSettings.ResumeLayout(false);
            grSettings.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Holds the components that need disposal; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageList imglstNodes;
        private Button btnOk;
        private Button btnCancel;
        private ProgressBar progressBar;
        /// <summary>
        /// Created hidden but checked, so OK stores IsEnabled as true unless code unchecks it.
        /// </summary>
        private CheckBox chkIsEnabled;
        private TextBox txtInsertIntoCell;
        private Label lblInsertIntoCell;
        private TextBox txtName;
        private Label lblName;
        private ImageList imagelstButtons;
        private NumericUpDown numericMinimumNumberOfReturnedRows;
        private Label lblMinimumRows;
        private CheckBox chkInsertHeaders;
        private CheckBox chkClearImportRows;
        private SplitContainer splitContainer;
        private TextBox txtSQLQuery;
        /// <summary>
        /// Read-only, and filled only by bwExecuteSQL_RunWorkerCompleted through DataSource.
        /// </summary>
        private DataGridView gridResults;
        private Button btnExecute;
        private Button btnStop;
        private TextBox txtFormulaRows;
        private Label lblFormulaRows;
        private GroupBox grSettings;
        private CheckBox chkAutoSizeExcelTable;
        private LinkLabel lnkInsertParameter;
    }
}
