using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Globalization;
using System.Linq;

namespace BrivaRel
{
    /// <summary>
    /// Extension class for <see cref="SSColumnMapping"/>.
    /// </summary>
    public static class SSColumnMappingExtensions
    {
        /// <summary>
        /// Get dot net variable type based on a SSColumnMapping
        /// </summary>
        /// <param name="objColumnMapping"></param>
        /// <returns></returns>
        public static Type GetDotNetType(this SSColumnMapping objColumnMapping)
        {
            // A null ColumnType, or any type not listed below, falls through to the exception.
            if (objColumnMapping.ColumnType != null)
                switch (objColumnMapping.ColumnType)
                {
                    case DatabaseColumnTypes.Bigint:
                        return typeof(Int64);
                    case DatabaseColumnTypes.Bit:
                        return typeof(Boolean);
                    case DatabaseColumnTypes.Numeric:
                    case DatabaseColumnTypes.Money:
                    case DatabaseColumnTypes.Smallmoney:
                    // float and tinyint are carried as Decimal, while integer, smallint and
                    // mediumint map to Int32.
                    case DatabaseColumnTypes.Float:
                    case DatabaseColumnTypes.Tinyint:
                    case DatabaseColumnTypes.Decimal:
                        return typeof(Decimal);
                    case DatabaseColumnTypes.Char:
                    case DatabaseColumnTypes.Nchar:
                    case DatabaseColumnTypes.Nvarchar:
                    case DatabaseColumnTypes.Varchar:
                    case DatabaseColumnTypes.Text:
                    // uniqueidentifier and time are carried as strings. The separate uniqueier
                    // entry maps to Guid, and timespan maps to TimeSpan.
                    case DatabaseColumnTypes.Uniqueidentifier:
                    case DatabaseColumnTypes.Time:
                        return typeof(String);
                    case DatabaseColumnTypes.Date:
                    case DatabaseColumnTypes.Datetime:
                    case DatabaseColumnTypes.Datetime2:
                    case DatabaseColumnTypes.Smalldatetime:
                        return typeof(DateTime);
                    case DatabaseColumnTypes.Datetimeoffset:
                        return typeof(DateTimeOffset);
                    case DatabaseColumnTypes.Int:
                    case DatabaseColumnTypes.Smallint:
                    case DatabaseColumnTypes.Mediumint:
                        return typeof(Int32);
                    case DatabaseColumnTypes.Timespan:
                        return typeof(TimeSpan);
                    case DatabaseColumnTypes.Uniqueier:
                        return typeof(Guid);
                }

            throw new Exception("Requested column is not defined!");
        }

        /// <summary>
        /// Determines if the underlying column type is a date.
        /// </summary>
        /// <returns></returns>
        public static bool ColumnIsDate(this SSColumnMapping objColumnMapping)
        {
            // datetimeoffset counts as a date here, although GetDotNetType maps it to
            // DateTimeOffset rather than DateTime.
            if (objColumnMapping.ColumnType == DatabaseColumnTypes.Date ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.Datetime ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.Datetime2 ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.Smalldatetime ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.Datetimeoffset)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the underlying column type is a time.
        /// </summary>
        /// <returns></returns>
        public static bool ColumnIsTime(this SSColumnMapping objColumnMapping)
        {
            return objColumnMapping.ColumnType == DatabaseColumnTypes.Time;
        }

        /// <summary>
        /// Determines if the underlying column type is an integer number.
        /// </summary>
        /// <returns></returns>
        public static bool ColumnIsNumber(this SSColumnMapping objColumnMapping)
        {
            // Includes money, which GetDotNetType maps to Decimal. numeric, decimals, float and
            // smallmoney are not included.
            return objColumnMapping.ColumnType == DatabaseColumnTypes.Bigint
                || objColumnMapping.ColumnType == DatabaseColumnTypes.Int
                || objColumnMapping.ColumnType == DatabaseColumnTypes.Money
                || objColumnMapping.ColumnType == DatabaseColumnTypes.Smallint
                || objColumnMapping.ColumnType == DatabaseColumnTypes.Tinyint
                || objColumnMapping.ColumnType == DatabaseColumnTypes.Mediumint;
        }

        /// <summary>
        /// Get a DateTime from the Excel date value.
        /// </summary>
        /// <param name="objColumnMapping"></param>
        /// <param name="strExcelDateValue"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeFromExcelDate(this SSColumnMapping objColumnMapping, string strExcelDateValue)
        {
            DateTime objDateTime = new DateTime();

            double dblExcelDate;
            // en-US parsing makes "." the decimal separator whatever the user's locale.
            // NumberStyles.Any also accepts thousands separators and currency symbols.
            if (double.TryParse(strExcelDateValue, NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out dblExcelDate)) // excel dates are passed as number 
            {
                try
                {
                    // Excel counts a leap day that does not exist in its first year, so serials
                    // below 60 are one day behind OLE Automation dates. Serial 59 becomes 60,
                    // while serial 60 and above are left unchanged.
                    if (dblExcelDate <= 59) // Excel/Lotus 2/29/1900 bug
                        dblExcelDate = dblExcelDate + 1;
                    // Serials outside the OLE Automation range throw here, and the exception is
                    // passed on to the caller.
                    objDateTime = DateTime.FromOADate(dblExcelDate);
                }
                catch
                {
                    throw;
                }
            }
            else // if not excel date then try to read it as date
            {
                // Non-numeric text is parsed with the current culture. Unlike the numeric path, a
                // parse failure throws to the caller.
                objDateTime = DateTime.Parse(strExcelDateValue);
            }

            return objDateTime;
        }

        /// <summary>
        /// Get time from the Excel time value.
        /// </summary>
        /// <param name="objColumnMapping"></param>
        /// <param name="strExcelTimeValue"></param>
        /// <returns></returns>
        public static TimeSpan GetTimeFromExcelDate(this SSColumnMapping objColumnMapping, string strExcelTimeValue)
        {
            var objTimeSpan = new TimeSpan();

            double dblExcelTime;
            if (double.TryParse(strExcelTimeValue, NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out dblExcelTime)) // excel dates are passed as number 
            {
                try
                {
                    // Numeric input yields a time only for time columns; other column types get
                    // TimeSpan.Zero. The whole-day part is dropped: 0.5 gives 12:00 and 1.25 gives
                    // 06:00.
                    if (objColumnMapping.ColumnType == DatabaseColumnTypes.Time)
                    {
                        objTimeSpan = DateTime.FromOADate(dblExcelTime).TimeOfDay;
                    }
                }
                catch
                {
                    throw;
                }
            }
            else // if not excel time then try to read it as time
            {
                // Text input gives the time of day whatever the column type, and throws if it
                // cannot be parsed.
                objTimeSpan = DateTime.Parse(strExcelTimeValue).TimeOfDay;
            }

            return objTimeSpan;
        }

    }
}
