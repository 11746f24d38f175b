/*
 * Checks a SQL Server database for three things: whether a database exists, whether a table
 * exists, and whether a set of columns holds duplicate rows. Each public method builds its own
 * SSDbCommand from the connection and password and runs one statement. It reads the result, then
 * closes the command. Errors do not propagate: they are logged, reported through the ref message
 * and turned into false or an empty list. Names are written into the SQL text, so they go through
 * EscapeIdentifier inside brackets or EscapeLiteral inside quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime;
 
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using Path = System.IO.Path;

namespace BrivaRel.Database
{
    public partial class Metadata
    {

        /// <summary>
        /// Returns one entry for each group of values in lstColumnsToBeUnique that occurs more than
        /// once, with each entry holding that group's values in column order. An empty list means
        /// either no duplicates or an error, so callers must also check strErrorMsg.
        /// </summary>
        public static List<List<string>> AreTableRowsUnique(string strDatabaseName, string strSchemaName, string strTableName, List<string> lstColumnsToBeUnique, SSDBConnection objDBConnection, string strSQLPassword, ref string strErrorMsg, int LimitNumberOfRows = 0, string strWHEREClause = "")
        {
            List<List<string>> lst = new List<List<string>>();
            try
            {
                SSDbCommand dbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // Each name is escaped and bracketed, e.g. ["Id", "a]b"] gives "[Id],[a]]b]". The
                // same text serves as the select list and the GROUP BY list.
                string strColumns = "[" + string.Join("],[", lstColumnsToBeUnique.Select(EscapeIdentifier)) + "]";
                string useDB;
                // USE is left out on Azure SQL Database, which does not switch databases that way;
                // the three-part FROM name still names the table.
                if (SQLServerEditions.SQL_Azure != objDBConnection.ServerEdition)
                {
                    useDB = "USE [" + EscapeIdentifier(strDatabaseName) + "]";
                } else {
                    useDB = "";
                }

                // TOP limits how many duplicate groups come back, not how many rows are scanned.
                // strWHEREClause is inserted as given, without escaping.
                dbCommand.CommandText =
                  useDB + Environment.NewLine
                + "SELECT" + (LimitNumberOfRows == 0 ? "" : " TOP " + LimitNumberOfRows.ToString()) + " "
                + strColumns + " " + Environment.NewLine
                + "FROM [" + EscapeIdentifier(strDatabaseName) + "].[" + EscapeIdentifier(strSchemaName) + "].[" + EscapeIdentifier(strTableName) + "]" + Environment.NewLine +
                 (strWHEREClause.Length>0 ?  " WHERE " + strWHEREClause + " " + Environment.NewLine : "") 
                + " GROUP BY "
                + strColumns
                + " HAVING COUNT(*) > 1";

                try
                {
                    using (IDataReader dr = dbCommand.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            List<string> listEntries = new List<string>();
                            foreach (string strColumn in lstColumnsToBeUnique)
                            {
                                // A NULL value becomes "", so a NULL group and an empty-string
                                // group look the same to the caller.
                                if (dr[strColumn] != System.DBNull.Value)
                                {
                                    listEntries.Add(dr[strColumn].ToString());
                                }
                                else
                                {
                                    listEntries.Add("");
                                }
                            }
                            lst.Add(listEntries);
                        }
                    }
                    dbCommand.Close();
                    return lst;
                }
                catch (SqlException ex)
                {
                    // Only the first server error is used, with its batch line number; on this
                    // path the list may already hold groups read before the failure.
                    strErrorMsg = "Error in the unique check constraint on the line " +
                         ex.Errors[0].LineNumber
                       + ". "
                       + " Error: "
                       + ex.Errors[0].Message + ",";

                    LogHandler.LogInfoLevelHigh(strErrorMsg, MethodInfo.GetCurrentMethod().Name);
                }
                dbCommand.Close();
                return lst;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null column list, gives this fixed message and the
                // list as built so far.
                strErrorMsg = "Invalid constraint";
                LogHandler.LogError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                return lst;
            }
        }

        /// <summary>
        /// DB_ID returns NULL both when the database is missing and when the login can't see it, so
        /// false covers both cases. An exception also gives false, with the message set.
        /// </summary>
        public static bool DoesDatabaseExists(string strDatabaseName, ref string strErrorMessage, 
            SSDBConnection objDBConnection, string strSQLPassword )
        {
            try
            {
                bool bolIsValid = false;
                SSDbCommand dbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                dbCommand.CommandText = "SELECT DB_ID('" + EscapeLiteral(strDatabaseName) + "') AS [DB_ID()];";
                try
                {
                using (IDataReader dr = dbCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        if (dr["DB_ID()"] != System.DBNull.Value)
                        {
                            bolIsValid = true;
                        }
                        else
                        {
                            bolIsValid = false;
                        }
                    }
                }
                }
                finally
                {
                    // The command is closed whether or not reading fails, before the outer catch
                    // logs the error.
                    dbCommand.Close();
                }
                return bolIsValid;

            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                strErrorMessage = "The database either doesn't exist of you don't have permission to view it.";
                return false;
            }
        }

        /// <summary>
        /// Returns true when the table resolves under any of the names tried by the batch below.
        /// The schema argument is only used in the last attempt.
        /// </summary>
        public static bool DoesTableExists(string strDatabaseName,
                                              string strSchemaName, string strTableName,
                                              ref string strErrorMessage, SSDBConnection objDBConnection,
                                              string strSQLPassword)
        {
            try
            {
                SSDbCommand dbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                bool bolIsValid = false;
                string useDB;
                if (SQLServerEditions.SQL_Azure!=objDBConnection.ServerEdition)
                {
                    useDB = "USE [" + EscapeIdentifier(strDatabaseName) + "]";
                } else {
                    useDB = "";
                }

                //Check for table existance

                dbCommand.CommandText =
                     useDB + Environment.NewLine +
                     "Declare @tabeExists int = 0;" + Environment.NewLine +
                     "SET @tabeExists = OBJECT_ID(N'dbo." + EscapeLiteral(strTableName) + @"') ; " + Environment.NewLine +
                     " IF(@tabeExists IS NOT null ) BEGIN SELECT 1 AS DOESTABLEEXIST END" + Environment.NewLine +
                     "ELSE  BEGIN" + Environment.NewLine +
                     "SET @tabeExists = OBJECT_ID(N'[" + EscapeLiteral(EscapeIdentifier(strDatabaseName)) + "].[dbo]." + EscapeLiteral(strTableName) + @"') ;" + Environment.NewLine +
                     " IF(@tabeExists IS NOT null ) BEGIN SELECT 1 AS DOESTABLEEXIST END" + Environment.NewLine +
                     "ELSE  BEGIN" + Environment.NewLine +
                     "SET @tabeExists = OBJECT_ID(N'[" + EscapeLiteral(EscapeIdentifier(strDatabaseName)) + "].[" + EscapeLiteral(EscapeIdentifier(strSchemaName)) + "]." + EscapeLiteral(strTableName) + @"') ; " + Environment.NewLine +
                     "IF(@tabeExists IS NOT null ) BEGIN SELECT 1 AS DOESTABLEEXIST END" + Environment.NewLine +
                     "ELSE  BEGIN SELECT NULL AS DOESTABLEEXIST END END END;";


                // The batch tries OBJECT_ID on "dbo.table" in the current database, then
                // "[db].[dbo].table", then "[db].[schema].table", and stops at the first hit. It
                // always returns one row: 1 on a hit, NULL otherwise. The table name is escaped
                // only as a literal, not bracketed.
                using (IDataReader dr = dbCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        if (dr["DOESTABLEEXIST"] != System.DBNull.Value)
                        {
                            bolIsValid = true;
                        }
                        else
                        {
                            bolIsValid = false;
                        }
                    }
                }

                dbCommand.Close();
                return bolIsValid;

            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                strErrorMessage = "The target table either doesn't exist of you don't have permission to view it.";
                return false;
            }
        }

        /// <summary>
        /// Doubles "]" so a name can sit inside [ ]; e.g. "a]b" becomes "a]]b". Null comes back as
        /// null.
        /// </summary>
        private static string EscapeIdentifier(string strName)
        {
            return strName == null ? strName : strName.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' literal; e.g. "O'Brien" becomes "O''Brien".
        /// Null comes back as null.
        /// </summary>
        private static string EscapeLiteral(string strValue)
        {
            return strValue == null ? strValue : strValue.Replace("'", "''");
        }

    }
}
