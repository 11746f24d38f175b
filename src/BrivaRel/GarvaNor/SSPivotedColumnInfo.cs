/*
 * Serializable record that pairs a spreadsheet column name with a database key and a column
 * position, all starting as empty strings or zero.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSPivotedColumnInfo
    {
        public SSPivotedColumnInfo()
        {
            ExcelColumnName = "";
            DatabaseKey = "";
            ExcelColumnOrder = 0;
        }

        public string ExcelColumnName { get; set; }

        public string DatabaseKey { get; set; }

        public int ExcelColumnOrder { get; set; }
    }
}
