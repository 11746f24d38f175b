namespace BrivaRel
{
    /// <summary>
    /// Fixed limits the dialogs check designer settings against.
    /// </summary>
    public static class SSStatics
    {
        /// <summary>
        /// Longest user-defined default value (characters) an import created by the designer may
        /// carry and still be edited in dlgManageImports. The other copy of that dialog blocks on
        /// any value at all, hence 0.
        /// </summary>
        public const int UserDefinedDefaultValueSize = 0;

        /// <summary>
        /// Longest custom column SQL (characters) an import created by the designer may carry and
        /// still be edited in dlgManageImports. The other copy of that dialog blocks on any
        /// value at all, hence 0.
        /// </summary>
        public const int UserDefinedQueryValueSize = 0;
    }
}
