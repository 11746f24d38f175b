/*
 * Copies a SQL Server table into a new one with SELECT INTO, then adds the default, primary key
 * and single-column unique constraints described by columnsOnServer and constraintsOnServer.
 * CopyTable creates the command, raises the progress events and calls CopySQLTableStructure, which
 * runs each statement in turn on that one command. CopySQLTableStructure catches its own
 * exceptions and returns a message, where empty means success. TryCreatePrimaryKey builds the key
 * statement, and a failure there is only stored in ErrorMessage. OnProcessingFinished is raised on
 * every path out of CopyTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrivaRel.Database;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;


namespace BrivaRel
{
    public class TableCopyManager
    {

        public List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>> lstkvpTableColumns { get; set; }
        public SSDBConnection DatabaseConnection { get; set; }

        /// <summary>
        /// Passed with DatabaseConnection when the command is created in CopyTable.
        /// </summary>
        public string SQLPasswordNotSavedInDocument { get; set; }

        public string DatabaseNameFrom { get; set; }
        public string SchemaNameFrom { get; set; }
        public string TableNameFrom { get; set; }
        /// <summary>
        /// Describes the source table's columns. HasDefaultValue selects the default constraints to
        /// add, and IsPrimaryKey selects the key columns.
        /// </summary>
        public List<DatabaseColumnInfo> columnsOnServer { get; set; }
        /// <summary>
        /// The constructor does not set this list, so it must be assigned before CopyTable runs. A
        /// null list throws inside CopySQLTableStructure, and the caller sees only its generic
        /// error text.
        /// </summary>
        public List<ColumnConstraintInfo> constraintsOnServer { get; set; }
        public string DatabaseNameTo { get; set; }
        public string SchemaNameTo { get; set; }
        public string TableNameTo { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Reset at the start of CopyTable and read once, after the copy step has finished.
        /// </summary>
        public bool UserHasCanceled { get; set; }
        public bool CopyData { get; set; }
        public TableCopyManager()
        {
            ErrorMessage = "";
            columnsOnServer = new List<DatabaseColumnInfo>();
        }

        public void SetUserHasCanceled()
        {
            UserHasCanceled = true;
        }

        /// <summary>
        /// The maximum starts at 3 and grows by 2 before each extra statement, while the current
        /// value grows by 2 after it. Two defaults and a key give a maximum of 9, with the current
        /// value at 2, 4 and 6.
        /// </summary>
        private int maxProgress { get; set; }
        private int curretProgress { get; set; }
        public event Action<int> OnSetMaxProgress;
        public event Action<int> OnUpdateProgress;
        public event Action OnProcessingFinished;

        public void CopyTable()
        {
            SSDbCommand dbCommand = null;
            // Reset so a cancel or error left by an earlier run does not carry over.
            UserHasCanceled=false;

            ErrorMessage = "";
            
            string tableName = "";

            string schemaName = "";

            int newTableSchemaId = 0;


            string err;


            string strTableNameDB = "";

            // reset error status for sp

            DataSaveErrorType saveErrorType=DataSaveErrorType.SavedSuccessfully;

            string strFilterDatabase = "";
            try
            {
                // The command created here is shared by every statement of the copy and closed
                // before the method returns normally.
                dbCommand = new SSDbCommand(DatabaseConnection,SQLPasswordNotSavedInDocument);

                //create database table and storedprocedure
                maxProgress = 3;
                curretProgress = 0;

                // Events are null-checked because no handler has to be attached.
                if (OnSetMaxProgress != null)
                    OnSetMaxProgress(maxProgress);
               
                // Try to create new table if all columns could be added
                err = CopySQLTableStructure(DatabaseNameFrom,SchemaNameFrom,TableNameFrom, dbCommand,DatabaseNameTo,SchemaNameTo,TableNameTo,CopyData);

                if (OnUpdateProgress != null)
                    OnUpdateProgress(curretProgress);

                // Cancelling does not undo statements that already ran. It only skips the error
                // report.
                if (UserHasCanceled)
                {
                    dbCommand.Close();

                    if (OnProcessingFinished != null)
                        OnProcessingFinished();

                    return;
                }


                dbCommand.Close();

                // A non-empty result means a step failed. If it is empty, ErrorMessage may still
                // hold a primary key message stored during the copy.
                if (err.Length > 0)
                {
                    this.ErrorMessage = err;
 
                    if (OnProcessingFinished != null)
                        OnProcessingFinished();

                    return;
                }
                

                if (OnProcessingFinished != null)
                    OnProcessingFinished();



            }
            catch (Exception ex)
            {
                LogHandler.LogInfoLevelHigh("in spreadsheet.LoadData: " + ex.ToString(), MethodBase.GetCurrentMethod().Name);

                if (saveErrorType == DataSaveErrorType.SPAlterationFailed)
                {
                    ErrorMessage = "Updating the storedprocedure: " + strTableNameDB + " failed!" + Environment.NewLine
                        + strFilterDatabase + Environment.NewLine
                        + tableName + "." + schemaName + Environment.NewLine
                        + DatabaseColumnInfo.GetErrorMessage(newTableSchemaId > 0 ? dbCommand.IntWithSqlError : newTableSchemaId) 
                        + Environment.NewLine+Environment.NewLine + ex.Message;
                }
                else if (saveErrorType == DataSaveErrorType.XMLSavingError)
                {
                    ErrorMessage = "Saving the XML Data for table " + strTableNameDB + " failed!" + ex.ToString();
                }
                else
                {

                    ErrorMessage = "saving table data failed: " + Environment.NewLine + ex.Message;
                }


                if (OnProcessingFinished != null)
                    OnProcessingFinished();
            }


        }

        /// <summary>
        /// Doubles closing brackets so a name can sit inside [ ]. For example, "a]b" becomes
        /// "a]]b". A null name is returned as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes so text can sit inside a '...' literal. For example, "O'Neil"
        /// becomes "O''Neil".
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Tries to create Primary Key Index with all added Primary Key column names
        /// returns the error message if one occured
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="primaryKeyColumns"></param>
        /// <returns></returns>
        private string TryCreatePrimaryKey(string strDatabaseName,string strSchemaName,string strTableName, List<DatabaseColumnInfo> primaryKeyColumns, SSDbCommand objDBCommand)
        {

            string strErrorMessage = "";

            try
            {
                // With no key columns, nothing is executed and an empty string is returned.
                if (primaryKeyColumns.Count == 0)
                    return strErrorMessage;



                // Reads the name of any existing primary key from sys.indexes and drops it through
                // EXEC. The names inside EXEC are bracket-escaped and then quote-escaped, because
                // they sit in brackets inside a string literal.
                string primaryKeyName = @"use ["+EscapeIdentifier(strDatabaseName)+ @"]
                                          DECLARE @PrimaryKeyIndexName varchar(255)
                                         SELECT @PrimaryKeyIndexName = i.name
                                         FROM ["+EscapeIdentifier(strDatabaseName)+ "].[sys].[indexes] i INNER JOIN ["+EscapeIdentifier(strDatabaseName)+ "].[sys].[tables] t ON i.[object_id]=t.[object_id] where t.name='"+EscapeLiteral(strTableName)+ "' and SCHEMA_NAME(t.schema_id)='"+EscapeLiteral(strSchemaName)+"' and i.is_primary_key=1"+Environment.NewLine
                                         + @"IF @PrimaryKeyIndexName IS NOT NULL 
                                               EXEC('ALTER TABLE [" + EscapeLiteral(EscapeIdentifier(strDatabaseName)) + "].[" + EscapeLiteral(EscapeIdentifier(strSchemaName)) + "].[" + EscapeLiteral(EscapeIdentifier(strTableName)) + "] DROP CONSTRAINT ['+@PrimaryKeyIndexName+']')" + Environment.NewLine;

                objDBCommand.CommandText = primaryKeyName;

                // One key column gives a single-column NONCLUSTERED key. The constraint name is
                // PK_<table>_ followed by the result of TableEditorManager.GetRandomHexNumber(4).
                if (primaryKeyColumns.Count == 1)
                {
                    DatabaseColumnInfo primaryKey = primaryKeyColumns[0];

                    string alterColumnTemplate = Environment.NewLine
                        + @"ALTER TABLE [" + EscapeIdentifier(strDatabaseName) + "].[" + EscapeIdentifier(strSchemaName) + "].[" + EscapeIdentifier(strTableName)
                        + @"] ADD CONSTRAINT [PK_"+EscapeIdentifier(strTableName)+"_"+TableEditorManager.GetRandomHexNumber(4)+@"] PRIMARY KEY NONCLUSTERED (["+EscapeIdentifier(primaryKey.DatabaseColumnName)+"])";


                    objDBCommand.CommandText = alterColumnTemplate;
                }


                // The key columns keep the order of primaryKeyColumns. Columns A and B give
                // ([A],[B]).
                if (primaryKeyColumns.Count > 1)
                {
                    IEnumerable<string> primaryKeyNames = primaryKeyColumns.Select(x => x.DatabaseColumnName);

                    string createPrimaryKeyTemplate = Environment.NewLine
                        + @"ALTER TABLE [" + EscapeIdentifier(strDatabaseName) + "].[" + EscapeIdentifier(strSchemaName) + "].[" + EscapeIdentifier(strTableName)
                        + @"] ADD CONSTRAINT [PK_" + EscapeIdentifier(strTableName) + "_" + TableEditorManager.GetRandomHexNumber(4) + @"] PRIMARY KEY NONCLUSTERED (" + string.Join(",", primaryKeyNames.Select(x => "[" + EscapeIdentifier(x) + "]")) + ")";

                    objDBCommand.CommandText = createPrimaryKeyTemplate;
                }

                    // Create Primary Key Index
                    int intSPRet = objDBCommand.ExecuteNonQuery();

            }
            catch
            {
                // Any exception returns this same fixed text. The caller stores it in ErrorMessage
                // and does not stop the copy.
                return "No Primary Key Index With Single Column Name Found For Updates/Deletes";
            }

           

            return strErrorMessage;
        }


        /// <summary>
        /// Copies a SQL Table structure, optionally with its data
        /// </summary>
        /// <param name="objDBCommand"></param>
        /// <returns></returns>
        protected string CopySQLTableStructure(string strDatabaseNameFrom, string strSchemaNameFrom, string strTableNameFrom, SSDbCommand objDBCommand, string strDatabaseNameTo, string strSchemaNameTo, string strTableNameTo,bool copyData)
        {
            string strSPName = "";

            try
            {
                // Without copyData, SELECT TOP 0 * INTO creates the target table with the source
                // columns but no rows.
                string strTop = !copyData ? "top 0 " : string.Empty;

                // SELECT INTO creates the target table, and it fails if a table with that name
                // already exists.
                strSPName = "select " + strTop + "* into [" + EscapeIdentifier(strDatabaseNameTo) + "].[" + EscapeIdentifier(strSchemaNameTo) + "].[" + EscapeIdentifier(strTableNameTo) + "] from [" + EscapeIdentifier(strDatabaseNameFrom) + "].[" + EscapeIdentifier(strSchemaNameFrom) + "].[" + EscapeIdentifier(strTableNameFrom) + "]";



                objDBCommand.CommandText = strSPName;

                int intSPRet = objDBCommand.ExecuteNonQuery();

                // First create default constraint

                List<DatabaseColumnInfo> lstDefaultValueColumns = columnsOnServer.Where(x => x.HasDefaultValue).ToList();

                // Each default is a separate statement, so a failure stops the remaining defaults,
                // the key and the unique constraints.
                for (int i = 0; i < lstDefaultValueColumns.Count; i++)
                {
                    maxProgress = maxProgress + 2;
                    if (OnSetMaxProgress != null)
                        OnSetMaxProgress(maxProgress);

                    // DefaultValue is inserted unescaped inside DEFAULT ( ), so it must already be
                    // T-SQL expression text. The constraint is named DEF_<table>_<column>.
                    string alterColumnTemplate = @"ALTER TABLE [" + EscapeIdentifier(strDatabaseNameTo) + "].["+EscapeIdentifier(strSchemaNameTo)+"].["+EscapeIdentifier(strTableNameTo) + "] ADD CONSTRAINT [DEF_" + EscapeIdentifier(strTableNameTo)+"_"+ EscapeIdentifier(lstDefaultValueColumns[i].DatabaseColumnName)
                        + "] DEFAULT (" + lstDefaultValueColumns[i].DefaultValue + ") for "
                        + " [" + EscapeIdentifier(lstDefaultValueColumns[i].DatabaseColumnName) + "]";

                    objDBCommand.CommandText = alterColumnTemplate;

                    objDBCommand.ExecuteNonQuery();

                    curretProgress = curretProgress + 2;
                    if (OnUpdateProgress != null)
                        OnUpdateProgress(curretProgress);

                }

                // All key columns go into one constraint, added after the defaults.
                List<DatabaseColumnInfo> lstPrimaryKeyColumns = columnsOnServer.Where(x => x.IsPrimaryKey).ToList();

                if (lstPrimaryKeyColumns.Count > 0)
                {
                    maxProgress = maxProgress + 2;
                    if (OnSetMaxProgress != null)
                        OnSetMaxProgress(maxProgress);

                    // Tries to create uniqueindex for updateable
                    string createPKStatus = TryCreatePrimaryKey(strDatabaseNameTo, strSchemaNameTo, strTableNameTo, lstPrimaryKeyColumns, objDBCommand);

                    // A key failure does not end the copy. Its message is stored in ErrorMessage,
                    // and the unique constraints still run.
                    if (createPKStatus.Length > 0)
                    {
                        ErrorMessage = createPKStatus;
                    }

                    curretProgress = curretProgress + 2;
                    if (OnUpdateProgress != null)
                        OnUpdateProgress(curretProgress);
                }

                // Only constraints marked IsUnique are recreated, each on a single column.
                List<ColumnConstraintInfo> lstUniqueConstraints = constraintsOnServer.Where(x => x.IsUnique).ToList();

                if(lstUniqueConstraints.Count>0)
                {

                    for (int i = 0; i < lstUniqueConstraints.Count; i++)
                    {
                        maxProgress = maxProgress + 2;
                        if (OnSetMaxProgress != null)
                            OnSetMaxProgress(maxProgress);

                        // The constraint is named UQ_<table>_<column>. Two unique entries for the
                        // same column would give the same name, and the second statement would
                        // fail.
                        string alterColumnTemplate = @"ALTER TABLE [" + EscapeIdentifier(strDatabaseNameTo) + "].["+EscapeIdentifier(strSchemaNameTo)+"].["+EscapeIdentifier(strTableNameTo) + "]"
                            + " ADD CONSTRAINT [UQ_" + EscapeIdentifier(strTableNameTo) + "_" + EscapeIdentifier(lstUniqueConstraints[i].DatabaseColumnName) + "]"
                            + " UNIQUE ([" + EscapeIdentifier(lstUniqueConstraints[i].DatabaseColumnName) + "])";

                        objDBCommand.CommandText = alterColumnTemplate;

                        objDBCommand.ExecuteNonQuery();


                        curretProgress = curretProgress + 2;
                        if (OnUpdateProgress != null)
                            OnUpdateProgress(curretProgress);
                    }
                }

                return "";
            }


            catch (SqlException sqlEx)
            {
                // A SqlException carries at least one error, so Errors[0] is present. Its line
                // number and message are logged together with strSPName.
                string strInfo = "update column failed at line" + sqlEx.Errors[0].LineNumber.ToString() + ": " + sqlEx.Errors[0].Message
                    + Environment.NewLine + Environment.NewLine
                    + strSPName;

                LogHandler.LogInfoLevelDebug(strInfo, MethodBase.GetCurrentMethod().Name);

                // The TABLECREATE prefix and the first server error message reach CopyTable, which
                // puts them in ErrorMessage.
                return "TABLECREATE" + Environment.NewLine + Environment.NewLine + "Error message:" + Environment.NewLine
                    + sqlEx.Errors[0].Message;
            }
            catch (Exception ex)
            {

                // Errors that are not SqlExceptions are logged in full, and only the fixed text is
                // returned.
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return "TABLECREATE Unknown Error";
            }
        }


    }
}
