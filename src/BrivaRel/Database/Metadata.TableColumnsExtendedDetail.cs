/*
 * Reads column metadata for one SQL Server table and returns it as a list of detail objects, one
 * for each result row whose type name matches a DatabaseColumnTypes member.
 * GetTableColumnsExtendedDetail builds a single text batch from the database, schema and table
 * names, optionally prefixed with a USE statement, runs it through SSDbCommand, and copies each
 * reader row field by field into a new object. Failures are reported through the ref error-message
 * string rather than thrown. After a SqlException the rows read so far are kept and returned,
 * while any other exception yields an empty list.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Reflection;
using BrivaRel.GarvaNor;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        /// <summary>
        /// The returned list is never null. strErrorMessage is written only when an exception is
        /// caught, so a caller that wants to detect failure must compare it with the value it
        /// passed in. An empty list on its own also means the table has no columns with a
        /// recognised type. strSQLPassword is handed to SSDbCommand together with the connection.
        /// </summary>
        public static List<global::GarvaNor.Data.Database.DatabaseColumnInfoExtendedDetail> GetTableColumnsExtendedDetail(string strDatabaseName, string strSchemaName, string strTableName, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            // This outer try catches everything the inner SqlException handler does not, including
            // exceptions thrown while building the command or parsing row values.
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // Unless the connection reports the SQL_Azure edition, the batch starts with USE
                // [name]; so the INFORMATION_SCHEMA and sys views below resolve in the requested
                // database. The ']' is doubled, so a name such as Sales]Q becomes [Sales]]Q]. On
                // SQL_Azure the prefix is empty and the query runs in whichever database the
                // connection already targets, while the TABLE_CATALOG filters still compare
                // against the requested name.
                List<global::GarvaNor.Data.Database.DatabaseColumnInfoExtendedDetail> objDatabaseColumnInfoExtendedList = new List<global::GarvaNor.Data.Database.DatabaseColumnInfoExtendedDetail>();

                //Identify the Database Name
                string strDatabaseNameScript = objDBConnection.ServerEdition == SQLServerEditions.SQL_Azure ? "" : @"USE [" + strDatabaseName?.Replace("]", "]]") + "];";

                //Escape quotes in names placed inside string literals
                strSchemaName = strSchemaName?.Replace("'", "''");
                // Schema and table names are overwritten with single quotes doubled, because every
                // later use splices them into '...' string literals in the SQL. For example,
                // Order's becomes Order''s, which SQL Server reads back as Order's.
                strTableName = strTableName?.Replace("'", "''");
                // The database name needs a second copy that is escaped differently. The USE
                // prefix was built from the original with ']' doubled, whereas the TABLE_CATALOG
                // comparisons need quotes doubled. So Shop'DB appears as [Shop'DB] in USE and as
                // 'Shop''DB' in the WHERE clauses.
                string strDatabaseNameLiteral = strDatabaseName?.Replace("'", "''");

                //Query the Information Schema to retreive Column Attributes for the specified Table/Field
                objDbCommand.CommandText = strDatabaseNameScript + Environment.NewLine +

                    @"SELECT 
		                C.[COLUMN_NAME] [Name]
		                ,C.[DATA_TYPE] [ColumnType]
		                ,C.[CHARACTER_MAXIMUM_LENGTH] [Length]
		                ,ISNULL
		                    ((SELECT 
				                CAST(DATEDIFF(DAY, obj.modify_date, GETDATE()) AS [varchar](33))
			                FROM 
				                sys.objects [obj]
				                INNER JOIN sys.COLUMNS [col] on obj.object_id = col.OBJECT_ID
				                INNER JOIN sys.schemas [sch]  on obj.schema_id = sch.schema_id
			                WHERE 
				                obj.type IN ('S', 'U')
				                AND col.column_id = ORDINAL_POSITION
				                AND sch.name = '" + strSchemaName + @"' 
				                AND OBJECT_NAME(obj.OBJECT_ID) = '" + strTableName + @"'),-1) [DaysSinceLastUpdated]
						,ISNULL((SELECT 
				                CAST(sum(p.rows) as [nvarchar](20))
			                FROM 
		                        sys.tables [t]
			                    INNER JOIN sys.schemas [s] on t.schema_id=s.schema_id
			                    LEFT OUTER JOIN sys.indexes i ON t.OBJECT_ID = i.object_id
			                    join sys.partitions p on i.object_id = p.object_id and i.index_id = p.index_id
		                    WHERE 
				                s.name='" + strSchemaName + @"'
				                AND t.name='" + strTableName + @"'
				                AND i.type in (0,1)
			                GROUP BY 
				                s.name, t.name),-1) [NumberOfRecords]
		                ,ISNULL
		                    ((SELECT 
				                CAST(1 as [bit])
			                FROM	
				                INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC
				                INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE CU ON TC.CONSTRAINT_NAME = CU.CONSTRAINT_NAME
				                INNER JOIN INFORMATION_SCHEMA.COLUMNS C1 ON C1.TABLE_CATALOG = CU.TABLE_CATALOG AND C1.TABLE_SCHEMA = CU.TABLE_SCHEMA AND C1.TABLE_NAME = CU.TABLE_NAME AND C1.COLUMN_NAME = CU.COLUMN_NAME
			                WHERE 
				                CONSTRAINT_TYPE = 'PRIMARY KEY'
				                AND C.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
				                AND C.TABLE_SCHEMA = '" + strSchemaName + @"' 
				                AND C.TABLE_NAME = '" + strTableName + @"' 
				                AND TC.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
				                AND TC.TABLE_SCHEMA = '" + strSchemaName + @"' 
				                AND TC.TABLE_NAME = '" + strTableName + @"' 
				                AND C.COLUMN_NAME = CU.COLUMN_NAME),0) [IsPrimaryKey]
		                ,ISNULL(COLUMNPROPERTY
		                    (object_id(QUOTENAME(C.TABLE_SCHEMA) + '.' + QUOTENAME(C.TABLE_NAME)), C.COLUMN_NAME, 'IsIdentity'),0) [IsIdentity]
		                ,CASE 
			                WHEN C.IS_NULLABLE = 'YES' THEN 1
			                ELSE 0
		                END [IsNullable]
		                ,CASE
			                WHEN COLUMN_DEFAULT IS NULL THEN 0
			                ELSE 1
		                END [HasDefaultValue]
		                ,COLUMN_DEFAULT [DefaultValue]
		                ,ISNULL
		                    ((SELECT TOP 1 
				                OBJECT_NAME(f.constraint_object_id) + ':' + OBJECT_NAME(f.referenced_object_id) + '._' + OBJECT_NAME(fc.referenced_object_id) + '.' +  COL_NAME(fc.referenced_object_id, fc.referenced_column_id) 
			                FROM 
				                sys.foreign_key_columns fc
				                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE 
				                f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') 
				                AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME
			                ), 'NULL') [ForeignKey]
		                ,ISNULL((SELECT OBJECT_SCHEMA_NAME(f.referenced_object_id)
			                FROM sys.foreign_key_columns fc
			                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME), '') [FKTableSchema]
		                ,ISNULL((SELECT OBJECT_NAME(f.referenced_object_id)
			                FROM sys.foreign_key_columns fc
			                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME), '') [FKTableName]
		                ,ISNULL((SELECT COL_NAME(fc.referenced_object_id, fc.referenced_column_id)
			                FROM sys.foreign_key_columns fc
			                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME), '') [FkColumnName]
		                ,C.NUMERIC_PRECISION [Precision]
		                ,C.NUMERIC_SCALE [Scale]
						--Identify if Column is the Index
		                ,ISNULL(
		                    (SELECT 
				                1
			                FROM 
				                sys.indexes i
				                INNER JOIN sys.index_columns ic on i.object_id = ic.object_id and i.index_id = ic.index_id	
				                INNER JOIN sys.tables t on i.object_id=t.object_id
				                INNER JOIN sys.schemas s on t.schema_id=s.schema_id
				                INNER JOIN sys.columns c1 on i.object_id=c1.object_id and ic.column_id =c1.column_id 
			                WHERE 
				                s.name = '" + strSchemaName + @"' 
				                AND t.name= '" + strTableName + @"'
				                AND c1.Name = C.COLUMN_NAME GROUP BY c1.Name) , 0) [IndexKey]		
	                FROM 
		                INFORMATION_SCHEMA.COLUMNS C
	                WHERE 
		                C.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
		                AND C.TABLE_SCHEMA = '" + strSchemaName + @"' 
		                AND C.TABLE_NAME = '" + strTableName + @"'" + Environment.NewLine +
                    //Validate Index/Unique
                    @"UNION ALL" + Environment.NewLine +
                    //Query the Information Schema to retreive Column Attributes for the specified Table
                    @"SELECT 
		                C.[COLUMN_NAME] [Name]
		                ,C.[DATA_TYPE] [ColumnType]
		                ,C.[CHARACTER_MAXIMUM_LENGTH] [Length]
		                ,ISNULL
		                    ((SELECT 
				                CAST(DATEDIFF(DAY, obj.modify_date, GETDATE()) AS [varchar](33))
			                FROM 
				                sys.objects [obj]
				                INNER JOIN sys.COLUMNS [col] on obj.object_id = col.OBJECT_ID
				                INNER JOIN sys.schemas [sch]  on obj.schema_id = sch.schema_id
			                WHERE 
				                obj.type IN ('S', 'U')
				                AND col.column_id = ORDINAL_POSITION
				                AND sch.name = '" + strSchemaName + @"' 
				                AND OBJECT_NAME(obj.OBJECT_ID) = '" + strTableName + @"')
			                ,-1) [DaysSinceLastUpdated]
						,ISNULL((SELECT 
				                CAST(sum(p.rows) as [nvarchar](20))
			                FROM 
		                        sys.tables [t]
			                    INNER JOIN sys.schemas [s] on t.schema_id=s.schema_id
			                    LEFT OUTER JOIN sys.indexes i ON t.OBJECT_ID = i.object_id
			                    join sys.partitions p on i.object_id = p.object_id and i.index_id = p.index_id
		                    WHERE 
				                s.name='" + strSchemaName + @"'
				                AND t.name='" + strTableName + @"'
				                AND i.type in (0,1)
			                GROUP BY 
				                s.name, t.name),-1) [NumberOfRecords]
		                ,ISNULL
		                    ((SELECT 
				                CAST(1 as [bit])
			                FROM	
				                INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC
				                INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE CU ON TC.CONSTRAINT_NAME = CU.CONSTRAINT_NAME
				                INNER JOIN INFORMATION_SCHEMA.COLUMNS C1 ON C1.TABLE_CATALOG = CU.TABLE_CATALOG AND C1.TABLE_SCHEMA = CU.TABLE_SCHEMA AND C1.TABLE_NAME = CU.TABLE_NAME AND C1.COLUMN_NAME = CU.COLUMN_NAME
			                WHERE 
				                CONSTRAINT_TYPE = 'PRIMARY KEY'
				                AND C.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
				                AND C.TABLE_SCHEMA = '" + strSchemaName + @"' 
				                AND C.TABLE_NAME = '" + strTableName + @"' 
				                AND TC.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
				                AND TC.TABLE_SCHEMA = '" + strSchemaName + @"' 
				                AND TC.TABLE_NAME = '" + strTableName + @"' 
				                AND C.COLUMN_NAME = CU.COLUMN_NAME),0) [IsPrimaryKey]
		                ,ISNULL(COLUMNPROPERTY
		                    (object_id(QUOTENAME(C.TABLE_SCHEMA) + '.' + QUOTENAME(C.TABLE_NAME)), C.COLUMN_NAME, 'IsIdentity'),0) [IsIdentity]
		                ,CASE 
			                WHEN C.IS_NULLABLE = 'YES' THEN 1
			                ELSE 0
		                END [IsNullable]
		                ,CASE
			                WHEN COLUMN_DEFAULT IS NULL THEN 0
			                ELSE 1
		                END [HasDefaultValue]
		                ,COLUMN_DEFAULT [DefaultValue]
		                ,ISNULL
		                    ((SELECT top 1
				                OBJECT_NAME(f.constraint_object_id) + ':' + OBJECT_NAME(f.referenced_object_id) + '._' + OBJECT_NAME(fc.referenced_object_id) + '.' +  COL_NAME(fc.referenced_object_id, fc.referenced_column_id) 
			                FROM 
				                sys.foreign_key_columns fc
				                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE 
				                f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') 
				                AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME
			                ), 'NULL') [ForeignKey]
		                ,ISNULL((SELECT OBJECT_SCHEMA_NAME(f.referenced_object_id)
			                FROM sys.foreign_key_columns fc
			                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME), '') [FKTableSchema]
		                ,ISNULL((SELECT OBJECT_NAME(f.referenced_object_id)
			                FROM sys.foreign_key_columns fc
			                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME), '') [FKTableName]
		                ,ISNULL((SELECT COL_NAME(fc.referenced_object_id, fc.referenced_column_id)
			                FROM sys.foreign_key_columns fc
			                INNER JOIN sys.foreign_keys f ON f.object_id = fc.constraint_object_id
			                WHERE f.parent_object_id = OBJECT_ID('" + strSchemaName + @".[" + strTableName + @"]') AND COL_NAME(fc.parent_object_id, fc.parent_column_id) = C.COLUMN_NAME), '') [FkColumnName]
		                ,C.NUMERIC_PRECISION [Precision]
		                ,C.NUMERIC_SCALE [Scale]
						--Identify if Column is the Index
		                ,ISNULL(
		                    (SELECT 
				                1
			                FROM 
				                sys.indexes i
				                INNER JOIN sys.index_columns ic on i.object_id = ic.object_id and i.index_id = ic.index_id	
				                INNER JOIN sys.tables t on i.object_id=t.object_id
				                INNER JOIN sys.schemas s on t.schema_id=s.schema_id
				                INNER JOIN sys.columns c1 on i.object_id=c1.object_id and ic.column_id =c1.column_id 
			                WHERE 
				                s.name = '" + strSchemaName + @"' 
				                AND t.name= '" + strTableName + @"'
				                AND c1.Name = C.COLUMN_NAME GROUP BY c1.Name) , 0) [IndexKey]		
		                FROM 
			                INFORMATION_SCHEMA.COLUMNS C
		                WHERE 
			                C.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
			                AND C.TABLE_SCHEMA = '" + strSchemaName + @"' 
			                AND C.TABLE_NAME = '" + strTableName + @"'
			                AND concat('Index_', C.COLUMN_NAME) IN (SELECT i.name FROM sys.indexes i WHERE i.object_id = OBJECT_ID(QUOTENAME(C.TABLE_SCHEMA) + '.' + QUOTENAME(C.TABLE_NAME)))
						--UNION
						--Identify if Column is Index
						--SELECT 
						--	'Index_' + Column_Name [Name]
						--	,'BIT' [ColumnType]
						--	,'' [Length]
						--	,'-1' [DaysSinceLastUpdated]
						--	,'0' [NumberOfRecords]
						--	,0 [IsPrimaryKey]
						--	,0 [IsIdentity]
						--	,0 [IsNullable]
						--	,0 [HasDefaultValue]
						--	,'' [DefaultValue]
						--	,'' [ForeignKey]
						--	,'' [FKSchemaName]
						--	,'' [FKTableName]
						--	,'' [FkColumnValue]
						--	,'' [Precision]
						--	,'' [Scale]
						--	,1 [IndexKey]
		                --FROM 
			               -- INFORMATION_SCHEMA.COLUMNS C
		                --WHERE 
			               -- C.TABLE_CATALOG = '" + strDatabaseNameLiteral + @"' 
			               -- AND C.TABLE_SCHEMA = '" + strSchemaName + @"' 
			               -- AND C.TABLE_NAME = '" + strTableName + @"'
			               -- AND ISNULL(
		                   -- (SELECT 
				                 -- TOP 1 1
			                  -- FROM 
				                 -- sys.indexes i
				                 -- INNER JOIN sys.index_columns ic on i.object_id = ic.object_id and i.index_id = ic.index_id	
				                 -- INNER JOIN sys.tables t on i.object_id=t.object_id
				                 -- INNER JOIN sys.schemas s on t.schema_id=s.schema_id
				                 -- INNER JOIN sys.columns c1 on i.object_id=c1.object_id and ic.column_id =c1.column_id 
			                  -- WHERE 
				                 -- s.name ='" + strSchemaName + @"' 
				                 -- AND t.name='" + strTableName + @"'
				                 -- AND c1.name='" + strDatabaseNameLiteral + @"'
				               -- ), 0) = 0";

                
                // The batch has two SELECTs joined by UNION ALL. The first returns one row per
                // column of the table from INFORMATION_SCHEMA.COLUMNS. The second repeats the same
                // column list but keeps only columns for which the table has an index named Index_
                // followed by the column name. A column Email with an index called Index_Email
                // therefore produces two identical rows and ends up twice in the list, while other
                // columns appear once. Only SqlException is caught here, so the method can still
                // close the command and return after a SQL failure.
                try
                {
                    // ExecuteReader runs the whole batch. The USE statement produces no result
                    // set, so the rows read come from the combined SELECT. The reader is disposed
                    // at the end of the using block, before the command is closed.
                    using (var objReader = objDbCommand.ExecuteReader())
                    {
                        // The query has no ORDER BY, so rows, and therefore list entries, arrive
                        // in whatever order SQL Server returns them.
                        while (objReader.Read())
                        {
                            global::GarvaNor.Data.Database.DatabaseColumnInfoExtendedDetail objDatabaseColumnInfoExtended = new global::GarvaNor.Data.Database.DatabaseColumnInfoExtendedDetail();
                            // DATA_TYPE holds SQL Server type names such as varchar or datetime2.
                            // Only the first character is upper-cased, giving Varchar or
                            // Datetime2, so enum member names must use exactly that casing to
                            // match. An empty type name would make charArr[0] throw, which the
                            // outer handler catches.
                            string strTypeName = objReader["ColumnType"].ToString();
                            char[] charArr = strTypeName.ToCharArray();
                            charArr[0] = char.ToUpper(charArr[0]);
                            strTypeName = new string(charArr);

                            // Enum.IsDefined with a string is case-sensitive, so a row is kept
                            // only when the capitalised name exactly matches a DatabaseColumnTypes
                            // member. Rows of any other type are skipped silently, without setting
                            // an error message.
                            if (Enum.IsDefined(typeof(BrivaRel.GarvaNor.DatabaseColumnTypes), strTypeName))
                            {
                                if (objReader["Name"] != DBNull.Value) objDatabaseColumnInfoExtended.DatabaseColumnName = objReader["Name"].ToString();

                                if (objReader["ColumnType"] != DBNull.Value)
                                    objDatabaseColumnInfoExtended.ColumnType = (GarvaNor.DatabaseColumnTypes)Enum.Parse(typeof(GarvaNor.DatabaseColumnTypes), strTypeName);

                                // CHARACTER_MAXIMUM_LENGTH is null for non-character types, which
                                // leaves Length at its default. It is -1 for max types such as
                                // nvarchar(max), which int.Parse turns into -1.
                                if (objReader["Length"] != DBNull.Value) objDatabaseColumnInfoExtended.Length = int.Parse(objReader["Length"].ToString());
                                // IsPrimaryKey is a bit, which the reader returns as a bool. Its
                                // ToString gives True or False, and bool.Parse accepts both. A
                                // column in the primary key gets True, and every other column gets
                                // False through the ISNULL(...,0) fallback.
                                if (objReader["IsPrimaryKey"] != DBNull.Value) objDatabaseColumnInfoExtended.IsPrimaryKey = bool.Parse(objReader["IsPrimaryKey"].ToString());
                                // COLUMNPROPERTY yields 1 or 0 as an int, and ISNULL turns a null
                                // into 0. Convert.ToBoolean maps any non-zero value to true.
                                if (objReader["IsIdentity"] != DBNull.Value) objDatabaseColumnInfoExtended.IsIdentity = Convert.ToBoolean(objReader["IsIdentity"]);
                                // IsNullable and HasDefaultValue come from CASE expressions as int
                                // 1 or 0. IS_NULLABLE = YES gives 1, and a non-null COLUMN_DEFAULT
                                // gives 1.
                                if (objReader["IsNullable"] != DBNull.Value) objDatabaseColumnInfoExtended.IsNullable = Convert.ToBoolean(objReader["IsNullable"]);
                                if (objReader["HasDefaultValue"] != DBNull.Value) objDatabaseColumnInfoExtended.HasDefaultValue = Convert.ToBoolean(objReader["HasDefaultValue"]);
                                // HasDefaultValue must be assigned before this check, because
                                // DefaultValue is copied only when it is true. The value is the
                                // default definition text as stored in COLUMN_DEFAULT, for example
                                // ((0)) or (getdate()).
                                if (objDatabaseColumnInfoExtended.HasDefaultValue && objReader["DefaultValue"] != DBNull.Value)
                                    objDatabaseColumnInfoExtended.DefaultValue = objReader["DefaultValue"].ToString();

                                // ForeignKey is never DBNull. With no foreign key it holds the
                                // four-letter string NULL. Otherwise it holds
                                // constraint:table._table.column, built from the first matching
                                // key column; for example, FK_Order_Customer:Customer._Customer.Id
                                // for a column referencing Customer.Id. The referenced table name
                                // appears twice because both f.referenced_object_id and
                                // fc.referenced_object_id are used.
                                if (objReader["ForeignKey"] != DBNull.Value) objDatabaseColumnInfoExtended.ForeignKey = objReader["ForeignKey"].ToString();
                                // FKTableSchema, FKTableName and FKColumnName each get an empty
                                // string when the column has no foreign key. Otherwise they get
                                // the referenced schema, table and column name, looked up through
                                // OBJECT_ID of the schema-qualified table and matched on column
                                // name.
                                if (objReader["FKTableSchema"] != DBNull.Value) objDatabaseColumnInfoExtended.FKTableSchema = objReader["FKTableSchema"].ToString();
                                if (objReader["FKTableName"] != DBNull.Value) objDatabaseColumnInfoExtended.FKTableName = objReader["FKTableName"].ToString();
                                if (objReader["FKColumnName"] != DBNull.Value) objDatabaseColumnInfoExtended.FKColumnName = objReader["FKColumnName"].ToString();

                                // NUMERIC_PRECISION and NUMERIC_SCALE are null for non-numeric
                                // types, leaving Precision and Scale unset. For decimal(18,2) they
                                // give 18 and 2, and int reports precision 10 and scale 0.
                                if (objReader["Precision"] != DBNull.Value) objDatabaseColumnInfoExtended.Precision = int.Parse(objReader["Precision"].ToString());
                                if (objReader["Scale"] != DBNull.Value) objDatabaseColumnInfoExtended.Scale = int.Parse(objReader["Scale"].ToString());

                                // IndexKey is stored as text: 1 when the column belongs to any
                                // index on the table, 0 otherwise. The GROUP BY on the column name
                                // collapses several index memberships into one row, so the
                                // subquery yields at most one value.
                                if (objReader["IndexKey"] != DBNull.Value) objDatabaseColumnInfoExtended.IndexKey = objReader["IndexKey"].ToString();

                                objDatabaseColumnInfoExtendedList.Add(objDatabaseColumnInfoExtended);
                            }
                        }
                        
                    }
                }
                catch (SqlException sqlEx)
                {
                    // Only the first error in the collection is reported. Its LineNumber counts
                    // from the start of the batch, whose first line is the USE prefix, or an empty
                    // line on SQL_Azure.
                    LogHandler.LogInfoLevelHigh("SQL ERROR: While retrieving Table/Column Metadata we received an error on line " + sqlEx.Errors[0].LineNumber + " of our script: " + sqlEx.Errors[0].Message, MethodBase.GetCurrentMethod().Name);
                    // The caller gets the same detail as the log plus a heading. Execution then
                    // falls through to Close and returns whatever rows were added before the
                    // exception. That is none if the exception came from ExecuteReader itself.
                    strErrorMessage = "An error occured while retrieving Table/Column Metadata: " + Environment.NewLine + Environment.NewLine +
                        "SQL ERROR: While retrieving Table/Column Metadata we received an error on line " + sqlEx.Errors[0].LineNumber + " of our script: " + Environment.NewLine + sqlEx.Errors[0].Message;
                }
                // This line is reached after a normal read and after a caught SqlException. Any
                // other exception goes straight to the outer handler instead.
                objDbCommand.Close();

                // After a SqlException this list may hold only part of the columns, so the error
                // string, not the list size, tells a caller whether the read completed.
                return objDatabaseColumnInfoExtendedList;
            }
            catch (Exception ex)
            {
                // ex.ToString() logs the full exception text including the stack trace.
                // MethodBase.GetCurrentMethod().Name supplies the method name as the log source.
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                // Unlike the SQL handler, only ex.Message reaches the caller, and any rows already
                // read are discarded.
                strErrorMessage = "An error occured while retrieving Table/Column Metadata: " + Environment.NewLine + Environment.NewLine + ex.Message;
                // A fresh empty list keeps the return value non-null on this path too.
                return new List<global::GarvaNor.Data.Database.DatabaseColumnInfoExtendedDetail>();
            }
        }
    }
}
