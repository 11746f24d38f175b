/*
 * Reads the column definitions of one SQL Server table from the catalog views and turns each row
 * into a DatabaseColumnInfo. GetTableColumns builds one batch that fills a #Columns temp table
 * from sys.columns and its joined views, then selects a subset of those fields back. Each row is
 * kept only if its type name, with the first letter upper-cased, names a DatabaseColumnTypes
 * member. Errors are logged and passed back through the ref message while a list is still
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using BrivaRel.GarvaNor;
using Microsoft.Data.SqlClient;

namespace BrivaRel.Database
{
    /// <summary>
    /// Defines the <see cref="Metadata" />.
    /// </summary>
    public partial class Metadata
    {
        /// <summary>Gets table columns.</summary>
        /// <param name="strDatabaseName">Name of the database.</param>
        /// <param name="strSchemaName">Name of the schema.</param>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strErrorMessage">The error message.</param>
        /// <param name="objDBConnection">The database connection.</param>
        /// <param name="strSQLPassword">The SQL password.</param>
        /// <returns>List of database columns.</returns>
        public static List<DatabaseColumnInfo> GetTableColumns(string strDatabaseName, string strSchemaName, string strTableName, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            // The outer try turns any failure other than a SqlException from the reader into a
            // logged error and an empty list.
            try
            {
                SSDbCommand objCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                List<DatabaseColumnInfo> objColumnInfoRecordset = new List<DatabaseColumnInfo>();
                // Null arguments become empty strings. Closing brackets are doubled so the name
                // stays inside the [..] of the use statement.
                string strSafeDatabaseName = (strDatabaseName ?? "").Replace("]", "]]");
                // Single quotes are doubled because schema and table names go into quoted string
                // literals in the where clause.
                string strSafeSchemaName = (strSchemaName ?? "").Replace("'", "''");
                string strSafeTableName = (strTableName ?? "").Replace("'", "''");
                // Only when ServerEdition is not 5 does the batch start with a use statement.
                // Otherwise it runs in the connection's current database.
                string strUseDatabase = (int)objDBConnection.ServerEdition != 5 ? "use [" + strSafeDatabaseName + "]" : "";

                // Any earlier #Columns in the session is dropped before the select into recreates
                // it. The final select returns only the fields the reader loop needs, and the
                // where clause matches on the table and schema names.
                objCommand.CommandText =
                    strUseDatabase + Environment.NewLine +
                    @"if object_id('tempdb..#Columns') is not null" + Environment.NewLine +
                    @"drop table #Columns" + Environment.NewLine +

                    @"select" + Environment.NewLine +
                    @"	c.name TableName," + Environment.NewLine +
                    @"	b.name SchemaName," + Environment.NewLine +
                    @"  a.name ColumnName," + Environment.NewLine +
                    @"	d.name Datatype," + Environment.NewLine +
                    @"	a.column_id SortOrder," + Environment.NewLine +
                    @"	a.max_length [Length]," + Environment.NewLine +
                    @"	case when f.column_id is not null then 1 else 0 end PrimaryKey," + Environment.NewLine +
                    @"	a.is_identity IsIdentity," + Environment.NewLine +
                    @"	a.is_nullable IsNullable," + Environment.NewLine +
                    @"	convert(bit, case when g.definition is not null then 1 else 0 end) HasDefaultValue," + Environment.NewLine +
                    @"	convert(varchar(MAX), g.definition) DefaultValue," + Environment.NewLine +
                    @"	cast(case when a.is_computed = 1 then 1 else 0 end as bit) IsComputed," + Environment.NewLine +
                    @"	isnull(cast(convert(varchar(MAX), i.value) as NVARCHAR(max)), N'''') Description," + Environment.NewLine +
                    @"	case when x.referenced_column_id is not null then 1 else 0 end IsForeignKey," + Environment.NewLine +
                    @"	case when x.referenced_column_id is not null then 1 else 0 end IsIndexed," + Environment.NewLine +
                    @"	a.precision," + Environment.NewLine +
                    @"	a.scale" + Environment.NewLine +
                    @"into #Columns" + Environment.NewLine +
                    @"from sys.columns a" + Environment.NewLine +
                    @"inner join sys.schemas b" + Environment.NewLine +
                    @"	on b.schema_id = (select schema_id from sys.tables where object_id = a.object_id)" + Environment.NewLine +
                    @"inner join sys.tables c" + Environment.NewLine +
                    @"	on a.object_id = c.object_id" + Environment.NewLine +
                    @"left outer join sys.types d" + Environment.NewLine +
                    @"	on a.user_type_id = d.user_type_id" + Environment.NewLine +
                    @"left outer join sys.indexes e" + Environment.NewLine +
                    @"	on a.object_id = e.object_id" + Environment.NewLine +
                    @"	and e.is_primary_key = 1" + Environment.NewLine +
                    @"left outer join sys.index_columns f" + Environment.NewLine +
                    @"	on e.object_id = f.object_id" + Environment.NewLine +
                    @"	and e.index_id = f.index_id" + Environment.NewLine +
                    @"	and f.column_id = a.column_id" + Environment.NewLine +
                    @"left outer join sys.default_constraints g" + Environment.NewLine +
                    @"	on a.object_id = g.parent_object_id" + Environment.NewLine +
                    @"	and a.column_id = g.parent_column_id" + Environment.NewLine +
                    @"left outer join sys.extended_properties i" + Environment.NewLine +
                    @"	on c.object_id = i.major_id" + Environment.NewLine +
                    @"	and a.column_id = i.minor_id" + Environment.NewLine +
                    @"	and i.name = 'MS_Description'" + Environment.NewLine +
                    @"left outer join sys.foreign_key_columns x" + Environment.NewLine +
                    @"	on a.object_id = x.parent_object_id" + Environment.NewLine +
                    @"	and a.column_id = x.parent_column_id" + Environment.NewLine +
                    @"left outer join sys.schemas j" + Environment.NewLine +
                    @"	on c.schema_id = j.schema_id" + Environment.NewLine +
                    @"where c.name = '" + strSafeTableName + @"'" + Environment.NewLine +
                    @"and j.name = '" + strSafeSchemaName + @"'" + Environment.NewLine +
                    @"option (maxdop 1)" + Environment.NewLine +

                    @"select" + Environment.NewLine +
                    @"	ColumnName," + Environment.NewLine +
                    @"	Datatype," + Environment.NewLine +
                    @"	[Length]," + Environment.NewLine +
                    @"	[Precision]," + Environment.NewLine +
                    @"	[Scale]," + Environment.NewLine +
                    @"	PrimaryKey," + Environment.NewLine +
                    @"	IsIdentity," + Environment.NewLine +
                    @"	IsNullable," + Environment.NewLine +
                    @"	HasDefaultValue," + Environment.NewLine +
                    @"	DefaultValue" + Environment.NewLine +
                    @"from #Columns" + Environment.NewLine;

                try
                {
                    // The using block disposes the reader even when a row throws.
                    using (IDataReader objIDataReader = objCommand.ExecuteReader())
                        while (objIDataReader.Read())
                        {
                            DatabaseColumnInfo objDatabaseColumnInfo = new DatabaseColumnInfo();

                            // The type name is taken from the sys.types name, so user-defined type
                            // names come through as they are. The first character is upper-cased
                            // so it can be matched against enum member names, for example "int"
                            // becomes "Int". An empty name makes the indexer throw, which the
                            // outer catch turns into an empty list.
                            string strDataTypeName = objIDataReader["Datatype"].ToString();
                            char[] chrDataTypeName = strDataTypeName.ToCharArray();
                            chrDataTypeName[0] = char.ToUpper(chrDataTypeName[0]);
                            strDataTypeName = new string(chrDataTypeName);

                            // Enum.IsDefined is case-sensitive, so a column is added only when the
                            // capitalised name exactly matches a member. Other columns are dropped
                            // without a message.
                            if (Enum.IsDefined(typeof(DatabaseColumnTypes), strDataTypeName))
                            {
                                if (objIDataReader["ColumnName"] != DBNull.Value)
                                    objDatabaseColumnInfo.DatabaseColumnName = objIDataReader["ColumnName"].ToString();

                                // Enum.Parse reuses the capitalised name that has just been
                                // checked, so it cannot fail here.
                                if (objIDataReader["Datatype"] != DBNull.Value)
                                    objDatabaseColumnInfo.ColumnType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), strDataTypeName);

                                // Length is sys.columns.max_length, which counts bytes. An
                                // nvarchar(10) column gives 20, and a max type gives -1.
                                if (objIDataReader["Length"] != DBNull.Value)
                                    objDatabaseColumnInfo.Length = int.Parse(objIDataReader["Length"].ToString());

                                // PrimaryKey is produced as the integer 1 or 0, so
                                // Convert.ToBoolean is used instead of bool.Parse.
                                if (objIDataReader["PrimaryKey"] != DBNull.Value)
                                    objDatabaseColumnInfo.IsPrimaryKey = Convert.ToBoolean(objIDataReader["PrimaryKey"]);

                                // Bit columns read as bool, and their ToString gives "True" or
                                // "False", which bool.Parse accepts.
                                if (objIDataReader["IsIdentity"] != DBNull.Value)
                                    objDatabaseColumnInfo.IsIdentity = bool.Parse(objIDataReader["IsIdentity"].ToString());

                                if (objIDataReader["IsNullable"] != DBNull.Value)
                                    objDatabaseColumnInfo.IsNullable = bool.Parse(objIDataReader["IsNullable"].ToString());

                                // HasDefaultValue is converted to bit in the query so it parses
                                // the same way as the other flags.
                                if (objIDataReader["HasDefaultValue"] != DBNull.Value)
                                    objDatabaseColumnInfo.HasDefaultValue = bool.Parse(objIDataReader["HasDefaultValue"].ToString());

                                // The default text is read only when a default constraint exists.
                                // Otherwise DefaultValue keeps whatever DatabaseColumnInfo gives
                                // it.
                                if (objDatabaseColumnInfo.HasDefaultValue)
                                {
                                    if (objIDataReader["DefaultValue"] != DBNull.Value)
                                        objDatabaseColumnInfo.DefaultValue = objIDataReader["DefaultValue"].ToString();
                                }

                                // Precision and scale come from tinyint columns and are parsed
                                // through their string form.
                                if (objIDataReader["Precision"] != DBNull.Value)
                                    objDatabaseColumnInfo.Precision = int.Parse(objIDataReader["Precision"].ToString());

                                if (objIDataReader["Scale"] != DBNull.Value)
                                    objDatabaseColumnInfo.Scale = int.Parse(objIDataReader["Scale"].ToString());

                                objColumnInfoRecordset.Add(objDatabaseColumnInfo);
                            }
                        }
                }
                catch (SqlException objSqlException)
                {
                    // Only the first SqlError is logged and reported. The line number it gives
                    // refers to the generated batch.
                    LogHandler.LogInfoLevelHigh("File Name: Metadata.cs " + Environment.NewLine + "Line Number: " + objSqlException.Errors[0].LineNumber + Environment.NewLine + "Error Message: " + objSqlException.Errors[0].Message, MethodBase.GetCurrentMethod().Name);
                    // After a SqlException, execution falls through to Close and return, so rows
                    // read before the error are still returned along with this message.
                    strErrorMessage = "Line Number: " + objSqlException.Errors[0].LineNumber + Environment.NewLine + Environment.NewLine + objSqlException.Errors[0].Message;
                }
                // The command is closed here only on the normal and SqlException paths.
                objCommand.Close();
                // If no table matches the names, the list is empty and strErrorMessage is left
                // unchanged.
                return objColumnInfoRecordset;
            }
            catch (Exception objException)
            {
                // The full exception text goes to the log, while the caller receives only the
                // message.
                LogHandler.LogError(objException.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Error: " + Environment.NewLine + Environment.NewLine + objException.Message;
                // A new list is returned, so rows read before the failure are discarded.
                return new List<DatabaseColumnInfo>();
            }
        }
    }
}
