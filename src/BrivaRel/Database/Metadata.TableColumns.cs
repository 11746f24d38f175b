/*
 * Reads the column definitions of one SQL Server table from the catalog views and turns each
 * result row into a DatabaseColumnInfo. The query joins each column to its type, any default
 * constraint and any primary-key index entry, filtered by schema and table name. A row is kept
 * only when its capitalized type name matches a member of DatabaseColumnTypes. Failures are
 * reported through the ref error message and never thrown: a SqlException while reading keeps the
 * rows already read, while any other exception yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.GarvaNor;
using Microsoft.Data.SqlClient;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        /// <summary>
        /// Returns information about all columns for a specified table
        /// </summary>
        /// <param name="strDatabaseName">Database name of the table</param>
        /// <param name="strSchemaName">Schema name of the table</param>
        /// <param name="strTableName">Table name</param>
        /// <param name="strErrorMessage">Error message returned from the database</param>
        /// <returns>List of column information</returns>
        public static List<DatabaseColumnInfo> GetTableColumns(string strDatabaseName, string strSchemaName, string strTableName, ref string strErrorMessage, BrivaRel.GarvaNor.SSDBConnection objDBConnection, string strSQLPassword)
        {
            try
            {
                var objDBCommand = new SSDbCommand(objDBConnection, strSQLPassword);

                List<DatabaseColumnInfo> objLstColumns = new List<DatabaseColumnInfo>();
                // Outside the SQL_Azure edition the catalog views are qualified with the bracketed
                // database name, with "]" doubled so a name like my]db becomes [my]]db]. On Azure
                // the prefix is empty, so the views of the connection's current database are read.
                var strDatabaseSpecifier = (objDBConnection.ServerEdition != BrivaRel.GarvaNor.SQLServerEditions.SQL_Azure) ? "[" + (strDatabaseName ?? "").Replace("]", "]]") + "]." : "";
                // Single quotes are doubled because both names end up inside '...' literals in the
                // WHERE clause, so O'Brien becomes O''Brien.
                var strSafeSchemaName = (strSchemaName ?? "").Replace("'", "''");
                var strSafeTableName = (strTableName ?? "").Replace("'", "''");

                // Subquery i holds only primary-key index columns, and the LEFT JOIN gives NULL
                // key_ordinal for every other column. Casting key_ordinal to bit turns any nonzero
                // ordinal into 1. has_default_value is derived from the same df.definition that
                // default_value returns, so the two always agree. With no ORDER BY, rows come back
                // in whatever order the server chooses.
                objDBCommand.CommandText =
                        @"SELECT c.name 'name' ,
                    t.Name 'data_type' ,
                    c.max_length 'max_length' ,
                    c.precision 'precision' ,
                    c.scale 'scale' ,
                    c.is_nullable ,
                    c.column_id 'column_id' ,
                    df.definition 'default_value' ,
                    CAST(CASE WHEN df.definition IS NULL THEN 0 ELSE 1 END AS bit) 'has_default_value' ,
                    CAST(i.key_ordinal AS bit) 'key_ordinal' ,
                    c.is_identity
                FROM    
                        " + strDatabaseSpecifier + @"sys.columns c
                JOIN    " + strDatabaseSpecifier + @"sys.types t ON c.user_type_id = t.user_type_id
                JOIN    " + strDatabaseSpecifier + @"sys.objects AS o ON c.object_id = o.object_id
                JOIN    " + strDatabaseSpecifier + @"sys.schemas AS s ON o.schema_id = s.schema_id
                LEFT OUTER JOIN " + strDatabaseSpecifier + @"sys.default_constraints AS df ON c.column_id = df.parent_column_id AND c.object_id = df.parent_object_id
                LEFT OUTER JOIN
                        ( SELECT ic.object_id,
                                 ic.index_id,
                                 ic.index_column_id,
                                 ic.column_id,
                                 ic.key_ordinal
                          FROM " + strDatabaseSpecifier + @"sys.index_columns AS ic
                          INNER JOIN " + strDatabaseSpecifier + @"sys.indexes AS ix ON ix.index_id = ic.index_id AND
                                                   ix.object_id = ic.object_id
                          WHERE ix.is_primary_key = 1
                        ) As i ON c.object_id = i.object_id AND c.column_id = i.column_id
                WHERE
                        s.name ='" + strSafeSchemaName + @"' AND	
                        o.name ='" + strSafeTableName + @"';";



                // Populate list with retrieved data
                try
                {
                    // The using block disposes the reader even when reading stops with a
                    // SqlException.
                    using (var objDataReader = objDBCommand.ExecuteReader())
                    {
                        while (objDataReader.Read())
                        {
                            DatabaseColumnInfo objColumn = new DatabaseColumnInfo();

                            // For example "nvarchar" becomes "Nvarchar" and "int" becomes "Int".
                            var strColumnType = objDataReader["data_type"].ToString(); // Type names are lowercase, so the first letter is uppercased to match the enum
                            char[] arrColumntype = strColumnType.ToCharArray();
                            arrColumntype[0] = char.ToUpper(arrColumntype[0]);
                            strColumnType = new string(arrColumntype);

                            // The name check is case-sensitive, so the capitalized type must match
                            // an enum member exactly. Any column whose type has no matching member
                            // is skipped without adding anything to the error message.
                            if (Enum.IsDefined(typeof(BrivaRel.GarvaNor.DatabaseColumnTypes), strColumnType))
                            {

                                if (objDataReader["name"] != DBNull.Value)
                                {
                                    objColumn.DatabaseColumnName = objDataReader["name"].ToString();
                                }
                                if (objDataReader["data_type"] != DBNull.Value)
                                {
                                    // Enum.Parse cannot fail here because the same string already
                                    // passed the IsDefined check above.
                                    objColumn.ColumnType = (BrivaRel.GarvaNor.DatabaseColumnTypes)Enum.Parse(typeof(BrivaRel.GarvaNor.DatabaseColumnTypes), strColumnType);
                                }

                                if (objDataReader["max_length"] != DBNull.Value)
                                {
                                    // For SQL Server, max_length is a byte count and is -1 for max
                                    // types. When the value is NULL, Length keeps its default.
                                    objColumn.Length = int.Parse(objDataReader["max_length"].ToString());
                                }

                                if (objDataReader["key_ordinal"] != DBNull.Value)
                                {
                                    // Bit columns come back as booleans whose ToString gives
                                    // "True" or "False", which bool.Parse accepts. Non-key columns
                                    // are NULL here, so IsPrimaryKey keeps its default.
                                    objColumn.IsPrimaryKey = bool.Parse(objDataReader["key_ordinal"].ToString());
                                }

                                if (objDataReader["is_identity"] != DBNull.Value)
                                {
                                    objColumn.IsIdentity = bool.Parse(objDataReader["is_identity"].ToString());
                                }
                                if (objDataReader["is_nullable"] != DBNull.Value)
                                {
                                    objColumn.IsNullable = bool.Parse(objDataReader["is_nullable"].ToString());
                                }

                                if (objDataReader["has_default_value"] != DBNull.Value)
                                {
                                    objColumn.HasDefaultValue = bool.Parse(objDataReader["has_default_value"].ToString());
                                }

                                // The default text is read only when the flag is set, and the
                                // query sets the flag exactly when a definition exists.
                                if (objColumn.HasDefaultValue)
                                {
                                    if (objDataReader["default_value"] != DBNull.Value)
                                    {
                                        objColumn.DefaultValue = objDataReader["default_value"].ToString();
                                    }
                                }

                                if (objDataReader["precision"] != DBNull.Value)
                                {
                                    objColumn.Precision = int.Parse(objDataReader["precision"].ToString());
                                }
                                if (objDataReader["scale"] != DBNull.Value)
                                {
                                    objColumn.Scale = int.Parse(objDataReader["scale"].ToString());
                                }

                                // Only columns whose type passed the enum check reach the list.
                                objLstColumns.Add(objColumn);
                            }
                        }
                    }
                }
                catch (SqlException objedbEx)
                {
                    // Only the first error in the collection is logged and reported. Control then
                    // falls through, so the caller gets the columns read so far together with the
                    // message.
                    LogHandler.LogInfoLevelHigh("Error on line " + objedbEx.Errors[0].LineNumber.ToString() + ": " + objedbEx.Errors[0].Message, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    strErrorMessage = "Exception raised in Metadata.GetTableColumns" + Environment.NewLine + Environment.NewLine + "Error on line " + objedbEx.Errors[0].LineNumber.ToString() + ":" + Environment.NewLine + objedbEx.Errors[0].Message;
                }

                // This runs after a full read and also after a handled SqlException. On success
                // strErrorMessage is left as the caller passed it.
                objDBCommand.Close();
                return objLstColumns;
            }
            catch (Exception excEx)
            {
                // Any other exception ends up here, including ones raised while building the
                // command or while parsing a value. Partial results are discarded, so the caller
                // has to tell failure from a table with no usable columns by checking
                // strErrorMessage.
                LogHandler.LogError(excEx.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Exception raised in Metadata.GetTableColumns" + Environment.NewLine + Environment.NewLine + excEx.Message;
                return new List<DatabaseColumnInfo>();
            }

        }
    }
}
