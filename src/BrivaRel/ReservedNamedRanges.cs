namespace BrivaRel
{
    /// <summary>
    /// Prefixes of the workbook names the add-in keeps for itself, so it can tell its own names
    /// from the user's (managed sheet names use "sqlspds_" the same way).
    /// </summary>
    public static class ReservedNamedRanges
    {
        /// <summary>
        /// Names holding the range of a designer setting's dynamic read-only columns.
        /// </summary>
        public const string DynamicReadOnlyPrefix = "sqlspds_readonly_";
    }
}
