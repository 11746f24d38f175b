/*
 * Checks that a cell marking dynamic read-only columns holds at least one bracketed token; if not,
 * it shows an error and undoes the user's last Excel action with events suppressed. It also
 * matches a used-server entry against the persisted connection, and defines event args that carry
 * the workbook.
 */
namespace BrivaRel
{
    using System;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Security.Cryptography;
    using System.Windows.Forms;
    using System.Security.Cryptography.X509Certificates;

    using Excel = Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Tools.Ribbon;
    using Microsoft.Office.Tools.Excel;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using BrivaRel.GarvaNor;

    public partial class SSWorkbook : IDisposable
    {
        private bool ValidateDynamicReadOnyColumnsFormat(string cellValueWithLockColumn, string relativeCellReference, string worksheetName)
        {
            string ErrorMessage = "";
            // The non-greedy pattern matches each shortest "[...]" run, so "[a][b]" gives two
            // matches rather than one spanning both.
            Regex rgx = new Regex("\\[.*?\\]");
            // Blank or whitespace-only input skips the check and is treated as valid.
            if (!string.IsNullOrWhiteSpace(cellValueWithLockColumn))
            {
                int cnt = 0;
                cnt = rgx.Matches(cellValueWithLockColumn).Count;
                // Only the presence of a bracketed token is checked, so text outside brackets
                // passes, e.g. "x [id]".
                if (cnt == 0)
                {
                    if (ErrorMessage.Length == 0)
                    {
                        ErrorMessage = "DYNAMIC LOCK COLUMN FORMAT ERROR" + (char)10 + (char)10 + "Worksheet: " + (worksheetName) + ", Cell: " + relativeCellReference + " contains a DYNAMIC LOCK COLUMN format that is not supported" +
                            (char)10 + (char)10 + "The valid format for cell contents is similar to: [brightspace id]" +
                            Environment.NewLine + Environment.NewLine + "THIS OPERATION WILL BE REVERSED AND YOUR SPREADSHEET WILL FUNCTION WITH THE LAST DATA LOADED maintaining your changes";
                    }
                }
            }
            if (ErrorMessage.Length > 0)
            {
                System.Windows.Forms.MessageBox.Show(ErrorMessage, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                try
                {
                    // Events are off so the undo does not raise change events that re-run this
                    // validation; the finally block turns them back on even if Undo throws.
                    Globals.SSAddIn.Application.EnableEvents = false;
                    Globals.SSAddIn.Application.Undo();
                }
                catch
                {
                    LogHandler.LogInfoLevelDebug("Failed to undo after sheet with syntax problems found (.e.g somebody change a DYANMIC SETTING column or tried to insert new column)", MethodInfo.GetCurrentMethod().Name);
                }
                finally
                {
                    Globals.SSAddIn.Application.EnableEvents = true;
                }

                // False tells the caller the edit was rejected and an undo was attempted.
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Both server name and user name must match, compared with case-sensitive string equality.
        /// </summary>
        private bool IsCurrentConnectionServer(SSUsedServers x) => x.SQLServerName == objPersistedDocSettings.DatabaseConnection.SQLServerName && x.SQLUserName == objPersistedDocSettings.DatabaseConnection.SQLUserName;

        public class UserExecutableScriptsEventArgs : EventArgs
        {
            public UserExecutableScriptsEventArgs() { }
            public SSWorkbook SSWorkbook { get; set; }
        }
    }
}
