/*
 * Writes log lines to a daily text file under the application logs folder. Three informational
 * entry points are filtered by the persisted log level, and the error entry point also reports to
 * usage tracking. All file writes go through one static method, guarded by a static lock that
 * every instance shares, so concurrent calls in the process append whole lines one at a time. If
 * the file write throws, the failure goes to usage tracking and to the Windows event log instead.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Diagnostics;
using System.Reflection;

namespace BrivaRel.Services.Logging
{
    class SSLogHandler : ILogHandler
    {
        #region "Constructor"

        public SSLogHandler()
        {
        }
        #endregion

        //Shared lock object
        private static object lockObject = new Object();

        // Implements ILogHandler members.
        public void LogInfo(string strMessage, string strMethod)
        {
            // Written at every log level, with no level check.
            WriteToApplicationLog(strMessage, strMethod, "INFO");
        }
        public void LogInfoLevelHigh(string strMessage, string strMethod)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            // Passes at High or Debug, so Debug emits all three informational kinds, while any
            // other level keeps only LogInfo and LogError.
            if (Globals.SSAddIn.objPersistedApplicationSettings.LogLevel == GarvaNor.LogLevel.High || Globals.SSAddIn.objPersistedApplicationSettings.LogLevel == GarvaNor.LogLevel.Debug)
                WriteToApplicationLog(strMessage, strMethod, "INFO");
#pragma warning restore CA1416 // Validate platform compatibility
        }
        public void LogInfoLevelDebug(string strMessage, string strMethod)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            // Only at Debug, tagged DEBUG_INFO so these lines can be told apart from ordinary INFO
            // lines.
            if (Globals.SSAddIn.objPersistedApplicationSettings.LogLevel == GarvaNor.LogLevel.Debug)
                WriteToApplicationLog(strMessage, strMethod, "DEBUG_INFO");
#pragma warning restore CA1416 // Validate platform compatibility
        }
        public void LogError(string strMessage, string strMethod)
        {
            // Tracked before the file write, so the error is still reported if writing the log
            // file fails.
            UsageTracking.TrackError("LOG ERROR: strMethod=" + strMethod + ", strMessage=" + strMessage);
            WriteToApplicationLog(strMessage, strMethod, "ERROR");
        }
        /// <summary>
        /// Every entry is written as Information type, even when strMsgType is ERROR, and any
        /// exception is discarded so that a logging failure does not reach the caller.
        /// </summary>
        public void WriteToEventLog(string strMessage, string strMethod, string strMsgType)
        {
            //there were no custom events IDs defined, using default event ID = 0 for all
            try
            {
                using (EventLog oEventLog = new EventLog("SQL Spreads"))
                {
                    oEventLog.Source = "SQL Spreads";

                    oEventLog.WriteEntry("SQL Spreads\r\n" + strMsgType + " in module: " + strMethod + Environment.NewLine + strMessage, EventLogEntryType.Information);
                }
            }
            catch
            {
            }
        }
        private static void WriteToApplicationLog(string strMessage, string strMethod, string strMsgType)
        {
            try
            {

                // The lock covers both building the line and writing the file, so lines from
                // concurrent threads do not interleave.
                lock (lockObject)
                {
                    string strLogLine = string.Empty;
                    // Fields are separated by two spaces: the timestamp in the current culture's
                    // format, the type, the message, the method and the Windows user name.
                    strLogLine = DateTime.Now.ToString() + "  " + strMsgType + "  " + strMessage + "  " + strMethod + "  " + WindowsIdentity.GetCurrent().Name;

                    //Windows file system has a hard time dealing with log files below the following size: int minlogFileSizeBytes = 1048576;
                    //ie attelmpts to read, write and even check existance results in sharing violations
                    //To work around this limitation the log file name is changed daily.
                    string strLogFileName = Globals.SSAddIn.applicationLogsPath + @"\BrivaRel_Log_" + DateTime.Now.ToString("yyyy_MM_dd") + ".txt";

                    // Append mode creates the file if it is missing; because the name carries the
                    // date as yyyy_MM_dd, each calendar day gets its own file.
                    using (StreamWriter oLogFIleWriter = new StreamWriter(strLogFileName, true))
                    {
                        oLogFIleWriter.AutoFlush = true;
                        oLogFIleWriter.WriteLine(strLogLine);
                        oLogFIleWriter.Flush();
                        oLogFIleWriter.Close();
                    }

                }

            }
            catch (Exception ex)
            {
                // The failure is sent to usage tracking and then to the event log, because the
                // file log itself could not be written.
                UsageTracking.TrackError("WriteToApplicationLog Exception: " + ex.ToString());
                LogHandler.WriteToEventLog(ex.ToString(), MethodBase.GetCurrentMethod().Name, "ERROR");
            }
        }

    }
}
