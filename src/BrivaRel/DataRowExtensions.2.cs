/*
 * Writes a DateTime into the DataRow column named by a column mapping and returns the invariant
 * "yyyy-MM-dd HH:mm:ss" text of it. Datetimeoffset columns receive a DateTimeOffset; every other
 * column receives that text.
 */
using System;
using System.Data;
using System.Globalization;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    internal static class DataRowExtensions
    {
        private static readonly string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly CultureInfo cultureInfo = CultureInfo.InvariantCulture;

        public static string AddDateTimeColumn(this DataRow input, SSColumnMapping columnMapping, DateTime dateTime)
        {
            var dateStr = dateTime.ToString(dateTimeFormat, cultureInfo);
            if (columnMapping.ColumnType == DatabaseColumnTypes.datetimeoffset)
            {
                // Components are copied field by field down to milliseconds, so sub-millisecond
                // ticks are dropped, and the offset is the local zone's UTC offset for that date.
                input[columnMapping.DatabaseColumnName] = new DateTimeOffset(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond, TimeZoneInfo.Local.GetUtcOffset(dateTime));
            }
            else // date time
            {
                input[columnMapping.DatabaseColumnName] = dateStr;
            }
            return dateStr;
        }
    }
}
