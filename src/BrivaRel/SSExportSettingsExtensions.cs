using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    /// <summary>
    /// Where an export's table stands on its sheet (RefersToFullRange, with the header row when
    /// HeadersInFirstRow), and the primary keys of its rows as the sheet holds them.
    /// </summary>
    public static class SSExportSettingsExtensions
    {
        #region Table position

        public static int GetFirstAbsoluteColumn(this SSExportSetting objExportSetting, Excel.Worksheet objWS)
        {
            return objWS.Range[objExportSetting.RefersToFullRange].Column;
        }

        public static int GetLastAbsoluteColumn(this SSExportSetting objExportSetting, Excel.Worksheet objWS)
        {
            Excel.Range objFullRange = objWS.Range[objExportSetting.RefersToFullRange];
            return objFullRange.Column + objFullRange.Columns.Count - 1;
        }

        /// <summary>
        /// The first data row: with a header row, the row below the range's top.
        /// </summary>
        public static int GetFirstAbsoluteRow_ExclHeader(this SSExportSetting objExportSetting, Excel.Worksheet objWS)
        {
            return objWS.Range[objExportSetting.RefersToFullRange].Row + (objExportSetting.HeadersInFirstRow ? 1 : 0);
        }

        public static int GetLastAbsoluteRow(this SSExportSetting objExportSetting, Excel.Worksheet objWS)
        {
            Excel.Range objFullRange = objWS.Range[objExportSetting.RefersToFullRange];
            // A designer's export refers to its table's header row: its rows are those of the table below it
            if (objFullRange.Rows.Count == 1 && objFullRange.ListObject != null)
            {
                objFullRange = objFullRange.ListObject.Range;
            }
            return objFullRange.Row + objFullRange.Rows.Count - 1;
        }

        #endregion

        #region Primary keys

        /// <summary>
        /// The values and texts of the export's drop-down lookups: a fixed list's from its items, a
        /// database list's from the named range its import fills (first column the value, second
        /// the text shown).
        /// </summary>
        public static List<LookupValues> GenerateDDLLookupValues(this SSExportSetting objExportSetting, Excel.Workbook objWB)
        {
            List<LookupValues> lstLookupValues = new List<LookupValues>();

            foreach (SSForeignKey objLookup in objExportSetting.lstIntegrityCheck)
            {
                string strLookupName = objLookup.GetLookupImportName();
                SSColumnMapping objColumnMapping = objExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objLookup.ParentDatabaseColumnName);

                // A fixed list has no import: its values and texts are its own items.
                if (objColumnMapping != null && objLookup.LookupType == LookupTypes.FixedList)
                {
                    lstLookupValues.Add(new LookupValues { LookupName = strLookupName, AbsoluteColumnIndex = objColumnMapping.AbsoluteSheetColumnIndex,
                        lstValues = objLookup.lstLookupFixedList.Select(x => x.Key).ToList(), lstTexts = objLookup.lstLookupFixedList.Select(x => x.Value).ToList() });
                    continue;
                }

                if (objColumnMapping == null || !ExcelWorkbookUtilities.IsNameAndReferenceValid(objWB, strLookupName))
                {
                    continue;
                }

                Excel.Range objLookupRange = objWB.Names.Item(strLookupName).RefersToRange;
                LookupValues objLookupValues = new LookupValues
                {
                    LookupName = strLookupName,
                    AbsoluteColumnIndex = objColumnMapping.AbsoluteSheetColumnIndex,
                    lstValues = new List<string>(),
                    lstTexts = new List<string>()
                };

                for (int iRow = 1; iRow <= objLookupRange.Rows.Count; iRow++)
                {
                    object objValue = ((Excel.Range)objLookupRange.Cells[iRow, 1]).Value2;
                    object objText = objLookupRange.Columns.Count > 1 ? ((Excel.Range)objLookupRange.Cells[iRow, 2]).Value2 : objValue;

                    objLookupValues.lstValues.Add(objValue == null ? "" : objValue.ToString());
                    objLookupValues.lstTexts.Add(objText == null ? "" : objText.ToString());
                }

                lstLookupValues.Add(objLookupValues);
            }

            return lstLookupValues;
        }

        public static List<PrimaryKey> GetPrimaryKeysFromSpreadsheet(this SSExportSetting objExportSetting, Excel.Worksheet objWS, List<LookupValues> lstLookupValues, string nullValueIdentifier)
        {
            int iStartRow = objExportSetting.GetFirstAbsoluteRow_ExclHeader(objWS);
            int iNumberOfRows = objExportSetting.GetLastAbsoluteRow(objWS) - iStartRow + 1;

            return objExportSetting.GetPrimaryKeysFromSpreadsheet(objWS, lstLookupValues, iStartRow, iNumberOfRows, nullValueIdentifier);
        }

        /// <summary>
        /// One key per sheet row from iStartRow, in sheet order: the key columns' values (a lookup
        /// column's text turned back into its value, the null identifier into an empty value),
        /// hashed, with TemporaryRowIndex the sheet row.
        /// </summary>
        public static List<PrimaryKey> GetPrimaryKeysFromSpreadsheet(this SSExportSetting objExportSetting, Excel.Worksheet objWS, List<LookupValues> lstLookupValues, int iStartRow, int iNumberOfRows, string nullValueIdentifier)
        {
            List<PrimaryKey> lstPrimaryKeys = new List<PrimaryKey>();
            List<SSColumnMapping> lstKeyColumns = objExportSetting.lstColumnMapping.FindAll(x => x.IsKeyColumn).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();

            for (int iRow = iStartRow; iRow < iStartRow + iNumberOfRows; iRow++)
            {
                PrimaryKey objPrimaryKey = new PrimaryKey();
                objPrimaryKey.TemporaryRowIndex = iRow;

                foreach (SSColumnMapping objKeyColumn in lstKeyColumns)
                {
                    object objCellValue = ((Excel.Range)objWS.Cells[iRow, objKeyColumn.AbsoluteSheetColumnIndex]).Value2;
                    string strValue = objCellValue == null ? "" : objCellValue.ToString();

                    LookupValues objLookup = lstLookupValues.Find(x => x.AbsoluteColumnIndex == objKeyColumn.AbsoluteSheetColumnIndex);
                    if (objLookup != null)
                    {
                        int iTextIndex = objLookup.lstTexts.IndexOf(strValue);
                        if (iTextIndex >= 0)
                        {
                            strValue = objLookup.lstValues[iTextIndex];
                        }
                    }

                    if (strValue == nullValueIdentifier)
                    {
                        strValue = "";
                    }

                    objPrimaryKey.PrimaryKeyValue.Add(new C { I = objKeyColumn.AbsoluteSheetColumnIndex, V = strValue });
                    objPrimaryKey.AddKeyToHash(strValue);
                }

                lstPrimaryKeys.Add(objPrimaryKey);
            }

            return lstPrimaryKeys;
        }

        /// <summary>
        /// Stores the keys the rows have now (after an import) as the keys before any change.
        /// </summary>
        public static void RefreshPrimaryKeysBeforeChange(this SSExportSetting objExportSetting, Excel.Worksheet objWS, int iStartRow, int iNumberOfRows, string nullValueIdentifier)
        {
            List<LookupValues> lstLookupValues = objExportSetting.GenerateDDLLookupValues((Excel.Workbook)objWS.Parent);

            objExportSetting.lstPrimaryKeysBeforeChange = objExportSetting.GetPrimaryKeysFromSpreadsheet(objWS, lstLookupValues, iStartRow, iNumberOfRows, nullValueIdentifier);
        }

        #endregion
    }
}
