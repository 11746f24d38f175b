/*
 * Checks one cell value, passed as text, against the column type and size held in a column mapping
 * before it is written back. It returns true or false, and on failure it fills a by-reference
 * message for the user. A single static method switches on the lower-cased column type name. Each
 * branch parses the text in the current culture and then checks range, integrality, digit counts
 * or length. Nullable columns accept the document's null marker first. Column types with no
 * matching branch fall through and pass.
 */
using System;
using System.Linq;
using Microsoft.Office.Tools.Excel;
using System.Windows.Forms;
using System.Globalization;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    /// <summary>
    /// Holds only the static validation entry point and keeps no state, so calls are independent
    /// and can come in any order.
    /// </summary>
    class DataValidation
    {

        /// <summary>
        /// Returns true when strValue fits the column. strValidationErrorMsg is assigned only on a
        /// false result and is left untouched otherwise. strFormula is read only by the null-marker
        /// test at the top, and objPersistedDocSettings supplies the null marker and the document's
        /// recorded add-in version. strValue must not be null, because several branches read its
        /// Length.
        /// </summary>
        public static bool ValidateValueDatatype(SSColumnMapping objColMap, string strValue, string strFormula, ref string strValidationErrorMsg,
                                                 SSPersistedDocSettings objPersistedDocSettings)
        {
            //1. if the value is not nullable and is back end NULL identifier then skip it allowing nulls
            if (objColMap.IsNullable)
            {
                // A nullable column accepts three things: the configured null marker, an empty
                // string, or a cell whose shown text equals HashNotAvailable.Value while both the
                // null marker and the cell formula equal HashNotAvailable.Key. All three must be
                // handled here, since none of them would parse as a number below.
                if (strValue == objPersistedDocSettings.NullValueIdentifier || strValue.Length == 0 || (strValue == ExcelWorkbookUtilities.HashNotAvailable.Value && objPersistedDocSettings.NullValueIdentifier == ExcelWorkbookUtilities.HashNotAvailable.Key && strFormula == ExcelWorkbookUtilities.HashNotAvailable.Key))
                    return true;
            }

            // Lower-casing makes the match case-insensitive, so "BigInt" and "BIGINT" take the
            // same branch. Any name without a case leaves the switch and reaches the final return
            // true.
            switch (objColMap.ColumnType.ToString().ToLower())
            {
                // Int64.TryParse uses the integer number style and the current culture. A leading
                // sign and surrounding spaces are allowed, but group separators and decimal points
                // are not, so "1,000" and "5.0" are rejected here.
                case "bigint":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }
                        }

                        // The parse fails for anything outside the Int64 range, so an overflowing
                        // value lands in the not-valid message rather than the out-of-bounds one.
                        Int64 lResult = 0;

                        //Is this a numerical value?
                        if (Int64.TryParse(strValue, out lResult))
                        {
                            //See whether it lies in the bounds
                            Double dLowerBound = -Math.Pow(2, 63);
                            Double dUpperBound = Math.Pow(2, 63) - 1;

                            // Both bounds are doubles covering the full Int64 span, so any value
                            // that parsed compares within them.
                            if (lResult < dLowerBound || lResult > dUpperBound)
                            {
                                strValidationErrorMsg = "This value " +
                                        "\nis out of bounds for the 'BigInt' datatype.\nPlease check your database documentation for the column bounds.";

                                return false;
                            }
                            else
                                return true;
                        }
                        else
                        {

                            // Reached for text that is not a whole number in long form, including
                            // empty text for a non-nullable column.
                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'BigInt' datatype.\nPlease check your database documentation.";

                            return false;
                        }
                    }
                // The value is parsed as a double rather than an integer, so culture group
                // separators and a zero fraction are allowed. "1,000" and "7.0" pass, "7.5" fails
                // the truncation test, and 2147483648 fails the bounds test.
                case "int":
                case "integer":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }
                        }

                        // Double.TryParse with default styles accepts a leading sign, a decimal
                        // point, group separators and an exponent in the current culture.
                        Double dResult = 0;


                        //Is this a numerical value?
                        if (Double.TryParse(strValue, out dResult))
                        {
                            //See whether it is integer
                            if (dResult == Math.Truncate(dResult))
                            {
                                // These are the signed 32-bit limits, -2147483648 and 2147483647,
                                // held as doubles so they compare directly with the parsed value.
                                Double dLowerBound = -Math.Pow(2, 31);
                                Double dUpperBound = Math.Pow(2, 31) - 1;

                                if (dResult < dLowerBound || dResult > dUpperBound)
                                {
                                    strValidationErrorMsg = "This value " +
                                            "\nis out of bounds for the 'Int' datatype.\nPlease check your database documentation for the column bounds.";

                                    return false;
                                }
                                else
                                    return true;
                            }
                            else
                            {

                                // The text is numeric but has a non-zero fraction, such as
                                // "12.25", so Math.Truncate changed it.
                                strValidationErrorMsg = "This value " +
                                        "\nis not valid for the 'Int' datatype.\nPlease check your database documentation.";

                                return false;
                            }

                        }
                        else
                        {

                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Int' datatype.\nPlease check your database documentation.";

                            return false;
                        }
                    }
                // Only the integers 0 and 1 are accepted. "true" and "false" fail the parse, and
                // "2" or "-1" fail the bounds test.
                case "bit":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }
                        // Parsing as Int64 rejects a decimal form such as "1.0", even though it
                        // equals 1.
                        Int64 lResult = 0;

                        //Is this a numerical value?
                        if (Int64.TryParse(strValue, out lResult))
                        {
                            //See whether it lies in the bounds
                            if (lResult >= 0 && lResult <= 1)
                                return true;
                            else
                            {
                                strValidationErrorMsg = "This value " +
                                        "\nis out of bounds for the 'Bit' datatype.\nPlease check your database documentation for the column bounds.";

                                return false;
                            }
                        }
                        else
                        {

                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Int' datatype.\nPlease check your database documentation.";

                            return false;
                        }
                    }
                // Any text that Double.TryParse accepts is accepted, apart from what the bounds
                // comparison rejects.
                case "float":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        // The bounds are the extreme finite doubles, so a finite parsed value
                        // always lies within them.
                        Double fResult = 0;

                        //Is this a numerical value?
                        if (Double.TryParse(strValue, out fResult))
                        {
                            //See whether it lies in the bounds
                            Double fLowerBound = Double.MinValue;
                            Double fUpperBound = Double.MaxValue;

                            if (fResult < fLowerBound || fResult > fUpperBound)
                            {
                                strValidationErrorMsg = "This value " +
                                        "\nis out of bounds for the 'Float' datatype.\nPlease check your database documentation for the column bounds.";

                                return false;
                            }
                            return true;
                        }
                        else
                        {

                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Float' datatype.\nPlease check your database documentation.";

                            return false;
                        }

                    }
                // Works like the float branch but parses to Single, so text whose value overflows
                // Single's range fails the parse.
                case "real":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        // Single.TryParse uses the same current-culture float styles as
                        // Double.TryParse.
                        Single fResult = 0;

                        //Is this a numerical value?
                        if (Single.TryParse(strValue, out fResult))
                        {
                            //See whether it lies in the bounds
                            Single fLowerBound = Single.MinValue;
                            Single fUpperBound = Single.MaxValue;

                            if (fResult < fLowerBound || fResult > fUpperBound)
                            {
                                strValidationErrorMsg = "This value " +
                                        "\nis out of bounds for the 'Float' datatype.\nPlease check your database documentation for the column bounds.";

                                return false;
                            }
                            return true;
                        }
                        else
                        {

                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Float' datatype.\nPlease check your database documentation.";

                            return false;
                        }

                    }
                // The value must parse as a number in every case. The precision and scale digit
                // checks run only for documents whose recorded add-in version is not earlier than
                // the threshold, and older documents accept any parseable number.
                case "decimal":
            

                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        // The parsed double decides only whether the text is numeric and supplies
                        // the exponent expansion. The digit counts below are taken from the text
                        // itself.
                        Double dResult = 0;

                        //Is this a numerical value?
                        if (Double.TryParse(strValue, out dResult))
                        {
                            //For documents created with version 7.0.4 or later, check precision and scale after removing thousand separators
                            if (CompareVersionNumbers.IsDocumentVersionBefore(objPersistedDocSettings.CreatedWithAddInVersion, "7.0.4") == false)
                            {
                                // Reading both separators from the current culture keeps the split
                                // consistent with how TryParse read the value. In a culture using
                                // "," for decimals and "." for groups, "1.234,5" splits into
                                // "1234" and "5".
                                string strDecSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                                string strThousSep = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
                                string strNoThouSep = strValue;
                                // Exponent text such as "1.5E3" is rewritten to fixed-point form
                                // with twenty fraction digits. The "f20" format uses the current
                                // culture too, so the decimal separator still matches strDecSep.
                                if (strValue.ToLower().Contains("e"))
                                {
                                    strNoThouSep = dResult.ToString("f20");
                                }

                                // Group separators are removed so that "1,234.5" counts four
                                // integer digits, not four digits spread over two pieces.
                                strNoThouSep = strNoThouSep.Replace(strThousSep, "");

                                // Leading zeros are not significant, so "007.5" counts one integer
                                // digit. "0.25" becomes ".25", which leaves an empty integer part
                                // with zero digits.
                                strNoThouSep = strNoThouSep.TrimStart('0');

                                // The first part holds the integer digits and the second, if
                                // present, holds the fraction digits. Text with no separator gives
                                // a single part and a fraction count of zero.
                                string[] objParts = strNoThouSep.Split(new string[] { strDecSep }, StringSplitOptions.None);
                                // Counting only digit characters leaves out a minus sign. "-12.5"
                                // counts two integer digits.
                                int iValuePlaceValues = objParts[0].Count(char.IsDigit);
                                int iFractionPlaceValues = objParts.Length > 1 ? objParts[1].Count(char.IsDigit) : 0;

                                // Trailing fraction zeros are dropped when some non-zero fraction
                                // digit remains. For example, "1,234.50" gives 4 integer digits
                                // and 1 fraction digit. A fraction made only of zeros keeps its
                                // full count, so "1.00" counts 2.
                                if (iFractionPlaceValues > 0 && objParts[1].TrimEnd('0').Count(char.IsDigit) > 0)
                                {
                                    iFractionPlaceValues = objParts[1].TrimEnd('0').Count(char.IsDigit);
                                }
                                // ColumnLength acts as the total precision here. With precision 6
                                // and scale 2, the traced "1,234.50" totals 5 digits and passes
                                // this check.
                                if (iValuePlaceValues + iFractionPlaceValues > objColMap.ColumnLength)
                                {
                                    strValidationErrorMsg = String.Format("This value is not valid for precision of {0}.\nPlease check your database documentation and ensure you haven’t typed extra places or accidently set the value as Text not Number.",
                                    objColMap.ColumnLength);
                                    return false;
                                }
                                // The room left for integer digits is precision minus scale. With
                                // 6 and 2 that is 4, so 1234.5 passes and 12345 fails.
                                if (iValuePlaceValues > objColMap.ColumnLength - objColMap.ColumnLengthScale)
                                {
                                    strValidationErrorMsg = String.Format("This value is not valid - the number of decimal places before the decimal point is {0}.\nPlease check your database documentation and ensure you haven’t typed extra places or accidently set the value as Text not Number.",
                                    objColMap.ColumnLength - objColMap.ColumnLengthScale);
                                    return false;
                                }

                                // ColumnLengthScale is the limit for fraction digits. With scale
                                // 2, "1.255" counts 3 and fails.
                                if (iFractionPlaceValues > objColMap.ColumnLengthScale)
                                {
                                    strValidationErrorMsg = string.Format("This value is not valid - the number of decimal places after the decimal point is {0}.\nPlease check your database documentation.", objColMap.ColumnLengthScale);
                                    return false;
                                }
                            }
                            // Reached both after all digit checks pass and directly for documents
                            // older than the threshold.
                            return true;
                        }
                        else
                        {

                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Decimal' datatype.\nPlease check your database documentation.";

                            return false;
                        }

                    }
                // Money only has to parse as a double in the current culture. No range, precision
                // or scale is checked.
                case "money":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        // Only the success of the parse matters, and the parsed number is not used
                        // afterwards.
                        Double dResult = 0;


                        //Is this a numerical value?
                        if (Double.TryParse(strValue, out dResult))
                        {
                            return true;
                        }
                        else
                        {

                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Money' datatype.\nPlease check your database documentation.";

                            return false;
                        }

                    }
                // A ColumnLength of -1 means the large-text form, limited to 2^31-1 characters.
                // Any other value is used as the exact maximum length in characters, counted as
                // UTF-16 units by string.Length.
                case "varchar":
                    {
                        // Only used to build the failure message. It holds the limit that was
                        // exceeded once bDataInvalid is set.
                        string strLength = "NULL";
                        bool bDataInvalid = false;

                        // The large-text branch compares the length with 2147483647 as a double.
                        if (objColMap.ColumnLength == -1)
                        {
                            if (strValue.Length > Math.Pow(2, 31) - 1)
                            {
                                bDataInvalid = true;
                                strLength = (Math.Pow(2, 31) - 1).ToString();
                            }
                        }
                        else
                            if (strValue.Length > objColMap.ColumnLength)
                        {
                            bDataInvalid = true;
                            strLength = objColMap.ColumnLength.ToString();
                        }

                        // The length checks above only record the outcome, so the message is built
                        // once here for either limit.
                        if (bDataInvalid)
                        {
                            strValidationErrorMsg = "This value " +
                                    "\nhas an invalid length for the text datatype. The length of this column is " + strLength + ".\nPlease check your database documentation for the column bounds.";

                            return false;
                        }
                        return true;
                    }
                // Unlike the varchar branch, any non-positive ColumnLength, not only -1, falls
                // back to the large limit.
                case "nvarchar":
                    {
                        // The declared length counts characters; -1 (max) keeps the two-billion limit.
                        double dMaxLength = objColMap.ColumnLength > 0 ? objColMap.ColumnLength : Math.Pow(2, 31) - 1;
                        if (!(strValue.Length > dMaxLength))
                        {
                            return true;
                        }
                        else
                        {
                            strValidationErrorMsg = "This value " +
                                    "\nhas an invalid length for the nVarChar datatype. The length of this column is " + dMaxLength.ToString() + ".\nPlease check your database documentation for the column bounds.";

                            return false;
                        }
                    }
                // Uses the same length rule as nvarchar. A declared length of 10 accepts up to 10
                // characters and does not require padding to exactly 10.
                case "char":
                    {
                        double dMaxLength = objColMap.ColumnLength > 0 ? objColMap.ColumnLength : Math.Pow(2, 31) - 1;
                        if (!(strValue.Length > dMaxLength))
                        {
                            return true;
                        }
                        else
                        {
                            strValidationErrorMsg = "This value " +
                                    "\nhas an invalid length for the nChar datatype. The length of this column is " + dMaxLength.ToString() + ".\nPlease check your database documentation for the column bounds.";

                            return false;
                        }
                    }
                // Uses the same rule and message as the char branch, so nchar and char differ only
                // in the type name matched.
                case "nchar":
                    {
                        double dMaxLength = objColMap.ColumnLength > 0 ? objColMap.ColumnLength : Math.Pow(2, 31) - 1;
                        if (!(strValue.Length > dMaxLength))
                        {
                            return true;
                        }
                        else
                        {
                            strValidationErrorMsg = "This value " +
                                    "\nhas an invalid length for the nChar datatype. The length of this column is " + dMaxLength.ToString() + ".\nPlease check your database documentation for the column bounds.";

                            return false;
                        }
                    }
                // The cell text must be a number, meaning the spreadsheet's OLE Automation serial
                // date, and not a formatted date string such as "2/3/2020".
                case "datetime":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        // DateTime.FromOADate throws ArgumentException for serials outside the
                        // range DateTime can represent. The catch below turns that throw into a
                        // validation failure.
                        Double dResult = 0;

                        //Is this a numerical value?
                        if (Double.TryParse(strValue, out dResult))
                        {
                            //Only check whether the value converts to a date
                            try
                            {
                                // ReSharper disable once UnusedVariable
                                DateTime dTemp = DateTime.FromOADate(dResult);
                                return true;
                            }
                            catch
                            {
                                strValidationErrorMsg = "This value " +
                                        "\nis not valid for the 'Datetime' datatype.\nPlease check your database documentation.";
                                return false;
                            }
                        }
                        else
                        {
                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Datetime' datatype.\nPlease check your database documentation.";

                            return false;
                        }
                    }
                // Validated exactly like datetime. Both branches accept the same serial range and
                // differ only in the type named in the message.
                case "datetime2":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        double dResult;

                        //Is this a numerical value?
                        if (Double.TryParse(strValue, out dResult))
                        {
                            //Only check whether the value converts to a date
                            try
                            {
                                // ReSharper disable once UnusedVariable
                                DateTime dTemp = DateTime.FromOADate(dResult);
                                return true;
                            }
                            catch
                            {
                                strValidationErrorMsg = "This value " +
                                        "\nis not valid for the 'Datetime2' datatype.\nPlease check your database documentation.";
                                return false;
                            }
                        }
                        else
                        {
                            strValidationErrorMsg = "This value " +
                                    "\nis not valid for the 'Datetime2' datatype.\nPlease check your database documentation.";

                            return false;
                        }
                    }


                // Accepts the texts 1, 0, true, false and null, compared case-insensitively, so
                // "TRUE" and "Null" pass. Other forms such as "yes" or "2" are rejected.
                case "bool":
                case "boolean":
                    {
                        if (objColMap.IsNullable)
                        {
                            if (strValue.Length == 0)
                            {
                                strValue = "NULL";
                            }

                        }

                        // The inner switch only returns on failure. Accepted values break out to
                        // the final return true.
                        switch (strValue.ToString().ToLower())
                        {
                            case "1":
                            case "0":
                            case "true":
                            case "false":
                            case "null":
                                //Do nothing
                                break;
                            // The message is set only on this path, and the method returns at
                            // once.
                            default:
                                strValidationErrorMsg = "This value " +
                                        "\nis not valid for the 'Boolean' datatype.\nPlease check your database documentation.";
                                return false;
                        }
                        // Leaves the outer switch, so the result comes from the shared return
                        // below.
                        break;
                    }
            }

            // Reached by the boolean branch on success and by any column type that no case
            // matched, so an unrecognised type is never rejected.
            return true;
        }
    }
}
