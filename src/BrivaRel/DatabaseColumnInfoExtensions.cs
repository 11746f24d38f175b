/*
 * Builds the size suffix shown with a database column type and joins it to the type name for
 * display. The suffix can be "max", a halved nvar length, "precision,scale" or a fractional-second
 * scale.
 */
using System;

using BrivaRel.GarvaNor;
using QlmLicenseLib;

namespace BrivaRel
{
    public static class DatabaseColumnInfoExtensions
    {
        public static string GetColumnLengthAsString(this DatabaseColumnInfo columnInfo)
        {
            // default string...
            // use length
            string strColumnLength = columnInfo.Length.ToString();

            // if the length is -1 then it is max 
            if (columnInfo.Length == -1)
            {
                strColumnLength = "max";
            }

            // nvar types report their length in bytes, so halve it
            if (columnInfo.ColumnType.ToString().ToLower().StartsWith("nvar"))
            {
                // Skipping "max" keeps it from being turned back into a number: integer division
                // of -1 by 2 would give "0".
                if (strColumnLength != "max")
                {
                    strColumnLength = (columnInfo.Length / 2).ToString();
                }
            }

            // is the column type decimal or numeric do I want to use precision and scale
            if (columnInfo.Precision != 0 ||
                columnInfo.Scale != 0)
            {
                // Types not listed keep the length string from above even when precision or scale
                // is set. For example, Datetime2 with scale 7 gives "7".
                switch (columnInfo.ColumnType)
                {
                    case DatabaseColumnTypes.Decimal:
                    case DatabaseColumnTypes.Numeric:
                    case DatabaseColumnTypes.Smallmoney:
                    case DatabaseColumnTypes.Money:
                        strColumnLength = columnInfo.Precision.ToString() + "," + columnInfo.Scale.ToString();
                        break;

                    case DatabaseColumnTypes.Datetime2:
                    case DatabaseColumnTypes.Datetimeoffset:
                    case DatabaseColumnTypes.Time:
                        strColumnLength = columnInfo.Scale.ToString();
                        break;
                }
            }

            return strColumnLength;
        }

        public static string GetColumnTypeAndLength(this DatabaseColumnInfo columnInfo)
        {
            // The type part is the enum member name. For example, Decimal with precision 18 and
            // scale 2 gives "Decimal (18,2)", and a length of -1 on a non-decimal type ends in
            // "(max)".
            string strColumnLength = columnInfo.ColumnType.ToString() + " (" + GetColumnLengthAsString(columnInfo) + ")";
            return strColumnLength;
        }
    }
}
