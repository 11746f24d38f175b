/*
 * Answers metadata questions about a SQL Server connection: which column combinations repeat in a
 * table, and whether a database or a table/view exists. Each method opens an SSDbCommand, builds
 * the SQL text with names doubled in their quotes ("]" inside bracketed identifiers, "'" inside
 * string literals), reads the result and closes the command. Failures are not thrown. The methods
 * set the ref error message, log, and return an empty or partial list or false. On the Azure tier
 * the USE statement is left out, so queries run against the database the connection already
 * targets.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace BrivaRel.Database
{
    /// <summary>
    /// Utility methods used to read metadata and row data from the connected database.
    /// </summary>
    public partial class Metadata
    {
        /// <summary>
        /// This method takes in a table name and the columns to be picked from the table and checks whether these columns, when validated
        /// together -- are unique or not.
        /// </summary>
        public static List<List<string>> AreTableRowsUnique(string strDatabaseName, string strSchemaName, string strTableName,
            List<string> lstColumnsToBeUnique, SSDBConnection objDBConnection, string strSQLPassword,
            ref string strErrorMsg, int LimitNumberOfRows = 0, string strWHEREClause = "")
        {
            // The list is created before the try so every exit path can return it, including any
            // rows read before a failure.
            List<List<string>> lstRows = new List<List<string>>();
            try
            {
                SSDbCommand objDBCmd = new SSDbCommand(objDBConnection, strSQLPassword);

                // Each name is bracketed with "]" doubled: ["Id", "a]b"] becomes "[Id],[a]]b]".
                string strColumns = "[" + string.Join("],[", lstColumnsToBeUnique.Select(s => s?.Replace("]", "]]"))) + "]";

                // Grouping by the columns with HAVING COUNT(*) > 1 returns only value combinations
                // that occur more than once, most frequent first. A non-zero limit adds TOP and
                // caps the number of groups returned. The WHERE text is inserted exactly as given,
                // and a null value there throws on Length and reaches the outer catch.
                objDBCmd.CommandText = (objDBConnection.ServerEdition == SQLServiceTier.Azure ? "" : ("USE [" + strDatabaseName?.Replace("]", "]]") + "]")) + Environment.NewLine +
                                       " SELECT" + (LimitNumberOfRows == 0 ? "" : " TOP " + LimitNumberOfRows.ToString()) + " " + strColumns + " " + Environment.NewLine +
                                       " FROM [" + strDatabaseName?.Replace("]", "]]") + "].[" + strSchemaName?.Replace("]", "]]") + "].[" + strTableName?.Replace("]", "]]") + "]" + Environment.NewLine +
                                       (strWHEREClause.Length > 0 ? " WHERE " + strWHEREClause + " " + Environment.NewLine  : "") +
                                       " GROUP BY " + strColumns +
                                       " HAVING COUNT(*) > 1" +
                                       " ORDER BY COUNT(*) DESC;";
                // Only server errors are caught here; the message records the first error's line
                // number and text.
                try
                {
                    using (IDataReader objSQLDataReader = objDBCmd.ExecuteReader())
                    {
                        while (objSQLDataReader.Read())
                        {
                            List<string> lstColumnValues = new List<string>();
                            foreach (string str in lstColumnsToBeUnique)
                            {
                                // Values are read by the column names as passed in, and a database
                                // NULL becomes an empty string, so NULL and "" look the same to
                                // the caller.
                                if (objSQLDataReader[str] != DBNull.Value)
                                {
                                    lstColumnValues.Add(objSQLDataReader[str].ToString());
                                }
                                else
                                {
                                    lstColumnValues.Add("");
                                }

                            }
                            lstRows.Add(lstColumnValues);
                        }
                    }
                    objDBCmd.Close();
                    // An empty list on this path means no duplicates were found, since errors
                    // leave through the catches.
                    return lstRows;
                }
                catch (SqlException objEx)
                {
                    strErrorMsg = "Unique constraint query failed at " + Environment.NewLine + objEx.Errors[0].LineNumber + Environment.NewLine + objEx.Errors[0].Message + Environment.NewLine;
                    LogHandler.LogInfoLevelHigh(strErrorMsg, MethodBase.GetCurrentMethod().Name);
                }
                objDBCmd.Close();
                // After a server error the command is closed and the rows read so far are
                // returned, with strErrorMsg set.
                return lstRows;
            }
            catch (Exception ex)
            {
                // Any other exception also returns the list as it stands, with a general message;
                // the full exception goes only to the log.
                strErrorMsg = "Error occurred while attempting to check table for row uniqueness" + Environment.NewLine;
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return lstRows;
            }
        }


        /// <summary>
        /// This method takes in a database name and checks whether there is a database with the same name
        /// exists in the connected instance or not.
        /// </summary>
        public static bool DoesDatabaseExists(string strDatabaseName, ref string strErrorMessage,
            SSDBConnection objDBConnection, string strSQLPassword)
        {
            try
            {
                bool bRet = false;
                SSDbCommand objDbCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                // Single quotes are doubled so the name stays one string literal; the match
                // depends on the server's collation.
                objDbCmd.CommandText = "SELECT name FROM sys.databases WHERE name = '" + strDatabaseName?.Replace("'", "''") + "'";
                using (IDataReader objSQLDataReader = objDbCmd.ExecuteReader())
                {
                    // bRet is set for each returned row, so the last row decides; no rows leaves
                    // it false.
                    while (objSQLDataReader.Read())
                    {
                        if (objSQLDataReader["name"] != DBNull.Value)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
                objDbCmd.Close();
                return bRet;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Exception occurred while attempting to fetch database metadata";
                // Returning false on error looks the same as "not found", so callers must check
                // strErrorMessage to tell the two apart.
                return false;
            }
        }


        /// <summary>
        /// This method takes in a database name, a schema name and a table name and checks whether there is
        /// such a table in the specified database and with the specified schema in the connected instance.
        /// </summary>
        public static bool DoesTableExists(string strDatabaseName, string strSchemaName, string strTableName,
            ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            try
            {
                SSDbCommand objDbCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                bool bRet = false;
                // Both literals are quoted once here and reused in every UNION branch below.
                string strSchemaLiteral = strSchemaName?.Replace("'", "''");
                string strTableLiteral = strTableName?.Replace("'", "''");
                string strDBContext = objDBConnection.ServerEdition == SQLServiceTier.Azure ? "" : "USE " + "[" + strDatabaseName?.Replace("]", "]]") + "]" + ";";
                // Base tables and views in the given schema both count as a match. UNION merges
                // duplicate names from the branches, so a match comes back as one TABLE_NAME row.
                objDbCmd.CommandText = strDBContext + Environment.NewLine +
                                       "SELECT TABLE_NAME" + Environment.NewLine +
                                       "  FROM INFORMATION_SCHEMA.TABLES" + Environment.NewLine +
                                       " WHERE TABLE_SCHEMA = '" + strSchemaLiteral + "'" + Environment.NewLine +
                                       "   AND TABLE_NAME = '" + strTableLiteral + "'" + Environment.NewLine +
                                       "   AND TABLE_TYPE = 'BASE TABLE'" + Environment.NewLine +
                                       "UNION" + Environment.NewLine +
                                       "SELECT TABLE_NAME" + Environment.NewLine +
                                       "  FROM INFORMATION_SCHEMA.TABLES" + Environment.NewLine +
                                       " WHERE TABLE_SCHEMA = '" + strSchemaLiteral + "'" + Environment.NewLine +
                                       "   AND TABLE_TYPE = 'BASE TABLE'" + Environment.NewLine +
                                       "   AND TABLE_NAME = '" + strTableLiteral + "'" + Environment.NewLine +
                                       "UNION" + Environment.NewLine +
                                       "SELECT TABLE_NAME" + Environment.NewLine +
                                       "  FROM INFORMATION_SCHEMA.TABLES" + Environment.NewLine +
                                       " WHERE TABLE_SCHEMA = '" + strSchemaLiteral + "'" + Environment.NewLine +
                                       "   AND TABLE_NAME = '" + strTableLiteral + "'" + Environment.NewLine +
                                       "   AND TABLE_TYPE = 'VIEW'" + Environment.NewLine +
                                       "UNION" + Environment.NewLine +
                                       "SELECT TABLE_NAME" + Environment.NewLine +
                                       "  FROM INFORMATION_SCHEMA.TABLES" + Environment.NewLine +
                                       " WHERE TABLE_SCHEMA = '" + strSchemaLiteral + "'" + Environment.NewLine +
                                       "   AND TABLE_TYPE = 'VIEW'" + Environment.NewLine +
                                       "   AND TABLE_NAME = '" + strTableLiteral + "'";
                using (IDataReader objSQLDataReader = objDbCmd.ExecuteReader())
                {
                    while (objSQLDataReader.Read())
                    {
                        // Any non-null TABLE_NAME means the table or view exists; with no rows
                        // bRet stays false.
                        if (objSQLDataReader["TABLE_NAME"] != DBNull.Value)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
                objDbCmd.Close();
                return bRet;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Exception occurred while attempting to fetch database metadata";
                // As with the database check, a caller gets false both for "does not exist" and
                // for an error, and only the error message tells them apart.
                return false;
            }
        }
    }
}
