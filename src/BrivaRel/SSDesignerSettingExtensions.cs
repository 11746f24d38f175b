/*
 * Extension helpers for a designer setting that maps a database table onto an Excel sheet. They
 * renumber column order, rename a database column everywhere the setting refers to it by name, and
 * find the pivot key and value columns. They also work out visible column counts and sheet
 * positions, check key columns against the database, supply a fixed catalogue of filter operators,
 * and locate a setting through a workbook's named ranges. Columns are linked to lookups, filters,
 * sorts and pivot or audit fields only by database column name strings, so these helpers match
 * names with exact string equality. The position and count helpers share one rule: when pivoted
 * columns exist, their count less two is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Database;
using Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    /// <summary>
    /// Holds only static methods and no state, so each call works solely on the objects passed in.
    /// </summary>
    public static class SSDesignerSettingExtensions
    {
        /// <summary>
        /// Renumbers ColumnOrder to a gap-free sequence starting at 1, keeping the current relative
        /// order. For example, orders 3, 7, 7, 10 become 1, 2, 3, 4. OrderBy is a stable sort, so
        /// the two columns tied at 7 keep their list order.
        /// </summary>
        public static void ReorderColumnOrder(this SSDesignerSetting objDesignerSetting)
        {
            int iColumnOrderSquence = 1;

            // OrderBy buffers and sorts the whole list before yielding the first item, so changing
            // ColumnOrder inside the loop does not disturb the order being walked.
            foreach (SSDesignerColumn objColumnSetting in objDesignerSetting.lstColumnSettings.OrderBy(x => x.ColumnOrder))
            {
                objColumnSetting.ColumnOrder = iColumnOrderSquence;
                iColumnOrderSquence += 1;
            }
        }

        /// <summary>
        /// Renames a database column in the column entry and in every name-based reference held by
        /// the setting. Nothing changes at all, not even other references, unless a column entry
        /// whose database name equals OldColumnName exists.
        /// </summary>
        public static void RenameDatabaseColumn(this SSDesignerSetting objDesignerSetting, string OldColumnName, string NewColumnName)
        {
            SSDesignerColumn objDesignerColumn = objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == OldColumnName);
            if (objDesignerColumn != null)
            {
                objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName = NewColumnName;
                // The display name is changed only when it still equals the old database name, so
                // a name the user typed in stays as it is.
                if (objDesignerColumn.CustomColumnName == OldColumnName)
                {
                    objDesignerColumn.CustomColumnName = NewColumnName;
                }

                if (objDesignerSetting.IdentityColumn == OldColumnName)
                {
                    objDesignerSetting.IdentityColumn = NewColumnName;
                }

                // List.Find returns only the first match, so in the lookup, filter and sort lists
                // this renames one entry per list. The second Find call returns the same entry as
                // the first.
                if (objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == OldColumnName) != null)
                {
                    objDesignerSetting.lstColumnLookups.Find(x => x.DatabaseColumnName == OldColumnName).DatabaseColumnName = NewColumnName;
                }

                if (objDesignerSetting.lstFilterSettings.Find(x => x.DatabaseColumn == OldColumnName) != null)
                {
                    objDesignerSetting.lstFilterSettings.Find(x => x.DatabaseColumn == OldColumnName).DatabaseColumn = NewColumnName;
                }

                if (objDesignerSetting.lstSortSettings.Find(x => x.SortColumn == OldColumnName) != null)
                {
                    objDesignerSetting.lstSortSettings.Find(x => x.SortColumn == OldColumnName).SortColumn = NewColumnName;
                }

                if (objDesignerSetting.PivotKeyColumn == OldColumnName)
                {
                    objDesignerSetting.PivotKeyColumn = NewColumnName;
                }

                if (objDesignerSetting.PivotValueColumn == OldColumnName)
                {
                    objDesignerSetting.PivotValueColumn = NewColumnName;
                }

                if (objDesignerSetting.CreatedByColumnName == OldColumnName)
                {
                    objDesignerSetting.CreatedByColumnName = NewColumnName;
                }

                if (objDesignerSetting.CreatedDateColumnName == OldColumnName)
                {
                    objDesignerSetting.CreatedDateColumnName = NewColumnName;
                }

                if (objDesignerSetting.ModifiedByColumnName == OldColumnName)
                {
                    objDesignerSetting.ModifiedByColumnName = NewColumnName;
                }

                if (objDesignerSetting.ModifiedDateColumnName == OldColumnName)
                {
                    objDesignerSetting.ModifiedDateColumnName = NewColumnName;
                }
            }
        }

        /// <summary>
        /// Returns the 1-based column position of a shown column in the Excel table, or -1 for a
        /// hidden one. It starts from the column's zero-based position in ColumnOrder order and
        /// subtracts the hidden columns before it. It then adds the pivot widening when the column
        /// sits after the pivot value column.
        /// </summary>
        public static int GetExcelTableIndexForColumn(this SSDesignerSetting objDesignerSetting, SSDesignerColumn objDesignerColumn)
        {
            if (!objDesignerColumn.ShowColumn)
            {
                return -1;
            }
            
            int iIndex = 0;

            // Zero-based position of the column in the list sorted by ColumnOrder; IndexOf gives
            // -1 if the column is not in the list.
            var iColumnIndex = objDesignerSetting.lstColumnSettings.OrderBy(x => x.ColumnOrder).ToList().IndexOf(objDesignerColumn);
            // Counts hidden columns with a smaller ColumnOrder value. Example: A(order 1, shown),
            // B(2, hidden), C(3, shown); for C, iColumnIndex is 2 and one hidden column comes
            // before it, so the result is 2 - 1 + 1 = 2.
            var iHiddenColumnIndex = objDesignerSetting.lstColumnSettings.OrderBy(x => x.ColumnOrder).ToList().Where(x=>!x.ShowColumn && x.ColumnOrder< objDesignerColumn.ColumnOrder).Count();

            iIndex = iColumnIndex - iHiddenColumnIndex + 1;

            // Null when PivotValueColumn names no column entry, in which case no pivot shift is
            // applied.
            SSDesignerColumn objPivotValueColumn = objDesignerSetting.GetPivotValueColumn();

            if (objPivotValueColumn != null)
            {
                int iPivotValueColumnIndex = objDesignerSetting.lstColumnSettings.OrderBy(x => x.ColumnOrder).ToList().IndexOf(objPivotValueColumn);
                // Only columns after the pivot value column in the sorted order are shifted;
                // columns before it keep their position.
                if (iColumnIndex > iPivotValueColumnIndex)
                {
                    // Adds the pivoted column count less two, the same offset
                    // GetNumberOfVisibleColumns uses. Example: 5 pivoted columns move later
                    // columns right by 3. An empty list adds 0 rather than -2.
                    iIndex += (objDesignerSetting.lstPivotedColumns.Count == 0) ? 0 : objDesignerSetting.lstPivotedColumns.Count - 2;
                }
            }

            return iIndex;
        }
        /// <summary>
        /// True when PivotKeyColumn equals this column's database name, using exact case-sensitive
        /// string equality.
        /// </summary>
        public static bool IsPivotKeyColumn(this SSDesignerSetting objDesignerSetting, SSDesignerColumn objDesignerColumn)
        {
            return (objDesignerSetting.PivotKeyColumn == objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName) ? true : false;
        }

        /// <summary>
        /// True when PivotValueColumn equals this column's database name, using exact
        /// case-sensitive string equality.
        /// </summary>
        public static bool IsPivotValueColumn(this SSDesignerSetting objDesignerSetting, SSDesignerColumn objDesignerColumn)
        {
            return (objDesignerSetting.PivotValueColumn == objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName) ? true : false;
        }

        /// <summary>
        /// Returns the first column whose database name equals PivotKeyColumn, or null if there is
        /// none.
        /// </summary>
        public static SSDesignerColumn GetPivotKeyColumn(this SSDesignerSetting objDesignerSetting)
        {
            return objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objDesignerSetting.PivotKeyColumn);
        }

        /// <summary>
        /// Returns the first column whose database name equals PivotValueColumn, or null if there
        /// is none. GetExcelTableIndexForColumn relies on this null to skip its pivot shift.
        /// </summary>
        public static SSDesignerColumn GetPivotValueColumn(this SSDesignerSetting objDesignerSetting)
        {
            return objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objDesignerSetting.PivotValueColumn);
        }

        /// <summary>
        /// Pivoted columns exist exactly when lstPivotedColumns has at least one entry.
        /// </summary>
        public static bool HasPivotedColumns(this SSDesignerSetting objDesignerSetting)
        {
            return (objDesignerSetting.lstPivotedColumns.Count > 0) ? true : false;
        }

        /// <summary>
        /// Counts columns that will appear on the sheet. With pivoted columns, the result is shown
        /// columns plus pivoted columns minus two. Example: 6 shown and 4 pivoted columns give 8.
        /// </summary>
        public static int GetNumberOfVisibleColumns(this SSDesignerSetting objDesignerSetting)
        {
           
            if (HasPivotedColumns(objDesignerSetting))
            {
                // Uses the same minus-two rule as GetExcelTableIndexForColumn, so the count and
                // the positions stay consistent.
                return objDesignerSetting.lstColumnSettings.FindAll(x => x.ShowColumn == true).Count + objDesignerSetting.lstPivotedColumns.Count - 2;
            }
            else
            {
                return objDesignerSetting.lstColumnSettings.FindAll(x => x.ShowColumn == true).Count;
            }
        }

        public static void EnablePreviewMode(this SSDesignerSetting objDesignerSetting)
        {
            // Sets a fixed limit of 100 on the setting; this helper never clears it.
            objDesignerSetting.PreviewLimit = 100;
        }

        /// <summary>
        /// Returns the first problem found. A missing key column is checked before any database
        /// access. The uniqueness test runs against the mapped database, schema and table only when
        /// no pivoted columns exist. NoError is returned only when both checks pass or the second
        /// is skipped.
        /// </summary>
        public static DesignerSettingsErrors IsDesignerSettingsValid(this SSDesignerSetting objDesignerSetting, SSDBConnection objDBConnection, string strSQLPassword)
        {
            //Check if we have key columns else return an error
            if (objDesignerSetting.lstColumnSettings.Count(x => x.IsKeyColumn == true) == 0) { return DesignerSettingsErrors.NoKeyColumn; }

            //If the sheet has pivoted columns we skip the duplicate rows test.
            if (!objDesignerSetting.HasPivotedColumns())
            {
                string strError = "";
                List<string> lstDatabaseColumns;

                // The database names of all key columns, passed as the column set whose combined
                // values must be unique.
                lstDatabaseColumns = objDesignerSetting.lstColumnSettings.FindAll(x => x.IsKeyColumn == true).Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToList();

                //Check to see if key columns has any rows that are duplicated
                if (Metadata.AreTableRowsUnique(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable, lstDatabaseColumns, objDBConnection, strSQLPassword, ref strError, 1,"").Count > 0)
                {
                    // A non-empty list from AreTableRowsUnique is taken as proof that duplicate
                    // key rows exist.
                    return DesignerSettingsErrors.KeysNotUnique;
                }

            }

            return DesignerSettingsErrors.NoError;
        }

        /// <summary>
        /// Builds a new list on every call and ignores the receiver, so callers may change the
        /// result freely. Entries are grouped by filter type. OperatorKey is unique within each
        /// type, but the same keys, such as IsEmpty, recur across types, so lookups must match both
        /// type and key. Operator alone is not enough: this, last and next week, for example, all
        /// share WEEK.
        /// </summary>
        public static List<SSDesignerColumnFilterOperator> GetColumnFilterOperators(this SSDesignerColumnFilterOperator objDesignerOperator)
        {
            List<SSDesignerColumnFilterOperator> lstFilterOperators = new List<SSDesignerColumnFilterOperator>()
            {
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Equal to",Operator="=",OperatorKey="="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Not Equal to",Operator="<>",OperatorKey="<>"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Greater than",Operator=">",OperatorKey=">"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Greater than or Equal to",Operator=">=",OperatorKey=">="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Less than",Operator="<",OperatorKey="<"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Less than or Equal to",Operator="<=",OperatorKey="<="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Between",Operator="BETWEEN",OperatorKey="Between"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Not Between",Operator="NOT BETWEEN",OperatorKey="NotBetween"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Empty",Operator="IS NULL",OperatorKey="IsEmpty"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.NumberFilter,OperatorName="is Not Empty",Operator="IS NOT NULL",OperatorKey="IsNotEmpty"},

                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="is Equal to",Operator="=",OperatorKey="="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="is Not Equal to",Operator="<>",OperatorKey="<>"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="contains",Operator="",OperatorKey="Contains"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="do not contain",Operator="",OperatorKey="NotContains"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="begins with",Operator="",OperatorKey="begins with"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="ends with",Operator="",OperatorKey="EndsWith"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="equals (case insensitive)",Operator="LIKE",OperatorKey="EqualsI"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="does not equal (case insensitive)",Operator="NOT LIKE",OperatorKey="NotEqualsI"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="is Empty",Operator="IS NULL",OperatorKey="IsEmpty"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.TextFilter,OperatorName="is Not Empty",Operator="IS NOT NULL",OperatorKey="IsNotEmpty"},

                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Equal to",Operator="=",OperatorKey="="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Greater than",Operator=">",OperatorKey=">"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Greater than or Equal to",Operator=">=",OperatorKey=">="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Less than",Operator="<",OperatorKey="<"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Less than or Equal to",Operator="<=",OperatorKey="<="},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Between",Operator="BETWEEN",OperatorKey="Between"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Not Between",Operator="NOT BETWEEN",OperatorKey="NotBetween"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Today",Operator="TODAY",OperatorKey="Today"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="was Yesterday",Operator="YESTERDAY",OperatorKey="Yesterday"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Tomorrow",Operator="TOMORROW",OperatorKey="Tomorrow"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="this Week",Operator="WEEK",OperatorKey="ThisWeek"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="this Month",Operator="MONTH",OperatorKey="ThisMonth"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="this Year",Operator="YEAR",OperatorKey="ThisYear"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="last Week",Operator="WEEK",OperatorKey="LastWeek"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="last Month",Operator="MONTH",OperatorKey="LastMonth"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="Last Year",Operator="YEAR",OperatorKey="LastYear"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="next Week",Operator="WEEK",OperatorKey="NextWeek"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="next Month",Operator="MONTH",OperatorKey="NextMonth"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="next Year",Operator="YEAR",OperatorKey="NextYear"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Empty",Operator="IS NULL",OperatorKey="IsEmpty"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.DateFilter,OperatorName="is Not Empty",Operator="IS NOT NULL",OperatorKey="IsNotEmpty"},

                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.BitFilter,OperatorName="is Checked",Operator="= 1",OperatorKey="Checked"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.BitFilter,OperatorName="is Not Checked",Operator="= 0",OperatorKey="NotChecked"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.BitFilter,OperatorName="is Empty",Operator="IS NULL",OperatorKey="IsEmpty"},
                new SSDesignerColumnFilterOperator{ColumnFilterType=DesignerColumnFilterOperatorType.BitFilter,OperatorName="is Not Empty",Operator="IS NOT NULL",OperatorKey="IsNotEmpty"},
            };

            // The list holds 10 number, 10 text, 21 date and 4 bit operators.
            return lstFilterOperators;
        }

        /// <summary>
        /// Not an extension method; it takes the workbook wrapper directly. It walks the workbook's
        /// defined names and matches each against the settings' DynamicReadOnlyColumnsNamedRange.
        /// It returns the first matching setting whose managed sheet name equals
        /// strStaticWorksheetName, or whose named range lies on the active sheet. It returns null
        /// if none matches or if anything throws.
        /// </summary>
        public static SSDesignerSetting GetDesignerSettingWithDCLBySheetName(SSWorkbook SSWorkbook, string strStaticWorksheetName)
        {
            try
            {
                SSDesignerSetting objDesignerSetting = null;

                int iCount = SSWorkbook.objWB.Names.Count;
                // Excel's Names collection is indexed from 1, hence the inclusive loop from 1 to
                // Count.
                for (int i = 1; i <= iCount; i++)
                {
                    // SingleOrDefault throws when two settings share the same named range. That
                    // exception lands in the catch below and is reported as corrupt settings.
                    objDesignerSetting = SSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.SingleOrDefault(dSetting => dSetting.DynamicReadOnlyColumnsNamedRange == SSWorkbook.objWB.Names.Item(i, Type.Missing, Type.Missing).Name);

                    // The || short-circuits, so the range's sheet is read only when the managed
                    // sheet name differs. Any exception from these Excel calls also ends in the
                    // catch block.
                    if (objDesignerSetting != null && (objDesignerSetting.ManagedSheetName == strStaticWorksheetName
                        || SSWorkbook.objWB.Names.Item(i, Type.Missing, Type.Missing).RefersToRange.Parent.Name == ((Worksheet)Globals.SSAddIn.Application.ActiveSheet).Name))
                    {
                        return objDesignerSetting;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // Logs the full exception text with this method's name before warning the user.
                // The method then returns null, the same result as no match, so callers cannot
                // tell an error from a missing setting.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The BrivaRel designer settings are corrupt, loading the BrivaRel designer...");

                return null;
            }
        }
    }
}
