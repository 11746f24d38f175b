namespace BrivaRel
{
    public static class SSWorksheet
    {
        /// <summary>
        /// Starts the defined names that identify the add-in's sheets (as the managed sheet names do).
        /// </summary>
        public const string SSStaticSheetNamePrefix = "sqlspds_";
    }
}
