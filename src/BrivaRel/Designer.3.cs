/*
 * Turns the designer's filter rows into the text of a SQL WHERE clause. Suppressed filters are
 * dropped first. Each remaining filter becomes one condition chosen by its type and operator key,
 * mostly with the table alias and bracketed column in front, and conditions are joined by
 * FilterOperator, one per line. When OnlyAllowInserts is set, the joined conditions are wrapped in
 * parentheses and ANDed with a check on the record-user column. With no filters that check alone
 * forms the clause, and with neither the result is empty.
 */
using BrivaRel.GarvaNor;
using System.Collections.Generic;

namespace BrivaRel
{
    public class Designer 
    {
        /// <summary>
        /// strTableAlias is placed directly before the opening bracket with nothing in between.
        /// lstDesignerColumns is read only for the Top and Bottom operators.
        /// </summary>
        public static string GenerateWHEREFromDesignerFilters(List<SSDesignerColumn> lstDesignerColumns, List<SSDesignerFilter> lstFilterSettings, string FilterOperator, string strTableAlias, bool OnlyAllowInserts)
        {
            string strReturn = "";

            List<string> lstFilterKeysWithNoValue = new List<string>() 
            {
                SSConstants.OperatorThisMonth,
                SSConstants.OperatorThisQuarter,
                SSConstants.OperatorThisYear,
                SSConstants.OperatorLastMonth,
                SSConstants.OperatorLastQuarter,
                SSConstants.OperatorLastYear,
                SSConstants.OperatorIsEmpty,
                SSConstants.OperatorIsNotEmpty,
                SSConstants.OperatorIsNull,
                SSConstants.OperatorIsNotNull,
                SSConstants.OperatorSuppress,
                SSConstants.OperatorSuppress2
            };


            // Both suppress keys are removed before anything is built, so they produce neither a
            // condition nor a joining operator. A list made only of suppressed filters takes the
            // no-filter branch.
            List<SSDesignerFilter> lstFilters = lstFilterSettings.FindAll(x => x.ColumnFilterOperator.OperatorKey != SSConstants.OperatorSuppress && x.ColumnFilterOperator.OperatorKey != SSConstants.OperatorSuppress2);

            if (lstFilters.Count > 0)
            {
                foreach (SSDesignerFilter objFilter in lstFilters)
                {
                    switch (objFilter.Type)
                    {
                        // Filter rows are built from the column and operator. Open rows, further
                        // down, carry their own SQL text.
                        case DesignerFilterTypes.Filter:
                            switch (objFilter.ColumnFilterOperator.ColumnFilterType)
                            {
                                // Free filters write the column first, then the operator and the
                                // value or values as typed. Single quotes are doubled but no
                                // quotes are added around the value, so O'Brien becomes O''Brien,
                                // still unquoted, and the value text must already suit the column
                                // type.
                                case DesignerColumnFilterOperatorType.Free:
                                    strReturn += strTableAlias + SSConstants.BracketOpen +
                                        objFilter.DatabaseColumn +
                                        SSConstants.BracketClose;

                                    switch (objFilter.ColumnFilterOperator.OperatorKey)
                                    {
                                        // Writes Operator, a space, Value1, the AND constant and
                                        // Value2, with both values unquoted.
                                        case SSConstants.OperatorIsBetween:
                                        case SSConstants.OperatorIsNotBetween:
                                            strReturn += objFilter.ColumnFilterOperator.Operator +
                                                            SSConstants.Space +
                                                            objFilter.Value1.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote) +
                                                            SSConstants.OperatorAnd +
                                                            objFilter.Value2.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote);
                                            break;
                                        // Null tests take no value; Operator alone completes the
                                        // condition.
                                        case SSConstants.OperatorIsNull:
                                        case SSConstants.OperatorIsNotNull:
                                            strReturn += objFilter.ColumnFilterOperator.Operator;
                                            break;
                                        default:
                                            strReturn += objFilter.ColumnFilterOperator.Operator +
                                                                            SSConstants.Space +
                                                                            objFilter.Value1.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote);
                                            break;
                                    }

                                    break;
                                // List filters quote Value1 themselves and do not write the column
                                // up front, because some cases wrap it in LEFT, RIGHT or ISNULL.
                                case DesignerColumnFilterOperatorType.List:                                    
                                    switch (objFilter.ColumnFilterOperator.OperatorKey)
                                    {
                                        case SSConstants.OperatorIsEqualTo:
                                        case SSConstants.OperatorIsNotEqualTo:
                                            // Writes the column, then Operator, then Value1 in
                                            // single quotes with inner quotes doubled, so x'y
                                            // becomes 'x''y'.
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            SSConstants.BracketClose +
                                                            objFilter.ColumnFilterOperator.Operator + 
                                                            " '" + objFilter.Value1.Replace("'", "''") + "'";
                                            break;
                                        // The prefix length is taken from Value1 before its quotes
                                        // are doubled. O'B gives LEFT(col, 3) = 'O''B', which
                                        // compares three characters.
                                        case SSConstants.OperatorStartsWith:
                                            strReturn += "LEFT(" +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "], " + objFilter.Value1.Length.ToString() + ") = '" +
                                                            objFilter.Value1.Replace("'", "''") + "'";
                                            break;
                                        // Same as the prefix case but with RIGHT, comparing the
                                        // last Value1.Length characters.
                                        case SSConstants.OperatorEndsWith:
                                            strReturn += "RIGHT(" +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "], " + objFilter.Value1.Length.ToString() + ") = '" +
                                                            objFilter.Value1.Replace("'", "''") + "'";
                                            break;
                                        // LIKE wildcards are escaped after the quotes are doubled.
                                        // [ is handled first, so the brackets added for % and _
                                        // are not escaped again. 50%_a becomes LIKE '%50[%][_]a%'.
                                        case SSConstants.OperatorContains:
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "] LIKE '%" +
                                                            objFilter.Value1.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") +
                                                            "%'";
                                            break;
                                        case SSConstants.OperatorDoesNotContain:
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "] NOT LIKE '%" +
                                                            objFilter.Value1.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") +
                                                            "%'";
                                            break;
                                        // ISNULL turns NULL into '' before Operator is applied, so
                                        // NULL and empty text are tested alike.
                                        case SSConstants.OperatorIsEmpty:
                                        case SSConstants.OperatorIsNotEmpty:
                                            strReturn += "ISNULL(" +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "], '')" +
                                                            objFilter.ColumnFilterOperator.Operator;
                                            break;
                                        case SSConstants.OperatorIsNull:
                                        case SSConstants.OperatorIsNotNull:
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            SSConstants.BracketClose +
                                                            objFilter.ColumnFilterOperator.Operator;
                                            break;
                                        // Any other list key adds no condition, but the joining
                                        // operator below is still written after this filter.
                                        default:
                                            break;
                                    }
                                    break;
                                // Special filters quote their values for ranges and comparisons
                                // and build date-relative conditions.
                                case DesignerColumnFilterOperatorType.Special:
                                    switch (objFilter.ColumnFilterOperator.OperatorKey)
                                    {
                                        case SSConstants.OperatorIsBetween:
                                        case SSConstants.OperatorIsNotBetween:
                                            // Each bound is quoted separately, so Value1 1 and
                                            // Value2 5 give Operator '1' AND '5' after the column.
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            SSConstants.BracketClose;
                                            strReturn += objFilter.ColumnFilterOperator.Operator +
                                                            " '" + objFilter.Value1.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote) +
                                                            "' AND '" + objFilter.Value2.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote) +
                                                            "'";
                                            break;
                                        case SSConstants.OperatorIsEqualTo:
                                        case SSConstants.OperatorIsLessThan:
                                        case SSConstants.OperatorIsGreaterThan:
                                        case SSConstants.OperatorIsLessThanOrEqual:
                                        case SSConstants.OperatorIsGreaterThanOrEqual:
                                        // An empty operator key is treated like a comparison,
                                        // writing Operator and the quoted Value1.
                                        case "":
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            SSConstants.BracketClose;
                                            strReturn += objFilter.ColumnFilterOperator.Operator +
                                                            " '" + objFilter.Value1.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote) +
                                                            "'";
                                            break;
                                        case SSConstants.OperatorTop:
                                        case SSConstants.OperatorBottom:
                                        case SSConstants.OperatorTopPercent:
                                        case SSConstants.OperatorBottomPercent:
                                        case SSConstants.OperatorTopItems:
                                        case SSConstants.OperatorBottomItems:
                                            // intPercentage stays 0 when TryParse fails, so a
                                            // non-numeric Value1 writes '0'. The parsed number is
                                            // written negated.
                                            int intPercentage = 0;
                                            bool blnIsInt = int.TryParse(objFilter.Value1.Replace(SSConstants.SingleQuote, SSConstants.DoubleSingleQuote), out intPercentage);
                                            // A designer column with the filter's KeyAlias must
                                            // exist. Otherwise Find returns null and the member
                                            // access throws.
                                            DesignerColumnTypes objType = lstDesignerColumns.Find(x => x.KeyAlias == objFilter.KeyAlias).DatabaseColumnInfo.ColumnType;
                                            // Numeric columns are compared with >= against a
                                            // PERCENTILE_CONT subquery, and other types use IN
                                            // over a subquery of the same column. Operator text
                                            // fills the FROM, WHERE and comparison positions of
                                            // either subquery.
                                            if (objType == DesignerColumnTypes.NumericTypes)
                                            {
                                                strReturn += " " +
                                                                strTableAlias + SSConstants.BracketOpen +
                                                                objFilter.DatabaseColumn +
                                                                "] >= (Select PERCENTILE_CONT(1) WITHIN GROUP ( ORDER BY " +
                                                                strTableAlias + SSConstants.BracketOpen +
                                                                objFilter.DatabaseColumn +
                                                                "]) over (partition by null) from " +
                                                                objFilter.ColumnFilterOperator.Operator +
                                                                " where " +
                                                                objFilter.ColumnFilterOperator.Operator +
                                                                " is not null and " +
                                                                objFilter.ColumnFilterOperator.Operator +
                                                                SSConstants.SingleQuote + (-intPercentage).ToString() + "')";
                                            }
                                            else
                                            {
                                                strReturn += strTableAlias + SSConstants.BracketOpen +
                                                                objFilter.DatabaseColumn +
                                                                "] IN (Select " +
                                                                strTableAlias + SSConstants.BracketOpen +
                                                                objFilter.DatabaseColumn +
                                                                "] from " +
                                                                objFilter.ColumnFilterOperator.Operator +
                                                                " where " +
                                                                objFilter.ColumnFilterOperator.Operator +
                                                                " is not null and " +
                                                                objFilter.ColumnFilterOperator.Operator +
                                                                SSConstants.SingleQuote + (-intPercentage).ToString() + "')";
                                            }
                                            break;
                                        // Operator is placed where T-SQL expects a date part. The
                                        // condition needs a DATEDIFF of 0 between the column and
                                        // GETDATE() and an equal DATEPART for that part.
                                        case SSConstants.OperatorThisMonth:
                                        case SSConstants.OperatorThisQuarter:
                                        case SSConstants.OperatorThisYear:
                                            strReturn += "(DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", " +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "], GETDATE()) = 0 AND DATEPART(" + objFilter.ColumnFilterOperator.Operator +
                                                            ", GETDATE()) = DATEPART(" + objFilter.ColumnFilterOperator.Operator + ", " +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "]) AND DATEDIFF(" + objFilter.ColumnFilterOperator.Operator +
                                                            ", GETDATE(), GETDATE()) = 0)";
                                            break;
                                        // Both parts must hold: the value is no older than one
                                        // unit before now, and it lies in the unit just before the
                                        // current one (DATEDIFF of 1).
                                        case SSConstants.OperatorLastMonth:
                                        case SSConstants.OperatorLastQuarter:
                                            strReturn += "(" +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "] >= DATEADD(" + objFilter.ColumnFilterOperator.Operator +
                                                            ", -1, GETDATE()) AND DATEDIFF(" + objFilter.ColumnFilterOperator.Operator + ", " +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "], GETDATE()) = 1)";
                                            break;
                                        // Compares calendar years only, so in year Y any date in
                                        // Y-1 matches.
                                        case SSConstants.OperatorLastYear:
                                            strReturn += "(YEAR(" +
                                                            strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            "]) = YEAR(GETDATE()) - 1)";
                                            break;
                                        case SSConstants.OperatorIsNull:
                                        case SSConstants.OperatorIsNotNull:
                                            strReturn += strTableAlias + SSConstants.BracketOpen +
                                                            objFilter.DatabaseColumn +
                                                            SSConstants.BracketClose +
                                                            objFilter.ColumnFilterOperator.Operator;
                                            break;
                                        default:
                                            break;
                                    }

                                    break;
                                // Parameter filters write only the column and Operator, with no
                                // value text.
                                case DesignerColumnFilterOperatorType.Parameter:
                                    strReturn += strTableAlias + SSConstants.BracketOpen +
                                                    objFilter.DatabaseColumn +
                                                    SSConstants.BracketClose +
                                                    objFilter.ColumnFilterOperator.Operator;
                                    break;
                                // An unknown operator type adds no condition but is still followed
                                // by a joiner.
                                default:
                                    break;
                            }

                            break;
                        // Open filters append Value1 verbatim as their whole condition, with no
                        // alias, brackets or quoting.
                        case DesignerFilterTypes.Open:
                            strReturn += objFilter.Value1;
                            break;
                        default:
                            break;
                    }


                    // A joiner follows every condition except the last, so n filters get n-1
                    // copies of FilterOperator, each ending its line.
                    if (lstFilters.IndexOf(objFilter) < lstFilters.Count - 1)
                    {
                        strReturn += SSConstants.Space + FilterOperator + System.Environment.NewLine;

                    }
                }
                string strForceInserts = "";

                // The parentheses keep an OR between filters from binding around the extra
                // condition: a OR b becomes (a OR b) AND the user check.
                if (OnlyAllowInserts)
                {
                    strReturn = "(" + strReturn + ")";
                    strForceInserts = SSConstants.Space + SSConstants.Space + "AND" + SSConstants.Space + SSConstants.Space + SSConstants.MetaDataRecordUserIdentifier + SSConstants.OperatorEquals + SSConstants.AssignSupressedComstantUser;
                }

                // The Where constant stands on its own line, followed by the conditions.
                // strForceInserts is empty unless OnlyAllowInserts is set, which leaves only blank
                // lines after the conditions.
                strReturn = SSConstants.Where + System.Environment.NewLine + strReturn + System.Environment.NewLine +
                                System.Environment.NewLine + strForceInserts + System.Environment.NewLine;
            }
            else
            {
                // With no active filters the user check is the only condition. Without
                // OnlyAllowInserts the empty string is returned.
                if (OnlyAllowInserts)
                {
                    strReturn = SSConstants.Where + SSConstants.Space + SSConstants.Space + SSConstants.Space + SSConstants.Space + SSConstants.Space + SSConstants.MetaDataRecordUserIdentifier + SSConstants.OperatorEquals + SSConstants.AssignSupressedComstantUser + System.Environment.NewLine;
                }
            }
            return strReturn;
        }

    }
}
