/*
 * Handles a failed import: it restores Excel's application state and passes a user-facing message
 * to the OnFail callback. HandleError first calls CleanUp, which detaches the background worker's
 * handlers. When _switchEventsAndScreenupdating is set, CleanUp also turns events and screen
 * updating back on and restores the calculation mode saved in _ExcelCalculationMethod. FilterSheet
 * picks out export settings that belong to the active managed sheet. The helper classes supply a
 * cancellable background worker, a static logging front with a replaceable handler, and a preset
 * balloon tooltip.
 */
using BrivaRel.Services.CheckSpreadsheet;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using BrivaRel.Services.Result;
using BrivaRel.Services.RightClick;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Data.SqlClient;

namespace BrivaRel
{
    public partial class ImportFromDatabase
    {
        #region Delegates and Events

        public delegate void Success();

        /// <summary>
        /// Receives the finished message text that HandleError builds, not the exception itself.
        /// </summary>
        public delegate void Fail(string strError);

        #endregion Delegates and Events

        #region Private Methods

        private void HandleError(Exception ex)
        {
            // Cleanup runs before logging and notifying, so Excel's events, screen updating,
            // status bar and cursor are restored before any OnFail subscriber runs.
            CleanUp();

            // log error
            AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            var strMsg = "";

            // tell user
            if (ex is TimeoutException)
            {
                // A timeout gets the longer wait-and-retry text, with the exception message
                // appended on the same line.
                strMsg = "Processing your request has taken too long. It has been automatically canceled to prevent your application from becoming unresponsive. Please try again later or contact support if the problem persists. Error Message: " + ex.Message;
            }
            else
            {
                // Importing older designs may fail, provide the error message here
                strMsg = "The Import Request failed." + Environment.NewLine + Environment.NewLine + ex.Message;
            }

            // With no subscriber the message is dropped, though the error has already been logged
            // above.
            if (OnFail != null)
            {
                OnFail(strMsg);
            }
        }

        public void CleanUp()
        {
            // kill the event handlers
            _objBGWorker.DoWork -= this.Load_DoWork;
            // If these handlers stayed attached and were added again for another load, each event
            // would call them twice.
            _objBGWorker.RunWorkerCompleted -= this.Load_RunWorkerCompleted;

            if (_switchEventsAndScreenupdating)
            {
                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;
                // Any saved value other than Manual or Automatic falls through to semiautomatic
                // calculation.
                switch (_ExcelCalculationMethod)
                {
                    case GarvaNor.ExcelCalculationMethod.Manual:
                        Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationManual;
                        break;

                    case GarvaNor.ExcelCalculationMethod.Automatic:
                        Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationAutomatic;
                        break;

                    default:
                        Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationSemiautomatic;
                        break;
                }
            }

            // Assigning false to StatusBar hands the status bar back to Excel's own text.
            Globals.SSAddIn.Application.StatusBar = false;
            Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;
        }

        /// <summary>
        /// Settings not created by the designer are always excluded. Designer settings match only
        /// when ManagedSheetName equals _ActiveWorksheetsManagedName exactly.
        /// </summary>
        private bool FilterSheet(SSExportSetting x)
        {
            if (x.IsCreatedBySSDesigner())
            {
                // DesignerSetting: Need to compare the WorksheetName
                return x.ManagedSheetName == _ActiveWorksheetsManagedName;
            }
            return false;
        }
        #endregion Private Methods
    }

    #region HelperClasses

    internal class SSBackgroundWorker : BackgroundWorker
    {
        public SSBackgroundWorker()
        {
            // Without this flag, CancelAsync on the worker throws InvalidOperationException.
            WorkerSupportsCancellation = true;
        }
    }

    /// <summary>
    /// Static logger to not pass it through every method
    /// </summary>
    public class LogHandler
    {
        public LogHandler()
        {
        }

        /// <summary>
        /// One logger is shared by all static calls, so assigning Handler redirects every later
        /// LogInfo, LogError and event-log write.
        /// </summary>
        private static BrivaRel.Services.Logging.ILogHandler logger = new BrivaRel.Services.Logging.SSLogHandler();
        public static BrivaRel.Services.Logging.ILogHandler Handler
        {
            get
            {
                return logger;
            }
            set { logger = value; }
        }

        public static void LogInfo(string strMessage, string strMethod)
        {
            Handler.LogInfo(strMessage, strMethod);
        }

        public static void LogInfoLevelHigh(string strMessage, string strMethod)
        {
            Handler.LogInfoLevelHigh(strMessage, strMethod);
        }

        public static void LogInfoLevelDebug(string strMessage, string strMethod)
        {
            Handler.LogInfoLevelDebug(strMessage, strMethod);
        }

        public static void LogError(string strMessage, string strMethod)
        {
            Handler.LogError(strMessage, strMethod);
        }

        public static void WriteToEventLog(string strMessage, string strMethod, string strMsgType)
        {
            Handler.WriteToEventLog(strMessage, strMethod, strMsgType);
        }
    }

    internal class SSToolTip : System.Windows.Forms.ToolTip 
    {
        public SSToolTip()
        {
            // Delays are in milliseconds: a tip appears after half a second and stays for ten.
            // ShowAlways keeps it working when the owning form is inactive.
            AutoPopDelay = 10000;
            InitialDelay = 500;
            ReshowDelay = 500;
            IsBalloon = true;
            ShowAlways = true;
        }
    }

    #endregion HelperClasses
}
