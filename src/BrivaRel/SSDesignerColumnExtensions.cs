/*
 * Sorts a designer column into a category by the single enum value in its
 * DatabaseColumnInfo.ColumnType, through four extension predicates: date, time, number and text.
 * Each predicate compares that value against a fixed set of DatabaseColumnTypes members and
 * returns true on a match, false otherwise. The methods keep no state, so they can be called in
 * any order. No enum name appears in two of the sets, and a type named in none of them gets false
 * from all four.
 */
using System;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public static class SSDesignerColumnExtensions
    {
        /// <summary>
        /// Both offset-aware and small date-time types count as dates, but plain Time does not, so
        /// a time-of-day column returns false here and true only from ColumnIsTime.
        /// </summary>
        public static Boolean ColumnIsDate(this SSDesignerColumn objDesignerColumn)
        {
            // The receiver and its DatabaseColumnInfo are used without a null check, so a null for
            // either throws NullReferenceException instead of returning false; the same holds in
            // every method here.
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Date ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Datetime ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Datetime2 ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Datetimeoffset ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Smalldatetime)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only the single Time member matches, so this is the narrowest of the four checks.
        /// </summary>
        public static Boolean ColumnIsTime(this SSDesignerColumn objDesignerColumn)
        {
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Time)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean ColumnIsNumber(this SSDesignerColumn objDesignerColumn)
        {
            // Both the exact types, such as Decimal and Money, and the approximate Float and Real
            // return true, as do Bit and Undefined.
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Int ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Smallint ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Float ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Undefined ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Bit ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Bigint ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Decimal ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Int ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Money ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Numeric ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Real ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Smallint ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Smallmoney ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Tinyint)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Both fixed-length and variable-length character types match, in single-byte and
        /// N-prefixed forms alike, plus the Text and Ntext types.
        /// </summary>
        public static Boolean ColumnIsText(this SSDesignerColumn objDesignerColumn)
        {
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Char ||
                      objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Nchar ||
                      objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Ntext ||
                      objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Nvarchar ||
                      objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Text ||
                      objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Varchar)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


    }
}
