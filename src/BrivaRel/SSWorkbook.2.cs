/*
 * Handles the lifecycle of one workbook's add-in state: leaving designer mode, removing its task
 * panes, writing its persisted settings into the workbook, and running database refresh and submit
 * work through a modal progress dialog. Leaving designer mode hides the designer pane. When the
 * workbook has no import or export left, it also tears down both panes, the hidden import sheet,
 * the workbook's registration and its custom XML parts. Refresh and submit follow one pattern:
 * check a settings list, check the license, show a dlgProgress over the Excel window, then release
 * that window handle. Most methods catch every exception, log it with the method name and show a
 * warning instead of rethrowing, so callers get null or false back.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
	using BrivaRel.SQLDatabase;
	using BrivaRel.GarvaNor;
	using BrivaRel.Utilities;
	using Excel = Microsoft.Office.Interop.Excel;

	#region SSWorkbook
	/// <summary>
	/// Each Excel Workbook uses its own SSWorkbook.
	/// </summary>
	public partial class SSWorkbook : IDisposable
	{
		/// <summary>
		/// Switches the document to user mode, updates the ribbon's design-mode state and hides the
		/// designer pane. SetDesignerPanelVisability sets and clears
		/// _isDesignerTaskPaneUpdatedFromCode itself, so the flag is false once it returns.
		/// </summary>
		public void DisableDesignerMode()
		{
			try
			{
				objDocumentUserMode = SSDocumentMode.UserDocument;
				Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonTurnDesignModeOnOrOff();
				this._isDesignerTaskPaneUpdatedFromCode = true;
				SetDesignerPanelVisability(false);
				this._isDesignerTaskPaneUpdatedFromCode = false;

				// Teardown runs only when DoesSSWorkbookHasImportOrExport returns false. Otherwise
				// only the mode and the designer pane's visibility change, and both panes and all
				// settings stay in place.
				if (!SSWorkbookUtilities.DoesSSWorkbookHasImportOrExport(this))
				{
					// Passing false means a missing filter pane yields null without a warning, and
					// the ?. then skips the call.
					GetImportFilterControl(false)?.SetSaveRefreshEnabledState(false);
					this.RemoveImportFilterTaskPane();
					Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(false);
					Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(false);

					this._isDesignerTaskPaneUpdatedFromCode = true;
					RemoveDesignerTaskPane();
					this._isDesignerTaskPaneUpdatedFromCode = false;

					SSWorkbookUtilities.DeleteHiddenImportSheet(this);
					SSWorkbookUtilities.RemoveSSWorkbook(this);
					// The counts in this message are read after RemoveSSWorkbook has run, so they
					// show the collections after removal.
					LogHandler.LogInfoLevelDebug($"DisableDesignerMode and RemoveSSWorkbook for: {objWB.FullName}." +
					$" SSWorkbook collection count is: {Globals.SSAddIn.lstSSWorkbooks.Count}, and CustomTaskPanes collection count is:{Globals.SSAddIn.CustomTaskPanes.Count}.", System.Reflection.MethodBase.GetCurrentMethod().Name);
					DocumentSettingsUtilities.ClearAllSSCustomXMLPartsFromDocument(objWB);
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_SSERROR);
			}
		}

		/// <summary>
		/// Detaches events first, then disposes the background workers. The null-conditional calls
		/// let a workbook that never created a worker be cleaned up without error.
		/// </summary>
		public void CleanupSSWorkbookResources()
		{
			try
			{
				ReleaseEvents();

				if (objSaveBackgroundWorker != null)
				{
					objSaveBackgroundWorker.Dispose();
				}

				objBackgroundWorker?.Dispose();
				objSaveBackgroundWorker?.Dispose();
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_SSERROR);
			}
		}

		protected virtual void OnImportFilterPanelVisibilitySet()
		{
			// Passes this workbook in the event args. The ?. makes the raise a no-op when there
			// are no subscribers.
			ImportFilterPanelVisibilitySet?.Invoke(this, new UserExecutableScriptsEventArgs { SSWorkbook = this });
		}


		/// <summary>
		/// Handle the filter selection change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void SSWorkbook_OnFilterSelectionChanged(object sender, OnFilterSelectionChangedEventArgs e)
		{
			try
			{
				bool tasksFailed = false;

				// Work runs only with at least one import setting and a passing license check.
				// Otherwise tasksFailed stays false and the newly selected values are stored as
				// accepted.
				if ((objPersistedDocSettings.lstSSImportSettings.Count > 0) &&
					(Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit()))
				{
					List<string> sheetsPreLoadingScriptToExecute = null;

					// Picks the sheets whose pre-loading scripts run. With a filter name, every
					// visible managed sheet. Without one, only the active sheet. When refreshing
					// all sheets, the list stays null and the dialog receives null.
					if ((!e.bRefreshDataForAllSheets) &&
						(e.filterName != null)) //User has more then one filter set, and hasn't selected the all option
					{
						sheetsPreLoadingScriptToExecute = new List<string>();
						objPersistedDocSettings.lstSSManagedSheetNames.GetVisibleStaticSheetNames(objWB).ForEach(
							sheetsNameList => sheetsPreLoadingScriptToExecute.Add(sheetsNameList));
					}
					else if ((!e.bRefreshDataForAllSheets) &&
						(e.filterName == null))//User has only one filter set or has selected the all option
					{
						sheetsPreLoadingScriptToExecute = new List<string>();
						sheetsPreLoadingScriptToExecute.Add(objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)objWB.ActiveSheet));
					}


					dlgProgress dlgRefreshDataInProcess = new dlgProgress(dlgProgress.enumProcessTasks.TASK_REFRESH_IMPORT_DATA,
				   this, e.bRefreshDataForAllSheets, false, e.filterName, sheetsPreLoadingScriptToExecute);

					// The dialog is shown modally, owned by the Excel main window. ReleaseHandle
					// detaches the NativeWindow wrapper from Excel's window once ShowDialog
					// returns.
					NativeWindow WindowsXPwindowForTaskBar = ExcelWorkbookUtilities.GetExcelWindow();

					dlgRefreshDataInProcess.ShowDialog(WindowsXPwindowForTaskBar);
					WindowsXPwindowForTaskBar.ReleaseHandle();

					// TaskFailed is read before Dispose because the dialog is not used after that
					// point.
					tasksFailed = dlgRefreshDataInProcess.TaskFailed;
					dlgRefreshDataInProcess.Dispose();
				}

				// On failure the persisted selection is rebuilt with ToList from the previous
				// values, and e.Cancel is set for the event's raiser to see. On success the new
				// selection is stored.
				if (tasksFailed)
				{
					objPersistedDocSettings.lstLastSelectedFilterValues = e.lstPreviouslySelectedFilterValues.ToList();
					e.Cancel = true;
				}
				else
				{
					objPersistedDocSettings.lstLastSelectedFilterValues = e.lstSelectedFilterValues;
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_SSERROR);
			}
		}

		/// <summary>
		/// Save the document's settings
		/// </summary>
		public void SaveSSDocSetting()
		{
			// Set for a read-only workbook, so the generic error message can append the formatting
			// note.
			bool bFormatting = false;
			try
			{
				LogHandler.LogInfoLevelDebug($"SaveSSDocSetting. SSWorkbook collection count is: {Globals.SSAddIn.CustomTaskPanes.Count}.", System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (objWB.ReadOnly)
				{
					// We need to show a warning message in 
					// this case when formatting is not saved
					bFormatting = true;
				}

				// A document whose GUID is still Guid.Empty is skipped entirely.
				if (objPersistedDocSettings.SSDoc_GUID != Guid.Empty)
				{
					// Saved is captured before writing. If the write reports a change, Saved is
					// forced to false so Excel treats the workbook as modified. Otherwise the
					// earlier value is restored, in case the write itself altered it.
					bool bIsWbAlreadySaved = objWB.Saved;
					if (DocumentSettingsUtilities.WriteDocumentSettings(objPersistedDocSettings, objWB, false))
					{
						objWB.Saved = false;
					}
					else
					{
						objWB.Saved = bIsWbAlreadySaved;
					}
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// A COM exception whose HRESULT matches the code checked below gets a try-again
				// message. Any other COM failure gets the general failed-save message.
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				//COM ERR_E_CANTSAVEOTHERWHILESAVING             = -2147286758
				if (System.Runtime.InteropServices.Marshal.GetHRForException(ex) ==
					-2147286758)
				{
					AddinUtilities.ShowWarningMsg(UIMsg.UI_SS_DOCUMENT_SETTINGS_FAILEDSAVE_SIMULATENOUSSAVE + System.Environment.NewLine +
								System.Environment.NewLine +
								UIMsg.UI_SS_DOCUMENT_SETTINGS_FAILEDSAVE_SIMULATENOUSSAVE_PLEASE_TRY_AGAIN);
				}
				else
				{
					AddinUtilities.ShowWarningMsg(UIMsg.UI_SS_DOCUMENT_SETTINGS_FAILEDSAVE);
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				// Non-COM failures show the invalid-command message, with the formatting note
				// added when the workbook was read-only.
				string strMsg = UIMsg.UI_INVALID_COMMAND;

				if (bFormatting)
				{
					strMsg = strMsg + UIMsg.UI_INVALID_COMMAND_FORMATTING;
				}
				AddinUtilities.ShowWarningMsg(strMsg);
			}
		}

		/// <summary>
		/// Submits during save only when the document has a GUID, SubmitDataWhenSavingDocument is
		/// on, VBAAPI_DisableExportDataAfterSave is off and the license check passes. After a
		/// successful submit, a refresh follows if RefreshImportdataAfterSave is set or any
		/// designer setting has OnlyAllowInserts.
		/// </summary>
		private void SubmitDataToDBDuringSave()
		{
			try
			{
				// The active sheet's managed name is read before any dialog is shown. It is later
				// matched against SubmitImportedDataSyncKey to pick the filter settings handed to
				// the filter pane.
				string currentSheetManagedSheetName = objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName
																	((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);


				if (objPersistedDocSettings.SSDoc_GUID != Guid.Empty)
				{
					if (objPersistedDocSettings.SubmitDataWhenSavingDocument)
					{
						if (!VBAAPI_DisableExportDataAfterSave)
						{
							// The last-saved-to-DB time is updated before the license check, so it
							// changes even when that check then fails.
							Globals.SSAddIn.objPersistedApplicationSettings.UpdateLastTimeSavedToDB();

							if (Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit())
							{
								dlgProgress dlgSubmit = new dlgProgress(dlgProgress.enumProcessTasks.TASK_SUBMITDATA,
								   this, false, false, null);

								NativeWindow fXPwindowForTaskBar = ExcelWorkbookUtilities.GetExcelWindow();

								DialogResult returnValue = dlgSubmit.ShowDialog(fXPwindowForTaskBar);
								fXPwindowForTaskBar.ReleaseHandle();

								// Determine if this document has an OnlyAllowInserts export setting
								// if so, we force the refresh
								bool onlyInsertsExist = objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.OnlyAllowInserts == true) != null;

								//If the export was successful and the user selected to refresh import data
								if (dlgSubmit.DataWasSubmittedToDatabase)
								{
									if (objPersistedDocSettings.RefreshImportdataAfterSave || onlyInsertsExist)
									{
										//Check if we need to refresh the import filter to show that the
										//new data exist. this isn't a mandatory filter, if the import
										//isn't using a filter being submitted.
										if (objPersistedDocSettings.lstSSImportFilters.Count > 0)
										{
											// List.Find returns null when no designer setting
											// syncs to the active sheet. The ?. then passes null
											// filter settings to RefreshFilterPane.
											SSDesignerSetting selectedDesignerSetting =
												objPersistedDocSettings.lstSSDesignerSettings.Find(x =>
												(x.SubmitImportedDataSyncKey == currentSheetManagedSheetName));

											// If the filter pane does not exist,
											// GetImportFilterControl(false) returns null and no
											// refresh happens in this branch.
											GetImportFilterControl(false)?.RefreshFilterPane
												(objPersistedDocSettings.lstSSImportFilters,
                                                objPersistedDocSettings.lstLastSelectedFilterValues,
                                                AddinUtilities.GetAddInSettings().objCurrentUser, objPersistedDocSettings.DatabaseConnection,
                                                SQLPasswordNotSavedInDocument, objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened,
												false, objPersistedDocSettings.EnableMultiSelectImportFilter, objDocumentUserMode, selectedDesignerSetting?.lstFilterSettings,
												false, this);
										}
										else
										{
											// Without import filters, the import data is refreshed
											// through a progress dialog, using the same false,
											// false, null arguments the submit dialog got.
											dlgProgress dlgRefreshDataInProcess = new dlgProgress(dlgProgress.enumProcessTasks.TASK_REFRESH_IMPORT_DATA,
																												  this, false, false, null);
											NativeWindow WindowsXPwindowForTaskBar = ExcelWorkbookUtilities.GetExcelWindow();

											var returnRefreshValue = dlgRefreshDataInProcess.ShowDialog(WindowsXPwindowForTaskBar);
											WindowsXPwindowForTaskBar.ReleaseHandle();
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_UPDATE_SUBMIT_ERROR);
			}
		}

		/// <summary>
		/// Submits on demand, gated only by the presence of export settings and the license check.
		/// There is no GUID or VBAAPI flag check and no follow-up refresh, unlike
		/// SubmitDataToDBDuringSave.
		/// </summary>
		public void ExportDataToSQLServer()
		{
			try
			{
				if (objPersistedDocSettings.lstSSExportSettings.Count > 0)
				{
					Globals.SSAddIn.objPersistedApplicationSettings.UpdateLastTimeSavedToDB();

					if (Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit())
					{
						dlgProgress dlgSubmit = new dlgProgress(dlgProgress.enumProcessTasks.TASK_SUBMITDATA,
							this, false, false, null);

						NativeWindow WindowsXPwindowForTaskBar = ExcelWorkbookUtilities.GetExcelWindow();

						dlgSubmit.ShowDialog(WindowsXPwindowForTaskBar);
						WindowsXPwindowForTaskBar.ReleaseHandle();
					}
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_UPDATE_CELL_ERROR);
			}
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="IsImportIntoCellBeingSelected"></param>
		public void UpdateIsImportIntoCellBeingSelected(bool IsImportIntoCellBeingSelected)
		{
			try
			{
				// The parameter has the same name as the property, so this. is needed to reach the
				// property.
				this.IsImportIntoCellBeingSelected = IsImportIntoCellBeingSelected;
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_ADD_COMMAND_SSNAME_NULL);
			}
		}

		/// <summary>
		/// The flag is true only while Visible is being set, and a null pane makes the call a no-op
		/// apart from the flag. If setting Visible throws, control jumps to the catch and the flag
		/// is left true.
		/// </summary>
		public void SetDesignerPanelVisability(bool ShowPanel)
		{
			try
			{
				this._isDesignerTaskPaneUpdatedFromCode = true;

				if (tpDesignerPanel != null)
				{
					tpDesignerPanel.Visible = ShowPanel;
				}
				this._isDesignerTaskPaneUpdatedFromCode = false;
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_ADD_COMMAND_SSNAME_NULL);
			}

		}
		/// <summary>
		/// Returns false when the designer pane was never created or when reading Visible throws.
		/// </summary>
		public bool IsDesignerPanelVisible()
		{
			try
			{
				if (tpDesignerPanel != null)
				{
					return tpDesignerPanel.Visible;
				}
				return false;
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_ADD_COMMAND_SSNAME_NULL);
				return false;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public ConfigurationPanel GetDesignerConfigurationControl()
		{
			try
			{
				if (tpDesignerPanel != null)
				{
					// The cast expects a ConfigurationPanel. Any other control type throws inside
					// the try, and the caller receives null just as for a missing pane.
					return (ConfigurationPanel)tpDesignerPanel.Control;
				}
				else throw new Exception(UIMsg.UI_MSG_EXCEPTION_TASK_PANEL_NULL);
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_EXCEPTION_TASK_PANEL);
				return null;
			}
		}

		/// <summary>
		/// Removes the pane from the add-in's task pane collection with the flag raised.
		/// tpDesignerPanel is not cleared, so it still refers to the removed pane afterwards.
		/// </summary>
		public void RemoveDesignerTaskPane()
		{
			try
			{
				this._isDesignerTaskPaneUpdatedFromCode = true;

				if (tpDesignerPanel != null)
				{
					bool newState = Globals.SSAddIn.CustomTaskPanes.Remove(tpDesignerPanel);
				}

				this._isDesignerTaskPaneUpdatedFromCode = false;
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_MSG_EXCEPTION_REMOVE_TASKPANE);
			}
		}


		public bool IsImportFilterPanelVisible()
		{
			try
			{
				if (tpUserPanel != null)
				{
					return tpUserPanel.Visible;
				}
				return false;
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_MSG_EXCEPTION_SET_USERPANEL_VISIBILITY);
				return false;
			}
		}

		/// <summary>
		/// With the default true, a missing pane or a control of another type is logged and warned
		/// about. With false, both cases return null silently, which the teardown and refresh paths
		/// rely on when they call this with ?..
		/// </summary>
		public SelectImportDataFilter GetImportFilterControl(bool handleException = true)
		{
			try
			{
				if (tpUserPanel != null)
				{
					return (SelectImportDataFilter)tpUserPanel.Control;
				}
				else if (handleException == true)
				{
					throw new Exception(UIMsg.UI_MSG_EXCEPTION_TASK_PANEL_NULL);
				}
				return null;
			}
			catch (Exception ex)
			{
				if (handleException == true)
				{
					AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
					AddinUtilities.ShowWarningMsg(UIMsg.UI_MSG_EXCEPTION_TASK_PANEL);
				}
				return null;
			}
		}


		/// <summary>
		/// Unlike RemoveDesignerTaskPane, this does not touch _isDesignerTaskPaneUpdatedFromCode,
		/// and tpUserPanel keeps its reference after removal.
		/// </summary>
		public void RemoveImportFilterTaskPane()
		{
			try
			{
				if (tpUserPanel != null)
				{
					bool newState = Globals.SSAddIn.CustomTaskPanes.Remove(tpUserPanel);
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_MSG_EXCEPTION_REMOVE_TASKPANE);
			}
		}

		/// <summary>
		/// Copies the pane width into the persisted settings and marks the workbook unsaved only
		/// when the width changed, so an unchanged width leaves Saved alone. tpUserPanel is not
		/// null-checked, so a null pane ends in the catch.
		/// </summary>
		void StoreUserPanelWidth()
		{
			try
			{
				if (objPersistedDocSettings.UserPanelWidth != tpUserPanel.Width)
				{
					objPersistedDocSettings.UserPanelWidth = tpUserPanel.Width;
					objWB.Saved = false;
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_SSERROR);
			}
		}

		/// <summary>
		/// Delegates to the persisted settings. On any error it reports false, which reads as no
		/// unsubmitted changes.
		/// </summary>
		public bool WorkbookHasUnsubmittedDataChanges()
		{
			try
			{
				return objPersistedDocSettings.HasAnyExportUnsavedDBChanges();
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_SSERROR);
				return false;
			}
		}

		/// <summary>
		/// Same as WorkbookHasUnsubmittedDataChanges, but it asks
		/// HasFilteredSheetsExportUnsavedDBChanges. Errors also yield false.
		/// </summary>
		public bool WorkbookFilteredSheetsHaveUnsubmittedDataChanges()
		{
			try
			{
				return objPersistedDocSettings.HasFilteredSheetsExportUnsavedDBChanges();
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(UIMsg.UI_SSERROR);
				return false;
			}
		}
	}
	#endregion SSWorkbook
}
