#if BRIVAREL_UI
// The table editor (TableEditorManager) logs through LogHandler and reads keys through Metadata,
// which build only with the UI cluster; these tests are compiled when BRIVAREL_UI is defined.
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Xunit;

namespace BrivaRel.Tests
{
    // J16: the table editor's ALTER script, run in one transaction on the SQL Server stand-in.
    public class TableEditorTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public TableEditorTests(TestDatabase database)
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

        private List<DatabaseColumnInfo> Columns(string table)
        {
            string error = "";
            List<DatabaseColumnInfo> columns = Metadata.GetTableColumns(_database.Name, "dbo", table, ref error, Connection(), "");
            Assert.Equal("", error);
            return columns;
        }

        private static DatabaseColumnInfo Copy(DatabaseColumnInfo column)
        {
            return new DatabaseColumnInfo
            {
                DatabaseColumnName = column.DatabaseColumnName,
                ColumnType = column.ColumnType,
                Length = column.Length,
                Precision = column.Precision,
                Scale = column.Scale,
                IsPrimaryKey = column.IsPrimaryKey,
                IsIdentity = column.IsIdentity,
                IsNullable = column.IsNullable,
                HasDefaultValue = column.HasDefaultValue,
                DefaultValue = column.DefaultValue
            };
        }

        // The editor as the dialog sets it up: the server's columns and constraints, and one
        // (original, edited) pair per grid row, with a null original for an added row.
        private TableEditorManager Editor(string table, List<DatabaseColumnInfo> serverColumns, List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>> rows)
        {
            string error = "";
            var editor = new TableEditorManager
            {
                DatabaseConnection = Connection(),
                SQLPasswordNotSavedInDocument = "",
                DatabaseName = _database.Name,
                SchemaName = "dbo",
                TableName = table,
                lstkvpTableColumns = rows,
                columnsOnServer = serverColumns,
                constraintsOnServer = Metadata.GetTableConstraints(_database.Name, "dbo", table, ref error, Connection(), "")
            };
            Assert.Equal("", error);
            return editor;
        }

        private static int RunAlter(TableEditorManager editor, Action<int> onProgress = null)
        {
            int finished = 0;
            editor.OnSetMaxProgress += max => { };
            editor.OnUpdateProgress += done => onProgress?.Invoke(done);
            editor.OnProcessingFinished += () => finished++;
            editor.AlterTable();
            return finished;
        }

        private static KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo> Row(DatabaseColumnInfo original, DatabaseColumnInfo edited)
        {
            return new KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>(original, edited);
        }

        [Fact]
        public void DropRenameRetypeAndAddAreAppliedTogetherAndKeepTheRows()
        {
            Run("CREATE TABLE [dbo].[Items] ([ID] INT NOT NULL PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NULL, [Old] NVARCHAR(10) NULL)");
            Run("INSERT INTO [dbo].[Items] VALUES (1, N'Pen', 3, N'x')");
            List<DatabaseColumnInfo> server = Columns("Items");
            DatabaseColumnInfo id = server[0], name = server[1], qty = server[2];

            DatabaseColumnInfo title = Copy(name);
            title.DatabaseColumnName = "Title";
            DatabaseColumnInfo bigQty = Copy(qty);
            bigQty.ColumnType = DatabaseColumnTypes.Bigint;
            bigQty.IsNullable = false;
            var note = new DatabaseColumnInfo { DatabaseColumnName = "Note", ColumnType = DatabaseColumnTypes.Varchar, Length = 30, IsNullable = true };
            var editor = Editor("Items", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(id, Copy(id)), Row(name, title), Row(qty, bigQty), Row(null, note)
            });

            List<string> changes = editor.PrepareAlterActions();
            int finished = RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            Assert.Equal(1, finished);
            Assert.Contains(changes, c => c.Contains("Old"));
            List<DatabaseColumnInfo> after = Columns("Items");
            Assert.Equal(new[] { "ID", "Title", "Qty", "Note" }, after.Select(c => c.DatabaseColumnName));
            Assert.Equal(DatabaseColumnTypes.Bigint, after[2].ColumnType);
            Assert.False(after[2].IsNullable);
            Assert.Equal(30, after[3].Length);
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = "SELECT COUNT(*) FROM [dbo].[Items] WHERE [Title] = N'Pen' AND [Qty] = 3";
            int kept = command.ExecuteScalar();
            command.Close();
            Assert.Equal(1, kept);
        }

        [Fact]
        public void AFailingStatementRollsBackTheStatementsBeforeIt()
        {
            Run("CREATE TABLE [dbo].[Codes] ([ID] INT NOT NULL PRIMARY KEY, [Label] NVARCHAR(20) NULL, [Code] NVARCHAR(20) NULL)");
            Run("INSERT INTO [dbo].[Codes] VALUES (1, N'first', N'not a number')");
            List<DatabaseColumnInfo> server = Columns("Codes");
            DatabaseColumnInfo renamed = Copy(server[1]);
            renamed.DatabaseColumnName = "Caption";
            DatabaseColumnInfo asInt = Copy(server[2]);
            asInt.ColumnType = DatabaseColumnTypes.Int;
            var editor = Editor("Codes", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[0], Copy(server[0])), Row(server[1], renamed), Row(server[2], asInt)
            });

            editor.PrepareAlterActions();
            int finished = RunAlter(editor);

            Assert.NotEqual("", editor.ErrorMessage);
            Assert.Equal(1, finished);
            Assert.Equal(new[] { "ID", "Label", "Code" }, Columns("Codes").Select(c => c.DatabaseColumnName));
        }

        [Fact]
        public void CancelAfterAStatementRollsBackWhatRan()
        {
            Run("CREATE TABLE [dbo].[Notes] ([ID] INT NOT NULL PRIMARY KEY, [A] INT NULL, [B] INT NULL)");
            List<DatabaseColumnInfo> server = Columns("Notes");
            DatabaseColumnInfo a = Copy(server[1]);
            a.DatabaseColumnName = "A2";
            DatabaseColumnInfo b = Copy(server[2]);
            b.DatabaseColumnName = "B2";
            var editor = Editor("Notes", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[0], Copy(server[0])), Row(server[1], a), Row(server[2], b)
            });

            editor.PrepareAlterActions();
            int finished = RunAlter(editor, done => editor.SetUserHasCanceled());

            Assert.True(editor.UserHasCanceled);
            Assert.Equal(1, finished);
            Assert.Equal(new[] { "ID", "A", "B" }, Columns("Notes").Select(c => c.DatabaseColumnName));
        }

        [Fact]
        public void MarkingASecondKeyColumnReplacesTheKeyWithACompositeOne()
        {
            Run("CREATE TABLE [dbo].[Prices] ([Product] INT NOT NULL PRIMARY KEY, [Region] NVARCHAR(10) NULL, [Price] INT NULL)");
            List<DatabaseColumnInfo> server = Columns("Prices");
            DatabaseColumnInfo regionKey = Copy(server[1]);
            regionKey.IsPrimaryKey = true;
            regionKey.IsNullable = false;
            var editor = Editor("Prices", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[0], Copy(server[0])), Row(server[1], regionKey), Row(server[2], Copy(server[2]))
            });

            editor.PrepareAlterActions();
            RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            Assert.Equal(new[] { "Product", "Region" }, Columns("Prices").Where(c => c.IsPrimaryKey).Select(c => c.DatabaseColumnName));
            Run("INSERT INTO [dbo].[Prices] VALUES (1, N'EU', 5), (1, N'US', 6)");
        }

        [Fact]
        public void DroppingTheKeyColumnLeavesTheTableWithoutAKey()
        {
            Run("CREATE TABLE [dbo].[Tags] ([ID] INT NOT NULL PRIMARY KEY, [Tag] NVARCHAR(10) NULL)");
            List<DatabaseColumnInfo> server = Columns("Tags");
            var editor = Editor("Tags", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[1], Copy(server[1]))
            });

            List<string> changes = editor.PrepareAlterActions();
            RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            Assert.Contains(changes, c => c.Contains("Primary Key constraint will be deleted"));
            Assert.Equal(new[] { "Tag" }, Columns("Tags").Select(c => c.DatabaseColumnName));
        }
    }
}
#endif
