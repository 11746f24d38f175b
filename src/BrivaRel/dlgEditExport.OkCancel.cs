/*
 * Handles the OK and Cancel buttons of the export-editing dialog, which turns a grid of
 * database-to-spreadsheet column mappings plus the dialog's options into an export setting and
 * hands it back to the manage-exports dialog. On OK, a chain of checks runs first, and any failure
 * shows a message and returns with the dialog still open. Only once every check passes are the
 * name, range, target table, option flags and a rebuilt column-mapping list written to
 * objModifiedSSExportSetting. Both handlers make sure _objParentSSWB holds a live
 * dlgManageExports, switch off IsRangeBeingSelected, hide this dialog and call
 * CloseAndShowManageDialog. OK passes the setting through UpdateSelectedRange and moves the
 * pending designer-setting deletions to _objParentSSWB, while Cancel discards them; in both, an
 * exception is logged and shown as a generic warning.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        /// <summary>
        /// Validates the dialog's inputs and, when all of them pass, writes them into
        /// objModifiedSSExportSetting and returns control to the manage-exports dialog. The checks
        /// run in a fixed order: range name and address, then license and per-row mapping values,
        /// then the conflict-detection column, target table, key columns and primary-key coverage.
        /// Every early return comes before any field of the setting is assigned, so the user can
        /// correct the input and press OK again.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty range name is rejected. The text is not trimmed, so a name made only of
                // spaces passes this check.
                if (txtRangeName.Text.Length == 0)
                {
                    AddinUtilities.ShowWarningMsg("Please input a name for the range.");
                    return;
                }

                // Only the length of the address is tested, not its form. A two-character
                // reference such as "A1" is rejected, while "A1:B2" (five characters), or any
                // other text of three or more characters, passes.
                if (txtRefersTo.Text.Length < 3)
                {
                    AddinUtilities.ShowWarningMsg("Invalid range address.");
                    return;
                }

                // This flag comes from the license plan, not from the conflict-detection check
                // box. It decides whether the created/modified by and date mappings may appear in
                // the grid at all.
                bool blnEnableConflictDetection = Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.CONFLICT_DETECTION_ALLOWED);
                bool IsLastModifiedDateMappingSpecified = false; //if the user chooses Concurrency Detection then the spreadsheet must have this column.

                //Make sure everything which is mapped pertains to the current license plan.
                foreach (DataGridViewRow objRow in gvMappings.Rows)
                {
                    // A row whose mapping cell holds null is read as the empty string instead of
                    // throwing on ToString.
                    var strValue = objRow.Cells["MappedColumn"].Value == null ? "" : objRow.Cells["MappedColumn"].Value.ToString();

                    // When the plan lacks conflict detection, one row mapped to any of the four
                    // created/modified values ends the whole OK action with the
                    // unsupported-feature dialog. Later rows are not examined.
                    if (blnEnableConflictDetection == false)
                    {
                        // Removing the literal "*App Specific*" lets a value that carries that
                        // marker still match the plain resource strings compared below.
                        var strValueWOUnlicensed = strValue.Replace("*App Specific*", "");

                        if (strValueWOUnlicensed == Properties.Resources.CreatedBy
                                || strValueWOUnlicensed == Properties.Resources.CreatedDate
                            || strValueWOUnlicensed == Properties.Resources.ModifedBy
                                || strValueWOUnlicensed == Properties.Resources.ModifedDate)
                        {
                            LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.CONFLICT_DETECTION_ALLOWED);
                            return;
                        }
                    }

                    // A row left at the Unmapped choice blocks saving. The warning names the
                    // database column taken from that row's DatabaseField cell.
                    if (strValue == Properties.Resources.Unmapped)
                    {
                        AddinUtilities.ShowWarningMsg("Column '" + objRow.Cells["DatabaseField"].Value.ToString()
                                                    + "' is not mapped to a spreadsheet column.  Please choose a mapping option for the column.");
                        return;
                    }

                    // A row pointing at either separator entry of the choice list is rejected,
                    // just like an unmapped row.
                    if (strValue == Properties.Resources.SeparatorAppCols || strValue == Properties.Resources.SeparatorSpreadsheet)
                    {
                        AddinUtilities.ShowWarningMsg("Column '" + objRow.Cells["DatabaseField"].Value.ToString()
                                                    + "' is mapped to a separator.  To select a specific mapping for the column,"
                                                    + " please choose a mapping option other than the separator.");
                        return;
                    }

                    // The value is matched as stored, without removing the "*App Specific*"
                    // marker. The flag is only read after the loop, so one matching row anywhere
                    // in the grid is enough.
                    if (strValue == Properties.Resources.ModifedDate)
                    {
                        IsLastModifiedDateMappingSpecified = true;
                    }
                }

                // This is checked only after every row has passed the per-row checks above.
                // Turning on conflict detection then requires some row to be mapped exactly to the
                // modified-date value.
                if (chkEnableConflictDetection.Checked == true && IsLastModifiedDateMappingSpecified == false)
                {
                    AddinUtilities.ShowWarningMsg("'Last Modified Date' missing in the mapping section.  Conflict detection requires "
                                                + "a 'Last Modified Time' mapping.");
                    return;
                }

                // The chosen last-saved column must name one of the setting's spreadsheet columns.
                // Passing this check also guarantees that the same lookups repeated further down,
                // for ConflictDetectionSpreadsheetColumn and for the modified-date mapping's
                // column index, find a match.
                if (chkEnableConflictDetection.Checked == true)
                {
                    if (objModifiedSSExportSetting.lstSpreadsheetColumns.Find(
                            delegate(SSColumnInfo x)
                            {
                                return x.ColumnName == comboLastSavedSpreadsheetCol.Text;
                            }) == null)
                    {
                        AddinUtilities.ShowWarningMsg("Column '" + comboLastSavedSpreadsheetCol.Text + "' does not exist in the spreadsheet."
                                                    + " Conflict detection set-up for this export is incomplete.");
                        return;
                    }
                }

                // Both a database and a table name are required. The schema is not checked here.
                if (_strSelectedDatabase.Length == 0 || _tiSelectedTable.Name.Length == 0)
                {
                    AddinUtilities.ShowWarningMsg("Please specify a database and target table name.");
                    return;
                }

                // A second pass over the grid collects the database columns marked as keys, for
                // the primary-key comparison that follows.
                bool blnContainsKeyColumns = false;

                List<string> lstMappedDatabaseColumns = new List<string>();

                foreach (DataGridViewRow objRow in gvMappings.Rows)
                {
                    // The IsKey and UpdateForAllRows cells are read through bool.Parse on their
                    // text, so each must read "True" or "False" in any letter case. Anything else,
                    // including a null cell, throws and lands in the catch block.
                    if (bool.Parse(objRow.Cells["IsKey"].Value.ToString()) == true)
                    {
                        blnContainsKeyColumns = true;
                        lstMappedDatabaseColumns.Add(objRow.Cells["DatabaseField"].Value.ToString());

                        //Key columns should never be updated
                        if (bool.Parse(objRow.Cells["UpdateForAllRows"].Value.ToString()) == true)
                        {
                            // A key row that is also set to update for all rows rejects the whole
                            // export.
                            AddinUtilities.ShowWarningMsg("Key columns should not be updated if key columns are text.  "
                                                        + "Please uncheck the update option for any SQL Server's text columns.");
                            return;
                        }
                    }
                }

                // At least one grid row must be marked as a key. An export with none is refused
                // outright, unlike the unmapped primary keys below, which the user may choose to
                // accept.
                if (blnContainsKeyColumns == false)
                {
                    AddinUtilities.ShowWarningMsg("This export does not contain any Key columns.");
                    return;
                }

                // Each primary-key column of the target table is compared with the key-marked grid
                // rows by exact, case-sensitive name, since List.Contains uses ordinary string
                // equality.
                foreach (DatabaseColumnInfo objColInfo in _lstTableColumns.FindAll(delegate(DatabaseColumnInfo x)
                                                                                        {
                                                                                            return x.IsPrimaryKey;
                                                                                        }))
                    {
                        if(!lstMappedDatabaseColumns.Contains(objColInfo.DatabaseColumnName))
                        {
                            // The question is asked once for each unmapped primary-key column.
                            // Answering Yes returns and leaves this dialog open for more editing.
                            // Answering No moves on to the next column, and if No is chosen every
                            // time, saving goes ahead.
                            if (MessageBox.Show("Not all SQL Server Primary Key Columns are mapped to export columns.  Column '"
                                                + objColInfo.DatabaseColumnName + "' is not mapped.  "
                                                + "Please map as many primary key columns as possible." + Environment.NewLine 
                                                + Environment.NewLine +"Would you like to close this dialog and continue working?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                return;
                            }
                        }
                    }

                //we find the managed sheetname and add it to persisted data
                string strManagedSheetName = SSStaticSheetNamesExtensions.GetOrAddStaticSheetName(_objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames, (Excel.Worksheet)_objParentSSWB.objWB.Worksheets[txtRangeSheet.Text]);

                // From here on the dialog's values are copied into objModifiedSSExportSetting;
                // every validation return lies above. The managed sheet name was obtained just
                // above through GetOrAddStaticSheetName for the worksheet named in txtRangeSheet.
                objModifiedSSExportSetting.Name = txtRangeName.Text;
                objModifiedSSExportSetting.RefersToFullRange = txtRefersTo.Text;
                objModifiedSSExportSetting.ManagedSheetName = strManagedSheetName;

                // The target comes from _strSelectedDatabase and _tiSelectedTable, whose database
                // and table names were checked non-empty above.
                objModifiedSSExportSetting.MappedToDatabase = _strSelectedDatabase;
                objModifiedSSExportSetting.MappedToSchema = _tiSelectedTable.Schema;
                objModifiedSSExportSetting.MappedToTable = _tiSelectedTable.Name;
                // The row-insert, row-delete, header-row, export-all-rows and update-all-columns
                // check boxes are copied as they stand. None of the checks above depends on them.
                objModifiedSSExportSetting.AllowRowInsert = chkAllowInsertRows.Checked;
                objModifiedSSExportSetting.AllowRowDelete = chkAllowDeleteRows.Checked;
                objModifiedSSExportSetting.HeadersInFirstRow = chkFirstRowIsHeaders.Checked;
                objModifiedSSExportSetting.ExportAllRows = chkExportAllRows.Checked;

                objModifiedSSExportSetting.UpdateAllColumns = chkUpdateAllColumns.Checked;

                // When conflict detection is off, ConflictDetectionSpreadsheetColumn is not
                // assigned here and keeps whatever value the setting already held.
                objModifiedSSExportSetting.IsConflictDetectionEnabled = chkEnableConflictDetection.Checked;

                if (objModifiedSSExportSetting.IsConflictDetectionEnabled == true)
                {
                    // This Find cannot come back null, because the same lookup had to succeed
                    // before any field was assigned.
                    objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn = objModifiedSSExportSetting.lstSpreadsheetColumns.Find(
                                                                                                    delegate(SSColumnInfo x)
                                                                                                        {
                                                                                                            return x.ColumnName == comboLastSavedSpreadsheetCol.Text;
                                                                                                        });
                }

                // The mapping list is rebuilt from scratch, one entry per grid row in grid order,
                // so no earlier entry survives an edit.
                objModifiedSSExportSetting.lstColumnMapping.Clear();

                foreach (DataGridViewRow objRow in gvMappings.Rows)
                {
                    // Each grid row is tied back to its table column by the DatabaseField name. If
                    // no table column has that name, Find returns null and the next line throws
                    // into the catch block.
                    DatabaseColumnInfo objColInfo = _lstTableColumns.Find(delegate(DatabaseColumnInfo x)
                                                                             {
                                                                                 return x.DatabaseColumnName == objRow.Cells["DatabaseField"].Value.ToString();
                                                                             });

                    // ColumnLength starts as the table column's Length and is changed only for
                    // nvarchar columns below.
                    var intTableColumnLength = objColInfo.Length;

                    // The first three letters of the type name, lower-cased, identify nvarchar.
                    // The name must be at least three characters long, or Substring throws.
                    if (objColInfo.ColumnType.ToString().Substring(0, 3).ToLower() == "nva") // is a nvarchar 
                    {
                        // For nvarchar, Length is halved to a character count, since each nvarchar
                        // character takes two bytes: a Length of 100 becomes 50. The -1 that marks
                        // max is left alone, so integer division cannot turn it into 0.
                        if (objColInfo.Length != -1) // -1 indicates Max value
                        {
                            intTableColumnLength = objColInfo.Length / 2;
                        }
                    }

                    // Same null-to-empty rule as in the first loop. The value then picks one
                    // mapping type below by exact comparison with resource strings, in the order
                    // written.
                    string strCellValue = objRow.Cells["MappedColumn"].Value == null ? "" : objRow.Cells["MappedColumn"].Value.ToString();

                    // A column marked not to use still gets a mapping entry of type
                    // UnusedDBColumn. It has no spreadsheet column, index -1, is not a key and is
                    // never updated.
                    if (strCellValue == Properties.Resources.DoNotUse)
                    {
                        objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                            {
                                                                                MappingType = MappingTypes.UnusedDBColumn,
                                                                                DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                ColumnType = objColInfo.ColumnType,
                                                                                ColumnLength = intTableColumnLength,
                                                                                IsNullable = objColInfo.IsNullable,
                                                                                SpreadsheetColumnName = "",
                                                                                IsKeyColumn = false,
                                                                                AbsoluteSheetColumnIndex = -1,
                                                                                UpdateForAllRows = false
                                                                            });
                    }
                    else if (strCellValue == Properties.Resources.CreatedBy)
                    {
                        // The created-by, created-date and modified-by choices produce entries
                        // shaped like the unused one, differing only in MappingType. None of them
                        // is tied to a spreadsheet column.
                        objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                            {
                                                                                MappingType = MappingTypes.CreatedBy,
                                                                                DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                ColumnType = objColInfo.ColumnType,
                                                                                ColumnLength = intTableColumnLength,
                                                                                IsNullable = objColInfo.IsNullable,
                                                                                SpreadsheetColumnName = "",
                                                                                IsKeyColumn = false,
                                                                                AbsoluteSheetColumnIndex = -1,
                                                                                UpdateForAllRows = false
                                                                            });
                    }
                    else if (strCellValue == Properties.Resources.CreatedDate)
                    {
                        objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                            {
                                                                                MappingType = MappingTypes.CreatedDateTime,
                                                                                DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                ColumnType = objColInfo.ColumnType,
                                                                                ColumnLength = intTableColumnLength,
                                                                                IsNullable = objColInfo.IsNullable,
                                                                                SpreadsheetColumnName = "",
                                                                                IsKeyColumn = false,
                                                                                AbsoluteSheetColumnIndex = -1,
                                                                                UpdateForAllRows = false
                                                                            });
                    }
                    else if (strCellValue == Properties.Resources.ModifedBy)
                    {
                        objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                            {
                                                                                MappingType = MappingTypes.ModifiedBy,
                                                                                DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                ColumnType = objColInfo.ColumnType,
                                                                                ColumnLength = intTableColumnLength,
                                                                                IsNullable = objColInfo.IsNullable,
                                                                                SpreadsheetColumnName = "",
                                                                                IsKeyColumn = false,
                                                                                AbsoluteSheetColumnIndex = -1,
                                                                                UpdateForAllRows = false
                                                                            });
                    }
                    else if (strCellValue == Properties.Resources.ModifedDate)
                    {
                        // Modified date is the only one of these mappings that can point at a
                        // spreadsheet column. With conflict detection on, it takes the chosen
                        // last-saved column's name and ColumnIndex; with it off, it keeps the
                        // empty name and -1.
                        int intColumnNum = -1;

                        var strLastSavedSpreadsheetColumnName = "";

                        if (objModifiedSSExportSetting.IsConflictDetectionEnabled == true)
                        {
                            intColumnNum = objModifiedSSExportSetting.lstSpreadsheetColumns.Find(
                                                    delegate(SSColumnInfo x) { return x.ColumnName == comboLastSavedSpreadsheetCol.Text; })
                                                                                            .ColumnIndex;

                            strLastSavedSpreadsheetColumnName = comboLastSavedSpreadsheetCol.Text;
                        }

                        objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                            {
                                                                                MappingType = MappingTypes.ModifiedDateTime,
                                                                                DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                ColumnType = objColInfo.ColumnType,
                                                                                ColumnLength = intTableColumnLength,
                                                                                IsNullable = objColInfo.IsNullable,
                                                                                SpreadsheetColumnName = strLastSavedSpreadsheetColumnName,
                                                                                IsKeyColumn = false,
                                                                                AbsoluteSheetColumnIndex =  intColumnNum,
                                                                                UpdateForAllRows = false
                                                                            });
                    }
                    else if (strCellValue == Properties.Resources.SQLUserName)
                    {
                        // The SQL user name choice becomes an InsertSQLUserName entry with no
                        // spreadsheet column and no key or update flag.
                        objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                            {
                                                                                MappingType = MappingTypes.InsertSQLUserName,
                                                                                DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                ColumnType = objColInfo.ColumnType,
                                                                                ColumnLength = intTableColumnLength,
                                                                                IsNullable = objColInfo.IsNullable,
                                                                                SpreadsheetColumnName = "",
                                                                                IsKeyColumn = false,
                                                                                AbsoluteSheetColumnIndex = -1,
                                                                                UpdateForAllRows = false
                                                                            });
                    }
                    else
                    {
                        //if the key is in the import filters, then it is an insert filter value.
                        SSFilter objCreatedFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(
                                delegate(SSFilter x){ return x.UniqueID == strCellValue; });
                        // Each lookup compares the row's value with a filter's UniqueID in the
                        // persisted import filter list, returning the first match or null.
                        SSFilter objModifiedFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(
                                delegate(SSFilter x) { return x.UniqueID == strCellValue; });
                        SSFilter objDeletedFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(
                                delegate(SSFilter x) { return x.UniqueID == strCellValue; });
                        SSFilter objOptionalFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(
                                delegate(SSFilter x) { return x.UniqueID == strCellValue; });
                        SSFilter objIsTrueFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(
                                delegate(SSFilter x) { return x.UniqueID == strCellValue; });
                        SSFilter objIsFalseFilter = _objParentSSWB.objPersistedDocSettings.lstSSImportFilters.Find(
                                delegate(SSFilter x) { return x.UniqueID == strCellValue; });

                        // A value counts as an insert-filter value as soon as any of the lookups
                        // finds a filter. Otherwise it is taken as a spreadsheet column name.
                        if (objCreatedFilter != null || objModifiedFilter != null || objDeletedFilter != null
                            || objOptionalFilter != null || objIsTrueFilter != null || objIsFalseFilter != null)
                        {
                            // -1 and an empty name are the defaults. The ifs below run in sequence
                            // with no else, so each one that matches overwrites the part ID and
                            // filter name set by the ones before it.
                            var intInsertFilterValuePartID = -1;

                            var strInsertFilterValue_FilterName = "";

                            if (objCreatedFilter != null)
                            {
                                intInsertFilterValuePartID = InsertFilterValueParts.CreatedRowState;

                                strInsertFilterValue_FilterName = objCreatedFilter.FilterName;
                            }
                            if(objModifiedFilter != null)
                            {
                                intInsertFilterValuePartID = InsertFilterValueParts.ModifiedRowState;

                                strInsertFilterValue_FilterName = objModifiedFilter.FilterName;
                            }
                            if(objDeletedFilter != null)
                            {
                                intInsertFilterValuePartID = InsertFilterValueParts.DeletedRowState;

                                strInsertFilterValue_FilterName = objDeletedFilter.FilterName;
                            }
                            if (objOptionalFilter != null)
                            {
                                intInsertFilterValuePartID = InsertFilterValueParts.OptionalState;

                                strInsertFilterValue_FilterName = objOptionalFilter.FilterName;
                            }
                            if (objIsTrueFilter != null)
                            {
                                intInsertFilterValuePartID = InsertFilterValueParts.IsTrueState;

                                strInsertFilterValue_FilterName = objIsTrueFilter.FilterName;
                            }
                            if (objIsFalseFilter != null)
                            {
                                intInsertFilterValuePartID = InsertFilterValueParts.IsFalseState;

                                strInsertFilterValue_FilterName = objIsFalseFilter.FilterName;
                            }

                            // Unlike the created/modified mappings, insert-filter entries keep the
                            // row's IsKey choice and carry the filter's name and part ID.
                            // UpdateForAllRows is always false for them.
                            objModifiedSSExportSetting.lstColumnMapping.Add   (
                                new SSColumnMapping
                                {
                                    MappingType = MappingTypes.InsertFilterValue,
                                    InsertFilterValue_Part = intInsertFilterValuePartID,
                                    DatabaseColumnName = objColInfo.DatabaseColumnName,
                                    ColumnType = objColInfo.ColumnType,
                                    ColumnLength = intTableColumnLength,
                                    IsNullable = objColInfo.IsNullable,
                                    SpreadsheetColumnName = "",
                                    IsKeyColumn = bool.Parse(objRow.Cells["IsKey"].Value.ToString()),
                                    FilterName = strInsertFilterValue_FilterName,
                                    AbsoluteSheetColumnIndex = -1,
                                    UpdateForAllRows = false
                                }
                                                                            );
                        }
                        else //we didn't find the strCellValue in the defined filters, so assume it is a spreadsheet column
                        {
                            // The row's value is looked up as one of the setting's spreadsheet
                            // column names. If nothing matches, objColumnInfo is null and reading
                            // its ColumnName throws into the catch block.
                            SSColumnInfo objColumnInfo = objModifiedSSExportSetting.lstSpreadsheetColumns.Find(
                                delegate(SSColumnInfo x){return x.ColumnName == strCellValue;});

                            // Only spreadsheet-mapped entries copy the row's UpdateForAllRows
                            // choice and the table column's HasDefaultValue. The other branches do
                            // not set HasDefaultValue.
                            objModifiedSSExportSetting.lstColumnMapping.Add(new SSColumnMapping
                                                                                {
                                                                                    MappingType = MappingTypes.MapToSpreadsheet,
                                                                                    DatabaseColumnName = objColInfo.DatabaseColumnName,
                                                                                    ColumnType = objColInfo.ColumnType,
                                                                                    ColumnLength = intTableColumnLength,
                                                                                    IsNullable = objColInfo.IsNullable,
                                                                                    SpreadsheetColumnName = objColumnInfo.ColumnName,
                                                                                    IsKeyColumn = bool.Parse(objRow.Cells["IsKey"].Value.ToString()),
                                                                                    AbsoluteSheetColumnIndex = objColumnInfo.ColumnIndex,
                                                                                    UpdateForAllRows = bool.Parse(objRow.Cells["UpdateForAllRows"].Value.ToString()),
                                                                                    HasDefaultValue = objColInfo.HasDefaultValue
                                                                                });
                        }
                    }
                }

                // Only the first identity column found in the table is recorded. When the table
                // has none, IdentityColumn is not assigned here and keeps its earlier value.
                if(_lstTableColumns.Find(delegate(DatabaseColumnInfo x){return x.IsIdentity;}) != null)
                {
                    //if an identity column exists and is mapped, include it in column mapping (from above).
                    //however, we also record the identity column name in the export setting 
                    //so that we can avoid that column during insert operations -- normally IDENTITY columns 
                    //are mapped, but you wouldn't want to try to insert directly into the column, e.g. that t-sql 
                    //is inappropriate:  INSERT INTO TABLE (IDToMakeIdentity)...  It works, but re-seeds the identity 
                    //column every time, which can mess up foreign keys.
                    objModifiedSSExportSetting.IdentityColumn = _lstTableColumns.Find(delegate(DatabaseColumnInfo x){return x.IsIdentity;})
                                                                                         .DatabaseColumnName;
                }

                // If the manage-exports dialog was never created or has since been disposed, it is
                // recreated for _objParentSSWB, so the calls below have a live instance.
                if (_objParentSSWB.objDlgManageExports == null || _objParentSSWB.objDlgManageExports.IsDisposed)
                {
                    _objParentSSWB.objDlgManageExports = new dlgManageExports(_objParentSSWB);
                }

                // The edited setting is handed to the manage dialog, which is then flagged as
                // holding an updated export. Range selection mode is switched off on
                // _objParentSSWB.
                _objParentSSWB.objDlgManageExports.UpdateSelectedRange(objModifiedSSExportSetting);
                _objParentSSWB.IsRangeBeingSelected = false;
                _objParentSSWB.objDlgManageExports.IsExportUpdated = true;
                // Designer settings queued for deletion during this edit are moved to
                // _objParentSSWB's list. The local list is then emptied, so the same entries are
                // not added twice.
                _objParentSSWB.lstSSDesignerSettingsToBeDeleted.AddRange(_lstSSDesignerSettingsToBeDeletedFromEditExport);
                _lstSSDesignerSettingsToBeDeletedFromEditExport.Clear();

                // Cell A1 of the export's sheet is selected, and the Range COM object is released
                // through FinalReleaseComObject once the selection is made.
                Excel.Range manageExportsRange = ((Excel.Worksheet)_objParentSSWB.objWB.Worksheets[txtRangeSheet.Text]).Range["A1", Type.Missing];
                manageExportsRange.Select();
                AddinUtilities.FinalReleaseComObject(manageExportsRange);

                // The dialog is hidden before CloseAndShowManageDialog runs.
                Hide();
                CloseAndShowManageDialog();
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including parse failures and failed lookups,
                // is logged with its full text and this method's name, and then a generic warning
                // is shown. Hide is not reached, so the dialog stays open.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to finish -- an error occurred.  Check the log file for details.");
            }
        }

        /// <summary>
        /// Leaves without saving: no field of objModifiedSSExportSetting is written. Like OK, it
        /// first makes sure a live manage-exports dialog exists, then switches off range selection
        /// and hands control back through CloseAndShowManageDialog.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (_objParentSSWB.objDlgManageExports == null || _objParentSSWB.objDlgManageExports.IsDisposed)
                {
                    _objParentSSWB.objDlgManageExports = new dlgManageExports(_objParentSSWB);
                }

                _objParentSSWB.IsRangeBeingSelected = false;
                Hide();
                // Clearing this list without copying it to _objParentSSWB discards every
                // designer-setting deletion queued during the edit.
                _lstSSDesignerSettingsToBeDeletedFromEditExport.Clear();
                CloseAndShowManageDialog();
            }
            catch (Exception ex)
            {
                // Errors are handled as in the OK handler: logged with this method's name, then
                // reported with a generic warning.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to finish -- an error occurred.  Check the log file for details.");
            }
        }
    }
}
