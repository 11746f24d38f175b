namespace BrivaRel
{
    /// <summary>
    /// Values for SSColumnMapping.InsertFilterValue_Part when a column takes one part of a
    /// selected import filter value. 0 means the whole value; a part is its 1-based position in
    /// the split value (Export / Metadata read lstSplittedFilters[InsertFilterValue_Part - 1]).
    /// </summary>
    public static class InsertFilterValueParts
    {
        public const int CreatedRowState = 1;
        public const int ModifiedRowState = 2;
        public const int DeletedRowState = 3;
        public const int OptionalState = 4;
        public const int IsTrueState = 5;
        public const int IsFalseState = 6;
    }
}
