/*
 * Completes a database import once the background worker finishes, by checking for cancellation or
 * errors and then writing each fetched import's rows into its worksheet or into the hidden sheet.
 * Protected managed sheets are unprotected first, their names recorded, and protected again at the
 * end or in the catch block. For each import it translates lookup keys, resizes tables, writes
 * data in column blocks and row batches, and defines workbook names. Afterwards the export
 * settings get fresh primary-key snapshots, change tracking and dropdown lists, followed by
 * data-driven column protections, optional warnings and usage tracking. CleanUp runs on every exit
 * path before OnSuccess, OnFail or HandleError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class ImportFromDatabase
    {
        /// <summary>
        /// Runs as the worker's RunWorkerCompleted handler, and e.Result is expected to hold the
        /// List&lt;SSDTImport&gt; built by Load_DoWork.
        /// </summary>
        private void Load_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Declared outside the try so that the catch block can protect again the sheets that
            // were already unprotected when an exception occurs.
            List<string> lstWorksheetNamesUnprotected = new List<string>();

            try
            {
                // Both handlers are detached first, so that this handler does not fire again the
                // next time the shared worker runs.
                _objBGWorker.DoWork -= Load_DoWork;
                _objBGWorker.RunWorkerCompleted -= Load_RunWorkerCompleted;

                // A cancelled run is reported through OnSuccess rather than OnFail, after CleanUp.
                if (e.Cancelled)
                {
                    // the user canceled the method
                    CleanUp();
                    if (OnSuccess != null) OnSuccess();
                    return;
                }

                if (e.Error != null)
                {
                    // there was an error during the operation
                    CleanUp();
                    // An error from the background work is reported through OnFail with an empty
                    // message.
                    if (OnFail != null) OnFail("");
                    return;
                }

                // _strErrorMsg holds problems that the fetch recorded without throwing, so a run
                // that completed normally can still fail here before any sheet is touched.
                if (_strErrorMsg.Length > 0)
                {
                    CleanUp();
                    // Messages collected during the fetch are passed to OnFail as they are.
                    OnFail(_strErrorMsg);
                    return;
                }

                LogHandler.LogInfoLevelDebug("start import data", "Load_RunWorkerCompleted");

                // The current calculation mode is saved in _ExcelCalculationMethod before it is
                // switched to manual. Any mode other than automatic or manual is stored as
                // SemiAutomatic.
                if (_switchEventsAndScreenupdating)
                {
                    Globals.SSAddIn.Application.EnableEvents = false;
                    Globals.SSAddIn.Application.ScreenUpdating = false;
                    switch (Globals.SSAddIn.Application.Calculation)
                    {
                        case Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationAutomatic:
                            _ExcelCalculationMethod = ExcelCalculationMethod.Automatic;
                            break;
                        case Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual:
                            _ExcelCalculationMethod = ExcelCalculationMethod.Manual;
                            break;
                        default:
                            _ExcelCalculationMethod = ExcelCalculationMethod.SemiAutomatic;
                            break;
                    }
                    // With calculation set to manual, the many Value2 writes below do not trigger
                    // a recalculation each time.
                    Globals.SSAddIn.Application.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual;
                }

                string _strResultStateChangeUserCount = "";

                // Outside production and in design mode, this flag also enables preview updates,
                // the duplicate warning and the intro dialog.
                bool _bShowDatabaseExecutionTimesInPopup = (
                    AddinUtilities.GetAddInSettings().objApplicationMode != SSApplicationMode.Production) && (_objSSWorkbook.objDocumentUserMode == SSDocumentMode.DesignMode);

                // The hidden sheet receives the integrity check imports, so it must exist before
                // the import loop. A newly created sheet is registered with the managed sheet
                // names so that later lookups of its static name succeed.
                if (!ExcelWorksheetUtilities.DoesWorksheetExists(Common.SSHiddenWorksheetName))
                {
                    LogHandler.LogInfoLevelDebug("hidden sheet created", "Load_RunWorkerCompleted");

                    Microsoft.Office.Interop.Excel.Worksheet objWSImportHiddenDetails = Globals.SSAddIn.Application.Worksheets.Add();
                    objWSImportHiddenDetails.Name = Common.SSHiddenWorksheetName;
                    objWSImportHiddenDetails.Visible = XlSheetVisibility.xlSheetHidden;
                    string _strNew = _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName(objWSImportHiddenDetails);
                }
                else
                {
                    // An existing hidden sheet is also passed to GetOrAddStaticSheetName, which
                    // registers it if it was not registered yet.
                    string _strExisting = _objDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.Worksheets[Common.SSHiddenWorksheetName]);

                    if (Globals.SSAddIn.ShowHiddenImportSheetdForDebugging)
                    {
                        _objSSWorkbook.objWB.Worksheets[Common.SSHiddenWorksheetName].Visible = XlSheetVisibility.xlSheetVisible;
                    }
                }
                LogHandler.LogInfoLevelDebug("hidden sheet processed", "Load_RunWorkerCompleted");

                // Only sheets with a managed name that are targeted by a persisted import or
                // export setting, plus the hidden sheet, are considered. The single & and |
                // operators evaluate both sides of every test.
                foreach (Worksheet objWS in _objSSWorkbook.objWB.Worksheets)
                {
                    string strManagedWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName(objWS);

                    if (strManagedWorksheetName.Length > 0 &
                                    (_objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ManagedSheetName == strManagedWorksheetName) != null
                        | _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Find(x => x.ManagedSheetName == strManagedWorksheetName) != null)
                        | objWS.Name == Common.SSHiddenWorksheetName)
                    {
                        // Only sheets that were actually protected are recorded, so only these are
                        // protected again afterwards.
                        if (objWS.ProtectContents)
                        {
                            lstWorksheetNamesUnprotected.Add(objWS.Name);
                            objWS.UnProtectWorksheet(_objDocSettings.ProtectionPassword);
                        }
                    }
                }
                LogHandler.LogInfoLevelDebug("sheets unprotected", "Load_RunWorkerCompleted");

                // The cast assumes that the worker stored a List<SSDTImport> as its result, and
                // any other value ends in the catch block.
                List<SSDTImport> lstImport = (List<SSDTImport>)e.Result;

                // Set when a designer preview has returned exactly its preview limit of rows, and
                // it decides at the end whether the preview intro dialog may be shown.
                bool _bIberationsStartedOrDone = false;

                foreach (SSDTImport objSSImport in lstImport)
                {
                    SSDesignerSetting objDesignerSetting;

                    string strWorksheetName = "";

                    // persisted integrity tables must go on hidden sheet
                    if (objSSImport.IsIntegrityCheckImport)
                    {
                        // Integrity imports ignore their managed sheet name and are always written
                        // to the hidden sheet.
                        strWorksheetName = Common.SSHiddenWorksheetName;
                    }
                    else
                    {
                        strWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(
                            _objWB,
                            objSSImport.ManagedSheetName);
                    }

                    // Builds the usage label one import at a time. For example, imports of 12 and
                    // 3 rows produce "Orders - 12 in Customers - 3 in ".
                    _strResultStateChangeUserCount = new StringBuilder().Append(_strResultStateChangeUserCount).Append(objSSImport.ImportName).Append(" - ").Append(objSSImport.lstSSDataRows.Count).
                        Append(" in ").ToString();

                    Microsoft.Office.Interop.Excel.Worksheet objWSImport = _objWB.Worksheets[strWorksheetName];

                    // InsertIntoCell is an address string, and this cell anchors every offset
                    // below: header row, data rows, and column offsets into the row data.
                    Excel.Range objRange = objWSImport.Range[objSSImport.InsertIntoCell];

                    int _iColumnsInImportCount = objSSImport.lstSpreadsheetColumns.Count;
                    int _iRowsInImportCount = objSSImport.lstSSDataRows.Count;

                    int _iInsertHeadersRowCount = objSSImport.InsertHeaderRow ? 1 : 0;
                    // The last used row is taken before anything is written. Both the table trim
                    // and the ClearImportRows step clear down to this row, so leftover rows from a
                    // larger earlier import are covered.
                    int _iFullRange = objWSImport.UsedRange.Row + objWSImport.UsedRange.Rows.Count - 1;

                    // A non-null designer setting marks the import as built by the designer, and
                    // that enables the lookup key translation, text wrapping and preview handling
                    // below.
                    objDesignerSetting = _objDocSettings.lstSSDesignerSettings.Find(x => x.SSDesignerSettingID == objSSImport.CreatedBySSDesignerSettingID);

                    bool _bolIsCreatedBySSDesigner = objDesignerSetting != null;

                    // Read before the scroll step further down activates other sheets, so it
                    // reflects the sheet that was active when the import finished.
                    bool _bolIsActiveWorksheet = (Globals.SSAddIn.Application.ActiveSheet.Name == strWorksheetName);

                    if (_bolIsCreatedBySSDesigner)
                    {
                        // Each database lookup maps a column's keys to display values. The column
                        // offset is the mapped sheet column minus the insert column. For example,
                        // column 5 with the insert cell in column 2 gives offset 3, so C[3] of
                        // each row is rewritten.
                        SSExportSetting objSSExportSetting = _objDocSettings.lstSSExportSettings.Find(x => x.CreatedBySSDesignerSettingID == objDesignerSetting.SSDesignerSettingID);

                        // integrity group keys are replaced by their lookup values
                        foreach (SSForeignKey objLookup in objSSExportSetting.lstIntegrityCheck.FindAll(y => y.LookupType == GarvaNor.Data.LookupTypes.Database).ToList())
                        {
                            int _intColumnsLeftOfInsertTableColumn = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objLookup.ParentDatabaseColumnName).AbsoluteSheetColumnIndex - objRange.Column;

                            foreach (DCR drData in objSSImport.lstSSDataRows)
                            {
                                string _strCurrentKey = drData.C[_intColumnsLeftOfInsertTableColumn].V;

                                string _newKeyValue = "";

                                // A key that is missing from the fixed list becomes an empty
                                // string. The null marker is kept as the marker even if the list
                                // has no entry for it.
                                int _intIDIndex = objLookup.lstLookupFixedList.FindIndex(x => x.Key == _strCurrentKey);

                                if (_intIDIndex >= 0) _newKeyValue = objLookup.lstLookupFixedList[_intIDIndex].Value;

                                if (_strCurrentKey == _objDocSettings.NullValueIdentifier) _newKeyValue = _objDocSettings.NullValueIdentifier;

                                drData.C[_intColumnsLeftOfInsertTableColumn].V = _newKeyValue;
                            }
                        }
                    }

                    // Tables set to auto size are resized to one header row plus the data rows. An
                    // empty result still keeps one body row, because a table needs at least one.
                    if ((objRange.ListObject != null) && (objSSImport.AutoSizeExcelTable))
                    {
                        int _intNumberItems = _iRowsInImportCount == 0 ? 1 : _iRowsInImportCount;

                        int _inLoTableColumnCount = objRange.ListObject.ListColumns.Count;

                        // Example: a table whose header is at row 4 with 10 data rows spans rows 4
                        // to 14, starting at the insert column and as wide as the table's current
                        // column count.
                        Excel.Range objTableRange = objWSImport.Range[objWSImport.Cells[objRange.ListObject.Range.Row, objRange.Column],
                                objWSImport.Cells[objRange.ListObject.Range.Row + 1 + _intNumberItems - 1, objRange.Column + _inLoTableColumnCount - 1]];

                        // Resize is called only when the size actually changes, which avoids
                        // needless work on the table.
                        if (!ExcelWorkbookUtilities.IsEqualRange(objTableRange, objRange.ListObject.Range))
                        {
                            objRange.ListObject.Resize(objTableRange);
                        }

                        AddinUtilities.FinalReleaseComObject(objTableRange);

                        // clear the remaining rows below the resized table
                        int _intFirstRowBelowTable = objRange.Row + _iInsertHeadersRowCount + _intNumberItems;

                        if (_iFullRange >= _intFirstRowBelowTable)
                        {
                            objWSImport.Range[objWSImport.Cells[_intFirstRowBelowTable, objRange.Column],
                                objWSImport.Cells[_iFullRange, objRange.Column + _inLoTableColumnCount - 1]].ClearContents();
                            objWSImport.Range[objWSImport.Cells[_intFirstRowBelowTable, objRange.Column],
                                objWSImport.Cells[_iFullRange, objRange.Column + _inLoTableColumnCount - 1]].ClearFormats();
                        }
                    }

                    // Every table on the sheet has its filter lifted so that all rows are visible
                    // during the write. If that fails, the user is warned and the whole completion
                    // stops here, reporting OnSuccess and skipping every later import and step.
                    foreach (Microsoft.Office.Interop.Excel.ListObject item in objWSImport.ListObjects)
                    {
                        try
                        {
                            if (item.AutoFilter != null)
                            {
                                item.AutoFilter.ShowAllData();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHandler.LogError(new StringBuilder().Append("Failed to show all autofilter data when importing SQL Spreads.").Append(ex.ToString()).ToString(), "Load_RunWorkerCompleted");
                            AddinUtilities.ShowWarningMsg(new StringBuilder().Append("Failed to show all autofilter data when importing SQL Spreads.").Append(Environment.NewLine).Append(Environment.NewLine).
                                Append("Please show the autofilter data or remove the filters for a more responsive experience with SQL Spreads. ")
                                .ToString());
                            AddinUtilities.FinalReleaseComObject(item);
                            AddinUtilities.FinalReleaseComObject(objRange);
                            AddinUtilities.FinalReleaseComObject(objWSImport);
                            CleanUp();
                            if (OnSuccess != null) OnSuccess();
                            return;
                        }
                        AddinUtilities.FinalReleaseComObject(item);
                    }

                    // columns that are ignored split the transfer into blocks of adjacent columns
                    List<SSColumnInfo> lstIgnoreColumns = objSSImport.lstSpreadsheetColumns.FindAll(x => x.IsIgnoreColumn);

                    int _iColsToIgnore = lstIgnoreColumns.Count;

                    // Sentinel values that mean "not found yet" for the first and last column of
                    // the current block. Both are reset after each block is written.
                    int _strFirstColumn = 999999;
                    int _strLastColumn = 999999999;

                    // Example with columns 2, 3, 4 and 5 where 4 is ignored: columns 2 and 3 open
                    // the block, column 4 closes it as the block 2 to 3, and column 5 becomes a
                    // block of its own because it is the final column.
                    for (int c = 0; c < _iColumnsInImportCount; c++)
                    {
                        // skip ignore columns
                        int _intColumn = objSSImport.lstSpreadsheetColumns[c].ColumnIndex;

                        if (_strFirstColumn == 999999)
                        {
                            // calculate first column
                            if (lstIgnoreColumns.Select(x => x.ColumnIndex).Contains(_intColumn)) continue;
                            _strFirstColumn = _intColumn;
                        }

                        if (_strLastColumn == 999999999)
                        {
                            // calculate last column
                            if (lstIgnoreColumns.Select(x => x.ColumnIndex).Contains(_intColumn)) _strLastColumn = _intColumn - 1;
                            else if (c == _iColumnsInImportCount - 1) _strLastColumn = _intColumn;
                        }

                        // Both bounds are known only once the block is complete, and only then is
                        // it cleared and written.
                        if (_strFirstColumn != 999999 & _strLastColumn != 999999999)
                        {
                            // print output only if we reached last column of a subset of columns
                            if (objSSImport.ClearImportRows)
                            {
                                // only clear if the used range reaches the insert row
                                if (_iFullRange >= objRange.Row)
                                {
                                    // Clearing starts below the header row and runs down to the
                                    // last used row, across the block's columns only.
                                    Excel.Range objClearRange = objWSImport.Range[objWSImport.Cells[objRange.Row + _iInsertHeadersRowCount, _strFirstColumn],
                                        objWSImport.Cells[_iFullRange, _strLastColumn]];

                                    // If any cell is locked on a sheet that is still protected,
                                    // the exception reaches the catch block, which protects the
                                    // sheets again and reports the error.
                                    if (!objClearRange.AllowEdit)
                                    {
                                        AddinUtilities.FinalReleaseComObject(objClearRange);
                                        throw new Exception("The existing import data could not be cleared because the cells are protected.");
                                    }

                                    objClearRange.ClearContents();
                                    AddinUtilities.FinalReleaseComObject(objClearRange);
                                }
                            }

                            // Rows are written in batches of up to 500 per Value2 assignment,
                            // which keeps each transfer array bounded.
                            int _intUploadCharge = 500;
                            // The block's sheet columns are converted into offsets from the insert
                            // column. The same offsets index both lstSpreadsheetColumns and the
                            // cells of each data row.
                            int _iStartColumnTransfer = _strFirstColumn - objRange.Column;
                            int _iEndColumnTransfer = _strLastColumn - objRange.Column;

                            // formula rows are skipped, so rows are transferred one by one
                            if (objSSImport.lstFormulaRows.Count > 0)
                            {
                                // With formula rows present, every batch holds one row, so the
                                // check below can skip each formula row on its own and leave its
                                // sheet formulas in place.
                                _intUploadCharge = 1;
                            }

                            int _iInsertRow = objRange.Row;

                            // transfer data per row
                            int _iArrayLines = (int)Math.Ceiling((double)_iRowsInImportCount / _intUploadCharge);

                            // The column names for this block go into the insert row, and the data
                            // then starts one row lower.
                            if (_iInsertHeadersRowCount > 0)
                            {
                                object[,] objColumnHeaderTransfer = new object[1, _iEndColumnTransfer - _iStartColumnTransfer + 1];

                                for (int i = _iStartColumnTransfer; i <= _iEndColumnTransfer; i++)
                                {
                                    objColumnHeaderTransfer[0, i - _iStartColumnTransfer] = objSSImport.lstSpreadsheetColumns[i].ColumnName;
                                }

                                Excel.Range r = objWSImport.Range[objWSImport.Cells[_iInsertRow, _strFirstColumn], objWSImport.Cells[_iInsertRow, _strLastColumn]];

                                r.Value2 = objColumnHeaderTransfer;
                                AddinUtilities.FinalReleaseComObject(r);
                                _iInsertRow += 1;
                            }

                            for (int a = 0; a < _iArrayLines; a++)
                            {
                                int _start = _iInsertRow + _intUploadCharge * a;

                                // for last element, we have to count the last insert row element
                                int _end = a == _iArrayLines - 1 ? _iInsertRow + _iRowsInImportCount - 1 : _iInsertRow + _intUploadCharge * (a + 1) - 1;

                                int _nums = _end - _start + 1;

                                // Formula row numbers count from the first data row, where 0 is
                                // the first row under any header. Only a batch's first row is
                                // tested, which matches one-row batches.
                                if (((SSImportSetting)objSSImport).lstFormulaRows.Contains(_start - _iInsertRow + 0))
                                {
                                    continue;
                                }

                                // A 2D object array assigned to Value2 in one call fills the whole
                                // rectangular range in a single interop round trip.
                                object[,] objColumnDataTransfer = new object[_nums, _iEndColumnTransfer - _iStartColumnTransfer + 1];

                                for (int i = 0; i < _nums; i++)
                                {
                                    for (int j = _iStartColumnTransfer; j <= _iEndColumnTransfer; j += 1)
                                    {
                                        // The row index (batch size × batch number) + i converts
                                        // the position inside the batch back into the data row
                                        // index.
                                        string _strCellValue = objSSImport.lstSSDataRows[(_intUploadCharge * a) + i].C[j].V;

                                        switch (objSSImport.lstSpreadsheetColumns[j].ColumnType)
                                        {
                                            // Date columns carry DateTime ticks as text. They are
                                            // turned into OLE Automation dates, which are the
                                            // serial numbers Excel uses for dates.
                                            case DatabaseColumnTypes.Date:
                                            case DatabaseColumnTypes.Datetime:
                                            case DatabaseColumnTypes.Datetime2:
                                            case DatabaseColumnTypes.Datetimeoffset:
                                            case DatabaseColumnTypes.Smalldatetime:
                                                if (_strCellValue.Length > 0)
                                                {
                                                    if (_strCellValue != _objDocSettings.NullValueIdentifier)
                                                    {
                                                        long _lngTicks = long.Parse(objSSImport.lstSSDataRows[(_intUploadCharge * a) + i].C[j].V);

                                                        DateTime _DateTimeParsed = new DateTime(_lngTicks);

                                                        double dblDateParsed = _DateTimeParsed.ToOADate();

                                                        // compatibility
                                                        if (dblDateParsed < 60) dblDateParsed = dblDateParsed - 1;

                                                        if (dblDateParsed >= 0)
                                                        {
                                                            const string _strRegionalIndepenentNumberCovnertSeparator = ".";

                                                            // The serial is written as text with a dot as
                                                            // decimal separator, because cultures that format
                                                            // the number with a comma would otherwise produce a
                                                            // different string.
                                                            objColumnDataTransfer[i, j - _iStartColumnTransfer] = dblDateParsed.ToString().Replace(",", _strRegionalIndepenentNumberCovnertSeparator);
                                                        }
                                                        else
                                                        {
                                                            // Negative serials cannot be shown as dates in
                                                            // Excel, so such dates are written as the DateTime's
                                                            // own text.
                                                            objColumnDataTransfer[i, j - _iStartColumnTransfer] = _DateTimeParsed.ToString();
                                                        }
                                                    }
                                                    else objColumnDataTransfer[i, j - _iStartColumnTransfer] = _objDocSettings.NullValueIdentifier;
                                                }
                                                else objColumnDataTransfer[i, j - _iStartColumnTransfer] = _objDocSettings.NullValueIdentifier;
                                                break;

                                            default:
                                                // In integrity imports each value is prefixed with
                                                // an apostrophe, so Excel stores it as text and keys
                                                // are compared as they are written.
                                                if (objSSImport.IsIntegrityCheckImport == false) objColumnDataTransfer[i, j - _iStartColumnTransfer] = objSSImport.lstSSDataRows[(_intUploadCharge * a) + i].C[j].V;
                                                else objColumnDataTransfer[i, j - _iStartColumnTransfer] = "'" + objSSImport.lstSSDataRows[(_intUploadCharge * a) + i].C[j].V;
                                                break;
                                        }
                                    }
                                }

                                // The target range has exactly one row per batch row and one
                                // column per block column, which matches the array's shape.
                                Excel.Range r = objWSImport.Range[objWSImport.Cells[_start, _strFirstColumn], objWSImport.Cells[_end, _strLastColumn]];
                                r.Value2 = objColumnDataTransfer;

                                AddinUtilities.FinalReleaseComObject(r);
                            }

                            // reset counters to read next column
                            _strFirstColumn = 999999;
                            _strLastColumn = 999999999;
                        }
                    }

                    LogHandler.LogInfoLevelDebug("end data transfer", "Load_RunWorkerCompleted");

                    // The data body range starts below any header and has at least one row even
                    // for an empty import. It is as wide as the full column list, including
                    // ignored columns.
                    Excel.Range objIn = objWSImport.Range[objWSImport.Cells[objRange.Row + _iInsertHeadersRowCount, objRange.Column],
                        objWSImport.Cells[objRange.Row + _iInsertHeadersRowCount + (_iRowsInImportCount == 0 ? 1 : _iRowsInImportCount) - 1, objRange.Column + _iColumnsInImportCount - 1]];

                    if (objSSImport.IsIntegrityCheckImport)
                    {
                        // Integrity imports get two workbook names: one for the whole data area in
                        // R1C1 form, and one with the "_INDEX" suffix for its first column. The
                        // dropdown validation below refers to names with that "_INDEX" suffix.
                        Excel.Name value = _objWB.Names.Add(
                        objSSImport.GetDatabaseImportNameRangeName(), "=" + strWorksheetName + "!" + objIn.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlR1C1),
                        Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);

                        _objWB.Names.Add(
                            objSSImport.GetDatabaseImportNameRangeName() + "_INDEX", "=" + strWorksheetName + "!" + objIn.Columns[1].Address,
                            Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);

                        // Value2 on a multi-cell column returns a 1-based 2D array, while a single
                        // cell returns a scalar, so the two cases are read differently.
                        int _intUniqueValues = ((Excel.Range)objIn.Columns[1]).Rows.Count;

                        object[,] aData = new object[_intUniqueValues, 1];

                        // add import index values to set to be able to detect duplicate updates
                        List<string> setValidationItems = new List<string>();

                        if (_intUniqueValues > 1)
                        {
                            aData = (object[,])((Excel.Range)objIn.Columns[1]).Value2;

                            for (int i = 1; i <= _intUniqueValues; i++)
                            {
                                // Empty cells come back as null and are counted as empty strings,
                                // so two blanks also count as a duplicate.
                                setValidationItems.Add((aData[i, 1] ?? "").ToString());
                            }
                        }
                        else if (_iRowsInImportCount > 0)
                        {
                            setValidationItems.Add(((Excel.Range)objIn.Columns[1]).Value2.ToString());
                        }

                        if (setValidationItems.Distinct().Count() != setValidationItems.Count)
                        {
                            // Imports with repeated first-column values are collected here. The
                            // warning further down is built from this list.
                            _ValidationImportsWithNonDistinctValues.Add(objSSImport.ImportName);
                        }
                    }
                    else
                    {
                        // Data imports are named after the import name with its spaces removed.
                        _objWB.Names.Add(objSSImport.ImportName.Replace(" ", ""),
                        "=" + strWorksheetName + "!" + objIn.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlR1C1),
                        Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);
                    }

                    if (!objSSImport.IsIntegrityCheckImport)
                    {
                        Worksheet objWorksheetForDeletion = objWSImport;

                        // Any shape tied to this designer setting ID is removed first.
                        // AddPreviewInfoShape below receives the same ID, so a stale preview
                        // notice does not remain after a refresh that is no longer limited.
                        objWorksheetForDeletion.DeleteShape(objSSImport.CreatedBySSDesignerSettingID.ToString());

                        if (_bolIsCreatedBySSDesigner)
                        {
                            // update text wrapping
                            if (objRange.ListObject != null)
                            {
                                if (objRange.ListObject.DataBodyRange != null)
                                {
                                    // Text wrapping applies only to the table body and follows the
                                    // designer setting, so header cells keep their format.
                                    objRange.ListObject.DataBodyRange.WrapText = objDesignerSetting.WrapTextInCells;
                                }
                            }

                            // Preview Mode, update parameters
                            if (_bShowDatabaseExecutionTimesInPopup)
                            {
                                // Preview row counts are cleared, and the preview texts are
                                // updated only when the sheet was active, since they belong to the
                                // visible designer control.
                                _objSSWorkbook.GetDesignerConfigurationControl().ClearPreviewModeRowCount(objDesignerSetting);

                                if (_bolIsActiveWorksheet)
                                {
                                    _objSSWorkbook.GetDesignerConfigurationControl().UpdatePreviewTexts(objDesignerSetting);
                                }

                                if (objDesignerSetting.PreviewLimit > 0)
                                {
                                    // A result exactly as large as the preview limit is treated as
                                    // cut off, so the preview notice shape is added and the intro
                                    // dialog flag is raised.
                                    if (_iRowsInImportCount == objDesignerSetting.PreviewLimit)
                                    {
                                        PreviewModeUtilities.AddPreviewInfoShape(objRange, objSSImport.CreatedBySSDesignerSettingID, objDesignerSetting.PreviewLimit);

                                        _bIberationsStartedOrDone = true;
                                    }
                                }
                            }
                        }
                    }
                    AddinUtilities.FinalReleaseComObject(objIn);

                    AddinUtilities.FinalReleaseComObject(objRange);
                    AddinUtilities.FinalReleaseComObject(objWSImport);
                }

                // Each sheet that received a data import is activated and scrolled to row 1, and
                // the sheet that was active before is activated again afterwards.
                if (_objDocSettings.ScrollToTopAfterRefresh)
                {
                    string _desiredWS = _objSSWorkbook.objWB.ActiveSheet.Name;

                    for (int i = 1; i <= Globals.SSAddIn.Application.ActiveWorkbook.Worksheets.Count; i++)
                    {
                        string _strManagedWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)_objSSWorkbook.objWB.Worksheets[i]);
                        bool _bIsImportWorkSheet = lstImport.Find(x => x.ManagedSheetName == _strManagedWorksheetName) != null;

                        if (_bIsImportWorkSheet && _objSSWorkbook.objWB.Worksheets[i].Name != Common.SSHiddenWorksheetName)
                        {
                            ((Excel._Worksheet)_objSSWorkbook.objWB.Worksheets[i]).Activate();
                            Globals.SSAddIn.Application.ActiveWindow.ScrollRow = 1;
                        }
                    }

                    ((Excel._Worksheet)_objSSWorkbook.objWB.Worksheets[_desiredWS]).Activate();
                }

                // With all sheets refreshed every export is processed. Otherwise, when
                // _refreshOnlyThisFilter is set, only exports whose managed sheet received an
                // import in this run are processed.
                List<SSExportSetting> lstExportSettingsProcessed = new List<SSExportSetting>();

                if (_bSaveAndRefreshDataForAllSheets)
                {
                    lstExportSettingsProcessed = _objDocSettings.lstSSExportSettings;
                }
                else
                {
                    lstExportSettingsProcessed = _objDocSettings.lstSSExportSettings.FindAll(x => _refreshOnlyThisFilter == null || lstImport.Any(y => y.ManagedSheetName == x.ManagedSheetName));
                }

                foreach (SSExportSetting objSSExportSetting in lstExportSettingsProcessed)
                {
                    // The same filter as in the FindAll above is applied again, so an export whose
                    // sheet got no import is skipped even when the list holds every export.
                    if (!(_refreshOnlyThisFilter == null || lstImport.Any(y => y.ManagedSheetName == objSSExportSetting.ManagedSheetName))) continue;

                    string _strManagedWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objWB, objSSExportSetting.ManagedSheetName);

                    Microsoft.Office.Interop.Excel.Worksheet objWSExport =
                        _objWB.Worksheets[_strManagedWorksheetName];

                    // Deletion counters and the previous primary key snapshot are reset before the
                    // snapshot is taken again from the sheet.
                    objSSExportSetting.iNumberOfDeletedRows = 0;

                    if (objSSExportSetting.lstPrimaryKeysBeforeChange != null)
                        objSSExportSetting.lstPrimaryKeysBeforeChange.Clear();

                    // The data imports are handled in import name order, and only those on this
                    // export's managed sheet.
                    var lstChildImport = lstImport.FindAll(q => q.IsIntegrityCheckImport == false).ToList().OrderBy(x => x.ImportName);
                    foreach (SSDTImport objSSImport in lstChildImport)
                    {
                        if (objSSImport.ManagedSheetName != objSSExportSetting.ManagedSheetName) continue;

                        int _iColumnsInImportCount = objSSImport.lstSpreadsheetColumns.Count;
                        int _iRowsInImportCount = objSSImport.NumberOfDatabaseRows;
                        int _iInsertHeadersRowCount = objSSImport.InsertHeaderRow ? 1 : 0;

                        int _iIntegrityColBehindImportCol = objWSExport.Range[objSSImport.InsertIntoCell].Column;
                        // The integrity data starts in the row under the import's header, if it
                        // has one.
                        int _iIntegrityStartRow = objWSExport.Range[objSSImport.InsertIntoCell].Row + _iInsertHeadersRowCount; // row under all headers

                        List<int> lstImportMapping = objSSExportSetting.lstColumnMapping.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet).Select(x => x.AbsoluteSheetColumnIndex).ToList();
                        // An export with no column mapped to the sheet has no integrity columns to
                        // compare, so it is skipped.
                        if (lstImportMapping.Count == 0) continue;

                        int _iMinIntegCol = lstImportMapping.Min();
                        int _iMaxIntegCol = lstImportMapping.Max();

                        int _iExportHeadersRowCount = objSSExportSetting.HeadersInFirstRow ? 1 : 0;

                        Excel.Range _objExportFullRange = objWSExport.Range[objSSExportSetting.RefersToFullRange];
                        int _iExportLastRow = objSSExportSetting.GetLastAbsoluteRow(objWSExport);

                        // This range spans the lowest to the highest mapped sheet column. Its Row
                        // serves below as the export's first row.
                        Excel.Range _objIntegrityColumnsRange = _objExportFullRange.EntireRow.Range[objWSExport.Cells[1, _iMinIntegCol], objWSExport.Cells[1, _iMaxIntegCol]];

                        Excel.Range _objIntegrityTableRange = objWSExport.Range[objWSExport.Cells[_iIntegrityStartRow, _iIntegrityColBehindImportCol],
                            objWSExport.Cells[_iIntegrityStartRow + _iRowsInImportCount - 1, _iIntegrityColBehindImportCol + _iColumnsInImportCount]];

                        // When the import's area shares no column with the export's mapped
                        // columns, the import cannot affect the export's keys, and only the COM
                        // objects are released.
                        if (objWSExport.Application.Intersect(_objIntegrityColumnsRange.EntireColumn, _objIntegrityTableRange) == null)
                        {
                            AddinUtilities.FinalReleaseComObject(_objIntegrityColumnsRange);
                            AddinUtilities.FinalReleaseComObject(_objIntegrityTableRange);
                            AddinUtilities.FinalReleaseComObject(_objExportFullRange);
                        }
                        else if (_iIntegrityStartRow + _iRowsInImportCount - 1 < _objExportFullRange.Row ||
                            !objSSExportSetting.ExportAllRows && _iIntegrityStartRow > _iExportLastRow)
                        {
                            // not overlapping with the export
                            AddinUtilities.FinalReleaseComObject(_objIntegrityColumnsRange);
                            AddinUtilities.FinalReleaseComObject(_objIntegrityTableRange);
                            AddinUtilities.FinalReleaseComObject(_objExportFullRange);
                        }
                        else
                        {
                            // The table's row count is recorded for the export, and it is 0 when
                            // the import area is not part of an Excel table.
                            objSSExportSetting.iNumberOfRowsInTable = _objIntegrityTableRange.ListObject == null ? 0 : _objIntegrityTableRange.ListObject.ListRows.Count;

                            // The primary key snapshot starts at whichever is lower, the import
                            // data start or the export's first row, and rows above the export are
                            // subtracted. For example, with data starting at row 3 with 10 rows
                            // and the export starting at row 5, the snapshot starts at row 5 with
                            // 8 rows. Without ExportAllRows it is also capped to the export body,
                            // so an export of 6 rows including a header gives 5.
                            int _iIntegrityTableStart = _iIntegrityStartRow < _objIntegrityColumnsRange.Row ? _objIntegrityColumnsRange.Row : _iIntegrityStartRow;

                            int _iRowsEitherInBordersOrInData =
                                _iRowsInImportCount - (_iIntegrityStartRow < _objIntegrityColumnsRange.Row ? _objIntegrityColumnsRange.Row - _iIntegrityStartRow : 0);

                            if (objSSExportSetting.ExportAllRows == false)
                            {
                                if (_iRowsEitherInBordersOrInData > _iExportLastRow - _objExportFullRange.Row + 1 - _iExportHeadersRowCount)
                                    _iRowsEitherInBordersOrInData = _iExportLastRow - _objExportFullRange.Row + 1 - _iExportHeadersRowCount;
                            }

                            // The snapshot of primary keys is taken from the freshly written
                            // sheet, so later change detection compares against the imported
                            // state.
                            objSSExportSetting.RefreshPrimaryKeysBeforeChange((Microsoft.Office.Interop.Excel.Worksheet)_objWB.Worksheets[_strManagedWorksheetName], _iIntegrityTableStart, _iRowsEitherInBordersOrInData, _objDocSettings.NullValueIdentifier);

                            AddinUtilities.FinalReleaseComObject(_objIntegrityColumnsRange);
                            AddinUtilities.FinalReleaseComObject(_objIntegrityTableRange);
                            AddinUtilities.FinalReleaseComObject(_objExportFullRange);
                        }
                    }

                    // after pk generation, clear changed rows
                    objSSExportSetting.lstChangedRows.Clear();
                    _objSSWorkbook.objPersistedDocSettings.ResetHasUnsavedDBChanges(objSSExportSetting.CreatedBySSDesignerSettingID);

                    DBSyncChangeTrackingUtility.UpdateExportChangeTracking(
                       _objSSWorkbook.lstExportChangeTracking,
                       _objDocSettings,
                       _objSSWorkbook.objWB,
                       objSSExportSetting);
                }

                // dropdown validation lists for the lookup columns
                foreach (SSExportSetting objSSExportSetting in lstExportSettingsProcessed)
                {
                    string _strManagedWorksheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objWB, objSSExportSetting.ManagedSheetName);

                    Microsoft.Office.Interop.Excel.Worksheet objWSExport = _objWB.Worksheets[_strManagedWorksheetName];

                    Excel.Range _objExportStartRange = objWSExport.Range[objSSExportSetting.RefersToFullRange];

                    foreach (SSForeignKey objLookup in objSSExportSetting.lstIntegrityCheck)
                    {
                        if (objLookup.DisableCreationExcelDataValidationList) continue;

                        var objColumnMapping = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objLookup.ParentDatabaseColumnName);

                        // Lookups whose parent column is not mapped, or is mapped as an unused
                        // database column, get no dropdown.
                        if (objColumnMapping == null) continue;

                        if (objColumnMapping.MappingType == MappingTypes.UnusedDBColumn) continue;

                        // The list starts below the header row. With ExportAllRows it runs to the
                        // last row of the sheet so that appended rows get the dropdown too, else to
                        // the export's last row (a designer's export: its table's). A fixed list is
                        // its own items; a database list is the _INDEX name of its import.
                        int _iFirstRow = objSSExportSetting.HeadersInFirstRow ? _objExportStartRange.Row + 1 : _objExportStartRange.Row;
                        int _iLastRow;

                        if (objSSExportSetting.ExportAllRows)
                        {
                            _iLastRow = objWSExport.Rows.Count;
                        }
                        else
                        {
                            _iLastRow = objSSExportSetting.GetLastAbsoluteRow(objWSExport);
                        }

                        Excel.Range objValidationRange = objWSExport.Range[objWSExport.Cells[_iFirstRow, objColumnMapping.AbsoluteSheetColumnIndex],
                            objWSExport.Cells[_iLastRow, objColumnMapping.AbsoluteSheetColumnIndex]];

                        // Any existing validation is removed first, so the new list replaces it
                        // instead of conflicting with it.
                        objValidationRange.Validation.Delete();
                        // A fixed list is its values joined with commas, while a database lookup
                        // refers to the "_INDEX" workbook name of its import.
                        objValidationRange.Validation.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween,
                            objLookup.LookupType == GarvaNor.Data.LookupTypes.FixedList ? string.Join(",", objLookup.lstLookupFixedList.Select(x => x.Value)) : "=" + objLookup.GetLookupImportName() + "_INDEX");

                        AddinUtilities.FinalReleaseComObject(objValidationRange);
                    }

                    AddinUtilities.FinalReleaseComObject(_objExportStartRange);
                    AddinUtilities.FinalReleaseComObject(objWSExport);
                }

                // The duplicate warning appears only in design mode outside production, and only
                // while the persisted option allows it. The option is then switched off, so the
                // warning is shown once.
                if (_bShowDatabaseExecutionTimesInPopup)
                {
                    if (_ValidationImportsWithNonDistinctValues.Count > 0)
                    {
                        if (_objSSWorkbook.objPersistedDocSettings.ShowWarningForNonUniqueDDLValues)
                        {
                            string _strImportsWithWarnings = "";
                            string _strDetails = "";
                            bool _bIsIntegrityCheckEnabled = false;

                            foreach (var objExportSetting in lstExportSettingsProcessed)
                            {
                                // A designer export switches the message to the shorter column
                                // list; otherwise the message lists export and column pairs.
                                if (objExportSetting.IsCreatedBySSDesigner()) _bIsIntegrityCheckEnabled = true;
                                foreach (var objClosedListValidation in objExportSetting.lstIntegrityCheck)
                                {
                                    if (_ValidationImportsWithNonDistinctValues.Contains(objClosedListValidation.GetLookupImportName()))
                                    {
                                        _strImportsWithWarnings = _strImportsWithWarnings + "\n'" + objClosedListValidation.ParentDatabaseColumnName + "'";

                                        _strDetails = _strDetails + "'" + objExportSetting.Name + " in " +
                                            objClosedListValidation.ParentDatabaseColumnName + "'" + Environment.NewLine;
                                    }
                                }
                            }

                            if (_bIsIntegrityCheckEnabled)
                            {
                                // Removes the "\n" that precedes the first column name in the
                                // list.
                                _strImportsWithWarnings = _strImportsWithWarnings.Remove(0, 1);
                                AddinUtilities.ShowWarningMsg(
                                    "Warning, the following columns in your exports contain duplicated dropdown values: \n\n" + _strImportsWithWarnings +
                                    "\n\nYou can supress this warning by deactivating \"1 to N Option Set Integrity Check ShowWarningForNonUniqueDDLValues\" in \"SQL Spreads > Designer Ribbon > Design Time > General\". " +
                                    "You can avoid duplicated values by limiting the data to return to a single source constraint.");
                            }
                            else
                            {
                                string strMsg = "⚠ Warning, the following 1 to N export option set lookups contain duplicated values:"
                                                        + Environment.NewLine + Environment.NewLine
                                                        + _strDetails
                                                        + Environment.NewLine
                                                        + "You must resolve the duplicates in order to prevent errors."
                                                        + Environment.NewLine + Environment.NewLine
                                                        + "You can avoid duplicated values by limiting the data to return to a single source constraint.";
                                AddinUtilities.ShowWarningMsg(strMsg);
                            }

                            _objSSWorkbook.objPersistedDocSettings.ShowWarningForNonUniqueDDLValues = false;
                        }
                    }
                }

                // reset possible unprocessed
                List<Guid> lstDDCPToDelete = new List<Guid>();

                // Each data-driven column protection is either applied again or, when its
                // references are no longer valid, has its named ranges removed and is marked for
                // deletion.
                foreach (SSDataDrivenColumnProtection objDDCP in _objDocSettings.lstDataDrivenColumnProtections)
                {
                    if (!(objDDCP as SSDataDrivenColumnProtection).AreDataDrivenProtectionReferencesValid())
                    {
                        (objDDCP as SSDataDrivenColumnProtection).DeleteDataDrivenProtectionNamedRanges();
                        lstDDCPToDelete.Add(objDDCP.UniqueID);
                    }
                    else
                    {
                        (objDDCP as SSDataDrivenColumnProtection).ApplyDataDrivenProtection(_bShowDatabaseExecutionTimesInPopup);
                    }
                }

                // remove once
                if (lstDDCPToDelete.Count > 0)
                {
                    if (_bShowDatabaseExecutionTimesInPopup)
                    {
                        AddinUtilities.ShowWarningMsg("Some data driven column protection removed. \n" +
                                                            Environment.NewLine + Environment.NewLine +
                                                            "'" + string.Join("'" + Environment.NewLine + "'", _objDocSettings.lstDataDrivenColumnProtections.FindAll(x => lstDDCPToDelete.Contains(x.UniqueID)).Select(y => y.Description)) + "'");
                    }

                    int _iRemovalCount = _objDocSettings.lstDataDrivenColumnProtections.RemoveAll(x => lstDDCPToDelete.Contains(x.UniqueID));
                }

                // The sheets unprotected at the start are protected again, unless protection is to
                // stay off after the import.
                if (_objSSWorkbook.VBAAPI_DisableProtectionAfterImport == false)
                {
                    foreach (string strWorksheetName in lstWorksheetNamesUnprotected)
                    {
                        ExcelWorksheetUtilities.ProtectWorksheetWrapper(_objSSWorkbook.objWB.Worksheets[strWorksheetName], _objDocSettings.ProtectionPassword);
                    }
                }

                string _strProfile = Globals.SSAddIn.Application.ActiveWorkbook.Name;
                // A workbook whose name ends in ".vlx" runs the macro "DisconnectProfile", and a
                // failure of that macro is ignored.
                if (_strProfile.Substring(_strProfile.Length - 4) == ".vlx")
                {
                    try
                    {
                        object oResult = Globals.SSAddIn.Application.Run("DisconnectProfile");
                    }
                    catch (Exception)
                    {
                        // unable to disconnect
                    }
                }

                // Marks that import data was refreshed after the exports were modified.
                _objSSWorkbook.IsImportDataRefreshedAfterExportModified = true;

                // The stopwatch is stopped only on this success path. The attributes are joined
                // into one string with no separators, with the import label, the elapsed
                // milliseconds and the document mode following their keys.
                _swMeasureImportTime.Stop();
                string _measureActionCategory = "ImportOperations";

                string[] _measureActionAttributes = new string[] {
            "actionLabel", _strResultStateChangeUserCount,
            "actionCounter", _swMeasureImportTime.ElapsedMilliseconds.ToString(),
            "docUserMode", _objSSWorkbook.objDocumentUserMode.ToString()
            };
                UsageTracking.TrackAction(_measureActionCategory, string.Concat(_measureActionAttributes));

                // CleanUp runs before the OnSuccess callback and before the modal intro dialog.
                CleanUp();

                if (OnSuccess != null) OnSuccess();

                // The preview intro is shown only after a preview hit its limit in design mode
                // outside production, only once, and only after the saved-to-database intro has
                // been shown.
                if (_bIberationsStartedOrDone & _bShowDatabaseExecutionTimesInPopup)
                    if (Globals.SSAddIn.objPersistedApplicationSettings.IntroPreviewInfoShown == false)
                        if (Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown)
                        {
                            System.Windows.Forms.NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                            // The dialog is shown modally with Excel's window as owner. The window
                            // handle is released afterwards, and the shown flag is saved to the
                            // settings file.
                            var _dialogResult = new dlgIntro12PreviewMode().ShowDialog(objExcelWindow);
                            objExcelWindow.ReleaseHandle();
                            Globals.SSAddIn.objPersistedApplicationSettings.IntroPreviewInfoShown = true;
                            PersistedApplicationSettingsExtensions.SaveAppSettingsToFile(Globals.SSAddIn.objPersistedApplicationSettings);
                        }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends here: the sheets unprotected above are
                // protected again, as on success, then CleanUp runs.
                if (_objSSWorkbook.VBAAPI_DisableProtectionAfterImport == false)
                {
                    foreach (string strWorksheetName in lstWorksheetNamesUnprotected)
                    {
                        ExcelWorksheetUtilities.ProtectWorksheetWrapper(_objSSWorkbook.objWB.Worksheets[strWorksheetName], _objDocSettings.ProtectionPassword);
                    }
                }
                CleanUp();

                // HandleError receives the exception only after the sheets are protected again and
                // CleanUp has run.
                HandleError(ex);
            }
        }
    }
}
