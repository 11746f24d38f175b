/*
 * Serializable reference to a table or view whose text form, returned by both ToString and
 * AsStringWithPeriods, is the name alone or the schema and name joined by a period.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class TableInfo
    {
        public TableInfo()
        {
            Schema = "";
            Name = "";
            Type = TableType.Table;
        }

        public string Schema { get; set; }

        public string Name { get; set; }

        public TableType Type { get; set; }

        public string SchemaAndName
        {
            // Example: schema "dbo" and name "Orders" give dbo.Orders, and an empty schema gives
            // just Orders.
            get { return Schema.Length == 0 ? Name : Schema + "." + Name; }
        }

        public string AsStringWithPeriods()
        {
            return SchemaAndName;
        }

        public override string ToString()
        {
            return SchemaAndName;
        }
    }
}
