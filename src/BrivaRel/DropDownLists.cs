using System;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    /// <summary>
    /// The imports that fill the drop-down lists of the designer's lookup columns. Each database
    /// lookup of a designer export gets an integrity-check import, named by the lookup
    /// (SSForeignKey.GetLookupImportName), that the refresh loads into the hidden sheet; the list
    /// validation of the lookup column refers to its first column (the text the sheet shows), the
    /// second column holds the key.
    /// </summary>
    public static class DropDownLists
    {
        public static void CreateDropDownListImports(SSPersistedDocSettings objDocSettings)
        {
            foreach (SSExportSetting objExportSetting in objDocSettings.lstSSExportSettings.FindAll(x => x.CreatedBySSDesignerSettingID != Guid.Empty))
            {
                foreach (SSForeignKey objLookup in objExportSetting.lstIntegrityCheck.FindAll(x => x.LookupType == LookupTypes.Database))
                {
                    if (objDocSettings.lstSSImportSettings.Exists(x => x.ImportName == objLookup.GetLookupImportName()))
                    {
                        continue;
                    }

                    //Each list takes two columns of the hidden sheet, one column apart from the next list.
                    int intColumn = 1;
                    while (objDocSettings.lstSSImportSettings.Exists(x => x.IsIntegrityCheckImport && x.InsertIntoCell == ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumn) + "1"))
                    {
                        intColumn = intColumn + 3;
                    }

                    objDocSettings.lstSSImportSettings.Add(new SSImportSetting()
                    {
                        ImportName = objLookup.GetLookupImportName(),
                        CreatedBySSDesignerSettingID = objExportSetting.CreatedBySSDesignerSettingID,
                        ManagedSheetName = objExportSetting.ManagedSheetName,
                        InsertIntoCell = ExcelWorksheetUtilities.GetExcelColumnNameFromNumber(intColumn) + "1",
                        IsIntegrityCheckImport = true,
                        DropDownListContainsNull = objLookup.AllowNullForNullableColumns,
                        ClearImportRows = true,
                        DefaultDatabase = objLookup.Database,
                        SQLQueryText = "SELECT " + GetLookupTextSQL(objLookup) + " AS [Text], [" + objLookup.FKField.Replace("]", "]]") + "] AS [Value]" + Environment.NewLine
                            + "FROM [" + objLookup.Database.Replace("]", "]]") + "].[" + objLookup.FKTable.Schema.Replace("]", "]]") + "].[" + objLookup.FKTable.Name.Replace("]", "]]") + "]" + Environment.NewLine
                            + (objLookup.FilterSQL.Length > 0 ? "WHERE " + objLookup.FilterSQL + Environment.NewLine : "")
                            + "ORDER BY " + (objLookup.SortSQL.Length > 0 ? objLookup.SortSQL : "1")
                    });
                }
            }
        }

        /// <summary>
        /// The lookup's text: its text fields joined by their separators, as the designer's SELECT shows it.
        /// </summary>
        private static string GetLookupTextSQL(SSForeignKey objLookup)
        {
            string strText = "Convert(NVARCHAR(1000),[" + objLookup.TextField1.Replace("]", "]]") + "])";
            if (objLookup.TextField2.Length > 0)
            {
                strText = strText + " + ISNULL('" + (objLookup.Separator1 ?? "").Replace("'", "''") + "' + Convert(NVARCHAR(1000),[" + objLookup.TextField2.Replace("]", "]]") + "]), '')";
            }
            if (objLookup.TextField3.Length > 0)
            {
                strText = strText + " + ISNULL('" + (objLookup.Separator2 ?? "").Replace("'", "''") + "' + Convert(NVARCHAR(1000),[" + objLookup.TextField3.Replace("]", "]]") + "]), '')";
            }
            return strText;
        }
    }
}
