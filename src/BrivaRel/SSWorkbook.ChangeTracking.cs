/*
 * Declares two delegate types nested in the partial workbook class and three plain property
 * holders with no behaviour of their own: export tracking data, import tracking data, and a set of
 * three flags that start false.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using BrivaRel.Properties;
using Excel = Microsoft.Office.Interop.Excel;

using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {

        // External event delegates
        public delegate void ImportFilterPanelVisibilitySetEventHandler(object source, UserExecutableScriptsEventArgs args);

        /// <summary>
        /// Handlers receive only the address text, not an Excel Range.
        /// </summary>
        public delegate void ImportIntoCellAddressChanged(string Address);
    }


    public class ExportChangeTracking
    {
        public Guid SSExportSettingID { get; set; }

        public string RefersToFullRange { get; set; }

        public string ManagedSheetName { get; set; }

        /// <summary>
        /// Nothing here keeps this Range in step with the RefersToFullRange text; each is set on
        /// its own.
        /// </summary>
        public Excel.Range FullRange { get; set; }

        public Excel.Range UsedRange { get; set; }

        public int LastUsedRowBeforeChange { get; set; }

    }

    public class ImportChangeTracking
    {
        public string ManagedSheetName { get; set; }

        public string ImportIntoCellAddress { get; set; }

        /// <summary>
        /// This Range and ImportIntoCellAddress are set independently, so they can disagree.
        /// </summary>
        public Excel.Range ImportIntoCellRange { get; set; }
    }


    public class CheckForChangeResults
    {
        /// <summary>
        /// Each flag reads false until a caller sets it.
        /// </summary>
        public CheckForChangeResults ( ){
            IsRowOrColumnInsertedOrDeleted = false;
            CancelPreviousOperation = false;
            IsRowDeleted = false;
        }
        public Boolean IsRowOrColumnInsertedOrDeleted { get; set; }

        public Boolean CancelPreviousOperation { get; set; }

        public Boolean IsRowDeleted { get; set; }
    }
}
