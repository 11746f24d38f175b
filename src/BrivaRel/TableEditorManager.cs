/*
 * Turns an edited column list for one SQL Server table into ALTER statements and then runs them.
 * Each pair in lstkvpTableColumns holds a column as read from the server (Key, null for a new
 * column) and its edited form (Value). PrepareAlterActions walks removals, renames, property
 * changes and additions in that order. For each one it appends a readable line to
 * _alterActionTexts and one or more SQL batches to _alterSqls. A key change only sets a flag, and
 * the primary key is rebuilt at the end from every edited key column. AlterTable must run
 * afterwards: it executes the batches in list order inside one transaction and reports progress
 * and completion through the three events.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    public class TableEditorManager
    {
        /// <summary>
        /// Shared by every instance; GetRandomHexNumber uses it for the suffixes of primary key and
        /// temporary identity column names.
        /// </summary>
        private static Random random = new Random();

        public TableEditorManager()
        {
            // An empty ErrorMessage is how PrepareAlterActions and AlterTable report success; each
            // method resets it at its start.
            ErrorMessage = "";
        }

        public SSDBConnection DatabaseConnection { get; set; }
        public string SQLPasswordNotSavedInDocument { get; set; }
        public string DatabaseName { get; set; }
        public string SchemaName { get; set; }
        public string TableName { get; set; }

        /// <summary>
        /// AlterTable raises all three events directly, without a null check, so each one needs a
        /// handler before AlterTable is called.
        /// </summary>
        public event Action<int> OnSetMaxProgress;
        public event Action<int> OnUpdateProgress;
        public event Action OnProcessingFinished;

        /// <summary>
        /// Key is the column as it exists on the server, or null for a column the user added; Value
        /// is the edited column. Removals are found as server columns whose name matches no Key, so
        /// a renamed column keeps its Key and is not dropped.
        /// </summary>
        public List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>> lstkvpTableColumns { get; set; }
        /// <summary>
        /// Server columns that PrepareAlterActions checks against the Keys to find deleted columns.
        /// </summary>
        public List<DatabaseColumnInfo> columnsOnServer { get; set; }
        /// <summary>
        /// Looked up by column name; only the first entry with a matching name is used for a
        /// removed column.
        /// </summary>
        public List<ColumnConstraintInfo> constraintsOnServer { get; set; }

        public string ErrorMessage { get; set; }
        /// <summary>
        /// Checked by AlterTable after each statement and reset to false when AlterTable starts, so
        /// SetUserHasCanceled only affects a run that is already in progress.
        /// </summary>
        public bool UserHasCanceled { get; set; }

        /// <summary>
        /// Set User has canceled to true
        /// </summary>
        public void SetUserHasCanceled()
        {
            UserHasCanceled = true;
        }

        /// <summary>
        /// Extra work queued while columns are processed and carried out after all of them;
        /// currently only the primary key rebuild.
        /// </summary>
        enum AlterAction
        {
            TryCreatePrimaryKey = 1
        }

        /// <summary>
        /// PrepareAlterActions appends to both lists and nothing here clears them. Entries in
        /// _alterSqls run in list order, so the order in which the helpers add to them is the order
        /// of execution.
        /// </summary>
        protected List<string> _alterActionTexts = new List<string>();
        protected List<string> _alterSqls = new List<string>();

        /// <summary>
        /// Only membership is tested, so the same value may be added more than once without effect.
        /// </summary>
        private List<AlterAction> _additionalAlters = new List<AlterAction>();

        /// <summary>
        /// Returns the readable action list; the SQL goes to _alterSqls. The first helper that
        /// returns a non-empty message stops the process: ErrorMessage gets that message and the
        /// texts gathered so far are returned. Callers therefore check ErrorMessage and not the
        /// returned list. Removals come first, then renames, so that later statements refer to the
        /// new names. Additions follow, and the key rebuild comes last, after every column it may
        /// include exists.
        /// </summary>
        public List<string> PrepareAlterActions()
        {
            ErrorMessage = "";
            string strReturnText = "";
            try
            {

                // Process user deleted columns if any.
                foreach (var column in columnsOnServer.Where(serverColumn => lstkvpTableColumns.Any(x => x.Key != null && x.Key.DatabaseColumnName == serverColumn.DatabaseColumnName) == false))
                {
                    // Null when the server reported no constraints for this column; RemoveColumn
                    // then skips the foreign key, check and unique drops.
                    var constraintInfo = constraintsOnServer.FirstOrDefault(x => x.DatabaseColumnName == column.DatabaseColumnName);
                    // Remove the column
                    strReturnText = RemoveColumn(DatabaseName, SchemaName, TableName, column, constraintInfo);
                    // Every helper returns an empty string on success, so any text here is an
                    // error message.
                    if (strReturnText.Length > 0)
                    {
                        ErrorMessage = strReturnText;
                        return _alterActionTexts;
                    }
                }

                // Rename
                foreach (var col in lstkvpTableColumns.Where(col => col.Key != null && col.Key.DatabaseColumnName != col.Value.DatabaseColumnName))
                {
                    // The edited column comes first and the server column second, the reverse of
                    // the pair order.
                    strReturnText = RenameColumn(DatabaseName, SchemaName, TableName, col.Value, col.Key);
                    if (strReturnText.Length > 0)
                    {
                        ErrorMessage =strReturnText;
                        return _alterActionTexts;
                    }
                }

                // Modify
                foreach (var col in lstkvpTableColumns.Where(col => col.Key != null && 
                    // The column exists, check if it has changed. A renamed column is renamed by
                    // now, so only its other properties are compared.
                    IsDatabaseColumnInfoEqual(col.Key, col.Value, false) == false)
                    // Columns that are not key in the edit come first, so a column that loses the
                    // key drops it before a column that gains the key flags the key as dropped.
                    .OrderBy(col => col.Value.IsPrimaryKey))
                {
                    // Statements here use the edited name, which is valid because the rename
                    // batches were added to _alterSqls earlier.
                    strReturnText = ChangeColumnProperties(DatabaseName, SchemaName, TableName, col.Value, col.Key);
                    if (strReturnText.Length > 0)
                    {
                        ErrorMessage = strReturnText;
                        return _alterActionTexts;
                    }
                }

                // Add
                foreach (var col in lstkvpTableColumns.Where(x => x.Key == null))
                {
                    // New columns are added after the modifications, so an added key column only
                    // sets the rebuild flag instead of taking part in the key drop logic.
                    strReturnText = AddColumn(DatabaseName, SchemaName, TableName, col.Value);
                    if (strReturnText.Length > 0)
                    {
                        ErrorMessage = strReturnText;
                        return _alterActionTexts;
                    }
                }

                // Create alter actions
                if (_additionalAlters.Contains(AlterAction.TryCreatePrimaryKey))
                {
                   // Every column that is a key in the edit is collected, existing and new alike,
                   // so the rebuilt key covers the whole edited key. Removed columns are not in
                   // lstkvpTableColumns and so drop out of it.
                   var primaryKeyColumn = lstkvpTableColumns.Where(x => x.Value.IsPrimaryKey).Select(x => x.Value).ToList();
                   strReturnText = TryCreatePrimaryKey(DatabaseName, SchemaName, TableName, primaryKeyColumn);
                   if (strReturnText.Length > 0)
                   {
                        ErrorMessage = strReturnText;
                        return _alterActionTexts;
                   }
                }
            }
            catch (Exception ex)
            {
                // The texts gathered before the exception are still returned below, together with
                // this message.
                ErrorMessage = "An exception occurred while preparing alter action: " + ex.Message;
            }
            return _alterActionTexts;
        }

        /// <summary>
        /// Runs the batches from PrepareAlterActions on one command inside one transaction: all of
        /// them are committed, or the whole run is rolled back. Every exit path closes the command
        /// and raises OnProcessingFinished, which makes the event the single completion signal;
        /// ErrorMessage tells success from failure.
        /// </summary>
        public void AlterTable()
        {
            SSDbCommand dbc = null;
            UserHasCanceled = false;
            ErrorMessage = "";
            int val = 0;
            try
            {
                // Progress runs from 0 to the number of batches; one batch can hold several
                // statements, e.g. a removal together with its constraint drops.
                OnSetMaxProgress(_alterSqls.Count);
                dbc = new SSDbCommand(DatabaseConnection, SQLPasswordNotSavedInDocument);
                // Starting the transaction before the loop makes a failure or cancel part way
                // through undo the batches that already ran.
                dbc.BeginTransaction();
                foreach (var sql in _alterSqls)
                {
                    string strErrorMessage = "";
                    try
                    {
                        // Each entry is sent whole as one command text, so the DECLARE variables
                        // inside a batch stay in scope for its later statements.
                        dbc.CommandText = sql;
                        int messageResult = dbc.ExecuteNonQuery();

                        val++;
                        OnUpdateProgress(val);
                        // Cancel is checked only after a statement finishes, so the running
                        // statement is never interrupted; it is undone by the rollback instead. A
                        // cancel after the last statement still rolls back.
                        if (UserHasCanceled)
                        {
                            dbc.RollbackTransaction();
                            dbc.Close();
                            OnProcessingFinished();
                            return;
                        }
                    }
                    catch (SqlException va)
                    {
                        // Log
                        LogHandler.LogInfoLevelDebug("A SQL error occurred: "
                                                     + va.Errors[0].LineNumber.ToString() + "." +
                                                     System.Environment.NewLine
                                                     + va.Errors[0].Message + "." +
                                                     System.Environment.NewLine + System.Environment.NewLine
                                                     + sql, MethodBase.GetCurrentMethod().Name);
                        // Error number 2714 gets the general message only; any other SQL error
                        // also gets the server's first error message appended.
                        if (va.Number == 2714)
                        {
                            strErrorMessage = "An action could not be completed because the table contains an object that depends on the current object settings."
                                + System.Environment.NewLine + System.Environment.NewLine +
                                "This could occur, for example, when removing table columns used in constraints." +
                                System.Environment.NewLine +
                                "Try deleting these constraints manually through Microsoft SQL Server Management Studio";
                        }
                        else
                        {
                            strErrorMessage = "An action could not be completed because the table contains an object that depends on the current object settings."
                                + System.Environment.NewLine + System.Environment.NewLine +
                                "This could occur, for example, when removing table columns used in constraints." +
                                System.Environment.NewLine +
                                "Try deleting these constraints manually through Microsoft SQL Server Management Studio" + 
                                System.Environment.NewLine + 
                                "Exception: " + va.Errors[0].Message;
                        }
                    }
                    catch (Exception vb)
                    {
                        // Errors that do not come from SQL Server are logged in full, but the user
                        // only sees a short message.
                        LogHandler.LogError(vb.ToString(), MethodBase.GetCurrentMethod().Name);
                        strErrorMessage = "An exception occurred";
                    }

                    // Reached after a caught failure; the loop stops and the transaction rolls
                    // back, so no partial change stays.
                    if (strErrorMessage.Length > 0)
                    {
                        ErrorMessage = strErrorMessage;
                        dbc.RollbackTransaction();
                        dbc.Close();
                        OnProcessingFinished();
                        return;
                    }
                }
                // Reached only when every batch succeeded and no cancel was seen.
                dbc.CommitTransaction();
                dbc.Close();
                OnProcessingFinished();
            }
            catch (Exception vc)
            {
                // dbc is still null when the failure happens before the command is created, for
                // example in the OnSetMaxProgress handler, so there is nothing to roll back then.
                if (dbc != null)
                {
                    dbc.RollbackTransaction();
                    dbc.Close();
                }

                ErrorMessage = "An exception occurred while applying the modificatons: " + vc.Message;
                OnProcessingFinished();
            }
        }

        private string RemoveColumn(string strDatabaseName, string strSchemaName, string strTableName, DatabaseColumnInfo column, ColumnConstraintInfo constraintInfo)
        {
            string strReturnText = "";
            try
            {
                // DROP COLUMN operand
                string strAlterSql = string.Empty;

                // The readable text is added before the SQL is built, so it stays in the list even
                // if building the SQL throws.
                _alterActionTexts.Add("- Removing column " + column.DatabaseColumnName + " in the database");

                // Only the first key change emits the drop; once the rebuild flag is set,
                // TryCreatePrimaryKey drops and recreates the key with the remaining key columns.
                if (column.IsPrimaryKey)
                {
                    if (_additionalAlters.Contains(AlterAction.TryCreatePrimaryKey) == false)
                    {
                        // Look up the primary key constraint of the table and drop it.
                        strAlterSql = strAlterSql + "DECLARE @pkName NVARCHAR(128) = (SELECT kc.name FROM " + QuoteIdentifier(strDatabaseName) + ".sys.tables t INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.schemas s ON t.schema_id = s.schema_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.key_constraints kc ON kc.parent_object_id = t.object_id AND kc.type = 'PK' WHERE t.name = '" + EscapeLiteral(strTableName) + "' AND s.name = '" + EscapeLiteral(strSchemaName) + "');" +
                            System.Environment.NewLine +
                            "IF @pkName IS NOT NULL EXEC('ALTER TABLE " + EscapeLiteral(QualifiedTableName(strDatabaseName, strSchemaName, strTableName)) + " DROP CONSTRAINT [' + @pkName + ']');" + System.Environment.NewLine;
                        _alterActionTexts.Add("- Primary Key constraint will be deleted");
                        // Setting the flag makes PrepareAlterActions rebuild the key at the end,
                        // now without the removed column.
                        _additionalAlters.Add(AlterAction.TryCreatePrimaryKey);
                    }
                }

                // Determine additional ALTER TABLE information.
                if (constraintInfo != null)
                {
                    // If column is foreign key, remove it first.
                    if (constraintInfo.IsForeignKey)
                    {
                        string strParentTableAndColumn = "";
                        // Each returned name is dropped by its own ALTER TABLE statement added to
                        // the same batch; none is added if the list is empty.
                        foreach (var foreignKey in Metadata.GetCurrentColumnForeignKeys(strDatabaseName, strSchemaName, strTableName, column.DatabaseColumnName, ref strParentTableAndColumn, DatabaseConnection, SQLPasswordNotSavedInDocument))
                        {
                            // Build. Example query:
                            // ALTER TABLE [BrivaRel].[dbo].[ChildTable]
                            // DROP CONSTRAINT FK_BrivaRel_ChildTable_ParentTable
                            strAlterSql = strAlterSql + "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) +
                            System.Environment.NewLine +
                            "DROP CONSTRAINT " + foreignKey + System.Environment.NewLine;
                        }
                        _alterActionTexts.Add("- Foreign Key constraint will be deleted");
                    }
                }

                // Check for default constraint
                if (column.HasDefaultValue)
                {
                    // Look up the current default constraint of the column, whatever its name, and drop it.
                    strAlterSql = strAlterSql + DropDefaultConstraintSql(strDatabaseName, strSchemaName, strTableName, column.DatabaseColumnName);
                }

                // Check constraints
                if (constraintInfo != null)
                    {
                    // The lookup joins on parent_column_id, so it finds only a check constraint
                    // attached to this column and not a table-level one.
                    if (constraintInfo.HasCheck)
                    {
                        // Look up the check constraint of the column, whatever its name, and drop it.
                        strAlterSql = strAlterSql + "DECLARE @ckName NVARCHAR(128) = (SELECT cc.name FROM " + QuoteIdentifier(strDatabaseName) + ".sys.tables t INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.schemas s ON t.schema_id = s.schema_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.check_constraints cc ON cc.parent_object_id = t.object_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.columns c ON c.object_id = t.object_id AND c.column_id = cc.parent_column_id WHERE t.name = '" + EscapeLiteral(strTableName) + "' AND s.name = '" + EscapeLiteral(strSchemaName) + "' AND c.name = '" + EscapeLiteral(column.DatabaseColumnName) + "');" +
                        System.Environment.NewLine +
                        "IF @ckName IS NOT NULL EXEC('ALTER TABLE " + EscapeLiteral(QualifiedTableName(strDatabaseName, strSchemaName, strTableName)) + " DROP CONSTRAINT [' + @ckName + ']');" + System.Environment.NewLine;
                        _alterActionTexts.Add("- Check constraint will be deleted");
                    }
                }

                // The unique constraint is found through its index columns, because
                // key_constraints points to an index and not to a column.
                if (constraintInfo != null)
                {
                    if (constraintInfo.IsUnique)
                    {
                        // Look up the unique constraint of the column and drop it.
                        strAlterSql = strAlterSql + "DECLARE @uqName NVARCHAR(128) = (SELECT kc.name FROM " + QuoteIdentifier(strDatabaseName) + ".sys.tables t INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.schemas s ON t.schema_id = s.schema_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.key_constraints kc ON kc.parent_object_id = t.object_id AND kc.type = 'UQ' INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.index_columns ic ON ic.object_id = t.object_id AND ic.index_id = kc.unique_index_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.columns c ON c.object_id = t.object_id AND c.column_id = ic.column_id WHERE t.name = '" + EscapeLiteral(strTableName) + "' AND s.name = '" + EscapeLiteral(strSchemaName) + "' AND c.name = '" + EscapeLiteral(column.DatabaseColumnName) + "');" +
                        System.Environment.NewLine +
                        "IF @uqName IS NOT NULL EXEC('ALTER TABLE " + EscapeLiteral(QualifiedTableName(strDatabaseName, strSchemaName, strTableName)) + " DROP CONSTRAINT [' + @uqName + ']');" +
                        System.Environment.NewLine;
                        _alterActionTexts.Add("- Unique constraint will be deleted");
                    }
                }

                // Finalize alter sql. Example:
                // ALTER TABLE [BrivaRel].[dbo].[Test]
                // DROP COLUMN [ColumnA]
                strAlterSql = strAlterSql + "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) +
                System.Environment.NewLine +
                "DROP COLUMN " + QuoteIdentifier(column.DatabaseColumnName) + System.Environment.NewLine;

                // The whole batch counts as one step in AlterTable's progress.
                _alterSqls.Add(strAlterSql);
            }
            catch
            {
                // Any exception becomes this message, which stops PrepareAlterActions.
                return "An exception occurred while trying to remove column " + column.DatabaseColumnName;
            }

            return strReturnText;
        }

        /// <summary>
        /// Adds one ALTER TABLE ... ADD batch. Key columns only set the rebuild flag, so the key is
        /// created once, after all columns exist.
        /// </summary>
        private string AddColumn(string strDatabaseName, string strSchemaName, string strTableName, DatabaseColumnInfo column)
        {
            string strReturnText = "";

            try
            {
                // Add column:
                string strAlterSql = "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) +
                    System.Environment.NewLine +
                    "ADD " + QuoteIdentifier(column.DatabaseColumnName) + " " + column.ColumnType.ToString().ToUpper();

                // Add default
                if (column.HasDefaultValue)
                {
                    // The default constraint is given the name DF_<table>_<column>, and the
                    // default value text is inserted as it is, without quoting.
                    strAlterSql = strAlterSql + " CONSTRAINT " + QuoteIdentifier("DF_" + strTableName + "_" + column.DatabaseColumnName) + " DEFAULT " + column.DefaultValue;
                    _alterActionTexts.Add("- Default constraint " + column.DatabaseColumnName + " will be added");
                }

                // For binary types the length is always written. For (n)char and (n)varchar a length
                // of zero or less means (max). For numeric and decimal the precision and scale are
                // written. Every other type gets no suffix.
                string strLength = string.Empty;
                // Example: Nvarchar with Length 0 gives "(max)", Varchar with Length 50 gives
                // "(50)", and Decimal with Precision 10 and Scale 2 gives "(10,2)". A column of
                // type Int gets no suffix.
                switch (column.ColumnType)
                {
                    case DatabaseColumnTypes.Binary:
                    case DatabaseColumnTypes.Varbinary:
                        strLength = strLength + "(" + column.Length.ToString() + ")";
                        break;
                    case DatabaseColumnTypes.Char:
                    case DatabaseColumnTypes.Varchar:
                    case DatabaseColumnTypes.Nchar:
                    case DatabaseColumnTypes.Nvarchar:
                        if (column.Length > 0)
                        {
                            strLength = strLength + "(" + column.Length.ToString() + ")";
                        }
                        else
                        {
                            strLength = strLength + "(max)";
                        }
                        break;
                    case DatabaseColumnTypes.Numeric:
                    case DatabaseColumnTypes.Decimal:
                        strLength = strLength + "(" + column.Precision.ToString() + "," + column.Scale.ToString() + ")";
                        break;
                }
                strAlterSql = strAlterSql + strLength;

                // For example, a nullable Nvarchar column of length 0 named Name ends as "ADD
                // [Name] NVARCHAR(max) NULL" when it has no default.
                string strNullStatement = column.IsNullable ? " NULL" : " NOT NULL";
                strAlterSql = strAlterSql + strNullStatement;

                if (column.IsPrimaryKey)
                {
                    // Flag only; the key itself is built by TryCreatePrimaryKey with all edited
                    // key columns.
                    _additionalAlters.Add(AlterAction.TryCreatePrimaryKey);
                }

                if (column.IsIdentity)
                {
                    _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " is added as a temporary " + column.ColumnType.ToString().ToUpper() + strLength + strNullStatement + ", to be recreated as an IDENTITY column currently");
                    // The identity clause starts at 1 and grows by 1.
                    strAlterSql = strAlterSql + " IDENTITY(1,1)";
                }
                else
                {
                    _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be added");
                }

                // Added columns follow all removal, rename and modify batches in _alterSqls.
                _alterSqls.Add(strAlterSql);
            }
            catch
            {
                return "An exception occurred while trying to add column " + column.DatabaseColumnName;
            }

            return strReturnText;
        }

        /// <summary>
        /// Adds two batches: a lookup that drops the table's current primary key if there is one,
        /// then the new key. With no key columns it adds nothing and leaves the table without a
        /// rebuilt key. The constraint name gets a 7-digit random hex suffix, e.g.
        /// PK_Orders_3FA2C91.
        /// </summary>
        private string TryCreatePrimaryKey(string strDatabaseName, string strSchemaName, string strTableName, List<DatabaseColumnInfo> primaryKeyColumns)
        {
            string strReturnText = "";

            try
            {
                // An empty list means the edit keeps no key column, so the key dropped earlier is
                // not recreated.
                if (primaryKeyColumns.Count == 0)
                {
                    return strReturnText;
                }
                // Drop the current primary key constraint, if any.
                string strAlterSql = "DECLARE @pkName NVARCHAR(128) = (SELECT kc.name FROM " + QuoteIdentifier(strDatabaseName) + ".sys.tables t INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.schemas s ON t.schema_id = s.schema_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.key_constraints kc ON kc.parent_object_id = t.object_id AND kc.type = 'PK' WHERE t.name = '" + EscapeLiteral(strTableName) + "' AND s.name = '" + EscapeLiteral(strSchemaName) + "');" +
                    System.Environment.NewLine +
                    "IF @pkName IS NOT NULL EXEC('ALTER TABLE " + EscapeLiteral(QualifiedTableName(strDatabaseName, strSchemaName, strTableName)) + " DROP CONSTRAINT [' + @pkName + ']');" + System.Environment.NewLine;
                // Add to list.
                _alterSqls.Add(strAlterSql);

                // One primary key column.
                if (primaryKeyColumns.Count == 1)
                {
                    var primaryKeyColumn = primaryKeyColumns[0];
                    _alterActionTexts.Add("- Primary key for " + primaryKeyColumn.DatabaseColumnName + " will be added");
                    // A one-column key uses the server's default index options.
                    strAlterSql = System.Environment.NewLine + "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) + System.Environment.NewLine +
                        "ADD CONSTRAINT " + QuoteIdentifier("PK_" + strTableName + "_" + GetRandomHexNumber(7)) + " PRIMARY KEY (" + QuoteIdentifier(primaryKeyColumn.DatabaseColumnName) + ")";
                    // Add to list.
                    _alterSqls.Add(strAlterSql);
                }
                // Two or more primary key columns.
                if (primaryKeyColumns.Count > 1)
                {
                    // Column order in the key follows the order of lstkvpTableColumns.
                    var pkNames = primaryKeyColumns.Select(x => x.DatabaseColumnName);
                    _alterActionTexts.Add("- Primary key (" + string.Join(",", pkNames.Select(x => "[" + x + "]")) + ") will be added");

                    // A multi-column key is created explicitly CLUSTERED on the PRIMARY filegroup,
                    // with the index options written out.
                    strAlterSql = System.Environment.NewLine + "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) + System.Environment.NewLine +
                        "ADD CONSTRAINT " + QuoteIdentifier("PK_" + strTableName + "_" + GetRandomHexNumber(7)) + " PRIMARY KEY CLUSTERED (" + string.Join(",", pkNames.Select(x => QuoteIdentifier(x))) + ")" +
                        System.Environment.NewLine +
                        "WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]";

                    // Add to list.
                    _alterSqls.Add(strAlterSql);
                }
            }
            catch
            {
                return "An exception occurred while trying to create primary key";
            }

            return strReturnText;
        }

        /// <summary>
        /// Rename column
        /// </summary>
        /// <param name="strDatabaseName"></param>
        /// <param name="strSchemaName"></param>
        /// <param name="strTableName"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private string RenameColumn(string strDatabaseName, string strSchemaName, string strTableName, DatabaseColumnInfo column, DatabaseColumnInfo originalColumn)
        {
            string strReturnText = "";

            try
            {
                _alterActionTexts.Add("- Column " + originalColumn.DatabaseColumnName + " will be renamed to column " + column.DatabaseColumnName);

                string strAlterSql = string.Empty;


                // The old name goes in as a bracketed schema.table.column path; the new name is
                // only escaped for the string literal and is not bracketed. Calling sp_rename
                // through the database name runs it in that database.
                strAlterSql = strAlterSql + "EXEC " + QuoteIdentifier(strDatabaseName) + ".sys.sp_rename '" + EscapeLiteral(QuoteIdentifier(strSchemaName) + "." + QuoteIdentifier(strTableName) + "." + QuoteIdentifier(originalColumn.DatabaseColumnName)) + "', '" + EscapeLiteral(column.DatabaseColumnName) + "', 'COLUMN';";
                _alterSqls.Add(strAlterSql);
            }
            catch
            {
                return "An exception occurred while trying to alter column " + column.DatabaseColumnName;
            }

            return strReturnText;
        }

        /// <summary>
        /// Emits the batches for one column that exists on both sides and differs. In list order
        /// these are an optional key drop, then any default drop or add, then the ALTER COLUMN
        /// statement, or the identity rebuild that replaces it. The ALTER COLUMN statement is added
        /// in every case, so a column whose only change is its default still gets an ALTER COLUMN
        /// that restates its type, length and nullability.
        /// </summary>
        private string ChangeColumnProperties(string strDatabaseName, string strSchemaName, string strTableName, DatabaseColumnInfo column, DatabaseColumnInfo originalColumn)
        {
            string strReturnText = "";

            try
            {
                // Create ALTER TABLE with ALTER COLUMN statement:
                string strAlterColumnStatement = "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) +
                    System.Environment.NewLine +
                    "ALTER COLUMN " + QuoteIdentifier(column.DatabaseColumnName) + " " + column.ColumnType.ToString().ToUpper();

                // The length text only tells the user about the change; the length is always
                // written into the statement below.
                if (column.Length != originalColumn.Length)
                {
                    _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will have its length changed");
                }

                // Length
                string strLength = string.Empty;
                switch (column.ColumnType)
                {
                    case DatabaseColumnTypes.Binary:
                    case DatabaseColumnTypes.Varbinary:
                        strLength = strLength + "(" + column.Length.ToString() + ")";
                        break;
                    case DatabaseColumnTypes.Char:
                    case DatabaseColumnTypes.Varchar:
                    case DatabaseColumnTypes.Nchar:
                    case DatabaseColumnTypes.Nvarchar:
                        if (column.Length > 0)
                        {
                            strLength = strLength + "(" + column.Length.ToString() + ")";
                        }
                        else
                        {
                            strLength = strLength + "(max)";
                        }
                        break;
                    case DatabaseColumnTypes.Numeric:
                    case DatabaseColumnTypes.Decimal:
                        strLength = strLength + "(" + column.Precision.ToString() + "," + column.Scale.ToString() + ")";
                        break;
                }
                strAlterColumnStatement = strAlterColumnStatement + strLength;

                // Nullable
                string strNullStatement = column.IsNullable ? " NULL" : " NOT NULL";
                strAlterColumnStatement = strAlterColumnStatement + strNullStatement;

                // Confirm the PK will occur last on the alter list
                if (column.IsPrimaryKey)
                {
                    // Primary key
                    if (originalColumn.IsPrimaryKey == false)
                    {
                        // A column that gains the key only sets the flag; the drop and rebuild
                        // happen in TryCreatePrimaryKey.
                        _additionalAlters.Add(AlterAction.TryCreatePrimaryKey);
                    }
                }
                else
                {
                    // No PK
                    if (originalColumn.IsPrimaryKey)
                    {
                        // Only the first column that loses the key emits the drop; later ones rely
                        // on the key already being gone or on the rebuild.
                        if (_additionalAlters.Contains(AlterAction.TryCreatePrimaryKey) == false)
                        {
                            // Build.
                            string strAlterSql = "DECLARE @pkName NVARCHAR(128) = (SELECT kc.name FROM " + QuoteIdentifier(strDatabaseName) + ".sys.tables t INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.schemas s ON t.schema_id = s.schema_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.key_constraints kc ON kc.parent_object_id = t.object_id AND kc.type = 'PK' WHERE t.name = '" + EscapeLiteral(strTableName) + "' AND s.name = '" + EscapeLiteral(strSchemaName) + "');" +
                            System.Environment.NewLine +
                            "IF @pkName IS NOT NULL EXEC('ALTER TABLE " + EscapeLiteral(QualifiedTableName(strDatabaseName, strSchemaName, strTableName)) + " DROP CONSTRAINT [' + @pkName + ']');" + System.Environment.NewLine;

                            _alterActionTexts.Add("- Primary key constraint will be deleted");

                            _alterSqls.Add(strAlterSql);
                            // Setting the flag makes the key come back at the end with the columns
                            // that still hold it; if none do, the table stays without a key.
                            _additionalAlters.Add(AlterAction.TryCreatePrimaryKey);
                        }
                    }
                }
                // Strip the parentheses around the stored default value to make comparison easier.
                string strOriginalDefaultValue = originalColumn.DefaultValue;
                // The server stores defaults in parentheses, while the edited value lacks them.
                // Example: "((0))" has length 5, so Substring(2, 1) gives "0". "(N'abc')" fails
                // this test and is handled by the next line. A value that starts with "((" is
                // assumed to end with "))".
                strOriginalDefaultValue = strOriginalDefaultValue != null && strOriginalDefaultValue.StartsWith("((") ? strOriginalDefaultValue.Substring(2, strOriginalDefaultValue.Length - 4) : strOriginalDefaultValue;
                // Example: "(N'abc')" becomes "N'abc'". A value already stripped on the line
                // above, such as "0", passes through unchanged.
                strOriginalDefaultValue = strOriginalDefaultValue != null && strOriginalDefaultValue.StartsWith("(") ? strOriginalDefaultValue.Substring(1, strOriginalDefaultValue.Length - 2) : strOriginalDefaultValue;

                // Default constraint
                if (column.HasDefaultValue)
                {
                    // Different.
                    if (originalColumn.HasDefaultValue)
                    {
                        // This compares the edited value with the stripped server value;
                        // IsDatabaseColumnInfoEqual compares the unstripped value, so this test
                        // can find no difference even after that method did.
                        if (column.DefaultValue != strOriginalDefaultValue)
                        {
                            // Look up the current default constraint of the column and drop it.
                            string strDropConstraint = DropDefaultConstraintSql(strDatabaseName, strSchemaName, strTableName, column.DatabaseColumnName);

                            // Re-add constraint, Example:
                            // ALTER TABLE [BrivaRel].[dbo].[TestChild]
                            // ADD CONSTRAINT DF_TestChild_ChildName DEFAULT (N'DefaultChild Name')
                            // FOR ChildName
                            string strAlterSql = "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) +
                            System.Environment.NewLine +
                            "ADD CONSTRAINT " + QuoteIdentifier("DF_" + strTableName + "_" + column.DatabaseColumnName) + " DEFAULT " + column.DefaultValue + " FOR " + QuoteIdentifier(column.DatabaseColumnName) + System.Environment.NewLine;

                            // Add to list.
                            _alterSqls.Add(strDropConstraint);
                            // The drop runs before the add because both constraints go by the name
                            // DF_<table>_<column>.
                            _alterSqls.Add(strAlterSql);
                            _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will have its default value changed");
                        }
                    }
                }

                // Add default.
                if (column.HasDefaultValue != originalColumn.HasDefaultValue)
                {
                    // Reached only when exactly one side has a default: the edit either adds a new
                    // one or removes the old one.
                    if (column.HasDefaultValue)
                    {
                        // Example:
                        // ALTER TABLE [BrivaRel].[dbo].[TestChild]
                        // ADD CONSTRAINT DF_TestChild_ChildName DEFAULT (N'DefaultChild Name')
                        // FOR ChildName
                        string strAlterSql = "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) +
                        System.Environment.NewLine +
                        "ADD CONSTRAINT " + QuoteIdentifier("DF_" + strTableName + "_" + column.DatabaseColumnName) + " DEFAULT " + column.DefaultValue + " FOR " + QuoteIdentifier(column.DatabaseColumnName) +
                        System.Environment.NewLine;
                        _alterSqls.Add(strAlterSql);
                        _alterActionTexts.Add("- Default constraint " + column.DatabaseColumnName + " will be added");
                    }
                    else
                    {
                        // Look up the current default constraint of the column and drop it.
                        string strDropConstraint = DropDefaultConstraintSql(strDatabaseName, strSchemaName, strTableName, column.DatabaseColumnName);
                        // The drop batch looks the constraint name up, so a default created under
                        // another name is found as well.
                        _alterSqls.Add(strDropConstraint);
                        _alterActionTexts.Add("- Default constraint " + column.DatabaseColumnName + " will be deleted");
                    }
                }

                // Identity
                if (column.IsIdentity != originalColumn.IsIdentity)
                {
                    // The identity property cannot be changed on an existing column, so a new column
                    // is added, the original column is dropped and the new column gets the original name.
                    string identity_column_name = column.DatabaseColumnName + GetRandomHexNumber(7);

                    // The same path also runs when identity is removed, and then the new column
                    // gets no IDENTITY clause.
                    string strIdentityStatement = column.IsIdentity ? " IDENTITY(1,1)" : "";

                    // This replaces the ALTER COLUMN text built above. A column is added under a
                    // temporary name (the name plus 7 random hex digits, e.g. Id4C1B9E2), the
                    // original column is dropped, and the temporary column takes the original
                    // name.
                    strAlterColumnStatement =
                         "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) + System.Environment.NewLine +
                         "ADD " + QuoteIdentifier(identity_column_name) + " " + column.ColumnType.ToString().ToUpper() + strLength + strNullStatement + strIdentityStatement + System.Environment.NewLine;

                    strAlterColumnStatement = strAlterColumnStatement +
                        "ALTER TABLE " + QualifiedTableName(strDatabaseName, strSchemaName, strTableName) + System.Environment.NewLine +
                        "DROP COLUMN " + QuoteIdentifier(column.DatabaseColumnName) + System.Environment.NewLine;

                    strAlterColumnStatement = strAlterColumnStatement +
                        "EXEC " + QuoteIdentifier(strDatabaseName) + ".sys.sp_rename '" + EscapeLiteral(QuoteIdentifier(strSchemaName) + "." + QuoteIdentifier(strTableName) + "." + QuoteIdentifier(identity_column_name)) + "', '" + EscapeLiteral(column.DatabaseColumnName) + "', 'COLUMN';";

                    // Only the readable texts differ here; the SQL was built the same way for both
                    // directions.
                    if(column.IsIdentity)
                    { 
                        _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be added as a temporary column");
                        _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be recreated as an IDENTITY column");
                    }
                    else
                    {
                        _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be recreated as a regular column");
                    }
                }

                // Check if nullable differs and add to list of column changes
                if (originalColumn.IsNullable != column.IsNullable)
                {
                    // Add information regarding nullable to _alterActions
                    if(column.IsNullable)
                    {
                        _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be changed to a NULL column");
                    }
                    else
                    {
                        _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be changed to a NOT NULL column");
                    }
                }

                // Check if type differs and add to list of column changes
                if (originalColumn.ColumnType.ToString().ToUpper() != column.ColumnType.ToString().ToUpper())
                {
                    // Add information regarding the type to _alterActions
                    _alterActionTexts.Add("- Column " + column.DatabaseColumnName + " will be changed from type " + originalColumn.ColumnType.ToString().ToUpper() + " to " + column.ColumnType.ToString().ToUpper());
                }

                // Add to list of statements:
                _alterSqls.Add(strAlterColumnStatement);
            }
            catch
            {
                // Any exception becomes this message, which stops PrepareAlterActions; statements
                // this call already added stay in the lists.
                return "An exception occurred while trying to alter column " + column.DatabaseColumnName;
            }

            return strReturnText;
        }

        /// <summary>
        /// Fills digits/2 random bytes, writes each as two uppercase hex digits and appends one
        /// more hex digit when digits is odd. Example: 7 gives 3 bytes, i.e. 6 characters, plus 1
        /// nibble, for 7 characters; 0 gives an empty string.
        /// </summary>
        public static string GetRandomHexNumber(int digits)
        {
            byte[] buffer = new byte[digits / 2];
            random.NextBytes(buffer);
            string result = String.Concat(buffer.Select(x => x.ToString("X2")).ToArray());
            // The character count is even, so the bytes alone give the requested number of digits.
            if (digits % 2 == 0)
                return result;
            return result + random.Next(16).ToString("X");
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in brackets and doubles any closing bracket inside it, e.g. a]b
            // becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes so the value can sit inside a T-SQL string literal, e.g.
            // O'Neil becomes O''Neil.
            return value.Replace("'", "''");
        }

        // Looks up the column's current default constraint, whatever its name, and drops it.
        private static string DropDefaultConstraintSql(string strDatabaseName, string strSchemaName, string strTableName, string strColumnName)
        {
            // The lookup joins on parent_column_id, so only the default on this column is found.
            // If none exists, @dfName is NULL and the batch does nothing. The table name sits
            // inside the EXEC string, so it is escaped as a literal after quoting.
            return "DECLARE @dfName NVARCHAR(128) = (SELECT dc.name FROM " + QuoteIdentifier(strDatabaseName) + ".sys.tables t INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.schemas s ON t.schema_id = s.schema_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.default_constraints dc ON dc.parent_object_id = t.object_id INNER JOIN " + QuoteIdentifier(strDatabaseName) + ".sys.columns c ON c.object_id = t.object_id AND c.column_id = dc.parent_column_id WHERE t.name = '" + EscapeLiteral(strTableName) + "' AND s.name = '" + EscapeLiteral(strSchemaName) + "' AND c.name = '" + EscapeLiteral(strColumnName) + "');" +
            System.Environment.NewLine +
            "IF @dfName IS NOT NULL EXEC('ALTER TABLE " + EscapeLiteral(QualifiedTableName(strDatabaseName, strSchemaName, strTableName)) + " DROP CONSTRAINT [' + @dfName + ']');" + System.Environment.NewLine;
        }

        private static string QualifiedTableName(string strDatabaseName, string strSchemaName, string strTableName)
        {
            // Each part is quoted on its own, e.g. [Sales].[dbo].[Orders], so statements work
            // whatever database the connection is using.
            return QuoteIdentifier(strDatabaseName) + "." + QuoteIdentifier(strSchemaName) + "." + QuoteIdentifier(strTableName);
        }

        /// <summary>
        /// Length is compared only for binary, varbinary, (n)char and (n)varchar, and precision and
        /// scale only for numeric and decimal. Other types ignore those fields. DefaultValue is
        /// compared as stored, without the parenthesis stripping done in ChangeColumnProperties.
        /// The names are compared unless bCompareNames is false.
        /// </summary>
        public static bool IsDatabaseColumnInfoEqual(DatabaseColumnInfo databaseColumnInfo1, DatabaseColumnInfo databaseColumnInfo2, bool bCompareNames = true)
        {
            // Name, type, nullability, identity, key and the default, stored as it is, are
            // compared for every type before the type-specific fields below.
            if (databaseColumnInfo1.IsNullable != databaseColumnInfo2.IsNullable ||
                        databaseColumnInfo1.IsIdentity != databaseColumnInfo2.IsIdentity ||
                        databaseColumnInfo1.IsPrimaryKey != databaseColumnInfo2.IsPrimaryKey ||
                        (bCompareNames && databaseColumnInfo1.DatabaseColumnName != databaseColumnInfo2.DatabaseColumnName) ||
                        databaseColumnInfo1.ColumnType != databaseColumnInfo2.ColumnType ||
                        databaseColumnInfo1.HasDefaultValue != databaseColumnInfo2.HasDefaultValue ||
                        databaseColumnInfo1.DefaultValue != databaseColumnInfo2.DefaultValue)
            {
                return false;
            }
            // Both columns have the same type at this point, because differing types already
            // returned false above. Example: two Nvarchar columns with lengths 50 and 100 differ,
            // but two Int columns with different Length values count as equal.
            switch (databaseColumnInfo1.ColumnType)
            {
                case DatabaseColumnTypes.Binary:
                case DatabaseColumnTypes.Varbinary:
                case DatabaseColumnTypes.Char:
                case DatabaseColumnTypes.Varchar:
                case DatabaseColumnTypes.Nchar:
                case DatabaseColumnTypes.Nvarchar:
                    if (databaseColumnInfo1.Length != databaseColumnInfo2.Length)
                    {
                        return false;
                    }

                    break;
                case DatabaseColumnTypes.Numeric:
                case DatabaseColumnTypes.Decimal:
                    if (databaseColumnInfo1.Scale != databaseColumnInfo2.Scale || databaseColumnInfo1.Precision != databaseColumnInfo2.Precision)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }
    }
}
