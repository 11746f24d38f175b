/*
 * Lists the databases on a SQL Server and the tables and views of one database, each by running a
 * query through an SSDbCommand built from the given connection and password. Both static methods
 * report failure the same way: they log the exception, write a readable message into the ref
 * string and return a list instead of throwing. GetDatabases gives an empty list on any error.
 * GetDatabaseTables keeps the rows read before a SqlException and empties the list only for other
 * exceptions. Callers of GetDatabaseTables should check the message string, since a non-empty list
 * can still come with an error.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        public Metadata()
        {
        }

        /// <summary>
        /// Returns the database names in the order the query sorts them, with an optional
        /// placeholder first. The message is written only on failure, so on success it keeps
        /// whatever the caller passed in.
        /// </summary>
        public static List<string> GetDatabases(ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword, bool AddSelectItem)
        {
            try
            {
                var dbCommandWrapper = new SSDbCommand(objDBConnection, strSQLPassword);
                var names = new List<string>();
                // The placeholder goes ahead of the sorted names, so with AddSelectItem set the
                // real names start at index 1.
                if (AddSelectItem)
                {
                    names.Add("--Please select--");
                }
                dbCommandWrapper.CommandText = "SELECT name FROM master.dbo.sysdatabases ORDER BY name;";
                using (var dataReader = dbCommandWrapper.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Rows whose name is NULL are skipped rather than added as empty strings.
                        if (dataReader["name"] != DBNull.Value)
                        {
                            string item = dataReader["name"].ToString();
                            names.Add(item);
                        }
                    }
                }
                dbCommandWrapper.Close();
                return names;
            }
            catch (SqlException ex)
            {
                LogHandler.LogInfoLevelHigh("BrivaRel Error Line: " + ex.Errors[0].LineNumber + " Error: " + ex.Errors[0].Message + ".", MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Sql Exception caught in BrivaRel while reading database names" + Environment.NewLine + Environment.NewLine
                  + "BrivaRel Error Line: " + Environment.NewLine
                  + ex.Errors[0].Message;
                // On failure the list is empty even when AddSelectItem asked for the placeholder.
                return new List<string>();
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Exception caught in BrivaRel while reading database names.";
                return new List<string>();
            }
        }       

        /// <summary>
        /// Returns a label entry followed by the tables and views of the named database, each as a
        /// TableInfo holding schema, name and type.
        /// </summary>
        public static List<TableInfo> GetDatabaseTables(string strDatabaseName, bool IncludeViews, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            try
            {
                var dbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                var tableNames = new List<TableInfo>();

                // The first entry is a label with an empty schema and its Type left at the
                // default. Only its text depends on IncludeViews, since the query below returns
                // views whatever the flag.
                if (IncludeViews)
                {
                    tableNames.Add(new TableInfo { Schema = "", Name = "Views" });
                }
                else
                {
                    tableNames.Add(new TableInfo { Schema = "", Name = "Only Tables Allowed" });
                }
                // Outside Azure the query is prefixed with USE so it runs in the chosen database.
                // Any ] in the name is doubled, e.g. "a]b" gives "USE [a]]b]", so the name cannot
                // close the brackets early. On Azure no prefix is added, and the query runs in the
                // connection's current database.
                var dbprefix = objDBConnection.ServerEdition != SQLServerEditions.SQL_Azure ? "USE [" + (strDatabaseName ?? "").Replace("]", "]]") + "]" : "";
                // Each row gives the schema and the bare name apart, e.g. sales.Orders gives "sales"
                // and "Orders"; the first half lists the tables and the second the views.
                dbCommand.CommandText = dbprefix + Environment.NewLine + @"SELECT 
[TABLE_NAME]
,TABLE_SCHEMA
,TABLE_TYPE
FROM [INFORMATION_SCHEMA].[TABLES]
WHERE TABLE_SCHEMA NOT IN('extsrv_vw','smewatch','sme_ae')
AND TABLE_TYPE LIKE '%T%' AND TABLE_NAME NOT IN (SELECT [name] FROM sys.extended_procedures)
UNION ALL 
SELECT 
[TABLE_NAME]
,TABLE_SCHEMA
,TABLE_TYPE
 FROM INFORMATION_SCHEMA.[TABLES] v
WHERE TABLE_SCHEMA NOT IN('extsrv_vw','smewatch','sme_ae')
AND TABLE_TYPE = 'VIEW' AND TABLE_NAME NOT IN (SELECT [name] FROM sys.extended_procedures)
ORDER BY 1" + Environment.NewLine;
                // A SqlException while reading is handled here. The header and any rows already
                // read are still returned, with the message set. Other exceptions reach the outer
                // catch and give an empty list. The command is closed either way.
                try
                {
                    using (var dataReader = dbCommand.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // A row with a NULL table name is skipped.
                            if (dataReader["TABLE_NAME"] != DBNull.Value)
                            {
                                var tiv = new TableInfo();
                                tiv.Schema = dataReader["TABLE_SCHEMA"].ToString();
                                tiv.Name = dataReader["TABLE_NAME"].ToString();
                                // The type text is BASE TABLE or VIEW.
                                tiv.Type = dataReader["TABLE_TYPE"].ToString() == "VIEW" ? TableType.View : TableType.Table;
                                tableNames.Add(tiv);
                            }
                        }
                    }
                }
                catch (SqlException ex)
                {
                    LogHandler.LogInfoLevelHigh("BrivaRel Error Line: " + ex.Errors[0].LineNumber + " Error: " + ex.Errors[0].Message + ".", MethodBase.GetCurrentMethod().Name);
                    strErrorMessage = "A Sql Exception was caught while reading database tables." + Environment.NewLine + Environment.NewLine
                      + "BrivaRel Error Line: " + ex.Errors[0].LineNumber + "." + Environment.NewLine
                      + ex.Errors[0].Message;
                }
                finally
                {
                    dbCommand.Close();
                }
                return tableNames;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Exception caught in BrivaRel while reading table names.";
                // A failure that is not a SqlException raised while reading lands here. This
                // includes a SqlException thrown while building the command, before the inner try.
                // It discards the label too and returns an empty list.
                return new List<TableInfo>();
            }
        }
    }
}
