/*
 * One sort entry of a designer: a column, the order text and a position among the sort columns;
 * each new entry gets its own Guid.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDesignerSort
    {
        public SSDesignerSort()
        {
            ID = Guid.NewGuid();
            SortColumn = "";
            SortOrder = "";
            SortColumnsOrdering = 0;
        }

        public Guid ID { get; set; }

        public string SortColumn { get; set; }

        public string SortOrder { get; set; }

        public int SortColumnsOrdering { get; set; }
    }
}
