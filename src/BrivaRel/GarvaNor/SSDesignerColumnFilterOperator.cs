using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDesignerColumnFilterOperator
    {
        public SSDesignerColumnFilterOperator()
        {
            ColumnFilterType = DesignerColumnFilterOperatorType.TextFilter;
            OperatorName = "";
            OperatorKey = "";
            Operator = "";
        }

        public DesignerColumnFilterOperatorType ColumnFilterType { get; set; }

        public string OperatorName { get; set; }

        public string OperatorKey { get; set; }

        public string Operator { get; set; }

        /// <summary>
        /// The one column type (DatabaseColumnTypes name) the operator is offered for; null for every column of its filter type
        /// </summary>
        public string SupportsDatabaseColumnType { get; set; }
    }
}
