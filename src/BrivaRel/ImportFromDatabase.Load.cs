/*
 * Loads database import data into a workbook in two phases. Load runs on the calling thread: it
 * stores its arguments in the instance's properties, sets Excel's status bar and wait cursor,
 * records the active sheet's managed name, and collects cell parameters from every import
 * setting's SQL query. It then starts a background worker whose Load_DoWork passes that stored
 * state to Import.GetImportData and puts the result in e.Result. A parameter parse error stops the
 * load before the worker starts, calls CleanUp and raises OnFail. The constructor separately
 * captures Excel's calculation mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrivaRel.Database;
using Microsoft.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Excel = Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor;
using System.Windows.Forms;
using Collections = System.Collections;

namespace BrivaRel
{
    public partial class ImportFromDatabase
    {
        /// <summary>
        /// Load raises this with the parse error text from GetCellParametersInQuery.
        /// </summary>
        public delegate void Fail(string Msg);

        public delegate void Success();

        /// <summary>
        /// Runs Load_DoWork off the calling thread; Load attaches the handlers just before starting
        /// it.
        /// </summary>
        private SSBackgroundWorker _objBGWorker = new SSBackgroundWorker();
        private SSPersistedDocSettings _objDocSettings { get; set; }
        private bool _ImportDataLoadedEventEnabled { get; set; } = false;

        private GarvaNor.ExcelCalculationMethod _ExcelCalculationMethod { get; set; }

        private string _currentDesignerImportName { get; set; }

        public ImportFromDatabase()
        {
            // Excel's calculation mode is read once, when the object is built. Any value other
            // than automatic or manual falls to SemiAutomatic.
            Excel.XlCalculation objXlCalc = Globals.SSAddIn.Application.Calculation;
            switch (objXlCalc)
            {
                case XlCalculation.xlCalculationAutomatic:
                    _ExcelCalculationMethod = GarvaNor.ExcelCalculationMethod.Automatic;

                    break;
                case XlCalculation.xlCalculationManual:
                    _ExcelCalculationMethod = GarvaNor.ExcelCalculationMethod.Manual;
                    break;
                default:
                    _ExcelCalculationMethod = GarvaNor.ExcelCalculationMethod.SemiAutomatic;
                    break;
            }
        }

        private List<string> _ValidationImportsWithNonDistinctValues = new List<string>();
        /// <summary>
        /// Filled in Load from all import settings, then handed to GetImportData by the worker.
        /// </summary>
        private List<CellParameter> _lstCellParameters = new List<CellParameter>();

        #region "Private: Properties"

        private Excel.Workbook _objWB { get; set; }
        private BrivaRel.GarvaNor.SSWorkbook _objSSWorkbook { get; set; }
        private string _ActiveWorksheetsManagedName { get; set; }
        private bool _bSaveAndRefreshDataForAllSheets { get; set; }
        private string _strErrorMsg { get; set; }
        private Stopwatch _swMeasureImportTime { get; set; }

        private bool _switchEventsAndScreenupdating { get; set; }

        private string _refreshOnlyThisFilter { get; set; }

        #endregion

        #region Events

        public event Fail OnFail;

        public event Success OnSuccess;

        #endregion

        public void Load(SSPersistedDocSettings objDocSettings, SSWorkbook objSSWorkbook, bool ImportDataLoadedEventEnabled,
            bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating)
        {
            // Forwards with an empty designer import name and a null filter.
            Load(objDocSettings, objSSWorkbook, ImportDataLoadedEventEnabled, "", bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, null);
        }

        public void Load(SSPersistedDocSettings objDocSettings, SSWorkbook objSSWorkbook, bool ImportDataLoadedEventEnabled, string CurrentDesignerImportName,
            bool bSaveAndRefreshDataForAllSheets, bool switchEventsAndScreenupdating, string refreshOnlyThisFilter)
        {
            try
            {
                _objDocSettings = objDocSettings;
                _objSSWorkbook = objSSWorkbook;
                _objWB = objSSWorkbook.objWB;
                _ImportDataLoadedEventEnabled = ImportDataLoadedEventEnabled;
                _currentDesignerImportName = CurrentDesignerImportName;
                _bSaveAndRefreshDataForAllSheets = bSaveAndRefreshDataForAllSheets;
                _refreshOnlyThisFilter = refreshOnlyThisFilter;
                _switchEventsAndScreenupdating = switchEventsAndScreenupdating;
                // The timer starts before parameter collection, so the measured time includes the
                // synchronous setup as well as the background query.
                _swMeasureImportTime = Stopwatch.StartNew();

                LogHandler.LogInfoLevelDebug("Before assigning BG Load", "ImportFromDatabase Load Start");

                Globals.SSAddIn.Application.StatusBar = "BrivaRel - Load Database Data...";
                Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
                LogHandler.LogInfoLevelDebug("Cursor=Wait", "ImportFromDatabase Load Start");

                // The active sheet is read here on the calling thread and kept in a property, so
                // the worker can pass its managed name without touching Excel itself.
                string activeSheetManagedName = _objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Worksheet)_objSSWorkbook.objWB.ActiveSheet);
                _ActiveWorksheetsManagedName = activeSheetManagedName;

                // Reads the import settings from the workbook's own persisted settings, not from
                // the objDocSettings argument.
                foreach (SSImportSetting objImportSetting in _objSSWorkbook.objPersistedDocSettings.lstSSImportSettings)
                {
                    string tmpErrorMsg = "";
                    _lstCellParameters.AddRange(CellParameter.GetCellParametersInQuery(objImportSetting.SQLQueryText, objImportSetting.ImportName, ref tmpErrorMsg));

                    // The first import whose query fails to parse aborts the whole load.
                    // Parameters already added from earlier imports stay in _lstCellParameters,
                    // and the worker is never started.
                    if (tmpErrorMsg.Length > 0)
                    {
                        CleanUp();

                        if (OnFail != null) OnFail(tmpErrorMsg);
                        return;
                    }
                }

                // Both handlers are attached before RunWorkerAsync, so the completion handler is
                // in place before the work can finish.
                _objBGWorker.DoWork += Load_DoWork;
                _objBGWorker.RunWorkerCompleted += Load_RunWorkerCompleted;
                _objBGWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        private void Load_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string strErrorMsg = "";
                LogHandler.LogInfoLevelDebug("BEFORE BrivaRel.Database.Import.GetImportData", "ImportFromDatabase.Load_DoWork");

                // GetImportData reports problems through the ref string rather than by throwing.
                // The result object goes to e.Result, and the message is copied to _strErrorMsg
                // because the local variable ends with this method.
                e.Result = BrivaRel.Database.Import.GetImportData(_objDocSettings, ref strErrorMsg, _objSSWorkbook.objDocumentUserMode,
                    _objDocSettings.DatabaseConnection, _objSSWorkbook.SQLPasswordNotSavedInDocument, _lstCellParameters, 
                    _bSaveAndRefreshDataForAllSheets, _ActiveWorksheetsManagedName, _refreshOnlyThisFilter);
                LogHandler.LogInfoLevelDebug("AFTER BrivaRel.Database.Import.GetImportData", "ImportFromDatabase.Load_DoWork");

                _strErrorMsg = strErrorMsg;
            }
            catch (Exception ex)
            {
                // This runs on the worker thread, so CleanUp and HandleError are called from
                // there.
                CleanUp();
                HandleError(ex);
            }
        }

    }
}
