/*
 * Helpers for the export: undo and close a command's transaction, pass each row update's
 * affected-row count to a progress callback, and record a script's name.
 */
using System;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Net.Http;

namespace BrivaRel.Database
{
    public partial class Export
    {

        private void Rollback(SSDbCommand objDBCommand)
        {
            // A null command is skipped, so this can run before any command exists.
            if (objDBCommand != null)
            {
                objDBCommand.RollbackTransaction();
                objDBCommand.Close();
            }
        }

        private static void OnRowUpdated(object sender, SqlRowUpdatedEventArgs e, Delegate SetCurrentProgress)
        {
            // DynamicInvoke binds at run time, so the callback must accept one int, or the call
            // throws.
            SetCurrentProgress.DynamicInvoke(e.RecordsAffected);
        }

        /// <summary>
        /// Names the script about to run, so an error can say which script failed.
        /// </summary>
        private static void GetScript(BrivaRel.GarvaNor.SSDataProcessingScript processingScript, BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings, ref string strScriptName)
        {
            strScriptName = processingScript.Name;
        }
    }
}
