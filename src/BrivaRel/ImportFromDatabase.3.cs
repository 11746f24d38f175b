/*
 * Finishes a database import once the background load completes: it writes each returned import's
 * rows into its worksheet, names the written areas, and then rebuilds the state that depends on
 * that data. The handler first branches on cancellation, worker errors and a non-empty error text,
 * and only the success path changes the workbook. On success it unprotects the managed sheets,
 * writes values as block-wise 2-D arrays split around DateTime columns, and refreshes the export
 * settings' primary-key snapshots and change tracking. It then reapplies dropdown validation and
 * data-driven protection and protects the sheets again. Each path calls CleanUp and then signals
 * the outcome through RsRefreshFinished, RsRefreshFinishedWithError or HandleError.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using BrivaRel.Properties;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Microsoft.Office.Tools.Excel;
using System.ComponentModel;
using BrivaRel;
using Microsoft.CSharp;
using Microsoft.Data.SqlClient;
using System.Xml.Linq;




namespace BrivaRel
{
    public partial class ImportFromDatabase
    {
        /// <summary>
        /// Completion handler of _objBGWorker; e.Result carries the List&lt;SSDTImport&gt; built
        /// during the load, and this method applies that list to the open workbook.
        /// </summary>
        private void Load_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Names of the sheets this run unprotects; it is declared outside the try so that both
            // the success path and the catch block can protect exactly these sheets again.
            List<string> _lstProtectedWorksheets = new List<string>();

            try
            {
                // Both handlers are detached before anything else, so this completion logic runs
                // once per attachment; CleanUp detaches them again later, which then has no
                // effect.
                _objBGWorker.DoWork -= Load_DoWork;
                _objBGWorker.RunWorkerCompleted -= Load_RunWorkerCompleted;



                // A cancelled run writes nothing and is reported as a normal finish, not as an
                // error.
                if (e.Cancelled == true)
                {
                    CleanUp();
                    if (RsRefreshFinished != null)
                        RsRefreshFinished();
                }
                else if(e.Error != null)
                {
                    // An exception thrown in the worker arrives in e.Error and is reported with an
                    // empty text; e.Result must not be read in this case, because reading it would
                    // rethrow.
                    CleanUp();

                    if (RsRefreshFinishedWithError != null)
                        RsRefreshFinishedWithError("");
                }
                else
                {

                    // A non-empty _strErrorMsg counts as failure: nothing is written to the
                    // workbook and the text goes to RsRefreshFinishedWithError.
                    if (_strErrorMsg.Length > 0)
                    {
                        CleanUp();
                        RsRefreshFinishedWithError(_strErrorMsg);

                    }
                    else
                    {
                        LogHandler.LogInfoLevelDebug("Start RunWorkerCompleted()", "Addin Instance");

                        // This runs only when the load took over Excel's events and screen
                        // updating: both are turned back on here, and calculation is recorded and
                        // then switched to manual for the writes below.
                        if (_switchEventsAndScreenupdating)
                        {
                            Globals.SSAddIn.Application.EnableEvents = true;
                            Globals.SSAddIn.Application.ScreenUpdating = true;

                            // Stores the mode in force in _ExcelCalculationMethod, which CleanUp
                            // reads to set calculation back once all writes are done.
                            _ExcelCalculationMethod =
                            Globals.SSAddIn.Application.Calculation == XlCalculation.xlCalculationManual ? ExcelCalculationMethod.ManualCalculation :
                            Globals.SSAddIn.Application.Calculation == XlCalculation.xlCalculationAutomatic ? ExcelCalculationMethod.AutomaticCalculation : ExcelCalculationMethod.SemiAutomaticCalculation;


                            // Manual calculation keeps Excel from recalculating dependent formulas
                            // after every block written below.
                            Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationManual;
                        }

                        // Collects "ImportName Rows: n | " for each import; the text appears in
                        // the debug log lines and in the usage tracking at the end.
                        string strDebugInfo = "";
                        // Preview mode needs both an application mode other than StaticReport and
                        // a document in PreviewMode. It gates the preview shapes, the
                        // duplicate-value warning and the protection message, and it is passed to
                        // ApplyDataDrivenProtection.
                        bool _bPreviewMode = AddinUtilities.GetAddInSettings().objApplicationMode != SSApplicationMode.StaticReport && 
                            _objSSWorkbook.objDocumentUserMode == DocumentUserModeType.PreviewMode;



                        // Integrity-check imports are written to the hidden sheet, so that sheet
                        // must exist and be registered under a managed sheet name before the
                        // import loop runs.
                        if (ExcelWorksheetUtilities.DoesWorksheetExists(Common.SSHiddenWorksheetName) == false)
                        {

                            LogHandler.LogInfoLevelDebug("Add hidden sheet Start", "Addin Instance");

                            Microsoft.Office.Interop.Excel.Worksheet lsWS = Globals.SSAddIn.Application.Worksheets.Add();
                            lsWS.Name = Common.SSHiddenWorksheetName;

                            // A very hidden sheet cannot be shown from Excel's Unhide dialog, only
                            // from code.
                            lsWS.Visible = XlSheetVisibility.xlSheetVeryHidden;


                            // Registers the new sheet under a managed sheet name, through the same
                            // call the else branch uses for an existing sheet.
                            string strName = _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName(lsWS);


                        }
                        else
                        {
                            // An existing hidden sheet goes through the same registration call; it
                            // is made visible only when the debugging switch is on.
                            _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.Worksheets[Common.SSHiddenWorksheetName]);

                            if (Globals.SSAddIn.ShowHiddenImportSheetdForDebugging)
                                _objSSWorkbook.objWB.Worksheets[Common.SSHiddenWorksheetName].Visible = XlSheetVisibility.xlSheetVisible;
                        }

                        LogHandler.LogInfoLevelDebug("Unprotect Sheets Start", "Addin Instance");


                        // Only sheets this refresh may write are unprotected: sheets whose managed
                        // name has an import or export setting, plus the hidden sheet. All other
                        // sheets keep their protection.
                        foreach (Microsoft.Office.Interop.Excel.Worksheet lsWorkSheet in _objSSWorkbook.objWB.Worksheets)
                        {

                            string lsManagedWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName(lsWorkSheet);


                                // The && binds before the final ||, so the hidden sheet qualifies
                                // by its name even without a managed name. A managed sheet that
                                // has only an export setting passes through the second Find.
                                if (lsManagedWorksheetName.Length > 0 &&
                                   (_objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(s => s.ManagedSheetName == lsManagedWorksheetName) != null ||
                                    _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Find(s => s.ManagedSheetName == lsManagedWorksheetName) != null) ||
                                    lsWorkSheet.Name == Common.SSHiddenWorksheetName)
                                { /*ok*/ }
                                else
                                {
                                    //Do not unprotect these worksheets.
                                    continue;
                                }
                            


                            // Only sheets that were actually protected are recorded, so the
                            // reprotection at the end leaves sheets that were open before still
                            // open.
                            if (lsWorkSheet.ProtectContents == true)
                            {
                                _lstProtectedWorksheets.Add(lsWorkSheet.Name);

                                ExcelWorksheetUtilities.UnProtectWorksheet(lsWorkSheet, _objDocSettings.ProtectionPassword);
                            }
                        }
                        
                        LogHandler.LogInfoLevelDebug("Unprotect Sheets End", "Addin Instance");


                        // This is reached only when the worker neither failed nor was cancelled,
                        // so reading e.Result does not throw here.
                        List<SSDTImport> objLstImports = (List<SSDTImport>)e.Result;

                        
                        foreach (SSDTImport objSSImport in objLstImports)
                        {
                            string lsCurrentWorkSheetName = "";

                            // Integrity-check imports always go to the hidden sheet; other imports
                            // go to the worksheet currently mapped to their managed sheet name.
                            if(objSSImport.IsIntegrityCheckImport)
                            {
                                lsCurrentWorkSheetName = Common.SSHiddenWorksheetName;
                            }
                            else
                            {
                                lsCurrentWorkSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objWB, objSSImport.ManagedSheetName);
                            }


                            strDebugInfo = strDebugInfo + objSSImport.ImportName + " Rows: " + objSSImport.lstSSDataRows.Count.ToString() + " | ";


                            LogHandler.LogInfoLevelDebug("Delete and import data for " + strDebugInfo + " Start", "Addin Instance");

                            Microsoft.Office.Interop.Excel.Worksheet lsWSheet = _objWB.Worksheets[lsCurrentWorkSheetName];



                            // This is the import's anchor cell. Its row and column are the base
                            // for every offset below, and its ListObject, if there is one, is the
                            // Excel table being filled.
                            Range lsIndicesTable = lsWSheet.Range[objSSImport.InsertIntoCell];



                            int liColumnsCount = objSSImport.lstSpreadsheetColumns.Count;
                            int liRowsCount = objSSImport.lstSSDataRows.Count;
                            // The value is 1 when a header row is written above the data and 0
                            // otherwise; the data rows then start that many rows lower.
                            int liHeaderCount = objSSImport.InsertHeaderRow == true ? 1 : 0;


                            // This is the last used row of the sheet. For example, a UsedRange
                            // that starts at row 3 with 10 rows gives 12, and the clearing steps
                            // below run down to this row.
                            int liTotalManagedSheetRowsCount = lsWSheet.UsedRange.Row + lsWSheet.UsedRange.Rows.Count - 1;



                            // A matching designer setting marks the import as designer-made, which
                            // turns on the fixed-list translation, wrap text and preview handling
                            // below.
                            SSDesignerSetting lsDesignerSetting =
                                _objDocSettings.lstSSDesignerSettings.Find(f => f.UniqueID == objSSImport.CreatedBySSDesignerSettingID);

                            bool _bSSDesignerObject = lsDesignerSetting != null;
                            // Preview texts are refreshed later only when the import's sheet is
                            // the active sheet.
                            bool _bAffectsActiveSheet = Globals.SSAddIn.Application.ActiveSheet.Name == lsCurrentWorkSheetName;


                            if (_bSSDesignerObject == true)
                            {
                                // The export setting the designer setting was created from holds
                                // the lookups; only its FixedList lookups are translated here.
                                SSExportSetting _lsSSExportSetting = _objDocSettings.lstSSExportSettings.Find(f => f.UniqueID == lsDesignerSetting.CreatedBySSExportSettingID);

                                foreach (SSForeignKey lsLookup in _lsSSExportSetting.lstIntegrityCheck.FindAll(y => y.LookupType == LookupTypes.FixedList).ToList())
                                {
                              
                                    // This gives a zero-based index into each row's cells: the
                                    // mapped sheet column minus the anchor column. For example,
                                    // mapped column 5 with anchor column 2 gives index 3.
                                    int liLookupColumnNumber = _lsSSExportSetting.lstColumnMapping.Find(f => f.DatabaseColumnName == lsLookup.ParentDatabaseColumnName).AbsoluteSheetColumnIndex - lsIndicesTable.Column;


                                    foreach (DCR x in objSSImport.lstSSDataRows)
                                    {
                                        // The loaded value is used as a fixed-list key and is
                                        // replaced in place by that entry's value before anything
                                        // is written.
                                        string mlsKey = x.C[liLookupColumnNumber].V;


                                        string lsNewValue = "";
                                        // A key that is not found in the list ends up as an empty
                                        // string.
                                        int liIndexInList = lsLookup.lstLookupFixedList.FindIndex(z => z.Key == mlsKey);
                                        if (liIndexInList >= 0)
                                        {
                                            lsNewValue = lsLookup.lstLookupFixedList[liIndexInList].Value;
                                        }

                                        // The null marker wins over the list: a cell holding
                                        // NullValueIdentifier keeps it, even if the list has a key
                                        // with the same text.
                                        if (object.Equals(mlsKey, _objDocSettings.NullValueIdentifier))
                                        {
                                            lsNewValue = _objDocSettings.NullValueIdentifier;
                                        }

                                       x.C[liLookupColumnNumber].V = lsNewValue;


                                    }
                                }

                            }


                            LogHandler.LogInfoLevelDebug("Delete and import data for " + strDebugInfo + " Step 3", "Addin Instance");
                            // The table-resize path runs only when the anchor lies inside an Excel
                            // table and the import asks for AutoSizeExcelTable.
                            if (lsIndicesTable.ListObject != null && objSSImport.AutoSizeExcelTable == true)
                            {
                            
                                // An empty result is treated as one row, so the range and the
                                // clearing below still cover one data row.
                                int newRows = liRowsCount == 0 ? 1 : liRowsCount;
                                int newCols = lsIndicesTable.ListObject.ListColumns.Count;


                                // The auto filter is removed first, using the cell at the table's
                                // header row and the anchor column.
                                ExcelWorkbookUtilities.RemoveAutoFilter(lsIndicesTable.ListObject, lsWSheet.Cells[lsIndicesTable.ListObject.Range.Row, lsIndicesTable.Column]);


                                // The range runs from the table's header row over newRows data
                                // rows and newCols columns. For example, header row 4, 10 rows and
                                // 3 columns give rows 4 to 14 and the anchor column plus 2.
                                Microsoft.Office.Interop.Excel.Range lsListRange =
                                    lsWSheet.Range[lsWSheet.Cells[lsIndicesTable.ListObject.Range.Row, lsIndicesTable.Column],
                                    lsWSheet.Cells[lsIndicesTable.ListObject.Range.Row + 1 + newRows - 1, lsIndicesTable.Column + newCols - 1]];


                                ExcelWorkbookUtilities.RemoveListObject(lsIndicesTable.ListObject, lsWSheet.Application.Workbooks);
                                
                                // Brings the add-in's own record of the table into line with the
                                // table range after the change.
                                AddinUtilities.SyncExcelTableAndAddinInternals(lsIndicesTable.ListObject.Range);

                                AddinUtilities.FinalReleaseComObject(lsListRange);

                                // This is the first row cleared below the table: the anchor row
                                // plus the row count. For example, anchor row 5 and 3 rows give
                                // row 8.
                                int liNewFirstRow = lsIndicesTable.Row + newRows;

                                //Clear the rows below the resized table
                                if (liTotalManagedSheetRowsCount >= liNewFirstRow)
                                {
                                    // Both contents and formats are cleared over exactly the
                                    // table's width, down to the last used row.
                                    lsWSheet.Range[lsWSheet.Cells[liNewFirstRow, lsIndicesTable.Column], lsWSheet.Cells[liTotalManagedSheetRowsCount, lsIndicesTable.Column + newCols - 1]].ClearContents();
                                    lsWSheet.Range[lsWSheet.Cells[liNewFirstRow, lsIndicesTable.Column], lsWSheet.Cells[liTotalManagedSheetRowsCount, lsIndicesTable.Column + newCols - 1]].ClearFormats();
                                }

                            }

                            LogHandler.LogInfoLevelDebug("Delete and import data for " + strDebugInfo + " Step 4", "Addin Instance");


                            //Workaround: Track autofilter
                            foreach (Microsoft.Office.Interop.Excel.ListObject lsListObject in lsWSheet.ListObjects)
                            {
                                // ShowAllData clears active filter criteria on every table of the
                                // sheet before the data is written.
                                try
                                {
                                    if (lsListObject.AutoFilter != null)
                                    { lsListObject.AutoFilter.ShowAllData(); }
                                }
                                catch (Exception ex)
                                {
                                    // If ShowAllData throws, the refresh stops: the user is
                                    // warned, the COM references held so far are released, Excel's
                                    // state is restored, and the run is reported as finished
                                    // rather than failed.
                                    LogHandler.LogError("Could not ascertain IRowMode Save Changes method added... ListObject: " + ex.ToString(), "Assign_column_types");

                                        AddinUtilities.ShowWarningMsg("On cell range: " + System.Environment.NewLine + System.Environment.NewLine + "Information: Could not remove an autofilter- probably one column is set as 'in-cell drop-down'" + 
                                        System.Environment.NewLine + System.Environment.NewLine + "To continue: Remove the autofilter or deactivate the 'in-cell drop-down' property of that column!");

                                        AddinUtilities.FinalReleaseComObject(lsListObject);
                                        AddinUtilities.FinalReleaseComObject(lsIndicesTable);
                                        AddinUtilities.FinalReleaseComObject(lsWSheet);

                                        CleanUp();

                                        if (RsRefreshFinished != null)
                                            RsRefreshFinished();

                                        // This returns from the whole handler, so no further
                                        // import is written.
                                        return;
                                }

                                // Each table's COM reference is released as soon as it has been
                                // handled.
                                AddinUtilities.FinalReleaseComObject(lsListObject);
                            }

                            // DateTime columns split the write into runs; the loop below writes
                            // the columns between them as separate ranges.
                            List<SSColumnInfo> lsTempList = objSSImport.lstSpreadsheetColumns.FindAll(x => x.ColumnType == DatabaseColumnTypes.DateTime);


                            int liDateColumnCount = lsTempList.Count;


                            // These are the sheet column numbers of the current run. The value 0
                            // means "not found yet", which works because sheet columns start at 1.
                            int liImportStartColumn = 0; int liImportEndColumn = 0;

                            for (int j = 0; j < liColumnsCount; j++)
                            {

                                // ColumnIndex is compared against the DateTime columns'
                                // ColumnIndex values to find where runs begin and end.
                                int liColNumber = objSSImport.lstSpreadsheetColumns[j].ColumnIndex;

                                // While no run is open, a DateTime column is skipped and the first
                                // other column opens a run.
                                if (liImportStartColumn == 0)
                                {
                                    if (lsTempList.Select(x => x.ColumnIndex).Contains(liColNumber))
                                        continue;
                                    else
                                    {
                                        liImportStartColumn = liColNumber;
                                    }
                                }

                                // A run ends just before the next DateTime column or at the last
                                // column. For example, columns 2, 3, 4 with column 4 a date give
                                // the run 2 to 3, and columns 2, 3 without dates also give 2 to 3,
                                // ending at the last column.
                                if (liImportEndColumn == 0)
                                {
                                    if (lsTempList.Select(x => x.ColumnIndex).Contains(liColNumber))
                                    {
                                        liImportEndColumn = liColNumber - 1;
                                    }
                                    else
                                    {
                                        if (j == liColumnsCount - 1)
                                        {
                                            liImportEndColumn = liColNumber;
                                        }

                                    }



                                }

                                // A finished run is written, and then both bounds are reset to 0
                                // so that the next non-date column opens a new run.
                                if (liImportStartColumn != 0 && liImportEndColumn != 0)
                                {
                                    bool lbClearImportRows = objSSImport.ClearImportRows;

                                    LogHandler.LogInfoLevelDebug("Delete Rows >" + objSSImport.ManagedSheetName + "< Step4.1", "Addin Instance");


                                    // Clears only this run's columns, from the first data row down
                                    // to the last used row, so values left from an earlier, longer
                                    // result disappear.
                                    if (lbClearImportRows == true)
                                    {
                                        if (liTotalManagedSheetRowsCount >= lsIndicesTable.Row)
                                        {
                                            object lsRangeToDelete = lsWSheet.Range[lsWSheet.Cells[lsIndicesTable.Row + liHeaderCount, liImportStartColumn],
                                                             lsWSheet.Cells[liTotalManagedSheetRowsCount, liImportEndColumn]];

                                            //Keeps the excel table and data validation
                                            ((Microsoft.Office.Interop.Excel.Range)lsRangeToDelete).ClearContents();

                                            AddinUtilities.FinalReleaseComObject(lsRangeToDelete);
                                        }

                                    }


                                    //Write the data in blocks of rows
                                    int liRowsPerBlock = 5000;
                                    // These are the offsets of the run's first and last column
                                    // from the anchor; they index both lstSpreadsheetColumns and
                                    // the cells of each data row.
                                    int liFirstColumnOffset = liImportStartColumn - lsIndicesTable.Column;
                                    int liLastColumnOffset = liImportEndColumn - lsIndicesTable.Column;

                                    //Formula rows are written one by one so that they can be skipped
                                    if (objSSImport.lstFormulaRows.Count > 0)
                                        liRowsPerBlock = 1;

                                    int liWriteStartRow = lsIndicesTable.Row;
                                    // For example, 12000 rows at 5000 per block give 3 blocks of
                                    // 5000, 5000 and 2000 rows. When formula rows exist, every row
                                    // is its own block, and zero rows give zero blocks.
                                    int liBlockCount = (int)Math.Ceiling((double)liRowsCount / (double)liRowsPerBlock);

                                    // Header cells are filled per run from the columns' ColumnName
                                    // values, at the anchor row.
                                    if (liHeaderCount > 0)
                                    {
                                        object[,] lsHeaderValues = new object[1, liLastColumnOffset - liFirstColumnOffset + 1];

                                        for (int k = liFirstColumnOffset; k <= liLastColumnOffset; k++)
                                        {
                                            lsHeaderValues[0, k - liFirstColumnOffset] = objSSImport.lstSpreadsheetColumns[k].ColumnName;
                                        }

                                        Microsoft.Office.Interop.Excel.Range lsHeaderRange = lsWSheet.Range[lsWSheet.Cells[liWriteStartRow, liImportStartColumn],
                                                         lsWSheet.Cells[liWriteStartRow, liImportEndColumn]];
                                        lsHeaderRange.Value2 = lsHeaderValues;
                                        AddinUtilities.FinalReleaseComObject(lsHeaderRange);

                                        liWriteStartRow += 1;
                                    }

                                    for (int liBlock = 0; liBlock < liBlockCount; liBlock++)
                                    {
                                        int liBlockFirstRow = liWriteStartRow + liRowsPerBlock * liBlock;
                                        // The last block ends at the last data row instead of a
                                        // full block. For example, start row 6 and 12000 rows end
                                        // the third block at row 12005.
                                        int liBlockLastRow = liBlock == liBlockCount - 1 ? liWriteStartRow + liRowsCount - 1 : liWriteStartRow + liRowsPerBlock * (liBlock + 1) - 1;
                                        int liBlockRowsCount = liBlockLastRow - liBlockFirstRow + 1;

                                        // lstFormulaRows holds 1-based positions within the data.
                                        // With one row per block, position 3 is block index 2,
                                        // which is skipped so the sheet's own content in that row
                                        // stays.
                                        if (objSSImport.lstFormulaRows.Contains(liBlockFirstRow - liWriteStartRow + 1))
                                            continue;

                                        // Each block gets one 2-D array, so the whole block is
                                        // written in a single Value2 assignment instead of cell by
                                        // cell.
                                        object[,] lsBlockValues = new object[liBlockRowsCount, liLastColumnOffset - liFirstColumnOffset + 1];

                                        for (int r = 0; r < liBlockRowsCount; r++)
                                        {
                                            for (int c = liFirstColumnOffset; c <= liLastColumnOffset; c++)
                                            {
                                                // The data row index is the block's start index plus
                                                // r. For example, block 1 at 5000 rows per block
                                                // with r = 7 reads row 5007.
                                                string lsCellValue = objSSImport.lstSSDataRows[liRowsPerBlock * liBlock + r].C[c].V;

                                                // DateTime values arrive as tick counts in text;
                                                // empty values and the null marker are both written
                                                // as the null marker.
                                                if (objSSImport.lstSpreadsheetColumns[c].ColumnType == DatabaseColumnTypes.DateTime)
                                                {
                                                    if (lsCellValue.Length > 0 && lsCellValue != _objDocSettings.NullValueIdentifier)
                                                    {
                                                        // The ticks become an OLE Automation date, the
                                                        // serial number that Excel stores for dates.
                                                        DateTime ldtCellDate = new DateTime(long.Parse(objSSImport.lstSSDataRows[liRowsPerBlock * liBlock + r].C[c].V));
                                                        double ldSerialDate = ldtCellDate.ToOADate();

                                                        //Excel counts the non-existing 1900-02-29
                                                        if (ldSerialDate < 61)
                                                            ldSerialDate -= 1;

                                                        // For example, 1900-01-01 has OA date 2, which is
                                                        // shifted to Excel serial 1, while 1900-03-01 has 61
                                                        // and stays unchanged. Dates before 1900-01-01 fall
                                                        // below 1 and are written as text instead.
                                                        if (ldSerialDate >= 1)
                                                            lsBlockValues[r, c - liFirstColumnOffset] = ldSerialDate.ToString(CultureInfo.InvariantCulture);
                                                        else
                                                            lsBlockValues[r, c - liFirstColumnOffset] = ldtCellDate.ToString();
                                                    }
                                                    else
                                                    {
                                                        lsBlockValues[r, c - liFirstColumnOffset] = _objDocSettings.NullValueIdentifier;
                                                    }
                                                }
                                                else if (objSSImport.IsIntegrityCheckImport == false)
                                                {
                                                    // Non-date values of normal imports are written
                                                    // exactly as loaded.
                                                    lsBlockValues[r, c - liFirstColumnOffset] = objSSImport.lstSSDataRows[liRowsPerBlock * liBlock + r].C[c].V;
                                                }
                                                else
                                                {
                                                    // For integrity-check imports, concatenating with ""
                                                    // turns a null value into an empty string.
                                                    lsBlockValues[r, c - liFirstColumnOffset] = "" + objSSImport.lstSSDataRows[liRowsPerBlock * liBlock + r].C[c].V;
                                                }
                                            }
                                        }

                                        // The block range spans the block's rows and the run's
                                        // columns, matching the array's dimensions.
                                        Microsoft.Office.Interop.Excel.Range lsBlockRange = lsWSheet.Range[lsWSheet.Cells[liBlockFirstRow, liImportStartColumn],
                                                         lsWSheet.Cells[liBlockLastRow, liImportEndColumn]];
                                        lsBlockRange.Value2 = lsBlockValues;
                                        AddinUtilities.FinalReleaseComObject(lsBlockRange);
                                    }

                                    liImportStartColumn = 0;
                                    liImportEndColumn = 0;

                                }



                            }


                            LogHandler.LogInfoLevelDebug("Finish clearing rows for " + strDebugInfo, "Addin Instance");


                            // This is the import area without its header. For example, anchor row
                            // 4 with a header and 10 rows gives rows 5 to 14, and 0 rows give the
                            // single row 5; the width is liColumnsCount columns.
                            Microsoft.Office.Interop.Excel.Range lsRangeImportArea = lsWSheet.Range[lsWSheet.Cells[lsIndicesTable.Row + liHeaderCount, lsIndicesTable.Column],
                                             lsWSheet.Cells[lsIndicesTable.Row + liHeaderCount + liRowsCount - (liRowsCount > 0 ? 1 : 0), lsIndicesTable.Column + liColumnsCount - 1]];


                            LogHandler.LogInfoLevelDebug("1 Name Ranges for: " + objSSImport.ManagedSheetName, "Addin Instance");


                            // Lookup imports get two workbook names: one for the whole area and
                            // one with the [ROWNUMCHECKINCLUDED] suffix for its first column. Both
                            // are visible only when the debugging switch is on.
                            if (objSSImport.IsIntegrityCheckImport)
                            {
                                //NamedRange cannot exist without WorkSheet Name- 2018-08-07
                                Microsoft.Office.Interop.Excel.Name lsName = _objWB.Names.Add(Name: objSSImport.GetDatabaseImportNameRangeName(), RefersTo:
                                    "=" + lsCurrentWorkSheetName + "!" + lsRangeImportArea.get_Address(), Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);

                                _objWB.Names.Add(objSSImport.GetDatabaseImportNameRangeName() + "[ROWNUMCHECKINCLUDED]",
                                    "=" + lsCurrentWorkSheetName + "!" + ((Microsoft.Office.Interop.Excel.Range)lsRangeImportArea.Columns[1]).get_Address(), Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);

                                int lsiRowCount = ((Microsoft.Office.Interop.Excel.Range)lsRangeImportArea.Columns[1]).Rows.Count; //1. Column

                                List<string> lstValuesToCount = new List<string>();


                                // Value2 of a multi-cell range is a 1-based object[,], while
                                // Value2 of one cell is a single value, hence the two branches.
                                if (lsiRowCount > 1)
                                {
                                    object[,] lsColumnValues = (object[,])((Microsoft.Office.Interop.Excel.Range)lsRangeImportArea.Columns[1]).Value2;

                                    for (int i = 1; i <= lsiRowCount; i++)
                                    {

                                        // Empty cells read as null and are counted as empty
                                        // strings.
                                        lstValuesToCount.Add((lsColumnValues[i, 1] ?? "").ToString());
                                    }
                                }
                                else if(liRowsCount > 0)
                                {
                                    // This branch is reached for exactly one data row; with zero
                                    // rows nothing is added, so an empty import is never reported
                                    // as having duplicates.
                                    lstValuesToCount.Add(((Microsoft.Office.Interop.Excel.Range)lsRangeImportArea.Columns[1]).Value2.ToString());

                                }


                                // Repeated values in the first column mark the lookup as
                                // non-distinct; the name is used by the preview-mode warning after
                                // the loop.
                                if (lstValuesToCount.Distinct().Count() != lstValuesToCount.Count())
                                {
                                    _ValidationImportsWithNonDistinctValues.Add(objSSImport.ImportName);
                                }

                            }
                            else
                            {
                                // Normal imports get a workbook name made from ImportName with
                                // spaces turned into underscores, because Excel names cannot
                                // contain spaces.
                                _objWB.Names.Add(Name: objSSImport.ImportName.Replace(" ", "_"), RefersTo: "=" + lsCurrentWorkSheetName + "!" + lsRangeImportArea.get_Address(), Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);
                            }


                            if (objSSImport.IsIntegrityCheckImport == false)
                            {
                                // Removes the shape identified by the designer setting ID, the
                                // same ID that AddPreviewInfoShape receives below, so an outdated
                                // shape does not remain.
                                ExcelWorksheetUtilities.DeleteShape(lsWSheet, objSSImport.CreatedBySSDesignerSettingID.ToString());

                                if (_bSSDesignerObject == true)
                                {
                                    if (lsIndicesTable.ListObject != null)
                                    {

                                        // DataBodyRange is null for a table without data rows, so
                                        // wrap text is set only when the table has a body.
                                        if (lsIndicesTable.ListObject.DataBodyRange != null)
                                            lsIndicesTable.ListObject.DataBodyRange.WrapText = lsDesignerSetting.WrapTextInCells;

                                    }



                                    if (_bPreviewMode == true)
                                    {
                                        // Preview counters are cleared for the setting, and
                                        // preview texts are refreshed only when the import's sheet
                                        // is the active one.
                                        _objSSWorkbook.GetDesignerConfigurationControl().ClearPreviewModeRowCount(lsDesignerSetting);

                                        if (_bAffectsActiveSheet == true)
                                        {
                                            _objSSWorkbook.GetDesignerConfigurationControl().UpdatePreviewTexts(lsDesignerSetting);
                                        }

                                        if (lsDesignerSetting.PreviewLimit > 0)  //it cannot be zero - would raise an error when that cell is selected- 2016-09-04
                                        {
                                            // A row count equal to PreviewLimit is taken as a
                                            // result cut at the limit, so an info shape is added
                                            // at the anchor. A limit of 0 (PREVIEW_LIMIT.ALL)
                                            // never adds the shape.
                                            if (liRowsCount == lsDesignerSetting.PreviewLimit)
                                                PreviewModeUtilities.AddPreviewInfoShape(lsIndicesTable, objSSImport.CreatedBySSDesignerSettingID, lsDesignerSetting.PreviewLimit);
                                        }

                                    }



                                }
                            }


                            // The import's COM references are released before the next import is
                            // handled.
                            AddinUtilities.FinalReleaseComObject(lsRangeImportArea);
                            AddinUtilities.FinalReleaseComObject(lsIndicesTable);
                            AddinUtilities.FinalReleaseComObject(lsWSheet);



                        }

                        LogHandler.LogInfoLevelDebug("Delete and import data End", "Addin Instance");



                        // Scrolls each sheet that received an import, and the hidden sheet, back
                        // to row 1, then activates the sheet that was active before.
                        if (_objDocSettings.ScrollToTopAfterRefresh == true)
                        {

                            string lsSheetToGoTo = _objSSWorkbook.objWB.ActiveSheet.Name;

                            for(int i = 1; i <= Globals.SSAddIn.Application.ActiveWorkbook.Worksheets.Count; i++)
                            {
                                string lsManagedWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName(((Microsoft.Office.Interop.Excel.Worksheet)_objSSWorkbook.objWB.Worksheets[i]));

                                if (objLstImports.Find(x => x.ManagedSheetName == lsManagedWorksheetName) != null ||
                                    _objSSWorkbook.objWB.Worksheets[i].Name == Common.SSHiddenWorksheetName)
                                {
                                    ((Microsoft.Office.Interop.Excel._Worksheet)_objSSWorkbook.objWB.Worksheets[i]).Activate();
                                    // ScrollRow acts on the active window's active sheet, which is
                                    // why each sheet is activated first.
                                    Globals.SSAddIn.Application.ActiveWindow.ScrollRow = 1;
                                }
                            }


                            ((Microsoft.Office.Interop.Excel._Worksheet)_objSSWorkbook.objWB.Worksheets[lsSheetToGoTo]).Activate();
                        }



                        LogHandler.LogInfoLevelDebug("Start deleting export rows", "Addin Instance");

                        // These are the export settings to update: all of them when every sheet
                        // was refreshed, otherwise only those whose ManagedSheetName equals
                        // _refreshOnlyThisFilter.
                        List<SSExportSetting> lstSSImportSettingsToCheck = new List<SSExportSetting>();

                        if(_bSaveAndRefreshDataForAllSheets == true)
                        {
                            lstSSImportSettingsToCheck = _objDocSettings.lstSSExportSettings;
                        }
                        else
                        {
                             lstSSImportSettingsToCheck = _objDocSettings.lstSSExportSettings.FindAll(x => x.ManagedSheetName == _refreshOnlyThisFilter);
                        }


                        foreach (SSExportSetting objSSExportSetting in lstSSImportSettingsToCheck)
                        {

                            // When a filter is set, settings that have no import on their sheet
                            // are skipped.
                            if (_refreshOnlyThisFilter != null)
                            {
                                if (!objLstImports.Any(x => x.ManagedSheetName == objSSExportSetting.ManagedSheetName))
                                {
                                    continue;
                                }
                            }


                            string lsCurrentWorkSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objWB, objSSExportSetting.ManagedSheetName);
                            Microsoft.Office.Interop.Excel.Worksheet currentWS = _objWB.Worksheets[lsCurrentWorkSheetName];


                            // The deleted-row count starts again from 0 for the freshly written
                            // data.
                            objSSExportSetting.iNumberOfDeletedRows = 0;

                            //Clear Primiary key list, as repreload is needed after each import / refresh
                            if(objSSExportSetting.lstPrimaryKeysBeforeChange != null)
                            {
                                objSSExportSetting.lstPrimaryKeysBeforeChange.Clear();
                            }


                            // Takes only the imports tied to this setting by ExportSettingUniqueID
                            // and placed on the same managed sheet, in ImportName order.
                            foreach (SSDTImport objImport in objLstImports.FindAll(s => s.ExportSettingUniqueID == objSSExportSetting.UniqueID).ToList().OrderBy(x => x.ImportName))
                            {
                                if (objImport.ManagedSheetName != objSSExportSetting.ManagedSheetName)
                                    continue;

                                int liColumnCount = objImport.lstSpreadsheetColumns.Count;
                                int liImportedRows = objImport.NumberOfDatabaseRows;
                                int liHeaderCount = objImport.InsertHeaderRow == true ? 1 : 0;


                                int liStartColumn = currentWS.Range[objImport.InsertIntoCell].Column;
                                // This is the import's first data row, below its header if it has
                                // one.
                                int liStartRow = currentWS.Range[objImport.InsertIntoCell].Row + liHeaderCount;


                                // These are the absolute sheet columns of every mapped column;
                                // when none are mapped there is nothing to read and the import is
                                // skipped.
                                List<int> lsTables = objSSExportSetting.lstColumnMapping.FindAll(y => y.MappingType != MappingTypes.NotMapped).Select(x => x.AbsoluteSheetColumnIndex).ToList();


                                if (lsTables.Count == 0)
                                    continue;

                                int _liFirstMappingColumn = lsTables.Min();
                                int _liLastMappingColumn = lsTables.Max();

                                // The value is 1 when the export range starts with a header row;
                                // it is subtracted when the row count is capped below.
                                int _liFirstDataRow = objSSExportSetting.HeadersInFirstRow == true ? 1 : 0;

                                Range objColumnsToCheck = (Range)currentWS.Range[objSSExportSetting.RefersToFullRange];


                                // The export range's rows, narrowed to the columns from the first
                                // to the last mapped column.
                                Range lsMappedColumns = objColumnsToCheck.EntireRow.Range[currentWS.Cells[1, _liFirstMappingColumn], currentWS.Cells[1, _liLastMappingColumn]];

                                // This is the import data area: liImportedRows rows from
                                // liStartRow, spanning liColumnCount + 1 columns from the start
                                // column.
                                Range lsIndicesTableColumns2 = currentWS.Range[
                                                    currentWS.Cells[liStartRow, liStartColumn],
                                                    currentWS.Cells[liStartRow + liImportedRows - 1, liStartColumn + liColumnCount]];


                                // Intersect returns null when the import's columns do not overlap
                                // the mapped columns at all, and such imports are skipped.
                                if (currentWS.Application.Intersect(lsMappedColumns.EntireColumn, lsIndicesTableColumns2) == null)
                                {
                                    AddinUtilities.FinalReleaseComObject(lsMappedColumns);
                                    AddinUtilities.FinalReleaseComObject(lsIndicesTableColumns2);
                                    AddinUtilities.FinalReleaseComObject(objColumnsToCheck);

                                    continue;
                                }

                                //liImportedRows is excluding the header row
                                if (liStartRow + liImportedRows - 1 < objColumnsToCheck.Row ||
                                    (objSSExportSetting.ExportAllRows == false && liStartRow > objColumnsToCheck.Row + objColumnsToCheck.Rows.Count - 1))
                                {
                                    // An import that ends above the export range is also skipped,
                                    // and so is one that starts below the range's last row unless
                                    // ExportAllRows is set. For example, with range rows 5 to 54,
                                    // an import from row 60 is skipped.
                                    AddinUtilities.FinalReleaseComObject(lsMappedColumns);
                                    AddinUtilities.FinalReleaseComObject(lsIndicesTableColumns2);
                                    AddinUtilities.FinalReleaseComObject(objColumnsToCheck);

                                    continue;
                                }



                                // This is the row count of the Excel table under the import area,
                                // or 0 when the area is not in a table.
                                objSSExportSetting.iNumberOfRowsInTable = lsIndicesTableColumns2.ListObject == null ? 0 : lsIndicesTableColumns2.ListObject.ListRows.Count;


                                //Ensure to read primary key after each import!
                                int lStartingRow = liStartRow < lsMappedColumns.Row ? lsMappedColumns.Row : liStartRow;
                                // Rows above the export range are not read. For example, an import
                                // from row 3 with 100 rows and mapped rows from row 5 starts at
                                // row 5 and checks 98 rows.
                                int lRowsToCheck = liImportedRows - (liStartRow < lsMappedColumns.Row ? lsMappedColumns.Row - liStartRow : 0);
                                

                                if (objSSExportSetting.ExportAllRows == false)
                                {
                                    // Without ExportAllRows the count is capped to the range's
                                    // rows minus its header row. For example, 50 rows with a
                                    // header cap 98 down to 49.
                                    if (lRowsToCheck > (objColumnsToCheck.Rows.Count - _liFirstDataRow))
                                    {
                                        lRowsToCheck = objColumnsToCheck.Rows.Count - _liFirstDataRow;

                                    }
                                }


                                // Reads the primary keys of the checked rows from the sheet into
                                // the export setting.
                                objSSExportSetting.RefreshPrimaryKeysBeforeChange((Microsoft.Office.Interop.Excel.Worksheet)_objWB.Worksheets[lsCurrentWorkSheetName],
                                    lStartingRow, lRowsToCheck);


                                AddinUtilities.FinalReleaseComObject(lsMappedColumns);
                                AddinUtilities.FinalReleaseComObject(lsIndicesTableColumns2);
                                AddinUtilities.FinalReleaseComObject(objColumnsToCheck);

                            }


                            // Fresh data has no changed rows, so the change list, the designer
                            // setting's unsaved-changes flag and the change tracking are all reset
                            // to match.
                            objSSExportSetting.lstChangedRows.Clear();
                            _objSSWorkbook.objPersistedDocSettings.ResetHasUnsavedDBChanges(objSSExportSetting.CreatedBySSDesignerSettingID);
                            _objSSWorkbook.lstExportChangeTracking.UpdateExportChangeTracking(_objDocSettings, _objSSWorkbook.objWB, objSSExportSetting);

                        }



                        LogHandler.LogInfoLevelDebug("Finish deleting export rows", "Addin Instance");



                        // This second pass over the same settings lays dropdown validation over
                        // each mapped lookup column, after the lookup named ranges were written in
                        // the import loop.
                        foreach (SSExportSetting objSSExportSetting in lstSSImportSettingsToCheck)
                        {
                            string lsCurrentWorkSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objWB, objSSExportSetting.ManagedSheetName);
                            Microsoft.Office.Interop.Excel.Worksheet currentWS = _objWB.Worksheets[lsCurrentWorkSheetName];

                            Range objColumnsToCheck = (Range)currentWS.Range[objSSExportSetting.RefersToFullRange];


                            foreach (SSForeignKey objLookup in objSSExportSetting.lstIntegrityCheck)
                            {

                                SSColumnMapping lsColumnMapping = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objLookup.ParentDatabaseColumnName);

                                // Lookups whose parent column has no mapping, or a NotMapped one,
                                // get no validation.
                                if (lsColumnMapping == null)
                                    continue;


                                if (lsColumnMapping.MappingType != MappingTypes.NotMapped)
                                {
                                    int _liFirstRow = 0;
                                    int _liEntireLastRow = 0;

                                    // Validation starts below the header row when the range has
                                    // one.
                                    _liFirstRow = objSSExportSetting.HeadersInFirstRow == false ? objColumnsToCheck.Row : objColumnsToCheck.Row + 1;

                             

                                    // With ExportAllRows the validation reaches the sheet's last
                                    // row, so rows added later get the dropdown too; otherwise it
                                    // stops at the range's last row.
                                    if (objSSExportSetting.ExportAllRows == true)
                                    {
                                        _liEntireLastRow = currentWS.Rows.Count;
                                    }
                                    else
                                    {
                                        _liEntireLastRow = objColumnsToCheck.Row + objColumnsToCheck.Rows.Count - 1;
                                    }

                                    Microsoft.Office.Interop.Excel.Range objDVRange = currentWS.Range[currentWS.Cells[_liFirstRow, lsColumnMapping.AbsoluteSheetColumnIndex],
                currentWS.Cells[_liEntireLastRow, lsColumnMapping.AbsoluteSheetColumnIndex]];

                                    // Validation.Add fails when the cells already have validation,
                                    // so the old validation is deleted first.
                                    objDVRange.Validation.Delete();
                                    // A stop-style list validation whose source is the lookup
                                    // import's named range, so only values from that list can be
                                    // entered.
                                    objDVRange.Validation.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, "=" + objLookup.GetLookupImportName() + "");

                                    AddinUtilities.FinalReleaseComObject(objDVRange);
                                }
                            }

                            AddinUtilities.FinalReleaseComObject(objColumnsToCheck);
                            AddinUtilities.FinalReleaseComObject(currentWS);

                        }


                        // The duplicate-value warning is shown only in preview mode and only while
                        // ShowWarningForNonUniqueDDLValues is set.
                        if (_bPreviewMode == true)
                        {
                            if (_ValidationImportsWithNonDistinctValues.Count > 0)
                            {
                                if (_objSSWorkbook.objPersistedDocSettings.ShowWarningForNonUniqueDDLValues == true)
                                {
                                    string lsmsg = "";

                                    string lsImportConnectsing = "";

                                    bool _bHasSSDesignerTableRelation = false;

                                    foreach (SSExportSetting x in lstSSImportSettingsToCheck)
                                    {
                                        if (x.IsCreatedBySSDesigner() == true)
                                        {
                                            _bHasSSDesignerTableRelation = true;
                                        }

                                        foreach (SSForeignKey y in x.lstIntegrityCheck)
                                        {
                                            // Lookups are matched by GetLookupImportName against
                                            // the import names collected in the import loop.
                                            if (_ValidationImportsWithNonDistinctValues.Contains(y.GetLookupImportName()))
                                            {
                                                lsmsg = lsmsg + " • Column: '" + y.ParentDatabaseColumnName + "' | ";
                                                lsImportConnectsing = lsImportConnectsing + " • Column '" + y.ParentDatabaseColumnName + "' in DML Import: '" + x.Name + "' | (to be exported to table: '" + y.ParentTable2 + "')" +
                                                    Environment.NewLine;
                                            }

                                        }
                                    }


                                    // Designer-made relations get a short message; other relations
                                    // get the detailed list of each affected column and import.
                                    if (_bHasSSDesignerTableRelation == true)
                                    {
                                        // Drops the "|" before the final space. For example, " •
                                        // Column: 'A' | " becomes " • Column: 'A'  ".
                                        lsmsg = lsmsg.Remove(lsmsg.Length - 2, 1);


                                        AddinUtilities.ShowWarningMsg("Information: The following dropdown columns for CRUD operations have been changed to 'Unique Identifier' type to support back end table key constraints: " +
                                            lsmsg + " To see more technical details please turn on advanced log debugging in: Menu Bar - Add-ins or BrivaRel - Settings - Logging");
                                    }
                                    else
                                    {
                                        AddinUtilities.ShowWarningMsg("Information: The following dropdown columns contain the same value multiple times:" + Environment.NewLine + Environment.NewLine + lsImportConnectsing + Environment.NewLine +
                                            "Although the first value is correctly exported again, we recommend to analyse your data and remove repeating values. Please " +
                                            Environment.NewLine + Environment.NewLine + "Menu Bar - Add-ins or BrivaRel - Settings - Logging, to activate advanced logging to see more technical details on details. If you require help please contact your support partner.");
                                    }

                                    // The flag is turned off after the warning is shown, so later
                                    // refreshes of this document do not repeat the warning until
                                    // the flag is set again.
                                    _objSSWorkbook.objPersistedDocSettings.ShowWarningForNonUniqueDDLValues = false;
                                }
                            }
                        }


                        //Delete Data Driven protectio reference cells if outdated

                        List<Guid> lstDDCPToDelete = new List<Guid>();


                        // Entries whose reference cells are gone lose their named ranges and are
                        // collected for removal; all other entries are applied again to the new
                        // data.
                        foreach (SSDataDrivenColumnProtection objSSDDCP in _objDocSettings.lstDataDrivenColumnProtections)
                        {
                            if (objSSDDCP.AreDataDrivenProtectionReferencesValid() == false)
                            {
                                objSSDDCP.DeleteDataDrivenProtectionNamedRanges();

                                lstDDCPToDelete.Add(objSSDDCP.UniqueID);
                            }
                            else
                            {
                                objSSDDCP.ApplyDataDrivenProtection(_bPreviewMode);
                            }
                        }

                        if (lstDDCPToDelete.Count > 0)
                        {
                            // Only preview mode tells the user, and the message reads the
                            // descriptions from the list, so it must be built before the removal
                            // below; the entries are removed in either mode.
                            if (_bPreviewMode == true)
                            {
                                AddinUtilities.ShowWarningMsg("Information: Reference cells for the following range protection entries could not be found. " +
                                    "Entries are automatically removed from Range Protection- Export Security and Permissions Screen: " +

                                    Environment.NewLine + Environment.NewLine + String.Join(Environment.NewLine + "", _objDocSettings.lstDataDrivenColumnProtections.FindAll(y => lstDDCPToDelete.Contains(y.UniqueID)).Select(y => y.Description)) +

                                    Environment.NewLine);
                            }


                            // Entries are removed after the loop, because removing items from a
                            // List<T> while enumerating it throws InvalidOperationException.
                            _objDocSettings.lstDataDrivenColumnProtections.RemoveAll(s => lstDDCPToDelete.Contains(s.UniqueID));
                        }



                        // Sheets unprotected at the start are protected again, unless
                        // VBAAPI_DisableProtectionAfterImport asks to leave protection off after
                        // the import.
                        if (_objSSWorkbook.VBAAPI_DisableProtectionAfterImport == false)
                        {
                            foreach (string lsWorksheetName in _lstProtectedWorksheets)
                            {
                                ExcelWorksheetUtilities.ProtectWorksheet(_objSSWorkbook.objWB.Worksheets[lsWorksheetName], _objDocSettings.ProtectionPassword);
                            }

                            if (_lstProtectedWorksheets.Count > 0)
                                LogHandler.LogInfoLevelDebug("Reprotected the following worksheets: " + String.Join("; ", _lstProtectedWorksheets), "Addin Instance");
                        }


                        _objSSWorkbook.IsImportDataRefreshedAfterExportModified = false;
                        // The time measured by the stopwatch goes into the usage tracking,
                        // together with the row summary of each import.
                        _swMeasureImportTime.Stop();


                        UsageTracking.TrackAction("DataExchange", "Import from database- Module:'" + strDebugInfo + "'- Import Time in MS:" +
                            _swMeasureImportTime.ElapsedMilliseconds.ToString() +
                            "- Application Mode Data:" + _objSSWorkbook.objDocumentUserMode.ToString());


                        // Restores events, screen updating and calculation before the subscribers
                        // are told the refresh finished.
                        CleanUp();

                        if (RsRefreshFinished != null)
                            RsRefreshFinished();
                    }
                }
            }
            catch(Exception ex)
            {
                // Worksheets unprotected above are protected again on an error too.
                if (_objSSWorkbook.VBAAPI_DisableProtectionAfterImport == false)
                {
                    foreach (string lsWorksheetName in _lstProtectedWorksheets)
                    {
                        ExcelWorksheetUtilities.ProtectWorksheetWrapper(_objSSWorkbook.objWB.Worksheets[lsWorksheetName], _objDocSettings.ProtectionPassword);
                    }
                }
                // CleanUp runs here and again inside HandleError; the second run only detaches
                // handlers that are already gone and sets the same values again.
                CleanUp();
                HandleError(ex);
            }
        }
    }
}
