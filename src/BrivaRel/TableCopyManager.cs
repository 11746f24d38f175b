/*
 * Copies a SQL Server table into a new table, optionally with its rows, and then adds default,
 * primary-key and unique constraints to the copy. CopyTable is the entry point: it opens a command
 * from the connection settings, calls CopySQLTableStructure and turns the text it returns into
 * ErrorMessage. CopySQLTableStructure runs a SELECT INTO and then one ALTER TABLE per constraint,
 * reading the caller-filled columnsOnServer and constraintsOnServer lists and handing the key to
 * TryCreatePrimaryKey. Progress events raise a maximum and a current count by 20 per constraint
 * step, and each return path of CopyTable raises OnProcessingFinished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;



namespace BrivaRel
{
    public class TableCopyManager
    {

        /// <summary>
        /// Starts with an empty error text and an empty column list, so a copy with no column
        /// metadata adds no defaults or primary key; constraintsOnServer stays null and has to be
        /// assigned before CopyTable runs.
        /// </summary>
        public TableCopyManager()
        {
            ErrorMessage = "";
            columnsOnServer = new List<DatabaseColumnInfo>();
        }

        public SSDBConnection DatabaseConnection { get; set; }

        /// <summary>
        /// Passed with DatabaseConnection to the SSDbCommand constructor when CopyTable opens its
        /// command.
        /// </summary>
        public string SQLPasswordNotSavedInDocument { get; set; }

        public string DatabaseNameFrom { get; set; }

        public string SchemaNameFrom { get; set; }
  
        public string TableNameFrom { get; set; }
        public string DatabaseNameTo { get; set; }

        public string SchemaNameTo { get; set; }

        public string TableNameTo { get; set; }

        /// <summary>
        /// When false, CopySQLTableStructure puts the word NO before the * of the SELECT INTO; when
        /// true it adds nothing there.
        /// </summary>
        public bool CopyData { get; set; }

        /// <summary>
        /// Raised with the running total of planned steps, starting at 0 and growing by 20 before
        /// each constraint statement; OnUpdateProgress carries the matching completed total.
        /// </summary>
        public event Action<int> OnSetMaxProgress;
        public event Action<int> OnUpdateProgress;
        /// <summary>
        /// Raised on every return path of CopyTable, including cancel and failure, so listeners can
        /// read ErrorMessage at that point.
        /// </summary>
        public event Action OnProcessingFinished;

        public List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>> lstkvpTableColumns { get; set; }
        /// <summary>
        /// Filled by the caller with the source table's column metadata; HasDefaultValue,
        /// DefaultValue and IsPrimaryKey decide which defaults and key columns the copy gets.
        /// </summary>
        public List<DatabaseColumnInfo> columnsOnServer { get; set; }
        /// <summary>
        /// Only entries with IsUnique are used, each becoming a single-column UNIQUE constraint.
        /// </summary>
        public List<ColumnConstraintInfo> constraintsOnServer { get; set; }

        /// <summary>
        /// Empty means the copy completed; a primary-key failure sets it while the remaining steps
        /// still run.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Reset to false at the start of CopyTable, so it only takes effect when set during the
        /// run, and it is read only after the whole copy has returned.
        /// </summary>
        public bool UserHasCanceled { get; set; }

        /// <summary>
        /// Both counters are reset by CopyTable and advanced in steps of 20; e.g. two defaults, a
        /// primary key and one unique constraint give 80 for both when every statement succeeds.
        /// </summary>
        private int maxProgress { get; set; }
        private int curretProgress { get; set; }


        public void SetUserHasCanceled()
        {
            UserHasCanceled = true;
        }

        public void CopyTable()
        {
            SSDbCommand objDBCommand = null;
            UserHasCanceled = false;
            ErrorMessage = "";
            string autoIncrementalColumnPrimaryKeyName = "";
            string autoIncrementColumnNameFix = "";
            int errorLineNumber = -1;
            string currentOperation = "";
            string scriptParallelingLog = "";
            DataSaveErrorType currentSaveError = DataSaveErrorType.ColumnDataType;
            string parallelLog = "";

            try
            {
                objDBCommand = new SSDbCommand(DatabaseConnection, SQLPasswordNotSavedInDocument);

                maxProgress = 0;
                curretProgress = 0;

                // Reports 0 first because the number of constraint steps is only known once
                // CopySQLTableStructure filters the metadata.
                OnSetMaxProgress?.Invoke(maxProgress);              
                // Database errors do not reach the catch below: CopySQLTableStructure catches them
                // and returns a nonempty message, which is why the result is checked here.
                parallelLog =  CopySQLTableStructure(DatabaseNameFrom, SchemaNameFrom, TableNameFrom, objDBCommand, DatabaseNameTo, SchemaNameTo, TableNameTo, CopyData);
                OnUpdateProgress?.Invoke(curretProgress);
                // Checked only after every statement has run, so a cancel keeps the created table
                // and constraints and just skips the result check.
                if (UserHasCanceled)
                {
                    objDBCommand.Close();
                    OnProcessingFinished?.Invoke();
                    return;
                }

                objDBCommand.Close();

                // A nonempty result replaces ErrorMessage, overwriting any primary-key message set
                // during the copy.
                if (parallelLog.Length > 0)
                {
                    ErrorMessage = parallelLog;
                    OnProcessingFinished?.Invoke();
                    return;

                }

                OnProcessingFinished?.Invoke();

            }
            catch (Exception ex)
            {
                // Reached for failures outside CopySQLTableStructure, such as creating or closing
                // the command or a progress listener throwing here; the full exception goes to the
                // log before ErrorMessage is built.
                LogHandler.LogInfoLevelHigh("Table Creating Process failed. Click on blue(i) to see exact error. " + ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                switch (currentSaveError)
                {
                    case DataSaveErrorType.ColumnDataType:
                        {
                            ErrorMessage = "There is an data mismatch problem." + Environment.NewLine +
                                            "Server Table Name: " + currentOperation + Environment.NewLine + "." + Environment.NewLine +
                                              "Data tried to be recorded to Column which has problem is : " + autoIncrementalColumnPrimaryKeyName + ". " + Environment.NewLine +
                                              " Because there is an data mismatch, which was tried to save into Server Database, Server returned an error." + Environment.NewLine +
                                              autoIncrementColumnNameFix + Environment.NewLine +
                                              (errorLineNumber > 0 ? "Error rises at the line number : " + errorLineNumber.ToString() : "") +
                                              Environment.NewLine;
                            ErrorMessage = ErrorMessage + " Detailed Info : " + Environment.NewLine + scriptParallelingLog + Environment.NewLine;
                            break;
                        }

                    case DataSaveErrorType.TableCreation:
                        {
                            ErrorMessage = "There was a problem in creating table <" + currentOperation + "> ! " + Environment.NewLine +
                                               ex.Message;
                            break;
                        }
                    
                    default:
                        {
                            ErrorMessage = "There was a problem in copying the table. " + Environment.NewLine +
                                               ex.Message;
                            break;
                        }        
                }

                OnProcessingFinished?.Invoke();



            }





        }

        /// <summary>
        /// Doubles each closing bracket so the name stays one bracketed identifier; e.g. a]b
        /// becomes a]]b and is written as [a]]b]. Null is returned as is, which the concatenations
        /// turn into empty brackets.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// Returns an empty string on success or when the list is empty. Any exception from
        /// building or running the statement is swallowed and reported as one fixed message,
        /// whatever the server said, so the real cause is not logged here.
        /// </summary>
        private string TryCreatePrimaryKey(string strDatabaseName, string strSchemaName, string strTableName, List<DatabaseColumnInfo> primaryKeyColumns, SSDbCommand objDBCommand)
        {
            string returnErrorMessage = "";

            try
            {

                if (primaryKeyColumns.Count == 0) return returnErrorMessage;

                string cmdtext = "ALTER TABLE [" + EscapeIdentifier(strDatabaseName) + "].[" + EscapeIdentifier(strSchemaName) +
                    "].[" + EscapeIdentifier(strTableName) + "]" + Environment.NewLine +
                    "DROP CONSTRAINT IF EXISTS [PK_" + EscapeIdentifier(strDatabaseName) + "_" + EscapeIdentifier(strSchemaName) + "_" + EscapeIdentifier(strTableName) + "]" + Environment.NewLine;



                objDBCommand.CommandText = cmdtext;

                if (primaryKeyColumns.Count == 1)
                {
                    DatabaseColumnInfo c = primaryKeyColumns[0];
                    // The constraint name is PK_ plus the target table name and the text returned
                    // by TableEditorManager.GetRandomHexNumber(8).
                    cmdtext = Environment.NewLine + "ALTER TABLE [" + EscapeIdentifier(strDatabaseName) + "].[" + EscapeIdentifier(strSchemaName) +
                   "].[" + EscapeIdentifier(strTableName) + "]" + Environment.NewLine +
                   "ADD CONSTRAINT [PK_" + EscapeIdentifier(strTableName) + "_" + TableEditorManager.GetRandomHexNumber(8) + "]" +
                   " PRIMARY KEY ([" + EscapeIdentifier(c.DatabaseColumnName) + "]);";

                    objDBCommand.CommandText = cmdtext;
                }


                // Lists every key column in list order, e.g. [Id], [Code], which becomes the
                // column order of the composite key.
                if (primaryKeyColumns.Count > 1)
                {
                    var names = primaryKeyColumns.Select(x => x.DatabaseColumnName);

                    cmdtext = Environment.NewLine + "ALTER TABLE [" + EscapeIdentifier(strDatabaseName) + "].[" + EscapeIdentifier(strSchemaName) +
                                   "].[" + EscapeIdentifier(strTableName) + "]" + Environment.NewLine +
                                    "ADD CONSTRAINT [PK_" + EscapeIdentifier(strTableName) + "_" + TableEditorManager.GetRandomHexNumber(8) + "]" + " PRIMARY KEY (" +
                                    string.Join(", ", names.Select(x => $"[{EscapeIdentifier(x)}]")) + ");";



                    objDBCommand.CommandText = cmdtext;
                }

                // The server rejects the key if a chosen column allows NULLs or holds duplicate
                // values in the copied rows.
                int primaryKeyGenerated = objDBCommand.ExecuteNonQuery();


            }
            catch
            {
                return "Not enough columns to make Primary key";
            }

            return returnErrorMessage;

        }
       

        /// <summary>
        /// Runs the statements in order on the given command and returns an empty string on success
        /// or a message at the first failure; earlier statements are not undone, so a failure can
        /// leave the target with only some constraints.
        /// </summary>
        protected string CopySQLTableStructure(string strDatabaseNameFrom, string strSchemaNameFrom, string strTableNameFrom, SSDbCommand objDBCommand,  string strDatabaseNameTo, string strSchemaNameTo, string strTableNameTo, bool copyData)
        {

            string cmdtext = "";
           
            try
            {
                string no = copyData ? String.Empty : "NO";

                // SELECT INTO creates the target from the source's columns but not its defaults,
                // keys or unique constraints, which is why each is added by an ALTER TABLE below;
                // it fails if the target table already exists.
                cmdtext = "SELECT " + no + " * INTO [" + EscapeIdentifier(strDatabaseNameTo) + "].[" + EscapeIdentifier(strSchemaNameTo) + "].[" + EscapeIdentifier(strTableNameTo) + "]" + Environment.NewLine +
                                     "FROM [" + EscapeIdentifier(strDatabaseNameFrom) + "].[" + EscapeIdentifier(strSchemaNameFrom) + "].[" + EscapeIdentifier(strTableNameFrom) + "]";

                objDBCommand.CommandText = cmdtext;
                objDBCommand.ExecuteNonQuery();


                // Each default is named DF_<table>_<column>, and DefaultValue is inserted without
                // escaping, so it must already be valid T-SQL expression text such as (0).
                List<DatabaseColumnInfo> lstColumnsWithDefaultValue = columnsOnServer.Where(x => x.HasDefaultValue).ToList();

                for (int i = 0; i < lstColumnsWithDefaultValue.Count; i++)
                {
                    // Max grows before the statement and current after it, so a failing statement
                    // leaves current 20 below max.
                    maxProgress = maxProgress + 20;
                    OnSetMaxProgress?.Invoke(maxProgress);

                    cmdtext = "ALTER TABLE [" + EscapeIdentifier(strDatabaseNameTo) + "].[" + EscapeIdentifier(strSchemaNameTo) + "].[" + EscapeIdentifier(strTableNameTo) + "] " +
                        "ADD CONSTRAINT [DF_" + EscapeIdentifier(strTableNameTo) + "_" + EscapeIdentifier(lstColumnsWithDefaultValue[i].DatabaseColumnName) + "] " +
                        "DEFAULT " + lstColumnsWithDefaultValue[i].DefaultValue + " FOR [" + EscapeIdentifier(lstColumnsWithDefaultValue[i].DatabaseColumnName) + "];";

                    objDBCommand.CommandText = cmdtext;
                    int defaultValuesGenerated = objDBCommand.ExecuteNonQuery();
                    curretProgress = curretProgress + 20;
                    OnUpdateProgress?.Invoke(curretProgress);


                }


                List<DatabaseColumnInfo> lstColumnsPrimaryKey = columnsOnServer.Where(x => x.IsPrimaryKey).ToList();

                if (lstColumnsPrimaryKey.Count > 0)
                {

                    maxProgress = maxProgress + 20;
                    OnSetMaxProgress?.Invoke(maxProgress);

                    // A failed key only records ErrorMessage; the method goes on to the unique
                    // constraints and still returns an empty string, so CopyTable keeps this
                    // message.
                    string outputError = TryCreatePrimaryKey(strDatabaseNameTo, strSchemaNameTo, strTableNameTo, lstColumnsPrimaryKey, objDBCommand);

                    if(outputError.Length > 0)
                    {
                        ErrorMessage = outputError;
                    }

                    curretProgress = curretProgress + 20;
                    OnUpdateProgress?.Invoke(curretProgress);



                }


                // Names are U_<table>_<column>, so two unique entries for the same column produce
                // the same name and the second statement fails.
                List<ColumnConstraintInfo> lstColumnsUnique = constraintsOnServer.Where(x => x.IsUnique).ToList();

                for (int i = 0; i < lstColumnsUnique.Count; i++)
                {
                    maxProgress = maxProgress + 20;
                    OnSetMaxProgress?.Invoke(maxProgress);

                    cmdtext = "ALTER TABLE [" + EscapeIdentifier(strDatabaseNameTo) + "].[" + EscapeIdentifier(strSchemaNameTo) + "].[" + EscapeIdentifier(strTableNameTo) + "] " +
                        "ADD CONSTRAINT [U_" + EscapeIdentifier(strTableNameTo) + "_" + EscapeIdentifier(lstColumnsUnique[i].DatabaseColumnName) + "] " +
                       " UNIQUE ([" + EscapeIdentifier(lstColumnsUnique[i].DatabaseColumnName) + "]);";

                    objDBCommand.CommandText = cmdtext;
                    int uniqueValuesGenerated = objDBCommand.ExecuteNonQuery();

                    curretProgress = curretProgress + 20;
                    OnUpdateProgress?.Invoke(curretProgress);


                }


                return "";
            }
            catch (Microsoft.Data.SqlClient.SqlException ex)
            {
                // cmdtext still holds the last statement assigned, so the log pairs the first
                // server error with the statement that raised it.
                LogHandler.LogInfoLevelDebug("Error rised at Line Number : " + ex.Errors[0].LineNumber.ToString() +
                 " Error Message: " + ex.Errors[0].Message +
                    Environment.NewLine + Environment.NewLine + cmdtext
                    , System.Reflection.MethodBase.GetCurrentMethod().Name);


                // The caller gets only the first server error message; the statement text goes to
                // the debug log.
                return "There was a problem in copying the table structure." +
                    Environment.NewLine + Environment.NewLine + 
                    "Statement" + Environment.NewLine + ex.Errors[0].Message;
               
            }
            catch (Exception ex)
            {
                // Other exceptions, for example from a null constraintsOnServer, are logged in
                // full and answered with a generic message.
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                return "There is an error occured during saving the data" + Environment.NewLine + "Details within logged file";
                

            }


        }


    }
}
