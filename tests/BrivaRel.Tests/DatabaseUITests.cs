#if BRIVAREL_UI
// The database classes (Metadata, ExecuteSQL, Designer's WHERE building, Import, Export) log through
// LogHandler and call AddinUtilities/Globals, so they build only with the UI cluster; these tests
// are compiled when BRIVAREL_UI is defined.
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Xunit;

namespace BrivaRel.Tests
{
    public class DatabaseMetadataTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public DatabaseMetadataTests(TestDatabase database)
        {
            _database = database;
        }

        private SSDBConnection Connection()
        {
            return TestDatabase.Connection(_database.Name);
        }

        private void Run(string sql)
        {
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = sql;
            command.ExecuteNonQuery();
            command.Close();
        }

        [Fact]
        public void ListsDatabasesAndTheTablesAndViewsOfOne()
        {
            Run("CREATE TABLE [dbo].[Customers] ([ID] INT PRIMARY KEY, [Name] NVARCHAR(50))");
            Run("CREATE VIEW [dbo].[CustomerNames] AS SELECT [Name] FROM [dbo].[Customers]");
            string error = "";

            List<string> databases = Metadata.GetDatabases(ref error, Connection(), "", true);
            List<TableInfo> tables = Metadata.GetDatabaseTables(_database.Name, true, ref error, Connection(), "");

            Assert.Equal("", error);
            Assert.Equal("SELECT", databases[0]);
            Assert.Contains(_database.Name, databases);
            Assert.Equal("", tables[0].Schema);
            Assert.Contains(tables, t => t.Schema == "dbo" && t.Name == "Customers" && t.Type == TableType.Table);
            Assert.Contains(tables, t => t.Schema == "dbo" && t.Name == "CustomerNames" && t.Type == TableType.View);
        }

        [Fact]
        public void ReadsATablesColumnsAndKeys()
        {
            Run("CREATE TABLE [dbo].[Regions] ([Code] NVARCHAR(10) PRIMARY KEY)");
            Run("CREATE TABLE [dbo].[Sales] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Region] NVARCHAR(10) NULL REFERENCES [dbo].[Regions]([Code]), [Amount] DECIMAL(10,2) NOT NULL)");
            string error = "";

            List<DatabaseColumnInfo> columns = Metadata.GetTableColumns(_database.Name, "dbo", "Sales", ref error, Connection(), "");
            List<ColumnConstraintInfo> constraints = Metadata.GetTableConstraints(_database.Name, "dbo", "Sales", ref error, Connection(), "");

            Assert.Equal("", error);
            Assert.Equal(new[] { "ID", "Region", "Amount" }, columns.Select(c => c.DatabaseColumnName));
            DatabaseColumnInfo id = columns[0];
            Assert.True(id.IsPrimaryKey && id.IsIdentity);
            Assert.Equal(DatabaseColumnTypes.Int, id.ColumnType);
            Assert.True(columns[1].IsNullable);
            Assert.Equal(DatabaseColumnTypes.Decimal, columns[2].ColumnType);
            Assert.False(columns[2].IsNullable);
            Assert.Contains(constraints, c => c.DatabaseColumnName == "ID" && c.IsUnique);
        }

        [Fact]
        public void RepeatedKeyValuesAreReportedOnce()
        {
            Run("CREATE TABLE [dbo].[Imports] ([Code] NVARCHAR(10), [Year] INT)");
            Run("INSERT INTO [dbo].[Imports] VALUES ('A', 2024), ('A', 2024), ('A', 2025), ('B', 2024), ('B', 2024), ('B', 2024)");
            string error = "";

            List<List<string>> repeated = Metadata.AreTableRowsUnique(_database.Name, "dbo", "Imports", new List<string> { "Code", "Year" }, Connection(), "", ref error);
            List<List<string>> unique = Metadata.AreTableRowsUnique(_database.Name, "dbo", "Imports", new List<string> { "Code", "Year" }, Connection(), "", ref error, 0, "[Code] = 'A' AND [Year] = 2025");

            Assert.Equal("", error);
            Assert.Equal(new[] { "A|2024", "B|2024" }, repeated.Select(r => string.Join("|", r)).OrderBy(r => r));
            Assert.Empty(unique);
        }

        [Fact]
        public void ScriptRunsInOneTransactionAndAFailingOneLeavesNothing()
        {
            string message = "";
            ExecuteSQL.ExecuteSQLNonQuery("CREATE TABLE [dbo].[Log] ([Line] INT);" + Environment.NewLine + "INSERT INTO [dbo].[Log] VALUES (1), (2);", ref message, Connection(), "");
            Assert.Contains("Successfully", message);

            ExecuteSQL.ExecuteSQLNonQuery("INSERT INTO [dbo].[Log] VALUES (3);" + Environment.NewLine + "INSERT INTO [dbo].[NoSuchTable] VALUES (4);", ref message, Connection(), "");
            // SQL Server names line 2 here; the stand-in reports the batch's first line.
            Assert.StartsWith("SQL Error on line: ", message);
            Assert.Contains("NoSuchTable", message);

            var response = new ExecuteSQLQueryResponse();
            string error = "";
            Assert.True(ExecuteSQL.GetColumnsAndData("SELECT [Line] FROM [dbo].[Log] ORDER BY [Line]", 0, ref response, ref error, "", Connection(), ""));
            Assert.Equal("Line", response.lstColumns[0].ColumnName);
            Assert.Equal(new[] { "1", "2" }, response.lstDataRows.Select(r => r.C[0].V));
        }
    }

    public class DesignerFilterTests
    {
        private static SSDesignerFilter Filter(string column, DesignerColumnFilterOperatorType type, string key, string op, string value1, string value2 = "")
        {
            return new SSDesignerFilter
            {
                Type = DesignerFilterTypes.ColumnFilter,
                DatabaseColumn = column,
                ColumnFilterOperator = new SSDesignerColumnFilterOperator { ColumnFilterType = type, OperatorKey = key, Operator = op },
                Value1 = value1,
                Value2 = value2
            };
        }

        [Fact]
        public void FiltersWithValuesAreJoinedAndQuotedAndEmptyOnesLeftOut()
        {
            var filters = new List<SSDesignerFilter>
            {
                Filter("Amount", DesignerColumnFilterOperatorType.NumberFilter, "BETWEEN", "BETWEEN", "1,000", "2000.5"),
                Filter("Name", DesignerColumnFilterOperatorType.TextFilter, "CONTAINS", "LIKE", "O'[x"),
                Filter("Note", DesignerColumnFilterOperatorType.TextFilter, "EQUALS", "=", ""),
                Filter("Qty]", DesignerColumnFilterOperatorType.NumberFilter, "GREATER", ">", "abc")
            };

            string where = Designer.GenerateWHEREFromDesignerFilters(new List<SSDesignerColumn>(), filters, "AND", "t", false);

            string nl = Environment.NewLine;
            Assert.Equal(" (([IsDeleted] = 0 OR [IsDeleted] IS NULL) AND (" + nl
                + "t.[Amount] BETWEEN 1000 AND 2000.5 AND" + nl
                + "t.[Name] LIKE '%O''[[]x%' AND" + nl
                + "t.[Qty]]] > NULL" + nl + "))" + nl, where);
            Assert.Equal(" ((1=1) OR [IsNew] = 1 )" + nl, Designer.GenerateWHEREFromDesignerFilters(new List<SSDesignerColumn>(), new List<SSDesignerFilter>(), "AND", "t", true));
        }
    }
}
#endif
