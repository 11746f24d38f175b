/*
 * Maps a column mapping's database type to a .NET type and to date, time or number groups, and
 * turns cell text into DateTime or TimeSpan values. Numeric text is read as an OLE Automation date
 * serial under en-US number rules. Other text falls back to DateTime.Parse. Conversion failures on
 * the numeric path return default values, while parse failures on the text path throw.
 */
using System;
using System.Globalization;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public static class SSColumnMappingExtensions
    {
        /// <summary>
        /// Some types change kind: float and real map to decimal, and tinyint, smallint and int all
        /// map to int. Any type not listed throws.
        /// </summary>
        public static Type GetDotNetType(this SSColumnMapping objColumnMapping)
        {
            switch (objColumnMapping.ColumnType)
            {
                case DatabaseColumnTypes.bigint:
                    return typeof(Int64);

                case DatabaseColumnTypes.bit:
                    return typeof(bool);

                case DatabaseColumnTypes.@decimal:
                case DatabaseColumnTypes.@float:
                case DatabaseColumnTypes.money:
                case DatabaseColumnTypes.numeric:
                case DatabaseColumnTypes.real:
                case DatabaseColumnTypes.smallmoney:
                    return typeof(decimal);

                case DatabaseColumnTypes.@char:
                case DatabaseColumnTypes.nchar:
                case DatabaseColumnTypes.ntext:
                case DatabaseColumnTypes.nvarchar:
                case DatabaseColumnTypes.text:
                case DatabaseColumnTypes.varchar:
                case DatabaseColumnTypes.xml:
                    return typeof(string);

                case DatabaseColumnTypes.datetime:
                case DatabaseColumnTypes.datetime2:
                case DatabaseColumnTypes.smalldatetime:
                case DatabaseColumnTypes.date:
                    return typeof(DateTime);

                case DatabaseColumnTypes.datetimeoffset:
                    return typeof(DateTimeOffset);

                case DatabaseColumnTypes.tinyint:
                case DatabaseColumnTypes.int_:
                case DatabaseColumnTypes.smallint:
                    return typeof(int);

                case DatabaseColumnTypes.time:
                    return typeof(TimeSpan);

                case DatabaseColumnTypes.uniqueidentifier:
                    return typeof(Guid);
            }

            throw new Exception("Undefined column type leading up to this function.");
        }

        /// <summary>
        /// Time is excluded here; ColumnIsTime covers it separately.
        /// </summary>
        public static bool ColumnIsDate(this SSColumnMapping objColumnMapping)
        {
            return (objColumnMapping.ColumnType == DatabaseColumnTypes.datetime ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.datetime2 ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.smalldatetime ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.date ||
                objColumnMapping.ColumnType == DatabaseColumnTypes.datetimeoffset);
        }

        public static bool ColumnIsTime(this SSColumnMapping objColumnMapping)
        {
            return (objColumnMapping.ColumnType == DatabaseColumnTypes.time);
        }

        /// <summary>
        /// Bit is not counted here; GetDotNetType maps it to bool.
        /// </summary>
        public static bool ColumnIsNumber(this SSColumnMapping objColumnMapping)
        {
            return (objColumnMapping.ColumnType == DatabaseColumnTypes.@decimal ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.@float ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.real ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.money ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.smallmoney ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.numeric ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.tinyint ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.bigint ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.smallint ||
                        objColumnMapping.ColumnType == DatabaseColumnTypes.int_);
        }

        public static DateTime GetDateTimeFromExcelDate(this SSColumnMapping objColumnMapping,
            string strExcelDateValue)
        {
            DateTime dtResult = new DateTime();

            double dblExcelDate;
            // NumberStyles.Number accepts a sign, thousands separators and a decimal point, so
            // "1,234.5" reads as 1234.5. The en-US culture keeps this independent of the user's
            // locale.
            if (double.TryParse(strExcelDateValue, NumberStyles.Number,
                CultureInfo.GetCultureInfo("en-US"), out dblExcelDate))
            {
                try
                {
                    // Serials of 1 or below, including negatives and time-only fractions, are
                    // shifted by 60 days. For example, 0.5 becomes 60.5 before conversion.
                    if (dblExcelDate <= 1)
                    {
                        dblExcelDate = dblExcelDate + 60.0;
                    }

                    // FromOADate throws for serials outside its range. The empty catch then leaves
                    // dtResult as the default DateTime, which is DateTime.MinValue.
                    dtResult = DateTime.FromOADate(dblExcelDate);
                }
                catch
                {
                }
            }
            else
            {
                // Parses with the current culture and throws FormatException when the text is not
                // a recognisable date.
                dtResult = DateTime.Parse(strExcelDateValue);
            }

            return dtResult;
        }

        public static TimeSpan GetTimeFromExcelDate(this SSColumnMapping objColumnMapping,
            string strExcelTimeValue)
        {
            TimeSpan tsResult = new TimeSpan();
            double dblExcelTime;
            if (double.TryParse(strExcelTimeValue, NumberStyles.Number,
                CultureInfo.GetCultureInfo("en-US"), out dblExcelTime))
            {
                try
                {
                    // Numeric input only yields a value for time columns; for other types the
                    // result stays TimeSpan.Zero. For example, 0.5 gives 12:00:00, because only
                    // the time of day is kept.
                    if (objColumnMapping.ColumnType == DatabaseColumnTypes.time)
                    {
                        tsResult = DateTime.FromOADate(dblExcelTime).TimeOfDay;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Non-numeric text is parsed for any column type, and only its time of day is
                // kept. Unparseable text throws.
                tsResult = DateTime.Parse(strExcelTimeValue).TimeOfDay;
            }

            return tsResult;
        }
    }
}
