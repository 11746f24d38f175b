using System;
using System.Reflection;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public static class SSWorkbookUtilities
    {
        /// <summary>
        /// Returns the add-in's SSWorkbook for an Excel workbook, or null if the workbook has none.
        /// </summary>
        public static SSWorkbook GetActiveSSWorkbook(this Excel.Workbook objWB)
        {
            return Globals.SSAddIn.GetSSWorkbook(objWB);
        }

        /// <summary>
        /// Returns the open SSWorkbook whose document settings carry the given document GUID, or null.
        /// </summary>
        public static SSWorkbook GetActiveSSWorkbookBySSDocGuid(Guid guidSSDoc)
        {
            return Globals.SSAddIn.lstSSWorkbooks.Find(x => x.objPersistedDocSettings?.SSDoc_GUID == guidSSDoc);
        }

        /// <summary>
        /// Returns the add-in's SSWorkbook for an Excel workbook; one is made when it has none (it adds
        /// itself to the add-in's list). With bSetDbRelatedPanelEnabledState a new one enables the ribbon's
        /// database panel.
        /// </summary>
        public static SSWorkbook GetActiveOrNewSSWorkbook(Excel.Workbook objWB, bool bSetDbRelatedPanelEnabledState = false)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook(objWB);
            if (objSSWorkbook == null)
            {
                objSSWorkbook = new SSWorkbook(objWB);

                if (bSetDbRelatedPanelEnabledState)
                {
                    Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(true);
                }
            }
            return objSSWorkbook;
        }

        /// <summary>
        /// Stops the SSWorkbook from handling its workbook's events and takes it off the add-in's list.
        /// </summary>
        public static void RemoveSSWorkbook(SSWorkbook objSSWorkbook)
        {
            objSSWorkbook.CleanupSSWorkbookResources();
            Globals.SSAddIn.lstSSWorkbooks.Remove(objSSWorkbook);
        }

        /// <summary>
        /// True if the document has at least one import or export.
        /// </summary>
        public static bool DoesSSWorkbookHasImportOrExport(SSWorkbook objSSWorkbook)
        {
            return objSSWorkbook.objPersistedDocSettings.lstSSImportSettings.Count > 0
                || objSSWorkbook.objPersistedDocSettings.lstSSExportSettings.Count > 0;
        }

        /// <summary>
        /// Deletes the hidden sheet the imports keep their details on, if the workbook has it.
        /// </summary>
        public static void DeleteHiddenImportSheet(SSWorkbook objSSWorkbook)
        {
            try
            {
                foreach (Excel.Worksheet objWorksheet in objSSWorkbook.objWB.Worksheets)
                {
                    if (objWorksheet.Name == Common.SSHiddenWorksheetName)
                    {
                        // Without this Excel asks the user to confirm the deletion.
                        bool bDisplayAlerts = objSSWorkbook.objWB.Application.DisplayAlerts;
                        objSSWorkbook.objWB.Application.DisplayAlerts = false;
                        objWorksheet.Delete();
                        objSSWorkbook.objWB.Application.DisplayAlerts = bDisplayAlerts;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
