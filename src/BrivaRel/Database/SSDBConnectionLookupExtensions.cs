/*
 * Checks a drop-down list's lookup definition by running it once on the server. The key column
 * becomes [Value] and the text columns are joined into [Text]. Any exception's message is returned
 * instead of thrown, so callers treat an empty string as success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;

namespace BrivaRel.Database
{
    public static class SSDBConnectionLookupExtensions
    {
        /// <summary>
        /// Runs the drop-down list's lookup SELECT (key, texts joined by the separator, WHERE and ORDER BY
        /// as given) on the server through objDBConnection and returns "" when it runs, else the server's
        /// message.
        /// </summary>
        public static async Task<string> ValidateDDLLookup(this SSDBConnection objConnection, string strDatabase, string strSchema, string strTable, string strKeyColumn,
                                                           List<string> lstTextColumns, string strSeparator,
                                                           string strWHEREClause, string strORDERBYClause,
                                                           SSDBConnection objDBConnection, string strPassword)
        {
            try
            {
                string strText = "";
                // The first column is used as is, and each later one is appended as
                // ISNULL(@Separator + column, ''), so a NULL later column drops out together with
                // its separator. Columns A and B give Convert(NVARCHAR(1000),[A]) +
                // ISNULL(@Separator + Convert(NVARCHAR(1000),[B]), ''). With an empty list strText
                // stays empty and the server rejects the statement, which comes back as the
                // message.
                foreach (string strTextColumn in lstTextColumns)
                {
                    // Doubling ] keeps a name such as a]b inside its brackets as [a]]b].
                    string strColumn = "Convert(NVARCHAR(1000),[" + strTextColumn.Replace("]", "]]") + "])";
                    strText = strText.Length == 0 ? strColumn : strText + " + ISNULL(@Separator + " + strColumn + ", '')";
                }

                using (SqlConnection objSqlConnection = new SqlConnection(objDBConnection.GetConnectionString(strPassword)))
                using (SqlCommand objSqlCommand = new SqlCommand("SELECT TOP 1 [" + strKeyColumn.Replace("]", "]]") + "] AS [Value], " + strText + " AS [Text]" + Environment.NewLine
                    + "FROM [" + strDatabase.Replace("]", "]]") + "].[" + strSchema.Replace("]", "]]") + "].[" + strTable.Replace("]", "]]") + "]" + Environment.NewLine
                    + (strWHEREClause.Length > 0 ? "WHERE " + strWHEREClause + Environment.NewLine : "")
                    + (strORDERBYClause.Length > 0 ? "ORDER BY " + strORDERBYClause : ""), objSqlConnection))
                {
                    objSqlCommand.CommandTimeout = objDBConnection.iExecutionTimeout;
                    objSqlCommand.Parameters.AddWithValue("@Separator", strSeparator);
                    await objSqlConnection.OpenAsync();
                    using (SqlDataReader objReader = await objSqlCommand.ExecuteReaderAsync())
                    {
                        // TOP 1 and a single Read only prove that the statement compiles and runs.
                        // No row is needed and none is returned.
                        objReader.Read();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
