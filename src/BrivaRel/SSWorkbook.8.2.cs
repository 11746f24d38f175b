/*
 * Declares a delegate type in the partial SSWorkbook class for callbacks that receive one cell
 * address as text.
 */
namespace BrivaRel
{
    using System;
    using System.Windows.Forms;
    using Microsoft.Data.SqlClient;
    using Microsoft.Office.Tools.Excel;
    using Office = Microsoft.Office.Core;
    using static BrivaRel.ExcelFormattingHelper;
    using static CacheRoutines;
    using static ChangeTrackingHandler;
    using static TaskManager;
    using static Globals;
    using static BrivaRel.WorkbookDataHandler;
	
    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// Any method with a single string parameter and a void return can be bound to this
        /// delegate.
        /// </summary>
        public delegate void ImportIntoCellAddressChanged(string Address);
    }
}
