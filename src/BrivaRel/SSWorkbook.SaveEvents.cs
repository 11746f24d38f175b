/*
 * Hooks the add-in into Excel's save cycle for one workbook. Before a save in user mode, a
 * workbook with neither import nor export settings has all add-in state removed, and the handler
 * returns before any other save logic. Otherwise it records usage, submits data, and handles Save
 * As to SharePoint. After a successful save to SharePoint, AfterSave makes a template workbook
 * read-only or attaches auto-save handling in default mode.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using BrivaRel.Utilities;
using BrivaRel.GarvaNor;
using System.IO;

namespace BrivaRel
{
    public partial class SSWorkbook:IDisposable
    {
        #region Event Handling

        /// <summary>
        /// Acts only after a successful save of a workbook stored on SharePoint. What it does
        /// depends on the add-in's application mode.
        /// </summary>
        private void Workbook_AfterSave(bool Success)
        {

            try
            {
                if (Success)
                {
                    #region SAVE AS - SAVE TO SHAREPOINT HANDLING

                    //If saved on sharepoint and save is done not to new SSDoc (Save As)
                    if (ExcelWorkbookUtilities.IsSavedOnSharepoint(objWB))
                    {
                        // In template mode, the SharePoint file is switched to read-only access
                        // after saving, and only if it is currently writable.
                        if (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.SaveAsTemplate)
                        {
                            if (objWB.ReadOnly == false)
                            {
                                objWB.ChangeFileAccess(XlFileAccess.xlReadOnly);
                            }
                        }

                        if (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.Default)
                        {
                            // Auto-save handling is attached only when some custom task pane
                            // belongs to the workbook's first window. Excel's Windows collection
                            // is indexed from 1.
                            if (Globals.SSAddIn.CustomTaskPanes.FirstOrDefault(ctp => ctp.Window == objWB.Windows[1]) != null)
                            {
                                AddinUtilities.AttachAutoSaveSwitchAutoOff(objWB);
                            }
                        }
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error while autopopulating data! Autopopulation will be disabled for this workbook.");
            }

        }

        /// <summary>
        /// The order matters: the data submit runs first, then a Save As may assign a new GUID, and
        /// SaveSSDocSetting runs last so the GUID is written into the saved file.
        /// </summary>
        void Workbook_BeforeSave(bool SaveAsUI, ref bool Cancel)
        {
            try
            {
                LogHandler.LogInfoLevelDebug("PERF: Start of SAVE Handling ", MethodBase.GetCurrentMethod().Name);
                #region SAVE SSWorkbook

                if (objDocumentUserMode == SSDocumentMode.UserMode)
                {
                    // Cleanup leaves Cancel false, so Excel still saves the workbook, now without
                    // the add-in's custom XML parts. This handler does no further work for it.
                    if (!SSWorkbookUtilities.DoesSSWorkbookHasImportOrExport(this))
                    {
                        //clean up
                        RemoveImportFilterTaskPane();
                        Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(false);
                        SSWorkbookUtilities.DeleteHiddenImportSheet(this);
                        SSWorkbookUtilities.RemoveSSWorkbook(this);
                        DocumentSettingsUtilities.ClearAllSSCustomXMLPartsFromDocument(objWB);
                        LogHandler.LogInfoLevelDebug($"Import Filter removed - {objWB.FullName} \n SSWorkbook Count in store - {Globals.SSAddIn.lstSSWorkbooks.Count.ToString()} \nTask Panes count - {Globals.SSAddIn.CustomTaskPanes.Count.ToString()}", MethodBase.GetCurrentMethod().Name);
                        return;
                    }

                }
                UsageTracking.TrackAction("SSWorkbook_SAVE:AUTOPOPULATE");

                #endregion

                #region DOCUMENT WRITE BACK - SUBMIT TO DB WITH CALLING AN ADD_INS PROC

                SubmitDataToDBDuringSave();

                #endregion

                #region SAVE AS - SAVE TO SHAREPOINT HANDLING

                // Only a Save As through the dialog can change the document's identity. A plain
                // Save skips straight to writing the settings.
                if (SaveAsUI)
                {
                    if (ExcelWorkbookUtilities.IsSavedOnSharepoint(objWB))
                    {
                        if (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.SaveAsTemplate)
                        {
                            //Warn user on save as template
                            AddinUtilities.ShowWarningMsg("Save as Template -  It will save locally and will set Excel file as read only on SharePoint.");

                            // For example, a workbook named Report.xlsx yields
                            // Report_Template.xlsx in the user's Documents folder as the suggested
                            // path.
                            string strSaveFileName = Path.GetFileNameWithoutExtension(objWB.Name);
                            string strFileExt = Path.GetExtension(objWB.Name);
                            string strInitialPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                                                    Path.DirectorySeparatorChar + strSaveFileName + "_Template" + strFileExt;
                            var fileDialogResult = Globals.SSAddIn.Application.GetSaveAsFilename(strInitialPath,
                                                                                                "All Files (*.xlsx*), *.xlsx", null, null);

                            // GetSaveAsFilename returns a string only when the user picks a file.
                            // Cancelling the dialog, or picking a file that already exists, ends
                            // with the cancel message instead of saving.
                            if (fileDialogResult is string selectedFileName && File.Exists(selectedFileName) == false)
                            {
                                // The template copy gets a fresh GUID before SaveAs, so it is a
                                // distinct managed document from the SharePoint original.
                                objPersistedDocSettings.SSDoc_GUID = System.Guid.NewGuid();
                                objWB.SaveAs(fileDialogResult);
                            }
                            else
                            {
                                AddinUtilities.ShowWarningMsg("Save action cancelled.");
                            }
                            // Setting Cancel stops Excel's own Save As in both outcomes, so the
                            // SharePoint file is not written by this save.
                            Cancel = true;
                            return;
                        }
                        else
                        {

                            //new ssdoc creation if saved on sharepoint as a new document 
                            objPersistedDocSettings.SSDoc_GUID = System.Guid.NewGuid();

                        }
                    }
                }

                #endregion

                // The settings are written last, after any GUID change above.
                SaveSSDocSetting();
            }
            catch (Exception ex)
            {
                // A failure does not set Cancel, so Excel goes on with the save even though the
                // add-in's steps were skipped.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error while autopopulating data for saving! Autopopulation will be disabled for this save operation, you can do refresh of the document after check on validity of the query.");
            }
            

        }

        #endregion

    }
}
