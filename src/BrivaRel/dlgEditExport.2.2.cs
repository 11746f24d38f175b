/*
 * Handles the OK and Cancel buttons of the dialog that edits one export range. OK runs a series of
 * checks on the form and the mapping grid. Only if every check passes does it copy the form values
 * into objModifiedSSExportSetting and rebuild that setting's column mapping list, one entry per
 * grid row. It then passes the setting to the parent workbook's manage-exports dialog, recreating
 * that dialog if it is null or disposed, and moves pending designer-setting deletions to the
 * workbook. Cancel drops those pending deletions and returns to the same manage dialog. Both
 * handlers work through the shared _objParentSSWB object, and each catches any exception, logs it
 * and shows a generic warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    using Excel = Microsoft.Office.Interop.Excel;
    public partial class dlgEditExport : Form
    {
        #region EVENT_HANDLERS
        /// <summary>
        /// Every check returns before objModifiedSSExportSetting is written, so a rejected click
        /// leaves the setting unchanged and the dialog open. The checks run in a fixed order, and
        /// only the first failure is reported to the user.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty range name stops the save. The zero constant is cast to int so it can
                // be compared with Length.
                if (this.txtRangeName.Text.Length == (int)Constants.gcintZeroConstant)
                {
                    AddinUtilities.ShowWarningMsg("Please specify a Range Name for this Export.");
                    return;
                }

                // An empty reference means no worksheet range has been picked yet, so there is
                // nothing to export.
                if (this.txtRefersTo.Text.Length == (int)Constants.gcintZeroConstant)
                {
                    AddinUtilities.ShowWarningMsg("Please select some rows and columns in the worksheet as an Export range");
                    return;
                }

                // The licence plan is checked once, before the loop. If the plan lacks
                // EXPORTS_INCLUDE_TIMESTAMPS, any row mapped to a created or modified by or date
                // option opens the unsupported-feature dialog and cancels the save.
                bool blnIsCalculatedColsSupported = Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.EXPORTS_INCLUDE_TIMESTAMPS);
                bool blnIsTimestampColumnIncluded = false;
                foreach (DataGridViewRow drSpreadsheetCol in this.gvMappings.Rows)
                {
                    // A null cell value becomes an empty string, so the string comparisons and
                    // Replace below cannot throw on a row that has not been filled in.
                    string strCurrentSelection = drSpreadsheetCol.Cells[dlgEditExport.MAPPING_COLUMN_HEADER_TEXT].Value == null ? "" : drSpreadsheetCol.Cells[dlgEditExport.MAPPING_COLUMN_HEADER_TEXT].Value.ToString();
                    if (!blnIsCalculatedColsSupported)
                    {
                        // Strips LAST_SAVED_COLUMN_APPEND_SUFFIX so that an entry with that suffix
                        // appended still compares equal to its base timestamp option for the
                        // licence test.
                        string str = strCurrentSelection.Replace(dlgEditExport.LAST_SAVED_COLUMN_APPEND_SUFFIX, "");
                        if (str == dlgEditExport.MappingComboBoxTexts.CreatedBy || str == dlgEditExport.MappingComboBoxTexts.CreatedDate
                            || str == dlgEditExport.MappingComboBoxTexts.ModifedBy
                            || str == dlgEditExport.MappingComboBoxTexts.ModifedDate
                            )
                        {
                            LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.EXPORTS_INCLUDE_TIMESTAMPS);
                            return;
                        }
                    }

                    // These comparisons use the unstripped text, so blnIsTimestampColumnIncluded
                    // is set only when the cell holds exactly the ModifedDate text.
                    if (strCurrentSelection == dlgEditExport.MappingComboBoxTexts.Unmapped)
                    {
                        // The database column cell is read with ToString directly, so that cell is
                        // expected to be non-null here.
                        AddinUtilities.ShowWarningMsg("In the mapping dialog below, column - " + drSpreadsheetCol.Cells[dlgEditExport.DATABASE_COLUMN_HEADER_TEXT].Value.ToString() + " is not yet mapped to any spreadsheet column.");
                        return;
                    }
                    else if (strCurrentSelection == dlgEditExport.MappingComboBoxTexts.SeparatorAppCols || strCurrentSelection == dlgEditExport.MappingComboBoxTexts.SeparatorSpreadsheet)
                    {
                        AddinUtilities.ShowWarningMsg("In the mapping dialog below, column - " + drSpreadsheetCol.Cells[dlgEditExport.DATABASE_COLUMN_HEADER_TEXT].Value.ToString() + " is not yet mapped to a specific value.");
                        return;
                    }
                    else if (strCurrentSelection == dlgEditExport.MappingComboBoxTexts.ModifedDate)
                    {
                        blnIsTimestampColumnIncluded = true;
                    }
                }

                // Conflict detection compares against the Date Modified column, so the Date
                // Modified column must be mapped whenever the checkbox is on.
                if (this.chkEnableConflictDetection.Checked && !blnIsTimestampColumnIncluded)
                {
                    AddinUtilities.ShowWarningMsg("You seem to have enabled unsaved data change conflict detection, but since you have not included the Date Modified column - detecting data manipulation conflicts will not work. Please map the Date Modified database column to a value in the mapping list below!");
                    return;
                }

                if (this.chkEnableConflictDetection.Checked)
                {
                    // The compare column chosen in the combo must still exist in
                    // lstSpreadsheetColumns. Passing this check also guarantees that the same Find
                    // further down, at ConflictDetectionSpreadsheetColumn and in the ModifedDate
                    // branch, returns a non-null column.
                    if (this.objModifiedSSExportSetting.lstSpreadsheetColumns.Find(x => x.ColumnName == this.comboLastSavedSpreadsheetCol.Text) == null)
                    {
                        AddinUtilities.ShowWarningMsg("You seem to have enabled unsaved data change conflict detection, but selected the date column from spreadsheet (to compare against Date Modified column) that does not exist anymore! Please reselect the column to compare against Date Modified column!");
                        return;
                    }
                }

                // Both the database name and the selected table name must be non-empty.
                if (this._strSelectedDatabase.Length == (int)Constants.gcintZeroConstant || this._tiSelectedTable.Name.Length == (int)Constants.gcintZeroConstant)
                {
                    AddinUtilities.ShowWarningMsg("Please select a table before creating an Export.");
                    return;
                }

                //Validations for at-least one column to be mapped to a spreadsheet column
                bool blnIsBoundToSpreadsheet = false;
                // Collects the database names of checked rows. The primary-key confirmation below
                // compares against this list.
                List<string> lstMappedColumns = new List<string>();
                foreach (DataGridViewRow dtrMapping in this.gvMappings.Rows)
                {
                    // Boolean.Parse needs the cell's text to be "True" or "False". Any other
                    // value, or a null cell, throws, and the catch block below reports it.
                    if (Boolean.Parse(dtrMapping.Cells[dlgEditExport.CHECKBOX_COLUMN_HEADER_TEXT].Value.ToString()))
                    {
                        blnIsBoundToSpreadsheet = true;
                        lstMappedColumns.Add(dtrMapping.Cells[dlgEditExport.DATABASE_COLUMN_HEADER_TEXT].Value.ToString());

                        // A checked row must not have update-for-all-rows set. The first such row
                        // stops the save with an explanation.
                        if (Boolean.Parse(dtrMapping.Cells[dlgEditExport.UPDATE_FOR_ALL_ROWS_COL_HEADER_TEXT].Value.ToString()))
                        {
                            AddinUtilities.ShowWarningMsg("When an Export is in this mode (replace existing set of rows) - the mode for a column should be set to 'Do not Update', not to 'Update Actual Values'. " + System.Environment.NewLine + " Change the mode of columns mapping to 'Do not Update' OR " + System.Environment.NewLine + " to ensure that All rows need to be updated - do not select the 'Replace entire set of rows in database' checkbox!");
                            return;
                        }
                    }
                }
                
                // At least one row must be checked, which means at least one row must be bound to
                // a spreadsheet column.
                if (!blnIsBoundToSpreadsheet)
                {
                    AddinUtilities.ShowWarningMsg("All database columns are mapped to pre-defined / static values. In this mode (replace existing set of rows), it is necessary to have atleast one database column mapped to a spreadsheet column! Therefore - at-least one database column (other than Identity and Timestamp columns) need to have the left-most checkbox selected.");
                    return;
                }

                // Each primary key column that is not checked gets its own Yes/No prompt. Any
                // answer other than Yes cancels the whole save, and Yes moves on to the next
                // unmapped key.
                foreach (DatabaseColumnInfo dciPrimaryKeyCol in this._lstTableColumns.FindAll(x => x.IsPrimaryKey))
                {
                    if (!lstMappedColumns.Contains(dciPrimaryKeyCol.DatabaseColumnName))
                    {
                        // The message box has an empty caption, and only DialogResult.Yes lets the
                        // loop continue.
                        if (System.Windows.Forms.DialogResult.Yes != System.Windows.Forms.MessageBox.Show("The primary Key database column - " + dciPrimaryKeyCol.DatabaseColumnName + " is not yet mapped to any spreadsheet column. " + System.Environment.NewLine + System.Environment.NewLine + "In Update Mode, the primary key is required to establish a 1:1 mapping between the database table and sheet. " + System.Environment.NewLine + System.Environment.NewLine + "Continue without mapping one of the primary key columns?", "", MessageBoxButtons.YesNo))
                        {
                            return;
                        }
                    }
                }
                
                SSManagedSheetNames lstManagedSheetNames = _objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames;
                // The worksheet is looked up by the name in txtRangeSheet. The name returned by
                // GetOrAddStaticSheetName is what gets stored as ManagedSheetName.
                string strManagedSheetName = lstManagedSheetNames.GetOrAddStaticSheetName((Excel.Worksheet)_objParentSSWB.objWB.Worksheets[txtRangeSheet.Text]);

                // From here on the setting is overwritten in place with the validated form values.
                this.objModifiedSSExportSetting.Name = this.txtRangeName.Text;
                this.objModifiedSSExportSetting.RefersToFullRange = this.txtRefersTo.Text;

                this.objModifiedSSExportSetting.ManagedSheetName = strManagedSheetName;

                this.objModifiedSSExportSetting.MappedToDatabase = this._strSelectedDatabase;
                this.objModifiedSSExportSetting.MappedToSchema = this._tiSelectedTable.Schema;
                this.objModifiedSSExportSetting.MappedToTable = this._tiSelectedTable.Name;

                this.objModifiedSSExportSetting.AllowRowInsert = this.chkAllowInsertRows.Checked;
                this.objModifiedSSExportSetting.AllowRowDelete = this.chkAllowDeleteRows.Checked;
                this.objModifiedSSExportSetting.HeadersInFirstRow = this.chkFirstRowIsHeaders.Checked;
                this.objModifiedSSExportSetting.ExportAllRows = this.chkExportAllRows.Checked;
                this.objModifiedSSExportSetting.UpdateAllColumns = this.chkUpdateAllColumns.Checked;
                this.objModifiedSSExportSetting.IsConflictDetectionEnabled = this.chkEnableConflictDetection.Checked;
                if (this.objModifiedSSExportSetting.IsConflictDetectionEnabled)
                {
                    // ConflictDetectionSpreadsheetColumn is only assigned when detection is
                    // enabled. When it is disabled, the previously stored value is left as it was.
                    this.objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn = this.objModifiedSSExportSetting.lstSpreadsheetColumns.Find(x => x.ColumnName == this.comboLastSavedSpreadsheetCol.Text);
                }

                // The mapping list is cleared and rebuilt in grid order, so after the loop it
                // holds exactly one entry per grid row.
                this.objModifiedSSExportSetting.lstColumnMapping.Clear();

                foreach (DataGridViewRow dtrMapping in this.gvMappings.Rows)
                {
                    // Matches the row to its table column by database name. If there is no match,
                    // dciMappedColumn is null and the next line throws into the catch block.
                    DatabaseColumnInfo dciMappedColumn = this._lstTableColumns.Find(delegate (DatabaseColumnInfo x) { return x.DatabaseColumnName == dtrMapping.Cells[DATABASE_COLUMN_HEADER_TEXT].Value.ToString(); });

                    // For nchar columns with a length other than -1, the stored length is halved
                    // using integer division: 20 becomes 10 and 21 also becomes 10. A length of -1
                    // is kept as it is, and other types keep their length unchanged.
                    int intColumnLength = dciMappedColumn.Length;
                    if (dciMappedColumn.ColumnType.ToString().ToLower().StartsWith("nchar") && dciMappedColumn.Length != -1)
                    {
                        intColumnLength = dciMappedColumn.Length / 2;
                    }
                    // The mapping cell is read again with the same null-to-empty rule as in the
                    // validation loop.
                    string strMappedSpreadsheetColumn = dtrMapping.Cells[MAPPING_COLUMN_HEADER_TEXT].Value == null ? "" : dtrMapping.Cells[MAPPING_COLUMN_HEADER_TEXT].Value.ToString();

                    // A "do not use" row still gets an entry, with no spreadsheet name, index -1
                    // and no key or update flags.
                    if (strMappedSpreadsheetColumn == MappingComboBoxTexts.DoNotUse)
                    {
                        this.objModifiedSSExportSetting.lstColumnMapping.Add
                            (
                                new GarvaNor.Data.SSColumnMapping()
                                {
                                    MappingType = MappingTypes.DO_NOT_USE,
                                    DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                    ColumnType = dciMappedColumn.ColumnType,
                                    ColumnLength = intColumnLength,
                                    IsNullable = dciMappedColumn.IsNullable,
                                    SpreadsheetColumnName = "",
                                    IsKeyColumn = false,
                                    AbsoluteSheetColumnIndex = -1,
                                    UpdateForAllRows = false
                                }
                            );
                    }
                    else if (strMappedSpreadsheetColumn == MappingComboBoxTexts.CreatedBy)
                    {
                        // CreatedBy maps to CURRENT_WINDOWS_USER. Like the other fixed-value
                        // kinds, it has no spreadsheet column, index -1 and IsKeyColumn false,
                        // whatever the checkbox says.
                        this.objModifiedSSExportSetting.lstColumnMapping.Add
                            (
                                new GarvaNor.Data.SSColumnMapping()
                                {
                                    MappingType = MappingTypes.CURRENT_WINDOWS_USER,
                                    DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                    ColumnType = dciMappedColumn.ColumnType,
                                    ColumnLength = intColumnLength,
                                    IsNullable = dciMappedColumn.IsNullable,
                                    SpreadsheetColumnName = "",
                                    IsKeyColumn = false,
                                    AbsoluteSheetColumnIndex = -1,
                                    UpdateForAllRows = false
                                }
                            );
                    }
                    else if (strMappedSpreadsheetColumn == MappingComboBoxTexts.CreatedDate)
                    {
                        // CreatedDate maps to CURRENT_LOCAL_TIMESTAMP, with the same fixed-value
                        // defaults.
                        this.objModifiedSSExportSetting.lstColumnMapping.Add
                            (
                                new GarvaNor.Data.SSColumnMapping()
                                {
                                    MappingType = MappingTypes.CURRENT_LOCAL_TIMESTAMP,
                                    DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                    ColumnType = dciMappedColumn.ColumnType,
                                    ColumnLength = intColumnLength,
                                    IsNullable = dciMappedColumn.IsNullable,
                                    SpreadsheetColumnName = "",
                                    IsKeyColumn = false,
                                    AbsoluteSheetColumnIndex = -1,
                                    UpdateForAllRows = false
                                }
                            );
                    }
                    else if (strMappedSpreadsheetColumn == MappingComboBoxTexts.ModifedBy)
                    {
                        // ModifedBy maps to OVERWRITE_WINDOWS_USER, with the same fixed-value
                        // defaults.
                        this.objModifiedSSExportSetting.lstColumnMapping.Add
                            (
                                new GarvaNor.Data.SSColumnMapping()
                                {
                                    MappingType = MappingTypes.OVERWRITE_WINDOWS_USER,
                                    DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                    ColumnType = dciMappedColumn.ColumnType,
                                    ColumnLength = intColumnLength,
                                    IsNullable = dciMappedColumn.IsNullable,
                                    SpreadsheetColumnName = "",
                                    IsKeyColumn = false,
                                    AbsoluteSheetColumnIndex = -1,
                                    UpdateForAllRows = false
                                }
                            );
                    }
                    else if (strMappedSpreadsheetColumn == MappingComboBoxTexts.ModifedDate)
                    {
                        // The defaults of -1 and an empty name are used when conflict detection is
                        // off. When it is on, the entry records the chosen compare column's name
                        // and sheet index instead. The earlier existence check makes the Find
                        // below non-null.
                        int intAbsoluteIndex = -1;
                        string strLastSavedSpreadsheetCol = "";
                        if (this.objModifiedSSExportSetting.IsConflictDetectionEnabled)
                        {
                            intAbsoluteIndex = this.objModifiedSSExportSetting.lstSpreadsheetColumns.Find(x => x.ColumnName == this.comboLastSavedSpreadsheetCol.Text).ColumnIndex;
                            strLastSavedSpreadsheetCol = this.comboLastSavedSpreadsheetCol.Text;
                        }

                        this.objModifiedSSExportSetting.lstColumnMapping.Add
                            (
                                new GarvaNor.Data.SSColumnMapping()
                                {
                                    MappingType = MappingTypes.OVERWRITE_LOCAL_TIMESTAMP,
                                    DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                    ColumnType = dciMappedColumn.ColumnType,
                                    ColumnLength = intColumnLength,
                                    IsNullable = dciMappedColumn.IsNullable,
                                    SpreadsheetColumnName = strLastSavedSpreadsheetCol,
                                    IsKeyColumn = false,
                                    AbsoluteSheetColumnIndex = intAbsoluteIndex,
                                    UpdateForAllRows = false
                                }
                            );
                    }
                    else if (strMappedSpreadsheetColumn == MappingComboBoxTexts.SQLUserName)
                    {
                        // SQLUserName maps to CURRENT_SQL_USER, with the same fixed-value
                        // defaults.
                        this.objModifiedSSExportSetting.lstColumnMapping.Add
                            (
                                new GarvaNor.Data.SSColumnMapping()
                                {
                                    MappingType = MappingTypes.CURRENT_SQL_USER,
                                    DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                    ColumnType = dciMappedColumn.ColumnType,
                                    ColumnLength = intColumnLength,
                                    IsNullable = dciMappedColumn.IsNullable,
                                    SpreadsheetColumnName = "",
                                    IsKeyColumn = false,
                                    AbsoluteSheetColumnIndex = -1,
                                    UpdateForAllRows = false
                                }
                            );
                    }
                    else
                    {
                        // import filter
                        SSFilter objImportFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(x => x.FilterType == MappingComboBoxTexts.StaticImportFilters.CurrentSheet && strMappedSpreadsheetColumn == MappingComboBoxTexts.StaticImportFilters.CurrentSheet);
                        // Like the CurrentSheet lookup above it, each of these six lookups also
                        // requires the selection to equal that filter type's text. So a lookup can
                        // only succeed for the type the user picked, and it returns the first
                        // persisted filter of that type.
                        SSFilter objImportFilterUD = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(x => x.FilterType == MappingComboBoxTexts.StaticImportFilters.CustomUserDomain && strMappedSpreadsheetColumn == MappingComboBoxTexts.StaticImportFilters.CustomUserDomain);
                        SSFilter objImportFilterWb = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(x => x.FilterType == MappingComboBoxTexts.StaticImportFilters.CurrentWorkbook && strMappedSpreadsheetColumn == MappingComboBoxTexts.StaticImportFilters.CurrentWorkbook);
                        SSFilter objImportFilterCredential = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(x => x.FilterType == MappingComboBoxTexts.StaticImportFilters.CurrentSSCredential && strMappedSpreadsheetColumn == MappingComboBoxTexts.StaticImportFilters.CurrentSSCredential);
                        SSFilter objImportFilterEnv = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(x => x.FilterType == MappingComboBoxTexts.StaticImportFilters.Environment && strMappedSpreadsheetColumn == MappingComboBoxTexts.StaticImportFilters.Environment);
                        SSFilter objImportFilterParms = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(x => x.FilterType == MappingComboBoxTexts.StaticImportFilters.NamedExcelStyleParameters && strMappedSpreadsheetColumn == MappingComboBoxTexts.StaticImportFilters.NamedExcelStyleParameters);

                        // If any import-filter lookup matched, the column takes its value from
                        // that filter. Otherwise the selection is treated as a spreadsheet column
                        // name.
                        if (objImportFilter != null || objImportFilterUD != null || objImportFilterWb != null || objImportFilterCredential != null || objImportFilterEnv != null || objImportFilterParms != null)
                        {
                            // The part starts at PART_1. Each later non-null check overwrites the
                            // part and filter name, so if several lookups matched, the last one in
                            // this order would decide.
                            int intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_1;
                            string strFilterName = "";
                            if (objImportFilter != null)
                            {
                                intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_1;
                                strFilterName = objImportFilter.FilterName;
                            }

                            if (objImportFilterUD != null)
                            {
                                intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_2;
                                strFilterName = objImportFilterUD.FilterName;
                            }

                            if (objImportFilterWb != null)
                            {
                                intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_3;
                                strFilterName = objImportFilterWb.FilterName;
                            }

                            if (objImportFilterCredential != null)
                            {
                                intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_4;
                                strFilterName = objImportFilterCredential.FilterName;
                            }

                            if (objImportFilterEnv != null)
                            {
                                intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_5;
                                strFilterName = objImportFilterEnv.FilterName;
                            }

                            if (objImportFilterParms != null)
                            {
                                intMatchedImportFilterPart = (int)MappingTypes.VALUE_IN_IMPORT_FILTER_PART_6;
                                strFilterName = objImportFilterParms.FilterName;
                            }

                            // Unlike the fixed-value kinds, an import-filter mapping takes
                            // IsKeyColumn from the row's checkbox and records which filter and
                            // part supply the value.
                            this.objModifiedSSExportSetting.lstColumnMapping.Add
                                (
                                    new GarvaNor.Data.SSColumnMapping()
                                    {
                                        MappingType = MappingTypes.VALUE_IN_IMPORT_FILTER,
                                        InsertFilterValue_Part = intMatchedImportFilterPart,
                                        DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                        ColumnType = dciMappedColumn.ColumnType,
                                        ColumnLength = intColumnLength,
                                        IsNullable = dciMappedColumn.IsNullable,
                                        SpreadsheetColumnName = "",
                                        IsKeyColumn = Boolean.Parse(dtrMapping.Cells[dlgEditExport.CHECKBOX_COLUMN_HEADER_TEXT].Value.ToString()),
                                        FilterName = strFilterName,
                                        AbsoluteSheetColumnIndex = -1,
                                        UpdateForAllRows = false
                                    }
                                );
                        }
                        else
                        {
                            // Removes a prefix from the combo text before matching it with
                            // ColumnName. The prefix length is the digit count of
                            // ExcelColumnChar's integer value: an integer with two digits passes
                            // Length minus 2 to Right. If no column matches, colSpreadsheet is
                            // null and building the entry throws into the catch block.
                            SSColumnInfo colSpreadsheet = this.objModifiedSSExportSetting.lstSpreadsheetColumns.Find(delegate (SSColumnInfo x) { return x.ColumnName == dlgEditExport.Right(strMappedSpreadsheetColumn, strMappedSpreadsheetColumn.Length - ((int)dlgEditExport.VisibleMappingColumnName.ExcelColumnChar).ToString().Length); });

                            // This is the only kind that carries UpdateForAllRows from the grid
                            // and HasDefaultValue from the table column. Checked rows reach here
                            // with UpdateForAllRows already validated as false, but unchecked rows
                            // keep whatever the grid holds.
                            this.objModifiedSSExportSetting.lstColumnMapping.Add
                                (
                                    new GarvaNor.Data.SSColumnMapping()
                                    {
                                        MappingType = MappingTypes.IS_IN_EXPORT_SHEET,
                                        DatabaseColumnName = dciMappedColumn.DatabaseColumnName,
                                        ColumnType = dciMappedColumn.ColumnType,
                                        ColumnLength = intColumnLength,
                                        IsNullable = dciMappedColumn.IsNullable,
                                        SpreadsheetColumnName = colSpreadsheet.ColumnName,
                                        IsKeyColumn = Boolean.Parse(dtrMapping.Cells[dlgEditExport.CHECKBOX_COLUMN_HEADER_TEXT].Value.ToString()),
                                        AbsoluteSheetColumnIndex = colSpreadsheet.ColumnIndex,
                                        UpdateForAllRows = Boolean.Parse(dtrMapping.Cells[dlgEditExport.UPDATE_FOR_ALL_ROWS_COL_HEADER_TEXT].Value.ToString()),
                                        HasDefaultValue = dciMappedColumn.HasDefaultValue
                                    }
                                );
                        }
                    }
                }

                // Get any identity column if exists
                if (this._lstTableColumns.Find(x => x.IsIdentity) != null)
                {
                    // Records the first identity column found. If the table has none,
                    // IdentityColumn keeps whatever value it already had.
                    this.objModifiedSSExportSetting.IdentityColumn = this._lstTableColumns.Find(x => x.IsIdentity).DatabaseColumnName;
                }

                // The manage-exports dialog may have been closed and disposed while this one was
                // open, so it is recreated before use.
                if (this._objParentSSWB.objDlgManageExports == null || this._objParentSSWB.objDlgManageExports.IsDisposed)
                {
                    this._objParentSSWB.objDlgManageExports = new dlgManageExports(_objParentSSWB);
                }

                // Passes the finished setting to the manage dialog before the flags below mark the
                // export as updated.
                this._objParentSSWB.objDlgManageExports.UpdateSelectedRange(this.objModifiedSSExportSetting);

                // Clearing IsRangeBeingSelected ends range picking for this workbook now that the
                // export is saved.
                this._objParentSSWB.IsRangeBeingSelected = false;
                this._objParentSSWB.objDlgManageExports.IsExportUpdated = true;

                // Pending designer-setting deletions are handed to the workbook-level list, and
                // the local list is cleared so that a later OK cannot add them a second time.
                this._objParentSSWB.lstSSDesignerSettingsToBeDeleted.AddRange(this._lstSSDesignerSettingsToBeDeletedFromEditExport);
                this._lstSSDesignerSettingsToBeDeletedFromEditExport.Clear();

                // Selects the saved export range on its sheet, using the address taken from the
                // stored full range text. The COM range object is then released explicitly.
                Excel.Range objRange = ((Excel.Worksheet)this._objParentSSWB.objWB.Worksheets[txtRangeSheet.Text]).Range[AddinUtilities.GetRangeAddressFromFullRangeRepresentation(this.objModifiedSSExportSetting.RefersToFullRange)];
                objRange.Select();
                AddinUtilities.FinalReleaseComObject(objRange);
                // The dialog is hidden before CloseAndShowManageDialog brings the manage dialog
                // back.
                this.Hide();
                this.CloseAndShowManageDialog();
            }
            catch (Exception exc)
            {
                // Logs the full exception text with the method name and shows a generic warning.
                // Nothing is closed, so the user stays in the dialog.
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in button click");
            }

        }//EOF btnOk_Click

        /// <summary>
        /// Abandons the edit: objModifiedSSExportSetting and the mapping grid are not read, and
        /// only the parent workbook's dialog and flags are reset.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // re-initialise the DialogManageExports if it is not available anymore
                if (this._objParentSSWB.objDlgManageExports == null || this._objParentSSWB.objDlgManageExports.IsDisposed)
                {
                    // Recreated for the same reason as in btnOk_Click, so that
                    // CloseAndShowManageDialog has a live dialog to return to.
                    this._objParentSSWB.objDlgManageExports = new dlgManageExports(_objParentSSWB);
                }

                // We have just cancelled the export being created by the user - so no range should be selected
                this._objParentSSWB.IsRangeBeingSelected = false;

                this.Hide();
                // The pending deletions are discarded here instead of being moved to the workbook
                // list as OK does, so cancelling keeps those designer settings.
                this._lstSSDesignerSettingsToBeDeletedFromEditExport.Clear();
                this.CloseAndShowManageDialog();
            }
            catch (Exception exc)
            {
                // The error handling matches btnOk_Click: the exception is logged with the method
                // name, followed by a generic warning.
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in button click");
            }
        }//EOF btnCancel_Click
        #endregion
    }//EOF Class
}//EOF Namespace
