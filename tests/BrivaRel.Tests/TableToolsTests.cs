using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Xunit;

namespace BrivaRel.Tests
{
    // J16: the table editor's ALTER script, run in one transaction on the SQL Server stand-in.
    // It logs its SQL errors through the add-in's settings (Globals.SSAddIn).
    [Collection("Globals.SSAddIn")]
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

        // Name, type, nullability and length of each column, in order, as the catalog has them.
        private List<(string Name, string Type, bool Nullable, int Length)> Columns(string table)
        {
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = "SELECT c.name, t.name AS type_name, c.is_nullable, c.max_length FROM sys.columns c " +
                "INNER JOIN sys.types t ON t.user_type_id = c.user_type_id WHERE c.object_id = OBJECT_ID('dbo." + table + "') ORDER BY c.column_id";
            var columns = new List<(string, string, bool, int)>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    columns.Add((reader.GetString(0), reader.GetString(1), Convert.ToBoolean(reader[2]), Convert.ToInt32(reader[3])));
                }
            }
            command.Close();
            return columns;
        }

        private List<string> KeyColumns(string table)
        {
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = "SELECT c.name FROM sys.indexes i INNER JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id " +
                "INNER JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id " +
                "WHERE i.is_primary_key = 1 AND i.object_id = OBJECT_ID('dbo." + table + "') ORDER BY ic.key_ordinal";
            var names = new List<string>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }
            command.Close();
            return names;
        }

        // A column as the editor's grid holds it after loading the table.
        private static DatabaseColumnInfo Column(string name, DatabaseColumnTypes type, bool nullable, int length = 0, bool key = false)
        {
            return new DatabaseColumnInfo { DatabaseColumnName = name, ColumnType = type, IsNullable = nullable, Length = length, IsPrimaryKey = key };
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

        // The editor as the dialog sets it up: the server's columns and constraints (the key column
        // counts as unique), and one (original, edited) pair per grid row, with a null original for
        // an added row.
        private TableEditorManager Editor(string table, List<DatabaseColumnInfo> serverColumns, List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>> rows)
        {
            return new TableEditorManager
            {
                DatabaseConnection = Connection(),
                SQLPasswordNotSavedInDocument = "",
                DatabaseName = _database.Name,
                SchemaName = "dbo",
                TableName = table,
                lstkvpTableColumns = rows,
                columnsOnServer = serverColumns,
                constraintsOnServer = serverColumns.Where(c => c.IsPrimaryKey).Select(c => new ColumnConstraintInfo { DatabaseColumnName = c.DatabaseColumnName, IsUnique = true }).ToList()
            };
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
            DatabaseColumnInfo id = Column("ID", DatabaseColumnTypes.Int, false, key: true), name = Column("Name", DatabaseColumnTypes.Nvarchar, true, 50),
                qty = Column("Qty", DatabaseColumnTypes.Int, true), old = Column("Old", DatabaseColumnTypes.Nvarchar, true, 10);
            var server = new List<DatabaseColumnInfo> { id, name, qty, old };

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
            var after = Columns("Items");
            Assert.Equal(new[] { "ID", "Title", "Qty", "Note" }, after.Select(c => c.Name));
            Assert.Equal(("bigint", false), (after[2].Type, after[2].Nullable));
            // The new VARCHAR column holds 30 characters, not 1 (SQL Server's VARCHAR without a
            // length) and not any number.
            Run("UPDATE [dbo].[Items] SET [Note] = '" + new string('n', 30) + "'");
            Assert.ThrowsAny<Exception>(() => Run("UPDATE [dbo].[Items] SET [Note] = '" + new string('n', 31) + "'"));
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = "SELECT COUNT(*) FROM [dbo].[Items] WHERE [Title] = N'Pen' AND [Qty] = 3 AND [Note] = '" + new string('n', 30) + "'";
            int kept = command.ExecuteScalar();
            command.Close();
            Assert.Equal(1, kept);
        }

        [Fact]
        public void AFailingStatementRollsBackTheStatementsBeforeIt()
        {
            Run("CREATE TABLE [dbo].[Codes] ([ID] INT NOT NULL PRIMARY KEY, [Label] NVARCHAR(20) NULL, [Code] NVARCHAR(20) NULL)");
            Run("INSERT INTO [dbo].[Codes] VALUES (1, N'first', N'not a number')");
            var server = new List<DatabaseColumnInfo> { Column("ID", DatabaseColumnTypes.Int, false, key: true), Column("Label", DatabaseColumnTypes.Nvarchar, true, 20), Column("Code", DatabaseColumnTypes.Nvarchar, true, 20) };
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
            Assert.Equal(new[] { "ID", "Label", "Code" }, Columns("Codes").Select(c => c.Name));
        }

        [Fact]
        public void CancelAfterAStatementRollsBackWhatRan()
        {
            Run("CREATE TABLE [dbo].[Notes] ([ID] INT NOT NULL PRIMARY KEY, [A] INT NULL, [B] INT NULL)");
            var server = new List<DatabaseColumnInfo> { Column("ID", DatabaseColumnTypes.Int, false, key: true), Column("A", DatabaseColumnTypes.Int, true), Column("B", DatabaseColumnTypes.Int, true) };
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
            Assert.Equal(new[] { "ID", "A", "B" }, Columns("Notes").Select(c => c.Name));
        }

        [Fact]
        public void MarkingASecondKeyColumnReplacesTheKeyWithACompositeOne()
        {
            Run("CREATE TABLE [dbo].[Prices] ([Product] INT NOT NULL PRIMARY KEY, [Region] NVARCHAR(10) NULL, [Price] INT NULL)");
            var server = new List<DatabaseColumnInfo> { Column("Product", DatabaseColumnTypes.Int, false, key: true), Column("Region", DatabaseColumnTypes.Nvarchar, true, 10), Column("Price", DatabaseColumnTypes.Int, true) };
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
            Assert.Equal(new[] { "Product", "Region" }, KeyColumns("Prices"));
            Run("INSERT INTO [dbo].[Prices] VALUES (1, N'EU', 5), (1, N'US', 6)");
        }

        [Fact]
        public void DroppingTheKeyColumnLeavesTheTableWithoutAKey()
        {
            Run("CREATE TABLE [dbo].[Tags] ([ID] INT NOT NULL PRIMARY KEY, [Tag] NVARCHAR(10) NULL)");
            var server = new List<DatabaseColumnInfo> { Column("ID", DatabaseColumnTypes.Int, false, key: true), Column("Tag", DatabaseColumnTypes.Nvarchar, true, 10) };
            var editor = Editor("Tags", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[1], Copy(server[1]))
            });

            List<string> changes = editor.PrepareAlterActions();
            RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            Assert.Contains(changes, c => c.Contains("Primary Key constraint will be deleted"));
            Assert.Equal(new[] { "Tag" }, Columns("Tags").Select(c => c.Name));
            Assert.Empty(KeyColumns("Tags"));
        }
    }
}
