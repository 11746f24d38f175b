using System;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// One column of a view: the name it has in the view, the base-table column behind it, and
    /// whether an update through the view can write it.
    /// </summary>
    [Serializable]
    public class UpdatebleViewColumn
    {
        public UpdatebleViewColumn()
        {
            ColumnName = "";
            SchemaName = "";
            TableName = "";
            ViewColumnName = "";
            BaseTableColumnName = "";
            BaseTableName = "";
            BaseTableSchemaName = "";
            Updateable = false;
        }

        public string ColumnName { get; set; }

        public string SchemaName { get; set; }

        public string TableName { get; set; }

        public string ViewColumnName { get; set; }

        public string BaseTableColumnName { get; set; }

        public string BaseTableName { get; set; }

        public string BaseTableSchemaName { get; set; }

        public string BaseTableSchemaAndName
        {
            get { return BaseTableSchemaName.Length == 0 ? BaseTableName : BaseTableSchemaName + "." + BaseTableName; }
        }

        public bool Updateable { get; set; }
    }
}
