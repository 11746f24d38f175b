namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// How the designer's filters are joined (SSDesignerSetting.FilterOperator holds the member name)
    /// </summary>
    public enum SSDataTypeExportFilterOperator : int
    {
        AND,
        OR
    }

    /// <summary>
    /// Operator keys of a designer column filter (SSDesignerColumnFilterOperator.OperatorKey) that take values
    /// </summary>
    public enum DesignerColumnFilterType : int
    {
        Equals,
        NotEquals,
        GreaterThan,
        GreaterThanEqualsTo,
        NotGreaterThan,
        LessThan,
        LesserThanEqualsTo,
        NotLesserThan,
        Between,
        NotBetween,
        Like,
        NotLike,
        In
    }
}
