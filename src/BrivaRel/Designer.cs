/*
 * Rebuilds the SQL import, the export mapping and the Excel table that one designer setting drives
 * on a managed sheet. Once the designer checks pass, the settings this designer setting created
 * before are removed along with their workbook names, and a unique name is derived. A plain or
 * PIVOT SELECT is then built and stored as a new import setting, and column mappings, header cells
 * and lookups go into a new export setting. The Excel table is either recreated or edited in
 * place, depending on the change kind passed in, and a progress dialog then imports the data.
 * Screen updating, events and sheet protection are turned off for the work and restored on each
 * exit, including the error path, which rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
public partial class Designer
{
	/// <summary>
	/// The caller states what changed through excelTableChange, and that drives the in-place table
	/// edits. When ForceExcelTableRecreate is true, every table on the sheet is deleted and a new
	/// one is laid out instead, and excelTableChange is not read. SQLPasswordNotStoredInDoc is put
	/// on the workbook object before validation, so the designer checks and the later import can
	/// connect without a password saved in the document.
	/// </summary>
	public static void GenerateImportAndExportFromDesignSetting(SSDesignerSetting objDesignerSetting, Microsoft.Office.Interop.Excel.Workbook objActiveWorkbook, string SQLPasswordNotStoredInDoc, SSExcelTableChanges excelTableChange, bool ForceExcelTableRecreate = false, bool treeFilterSettingsChanged = false)
	{
		// Despite its name, this flag records whether the sheet was protected. It is declared
		// outside the try so the catch block can still reprotect the sheet with the same password.
		bool autoFilterEnabled = false;
		string strPassword = "";
		try
		{
			string strImportExportName = "";
			// Both switches stay off for all the sheet edits below. The two early returns, the
			// normal end and the catch block each turn them back on, so any new exit path must do
			// the same.
			Globals.SSAddIn.Application.ScreenUpdating = false;
			Globals.SSAddIn.Application.EnableEvents = false;
			// Get the persisted document settings.
			SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveOrNewSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook, false);

			// The managed sheet name is resolved through the persisted list of managed sheets, so
			// the table follows its sheet even when the tab's display name differs from the stored
			// key.
			string strWorksheetName = objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetWorksheetName(objActiveWorkbook, objDesignerSetting.ManagedSheetName);
            Excel.Worksheet objActiveWorksheet = objActiveWorkbook.Worksheets[strWorksheetName];
			// objStartPoint is the table's top-left cell, and every in-place table edit reaches
			// the ListObject through it. It is released and fetched again whenever column 1 of the
			// table is inserted or deleted.
			Excel.Range objStartPoint = objActiveWorksheet.get_Range(objDesignerSetting.UpperLeftCell);
			// Shown columns sorted by ColumnOrder define both the SELECT order in the plain query
			// and the positions in the header array written to the sheet.
			List<SSDesignerColumn> lstShownSettings = objDesignerSetting.lstColumnSettings.FindAll(x => x.ShowColumn).OrderBy(x => x.ColumnOrder).ToList();
			// The raw database.schema.table text becomes the base of the import and export name.
			// It is filtered and made unique further down.
			strImportExportName = objDesignerSetting.MappedToDatabase + "." + objDesignerSetting.MappedToSchema + "." + objDesignerSetting.MappedToTable;
			objSSWorkbook.SQLPasswordNotSavedInDocument = SQLPasswordNotStoredInDoc;
			int intCountOfPivotedColumns = (objDesignerSetting.lstPivotedColumns.Count == 0) ? 0 : objDesignerSetting.lstPivotedColumns.Count;
			int intCountOfPreviousColumns = 0;
            // The export setting that this designer setting produced on a previous run tells how
            // many table columns exist before this rebuild. Without one, the previous count stays
            // 0.
            SSExportSetting objExistingExportSetting = objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Find(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);
			if (objExistingExportSetting != null)
			{
                intCountOfPreviousColumns = objExistingExportSetting.lstSpreadsheetColumns.Count;
			}
            // These are the sheet column and row numbers of the upper-left cell; for "C5" they are
            // 3 and 5. Table position n maps to sheet column intColumnNotTrimmed + n - 1, which
            // every index conversion below relies on.
            int intColumnNotTrimmed = objActiveWorksheet.get_Range(objDesignerSetting.UpperLeftCell).Column;
            int intRowNotTrimmed = objActiveWorksheet.get_Range(objDesignerSetting.UpperLeftCell).Row;
			// The pivot value column expands into one table column per pivoted entry, so it adds
			// Count - 1 columns. For example, 5 shown columns with 3 pivoted entries give 5 + 2 =
			// 7, and an empty column list gives 0.
			int intCountOfColumns = (objDesignerSetting.lstColumnSettings.Count == 0) ? 0 : objDesignerSetting.lstColumnSettings.FindAll(x => x.ShowColumn).Count + (objDesignerSetting.lstPivotedColumns.Count == 0 ? 0 : (objDesignerSetting.lstPivotedColumns.Count - 1));

            // Validation runs before anything in the workbook is touched, so a failed check
            // returns with the persisted settings and the sheet unchanged. The variable holds the
            // error kind, not a cell.
            DesignerSettingsErrors objStartCell = objDesignerSetting.IsDesignerSettingsValid(objSSWorkbook.objPersistedDocSettings.DatabaseConnection, objSSWorkbook.SQLPasswordNotSavedInDocument);
			//Designer Checks
			switch (objStartCell)
			{
				// Without a key column the method restores the application, releases the two COM
				// objects it already holds and returns after a message. The pivot variant adds the
				// pivot-key text to the message.
				case DesignerSettingsErrors.NoKeyColumn:
					Globals.SSAddIn.Application.ScreenUpdating = true;
					Globals.SSAddIn.Application.EnableEvents = true;
					AddinUtilities.FinalReleaseComObject(objStartPoint);
					AddinUtilities.FinalReleaseComObject(objActiveWorksheet);
					if (objDesignerSetting.HasPivotedColumns())
					{
						DialogResult result2 = System.Windows.Forms.MessageBox.Show(Constants.KeyColumnIsRequiredString + System.Environment.NewLine + System.Environment.NewLine + Constants.PivotKeyIsRequiredString, Constants.notValidText);
					}
					else
					{
						// Non-pivot variant: the key message is followed by
						// Constants.InformationValid.
						DialogResult result3 = System.Windows.Forms.MessageBox.Show(Constants.KeyColumnIsRequiredString + System.Environment.NewLine + System.Environment.NewLine + Constants.InformationValid, Constants.notValidText);
					}
					return;
				// With non-unique keys a dedicated dialog explains the problem. It is owned by the
				// Excel window so it stays in front of Excel, and the window handle is released
				// after the dialog closes.
				case DesignerSettingsErrors.KeysNotUnique:
					Globals.SSAddIn.Application.ScreenUpdating = true;
					Globals.SSAddIn.Application.EnableEvents = true;
					AddinUtilities.FinalReleaseComObject(objStartPoint);
					AddinUtilities.FinalReleaseComObject(objActiveWorksheet);
					dlgKeyColumnIsMissing frmHandleKeyMissing = new dlgKeyColumnIsMissing();
                    var excelProcess = ExcelWorkbookUtilities.GetExcelWindow();
					DialogResult result = frmHandleKeyMissing.ShowDialog(excelProcess);
					excelProcess.ReleaseHandle();
					return;
				// Any other result lets the rebuild go on.
				default:
					break;
			}

			// Both tracking lists are cleared here and refilled once the new import and export
			// settings exist, so no entries from the old settings survive.
			objSSWorkbook.lstExportChangeTracking.Clear();
			objSSWorkbook.lstImportChangeTracking.Clear();

			// A protected sheet is unprotected with the password from the persisted settings. It
			// is protected again before the import dialog, around the post-import header restore,
			// and in the catch block.
			autoFilterEnabled = objActiveWorksheet.ProtectContents;
			if (autoFilterEnabled)
			{
				strPassword = objSSWorkbook.objPersistedDocSettings.ProtectionPassword;
				ExcelWorksheetUtilities.UnProtectWorksheet(objActiveWorksheet, strPassword);
			}
			// Clean up the import queries first.

			foreach (SSImportSetting objImportSetting in objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID))
			{
				// Workbook names of this designer setting's old imports are deleted only when
				// IsNameValid reports them, so a name that is already gone does not make Delete
				// fail.
				if (objSSWorkbook.objWB.IsNameValid(objImportSetting.GetDatabaseImportNameRangeName()))
				{
					objSSWorkbook.objWB.Names.Item(objImportSetting.GetDatabaseImportNameRangeName()).Delete();
				}
			}
			// Clean up the export/foreign key queries first.
			foreach (SSExportSetting objOldExportSetting in objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID))
			{
				// Each foreign key of an old export points at a lookup import whose ImportName is
				// the key's table written with periods. That import's name range, its
				// UserEditValue companion name and the import setting itself are all removed.
				foreach (SSForeignKey objLookup in objOldExportSetting.lstIntegrityCheck)
				{
					SSImportSetting objFKImportSetting = objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ImportName == objLookup.FKTable.AsStringWithPeriods());
					if (objFKImportSetting != null)
					{
                        if (objSSWorkbook.objWB.IsNameValid(objFKImportSetting.GetDatabaseImportNameRangeName()))
						{
                            objSSWorkbook.objWB.Names.Item(objFKImportSetting.GetDatabaseImportNameRangeName()).Delete();
						}
                        if (objSSWorkbook.objWB.IsNameValid(objFKImportSetting.GetDatabaseImportNameRangeName() + Constants.UserEditValue))
						{
                            objSSWorkbook.objWB.Names.Item(objFKImportSetting.GetDatabaseImportNameRangeName() + Constants.UserEditValue).Delete();
						}
						objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Remove(objFKImportSetting);
					}
				}
			}
			// Now remove the settings objects
			int intRemovedExportCount = objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.RemoveAll(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);
			int intRemovedExportdImportCount = objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.RemoveAll(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);
			((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("A1").Select();

            // Everything except ASCII letters, digits, spaces and hyphens is stripped;
            // "Sales.dbo.Order_Items" becomes "SalesdboOrderItems".
            Regex objRegEx = new Regex("[^a-zA-Z0-9 -]");
		    strImportExportName = objRegEx.Replace(strImportExportName, "");
			//Start name with a character instead of number
			if (strImportExportName.Length < 2)
			{
				// A name under two characters gets the Constants.ImportString prefix, so the
				// first-character checks below have text to test.
				strImportExportName = Constants.ImportString + strImportExportName;
			}
			// The first character, lowercased, is tested against Constants.OrString and
			// Constants.AndString. On a match the name gets the Constants.ImportString prefix.
			if (strImportExportName.Substring(0, 1).ToLower().Contains(Constants.OrString) || strImportExportName.Substring(0, 1).ToLower().Contains(Constants.AndString))
			{
				strImportExportName = Constants.ImportString + strImportExportName;
			}
			// int.TryParse on one character succeeds only for a digit, so a name such as
			// "2024Sales" gets the Constants.NumberAtStartNotAllowedString prefix.
			if (int.TryParse(strImportExportName.Substring(0, 1), out var val))
			{
				strImportExportName = Constants.NumberAtStartNotAllowedString + strImportExportName;
			}
			// Candidates get suffixes 1, 2, 3 and so on until no import setting has that name. If
			// "SalesdboOrders" and "SalesdboOrders1" are taken, the loop ends at
			// "SalesdboOrders2".
			int intIncrementName;
			var strNewImpExpName = strImportExportName;
			intIncrementName = 1;
			while (objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => (x.ImportName ?? "") == (strNewImpExpName ?? "")) != null)
			{
				strNewImpExpName = strImportExportName + intIncrementName.ToString();
                intIncrementName += 1;
			}
			// The candidate is used only when the base name is taken. If the base is free, the
			// loop never ran and the candidate equals the base anyway.
			if (objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ImportName == strImportExportName) != null)
			{
                strImportExportName = strNewImpExpName;
			}
			string strSQL = "";
			// Plain query: one select item per shown column, in ColumnOrder. A column with a
			// lookup selects the lookup's text SQL under the custom column name. A formula column
			// gets Constants.AsString plus a running number, and any other column is aliased by
			// its custom name.
			if (objDesignerSetting.HasPivotedColumns() == false)
			{
				strSQL = "SELECT" + System.Environment.NewLine;
				// The counter numbers formula columns from 0 in shown order, so each one gets a
				// distinct alias.
				int intCounter = 0;
				foreach (SSDesignerColumn objColumn in lstShownSettings)
				{
					var objLookup = objDesignerSetting.lstColumnLookups.Find(x => objColumn.DatabaseColumnInfo.DatabaseColumnName == x.DatabaseColumnName);
					if (objLookup == null)
					{
						strSQL += "[" + objDesignerSetting.MappedToTable + Constants.FullStopString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.FromTestString;
						if (objColumn.IsFormulaColumn)
						{
                            strSQL += Constants.AsString + intCounter.ToString() + Constants.FromTestString;
                            intCounter += 1;
						}
						else
						{
							strSQL += Constants.SpaceString + objColumn.CustomColumnName + Constants.FromTestString;
						}
					}
					else
					{
						strSQL += Constants.HasTextString + objLookup.GetLookupTextSQL() + Constants.SpaceString + objColumn.CustomColumnName + Constants.FromTestString;
					}
                    // A comma follows every item except the last shown column, so the list ends
                    // cleanly before FROM.
                    if (objColumn != lstShownSettings.Last())
					{
						strSQL += Constants.CommaString;
					}
					strSQL += System.Environment.NewLine;
				}
				// The table is aliased to its own name, so the table-qualified column references
				// above and the join conditions below resolve against it.
				strSQL += "FROM " + System.Environment.NewLine + "[" + objDesignerSetting.MappedToDatabase + Constants.FullStopString + objDesignerSetting.MappedToSchema + Constants.FullStopString + objDesignerSetting.MappedToTable + Constants.AsString + objDesignerSetting.MappedToTable + Constants.FromTestString + System.Environment.NewLine;
                // Each database lookup adds a LEFT OUTER JOIN on table column = alias key field,
                // so rows whose value has no match in the lookup table are still returned. A
                // non-empty FilterSQL is appended after Constants.TVFString.
                List<SSDesignerColumnLookup> lst_Column_Lookups = objDesignerSetting.lstColumnLookups.FindAll(x => x.LookupType == LookupTypes.Database);
			    if (lst_Column_Lookups.Count > 0)
				{
					foreach (var objLookup in lst_Column_Lookups)
					{
						String strAlias = objLookup.GetLookupAlias();
						strSQL += "LEFT OUTER JOIN" + System.Environment.NewLine + Constants.SpaceString + objLookup.LookupInDatabase + Constants.FullStopString + objLookup.LookupTable.Schema + Constants.FullStopString + objLookup.LookupTable.Name + Constants.FromTestString + (objLookup.FilterSQL.Length > 0 ? Constants.TVFString + objLookup.FilterSQL : "") + Constants.AsString + strAlias + Constants.ONString + objDesignerSetting.MappedToTable + Constants.FullStopString + objLookup.DatabaseColumnName + Constants.EqualsString + strAlias + Constants.FullStopString + objLookup.LookupTableKeyField + Constants.SpaceString + System.Environment.NewLine;
					}
				}
				// The WHERE text comes from the column filters joined by FilterOperator. It starts
				// from the base condition built from Constants.WHEREString, the table name and
				// Constants.IsNullPart, and OnlyAllowInserts is passed through.
				strSQL += GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, objDesignerSetting.lstFilterSettings, objDesignerSetting.FilterOperator, Constants.WHEREString + objDesignerSetting.MappedToTable + Constants.IsNullPart, objDesignerSetting.OnlyAllowInserts);
				// ORDER BY is built from the sort settings and gets the database lookups and table
				// name so it can refer to the joined aliases.
				strSQL += GenerateORDERBYFromSorting(objDesignerSetting.lstSortSettings, lst_Column_Lookups, objDesignerSetting.MappedToTable);
			}
			else
			{
				// Pivot query: the pivoted values and MAX aggregate are cast to float when the
				// pivot value column is numeric and to the NVarcharMax type otherwise, so all
				// pivoted columns share one type.
				string strWhereCastType = "";
				if (objDesignerSetting.GetPivotValueColumn().ColumnIsNumber())
				{
					strWhereCastType = Constants.FloatString;
				}
				else
				{
					strWhereCastType = Constants.NVarcharMaxString;
				}
				//Build up pivot here.
				String strPivotedColumnHeaders = "";
				String strAliasedPivotColumns = "";
				// Two lists run in step: the bracketed keys for the pivot's FOR ... IN list, and a
				// cast select item per key. Both are comma-separated with no trailing comma, so
				// three keys give "[k1],[k2],[k3]".
				foreach (var objPivotInfo in objDesignerSetting.lstPivotedColumns)
				{
					strPivotedColumnHeaders += "[" + objPivotInfo.DatabaseKey + "]";
					strAliasedPivotColumns += Constants.HasTextString + strWhereCastType + Constants.OpeningBracketString + objPivotInfo.DatabaseKey + Constants.CharReplacerString + objPivotInfo.DatabaseKey + "]";
					if (objPivotInfo != objDesignerSetting.lstPivotedColumns.Last())
					{
						strPivotedColumnHeaders += Constants.CommaString;
						strAliasedPivotColumns += Constants.CommaString;
					}
				}

				String strPivotColumns = "";
                // Every non-value shown column is listed here. Keys are selected plainly or
                // through lookup text, and others are cast by their own type. Each item ends with
                // a comma and newline, so this list always runs straight into the aliased pivot
                // columns.
                foreach (var objColumn in lstShownSettings.FindAll(x=>x.IsPivotValueColumn(objDesignerSetting) == false))
				{
					if (objColumn.IsKeyColumn)
					{
						var lst_Pivot_lookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == objColumn.DatabaseColumnInfo.DatabaseColumnName);
						if (lst_Pivot_lookup == null)
						{
							strPivotColumns += Constants.PipesString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.FromTestString;
						}
						else
						{
							strPivotColumns += Constants.HasTextString + lst_Pivot_lookup.GetLookupTextSQL() + Constants.SpaceString + objColumn.CustomColumnName + Constants.FromTestString;
						}
					}
					else
					{
						String strCastType = "";
						if (objColumn.ColumnIsNumber())
						{
							strCastType = Constants.FloatString;
						}
						else
						{
							strCastType = Constants.NVarcharMaxString;
						}
						strPivotColumns += Constants.HasTextString + strCastType + Constants.ASString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.CharReplacerString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.FromTestString;
					}
					strPivotColumns += Constants.CommaString + System.Environment.NewLine;
				}
				// Pivot value columns are listed last, comma-separated only between items. The
				// final statement adds a joining comma only when this list is longer than two
				// characters.
				String strPivotValueColumns = "";
                List<SSDesignerColumn> lstPivotValueColumns = lstShownSettings.FindAll(x => x.IsPivotValueColumn(objDesignerSetting));
                foreach (var objColumn in lstPivotValueColumns)
				{
					if (objColumn.IsKeyColumn)
					{
						var objLookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == objColumn.DatabaseColumnInfo.DatabaseColumnName);
						if (objLookup == null)
						{
							strPivotValueColumns += Constants.PipesString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.FromTestString;
						}
						else
						{
							strPivotValueColumns += Constants.HasTextString + objLookup.GetLookupTextSQL() + Constants.SpaceString + objColumn.CustomColumnName + Constants.FromTestString;
						}
					}
					else
					{
						String strCastType = "";
						if (objColumn.ColumnIsNumber())
						{
							strCastType = Constants.FloatString;
						}
						else
						{
							strCastType = Constants.NVarcharMaxString;
						}
						strPivotValueColumns += Constants.HasTextString + strCastType + Constants.ASString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.CharReplacerString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.FromTestString;
					}
					if (objColumn != lstPivotValueColumns.Last())
					{
						strPivotValueColumns += Constants.CommaString + System.Environment.NewLine;
					}
				}
                // In the pivot query each database lookup is aliased by its bracketed column name
                // and joined on the unqualified column name, unlike the table-qualified join in
                // the plain query.
                List<SSDesignerColumnLookup> lstPivotLookups = objDesignerSetting.lstColumnLookups.FindAll(x => x.LookupType == LookupTypes.Database);
				String strPivotJoins = "";
				foreach (var objLookup in lstPivotLookups)
				{
					String strAlias = "[" + objLookup.DatabaseColumnName + "]";
					strPivotJoins += "LEFT OUTER JOIN" + System.Environment.NewLine + Constants.SpaceString + objLookup.LookupInDatabase + Constants.FullStopString + objLookup.LookupTable.Schema + Constants.FullStopString + objLookup.LookupTable.Name + Constants.FromTestString + (objLookup.FilterSQL.Length > 0 ? Constants.TVFString + objLookup.FilterSQL : "") + Constants.AsString + strAlias + Constants.ONString + objLookup.DatabaseColumnName + Constants.EqualsString + strAlias + Constants.FullStopString + objLookup.LookupTableKeyField + Constants.SpaceString + System.Environment.NewLine;
				}
				// The key columns form a comma-separated list, using lookup text for keys that
				// have a lookup, and it is placed right after the WHERE text in the final
				// statement.
				String strKeyColumns = "";
                var keyColumns = lstShownSettings.FindAll(x => x.IsKeyColumn);
				foreach (var objColumn in keyColumns)
				{
					var objLookup = objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == objColumn.DatabaseColumnInfo.DatabaseColumnName);
					if (objLookup == null)
					{
						strKeyColumns += Constants.PipesString + objColumn.DatabaseColumnInfo.DatabaseColumnName + Constants.FromTestString;
					}
					else
					{
						strKeyColumns += Constants.HasTextString + objLookup.GetLookupTextSQL();
					}
					if (objColumn != keyColumns.Last())
					{
						strKeyColumns += Constants.CommaString;
						strKeyColumns += System.Environment.NewLine;
					}
				}
				// Filters on the pivot value column are left out, because its values are spread
				// over the pivoted columns. The base condition is empty, unlike in the plain
				// query.
				String strWhereClause = GenerateWHEREFromDesignerFilters(objDesignerSetting.lstColumnSettings, objDesignerSetting.lstFilterSettings.FindAll(x => !x.FilterColumn.IsPivotValueColumn(objDesignerSetting)).ToList(), objDesignerSetting.FilterOperator, "", objDesignerSetting.OnlyAllowInserts);
				// Sorting refers to Constants.ResolverString instead of the table name.
				String strOrderByClause = GenerateORDERBYFromSorting(objDesignerSetting.lstSortSettings, lstPivotLookups, Constants.ResolverString);
				// The parts are joined in this order: select prefix and source table, the PIVOT of
				// MAX over the cast value FOR the pivot key IN the header list, the resolver text,
				// then the outer SELECT of non-value columns, pivoted columns and value columns,
				// then FROM, joins, WHERE, key columns and ORDER BY.
				strSQL += Constants.SELECTString + System.Environment.NewLine + Constants.FROMString + objDesignerSetting.MappedToDatabase + Constants.FullStopString + objDesignerSetting.MappedToSchema + Constants.FullStopString + objDesignerSetting.MappedToTable + Constants.FromTestString + System.Environment.NewLine + "A PIVOT (MAX" + System.Environment.NewLine + strWhereCastType + Constants.OpeningBracketString + objDesignerSetting.PivotValueColumn + Constants.ForString + objDesignerSetting.PivotKeyColumn + Constants.OpeningBracketString + strPivotedColumnHeaders + Constants.ClosingBracketString + System.Environment.NewLine + Constants.PivotResolverString + System.Environment.NewLine + "SELECT" + System.Environment.NewLine + strPivotColumns + strAliasedPivotColumns + ((strPivotValueColumns.Length > 2) ? "," : "") + System.Environment.NewLine + strPivotValueColumns + System.Environment.NewLine + Constants.FROMString + System.Environment.NewLine + strPivotJoins + strWhereClause + Constants.SpaceString + System.Environment.NewLine + strKeyColumns + System.Environment.NewLine + strOrderByClause;
			}

			// Offsets 0 and 0 give the address of UpperLeftCell itself, in the form the import
			// setting stores as its insert cell.
			string strDestination = ExcelWorksheetUtilities.MoveRangeAddress(objActiveWorksheet, objDesignerSetting.UpperLeftCell, 0, 0);
			// The import writes a header row at the table's top-left cell and runs the SQL against
			// MappedToDatabase. It is tagged with the designer setting ID so the next rebuild
			// finds and removes it.
			SSImportSetting objNewSSImport = new SSImportSetting();
			objNewSSImport.ImportName = strImportExportName;
			objNewSSImport.CreatedBySSDesignerSettingID = objDesignerSetting.SSDesignerSettingID;
			objNewSSImport.InsertIntoCell = strDestination;
			objNewSSImport.ManagedSheetName = objDesignerSetting.ManagedSheetName;
			objNewSSImport.InsertHeaderRow = true;
			objNewSSImport.SQLQueryText = strSQL;
			objNewSSImport.DefaultDatabase = objDesignerSetting.MappedToDatabase;
			objNewSSImport.AutoSizeExcelTable = objDesignerSetting.AutoSizeExcelTable;

			// Once added, the import's name counts as taken for later uniqueness checks. The
			// progress dialog below finds the import by this name.
			objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Add(objNewSSImport);
			var lst_Col_Mapping = new List<SSColumnMapping>();
			// now build up columns for export

			int mydgItemColCount = 0;
			// The header width counts the pivot value column as its pivoted entries. With 4 shown
			// columns and 3 pivoted entries it is 4 + 3 - 1 = 6.
			if (objDesignerSetting.HasPivotedColumns())
			{
				mydgItemColCount = lstShownSettings.Count + intCountOfPivotedColumns - 1;
			}
			else
			{
				mydgItemColCount = lstShownSettings.Count;
			}
			// The export range spans the header row: for upper-left B3 and a width of 4 it is B3,
			// a colon, and the address MoveRangeAddress gives three columns to the right.
			string strInsertLocationReferenceRange = objDesignerSetting.UpperLeftCell + Constants.ColonString + ExcelWorksheetUtilities.MoveRangeAddress(objActiveWorksheet, objDesignerSetting.UpperLeftCell, mydgItemColCount - 1, 0);

			// A mapping is built for every column setting, shown or not, so the export knows about
			// hidden and pivot-key columns too.
			foreach (var objDesignerColumnSettings in objDesignerSetting.lstColumnSettings)
			{
				SSColumnMapping objNewColMap = new SSColumnMapping();

				// For varchar and nvarchar the length comes from Precision and Scale. For other
				// types, a Length above 1 is halved when the type's enum name starts with "sql_"
				// in any case (40 gives 20), and otherwise used as it is.
				if (objDesignerColumnSettings.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Varchar || objDesignerColumnSettings.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Nvarchar)
				{
					objNewColMap.ColumnLength = objDesignerColumnSettings.DatabaseColumnInfo.Precision;
					objNewColMap.ColumnLengthScale = objDesignerColumnSettings.DatabaseColumnInfo.Scale;
				}
				else
				{
					if (objDesignerColumnSettings.DatabaseColumnInfo.Length > 1)
					{
						var colType = objDesignerColumnSettings.DatabaseColumnInfo.ColumnType;
						if (colType.ToString().Substring(0, 4).ToLower() == "sql_")
						{
							objNewColMap.ColumnLength = objDesignerColumnSettings.DatabaseColumnInfo.Length / 2;
						}
						else
						{
							objNewColMap.ColumnLength = objDesignerColumnSettings.DatabaseColumnInfo.Length;
						}
					}
					else
					{
						objNewColMap.ColumnLength = objDesignerColumnSettings.DatabaseColumnInfo.Length;
					}
					
				}
				objNewColMap.IsKeyColumn = objDesignerColumnSettings.IsKeyColumn;
				objNewColMap.ColumnType = objDesignerColumnSettings.DatabaseColumnInfo.ColumnType;
				objNewColMap.DatabaseColumnName = objDesignerColumnSettings.DatabaseColumnInfo.DatabaseColumnName;
				objNewColMap.IsNullable = objDesignerColumnSettings.DatabaseColumnInfo.IsNullable;
				objNewColMap.IsReadOnly = objDesignerColumnSettings.IsReadOnly;
				objNewColMap.IsFormulaColumn = objDesignerColumnSettings.IsFormulaColumn;
				objNewColMap.HasDefaultValue = objDesignerColumnSettings.DatabaseColumnInfo.HasDefaultValue;
				objNewColMap.UserDefinedDefaultValue = objDesignerColumnSettings.UserDefinedDefaultValue;
				// Shown and formula columns get an absolute sheet column: start column 3 with
				// table index 2 gives 4. The four audit column names win first. After them,
				// read-only non-key columns are unused unless they are formulas, and everything
				// else maps to its SQL query when one is set, or else to the spreadsheet.
				if (objDesignerColumnSettings.ShowColumn || objDesignerColumnSettings.IsFormulaColumn)
				{
					objNewColMap.AbsoluteSheetColumnIndex = intColumnNotTrimmed + objDesignerSetting.GetExcelTableIndexForColumn(objDesignerColumnSettings) - 1;
					objNewColMap.SpreadsheetColumnName = objDesignerColumnSettings.CustomColumnName;

					if (objDesignerSetting.ModifiedByColumnName == objDesignerColumnSettings.DatabaseColumnInfo.DatabaseColumnName)
					{
						objNewColMap.MappingType = MappingTypes.ModifiedBy;
					}
					else if (objDesignerSetting.ModifiedDateColumnName == objDesignerColumnSettings.DatabaseColumnInfo.DatabaseColumnName)
					{
						objNewColMap.MappingType = MappingTypes.ModifiedDateTime;
					}
					else if (objDesignerSetting.CreatedByColumnName == objDesignerColumnSettings.DatabaseColumnInfo.DatabaseColumnName)
					{
						objNewColMap.MappingType = MappingTypes.CreatedBy;
					}
					else if (objDesignerSetting.CreatedDateColumnName == objDesignerColumnSettings.DatabaseColumnInfo.DatabaseColumnName)
					{
						objNewColMap.MappingType = MappingTypes.CreatedDateTime;
					}
					else
					{
						if (objDesignerColumnSettings.IsReadOnly && objDesignerColumnSettings.IsKeyColumn == false)
						{
							if (objDesignerColumnSettings.IsFormulaColumn == false)
							{
								objNewColMap.MappingType = MappingTypes.UnusedDBColumn;
							}
							else
							{
								if (objDesignerColumnSettings.MappedToSQLQuery.Length > 0)
								{
									objNewColMap.MappingType = MappingTypes.MapToSQLQuery;
									objNewColMap.MappedToSQLQuery = objDesignerColumnSettings.MappedToSQLQuery;
								}
								else
								{
									objNewColMap.MappingType = MappingTypes.MapToSpreadsheet;
								}
							}
						}
						else
						{
							if (objDesignerColumnSettings.MappedToSQLQuery.Length > 0)
							{
								objNewColMap.MappingType = MappingTypes.MapToSQLQuery;
								objNewColMap.MappedToSQLQuery = objDesignerColumnSettings.MappedToSQLQuery;
							}
							else
							{
								objNewColMap.MappingType = MappingTypes.MapToSpreadsheet;
							}
						}
					}
				}
				else
				{
					// Hidden non-formula columns keep sheet index 0 and an empty name, which no
					// real sheet column (numbered from 1) can match. They map to their SQL query
					// if set, to the pivot key when they are the pivot key column, and otherwise
					// are unused.
					if (objDesignerColumnSettings.MappedToSQLQuery.Length > 0)
					{
						objNewColMap.MappingType = MappingTypes.MapToSQLQuery;
						objNewColMap.MappedToSQLQuery = objDesignerColumnSettings.MappedToSQLQuery;
					}
					else if (objDesignerSetting.PivotKeyColumn == objDesignerColumnSettings.DatabaseColumnInfo.DatabaseColumnName)
					{
						objNewColMap.MappingType = MappingTypes.PivotKeyColumn;
						objNewColMap.AbsoluteSheetColumnIndex = 0;
						objNewColMap.SpreadsheetColumnName = "";
					}
					else
					{
						objNewColMap.AbsoluteSheetColumnIndex = 0;
						objNewColMap.MappingType = MappingTypes.UnusedDBColumn;
						objNewColMap.SpreadsheetColumnName = "";
					}
				}
				lst_Col_Mapping.Add(objNewColMap);
			}
			// The refreshed flag is set false before the import below runs.
			objSSWorkbook.IsImportDataRefreshedAfterExportModified = false;
			List<SSColumnInfo> lstSpreadsheetColumns = new List<SSColumnInfo>();
			// This one-row array holds the header texts. It is written into the export's full
			// range, whose width is computed the same way, after the export setting is stored.
			object[,] dgItemText;
			if (objDesignerSetting.HasPivotedColumns())
			{
				// The value column's pivoted headers fill positions from its own index, each
				// placed by its list position, while later columns shift right by Count - 1. Shown
				// [Id, Name, Value, Note] with 3 pivoted entries give Id 0, Name 1, pivoted 2 to
				// 4, and Note 5.
				dgItemText = new object[1, lstShownSettings.Count + intCountOfPivotedColumns - 1];
				//We need to store the pivoted columns here.
				foreach (SSDesignerColumn columnSetting in lstShownSettings)
				{
					SSColumnMapping mappingInfo = lst_Col_Mapping.Find(x => x.DatabaseColumnName == columnSetting.DatabaseColumnInfo.DatabaseColumnName);
					int columnSettingIndex = lstShownSettings.IndexOf(columnSetting);

					if (objDesignerSetting.IsPivotValueColumn(columnSetting))
					{
						foreach (SSPivotedColumnInfo objPivotedColumn in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
						{
							int pivotedColumnIndex = objDesignerSetting.lstPivotedColumns.IndexOf(objPivotedColumn);
							dgItemText[0, columnSettingIndex + pivotedColumnIndex] = objPivotedColumn.ExcelColumnName;
							lstSpreadsheetColumns.Add(new SSColumnInfo()
							{
                                ColumnIndex = mappingInfo.AbsoluteSheetColumnIndex + pivotedColumnIndex, 
                                ColumnName = objPivotedColumn.ExcelColumnName
							});
						}

						continue;
					}
					// Columns after the pivot value column are pushed right by the extra pivoted
					// columns. Here the stored ColumnIndex is the 1-based position in the header
					// array.
					if (columnSettingIndex > lstShownSettings.IndexOf(objDesignerSetting.GetPivotValueColumn()))
					{
						columnSettingIndex = columnSettingIndex + (intCountOfPivotedColumns - 1);
					}
					dgItemText[0, columnSettingIndex] = columnSetting.CustomColumnName;
					lstSpreadsheetColumns.Add(new SSColumnInfo() { 
                        ColumnIndex = columnSettingIndex + 1,
                        ColumnName = columnSetting.CustomColumnName
					});

				}
			}
			else
			{
				// Without pivoting, each header sits at its shown index, and ColumnIndex is the
				// absolute sheet column from the column's mapping.
				dgItemText = new object[1, lstShownSettings.Count];

				foreach (SSDesignerColumn columnSetting in lstShownSettings)
				{
					var mappingInfo = lst_Col_Mapping.Find(x => x.DatabaseColumnName == columnSetting.DatabaseColumnInfo.DatabaseColumnName);
					int columnSettingIndex = lstShownSettings.IndexOf(columnSetting);
					dgItemText[0, columnSettingIndex] = columnSetting.CustomColumnName;
					lstSpreadsheetColumns.Add(new SSColumnInfo() { 
						ColumnIndex = mappingInfo.AbsoluteSheetColumnIndex,
						ColumnName = columnSetting.CustomColumnName
					});
				}
			}
			// Tables are deleted from the last index down to 1, because deleting from the front
			// would renumber the ones not yet visited.
			if (ForceExcelTableRecreate)
			{
				for (int i = objActiveWorksheet.ListObjects.Count; i >= 1; i += -1)
				{
					objActiveWorksheet.ListObjects.get_Item(i).Delete();
				}
				// When an earlier export existed, a range built from the top-left cell and the old
				// column count is cleared before the new table is laid out.
				if (intCountOfPreviousColumns > 0)
				{
					objActiveWorksheet.Range[ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed) + intRowNotTrimmed + Constants.ColonString + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed + intCountOfPreviousColumns - 1) + ""].Clear();
				}
				// The header-row cell just right of the new table is emptied: start column 3 with
				// 5 columns clears column 8.
				objActiveWorksheet.Range[objActiveWorksheet.Cells[objStartPoint.Row, intColumnNotTrimmed + lstSpreadsheetColumns.Count], objActiveWorksheet.Cells[objStartPoint.Row, intColumnNotTrimmed + lstSpreadsheetColumns.Count]].Value2 = "";
				//now at this point ... create a new Excel table.
				Excel.Range objTableRange = objActiveWorksheet.Range[objActiveWorksheet.Cells[objStartPoint.Row, intColumnNotTrimmed], objActiveWorksheet.Cells[objStartPoint.Row + 1, intColumnNotTrimmed + lstSpreadsheetColumns.Count - 1]];
				// The new table covers the header row plus one data row and is as wide as the
				// spreadsheet column list. xlYes marks the first row as headers. The returned
				// table object is released at once, and later code reaches the table through
				// objStartPoint.ListObject.
				AddinUtilities.FinalReleaseComObject(objActiveWorksheet.ListObjects.Add(Excel.XlListObjectSourceType.xlSrcRange, objTableRange, Type.Missing, Excel.XlYesNoGuess.xlYes, Type.Missing));
				AddinUtilities.FinalReleaseComObject(objTableRange);
				// Each shown column gets number formatting. A pivot value column is formatted on
				// each pivoted table column from its index onward. Key, read-only and audit
				// columns get dark gray data text.
				foreach (SSDesignerColumn objDesignerColumnSetting in lstShownSettings)
				{
					var objColMapping = lst_Col_Mapping.Find(x => x.DatabaseColumnName == objDesignerColumnSetting.DatabaseColumnInfo.DatabaseColumnName);
					int intIndex = objDesignerSetting.GetExcelTableIndexForColumn(objDesignerColumnSetting);
					if (objDesignerSetting.IsPivotValueColumn(objDesignerColumnSetting))
					{
						foreach (SSPivotedColumnInfo objPivColInfo in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
						{
							int intPivIndex = intIndex + objDesignerSetting.lstPivotedColumns.IndexOf(objPivColInfo);
							SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intPivIndex);
						}
						continue;
					}
					SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intIndex);
					if (objDesignerColumnSetting.IsKeyColumn || objDesignerColumnSetting.IsReadOnly || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime)
					{
						objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
					}
				}
			}
			else
			{
				// For database setting changes, surplus columns are deleted from the end backwards
				// so indexes stay valid, or missing positions are appended. With 4 old columns, 6
				// new ones and start column 2, positions 5 and 6 are added and mapped through
				// sheet columns 6 and 7.
				if (excelTableChange.ColumnChange == SSExcelTableChanges.ColumnChangeType.DatabaseSettingChanges)
				{
					if (intCountOfPreviousColumns > intCountOfColumns)
					{
						for (int intColumn = intCountOfPreviousColumns; intColumn > intCountOfColumns; intColumn += -1)
						{
							objStartPoint.ListObject.ListColumns.get_Item(intColumn).Delete();
						}
					}
					else
					{
						//Add new column
						for (int intColumn = intCountOfPreviousColumns + 1; intColumn <= intCountOfColumns; intColumn++)
						{
							SSColumnMapping objColMapping = lst_Col_Mapping.Find(x => x.AbsoluteSheetColumnIndex == intColumnNotTrimmed + intColumn - 1);
							SSDesignerColumn objDesignerColumnSetting = objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objColMapping.DatabaseColumnName);

							objStartPoint.ListObject.ListColumns.Add(intColumn);
							SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intColumn);
							if (objDesignerColumnSetting.IsReadOnly)
							{
								objStartPoint.ListObject.ListColumns.get_Item(intColumn).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
							}
							else
							{
								objStartPoint.ListObject.ListColumns.get_Item(intColumn).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
							}
						}
					}
				}
				else
				{
					// Every other change kind needs an existing table at the start cell.
					// ShowAllData first removes any filtering, so all rows are visible while
					// columns are edited.
					if (objStartPoint.ListObject != null)
					{
						if (objStartPoint.ListObject.AutoFilter != null)
						{
							objStartPoint.ListObject.AutoFilter.ShowAllData();
						}
						switch (excelTableChange.ColumnChange)
						{
							// Column data changes leave the table layout alone, and the import
							// below fills in the values.
							case SSExcelTableChanges.ColumnChangeType.UpdateAllColumnData:
								break;

                                case SSExcelTableChanges.ColumnChangeType.InsertColumn:
                                {
                                    //Just add a column
                                    Excel.ListColumn newInserted_Col = objStartPoint.ListObject.ListColumns.Add(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1);
                                    // Inserting at table position 1 shifts the old start cell
                                    // right, so objStartPoint is fetched again to refer to
                                    // UpperLeftCell. Table position is sheet column - start column
                                    // + 1; sheet column 5 with start column 3 gives 3.
                                    if (excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1 == 1)
                                    {
                                        AddinUtilities.FinalReleaseComObject(objStartPoint);
                                        objStartPoint = (Microsoft.Office.Interop.Excel.Range)objActiveWorksheet.get_Range(objDesignerSetting.UpperLeftCell);
                                    }
                                    objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).Range.ClearFormats();
                                    SSColumnMapping insertedColMapping = lst_Col_Mapping.Find(x => x.AbsoluteSheetColumnIndex == excelTableChange.CurrentExcelColumnIndex);
                                    SSDesignerColumn newInsertedExcelColumn = lstShownSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == insertedColMapping.DatabaseColumnName);
                                    SetupColumnNumberFormatting(newInsertedExcelColumn, objStartPoint, excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1);
                                    if (newInsertedExcelColumn.IsKeyColumn || newInsertedExcelColumn.IsReadOnly || insertedColMapping.MappingType == MappingTypes.CreatedBy || insertedColMapping.MappingType == MappingTypes.CreatedDateTime || insertedColMapping.MappingType == MappingTypes.ModifiedBy || insertedColMapping.MappingType == MappingTypes.ModifiedDateTime)
                                    {
                                        objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                        break;
                                    }
                                    objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                    break;
                                }

                                // Data validation is removed across all table columns, from the
                                // header row to the sheet's last row, before the column goes, when
                                // lookups exist. Deleting position 1 removes the start cell, so
                                // objStartPoint is fetched again.
                                case SSExcelTableChanges.ColumnChangeType.RemovedColumn:
                                    if (objDesignerSetting.lstColumnLookups.Count > 0)
                                    {
                                        objActiveWorksheet.get_Range(ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed) + intRowNotTrimmed + Constants.ColonString + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed + intCountOfColumns - 1) + objActiveWorksheet.Rows.Count).Validation.Delete();
                                    }
                                    objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).Delete();
                                    if (excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1 == 1)
                                    {
                                        AddinUtilities.FinalReleaseComObject(objStartPoint);
                                        objStartPoint = objActiveWorksheet.get_Range(objDesignerSetting.UpperLeftCell);
                                        //get the first cell as start row
                                    }
                                    break;

                                // Marking a column read-only or editable only recolors its data
                                // text: dark gray for read-only, black for editable.
                                case SSExcelTableChanges.ColumnChangeType.MarkColumnReadOnly:
                                    objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                    break;

                                case SSExcelTableChanges.ColumnChangeType.MarkColumnEditable:
                                    objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                    break;

                                // Data type and SQL command changes recolor every shown column
                                // from the fresh mappings, using the same dark-gray rule as the
                                // recreate path.
                                case SSExcelTableChanges.ColumnChangeType.DataTypeChanged:
                                case SSExcelTableChanges.ColumnChangeType.SQLCommandChanged:
                                    foreach (SSDesignerColumn objDesignerColumnSetting in lstShownSettings)
                                    {
                                        var objColMapping = lst_Col_Mapping.Find(x => x.DatabaseColumnName == objDesignerColumnSetting.DatabaseColumnInfo.DatabaseColumnName);
                                        int intIndex = objDesignerSetting.GetExcelTableIndexForColumn(objDesignerColumnSetting);
                                        if (objDesignerColumnSetting.IsKeyColumn || objDesignerColumnSetting.IsReadOnly || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime)
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                        }
                                        else
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                        }
                                    }
                                    break;

                                // Pivot value columns clear and reformat the data body of each
                                // pivoted table column, then skip the rest of the loop body.
                                case SSExcelTableChanges.ColumnChangeType.ReplaceColumn:
                                    foreach (SSDesignerColumn objDesignerColumnSetting in lstShownSettings)
                                    {
                                        int intIndex = objDesignerSetting.GetExcelTableIndexForColumn(objDesignerColumnSetting);
                                        var objColMapping = lst_Col_Mapping.Find(x => x.DatabaseColumnName == objDesignerColumnSetting.DatabaseColumnInfo.DatabaseColumnName);
                                        if (objDesignerSetting.IsPivotValueColumn(objDesignerColumnSetting))
                                        {
                                            foreach (var objPivotedInfo in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
                                            {
                                                int intPivotIndex = intIndex + objDesignerSetting.lstPivotedColumns.IndexOf(objPivotedInfo);
                                                object removeFormats = objStartPoint.ListObject.ListColumns.get_Item(intPivotIndex).DataBodyRange.ClearFormats();
                                                SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intPivotIndex);
                                            }
                                            continue;
                                        }
                                        // Key and audit columns add no table column. Every other
                                        // shown column that the table has no column for yet
                                        // appends one at the end before its formats are reset.
                                        if (!objColMapping.IsKeyColumn && objColMapping.MappingType != MappingTypes.CreatedBy && objColMapping.MappingType != MappingTypes.CreatedDateTime && objColMapping.MappingType != MappingTypes.ModifiedBy)
                                        {
                                            if (objColMapping.MappingType != MappingTypes.ModifiedDateTime && objStartPoint.ListObject.ListColumns.Count < intIndex)
                                            {
                                                objStartPoint.ListObject.ListColumns.Add();
                                            }
                                        }
                                        
                                        // Formats are cleared before new number formatting is
                                        // applied, so no format from the replaced column lingers.
                                        object removeFormats2 = objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.ClearFormats();
                                        SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intIndex);
                                        if (objDesignerColumnSetting.IsKeyColumn || objDesignerColumnSetting.IsReadOnly || objColMapping.MappingType == MappingTypes.CreatedBy || objColMapping.MappingType == MappingTypes.CreatedDateTime || objColMapping.MappingType == MappingTypes.ModifiedBy || objColMapping.MappingType == MappingTypes.ModifiedDateTime)
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                        }
                                        else
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                        }
                                    }
                                    break;

                                // Surplus columns are deleted from the end backwards. Every
                                // remaining column then has formats cleared over its whole range,
                                // header included, before it is formatted again, and each
                                // non-pivot column gets dark gray data text.
                                case SSExcelTableChanges.ColumnChangeType.ReplaceAllColumns:
                                    for (int j = intCountOfPreviousColumns; j > intCountOfColumns; j += -1)
                                    {
                                        objStartPoint.ListObject.ListColumns.get_Item(j).Delete();
                                    }
                                    foreach (SSDesignerColumn objDesignerColumnSetting in lstShownSettings)
                                    {
                                        int intIndex = objDesignerSetting.GetExcelTableIndexForColumn(objDesignerColumnSetting);
                                        var objColMapping = lst_Col_Mapping.Find(x => x.DatabaseColumnName == objDesignerColumnSetting.DatabaseColumnInfo.DatabaseColumnName);
                                        if (objDesignerSetting.IsPivotValueColumn(objDesignerColumnSetting))
                                        {
                                            foreach (var objPivotedInfo in objDesignerSetting.lstPivotedColumns.OrderBy(x => x.ExcelColumnOrder))
                                            {
                                                int intPivotIndex = intIndex + objDesignerSetting.lstPivotedColumns.IndexOf(objPivotedInfo);
                                                object removePivotFormats = objStartPoint.ListObject.ListColumns.get_Item(intPivotIndex).Range.ClearFormats();
                                                SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intPivotIndex);
                                            }
                                            continue;
                                        }
                                        object removeColumnFormats = objStartPoint.ListObject.ListColumns.get_Item(intIndex).Range.ClearFormats();
                                        SetupColumnNumberFormatting(objDesignerColumnSetting, objStartPoint, intIndex);
                                        objStartPoint.ListObject.ListColumns.get_Item(intIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                    }
                                    break;

                                // From and to are table positions. Validation and any formats
                                // below the table are cleared first. With header row 5 and 10 data
                                // rows, clearing starts at row 5 + 10 + 1 = 16.
                                case SSExcelTableChanges.ColumnChangeType.MovedColumn:
                                {
                                    int intFrom = excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1;
                                    int intTo = excelTableChange.NewExcelColumnIndex - intColumnNotTrimmed + 1;
                                    if (objDesignerSetting.lstColumnLookups.Count > 0)
                                    {
                                        objActiveWorksheet.get_Range(ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed) + intRowNotTrimmed + Constants.ColonString + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed + intCountOfColumns - 1) + objActiveWorksheet.Rows.Count).Validation.Delete();
                                    }
                                    objActiveWorksheet.get_Range(ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed) + (intRowNotTrimmed + objStartPoint.ListObject.ListRows.Count + 1) + Constants.ColonString + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed + intCountOfColumns - 1) + objActiveWorksheet.Rows.Count).ClearFormats();
                                    // When moving right, the cut column is inserted before intTo +
                                    // 1, so it lands at intTo: from 2 to 4 inserts before 5.
                                    if (intTo > intFrom)
                                    {
                                        int intToColumn = intTo + 1;
                                        // Past the table's last column, the cut cells are inserted
                                        // at sheet column start + intToColumn - 1 over the table's
                                        // rows. intFirstRow and intLastColumn both hold that sheet
                                        // column, and intFirstColumn and intLastRow hold the
                                        // table's first and last rows.
                                        if (intToColumn > objStartPoint.ListObject.ListColumns.Count)
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intFrom).Range.Cut();
                                            int intFirstRow = objStartPoint.ListObject.Range.Column + intToColumn - 1;
                                            int intLastColumn = objStartPoint.ListObject.Range.Column + intToColumn - 1;
                                            int intFirstColumn = objStartPoint.ListObject.Range.Row;
                                            int intLastRow = objStartPoint.ListObject.Range.Row + objStartPoint.ListObject.Range.Rows.Count - 1;
                                            objActiveWorksheet.Range[objActiveWorksheet.Cells[intFirstColumn, intFirstRow], objActiveWorksheet.Cells[intLastRow, intLastColumn]].Insert(Excel.XlInsertShiftDirection.xlShiftToRight);
                                        }
                                        else
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intFrom).Range.Cut();
                                            object objCutRange = objStartPoint.ListObject.ListColumns.get_Item(intToColumn).Range.Insert(Excel.XlInsertShiftDirection.xlShiftDown);
                                        }
                                        // The moved column's data text takes the font color of the
                                        // first data row of the column that now follows it.
                                        Microsoft.Office.Interop.Excel.Font objPasteFont = objStartPoint.ListObject.ListColumns.get_Item(intToColumn - 1).DataBodyRange.Font;
                                        objPasteFont.Color = objStartPoint.ListObject.ListColumns.get_Item(intToColumn).DataBodyRange.Rows[1].Font.Color;
                                    }
                                    else
                                    {
                                        // When moving left, the cut column is inserted before
                                        // intTo and takes the font color of its own first data
                                        // row.
                                        objStartPoint.ListObject.ListColumns.get_Item(intFrom).Range.Cut();
                                        object objCutRange = objStartPoint.ListObject.ListColumns.get_Item(intTo).Range.Insert(Excel.XlInsertShiftDirection.xlShiftDown);
                                        Microsoft.Office.Interop.Excel.Font objPasteFont = objStartPoint.ListObject.ListColumns.get_Item(intTo).DataBodyRange.Font;
                                        objPasteFont.Color = objStartPoint.ListObject.ListColumns.get_Item(intTo).DataBodyRange.Rows[1].Font.Color;
                                    }
                                    break;
                                }

                                // Here CurrentExcelColumnIndex is used directly as a sheet column,
                                // and its validation is cleared from the header row to the sheet's
                                // last row.
                                case SSExcelTableChanges.ColumnChangeType.LookupRemoved:
                                    objActiveWorksheet.get_Range(ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(excelTableChange.CurrentExcelColumnIndex) + intRowNotTrimmed + Constants.ColonString + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(excelTableChange.CurrentExcelColumnIndex) + objActiveWorksheet.Rows.Count).Validation.Delete();
                                    break;

                                // The new key column turns dark gray and the previous one black. A
                                // zero index means there is no such column and the step is
                                // skipped.
                                case SSExcelTableChanges.ColumnChangeType.KeyColumnChanged:
                                    if (excelTableChange.NewExcelColumnIndex > 0)
                                    {
                                        objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.NewExcelColumnIndex - intColumnNotTrimmed + 1).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                    }
                                    if (excelTableChange.CurrentExcelColumnIndex > 0)
                                    {
                                        objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                    }
                                    break;

                                // New pivoted columns are inserted right after the given column:
                                // table position 4 with 2 added gives positions 5 and 6, each
                                // formatted like the pivot value column with black text.
                                case SSExcelTableChanges.ColumnChangeType.PivotColumnsAdded:
                                {
                                    SSDesignerColumn objPivotValueColumn = objDesignerSetting.GetPivotValueColumn();
                                    for (int intPivotColumn = 0; intPivotColumn < excelTableChange.PivotColumnsChangeCount; intPivotColumn++)
                                    {
                                        int intNewPivotIndex = excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1 + intPivotColumn + 1;
                                        Excel.ListColumn newPivotColumn = objStartPoint.ListObject.ListColumns.Add(intNewPivotIndex);
                                        object removePivotFormats = objStartPoint.ListObject.ListColumns.get_Item(intNewPivotIndex).DataBodyRange.ClearFormats();
                                        SetupColumnNumberFormatting(objPivotValueColumn, objStartPoint, intNewPivotIndex);
                                        objStartPoint.ListObject.ListColumns.get_Item(intNewPivotIndex).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                    }
                                    break;
                                }

                                // Pivoted columns are deleted counting down from the given
                                // position: position 6 with 2 removed deletes 6, then 5.
                                case SSExcelTableChanges.ColumnChangeType.PivotColumnsRemoved:
                                    for (int intPivotColumn = 0; intPivotColumn < excelTableChange.PivotColumnsChangeCount; intPivotColumn++)
                                    {
                                        objStartPoint.ListObject.ListColumns.get_Item(excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1 - intPivotColumn).Delete();
                                    }
                                    break;

                                // Contents are cleared only when the column has rows beyond the
                                // header. For text columns the number format is reset as well.
                                case SSExcelTableChanges.ColumnChangeType.ClearColumnData:
                                {
                                    int intClearedColumn = excelTableChange.CurrentExcelColumnIndex - intColumnNotTrimmed + 1;
                                    if (objStartPoint.ListObject.ListColumns.get_Item(intClearedColumn).Range.Rows.Count > 1)
                                    {
                                        object clearedContents = objStartPoint.ListObject.ListColumns.get_Item(intClearedColumn).DataBodyRange.ClearContents();
                                        SSColumnMapping clearedColMapping = lst_Col_Mapping.Find(x => x.AbsoluteSheetColumnIndex == excelTableChange.CurrentExcelColumnIndex);
                                        if (lstShownSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == clearedColMapping.DatabaseColumnName).ColumnIsText())
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intClearedColumn).DataBodyRange.NumberFormat = "";
                                        }
                                    }
                                    break;
                                }

                                // Deleted positions are processed from highest to lowest so
                                // earlier deletions don't renumber later ones. Deleting position 1
                                // fetches the start cell again.
                                case SSExcelTableChanges.ColumnChangeType.AddedAndDeletedColumns:
                                    if (excelTableChange.DeletedColumnsIndexes.Count > 0)
                                    {
                                        if (objDesignerSetting.lstColumnLookups.Count > 0)
                                        {
                                            objActiveWorksheet.get_Range(ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed) + intRowNotTrimmed + Constants.ColonString + ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumnNotTrimmed + intCountOfColumns - 1) + objActiveWorksheet.Rows.Count).Validation.Delete();
                                        }
                                        foreach (int intDeletedColumn in excelTableChange.DeletedColumnsIndexes.OrderByDescending(x => x).ToList())
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(intDeletedColumn).Delete();
                                            if (intDeletedColumn == 1)
                                            {
                                                AddinUtilities.FinalReleaseComObject(objStartPoint);
                                                objStartPoint = objActiveWorksheet.get_Range(objDesignerSetting.UpperLeftCell);
                                            }
                                        }
                                    }
                                    foreach (int intAddedColumn in excelTableChange.AddedColumnsIndexes)
                                    {
                                        // Each added column is inserted at its table position.
                                        // Its mapping is found by sheet column intColumnNotTrimmed
                                        // + position - 1.
                                        Excel.ListColumn newAddedColumn = objStartPoint.ListObject.ListColumns.Add(intAddedColumn);
                                        object removeAddedFormats = objStartPoint.ListObject.ListColumns.get_Item(intAddedColumn).Range.ClearFormats();
                                        SSColumnMapping addedColMapping = lst_Col_Mapping.Find(x => x.AbsoluteSheetColumnIndex == intColumnNotTrimmed + intAddedColumn - 1);
                                        SSDesignerColumn addedDesignerColumn = lstShownSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == addedColMapping.DatabaseColumnName);
                                        SetupColumnNumberFormatting(addedDesignerColumn, objStartPoint, intAddedColumn);
                                        // An added key column gets dark gray text at the index
                                        // GetExcelTableIndexForColumn reports for it.
                                        if (addedDesignerColumn.IsKeyColumn)
                                        {
                                            objStartPoint.ListObject.ListColumns.get_Item(objDesignerSetting.GetExcelTableIndexForColumn(addedDesignerColumn)).DataBodyRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
                                        }
                                    }
                                    break;
                        }
                    }
                }
            }
            // Import change tracking is refilled now that the new import setting is in the
            // persisted list.
            objSSWorkbook.lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objActiveWorkbook, objSSWorkbook.objPersistedDocSettings));
			// Only on recreate: cells Z1 and Z3 of the active sheet get default font sizes and
			// colors. Z1 shows the table name in black, and Z3 shows database.schema.table and the
			// server name in dark gray. Gridlines are then hidden.
			if (ForceExcelTableRecreate)
			{
				//Reset back to default font size
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z1").Font.Size = Constants.DefaultFontSize;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z3").Font.Size = Constants.DefaultFontSize;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z3").VerticalAlignment = Excel.XlVAlign.xlVAlignBottom;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z3").IndentLevel = 0;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z1").Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z3").Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z1").Value2 = objDesignerSetting.MappedToTable;
				Excel.Range objSchemaRange = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z3");
                objSchemaRange.Value2 = objDesignerSetting.MappedToDatabase + Constants.FullStopString + objDesignerSetting.MappedToSchema + Constants.FullStopString + objDesignerSetting.MappedToTable + Constants.SpaceString + objSSWorkbook.objPersistedDocSettings.DatabaseConnection.SQLServerName;
				Globals.SSAddIn.Application.ActiveWindow.DisplayGridlines = false;
			}

			// Conflict detection is turned on only when a column maps to the spreadsheet, a
			// ModifiedDateTime mapping exists, the designer enables it, and there is no pivot.
			// That mapping's spreadsheet name then picks the conflict column.
			bool boolcreateConflict = false;
			string strConflictDetectionColumn = "";
			if (lst_Col_Mapping.Find(x => x.MappingType == MappingTypes.MapToSpreadsheet) != null)
			{
				if (lst_Col_Mapping.Find(x => x.MappingType == MappingTypes.ModifiedDateTime) != null)
				{
					//Ok we have a conflict detection column
					if (objDesignerSetting.IsConflictDetectionEnabled)
					{
						if (objDesignerSetting.HasPivotedColumns() == false)
						{
							boolcreateConflict = true;
							strConflictDetectionColumn = lst_Col_Mapping.Find(x => x.MappingType == MappingTypes.ModifiedDateTime).SpreadsheetColumnName;
						}
					}
				}
			}
			// Only lookups on shown, editable columns become foreign keys. Fixed lists copy their
			// items, and database lookups copy the table, key field, text fields, separators,
			// filter and sort. Each key gets a fresh GUID.
			var lst_Foreign_key = new List<SSForeignKey>();


			foreach (var objLookup in objDesignerSetting.lstColumnLookups)
			{
				if (objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objLookup.DatabaseColumnName).IsReadOnly == false)
				{
					if (objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objLookup.DatabaseColumnName).ShowColumn)
					{
						if (objLookup.LookupType == LookupTypes.FixedList)
						{
							var objFK = new SSForeignKey();
							objFK.LookupType = LookupTypes.FixedList;
							objFK.AllowNullForNullableColumns = objLookup.AllowNullForNullableColumns;
							objFK.DisableCreationExcelDataValidationList = objLookup.DisableCreationExcelDataValidationList;
							objFK.lstLookupFixedList = objLookup.GetListWithFixedItems();
							objFK.ParentDatabaseColumnName = objLookup.DatabaseColumnName;
                            objFK.UniqueID = Guid.NewGuid().ToString();
							lst_Foreign_key.Add(objFK);

						}
						else
						{
							var objFK = new SSForeignKey();
							objFK.LookupType = LookupTypes.Database;
                            objFK.AllowNullForNullableColumns = objLookup.AllowNullForNullableColumns;
                            objFK.DisableCreationExcelDataValidationList = objLookup.DisableCreationExcelDataValidationList;
                            objFK.Database = objLookup.LookupInDatabase;
							objFK.FKField = objLookup.LookupTableKeyField;
							objFK.FKTable = objLookup.LookupTable;
							objFK.ParentDatabaseColumnName = objLookup.DatabaseColumnName;
							objFK.Separator1 = objLookup.Separator1;
							objFK.Separator2 = objLookup.Separator2;
							objFK.TextField1 = objLookup.LookupTableTextField1;
							objFK.TextField2 = objLookup.LookupTableTextField2;
							objFK.TextField3 = objLookup.LookupTableTextField3;
							objFK.FilterSQL = objLookup.FilterSQL;
							objFK.SortSQL = objLookup.SortSQL;
                            objFK.UniqueID = Guid.NewGuid().ToString();
							lst_Foreign_key.Add(objFK);
						}
					}
				}
			}
			// The export refers to the header range and the spreadsheet and mapping lists built
			// above. lstPivotedColumns is assigned, so the export shares the designer setting's
			// list object.
			SSExportSetting objExportSetting = new SSExportSetting();
			objExportSetting.CreatedBySSDesignerSettingID = objDesignerSetting.SSDesignerSettingID;
			objExportSetting.MappedToDatabase = objDesignerSetting.MappedToDatabase;
			objExportSetting.MappedToSchema = objDesignerSetting.MappedToSchema;
			objExportSetting.MappedToTable = objDesignerSetting.MappedToTable;
			objExportSetting.Name = strImportExportName;
			objExportSetting.IdentityColumn = objDesignerSetting.IdentityColumn;
			objExportSetting.RefersToFullRange = strInsertLocationReferenceRange;
			objExportSetting.ManagedSheetName = objDesignerSetting.ManagedSheetName;
			objExportSetting.SSExportSettingID = System.Guid.NewGuid();
			objExportSetting.lstSpreadsheetColumns = lstSpreadsheetColumns;
			objExportSetting.lstColumnMapping = lst_Col_Mapping;
			objExportSetting.lstIntegrityCheck = lst_Foreign_key;
			objExportSetting.AllowRowDelete = objDesignerSetting.AllowRowDelete;
			objExportSetting.AllowRowInsert = objDesignerSetting.AllowRowInsert;
			objExportSetting.IsConflictDetectionEnabled = boolcreateConflict;
			// The conflict column is matched by its spreadsheet name. When nothing matches, an
			// empty SSColumnInfo is stored instead of null.
			objExportSetting.ConflictDetectionSpreadsheetColumn = lstSpreadsheetColumns.Find(x => x.ColumnName == strConflictDetectionColumn) ?? new SSColumnInfo();
			objExportSetting.lstPivotedColumns = objDesignerSetting.lstPivotedColumns;
			objExportSetting.PivotKeyColumn = objDesignerSetting.PivotKeyColumn;
			objExportSetting.PivotValueColumn = objDesignerSetting.PivotValueColumn;
			// A single formula column among the column settings makes the export update all
			// columns.
			objExportSetting.UpdateAllColumns = objDesignerSetting.lstColumnSettings.Count(x => x.IsFormulaColumn) > 0;
			// The export setting is stored before the drop-down lists and export change tracking
			// are built, because both receive the persisted settings.
			objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Add(objExportSetting);
			LogHandler.LogInfoLevelDebug("RefreshData: Refresh Drop downs", "");
			// The header array fills the export range exactly, because both widths come from the
			// same column count.
			objActiveWorksheet.Range[objExportSetting.RefersToFullRange].set_Value(Type.Missing, dgItemText);
			DropDownLists.CreateDropDownListImports(objSSWorkbook.objPersistedDocSettings);
			objSSWorkbook.lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objActiveWorkbook, objSSWorkbook.objPersistedDocSettings));

			// Text in the one or two rows above the table is saved and blanked before the import,
			// then written back after it. A table at row 2 has one row above it, and a table at
			// row 1 has none.
			string strIntellisenseText = "";
			string strIntellisenseText2 = "";
			if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).Row == 2)
			{
				strIntellisenseText = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-1).Value2;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-1).Value2 = "";
			}
			if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).Row > 2)
			{
				strIntellisenseText = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-1).Value2;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-1).Value2 = "";
				strIntellisenseText2 = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-2).Value2;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-2).Value2 = "";
			}
			// The sheet is protected again before the import runs. The two COM references are
			// released because nothing later uses them.
			if (autoFilterEnabled)
			{
				ExcelWorksheetUtilities.ProtectWorksheet(objActiveWorksheet, strPassword);
			}
			AddinUtilities.FinalReleaseComObject(objStartPoint);
			AddinUtilities.FinalReleaseComObject(objActiveWorksheet);

			//Populate the data
			dlgProgress frmData = new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, objSSWorkbook, objNewSSImport.ImportName, true, true, new List<string>());
			// The progress dialog imports the new import by name, owned by the Excel window, whose
			// handle is released once the dialog closes.
			var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
            var dialogResult = frmData.ShowDialog(excelWindow);
			excelWindow.ReleaseHandle();
            // AutoFit is applied to the full sheet columns under the table's header row, only when
            // a table exists at the upper-left cell after the import.
            if (objDesignerSetting.AutoSizeExcelColumns)
            {
                if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).ListObject != null)
                {
                    object setFirstRowOnLast = ((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).ListObject.HeaderRowRange.EntireColumn.AutoFit();
                }
            }
			// The sheet is briefly unprotected so the saved texts above the table can be written
			// back, then protected again.
			if (autoFilterEnabled)
			{
                ExcelWorksheetUtilities.UnProtectWorksheet(Globals.SSAddIn.Application.ActiveSheet, strPassword);
			}
			//Add back the intellisense text
			if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).Row == 2)
			{
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-1).Value2 = strIntellisenseText;
			}
            if (((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).Row > 2)
			{
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-1).Value2 = strIntellisenseText;
				((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range(objDesignerSetting.UpperLeftCell).get_Offset(-2).Value2 = strIntellisenseText2;
			}
			if (autoFilterEnabled)
			{
                ExcelWorksheetUtilities.ProtectWorksheet(Globals.SSAddIn.Application.ActiveSheet, strPassword);
			}
			((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet).get_Range("Z1").Select();
			// The normal path ends by re-enabling screen updating and events that were switched
			// off at the start.
			Globals.SSAddIn.Application.ScreenUpdating = true;
			Globals.SSAddIn.Application.EnableEvents = true;
		}
		catch (System.Exception ex)
		{
			// On any failure the application switches are restored, a sheet that was protected is
			// protected again, and the error is logged with the method name and rethrown to the
			// caller.
			Globals.SSAddIn.Application.ScreenUpdating = true;
			Globals.SSAddIn.Application.EnableEvents = true;
			if (autoFilterEnabled)
			{
				Excel.Worksheet objExcelWorksheet = (Excel.Worksheet)(Globals.SSAddIn.Application.ActiveSheet);
                ExcelWorksheetUtilities.ProtectWorksheet(objExcelWorksheet, strPassword);
			}
			AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
			throw ex;
		}

	}
}
}
