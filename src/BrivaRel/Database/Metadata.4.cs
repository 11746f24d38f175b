/*
 * Reads, for one table, which columns carry unique constraints, unique non-primary-key indexes or
 * foreign keys, by running one UNION query against the SQL Server catalog, then flags the columns
 * named in the table's check constraint definitions. GetTableConstraints builds and runs that
 * query on an SSDbCommand, then hands the same command to GetTableCheckDefinitions and matches
 * bracketed names in each returned definition against the list. Failures are reported through the
 * ref error message instead of being thrown, and the caller must pass it in as an empty string,
 * because each later step runs only while its length is zero.
 */
using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Data.Schema.ScriptDom;
using Microsoft.Data.Schema.ScriptDom.Sql;
using Microsoft.Data.SqlClient;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using QlmLicenseLib;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Serialization;
using BrivaRel.SSExcel;
using BrivaRel.SSExcel.Menu;
using BrivaRel.SSExcel.SpreadsheetList;
using BrivaRel.SSExcel.Worksheet;
using BrivaRel.SSExcel.WorksheetTableList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.PerformanceData;
using System.IO.Compression;
using System.Linq;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        #region public methods

        /// <summary>
        /// Returns one ColumnConstraintInfo per result row, so a column that is both unique and a
        /// foreign key appears twice, once with each flag. Returns an empty list when an unexpected
        /// exception occurs.
        /// </summary>
        public static List<ColumnConstraintInfo> GetTableConstraints(string strDatabaseName, string strSchemaName,
                                                                string strTableName, 
                                                                ref string strErrorMessage,
                                                                SSDBConnection objDBConnection, string strSQLPassword)
        {
            // Declared outside the try so the catch block can still close the command if
            // construction or execution fails part way.
            SSDbCommand objDBCmd = null;
            try
            {

                objDBCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                List<ColumnConstraintInfo> lstColumnConstraints = new List<ColumnConstraintInfo>();

                // Doubling single quotes lets a name sit inside a T-SQL string literal, so O'Neil
                // becomes O''Neil; a null name becomes an empty string.
                string strSafeTableName = (strTableName ?? "").Replace("'", "''");
                string strSafeSchemaName = (strSchemaName ?? "").Replace("'", "''");

                // Azure Synapse gets no database prefix; elsewhere a closing bracket is doubled
                // inside the brackets, so Sales]x becomes [Sales]]x].
                string strDatabasePrefix = objDBConnection.ServerEdition == ServerEditions.AzureSynapseAnalyticsServerEdition ? "" : "[" + (strDatabaseName ?? "").Replace("]", "]]") + "].";
                // The names below without that prefix, OBJECT_NAME, OBJECT_SCHEMA_NAME and the check
                // definitions read next on this command resolve in the database made current by USE.
                string strUseDatabase = objDBConnection.ServerEdition == ServerEditions.AzureSynapseAnalyticsServerEdition ? "" : "USE [" + (strDatabaseName ?? "").Replace("]", "]]") + "];" + System.Environment.NewLine;

                // The first branch reads legacy sysconstraints rows marked as unique constraints,
                // the second reads unique indexes that are not primary keys, and the third reads
                // the table's own foreign key columns. UNION drops identical rows, so a column
                // covered by both a unique constraint and its backing unique index yields a single
                // row.
                objDBCmd.CommandText = strUseDatabase + "SELECT [column].name as [Name], object_name([constraint].id) schemaname, 1 AS IsUnique, 0 AS IsForeignKey" + System.Environment.NewLine +
                                    "FROM " + strDatabasePrefix + "[sys].[sysconstraints] as [constraint]" + System.Environment.NewLine +
                                    "JOIN syscolumns [column] on [column].colid = [constraint].colid and [column].id = [constraint].id" + System.Environment.NewLine +
                                    "JOIN sysobjects object on [constraint].constid = object.id" + System.Environment.NewLine +
                                    "WHERE OBJECT_NAME([constraint].id) = '" + strSafeTableName + "'" + System.Environment.NewLine +
                                    "AND OBJECT_SCHEMA_NAME([constraint].id) = '" + strSafeSchemaName + "'" + System.Environment.NewLine +
                                    "AND OBJECTPROPERTY([constraint].constid, N'IsUqCnst') = 1" + System.Environment.NewLine + //'Unique constraint
                                    "AND OBJECTPROPERTY([constraint].id, N'IsMSShipped') = 0" + System.Environment.NewLine +
                                    "UNION" + System.Environment.NewLine +
                                    "SELECT c.name as [Name], object_name(ic.object_id) schemaname, 1 AS IsUnique, 0 AS IsForeignKey" + System.Environment.NewLine +
                                    "FROM [sys].[indexes] i JOIN [sys].[index_columns] ic ON i.object_id = ic.object_id AND i.index_id = ic.index_id" + System.Environment.NewLine +
                                    "JOIN [sys].[columns] c ON ic.object_id = c.object_id AND c.column_id = ic.column_id" + System.Environment.NewLine +
                                    "WHERE OBJECT_NAME(i.object_id) = '" + strSafeTableName + "'" + System.Environment.NewLine +
                                    "AND OBJECT_SCHEMA_NAME(i.object_id) = '" + strSafeSchemaName + "'" + System.Environment.NewLine +
                                    "AND i.is_unique = 1" + System.Environment.NewLine +
                                    "AND i.is_primary_key = 0" + System.Environment.NewLine +
                                    "UNION" + System.Environment.NewLine +
                                    "SELECT column_empa.name as [Name], object_name(fk.parent_object_id) schemaname, 0 As IsUnique, 1 AS IsForeignKey" + System.Environment.NewLine +
                                    "FROM sys.foreign_keys as [fk] JOIN sys.foreign_key_columns as [fkc] on fkc.constraint_object_id = fk.object_id" + System.Environment.NewLine +
                                    "JOIN sys.columns as [column_empa] on column_empa.column_id = fkc.parent_column_id and column_empa.object_id = fk.parent_object_id" + System.Environment.NewLine +
                                    "WHERE OBJECT_NAME(fk.parent_object_id) = '" + strSafeTableName + "'" + System.Environment.NewLine +
                                    "AND OBJECT_SCHEMA_NAME(fk.parent_object_id) = '" + strSafeSchemaName + "'" + System.Environment.NewLine; 

                try
                {
                    using (IDataReader reader = objDBCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            //Adds constraints string linked to a column into a list of colmumn names and type.   
                            ColumnConstraintInfo objColInfo = new ColumnConstraintInfo();
                            
                            // A NULL value leaves the property at its default instead of being
                            // read.
                            if (reader["Name"] != DBNull.Value)
                                objColInfo.DatabaseColumnName = reader["Name"].ToString();
                            if (reader["IsUnique"] != DBNull.Value)
                                objColInfo.IsUnique = bool.Parse(reader["IsUnique"].ToString());
                            if (reader["IsForeignKey"] != DBNull.Value)
                                objColInfo.IsForeignKey = bool.Parse(reader["IsForeignKey"].ToString());

                            lstColumnConstraints.Add(objColInfo);
                        }
                    }
                }
                catch (Microsoft.Data.SqlClient.SqlException sqlEx)
                {
                    //Log the error
                    LogHandler.LogInfoLevelHigh("SQL Error: Line " + sqlEx.Errors[0].LineNumber + " " + sqlEx.Errors[0].Message, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    // Only the first SQL error is reported. Setting the message here skips the
                    // check-constraint step, but whatever rows were read before the error are
                    // still returned below.
                    strErrorMessage = "Error: Getting table metadata failed. " + System.Environment.NewLine +  System.Environment.NewLine +
                                        " Line " + sqlEx.Errors[0].LineNumber + " " + System.Environment.NewLine + sqlEx.Errors[0].Message;
                }

                // Check definitions are read only if the main query succeeded.
                if (strErrorMessage.Length == 0)
                {

                    //Now read the check constraints
                    List<string> lstCheckDefs = GetTableCheckDefinitions(strDatabaseName, strSchemaName, strTableName,
                                                                        ref strErrorMessage, objDBCmd, objDBConnection.ServerEdition);

                    // GetTableCheckDefinitions reuses this command and may set the error message;
                    // in that case no HasCheck flags are set, yet the list is still returned.
                    if (strErrorMessage.Length == 0)
                    {
                        // Captures the text inside each bracketed name of a
                        // definition, so "([Qty]>(0))" yields "Qty".
                        var regexItem = new System.Text.RegularExpressions.Regex("(?<=(\\[))(.*?)(?=(\\]))");

                        foreach (string strCheckDef in lstCheckDefs)
                        {
                            // A definition such as ([Start]<[End]) yields two matches, Start and
                            // End, and each of these columns is flagged.
                            System.Text.RegularExpressions.MatchCollection matches = regexItem.Matches(strCheckDef);

                            if (matches.Count > 0)
                            {
                                // A name that matches no listed column is ignored. HasCheck is
                                // therefore only set on columns that already have a unique or
                                // foreign key entry.
                                foreach (var colName in matches)
                                {
                                    //find the ColumnConstraintInfo with the colName
                                    ColumnConstraintInfo objCol = lstColumnConstraints.Where(x => x.DatabaseColumnName == colName.ToString()).FirstOrDefault();
                                    // FirstOrDefault returns only the first entry with that name.
                                    // For a column listed twice, say once as unique and once as a
                                    // foreign key, only the earlier entry gets HasCheck.
                                    if (objCol != null)
                                    {
                                        if (objCol.HasCheck == false)
                                            objCol.HasCheck = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // On the normal path the command is closed here before returning. The catch block
                // below closes it on the failure path.
                objDBCmd.Close();
                return lstColumnConstraints;

            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full details, and the caller gets a
                // shorter message built from ex.Message.
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Error: Getting column constraints failed." + System.Environment.NewLine + System.Environment.NewLine + ex.Message;
                if (objDBCmd != null)
                    objDBCmd.Close();
            }

            // Partial results are discarded on this path, unlike after a SqlException from the
            // main query.
            return new List<ColumnConstraintInfo>();
        }
        #endregion
    }

}
