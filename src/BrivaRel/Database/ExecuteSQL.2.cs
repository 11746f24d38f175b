namespace BrivaRel.Database
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Data.SqlClient;
    using BrivaRel.GarvaNor;
    using System.Reflection;
    using System.Data;
    using BrivaRel.GarvaNor.Constants;
    using BrivaRel.GarvaNor.Enums;

    /// <summary>
    /// Static entry points that run one statement through SSDbCommand inside its own transaction
    /// and report the outcome to the caller through ref parameters.
    /// </summary>
    public class ExecuteSQL
    {
        /// <summary>
        /// Execute a T-SQL/ PL-SQL query returning no data
        /// </summary>
        /// <param name="strSQLQuery">The passed SQL statement is executed only if is has been prevalidated. Only DML/ DDL statement without semicolon (or delimiter set by the user) at the end of the query</param>
        /// <param name="strExecutionMessage">If no data is being returned then informative (how many rows affected) or error message (which error occurred) is being displayed. The message displayed does not take into account if there has been transaction started as a result of commit being manual</param>
        /// <param name="objDBConnection"></param>
        /// <returns>True if the execution was successful</returns>
        public static bool ExecuteSQLNonQuery(string strSQLQuery, ref string strExecutionMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            SSDbCommand objSSOracleCommand = null;
            try
            {
                objSSOracleCommand = new SSDbCommand(objDBConnection, strSQLPassword);

                // The commit runs only after ExecuteNonQuery returns, so a SqlException leaves
                // nothing committed and reaches the rollback below.
                objSSOracleCommand.BeginTransaction();
                objSSOracleCommand.CommandText = strSQLQuery;

                // Execute non query
                int iTotalAffectedRows = objSSOracleCommand.ExecuteNonQuery();

                objSSOracleCommand.CommitTransaction();

                // A non-empty Result from the command replaces the rows-affected message entirely.
                if (objSSOracleCommand.Result.Length == 0)
                    strExecutionMessage = DateTime.Now.ToShortTimeString() + " : " + Environment.NewLine +
                                          Environment.NewLine +
                                          iTotalAffectedRows +
                                          MessageConstants.TEXT_ROW_AFFECTED;
                else
                    strExecutionMessage = objSSOracleCommand.Result;

                return true;
            }
            catch (SqlException exc)
            {
                // Only SqlException is handled here; any other exception propagates to the caller
                // without this rollback.
                if (objSSOracleCommand != null)
                    objSSOracleCommand.RollbackTransaction();

                // Go back to Info level mode - High
                LogHandler.LogInfoLevelHigh(exc.StackTrace, MethodBase.GetCurrentMethod().Name);

                // Write in the execution message the sql error
                strExecutionMessage = MessageConstants.TEXT_SQL_ERROR +
                                      exc.Errors[0].LineNumber +
                                      ": " +
                                      exc.Errors[0].Message +
                                      " " +
                                      SSStringConstants.DOT_AT_THE_END;

                return false;
            }

        }

        /// <summary>
        /// Execute T-SQL/ PL-SQL query returning columns, metadata about columns and data
        /// </summary>
        /// <param name="strSQLQuery">Executable SQL query. SELECT statements are passed to this method</param>
        /// <param name="iTotalNmbrOdReturnedRows">The amount of rows that are being fetched</param>
        /// <param name="objResponse">The response containing columns and data</param>
        /// <param name="strErrorMessage">The error occurred during SQL query stage to SQL table stage</param>
        /// <param name="strCurrentUser">The current user - following VSTO specifications</param>
        /// <param name="objDBConnection">The database connection that will be used to connect to the database</param>
        /// <returns>True if execution has been finished successfully</returns>
        public static bool GetColumnsAndData(string strSQLQuery, int iTotalNmbrOdReturnedRows,
            ref ExecuteSQLQueryResponse objResponse, ref string strErrorMessage, string strCurrentUser,
            SSDBConnection objDBConnection, string strSQLPassword)
        {
            SSDbCommand objSSDBCommand = null;
            try
            {
                objSSDBCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                objSSDBCommand.BeginTransaction();
                objSSDBCommand.CommandText = strSQLQuery;

                // The using block closes the reader before CommitTransaction runs.
                using (IDataReader objReader = objSSDBCommand.ExecuteReader())
                {
                    // Fill header with the columns
                    for (int i = 0; i < objReader.FieldCount; i++)
                    {
                        // ColumnIndex uses the same ordinal as each cell's I, which keeps headers
                        // and cells aligned.
                        objResponse.lstColumns.Add(new SSColumnInfo()
                        {
                            ColumnIndex = i,
                            ColumnName = objReader.GetName(i)
                        });
                    }

                    // Fill in rows...
                    while (objReader.Read())
                    {
                        List<C> objCells = new List<C>();

                        for (int j = 0; j < objReader.FieldCount; j++)
                        {
                            // DBNull.ToString() returns an empty string, so NULL values appear as
                            // blank cells.
                            objCells.Add(new C()
                            {
                                I = j,
                                V = objReader[j].ToString()
                            });
                        }
                        
                        objResponse.lstDataRows.Add(new DCR()
                        {
                            C = objCells
                        });
                    }

                    // Fill in the end of the table with empty rows till the query limit is reached
                    List<C> objEmptyCells = new List<C>();
                    // One padding template with a blank cell for every column, matching the width
                    // of the data rows.
                    for (int i = 0; i < objReader.FieldCount; i++)
                    {
                        objEmptyCells.Add(new C()
                        {
                            I = i,
                            V = String.Empty
                        });
                    }

                    // Example: 10 rows requested and 7 read gives 3 padding rows. If more rows
                    // were read than requested, the value is negative, nothing is added, and the
                    // extra rows are kept.
                    Int32 iEmptyRowsLimit = iTotalNmbrOdReturnedRows - objResponse.lstDataRows.Count;
                    for (int i = 0; i < iEmptyRowsLimit; i++)
                    {
                        // Every padding row references the same cell list, so changing the cells
                        // of one padding row changes them for all padding rows.
                        objResponse.lstDataRows.Add(new DCR()
                        {
                            C = objEmptyCells
                        });
                    }
                }

                // Commit if everything is okay
                objSSDBCommand.CommitTransaction();

                return true;
            }
            catch (SqlException exc)
            {
                if (objSSDBCommand != null)
                    objSSDBCommand.RollbackTransaction();

                // Go back to Info level mode - High
                LogHandler.LogInfoLevelHigh(exc.StackTrace, MethodBase.GetCurrentMethod().Name);

                // Replacing the response discards any columns and rows already added, so the
                // caller never receives a partial result.
                objResponse = new ExecuteSQLQueryResponse();

                // Write in the execution message the sql error
                strErrorMessage = MessageConstants.TEXT_SQL_ERROR + Environment.NewLine +
                                      Environment.NewLine +
                                      exc.Errors[0].LineNumber +
                                      ": " +
                                      exc.Errors[0].Message +
                                      " " +
                                      SSStringConstants.DOT_AT_THE_END;

                return false;
            }
        }
    }
}
