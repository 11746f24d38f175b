/*
 * Handles a workbook's after-save event: after a successful SharePoint save, collaboration mode
 * may switch an editable workbook to read-only, otherwise workbooks with AutoSave on go to the
 * add-in's AutoSave handling.
 */
using System;
using System.Reflection;
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        private void Workbook_AfterSave(bool Success)
        {
            try
            {
                // Failed saves, and saves not on SharePoint, fall through with nothing done.
                if (Success == true)
                {
                    if (ExcelWorkbookUtilities.IsSavedOnSharepoint(objWB) == true)
                    {
                        if (Globals.SSAddIn.objAddInSettings.objApplicationMode == GarvaNorEnums.BrivaRelClientMode.CollaborationMode)
                        {
                            if (objWB.ReadOnly == false)
                            {
                                if (objPersistedDocSettings.AllowEditorsSaveToSharePoint == false)
                                {
                                    // Returning here skips the AutoSave handling below.
                                    objWB.ChangeFileAccess(XlFileAccess.xlReadOnly);
                                    return;
                                }
                            }
                        }

                        // AutoSaveOn is read through dynamic, so the property is bound at run
                        // time.
                        if (objWB != null && ((dynamic)objWB).AutoSaveOn == true)
                        {
                            AddinUtilities.AttachAutoSaveSwitchAutoOff(objWB);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with this method's name and shown as a warning, not
                // rethrown.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occurred while handling Before Save Event of Excel Workbook");
            }
        }
    }
}
