/*
 * Builds the filter condition for the designer's SQL from the saved column filters.
 * GenerateWHEREFromDesignerFilters turns each usable filter into a SQL predicate according to its
 * filter type and operator key, and joins the predicates with the caller's operator. It then wraps
 * them in the soft-delete check. ToNumericLiteral normalizes numeric values, and EscapeIdentifier
 * makes column names safe to place inside square brackets. The result leaves out the WHERE
 * keyword, so the caller supplies it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class Designer
    {
        /// <summary>
        /// Returns an empty string when no filter survives and OnlyAllowInserts is false. Otherwise
        /// the returned text starts with a space and ends with a newline. Column references are
        /// qualified with strTableAlias, but [IsDeleted] and [IsNew] are not.
        /// </summary>
        public static string GenerateWHEREFromDesignerFilters(List<GarvaNor.SSDesignerColumn> lstDesignerColumns, List<GarvaNor.SSDesignerFilter> lstFilterSettings, string FilterOperator, string strTableAlias, bool OnlyAllowInserts)
        {
            string strWHERE = "";
            // These operator keys need no user value, so such filters count as complete even when
            // Value1 is empty.
            List<string> lstFilterKeysWithNoValue = new List<string> { "Is THIS WEEK", "Is THIS MONTH", "Is THIS YEAR", "Is MONTH TO DATE", "Is YEAR TO DATE", "Is TODAY", "Is EMPTY", "Is NOT EMPTY", "Is NULL", "Is NOT NULL", "Yes", "No" };

            // A filter is kept if its key needs no value, it has a Value1, its key is "Is
            // CHANGED", or it is a bit filter. Incomplete rows from the designer are dropped here.
            List<GarvaNor.SSDesignerFilter> lstFilters = lstFilterSettings.FindAll(x => lstFilterKeysWithNoValue.Contains(x.ColumnFilterOperator.OperatorKey) == true || x.Value1 != "" || x.ColumnFilterOperator.OperatorKey == "Is CHANGED" || x.ColumnFilterOperator.ColumnFilterType == GarvaNor.DesignerColumnFilterOperatorType.BitFilter);
            if (lstFilters.Count > 0)
            {
                foreach (GarvaNor.SSDesignerFilter objFilter in lstFilters)
                {
                    switch (objFilter.Type)
                    {
                        case GarvaNor.DesignerFilterTypes.ColumnFilter:
                            switch(objFilter.ColumnFilterOperator.ColumnFilterType)
                            {
                                case GarvaNor.DesignerColumnFilterOperatorType.NumberFilter:
                                    // The column is written first because every number operator
                                    // follows it directly. The operator text comes from
                                    // ColumnFilterOperator.Operator, not from the key.
                                    strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] ";

                                    switch (objFilter.ColumnFilterOperator.OperatorKey)
                                    {
                                        case "BETWEEN":
                                        case "NOTBETWEEN":
                                            // Both bounds go through ToNumericLiteral. For
                                            // example, "1,000" and "2.5" give "BETWEEN 1000 AND
                                            // 2.5" if Operator is "BETWEEN".
                                            strWHERE += objFilter.ColumnFilterOperator.Operator + " " + ToNumericLiteral(objFilter.Value1) + " AND " + ToNumericLiteral(objFilter.Value2);
                                            break;
                                        case "Is NULL":
                                        case "Is NOT NULL":
                                            strWHERE += objFilter.ColumnFilterOperator.Operator;
                                            break;
                                        default:
                                            strWHERE += objFilter.ColumnFilterOperator.Operator + " " + ToNumericLiteral(objFilter.Value1);
                                            break;
                                    }
                                    break; 
                                case GarvaNor.DesignerColumnFilterOperatorType.TextFilter:
                                    switch (objFilter.ColumnFilterOperator.OperatorKey)
                                    {
                                        case "EQUALS":
                                        case "DOESNOTEQUAL":
                                        case "=":
                                        case "<>":
                                        case "EqualsI":
                                        case "NotEqualsI":
                                            // Single quotes are doubled so a value such as O'Brien
                                            // becomes the literal 'O''Brien'.
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] " + objFilter.ColumnFilterOperator.Operator + " '" + objFilter.Value1.Replace("'", "''") + "'";
                                            break;
                                        case "STARTSWITH":
                                        case "begins with":
                                            // LEFT takes the length of the raw value, before
                                            // quotes are doubled, which matches the literal's real
                                            // length. For example, "ab" gives LEFT(col, 2) = 'ab'.
                                            strWHERE += "LEFT(" + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], " + objFilter.Value1.Length.ToString() + ") = '" + objFilter.Value1.Replace("'", "''") + "'";
                                            break;
                                        case "ENDSWITH":
                                        case "EndsWith":
                                            strWHERE += "RIGHT(" + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], " + objFilter.Value1.Length.ToString() + ") = '" + objFilter.Value1.Replace("'", "''") + "'";
                                            break;
                                        case "CONTAINS":
                                        case "Contains":
                                            // '[' is escaped first so the brackets added for '%'
                                            // and '_' are not escaped again. For example,
                                            // "50%_off" becomes LIKE '%50[%][_]off%'.
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] LIKE '%" + objFilter.Value1.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "%'";
                                            break;
                                        case "NOTCONTAIN":
                                        case "NotContains":
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] NOT LIKE '%" + objFilter.Value1.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "%'";
                                            break;
                                        case "Is EMPTY":
                                        case "Is NOT EMPTY":
                                            // ISNULL maps NULL to an empty string, so NULL and ''
                                            // both count as empty under the operator's comparison.
                                            strWHERE += "ISNULL(" + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], '') " + objFilter.ColumnFilterOperator.Operator;
                                            break;
                                        case "Is NULL":
                                        case "Is NOT NULL":
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] " + objFilter.ColumnFilterOperator.Operator;
                                            break;
                                    }
                                    break;
                                case GarvaNor.DesignerColumnFilterOperatorType.DateFilter:
                                    switch (objFilter.ColumnFilterOperator.OperatorKey)
                                    {
                                        case "BETWEEN":
                                        case "NOTBETWEEN":
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] ";
                                            // Thousands commas are removed and the dates are
                                            // passed as quoted strings for SQL Server to convert
                                            // to the column's type.
                                            strWHERE += objFilter.ColumnFilterOperator.Operator + " '" + objFilter.Value1.Replace(",", "").Replace("'", "''") + "' AND '" + objFilter.Value2.Replace(",", "").Replace("'", "''") + "'";
                                            break;
                                        case "EQUALS":
                                        case "BEFORE":
                                        case "AFTER":
                                        case "BEFORE_OR_EQUAL":
                                        case "AFTER_OR_EQUAL":
                                        case "=":
                                        case ">":
                                        case ">=":
                                        case "<":
                                        case "<=":
                                        case "":
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] ";
                                            strWHERE += objFilter.ColumnFilterOperator.Operator + " '" + objFilter.Value1.Replace(",", "").Replace("'", "''") + "'";
                                            break;
                                        case "LAST_HOURS":
                                        case "LAST_DAYS":
                                        case "LAST_WEEKS":
                                        case "LAST_MONTHS":
                                        case "LAST_QUARTERS":
                                        case "LAST_YEARS":
                                            // If Value1 does not parse, intPeriods stays 0, and
                                            // the lower bound becomes the start of the current
                                            // period.
                                            int intPeriods = 0;
                                            int.TryParse(objFilter.Value1.Replace(",", ""), out intPeriods);
                                            // Date columns are compared as DATE, so the time of
                                            // day from GETDATE() does not cut off today's rows.
                                            // Other column types use the full timestamp.
                                            if (lstDesignerColumns.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objFilter.DatabaseColumn).DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Date)
                                            {
                                                // The operator text serves as the datepart.
                                                // DATEADD(part, DATEDIFF(part, 0, x), 0) rounds x
                                                // down to the start of its period. With part MONTH
                                                // and 3 periods, the lower bound is the first day of
                                                // the month three months back.
                                                strWHERE += "(CAST(" + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] AS DATE) <= CAST(GETDATE() AS DATE) AND CAST(" + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] AS DATE) >= CAST(DATEADD(" + objFilter.ColumnFilterOperator.Operator + ", DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", 0, DATEADD(" + objFilter.ColumnFilterOperator.Operator + "," + (-intPeriods).ToString() + ", GETDATE())), 0) AS DATE))";
                                                break;
                                            }
                                            // This branch is the same range as above, without
                                            // casting to DATE. The upper bound is the current
                                            // moment, so future timestamps are excluded.
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] <= GETDATE() AND " + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] >= DATEADD(" + objFilter.ColumnFilterOperator.Operator + ", DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", 0, DATEADD(" + objFilter.ColumnFilterOperator.Operator + "," + (-intPeriods).ToString() + ", GETDATE())), 0)";
                                            break;
                                        case "Is THIS WEEK":
                                        case "Is THIS MONTH":
                                        case "Is THIS YEAR":
                                            // DATEDIFF(part, column, GETDATE()) = 0 keeps only
                                            // rows in the same week, month or year as now.
                                            strWHERE += "(DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", " + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], GETDATE()) = 0 AND DATEADD(" + objFilter.ColumnFilterOperator.Operator + ", DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", 0, " + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "]), 0) <= GETDATE() AND DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", 0, GETDATE()) >= 0)";
                                            break;
                                        case "Is MONTH TO DATE":
                                        case "Is YEAR TO DATE":
                                            // The DAY difference being at least 0 excludes future
                                            // dates. The period difference being 0 keeps the
                                            // current month or year, so only rows from the
                                            // period's start up to today remain.
                                            strWHERE += "(DATEDIFF(DAY, " + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], GETDATE()) >= 0 AND DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", 0, GETDATE()) >= 0 AND DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", " + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], GETDATE()) = 0)";
                                            break;
                                        case "Is TODAY":
                                            // A DAY difference of 0 means the same calendar day as
                                            // the server's current date.
                                            strWHERE += "(DATEDIFF(DAY, " + strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "], GETDATE()) = 0)";
                                            break;
                                        case "Is NULL":
                                        case "Is NOT NULL":
                                            strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] " + objFilter.ColumnFilterOperator.Operator;
                                            break;
                                    }
                                    break;
                                case GarvaNor.DesignerColumnFilterOperatorType.BitFilter:
                                    // A bit filter carries its whole comparison in the operator
                                    // text, so no value is appended.
                                    strWHERE += strTableAlias + ".[" + EscapeIdentifier(objFilter.DatabaseColumn) + "] " + objFilter.ColumnFilterOperator.Operator;
                                    break;
                            }
                            break;
                        case GarvaNor.DesignerFilterTypes.CustomWHERE:
                            // A custom condition is appended exactly as typed, with no quoting or
                            // escaping.
                            strWHERE += objFilter.Value1;
                            break;
                    }

                    // Every filter except the last is followed by the caller's FilterOperator,
                    // such as AND or OR, and a newline.
                    if (lstFilters.IndexOf(objFilter) < lstFilters.Count - 1)
                    {
                        strWHERE += " " + FilterOperator + System.Environment.NewLine;
                    }
                }

                string strInsertsOnly = "";
                if (OnlyAllowInserts == true)
                {
                    // Rows marked as new stay included whatever the filters say.
                    strInsertsOnly = " OR [IsNew] = 1";
                }
                // The joined filters are grouped in parentheses so OR between them cannot escape
                // the soft-delete check. Rows whose IsDeleted is NULL count as not deleted.
                strWHERE = (" (([IsDeleted] = 0 OR [IsDeleted] IS NULL) AND (" + System.Environment.NewLine + strWHERE + Environment.NewLine + "))" + strInsertsOnly + Environment.NewLine);
            }
            else if (OnlyAllowInserts == true)
            {
                // With no filters, 1=1 stands in as an always-true condition, so the clause still
                // has a valid shape when only inserts are allowed.
                strWHERE = (" ((1=1) OR [IsNew] = 1 )" + Environment.NewLine);
            }

            return strWHERE;

        }

        /// <summary>
        /// Returns an invariant-culture number for SQL, or the text NULL when the value is not a
        /// number.
        /// </summary>
        private static string ToNumericLiteral(string strValue)
        {
            decimal dclValue;
            // Commas are removed first, so "1,234.50" parses to 1234.50. NumberStyles.Float also
            // accepts a sign, a decimal point and an exponent such as "1e3".
            if (decimal.TryParse(strValue.Replace(",", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out dclValue))
            {
                return dclValue.ToString(CultureInfo.InvariantCulture);
            }
            // Any text that is not a number becomes the SQL keyword NULL rather than being copied
            // into the statement.
            return "NULL";
        }

        /// <summary>
        /// Each ']' is doubled so a name cannot close its bracketed identifier early; for example,
        /// a]b becomes a]]b. A null name becomes empty.
        /// </summary>
        private static string EscapeIdentifier(string strName)
        {
            return (strName ?? "").Replace("]", "]]");
        }

    }
}
