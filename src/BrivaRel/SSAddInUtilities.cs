/*
 * Gives workbook macros, through a COM-visible object, actions on the BrivaRel workbook that is
 * active when each call runs. Each method looks that workbook up through ActiveSSWorkbook, then
 * sets one of its VBAAPI flags, forwards a call to it or to the ribbon, or loops over its
 * worksheets.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    /// <summary>
    /// What a workbook macro reaches through the add-in's COM object; it works on the active workbook.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SSAddInUtilities : IAddInUtilities
    {
        /// <summary>
        /// Resolved again on every access, so each call acts on whichever workbook is active at
        /// that moment.
        /// </summary>
        private SSWorkbook ActiveSSWorkbook
        {
            get { return Globals.SSAddIn.Application.ActiveWorkbook.GetActiveSSWorkbook(); }
        }

        public void EnableImportDataLoadedEvent(bool Enable)
        {
            ActiveSSWorkbook.VBAAPI_ImportDataLoadedEventEnabled = Enable;
        }

        public void EnableSaveCompletedEvent(bool Enable)
        {
            ActiveSSWorkbook.VBAAPI_SaveCompletedEnabled = Enable;
        }

        public void EnableBeforeSaveEvent(bool Enable)
        {
            ActiveSSWorkbook.VBAAPI_BeforeSaveEnabled = Enable;
        }

        public void DisableExportDataAfterSave(bool Enable)
        {
            ActiveSSWorkbook.VBAAPI_DisableExportDataAfterSave = Enable;
        }

        public void DisableProtectionAfterImport(bool Enable)
        {
            ActiveSSWorkbook.VBAAPI_DisableProtectionAfterImport = Enable;
        }

        public void ToggleFilterPane()
        {
            // Held in a local so the toggle, the read-back and the ribbon update all use one
            // workbook.
            SSWorkbook objSSWorkbook = ActiveSSWorkbook;
            objSSWorkbook.SetImportFilterPanelVisability(!objSSWorkbook.IsImportFilterPanelVisible());
            // The state is read back after the change, so the ribbon button matches what the panel
            // reports.
            Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(objSSWorkbook.IsImportFilterPanelVisible());
        }

        public void RefreshImportData()
        {
            Globals.Ribbons.BrivaRelRibbon.RefreshFromDatabase();
        }

        public void ExportDataToSQLServer()
        {
            ActiveSSWorkbook.ExportDataToSQLServer();
        }

        public bool HasUnsavedChanges()
        {
            return ActiveSSWorkbook.WorkbookHasUnsubmittedDataChanges();
        }

        public void ProtectWorksheets()
        {
            SSWorkbook objSSWorkbook = ActiveSSWorkbook;
            // Every worksheet gets the password from the workbook's persisted settings, the same
            // one UnProtectWorksheets uses, so the two calls undo each other.
            foreach (Excel.Worksheet objWorksheet in objSSWorkbook.objWB.Worksheets)
            {
                objWorksheet.ProtectWorksheet(objSSWorkbook.objPersistedDocSettings.ProtectionPassword);
            }
        }

        public void UnProtectWorksheets()
        {
            SSWorkbook objSSWorkbook = ActiveSSWorkbook;
            foreach (Excel.Worksheet objWorksheet in objSSWorkbook.objWB.Worksheets)
            {
                objWorksheet.UnProtectWorksheet(objSSWorkbook.objPersistedDocSettings.ProtectionPassword);
            }
        }
    }
}
