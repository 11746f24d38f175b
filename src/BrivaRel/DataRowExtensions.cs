using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Data;
using System.Globalization;

namespace BrivaRel
{
    /// <summary>
    /// Extension methods for the <see cref="DataRow"/> class.
    /// </summary>
    internal static class DataRowExtensions
    {
        /// <summary>
        /// Seven fractional digits keep the full 100-nanosecond precision of DateTime. The
        /// invariant culture keeps the separators the same on every locale.
        /// </summary>
        private static readonly string dateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        private static readonly CultureInfo cultureInfo = CultureInfo.InvariantCulture;

        /// <summary>
        /// Sets the column value of a <see cref="DateTime"/> value to a <see cref="DataRow"/>.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="columnMapping"></param>
        /// <param name="dateTime"></param>
        /// <returns>The database-formatted <see cref="DateTime"/> as <see cref="string"/>.</returns>
        public static string AddDateTimeColumn(this DataRow input, SSColumnMapping columnMapping, DateTime dateTime)
        {
            // apply a database-unspecific format to the datetime value.
            // the format is adjusted for the different SQL data types later.
            var dateTimeString = dateTime.ToString(dateTimeFormat, cultureInfo);

            // datetimeoffset columns get a DateTimeOffset with the machine's local UTC offset at
            // that moment. The constructor takes whole milliseconds, so anything finer is dropped.
            // All other column types store the string.
            if (columnMapping.ColumnType == DatabaseColumnTypes.Datetimeoffset)
            {
                input[columnMapping.DatabaseColumnName] = new DateTimeOffset(dateTime.Year, dateTime.Month, dateTime.Day,
                                                                             dateTime.Hour, dateTime.Minute,
                                                                             dateTime.Second, dateTime.Millisecond,
                                                                             TimeZoneInfo.Local.GetUtcOffset(dateTime));
            }
            else
            {
                input[columnMapping.DatabaseColumnName] = dateTimeString;
            }

            // Always the formatted string, even for datetimeoffset columns, where the row holds
            // the DateTimeOffset instead.
            return dateTimeString;
        }
    }
}
