// The database classes (Metadata, ExecuteSQL, Designer's WHERE building, Import, Export) on the SQL
// Server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Xunit;

namespace BrivaRel.Tests
{
    /// <summary>
    /// Runs one after another with every other test that touches Globals.SSAddIn. It gets a
    /// database shared by all tests of this class, so each test uses new table names.
    /// </summary>
    [Collection("Globals.SSAddIn")]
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

        [Fact]
        public void ListsDatabasesAndTheTablesAndViewsOfOne()
        {
            _database.Run("CREATE TABLE [dbo].[Customers] ([ID] INT PRIMARY KEY, [Name] NVARCHAR(50))");
            _database.Run("CREATE VIEW [dbo].[CustomerNames] AS SELECT [Name] FROM [dbo].[Customers]");
            string error = "";

            // The database list starts with the entry "SELECT" before the real names, and the
            // table list starts with an entry whose Schema is empty. After those come the tables
            // and views, each with its schema and TableType.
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
            _database.Run("CREATE TABLE [dbo].[Regions] ([Code] NVARCHAR(10) PRIMARY KEY)");
            _database.Run("CREATE TABLE [dbo].[Sales] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Region] NVARCHAR(10) NULL REFERENCES [dbo].[Regions]([Code]), [Amount] DECIMAL(10,2) NOT NULL)");
            string error = "";

            // Columns come back in table order with key, identity, nullability and type. The
            // constraint list holds the primary key column ID without marking it unique.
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
            // The key is no unique constraint of its own.
            Assert.Contains(constraints, c => c.DatabaseColumnName == "ID" && !c.IsUnique);
        }

        [Fact]
        public void RepeatedKeyValuesAreReportedOnce()
        {
            // Six rows give three key combinations: A|2024 twice, B|2024 three times and A|2025
            // once.
            _database.Run("CREATE TABLE [dbo].[Imports] ([Code] NVARCHAR(10), [Year] INT)");
            _database.Run("INSERT INTO [dbo].[Imports] VALUES ('A', 2024), ('A', 2024), ('A', 2025), ('B', 2024), ('B', 2024), ('B', 2024)");
            string error = "";

            // Each combination found more than once is listed a single time, however often it
            // repeats. The second call adds a WHERE condition that leaves only the one A|2025 row,
            // so nothing repeats and the list is empty. Both calls share the error string, which
            // stays empty.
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
            // Both lines of this script run, and the message reports success.
            ExecuteSQL.ExecuteSQLNonQuery("CREATE TABLE [dbo].[Log] ([Line] INT);" + Environment.NewLine + "INSERT INTO [dbo].[Log] VALUES (1), (2);", ref message, Connection(), "");
            Assert.Contains("Successfully", message);

            ExecuteSQL.ExecuteSQLNonQuery("INSERT INTO [dbo].[Log] VALUES (3);" + Environment.NewLine + "INSERT INTO [dbo].[NoSuchTable] VALUES (4);", ref message, Connection(), "");
            // SQL Server names line 2 here; the stand-in reports the batch's first line.
            Assert.StartsWith("SQL Error on line: ", message);
            Assert.Contains("NoSuchTable", message);

            var response = new ExecuteSQLQueryResponse();
            string error = "";
            // Returns true when the read succeeds and fills the response with column descriptions
            // and with rows whose cell values are text.
            Assert.True(ExecuteSQL.GetColumnsAndData("SELECT [Line] FROM [dbo].[Log] ORDER BY [Line]", 0, ref response, ref error, "", Connection(), ""));
            Assert.Equal("Line", response.lstColumns[0].ColumnName);
            Assert.Equal(new[] { "1", "2" }, response.lstDataRows.Select(r => r.C[0].V));
        }

        [Fact]
        public void QueryWithARefusedLoginReturnsFalseWithTheServersMessage()
        {
            var response = new ExecuteSQLQueryResponse();
            string error = "";

            // A refused login does not throw here. The method returns false and puts the server's
            // message into the error string, with the same prefix as script errors.
            bool read = ExecuteSQL.GetColumnsAndData("SELECT 1", 0, ref response, ref error, "", TestDatabase.Connection(_database.Name, "wrong"), "");

            Assert.False(read);
            Assert.Contains("SQL Error on line:", error);
        }
    }

    /// <summary>
    /// Builds WHERE text from designer filters alone, so neither a database nor the add-in is
    /// needed.
    /// </summary>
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
        public void NumberAndTextFiltersAreEscapedAndInsertsOnlyWidensTheFilter()
        {
            var filters = new List<SSDesignerFilter>
            {
                Filter("Amount", DesignerColumnFilterOperatorType.NumberFilter, "BETWEEN", "BETWEEN", "1,000", "2000.5"),
                Filter("Name", DesignerColumnFilterOperatorType.TextFilter, "CONTAINS", "LIKE", "O'[x"),
                Filter("Qty]", DesignerColumnFilterOperatorType.NumberFilter, "GREATER", ">", "abc")
            };

            // Tracing the three filters: "1,000" loses its group separator, giving BETWEEN 1000
            // AND 2000.5. For LIKE the apostrophe is doubled, the bracket is escaped as [[] and
            // the text is wrapped in % for CONTAINS. The column Qty] is bracketed with its ]
            // doubled, and the non-numeric "abc" becomes NULL. Filters are joined by the given AND
            // and a new line, prefixed with alias t, and wrapped with the IsDeleted condition.
            string where = Designer.GenerateWHEREFromDesignerFilters(new List<SSDesignerColumn>(), filters, "AND", "t", false);

            string nl = Environment.NewLine;
            Assert.Equal(" (([IsDeleted] = 0 OR [IsDeleted] IS NULL) AND (" + nl
                + "t.[Amount] BETWEEN 1000 AND 2000.5 AND" + nl
                + "t.[Name] LIKE '%O''[[]x%' AND" + nl
                + "t.[Qty]]] > NULL" + nl + "))" + nl, where);
            // With no filters and the last argument true, the condition is the always-true 1=1
            // OR'd with [IsNew] = 1, so rows flagged as new pass as well.
            Assert.Equal(" ((1=1) OR [IsNew] = 1 )" + nl, Designer.GenerateWHEREFromDesignerFilters(new List<SSDesignerColumn>(), new List<SSDesignerFilter>(), "AND", "t", true));
        }
    }

    [Collection("Globals.SSAddIn")]
    public class DatabaseImportExportTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        /// <summary>
        /// xUnit builds this class anew for each test, so every test starts with fresh add-in
        /// settings and at least one open workbook.
        /// </summary>
        public DatabaseImportExportTests(TestDatabase database)
        {
            _database = database;
            // Import reads the current user from the add-in's settings; Export reads the host's
            // active sheet after the changes are written.
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
            if (Globals.SSAddIn.Application.Workbooks.Count == 0)
                Globals.SSAddIn.Application.Workbooks.Add();
        }

        private SSPersistedDocSettings DocSettings()
        {
            // New document settings on each call, pointing at this class's database.
            return new SSPersistedDocSettings { DatabaseConnection = TestDatabase.Connection(_database.Name) };
        }

        /// <summary>
        /// Reads a whole table ordered by its first column and turns each row into its values
        /// joined with |, the form the save tests compare against.
        /// </summary>
        private List<string> Rows(string table)
        {
            var response = new ExecuteSQLQueryResponse();
            string error = "";
            ExecuteSQL.GetColumnsAndData("SELECT * FROM [dbo].[" + table + "] ORDER BY 1", 0, ref response, ref error, "", TestDatabase.Connection(_database.Name), "");
            return response.lstDataRows.Select(r => string.Join("|", r.C.Select(c => c.V))).ToList();
        }

        // A sheet range A:C bound to dbo.<table> (ID identity key, Name, Qty).
        private SSExportSetting ItemsExport(string table)
        {
            // The table is created fresh, so its identity gives IDs 1, 2 and 3; callers pass a
            // table name no other test of this class uses. The mapping puts ID, the key and
            // identity column, in sheet column 1, Name in 2 and Qty in 3.
            _database.Run("CREATE TABLE [dbo].[" + table + "] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NOT NULL)");
            _database.Run("INSERT INTO [dbo].[" + table + "] ([Name], [Qty]) VALUES ('a', 10), ('b', 20), ('c', 30)");
            var export = new SSExportSetting { SSExportSettingID = Guid.NewGuid(), MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = table, IdentityColumn = "ID" };
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ID", SpreadsheetColumnName = "ID", IsKeyColumn = true, AbsoluteSheetColumnIndex = 1, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Name", SpreadsheetColumnName = "Name", AbsoluteSheetColumnIndex = 2, ColumnType = DatabaseColumnTypes.Nvarchar, ColumnLength = 50, IsNullable = true, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Qty", SpreadsheetColumnName = "Qty", AbsoluteSheetColumnIndex = 3, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            return export;
        }

        private static DCR Row(string key, params string[] values)
        {
            // The key goes into the key value list as column 1 and into the key's hash. Values
            // fill columns 1, 2, 3 in order, so Row("2") has a key and no cells. Inserted rows
            // below pass an empty key, as their identity is not known yet.
            var row = new DCR();
            row.K.PrimaryKeyValue.Add(new C { I = 1, V = key });
            row.K.AddKeyToHash(key);
            for (int i = 0; i < values.Length; i++)
                row.C.Add(new C { I = i + 1, V = values[i] });
            return row;
        }

        private List<SSExportSetting> Save(SSExportSetting export, ref string error)
        {
            DateTime saved = DateTime.MinValue;
            // Saves one export as user tester, with no-op progress callbacks and a cancel check
            // that always answers false; the tests check the returned list and the error string.
            return Export.ExportDataToDB(new List<SSExportSetting> { export }, DocSettings(), ref error, ref saved, new SSDocUser { WindowsLogin = "tester" }, "", new Action<int>(max => { }), new Action<int>(done => { }), new Action<string>(text => { }), () => false, new List<CellParameter>());
        }

        [Fact]
        public void ImportReadsTheFilteredSortedSelectAsCellTextsAndLimitsDesignPreviews()
        {
            // Region N holds IDs 1, 2 and 4, with a NULL price on ID 2.
            _database.Run("CREATE TABLE [dbo].[Prices] ([ID] INT PRIMARY KEY, [Region] NVARCHAR(10), [Price] DECIMAL(10,2) NULL, [ValidFrom] DATE)");
            _database.Run("INSERT INTO [dbo].[Prices] VALUES (1, 'N', 1.50, '2024-01-02'), (2, 'N', NULL, '2024-01-03'), (3, 'S', 3.25, '2024-01-04'), (4, 'N', 4.00, '2024-01-05')");
            SSPersistedDocSettings settings = DocSettings();
            var designer = new SSDesignerSetting { PreviewLimit = 2 };
            settings.lstSSDesignerSettings.Add(designer);
            // The import is linked to the designer setting by its ID, whose PreviewLimit of 2
            // bounds the design-mode read; InsertIntoCell B2 makes the first column index 2.
            var import = new SSImportSetting
            {
                ImportName = "Prices",
                CreatedBySSDesignerSettingID = designer.SSDesignerSettingID,
                ManagedSheetName = "SSManagedSheet_1",
                InsertIntoCell = "B2",
                SQLQueryText = "SELECT TOP(999) [ID], [Price], [ValidFrom] FROM [dbo].[Prices] WHERE [Region] = @Region_Code ORDER BY [ID] DESC"
            };
            settings.lstSSImportSettings.Add(import);
            settings.lstSSImportFilters.Add(new SSFilter { FilterName = "Region" });
            settings.lstLastSelectedFilterValues.Add(new SSFilterSelectedValue { FilterName = "Region", FilterValues = "N" });
            string error = "";

            // The selected value N fills @Region_Code, and of rows 4, 2, 1 in descending order
            // design mode keeps the first two. Decimals keep their scale, NULL comes back as the
            // text NULL, and dates come back as tick counts.
            SSDTImport preview = Assert.Single(Import.GetImportData(settings, ref error, SSDocumentMode.DesignMode, settings.DatabaseConnection, "", new List<CellParameter>(), false, "SSManagedSheet_1", null));

            Assert.Equal("", error);
            Assert.Equal(new[] { "2:ID:Int", "3:Price:Decimal", "4:ValidFrom:Date" }, preview.lstSpreadsheetColumns.Select(c => c.ColumnIndex + ":" + c.ColumnName + ":" + c.ColumnType));
            Assert.Equal(new[] { "4|4.00|" + new DateTime(2024, 1, 5).Ticks, "2|NULL|" + new DateTime(2024, 1, 3).Ticks }, preview.lstSSDataRows.Select(r => string.Join("|", r.C.Select(c => c.V))));
            Assert.Equal(2, preview.NumberOfDatabaseRows);

            import.MinimumNumberOfReturnedRows = 5;
            // In user mode all three matching rows come back. The minimum of 5 pads them with two
            // empty rows, which NumberOfDatabaseRows does not count.
            SSDTImport data = Assert.Single(Import.GetImportData(settings, ref error, SSDocumentMode.UserMode, settings.DatabaseConnection, "", new List<CellParameter>(), false, "SSManagedSheet_1", null));

            Assert.Equal(new[] { "4", "2", "1", "", "" }, data.lstSSDataRows.Select(r => r.C[0].V));
            Assert.Equal(3, data.NumberOfDatabaseRows);
        }

        [Fact]
        public void RefreshShowsRowsAnotherClientChangedSinceTheLastRefresh()
        {
            _database.Run("CREATE TABLE [dbo].[Fruit] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NOT NULL)");
            _database.Run("INSERT INTO [dbo].[Fruit] ([Name], [Qty]) VALUES ('apple', 10), ('pear', 20)");
            // A fresh workbook whose first sheet is the managed sheet. The workbook name
            // SSManagedSheet_1 points at its A1, matching lstSSManagedSheetNames and the import's
            // ManagedSheetName.
            Microsoft.Office.Interop.Excel.Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            Microsoft.Office.Interop.Excel.Worksheet ws = (Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets[1];
            wb.Names.Add("SSManagedSheet_1", "=" + ws.Name + "!$A$1");
            SSPersistedDocSettings settings = DocSettings();
            settings.SSDoc_GUID = Guid.NewGuid();
            settings.lstSSManagedSheetNames.Add("SSManagedSheet_1");
            settings.lstSSImportSettings.Add(new SSImportSetting { ImportName = "Fruit", ManagedSheetName = "SSManagedSheet_1", InsertIntoCell = "A1", InsertHeaderRow = true, DefaultDatabase = _database.Name,
                SQLQueryText = "SELECT [ID], [Name], [Qty] FROM [dbo].[Fruit] ORDER BY [ID]" });
            bool canceled = false;
            // The SSWorkbook is built from these settings and put in user mode before refreshing.
            var ssWorkbook = new SSWorkbook(wb, settings, ref canceled) { objDocumentUserMode = SSDocumentMode.UserMode };

            // What the ribbon's Refresh runs once the licence check has passed.
            new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, ssWorkbook, false, true).ShowDialog();
            // With the header row at A1, apple sits in row 2 and pear in row 3; Name is column B
            // and Qty is column C.
            Assert.Equal("pear", Convert.ToString(ws.Range["B3"].Value2));

            // Another client changes a row and adds one; the next refresh shows both.
            _database.Run("UPDATE [dbo].[Fruit] SET [Qty] = 25 WHERE [Name] = 'pear'");
            _database.Run("INSERT INTO [dbo].[Fruit] ([Name], [Qty]) VALUES ('plum', 30)");
            // The second refresh rereads the whole query: pear's new quantity lands in C3, and
            // plum arrives as a new row 4.
            new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, ssWorkbook, false, true).ShowDialog();

            Assert.Equal(25d, Convert.ToDouble(ws.Range["C3"].Value2));
            Assert.Equal("plum", Convert.ToString(ws.Range["B4"].Value2));
            Assert.True(ssWorkbook.IsImportDataRefreshedAfterExportModified);
        }

        [Fact]
        public void UpdatesInsertsAndDeletesAreSavedAndTheNewIdentityComesBack()
        {
            // Items starts as 1|a|10, 2|b|20, 3|c|30.
            SSExportSetting export = ItemsExport("Items");
            DCR modified = Row("1", "1", "a2", "11");
            modified.M = true;
            // UCI lists the changed columns of the modified row: Name and Qty.
            modified.UCI.AddRange(new[] { 2, 3 });
            DCR deleted = Row("2");
            deleted.D = true;
            DCR inserted = Row("", "", "d", "40");
            inserted.I = true;
            export.lstChangedRows.AddRange(new[] { modified, deleted, inserted });
            // The error starts non-empty, to show that a successful save sets it to an empty
            // string.
            string error = "x";

            List<SSExportSetting> saved = Save(export, ref error);

            Assert.Equal("", error);
            // Row 1 is updated and row 2 deleted, and the inserted row gets identity 4, the next
            // after 1 to 3.
            Assert.Equal(new[] { "1|a2|11", "3|c|30", "4|d|40" }, Rows("Items"));
            // The returned export holds only the inserted row, with its key replaced by the new
            // identity and its IP flag set.
            DCR savedRow = Assert.Single(Assert.Single(saved).lstChangedRows);
            Assert.Equal("4", savedRow.K.PrimaryKeyValue[0].V);
            Assert.True(savedRow.IP);
        }

        [Fact]
        public void AFailingRowRollsBackTheWholeSave()
        {
            SSExportSetting export = ItemsExport("Stock");
            // The sheet lets Qty be empty; the table does not.
            export.lstColumnMapping[2].IsNullable = true;
            DCR modified = Row("1", "1", "a2", "10");
            modified.M = true;
            modified.UCI.Add(2);
            DCR deleted = Row("3");
            deleted.D = true;
            // Only this inserted row breaks the table: its Qty of NULL passes the sheet mapping
            // but not the NOT NULL column.
            DCR inserted = Row("", "", "d", "NULL");
            inserted.I = true;
            export.lstChangedRows.AddRange(new[] { modified, deleted, inserted });
            string error = "";

            // The save fails as a whole: no export comes back, the error names the column, and the
            // update of row 1 and the deletion of row 3 are undone along with the insert.
            List<SSExportSetting> saved = Save(export, ref error);

            Assert.Empty(saved);
            Assert.Contains("Column Name: 'Qty'", error);
            Assert.Equal(new[] { "1|a|10", "2|b|20", "3|c|30" }, Rows("Stock"));
        }

        [Fact]
        public void RowsChangedInTheDatabaseSinceTheyWereReadAreConflicts()
        {
            _database.Run("CREATE TABLE [dbo].[Orders] ([ID] INT PRIMARY KEY, [Qty] INT, [ModifiedAt] DATETIME)");
            _database.Run("INSERT INTO [dbo].[Orders] VALUES (1, 10, '2024-01-02 10:00:00'), (2, 20, '2024-01-02 10:00:00')");
            // Conflict detection is switched on for this export, and ModifiedAt is mapped as its
            // modified-time column.
            var export = new SSExportSetting { SSExportSettingID = Guid.NewGuid(), Name = "Orders", MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = "Orders", IsConflictDetectionEnabled = true };
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ID", SpreadsheetColumnName = "ID", IsKeyColumn = true, AbsoluteSheetColumnIndex = 1, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Qty", SpreadsheetColumnName = "Qty", AbsoluteSheetColumnIndex = 2, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ModifiedAt", SpreadsheetColumnName = "ModifiedAt", AbsoluteSheetColumnIndex = 3, ColumnType = DatabaseColumnTypes.Datetime, MappingType = MappingTypes.ModifiedDateTime });
            // Stamps are OLE Automation dates written with the invariant culture.
            string Stamp(DateTime value) => value.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Row 1 carries a stamp a day earlier than the one in the table, while row 2 carries
            // the table's own stamp.
            DCR stale = Row("1", "1", "11", Stamp(new DateTime(2024, 1, 1, 10, 0, 0)));
            stale.M = true;
            DCR current = Row("2", "2", "21", Stamp(new DateTime(2024, 1, 2, 10, 0, 0)));
            current.M = true;
            export.lstChangedRows.AddRange(new[] { stale, current });
            var dbRows = new Dictionary<Guid, List<DCR>>();
            var sheetRows = new Dictionary<Guid, List<DCR>>();
            var dbColumns = new List<string>();
            var sheetColumns = new List<string>();
            string error = "";

            // Only row 1 is a conflict. The sheet rows, listed under the export's ID, hold that
            // very DCR object, and the database rows hold the table's version of key 1; row 2
            // matches and is left out.
            bool conflicts = Export.IsConflictsDetected(new List<SSExportSetting> { export }, ref dbRows, ref sheetRows, ref dbColumns, ref sheetColumns, ref error, new Action<string>(text => { }), new SSDocUser(), TestDatabase.Connection(_database.Name), "", DocSettings());

            Assert.Equal("", error);
            Assert.True(conflicts);
            Assert.Same(stale, Assert.Single(sheetRows[export.SSExportSettingID]));
            Assert.Equal("1", Assert.Single(dbRows[export.SSExportSettingID]).K.PrimaryKeyValue[0].V);
        }

        [Fact]
        public void RowsDeletedInTwoRangesAreDeletedInOneSave()
        {
            // Two exports on two tables, each holding rows 1, 2 and 3, saved in a single call.
            SSExportSetting first = ItemsExport("Shelf");
            SSExportSetting second = ItemsExport("Crate");
            DCR deletedFromFirst = Row("1");
            deletedFromFirst.D = true;
            first.lstChangedRows.Add(deletedFromFirst);
            DCR deletedFromSecond = Row("2");
            deletedFromSecond.D = true;
            second.lstChangedRows.Add(deletedFromSecond);
            string error = "";
            DateTime saved = DateTime.MinValue;

            Export.ExportDataToDB(new List<SSExportSetting> { first, second }, DocSettings(), ref error, ref saved, new SSDocUser { WindowsLogin = "tester" }, "", new Action<int>(max => { }), new Action<int>(done => { }), new Action<string>(text => { }), () => false, new List<CellParameter>());

            Assert.Equal("", error);
            // Each table loses only the row deleted through its own export.
            Assert.Equal(new[] { "2|b|20", "3|c|30" }, Rows("Shelf"));
            Assert.Equal(new[] { "1|a|10", "3|c|30" }, Rows("Crate"));
        }

        [Fact]
        public void DeleteMatchesTheKeyTakenFromTheSelectedFilterValue()
        {
            _database.Run("CREATE TABLE [dbo].[Budget] ([Region] NVARCHAR(10) NOT NULL, [ID] INT NOT NULL, [Amount] INT NULL, PRIMARY KEY ([Region], [ID]))");
            _database.Run("INSERT INTO [dbo].[Budget] VALUES ('N', 1, 10), ('N', 2, 20), ('S', 1, 30)");
            // Budget's key is Region plus ID, but the sheet holds only ID and Amount.
            var export = new SSExportSetting { SSExportSettingID = Guid.NewGuid(), MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = "Budget" };
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ID", SpreadsheetColumnName = "ID", IsKeyColumn = true, AbsoluteSheetColumnIndex = 1, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Amount", SpreadsheetColumnName = "Amount", AbsoluteSheetColumnIndex = 2, ColumnType = DatabaseColumnTypes.Int, IsNullable = true, MappingType = MappingTypes.MapToSpreadsheet });
            // Region has no sheet value: as an InsertFilterValue column it takes the value
            // currently selected for filter Region, here N.
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Region", IsKeyColumn = true, AbsoluteSheetColumnIndex = 3, ColumnType = DatabaseColumnTypes.Nvarchar, ColumnLength = 10, MappingType = MappingTypes.InsertFilterValue, FilterName = "Region" });
            // The deleted row carries only ID 1, which alone would match both N/1 and S/1.
            DCR deleted = Row("1");
            deleted.D = true;
            export.lstChangedRows.Add(deleted);
            SSPersistedDocSettings settings = DocSettings();
            settings.lstLastSelectedFilterValues.Add(new SSFilterSelectedValue { FilterName = "Region", FilterValues = "N" });
            string error = "";
            DateTime saved = DateTime.MinValue;

            Export.ExportDataToDB(new List<SSExportSetting> { export }, settings, ref error, ref saved, new SSDocUser { WindowsLogin = "tester" }, "", new Action<int>(max => { }), new Action<int>(done => { }), new Action<string>(text => { }), () => false, new List<CellParameter>());

            Assert.Equal("", error);
            // Only N/1 is gone, so the filter's value joined the key, and S/1 stays.
            Assert.Equal(new[] { "N|2|20", "S|1|30" }, Rows("Budget"));
        }
    }
}
