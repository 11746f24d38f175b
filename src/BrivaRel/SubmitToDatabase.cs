using Microsoft.Win32;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
  /// <summary>
  /// Runs one save of changed sheet rows to the database. PrepareExportToDatabase collects the
  /// changes and asks for confirmation on the UI thread. SaveToDB_DoWork checks for conflicts and
  /// exports on a worker. SaveToDB_RunWorkerCompleted lets the user settle conflicts, then writes
  /// keys and audit stamps back into the sheets. Exactly one of OnSuccess, OnFail or OnCancel ends
  /// each path.
  /// </summary>
  public class SubmitToDatabase
  {
    #region Declaration Enum and Class Variables

    /// <summary>
    /// Delegates for callbacks
    /// </summary>
    public delegate void Fail(string strErrMsg);
    public delegate void Success();
    public delegate void Cancel();
    public delegate void SetMaxProgress(int MaxNumberOfRows);
    public delegate void SetCurrentProgress(int CurrentNumberOfUpdatedRows);
    public delegate void SetProgressText(string strProgressText);

    /// <summary>
    /// Delegates for callbacks
    /// </summary>
    public event Fail OnFail;
    public event Success OnSuccess;
    public event Cancel OnCancel;
    public event SetMaxProgress OnSetMaxProgress;
    public event SetCurrentProgress OnSetCurrentProgress;
    public event SetProgressText OnSetProgressText;

    private SSBackgroundWorker objBGWorker { get; set; }

    /// <summary>
    /// The current sheets managed name
    /// </summary>
    private string CurrentSheetName { get; set; }

    #endregion

    #region Declarations and class variables

    private GarvaNor.SSPersistedDocSettings _objDocSettings { get; set; }

    private SSWorkbook _objSSWorkbook { get; set; }

    private DateTime _dtWSSubmitDataStartTime { get; set; }

    private string _strErrorMsg { get; set; }

    private bool _bInvalidDataOccurred { get; set; }
    private string _strInvalidCellAddress { get; set; }
    private string _strInvalidCellsSheetName { get; set; }
    private bool _bICMissingData { get; set; }
    private List<GarvaNor.SSExportSetting> _objChangedExcelData { get; set; }
    private List<GarvaNor.SSExportSetting> _lstExportsToSave { get; set; }

    private GarvaNor.SubmitDataResponse _objSubmitResponse { get; set; }

    /// <summary>
    /// Holds the cell parameters of the post save SQL query and the post save data processing scripts
    /// </summary>
    private List<CellParameter> _lstCellParameters { get; set; }

    private Stopwatch _swMeasureTimeToExportData { get; set; }
    private long _lMsUntilShowConfirm { get; set; }
    private long _lMsDoWorkTillConflictDialogShow { get; set; }

    private int _iModifiedRows { get; set; }
    private int _iDeletedRows { get; set; }
    private int _iInsertedRows { get; set; }

    /// <summary>
    /// Set by CancelSubmitData and polled during the export through the UserHasCanceled delegate,
    /// so a cancel can reach a save that is already running.
    /// </summary>
    private bool _UserCanceled { get; set; }
    private bool _bSaveAndRefreshDataForAllSheets { get; set; }

    #endregion


    #region Public methods
    /// <summary>
    /// Constructor of the class
    /// </summary>
    public SubmitToDatabase()
    {

    }

    /// <summary>
    /// Prepares the export to database.
    /// </summary>
    /// <param name="paramDocSettings">The applications doc settings held in the workbook.</param>
    /// <param name="paramSSWB">The workbook.</param>
    /// <exception cref="System.Exception"></exception>
    public void PrepareExportToDatabase(GarvaNor.SSPersistedDocSettings paramDocSettings, SSWorkbook paramSSWB, bool bSaveAndRefreshDataForAllSheets)
    {
      try
      {
        _objDocSettings = paramDocSettings;
        _objSSWorkbook = paramSSWB;

        // Initialize the variables...
        _objSubmitResponse = new GarvaNor.SubmitDataResponse();
        _lstCellParameters = new List<CellParameter>();

        // Every field is reset here, so one instance can be reused for another save.
        _strErrorMsg = "";
        _UserCanceled = false;
        _bSaveAndRefreshDataForAllSheets = bSaveAndRefreshDataForAllSheets;

        bool bInvalidDataOccurred = false;
        string strInvalidCellAddress = "";
        string strInvalidCellsSheetName = "";
        bool bICMissingData = false;

        _lMsDoWorkTillConflictDialogShow = 0;

        // Timing is only measured for trial licenses. Every later use of the stopwatch has the
        // same guard, because the field stays null otherwise.
        if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
        {
          _swMeasureTimeToExportData = Stopwatch.StartNew();
        }

#pragma warning disable 0618
        (_objSSWorkbook.objWB.Application).StatusBar = Properties.Resources.Ready;
#pragma warning restore 0618

        // First get the data that has changed in the spreadsheet
        foreach (GarvaNor.SSExportSetting objExportSetting in _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings)
        {
          var lstGetAllRows = objExportSetting.lstColumnMapping.FindAll(x => x.UpdateForAllRows);

          // We check if any of the mapped columns is set to get any data for all rows in the spreadsheet, instead of just new or modified ones
          if (lstGetAllRows.Count != 0)
          {
            // For these mapped columns we need to execute the read operation also for unchanged rows
            string strSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB, objExportSetting.ManagedSheetName);

            Excel.Worksheet objCurrentSheetToWorkWith;
            objCurrentSheetToWorkWith = _objSSWorkbook.objWB.Worksheets[strSheetName];

            // We need to find the columns that span a consecutive range
            int iFirstColIdx = 0;

            bool bColIsPartOfConsecutiveRange = false;

            // Groups the UpdateForAllRows columns into runs, so each run is read with one range
            // call. A run continues only while the next entry in list order has the next column
            // index. For example, columns 3, 4, 5 and 8 give two reads: 3 to 5, then 8 alone.
            for (int i = 0; i < lstGetAllRows.Count; i = i + 1)
            {
              if (!bColIsPartOfConsecutiveRange)
              {
                iFirstColIdx = lstGetAllRows[i].AbsoluteSheetColumnIndex;
              }

              // The last entry has no successor, so it always closes the current run.
              if (lstGetAllRows.Count > i + 1)
              {
                if (lstGetAllRows[i].AbsoluteSheetColumnIndex + 1 == lstGetAllRows[i + 1].AbsoluteSheetColumnIndex)
                {
                  bColIsPartOfConsecutiveRange = true;
                  continue;
                }
              }
              // Reached when the run ends here. The flag is cleared so the next entry starts a new
              // run at its own column.
              bColIsPartOfConsecutiveRange = false;

              string strRangeAddr = "";

              // With a header row, the full range address is moved by one row before use, so the
              // header is not read as data.
              if (objExportSetting.HeadersInFirstRow)
              {
                strRangeAddr = objCurrentSheetToWorkWith.MoveRangeAddress(objExportSetting.RefersToFullRange, 0, 1);
              }
              else
              {
                strRangeAddr = objExportSetting.RefersToFullRange;
              }

              // And from there we need to find the range we need to look at
              var objRange = objCurrentSheetToWorkWith.Range[objCurrentSheetToWorkWith.Cells[objCurrentSheetToWorkWith.Range[strRangeAddr].Row, iFirstColIdx],
                                        objCurrentSheetToWorkWith.Cells[objCurrentSheetToWorkWith.Range[strRangeAddr].Row + objCurrentSheetToWorkWith.Range[strRangeAddr].Rows.Count - 1, lstGetAllRows[i].AbsoluteSheetColumnIndex]];

              // Then, get the cells in that range with their values...
              _objSSWorkbook.GetDataFromCellsInRange(objRange, objExportSetting, false, true, false, true, "", _objDocSettings.NullValueIdentifier);

              AddinUtilities.FinalReleaseComObject(objRange);
            }

            AddinUtilities.FinalReleaseComObject(objCurrentSheetToWorkWith);
          }

        }

        // Important! We set a flag that is NOT stored in the doc settings that indicates whether we should build scripts
        // for all exports or just for the ones that match the current sheet
        Excel.Worksheet objActiveSheet = _objSSWorkbook.objWB.ActiveSheet;
        string strCurrentSheetsManagedName = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName(objActiveSheet);

        // This flag is a parameter and not a document setting. With false, exports that have a
        // designer setting ID are saved only when they belong to the active sheet. Exports with an
        // empty ID are always included.
        if (_bSaveAndRefreshDataForAllSheets)
        {
          _lstExportsToSave = _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings;
        }
        else
        {
          _lstExportsToSave = _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.FindAll(x => (x.CreatedBySSDesignerSettingID != Guid.Empty ? x.ManagedSheetName == strCurrentSheetsManagedName : true));
        }

        // We go back and look at the rows that are actually in the spreadsheet...
        // We use this for processing primary keys of rows that could not be aligned to a row in the database initially
        foreach (var objExportSetting in _lstExportsToSave)
        {
          string strCurrentExportSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB, objExportSetting.ManagedSheetName);

          Excel.Worksheet objCurrentSheetToWorkWith;
          objCurrentSheetToWorkWith = _objSSWorkbook.objWB.Worksheets[strCurrentExportSheetName];

          var iStartRow = objExportSetting.GetFirstAbsoluteRow_ExclHeader(objCurrentSheetToWorkWith);
          // Inclusive row count. Rows 2 to 11 give 11 - 2 + 1 = 10.
          var iTotalNumberOfRows = (objExportSetting.GetLastAbsoluteRow(objCurrentSheetToWorkWith) - iStartRow) + 1;

          var lstLookupValues = objExportSetting.GenerateDDLLookupValues(_objSSWorkbook.objWB);

          var lstExportPrimaryKeys = objExportSetting.GetPrimaryKeysFromSpreadsheet(objCurrentSheetToWorkWith, lstLookupValues,
                                                                                      iStartRow, iTotalNumberOfRows,
                                                                                      paramDocSettings.NullValueIdentifier);

          // Rows may have moved in the sheet since they were flagged. Each changed row takes the
          // current sheet row of the key with the same hash. A row whose key is no longer found
          // keeps its old TemporaryRowIndex.
          foreach (var objChangedRow in objExportSetting.lstChangedRows)
          {
            var objFoundPrimaryKey = lstExportPrimaryKeys.Find(x => x.PrimaryKeyHash == objChangedRow.K.PrimaryKeyHash);
            if (objFoundPrimaryKey != null)
            {
              objChangedRow.K.TemporaryRowIndex = objFoundPrimaryKey.TemporaryRowIndex;
            }
          }
        }


        // Then, get the changed data from the worksheets
        _objChangedExcelData = _objSSWorkbook.objPersistedDocSettings.GetInsertedAndDeletedRowsFromSpreadsheet(_objSSWorkbook.objWB,
                                                                                                          ref bInvalidDataOccurred,
                                                                                                          ref strInvalidCellAddress,
                                                                                                          ref strInvalidCellsSheetName,
                                                                                                          ref bICMissingData,
                                                                                                          _lstExportsToSave);
        // Copied into fields because the worker and the completed handler read them later.
        _bInvalidDataOccurred = bInvalidDataOccurred;
        _strInvalidCellAddress = strInvalidCellAddress;
        _strInvalidCellsSheetName = strInvalidCellsSheetName;
        _bICMissingData = bICMissingData;


        // If any export uses DDL lookups, we must make sure that the imported values are available
        foreach (var objExport in _lstExportsToSave)
        {
          // Exports with a DDL lookup need every import filter to have a selected value. The
          // counts must match, otherwise the save stops before anything is counted or sent.
          if (objExport.lstColumnMapping.Find(x => objExport.lstIntegrityCheck.Exists(y => y.ParentDatabaseColumnName == x.DatabaseColumnName)) != null)
          {
            if (_objDocSettings.lstSSImportFilters.Count !=
                  _objDocSettings.lstLastSelectedFilterValues.Count)
            {
              AddinUtilities.ShowWarningMsg("Please import data into the sheet before saving to the database!" + Environment.NewLine +
                                                    Environment.NewLine +
                                                    "Note: You only have to import data for each DDL lookup once!");
              OnCancel?.Invoke();
              return;
            }
          }
        }

        string strConfirmSubmitQuestion = "";

        _iModifiedRows = 0;
        _iDeletedRows = 0;
        _iInsertedRows = 0;

        // Prepare the confirm message when _objDocSettings.ConfirmSubmitDataToDB == true
        foreach (var objChanges in _objChangedExcelData)
        {
          // Counts cover only the changed data returned above. They feed the confirm text, the
          // early exit and the trial tracking at the end.
          if (objChanges.lstChangedRows.Find(x => x.M) != null)
          {
            _iModifiedRows = _iModifiedRows + objChanges.lstChangedRows.FindAll(x => x.M).Count;
          }
          if (objChanges.lstChangedRows.Find(x => x.D) != null)
          {
            _iDeletedRows = _iDeletedRows + objChanges.lstChangedRows.FindAll(x => x.D).Count;
          }
          if (objChanges.lstChangedRows.Find(x => x.I) != null)
          {
            _iInsertedRows = _iInsertedRows + objChanges.lstChangedRows.FindAll(x => x.I).Count;
          }
        }

        (_objSSWorkbook.objWB.Application).StatusBar = false;

        strConfirmSubmitQuestion = Properties.Resources.SavingConfirmAskUser1 +
                                       Environment.NewLine +
                                       Environment.NewLine +
                                       ((_iModifiedRows > 0) ? Properties.Resources.ModifiedRows + _iModifiedRows.ToString() + Environment.NewLine : "") +
                                       ((_iDeletedRows > 0) ? Properties.Resources.DeletedRows + _iDeletedRows.ToString() + Environment.NewLine : "") +
                                       ((_iInsertedRows > 0) ? Properties.Resources.InsertedRows + _iInsertedRows.ToString() + Environment.NewLine : "") +
                                       Environment.NewLine +
                                       Properties.Resources.SavingConfirmAskUser2;

        // Invalid cell data does not stop here on purpose. The worker skips the export, and the
        // completed handler selects the offending cell. When SubmitDataWhenSavingDocument is set,
        // a save with zero changes also goes on, without asking.
        if ((_iModifiedRows + _iDeletedRows + _iInsertedRows == 0) &&
            (!_objDocSettings.SubmitDataWhenSavingDocument) &&
            (!_bInvalidDataOccurred)
           )
        {
          // If the user only used the save function to save the spreadsheet, but not necessarily any data, and no data was changed and
          // the worksheet did not have any invalid cell data, we inform the user that there is no data to save
          AddinUtilities.ShowInfoMsg(Properties.Resources.SubmitToDBNoDataChanged);
          OnCancel?.Invoke();
          return;
        }


        if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
        {
          _swMeasureTimeToExportData.Stop();
          _lMsUntilShowConfirm = _swMeasureTimeToExportData.ElapsedMilliseconds;
        }

        // The confirmation is only asked when at least one row changed. A zero-row run never shows
        // it.
        if ((_iModifiedRows + _iDeletedRows + _iInsertedRows > 0))
        {
          // If the user decided that he wants to be asked if he really wants to save
          if (_objDocSettings.ConfirmSubmitDataToDB)
          {
            var bResult = MessageBox.Show(strConfirmSubmitQuestion, Properties.Resources.SavingConfirmAskUserCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (bResult != DialogResult.Yes)
            {
              OnCancel?.Invoke();
              return;
            }

          }
        }


        // Track whenever the user has used the save feature with intention
        UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep100_UserClickedSaveToDatabase, "");

        string strCellParameterError = "";

        // Errors from all processing scripts and the post-save query accumulate in one string,
        // which is checked once after both are parsed.
        _objDocSettings.DataProcessingScripts.ToList().ForEach(dps => _lstCellParameters.AddRange(CellParameter.GetCellParametersInQuery(dps.SQLQueryText,
                                                                                                                                          GarvaNor.Common.PostSaveSQLQueryName + ": " + dps.Name,
                                                                                                                                          ref strCellParameterError)));
        
        // Get the cell parameters in the Post save SQL Query
        _lstCellParameters.AddRange(CellParameter.GetCellParametersInQuery(_objDocSettings.PostSaveSQLSetting.SQLQueryText,
                                                                           GarvaNor.Common.PostSaveSQLQueryName,
                                                                           ref strCellParameterError));
        // CleanUp copes with objBGWorker still being null on the first run, because the worker is
        // created only below.
        if (strCellParameterError.Length > 0)
        {
          // ...if any of the cell parameters cannot be found, cancel the submit to DB operation
          CleanUp();
          OnFail?.Invoke(strCellParameterError);
          return;
        }

        // A new worker is created per prepare. Its handlers are attached here and removed again by
        // the handlers themselves. OverWriteConflictingData attaches them again for a rerun.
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
    /// The worker process.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
    /// <exception cref="Exception"></exception>
    private void SaveToDB_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
        {
          // StartNew replaces the stopwatch on each run. After a conflict rerun, the total time
          // reported at completion counts from the start of that rerun.
          _swMeasureTimeToExportData = Stopwatch.StartNew();
        }

        // Removed right away, so the rerun in OverWriteConflictingData can add it again without it
        // firing twice.
        objBGWorker.DoWork -= SaveToDB_DoWork;

        String strErrorMessage = "";

        bool bContinueSavingAtConflict = false;
        // If it could run the background thread, check if we're resyncing data after conflicts were detected
        if (e.Argument != null)
        {
          // If so, check if the user selected to overwrite the data in the DB and should be blindly continuing to save data without checking for conflicts
          Boolean.TryParse(e.Argument.ToString(), out bContinueSavingAtConflict);
        }

        // Continue with saving data to DB if no invalid data was in the Excel...
        if (!_bInvalidDataOccurred) 
        {
          // ...and if no cells marked as missing data...
          if (!_bICMissingData) 
          {  // ...and if there is any changed data...
            // With no changed data, _objSubmitResponse stays the empty response created in
            // PrepareExportToDatabase.
            if (_objChangedExcelData.Count > 0)
            {
              Dictionary<Guid, List<GarvaNor.DCR>> dicConflictingDBRows = new Dictionary<Guid, List<GarvaNor.DCR>>();
              Dictionary<Guid, List<GarvaNor.DCR>> dicConflictingSpreadsheetRows = new Dictionary<Guid, List<GarvaNor.DCR>>();
              List<string> lstDBColumnNames = new List<string>();
              List<string> lstSpreadsheetColumnNames = new List<string>();

              // Default stamp, which the export can replace through the ref parameter. The
              // completed handler writes this value into the date columns.
              DateTime dtLastSaved = DateTime.Now;

              if (!bContinueSavingAtConflict)
              {
                // ...and we don't know already that we're overwriting any input, check if there were any conflicts caused by someone else writing over the data we would like to modify...
                if (Database.Export.IsConflictsDetected(_objChangedExcelData, ref dicConflictingDBRows, ref dicConflictingSpreadsheetRows,
                                                        ref lstDBColumnNames, ref lstSpreadsheetColumnNames,
                                                        ref strErrorMessage,
                                                        OnSetProgressText,
                                                        AddinUtilities.GetAddInSettings().objCurrentUser, _objDocSettings.DatabaseConnection,
                                                        _objSSWorkbook.SQLPasswordNotSavedInDocument, _objDocSettings))
                {
                  // An error found during the conflict check takes precedence over reporting
                  // conflicts.
                  if (strErrorMessage.Length > 0)
                  {
                    _strErrorMsg = strErrorMessage;
                    return;
                  }

                  // ...in case there were, add the conflicts to the submit response...
                  _objSubmitResponse = new GarvaNor.SubmitDataResponse
                  {
                    dicConflictingDBRows = dicConflictingDBRows,
                    dicConflictingSpreadsheetRows = dicConflictingSpreadsheetRows,
                    lstDBColumnNames = lstDBColumnNames,
                    lstSpreadsheetColumnNames = lstSpreadsheetColumnNames
                  };
                  // Returning with only conflict data in the response makes the completed handler
                  // open the conflict dialog instead of writing back.
                  return;
                }
              }

              if (strErrorMessage.Length > 0)
              {
                _strErrorMsg = strErrorMessage;
                return;
              }

              // ...if there were no conflicts or if the user decided to blindly overwrite data caused by conflicts, export the data
              var lstInsertedKeys = Database.Export.ExportDataToDB(_objChangedExcelData,
                                                                    _objDocSettings,
                                                                    ref strErrorMessage,
                                                                    ref dtLastSaved,
                                                                    AddinUtilities.GetAddInSettings().objCurrentUser,
                                                                    _objSSWorkbook.SQLPasswordNotSavedInDocument,
                                                                    OnSetMaxProgress,
                                                                    OnSetCurrentProgress,
                                                                    OnSetProgressText,
                                                                    UserHasCanceled,
                                                                    _lstCellParameters);
              if (strErrorMessage.Length > 0)
              {
                _strErrorMsg = strErrorMessage;
                return;
              }
              LogHandler.LogInfoLevelDebug("WS_SubmitData OK.", System.Reflection.MethodBase.GetCurrentMethod().Name);

              // Replaces the response, so the completed handler finds the inserted keys and the
              // save time here.
              _objSubmitResponse = new GarvaNor.SubmitDataResponse()
              {
                lstInsertedPrimaryKeys = lstInsertedKeys,
                dtLastSaved = dtLastSaved
              };
            }
          }
        }
      }
      catch (Exception ex)
      {
        HandleError(ex);
        return;
      }

    }

    /// <summary>
    /// The background worker has finished working.
    /// Reflects the Success or Failure status depending on the "e" parameter in the event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
    /// <exception cref="Exception"></exception>
    private void SaveToDB_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      try
      {
        objBGWorker.DoWork -= SaveToDB_DoWork;
        objBGWorker.RunWorkerCompleted -= SaveToDB_RunWorkerCompleted;

        if (e.Cancelled)
        {
          OnSuccess?.Invoke();
          return;
        }

        // Order matters. Missing data is reported first, then invalid data, then worker
        // exceptions, then export errors. Each path cancels the submit.
        if (_bICMissingData)
        {
          AddinUtilities.ShowWarningMsg("When a saving the changed made to sheet data, a First Defined Column was Missing Data " + Environment.NewLine + Environment.NewLine +
                                                    "You need to fix this first before submitting the data to the Database! The cells have been marked with a remark tag.");
          CancelSubmitData();

          OnCancel?.Invoke();
          return;
        }

        if (_bInvalidDataOccurred)
        {
          // Cancelling first restores screen updating and events, so the invalid cell can be
          // activated and shown.
          CancelSubmitData();

          Globals.SSAddIn.Application.Worksheets[_strInvalidCellsSheetName].Activate();
          Globals.SSAddIn.Application.Worksheets[_strInvalidCellsSheetName].Range[_strInvalidCellAddress].Select();

          OnCancel?.Invoke();
          return;
        }

        if (e.Error != null)
        {
          CancelSubmitData();

          OnFail?.Invoke("An unexpected error occurred while saving!" + Environment.NewLine +
                         Environment.NewLine +
                         "Error: " + e.Error.Message);
          return;
        }

        if (_strErrorMsg.Length > 0)
        {
          CancelSubmitData();

          OnFail?.Invoke(_strErrorMsg);
          return;
        }

        // The completed handler runs on the UI thread, so the conflict dialog and all sheet writes
        // happen from here.
        if ((_objSubmitResponse.dicConflictingDBRows.Count > 0) ||
            (_objSubmitResponse.dicConflictingSpreadsheetRows.Count > 0))
        {
          if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
          {
            // Read before the dialog stops the watch, so it holds the time up to the conflict
            // dialog.
            _lMsDoWorkTillConflictDialogShow = _swMeasureTimeToExportData.ElapsedMilliseconds;
          }

          // If conflicts arise...
          foreach (var objExportSetting in _lstExportsToSave)
          {
            // Indexed directly by export ID, so every saved export must have an entry in both
            // dictionaries. A missing ID throws KeyNotFoundException.
            if (_objSubmitResponse.dicConflictingDBRows[objExportSetting.SSExportSettingID].Any())
            {
              if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
              {
                _swMeasureTimeToExportData.Stop();
              }

              // Only the first export with conflicts gets a dialog. Every choice ends this handler
              // through the return below. Any further conflicts come up again in the next rerun.
              var dlgConflictRows = new dlgViewConflictingRows(objExportSetting,
                                                                _objSubmitResponse.dicConflictingDBRows[objExportSetting.SSExportSettingID],
                                                                _objSubmitResponse.dicConflictingSpreadsheetRows[objExportSetting.SSExportSettingID]
                                                               );

              var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();

              var result = dlgConflictRows.ShowDialog(excelWindow);

              excelWindow.ReleaseHandle();

              if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
              {
                _swMeasureTimeToExportData.Start(); // after the conflicts have been solved, we can resume...
              }

              // Conflicting rows the user did not choose to overwrite are dropped from the changed
              // rows. The rest is then saved again with the conflict check switched off.
              if (dlgConflictRows.ConflictDialogResult == dlgViewConflictingRows.ConflictDialogResultStates.OverwriteDatabase)
              {
                // Get the conflicting rows that the user decided not to overwrite
                var lstPKHashConflictingRowsToNotOverwrite = _objSubmitResponse.dicConflictingDBRows[objExportSetting.SSExportSettingID]
                                                                            .FindAll(x => !dlgConflictRows.lstPrimaryKeysToOverwrite.Contains(x.K.PrimaryKeyHash))
                                                                            .Select(x => x.K.PrimaryKeyHash).ToList();
                
                int iModifiedRows = objExportSetting.lstChangedRows.RemoveAll(x => lstPKHashConflictingRowsToNotOverwrite.Contains(x.K.PrimaryKeyHash)); // ...and remove them from the rows to modify
                // ...and re-submit as if no conflicts existed
                OverWriteConflictingData();
              }
              else
              {
                // Any choice other than overwrite ends the save without writing. The changed rows
                // stay flagged.
                OnSuccess?.Invoke();
              }
              return;
            }
          }
        }

        LogHandler.LogInfoLevelDebug("WS_SubmitData OK.", System.Reflection.MethodBase.GetCurrentMethod().Name);

        // Excel state is restored before the sheets are written to.
        Globals.SSAddIn.Application.StatusBar = Properties.Resources.Ready;
        Globals.SSAddIn.Application.ScreenUpdating = true;
        Globals.SSAddIn.Application.EnableEvents = true;

        // ...if we were able to save without errors, let's update all spreadsheet exports according to the changes made!
        foreach (var objSSExportSettingWithPrimaryKeys in _objSubmitResponse.lstInsertedPrimaryKeys)
        {
          // ...go the right sheet with the matching export
          var objSSExportSetting = _lstExportsToSave.Find(x => x.SSExportSettingID == objSSExportSettingWithPrimaryKeys.SSExportSettingID);
          var strSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB, objSSExportSetting.ManagedSheetName);

          Excel.Worksheet objCurrentSheetToWorkWith = _objSSWorkbook.objWB.Worksheets[strSheetName];

          // Keys and stamps must be writable into protected sheets. Protection is lifted here and
          // restored with the same password after the writes.
          var bSheetWasProtected = objCurrentSheetToWorkWith.ProtectContents;

          if (bSheetWasProtected)
          {
            // ...if the sheet was protected, the PK update must go through
            objCurrentSheetToWorkWith.UnProtectWorksheet(_objDocSettings.ProtectionPassword);
          }

          // Requires a column mapping whose database name equals IdentityColumn. Without one, Find
          // returns null and this line throws.
          int iIdentityColumnAbsoluteIndex = objSSExportSetting.lstColumnMapping.Find(x => x.DatabaseColumnName == objSSExportSetting.IdentityColumn).AbsoluteSheetColumnIndex;

          // ...and order them by their original order to be able to compare the next row with the current one...
          var lstRowsToUpdatePrimaryKey = objSSExportSettingWithPrimaryKeys.lstChangedRows.OrderBy(x => x.K.TemporaryRowIndex).ToList();

          int iStartIdx = 0;

          for (int i = 0; i <= lstRowsToUpdatePrimaryKey.Count - 1; i = i + 1)
          {
            // A run closes at the last row or where the next row is not directly below the current
            // one.
            if ((i == lstRowsToUpdatePrimaryKey.Count - 1) || (lstRowsToUpdatePrimaryKey[i + 1].K.TemporaryRowIndex != (lstRowsToUpdatePrimaryKey[i].K.TemporaryRowIndex + 1)))
            {
              // Size n x 1 matches a one-column range of n cells, so Value2 takes it in one call.
              object[,] arrNewPrimaryKeys = new object[i - iStartIdx + 1, 1];

              for (int j = 0; j <= i - iStartIdx; j++)
              {
                // The new key is the PrimaryKeyValue entry whose column index equals the identity
                // column.
                arrNewPrimaryKeys[j, 0] = lstRowsToUpdatePrimaryKey[j + iStartIdx].K.PrimaryKeyValue.Find(x => x.I == iIdentityColumnAbsoluteIndex).V;
              }

              // ...and assign the new primary key values, in one operation to the cells (events off: the add-in's
              // own write of the new keys is no edit for Workbook_SheetChange to police)
              Globals.SSAddIn.Application.EnableEvents = false;
              (objCurrentSheetToWorkWith.Range[objCurrentSheetToWorkWith.Cells[lstRowsToUpdatePrimaryKey[iStartIdx].K.TemporaryRowIndex, iIdentityColumnAbsoluteIndex],
                                      objCurrentSheetToWorkWith.Cells[lstRowsToUpdatePrimaryKey[i].K.TemporaryRowIndex, iIdentityColumnAbsoluteIndex]]).Value2
                                                                                                                                                          = arrNewPrimaryKeys;
              Globals.SSAddIn.Application.EnableEvents = true;

              // The next run starts after the row that closed this one.
              iStartIdx = i + 1;
            }
          }

          if (bSheetWasProtected)
          {
            objCurrentSheetToWorkWith.ProtectWorksheet(_objDocSettings.ProtectionPassword);
          }

        }

        // ...and also go into the spreadsheet by row and change the values that the user added (that way we avoid overwriting user changes done while saving,
        // but also breaking anything) if LastChangedBy or LastChangeDateTime is set to match another mapped column...
        string strWindowsLoginNamePotentiallyWithDomain = AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin;

        foreach (var objChangedExcelData in _lstExportsToSave)
        {
          int iStartIdx = 0;

          // Get the sheet with the match against sheet
          var strSheetName = _objDocSettings.lstSSManagedSheetNames.GetWorksheetName(_objSSWorkbook.objWB, objChangedExcelData.ManagedSheetName);

          Excel.Worksheet objCurrentSheetToWorkWith = _objSSWorkbook.objWB.Worksheets[strSheetName];

          var bSheetWasProtected = objCurrentSheetToWorkWith.ProtectContents;
          if (bSheetWasProtected)
          {
            objCurrentSheetToWorkWith.UnProtectWorksheet(_objDocSettings.ProtectionPassword);
          }

          // Modified and inserted rows both get last-changed stamps. Inserted-by stamps further
          // down go to inserted rows only.
          var lstRowsToUpdate = objChangedExcelData.lstChangedRows.FindAll(x => x.M || x.I);
          lstRowsToUpdate = lstRowsToUpdate.OrderBy(x => x.K.TemporaryRowIndex).ToList();

          var objLastChangedByColMapping = objChangedExcelData.lstColumnMapping.Find(x => x.MappingType == GarvaNor.MappingTypes.ModifiedBy);
          var objLastChangedDateTimeColMapping = objChangedExcelData.lstColumnMapping.Find(x => x.MappingType == GarvaNor.MappingTypes.ModifiedDateTime);

          for (int i = 0; i <= lstRowsToUpdate.Count - 1; i = i + 1)
          {
            if ((i == lstRowsToUpdate.Count - 1) || (lstRowsToUpdate[i + 1].K.TemporaryRowIndex != (lstRowsToUpdate[i].K.TemporaryRowIndex + 1)))
            {
              if (objLastChangedDateTimeColMapping != null)
              {
                // Column index 0 means the mapping has no column in the sheet, because Excel
                // columns start at 1, so nothing is written.
                if (objLastChangedDateTimeColMapping.AbsoluteSheetColumnIndex != 0)
                {
                  // Then, set the the LastChangedDateTime...
                  Excel.Range objRange = objCurrentSheetToWorkWith.Range[objCurrentSheetToWorkWith.Cells[lstRowsToUpdate[iStartIdx].K.TemporaryRowIndex, objLastChangedDateTimeColMapping.AbsoluteSheetColumnIndex],
                                        objCurrentSheetToWorkWith.Cells[lstRowsToUpdate[i].K.TemporaryRowIndex, objLastChangedDateTimeColMapping.AbsoluteSheetColumnIndex]];
                  // A single value assigned to a multi-cell range fills every cell. Dates go in as
                  // OLE Automation doubles through ToOADate.
                  objRange.Value2 = _objSubmitResponse.dtLastSaved.ToOADate();
                  AddinUtilities.FinalReleaseComObject(objRange);
                }
              }

              if (objLastChangedByColMapping != null)
              {
                if (objLastChangedByColMapping.AbsoluteSheetColumnIndex != 0)
                {
                  // ...and the LastChagedBy columns in the spreadsheet
                  Excel.Range objRange = objCurrentSheetToWorkWith.Range[objCurrentSheetToWorkWith.Cells[lstRowsToUpdate[iStartIdx].K.TemporaryRowIndex, objLastChangedByColMapping.AbsoluteSheetColumnIndex],
                                        objCurrentSheetToWorkWith.Cells[lstRowsToUpdate[i].K.TemporaryRowIndex, objLastChangedByColMapping.AbsoluteSheetColumnIndex]];
                  objRange.Value2 = strWindowsLoginNamePotentiallyWithDomain;
                  AddinUtilities.FinalReleaseComObject(objRange);
                }
              }

              iStartIdx = i + 1;
            }
          }


          // The same run grouping is used for rows that were inserted.
          var lstNewRows = objChangedExcelData.lstChangedRows.FindAll(x => x.I);
          lstNewRows = lstNewRows.OrderBy(x => x.K.TemporaryRowIndex).ToList();

          iStartIdx = 0;

          var objInsertedDateTimeColMapping = objChangedExcelData.lstColumnMapping.Find(x => x.MappingType == GarvaNor.MappingTypes.CreatedDateTime);
          var objInsertedByColMapping = objChangedExcelData.lstColumnMapping.Find(x => x.MappingType == GarvaNor.MappingTypes.CreatedBy);

          for (int i = 0; i <= lstNewRows.Count - 1; i = i + 1)
          {
            if ((i == lstNewRows.Count - 1) || (lstNewRows[i + 1].K.TemporaryRowIndex != lstNewRows[i].K.TemporaryRowIndex + 1))
            {
              if (objInsertedDateTimeColMapping != null)
              {
                if (objInsertedDateTimeColMapping.AbsoluteSheetColumnIndex != 0)
                {
                  Excel.Range objRange = objCurrentSheetToWorkWith.Range[objCurrentSheetToWorkWith.Cells[lstNewRows[iStartIdx].K.TemporaryRowIndex, objInsertedDateTimeColMapping.AbsoluteSheetColumnIndex],
                                        objCurrentSheetToWorkWith.Cells[lstNewRows[i].K.TemporaryRowIndex, objInsertedDateTimeColMapping.AbsoluteSheetColumnIndex]];
                  objRange.Value2 = _objSubmitResponse.dtLastSaved.ToOADate();
                  AddinUtilities.FinalReleaseComObject(objRange);
                }
              }

              if (objInsertedByColMapping != null)
              {
                if (objInsertedByColMapping.AbsoluteSheetColumnIndex != 0)
                {
                  Excel.Range objRange = objCurrentSheetToWorkWith.Range[objCurrentSheetToWorkWith.Cells[lstNewRows[iStartIdx].K.TemporaryRowIndex, objInsertedByColMapping.AbsoluteSheetColumnIndex],
                                        objCurrentSheetToWorkWith.Cells[lstNewRows[i].K.TemporaryRowIndex, objInsertedByColMapping.AbsoluteSheetColumnIndex]];
                  objRange.Value2 = strWindowsLoginNamePotentiallyWithDomain;
                  AddinUtilities.FinalReleaseComObject(objRange);
                }
              }

              iStartIdx = i + 1;
            }
          }

          if (bSheetWasProtected)
          {
            objCurrentSheetToWorkWith.ProtectWorksheet(_objDocSettings.ProtectionPassword);
          }
        }

        // ...and store the PKs in the changed rows in the document settings
        foreach (var objChangedExcelData in _lstExportsToSave)
        {
          // Inserted rows only get keys when the export has an identity column. Those keys come
          // from the database response, so that response must contain this export.
          if (objChangedExcelData.lstChangedRows.Find(x => x.I) != null)
          {
            if (objChangedExcelData.HasIdentityColumn())
            {
              // Find the identity PKs in the response from the DB
              foreach (var objInsertedPrimaryKey
                in _objSubmitResponse.lstInsertedPrimaryKeys.Find(x => x.SSExportSettingID == objChangedExcelData.SSExportSettingID).lstChangedRows)
              {
                objChangedExcelData.lstPrimaryKeysBeforeChange.Add(objInsertedPrimaryKey.K);
              }
            }
            else
            {// ...all other columns than the identity kind of columns, we can just go through 1 + 1, because from another row,
             // we will NOT get (back) a PK from each row inserted (which is why the identity column must exist for a row with no PK to be inserted)
              objChangedExcelData.lstPrimaryKeysBeforeChange.AddRange(objChangedExcelData.lstChangedRows.FindAll(x => x.I).Select(x => x.K).ToList());
            }
          }

          // All of the deleted rows should also be removed from the lstKeysBeforeChange list
          foreach (var objDeletedRow in objChangedExcelData.lstChangedRows.FindAll(x => x.D))
          {
            // A deleted row without a matching stored key leaves the list unchanged.
            var objPrimaryKey = objChangedExcelData.lstPrimaryKeysBeforeChange.Find(x => x.PrimaryKeyHash == objDeletedRow.K.PrimaryKeyHash);
            var removed = objChangedExcelData.lstPrimaryKeysBeforeChange.Remove(objPrimaryKey);
          }

          // Increase the rows deleted counter and remove all rows to change from the ChangedRows list
          objChangedExcelData.iNumberOfDeletedRows += objChangedExcelData.lstChangedRows.FindAll(x => x.D).Count;
          // Cleared for every saved export, which marks it as having no unsaved changes.
          objChangedExcelData.lstChangedRows.Clear();
          objChangedExcelData.ExportHasUnsavedDBChanges = false;
        }

        // Handlers are detached here, so this worker cannot run again for this save.
        CleanUp();

        // ...and raise an event in Excel, that the save was completed, if the user has registered the person handling such an event...
        if (_objSSWorkbook.VBAAPI_SaveCompletedEnabled)
        {
          try
          {
            // OnTime with the current time queues the workbook macro to run as soon as Excel is
            // free. It throws when no macro with that name exists.
            Globals.SSAddIn.Application.OnTime(DateTime.Now, "BrivaRel_OnSaveCompleted");
          }
          catch (Exception)
          {
            AddinUtilities.ShowWarningMsg("The Save completed event could not be raised. Either rename the function handling the event in your VBA solution to 'BrivaRel_OnSaveCompleted' or turn off this feature under 'Document Settings' > 'General'" + Environment.NewLine + Environment.NewLine +
                                                  "Click OK to continue.");
          }
        }

        if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
        {
          _swMeasureTimeToExportData.Stop();

          UsageTracking.TrackAction(UsageTracking.TrackedActionsEnum.DataStoredIntoTargetDBSuccessfully.GetDescription(),
                                                                                  "ModifiedRows: " + _iModifiedRows.ToString() +
                                                                                  ", DeletedRows: " + _iDeletedRows.ToString() +
                                                                                  ", InsertedRows: " + _iInsertedRows.ToString() +
                                                                                  ", lMsUntilShowConfirm: " + _lMsUntilShowConfirm.ToString() +
                                                                                  ", lMsDoWorkTillConflictDialogShow: " + _lMsDoWorkTillConflictDialogShow.ToString() +
                                                                                  ", lMsTotalTimeForSaveActionComplete: " + _swMeasureTimeToExportData.ElapsedMilliseconds.ToString() +
                                                                                  ", CurrentDocUserMode: " + _objSSWorkbook.objDocumentUserMode.ToString()
                                                                                );
        }

        // Track whenever the user has submitted data in a trial successfully
        UsageTrackingUtilities.TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps.ActivationFunnelStep110_ChangesSavedToSQLServer, "");

        // Show the save intro if it has not already been shown
        bool shareIntroAlreadyDisplayed = false;
        // Both intros are shown only once, and only in the Free mode. The flags are saved to file
        // right away, so they stay set across sessions.
        if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown)
        {
          if (Globals.SSAddIn.objAddInSettings.objApplicationMode == GarvaNor.SSApplicationMode.BrivaRelFree)
          {
            if (Globals.SSAddIn.objdlgIntroProgressExpanded != null)
            {
              if (!Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed)
              {
                // The intro window can belong to another thread. BeginInvoke queues the call on
                // that window's thread without waiting.
                if (Globals.SSAddIn.objdlgIntroProgressExpanded.InvokeRequired)
                {
                  var t = Globals.SSAddIn.objdlgIntroProgressExpanded.BeginInvoke((Action)(() => { Globals.SSAddIn.objdlgIntroProgressExpanded.ChangesSaved(); }));
                }
                else
                {
                  Globals.SSAddIn.objdlgIntroProgressExpanded.ChangesSaved();
                }
              }
            }

            if (Globals.SSAddIn.objdlgIntroProgressExpanded != null)
            {
              if (!Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed)
              {
                if (Globals.SSAddIn.objdlgIntroProgressExpanded.InvokeRequired)
                {
                  var t = Globals.SSAddIn.objdlgIntroProgressExpanded.BeginInvoke((Action)(() => { Globals.SSAddIn.objdlgIntroProgressExpanded.SetupFinished(); }));
                }
                else
                {
                  Globals.SSAddIn.objdlgIntroProgressExpanded.SetupFinished();
                }
              }
            }

            var dlgIntroSaveToDB = new dlgIntro06Congratulations();
            var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
            var result = dlgIntroSaveToDB.ShowDialog(excelWindow);
            excelWindow.ReleaseHandle();

            Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown = true;
            Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

            shareIntroAlreadyDisplayed = true;
          }
        }

        // Show the share intro if it has not already been shown
        if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroShareShown)
        {
          if (Globals.SSAddIn.objAddInSettings.objApplicationMode == GarvaNor.SSApplicationMode.BrivaRelFree)
          {
            // When the congratulations intro was shown in this save, the share intro is held back.
            // IntroShareShown stays false, so it appears at a later save.
            if (!shareIntroAlreadyDisplayed)
            {
              var dlgIntroSaveToDB = new dlgIntro13InviteEndUsers();
              var excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
              var result = dlgIntroSaveToDB.ShowDialog(excelWindow);
              excelWindow.ReleaseHandle();

              Globals.SSAddIn.objPersistedApplicationSettings.IntroShareShown = true;
              Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
            }
          }
        }

        // Only count trial saves
        if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
        {
          // The trial save count is increased only after a successful save.
          Globals.SSAddIn.objPersistedApplicationSettings.NumberOfTimesUserHasSavedToDBInTrial += 1;
          Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
        }

        OnSuccess?.Invoke();
      }
      catch (Exception ex)
      {
        HandleError(ex);
        return;
      }
    }

    /// <summary>
    /// Overwrites data in the database that caused a conflict.
    /// </summary>
    private void OverWriteConflictingData()
    {
      try
      {
        objBGWorker.DoWork += SaveToDB_DoWork;
        objBGWorker.RunWorkerCompleted += SaveToDB_RunWorkerCompleted;

        // The argument true makes the rerun skip conflict detection and overwrite.
        objBGWorker.RunWorkerAsync(true);
      }
      catch (Exception ex)
      {
        HandleError(ex);
      }
    }


    /// <summary>
    /// Handles the error.
    /// </summary>
    /// <param name="ex">The ex.</param>
    private void HandleError(Exception ex)
    {
      // Cancels first, so Excel state is restored even when reporting the error fails.
      CancelSubmitData();

      // Save any possible error to he log
      AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

      string strErrorText = "";
      // Timeouts get their own message. Every other exception gets the general save error.
      if (ex is System.TimeoutException)
      {
        strErrorText = Properties.Resources.BrivaRelTimoutReached;
      }
      else
      {
        strErrorText = Properties.Resources.UnknownSaveError;
      }

      OnFail?.Invoke(strErrorText);
    }

    /// <summary>
    /// Cancels the submit data.
    /// </summary>
    public void CancelSubmitData()
    {
      CleanUp();

      // ...and take away any changed flags...
      _UserCanceled = true;

      // Covers every export in the document, not only the ones being saved. Inserted and deleted
      // flags are dropped, but modified rows stay flagged.
      foreach (var objExportSetting in _objSSWorkbook.objPersistedDocSettings.lstSSExportSettings)
      {
        objExportSetting.lstChangedRows.RemoveAll(x => x.I || x.D);
      }

    }


    /// <summary>
    /// Determines whether [user has canceled].
    /// </summary>
    /// <returns></returns>
    public bool UserHasCanceled()
    {
      return _UserCanceled;
    }

    /// <summary>
    /// Removes event handlers and resets Excel states
    /// </summary>
    private void CleanUp()
    {
      // The worker can still be null when CleanUp runs before the first background run is created.
      if (objBGWorker != null)
        objBGWorker.DoWork -= SaveToDB_DoWork;

      if (objBGWorker != null)
        objBGWorker.RunWorkerCompleted -= SaveToDB_RunWorkerCompleted;

      // Turn off wait icon
      Globals.SSAddIn.Application.EnableEvents = true;
      Globals.SSAddIn.Application.ScreenUpdating = true;
      // False returns the status bar to Excel.
      Globals.SSAddIn.Application.StatusBar = false;
      Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;
    }
    #endregion

  }
}
