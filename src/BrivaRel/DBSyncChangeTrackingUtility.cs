using System;
using System.Collections.Generic;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    /// <summary>
    /// Keeps the picture of where each export table and import cell stood before a sheet edit
    /// (SSWorkbook.lstExportChangeTracking / lstImportChangeTracking), and tells the SheetChange
    /// handler whether an edit inserted or deleted rows or columns through them.
    /// </summary>
    public static class DBSyncChangeTrackingUtility
    {
        #region Tracking lists

        public static List<ExportChangeTracking> GetExportChanges(Excel.Workbook objWB, SSPersistedDocSettings objDocSettings)
        {
            List<ExportChangeTracking> lstExportChanges = new List<ExportChangeTracking>();

            foreach (SSExportSetting objExportSetting in objDocSettings.lstSSExportSettings)
            {
                ExportChangeTracking objTracking = GetExportChange(objWB, objDocSettings, objExportSetting);
                if (objTracking != null)
                {
                    lstExportChanges.Add(objTracking);
                }
            }

            return lstExportChanges;
        }

        public static List<ImportChangeTracking> GetImportChanges(Excel.Workbook objWB, SSPersistedDocSettings objDocSettings)
        {
            List<ImportChangeTracking> lstImportChanges = new List<ImportChangeTracking>();

            foreach (SSImportSetting objImportSetting in objDocSettings.lstSSImportSettings)
            {
                Excel.Worksheet objWS = GetManagedWorksheet(objWB, objDocSettings, objImportSetting.ManagedSheetName);
                if (objWS == null || objImportSetting.InsertIntoCell.Length == 0)
                {
                    continue;
                }

                lstImportChanges.Add(new ImportChangeTracking
                {
                    ManagedSheetName = objImportSetting.ManagedSheetName,
                    ImportIntoCellAddress = objImportSetting.InsertIntoCell,
                    ImportIntoCellRange = objWS.Range[objImportSetting.InsertIntoCell]
                });
            }

            return lstImportChanges;
        }

        /// <summary>
        /// Replaces the tracking entry of one export (after a refresh moved or resized its table).
        /// </summary>
        public static void UpdateExportChangeTracking(List<ExportChangeTracking> lstExportChangeTracking, SSPersistedDocSettings objDocSettings, Excel.Workbook objWB, SSExportSetting objExportSetting)
        {
            lstExportChangeTracking.RemoveAll(x => x.SSExportSettingID == objExportSetting.SSExportSettingID);

            ExportChangeTracking objTracking = GetExportChange(objWB, objDocSettings, objExportSetting);
            if (objTracking != null)
            {
                lstExportChangeTracking.Add(objTracking);
            }
        }

        #endregion

        #region Change check

        /// <summary>
        /// An edit whose target is whole rows or whole columns is a row/column insert or delete.
        /// When it runs through an export table or moves an import cell, the result says so; outside
        /// design mode the operation is to be undone, and IsRowDeleted tells a delete (the sheet's
        /// used range got shorter than it was before the change) from an insert.
        /// </summary>
        public static CheckForChangeResults CheckIfWorksheetChangeInfluenceDBSync(SSWorkbook objSSWorkbook, Excel.Range Target, bool isDesignerMode)
        {
            CheckForChangeResults objResults = new CheckForChangeResults();

            Excel.Worksheet objWS = Target.Worksheet;
            bool bEntireRows = Target.get_Address(External: false) == Target.EntireRow.get_Address(External: false);
            bool bEntireColumns = Target.get_Address(External: false) == Target.EntireColumn.get_Address(External: false);

            if (!bEntireRows && !bEntireColumns)
            {
                return objResults;
            }

            string strManagedSheetName = SSStaticSheetNamesExtensions.GetStaticSheetName(objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames, objWS);
            if (strManagedSheetName.Length == 0)
            {
                return objResults;
            }

            int iFirstRow = Target.Row;
            int iFirstColumn = Target.Column;

            foreach (ExportChangeTracking objTracking in objSSWorkbook.lstExportChangeTracking.FindAll(x => x.ManagedSheetName == strManagedSheetName))
            {
                Excel.Range objFullRange = objWS.Range[objTracking.RefersToFullRange];
                // A designer's export refers to its table's header row: its rows are those of the table below it
                if (objFullRange.Rows.Count == 1 && objFullRange.ListObject != null)
                {
                    objFullRange = objFullRange.ListObject.Range;
                }
                int iLastRow = objFullRange.Row + objFullRange.Rows.Count - 1;
                int iLastColumn = objFullRange.Column + objFullRange.Columns.Count - 1;

                // Rows at or above the table's last row, or columns at or left of its last column,
                // move or cut through the table.
                if ((bEntireRows && iFirstRow <= iLastRow) || (bEntireColumns && iFirstColumn <= iLastColumn))
                {
                    objResults.IsRowOrColumnInsertedOrDeleted = true;

                    if (bEntireRows)
                    {
                        Excel.Range objUsedRange = objWS.UsedRange;
                        int iLastUsedRow = objUsedRange.Row + objUsedRange.Rows.Count - 1;
                        if (iLastUsedRow < objTracking.LastUsedRowBeforeChange)
                        {
                            objResults.IsRowDeleted = true;
                        }
                    }
                }
            }

            foreach (ImportChangeTracking objTracking in objSSWorkbook.lstImportChangeTracking.FindAll(x => x.ManagedSheetName == strManagedSheetName))
            {
                Excel.Range objImportCell = objWS.Range[objTracking.ImportIntoCellAddress];

                if ((bEntireRows && iFirstRow <= objImportCell.Row) || (bEntireColumns && iFirstColumn <= objImportCell.Column))
                {
                    objResults.IsRowOrColumnInsertedOrDeleted = true;
                }
            }

            if (objResults.IsRowOrColumnInsertedOrDeleted && !isDesignerMode)
            {
                objResults.CancelPreviousOperation = true;
            }

            return objResults;
        }

        #endregion

        #region Helpers

        private static ExportChangeTracking GetExportChange(Excel.Workbook objWB, SSPersistedDocSettings objDocSettings, SSExportSetting objExportSetting)
        {
            Excel.Worksheet objWS = GetManagedWorksheet(objWB, objDocSettings, objExportSetting.ManagedSheetName);
            if (objWS == null || objExportSetting.RefersToFullRange.Length == 0)
            {
                return null;
            }

            Excel.Range objUsedRange = objWS.UsedRange;

            return new ExportChangeTracking
            {
                SSExportSettingID = objExportSetting.SSExportSettingID,
                RefersToFullRange = objExportSetting.RefersToFullRange,
                ManagedSheetName = objExportSetting.ManagedSheetName,
                FullRange = objWS.Range[objExportSetting.RefersToFullRange],
                UsedRange = objUsedRange,
                LastUsedRowBeforeChange = objUsedRange.Row + objUsedRange.Rows.Count - 1
            };
        }

        private static Excel.Worksheet GetManagedWorksheet(Excel.Workbook objWB, SSPersistedDocSettings objDocSettings, string strManagedSheetName)
        {
            string strWorksheetName = SSStaticSheetNamesExtensions.GetWorksheetName(objDocSettings.lstSSManagedSheetNames, objWB, strManagedSheetName);
            if (strWorksheetName.Length == 0)
            {
                return null;
            }

            return (Excel.Worksheet)objWB.Worksheets[strWorksheetName];
        }

        #endregion
    }
}
