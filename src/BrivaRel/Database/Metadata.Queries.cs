/*
 * Reads table and server metadata from SQL Server: row counts, distinct values, CHECK constraints,
 * foreign keys, view text, view columns, collations and the edition. Each public reader opens its
 * own SSDbCommand and runs one statement. It closes the command, and on failure logs and falls
 * back to an empty list, "", 0 or NotDetected, usually with an error message.
 * GetTableCheckDefinitions instead runs on a command the caller owns.
 * GetTablesColumnsFromViewDefinition works only on text, such as the result of GetViewDefinition,
 * by regex and the SplitSelectList tokenizer. On Azure no database switch is written, and the
 * statements run in the connection's own database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel.Database
{
    /// <summary>
    /// The metadata reads the designer, the pivot and lookup dialogs and the table editor call:
    /// row counts, distinct values, foreign keys, view definitions, collations and the edition.
    /// Names and values go in as parameters; identifiers are bracketed with "]" doubled.
    /// </summary>
    public partial class Metadata
    {
        /// <summary>
        /// Builds "[db].[schema].[table]", passing each part through EscapeSqlIdentifier.
        /// </summary>
        private static string QualifiedName(string strDatabaseName, string strSchemaName, string strTableName)
        {
            return "[" + EscapeSqlIdentifier(strDatabaseName) + "].[" + EscapeSqlIdentifier(strSchemaName) + "].[" + EscapeSqlIdentifier(strTableName) + "]";
        }

        /// <summary>
        /// The trailing semicolon and newline let callers put this in front of their statement
        /// directly. The sys catalog views and two-part OBJECT_ID names that follow then resolve in
        /// that database.
        /// </summary>
        private static string UseDatabase(string strDatabaseName, SSDBConnection objDBConnection)
        {
            return objDBConnection.ServerEdition == SQLServerEditions.SQL_Azure ? "" : "USE [" + EscapeSqlIdentifier(strDatabaseName) + "];" + Environment.NewLine;
        }

        /// <summary>
        /// The definitions of the table's CHECK constraints, read on the caller's open command.
        /// </summary>
        private static List<string> GetTableCheckDefinitions(string strDatabaseName, string strSchemaName, string strTableName, ref string strErrorMessage, SSDbCommand objSQLCommand, SQLServerEditions objServerEdition)
        {
            List<string> lstCheckDefinitions = new List<string>();
            try
            {
                // Outside Azure, the database prefix points both the catalog view and the
                // OBJECT_ID name at the target database, e.g. "[Sales].[dbo].[Orders]".
                string strSys = objServerEdition == SQLServerEditions.SQL_Azure ? "" : "[" + EscapeSqlIdentifier(strDatabaseName) + "].";
                objSQLCommand.CommandText = "SELECT cc.definition FROM " + strSys + "sys.check_constraints cc WHERE cc.parent_object_id = OBJECT_ID(@TableName)";
                // The command belongs to the caller, so parameters are cleared before and after.
                // This keeps leftover parameters from riding along in either direction.
                objSQLCommand.Parameters.Clear();
                objSQLCommand.Parameters.AddWithValue("@TableName", strSys + "[" + EscapeSqlIdentifier(strSchemaName) + "].[" + EscapeSqlIdentifier(strTableName) + "]");
                using (IDataReader objReader = objSQLCommand.ExecuteReader())
                {
                    while (objReader.Read())
                    {
                        if (objReader["definition"] != DBNull.Value)
                        {
                            lstCheckDefinitions.Add(objReader["definition"].ToString());
                        }
                    }
                }
                objSQLCommand.Parameters.Clear();
            }
            catch (SqlException ex)
            {
                LogHandler.LogInfoLevelHigh(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "Error occurred in getting the check constraints of the current table: " + ex.Errors[0].Message;
            }
            return lstCheckDefinitions;
        }

        /// <summary>
        /// Rows of the table that the WHERE condition keeps; strWHEREClause comes without the WHERE keyword.
        /// </summary>
        public static int GetNumberOfDataRows(string strDatabaseName, string strSchemaName, string strTableName, string strWHEREClause, out string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            strErrorMessage = "";
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // A WHERE is added only when the condition is not blank after trimming, and null
                // counts as blank. The condition text goes in unchanged.
                objDbCommand.CommandText = "SELECT COUNT(*) FROM " + QualifiedName(strDatabaseName, strSchemaName, strTableName)
                    + ((strWHEREClause ?? "").Trim().Length > 0 ? " WHERE " + strWHEREClause : "");
                int iNumberOfRows = Convert.ToInt32(objDbCommand.Command.ExecuteScalar());
                objDbCommand.Close();
                return iNumberOfRows;
            }
            catch (SqlException ex)
            {
                // 0 is returned on failure as well as for an empty table, so strErrorMessage,
                // reset to "" at the start, tells the two apart.
                LogHandler.LogInfoLevelHigh(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Errors[0].Message;
                return 0;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// The distinct values of one column, sorted, as text; NULL is left out.
        /// </summary>
        public static List<string> GetDistinctValuesInColumn(string strDatabaseName, string strSchemaName, string strTableName, string strColumnName, string strWHEREClause, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            List<string> lstValues = new List<string>();
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                string strColumn = "[" + EscapeSqlIdentifier(strColumnName) + "]";
                // E.g. column "Name" and condition "Active = 1" give: SELECT DISTINCT [Name] FROM
                // [db].[s].[t] WHERE [Name] IS NOT NULL AND (Active = 1) ORDER BY [Name]. The
                // parentheses keep an OR in the caller's condition from bypassing the NULL test.
                objDbCommand.CommandText = "SELECT DISTINCT " + strColumn + " FROM " + QualifiedName(strDatabaseName, strSchemaName, strTableName)
                    + " WHERE " + strColumn + " IS NOT NULL"
                    + ((strWHEREClause ?? "").Trim().Length > 0 ? " AND (" + strWHEREClause + ")" : "")
                    + " ORDER BY " + strColumn;
                using (IDataReader objReader = objDbCommand.ExecuteReader())
                {
                    while (objReader.Read())
                    {
                        // Sorting is done by the server on the column's own type before the values
                        // are turned to text, so numbers 2 and 10 keep numeric order.
                        lstValues.Add(objReader[0].ToString());
                    }
                }
                objDbCommand.Close();
            }
            catch (SqlException ex)
            {
                LogHandler.LogInfoLevelHigh(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Errors[0].Message;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Message;
            }
            return lstValues;
        }

        /// <summary>
        /// One entry per foreign-key column of the table: the column, and the table and column it refers to.
        /// </summary>
        public static List<SSForeignKey> GetForeignKeys(string strDatabaseName, string strSchemaName, string strTableName, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            List<SSForeignKey> lstForeignKeys = new List<SSForeignKey>();
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // Produces one row per column pair of each foreign key, so a two-column key gives
                // two entries, ordered by the parent column's position.
                objDbCommand.CommandText = UseDatabase(strDatabaseName, objDBConnection) +
                    "SELECT pc.name AS ColumnName, rs.name AS RefSchema, rt.name AS RefTable, rc.name AS RefColumn" + Environment.NewLine +
                    "FROM sys.foreign_key_columns fkc" + Environment.NewLine +
                    "INNER JOIN sys.columns pc ON pc.object_id = fkc.parent_object_id AND pc.column_id = fkc.parent_column_id" + Environment.NewLine +
                    "INNER JOIN sys.tables rt ON rt.object_id = fkc.referenced_object_id" + Environment.NewLine +
                    "INNER JOIN sys.schemas rs ON rs.schema_id = rt.schema_id" + Environment.NewLine +
                    "INNER JOIN sys.columns rc ON rc.object_id = fkc.referenced_object_id AND rc.column_id = fkc.referenced_column_id" + Environment.NewLine +
                    "WHERE fkc.parent_object_id = OBJECT_ID(@TableName)" + Environment.NewLine +
                    "ORDER BY pc.column_id";
                // The two-part name resolves in the current database, which is why the USE prefix
                // comes first.
                objDbCommand.Parameters.AddWithValue("@TableName", "[" + EscapeSqlIdentifier(strSchemaName) + "].[" + EscapeSqlIdentifier(strTableName) + "]");
                using (IDataReader objReader = objDbCommand.ExecuteReader())
                {
                    while (objReader.Read())
                    {
                        SSForeignKey objForeignKey = new SSForeignKey();
                        // Database and Table come from the arguments, not from the catalog.
                        objForeignKey.LookupType = LookupTypes.Database;
                        objForeignKey.Database = strDatabaseName;
                        objForeignKey.Table = strTableName;
                        objForeignKey.ParentDatabaseColumnName = objReader["ColumnName"].ToString();
                        objForeignKey.FKTable = new TableInfo() { Schema = objReader["RefSchema"].ToString(), Name = objReader["RefTable"].ToString() };
                        objForeignKey.FKField = objReader["RefColumn"].ToString();
                        lstForeignKeys.Add(objForeignKey);
                    }
                }
                objDbCommand.Close();
            }
            catch (SqlException ex)
            {
                LogHandler.LogInfoLevelHigh(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Errors[0].Message;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Message;
            }
            return lstForeignKeys;
        }

        /// <summary>
        /// The names of the foreign keys on one column; strParentTableAndColumn gets the table and
        /// column the last of them refers to, as [schema].[table].[column].
        /// </summary>
        public static List<string> GetCurrentColumnForeignKeys(string strDatabaseName, string strSchemaName, string strTableName, string strColumnName, ref string strParentTableAndColumn, SSDBConnection objDBConnection, string strSQLPassword)
        {
            List<string> lstForeignKeyNames = new List<string>();
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // Same joins as GetForeignKeys, narrowed to one parent column by name and carrying
                // the constraint name.
                objDbCommand.CommandText = UseDatabase(strDatabaseName, objDBConnection) +
                    "SELECT fk.name AS ForeignKeyName, rs.name AS RefSchema, rt.name AS RefTable, rc.name AS RefColumn" + Environment.NewLine +
                    "FROM sys.foreign_keys fk" + Environment.NewLine +
                    "INNER JOIN sys.foreign_key_columns fkc ON fkc.constraint_object_id = fk.object_id" + Environment.NewLine +
                    "INNER JOIN sys.columns pc ON pc.object_id = fkc.parent_object_id AND pc.column_id = fkc.parent_column_id" + Environment.NewLine +
                    "INNER JOIN sys.tables rt ON rt.object_id = fkc.referenced_object_id" + Environment.NewLine +
                    "INNER JOIN sys.schemas rs ON rs.schema_id = rt.schema_id" + Environment.NewLine +
                    "INNER JOIN sys.columns rc ON rc.object_id = fkc.referenced_object_id AND rc.column_id = fkc.referenced_column_id" + Environment.NewLine +
                    "WHERE fkc.parent_object_id = OBJECT_ID(@TableName) AND pc.name = @ColumnName";
                objDbCommand.Parameters.AddWithValue("@TableName", "[" + EscapeSqlIdentifier(strSchemaName) + "].[" + EscapeSqlIdentifier(strTableName) + "]");
                objDbCommand.Parameters.AddWithValue("@ColumnName", strColumnName);
                using (IDataReader objReader = objDbCommand.ExecuteReader())
                {
                    while (objReader.Read())
                    {
                        // Constraint names are returned bracketed and escaped, ready to drop into
                        // DDL.
                        lstForeignKeyNames.Add("[" + EscapeSqlIdentifier(objReader["ForeignKeyName"].ToString()) + "]");
                        // Overwritten on each row, so with several keys it ends up holding the
                        // last row read. With no rows it keeps the caller's value. These parts are
                        // not escaped.
                        strParentTableAndColumn = "[" + objReader["RefSchema"] + "].[" + objReader["RefTable"] + "].[" + objReader["RefColumn"] + "]";
                    }
                }
                objDbCommand.Close();
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
            return lstForeignKeyNames;
        }

        /// <summary>
        /// The CREATE VIEW text of a view, or "" when it can't be read.
        /// </summary>
        public static string GetViewDefinition(string strDatabaseName, string strSchemaName, string strViewName, ref string strErrorMessage, SSDBConnection objDBConnection, string strSQLPassword)
        {
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                objDbCommand.CommandText = UseDatabase(strDatabaseName, objDBConnection) +
                    "SELECT m.definition FROM sys.sql_modules m WHERE m.object_id = OBJECT_ID(@ViewName)";
                objDbCommand.Parameters.AddWithValue("@ViewName", "[" + EscapeSqlIdentifier(strSchemaName) + "].[" + EscapeSqlIdentifier(strViewName) + "]");
                object objDefinition = objDbCommand.Command.ExecuteScalar();
                objDbCommand.Close();
                return (objDefinition == null || objDefinition == DBNull.Value) ? "" : objDefinition.ToString();
            }
            catch (SqlException ex)
            {
                LogHandler.LogInfoLevelHigh(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Errors[0].Message;
                return "";
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Reads the select list of a view on one base table: a column that is a plain column of the
        /// base table can be updated through the view, an expression can't. A view with a join,
        /// GROUP BY, DISTINCT, UNION or no FROM gives an empty list. objBaseTable gets the base table.
        /// </summary>
        public static List<UpdatebleViewColumn> GetTablesColumnsFromViewDefinition(string strViewDefinition, ref TableInfo objBaseTable)
        {
            List<UpdatebleViewColumn> lstColumns = new List<UpdatebleViewColumn>();
            string strDefinition = Regex.Replace(strViewDefinition ?? "", @"--[^\r\n]*|/\*.*?\*/", " ", RegexOptions.Singleline);
            // The list is everything between the first "AS SELECT" (after an optional TOP n, TOP
            // (n) or PERCENT) and the first FROM that follows. E.g. "CREATE VIEW v AS SELECT TOP
            // (10) a, b FROM dbo.T WHERE x = 1" gives list "a, b" and from "dbo.T WHERE x = 1".
            Match objSelect = Regex.Match(strDefinition, @"\bAS\s+SELECT\s+(?:TOP\s*\(?\s*\d+\s*\)?\s*(?:PERCENT\s+)?)?(?<list>.+?)\s+FROM\s+(?<from>.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // These words are looked for anywhere in the text, including inside literals and
            // subqueries, and any hit gives an empty list.
            if (!objSelect.Success || Regex.IsMatch(strDefinition, @"\b(JOIN|GROUP\s+BY|DISTINCT|UNION)\b", RegexOptions.IgnoreCase))
            {
                return lstColumns;
            }

            // A name is either a bracketed name that may contain doubled "]]", or a bare
            // identifier starting with a letter, "_", "@" or "#".
            const string strName = @"(?:\[(?:[^\]]|\]\])+\]|[A-Za-z_@#][\w@#$]*)";
            Match objFrom = Regex.Match(objSelect.Groups["from"].Value, @"^\s*(?<p1>" + strName + @")(?:\s*\.\s*(?<p2>" + strName + @"))?(?:\s*\.\s*(?<p3>" + strName + @"))?(?:\s+(?:AS\s+)?(?<alias>" + strName + @"))?", RegexOptions.IgnoreCase);
            if (!objFrom.Success)
            {
                return lstColumns;
            }
            // Of up to three dotted parts, the last is the table and the one before it the schema,
            // with "dbo" when there is none. E.g. "[db].[Sales].[Order Lines] ol" gives Order
            // Lines, Sales and alias ol.
            List<string> lstParts = new List<string>() { objFrom.Groups["p1"].Value, objFrom.Groups["p2"].Value, objFrom.Groups["p3"].Value }.FindAll(x => x.Length > 0).Select(UnquoteName).ToList();
            objBaseTable = new TableInfo();
            objBaseTable.Name = lstParts[lstParts.Count - 1];
            objBaseTable.Schema = lstParts.Count > 1 ? lstParts[lstParts.Count - 2] : "dbo";
            // With no alias, the next keyword, e.g. WHERE in "dbo.T WHERE ...", lands in the alias
            // group. Those keywords are rejected, and the table name then serves as the alias.
            string strAlias = objFrom.Groups["alias"].Success && !Regex.IsMatch(objFrom.Groups["alias"].Value, @"^(WHERE|ORDER|WITH|OPTION)$", RegexOptions.IgnoreCase) ? UnquoteName(objFrom.Groups["alias"].Value) : objBaseTable.Name;

            foreach (string strItem in SplitSelectList(objSelect.Groups["list"].Value))
            {
                UpdatebleViewColumn objColumn = new UpdatebleViewColumn();
                objColumn.SchemaName = objBaseTable.Schema;
                objColumn.TableName = objBaseTable.Name;
                objColumn.BaseTableSchemaName = objBaseTable.Schema;
                objColumn.BaseTableName = objBaseTable.Name;

                string strExpression = strItem.Trim();
                string strViewColumnName = "";
                Match objAlias = Regex.Match(strExpression, @"^(?<expr>.+?)\s+(?:AS\s+)?(?<alias>" + strName + @")$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // The "alias = expression" form is tried before "expression [AS] alias". An item
                // like "Total = Price * 2" is therefore not misread by the trailing-alias pattern.
                Match objAliasFirst = Regex.Match(strExpression, @"^(?<alias>" + strName + @")\s*=\s*(?<expr>.+)$", RegexOptions.Singleline);
                if (objAliasFirst.Success)
                {
                    strViewColumnName = UnquoteName(objAliasFirst.Groups["alias"].Value);
                    strExpression = objAliasFirst.Groups["expr"].Value.Trim();
                }
                else if (objAlias.Success && !Regex.IsMatch(objAlias.Groups["expr"].Value, @"\.\s*$"))
                {
                    strViewColumnName = UnquoteName(objAlias.Groups["alias"].Value);
                    strExpression = objAlias.Groups["expr"].Value.Trim();
                }

                // A plain column is any chain of dotted names, e.g. "ol.Qty" or "[Sales].[Order
                // Lines].Qty"; anything else, such as "Price * 2", is an expression.
                Match objPlainColumn = Regex.Match(strExpression, @"^(?:(?<qualifier>" + strName + @")\s*\.\s*)*(?<column>" + strName + @")$");
                if (objPlainColumn.Success && strExpression != "*")
                {
                    string strColumnName = UnquoteName(objPlainColumn.Groups["column"].Value);
                    CaptureCollection colQualifiers = objPlainColumn.Groups["qualifier"].Captures;
                    // Only the qualifier right before the column is compared, case-insensitively,
                    // with the alias and the table name. E.g. "ol.Qty" with alias ol is
                    // updateable; "x.Qty" is not.
                    bool bIsOnBaseTable = colQualifiers.Count == 0
                        || string.Equals(UnquoteName(colQualifiers[colQualifiers.Count - 1].Value), strAlias, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(UnquoteName(colQualifiers[colQualifiers.Count - 1].Value), objBaseTable.Name, StringComparison.OrdinalIgnoreCase);
                    objColumn.ColumnName = strColumnName;
                    objColumn.BaseTableColumnName = strColumnName;
                    objColumn.ViewColumnName = strViewColumnName.Length > 0 ? strViewColumnName : strColumnName;
                    objColumn.Updateable = bIsOnBaseTable;
                }
                else
                {
                    // An expression has no base column. Its names come from the alias, or stay ""
                    // without one; e.g. "Price * 2 AS Total" gives Total, not updateable.
                    objColumn.ColumnName = strViewColumnName;
                    objColumn.BaseTableColumnName = "";
                    objColumn.ViewColumnName = strViewColumnName;
                    objColumn.Updateable = false;
                }
                lstColumns.Add(objColumn);
            }

            return lstColumns;
        }

        /// <summary>
        /// Trims, then removes one outer pair of brackets and turns "]]" back into "]". E.g. "
        /// [a]]b] " gives "a]b"; null gives "".
        /// </summary>
        private static string UnquoteName(string strName)
        {
            string strTrimmed = (strName ?? "").Trim();
            if (strTrimmed.StartsWith("[") && strTrimmed.EndsWith("]"))
            {
                return strTrimmed.Substring(1, strTrimmed.Length - 2).Replace("]]", "]");
            }
            return strTrimmed;
        }

        /// <summary>
        /// Splits a select list at the commas that stand outside brackets, parentheses and quotes.
        /// </summary>
        private static List<string> SplitSelectList(string strSelectList)
        {
            // Runs a single left-to-right scan: inside quotes or brackets every character is
            // skipped until the closing one, and parentheses raise and lower the depth. A doubled
            // quote leaves and re-enters the literal, which ends the same way. E.g. "a, ISNULL(b,
            // 0) AS c, [x,y]" gives "a", " ISNULL(b, 0) AS c" and " [x,y]".
            List<string> lstItems = new List<string>();
            int iDepth = 0;
            int iStart = 0;
            bool bInBracket = false;
            bool bInQuote = false;
            for (int i = 0; i < strSelectList.Length; i++)
            {
                char c = strSelectList[i];
                if (bInQuote) { if (c == '\'') bInQuote = false; continue; }
                if (bInBracket) { if (c == ']') bInBracket = false; continue; }
                if (c == '\'') bInQuote = true;
                else if (c == '[') bInBracket = true;
                else if (c == '(') iDepth++;
                else if (c == ')') iDepth--;
                else if (c == ',' && iDepth == 0)
                {
                    lstItems.Add(strSelectList.Substring(iStart, i - iStart));
                    iStart = i + 1;
                }
            }
            // The text after the last comma is always added, so an empty list text still yields
            // one "" item; items are not trimmed.
            lstItems.Add(strSelectList.Substring(iStart));
            return lstItems;
        }

        /// <summary>
        /// The collations the server offers, by name.
        /// </summary>
        public static List<string> GetServerCollations(SSDBConnection objDBConnection, string strSQLPassword)
        {
            List<string> lstCollations = new List<string>();
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // Any error is only logged and leaves the list empty.
                objDbCommand.CommandText = "SELECT name FROM sys.fn_helpcollations() ORDER BY name";
                using (IDataReader objReader = objDbCommand.ExecuteReader())
                {
                    while (objReader.Read())
                    {
                        lstCollations.Add(objReader["name"].ToString());
                    }
                }
                objDbCommand.Close();
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
            return lstCollations;
        }

        /// <summary>
        /// The server's edition from SERVERPROPERTY('Edition'), e.g. "Developer Edition (64-bit)"
        /// gives Developer_Edition; an edition not listed gives NotDetected.
        /// </summary>
        public static SQLServerEditions GetServerEdition(SSDBConnection objDBConnection, string strSQLPassword)
        {
            try
            {
                SSDbCommand objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                objDbCommand.CommandText = "SELECT CAST(SERVERPROPERTY('Edition') AS nvarchar(128))";
                object objEdition = objDbCommand.Command.ExecuteScalar();
                objDbCommand.Close();

                string strEdition = (objEdition == null || objEdition == DBNull.Value) ? "" : objEdition.ToString();
                // Only a trailing "(64-bit)" is removed before the case-insensitive exact lookup,
                // e.g. "Express Edition with Advanced Services (64-bit)" gives
                // Express_Edition_with_Advanced_Services.
                strEdition = Regex.Replace(strEdition, @"\s*\(64-bit\)\s*$", "").Trim();
                Dictionary<string, SQLServerEditions> dicEditions = new Dictionary<string, SQLServerEditions>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Enterprise Edition", SQLServerEditions.Enterprise_Edition },
                    { "Enterprise Edition: Core-based Licensing", SQLServerEditions.EnterpriseEdition_Core_based_Licensing },
                    { "Enterprise Evaluation Edition", SQLServerEditions.Enterprise_Evaluation_Edition },
                    { "Business Intelligence Edition", SQLServerEditions.Business_Intelligence_Edition },
                    { "Developer Edition", SQLServerEditions.Developer_Edition },
                    { "Express Edition", SQLServerEditions.Express_Edition },
                    { "Express Edition with Advanced Services", SQLServerEditions.Express_Edition_with_Advanced_Services },
                    { "Standard Edition", SQLServerEditions.Standard_Edition },
                    { "Web Edition", SQLServerEditions.Web_Edition },
                    { "SQL Azure", SQLServerEditions.SQL_Azure }
                };
                SQLServerEditions objServerEdition;
                return dicEditions.TryGetValue(strEdition, out objServerEdition) ? objServerEdition : SQLServerEditions.NotDetected;
            }
            catch (Exception ex)
            {
                // A failed query gives NotDetected, the same value as an edition missing from the
                // table.
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return SQLServerEditions.NotDetected;
            }
        }
    }
}
