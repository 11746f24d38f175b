/*
 * Plain data holders for sheet change tracking: an export record pairs a setting GUID with a
 * managed sheet's range address text, its live Excel ranges and a row count, an import record
 * keeps a target cell address beside its range, and a result object carries three yes/no flags
 * from a change check.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using static BrivaRel.Globals;
using static BrivaRel.ErrorLogger;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.Windows.Forms;

namespace BrivaRel
{
    public class ExportChangeTracking
    {
        public System.Guid SSExportSettingID { get; set; }
        public string RefersToFullRange { get; set; }
        public string ManagedSheetName { get; set; }
        public Excel.Range FullRange { get; set; }
        public Excel.Range UsedRange { get; set; }
        /// <summary>
        /// Plain settable integer, so it holds whatever row number a caller stores; no logic here
        /// computes or refreshes it.
        /// </summary>
        public int LastUsedRowBeforeChange { get; set; }

    }

    public class ImportChangeTracking
    {
        public string ManagedSheetName { get; set; }
        public string ImportIntoCellAddress { get; set; }
        public Excel.Range ImportIntoCellRange { get; set; }
    }
    public class CheckForChangeResults
    {
        /// <summary>
        /// All three flags start false, so a fresh result reports no insert, delete or cancel until
        /// a check sets one.
        /// </summary>
        public CheckForChangeResults()
        {
            IsRowOrColumnInsertedOrDeleted = false;
            CancelPreviousOperation = false;
            IsRowDeleted = false;
        }
        public bool IsRowOrColumnInsertedOrDeleted { get; set; }
        public bool CancelPreviousOperation { get; set; }
        public bool IsRowDeleted { get; set; }

    }
}
