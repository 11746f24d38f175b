namespace BrivaRel.Database
{
    /// <summary>
    /// Filter rows with a meaning of their own. The row that selects all records stands in the
    /// first group, which has no group above it.
    /// </summary>
    public static class SpecialFilterDifinitions
    {
        public class SpecialFilterDifinition
        {
            public int FilterGroup { get; set; }
        }

        public static readonly SpecialFilterDifinition FilterAllRecords = new SpecialFilterDifinition() { FilterGroup = 1 };
    }
}
