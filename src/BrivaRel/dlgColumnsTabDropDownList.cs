/*
 * Edits how one mapped database column gets its drop-down list of allowed values: either from a
 * typed list of texts, or from a key column plus one or two text columns of a lookup table. The
 * constructor copies part of the incoming lookup into a fresh objUpdatedLookupColumn. The Load
 * handler fills the controls from the existing settings and, when the licence plan allows
 * database-driven lists, starts a background load of foreign keys. On OK, the fixed-list tab
 * checks its items and closes with OK, while the database tab checks the combo choices,
 * substitutes parameters into a copy of the filter and hands everything to an asynchronous lookup
 * check. The Enter and Leave handlers of the items box share _isFixedListTextBoxActive to tell
 * real user text from a grey example prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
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
        private System.Windows.Forms.TabControl tcLookup;
        private System.Windows.Forms.TabPage tabFixedList;
        private System.Windows.Forms.TabPage tabDatabase;
        private System.Windows.Forms.TableLayoutPanel tlpFromFixedList;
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
        private System.Windows.Forms.CheckBox chkDisableCreationExcelDataValidationList;

        #region public props
        /// <summary>
        /// Result the caller reads after the dialog; it starts holding only the database and fixed
        /// list text of the existing lookup, and OK fills in the fields of whichever tab is
        /// selected.
        /// </summary>
        public SSDesignerColumnLookup objUpdatedLookupColumn { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Same object as the constructor's existingColumnLookup; it is only read, to preload
        /// controls in Load and to seed objUpdatedLookupColumn.
        /// </summary>
        private SSDesignerColumnLookup _objExistingLookupColumn { get; set; }

        /// <summary>
        /// When false, Load unchecks and disables both null checkboxes, and OK never writes
        /// AllowNullForNullableColumns.
        /// </summary>
        public bool _LookupColumnIsNullable { get; set; }

        public string _MappedToDatabase { get; set; }

        public string _MappedToSchema { get; set; }

        public string _MappedToTable { get; set; }

        public string _DatabaseColumnName { get; set; }

        #endregion



        #region private props

        private List<SSForeignKey> _lstForeignKeys { get; set; }

        /// <summary>
        /// All five workers are created in the constructor, but in this class only the foreign-key
        /// worker gets handlers and is started, from Load.
        /// </summary>
        private BackgroundWorker _bwGetForeignKeys { get; set; }

        private BackgroundWorker _bwGetDatabases { get; set; }

        private BackgroundWorker _bwGetTables { get; set; }

        private BackgroundWorker _bwGetColumns { get; set; }

        private BackgroundWorker _bwGetUniqueColumnValues { get; set; }

        private List<string> _lstDatabases { get; set; }

        /// <summary>
        /// OK resolves the table chosen in comboTables against this list by SchemaAndName, so the
        /// stored LookupTable is the entry from this list.
        /// </summary>
        private List<TableInfo> _lstTablesInSelectedDB { get; set; }

        /// <summary>
        /// Contains list of columns in (data in) selected lookup table.
        /// </summary>
        private List<DatabaseColumnInfo> _lstTableColumns { get; set; }

        private SSDBConnection _databaseConnection { get; set; }

        /// <summary>
        /// Passed along with _databaseConnection to the lookup validation in OK; it is never copied
        /// into objUpdatedLookupColumn.
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        private string _strErrorMsg { get; set; }

        /// <summary>
        /// True when txtItemsList holds user text rather than the grey prompt; Load, Enter, Leave
        /// and OK all read or set it, and OK rejects the fixed list while it is false.
        /// </summary>
        private bool _isFixedListTextBoxActive { get; set; }

        #endregion

        public dlgColumnsTabDropDownList(SSDesignerColumnLookup existingColumnLookup, string MappedToDatabase, string MappedToSchema, string MappedToTable, string DatabaseColumnName, bool isCollumnNullable, SSDBConnection DatabaseConnection, string SQLPasswordNotSavedInDocument)
        {
            InitializeComponent();

            _objExistingLookupColumn = existingColumnLookup;
            _MappedToDatabase = MappedToDatabase;
            _MappedToSchema = MappedToSchema;
            _MappedToTable = MappedToTable;
            _DatabaseColumnName = DatabaseColumnName;
            _LookupColumnIsNullable = isCollumnNullable;
            // A new object is used so that failed or cancelled edits never touch the existing
            // lookup; only LookupInDatabase and FixedListText are carried over here.
            objUpdatedLookupColumn = new SSDesignerColumnLookup();
            objUpdatedLookupColumn.LookupInDatabase = _objExistingLookupColumn.LookupInDatabase;
            objUpdatedLookupColumn.FixedListText = existingColumnLookup.FixedListText;
            _databaseConnection = DatabaseConnection;
            _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
            IsDeleted = false;
            _isFixedListTextBoxActive = false;

            // Workers are created here without handlers; Load attaches the foreign-key handlers
            // just before starting it.
            _bwGetForeignKeys = new BackgroundWorker();
            _bwGetDatabases = new BackgroundWorker();
            _bwGetTables = new BackgroundWorker();
            _bwGetColumns = new BackgroundWorker();
            _bwGetUniqueColumnValues = new BackgroundWorker();
        }

        private void dlgColumnsTabDropDownList_Load(object sender, EventArgs e)
        {
            try
            {
                Text = "Drop down list for " + _DatabaseColumnName + " (lookup list)";
                // Hidden by default and shown again only in the licensed branch below, just before
                // the foreign-key load starts.
                progressBar.Hide();

                //DropDown Lookup type
                if ((int)_objExistingLookupColumn.LookupType == (int)LookupTypes.FixedList)
                {
                    // Both sides are compared as ints, so only a FixedList type opens the fixed
                    // list tab; every other lookup type opens the database tab.
                    tcLookup.SelectedTab = tabFixedList;
                }
                else
                {
                    tcLookup.SelectedTab = tabDatabase;
                }

                //Load fixed list of texts
                if (_objExistingLookupColumn.FixedListText.Length > 0)
                {
                    // Existing text counts as real input: black text plus the active flag stop the
                    // Enter handler from clearing it. Stored items are joined by ¦ and each
                    // becomes one line, e.g. "Yes¦No" shows as two lines. With empty FixedListText
                    // the box keeps its designer text and the flag stays false.
                    txtItemsList.ForeColor = System.Drawing.SystemColors.ControlText;
                    _isFixedListTextBoxActive = true;

                    txtItemsList.Text = System.Text.RegularExpressions.Regex.Replace(_objExistingLookupColumn.FixedListText, "¦", System.Environment.NewLine);
                }
                //If do not have access to the feature show disabled inputs
                if (Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.CommercialDatabaseDrivenDropDownLists) == false)
                {
                    // Without the feature, the database tab's groups are disabled, and filter,
                    // sort, null options and foreign keys are never loaded.
                    picProFeatureDatabaseDrivenDDL.Visible = true;

                    // Overrides the tab picked above, so even an existing database lookup opens on
                    // the fixed list tab.
                    tcLookup.SelectedTab = tabFixedList;

                    //Disable database driven settings
                    grLookupTable.Enabled = false;
                    grDropDownListTexts.Enabled = false;
                    grpFilter.Enabled = false;
                }
                else
                {
                    // The feature badge stays visible under a full licence and is hidden only
                    // during a trial.
                    if (Globals.SSAddIn.BrivaRelLicense.IsTrial() == false)
                    {
                        picProFeatureDatabaseDrivenDDL.Visible = true;
                    }
                    // Filter, sort, null options and the validation-list checkbox are preloaded
                    // only in this branch.
                    grLookupTable.Enabled = true;
                    grDropDownListTexts.Enabled = true;
                    grpFilter.Enabled = true;

                    //Add existing filter value if any
                    txtFilter.Text = _objExistingLookupColumn.FilterSQL;
                    txtSort.Text = _objExistingLookupColumn.SortSQL;

                    // The same stored AllowNullForNullableColumns value drives the checkboxes on
                    // both tabs; OK later reads only the one on the selected tab.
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

                    chkDisableCreationExcelDataValidationList.Checked = _objExistingLookupColumn.DisableCreationExcelDataValidationList;

                    //Load foreign keys from database
                    progressBar.Show();
                    // Handlers are attached here rather than in the constructor, and the worker
                    // starts at once, so the form is already visible with the progress bar while
                    // the keys load.
                    _bwGetForeignKeys.DoWork += new DoWorkEventHandler(bwGetForeignKeys_DoWork);
                    _bwGetForeignKeys.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGetForeignKeys_RunWorkerCompleted);
                    _bwGetForeignKeys.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem. Please contact Support and include the contents " +
                    "of the Search for SQL Spreads.Log.");
            }
        }

        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Before any table columns are loaded, the dictionary stays empty and the
                // parameter dialog offers only filters and sheets.
                Dictionary<string, string> dictColumnsInSrcTable = new Dictionary<string, string>();
                if (_lstTableColumns != null)
                {
                    foreach (DatabaseColumnInfo colInfo in _lstTableColumns)
                    {
                        // Display key maps to the plain column name, e.g. "Region (from src
                        // table)" to "Region"; a repeated column name would make Add throw into
                        // the catch below.
                        dictColumnsInSrcTable.Add(colInfo.DatabaseColumnName + " (from src table)", colInfo.DatabaseColumnName);
                    }
                }

                //Get import filters
                SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                List<string> lstVisibleSheets = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();
                Dictionary<string, HashSet<string>> dictTreeFilterGroupParameters = (ssWorkbook.GetImportFilterControl(false)._TreeFilterGroupParameters);
                dlgInsertParameter dlgParams = new dlgInsertParameter(dictColumnsInSrcTable, ssWorkbook.objPersistedDocSettings.lstSSImportFilters, 
                    lstVisibleSheets, dictTreeFilterGroupParameters, dlgInsertParameter.InsertFromDialog.GeneralInsert);
                dlgParams.ShowDialog();
                if (dlgParams.DialogResult == DialogResult.OK)
                {
                    // Paste inserts at the caret or replaces the current selection, so the
                    // parameter lands where the user was typing in the filter.
                    txtFilter.Paste(dlgParams.InsertedParameter);
                    txtFilter.Focus();
                }
                // Disposed only after InsertedParameter has been read above.
                dlgParams.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem opening or processing the insert parameter. Please contact Support and include the contents " +
                    "of the Search for SQL Spreads.Log.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Set on every OK attempt, whichever tab is active.
                objUpdatedLookupColumn.DatabaseColumnName = _DatabaseColumnName;

                //If user selected 'Use fixed list of texts'
                if (tcLookup.SelectedTab == tabFixedList)
                {
                    // LookupType is set before the checks, so a rejected attempt still leaves it
                    // changed on objUpdatedLookupColumn.
                    objUpdatedLookupColumn.LookupType = LookupTypes.FixedList;

                    //User should enter texts
                    if (_isFixedListTextBoxActive == false || txtItemsList.Text.Length == 0)
                    {
                        // A false flag means the box shows the prompt, so prompt text is never
                        // accepted as a list; returning leaves the dialog open for correction.
                        DialogResult drUpdateDDL = MessageBox.Show("Please enter a list of possible values or go to the database driven DropDownLists tab to select a table and columns." +
                            "The range to be configured may contain more than one type of data and hence this setting should be left empty.");
                        return;
                    }
                    if (_LookupColumnIsNullable)
                    {
                        // Only the fixed tab's checkbox is read here; a non-nullable column leaves
                        // the property as the new object holds it.
                        objUpdatedLookupColumn.AllowNullForNullableColumns = chkShowNullFixedLookup.Checked;
                    }

                    //Save user settings
                    objUpdatedLookupColumn.FixedListText = txtItemsList.Text;

                    // On a false result the dialog stays open and DialogResult remains unset.
                    if (ValidateDDLHasUniqueItemsFromList(objUpdatedLookupColumn) == false)
                    {
                        return;
                    }
                    // Setting OK before hiding lets the caller's ShowDialog return OK; the form is
                    // hidden, so objUpdatedLookupColumn stays readable.
                    this.DialogResult = DialogResult.OK;

                    this.Hide();
                }
                else
                {
                    objUpdatedLookupColumn.LookupType = LookupTypes.Database;

                    // Index 0 is rejected along with -1, so the first entry of each combo never
                    // counts as a choice.
                    if (comboDatabases.SelectedIndex <= 0)
                    {
                        MessageBox.Show("Please select a database in which look ups will be performed.");
                        return;
                    }
                    if (comboTables.SelectedIndex <= 0)
                    {
                        MessageBox.Show("Please select a table field key value lookups (look up table).");
                        return;
                    }
                    if (comboKeyColumn.SelectedIndex <= 0)
                    {
                        DialogResult drEnterTextsInstead = MessageBox.Show("Please select a column for key values of list (look up column on look up table). " +
                            "If you don't wish to use a lookup table please go tothe fixed texts tab and enter values ");
                        return;
                    }
                    if (comboText1Column.SelectedIndex <= 0)
                    {
                        MessageBox.Show("Please select a column for Text on table as second column of list (source text column on look up table" +
                            "). If you don't wish to use a lookup table please go tothe fixed texts tab and enter values");
                        return;
                    }
                    objUpdatedLookupColumn.LookupInDatabase = comboDatabases.SelectedItem.ToString();
                    // If no entry matches, Find returns null and the LookupTable.Schema read in
                    // the validation call throws into the catch below.
                    objUpdatedLookupColumn.LookupTable = _lstTablesInSelectedDB.Find(x => x.SchemaAndName
                        == ((TableInfo)comboTables.SelectedItem).SchemaAndName);
                    objUpdatedLookupColumn.LookupTableKeyField = comboKeyColumn.Text;
                    objUpdatedLookupColumn.LookupTableTextField1 = comboText1Column.Text;
                    objUpdatedLookupColumn.Separator1 = txtSeparator1.Text;

                    // Second text column is optional; index 0 or nothing selected stores an empty
                    // string, which the field list below relies on.
                    objUpdatedLookupColumn.LookupTableTextField2 = comboText2Column.SelectedIndex > 0 ? comboText2Column.Text : "";
                    objUpdatedLookupColumn.DisableCreationExcelDataValidationList = chkDisableCreationExcelDataValidationList.Checked;
                    objUpdatedLookupColumn.FilterSQL = txtFilter.Text;
                    // The stored SortSQL is the sort text after "ORDER BY" is replaced by an empty
                    // string.
                    objUpdatedLookupColumn.SortSQL = StringUtilities.ReplaceCaseInsensative(txtSort.Text, "ORDER BY", "");


                    if (_LookupColumnIsNullable)
                    {
                        objUpdatedLookupColumn.AllowNullForNullableColumns = chkShowNullDatabaseLookup.Checked;
                    }

                    // Fields to read from the lookup table: text1 always, text2 only when chosen,
                    // e.g. one field when the second combo is unset.
                    List<string> lstSelectFields = new List<string>();

                    lstSelectFields.Add(objUpdatedLookupColumn.LookupTableTextField1);
                    if (objUpdatedLookupColumn.LookupTableTextField2.Length > 0)
                    {
                        lstSelectFields.Add(objUpdatedLookupColumn.LookupTableTextField2);
                    }

                    //Substitute filter parameters if any with their default value
                    string strFilter = objUpdatedLookupColumn.FilterSQL;
                    // Substitution works on the copy strFilter; objUpdatedLookupColumn.FilterSQL
                    // keeps the raw text with its parameters for later use.
                    List<SSFilter> Filters = new List<SSFilter>();
                    List<SSFilterSelectedValue> SelectedFilterValues = new List<SSFilterSelectedValue>();
                    bool multiFiltersEnabled = false;
                    SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                    // With no active workbook, the empty filter lists and a false multi-select
                    // flag are used, so the substitution runs without import filter values.
                    if (ssWorkbook != null)
                    {
                        Filters = ssWorkbook.GetImportFilterControl(false).lstTreeFilters;
                        SelectedFilterValues = ssWorkbook.GetImportFilterControl(false).SelectedFilterValues;
                        multiFiltersEnabled = ssWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter;
                    }
                    // Import filter parameters are filled from the current filters and selections,
                    // plus the current user's Windows login.
                    strFilter = DBUtilities.InsertSQLParameterValues(strFilter, Filters,
                        SelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin,
                        multiFiltersEnabled);

                    //Substitute cell parameters, if any with their default value
                    string strParamError = "";
                    // Cell parameters found in the filter are then replaced; any error aborts
                    // before validation and keeps the dialog open.
                    strFilter = CellParameter.InsertCellParameterValues(strFilter, CellParameter.GetCellParametersInQuery(strFilter,
                        "AddinLookupFilter", ref strParamError));
                    if (strParamError.Length > 0)
                    {
                        AddinUtilities.ShowWarningMsg(strParamError);
                        return;
                    }
                    // This branch sets no DialogResult itself; it passes the resolved table,
                    // fields, separator, substituted filter, sort and connection details to the
                    // asynchronous check.
                    ValidateDDLLookupAsync(objUpdatedLookupColumn.LookupInDatabase, objUpdatedLookupColumn.LookupTable.Schema,
                        objUpdatedLookupColumn.LookupTable.Name,
                        objUpdatedLookupColumn.LookupTableKeyField, lstSelectFields, objUpdatedLookupColumn.Separator1,
                        strFilter, objUpdatedLookupColumn.SortSQL, _databaseConnection, _SQLPasswordNotSavedInDocument);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem validating the lookup selection. Please contact Support and include the contents " +
                    "of the Search for SQL Spreads.Log");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // objUpdatedLookupColumn may already hold changes from failed OK attempts or from
                // the Leave handler, so callers should go by DialogResult.
                this.DialogResult = DialogResult.Cancel;

                this.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem cancelling. Please contact Support and include the contents " +
                    "of the Search for SQL Spreads.Log");
            }
        }

        private void txtItemsList_Leave(object sender, EventArgs e)
        {
            try
            {
            // Real, non-empty text is saved and kept as is; the prompt is restored in every other
            // case, including when the user clears the box.
            if (_isFixedListTextBoxActive == true)
            {
                if (txtItemsList.Text.Length > 0)
                {
                    //Save user settings
                    objUpdatedLookupColumn.FixedListText = txtItemsList.Text;

                    return;
                }
            }
            // Resetting the flag here makes OK reject the fixed list until the user types again.
            _isFixedListTextBoxActive = false;
            txtItemsList.Text = "Example:" + System.Environment.NewLine + "Yes" + System.Environment.NewLine + "No" + System.Environment.NewLine
                + "N/A" + System.Environment.NewLine + "..." + System.Environment.NewLine + System.Environment.NewLine +
                "Note: Price lists more than 255 characters will cause this workbook to crash.";
            txtItemsList.ForeColor = System.Drawing.Color.DarkGray;

            // FixedListText now mirrors whatever the box shows, including the prompt.
            objUpdatedLookupColumn.FixedListText = txtItemsList.Text;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem updating fixed list text. Please contact Support and include the contents " +
                    "of the Search for SQL Spreads.Log");
            }
        }

        private void txtItemsList_Enter(object sender, EventArgs e)
        {
            try
            {
                // Only the first entry after the prompt clears the box; while the flag is true,
                // existing user text is left alone.
                if (_isFixedListTextBoxActive == false)
                {
                //Clear out prompt when user starts interactting
                txtItemsList.ForeColor = System.Drawing.SystemColors.ControlText;
                txtItemsList.Text = "";
                _isFixedListTextBoxActive = true;
            }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem updating fixed list text. Please contact Support and include the contents " +
                    "of the Search for SQL Spreads.Log");
            }
        }
    }
}
