/*
 * Defines a dialog that sets how a worksheet column's dropdown list gets its items: from a typed
 * fixed list, or from a key column and one or two text columns of a database table. The
 * constructor stores the column's mapping and its existing lookup, and starts a separate result
 * object that carries over only the existing database name and fixed list text. Load picks the
 * tab, restores saved settings, turns the database controls on or off by license plan and starts
 * the foreign-key worker. OK checks the active tab's inputs; a fixed list closes the dialog at
 * once, while a database lookup gets its filter SQL filled in and is passed to asynchronous
 * validation. The items box swaps between help text and real input through
 * _isFixedListTextBoxActive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Utilities;

namespace BrivaRel
{

    public partial class dlgColumnsTabDropDownList : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblTable;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ComboBox comboTables;
        private System.Windows.Forms.Label lblText1;
        private System.Windows.Forms.ComboBox comboText1Column;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboKeyColumn;
        private System.Windows.Forms.TextBox txtSeparator1;
        private System.Windows.Forms.Label lblSep1;
        private System.Windows.Forms.ComboBox comboText2Column;
        private System.Windows.Forms.Label lblText2;
        private System.Windows.Forms.CheckBox chkShowNullDatabaseLookup;
        private System.Windows.Forms.LinkLabel lnkbtnDelete;
        private System.Windows.Forms.TableLayoutPanel tlpFromDatabase;
        /// <summary>
        /// The selected tab decides what OK saves: the fixed list tab gives LookupTypes.FixedList
        /// and any other tab gives LookupTypes.FromTableField.
        /// </summary>
        private System.Windows.Forms.TabControl tcLookup;
        private System.Windows.Forms.TabPage tabFixedList;
        private System.Windows.Forms.TabPage tabDatabase;
        private System.Windows.Forms.TableLayoutPanel tlpFromFixedList;
        /// <summary>
        /// Holds either the user's list or gray help text; _isFixedListTextBoxActive tells which.
        /// </summary>
        private System.Windows.Forms.TextBox txtItemsList;
        private System.Windows.Forms.GroupBox grLookupTable;
        private System.Windows.Forms.GroupBox grDropDownListTexts;
        private System.Windows.Forms.GroupBox grpFilter;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Label lblFilter;
        private System.Windows.Forms.CheckBox chkShowNullFixedLookup;
        private System.Windows.Forms.ComboBox comboDatabases;
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.Label lblLookupInList;
        private System.Windows.Forms.LinkLabel lnkbtnGetUniqueValuesInColumn;
        private System.Windows.Forms.TableLayoutPanel tbllayoutTextAndUniqueValuesBtn;
        private System.Windows.Forms.TextBox txtSort;
        private System.Windows.Forms.Label lblSort;
        private System.Windows.Forms.TableLayoutPanel tblpDDLOptions;
        private System.Windows.Forms.LinkLabel lnkInsertParameter;
        private System.Windows.Forms.PictureBox picProFeatureDatabaseDrivenDDL;

        /// <summary>
        /// The nullable flag decides whether the two "show null" checkboxes are enabled and whether
        /// OK copies AllowNullForNullableColumns. The five workers are only created here; only the
        /// foreign-key worker gets its handlers, in Load.
        /// </summary>
        public dlgColumnsTabDropDownList(SSDesignerColumnLookup existingColumnLookup, string MappedToDatabase, string MappedToSchema, string MappedToTable, string DatabaseColumnName, bool isCollumnNullable, SSDBConnection DatabaseConnection, string SQLPasswordNotSavedInDocument)
        {
            InitializeComponent();

            _objExistingLookupColumn = existingColumnLookup;
            _MappedToDatabase = MappedToDatabase;
            _MappedToSchema = MappedToSchema;
            _MappedToTable = MappedToTable;
            _DatabaseColumnName = DatabaseColumnName;
            _LookupColumnIsNullable = isCollumnNullable;

            // OK writes go to this separate object, and the existing lookup is only read, so the
            // caller gets its result from objUpdatedLookupColumn.
            objUpdatedLookupColumn = new SSDesignerColumnLookup();
            objUpdatedLookupColumn.LookupInDatabase = _objExistingLookupColumn.LookupInDatabase;
            objUpdatedLookupColumn.FixedListText = existingColumnLookup.FixedListText;

            _databaseConnection = DatabaseConnection;
            _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;

            IsDeleted = false;
            _isFixedListTextBoxActive = false;

            _bwGetForeignKeys = new BackgroundWorker();
            _bwGetDatabases = new BackgroundWorker();
            _bwGetTables = new BackgroundWorker();
            _bwGetColumns = new BackgroundWorker();
            _bwGetUniqueColumnValues = new BackgroundWorker();
        }

        #region "Properties"

        /// <summary>
        /// Read by the caller after the dialog returns; its other fields stay at their defaults
        /// until OK fills them.
        /// </summary>
        public SSDesignerColumnLookup objUpdatedLookupColumn { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Supplies the starting tab, fixed list text, filter, sort and null setting; it is never
        /// written here.
        /// </summary>
        private SSDesignerColumnLookup _objExistingLookupColumn { get; set; }
        public bool _LookupColumnIsNullable { get; set; }
        public string _MappedToDatabase { get; set; }
        public string _MappedToSchema { get; set; }
        public string _MappedToTable { get; set; }
        public string _DatabaseColumnName { get; set; }

        private List<SSForeignKey> _lstForeignKeys { get; set; }
        private BackgroundWorker _bwGetForeignKeys { get; set; }
        private BackgroundWorker _bwGetDatabases { get; set; }
        private BackgroundWorker _bwGetTables { get; set; }
        private BackgroundWorker _bwGetColumns { get; set; }
        private BackgroundWorker _bwGetUniqueColumnValues { get; set; }

        private List<string> _lstDatabases { get; set; }
        /// <summary>
        /// OK looks up the chosen table in this list by SchemaAndName, so it must be loaded before
        /// a database lookup can be saved.
        /// </summary>
        private List<TableInfo> _lstTablesInSelectedDB { get; set; }
        /// <summary>
        /// Supplies the column parameters offered by lnkInsertParameter; while it is null that
        /// dialog gets no column entries.
        /// </summary>
        private List<DatabaseColumnInfo> _lstTableColumns { get; set; }

        private SSDBConnection _databaseConnection { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }
        private string _strErrorMsg { get; set; }

        /// <summary>
        /// True when txtItemsList holds user text rather than help text. Enter clears the box only
        /// while this is false, Leave puts the help text back when it is false or the box is empty,
        /// and OK rejects a fixed list while it is false.
        /// </summary>
        private bool _isFixedListTextBoxActive { get; set; }
        #endregion

        /// <summary>
        /// Prepares the controls from the existing lookup and, if the plan allows it, starts
        /// loading database metadata in the background.
        /// </summary>
        private void dlgColumnsTabDropDownList_Load(object sender, EventArgs e)
        {
            try
            {
                Text = "Design Dropdown List Linkage to " + _DatabaseColumnName + " Column";

                progressBar.Hide();

                // Any lookup type other than FixedList opens on the database tab.
                if (_objExistingLookupColumn.LookupType == LookupTypes.FixedList) tcLookup.SelectedTab = tabFixedList;
                else tcLookup.SelectedTab = tabDatabase;

                // Removes a comma that sits just before the final newline. For example, "A,⏎B,⏎"
                // becomes "A,⏎B⏎", where ⏎ is a newline. With empty saved text the box keeps its
                // designer text and the flag stays false, so the first Enter clears it.
                if (_objExistingLookupColumn.FixedListText.Length > 0)
                {
                    txtItemsList.ForeColor = SystemColors.ControlText;
                    _isFixedListTextBoxActive = true;
                    txtItemsList.Text = Regex.Replace(_objExistingLookupColumn.FixedListText, "," + Environment.NewLine + "$", Environment.NewLine);
                }

                // Without the database-driven feature, the fixed list tab is forced, the database
                // groups are disabled and no worker starts, so the progress bar stays hidden and
                // the database lists stay unloaded.
                if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.DatabaseDrivenLookupTables))
                {
                    picProFeatureDatabaseDrivenDDL.Visible = true;

                    tcLookup.SelectedTab = tabFixedList;
                    grLookupTable.Enabled = false;
                    grDropDownListTexts.Enabled = false;
                    grpFilter.Enabled = false;
                }
                else
                {
                    // The feature badge is hidden only for non-trial licenses; during a trial it
                    // keeps its designer visibility.
                    if (! Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        picProFeatureDatabaseDrivenDDL.Visible = false;
                    }
                    grLookupTable.Enabled = true;
                    grDropDownListTexts.Enabled = true;
                    grpFilter.Enabled = true;


                    txtFilter.Text = _objExistingLookupColumn.FilterSQL;
                    txtSort.Text = _objExistingLookupColumn.SortSQL;

                    // A non-nullable column cannot allow null, so both checkboxes are cleared and
                    // locked; otherwise both show the same saved setting.
                    if (_LookupColumnIsNullable)
                    {
                        chkShowNullDatabaseLookup.Checked = _objExistingLookupColumn.AllowNullForNullableColumns;
                        chkShowNullDatabaseLookup.Enabled = true;
                        chkShowNullFixedLookup.Checked = _objExistingLookupColumn.AllowNullForNullableColumns;
                        chkShowNullFixedLookup.Enabled = true;
                    }
                    else
                    {
                        chkShowNullDatabaseLookup.Checked = false;
                        chkShowNullDatabaseLookup.Enabled = false;
                        chkShowNullFixedLookup.Checked = false;
                        chkShowNullFixedLookup.Enabled = false;
                    }
                    // Handlers are attached just before the run. Because RunWorkerAsync is called
                    // from Load on the UI thread, the completion handler comes back on that thread
                    // and can update controls.
                    progressBar.Show();
                    _bwGetForeignKeys.DoWork += bwGetForeignKeys_DoWork;
                    _bwGetForeignKeys.RunWorkerCompleted += bwGetForeignKeys_RunWorkerCompleted;
                    _bwGetForeignKeys.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the user is warned, but the dialog still opens with
                // whatever was set before the failure.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to display Dropdown List properties for this column.");
            }
        }

        /// <summary>
        /// Opens the parameter picker and pastes the chosen token into the filter text. Each loaded
        /// column is offered under a display key, so a column named Region appears as "# Region #"
        /// and maps to "Region".
        /// </summary>
        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Dictionary<string, string> ssFilterColumns = new Dictionary<string, string>();
                if (_lstTableColumns != null)
                {
                    foreach (DatabaseColumnInfo columnInfo in _lstTableColumns)
                    {
                        ssFilterColumns.Add("# " + columnInfo.DatabaseColumnName + " #", columnInfo.DatabaseColumnName);
                    }
                }


                SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                List<string> sheetNames = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();
                // The picker also gets the workbook's saved import filters and the names of the
                // visible sheets, so tokens can refer to filters and cells as well as columns.
                using (dlgInsertParameter insertParameter = new dlgInsertParameter(ssFilterColumns, ssWorkbook.objPersistedDocSettings.lstSSImportFilters, sheetNames, dlgInsertParameter.InsertFromDialog.DropDownList))
                {
                    DialogResult result = insertParameter.ShowDialog();

                    if (insertParameter.DialogResult == DialogResult.OK)
                    {
                        // Paste replaces any selected text in the filter box, or inserts at the
                        // caret if nothing is selected.
                        txtFilter.Paste(insertParameter.InsertedParameter);
                        txtFilter.Focus();
                    }
                }
            }
            catch (Exception ex)
            {

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to insert item in SQL Filter/Sort.");
            }
        }

        /// <summary>
        /// Saves the settings of the active tab into objUpdatedLookupColumn. Each failed check
        /// shows a message and returns, so the dialog stays open for correction.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                objUpdatedLookupColumn.DatabaseColumnName = _DatabaseColumnName;

                if (tcLookup.SelectedTab == tabFixedList)
                {
                    objUpdatedLookupColumn.LookupType = LookupTypes.FixedList;
                    // Rejects both an empty box and one still showing help text.
                    if (!_isFixedListTextBoxActive || txtItemsList.Text.Length == 0)
                    {
                        DialogResult failedMsgResult = MessageBox.Show("Please enter the text values to be displayed in the dropdown for the fixed list linkage.");

                        return;
                    }
                    // For a non-nullable column the flag is left as the new object's default.
                    if (_LookupColumnIsNullable)
                    {
                        objUpdatedLookupColumn.AllowNullForNullableColumns = chkShowNullFixedLookup.Checked;
                    }
                    // The text is stored exactly as typed; no comma is added at line ends.
                    objUpdatedLookupColumn.FixedListText = txtItemsList.Text;

                    // Only a list that passes the uniqueness check gets DialogResult OK; Hide ends
                    // the dialog without disposing it, so the caller can still read the result.
                    if (!ValidateDDLHasUniqueItemsFromList(objUpdatedLookupColumn)) return;
                    DialogResult = DialogResult.OK;
                    Hide();

                }
                else
                {
                    objUpdatedLookupColumn.LookupType = LookupTypes.FromTableField;
                    // Required choices are checked in order: database, table, key column, then
                    // Text #1. Text #2 is optional.
                    if (comboDatabases.SelectedIndex <= -1)
                    {
                        DialogResult failedMsgResult = MessageBox.Show("Please choose a Database from the Database dropdown list.");
                        return;
                    }
                    if (comboTables.SelectedIndex <= -1)
                    {
                        DialogResult failedMsgResult = MessageBox.Show("Please choose a Table and Schema from the Table dropdown list.");
                        return;
                    }
                    if (comboKeyColumn.SelectedIndex <= -1)
                    {
                        DialogResult failedMsgResult = MessageBox.Show("Please select a column containing the key values from the Values taken from dropdown.");
                        return;
                    }
                    if (comboText1Column.SelectedIndex <= -1)
                    {
                        DialogResult failedMsgResult = MessageBox.Show("Please select a column to be displayed in the dropdown listing for the selected linkage value from the Text #1 dropdown.");
                        return;
                    }

                    objUpdatedLookupColumn.LookupInDatabase = comboDatabases.SelectedItem.ToString();
                    objUpdatedLookupColumn.LookupTable = _lstTablesInSelectedDB.Find(x => x.SchemaAndName == ((TableInfo)comboTables.SelectedItem).SchemaAndName); //Can't compare object ref's as each selection returns a new object ref for selected table
                    objUpdatedLookupColumn.LookupTableKeyField = comboKeyColumn.Text;
                    objUpdatedLookupColumn.LookupTableTextField1 = comboText1Column.Text;
                    objUpdatedLookupColumn.Separator1 = txtSeparator1.Text;

                    // An empty string means there is no second text column, which the column list
                    // below relies on.
                    objUpdatedLookupColumn.LookupTableTextField2 = comboText2Column.SelectedIndex > -1 ? comboText2Column.Text : "";

                    objUpdatedLookupColumn.FilterSQL = txtFilter.Text;
                    // The stored sort text is the entered text with the phrase "ORDER BY" replaced
                    // by an empty string, ignoring case.
                    objUpdatedLookupColumn.SortSQL = BrivaRel.Utilities.StringUtilities.ReplaceCaseInsensative(txtSort.Text, "ORDER BY", "");

                    if (_LookupColumnIsNullable)
                    {
                        objUpdatedLookupColumn.AllowNullForNullableColumns = chkShowNullDatabaseLookup.Checked;
                    }

                    // Text columns for validation: always Text #1, plus Text #2 when set, so
                    // either [Name] or [Name, City].
                    List<string> lstColumns = new List<string>();
                    lstColumns.Add(objUpdatedLookupColumn.LookupTableTextField1);
                    if (objUpdatedLookupColumn.LookupTableTextField2.Length > 0) lstColumns.Add(objUpdatedLookupColumn.LookupTableTextField2);

                    // FilterSQL keeps its parameter tokens as entered; only this local copy gets
                    // values substituted for validation.
                    string sqlFilter = objUpdatedLookupColumn.FilterSQL;
                    SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                    List<SSFilter> filters = new List<SSFilter>();
                    List<SSFilterSelectedValue> userSelectedFilterValues = new List<SSFilterSelectedValue>();
                    bool enableMultiSelectImportFilter = false;
                    // With no active workbook, substitution uses no filters, no selected values
                    // and single-select mode.
                    if (ssWorkbook != null)
                    {
                        filters = ssWorkbook.GetImportFilterControl(false).lstTreeFilters;
                        userSelectedFilterValues = ssWorkbook.GetImportFilterControl(false).SelectedFilterValues;
                        enableMultiSelectImportFilter = ssWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter;
                    }
                    // Fills in the import-filter selections and the current user's Windows login.
                    sqlFilter = DBUtilities.InsertSQLParameterValues(sqlFilter, filters, userSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, enableMultiSelectImportFilter);

                    //replace CellParameters
                    string errorMsg = "";
                    // Cell parameters are collected with "unknown" as the second argument; any
                    // problem is reported through errorMsg instead of an exception.
                    Dictionary<string, string> cellParameterValues = CellParameter.GetCellParametersInQuery(sqlFilter, "unknown", ref errorMsg);
                    sqlFilter = CellParameter.InsertCellParameterValues(sqlFilter, cellParameterValues);

                    // The warning is shown only after substitution has run, and the lookup is not
                    // validated, so the dialog stays open.
                    if (errorMsg.Length > 0)
                    {
                        AddinUtilities.ShowWarningMsg(errorMsg);
                        return;
                    }

                    // On this path the handler sets no DialogResult and does not hide the form;
                    // acceptance depends on the asynchronous validation.
                    ValidateDDLLookupAsync(objUpdatedLookupColumn.LookupInDatabase, objUpdatedLookupColumn.LookupTable.Schema, objUpdatedLookupColumn.LookupTable.Name, objUpdatedLookupColumn.LookupTableKeyField, lstColumns, objUpdatedLookupColumn.Separator1, sqlFilter, objUpdatedLookupColumn.SortSQL, _databaseConnection, _SQLPasswordNotSavedInDocument);

                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to save Dropdown List data linkage.");
            }
        }

        /// <summary>
        /// The caller sees Cancel, even though objUpdatedLookupColumn may already hold text copied
        /// by txtItemsList_Leave.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to set Dropdown List linkage status in Excel.");
            }
        }

        /// <summary>
        /// Copies the box text into the result each time focus leaves. An empty or unused box is
        /// refilled with gray help text and marked inactive; that help text is also copied, but OK
        /// still rejects it because the flag is false.
        /// </summary>
        private void txtItemsList_Leave(object sender, EventArgs e)
        {
            try
            {
                if (!_isFixedListTextBoxActive || txtItemsList.Text.Length <= 0)
                {
                    _isFixedListTextBoxActive = false;
                    txtItemsList.Text = "Enter items in the list on lines like below." +
                    Environment.NewLine + Environment.NewLine + "Example:" + Environment.NewLine + Environment.NewLine + @"Yes
No
Cancelled
Void
Pending" +
            Environment.NewLine + @"--
Maybe
Checked
If there is a line like '--' the text after it will be used when saving to the database (e.g. row above would display 'Checked' but save 'Yes' to database if selected)
If there is a '-' on the line, the important data (ID) before it is used on save to the database, and the message displayed in the list after. (e.g. row above would display 'Pending' but save 'Cancled' to the database if selected.)
If no '--' or '-' is on the line than the entire row will be displayed to the user and saved to the database." +
Environment.NewLine + Environment.NewLine + @"-PLEASE DELETE THIS TEXT AND FILL WITH YOUR LIST-";
                    txtItemsList.ForeColor = Color.DarkGray;
                    objUpdatedLookupColumn.FixedListText = txtItemsList.Text;
                }
                else
                {
                    objUpdatedLookupColumn.FixedListText = txtItemsList.Text;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to set dropdown menu items.");
            }
        }

        /// <summary>
        /// Clears the help text only while the flag is false, so text the user typed is kept when
        /// focus comes back.
        /// </summary>
        private void txtItemsList_Enter(object sender, EventArgs e)
        {
            try
            {
                if (!_isFixedListTextBoxActive)
                {
                    txtItemsList.ForeColor = SystemColors.ControlText;
                    txtItemsList.Text = "";
                    _isFixedListTextBoxActive = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to set dropdown menu items.");
            }
        }
    }
}
