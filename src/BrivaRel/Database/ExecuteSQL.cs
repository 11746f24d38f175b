/*
 * Runs caller-supplied SQL text through an SSDbCommand, with each call opening its own
 * transaction, committing on success and rolling back when a SqlException is caught. One method
 * copies a result set into column descriptors and string cells, padding with blank rows up to a
 * requested count. The other runs a non-query and returns a status message. Both log the
 * exception's stack trace and build error text from the first SQL error's line and message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Reflection;

using BrivaRel.Database;
using BrivaRel.GarvaNor;

namespace BrivaRel.Database
{
    public class ExecuteSQL
    {
        #region Constructors

        public ExecuteSQL()
        {
        }

        #endregion


        #region "Public Methods"


        public static bool GetColumnsAndData(string strSQLQuery, int iTotalNmbrOdReturnedRows, ref ExecuteSQLQueryResponse objResponse, ref string strErrorMessage, string strCurrentUser, SSDBConnection objDBConnection, string strSQLPassword)
        {
            SSDbCommand strObjDBCmd = null;
            

            try
            {
                strObjDBCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                strObjDBCmd.BeginTransaction();

                strObjDBCmd.CommandText = strSQLQuery;

                using (IDataReader dataReader = strObjDBCmd.ExecuteReader())
                {
                    // objResponse must arrive with lstColumns and lstDataRows already created,
                    // because both lists are appended to here rather than replaced.
                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        objResponse.lstColumns.Add(new SSColumnInfo() { ColumnIndex = i, ColumnName = dataReader.GetName(i) });
                    }

                    while (dataReader.Read())
                    {
                        List<C> lstCells = new List<C>();

                        for (int i = 0; i < dataReader.FieldCount; i++)
                        {
                            // Every value is stored as text via ToString, so a database null
                            // becomes an empty string.
                            lstCells.Add(new C() { I = i, V = dataReader[i].ToString() });
                        }
                        objResponse.lstDataRows.Add(new DCR() { C = lstCells });
                    }

                    List<C> lstDefaultCells = new List<C>();
                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        lstDefaultCells.Add(new C() { I = i, V = "" });
                    }
                    // For example, 10 requested rows with 7 read gives 3 padded rows. If more rows
                    // are read than requested, the count is negative, the loop never runs, and
                    // nothing is trimmed. Every padded row holds the same lstDefaultCells list
                    // instance.
                    int iNumberOfPaddedRows = iTotalNmbrOdReturnedRows -  objResponse.lstDataRows.Count;

                    for (int i = 0; i < iNumberOfPaddedRows; i++)
                    {
                        objResponse.lstDataRows.Add(new DCR() { C = lstDefaultCells});
                    }
                }

                strObjDBCmd.CommitTransaction();
                return true;
            }
            catch (SqlException ex)
            {
                // The command is still null here if its constructor threw, so there is no
                // transaction to roll back.
                if (strObjDBCmd != null)
                {
                    strObjDBCmd.RollbackTransaction();
                }

                LogHandler.LogInfoLevelHigh(ex.StackTrace, MethodBase.GetCurrentMethod().Name);
                // Replacing the response discards any columns or rows already added before the
                // failure.
                objResponse = new ExecuteSQLQueryResponse();
                strErrorMessage = "An error has occured whilst attempting to retrieve your data." +
                    Environment.NewLine +
                    Environment.NewLine +
                    "SQL Error on line:" +
                    ex.Errors[0].LineNumber.ToString() +
                    " -> " +
                    ex.Errors[0].Message +
                    ".";
                return false;
            }
        }


        public static bool ExecuteSQLNonQuery(string strSQLQuery, ref string strExecutionMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            SSDbCommand objCmd = null;

            try
            {
                objCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                objCmd.BeginTransaction();
                objCmd.CommandText = strSQLQuery;

                int i = objCmd.ExecuteNonQuery();
                objCmd.CommitTransaction();

                // An empty Result produces a generated message with the time and the affected-row
                // count. Otherwise the command's own Result text is passed through unchanged.
                if (objCmd.Result.Length == 0)
                {
                    strExecutionMessage = System.DateTime.Now.ToShortTimeString() + " > The Script Executed Successfully." + Environment.NewLine +  "Total Number Of Rows Affected: "+ i.ToString() + ". "; 
                    return true;
                }
                else
                {
                    strExecutionMessage = objCmd.Result;
                    return true;
                }
            }
            catch (SqlException objSQLEx)
            {
                if (objCmd != null)
                    objCmd.RollbackTransaction();
                LogHandler.LogInfoLevelHigh(objSQLEx.StackTrace, MethodBase.GetCurrentMethod().Name);

                strExecutionMessage = "SQL Error on line: " + objSQLEx.Errors[0].LineNumber.ToString() +
                    " -> " +
                    objSQLEx.Errors[0].Message +
                    ".";
                // This path also returns true, so callers can tell a failure apart only by the
                // message text.
                return true;
            }
        }
        #endregion
    }
}
