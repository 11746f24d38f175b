namespace BrivaRel.GarvaNor
{
    public static class Constants
    {
        /// <summary>
        /// Separates the parts of a selected filter value (char 34, the double quote), as Export splits them.
        /// </summary>
        public const char Separator_Char = (char)34;
    }
}
