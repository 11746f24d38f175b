/*
 * Turns spreadsheet cell text into typed database values and fills user selections into SQL query
 * text. ConvertExcelValueToDataTableValue and SetParameterValue share the same null-marker,
 * empty-cell and parse rules. The first picks its branch from the column mapping's ColumnType and
 * returns a value for a DataTable; the second picks it from a SqlParameter's SqlDbType and writes
 * into that parameter. InsertSQLParameterValues runs the two private placeholder routines for each
 * filter and then fills the login placeholder. GetSQLParametersInUse lists the placeholders a
 * query contains, and AddParameterValuesToSQLQuery replaces each listed key with a quoted literal.
 * All substitution is string or regex replacement on the query text, so the order of the steps
 * decides which placeholder text is still there to match.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BrivaRel.Database
{
    /// <summary>
    /// Holds no state: every member is static and works only on its arguments, the process
    /// environment, and the current culture and date.
    /// </summary>
    public static class DBUtilities
    {
        /// <summary>
        /// Gives a parameter a placeholder value chosen by its SqlDbType: zero for numeric and bit
        /// types, an empty string for character, variant and xml types, today's date for date
        /// types, a zero TimeSpan for time and Guid.Empty for uniqueidentifier. Binary, image,
        /// timestamp, udt and structured parameters, and any type not listed, keep whatever
        /// SqlValue they already had.
        /// </summary>
        public static void SetEmptyParameterValue(SqlParameter objSQLParam)
        {
            switch (objSQLParam.SqlDbType)
            {
                case System.Data.SqlDbType.BigInt:
                case System.Data.SqlDbType.Bit:
                case System.Data.SqlDbType.Decimal:
                case System.Data.SqlDbType.Float:
                case System.Data.SqlDbType.Int:
                case System.Data.SqlDbType.Money:
                case System.Data.SqlDbType.Real:
                case System.Data.SqlDbType.SmallInt:
                case System.Data.SqlDbType.SmallMoney:
                case System.Data.SqlDbType.TinyInt:
                    objSQLParam.SqlValue = 0;
                    break;
                case System.Data.SqlDbType.Char:
                case System.Data.SqlDbType.NChar:
                case System.Data.SqlDbType.NText:
                case System.Data.SqlDbType.NVarChar:
                case System.Data.SqlDbType.Text:
                case System.Data.SqlDbType.VarChar:
                case System.Data.SqlDbType.Variant:
                case System.Data.SqlDbType.Xml:
                    objSQLParam.SqlValue = "";
                    break;
                case System.Data.SqlDbType.DateTime:
                case System.Data.SqlDbType.SmallDateTime:
                case System.Data.SqlDbType.Date:
                case System.Data.SqlDbType.DateTime2:
                case System.Data.SqlDbType.DateTimeOffset:
                    // Built from year, month and day only, so the time part is midnight; a call at
                    // 14:30 still yields 00:00 of the same day.
                    objSQLParam.SqlValue = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
                    break;

                case System.Data.SqlDbType.Time:
                    objSQLParam.SqlValue = new TimeSpan();
                    break;

                case System.Data.SqlDbType.UniqueIdentifier:
                    objSQLParam.SqlValue = Guid.Empty;
                    break;

                case System.Data.SqlDbType.Binary:
                case System.Data.SqlDbType.Image:
                case System.Data.SqlDbType.Timestamp:
                case System.Data.SqlDbType.VarBinary:
                case System.Data.SqlDbType.Udt:
                case System.Data.SqlDbType.Structured:
                    break;


            }


        }
        /// <summary>
        /// Returns the cell text as a typed object for a DataTable column, or DBNull.Value. The
        /// rules apply in this order: a matching null marker wins. Next, an empty cell in a
        /// nullable column becomes a zero-like default when ReplaceNullWithEmptyDefaultValue is
        /// set, and null otherwise. Otherwise the text is parsed for the column type. Nothing is
        /// caught here, so parse and length errors reach the caller as exceptions.
        /// </summary>
        public static object ConvertExcelValueToDataTableValue(string strValue, SSColumnMapping objColMapping, SSPersistedDocSettings objDocSettings)
        {
            // Stays DBNull.Value when ColumnType is null or matches no case, so such columns
            // always yield DBNull.Value.
            object objExcelValue = DBNull.Value;

            if (objColMapping.IsNullable)
            {
                // The marker is compared case-insensitively through ToUpper; with a marker of
                // "null", a cell "NULL" gives DBNull.Value. Non-nullable columns skip this test
                // and parse the marker text like any other value.
                if (strValue.ToUpper() == objDocSettings.NullValueIdentifier.ToUpper())
                {
                    objExcelValue = System.DBNull.Value;
                    return objExcelValue;
                }
            }


            if (objColMapping.ColumnType != null)
            {


                switch (objColMapping.ColumnType)
                {
                    case DatabaseColumnTypes.Decimal: //decimal
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                objExcelValue = (decimal)0;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            decimal decValue = new decimal();
                            // TryParse uses the current culture, so the accepted decimal and group
                            // separators follow the machine's regional settings.
                            if (!decimal.TryParse(strValue, out decValue))
                                throw new Exception("Cannot convert '" + decValue.ToString() + "' to datatype 'decimal'");
                            objExcelValue = decValue;
                        }
                        break;

                    case DatabaseColumnTypes.Bit: //bool
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                objExcelValue = false;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            // The text is lowered, then "true" and "wahr" become "1" and "false"
                            // and "falsch" become "0" before int.Parse; any nonzero integer is
                            // true. Example: "WAHR" gives "1", then 1, then true; "2" also gives
                            // true; "yes" makes int.Parse throw a FormatException.
                            objExcelValue = Convert.ToBoolean(int.Parse(strValue.ToLower().Replace("true", "1").Replace("false", "0").Replace("wahr", "1").Replace("falsch", "0")));
                        }
                        break;

                    case DatabaseColumnTypes.Double: //double //float
                    case DatabaseColumnTypes.Float:
                    case DatabaseColumnTypes.Money: //decimal
                    case DatabaseColumnTypes.Smallmoney:
                    case DatabaseColumnTypes.Real: //float
                    case DatabaseColumnTypes.Single: //float

                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                // Every type in this group defaults to float 0, whatever the
                                // column's own type.
                                objExcelValue = (float)0;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            // A dot is always swapped for the current culture's decimal separator
                            // before parsing. Under a comma culture "1.5" becomes "1,5" and parses
                            // to 1.5, and under a dot culture it stays as it is.
                            string nfiDecSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                            // Text containing an exponent marker goes to double, since
                            // decimal.Parse with default styles rejects exponents; "1.5E3" gives
                            // the double 1500 while "1.5" gives the decimal 1.5. The boxed result
                            // type can therefore differ from cell to cell.
                            if (strValue.ToLower().Contains("e"))
                            {
                                objExcelValue = double.Parse(strValue.Replace(".", nfiDecSep));
                            }
                            else
                            {
                                objExcelValue = decimal.Parse(strValue.Replace(".", nfiDecSep));
                            }
                        }
                        break;

                    case DatabaseColumnTypes.Int: //int
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                objExcelValue = 0;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            // An empty cell in a non-nullable column reaches int.Parse and throws
                            // a FormatException; the smallint, tinyint and guid branches below
                            // behave the same way.
                            objExcelValue = int.Parse(strValue);
                        }
                        break;

                    case DatabaseColumnTypes.Smallint: //Int16
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                objExcelValue = (Int16)0;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            objExcelValue = Int16.Parse(strValue);
                        }
                        break;



                    case DatabaseColumnTypes.Tinyint: //byte
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                objExcelValue = (byte)0;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            // byte.Parse accepts only 0 through 255, so "300" throws an
                            // OverflowException and "-1" fails as well.
                            objExcelValue = byte.Parse(strValue);
                        }
                        break;

                    case DatabaseColumnTypes.Uniqueidentifier: //Guid/uniqueIdentifier
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {

                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                objExcelValue = Guid.Empty;
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            // Accepts the standard Guid text forms, with or without braces and
                            // hyphens; anything else throws a FormatException.
                            objExcelValue = new Guid(strValue);
                        }
                        break;

                    case DatabaseColumnTypes.Char: //string //char
                    case DatabaseColumnTypes.Nchar: //string //nchar
                    case DatabaseColumnTypes.Nvarchar: //string //nvarchar
                    case DatabaseColumnTypes.Varchar: //string //varchar
                    case DatabaseColumnTypes.Xml: //string //xml
                        // Length is enforced only when ColumnLength is positive; with ColumnLength
                        // 10, an 11-character cell throws, while 0 disables the check. An empty
                        // cell stays an empty string here, even in a nullable column.
                        if (objColMapping.ColumnLength > 0)
                        {
                            if (strValue.Length > objColMapping.ColumnLength)
                            {
#pragma warning disable S2589
#pragma warning disable S2583
                                throw new Exception(
                                    $"Value for column Type '{objColMapping.ColumnType}' is larger as descripted (too long) : {objColMapping.ColumnLength.ToString()}");
#pragma warning restore S2583
#pragma warning restore S2589
                            }
                        }

                        objExcelValue = strValue;
                        break;

                    case DatabaseColumnTypes.Text: //string
                    case DatabaseColumnTypes.Ntext: //string
                        // Long text types have no length check and no empty-cell handling, so an
                        // empty cell is stored as an empty string.
                        objExcelValue = strValue;
                        break;

                    case DatabaseColumnTypes.Sql_variant: //object //sql_variant
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                // For sql_variant the empty default is an empty string, and
                                // non-empty text is kept as a string without any type inference.
                                objExcelValue = "";
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            objExcelValue = strValue;
                        }
                        break;

                    case DatabaseColumnTypes.Datetime: //DateTime //datetime
                    case DatabaseColumnTypes.Smalldatetime: //DateTime
                    case DatabaseColumnTypes.Date: //DateTime
                    case DatabaseColumnTypes.Datetime2: //DateTime
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                // With the default option, the empty string itself is passed to
                                // GetDateTimeFromExcelDate, so the substituted date is whatever
                                // that method returns for empty input.
                                objExcelValue = objColMapping.GetDateTimeFromExcelDate(strValue);
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            objExcelValue = objColMapping.GetDateTimeFromExcelDate(strValue);
                        }
                        break;

                    case DatabaseColumnTypes.Time: //TimeSpan
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            // Time has no default option: an empty nullable cell always becomes
                            // null, which turns into DBNull.Value on return.
                            objExcelValue = null;
                        }
                        else
                        {
                            objExcelValue = objColMapping.GetTimeFromExcelDate(strValue);
                        }
                        break;

                    case DatabaseColumnTypes.Datetimeoffset: //DateTimeOffset
                        if (objColMapping.IsNullable == true && strValue.Length == 0)
                        {
                            if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                            {
                                // The date result is cast to DateTimeOffset in both branches of
                                // this case.
                                objExcelValue = (System.DateTimeOffset)objColMapping.GetDateTimeFromExcelDate(strValue);
                            }
                            else
                            {
                                objExcelValue = null;
                            }
                        }
                        else
                        {
                            objExcelValue = (System.DateTimeOffset)objColMapping.GetDateTimeFromExcelDate(strValue);
                        }
                        break;
                }
            }


            // Branches that stored null, meaning an empty nullable cell without the default
            // option, end up as DBNull.Value here.
            return objExcelValue ?? DBNull.Value;
        }
        /// <summary>
        /// Writes the cell text into an existing SqlParameter and stores DBNull.Value directly
        /// instead of null. It follows the same rule order as ConvertExcelValueToDataTableValue,
        /// but the branch comes from the parameter's SqlDbType, so that must be set before the
        /// call. Types the switch does not handle leave Value as it was.
        /// </summary>
        public static void SetParameterValue(SqlParameter objSQLParam, string strValue, SSColumnMapping objColMapping, SSPersistedDocSettings objDocSettings)
        {
            if (objColMapping.IsNullable)
            {
                if (strValue.ToUpper() == objDocSettings.NullValueIdentifier.ToUpper())
                {
                    objSQLParam.Value = System.DBNull.Value;
                    return;
                }
            }


            switch (objSQLParam.SqlDbType)
            {
                case System.Data.SqlDbType.BigInt:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = (decimal)0;
                            break;
                        }

                        objSQLParam.Value = System.DBNull.Value;
                        break;
                    }

                    // BigInt is read as a decimal, both for the empty default (decimal 0) and for
                    // parsed text; "42" is stored as the decimal 42, and a non-number throws.
                    decimal decValue = new decimal();
                    if (!decimal.TryParse(strValue, out decValue))
                        throw new Exception("Cannot convert '" + decValue.ToString() + "' to datatype 'decimal'");
                    objSQLParam.Value = decValue;
                    break;

                case System.Data.SqlDbType.Bit:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = false;
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }
                    }
                    else
                    {
                        // Uses the same text mapping as the bit branch of the conversion method;
                        // "False" becomes "0", then 0, then false.
                        objSQLParam.Value = Convert.ToBoolean(int.Parse(strValue.ToLower().Replace("true", "1").Replace("false", "0").Replace("wahr", "1").Replace("falsch", "0")));
                        break;
                    }

                case System.Data.SqlDbType.Decimal:
                case System.Data.SqlDbType.Float:
                case System.Data.SqlDbType.Money:
                case System.Data.SqlDbType.Real:
                case System.Data.SqlDbType.SmallMoney:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            // Decimal shares this branch with the floating types, so its empty
                            // default is also float 0.
                            objSQLParam.Value = (float)0;
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }

                    }
                    string nfiDecSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                    // As in the conversion method, exponent text is parsed as double and other
                    // text as decimal, after the dot is swapped for the culture's separator.
                    if (strValue.ToLower().Contains("e"))
                    {
                        objSQLParam.Value = double.Parse(strValue.Replace(".", nfiDecSep));
                        break;
                    }

                    objSQLParam.Value = decimal.Parse(strValue.Replace(".", nfiDecSep));
                    break;

                case System.Data.SqlDbType.Int:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = 0;
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }

                    }
                    objSQLParam.Value = int.Parse(strValue);
                    break;

                case System.Data.SqlDbType.SmallInt:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = (Int16)0;
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }

                    }
                    objSQLParam.Value = Int16.Parse(strValue);
                    break;

                case System.Data.SqlDbType.TinyInt:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = (byte)0;
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }

                    }
                    objSQLParam.Value = byte.Parse(strValue);
                    break;

                case System.Data.SqlDbType.UniqueIdentifier:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = Guid.Empty;
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }
                    }
                    objSQLParam.Value = new Guid(strValue);
                    break;

                case System.Data.SqlDbType.Char:
                case System.Data.SqlDbType.NChar:
                case System.Data.SqlDbType.NVarChar:
                case System.Data.SqlDbType.VarChar:
                case System.Data.SqlDbType.Xml:
                    // Uses the same positive-only length rule as the conversion method; the error
                    // message names the SqlDbType instead of the column type.
                    if (objColMapping.ColumnLength > 0)
                    {
                        if (strValue.Length > objColMapping.ColumnLength)
                        {
#pragma warning disable S2583
                            throw new Exception($"Value for column Type '{objSQLParam.SqlDbType}' is larger as descripted (too long) : {objColMapping.ColumnLength.ToString()}");
#pragma warning restore S2583
                        }
                    }

                    objSQLParam.Value = strValue;
                    break;

                case System.Data.SqlDbType.NText:
                case System.Data.SqlDbType.Text:
                    objSQLParam.Value = strValue;
                    break;

                case System.Data.SqlDbType.Variant:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = "";
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }

                    }
                    // Variant parameters receive the raw text as a string; only an empty nullable
                    // cell gets special handling.
                    objSQLParam.Value = strValue;
                    break;

                case System.Data.SqlDbType.DateTime:
                case System.Data.SqlDbType.SmallDateTime:
                case System.Data.SqlDbType.Date:
                case System.Data.SqlDbType.DateTime2:
                case System.Data.SqlDbType.DateTimeOffset:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        if (objDocSettings.ReplaceNullWithEmptyDefaultValue == true)
                        {
                            objSQLParam.Value = objColMapping.GetDateTimeFromExcelDate(strValue);
                            break;
                        }
                        else
                        {
                            objSQLParam.Value = System.DBNull.Value;
                            break;
                        }
                    }
                    // DateTimeOffset parameters receive the result of GetDateTimeFromExcelDate as
                    // it is, with no cast to DateTimeOffset.
                    objSQLParam.Value = objColMapping.GetDateTimeFromExcelDate(strValue);
                    break;

                case System.Data.SqlDbType.Time:
                    if (objColMapping.IsNullable == true && strValue.Length == 0)
                    {
                        // Time has no default option here either: an empty nullable cell always
                        // becomes DBNull.Value.
                        objSQLParam.Value = System.DBNull.Value;
                        break;
                    }
                    objSQLParam.Value = objColMapping.GetTimeFromExcelDate(strValue);
                    break;

                case System.Data.SqlDbType.Binary:
                case System.Data.SqlDbType.Image:
                case System.Data.SqlDbType.Timestamp:
                case System.Data.SqlDbType.VarBinary:
                case System.Data.SqlDbType.Udt:
                case System.Data.SqlDbType.Structured:
                    // These types leave Value untouched, as does any SqlDbType that the switch
                    // does not list.
                    break;


            }


        }

        /// <summary>
        /// Insert user filters text values into the query
        /// </summary>
        /// <param name="SQLQueryText">The current query string</param>
        /// <param name="lstSSImportFilters">All available filters for current document</param>
        /// <param name="lstLastSelectedFilterValues">The last selected filter values. If the document is opened for the first time, this value most likely will be empty</param>
        /// <param name="strWindowsLogin">The windows login username</param>
        /// <param name="HasMultiSelectFilters">If it's a document with multiselect filters</param>
        /// <returns>The produced query string</returns>
        public static string InsertSQLParameterValues(string SQLQueryText, List<SSFilter> lstSSImportFilters, List<SSFilterSelectedValue> lstLastSelectedFilterValues, string strWindowsLogin, bool HasMultiSelectFilters)
        {
            string SQLQueryTextNew = SQLQueryText;
            // Iterates a ToArray snapshot of the filter list and works on a separate copy of the
            // query string.
            foreach (SSFilter objImportFilter in lstSSImportFilters.ToArray())
            {
                // Pairs the last selection with the filter by name with spaces removed, so "Cost
                // Center" matches "CostCenter". A null selection list or no match yields null,
                // which both helpers treat as nothing selected.
                SSFilterSelectedValue lastImportFilterValue = lstLastSelectedFilterValues?.Find(x => x.FilterName.Replace(" ", "") == objImportFilter.FilterName.Replace(" ", ""));
                // Code and text placeholders are filled before the group placeholders; the group
                // step ends by setting every leftover group placeholder of this filter to NULL.
                SQLQueryTextNew = InsertTreeFilterTextValueSqlParameter(SQLQueryTextNew, objImportFilter.FilterName, lastImportFilterValue, HasMultiSelectFilters);
                SQLQueryTextNew = InsertTreeFilterGroupTextValueSqlParameter(SQLQueryTextNew, objImportFilter.FilterName, lastImportFilterValue, HasMultiSelectFilters);
            }


            // Runs once, after all filters. The login is wrapped in single quotes with inner
            // quotes doubled, so ab'c becomes 'ab''c' and a null login becomes ''.
            SQLQueryTextNew = SQLQueryTextNew.Replace("$ActiveWindowsUserName$", "'" + (strWindowsLogin ?? "").Replace("'", "''") + "'"); //UserWindowsName

            return SQLQueryTextNew;
        }



        /// <summary>
        /// Returns every known placeholder found in the query, each mapped to an initial value: the
        /// current domain and user for the login placeholder, and an empty string for all others.
        /// The result can be passed to AddParameterValuesToSQLQuery, which replaces each key with
        /// its quoted value.
        /// </summary>
        public static Dictionary<string, string> GetSQLParametersInUse(string SQLQuery, List<SSFilter> lstImportFilters)
        {
            Dictionary<string, string> selectedSQLParams = new Dictionary<string, string>();

            if (SQLQuery.Contains("$ActiveWindowsUserName$"))
            {
                selectedSQLParams.Add("$ActiveWindowsUserName$", Environment.UserDomainName + "\\" + Environment.UserName);
            }
            if (SQLQuery.Contains("$actFilterTreeCode$"))
            {
                selectedSQLParams.Add("$actFilterTreeCode$", "");
            }
            if (SQLQuery.Contains("$actFilterTreeText$"))
            {
                selectedSQLParams.Add("$actFilterTreeText$", "");
            }
           

            foreach (SSFilter objImportFilter in lstImportFilters)
            {
                string strParamName = objImportFilter.GetFilterTextParameterName();
                if (SQLQuery.Contains(strParamName))
                {
                    // Dictionary.Add throws an ArgumentException if the name is already present,
                    // for example when two filters produce the same parameter name.
                    selectedSQLParams.Add(strParamName, "");
                }

                strParamName = objImportFilter.GetFilterCodeParameterName();
                if (SQLQuery.Contains(strParamName))
                {
                    selectedSQLParams.Add(strParamName, "");
                }

                // The match is case-insensitive and its text becomes the key, so "$region_ID" and
                // "$Region_ID" end up as two keys; the indexer lets repeated matches overwrite
                // instead of throwing. FilterName goes into the pattern unescaped, so its
                // characters are read as regex syntax. The match ends at "_ID" and does not
                // include a closing dollar sign.
                foreach (Match matMatch in Regex.Matches(SQLQuery, "(\\$)" + objImportFilter.FilterName + "(_ID)", RegexOptions.IgnoreCase))
                {
                    selectedSQLParams[matMatch.Value] = "";
                }

                // Works like the previous loop, but for the "_Text" suffix.
                foreach (Match matMatch in Regex.Matches(SQLQuery, "(\\$)" + objImportFilter.FilterName + "(_Text)", RegexOptions.IgnoreCase))
                {
                    selectedSQLParams[matMatch.Value] = "";
                }

            }

            return selectedSQLParams;


        }

        /// <summary>
        /// Replaces every occurrence of each key with its value in single quotes, doubling inner
        /// quotes; a value a'b becomes 'a''b' and a null value becomes ''. Keys are applied in the
        /// dictionary's enumeration order, so a key that is the start of a longer key can rewrite
        /// part of it first.
        /// </summary>
        public static string AddParameterValuesToSQLQuery(string strSQLQuery, Dictionary<string, string> lstParameterValues)
        {
            string strOut = strSQLQuery;

            foreach (string strParam in lstParameterValues.Keys)
            {
                strOut = strOut.Replace(strParam, "'" + (lstParameterValues[strParam] ?? "").Replace("'", "''") + "'");
            }

            return strOut;
        }

        /// <summary>
        /// Maps a type name to SqlDbType by comparing lowered enum names, so "nvarchar" gives
        /// NVarChar. "int32" and "numeric" are extra names for Int and Decimal; they are checked
        /// inside the loop, once the first enum name has failed to match. Any unknown name returns
        /// VarBinary, and a null name throws from ToLower.
        /// </summary>
        public static SqlDbType GetSqlDbTypeFromString(string strSQLDataType)
        {
            foreach (SqlDbType objType in Enum.GetValues(typeof(SqlDbType)))
            {

                if (objType.ToString().ToLower() == strSQLDataType.ToLower()) return objType;

                if (strSQLDataType.ToLower() == "int32")
                {
                    return SqlDbType.Int;
                }
                if (strSQLDataType.ToLower() == "numeric")
                {
                    return SqlDbType.Decimal;
                }

            }

            return SqlDbType.VarBinary;
        }


        #region private methods
        /// <summary>
        /// Fills this filter's code and text placeholders, taking their exact names from a
        /// throwaway SSFilter that carries only the filter name. With multi-select, the stored text
        /// goes into the query unchanged and an empty value becomes NULL. Otherwise every single
        /// quote is removed and the result is wrapped in quotes: "A'B" becomes 'AB', and an empty
        /// or missing selection becomes ''.
        /// </summary>
        private static string InsertTreeFilterTextValueSqlParameter(string SQLQueryText, string filterName, SSFilterSelectedValue selectedValue, bool hasMultiSelectFilters)
        {
            string SQLQueryTextNew = SQLQueryText;
            SSFilter objImportFilter = new SSFilter { FilterName = filterName };
            string selectedFilterValues = selectedValue == null ? "" : selectedValue.FilterValues;
            string selectedFilterTexts = selectedValue == null ? "" : selectedValue.FilterTexts;

            if (hasMultiSelectFilters)
            {
                if (selectedFilterValues.Length == 0)
                {
                    selectedFilterValues = "NULL";
                }
                if (selectedFilterTexts.Length == 0)
                {
                    selectedFilterTexts = "NULL";
                }
                SQLQueryTextNew = SQLQueryTextNew.Replace(objImportFilter.GetFilterCodeParameterName(), selectedFilterValues);
                SQLQueryTextNew = SQLQueryTextNew.Replace(objImportFilter.GetFilterTextParameterName(), selectedFilterTexts);
            }
            else
            {
                SQLQueryTextNew = SQLQueryTextNew.Replace(objImportFilter.GetFilterCodeParameterName(), "'" + selectedFilterValues.Replace("'", "") + "'");
                SQLQueryTextNew = SQLQueryTextNew.Replace(objImportFilter.GetFilterTextParameterName(), "'" + selectedFilterTexts.Replace("'", "") + "'");
            }


            return SQLQueryTextNew;

        }

        /// <summary>
        /// Fills the group placeholders $Name_GroupN_ID$ and $Name_GroupN_Text$. Name is the filter
        /// name with dollar signs removed, and N is each group's GroupNumber.
        /// </summary>
        private static string InsertTreeFilterGroupTextValueSqlParameter(string SQLQueryText, string filterName, SSFilterSelectedValue selectedValue, bool hasMultiSelectFilters)
        {
            string SQLQueryTextNew = SQLQueryText;
            SSFilter objImportFilter = new SSFilter { FilterName = filterName };

            if (hasMultiSelectFilters)
            {
                if (selectedValue?.FilterRowGroups != null)
                {
                    // With multi-select, values for the same placeholder are gathered across all
                    // row-group lists. Each value is quoted with inner quotes doubled, and the
                    // list is then de-duplicated and comma-joined. Example: group 1 values A, B
                    // and A in three rows give 'A','B'.
                    Dictionary<string, List<string>> dictGroupValues = new Dictionary<string, List<string>>();
                    Dictionary<string, List<string>> dictGroupTexts = new Dictionary<string, List<string>>();

                    foreach (List<SSFilterRowGroup> filterGroups in selectedValue.FilterRowGroups)
                    {
                        foreach (SSFilterRowGroup filterGroup in filterGroups)
                        {
                            string loopSelectedFilterGroupValues = filterGroup == null ? "" : "'" + (filterGroup.GroupValue ?? "").Replace("'", "''") + "'";
                            string loopSelectedFilterGroupTexts = filterGroup == null ? "" : "'" + (filterGroup.GroupText ?? "").Replace("'", "''") + "'";

                            if (loopSelectedFilterGroupValues.Length == 0)
                            {
                                loopSelectedFilterGroupValues = "NULL";
                            }
                            if (loopSelectedFilterGroupTexts.Length == 0)
                            {
                                loopSelectedFilterGroupTexts = "NULL";
                            }

                            string strParamNameValue = "$" + objImportFilter.FilterName.Replace("$", "") + "_Group" + filterGroup.GroupNumber + "_ID$";
                            string strParamNameText = "$" + objImportFilter.FilterName.Replace("$", "") + "_Group" + filterGroup.GroupNumber + "_Text$";

                            if (dictGroupValues.ContainsKey(strParamNameValue))
                            {
                                dictGroupValues[strParamNameValue].Add(loopSelectedFilterGroupValues);
                            }
                            else
                            {
                                dictGroupValues.Add(strParamNameValue, new List<string> { loopSelectedFilterGroupValues });
                            }


                            if (dictGroupTexts.ContainsKey(strParamNameText))
                            {
                                dictGroupTexts[strParamNameText].Add(loopSelectedFilterGroupTexts);
                            }
                            else
                            {
                                dictGroupTexts.Add(strParamNameText, new List<string> { loopSelectedFilterGroupTexts });
                            }
                        }

                    }

                    foreach (KeyValuePair<string, List<string>> item in dictGroupValues)
                    {
                        SQLQueryTextNew = SQLQueryTextNew.Replace(item.Key, string.Join(",", item.Value.Distinct()));
                    }

                    foreach (KeyValuePair<string, List<string>> item in dictGroupTexts)
                    {
                        SQLQueryTextNew = SQLQueryTextNew.Replace(item.Key, string.Join(",", item.Value.Distinct()));
                    }
                }
            }
            else
            {
                // Single-select reads only the first row-group list. Quotes are removed rather
                // than doubled before wrapping, and an empty value gives ''.
                List<SSFilterRowGroup> filterGroups = selectedValue?.FilterRowGroups?.FirstOrDefault();
                if (filterGroups != null)
                {
                    foreach (SSFilterRowGroup filterGroup in filterGroups)
                    {
                        string loopSelectedFilterGroupValues = string.IsNullOrEmpty(filterGroup.GroupValue) ? "" : filterGroup.GroupValue;
                        string loopSelectedFilterGroupTexts = string.IsNullOrEmpty(filterGroup.GroupText) ? "" : filterGroup.GroupText;

                        SQLQueryTextNew = SQLQueryTextNew.Replace("$" + objImportFilter.FilterName.Replace("$", "") + "_Group" + filterGroup.GroupNumber + "_ID$", "'" + loopSelectedFilterGroupValues.Replace("'", "") + "'");
                        SQLQueryTextNew = SQLQueryTextNew.Replace("$" + objImportFilter.FilterName.Replace("$", "") + "_Group" + filterGroup.GroupNumber + "_Text$", "'" + loopSelectedFilterGroupTexts.Replace("'", "") + "'");
                    }
                }

            }

            // Every group placeholder of this filter still present becomes NULL; the match is
            // case-insensitive and accepts any run of digits, including none. For example,
            // $Region_Group3_ID$ with no group 3 selected turns into NULL. This runs even when
            // nothing was selected, and the filter name is again read as regex syntax.
            SQLQueryTextNew = Regex.Replace(SQLQueryTextNew, "[$]" + objImportFilter.FilterName.Replace("$", "") + "_Group([0-9]*)(_ID|_Text)[$]", "NULL", RegexOptions.IgnoreCase);


            return SQLQueryTextNew;
        }
        #endregion

    }
}
