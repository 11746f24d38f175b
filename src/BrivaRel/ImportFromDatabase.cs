/*
 * Runs a database import for an Excel workbook on background workers, with an optional pass of
 * pre-data-pull scripts first. Load stores its arguments in private properties that the worker
 * handlers read. It then gathers the cell parameters from every import query, wires the import
 * handlers, and starts either the script worker or the import worker. When the scripts finish,
 * their completion handler runs on the dispatcher captured in Load, raises OnFail or OnSuccess,
 * and on success starts the import worker. Error text passes from the worker threads to the
 * completion handlers through _strErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Excel;

using Microsoft.Office.Tools.Excel;
using Excel = Microsoft.Office.Interop.Excel;

using System.Reflection;
using BrivaRel.GarvaNor;
using System.ComponentModel;
using Microsoft.Data.SqlClient;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace BrivaRel
{
	public partial class ImportFromDatabase
	{
		/// <summary>
		/// Creates both workers and the empty lists, then records Excel's current calculation mode;
		/// any mode other than manual or semiautomatic is stored as Automatic.
		/// </summary>
		public ImportFromDatabase()
		{
			#region Constructor: BGWorkers + Excel Calculation store
			_objBGWorker = new SSBackgroundWorker();
			_preLoadingScriptsBgWorker = new SSBackgroundWorker();
			_ValidationImportsWithNonDistinctValues = new List<string>();

			_lstCellParameters = new List<CellParameter>();


			// Must start as an empty string, because the script completion handler reads its
			// Length without a null check.
			_strErrorMsg = "";

			// Store Excel calculation mode
			if (Globals.SSAddIn.Application.Calculation == XlCalculation.xlCalculationManual)
				_ExcelCalculationMethod = ExcelCalculationMethod.Manual;
			else if (Globals.SSAddIn.Application.Calculation == XlCalculation.xlCalculationSemiautomatic)
				_ExcelCalculationMethod = ExcelCalculationMethod.SemiAutomatic;
			else
				_ExcelCalculationMethod = ExcelCalculationMethod.Automatic;
			#endregion
		}
		#region "Properties"
		private SSBackgroundWorker _objBGWorker { get; set; }
		private SSBackgroundWorker _preLoadingScriptsBgWorker { get; set; }
		private SSPersistedDocSettings _objDocSettings { get; set; }
		private bool _ImportDataLoadedEventEnabled { get; set; }
		private ExcelCalculationMethod _ExcelCalculationMethod { get; set; }
		private string _currentDesignerImportName { get; set; }
		private List<string> _ValidationImportsWithNonDistinctValues { get; set; }

		private List<CellParameter> _lstCellParameters { get; set; }
		private List<string> _sheetsPreLoadingScriptToExecute { get; set; }
		private Microsoft.Office.Interop.Excel.Workbook _objWB { get; set; }
		private SSWorkbook _objSSWorkbook { get; set; }
		private string _ActiveWorksheetsManagedName { get; set; }
		private Boolean _bSaveAndRefreshDataForAllSheets { get; set; }
		private string _strErrorMsg { get; set; }

		private Stopwatch _swMeasureImportTime { get; set; }
		private Boolean _switchEventsAndScreenupdating { get; set; }
		/// <summary>
		/// Passed to GetImportData unchanged; the short Load overload passes null here.
		/// </summary>
		private string _refreshOnlyThisFilter { get; set; }
		private Dispatcher _uiDispatcher { get; set; }

		#endregion

		public event Fail OnFail;
		public event Success OnSuccess;

		public void Load(SSPersistedDocSettings objDocSettings, SSWorkbook objSSWorkbook, Boolean ImportDataLoadedEventEnabled, Boolean bSaveAndRefreshDataForAllSheets, Boolean switchEventsAndScreenupdating)
		{
			// Uses an empty designer import name, a null filter and a null script list; with a
			// null list, pre-data-pull scripts run whenever the document has any.
			Load(objDocSettings, objSSWorkbook, ImportDataLoadedEventEnabled, "", bSaveAndRefreshDataForAllSheets, switchEventsAndScreenupdating, null, null);
		}
		public void Load(SSPersistedDocSettings objDocSettings, SSWorkbook objSSWorkbook, Boolean ImportDataLoadedEventEnabled, string CurrentDesignerImportName, Boolean bSaveAndRefreshDataForAllSheets, Boolean switchEventsAndScreenupdating, string refreshOnlyThisFilter, List<string> sheetsPreLoadingScriptToExecute)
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
				// Captured on the calling thread so the script completion handler can marshal its
				// work back to this thread.
				_uiDispatcher = Dispatcher.CurrentDispatcher;

				_swMeasureImportTime = Stopwatch.StartNew();

				LogHandler.LogInfoLevelDebug("Start", "ImportFromDatabase.Load");

				Globals.SSAddIn.Application.StatusBar = "Importing SQL Data...";
				Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
				LogHandler.LogInfoLevelDebug("Released", "ImportFromDatabase.Load");

				#region Start Import-Data (Background-Worker) or Pre-Loading-Script Backgroundworker
				SSManagedSheetNames objActiveSheetsManagedName = _objDocSettings.lstSSManagedSheetNames;
				// The static name of the active sheet goes to GetImportData along with the flag
				// for refreshing all sheets.
				_ActiveWorksheetsManagedName = objActiveSheetsManagedName.GetStaticSheetName((Excel.Worksheet)_objSSWorkbook.objWB.ActiveSheet);

				#region Cell parameters in queries
				// Parameters from each query are appended in turn. The first query that returns
				// error text stops Load with CleanUp and OnFail, before any worker starts. For
				// example, if the third query fails, the parameters of the first two have already
				// been added.
				foreach (var query in (from l in _objSSWorkbook.objPersistedDocSettings.lstSSImportSettings select l))
				{
					string strReturn = "";
					_lstCellParameters.AddRange(CellParameter.GetCellParametersInQuery(query.SQLQueryText, query.ImportName, ref strReturn));
					if (strReturn.Length > 0)
					{
						CleanUp();
						OnFail?.Invoke(strReturn);
						return;
					}
				}
				#endregion

				// Wired before the branch below, because on the script path the import worker is
				// started later by ExecutePreLoadingScripts_RunWorkerCompleted.
				_objBGWorker.DoWork +=
					new DoWorkEventHandler(Load_DoWork);
				_objBGWorker.RunWorkerCompleted +=
					new RunWorkerCompletedEventHandler(Load_RunWorkerCompleted);

				var sheetsPreLoadingScript = (from a in objSSWorkbook.objPersistedDocSettings.DataProcessingScripts where a.ScriptType == DataProcessingScriptType.PreDataPull select a).ToList();

				// A null list runs the scripts, and so does a list with entries. An empty list
				// skips them. If the document has no PreDataPull scripts, the import starts
				// directly whatever list was passed.
				if ((sheetsPreLoadingScriptToExecute == null || sheetsPreLoadingScriptToExecute.Any()) && sheetsPreLoadingScript.Any())
				{
					_sheetsPreLoadingScriptToExecute = sheetsPreLoadingScriptToExecute;
					_preLoadingScriptsBgWorker.DoWork += ExecutePreLoadingScripts_DoWork;
					_preLoadingScriptsBgWorker.RunWorkerCompleted += ExecutePreLoadingScripts_RunWorkerCompleted;
					_preLoadingScriptsBgWorker.RunWorkerAsync();
				}
				else
				{
					_objBGWorker.RunWorkerAsync();
				}

				#endregion
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

		private void ExecutePreLoadingScripts_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				LogHandler.LogInfoLevelDebug("Start", "ExecutePreLoadingScripts_DoWork");

				e.Result = Database.Import.ExecutePreLoadingScripts(_objDocSettings, _objSSWorkbook.objDocumentUserMode,
					_objDocSettings.DatabaseConnection,
					_objSSWorkbook.SQLPasswordNotSavedInDocument, _sheetsPreLoadingScriptToExecute);

				// An empty result string means success; any other text becomes the error message
				// for the completion handler.
				if (e.Result.ToString().Length == 0)
				{
					LogHandler.LogInfoLevelDebug("End without an error", "ExecutePreLoadingScripts_DoWork");
				}
				else
				{
					LogHandler.LogInfoLevelDebug("End with an error", "ExecutePreLoadingScripts_DoWork");
					_strErrorMsg = e.Result.ToString();
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				// The exception is caught here, so e.Error stays null and the completion handler
				// reports this message instead.
				_strErrorMsg = ex.Message;
			}
		}

		private void ExecutePreLoadingScripts_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// Detached so that a later Load on the same instance does not attach a second copy
				// of each handler to this worker.
				_preLoadingScriptsBgWorker.DoWork -= ExecutePreLoadingScripts_DoWork;
				_preLoadingScriptsBgWorker.RunWorkerCompleted -= ExecutePreLoadingScripts_RunWorkerCompleted;

				// Both branches run the same steps; off the dispatcher thread they are run
				// synchronously through Invoke.
				if (_uiDispatcher.CheckAccess())
				{
					// A worker error is reported with an empty message, while text from the script
					// call is passed on as is.
					if (e.Error != null)
					{
						CleanUp();
						OnFail?.Invoke("");
						return;
					}

					if (_strErrorMsg.Length > 0)
					{
						CleanUp();
						OnFail?.Invoke(_strErrorMsg);
						return;
					}

					// OnSuccess signals that the scripts succeeded, and only then does the import
					// worker start.
					OnSuccess?.Invoke();
					_objBGWorker.RunWorkerAsync();
				}
				else
				{
					var uiThreadTask = _uiDispatcher.Invoke(new MethodInvoker(
						() =>
						{
							if (e.Error != null)
							{
								CleanUp();
								OnFail?.Invoke("");
								return;
							}

							if (_strErrorMsg.Length > 0)
							{
								CleanUp();
								OnFail?.Invoke(_strErrorMsg);
								return;
							}

							OnSuccess?.Invoke();
							_objBGWorker.RunWorkerAsync();
						}));
				}
			}
			catch (Exception ex)
			{
				if (_uiDispatcher.CheckAccess())
					HandleError(ex);
				else
				{
					var uiThreadTask = _uiDispatcher.Invoke(new MethodInvoker(
						() =>
						{
							HandleError(ex);
						}));
				}
			}
			finally
			{
				// Cleared after every outcome, so the next script run starts with no leftover
				// error text.
				_strErrorMsg = "";
			}
		}

		/// <summary>
		/// Runs on the worker thread; the import data goes to e.Result and any error text from
		/// GetImportData goes to _strErrorMsg.
		/// </summary>
		private void Load_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				var strReturn = "";
				LogHandler.LogInfoLevelDebug("Start", "LoadImportData_DoWork");

				e.Result = Database.Import.GetImportData(_objDocSettings, ref strReturn, _objSSWorkbook.objDocumentUserMode,
					_objDocSettings.DatabaseConnection,
					_objSSWorkbook.SQLPasswordNotSavedInDocument, _lstCellParameters, _bSaveAndRefreshDataForAllSheets,
					_ActiveWorksheetsManagedName, _refreshOnlyThisFilter);
				LogHandler.LogInfoLevelDebug("End", "LoadImportData_DoWork");
				_strErrorMsg = strReturn;
			}
			catch (Exception ex)
			{
				// An exception here is cleaned up and handled on the worker thread itself, not
				// through the dispatcher.
				CleanUp();
				HandleError(ex);
			}
		}
	}
}
