/*
 * Turns spreadsheet cell text into values SQL Server accepts, and fills placeholder tokens in SQL
 * query text. The two converters work the same way. ConvertExcelValueToDataTableValue picks its
 * branch from the column mapping's database type and returns an object for a DataTable.
 * SetParameterValue picks its branch from the parameter's SqlDbType and writes into the parameter.
 * In both, nullable empty text becomes a type default or DBNull, depending on
 * ReplaceNullWithEmptyDefaultValue, and parse errors reach the caller. GetSQLParametersInUse finds
 * the tokens a query uses; AddParameterValuesToSQLQuery and InsertSQLParameterValues replace
 * tokens with quoted literals. Every member is static, so no state is shared between calls.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace BrivaRel.Database
{
  public class DBUtilities
  {
    public DBUtilities()
    {
    }
    /// <summary>
    /// Writes a non-null placeholder into SqlValue, chosen by the parameter's type. Types not
    /// listed here, such as binary or timestamp types, keep whatever SqlValue they already had.
    /// </summary>
    public static void SetEmptyParameterValue(SqlParameter objSQLParam)
    {
      switch (objSQLParam.SqlDbType)
      {
        case SqlDbType.BigInt:
        case SqlDbType.Bit:
        case SqlDbType.Decimal:
        case SqlDbType.Float:
        case SqlDbType.Int:
        case SqlDbType.Money:
        case SqlDbType.Real:
        case SqlDbType.SmallInt:
        case SqlDbType.SmallMoney:
        case SqlDbType.TinyInt:
          // Bit is grouped with the numeric types, so it receives the integer 0 rather than false.
          objSQLParam.SqlValue = 0; break;
        case SqlDbType.Char:
        case SqlDbType.NChar:
        case SqlDbType.NText:
        case SqlDbType.NVarChar:
        case SqlDbType.Text:
        case SqlDbType.VarChar:
        case SqlDbType.Variant:
        case SqlDbType.Xml:
          objSQLParam.SqlValue = ""; break;
        case SqlDbType.DateTime:
        case SqlDbType.SmallDateTime:
        case SqlDbType.Date:
        case SqlDbType.DateTime2:
        case SqlDbType.DateTimeOffset:
          // DateTime.Now.Date is today's local date at midnight. DateTimeOffset parameters also
          // receive this plain DateTime.
          objSQLParam.SqlValue = DateTime.Now.Date; break;
        case SqlDbType.Time:
          objSQLParam.SqlValue = new TimeSpan(); break;
        case SqlDbType.UniqueIdentifier:
          // new Guid() is the default Guid value, not a freshly generated one.
          objSQLParam.SqlValue = new Guid(); break;
      }
    }
    public static object ConvertExcelValueToDataTableValue(string strValue, string strFormula, SSColumnMapping objColMapping, SSPersistedDocSettings objDocSettings)
    {
      // objReturnValue starts as DBNull, so a column type the switch does not list also returns
      // DBNull. strValue and NullValueIdentifier must be non-null because ToUpper is called on
      // both. A nullable column yields DBNull when the text matches the identifier ignoring case.
      // It also yields DBNull when the text equals HashNotAvailable.Value while both the
      // identifier and the formula equal HashNotAvailable.Key. A null formula skips ToUpper
      // through the ?. operator.
      object objReturnValue = DBNull.Value; if (objColMapping.IsNullable && (strValue.ToUpper() == objDocSettings.NullValueIdentifier.ToUpper() ||
          (strValue.ToUpper() == ExcelWorkbookUtilities.HashNotAvailable.Value && objDocSettings.NullValueIdentifier.ToUpper() == ExcelWorkbookUtilities.HashNotAvailable.Key &&
          strFormula?.ToUpper() == ExcelWorkbookUtilities.HashNotAvailable.Key)))
      {
        objReturnValue = DBNull.Value;
      }
      else
      {
        switch (objColMapping.ColumnType)
        {
          case DatabaseColumnTypes.CHAR:
          case DatabaseColumnTypes.VARCHAR:
          case DatabaseColumnTypes.NCHAR:
          case DatabaseColumnTypes.NVARCHAR:
          case DatabaseColumnTypes.XML:
            // A ColumnLength of 0 or less disables the check. For example, 12 characters in a
            // column of length 10 throws. Length counts UTF-16 characters, not bytes.
            if (objColMapping.ColumnLength > 0)
            {
              if (strValue.Length > objColMapping.ColumnLength)
              {
                throw new Exception("Value Length exceeds column definition [" + objColMapping.ColumnType.ToString() + "] Length of " + objColMapping.ColumnLength.ToString());
              }
            }
            // The text is stored untrimmed, so leading and trailing spaces reach the database.
            objReturnValue = strValue;
            break;
          case DatabaseColumnTypes.TEXT:
          case DatabaseColumnTypes.NTEXT:
            objReturnValue = strValue;
            break;
          case DatabaseColumnTypes.TINYINT:
            // Empty text becomes 0 or DBNull only for nullable columns. On a non-nullable column,
            // empty text falls through to byte.Parse and throws. byte.Parse also throws for
            // negative values or values above 255.
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = 0;
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            // byte.Parse uses the current culture and throws on text like "1.0" or "abc".
            objReturnValue = byte.Parse(strValue); break;
          case DatabaseColumnTypes.SMALLINT:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = 0;
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            objReturnValue = short.Parse(strValue); break;

          case DatabaseColumnTypes.INT:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = 0;
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            objReturnValue = int.Parse(strValue); break;
          case DatabaseColumnTypes.BIGINT:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = 0;
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            // BIGINT text is parsed as a decimal, so the returned object is a decimal rather than
            // a long. For example, "12" becomes 12m. A failed parse throws a message that includes
            // the cell text.
            decimal dcm;
            bool bParseSuccess = decimal.TryParse(strValue, out dcm);
            if (!bParseSuccess)
            {
              throw new Exception("Could not convert " + strValue + " to a number. ");
            }
            objReturnValue = dcm; break;
          case DatabaseColumnTypes.DECIMAL:
          case DatabaseColumnTypes.FLOAT:
          case DatabaseColumnTypes.NUMERIC:
          case DatabaseColumnTypes.REAL:
          case DatabaseColumnTypes.SMALLMONEY:
          case DatabaseColumnTypes.MONEY:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = 0;
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }

            // Use the decimal separator of the current culture
            string strDecimalSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            // decimal.Parse with default styles rejects exponents, so text containing "e" goes to
            // double.Parse. For example, "1.5E-05" becomes the double 1.5E-05. Every "." is first
            // swapped for the current culture's separator. Under a culture that uses ",", the text
            // "3.5" becomes "3,5" and parses as 3.5; under a "." culture the swap changes nothing.
            if (strValue.ToLower().Contains("e"))
            {
              // Dealing with scientific notation
              objReturnValue = double.Parse(strValue.Replace(".", strDecimalSep));
            }
            else
            {
              objReturnValue = decimal.Parse(strValue.Replace(".", strDecimalSep));
            }
            break;
          case DatabaseColumnTypes.BIT:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = false;
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            // The text is lower-cased, then "x" and "1" become "True" and "0" becomes "False".
            // bool.Parse ignores case, so "X" gives true, "0" gives false and "false" stays false.
            // Text such as "10" becomes "TrueFalse", and "yes" is left as it is; both throw
            // FormatException.
            objReturnValue = bool.Parse(strValue.ToLower().
              Replace("x", "True").
              Replace("true", "True").
              Replace("1", "True").
              Replace("0", "False"));
            break;
          case DatabaseColumnTypes.UNIQUEIDENTIFIER:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = new Guid();
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            // new Guid(string) throws FormatException when the text is not a Guid.
            objReturnValue = new Guid(strValue); break;
          case DatabaseColumnTypes.DATE:
          case DatabaseColumnTypes.SMALLDATETIME:
          case DatabaseColumnTypes.DATETIME:
          case DatabaseColumnTypes.DATETIME2:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                // With ReplaceNullWithEmptyDefaultValue set, the empty text is still passed to
                // GetDateTimeFromExcelDate. The default value is therefore whatever that method
                // returns for empty input.
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = objColMapping.GetDateTimeFromExcelDate(strValue);
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            objReturnValue = objColMapping.GetDateTimeFromExcelDate(strValue); break;
          case DatabaseColumnTypes.DATETIMEOFFSET:
            if (objColMapping.IsNullable)
            {
              if (strValue.Length == 0)
              {
                // Casting DateTime to DateTimeOffset applies an offset that depends on the
                // DateTime's Kind. A Local or Unspecified value receives the local time zone
                // offset.
                if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                  objReturnValue = (DateTimeOffset)objColMapping.GetDateTimeFromExcelDate(strValue);
                else
                  objReturnValue = DBNull.Value;
                break;
              }
            }
            objReturnValue = (DateTimeOffset)objColMapping.GetDateTimeFromExcelDate(strValue);
            break;
          case DatabaseColumnTypes.TIME:
            // TIME ignores ReplaceNullWithEmptyDefaultValue, so empty text on a nullable column
            // always becomes DBNull.
            if (objColMapping.IsNullable && (strValue.Length == 0))
            {
              objReturnValue = DBNull.Value;
            }
            else
            {
              objReturnValue = objColMapping.GetTimeFromExcelDate(strValue);
            }
            break;
          default: break;
        }
      }
      return objReturnValue;
    }
    // strValue ist immer das, was überhaupt in der Zelle bestehet inkl. Leerzeichen etc.
    // Dies wird an die Excelfunktionen übergeben. Diese Leerzeichen etc. zu trimmen wäre ein Bug!
    public static void SetParameterValue(SqlParameter objSQLParam, string strValue, SSColumnMapping objColMapping, SSPersistedDocSettings objDocSettings)
    {
      // Only the plain null-identifier match applies here; there is no HashNotAvailable
      // alternative. The switch below reads the parameter's SqlDbType, so that type must be set
      // before this call. The result is written to Value, whereas SetEmptyParameterValue writes
      // SqlValue.
      if (objColMapping.IsNullable)
      {
        if (strValue.ToUpper() == objDocSettings.NullValueIdentifier.ToUpper())
        {
          objSQLParam.Value = DBNull.Value;
          return;
        }
      }
      // SqlDbTypes not listed, such as Binary or Image, leave Value untouched.
      switch (objSQLParam.SqlDbType)
      {
        case SqlDbType.BigInt:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = 0;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          // As in the converter above, BigInt text is stored as a decimal, and text that does not
          // parse throws with the cell text in the message.
          decimal dcm;
          bool bParseSuccess = decimal.TryParse(strValue, out dcm);
          if (!bParseSuccess)
          {
            throw new Exception("Could not convert " + strValue + " to a number. ");
          }
          objSQLParam.Value = dcm; break;

        case SqlDbType.Bit:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = false;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          objSQLParam.Value =
            bool.Parse(strValue.ToLower().
              Replace("x", "True").
              Replace("true", "True").
              Replace("1", "True").
              Replace("0", "False")); break;
        case SqlDbType.Decimal:
        case SqlDbType.Float:
        case SqlDbType.Money:
        case SqlDbType.Real:
        case SqlDbType.SmallMoney:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = 0;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }

          // Use the decimal separator of the current culture
          string strDecimalSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
          // This uses the same exponent branch and "." to culture-separator swap as the DataTable
          // converter.
          if (strValue.ToLower().Contains("e"))
          {
            // Dealing with scientific notation
            objSQLParam.Value = double.Parse(strValue.Replace(".", strDecimalSep));
          }
          else
          {
            objSQLParam.Value = decimal.Parse(strValue.Replace(".", strDecimalSep));
          }
          break;
        case SqlDbType.Int:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = 0;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          objSQLParam.Value = int.Parse(strValue); break;
        case SqlDbType.SmallInt:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = 0;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          objSQLParam.Value = short.Parse(strValue);
          break;
        case SqlDbType.TinyInt:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = 0;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          objSQLParam.Value = byte.Parse(strValue); break;
        case SqlDbType.UniqueIdentifier:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = new Guid();
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          objSQLParam.Value = new Guid(strValue); break;
        case SqlDbType.Char:
        case SqlDbType.NChar:
        case SqlDbType.NVarChar:
        case SqlDbType.VarChar:
        case SqlDbType.Xml:
          // Only these types are length-checked; NText and Text below take text of any length.
          if (objColMapping.ColumnLength > 0)
          {
            if (strValue.Length > objColMapping.ColumnLength)
            {
              throw new Exception("Value Length exceeds column definition [" + objSQLParam.SqlDbType.ToString() + "] Length of " + objColMapping.ColumnLength.ToString());
            }
          }
          objSQLParam.Value = strValue; break;

        case SqlDbType.NText:
        case SqlDbType.Text:
          // for long any data type set value directly
          objSQLParam.Value = strValue; break;
        // Variant keeps non-empty text as a string. For nullable columns, empty text becomes 0 or
        // DBNull.
        case SqlDbType.Variant:
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = 0;
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }

          objSQLParam.Value = strValue; break;
        case SqlDbType.DateTime:
        case SqlDbType.SmallDateTime:
        case SqlDbType.Date:
        case SqlDbType.DateTime2:
        case SqlDbType.DateTimeOffset:
          // Unlike the converter, DateTimeOffset receives the DateTime returned by
          // GetDateTimeFromExcelDate without a cast.
          if (objColMapping.IsNullable)
          {
            if (strValue.Length == 0)
            {
              if (objDocSettings.ReplaceNullWithEmptyDefaultValue)
                objSQLParam.Value = objColMapping.GetDateTimeFromExcelDate(strValue);
              else
                objSQLParam.Value = DBNull.Value;
              break;
            }
          }
          objSQLParam.Value = objColMapping.GetDateTimeFromExcelDate(strValue);
          break;
        case SqlDbType.Time:
          // As in the converter, empty Time text on a nullable column is always DBNull, whatever
          // the default setting says.
          if (objColMapping.IsNullable && (strValue.Length == 0))
          {
            objSQLParam.Value = DBNull.Value;
          }
          else
          {
            objSQLParam.Value = objColMapping.GetTimeFromExcelDate(strValue);
          }
          break;
        default: break;
      }
    }

    /// <summary>
    /// For each filter, Find takes the first selected value whose name matches once
    /// LowDashReplacement is mapped to DollarSign on both sides. A filter with no selection gets
    /// empty value and text. Each filter has two tokens: ParameterIndicator plus the mapped name,
    /// followed by SQLExportFilterValPostfix or SQLExportFilterTxtPostfix. Replace is ordinal and
    /// replaces every occurrence.
    /// </summary>
    public static string InsertSQLParameterValues(string SQLQueryText, List<SSFilter> lstSSImportFilters, List<SSFilterSelectedValue> lstLastSelectedFilterValues, string strWindowsLogin, bool HasMultiSelectFilters)
    {
      string reSQLQueryText = SQLQueryText;
      foreach (SSFilter objImportFilter in lstSSImportFilters)
      {
        SSFilterSelectedValue objImportFilterValue = lstLastSelectedFilterValues.Find(x => x.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) == objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign));
        string strFilterValue = objImportFilterValue == null ? "" : objImportFilterValue.FilterValues;
        string strFilterText = objImportFilterValue == null ? "" : objImportFilterValue.FilterTexts;
        // Ersetzen des Filterwerts im SQL Query-Text
        if (HasMultiSelectFilters)
        {
          // Multi Selects, falls nichts ausgewählt wurde, den NULL-Wert zuweisen
          if (strFilterValue.Length == 0) strFilterValue = ExcelWorkbookUtilities.NullValue;
          // In multi-select mode, the value and text go into the query unquoted and exactly as
          // stored; empty ones become ExcelWorkbookUtilities.NullValue.
          if (strFilterText.Length == 0) strFilterText = ExcelWorkbookUtilities.NullValue;

          reSQLQueryText = reSQLQueryText.Replace(ExcelWorkbookUtilities.ParameterIndicator + objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) + ExcelWorkbookUtilities.SQLExportFilterValPostfix, strFilterValue);
          reSQLQueryText = reSQLQueryText.Replace(ExcelWorkbookUtilities.ParameterIndicator + objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) + ExcelWorkbookUtilities.SQLExportFilterTxtPostfix, strFilterText);
        }
        else
        {
          // Einzel Selects: Hochkommas ersetzen und Werte in Hochkommas einschließen
          string strFilterValue_ReplQuots = strFilterValue.Replace("'", "");
          // Single quotes are removed rather than doubled, so "O'Neil" is inserted as 'ONeil'.
          string strFilterText_ReplQuots = strFilterText.Replace("'", "");
          
          reSQLQueryText = reSQLQueryText.Replace(ExcelWorkbookUtilities.ParameterIndicator + objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) + ExcelWorkbookUtilities.SQLExportFilterValPostfix, "'" + strFilterValue_ReplQuots + "'");
          reSQLQueryText = reSQLQueryText.Replace(ExcelWorkbookUtilities.ParameterIndicator + objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) + ExcelWorkbookUtilities.SQLExportFilterTxtPostfix, "'" + strFilterText_ReplQuots + "'");
        }
      }
      // WindowsLogin ersetzen
      reSQLQueryText = reSQLQueryText.Replace(ExcelWorkbookUtilities.WindowsLoginParam, "'" + strWindowsLogin?.Replace("'", "''") + "'");
      // The login has its quotes doubled. A null login concatenates as nothing, so the token
      // becomes ''.
      return reSQLQueryText;
    }

    public static Dictionary<string, string> GetSQLParametersInUse(string SQLQuery, List<SSFilter> lstImportFilters)
    {
      Dictionary<string, string> dictParameters = new Dictionary<string, string>();
      // WindowsLogin
      if (SQLQuery.Contains(ExcelWorkbookUtilities.WindowsLoginParam))
      {
        dictParameters.Add(ExcelWorkbookUtilities.WindowsLoginParam, Environment.UserDomainName + @"\" + Environment.UserName);
      }
      // Zeit + Datum
      if (SQLQuery.Contains(ExcelWorkbookUtilities.DateTimeParam))
      {
        dictParameters.Add(ExcelWorkbookUtilities.DateTimeParam, "");
      }
      // Datum
      if (SQLQuery.Contains(ExcelWorkbookUtilities.DateOnlyParam))
      {
        dictParameters.Add(ExcelWorkbookUtilities.DateOnlyParam, "");
      }
      // Importfilter
      foreach (SSFilter objImportFilter in lstImportFilters)
      {
        // Filtertext
        string strParamValue = ExcelWorkbookUtilities.ParameterIndicator + objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) + ExcelWorkbookUtilities.SQLExportFilterTxtPostfix;
        // The text token is checked before the value token, and each is added only when present in
        // the query.
        if (SQLQuery.Contains(strParamValue))
        {
          dictParameters.Add(strParamValue, "");
        }
        // Filterwert
        strParamValue = ExcelWorkbookUtilities.ParameterIndicator + objImportFilter.FilterName.Replace(ExcelWorkbookUtilities.LowDashReplacement, ExcelWorkbookUtilities.DollarSign) + ExcelWorkbookUtilities.SQLExportFilterValPostfix;
        if (SQLQuery.Contains(strParamValue))
        {
          dictParameters.Add(strParamValue, "");
        }
      }
      return dictParameters;
    }
    /// <summary>
    /// Replaces every occurrence of each key with its value in single quotes, doubling any quotes
    /// inside. For example, "O'Neil" becomes 'O''Neil', and a null value becomes ''. Keys are
    /// applied in the dictionary's enumeration order.
    /// </summary>
    public static string AddParameterValuesToSQLQuery(string strSQLQuery, Dictionary<string, string> lstParameterValues)
    {
      string newSQLQuery = strSQLQuery;
      foreach (string strParameter in lstParameterValues.Keys)
      {
        newSQLQuery = newSQLQuery.Replace(strParameter, "'" + lstParameterValues[strParameter]?.Replace("'", "''") + "'");
      }
      return newSQLQuery;
    }
    /// <summary>
    /// Matches the name against SqlDbType names, ignoring case; for example, "INT" gives Int and
    /// "nvarchar" gives NVarChar. "numeric" has no enum member of that name. The first enum name
    /// does not match it, so the else-if returns Decimal on the first pass. Any other unknown name,
    /// such as "sysname", ends as NVarChar. A null argument throws at ToLower.
    /// </summary>
    public static System.Data.SqlDbType GetSqlDbTypeFromString(string strSQLDataType)
    {
      // Deklaration der Rückgabe-Variable
      System.Data.SqlDbType myReturnValue = default(System.Data.SqlDbType);
      // Alle verfügbaren ENUM- Felder 
      Array ValueArrays = System.Enum.GetValues(typeof(System.Data.SqlDbType));
      foreach (System.Data.SqlDbType ValueObject in ValueArrays)
      {
        if (ValueObject.ToString().ToLower() == strSQLDataType.ToLower())
        {
          myReturnValue = ValueObject;
          return myReturnValue;
        }
        else if (strSQLDataType.ToLower() == "numeric")
        {
          myReturnValue = System.Data.SqlDbType.Decimal;
          return myReturnValue;
        }
      }
      // Wenn nichts gefunden wird => Standard ist NVarChar
      myReturnValue = System.Data.SqlDbType.NVarChar;
      return myReturnValue;

    }
  }
}
