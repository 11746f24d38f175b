/*
 * Builds the SQL import and the export mapping that belong to one designer setting, and shapes the
 * Excel table on the managed sheet to match them. GenerateImportAndExportFromDesignSetting first
 * validates the setting. It then removes the named ranges, lookup imports and earlier import and
 * export settings that carry the same designer ID. Next it composes either a plain SELECT or a
 * pivot query for the import and one SSColumnMapping per database column for the export. The Excel
 * table is then recreated, resized, or edited in one step chosen by excelTableChange, after which
 * headers are written, change tracking is refilled and a progress dialog loads the data. Screen
 * updating and events are turned off at the start and turned back on at both early returns, at the
 * normal end and in the catch block; sheet protection is lifted and restored around the edits.
 */
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text.RegularExpressions;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace BrivaRel
{
    /// <summary>
    /// Designer is the only class that will manipulate the worksheet and create 
    /// new import and export mappings. The deletion of an import or export
    /// also occurs through this class
    /// </summary>
    /// <remarks>
    /// A new export cannot be created from the same starting range
    /// as an existing import. Similarly, a new import cannot be created 
    /// from within the same range as an existing export. The same logic is used
    /// for import and export mappings that are added from Excel tables, therefore
    /// a new import or export cannot be created from within a larger range of an Excel
    /// table that has been added manually on the worksheet.
    /// </remarks>
    public partial class Designer
    {
        /// <summary>
        /// Method used to generate either a new export, import or to modify already created exports and imports.
        /// </summary>
        /// <param name="objDesignerSetting">Settings used to create new export and imports.</param>
        /// <param name="objActiveWorkbook">Active excel workbook.</param>
        /// <param name="SQLPasswordNotStoredInDoc">Password passed in by the user.</param>
        /// <param name="excelTableChange">Use to determine if an Excel table structure also changed. 
        /// We will need to update the structure of the Excel table along with the export or import.</param>
        /// <param name="ForceExcelTableRecreate">Force the application to delete the Excel table.</param>
        public static void GenerateImportAndExportFromDesignSetting(SSDesignerSetting objDesignerSetting, Workbook objActiveWorkbook, string SQLPasswordNotStoredInDoc, SSExcelTableChanges excelTableChange, bool ForceExcelTableRecreate = false, bool treeFilterSettingsChanged = false)
        {
            // Declared outside the try so the catch block can see whether the sheet was protected
            // and re-protect it with the same password.
            bool blnProtect = false;
            string pwd = "";
            try
            {
                // strImportExportName becomes the name of both the new import and the new export.
                // strConflictDetectionColumn is filled only when conflict detection is chosen
                // further down.
                string strImportExportName = "";
                string strNewImpExpName = "";
                string strConflictDetectionColumn = "";
                int intExcelTableTopLeftColumn = 0;

                //Turn off worksheet and workbook events.
                Globals.SSAddIn.Application.ScreenUpdating = false;
                // Events stay off for the whole rebuild, so the many cell, list-object and name
                // edits below raise no workbook or worksheet events until one of the exit paths
                // turns them back on.
                Globals.SSAddIn.Application.EnableEvents = false;

                // The wrapper returned here holds the persisted import, export and designer lists
                // and the two change-tracking lists that this method empties and refills.
                var objSSWorkbook = SSWorkbookUtilities.GetActiveOrNewSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                // The designer stores a managed sheet name, which is resolved through
                // lstSSManagedSheetNames to the worksheet's current name before the sheet is
                // indexed by that name.
                var strManagedSheetName = objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetWorksheetName(objActiveWorkbook, objDesignerSetting.ManagedSheetName);
                //Get the active sheet where the import must be created.
                Worksheet objActiveWorksheet = objActiveWorkbook.Worksheets[strManagedSheetName];
                //Determine in what cell the import has been created.
                Range objTableRange = objActiveWorksheet.Range[objDesignerSetting.UpperLeftCell];
                // Only visible columns, in ColumnOrder, drive the SELECT list, the header row and
                // the table formatting. The export mapping loop further down still walks the full
                // lstColumnSettings, so hidden columns get a mapping too.
                List<SSDesignerColumn> lstColumnSettings = objDesignerSetting.lstColumnSettings
                    .FindAll(x => x.ShowColumn).OrderBy(x => x.ColumnOrder).ToList();

                //Update Designer Settings
                strImportExportName =
                    objDesignerSetting.MappedToDatabase + "." +
                    objDesignerSetting.MappedToSchema + "." +
                    objDesignerSetting.MappedToTable;

                // The password is stored on the wrapper before validation because
                // IsDesignerSettingsValid is given the wrapper's copy, not the parameter.
                objSSWorkbook.SQLPasswordNotSavedInDocument = SQLPasswordNotStoredInDoc;
                // This value is never below 1, so the expression "+ intTotalPivotedColumns - 1"
                // used later adds nothing when no columns are pivoted. With 3 pivoted columns it
                // is 3, and the pivot value column then widens into 3 table columns.
                int intTotalPivotedColumns = objDesignerSetting.lstPivotedColumns.Count == 0 ? 1 : objDesignerSetting.lstPivotedColumns.Count;

                //Determine if we need to modify an already existing export.
                //In the ceated export is found, we need to save the total
                //number of columns that were in the spreadsheet for the found export.
                //By doing so we will expand the size of the Excel table, in the 
                //case that we are updating an Excel table.
                int intPreviousNumberOfPivotedColumns = 1;
                // The export is found by designer ID before it is removed further down. Its
                // lstSpreadsheetColumns count is kept as the width of the table that is on the
                // sheet now, and the default of 1 is used when no earlier export exists.
                var existingExportSetting = objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Find(e => e.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);
                if (existingExportSetting != null)
                {
                    intPreviousNumberOfPivotedColumns = existingExportSetting.lstSpreadsheetColumns.Count;
                }

                //Keep track of the start column
                intExcelTableTopLeftColumn = objActiveWorksheet.Range[objDesignerSetting.UpperLeftCell].Column;
                // The row and column of UpperLeftCell anchor every sheet address built below, such
                // as the clear ranges and the validation ranges.
                int intUpperLeftRow = objActiveWorksheet.Range[objDesignerSetting.UpperLeftCell].Row;

                // count is the table width the new setting needs: visible columns plus the extra
                // pivoted columns beyond the first, because the pivot value column already takes
                // one visible slot. With 5 visible columns and 3 pivoted columns this gives 5 + 2
                // = 7; with no column settings at all it is 0.
                int count = objDesignerSetting.lstColumnSettings.Count == 0
                    ? 0
                    : objDesignerSetting.lstColumnSettings.FindAll(x => x.ShowColumn).Count +
                        (objDesignerSetting.lstPivotedColumns.Count == 0 ? 0 : objDesignerSetting.lstPivotedColumns.Count - 1);
                
                //Check the design settings in order to see if we have the required fields.
                DesignerSettingsErrors dsErrorType = objDesignerSetting.IsDesignerSettingsValid(objSSWorkbook.objPersistedDocSettings.DatabaseConnection,
                        objSSWorkbook.SQLPasswordNotSavedInDocument);

                // On a validation failure nothing has been removed or changed yet, so the method
                // only restores screen updating and events, releases the two COM references and
                // returns after telling the user.
                if (dsErrorType == DesignerSettingsErrors.NoKeyColumn)
                {
                    //Turn ON worksheet and workbook events.
                    Globals.SSAddIn.Application.ScreenUpdating = true;
                    Globals.SSAddIn.Application.EnableEvents = true;
                    AddinUtilities.FinalReleaseComObject(objTableRange);
                    AddinUtilities.FinalReleaseComObject(objActiveWorksheet);
                    // The message differs only in its wording for pivot designs, where the pivot
                    // value column is the required one.
                    if (objDesignerSetting.HasPivotedColumns())
                    {
                        DialogResult result = MessageBox.Show("Not all required columns are visible and/or mapped:" + Environment.NewLine + Environment.NewLine + "1. In the database table, there is a index column that does not have a default value or allowed to be NULL." + Environment.NewLine + "2. In the database table, there is a required column that is not NULL." + Environment.NewLine + "3. Key columns are required for the import and are always visible." + Environment.NewLine + Environment.NewLine + "The pivot value column is required for the import while the key column is included regardless of what is selected in the custom column table.", "Not all required columns are selected");
                    }
                    else
                    {
                        DialogResult result = MessageBox.Show("Not all required columns are visible and/or mapped:" + Environment.NewLine + Environment.NewLine + "1. In the database table, there is a index column that does not have a default value or allowed to be NULL." + Environment.NewLine + "2. In the database table, there is a required column that is not NULL." + Environment.NewLine + "3. Key columns are required for the import or export and are always visible." + Environment.NewLine + Environment.NewLine + "One or more key columns may be not be visible in the custom column table - all key columns will be included regardless of what is selected in the custom column table." + Environment.NewLine + Environment.NewLine + "The import or export will use all required columns with the settings in the design column listed in the custom column table.", "Not all required columns are selected");
                    }
                    return;
                }
                else if (dsErrorType == DesignerSettingsErrors.KeysNotUnique)
                {
                    //Turn ON worksheet and workbook events.
                    Globals.SSAddIn.Application.ScreenUpdating = true;
                    Globals.SSAddIn.Application.EnableEvents = true;
                    AddinUtilities.FinalReleaseComObject(objTableRange);
                    AddinUtilities.FinalReleaseComObject(objActiveWorksheet);
                    dlgKeyColumnIsMissing objKeyColumnDialog = new dlgKeyColumnIsMissing();
                    NativeWindow app = ExcelWorkbookUtilities.GetExcelWindow();
                    DialogResult result = objKeyColumnDialog.ShowDialog(app);
                    app.ReleaseHandle();

                    return;
                }

                //Clear import/export validation tracking columns
                objSSWorkbook.lstExportChangeTracking.Clear();
                objSSWorkbook.lstImportChangeTracking.Clear();

                //Check to see if the sheet is protected. If it is unlock it.
                blnProtect = objActiveWorksheet.ProtectContents;
                if (blnProtect)
                {
                    pwd = objSSWorkbook.objPersistedDocSettings.ProtectionPassword;
                    ExcelWorksheetUtilities.UnProtectWorksheet(objActiveWorksheet, pwd);
                }

                //If an import is being modified than remove the named range
                //that is connected to the import.
                foreach (var import in objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID))
                {
                    if (ExcelWorkbookUtilities.IsNameValid(objSSWorkbook.objWB, import.GetDatabaseImportNameRangeName()))
                    {
                        objSSWorkbook.objWB.Names.Item(import.GetDatabaseImportNameRangeName()).Delete();
                    }
                }

                //If an export is being modified than remove the named ranges
                //and the import settings of its lookups.
                foreach (var export in objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID))
                {
                    foreach (SSForeignKey lookup in export.lstIntegrityCheck)
                    {
                        SSImportSetting lookupSetting = objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ImportName == lookup.GetLookupImportName());
                        if (lookupSetting != null)
                        {
                            if (ExcelWorkbookUtilities.IsNameValid(objSSWorkbook.objWB, lookupSetting.GetDatabaseImportNameRangeName()))
                            {
                                objSSWorkbook.objWB.Names.Item(lookupSetting.GetDatabaseImportNameRangeName()).Delete();
                            }
                            // Besides the main named range, each lookup import may own a second
                            // name with the "_DEF" suffix, and both are deleted when present.
                            if (ExcelWorkbookUtilities.IsNameValid(objSSWorkbook.objWB, lookupSetting.GetDatabaseImportNameRangeName() + "_DEF"))
                            {
                                objSSWorkbook.objWB.Names.Item(lookupSetting.GetDatabaseImportNameRangeName() + "_DEF").Delete();
                            }
                            bool blnRemove = objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Remove(lookupSetting);
                        }
                    }
                }

                // remove existing export/import settings created by
                // this designer setting
                int removeCount = objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.RemoveAll(e => e.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);
                // After these two calls no import or export with this designer ID remains, so the
                // import name this designer used before is free again for the uniqueness check
                // below.
                removeCount = objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.RemoveAll(e => e.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);

                // force deselect the all excel range so that they don't hinder with the 
                // validation range properties
                ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A1"].Select();

                // \W strips every character that is not a letter, digit or underscore. For example
                // "Sales DB.dbo.Order-Lines" becomes "SalesDBdboOrderLines", which has 20
                // characters and so gets the "Imp" prefix, giving "ImpSalesDBdboOrderLines".
                Regex rgx = new Regex(@"\W");
                strImportExportName = rgx.Replace(strImportExportName, "");
                if (strImportExportName.Length < 24)
                    strImportExportName = "Imp" + strImportExportName;
                // Only the first 12 or 13 characters, lowercased, are checked. A name that then
                // contains "imp_" or "import" gets one more "Imp" in front, and this also fires
                // for names that just received the prefix above.
                if (strImportExportName.Substring(0, Math.Min(12, strImportExportName.Length)).ToLower().Contains("imp_") || strImportExportName.Substring(0, Math.Min(13, strImportExportName.Length)).ToLower().Contains("import"))
                    strImportExportName = "Imp" + strImportExportName;
                // A name whose first four characters parse as an integer gets "Imp_" in front, so
                // "1234Orders..." becomes "Imp_1234Orders...". Names shorter than 24 characters
                // already start with "Imp" here, so only longer names can reach this branch.
                if (int.TryParse(strImportExportName.Substring(0, Math.Min(4, strImportExportName.Length)), out int intParsedName))
                {
                    strImportExportName = "Imp_" + strImportExportName;
                }

                // The loop appends 1, 2, 3 and so on until no import has that name. If "ImpX" and
                // "ImpX1" both exist, it stops at "ImpX2". The lambda reads strNewImpExpName on
                // each pass, so every test uses the latest candidate.
                int i = 1;
                strNewImpExpName = strImportExportName;
                while (objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ImportName == strNewImpExpName) != null)
                {
                    strNewImpExpName = strImportExportName + i.ToString();
                    i = i + 1;
                }

                // This is true exactly when the loop above ran at least once, and only then does
                // the numbered candidate replace the base name.
                if (objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ImportName == strImportExportName) != null)
                {
                    strImportExportName = strNewImpExpName;
                }

                //START - IMPORT

                //Provide a SQL statement for the import that will bring back results based
                //on the pivot column.
                string strImportSQL = "";
                // Without pivoting the import is one SELECT over the mapped table, with one output
                // column per visible column in ColumnOrder, followed by FROM, joins, WHERE and
                // ORDER BY.
                if (!objDesignerSetting.HasPivotedColumns())
                {
                    strImportSQL = "SELECT" + Environment.NewLine;
                    // Formula columns are not given their custom name. Instead they get
                    // strImportTabC followed by this counter, which rises by one for each formula
                    // column, so each one receives a different number.
                    int intFormulaStartCol = 81;
                    foreach (SSDesignerColumn col in lstColumnSettings)
                    {
                        // Only database-type lookups change the SELECT. A column that has one
                        // selects the lookup's text SQL under its custom name instead of the
                        // stored key value.
                        var designerColumnLookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName && x.LookupType == LookupTypes.Database);
                        if (designerColumnLookup == null)
                        {
                            strImportSQL = strImportSQL + strImportTab + objDesignerSetting.MappedToTable + "].[" + col.DatabaseColumnInfo.DatabaseColumnName + "]";
                            if (col.IsFormulaColumn)
                            {
                                strImportSQL = strImportSQL + strImportTabC + intFormulaStartCol.ToString() + "]";
                                intFormulaStartCol = intFormulaStartCol + 1;
                            }
                            else
                            {
                                strImportSQL = strImportSQL + strImportTabCol + col.CustomColumnName + "]";
                            }
                        }
                        else
                        {
                            strImportSQL = strImportSQL + strImport_lookup + designerColumnLookup.GetLookupTextSQL() + strImportTabCol + col.CustomColumnName + "]";
                        }
                        // Last() is compared by reference, so only the final column object skips
                        // the comma, even if two columns share a name.
                        if (col != lstColumnSettings.Last()) //Last column
                        {
                            strImportSQL = strImportSQL + ",";
                        }
                        strImportSQL = strImportSQL + Environment.NewLine;
                    }

                    //Add FROM AND JOIN CLAUSE
                    strImportSQL = strImportSQL + strQueryFromTableJoinClause + Environment.NewLine + strImportTab + objDesignerSetting.MappedToDatabase + "].[" + objDesignerSetting.MappedToSchema + "].["
                        + objDesignerSetting.MappedToTable + strImport_tableAlias + objDesignerSetting.MappedToTable + "]" + Environment.NewLine;
                    // One join is added per database lookup, matching the lookup table's key field
                    // to the mapped column under the alias from GetLookupAlias. FilterSQL is
                    // inserted only when it is non-empty.
                    List<SSDesignerColumnLookup> lookupColumns = objDesignerSetting.lstColumnLookups.FindAll(x => x.LookupType == LookupTypes.Database);
                    foreach (SSDesignerColumnLookup lookup in lookupColumns)
                    {
                        var lookupAlias = lookup.GetLookupAlias();
                        strImportSQL = strImportSQL
                            + strImportLeftJoin + Environment.NewLine
                            + strImportJoinTable + lookup.LookupInDatabase + "].[" + lookup.LookupTable.Schema + "].[" + lookup.LookupTable.Name + "]"
                            + (lookup.FilterSQL.Length > 0 ? strImportJoinFilter + lookup.FilterSQL : "")
                            + strImportJoinAlias + lookupAlias + strImportJoinOn + objDesignerSetting.MappedToTable + "].[" + lookup.DatabaseColumnName
                            + strImportJoinEquals + lookupAlias + strImport_tableAliasKeyField + lookup.LookupTableKeyField + strImportJoinEnd + Environment.NewLine;
                    }

                    //Build Where Clause
                    string strWhereClause = GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, objDesignerSetting.lstFilterSettings,
                        objDesignerSetting.FilterOperator, strImport_where + objDesignerSetting.MappedToTable + "]", objDesignerSetting.OnlyAllowInserts);
                    // " WHERE" is added only when some filter text came back; an empty result
                    // leaves the query without a WHERE clause.
                    strImportSQL = strImportSQL + (strWhereClause.Length > 0 ? " WHERE" : "") + strWhereClause;

                    //Build Order By Clause
                    strImportSQL = strImportSQL + GenerateORDERBYFromSorting(objDesignerSetting.lstSortSettings, lookupColumns, objDesignerSetting.MappedToTable);
                    //End SQL statement
                }
                else
                {
                    // One aggregate form is chosen from the pivot value column's type and reused
                    // both inside the pivot clause and for each pivoted output column.
                    string pivotAggregate = "";
                    if (objDesignerSetting.GetPivotValueColumn().ColumnIsNumber())
                    {
                        pivotAggregate = strImportNumberAggregate;
                    }
                    else
                    {
                        pivotAggregate = strImportTextAggregate;
                    }

                    string pivotSpecificCols = "";
                    string dynamicSQL = "";
                    // Each pivoted key is added twice: once to pivotSpecificCols, which becomes
                    // the pivot's IN list, and once to dynamicSQL as an aggregate aliased with the
                    // same key. With keys A, B and C, both strings get three entries separated by
                    // commas.
                    foreach (SSPivotedColumnInfo pivotCol in objDesignerSetting.lstPivotedColumns)
                    {
                        pivotSpecificCols = pivotSpecificCols + strImportTab + pivotCol.DatabaseKey + "]";
                        dynamicSQL = dynamicSQL + strImport_lookup + pivotAggregate + strImportPivotValueOpen + pivotCol.DatabaseKey + strImportTabAs + pivotCol.DatabaseKey + "]";
                        if (pivotCol != objDesignerSetting.lstPivotedColumns.Last())
                        {
                            pivotSpecificCols = pivotSpecificCols + ",";
                            dynamicSQL = dynamicSQL + ",";
                        }
                    }

                    //Columns placed before the pivoted columns
                    string nonPivotCols = "";
                    // Columns ordered before the pivot value column come first. Key columns are
                    // selected directly or through lookup text, while other columns are wrapped in
                    // an aggregate because the outer query groups by the key columns.
                    foreach (var col in lstColumnSettings.FindAll(x => x.ColumnOrder < objDesignerSetting.GetPivotValueColumn().ColumnOrder))
                    {
                        if (col.IsKeyColumn)
                        {
                            SSDesignerColumnLookup lookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName && x.LookupType == LookupTypes.Database);
                            if (lookup == null)
                            {
                                nonPivotCols = nonPivotCols + strImportTab2 + col.DatabaseColumnInfo.DatabaseColumnName + "]";
                            }
                            else
                            {
                                nonPivotCols = nonPivotCols + strImport_lookup + lookup.GetLookupTextSQL() + strImportTabCol + col.CustomColumnName + "]";
                            }
                        }
                        else
                        {
                            string columnAggregate = "";
                            if (col.ColumnIsNumber())
                            {
                                columnAggregate = strImportNumberAggregate;
                            }
                            else
                            {
                                columnAggregate = strImportTextAggregate;
                            }

                            nonPivotCols = nonPivotCols + strImport_lookup + columnAggregate + strImportAggregateOpen + col.DatabaseColumnInfo.DatabaseColumnName
                                + strImportTabAs + col.DatabaseColumnInfo.DatabaseColumnName + "]";
                        }
                        // Each leading column always ends with a comma because dynamicSQL follows
                        // it in the final SELECT.
                        nonPivotCols = nonPivotCols + "," + Environment.NewLine;
                    }

                    //Columns placed after the pivoted columns
                    string trailingCols = "";
                    // Trailing columns are joined only to each other by commas. The separator that
                    // joins them to the pivoted columns is added during assembly, and only when
                    // trailingCols is non-empty.
                    List<SSDesignerColumn> lstTrailingColumns = lstColumnSettings.FindAll(x => x.ColumnOrder > objDesignerSetting.GetPivotValueColumn().ColumnOrder);
                    foreach (var col in lstTrailingColumns)
                    {
                        if (col.IsKeyColumn)
                        {
                            SSDesignerColumnLookup lookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName && x.LookupType == LookupTypes.Database);
                            if (lookup == null)
                            {
                                trailingCols = trailingCols + strImportTab2 + col.DatabaseColumnInfo.DatabaseColumnName + "]";
                            }
                            else
                            {
                                trailingCols = trailingCols + strImport_lookup + lookup.GetLookupTextSQL() + strImportTabCol + col.CustomColumnName + "]";
                            }
                        }
                        else
                        {
                            string columnAggregate = "";
                            if (col.ColumnIsNumber())
                            {
                                columnAggregate = strImportNumberAggregate;
                            }
                            else
                            {
                                columnAggregate = strImportTextAggregate;
                            }

                            trailingCols = trailingCols + strImport_lookup + columnAggregate + strImportAggregateOpen + col.DatabaseColumnInfo.DatabaseColumnName
                                + strImportTabAs + col.DatabaseColumnInfo.DatabaseColumnName + "]";
                        }
                        if (col != lstTrailingColumns.Last())
                        {
                            trailingCols = trailingCols + "," + Environment.NewLine;
                        }
                    }

                    // Despite its name, this list holds every database-type lookup, and it is used
                    // both for the pivot query's joins and for its ORDER BY.
                    List<SSDesignerColumnLookup> lookupForKeyColumnsOnly = objDesignerSetting.lstColumnLookups.FindAll(x => x.LookupType == LookupTypes.Database);
                    string strAJoinClause = "";
                    foreach (SSDesignerColumnLookup lookup in lookupForKeyColumnsOnly)
                    {
                        // Each lookup alias here is built from the lookup's column name, so two
                        // lookups on different columns get different aliases within the same
                        // query.
                        string lookupAlias = strImport_where + lookup.DatabaseColumnName + strImport_bi_tableAlias;
                        strAJoinClause = strAJoinClause + strImportLeftJoin + Environment.NewLine
                            + strImportJoinTable + lookup.LookupInDatabase + "].[" + lookup.LookupTable.Schema + "].[" + lookup.LookupTable.Name + strImportPivotJoinTableEnd
                            + (lookup.FilterSQL.Length > 0 ? strImportPivotJoinFilter + lookup.FilterSQL : "")
                            + strImportJoinAlias + lookupAlias + strImportPivotJoinOn + lookup.DatabaseColumnName
                            + strImportJoinEquals + lookupAlias + strImport_tableAliasKeyField + lookup.LookupTableKeyField + strImportJoinEnd + Environment.NewLine;
                    }

                    //Key columns to group on
                    string groupByCols = "";
                    // The GROUP BY covers every visible key column. A key that has a database
                    // lookup is grouped by its lookup text SQL, which matches how it is selected
                    // above.
                    List<SSDesignerColumn> lstGroupByColumns = lstColumnSettings.FindAll(x => x.IsKeyColumn);
                    foreach (var col in lstGroupByColumns)
                    {
                        SSDesignerColumnLookup lookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName && x.LookupType == LookupTypes.Database);
                        if (lookup == null)
                        {
                            groupByCols = groupByCols + strImportTab2 + col.DatabaseColumnInfo.DatabaseColumnName + "]";
                        }
                        else
                        {
                            groupByCols = groupByCols + strImport_lookup + lookup.GetLookupTextSQL();
                        }
                        if (col != lstGroupByColumns.Last())
                        {
                            groupByCols = groupByCols + ",";
                            groupByCols = groupByCols + Environment.NewLine;
                        }
                    }

                    // In the pivot query, WHERE and ORDER BY are both qualified with "bi" rather
                    // than the table name, matching the alias that the outer query reads from.
                    string strWhereClause = GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, objDesignerSetting.lstFilterSettings,
                        objDesignerSetting.FilterOperator, "bi", objDesignerSetting.OnlyAllowInserts);
                    string strOrderByClause = GenerateORDERBYFromSorting(objDesignerSetting.lstSortSettings, lookupForKeyColumnsOnly, "bi");

                    // The pivot query is assembled in this order: an inner select from the fully
                    // qualified table, the pivot clause (aggregate of PivotValueColumn FOR
                    // PivotKeyColumn IN the key list), then the outer SELECT of leading, pivoted
                    // and trailing columns, FROM, joins, optional WHERE, GROUP BY and ORDER BY.
                    // strImportSQL is still empty when this runs.
                    strImportSQL = strImportSQL + strImportSQL_s + Environment.NewLine
                        + strImportSQL_bi_s + objDesignerSetting.MappedToDatabase + "].[" + objDesignerSetting.MappedToSchema + "].[" + objDesignerSetting.MappedToTable + "]" + Environment.NewLine
                        + strImportPivotClause + Environment.NewLine
                        + pivotAggregate + strImportPivotValueOpen + objDesignerSetting.PivotValueColumn + strImportPivotFor + objDesignerSetting.PivotKeyColumn + strImportPivotIn + pivotSpecificCols + strImportPivotEnd + Environment.NewLine
                        + strImportPivotSelect + Environment.NewLine
                        + "SELECT" + Environment.NewLine
                        + nonPivotCols + dynamicSQL + (trailingCols.Length > 0 ? strImportPivotColumnSeparator : "") + Environment.NewLine
                        + trailingCols + Environment.NewLine
                        + strImportPivotFrom + Environment.NewLine
                        + strAJoinClause + (strWhereClause.Length > 0 ? " WHERE" : "") + strWhereClause + strImportGroupBy + Environment.NewLine
                        + groupByCols + Environment.NewLine
                        + strOrderByClause;
                }
                //END IMPORT

                //Determine where the import will be inserted
                string strInsertIntoCell = ExcelWorksheetUtilities.MoveRangeAddress(objActiveWorksheet,
                    objDesignerSetting.UpperLeftCell, 0, 0);

                //Create the import design setting
                SSImportSetting importSetting = new SSImportSetting()
                {
                    ImportName = strImportExportName,
                    CreatedBySSDesignerSettingID = objDesignerSetting.SSDesignerSettingID,
                    InsertIntoCell = strInsertIntoCell,
                    ManagedSheetName = objDesignerSetting.ManagedSheetName,
                    InsertHeaderRow = true,
                    SQLQueryText = strImportSQL,
                    DefaultDatabase = objDesignerSetting.MappedToDatabase,
                    AutoSizeExcelTable = objDesignerSetting.AutoSizeExcelTable
                };

                // add the new import to the managed setting list
                objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Add(importSetting);

                // collect information needed for EXPORT setting
                List<SSColumnMapping> lstColumnMapping = new List<SSColumnMapping>();

                // This is the header width: the visible columns, plus the extra pivoted columns
                // when a pivot exists. With 4 visible columns and 3 pivoted columns it is 4 + 3 -
                // 1 = 6.
                int intNumberOfColumns = 1;
                if (objDesignerSetting.HasPivotedColumns())
                {
                    intNumberOfColumns = lstColumnSettings.Count + intTotalPivotedColumns - 1;
                }
                else
                {
                    intNumberOfColumns = lstColumnSettings.Count;
                }


                // The export's row range runs from UpperLeftCell to a cell intNumberOfColumns - 1
                // steps away, so it has the same width as rowData, which is written into it as the
                // header row. For 6 columns starting at B5, this spans B5:G5.
                string strExportRowRange = objDesignerSetting.UpperLeftCell + ":" +
                    ExcelWorksheetUtilities.MoveRangeAddress(objActiveWorksheet, objDesignerSetting.UpperLeftCell,
                    intNumberOfColumns - 1, 0);

                // Every column setting gets a mapping, visible or not, so the export knows about
                // each database column even when it has no place in the sheet.
                foreach (SSDesignerColumn col in objDesignerSetting.lstColumnSettings)
                {
                    SSColumnMapping objColMapping = new SSColumnMapping();
                    // Decimal and bit columns take their length from precision and scale. Other
                    // types with a positive Length copy it, except types whose enum name starts
                    // with "n", where it is halved, so a Length of 100 becomes 50. A Length of
                    // zero or less is copied unchanged.
                    if (col.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Decimal || col.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Bit)
                    {
                        objColMapping.ColumnLength = col.DatabaseColumnInfo.Precision;
                        objColMapping.ColumnLengthScale = col.DatabaseColumnInfo.Scale;
                    }
                    else
                    {
                        if (col.DatabaseColumnInfo.Length > 0)
                        {
                            string strTypeAsString = col.DatabaseColumnInfo.ColumnType.ToString();
                            if (strTypeAsString.Substring(0, 1).ToLower() == "n")
                            {
                                objColMapping.ColumnLength = col.DatabaseColumnInfo.Length / 2;
                            }
                            else
                            {
                                objColMapping.ColumnLength = col.DatabaseColumnInfo.Length;
                            }
                        }
                        else
                        {
                            objColMapping.ColumnLength = col.DatabaseColumnInfo.Length;
                        }
                    }

                    objColMapping.IsKeyColumn = col.IsKeyColumn;
                    objColMapping.ColumnType = col.DatabaseColumnInfo.ColumnType;
                    objColMapping.DatabaseColumnName = col.DatabaseColumnInfo.DatabaseColumnName;
                    objColMapping.IsNullable = col.DatabaseColumnInfo.IsNullable;
                    objColMapping.IsReadOnly = col.IsReadOnly;
                    objColMapping.IsFormulaColumn = col.IsFormulaColumn;
                    objColMapping.HasDefaultValue = col.DatabaseColumnInfo.HasDefaultValue;
                    objColMapping.UserDefinedDefaultValue = col.UserDefinedDefaultValue;

                    // Shown and formula columns get an absolute sheet column. The table index from
                    // GetExcelTableIndexForColumn counts from 1, hence the -1, so a table starting
                    // in column 3 puts its second column at sheet column 4.
                    if (col.ShowColumn || col.IsFormulaColumn) //only add onto the spreadsheet if selected to show in the design window
                    {
                        objColMapping.AbsoluteSheetColumnIndex = intExcelTableTopLeftColumn + objDesignerSetting.GetExcelTableIndexForColumn(col) - 1;
                        objColMapping.SpreadsheetColumnName = col.CustomColumnName;
                        // The four audit-column names are checked first, so a ModifiedBy,
                        // ModifiedDateTime, CreatedBy or CreatedDateTime column keeps that type
                        // even if it is read-only or has a SQL mapping.
                        if (objDesignerSetting.ModifiedByColumnName == col.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            objColMapping.MappingType = MappingTypes.ModifiedBy;
                        }
                        else if (objDesignerSetting.ModifiedDateColumnName == col.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            objColMapping.MappingType = MappingTypes.ModifiedDateTime;
                        }
                        else if (objDesignerSetting.CreatedByColumnName == col.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            objColMapping.MappingType = MappingTypes.CreatedBy;
                        }
                        else if (objDesignerSetting.CreatedDateColumnName == col.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            objColMapping.MappingType = MappingTypes.CreatedDateTime;
                        }
                        else
                        {
                            // A read-only column that is neither a key nor a formula is typed
                            // UnusedDBColumn even though it has a sheet index. Key and formula
                            // columns fall through to the SQL-query or spreadsheet mapping.
                            if (col.IsReadOnly && (!col.IsKeyColumn && !col.IsFormulaColumn))
                            {
                                objColMapping.MappingType = MappingTypes.UnusedDBColumn;
                            }
                            else
                            {
                                if (col.MappedToSQLQuery.Length > 0)
                                {
                                    objColMapping.MappingType = MappingTypes.MapToSQLQuery;
                                    objColMapping.MappedToSQLQuery = col.MappedToSQLQuery;
                                }
                                else
                                {
                                    objColMapping.MappingType = MappingTypes.MapToSpreadsheet;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A column that is not shown keeps sheet index 0 and an empty sheet name.
                        // Its mapping is MapToSQLQuery when it has query text, PivotKeyColumn when
                        // it is the pivot key, and otherwise UnusedDBColumn.
                        if (col.MappedToSQLQuery.Length > 0)
                        {
                            objColMapping.MappingType = MappingTypes.MapToSQLQuery;
                            objColMapping.MappedToSQLQuery = col.MappedToSQLQuery;
                        }
                        else if (objDesignerSetting.PivotKeyColumn == col.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            objColMapping.MappingType = MappingTypes.PivotKeyColumn;
                            objColMapping.AbsoluteSheetColumnIndex = 0;
                            objColMapping.SpreadsheetColumnName = "";
                        }
                        else
                        {
                            objColMapping.AbsoluteSheetColumnIndex = 0;
                            objColMapping.MappingType = MappingTypes.UnusedDBColumn;
                            objColMapping.SpreadsheetColumnName = "";
                        }
                    }

                    lstColumnMapping.Add(objColMapping);
                }

                // The flag is cleared because the export has just been rebuilt and the sheet's
                // data has not yet been reloaded through the new import.
                objSSWorkbook.IsImportDataRefreshedAfterExportModified = false;

                // collect information about the new export settings that will be created or modified
                List<SSColumnInfo> lstSSColumnInfo = new List<SSColumnInfo>();
                // rowData is a single header row matching the width of strExportRowRange.
                // lstSSColumnInfo records each header's name and column index for the export.
                object[,] rowData;
                if (objDesignerSetting.HasPivotedColumns())
                {
                    rowData = new object[1, lstColumnSettings.Count + intTotalPivotedColumns - 1];
                    foreach (var col in lstColumnSettings.FindAll(x => x.ShowColumn))
                    {
                        SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName);
                        int colIndex = lstColumnSettings.IndexOf(col);
                        // The pivot value column becomes one header per pivoted column. Each lands
                        // at colIndex plus that column's position in lstPivotedColumns, and its
                        // recorded index is the pivot column's absolute sheet column plus the same
                        // offset.
                        if (objDesignerSetting.IsPivotValueColumn(col))
                        {
                            foreach (var pivotCol in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
                            {
                                int intPivotedColIndex = objDesignerSetting.lstPivotedColumns.IndexOf(pivotCol);
                                rowData[0, colIndex + intPivotedColIndex] = pivotCol.ExcelColumnName;
                                lstSSColumnInfo.Add(new SSColumnInfo()
                                {
                                    ColumnIndex = objColMapping.AbsoluteSheetColumnIndex + intPivotedColIndex,
                                    ColumnName = pivotCol.ExcelColumnName
                                });
                            }
                        }
                        else
                        {
                            // Columns after the pivot value column shift right by the extra pivot
                            // width. For visible columns [Key, Value, Note] with 3 pivoted
                            // columns, Key sits at 0, the pivots at 1 to 3, and Note moves from 2
                            // to 4, in an array 5 wide. The index recorded for these headers is
                            // colIndex + 1.
                            if (colIndex > (lstColumnSettings.IndexOf(objDesignerSetting.GetPivotValueColumn())))
                            {
                                colIndex = colIndex + intTotalPivotedColumns - 1;
                            }
                            rowData[0, colIndex] = col.CustomColumnName;

                            lstSSColumnInfo.Add(new SSColumnInfo()
                            {
                                ColumnIndex = colIndex + 1,
                                ColumnName = col.CustomColumnName
                            });
                        }
                    }
                }
                else
                {
                    // Without pivoting, the header order is simply the visible column order, and
                    // each recorded index is the absolute sheet column taken from that column's
                    // mapping.
                    rowData = new object[1, lstColumnSettings.Count];
                    foreach (var col in lstColumnSettings)
                    {
                        SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName);
                        int colIndex = lstColumnSettings.IndexOf(col);
                        rowData[0, colIndex] = col.CustomColumnName;

                        lstSSColumnInfo.Add(new SSColumnInfo()
                        {
                            ColumnIndex = objColMapping.AbsoluteSheetColumnIndex,
                            ColumnName = col.CustomColumnName
                        });
                    }

                }

                // Recreating deletes every list object on the sheet. The loop counts down because
                // ListObjects is 1-based and deleting an item renumbers the ones after it.
                if (ForceExcelTableRecreate)
                {
                    //Remove to Excel list object
                    for (int intListObjectIndex = objActiveWorksheet.ListObjects.Count; intListObjectIndex > 0; intListObjectIndex--)
                    {
                        objActiveWorksheet.ListObjects[intListObjectIndex].Delete();
                    }
                    // When the earlier export was wider than one column, the old area from the
                    // upper-left cell across its previous width is cleared down to row 20000, so
                    // the new table starts on empty cells.
                    if (intPreviousNumberOfPivotedColumns > 1)
                    {
                        object objClearResult = objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn) + intUpperLeftRow + ":" +
                                  ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn + intPreviousNumberOfPivotedColumns - 1) + "20000"].Clear();

                    }

                    //Mark the cell to the right of the table header
                    objActiveWorksheet.Range[objActiveWorksheet.Cells[objTableRange.Row, intExcelTableTopLeftColumn + lstSSColumnInfo.Count],
                        objActiveWorksheet.Cells[objTableRange.Row, intExcelTableTopLeftColumn + lstSSColumnInfo.Count]].Value2 = strExcelTableEndMarker;

                    // The new list object covers the header row plus one data row. XlYes tells
                    // Excel the first row holds the headers, which are written later from rowData.
                    Range objListRange = objActiveWorksheet.Range[objActiveWorksheet.Cells[objTableRange.Row, intExcelTableTopLeftColumn],
                        objActiveWorksheet.Cells[objTableRange.Row + 1, intExcelTableTopLeftColumn + lstSSColumnInfo.Count - 1]];
                    AddinUtilities.FinalReleaseComObject(objActiveWorksheet.ListObjects.Add(XlListObjectSourceType.xlSrcRange, objListRange,
                                    Type.Missing, Excel.XlYesNoGuess.xlYes, Type.Missing));
                    AddinUtilities.FinalReleaseComObject(objListRange);

                    //Format the columns of the new Excel table
                    foreach (var col in lstColumnSettings)
                    {
                        SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName);
                        int intTableColumnIndex = objDesignerSetting.GetExcelTableIndexForColumn(col);
                        if (objDesignerSetting.IsPivotValueColumn(col))
                        {
                            foreach (var pivotCol in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
                            {
                                int intPivotedTableColumnIndex = intTableColumnIndex + objDesignerSetting.lstPivotedColumns.IndexOf(pivotCol);
                                SetupColumnNumberFormatting(col, objTableRange, intPivotedTableColumnIndex);
                            }
                            continue;
                        }
                        SetupColumnNumberFormatting(col, objTableRange, intTableColumnIndex);
                        if (col.IsKeyColumn || col.IsReadOnly || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime
                            || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime)
                        {
                            objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                        }
                    }
                }
                else if (excelTableChange.ColumnChange == SSExcelTableChanges.ColumnChangeType.None)
                {
                    if (intPreviousNumberOfPivotedColumns > count)
                    {
                        for (int intColumnIndex = intPreviousNumberOfPivotedColumns; intColumnIndex > count; intColumnIndex--)
                        {
                            objTableRange.ListObject.ListColumns[intColumnIndex].Delete();
                        }
                    }
                    else
                    {
                        for (int tableColumnIndex = intPreviousNumberOfPivotedColumns + 1; tableColumnIndex <= count; tableColumnIndex++)
                        {
                            // A new table column is matched to its mapping by absolute sheet
                            // column. With the table starting in column 3, table column 6 finds
                            // the mapping whose AbsoluteSheetColumnIndex is 8.
                            SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == intExcelTableTopLeftColumn + tableColumnIndex - 1);
                            SSDesignerColumn designerColumn = objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objColMapping.DatabaseColumnName);
                            ListColumn objNewListColumn = objTableRange.ListObject.ListColumns.Add(tableColumnIndex);
                            SetupColumnNumberFormatting(designerColumn, objTableRange, tableColumnIndex);
                            if (designerColumn.IsReadOnly)
                            {
                                objTableRange.ListObject.ListColumns[tableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                            }
                            else
                            {
                                objTableRange.ListObject.ListColumns[tableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                            }
                        }
                    }
                }
                else if (objTableRange.ListObject != null)
                {
                    if (objTableRange.ListObject.AutoFilter != null)
                    {
                        objTableRange.ListObject.AutoFilter.ShowAllData();
                    }

                    //Update the structure of the Excel table
                    switch (excelTableChange.ColumnChange)
                    {
                        // A rename needs no change to the table's structure; the new header text
                        // arrives when rowData is written later.
                        case SSExcelTableChanges.ColumnChangeType.ColumnRenamed:
                            break;
                        case SSExcelTableChanges.ColumnChangeType.ColumnAdded:
                            {
                                // Sheet column numbers are turned into 1-based table positions by
                                // subtracting the table's first column: sheet column 5 in a table
                                // starting at column 3 is table column 3.
                                int intTableColumnIndex = excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1;
                                ListColumn objNewListColumn = objTableRange.ListObject.ListColumns.Add(intTableColumnIndex);
                                // After a column is inserted or deleted at the table's first
                                // position, objTableRange is released and taken again from
                                // UpperLeftCell so that it points at the table's current top-left
                                // cell.
                                if (intTableColumnIndex == 1)
                                {
                                    AddinUtilities.FinalReleaseComObject(objTableRange);
                                    objTableRange = objActiveWorksheet.Range[objDesignerSetting.UpperLeftCell];
                                }
                                object objClearResult = objTableRange.ListObject.ListColumns[intTableColumnIndex].Range.ClearFormats();
                                SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == excelTableChange.CurrentExcelColumnIndex);
                                SSDesignerColumn designerColumn = lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objColMapping.DatabaseColumnName);
                                SetupColumnNumberFormatting(designerColumn, objTableRange, intTableColumnIndex);
                                if (designerColumn.IsKeyColumn || designerColumn.IsReadOnly || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime
                                    || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime)
                                {
                                    objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                                    // This break leaves the switch once the grey color is applied,
                                    // so the black color below only runs for ordinary editable
                                    // columns.
                                    break;
                                }
                                objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                                break;
                            }
                        case SSExcelTableChanges.ColumnChangeType.ColumnRemoved:
                            {
                                // When the design has lookups, data validation is removed across
                                // the whole table width from the header row to the sheet's last
                                // row. DropDownLists.CreateDropDownListImports runs later in this
                                // method.
                                if (objDesignerSetting.lstColumnLookups.Count > 0)
                                {
                                    objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn) + intUpperLeftRow.ToString() + ":"
                                        + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn + count - 1) + objActiveWorksheet.Rows.Count.ToString()].Validation.Delete();
                                }
                                int intTableColumnIndex = excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1;
                                objTableRange.ListObject.ListColumns[intTableColumnIndex].Delete();
                                if (intTableColumnIndex == 1)
                                {
                                    AddinUtilities.FinalReleaseComObject(objTableRange);
                                    objTableRange = objActiveWorksheet.Range[objDesignerSetting.UpperLeftCell];
                                }
                                break;
                            }
                        // Setting a column read-only or editable changes only its data font color:
                        // grey for read-only, black for editable.
                        case SSExcelTableChanges.ColumnChangeType.ColumnSetReadOnly:
                            objTableRange.ListObject.ListColumns[excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                            break;
                        case SSExcelTableChanges.ColumnChangeType.ColumnSetEditable:
                            objTableRange.ListObject.ListColumns[excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                            break;
                        // A key or read-only change can affect any column, so every visible column
                        // is recolored with the same grey-or-black rule used when the table is
                        // built.
                        case SSExcelTableChanges.ColumnChangeType.KeyColumnChanged:
                        case SSExcelTableChanges.ColumnChangeType.ReadOnlyColumnsChanged:
                            {
                                foreach (var designerColumn in lstColumnSettings)
                                {
                                    SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.DatabaseColumnName == designerColumn.DatabaseColumnInfo.DatabaseColumnName);
                                    int intTableColumnIndex = objDesignerSetting.GetExcelTableIndexForColumn(designerColumn);
                                    if (designerColumn.IsKeyColumn || designerColumn.IsReadOnly || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime
                                        || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime)
                                    {
                                        objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                                    }
                                    else
                                    {
                                        objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                                    }
                                }
                                break;
                            }
                        // On a type change, every column's data formats are cleared and its number
                        // format is applied again. A plain editable column whose index lies past
                        // the table's end gets one column added first, and pivot value columns are
                        // reformatted for each pivoted column.
                        case SSExcelTableChanges.ColumnChangeType.ColumnTypeChanged:
                            {
                                foreach (var col in lstColumnSettings)
                                {
                                    int intTableColumnIndex = objDesignerSetting.GetExcelTableIndexForColumn(col);
                                    SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName);
                                    if (objDesignerSetting.IsPivotValueColumn(col))
                                    {
                                        foreach (var pivotCol in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
                                        {
                                            int intPivotedTableColumnIndex = intTableColumnIndex + objDesignerSetting.lstPivotedColumns.IndexOf(pivotCol);
                                            object objClearResult = objTableRange.ListObject.ListColumns[intPivotedTableColumnIndex].DataBodyRange.ClearFormats();
                                            SetupColumnNumberFormatting(col, objTableRange, intPivotedTableColumnIndex);
                                        }
                                        continue;
                                    }
                                    if (!objColMapping.IsKeyColumn && objColMapping.MappingType != MappingTypes.ModifiedBy && objColMapping.MappingType != MappingTypes.ModifiedDateTime
                                        && objColMapping.MappingType != MappingTypes.CreatedBy && objColMapping.MappingType != MappingTypes.CreatedDateTime
                                        && objTableRange.ListObject.ListColumns.Count < intTableColumnIndex)
                                    {
                                        objTableRange.ListObject.ListColumns.Add();
                                    }
                                    object objFormatResult = objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.ClearFormats();
                                    SetupColumnNumberFormatting(col, objTableRange, intTableColumnIndex);
                                    if (col.IsKeyColumn || col.IsReadOnly || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime
                                        || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime)
                                    {
                                        objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                                    }
                                    else
                                    {
                                        objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                                    }
                                }
                                break;
                            }
                        // When every column becomes read-only, surplus columns are first trimmed
                        // from the right down to count. Each non-pivot column is then reformatted
                        // and turned grey, while pivoted columns are only reformatted.
                        case SSExcelTableChanges.ColumnChangeType.AllColumnsReadOnly:
                            {
                                for (int intColumnIndex = intPreviousNumberOfPivotedColumns; intColumnIndex > count; intColumnIndex--)
                                {
                                    objTableRange.ListObject.ListColumns[intColumnIndex].Delete();
                                }
                                foreach (var col in lstColumnSettings)
                                {
                                    int intTableColumnIndex = objDesignerSetting.GetExcelTableIndexForColumn(col);
                                    SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName);
                                    if (objDesignerSetting.IsPivotValueColumn(col))
                                    {
                                        foreach (var pivotCol in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
                                        {
                                            int intPivotedTableColumnIndex = intTableColumnIndex + objDesignerSetting.lstPivotedColumns.IndexOf(pivotCol);
                                            object objClearResult = objTableRange.ListObject.ListColumns[intPivotedTableColumnIndex].Range.ClearFormats();
                                            SetupColumnNumberFormatting(col, objTableRange, intPivotedTableColumnIndex);
                                        }
                                        continue;
                                    }
                                    objTableRange.ListObject.ListColumns[intTableColumnIndex].Range.ClearFormats();
                                    SetupColumnNumberFormatting(col, objTableRange, intTableColumnIndex);
                                    objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                                }
                                break;
                            }
                        case SSExcelTableChanges.ColumnChangeType.ColumnMoved:
                            {
                                // Both positions are table indexes, taken relative to the table's
                                // first sheet column.
                                int intCurrentTableColumnIndex = excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1;
                                int intNewTableColumnIndex = excelTableChange.NewExcelColumnIndex - intExcelTableTopLeftColumn + 1;
                                if (objDesignerSetting.lstColumnLookups.Count > 0)
                                {
                                    objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn) + intUpperLeftRow.ToString() + ":"
                                        + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn + count - 1) + objActiveWorksheet.Rows.Count.ToString()].Validation.Delete();
                                }
                                // Formats are cleared from the first row below the table down to
                                // the sheet's last row, across the table width. With the header at
                                // row 5 and 10 data rows, clearing starts at row 16.
                                object objClearResult = objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn)
                                    + (intUpperLeftRow + objTableRange.ListObject.ListRows.Count + 1).ToString() + ":"
                                    + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn + count - 1) + objActiveWorksheet.Rows.Count.ToString()].ClearFormats();
                                // When moving right, the column is cut and inserted before
                                // position new + 1, because removing it from its old place shifts
                                // the later columns left. Moving from 2 to 4 inserts at 5, and the
                                // column ends up at 4.
                                if (intNewTableColumnIndex > intCurrentTableColumnIndex)
                                {
                                    int intInsertAtColumnIndex = intNewTableColumnIndex + 1;
                                    // If that insert point lies past the last table column, the
                                    // paste goes into sheet cells just right of the table,
                                    // spanning the table's full height.
                                    if (intInsertAtColumnIndex > objTableRange.ListObject.ListColumns.Count)
                                    {
                                        object objCutResult = objTableRange.ListObject.ListColumns[intCurrentTableColumnIndex].Range.Cut();
                                        int intFirstColumn = objTableRange.ListObject.Range.Column + intInsertAtColumnIndex - 1;
                                        int intLastColumn = objTableRange.ListObject.Range.Column + intInsertAtColumnIndex - 1;
                                        int intFirstRow = objTableRange.ListObject.Range.Row;
                                        int intLastRow = objTableRange.ListObject.Range.Row + objTableRange.ListObject.Range.Rows.Count - 1;
                                        objActiveWorksheet.Range[objActiveWorksheet.Cells[intFirstRow, intFirstColumn], objActiveWorksheet.Cells[intLastRow, intLastColumn]].Insert(XlInsertShiftDirection.xlShiftToRight);
                                    }
                                    else
                                    {
                                        object objCutResult = objTableRange.ListObject.ListColumns[intCurrentTableColumnIndex].Range.Cut();
                                        object objInsertResult = objTableRange.ListObject.ListColumns[intInsertAtColumnIndex].Range.Insert(XlInsertShiftDirection.xlShiftToRight);
                                    }
                                    // The moved column's data font color is set to the color of
                                    // its own first data row, so the whole column ends up one
                                    // color.
                                    objTableRange.ListObject.ListColumns[intInsertAtColumnIndex - 1].DataBodyRange.Font.Color =
                                        objTableRange.ListObject.ListColumns[intInsertAtColumnIndex - 1].DataBodyRange.Rows[1].Font.Color;
                                }
                                else
                                {
                                    // When moving left no shift adjustment is needed, so the cut
                                    // column is inserted directly before the new position.
                                    object objCutResult = objTableRange.ListObject.ListColumns[intCurrentTableColumnIndex].Range.Cut();
                                    object objInsertResult = objTableRange.ListObject.ListColumns[intNewTableColumnIndex].Range.Insert(XlInsertShiftDirection.xlShiftToRight);
                                    objTableRange.ListObject.ListColumns[intNewTableColumnIndex].DataBodyRange.Font.Color =
                                        objTableRange.ListObject.ListColumns[intNewTableColumnIndex].DataBodyRange.Rows[1].Font.Color;
                                }
                                break;
                            }
                        case SSExcelTableChanges.ColumnChangeType.LookupRemoved:
                            // Here CurrentExcelColumnIndex is used as a sheet column, and only
                            // that column's validation is removed, from the header row to the
                            // sheet's last row.
                            objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(excelTableChange.CurrentExcelColumnIndex) + intUpperLeftRow.ToString() + ":"
                                + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(excelTableChange.CurrentExcelColumnIndex) + objActiveWorksheet.Rows.Count.ToString()].Validation.Delete();
                            break;
                        case SSExcelTableChanges.ColumnChangeType.ConflictDetectionColumnChanged:
                            // A value of 0 means there is no column on that side of the change.
                            // The new conflict detection column turns grey and the previous one
                            // turns black.
                            if (excelTableChange.NewExcelColumnIndex > 0)
                            {
                                objTableRange.ListObject.ListColumns[excelTableChange.NewExcelColumnIndex - intExcelTableTopLeftColumn + 1].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                            }
                            if (excelTableChange.CurrentExcelColumnIndex > 0)
                            {
                                objTableRange.ListObject.ListColumns[excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                            }
                            break;
                        case SSExcelTableChanges.ColumnChangeType.PivotColumnsAdded:
                            {
                                SSDesignerColumn pivotValueColumn = objDesignerSetting.GetPivotValueColumn();
                                for (int intPivotIndex = 0; intPivotIndex < excelTableChange.PivotColumnsChangeCount; intPivotIndex++)
                                {
                                    // New pivot columns are inserted right after the current
                                    // column. With the current sheet column 6, the table starting
                                    // at column 3 and 2 columns added, they go to table positions
                                    // 5 and 6.
                                    int intTableColumnIndex = excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1 + intPivotIndex + 1;
                                    ListColumn objNewListColumn = objTableRange.ListObject.ListColumns.Add(intTableColumnIndex);
                                    object objClearResult = objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.ClearFormats();
                                    SetupColumnNumberFormatting(pivotValueColumn, objTableRange, intTableColumnIndex);
                                    objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.Black);
                                }
                                break;
                            }
                        case SSExcelTableChanges.ColumnChangeType.PivotColumnsRemoved:
                            {
                                for (int intPivotIndex = 0; intPivotIndex < excelTableChange.PivotColumnsChangeCount; intPivotIndex++)
                                {
                                    // Deletion walks left from the current position, which is
                                    // treated as the rightmost removed column. With table position
                                    // 6 and 2 columns removed, it deletes 6 and then 5.
                                    objTableRange.ListObject.ListColumns[excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1 - intPivotIndex].Delete();
                                }
                                break;
                            }
                        case SSExcelTableChanges.ColumnChangeType.ColumnContentCleared:
                            {
                                int intTableColumnIndex = excelTableChange.CurrentExcelColumnIndex - intExcelTableTopLeftColumn + 1;
                                // The column's Range includes the header row, so a row count above
                                // 1 means there are data rows to clear. For text columns, the
                                // number format of the data is then set to an empty string.
                                if (objTableRange.ListObject.ListColumns[intTableColumnIndex].Range.Rows.Count > 1)
                                {
                                    object objClearResult = objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.ClearContents();
                                    SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == excelTableChange.CurrentExcelColumnIndex);
                                    if (lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objColMapping.DatabaseColumnName).ColumnIsText())
                                    {
                                        objTableRange.ListObject.ListColumns[intTableColumnIndex].DataBodyRange.NumberFormat = "";
                                    }
                                }
                                break;
                            }
                        case SSExcelTableChanges.ColumnChangeType.ColumnsAddedAndRemoved:
                            {
                                if (excelTableChange.DeletedColumnsIndexes.Count > 0)
                                {
                                    if (objDesignerSetting.lstColumnLookups.Count > 0)
                                    {
                                        objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn) + intUpperLeftRow.ToString() + ":"
                                            + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intExcelTableTopLeftColumn + count - 1) + objActiveWorksheet.Rows.Count.ToString()].Validation.Delete();
                                    }
                                    // Deletions run from the highest index down so that each
                                    // delete leaves the lower indexes still to be deleted
                                    // unchanged. In this branch the indexes are table positions,
                                    // not sheet columns.
                                    foreach (int deletedColumn in excelTableChange.DeletedColumnsIndexes.OrderByDescending(x => x).ToList())
                                    {
                                        objTableRange.ListObject.ListColumns[deletedColumn].Delete();
                                        if (deletedColumn == 1)
                                        {
                                            AddinUtilities.FinalReleaseComObject(objTableRange);
                                            objTableRange = objActiveWorksheet.Range[objDesignerSetting.UpperLeftCell];
                                        }
                                    }
                                }
                                // Added positions are then inserted in the given order. Each is
                                // matched to its mapping by absolute sheet column, table start +
                                // position - 1, and a key column is turned grey at its designer
                                // table index.
                                foreach (int addedColumn in excelTableChange.AddedColumnsIndexes)
                                {
                                    ListColumn objNewListColumn = objTableRange.ListObject.ListColumns.Add(addedColumn);
                                    object objClearResult = objTableRange.ListObject.ListColumns[addedColumn].Range.ClearFormats();
                                    SSColumnMapping objColMapping = lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == intExcelTableTopLeftColumn + addedColumn - 1);
                                    SSDesignerColumn designerColumn = lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objColMapping.DatabaseColumnName);
                                    SetupColumnNumberFormatting(designerColumn, objTableRange, addedColumn);
                                    if (designerColumn.IsKeyColumn)
                                    {
                                        objTableRange.ListObject.ListColumns[objDesignerSetting.GetExcelTableIndexForColumn(designerColumn)].DataBodyRange.Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                                    }
                                }
                                break;
                            }
                    }
                }

                // Import tracking is refilled only now, when the new import setting is in the list
                // and the table has its final shape.
                objSSWorkbook.lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objActiveWorkbook, objSSWorkbook.objPersistedDocSettings));

                // Only a recreated table gets the title block: A2 holds the table name and A3
                // holds database.schema.table, then strServerSeparator and the server name, both
                // on the active sheet. Gridlines are hidden for the active window.
                if (ForceExcelTableRecreate)
                {
                    //Format the title above the table
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A2"].Font.Size = 9;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A3"].Font.Size = 9;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A3"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A3"].IndentLevel = 1;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A2"].Font.Color = ColorTranslator.ToOle(Color.Black);
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A3"].Font.Color = ColorTranslator.ToOle(Color.DarkGray);
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A2"].Value2 = objDesignerSetting.MappedToTable;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A3"].Value2 = objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "."
                        + objDesignerSetting.MappedToTable + strServerSeparator + objSSWorkbook.objPersistedDocSettings.DatabaseConnection.SQLServerName;
                    Globals.SSAddIn.Application.ActiveWindow.DisplayGridlines = false;
                }

                // Conflict detection is switched on only when all four hold: some column maps to
                // the spreadsheet, a ModifiedDateTime column is mapped, the designer enables it,
                // and there is no pivot. The chosen sheet column name is later matched against
                // lstSSColumnInfo by name.
                bool blnIsConflictDetectionColChosen = false;
                strConflictDetectionColumn = "";
                if (lstColumnMapping.Find(x => x.MappingType == MappingTypes.MapToSpreadsheet) != null)
                {
                    if (lstColumnMapping.Find(x => x.MappingType == MappingTypes.ModifiedDateTime) != null)
                    {
                        if (objDesignerSetting.IsConflictDetectionEnabled)
                        {
                            if (!objDesignerSetting.HasPivotedColumns())
                            {
                                blnIsConflictDetectionColChosen = true;
                                strConflictDetectionColumn = lstColumnMapping.Find(x => x.MappingType == MappingTypes.ModifiedDateTime).SpreadsheetColumnName;
                            }
                        }
                    }
                }

                // EXPORT
                List<SSForeignKey> strLookups = new List<SSForeignKey>();
                // Only lookups on editable, visible columns become integrity checks. Each lookup's
                // column name is expected to match a column setting, since the found setting is
                // read directly. Every check gets a fresh GUID as its UniqueID.
                foreach (var lookup in objDesignerSetting.lstColumnLookups)
                {
                    if (!objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == lookup.DatabaseColumnName).IsReadOnly)
                    {
                        if (objDesignerSetting.lstColumnSettings.Find(y => y.DatabaseColumnInfo.DatabaseColumnName == lookup.DatabaseColumnName).ShowColumn)
                        {
                            // A fixed-list lookup carries its item list. A database lookup instead
                            // carries the table, key field, up to three text fields, separators,
                            // filter and sort SQL.
                            if (lookup.LookupType == LookupTypes.FixedList)
                            {
                                SSForeignKey SSimportLookup = new SSForeignKey()
                                {
                                    LookupType = LookupTypes.FixedList,
                                    AllowNullForNullableColumns = lookup.AllowNullForNullableColumns,
                                    lstLookupFixedList = lookup.GetListWithFixedItems(),
                                    ParentDatabaseColumnName = lookup.DatabaseColumnName,
                                    UniqueID = Guid.NewGuid().ToString()
                                };
                                strLookups.Add(SSimportLookup);
                            }
                            else
                            {
                                SSForeignKey SSimportLookup = new SSForeignKey()
                                {
                                    LookupType = LookupTypes.Database,
                                    AllowNullForNullableColumns = lookup.AllowNullForNullableColumns,
                                    Database = lookup.LookupInDatabase,
                                    FKField = lookup.LookupTableKeyField,
                                    FKTable = lookup.LookupTable,
                                    ParentDatabaseColumnName = lookup.DatabaseColumnName,
                                    Separator1 = lookup.Separator1,
                                    Separator2 = lookup.Separator2,
                                    TextField1 = lookup.LookupTableTextField1,
                                    TextField2 = lookup.LookupTableTextField2,
                                    TextField3 = lookup.LookupTableTextField3,
                                    FilterSQL = lookup.FilterSQL,
                                    SortSQL = lookup.SortSQL,
                                    UniqueID = Guid.NewGuid().ToString()
                                };
                                strLookups.Add(SSimportLookup);
                            }
                        }
                    }
                }

                // EXPORT
                SSExportSetting exportSetting = new SSExportSetting()
                {

                    CreatedBySSDesignerSettingID = objDesignerSetting.SSDesignerSettingID,
                    MappedToDatabase = objDesignerSetting.MappedToDatabase,
                    MappedToSchema = objDesignerSetting.MappedToSchema,
                    MappedToTable = objDesignerSetting.MappedToTable,
                    Name = strImportExportName,
                    IdentityColumn = objDesignerSetting.IdentityColumn,
                    RefersToFullRange = strExportRowRange,
                    ManagedSheetName = objDesignerSetting.ManagedSheetName,
                    SSExportSettingID = Guid.NewGuid(),
                    lstSpreadsheetColumns = lstSSColumnInfo,
                    lstColumnMapping = lstColumnMapping,
                    lstIntegrityCheck = strLookups,
                    AllowRowDelete = objDesignerSetting.AllowRowDelete,
                    AllowRowInsert = objDesignerSetting.AllowRowInsert,
                    IsConflictDetectionEnabled = blnIsConflictDetectionColChosen,
                    ConflictDetectionSpreadsheetColumn = lstSSColumnInfo.Find(x => x.ColumnName == strConflictDetectionColumn),
                    lstPivotedColumns = objDesignerSetting.lstPivotedColumns,
                    PivotKeyColumn = objDesignerSetting.PivotKeyColumn,
                    PivotValueColumn = objDesignerSetting.PivotValueColumn,
                    UpdateAllColumns = objDesignerSetting.lstColumnSettings.Count(x => x.IsFormulaColumn) > 0
                };

                // The new export is added only after the table has been reshaped, and it shares
                // its name with the import added earlier.
                objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Add(exportSetting);

                // From here the header row is written, lookup drop-downs are rebuilt from the
                // persisted settings, and export tracking is refilled to include the new export.
                LogHandler.LogInfoLevelDebug("Creating DB objects...", "");

                //Write the column headers of the Excel table.
                objActiveWorksheet.Range[strExportRowRange].set_Value(Type.Missing, rowData);

                // find and setup the excel column for the newly inserted import
                DropDownLists.CreateDropDownListImports(objSSWorkbook.objPersistedDocSettings);

                // Start change tracking
                objSSWorkbook.lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objActiveWorkbook, objSSWorkbook.objPersistedDocSettings));

                // The one or two cells above the table are saved and blanked while data loads. At
                // row 2 only the cell above is kept; below row 2, the two cells above are kept.
                // Both are written back after the progress dialog.
                string Modifiedby = "";
                string Modifieddate = "";
                //Keep and clear the cells above the table while the data is loaded.
                if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].Row == 2)
                {
                    // get_Offset(-1, Type.Missing) reads the cell one row above UpperLeftCell on
                    // the active sheet, which is assumed to be the managed sheet.
                    Modifiedby = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-1, Type.Missing).Value2;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-1, Type.Missing).Value2 = "";
                }
                if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].Row > 2)
                {
                    Modifiedby = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-1, Type.Missing).Value2;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-1, Type.Missing).Value2 = "";
                    Modifieddate = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-2, Type.Missing).Value2;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-2, Type.Missing).Value2 = "";
                }

                // relock the sheet if it was protected before we saved the
                // headers, as we are done there now.
                if (blnProtect)
                {
                    // re-protect the worksheet if it was locked to begin with
                    ExcelWorksheetUtilities.ProtectWorksheet(objActiveWorksheet, pwd);
                }

                // Release all COM objects
                AddinUtilities.FinalReleaseComObject(objTableRange);
                // Both COM references are released before the modal dialog; later steps fetch the
                // sheet again through ActiveSheet.
                AddinUtilities.FinalReleaseComObject(objActiveWorksheet);

                // create the database objects and load the data into the sheet
                dlgProgress dlgResults = new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase,
                    objSSWorkbook, importSetting.ImportName, false, false, null);
                NativeWindow excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                System.Windows.Forms.DialogResult progressResult = dlgResults.ShowDialog(excelWindow);
                excelWindow.ReleaseHandle();

                // AutoFit is applied to the entire sheet columns under the table's header row, and
                // only when a list object is still found at UpperLeftCell.
                if (objDesignerSetting.AutoSizeExcelColumns)
                {
                    if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].ListObject != null)
                    {
                        var empty = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].ListObject.HeaderRowRange.EntireColumn.AutoFit();
                    }

                }

                //Restore the cells above the table.
                if (blnProtect)
                {
                    // Protection is lifted again just long enough to write the saved cells back
                    // above the table, then put back.
                    ExcelWorksheetUtilities.UnProtectWorksheet(Globals.SSAddIn.Application.ActiveSheet, pwd);
                }
                if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].Row == 2)
                {
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-1, Type.Missing).Value2 = Modifiedby;
                }
                if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].Row > 2)
                {
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-1, Type.Missing).Value2 = Modifiedby;
                    ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range[objDesignerSetting.UpperLeftCell].get_Offset(-2, Type.Missing).Value2 = Modifieddate;
                }
                if (blnProtect)
                {
                    ExcelWorksheetUtilities.ProtectWorksheet(Globals.SSAddIn.Application.ActiveSheet, pwd);
                }

                ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).Range["A2"].Select();

                //Turn ON worksheet and workbook events.
                Globals.SSAddIn.Application.ScreenUpdating = true;
                // This is the normal exit: the sheet was re-protected above and its COM references
                // released, so only screen updating and events remain to restore.
                Globals.SSAddIn.Application.EnableEvents = true;
            }
            catch (System.Exception ex)
            {
                // turn worksheet events back on before finishing...
                Globals.SSAddIn.Application.ScreenUpdating = true;
                // On failure, screen updating and events come back on first. The sheet is
                // re-protected if it was protected at the start, then the error is passed to
                // HandleError with this method's name.
                Globals.SSAddIn.Application.EnableEvents = true;
                if (blnProtect)
                {
                    ExcelWorksheetUtilities.ProtectWorksheet(Globals.SSAddIn.Application.ActiveSheet, pwd);
                }

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // After logging, the same exception object is thrown again, so callers still see
                // the failure.
                throw ex;
            }
        }
    }
}
