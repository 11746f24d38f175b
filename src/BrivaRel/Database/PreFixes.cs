namespace BrivaRel.Database
{
    /// <summary>
    /// Column names a filter query returns: Text and Value, and for a tree filter one set per
    /// level: Gr1, Gr1Value, Gr1IsExpanded, Gr2, ...
    /// </summary>
    public static class PreFixes
    {
        public const string TextColumnName = "Text";
        public const string ValueColumnName = "Value";
        public const string GroupColumnName = "Gr";
        public const string ExpandedFixedValueIndentifier = "Fixed";
    }
}
