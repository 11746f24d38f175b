/*
 * Reads SQL Server catalog metadata, listing the databases on a server and the user tables and
 * views in one database. Each static method builds its own SSDbCommand from the given connection
 * and password, runs one query and reads the rows into a list. A header entry, if one is added,
 * goes first. Failures do not throw: they are logged, reported through the ref error string and
 * answered with a list. The ref string is only assigned on failure, so callers should clear it
 * beforehand if they test it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;

namespace BrivaRel.Database {
    public partial class Metadata {
        public Metadata() { }

        /// <summary>
        /// Returns every database name from sys.databases, with the literal "SELECT" first when
        /// AddSelectItem is true, so a three-database server gives four items.
        /// </summary>
        public static List<string> GetDatabases(ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword, bool AddSelectItem) {
            try {
                SSDbCommand objSdc = new SSDbCommand(objDBConnection, strSQLPassword);
                List<string> lstDatabases = new List<string>();

                if (AddSelectItem) {
                    lstDatabases.Add("SELECT");
                }
                // The trailing SQL comment marker is part of the command text sent to the server.
                objSdc.CommandText = "SELECT name FROM sys.databases -- [BYPASSQUERYINTERCEPT]";
                try {
                    using (IDataReader ccReaderSdc = objSdc.ExecuteReader()) {
                        while (ccReaderSdc.Read()) {
                            // Rows whose name is NULL are skipped rather than added as empty
                            // strings.
                            if (ccReaderSdc["name"] != DBNull.Value) {
                                string strDatabaseName = ccReaderSdc["name"].ToString();
                                lstDatabases.Add(strDatabaseName);
                            }
                        }
                    }
                }
                finally {
                    // Closing in finally releases the command even when reading throws, before the
                    // outer catch handles the exception.
                    objSdc.Close();
                }
                return lstDatabases;
            }
            catch(SqlException sqle) {
                // Only the first server error is logged and shown, with its line number and
                // message.
                LogHandler.LogInfoLevelHigh(
                    "SSEXCEPTION_" +
                    sqle.Errors[0].LineNumber.ToString() + "_" +
                    sqle.Errors[0].Message + 
                    "_",
                    System.Reflection.MethodBase.GetCurrentMethod().Name
                );
                strErrorMessage =
                    "COULD_NOT_GET_DATABASES" +
                    Environment.NewLine +
                    Environment.NewLine +
                    "SERVER_MSG" +
                    Environment.NewLine +
                    sqle.Errors[0].Message;

                // The list returned here is empty, without the "SELECT" item, so callers cannot
                // treat the first entry as always being the placeholder.
                return new List<string>();
            }
            catch(Exception e) {
                LogHandler.LogError(e.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "COULD_NOT_GET_DATABASES";
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns a header entry followed by the user tables and views of one database, ordered by
        /// schema, then views before tables, then name.
        /// </summary>
        public static List<TableInfo> GetDatabaseTables(string strDatabaseName, bool IncludeViews, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword) {
            try {
                SSDbCommand objSdc = new SSDbCommand(objDBConnection, strSQLPassword);
                List<TableInfo> lstTables = new List<TableInfo>();

                // IncludeViews only picks the header's label; the query text built below is the
                // same either way.
                if (IncludeViews) {
                    lstTables.Add(new TableInfo() { Schema = "", Name = "TABLES_VIEWS" });
                }
                else {
                    lstTables.Add(new TableInfo() { Schema = "", Name = "TABLES" });
                }
                // The USE statement is left out on Azure SQL and used on other editions. Closing
                // brackets are doubled so the name stays inside one bracketed identifier, so a]b
                // becomes USE [a]]b]. A null name yields USE [].
                string strUseCommand = (objDBConnection.ServerEdition == SQLServerEditions.SQL_Azure) ? "" : "USE [" + (strDatabaseName ?? "").Replace("]", "]]") + "]";

                // Each SELECT writes the enum member's name as a string in the type column so that
                // Enum.Parse below can turn it back into a TableType. System objects are filtered
                // out by is_ms_shipped = 0.
                objSdc.CommandText = 
                    strUseCommand + Environment.NewLine +
                    " SELECT " + Environment.NewLine +
                    "    t.name as [name], " + Environment.NewLine +
                    "    '" + TableType.Table.ToString() + "' as [type], " + Environment.NewLine +
                    "    DB_NAME() as [database], " + Environment.NewLine +
                    "    par.name as [schema], " + Environment.NewLine +
                    "    '" + TableType.Table.GetDescription() + "' as [type_description] " + Environment.NewLine +
                    "FROM sys.tables t " + Environment.NewLine +
                    "JOIN sys.schemas par " + Environment.NewLine +
                    "    ON (SCHEMA_NAME(t.schema_id) = par.name) " + Environment.NewLine +
                    "WHERE t.is_ms_shipped = 0 " + Environment.NewLine +
                    "UNION ALL " + Environment.NewLine +
                    " SELECT " + Environment.NewLine +
                    "    t.name as [name], " + Environment.NewLine +
                    "    '" + TableType.View.ToString() + "' as [type], " + Environment.NewLine +
                    "    DB_NAME() as [database], " + Environment.NewLine +
                    "    par.name as [schema], " + Environment.NewLine +
                    "    '" + TableType.View.GetDescription() + "' as [type_description] " + Environment.NewLine +
                    "FROM sys.views t " + Environment.NewLine +
                    "JOIN sys.schemas par " + Environment.NewLine +
                    "    ON (SCHEMA_NAME(t.schema_id) = par.name) " + Environment.NewLine +
                    "WHERE t.is_ms_shipped = 0 " + Environment.NewLine +
                    "ORDER BY par.name, type desc, t.name -- [BYPASSQUERYINTERCEPT]" + Environment.NewLine;

                try {
                    using (IDataReader ccReaderSdc = objSdc.ExecuteReader()) {
                        while (ccReaderSdc.Read()) {
                            if (ccReaderSdc["name"] != DBNull.Value) {
                                TableInfo ti = new TableInfo();
                                ti.Schema = ccReaderSdc["schema"].ToString();
                                ti.Name = ccReaderSdc["name"].ToString();

                                // Enum.Parse relies on the type column matching a TableType member
                                // name exactly, which the two literals in the query guarantee.
                                ti.Type = (TableType)Enum.Parse(typeof(TableType), ccReaderSdc["type"].ToString());

                                lstTables.Add(ti);
                            }
                        }
                    }
                }
                catch (SqlException sqle) {
                    LogHandler.LogInfoLevelHigh(
                        "SSEXCEPTION_" +
                        sqle.Errors[0].LineNumber.ToString() + "_" +
                        sqle.Errors[0].Message +
                        "_",
                        System.Reflection.MethodBase.GetCurrentMethod().Name
                    );
                    // The message puts the server's line number between the "SERVER_MSG" and
                    // "LINE_SUFFIX" texts, ahead of the server message.
                    strErrorMessage = 
                        "COULD_NOT_GET_TABLES" + 
                        Environment.NewLine + 
                        Environment.NewLine + 
                        "SERVER_MSG" +
                        sqle.Errors[0].LineNumber.ToString() +
                        "LINE_SUFFIX" +
                        Environment.NewLine +
                        sqle.Errors[0].Message;
                }

                objSdc.Close();

                return lstTables;
            }
            catch (Exception e) {
                LogHandler.LogError(e.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "COULD_NOT_GET_TABLES";
                return new List<TableInfo>();
            }
        }
    }
}
