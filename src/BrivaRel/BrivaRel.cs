/*
 * Adds failure handling and Excel state restoration to the partial ImportFromDatabase class, plus
 * small helpers. HandleError calls CleanUp first, logs the exception, builds a bilingual message
 * and passes it to any OnFail subscriber. CleanUp detaches the background worker's handlers and,
 * when _switchEventsAndScreenupdating is set, restores Excel events, screen updating and the
 * stored calculation mode. LogHandler forwards static logging calls to one replaceable
 * ILogHandler, and SSBackgroundWorker and SSToolTip only preset base-class properties.
 */
using System;

using System.ComponentModel;
using System.Linq;        
using System.Security;
using System.Windows.Forms;

using BrivaRel;
using BrivaRel.GarvaNor;

using Microsoft.Office.Interop.Excel;
using tt = Microsoft.Office.Tools.Excel;

namespace BrivaRel
{
    public partial class ImportFromDatabase
    {
        public delegate void Success();

        /// <summary>
        /// Receives the user-facing text that HandleError builds.
        /// </summary>
        public delegate void Fail(string strError);


        private void HandleError(Exception ex)
        {
            // Restores Excel's settings before logging and notifying, so the caller is told of the
            // failure only after Excel is back in its normal state.
            CleanUp();

            // GetCurrentMethod().Name yields "HandleError" here, not the failing method; the
            // original location survives only in the stack trace inside ex.ToString().
            AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

            string strErrorMessage = "";

            // A TimeoutException gets a fixed message without ex.Message; any other exception has
            // its message appended after a blank line.
            if (ex is TimeoutException)
            {
                strErrorMessage = "The operation has timed out / Vorgang wurde auf dem Server abgebrochen!";
            }
            else
            {
                strErrorMessage = "Database operation failed. Data could not be loaded from database / Beim Laden der SQL Daten ist ein Fehler passiert:" + Environment.NewLine + Environment.NewLine + ex.Message;
            }

            // With no subscriber, the error is only logged and the user sees nothing.
            if (OnFail != null)
            {
                OnFail.Invoke(strErrorMessage);
            }
        }


        public void CleanUp()
        {
            // Detaching lets the same worker be wired again without handlers firing twice;
            // removing a delegate that is not attached does nothing.
            _objBGWorker.DoWork -= Load_DoWork;
            _objBGWorker.RunWorkerCompleted -= Load_RunWorkerCompleted;

            // if these settings were stored they are retrieved and set to old status here
            if (_switchEventsAndScreenupdating)
            {
                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;

                // Any stored value other than Automatic or Manual falls back to semiautomatic.
                if (_ExcelCalculationMethod == ExcelCalculationMethod.Automatic)
                {
                    Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationAutomatic;
                }
                else if (_ExcelCalculationMethod == ExcelCalculationMethod.Manual)
                {
                    Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationManual;
                }
                else
                {
                    Globals.SSAddIn.Application.Calculation = XlCalculation.xlCalculationSemiautomatic;
                }
            }

            // Runs whether or not the flag is set; assigning false returns the status bar to
            // Excel's own text.
            Globals.SSAddIn.Application.StatusBar = false;
            Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;
        }


        /// <summary>
        /// Predicate that accepts a setting only if it was created by the designer and its
        /// ManagedSheetName equals the active worksheet's managed name; every other setting is
        /// rejected.
        /// </summary>
        private bool CorrectExportSetting(SSExportSetting x)
        {
            if (x.IsCreatedBySSDesigner())
            {
                return x.ManagedSheetName == this._ActiveWorksheetsManagedName;
            }
            else
            {
                return false;
            }
        }
    }



    internal class SSBackgroundWorker:BackgroundWorker
    {
        public SSBackgroundWorker()
        {
            // Without this, calling CancelAsync on the worker throws InvalidOperationException.
            this.WorkerSupportsCancellation = true;
        }
    }


    public class LogHandler
    {
        public LogHandler() { }

        /// <summary>
        /// Static, so one handler serves every caller; assigning Handler redirects all the static
        /// Log methods at once.
        /// </summary>
        private static BrivaRel.Services.Logging.ILogHandler logger = new BrivaRel.Services.Logging.SSLogHandler();


        public static BrivaRel.Services.Logging.ILogHandler Handler
        {
            get
            {
                return logger;
            }

            set
            {
                logger = value;
            }
        }


        /// <summary>
        /// Consumes the LogInfo Message form other coders <paramref name="strMessage"/>
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">Current method</param>
        public static void LogInfo(string strMessage, string strMethod)
        {
            Handler.LogInfo(strMessage, strMethod);
        }


        /// <summary>
        /// Consumes the logInfo Message form other coders <paramref name="strMessage"/>
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">Current method</param>
        public static void LogInfoLevelHigh(string strMessage, string strMethod)
        {
            Handler.LogInfoLevelHigh(strMessage, strMethod);
        }


        /// <summary>
        /// Consumes the logInfo Message form other coders <paramref name="strMessage"/>
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">Current method</param>
        public static void LogInfoLevelDebug(string strMessage, string strMethod)
        {
            Handler.LogInfoLevelDebug(strMessage, strMethod);
        }


        /// <summary>
        /// Consumes the logError Message form other coders <paramref name="strMessage"/>
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">Current method</param>
        public static void LogError(string strMessage, string strMethod)
        {
            Handler.LogError(strMessage, strMethod);
        }

        /// <summary>
        /// Consumes the event log Message form other coders <paramref name="strMessage"/>
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">Current method</param>
        /// <param name="strMsgType">Level of demand</param>
        public static void WriteToEventLog(string strMessage, string strMethod, string strMsgType)
        {
            Handler.WriteToEventLog(strMessage, strMethod, strMsgType);
        }
    }



    class SSToolTip : ToolTip
    {
        public SSToolTip()
        {
            // Delays are in milliseconds: the tip shows for 5 s, appears after 1 s, and switching
            // between controls takes 0.5 s.
            this.AutoPopDelay = 5000;

            this.InitialDelay = 1000;

            this.ReshowDelay = 500;

            this.IsBalloon = true;

            // Shows tips even when the owning form is not active.
            this.ShowAlways = true;
        }
    }
}
