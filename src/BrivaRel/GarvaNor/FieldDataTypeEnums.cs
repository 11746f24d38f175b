namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// Field data types that are not database column types. A designer column's type is compared
    /// with these by value, so each value lies outside the DatabaseColumnTypes values.
    /// </summary>
    public enum FieldDataTypeEnums : int
    {
        Lookup = 1000
    }
}
