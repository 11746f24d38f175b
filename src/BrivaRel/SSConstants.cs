namespace BrivaRel
{
    /// <summary>
    /// Fixed texts of the add-in's message boxes.
    /// </summary>
    public static class SSConstants
    {
        public const string c_strAppTitle = "BrivaRel";
        public const string c_strAppTitleWithError = "BrivaRel - Error";
        public const string c_strSwitchingOnAutoSaveNotSupported = "Switching on AutoSave is not supported in workbooks that are linked to a database by BrivaRel. AutoSave has been switched off again.";

        /// <summary>
        /// The sheet column name of a GUID column, which the change recording treats apart (SSWorkbook.GetDataFromCellsInRange).
        /// </summary>
        public const string CIGUID = "CIGUID";
    }
}
