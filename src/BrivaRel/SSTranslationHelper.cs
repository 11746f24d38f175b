namespace BrivaRel
{
    /// <summary>
    /// Looks up a text of the add-in's resources (Properties/Resources.resx) by its name.
    /// </summary>
    internal static class SSTranslationHelper
    {
        #region GetString
        // The workbook some callers pass does not change the text: every workbook reads the same resources.
        internal static string GetString(string strName, SSWorkbook objSSWorkbook = null)
        {
            return Properties.Resources.ResourceManager.GetString(strName, Properties.Resources.Culture);
        }
        #endregion
    }
}
