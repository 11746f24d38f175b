using System;
using System.ComponentModel;
using System.Net.Http;
using System.Reflection;

namespace BrivaRel.Services.VersionUpdating
{
    internal partial class SSVersionUpdateHandler
    {
        #region Background Work
        // Asks the BrivaRel server for the latest version during Excel startup (runs on the worker thread).
        // A failure only leaves _strErrorMsg set: the completed handler then returns without a message
        // and without saving the check date, so the next startup checks again.
        private void CheckForUpdateDuringExcelStartup_DoWork(object sender, DoWorkEventArgs e)
        {
            _strErrorMsg = "";
            try
            {
                e.Result = NewVersionAvailable();
            }
            catch (Exception ex)
            {
                _strErrorMsg = "Failed to communicate with BrivaRel server.";
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        // Asks the BrivaRel server for the latest version when checked from the ribbon (runs on the worker thread).
        // A failure is handed to the completed handler as DoWorkOnTheRibbonArgs, which shows it only to a user who asked.
        private void CheckForUpdateOnTheRibbon_DoWork(object sender, DoWorkEventArgs e)
        {
            _strErrorMsg = "";
            try
            {
                e.Result = NewVersionAvailable();
            }
            catch (Exception ex)
            {
                Exception objCause = (ex is AggregateException) ? ex.InnerException : ex;
                bool isHttpError = objCause is HttpRequestException || objCause is System.Threading.Tasks.TaskCanceledException;
                _strErrorMsg = isHttpError ? "Failed to communicate with BrivaRel server." : "The version information from BrivaRel server could not be read.";
                e.Result = new DoWorkOnTheRibbonArgs
                {
                    ErrorMessage = _strErrorMsg,
                    IsHttpError = isHttpError,
                    IsCalledByUser = Globals.Ribbons.BrivaRelRibbon.bUserCheckedForUpdateManually
                };
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion
    }
}
