/*
 * Checks whether a used-server entry has the same SQL Server name and SQL user name as the
 * document's persisted database connection.
 */
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class SSWorkbook
    {
        private bool MatchesCurrentConnection(BrivaRel.GarvaNor.SSUsedServers x)
        {
            // An entry with the same server but a different user name does not match.
            return x.SQLServerName == objPersistedDocSettings.DatabaseConnection.SQLServerName && x.SQLUserName == objPersistedDocSettings.DatabaseConnection.SQLUserName;
        }
    }
}
