/*
 * Saves spreadsheet edits to the database in stages and writes the database's results back into
 * the sheets. PrepareExportToDatabase runs first: it re-reads columns flagged UpdateForAllRows,
 * picks the exports to save, re-maps their changed rows to current sheet rows, counts the changes,
 * asks for confirmation and starts a background worker. SaveToDB_DoWork checks for conflicts
 * unless told to overwrite, then exports, and leaves its outcome in _objSubmitResponse or
 * _strErrorMsg for SaveToDB_RunWorkerCompleted. The completion handler reports failures, shows a
 * conflict dialog and may rerun the worker through OverWriteConflictingData. On success it writes
 * identity and audit values back and clears the pending changes. The caller learns the outcome
 * through the OnFail, OnSuccess and OnCancel events.
 */
using Microsoft.Office.Interop.Excel;
using QlmLicenseLib;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Holds the state of one submit run in private properties that PrepareExportToDatabase fills,
    /// the worker's DoWork handler reads and the completion handler consumes. Create it, attach the
    /// events, then call PrepareExportToDatabase; OnCancel and OnSuccess are raised without a null
    /// check, so handlers for them must be attached first.
    /// </summary>
    public class SubmitToDatabase
    {
        #region Delegates

        /// <summary>
        /// Receives the text to show when the submit fails, either a fixed message chosen in
        /// HandleError or the error text reported by the database export.
        /// </summary>
        public delegate void Fail(string strErrMsg);

        public delegate void Success();

        public delegate void Cancel();

        /// <summary>
        /// Passed down to Database.Export.ExportDataToDB so the export can size a progress display.
        /// </summary>
        public delegate void SetMaxProgress(int MaxNumberOfRows);

        /// <summary>
        /// Passed down to ExportDataToDB to report how far the export has advanced within the
        /// maximum set through SetMaxProgress.
        /// </summary>
        public delegate void SetCurrentProgress(int CurrentNumberOfUpdatedRows);

        /// <summary>
        /// Passed to both IsConflictsDetected and ExportDataToDB to show status text while the
        /// worker runs.
        /// </summary>
        public delegate void SetProgressText(string strProgressText);

        #endregion Delegates

        public event Fail OnFail;

        public event Success OnSuccess;

        public event Cancel OnCancel;

        /// <summary>
        /// Handed to the export code as a delegate value when the worker runs, so only subscribers
        /// attached before that call receive progress.
        /// </summary>
        public event SetMaxProgress OnSetMaxProgress;

        public event SetCurrentProgress OnSetCurrentProgress;

        public event SetProgressText OnSetProgressText;

        #region Properties

        /// <summary>
        /// Created anew in each PrepareExportToDatabase call; the DoWork and RunWorkerCompleted
        /// handlers are attached and removed around every run so that OverWriteConflictingData can
        /// reuse the same worker.
        /// </summary>
        private SSBackgroundWorker objBGWorker { get; set; }
        private string CurrentSheetName { get; set; }
        private GarvaNor.SSPersistedDocSettings _objDocSettings { get; set; }
        private SSWorkbook _objSSWorkbook { get; set; }
        private DateTime _dtWSSubmitDataStartTime { get; set; }
        /// <summary>
        /// Set by SaveToDB_DoWork when conflict detection or export returns error text; an empty
        /// string means no error and is checked in the completion handler before success handling.
        /// </summary>
        private string _strErrorMsg { get; set; }
        /// <summary>
        /// This flag and the next three copy the ref results of
        /// GetInsertedAndDeletedRowsFromSpreadsheet, because properties cannot be passed by ref and
        /// the worker and completion handler need them later.
        /// </summary>
        private bool _bInvalidDataOccurred { get; set; }
        private string _strInvalidCellAddress { get; set; }
        private string _strInvalidCellsSheetName { get; set; }
        private bool _bICMissingData { get; set; }
        /// <summary>
        /// The exports that GetInsertedAndDeletedRowsFromSpreadsheet returned with their changed
        /// rows; this is the data that conflict detection and export send to the database.
        /// </summary>
        private List<SSExportSetting> _objChangedExcelData { get; set; }
        /// <summary>
        /// The exports chosen for this run, either all of the workbook's exports or those on the
        /// active sheet; later steps write results back only for these.
        /// </summary>
        private List<SSExportSetting> _lstExportsToSave { get; set; }
        /// <summary>
        /// Replaced in SaveToDB_DoWork by either the conflict dictionaries and column names or the
        /// inserted keys and save time; the completion handler reads whichever set was filled.
        /// </summary>
        private SubmitDataResponse _objSubmitResponse { get; set; }

        /// <summary>
        /// Parameters found in the post-save SQL query, collected before the worker starts and
        /// passed to ExportDataToDB.
        /// </summary>
        private List<CellParameter> _lstCellParameters { get; set; }
        /// <summary>
        /// Used only for trial licenses: it times preparation up to the confirmation, then is
        /// restarted in each worker run and paused while the conflict dialog is open.
        /// </summary>
        private Stopwatch _swMeasureTimeToExportData { get; set; }
        /// <summary>
        /// Milliseconds from the start of PrepareExportToDatabase until the confirmation dialog,
        /// reported with the trial usage data.
        /// </summary>
        private long _lMsUntilShowConfirm { get; set; }
        /// <summary>
        /// Worker time before the conflict dialog opens; it stays 0 when no conflict dialog is
        /// shown.
        /// </summary>
        private long _lMsDoWorkTillConflictDialogShow { get; set; }
        private int _iModifiedRows { get; set; }
        private int _iDeletedRows { get; set; }
        private int _iInsertedRows { get; set; }
        /// <summary>
        /// Set by CancelSubmitData and read through UserHasCanceled, which ExportDataToDB receives
        /// as a callback.
        /// </summary>
        private bool _UserCanceled { get; set; }
        private bool _bSaveAndRefreshDataForAllSheets { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Does nothing; every field is set in PrepareExportToDatabase, so call that before any
        /// other member.
        /// </summary>
        public SubmitToDatabase()
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Prepares the submit and starts the worker. It can end early by raising OnCancel when the
        /// filter count check fails, nothing changed or the user declines, and by raising OnFail
        /// when a post-save query parameter is missing. Any exception goes to HandleError.
        /// bSaveAndRefreshDataForAllSheets selects every export instead of only those on the active
        /// sheet.
        /// </summary>
        public void PrepareExportToDatabase(SSPersistedDocSettings paramDocSettings, SSWorkbook paramSSWB, bool bSaveAndRefreshDataForAllSheets)
        {
            try
            {
                _objDocSettings = paramDocSettings;
                _objSSWorkbook = paramSSWB;
                _objSubmitResponse = new SubmitDataResponse();
                _lstCellParameters = new List<CellParameter>();

                // Cleared here so an error from an earlier run on this instance does not reach the
                // completion handler.
                _strErrorMsg = "";

                _UserCanceled = false;
                _bSaveAndRefreshDataForAllSheets = bSaveAndRefreshDataForAllSheets;

                // Locals stand in for the ref arguments of
                // GetInsertedAndDeletedRowsFromSpreadsheet; properties cannot be passed by ref.
                bool bInvalidDataOccured = false;
                string strInvalidCellAddress = "";
                string strInvalidCellsSheetName = "";
                bool bICMissingData = false;
                // Reset so a run with no conflict dialog reports 0 in the trial usage data.
                _lMsDoWorkTillConflictDialogShow = 0;

                if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                {
                    _swMeasureTimeToExportData = Stopwatch.StartNew();
                }

                // The status bar text stays in place through preparation and is handed back to
                // Excel with StatusBar = false once the changes are counted.
                _objSSWorkbook.objWB.Application.StatusBar = Common.SavingDataToDB;

                // Walks every export in the workbook, not only the ones chosen for saving, and
                // re-reads the columns flagged UpdateForAllRows over all data rows of the export.
                foreach (SSExportSetting objSettings in _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings)
                {
                    List<SSColumnMapping> lstColumnsRefreshEver = objSettings.lstColumnMapping.FindAll(x => x.UpdateForAllRows);

                    if (lstColumnsRefreshEver.Count > 0)
                    {
                        string ManagedSheetName =
                            _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB,
                                objSettings.ManagedSheetName);
                        // The worksheet is found through its current name, because
                        // ManagedSheetName is a stored name that GetWorksheetName maps to the live
                        // sheet.
                        Worksheet objWSRefreshForAll = _objSSWorkbook.objWB.Worksheets[ManagedSheetName];

                        // Groups adjacent flagged columns into one range per run, in list order.
                        // Example: column indexes 3, 4, 5, 8 give prevColIndex 3, continue at 3
                        // and 4, read 3 to 5 at index 5, then start over with 8 and read 8 to 8.
                        // Columns merge only when they sit next to each other in lstColumnMapping
                        // as well as on the sheet.
                        int prevColIndex = 0;
                        bool bIsFirstIteration = true;
                        for (int i = 0; i < lstColumnsRefreshEver.Count; i++)
                        {
                            if (bIsFirstIteration)
                            {
                                prevColIndex = lstColumnsRefreshEver[i].AbsoluteSheetColumnIndex;
                            }

                            // The look-ahead runs only while a next column exists, so the last
                            // column always closes its run.
                            if (lstColumnsRefreshEver.Count > i + 1)
                            {
                                if ((lstColumnsRefreshEver[i].AbsoluteSheetColumnIndex + 1) ==
                                    (lstColumnsRefreshEver[i + 1].AbsoluteSheetColumnIndex))
                                {
                                    bIsFirstIteration = false;
                                    continue;
                                }
                            }

                            bIsFirstIteration = true;
                            string RefersToFullRange = "";
                            // With HeadersInFirstRow set, the address is moved by the offsets 1
                            // and 0 through MoveRangeAddress, and the rows read start from the
                            // moved address.
                            if (objSettings.HeadersInFirstRow)
                            {
                                RefersToFullRange = ExcelWorksheetUtilities.MoveRangeAddress(objWSRefreshForAll,
                                    objSettings.RefersToFullRange, 1, 0);
                            }
                            else
                            {
                                RefersToFullRange = objSettings.RefersToFullRange;
                            }

                            // The block spans from the first row of the export range through its
                            // last row (first row + row count - 1), between the run's first and
                            // last column.
                            Microsoft.Office.Interop.Excel.Range objCellsRefreshForAll = objWSRefreshForAll.Range[
                                objWSRefreshForAll.Cells[objWSRefreshForAll.Range[RefersToFullRange].Row, prevColIndex],
                                objWSRefreshForAll.Cells[
                                    objWSRefreshForAll.Range[RefersToFullRange].Row +
                                    objWSRefreshForAll.Range[RefersToFullRange].Rows.Count - 1,
                                    lstColumnsRefreshEver[i].AbsoluteSheetColumnIndex]];

                            _objSSWorkbook.GetDataFromCellsInRange(objCellsRefreshForAll, objSettings, false, false,
                                false, false);

                            // Each COM range is released as soon as it has been read, and the
                            // worksheet after all its runs.
                            AddinUtilities.FinalReleaseComObject(objCellsRefreshForAll);
                        }

                        AddinUtilities.FinalReleaseComObject(objWSRefreshForAll);
                    }
                }

                // This local hides the CurrentSheetName property and holds the static managed name
                // of the active sheet, which can be compared with ManagedSheetName.
                string CurrentSheetName =
                    _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)_objSSWorkbook.objWB.ActiveSheet);
                if (_bSaveAndRefreshDataForAllSheets)
                {
                    _lstExportsToSave = _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings; // all!
                }
                else
                {
                    // Without the all-sheets option, only exports whose ManagedSheetName matches
                    // the active sheet and that pass the CreatedBySSDesignerSettingID test are
                    // saved.
                    _lstExportsToSave =
                        _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.FindAll(x =>
                            x.CreatedBySSDesignerSettingID == Guid.Empty && x.ManagedSheetName == CurrentSheetName);
                }

                // Rows may have moved since they were recorded, so for each export the primary
                // keys are read again from the sheet and every changed row whose PrimaryKeyHash is
                // found takes the TemporaryRowIndex of its current position. A row whose hash is
                // not found keeps its old index.
                for (int i = 0; i < _lstExportsToSave.Count; i++)
                {
                    string sheetName =
                        _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB,
                            _lstExportsToSave[i].ManagedSheetName);
                    Worksheet objWS = _objSSWorkbook.objWB.Worksheets[sheetName];
                    int firstRow =_lstExportsToSave[i].GetFirstAbsoluteRow_ExclHeader(objWS);
                    // Row count from absolute rows, inclusive of both ends. Example: first row 2
                    // and last row 11 give 11 - 2 + 1 = 10 rows.
                    int numberOfRows = _lstExportsToSave[i].GetLastAbsoluteRow(objWS) - firstRow + 1;

                    // Drop-down lookup values are generated first because
                    // GetPrimaryKeysFromSpreadsheet needs them to read the key cells.
                    List<LookupValues> lstLookups =
                        _lstExportsToSave[i].GenerateDDLLookupValues(_objSSWorkbook.objWB);
                    List<PrimaryKey> lstPrimaryKeys =
                        _lstExportsToSave[i].GetPrimaryKeysFromSpreadsheet(objWS, lstLookups,
                            firstRow, numberOfRows);

                    foreach (DCR changedRow in _lstExportsToSave[i].lstChangedRows)
                    {
                        PrimaryKey newTempPrimaryKey =
                            lstPrimaryKeys.Find(x => x.PrimaryKeyHash == changedRow.K.PrimaryKeyHash);
                        if (newTempPrimaryKey != null)
                        {
                            changedRow.K.TemporaryRowIndex = newTempPrimaryKey.TemporaryRowIndex;
                        }
                    }
                }

                // Collects the changed rows per export and reports through the ref arguments
                // whether a cell held invalid data (with its sheet and address) and the
                // bICMissingData flag.
                List<SSExportSetting> objChangedExcelData =
                    ExcelWorksheetUtilities.GetInsertedAndDeletedRowsFromSpreadsheet(
                        _objSSWorkbook.objPersistedDocSettings,
                        _objSSWorkbook.objWB, ref bInvalidDataOccured, ref strInvalidCellAddress,
                        ref strInvalidCellsSheetName, ref bICMissingData, _lstExportsToSave);

                _bInvalidDataOccurred = bInvalidDataOccured;
                _strInvalidCellAddress = strInvalidCellAddress;
                _strInvalidCellsSheetName = strInvalidCellsSheetName;
                _bICMissingData = bICMissingData;
                _objChangedExcelData = objChangedExcelData;

                // When any chosen export maps an IdentityColumn, every import filter must have a
                // stored last selected value; if the two counts differ, the user is warned and the
                // run is cancelled before anything is saved.
                foreach (SSExportSetting setting in _lstExportsToSave)
                {
                    if (setting.lstColumnMapping.Find(x => x.MappingType == DBColumnMapping.IdentityColumn) !=
                        null) // identity column present
                    {
                        if (_objDocSettings.lstSSImportFilters.Count !=
                            _objDocSettings.lstLastSelectedFilterValues.Count)
                        {
                            AddinUtilities.ShowWarningMsg(Common.NumberFiltersMissingValueInStored_WarningText1 +
                                                          Environment.NewLine + Environment.NewLine +
                                                          Common.NumberFiltersMissingValueInStored_WarningText2);
                            OnCancel();
                            return;
                        }
                    }
                }

                string strCell;
                _iModifiedRows = 0;
                _iDeletedRows = 0;
                _iInsertedRows = 0;

                // Counts rows per flag over all changed exports. A row with several flags set is
                // counted under each. Example: three rows with M and one with D give modified 3
                // and deleted 1, and no inserted line appears in the message.
                foreach (SSExportSetting objExportSetting in objChangedExcelData)
                {
                    if (objExportSetting.lstChangedRows.Find(x => x.M) != null)
                    {
                        _iModifiedRows = _iModifiedRows + objExportSetting.lstChangedRows.FindAll(x => x.M).Count;
                    }

                    if (objExportSetting.lstChangedRows.Find(x => x.D) != null)
                    {
                        _iDeletedRows = _iDeletedRows + objExportSetting.lstChangedRows.FindAll(x => x.D).Count;
                    }

                    if (objExportSetting.lstChangedRows.Find(x => x.I) != null)
                    {
                        _iInsertedRows = _iInsertedRows + objExportSetting.lstChangedRows.FindAll(x => x.I).Count;
                    }
                }


                _objSSWorkbook.objWB.Application.StatusBar = false;

                // Builds the confirmation text; a category with a count of 0 contributes no line.
                strCell = Common.ChangedRowsToSave;
                strCell += Environment.NewLine;
                strCell += Environment.NewLine;
                strCell += _iModifiedRows > 0 ? Common.ModifiedRows + _iModifiedRows + Environment.NewLine : "";
                strCell += _iDeletedRows > 0 ? Common.DeletedRows + _iDeletedRows + Environment.NewLine : "";
                strCell += _iInsertedRows > 0 ? Common.InsertedRows + _iInsertedRows + Environment.NewLine : "";
                strCell += Environment.NewLine;
                strCell += Common.WouldYouLikeToSaveTheseRows;

                // With no changes, the run stops with an info message only when
                // SubmitDataWhenSavingDocument is off and no invalid data was found. Otherwise it
                // continues, so the completion handler can still point at the invalid cell or
                // finish the save path.
                if ((_iModifiedRows + _iDeletedRows + _iInsertedRows) == 0)
                {
                    if (!_objDocSettings.SubmitDataWhenSavingDocument)
                    {
                        if (!_bInvalidDataOccurred)
                        {
                            AddinUtilities.ShowInfoMsg(Common.NoRowsToSave);
                            OnCancel();
                            return;
                        }
                    }
                }

                if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                {
                    // Preparation time is taken here, before the confirmation dialog, so the time
                    // the user spends answering it is not included.
                    _swMeasureTimeToExportData.Stop();
                    _lMsUntilShowConfirm = _swMeasureTimeToExportData.ElapsedMilliseconds;
                }


                if ((_iModifiedRows + _iDeletedRows + _iInsertedRows) > 0)
                {
                    // The user is asked only when there is at least one change and
                    // ConfirmSubmitDataToDB is on; any answer other than Yes cancels.
                    if (_objDocSettings.ConfirmSubmitDataToDB)
                    {
                        if (MessageBox.Show(strCell, Common.SSNaam, MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
                            DialogResult.Yes)
                        {
                            OnCancel();
                            return;
                        }
                    }
                }

                UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.Save_Started, "");

                string missingQueryParameter = "";

                // Reads the cell parameters of the post-save SQL query. A parameter it cannot
                // resolve is reported through missingQueryParameter, and any non-empty text there
                // stops the run with that text as the failure message.
                _lstCellParameters.AddRange(CellParameter.GetCellParametersInQuery(
                    _objDocSettings.PostSaveSQLSetting.SQLQueryText,
                    Common.PostSaveSQLQueryName, ref missingQueryParameter));

                if (missingQueryParameter.Length > 0)
                {
                    CleanUp();
                    if (OnFail != null)
                    {
                        OnFail(missingQueryParameter);
                    }

                    return;
                }

                // The worker starts without an argument, so its first run does a conflict check;
                // OverWriteConflictingData later starts it with true to skip that check.
                objBGWorker = new SSBackgroundWorker();
                objBGWorker.DoWork += SaveToDB_DoWork;
                objBGWorker.RunWorkerCompleted += SaveToDB_RunWorkerCompleted;
                objBGWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        /// <summary>
        /// Runs the database work for one worker pass. It never raises events itself: it stores an
        /// error in _strErrorMsg or a result in _objSubmitResponse. It does nothing when invalid
        /// data was found, bICMissingData is set or no changed exports exist, and the completion
        /// handler deals with those cases.
        /// </summary>
        private void SaveToDB_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                {
                    // StartNew replaces the stopwatch, so the trial time reported at the end
                    // covers the last worker pass and what follows it.
                    _swMeasureTimeToExportData = Stopwatch.StartNew();
                }

                // The handler removes itself so that a rerun must subscribe again;
                // OverWriteConflictingData does that before starting the next pass.
                objBGWorker.DoWork -= SaveToDB_DoWork;
                String sError = "";
                bool bOverwrite = false;

                // The argument is read through its text: true from OverWriteConflictingData gives
                // "True", which TryParse reads as true. Text that does not parse leaves bOverwrite
                // false, so the conflict check runs.
                if (e.Argument != null)
                {
                    Boolean.TryParse(e.Argument.ToString(), out bOverwrite);
                }

                if (_bInvalidDataOccurred == false)
                {
                    if (_bICMissingData == false)
                    {
                        if (_objChangedExcelData.Count > 0)
                        {
                            Dictionary<Guid, List<DCR>> dicConflictingDBRows = new Dictionary<Guid, List<DCR>>();
                            Dictionary<Guid, List<DCR>> dicConflictingSpreadsheetRows = new Dictionary<Guid, List<DCR>>();

                            List<String> lstDBColumnNames = new List<String>();
                            List<String> lstSpreadsheetColumnNames = new List<String>();



                            // dtSaveDate is passed by ref to ExportDataToDB, which can replace it;
                            // the final value is written to the _SDUMUpdated and _SDUMCreated
                            // cells.
                            DateTime dtSaveDate = DateTime.Now;
                            if (!bOverwrite)
                            {
                                // When conflicts are found, the worker stops without exporting and
                                // returns the conflicting database rows, spreadsheet rows and
                                // column names, keyed by SSExportSettingID, for the dialog. An
                                // error reported with the conflicts takes priority.
                                if (Database.Export.IsConflictsDetected(_objChangedExcelData, ref dicConflictingDBRows,
                                        ref dicConflictingSpreadsheetRows, ref lstDBColumnNames,
                                        ref lstSpreadsheetColumnNames, ref sError, OnSetProgressText,
                                        AddinUtilities.GetAddInSettings().objCurrentUser,
                                        _objDocSettings.DatabaseConnection,
                                        _objSSWorkbook.SQLPasswordNotSavedInDocument, _objDocSettings))
                                {
                                    if (sError.Length > 0)
                                    {
                                        _strErrorMsg = sError;
                                        return;
                                    }

                                    _objSubmitResponse = new SubmitDataResponse()
                                    {
                                        dicConflictingDBRows = dicConflictingDBRows,
                                        dicConflictingSpreadsheetRows = dicConflictingSpreadsheetRows,
                                        lstDBColumnNames = lstDBColumnNames,
                                        lstSpreadsheetColumnNames = lstSpreadsheetColumnNames
                                    };

                                    return;
                                }
                            }

                            // Conflict detection can report an error while finding no conflicts;
                            // this check stops the export in that case.
                            if (sError.Length > 0)
                            {
                                _strErrorMsg = sError;
                                return;
                            }

                            // Exports the changes, passing UserHasCanceled so the export can see
                            // CancelSubmitData, and the post-save query parameters. Its result
                            // lists, per export, the rows with their keys after the insert, which
                            // the completion handler uses to fill identity columns.
                            List<SSExportSetting> lstInsertedPrimaryKeys = Database.Export.ExportDataToDB(
                                _objChangedExcelData, _objDocSettings, ref sError, ref dtSaveDate,
                                AddinUtilities.GetAddInSettings().objCurrentUser,
                                _objSSWorkbook.SQLPasswordNotSavedInDocument,
                                OnSetMaxProgress, OnSetCurrentProgress, OnSetProgressText, UserHasCanceled,
                                _lstCellParameters);

                            if (sError.Length > 0)
                            {
                                _strErrorMsg = sError;
                                return;
                            }

                            LogHandler.LogInfoLevelDebug(Common.SavingDataSubmittedToDatabaseCompleted,
                                System.Reflection.MethodBase.GetCurrentMethod().Name);

                            // A successful pass replaces the response, so no conflict dictionaries
                            // from an earlier pass remain in the result.
                            _objSubmitResponse = new SubmitDataResponse()
                            {
                                lstInsertedPrimaryKeys = lstInsertedPrimaryKeys,
                                dtLastSaved = dtSaveDate
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        /// <summary>
        /// Runs after each worker pass and decides the outcome in a fixed order: cancelled,
        /// bICMissingData, invalid data, worker exception, stored error text, then conflicts. If
        /// none of these ends the run, it writes the results back into the sheets. Every branch
        /// that ends the run raises exactly one of OnSuccess, OnCancel or OnFail, or reruns the
        /// worker.
        /// </summary>
        private void SaveToDB_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                objBGWorker.DoWork -= SaveToDB_DoWork;
                objBGWorker.RunWorkerCompleted -= SaveToDB_RunWorkerCompleted;
                if (e.Cancelled)
                {
                    OnSuccess();
                }
                else
                {
                    // bICMissingData is checked before invalid data, so when both are set only the
                    // missing-data warning appears.
                    if (_bICMissingData)
                    {
                        AddinUtilities.ShowWarningMsg(Common.ImportCountMissing_WarningText);
                        CancelSubmitData();
                        return;
                    }
                    else
                    {
                        // For invalid data, the sheet holding the first invalid cell is activated
                        // and that cell selected, so the user lands on what must be corrected.
                        if (_bInvalidDataOccurred)
                        {
                            CancelSubmitData();
                            ((_Worksheet)Globals.SSAddIn.Application.Worksheets[_strInvalidCellsSheetName])
                                .Activate();
                            Worksheet objWSInvalidData =
                                (Worksheet)Globals.SSAddIn.Application.Worksheets[_strInvalidCellsSheetName];
                            objWSInvalidData.Range[_strInvalidCellAddress].Select();
                            OnCancel();
                            return;
                        }
                        else
                        {
                            if (e.Error != null)
                            {
                                CancelSubmitData();
                                OnFail(Common.ErrorOccurredWhileSavingDataToDatabase + Environment.NewLine +
                                       Environment.NewLine + Common.ErrorMessage + e.Error.Message);
                                return;
                            }
                            else
                            {
                                if (_strErrorMsg.Length > 0)
                                {
                                    CancelSubmitData();
                                    OnFail(_strErrorMsg);
                                    return;
                                }
                                else
                                {
                                    // Only the first export in _lstExportsToSave with conflicting
                                    // database rows is shown per pass; after the dialog the method
                                    // returns, and an overwrite rerun checks nothing again. If no
                                    // chosen export has conflicting database rows, control falls
                                    // through to the success path.
                                    if ((_objSubmitResponse.dicConflictingDBRows.Count > 0 ||
                                         _objSubmitResponse.dicConflictingSpreadsheetRows.Count > 0))
                                    {
                                        if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                                        {
                                            _lMsDoWorkTillConflictDialogShow =
                                                _swMeasureTimeToExportData.ElapsedMilliseconds;
                                        }

                                        foreach (SSExportSetting objSSExportSetting in _lstExportsToSave)
                                        {
                                            if (_objSubmitResponse.dicConflictingDBRows[objSSExportSetting
                                                .SSExportSettingID].Count > 0)
                                            {
                                                // The trial stopwatch is paused while the dialog is
                                                // open so the user's time is not counted.
                                                if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                                                {
                                                    _swMeasureTimeToExportData.Stop();
                                                }
                                                dlgViewConflictingRows dlgConflictRows =
                                                    new dlgViewConflictingRows(objSSExportSetting,
                                                        _objSubmitResponse
                                                            .dicConflictingDBRows[objSSExportSetting
                                                                .SSExportSettingID],
                                                        _objSubmitResponse
                                                            .dicConflictingSpreadsheetRows[objSSExportSetting
                                                                .SSExportSettingID]);
                                                NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                                                dlgConflictRows.ShowDialog(objExcelWindow);
                                                objExcelWindow.ReleaseHandle();
                                                if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                                                {
                                                    _swMeasureTimeToExportData.Start();
                                                }
                                                // With an overwrite, conflicting rows the user did
                                                // not tick are removed from the pending changes.
                                                // Example: conflicts with hashes A, B and C where
                                                // only A is ticked remove B and C, and A is sent
                                                // again with overwrite on. Closing the dialog any
                                                // other way ends the run through OnSuccess without
                                                // saving.
                                                if (dlgConflictRows.ConflictDialogResult ==
                                                    dlgViewConflictingRows.ConflictingDataResult.OverwriteExistingData
                                                )
                                                {
                                                    List<string> lstPKHashConflictingRowsToNotOverwrite =
                                                        _objSubmitResponse.dicConflictingDBRows[
                                                                objSSExportSetting.SSExportSettingID]
                                                            .FindAll(x =>
                                                                dlgConflictRows.lstPrimaryKeysToOverwrite.Contains(
                                                                    x.K.PrimaryKeyHash) == false)
                                                            .Select(x => x.K.PrimaryKeyHash).ToList();

                                                    objSSExportSetting.lstChangedRows.RemoveAll(x =>
                                                        lstPKHashConflictingRowsToNotOverwrite.Contains(x.K
                                                            .PrimaryKeyHash));

                                                    OverWriteConflictingData();
                                                }
                                                else
                                                {
                                                    OnSuccess();
                                                }

                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Success path: Excel is switched back to live updating and events before the
                    // sheets are written.
                    LogHandler.LogInfoLevelDebug(Common.SavingDataSubmittedToDatabaseCompleted,
                        System.Reflection.MethodBase.GetCurrentMethod().Name);
                    Globals.SSAddIn.Application.StatusBar = Common.LoadingDataFromDatabase;
                    Globals.SSAddIn.Application.ScreenUpdating = true;
                    Globals.SSAddIn.Application.EnableEvents = true;




                    // For each export the database returned, the new identity values are written
                    // into the identity column. Rows are sorted by TemporaryRowIndex and split
                    // into runs of consecutive rows, and each run is written in one Range
                    // assignment. Example: rows 5, 6, 7 and 10 give a 3x1 write to rows 5 to 7 and
                    // a 1x1 write to row 10.
                    foreach (SSExportSetting objExportSetting in _objSubmitResponse.lstInsertedPrimaryKeys)
                    {
                        SSExportSetting objOriginalSSExportSetting =
                            _lstExportsToSave.Find(x =>
                                x.SSExportSettingID == objExportSetting.SSExportSettingID);

                        string sheetName =
                            _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB,
                                objOriginalSSExportSetting.ManagedSheetName);
                        Worksheet objWorksheet =
                            _objSSWorkbook.objWB.Worksheets[
                                sheetName];
                        // A protected sheet is unprotected for the write and protected again
                        // afterwards with the same document password; a sheet that was not
                        // protected is left unprotected.
                        bool bWsIsProtectedInitially = objWorksheet.ProtectContents;
                        if (bWsIsProtectedInitially)
                        {
                            ExcelWorksheetUtilities.UnProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);
                        }

                        // The identity column's sheet position is taken from the mapping whose
                        // DatabaseColumnName equals the export's IdentityColumn.
                        int iIdentityColumnAbsoluteIndex = objOriginalSSExportSetting.lstColumnMapping
                            .Find(x => x.DatabaseColumnName == objOriginalSSExportSetting.IdentityColumn)
                            .AbsoluteSheetColumnIndex;


                        List<DCR> lstChanged = objExportSetting.lstChangedRows.OrderBy(x => x.K.TemporaryRowIndex)
                            .ToList();

                        int iStartIndex = 0;
                        // With no rows, iEndIndex is -1 and the loop body never runs.
                        int iEndIndex = lstChanged.Count() - 1;
                        int iIndexOfStart = 0;
                        for (int i = iStartIndex; i <= iEndIndex; i++)
                        {
                            // A run ends at the last row or where the next TemporaryRowIndex is
                            // not exactly one more than the current one.
                            if (i == iEndIndex || lstChanged[i + 1].K.TemporaryRowIndex !=
                                lstChanged[i].K.TemporaryRowIndex + 1)
                            {
                                object[,] objValues = new object[i - iIndexOfStart + 1, 1];
                                for (int h = 0; h <= (i - iIndexOfStart); h++)
                                {
                                    objValues[h, 0] = lstChanged[iIndexOfStart + h].K.PrimaryKeyValue
                                        .Find(x => x.I == iIdentityColumnAbsoluteIndex).V;
                                }

                                objWorksheet.Range[
                                        objWorksheet.Cells[lstChanged[iIndexOfStart].K.TemporaryRowIndex,
                                            iIdentityColumnAbsoluteIndex],
                                        objWorksheet.Cells[lstChanged[i].K.TemporaryRowIndex,
                                            iIdentityColumnAbsoluteIndex]].Value2 =
                                    objValues;
                                // The next run starts right after the row that closed this one.
                                iIndexOfStart = i + 1;
                            }
                        }

                        if (bWsIsProtectedInitially)
                        {
                            ExcelWorksheetUtilities.ProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);
                        }
                    }

                    string strUserName = AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin;

                    // SetSDUMLastUpdates
                    foreach (SSExportSetting objExportSetting in _lstExportsToSave)
                    {
                        string sheetName =
                            _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB,
                                objExportSetting.ManagedSheetName);
                        Worksheet objWorksheet = _objSSWorkbook.objWB.Worksheets[sheetName];
                        bool bWsIsProtectedInitially = objWorksheet.ProtectContents;

                        if (bWsIsProtectedInitially)
                        {
                            ExcelWorksheetUtilities.UnProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);
                        }

                        List<DCR> lstChanged = objExportSetting.lstChangedRows.FindAll(x => x.M || x.I)
                            .OrderBy(x => x.K.TemporaryRowIndex)
                            .ToList();

                        int iStartIndex = 0;
                        int iEndIndex = lstChanged.Count() - 1;
                        int iIndexOfStart = 0;
                        SSColumnMapping objMappingSDUMUpdated =
                            objExportSetting.lstColumnMapping.Find(x =>
                                x.MappingType == DBColumnMapping._SDUMUpdated);
                        SSColumnMapping objMappingSDUMUpdatedBy =
                            objExportSetting.lstColumnMapping.Find(x =>
                                x.MappingType == DBColumnMapping._SDUMUpdatedBy);
                        for (int i = iStartIndex; i <= iEndIndex; i++)
                        {
                            if (i == iEndIndex || lstChanged[i + 1].K.TemporaryRowIndex !=
                                lstChanged[i].K.TemporaryRowIndex + 1)
                            {
                                if (objMappingSDUMUpdated != null)
                                {
                                    // A mapping whose AbsoluteSheetColumnIndex is 0 is skipped;
                                    // only positive indexes address a sheet column.
                                    if (objMappingSDUMUpdated.AbsoluteSheetColumnIndex != 0)
                                    {
                                        Microsoft.Office.Interop.Excel.Range objUpdatedCells = objWorksheet.Range[
                                            objWorksheet.Cells[lstChanged[iIndexOfStart].K.TemporaryRowIndex,
                                                objMappingSDUMUpdated.AbsoluteSheetColumnIndex],
                                            objWorksheet.Cells[lstChanged[i].K.TemporaryRowIndex,
                                                objMappingSDUMUpdated.AbsoluteSheetColumnIndex]];
                                        // One scalar assigned to a multi-cell range fills every
                                        // cell; ToOADate gives the serial date number that Excel
                                        // stores for dates.
                                        objUpdatedCells.Value2 = _objSubmitResponse.dtLastSaved.ToOADate();
                                        AddinUtilities.FinalReleaseComObject(objUpdatedCells);
                                    }
                                }

                                if (objMappingSDUMUpdatedBy != null)
                                {
                                    if (objMappingSDUMUpdatedBy.AbsoluteSheetColumnIndex != 0)
                                    {
                                        Microsoft.Office.Interop.Excel.Range objUpdatedByCells = objWorksheet.Range[
                                            objWorksheet.Cells[lstChanged[iIndexOfStart].K.TemporaryRowIndex,
                                                objMappingSDUMUpdatedBy.AbsoluteSheetColumnIndex],
                                            objWorksheet.Cells[lstChanged[i].K.TemporaryRowIndex,
                                                objMappingSDUMUpdatedBy.AbsoluteSheetColumnIndex]];
                                        objUpdatedByCells.Value2 = strUserName;
                                        AddinUtilities.FinalReleaseComObject(objUpdatedByCells);
                                    }
                                }

                                iIndexOfStart = i + 1;
                            }
                        }

                        List<DCR> lstChangedForAutoIncrements = objExportSetting.lstChangedRows.FindAll(x => x.I)
                            .OrderBy(x => x.K.TemporaryRowIndex)
                            .ToList();

                        iStartIndex = 0;
                        iEndIndex = lstChangedForAutoIncrements.Count() - 1;
                        iIndexOfStart = 0;

                        SSColumnMapping objMappingSDUMCreated =
                            objExportSetting.lstColumnMapping.Find(x =>
                                x.MappingType == DBColumnMapping._SDUMCreated);
                        SSColumnMapping objMappingSDUMCreatedBy =
                            objExportSetting.lstColumnMapping.Find(x =>
                                x.MappingType == DBColumnMapping._SDUMCreatedBy);
                        for (int i = iStartIndex; i <= iEndIndex; i++)
                        {
                            if (i == iEndIndex || lstChangedForAutoIncrements[i + 1].K.TemporaryRowIndex !=
                                lstChangedForAutoIncrements[i].K.TemporaryRowIndex + 1)
                            {
                                if (objMappingSDUMCreated != null)
                                {
                                    if (objMappingSDUMCreated.AbsoluteSheetColumnIndex != 0)
                                    {
                                        Microsoft.Office.Interop.Excel.Range objCreatedCells = objWorksheet.Range[
                                            objWorksheet.Cells[lstChangedForAutoIncrements[iIndexOfStart].K.TemporaryRowIndex,
                                                objMappingSDUMCreated.AbsoluteSheetColumnIndex],
                                            objWorksheet.Cells[lstChangedForAutoIncrements[i].K.TemporaryRowIndex,
                                                objMappingSDUMCreated.AbsoluteSheetColumnIndex]];
                                        objCreatedCells.Value2 = _objSubmitResponse.dtLastSaved.ToOADate();
                                        AddinUtilities.FinalReleaseComObject(objCreatedCells);
                                    }
                                }

                                if (objMappingSDUMCreatedBy != null)
                                {
                                    if (objMappingSDUMCreatedBy.AbsoluteSheetColumnIndex != 0)
                                    {
                                        Microsoft.Office.Interop.Excel.Range objCreatedByCells = objWorksheet.Range[
                                            objWorksheet.Cells[lstChangedForAutoIncrements[iIndexOfStart].K.TemporaryRowIndex,
                                                objMappingSDUMCreatedBy.AbsoluteSheetColumnIndex],
                                            objWorksheet.Cells[lstChangedForAutoIncrements[i].K.TemporaryRowIndex,
                                                objMappingSDUMCreatedBy.AbsoluteSheetColumnIndex]];
                                        objCreatedByCells.Value2 = strUserName;
                                        AddinUtilities.FinalReleaseComObject(objCreatedByCells);
                                    }
                                }

                                iIndexOfStart = i + 1;
                            }
                        }

                        if (bWsIsProtectedInitially)
                        {
                            ExcelWorksheetUtilities.ProtectWorksheet(objWorksheet, _objDocSettings.ProtectionPassword);
                        }
                    }


                    // Moves the saved state into the baseline for each chosen export. Keys of
                    // inserted rows are added to lstPrimaryKeysBeforeChange: from the database
                    // result when the export has an identity column, because those keys hold the
                    // new values, otherwise from the changed rows themselves. Keys of deleted rows
                    // are then removed by PrimaryKeyHash.
                    foreach (SSExportSetting objSSExportSetting in _lstExportsToSave)
                    {
                        if (objSSExportSetting.lstChangedRows.Find(x => x.I) !=
                            null) // rows have been inserted
                        {
                            if (objSSExportSetting.HasIdentityColumn())
                            {
                                foreach (DCR objSSSpreadsheetRow in _objSubmitResponse.lstInsertedPrimaryKeys
                                    .Find(x => x.SSExportSettingID == objSSExportSetting.SSExportSettingID)
                                    .lstChangedRows)
                                {
                                    objSSExportSetting.lstPrimaryKeysBeforeChange.Add(objSSSpreadsheetRow.K);
                                }
                            }
                            else
                            {
                                objSSExportSetting.lstPrimaryKeysBeforeChange.AddRange(
                                    objSSExportSetting.lstChangedRows.FindAll(x => x.I).Select(x => x.K).ToList());
                            }
                        }

                        foreach (DCR objDeletedRow in objSSExportSetting.lstChangedRows.FindAll(x => x.D))
                        {
                            PrimaryKey objPrimaryKeyOfDeletedRow =
                                objSSExportSetting.lstPrimaryKeysBeforeChange.Find(x =>
                                    x.PrimaryKeyHash == objDeletedRow.K.PrimaryKeyHash);
                            // When no key matches, Find returns null, Remove(null) finds nothing
                            // to remove and the list is left as it was.
                            bool bRemoveResult =
                                objSSExportSetting.lstPrimaryKeysBeforeChange.Remove(objPrimaryKeyOfDeletedRow);
                        }

                        // The deleted count accumulates across saves before the pending changes
                        // are cleared and the export is marked as having no unsaved changes.
                        objSSExportSetting.iNumberOfDeletedRows +=
                            objSSExportSetting.lstChangedRows.FindAll(x => x.D).Count;
                        objSSExportSetting.lstChangedRows.Clear();
                        objSSExportSetting.ExportHasUnsavedDBChanges = false;
                    }

                    // CleanUp runs before the macro call and the dialogs below, so handlers are
                    // detached and Excel's status bar, screen updating, events and cursor are
                    // restored first.
                    CleanUp();

                    if (_objSSWorkbook.VBAAPI_SaveCompletedEnabled)
                    {
                        try
                        {
                            // OnTime with the current time schedules the workbook macro to run
                            // once Excel is free; a failure only shows a warning and the save
                            // still counts as successful.
                            Globals.SSAddIn.Application.OnTime(DateTime.Now, "BrivaRel_API_OnSaveCompleted");
                        }
                        catch (System.Exception)
                        {
                            AddinUtilities.ShowWarningMsg(Common.CouldNotExecuteOnSaveCompleted + Environment.NewLine +
                                                          Environment.NewLine + Common.SeeFAQIfOnSaveCompletedFails);
                        }
                    }

                    if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                    {
                        _swMeasureTimeToExportData.Stop();
                        // The trial timing line combines the change counts, the time until
                        // confirmation, the worker time before the conflict dialog, the stopwatch
                        // total for the last worker pass, and the document user mode.
                        UsageTracking.TrackAction(Common.TrialTimeActions_Submitted,
                            Common.ModifiedRows + _iModifiedRows +
                            Common.TrialTime_User_Deleted + _iDeletedRows +
                            Common.TrialTime_User_Inserted + _iInsertedRows +
                            Common.TrialTime_ms_Confirmation + _lMsUntilShowConfirm +
                            Common.TrialTime_ms_Conflict + _lMsDoWorkTillConflictDialogShow +
                            Common.TrialTime_ms_Conflict_worker + _swMeasureTimeToExportData.ElapsedMilliseconds +
                            Common.TrialTime_UserMode + _objSSWorkbook.objDocumentUserMode
                        );
                    }

                    UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.Save_Completed, "");

                    // In ClickSaveToDatabase mode, the first successful save shows the
                    // saved-to-database intro and turns off the startup intro. A later save shows
                    // the share intro once, and only after IntroColumnsTabClickedShown has been
                    // set. Each flag is written to the settings file straight after its dialog.
                    if (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.ClickSaveToDatabase)
                    {
                        if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown)
                        {
                            dlgIntro6SavedToSQLServer objIntroSavedToDB = new dlgIntro6SavedToSQLServer();
                            NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                            objIntroSavedToDB.ShowDialog(objExcelWindow);
                            objExcelWindow.ReleaseHandle();
                            Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown = true;
                            Globals.SSAddIn.objPersistedApplicationSettings.ShowIntroDuringStartup = false;
                            PersistedApplicationSettingsExtensions.SaveAppSettingsToFile(Globals.SSAddIn
                                .objPersistedApplicationSettings);
                        }
                        else if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroShareShown)
                        {
                            if (Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown ==
                                true) // Share intro shown after the user has saved to form to DB, also after column tab has been shown
                            {
                                dlgIntroShare objIntroShare = new dlgIntroShare();
                                NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                                objIntroShare.ShowDialog(objExcelWindow);
                                objExcelWindow.ReleaseHandle();
                                Globals.SSAddIn.objPersistedApplicationSettings.IntroShareShown = true;
                                PersistedApplicationSettingsExtensions.SaveAppSettingsToFile(Globals.SSAddIn
                                    .objPersistedApplicationSettings);
                            }
                        }
                    }

                    if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                    {
                        // Trial saves are counted and persisted on each successful save.
                        Globals.SSAddIn.objPersistedApplicationSettings.NumberOfTimesUserHasSavedToDBInTrial =
                            Globals.SSAddIn.objPersistedApplicationSettings.NumberOfTimesUserHasSavedToDBInTrial + 1;
                        PersistedApplicationSettingsExtensions.SaveAppSettingsToFile(Globals.SSAddIn
                            .objPersistedApplicationSettings);
                    }

                    OnSuccess();
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        /// <summary>
        /// Starts a second worker pass that skips the conflict check. Both handlers are subscribed
        /// again because the previous pass removed them, and the argument true is read as
        /// bOverwrite in SaveToDB_DoWork. The pending changes were already trimmed to the rows the
        /// user chose.
        /// </summary>
        private void OverWriteConflictingData()
        {
            try
            {
                objBGWorker.DoWork += SaveToDB_DoWork;
                objBGWorker.RunWorkerCompleted += SaveToDB_RunWorkerCompleted;
                objBGWorker.RunWorkerAsync(true);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        /// <summary>
        /// Central exception path for all three stages: it cancels the submit, logs the full
        /// exception text, and raises OnFail with a fixed message, the timeout message for a
        /// TimeoutException and a general save error for anything else.
        /// </summary>
        private void HandleError(Exception ex)
        {
            CancelSubmitData();
            AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

            String sErr = "";
            if (ex is TimeoutException)
            {
                sErr = Common.QueryTimeoutExpired;
            }
            else
            {
                sErr = Common.ErrorDuringSaving;
            }

            if (OnFail != null)
            {
                OnFail(sErr);
            }
        }

        public void CancelSubmitData()
        {
            CleanUp();
            _UserCanceled = true;
            foreach (SSExportSetting objExportSettingSettings in _objSSWorkbook.objPersistedDocSettings
                .lstSSExportSettings)
            {
                int cnt = objExportSettingSettings.lstChangedRows.RemoveAll(x => (x.M || x.I || x.D) == false);
            }
        }

        /// <summary>
        /// Handed to ExportDataToDB as a callback, so the export can poll the cancel flag while it
        /// runs.
        /// </summary>
        public bool UserHasCanceled()
        {
            return _UserCanceled;
        }


        /// <summary>
        /// Can run before any worker exists (a missing query parameter ends the run before one is
        /// created), hence the null checks. Restores events, screen updating and the default
        /// cursor, and gives the status bar back to Excel by setting it to false.
        /// </summary>
        private void CleanUp()
        {
            if (objBGWorker != null)
            {
                objBGWorker.DoWork -= SaveToDB_DoWork;
            }

            if (objBGWorker != null)
            {
                objBGWorker.RunWorkerCompleted -= SaveToDB_RunWorkerCompleted;
            }

            Globals.SSAddIn.Application.EnableEvents = true;
            Globals.SSAddIn.Application.ScreenUpdating = true;
            Globals.SSAddIn.Application.StatusBar = false;
            Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;
        }

        #endregion Methods
    }
}
