/*
 * Runs the save-time steps, the database import and submit dialogs, and the designer and
 * import-filter task panes for one managed workbook. During a save, SubmitDataToDBDuringSave shows
 * the submit progress dialog and may then refresh data. That refresh goes through the filter pane
 * or a second import dialog. SaveSSDocSetting then writes objPersistedDocSettings into the
 * workbook and sets Excel's Saved flag to match. The task-pane members share the tpDesignerPanel
 * and tpUserPanel fields and check each for null before use. Every method catches its own
 * exceptions, logs them through HandleError and shows a warning, returning false or null where it
 * has a result.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Excel.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;


namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// Calls ReleaseEvents first, then disposes whichever background workers exist. A failure
        /// anywhere is logged and shown as a warning instead of being rethrown to the caller.
        /// </summary>
        public void CleanupSSWorkbookResources()
        {
            try
            {
                ReleaseEvents();

                if (objSaveBackgroundWorker != null) objSaveBackgroundWorker.Dispose();
                if (objBackgroundWorker != null) objBackgroundWorker.Dispose();
                if (objSaveBackgroundWorker != null) objSaveBackgroundWorker.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }

        }


        /// <summary>
        /// Handles a change in the filter pane's selection. It always stores the chosen values, but
        /// it runs an import only when the workbook has import settings and the license check
        /// passes.
        /// </summary>
        void SSWorkbook_OnFilterSelectionChanged(object sender, OnFilterSelectionChangedEventArgs e)
        {
            try
            {
                // The values are stored before any check, so they are kept even when no import
                // runs because there are no import settings or the license check fails.
                objPersistedDocSettings.lstLastSelectedFilterValues = e.lstSelectedFilterValues;

                if (objPersistedDocSettings.lstSSImportSettings.Count > 0)
                {
                    if (Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit())
                    {
                        // The refresh-all-sheets choice and the filter name come straight from the
                        // event arguments. ShowDialog below blocks until the progress dialog
                        // closes.
                        var dlgFilterColumn = new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, this,
                            e.bRefreshDataForAllSheets, true, e.filterName, null);

                        var xlWindowWrapperx = ExcelWorkbookUtilities.GetExcelWindow();

                        DialogResult result = dlgFilterColumn.ShowDialog(xlWindowWrapperx);
                        // The Excel window wrapper is needed only as the modal owner, so its
                        // handle is released as soon as the dialog returns.
                        xlWindowWrapperx.ReleaseHandle();
                        dlgFilterColumn.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }
        }

        /// <summary>
        /// Writes the document settings only for a managed document, one whose SSDoc_GUID differs
        /// from Guid.Empty. The Saved flag tells Excel whether the workbook has unsaved changes, so
        /// it is set according to whether the write succeeded.
        /// </summary>
        public void SaveSSDocSetting()
        {
             bool bWasMakingSheetWriteable = false;
            try
            {
                LogHandler.LogInfoLevelDebug(
                    $"Number of Custom Task Panes in collection: {Globals.SSAddIn.CustomTaskPanes.Count.ToString()}",
                    MethodBase.GetCurrentMethod().Name);


                // This read-only state is used only to add CouldNotMakeSheetWritable to the
                // generic error message in the last catch block.
                if (objWB.ReadOnly)
                {
                    bWasMakingSheetWriteable = true;
                }

                if (objPersistedDocSettings.SSDoc_GUID != Guid.Empty) //Only save if this is a SSDoc
                {
                    // Saved is captured before the write because writing the settings can change
                    // it. The else branch needs this value to restore it.
                    bool bSavedProperty = objWB.Saved;


                    if (DocumentSettingsUtilities.WriteDocumentSettings(objPersistedDocSettings, objWB))
                    {
                        // A successful write marks the workbook as changed, so Excel keeps the
                        // written settings in the file it saves.
                        objWB.Saved = false;
                    }
                    else
                    {
                        //reset saved property, otherwise this could trigger data submitting and refresh, if settings.
                        objWB.Saved = bSavedProperty;
                    }
                }
            }
            catch (System.InvalidOperationException ioe)
            {
                AddinUtilities.HandleError(ioe.ToString(), MethodBase.GetCurrentMethod().Name);

                // This one HRESULT gets a message asking the user to close open dialogs and save
                // again. Any other InvalidOperationException gets the message that data will not
                // be submitted.
                if (Marshal.GetHRForException(ioe) == -2146232800)
                    AddinUtilities.ShowWarningMsg(Properties.Resources.ERRDialogIsOpenCantSave + Environment.NewLine +
                                                  Environment.NewLine +
                                                  Properties.Resources.PleaseSaveAgainWhenNoDialogsAreOpened);
                else
                    AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccuredAndDataWillNotBeSubmittedToDB);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                string strMsg = Properties.Resources.UnknownErrorExceptionOccured;
                // For example, a read-only workbook whose save fails shows the unknown-error text
                // followed by CouldNotMakeSheetWritable.
                if (bWasMakingSheetWriteable)
                    strMsg += Properties.Resources.CouldNotMakeSheetWritable;
                AddinUtilities.ShowWarningMsg(strMsg);
            }
        }

        /// <summary>
        /// Submits data as part of a save. Each step depends on the one before: a managed document,
        /// SubmitDataWhenSavingDocument, VBAAPI_DisableExportDataAfterSave being off, and the
        /// license check. A refresh follows only if the submit dialog reports that data reached the
        /// database, and either RefreshImportdataAfterSave is set or a designer setting has
        /// OnlyAllowInserts.
        /// </summary>
        private void SubmitDataToDBDuringSave()
        {
          

            try
            {
                //save current managed sheetname, since this is a selectionchanged event when the workbook opens
                //after the document opens, the active sheet is evaluated, and if the user has multiple sheets and clicks
                //a sheet with no dbservice, it will procude an error.
                var currentSheetManagedSheetName =
                    objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName(
                        (Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                if (objPersistedDocSettings.SSDoc_GUID != Guid.Empty) //Only save if this is a SSDoc
                {


                    if ((objPersistedDocSettings.SubmitDataWhenSavingDocument))
                    {
                        if ((!VBAAPI_DisableExportDataAfterSave))
                        {
                            // The last-saved-to-database time is updated before the license check,
                            // so it changes even when the check then fails and nothing is
                            // submitted.
                            Globals.SSAddIn.objPersistedApplicationSettings.UpdateLastTimeSavedToDB();
                            if (Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit())
                            {
                                //Submit data to DB
                                var dlgFilterColumn = new dlgProgress(dlgProgress.enumProcessTasks.SubmitToDatabase, this, false, true);

                                var xlWindowWrapperx = ExcelWorkbookUtilities.GetExcelWindow();

                                DialogResult result = dlgFilterColumn.ShowDialog(xlWindowWrapperx);
                                xlWindowWrapperx.ReleaseHandle();

                                //is this based on a design?
                                var lookForStoredProcessDesign =
                                    objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.OnlyAllowInserts);
                                // This is true when any designer setting has OnlyAllowInserts.
                                // Such a design forces a refresh after a submit even when
                                // RefreshImportdataAfterSave is off.
                                var updateParamDesignExists = lookForStoredProcessDesign != null;

                                // DataWasSubmittedToDatabase is read after the dialog has closed.
                                // A cancelled or failed submit leaves the workbook data
                                // unrefreshed.
                                if (dlgFilterColumn.DataWasSubmittedToDatabase)
                                {
                                    //Refresh Data: Refresh data if there are filters and we are refreshing data after save
                                    if (objPersistedDocSettings.RefreshImportdataAfterSave |
                                        updateParamDesignExists
                                    )
                                    {
                                        // The refresh path depends on import filters. With
                                        // filters, the filter pane reloads using the last selected
                                        // values. Without filters, an import dialog fetches the
                                        // data directly.
                                        if (objPersistedDocSettings.lstSSImportFilters.Count > 0)
                                        {
                                           
                                            //if we used a design, we need to insert it as "LastValues", so 
                                            var objWhereExists =
                                                objPersistedDocSettings.lstSSDesignerSettings.Find(x =>
                                                    x.ManagedSheetName == currentSheetManagedSheetName);

                                            // The designer filter settings passed here are those
                                            // of the sheet that was active when the save began, or
                                            // null if that sheet has none. If the pane is missing,
                                            // GetImportFilterControl shows a warning and returns
                                            // null, so no refresh runs.
                                            GetImportFilterControl()?.RefreshFilterPane(
                                                objPersistedDocSettings.lstSSImportFilters,
                                                objPersistedDocSettings.lstLastSelectedFilterValues,
                                                AddinUtilities.GetAddInSettings().objCurrentUser,
                                                objPersistedDocSettings.DatabaseConnection,
                                                SQLPasswordNotSavedInDocument,
                                                objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened, true,
                                                objPersistedDocSettings.EnableMultiSelectImportFilter,
                                                objDocumentUserMode,
                                                objWhereExists?.lstFilterSettings,
                                                false,
                                                this);
                                        }
                                        else
                                        {
                                            //if there are no filters, and only designers - lets retrieve data
                                            var dlgFetchData = new dlgProgress(
                                                dlgProgress.enumProcessTasks.ImportFromDatabase, this, false, true);
                                            // This import uses a separate dialog and window
                                            // wrapper. Its handle is released right after the
                                            // modal call, just as in the submit step.
                                            var xlWindowWrappery = ExcelWorkbookUtilities.GetExcelWindow();
                                            DialogResult result2 = dlgFetchData.ShowDialog(xlWindowWrappery);
                                            xlWindowWrappery.ReleaseHandle();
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
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccuredAndDataWillNotBeSubmittedToDB);
            }
        }

        /// <summary>
        /// Exports data on demand, outside a save. It runs only when export settings exist, and it
        /// uses the same license check and progress dialog as the save path, with a different
        /// fourth argument (false here, true there).
        /// </summary>
        public void ExportDataToSQLServer()
        {
            try
            {
                //Export Settings
                if (objPersistedDocSettings.lstSSExportSettings.Count > 0)
                {
                    Globals.SSAddIn.objPersistedApplicationSettings.UpdateLastTimeSavedToDB();
                    if (Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit())
                    {
                        var dlgExport = new dlgProgress(dlgProgress.enumProcessTasks.SubmitToDatabase, this, false, false);

                        var xlWindowWrapperx = ExcelWorkbookUtilities.GetExcelWindow();

                        DialogResult result = dlgExport.ShowDialog(xlWindowWrapperx);
                        xlWindowWrapperx.ReleaseHandle();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                string strMsg = Properties.Resources.UnknownErrorExceptionOccuredWhileExportingData;
                AddinUtilities.ShowWarningMsg(strMsg);
            }
        }

        /// <summary>
        /// Sets the flag that Workbook_SheetSelectionChange reads to decide whether to report the
        /// active cell's address through OnImportIntoCellAddressChanged.
        /// </summary>
        public void UpdateIsImportIntoCellBeingSelected(bool IsImportIntoCellBeingSelected)
        {
            try
            {
                this.IsImportIntoCellBeingSelected = IsImportIntoCellBeingSelected;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_UpdateIsImportIntoCellBeingSelected_CouldNotSetImportIntoCell);
            }
        }

        /// <summary>
        /// _isDesignerTaskPaneUpdatedFromCode is true only while this method sets Visible, which
        /// marks the change as made from code. A missing pane is skipped without a warning.
        /// </summary>
        public void SetDesignerPanelVisability(bool ShowPanel)
        {
            try
            {

                _isDesignerTaskPaneUpdatedFromCode = true;

                if (tpDesignerPanel != null)
                    tpDesignerPanel.Visible = ShowPanel;

                _isDesignerTaskPaneUpdatedFromCode = false;

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_SetUSerPanelVisability_CouldNotSetPanelVisibility);
            }
        }

        /// <summary>
        /// Returns false both when no designer pane exists and when reading Visible fails, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public bool IsDesignerPanelVisible()
        {
            try
            {
                if (tpDesignerPanel == null) return false;
                return tpDesignerPanel.Visible;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_IsUSerPanelVisible_CouldNotReadVisabilityPanel);
                return false;
            }
        }

        /// <summary>
        /// A missing pane throws inside the try, so it takes the same log-and-warn path as a failed
        /// cast and returns null. Callers must allow for null.
        /// </summary>
        public ConfigurationPanel GetDesignerConfigurationControl()
        {
            try
            {
                if (tpDesignerPanel == null)
                {
                    throw new Exception("No panel created yet.");
                }
                //Get control on task pane
                return (ConfigurationPanel)tpDesignerPanel.Control;

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_GetDesignerConfigurationControl_COuldNotGetDesignerCOnfigurationControl);
                return null;
            }
        }

        /// <summary>
        /// The result of CustomTaskPanes.Remove is ignored. The flag marks the removal as made from
        /// code, as in SetDesignerPanelVisability.
        /// </summary>
        public void RemoveDesignerTaskPane()
        {
            try
            {
                _isDesignerTaskPaneUpdatedFromCode = true;

                if (tpDesignerPanel != null)
                {
                    bool bRemoveOk = Globals.SSAddIn.CustomTaskPanes.Remove(tpDesignerPanel);
                }
                _isDesignerTaskPaneUpdatedFromCode = false;

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_RemoveDesignerTaskPane_CouldNotRemoveDesignerPanel);
            }
        }

        /// <summary>
        /// When showing the pane, its info text is updated first: ShowInfoText gets true in
        /// DesignMode and false in any other mode. When hiding, only Visible changes. A missing
        /// pane does nothing.
        /// </summary>
        public void SetImportFilterPanelVisability(bool ShowPanel)
        {
            try
            {
                if (tpUserPanel != null)
                {
                    if (ShowPanel)
                    {
                       // The cast assumes the pane hosts a SelectImportDataFilter. Any other
                       // control throws InvalidCastException, which the catch turns into a
                       // warning.
                       var dockPanel = (SelectImportDataFilter) tpUserPanel.Control;

                        if (objDocumentUserMode == SSDocumentMode.DesignMode)
                        {
                            dockPanel.ShowInfoText(true, objDocumentUserMode);
                        }
                        else
                        {
                            dockPanel.ShowInfoText(false, objDocumentUserMode);
                        }

                        
                    }

                    tpUserPanel.Visible = ShowPanel;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_SetUSerPanelVisability_CouldNotSetPanelVisibility);
            }
        }

        public bool IsImportFilterPanelVisible()
        {
            try
            {
                if (tpUserPanel == null) return false;
                return tpUserPanel.Visible;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_IsUSerPanelVisible_CouldNotReadVisabilityPanel);
                return false;
            }
        }

        /// <summary>
        /// handleException chooses between silent and reported failure. With false, both a missing
        /// pane and any exception return null without logging or a warning; Workbook_SheetActivate
        /// uses this. With true, the default, the same cases are logged, a warning is shown, and
        /// null is returned.
        /// </summary>
        public SelectImportDataFilter GetImportFilterControl(bool handleException = true)
        {
            try
            {
                if (tpUserPanel == null)
                {
                    if (!handleException)
                    {
                        return null;
                    }
                    else
                    {
                        throw new Exception("No panel created yet.");
                    }

                }
                //Get control on task pane
                return (SelectImportDataFilter)tpUserPanel.Control;

            }
            catch (Exception ex)
            {
                if (!handleException) return null;

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_GetImportFilterControl_CouldNotGetImportFilterControl);
                return null;
            }
        }

        public void RemoveImportFilterTaskPane()
        {
            try
            {
                if (tpUserPanel != null)
                {
                    bool bRemoveOk = Globals.SSAddIn.CustomTaskPanes.Remove(tpUserPanel);
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.SSWorkbook_RemoveImportFilterTaskPane_CouldNotRemoveImportPanel);
            }
        }

        /// <summary>
        /// Copies the pane width into the settings only when it differs and marks the workbook
        /// unsaved, so the new width goes out with the next save. If tpUserPanel is null, the
        /// exception is caught and shown as a warning.
        /// </summary>
        private void StoreUserPanelWidth()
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
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }
        }

        /// <summary>
        /// Returns whatever the settings report for any export. An exception gives false, which
        /// reads the same as "no unsubmitted changes".
        /// </summary>
        public bool WorkbookHasUnsubmittedDataChanges()
        {
            try
            {
                return objPersistedDocSettings.HasAnyExportUnsavedDBChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
                return false;
            }
        }
        /// <summary>
        /// This checks only the filtered sheets' exports. As in the method above, an error gives
        /// false.
        /// </summary>
        public bool WorkbookFilteredSheetsHaveUnsubmittedDataChanges()
        {
            try
            {
                return objPersistedDocSettings.HasFilteredSheetsExportUnsavedDBChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
                return false;
            }
        }


    }
}
