#define TRACE

using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Excel.Extensions;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using QM.Excel.Utils;
using BrivaRel.Data;
using BrivaRel.Designer;
using BrivaRel.SecureStore;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using GarvaNor.Utilities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        #region Event Handlers

        /// <summary>
        /// Because we have two modes. Need to handle this Beforesave.
        /// In transactional cases handle the CopyBack there.
        /// </summary>
        private void Workbook_BeforeSave(bool SaveAsUI, ref bool Cancel)
        {
            try
            {
                LogHandler.LogInfoLevelDebug("Saving document", MethodBase.GetCurrentMethod().Name);

                // if the document is loaded in editor mode and it does not have prior imports and exports then ignore potential changes
                if (objDocumentUserMode == SSDocumentMode.Editor && !SSWorkbookUtilities.DoesSSWorkbookHasImportOrExport(this))
                {
                    RemoveImportFilterTaskPane();

                    // update the import filter button
                    Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(false);

                    //the document is loaded in editor mode and had no prior import or export sheets the save is ignored
                    //delete the previously made import sheet
                    SSWorkbookUtilities.DeleteHiddenImportSheet(this);

                    // The workbook is dropped from add-in tracking and its custom XML parts are
                    // cleared. Cancel is left unchanged, so Excel still saves the file, now
                    // without these settings.
                    SSWorkbookUtilities.RemoveSSWorkbook(this);

                    //clear the custom parts created
                    DocumentSettingsUtilities.ClearAllSSCustomXMLPartsFromDocument(this.objWB);

                    LogHandler.LogInfoLevelDebug(string.Format("Document {0} removed. Open SSWorkbooks Count {1}, Open Custom Task Pane Count {2}",
                        (this as SSWorkbook).objWB.FullName,
                        Globals.SSAddIn.lstSSWorkbooks.Count.ToString(),
                        Globals.SSAddIn.CustomTaskPanes.Count.ToString()), MethodBase.GetCurrentMethod().Name);

                    // Returning here skips the data submit and SaveSSDocSetting for this workbook.
                    return;
                }

                UsageTracking.TrackAction(TrackingActionName.SAVEWORKBOOK);

                // Pending data is submitted before the SharePoint check, so it is sent even when
                // this save is cancelled and redone locally.
                SubmitDataToDBDuringSave();

                // if saved on sharepoint show the dialog
                if (SaveAsUI)
                {
                    if (ExcelWorkbookUtilities.IsSavedOnSharepoint(this.objWB))
                    {
                        // SharePoint saving is restricted only in Local application mode. Other
                        // modes go straight to a new GUID.
                        if (Globals.SSAddIn.objAddInSettings.objApplicationMode == AddInSettingsApplicationMode.Local)
                        {
                            if (!this.objPersistedDocSettings.AllowEditorsSaveToSharePoint)
                            {
                                AddinUtilities.ShowWarningMsg(@"You cannot save this file to SharePoint because it is managed by a SQL administrator." +
                                    Environment.NewLine + Environment.NewLine +
                                    "The document is being saved as an XLSX file on your workstation instead of SharePoint.");

                                string filename = System.IO.Path.GetFileNameWithoutExtension(this.objWB.Name);
                                string fileExtension = System.IO.Path.GetExtension(this.objWB.Name);

                                // For example, a workbook named Budget.xlsx is proposed as
                                // Budget_Local.xlsx in the Documents folder.
                                string proposedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + System.IO.Path.DirectorySeparatorChar + filename + "_Local" +
                                    fileExtension;
                                object objSaveAsFile = Globals.SSAddIn.Application.GetSaveAsFilename(proposedPath, "All Excel File Formats, *.xlsb; *.xlsm; *.xlsx",
                                    null, null, null);

                                // GetSaveAsFilename returns the chosen path as a string, or the
                                // boolean False when the dialog is cancelled.
                                if (objSaveAsFile is String)
                                {
                                    // only set a new GUID on save when we did a save as, otherwise we lose the reference to the saved settings
                                    if (System.IO.Path.GetFullPath(objSaveAsFile.ToString()) == this.objWB.FullName)
                                    {
                                        // A new GUID is assigned only when the chosen path equals
                                        // the current full name. A SaveAs to a different path
                                        // keeps the existing GUID.
                                        this.objPersistedDocSettings.SSDoc_GUID = Guid.NewGuid();

                                        this.objWB.Save();
                                    }
                                    else
                                    {
                                        this.objWB.SaveAs(objSaveAsFile);

                                        UsageTracking.TrackAction(TrackingActionName.SAVETOPATH, (this as SSWorkbook).objWB.FullName);
                                    }
                                }
                                else
                                {
                                    AddinUtilities.ShowWarningMsg("The document has not been saved");
                                }

                                // Excel's own save is cancelled on every path that reaches here,
                                // whether the add-in saved locally or the user dismissed the
                                // dialog, so the workbook never ends up in the SharePoint
                                // location.
                                Cancel = true;

                                return;
                            }
                        }

                        // The GUID is changed before SaveSSDocSetting so the stored settings are
                        // written under the new identity.
                        this.objPersistedDocSettings.SSDoc_GUID = Guid.NewGuid();
                    }
                }

                SaveSSDocSetting();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // When an exception is thrown before Cancel is set, Excel continues with its own
                // save.
                AddinUtilities.ShowWarningMsg("Something went wrong when attempting to save the current workbook. Please try again. If the problem persists contact support.");
            }
        }

        /// <summary>
        /// Remove from the workbook settings the removed worksheets
        /// </summary>
        private void Workbook_SheetActivate(object sh)
        {
            try
            {
                // This runs on every sheet activation. When no managed sheet has been deleted, the
                // list is empty and the cleanup below does nothing.
                List<string> lstDeletedWorksheetsStaticName = objPersistedDocSettings.lstSSManagedSheetNames.GetDeletedWorksheetsStaticNames(this.objWB);

                foreach (string deletedWorksheetStaticSheetName in lstDeletedWorksheetsStaticName)
                {
                    LogHandler.LogInfoLevelDebug($"Found deleted worksheet - {deletedWorksheetStaticSheetName}", MethodBase.GetCurrentMethod().Name);

                    // Lookup import settings are located through the export settings' integrity
                    // checks, so this must run before the export settings are removed below.
                    foreach (var exportSetting in objPersistedDocSettings.lstSSExportSettings.FindAll(x => x.GetStaticSheetName() == deletedWorksheetStaticSheetName))
                    {
                        //remove the log on lookups on export
                        foreach (var integrityCheck in exportSetting.lstIntegrityCheck)
                        {
                            string LookupDatabaseImportName = integrityCheck.GetLookupImportName();

                            // because we define reference as objListObject.Name + "_" + LookupDatabase necessary to check which version exists
                            if (this.objWB.IsNameValid(LookupDatabaseImportName))
                            {
                                // remove the Foreign Key reference first
                                try
                                {
                                    // A failed name deletion is ignored so that the remaining
                                    // cleanup still runs.
                                    this.objWB.Names.Item(LookupDatabaseImportName, Type.Missing, Type.Missing).Delete();
                                }
                                catch (Exception)
                                {

                                }

                                string LookupDatabaseImportCol = LookupDatabaseImportName + "_Col";

                                // now the FK reference out column
                                if (this.objWB.IsNameValid(LookupDatabaseImportCol))
                                {
                                    try
                                    {
                                        this.objWB.Names.Item(LookupDatabaseImportCol, Type.Missing, Type.Missing).Delete();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // remove the lookup import setting
                                SSImportSetting objSSImportSetting = objPersistedDocSettings.lstSSImportSettings.Find(objX => objX.DatabaseImportName == LookupDatabaseImportName);

                                if (objSSImportSetting != null)
                                {
                                    // Remove drops only the first setting with this name. Any
                                    // duplicates stay in the list.
                                    bool remove = objPersistedDocSettings.lstSSImportSettings.Remove(objSSImportSetting); // only remove the first if it exists
                                }
                            }
                        }
                    }

                    //remove the named ranges for the import area
                    foreach (SSImportSetting importSetting in objPersistedDocSettings.lstSSImportSettings.FindAll(q => q.GetStaticSheetName() == deletedWorksheetStaticSheetName))
                    {
                        // Unlike the lookup names above, a failure here is not caught locally. It
                        // ends the whole handler, and later settings for this sheet stay in place.
                        string DatabaseImportNameRangeName = importSetting.GetDatabaseImportNameRangeName();

                        // because we define reference as objListObject.Name + "_" + LookupDatabase necessary to check which version exists
                        if (this.objWB.IsNameValid(DatabaseImportNameRangeName))
                        {
                            // remove the Foreign Key reference first
                            this.objWB.Names.Item(DatabaseImportNameRangeName, Type.Missing, Type.Missing).Delete();
                        }
                    }

                    // The named ranges were deleted first because their names are read from the
                    // settings removed here.
                    int removedImport = objPersistedDocSettings.lstSSImportSettings.RemoveAll(x => x.GetStaticSheetName() == deletedWorksheetStaticSheetName); // in this case we remove the linked settings.
                    int removedExport = objPersistedDocSettings.lstSSExportSettings.RemoveAll(x => x.GetStaticSheetName() == deletedWorksheetStaticSheetName); // in this case we remove the linked settings.

                    //remove the associated SSDesignerSetting
                    SSDesignerSetting removedDesignerSettings = objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.GetStaticSheetName() == deletedWorksheetStaticSheetName);

                    if (removedDesignerSettings != null)
                    {
                        // Only the first designer setting for the sheet is passed to
                        // DeleteDesignerSetting.
                        Designer.DesignerUtilities.DeleteDesignerSetting(removedDesignerSettings.SSDesignerSettingID);
                    }

                    //remove the static sheet name (aka SSManagedSheetNames) as well
                    objPersistedDocSettings.lstSSManagedSheetNames.DeleteStaticSheetName(deletedWorksheetStaticSheetName, this.objWB);

                    // recalc the export Change tracking
                    this.lstExportChangeTracking.Clear();
                    // Change tracking is rebuilt after the settings are removed, so it reflects
                    // only the remaining sheets. It is recomputed once for each deleted sheet.
                    this.lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(this.objWB, this.objPersistedDocSettings));

                    // recalc the import change tracking
                    this.lstImportChangeTracking.Clear();
                    this.lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(this.objWB, this.objPersistedDocSettings));

                    // also clear the DataProcessingScripts items as they are defined by referencing the WorksheetName. Any deletion require to reset.
                    objPersistedDocSettings.DataProcessingScripts.ToList().ForEach(
                        x => x.ClearWorksheetsReferences()
                        );
                }

                // remove the data driven column protections whose references are no longer valid
                if (lstDeletedWorksheetsStaticName.Count > 0)
                {
                    // IDs are collected first and removed afterwards, because removing items from
                    // a List while iterating it with foreach throws.
                    List<Guid> lstDDCPToDelete = new List<Guid>();

                    foreach (SSDataDrivenColumnProtection dataDrivenColumnProtection in objPersistedDocSettings.lstDataDrivenColumnProtections)
                    {
                        if (!dataDrivenColumnProtection.AreDataDrivenProtectionReferencesValid())
                        {
                            dataDrivenColumnProtection.DeleteDataDrivenProtectionNamedRanges();
                            lstDDCPToDelete.Add(dataDrivenColumnProtection.UniqueID);
                        }
                    }

                    // This runs only when a sheet was deleted, because a protection's references
                    // can only become invalid that way.
                    int removedDDCP = objPersistedDocSettings.lstDataDrivenColumnProtections.RemoveAll(x => lstDDCPToDelete.Contains(x.UniqueID));
                }

                if (objDocumentUserMode == SSDocumentMode.Designer)
                {
                    Globals.SSAddIn.Application.Cursor = XlMousePointer.xlWait;

                    ConfigurationPanel ConfigurationControl = GetDesignerConfigurationControl();

                    // The configuration panel shows the settings of the newly active sheet,
                    // identified by its static name.
                    ConfigurationControl.UpdateConfigurationPanel(objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));

                    Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;
                }

                // update the import filter too
                GetImportFilterControl(AddinUtilities.IsImportFiltersTaskPaneVisible(this))?.ShowTreeFiltersInUseByWorksheet(this);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Something went wrong when switching worksheet. Please try again. If the problem persists contact support.");
            }
        }

        private void Workbook_SheetDeactivate(object sh)
        {
        }
        #endregion Event Handlers
    }
}
