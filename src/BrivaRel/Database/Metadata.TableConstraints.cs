/*
 * Builds a list of constraint flags for each column of one table. It first runs a catalog query
 * that joins index, column and foreign-key views, and adds one entry per row. It then reads the
 * table's check definitions and sets HasCheck on any listed column whose bracketed name is
 * directly followed by " LIKE". The same command object serves both queries and is closed at the
 * end. Errors come back through strErrorMessage: a SqlException on the first read keeps the rows
 * gathered so far and skips the check step, while any other exception gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        /// <summary>
        /// strErrorMessage must be non-null on entry, because its Length is read later; a null
        /// reaches the outer catch and gives an empty list. A non-empty value on entry skips the
        /// check step.
        /// </summary>
        public static List<ColumnConstraintInfo> GetTableConstraints(string strDatabaseName, string strSchemaName, string strTableName, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            SSDbCommand objSQLCommand = null;
            try
            {
                // Created inside the try so that a failing constructor leaves the variable null,
                // which the outer catch tests before closing.
                objSQLCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                List<ColumnConstraintInfo> lstConstraints = new List<ColumnConstraintInfo>();

                //--For indexes MSSS is like [MySchemaName].[MyTableName].[MyIndex], while CORE is one level less: [MySchemaName].[MyTableName], just 2 levels
                string strSys = objDBConnection.ServerEdition == SQLServerEditions.SQL_Azure ? "" : "[" + EscapeSqlIdentifier(strDatabaseName) + "].";
                // Only columns that belong to some index produce rows, and a column gets one row
                // for each index it is in. For example, a column in two indexes gives two entries.
                // isUnique is 'False' for primary-key indexes. In the OBJECT_ID argument, names
                // have ] doubled and then ' doubled, because they sit inside a string literal: a
                // table named O'x]y becomes [O''x]]y].
                objSQLCommand.CommandText = "select " + Environment.NewLine +
                "co.name as columnName" + Environment.NewLine +
                ", CASE WHEN i.is_unique = 1 AND i.is_primary_key = 0 THEN 'True' \r\nELSE 'False' END as isUnique " + Environment.NewLine +
                ", CASE WHEN fk.constraint_column_id is not null THEN 'True' ELSE 'False' END as isForeignKey" + Environment.NewLine +
                "from " + strSys + "sys.indexes i " + Environment.NewLine +
                "inner join " + strSys + "sys.index_columns ic " + Environment.NewLine +
                "on i.index_id=ic.index_id and i.object_id=ic.object_id" + Environment.NewLine +
                "inner join " + strSys + "sys.columns co" + Environment.NewLine +
                "on ic.object_id = co.object_id and co.column_id = ic.column_id" + Environment.NewLine +
                "OUTER apply (" + Environment.NewLine +
                "SELECT TOP 1 constraint_column_id" + Environment.NewLine +
                "FROM " + strSys + "sys.foreign_key_columns FKC" + Environment.NewLine +
                "WHERE FKC.parent_object_id = ic.object_id" + Environment.NewLine+
                "AND FKC.parent_column_id = ic.column_id) fk" + Environment.NewLine+
                "where " + Environment.NewLine +
                "i.object_id = OBJECT_ID('" + strSys.Replace("'", "''") + "[" + EscapeSqlIdentifier(strSchemaName).Replace("'", "''") + "].[" + EscapeSqlIdentifier(strTableName).Replace("'", "''") + "]');";
                try
                {
                    using (IDataReader objReader = objSQLCommand.ExecuteReader())
                    {
                        while (objReader.Read())
                        {
                            ColumnConstraintInfo objLocalConstraintObj = new ColumnConstraintInfo();
                            //grab database column name
                            if (objReader["columnName"] != System.DBNull.Value)
                            {
                                objLocalConstraintObj.DatabaseColumnName = objReader["columnName"].ToString();
                            }
                            //it's a unique column
                            if (objReader["isUnique"] != System.DBNull.Value)
                            {
                                // bool.Parse accepts the 'True' and 'False' text that the CASE
                                // expressions produce.
                                objLocalConstraintObj.IsUnique = bool.Parse(objReader["isUnique"].ToString());
                            }
                            //it's a foreign key
                            if (objReader["isForeignKey"] != System.DBNull.Value)
                            {
                                objLocalConstraintObj.IsForeignKey = bool.Parse(objReader["isForeignKey"].ToString());
                            }
                            lstConstraints.Add(objLocalConstraintObj);
                        }
                    }
                }
                catch (SqlException objException)
                {
                    // Only the first server error is logged and reported. The message set here
                    // also makes the check step below be skipped.
                    LogHandler.LogInfoLevelHigh("SQL message: " + System.Environment.NewLine + "line number " + objException.Errors[0].LineNumber + ": " + System.Environment.NewLine + objException.Errors[0].Message + System.Environment.NewLine, MethodBase.GetCurrentMethod().Name);
                    strErrorMessage = "Error occurred in getting metadata from the current table, please make sure you have the required permissions to create and modify databases and tables (" + System.Environment.NewLine + System.Environment.NewLine + "line number " + objException.Errors[0].LineNumber + ": " + System.Environment.NewLine + objException.Errors[0].Message;
                }
                //there was an error, go no further
                if (strErrorMessage.Length == 0)
                {
                    // Passes the same open command object, so it has to stay open until the Close
                    // below.
                    List<string> lstCheckDefinitions = GetTableCheckDefinitions(strDatabaseName, strSchemaName, strTableName, ref strErrorMessage, objSQLCommand, objDBConnection.ServerEdition);
                    //there was an error, go no further
                    if (strErrorMessage.Length == 0)
                    {
                        // Matches a bracketed name followed by a space and LIKE, leaving LIKE out
                        // of the match. For example, "([Code] LIKE 'A%')" yields "[Code]", which
                        // can then be compared with a bracketed column name.
                        System.Text.RegularExpressions.Regex regExp1 = new Regex(@"\[[^]]+\](?=\x20LIKE)");
                        foreach (string strCheckDef in lstCheckDefinitions)
                        {
                            MatchCollection colMatches = regExp1.Matches(strCheckDef);
                            if (colMatches.Count > 0)
                            {
                                foreach (var strCol in colMatches)
                                {
                                    //we look up each match to see if we have such a column in the metadata and if it wasn't set as constrained previously
                                    var objConstraintFound = lstConstraints.Where(col => "[" + col.DatabaseColumnName + "]" == strCol.ToString()).FirstOrDefault();
                                    //only for Tables in SQL we will add the check constraint for a column 
                                    if (objConstraintFound != null)
                                    {
                                        if (objConstraintFound.HasCheck == false)
                                        {
                                            objConstraintFound.HasCheck = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // This close covers the success path and the path after the handled SqlException.
                // The outer catch does its own close.
                objSQLCommand.Close();
                return lstConstraints;
            }
            catch (Exception objException)
            {
                LogHandler.LogError(objException.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Error occurred in getting metadata from the current table, please make sure you have the required permissions to create and modify databases and tables" +
                    System.Environment.NewLine + System.Environment.NewLine + objException.Message;
                // The command is null here when its constructor threw.
                if (objSQLCommand != null)
                    objSQLCommand.Close();
                return new List<ColumnConstraintInfo>();
            }
        }

        /// <summary>
        /// Doubling ] keeps the name one bracketed identifier, so a]b becomes a]]b. A null name
        /// becomes an empty string.
        /// </summary>
        private static string EscapeSqlIdentifier(string strName)
        {
            return strName == null ? "" : strName.Replace("]", "]]");
        }
    }
}
