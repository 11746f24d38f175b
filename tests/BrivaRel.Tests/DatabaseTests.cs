/*
 * Gives each test class its own database on the SQL Server named by environment variables, and
 * checks the database layer both against that server and without one. TestDatabase creates the
 * database once for each class that takes it as a fixture. It also hands out connection settings
 * that any test can use, with an optional password to provoke a refused login. DatabaseTests drive
 * SSDbCommand through committed and rolled-back transactions, ask Metadata which pivoted sheet
 * cells need new rows, and check the login error. DatabaseRuleTests need no server: they check how
 * filter selections are written into SQL text and how cell texts become typed table values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Microsoft.Data.SqlClient;
using Xunit;

namespace BrivaRel.Tests
{
    // A database of its own on the SQL Server that BRIVAREL_TEST_SQLSERVER names ("127.0.0.1,PORT";
    // .ci/run starts the stand-in in stubs/SqlServer there).
    public class TestDatabase : IDisposable
    {
        /// <summary>
        /// The name takes the first 8 hex digits of a new GUID, so each class fixture gets a fresh
        /// database and tables made by one test class never meet those of another.
        /// </summary>
        public TestDatabase()
        {
            Name = "BrivaRelTests_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The connection names no default database, since the one about to be created does not
            // exist yet.
            var command = new SSDbCommand(Connection(""), "");
            command.CommandText = "CREATE DATABASE [" + Name + "]";
            command.ExecuteNonQuery();
            command.Close();
        }

        public string Name { get; }

        // Runs a statement in this database.
        public void Run(string sql)
        {
            // Each statement gets its own command and connection, with this database as the
            // default, and is closed once it has run.
            var command = new SSDbCommand(Connection(Name), "");
            command.CommandText = sql;
            command.ExecuteNonQuery();
            command.Close();
        }

        /// <summary>
        /// Server, user and password come from environment variables, with built-in fallbacks. A
        /// password passed in takes the place of both; the login tests use this to get a refused
        /// connection. TrustServerCertificate lets the encrypted connection accept the server's
        /// certificate without a trusted chain.
        /// </summary>
        public static SSDBConnection Connection(string database, string password = null)
        {
            return new SSDBConnection
            {
                SQLServerName = Environment.GetEnvironmentVariable("BRIVAREL_TEST_SQLSERVER") ?? "127.0.0.1,14330",
                DefaultDatabase = database,
                AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer,
                SQLUserName = Environment.GetEnvironmentVariable("BRIVAREL_TEST_SQLUSER") ?? "postgres",
                SQLPassword = password ?? Environment.GetEnvironmentVariable("BRIVAREL_TEST_SQLPASSWORD") ?? "postgres",
                SQLSavePassword = true,
                TrustServerCertificate = true
            };
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One TestDatabase serves every test in this class, so each test creates its tables under
    /// names the others don't use.
    /// </summary>
    public class DatabaseTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public DatabaseTests(TestDatabase database)
        {
            _database = database;
        }

        [Fact]
        public void CommandKeepsCommittedRowsDropsRolledBackOnesAndCollectsMessages()
        {
            // One command is reused for every statement, and the CREATE TABLE runs before any
            // transaction is begun.
            var command = new SSDbCommand(TestDatabase.Connection(_database.Name), "");
            command.CommandText = "CREATE TABLE [dbo].[Orders] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Item] NVARCHAR(50))";
            command.ExecuteNonQuery();

            // The first transaction commits the row "kept". The second reuses the same @Item
            // parameter with a new value and is rolled back, so exactly one row should remain.
            command.BeginTransaction();
            command.CommandText = "INSERT INTO [dbo].[Orders] ([Item]) VALUES (@Item)";
            command.Parameters.AddWithValue("@Item", "kept");
            command.ExecuteNonQuery();
            command.CommitTransaction();

            command.BeginTransaction();
            command.Parameters["@Item"].Value = "dropped";
            command.ExecuteNonQuery();
            command.RollbackTransaction();

            // Parameters are cleared because the next text has none, and the finished transaction
            // is detached so the count runs outside both transactions.
            command.Parameters.Clear();
            command.Command.Transaction = null;
            // PRINT makes the server send an informational message; the command gathers such
            // messages into Result, which the last assertion reads after Close.
            command.CommandText = "PRINT 'counted'; SELECT COUNT(*) FROM [dbo].[Orders]";
            int count = command.ExecuteScalar();
            command.Close();

            Assert.Equal(1, count);
            Assert.Contains("counted", command.Result);
        }

        [Fact]
        public void PivotedValuesToInsertAreTheCellsWhoseKeyHasNoRowYet()
        {
            // The table's key is Product plus Region, and only the pair P1/North has a row so far.
            _database.Run("CREATE TABLE [dbo].[Sales] ([Product] NVARCHAR(10) NOT NULL, [Region] NVARCHAR(10) NOT NULL, [Amount] NVARCHAR(10), PRIMARY KEY ([Product], [Region]))");
            _database.Run("INSERT INTO [dbo].[Sales] VALUES ('P1', 'North', '5')");
            // Sheet: Product in column 1, then one Amount column per region key: North in 2, South in 3.
            var range = new SSExportSetting { MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = "Sales", PivotKeyColumn = "Region", PivotValueColumn = "Amount" };
            // Product is a key read from sheet column 1. Region is the pivot key and has no sheet
            // column of its own (index 0). Amount is the value held in each pivoted cell.
            range.lstColumnMapping = new List<SSColumnMapping>
            {
                new SSColumnMapping { DatabaseColumnName = "Product", ColumnType = DatabaseColumnTypes.Nvarchar, IsKeyColumn = true, MappingType = MappingTypes.MapToSpreadsheet, AbsoluteSheetColumnIndex = 1 },
                new SSColumnMapping { DatabaseColumnName = "Region", ColumnType = DatabaseColumnTypes.Nvarchar, IsKeyColumn = true, MappingType = MappingTypes.PivotKeyColumn, AbsoluteSheetColumnIndex = 0 },
                new SSColumnMapping { DatabaseColumnName = "Amount", ColumnType = DatabaseColumnTypes.Nvarchar, MappingType = MappingTypes.MapToSpreadsheet, AbsoluteSheetColumnIndex = 2 }
            };
            // North is the first pivoted column and South the second; with Product in column 1
            // they sit in columns 2 and 3. The changed row is a modified one for key P1 whose
            // cells 2 and 3 hold 6 and 7.
            range.lstPivotedColumns = new List<SSPivotedColumnInfo> { new SSPivotedColumnInfo { DatabaseKey = "North", ExcelColumnOrder = 1 }, new SSPivotedColumnInfo { DatabaseKey = "South", ExcelColumnOrder = 2 } };
            var row = new DCR { M = true, I = false, D = false };
            row.K.PrimaryKeyValue.Add(new C { I = 1, V = "P1" });
            row.C.Add(new C { I = 2, V = "6" });
            row.C.Add(new C { I = 3, V = "7" });
            range.lstChangedRows = new List<DCR> { row };

            // Each pivoted cell's key pair is looked up in the table. P1/North exists, so cell 2
            // stays an update; P1/South has no row, so only cell 3 comes back to be inserted.
            List<DCR> toInsert = Metadata.GetNewPivotedValuesToInsert(range, new SSPersistedDocSettings { DatabaseConnection = TestDatabase.Connection(_database.Name) }, "");

            // North has its row (an update); only South's cell is a new row.
            Assert.Equal(new[] { "3=7" }, toInsert.SelectMany(r => r.C).Select(c => c.I + "=" + c.V));
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheLoginError()
        {
            // The connection is opened inside the SSDbCommand constructor, so the refusal throws
            // there; 18456 is SQL Server's error number for a failed login.
            var error = Assert.Throws<SqlException>(() => new SSDbCommand(TestDatabase.Connection(_database.Name, "wrong"), ""));
            Assert.Equal(18456, error.Number);
        }
    }

    // Rules of the database helpers that the import and save jobs rest on (no database needed).
    public class DatabaseRuleTests
    {
        /// <summary>
        /// For @ parameters the filter name's space becomes an underscore, while $ group tokens
        /// keep it; the selected value's name "SalesRegion" still matches "Sales Region". Tracing:
        /// N'O loses its apostrophe and becomes 'NO', and the text gives 'North'. Group 1's ID
        /// gives 'EU', while group 2 was never selected and gives NULL. Year has no selection and
        /// gives an empty string. The user name is quoted with its apostrophe doubled.
        /// </summary>
        [Fact]
        public void SingleSelectFilterValuesAreQuotedAndMissingOnesBecomeEmptyOrNull()
        {
            var filters = new List<SSFilter> { new SSFilter { FilterName = "Sales Region" }, new SSFilter { FilterName = "Year" } };
            var selected = new SSFilterSelectedValue { FilterName = "SalesRegion", FilterValues = "N'O", FilterTexts = "North" };
            selected.FilterRowGroups.Add(new List<SSFilterRowGroup> { new SSFilterRowGroup { GroupNumber = 1, GroupValue = "EU", GroupText = "Europe" } });

            string sql = DBUtilities.InsertSQLParameterValues(
                "WHERE r = @Sales_Region_Code AND t = @Sales_Region_Text AND g = $Sales Region_Group1_ID$ AND h = $Sales Region_Group2_Text$ AND y = @Year_Code AND u = $ActiveWindowsUserName$",
                filters, new List<SSFilterSelectedValue> { selected }, @"DOM\o'brien", false);

            Assert.Equal("WHERE r = 'NO' AND t = 'North' AND g = 'EU' AND h = NULL AND y = '' AND u = 'DOM\\o''brien'", sql);
        }

        /// <summary>
        /// With the last argument true (the multi-select case), FilterValues already hold a quoted
        /// list and go in as they are. An empty text becomes NULL, and the group IDs EU, US, EU
        /// shrink to the distinct 'EU','US' in first-seen order.
        /// </summary>
        [Fact]
        public void MultiSelectFilterValuesGoInAsListsWithDistinctGroupValues()
        {
            var filters = new List<SSFilter> { new SSFilter { FilterName = "Region" } };
            var selected = new SSFilterSelectedValue { FilterName = "Region", FilterValues = "'a','b'", FilterTexts = "" };
            selected.FilterRowGroups.Add(new List<SSFilterRowGroup> { new SSFilterRowGroup { GroupNumber = 1, GroupValue = "EU" } });
            selected.FilterRowGroups.Add(new List<SSFilterRowGroup> { new SSFilterRowGroup { GroupNumber = 1, GroupValue = "US" } });
            selected.FilterRowGroups.Add(new List<SSFilterRowGroup> { new SSFilterRowGroup { GroupNumber = 1, GroupValue = "EU" } });

            string sql = DBUtilities.InsertSQLParameterValues(
                "c IN (@Region_Code) AND t IN (@Region_Text) AND g IN ($Region_Group1_ID$)",
                filters, new List<SSFilterSelectedValue> { selected }, "user", true);

            Assert.Equal("c IN ('a','b') AND t IN (NULL) AND g IN ('EU','US')", sql);
        }

        /// <summary>
        /// Tracing: "null" and "" on a nullable Int both become DBNull. Bit takes "TRUE" and "1" as
        /// true and "falsch" as false. "45000.5" on a Datetime column is read as an OLE Automation
        /// date, the .5 being noon. A text longer than the column length of 3 throws, and
        /// Assert.Throws demands exactly System.Exception, not a subclass.
        /// </summary>
        [Fact]
        public void CellTextsConvertToTheColumnsTableValues()
        {
            var settings = new SSPersistedDocSettings();
            SSColumnMapping Column(DatabaseColumnTypes type, bool nullable = false, int length = 0)
            {
                return new SSColumnMapping { ColumnType = type, IsNullable = nullable, ColumnLength = length };
            }

            Assert.Equal(DBNull.Value, DBUtilities.ConvertExcelValueToDataTableValue("null", Column(DatabaseColumnTypes.Int, true), settings));
            Assert.Equal(DBNull.Value, DBUtilities.ConvertExcelValueToDataTableValue("", Column(DatabaseColumnTypes.Int, true), settings));
            Assert.Equal(12, DBUtilities.ConvertExcelValueToDataTableValue("12", Column(DatabaseColumnTypes.Int), settings));
            Assert.Equal(true, DBUtilities.ConvertExcelValueToDataTableValue("TRUE", Column(DatabaseColumnTypes.Bit), settings));
            Assert.Equal(false, DBUtilities.ConvertExcelValueToDataTableValue("falsch", Column(DatabaseColumnTypes.Bit), settings));
            Assert.Equal(true, DBUtilities.ConvertExcelValueToDataTableValue("1", Column(DatabaseColumnTypes.Bit), settings));
            Assert.Equal(new DateTime(2023, 3, 15, 12, 0, 0), DBUtilities.ConvertExcelValueToDataTableValue("45000.5", Column(DatabaseColumnTypes.Datetime), settings));
            Assert.Equal("abc", DBUtilities.ConvertExcelValueToDataTableValue("abc", Column(DatabaseColumnTypes.Nvarchar, length: 3), settings));
            Assert.Throws<Exception>(() => DBUtilities.ConvertExcelValueToDataTableValue("abcd", Column(DatabaseColumnTypes.Nvarchar, length: 3), settings));

            // With ReplaceNullWithEmptyDefaultValue on, the same empty cell that gave DBNull above
            // now gives the Int default 0.
            settings.ReplaceNullWithEmptyDefaultValue = true;
            Assert.Equal(0, DBUtilities.ConvertExcelValueToDataTableValue("", Column(DatabaseColumnTypes.Int, true), settings));
        }
    }
}
