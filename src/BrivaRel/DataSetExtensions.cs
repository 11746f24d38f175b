/*
 * Builds the size text shown after a column type, such as "nvarchar (50)", from a column's length,
 * precision and scale; GetColumnTypeAndLength puts the result of GetColumnLengthAsString in
 * parentheses after the type name.
 */
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Data.SqlClient;

namespace BrivaRel
{
    /// <summary>
    /// Extension class for <see cref="DatabaseColumnInfo"/>.
    /// </summary>
    public static class DatabaseColumnInfoExtensions
    {
        /// <summary>
        /// Gets the column length.
        /// </summary>
        /// <param name="columnInfo"></param>
        /// <returns></returns>
        public static string GetColumnLengthAsString(this DatabaseColumnInfo columnInfo)
        {
            var strLength = "";
            strLength = columnInfo.Length.ToString();
            // A length of -1 is shown as the max label, and the halving step below keeps that
            // label.
            if (columnInfo.Length == -1)
            {
                strLength = LabelText.MaxText;
            }

            // Any type whose name starts with n has its length halved, e.g. nvarchar with length
            // 100 gives "50"; this includes numeric, whose text is replaced below when precision
            // or scale is set.
            if (columnInfo.ColumnType.ToString().Substring(0, 1).ToLower() == "n")
            {
                if (strLength != LabelText.MaxText)
                {
                    strLength = (columnInfo.Length / 2).ToString();
                }
            }

            // Precision or scale replaces the length text only for the listed types: decimal with
            // 18 and 2 gives "18,2", datetime2 with scale 7 gives "7"; other types keep the length
            // text.
            if (columnInfo.Precision != 0 || columnInfo.Scale != 0)
            {
                switch (columnInfo.ColumnType)
                {
                    case DatabaseColumnTypes.numeric:
                    case DatabaseColumnTypes.smallmoney:
                    case DatabaseColumnTypes.money:
                    case DatabaseColumnTypes.bigint:
                    case DatabaseColumnTypes.integer:
                    case DatabaseColumnTypes.mediumint:
                    case DatabaseColumnTypes.tinyint:
                    case DatabaseColumnTypes.decimals:
                    case DatabaseColumnTypes.@float:
                        strLength = columnInfo.Precision + "," + columnInfo.Scale;
                        break;
                    case DatabaseColumnTypes.datetime2:
                    case DatabaseColumnTypes.datetimeoffset:
                        strLength = columnInfo.Scale + "";
                        break;
                }
            }

            return strLength;
        }

        /// <summary>
        /// Gets the column type and length (such as varchar (50)).
        /// </summary>
        /// <param name="columnInfo"></param>
        /// <returns></returns>
        public static String GetColumnTypeAndLength(this DatabaseColumnInfo columnInfo)
        {
            return columnInfo.ColumnType.ToString() + " (" + GetColumnLengthAsString(columnInfo) + ")";
        }
        
    } // end of class.
}
