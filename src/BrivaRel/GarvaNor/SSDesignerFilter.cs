/*
 * One filter condition of a designer, identified by a Guid: a column, an operator object and up to
 * two values.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDesignerFilter
    {
        /// <summary>
        /// Each new filter gets a fresh Guid and starts as DesignerFilterTypes.NewFilter.
        /// </summary>
        public SSDesignerFilter()
        {
            ID = Guid.NewGuid();
            Type = DesignerFilterTypes.NewFilter;
            DatabaseColumn = "";
            ColumnFilterOperator = new SSDesignerColumnFilterOperator();
            Value1 = "";
            Value2 = "";
        }

        /// <summary>
        /// The copy keeps the source's ID and shares its ColumnFilterOperator object, so both match
        /// by ID.
        /// </summary>
        public SSDesignerFilter(SSDesignerFilter objToCopyFrom)
        {
            ID = objToCopyFrom.ID;
            Type = objToCopyFrom.Type;
            DatabaseColumn = objToCopyFrom.DatabaseColumn;
            ColumnFilterOperator = objToCopyFrom.ColumnFilterOperator;
            Value1 = objToCopyFrom.Value1;
            Value2 = objToCopyFrom.Value2;
        }

        public Guid ID { get; set; }

        public DesignerFilterTypes Type { get; set; }

        public string DatabaseColumn { get; set; }

        public SSDesignerColumnFilterOperator ColumnFilterOperator { get; set; }

        public string Value1 { get; set; }

        public string Value2 { get; set; }
    }
}
