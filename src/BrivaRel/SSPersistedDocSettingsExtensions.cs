using System.Collections.Generic;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public static partial class SSPersistedDocSettingsExtensions
    {
        /// <summary>
        /// Completes the changed rows of the exports to save. The modified rows were recorded while
        /// editing; here a key from before the change that no sheet row holds any more is added as
        /// a deleted row (AllowRowDelete), and a non-empty sheet row whose key was not there before
        /// as an inserted row with the values of all its table columns (AllowRowInsert). Returns
        /// the exports that have changed rows. An inserted value that does not fit its column, or
        /// a drop-down text not in its lookup, sets bInvalidDataOccurred with the cell and sheet;
        /// a lookup whose values are not in the workbook sets bICMissingData.
        /// </summary>
        public static List<SSExportSetting> GetInsertedAndDeletedRowsFromSpreadsheet(this SSPersistedDocSettings objDocSettings, Excel.Workbook objWB,
                                                                                   ref bool bInvalidDataOccurred, ref string strInvalidCellAddress,
                                                                                   ref string strInvalidCellsSheetName, ref bool bICMissingData,
                                                                                   List<SSExportSetting> lstExportsToSave)
        {
            List<SSExportSetting> lstChangedExports = new List<SSExportSetting>();

            foreach (SSExportSetting objExportSetting in lstExportsToSave)
            {
                // Inserted and deleted rows are gathered afresh at every save.
                objExportSetting.lstChangedRows.RemoveAll(x => x.I || x.D);

                Excel.Worksheet objWS = objWB.Names.Item(objExportSetting.ManagedSheetName).RefersToRange.Worksheet;
                int iStartRow = objExportSetting.GetFirstAbsoluteRow_ExclHeader(objWS);
                int iNumberOfRows = objExportSetting.GetLastAbsoluteRow(objWS) - iStartRow + 1;
                int iFirstColumn = objExportSetting.GetFirstAbsoluteColumn(objWS);
                int iLastColumn = objExportSetting.GetLastAbsoluteColumn(objWS);

                List<LookupValues> lstLookupValues = objExportSetting.GenerateDDLLookupValues(objWB);
                List<PrimaryKey> lstSheetKeys = objExportSetting.GetPrimaryKeysFromSpreadsheet(objWS, lstLookupValues, iStartRow, iNumberOfRows, objDocSettings.NullValueIdentifier);

                if (objExportSetting.AllowRowDelete)
                {
                    foreach (PrimaryKey objKeyBefore in objExportSetting.lstPrimaryKeysBeforeChange)
                    {
                        if (!lstSheetKeys.Exists(x => x.PrimaryKeyHash == objKeyBefore.PrimaryKeyHash))
                        {
                            objExportSetting.lstChangedRows.Add(new DCR { D = true, K = new PrimaryKey(objKeyBefore) });
                        }
                    }
                }

                if (objExportSetting.AllowRowInsert)
                {
                    foreach (PrimaryKey objSheetKey in lstSheetKeys.FindAll(x => !objExportSetting.lstPrimaryKeysBeforeChange.Exists(y => y.PrimaryKeyHash == x.PrimaryKeyHash)))
                    {
                        DCR objInsertedRow = new DCR { I = true, K = new PrimaryKey(objSheetKey) };
                        string strFirstInvalidCellAddress = "";

                        for (int iColumn = iFirstColumn; iColumn <= iLastColumn; iColumn++)
                        {
                            Excel.Range objCell = objWS.Cells[objSheetKey.TemporaryRowIndex, iColumn];
                            object objCellValue = objCell.Value2;
                            string strValue = objCellValue == null ? "" : objCellValue.ToString();
                            bool bValid = true;

                            // A drop-down text is stored as the value at the same index of its lookup. The
                            // database fills the identity column, so it is not checked.
                            LookupValues objLookup = lstLookupValues.Find(x => x.AbsoluteColumnIndex == iColumn);
                            SSColumnMapping objColMap = objExportSetting.lstColumnMapping.Find(x => x.AbsoluteSheetColumnIndex == iColumn && x.MappingType == MappingTypes.MapToSpreadsheet
                                                                                             && !x.IsReadOnly && x.DatabaseColumnName != objExportSetting.IdentityColumn);
                            if (objLookup != null)
                            {
                                int iTextIndex = objLookup.lstTexts.IndexOf(strValue);
                                bValid = iTextIndex >= 0 || strValue.Length == 0;
                                if (iTextIndex >= 0)
                                {
                                    strValue = objLookup.lstValues[iTextIndex];
                                }
                            }
                            else if (objColMap != null)
                            {
                                string strValidationErrorMsg = "";
                                bValid = DataValidation.ValidateValueDatatype(objColMap, strValue, "", ref strValidationErrorMsg, objDocSettings);
                            }

                            if (!bValid && strFirstInvalidCellAddress.Length == 0)
                            {
                                strFirstInvalidCellAddress = objCell.get_Address(false, false);
                            }

                            objInsertedRow.C.Add(new C { I = iColumn, V = strValue });
                        }

                        // A row without any value (such as the empty row below a table) is not inserted.
                        if (objInsertedRow.C.Exists(x => x.V.Length > 0))
                        {
                            objExportSetting.lstChangedRows.Add(objInsertedRow);

                            // The first invalid cell is the one the save selects afterwards.
                            if (strFirstInvalidCellAddress.Length > 0 && !bInvalidDataOccurred)
                            {
                                bInvalidDataOccurred = true;
                                strInvalidCellAddress = strFirstInvalidCellAddress;
                                strInvalidCellsSheetName = objWS.Name;
                            }
                        }
                    }
                }

                if (objExportSetting.lstChangedRows.Count > 0)
                {
                    if (objExportSetting.lstIntegrityCheck.Exists(x => objExportSetting.lstColumnMapping.Exists(y => y.DatabaseColumnName == x.ParentDatabaseColumnName)
                                                                       && !lstLookupValues.Exists(y => y.LookupName == x.GetLookupImportName())))
                    {
                        bICMissingData = true;
                    }

                    lstChangedExports.Add(objExportSetting);
                }
            }

            return lstChangedExports;
        }
    }
}
