/*
 * Serializable settings for one designer column, pairing a DatabaseColumnInfo with display and
 * editing options. One constructor sets defaults and the other takes every value from an existing
 * column.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDesignerColumn
    {
        /// <summary>
        /// ColumnOrder is not assigned here, so it starts at the int default of 0. The column
        /// starts shown and every other flag off.
        /// </summary>
        public SSDesignerColumn()
        {
            DatabaseColumnInfo = new DatabaseColumnInfo();
            CustomColumnName = "";
            ShowColumn = true;
            IsReadOnly = false;
            IsKeyColumn = false;
            IsFormulaColumn = false;
            MappedToSQLQuery = "";
            UserDefinedDefaultValue = "";
        }
        /// <summary>
        /// objToCopyFrom must not be null, since its properties are read directly. Unlike the
        /// default constructor, this one also carries over ColumnOrder.
        /// </summary>
        public SSDesignerColumn(SSDesignerColumn objToCopyFrom)
        {
            DatabaseColumnInfo = objToCopyFrom.DatabaseColumnInfo;
            CustomColumnName = objToCopyFrom.CustomColumnName;
            ColumnOrder = objToCopyFrom.ColumnOrder;
            ShowColumn = objToCopyFrom.ShowColumn;
            IsReadOnly = objToCopyFrom.IsReadOnly;
            IsKeyColumn = objToCopyFrom.IsKeyColumn;
            IsFormulaColumn = objToCopyFrom.IsFormulaColumn;
            MappedToSQLQuery = objToCopyFrom.MappedToSQLQuery;
            UserDefinedDefaultValue = objToCopyFrom.UserDefinedDefaultValue;
        }

        public DatabaseColumnInfo DatabaseColumnInfo { get; set; }

        public string CustomColumnName { get; set; }

        public int ColumnOrder { get; set; }

        public bool ShowColumn { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsKeyColumn { get; set; }

        public bool IsFormulaColumn { get; set; }

        public string MappedToSQLQuery { get; set; }

        public string UserDefinedDefaultValue { get; set; }
    }
}
