/*
 * These tests run the table tools against a SQL Server database supplied by the TestDatabase
 * fixture. TableEditorTests builds a TableEditorManager the way its dialog does, calls
 * PrepareAlterActions and then AlterTable, and reads the outcome from sys.columns and sys.indexes.
 * It also drives dlgEditExistingTableConfirmation itself. TableToolsTests runs the Create Database
 * dialog, TableCreatorManager on an Excel list object and TableCopyManager, both directly and
 * through the ribbon buttons. Every check reads the catalog views or the table rows back from the
 * server rather than trusting the managers' own state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GUI.TableCreator;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    // The table editor's ALTER script, run in one transaction on the SQL Server stand-in.
    // It logs its SQL errors through the add-in's settings (Globals.SSAddIn).
    [Collection("Globals.SSAddIn")]
    public class TableEditorTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// Supplies the database name and the raw SQL Run used to set up each test's tables.
        /// </summary>
        private readonly TestDatabase _database;

        public TableEditorTests(TestDatabase database)
        {
            _database = database;
        }

        private SSDBConnection Connection()
        {
            // A new connection object to the test database is built on each call, so no test
            // shares a connection object with another.
            return TestDatabase.Connection(_database.Name);
        }

        // Name, type, nullability and length of each column, in order, as the catalog has them.
        private List<(string Name, string Type, bool Nullable, int Length)> Columns(string table)
        {
            // The table name is pasted into OBJECT_ID('dbo.<table>'), so only dbo tables whose
            // names contain no quote work here. max_length is in bytes: NVARCHAR(50) reads as 100,
            // and MAX reads as -1.
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = "SELECT c.name, t.name AS type_name, c.is_nullable, c.max_length FROM sys.columns c " +
                "INNER JOIN sys.types t ON t.user_type_id = c.user_type_id WHERE c.object_id = OBJECT_ID('dbo." + table + "') ORDER BY c.column_id";
            var columns = new List<(string, string, bool, int)>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // is_nullable is a bit and max_length a smallint. Convert is used because
                    // GetInt32 on a smallint column throws.
                    columns.Add((reader.GetString(0), reader.GetString(1), Convert.ToBoolean(reader[2]), Convert.ToInt32(reader[3])));
                }
            }
            command.Close();
            return columns;
        }

        private List<string> KeyColumns(string table)
        {
            var command = new SSDbCommand(Connection(), "");
            // key_ordinal orders the columns of a composite key as the key defines them, for
            // example Product then Region.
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
            // Precision, scale, identity and default are left at their defaults, so a test that
            // needs them sets them afterwards (as the Tags test does for its default).
            return new DatabaseColumnInfo { DatabaseColumnName = name, ColumnType = type, IsNullable = nullable, Length = length, IsPrimaryKey = key };
        }

        private static DatabaseColumnInfo Copy(DatabaseColumnInfo column)
        {
            // Each field is copied into a new object, so editing the copy leaves the original,
            // which stands for the server's state, unchanged.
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
            // The password is empty, so the connection's own credentials are used. Only key
            // columns become constraints here; a test adds any other constraints it needs after
            // this call.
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
            // finished counts OnProcessingFinished. Each test expects exactly one, whether the run
            // succeeds, fails or is canceled.
            int finished = 0;
            editor.OnSetMaxProgress += max => { };
            // onProgress runs on each progress update, which lets a test act in the middle of the
            // run, for example to cancel after the first statement.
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
            _database.Run("CREATE TABLE [dbo].[Items] ([ID] INT NOT NULL PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NULL, [Old] NVARCHAR(10) NULL)");
            _database.Run("INSERT INTO [dbo].[Items] VALUES (1, N'Pen', 3, N'x')");
            // Old gets no grid row below, so the editor must drop it. Name is renamed to Title and
            // made NOT NULL, Qty becomes a NOT NULL bigint, and Note is added as a row with a null
            // original.
            DatabaseColumnInfo id = Column("ID", DatabaseColumnTypes.Int, false, key: true), name = Column("Name", DatabaseColumnTypes.Nvarchar, true, 50),
                qty = Column("Qty", DatabaseColumnTypes.Int, true), old = Column("Old", DatabaseColumnTypes.Nvarchar, true, 10);
            var server = new List<DatabaseColumnInfo> { id, name, qty, old };

            DatabaseColumnInfo title = Copy(name);
            title.DatabaseColumnName = "Title";
            title.IsNullable = false;
            DatabaseColumnInfo bigQty = Copy(qty);
            bigQty.ColumnType = DatabaseColumnTypes.Bigint;
            bigQty.IsNullable = false;
            var note = new DatabaseColumnInfo { DatabaseColumnName = "Note", ColumnType = DatabaseColumnTypes.Varchar, Length = 30, IsNullable = true };
            var editor = Editor("Items", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(id, Copy(id)), Row(name, title), Row(qty, bigQty), Row(null, note)
            });

            // PrepareAlterActions returns the list of changes as shown to the user, and it must
            // mention the dropped Old column.
            List<string> changes = editor.PrepareAlterActions();
            int finished = RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            Assert.Equal(1, finished);
            Assert.Contains(changes, c => c.Contains("Old"));
            var after = Columns("Items");
            // The renamed column keeps its place, Old is gone and the added Note comes last.
            Assert.Equal(new[] { "ID", "Title", "Qty", "Note" }, after.Select(c => c.Name));
            // after[2] is Qty. NOT NULL can be applied because the only row holds 3.
            Assert.Equal(("bigint", false), (after[2].Type, after[2].Nullable));
            // The renamed column's other change is applied too.
            Assert.False(after[1].Nullable);
            // The new VARCHAR column holds 30 characters, not 1 (SQL Server's VARCHAR without a
            // length) and not any number.
            _database.Run("UPDATE [dbo].[Items] SET [Note] = '" + new string('n', 30) + "'");
            // A 31-character value must fail, which proves the length of 30 was applied.
            Assert.ThrowsAny<Exception>(() => _database.Run("UPDATE [dbo].[Items] SET [Note] = '" + new string('n', 31) + "'"));
            var command = new SSDbCommand(Connection(), "");
            command.CommandText = "SELECT COUNT(*) FROM [dbo].[Items] WHERE [Title] = N'Pen' AND [Qty] = 3 AND [Note] = '" + new string('n', 30) + "'";
            int kept = command.ExecuteScalar();
            command.Close();
            // The single row must keep its values through the rename and the retype.
            Assert.Equal(1, kept);
        }

        [Fact]
        public void AFailingStatementRollsBackTheStatementsBeforeIt()
        {
            _database.Run("CREATE TABLE [dbo].[Codes] ([ID] INT NOT NULL PRIMARY KEY, [Label] NVARCHAR(20) NULL, [Code] NVARCHAR(20) NULL)");
            // 'not a number' cannot become INT, so the retype of Code fails after the rename of
            // Label to Caption has already run.
            _database.Run("INSERT INTO [dbo].[Codes] VALUES (1, N'first', N'not a number')");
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
            // Label, not Caption, is still there, so the rename was rolled back together with the
            // failed statement.
            Assert.Equal(new[] { "ID", "Label", "Code" }, Columns("Codes").Select(c => c.Name));
        }

        [Fact]
        public void CancelAfterAStatementRollsBackWhatRan()
        {
            _database.Run("CREATE TABLE [dbo].[Notes] ([ID] INT NOT NULL PRIMARY KEY, [A] INT NULL, [B] INT NULL)");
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
            // Cancel is requested on the first progress update, after one rename has run. Both
            // renames must be undone.
            int finished = RunAlter(editor, done => editor.SetUserHasCanceled());

            Assert.True(editor.UserHasCanceled);
            Assert.Equal(1, finished);
            Assert.Equal(new[] { "ID", "A", "B" }, Columns("Notes").Select(c => c.Name));
        }

        [Fact]
        public void MarkingASecondKeyColumnReplacesTheKeyWithACompositeOne()
        {
            _database.Run("CREATE TABLE [dbo].[Prices] ([Product] INT NOT NULL PRIMARY KEY, [Region] NVARCHAR(10) NULL, [Price] INT NULL)");
            var server = new List<DatabaseColumnInfo> { Column("Product", DatabaseColumnTypes.Int, false, key: true), Column("Region", DatabaseColumnTypes.Nvarchar, true, 10), Column("Price", DatabaseColumnTypes.Int, true) };
            DatabaseColumnInfo regionKey = Copy(server[1]);
            // A primary key column cannot be nullable in SQL Server, so Region is made NOT NULL as
            // it joins the key.
            regionKey.IsPrimaryKey = true;
            regionKey.IsNullable = false;
            var editor = Editor("Prices", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[0], Copy(server[0])), Row(server[1], regionKey), Row(server[2], Copy(server[2]))
            });

            editor.PrepareAlterActions();
            RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            // The key becomes Product then Region, in that key order.
            Assert.Equal(new[] { "Product", "Region" }, KeyColumns("Prices"));
            // The two rows share Product 1, which the old single-column key would reject.
            _database.Run("INSERT INTO [dbo].[Prices] VALUES (1, N'EU', 5), (1, N'US', 6)");
        }

        // The key moves to a column listed before the old key column, which is made nullable.
        [Fact]
        public void MovingTheKeyToAnEarlierColumnDropsTheOldKeyBeforeAlteringItsColumn()
        {
            _database.Run("CREATE TABLE [dbo].[Moves] ([Code] NVARCHAR(10) NOT NULL, [ID] INT NOT NULL PRIMARY KEY)");
            var server = new List<DatabaseColumnInfo> { Column("Code", DatabaseColumnTypes.Nvarchar, false, 10), Column("ID", DatabaseColumnTypes.Int, false, key: true) };
            // Code comes before ID in the grid. The key on ID must be dropped before ID can be
            // made nullable, because SQL Server refuses a nullable key column.
            DatabaseColumnInfo codeKey = Copy(server[0]), id = Copy(server[1]);
            codeKey.IsPrimaryKey = true;
            id.IsPrimaryKey = false;
            id.IsNullable = true;
            var editor = Editor("Moves", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>> { Row(server[0], codeKey), Row(server[1], id) });

            editor.PrepareAlterActions();
            RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            Assert.Equal(new[] { "Code" }, KeyColumns("Moves"));
            // Index 1 is ID, now out of the key and nullable.
            Assert.True(Columns("Moves")[1].Nullable);
        }

        // Shows the dialog and selects the table at that node of the current database; returns its column grid
        // once the table's two columns are loaded.
        private DataGridView ShowTable(dlgEditExistingTableConfirmation dialog, string tableNode)
        {
            // Show rather than ShowDialog keeps the test running while the dialog loads its tree
            // and grid.
            dialog.Show();
            var tree = Ui.Find<TreeView>(dialog, "tvDatabaseAndTables");
            Ui.PumpUntil(() => tree.Nodes.Cast<TreeNode>().Any(n => n.Text == _database.Name));
            // Under the database node, each table node reads schema.table, for example
            // "dbo.Parts". Selecting one loads its columns into the grid, which has two rows for
            // these two-column tables.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == _database.Name).Nodes.Cast<TreeNode>().Single(n => n.Text == tableNode);
            var grid = Ui.Find<DataGridView>(dialog, "gvTableColumns");
            Ui.PumpUntil(() => grid.Rows.Count == 2);
            return grid;
        }

        // Clicks Add Column, which puts the new row's name in edit: the user types it, picks Int and leaves the row.
        private static void AddIntColumn(dlgEditExistingTableConfirmation dialog, DataGridView grid, string name)
        {
            // The private handler is invoked by reflection with a null sender and null args, as if
            // Add Column had been clicked.
            dialog.GetType().GetMethod("lnkAddColumn_LinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialog, new object[] { null, null });
            grid.EditingControl.Text = name;
            // The added row is index 2, after the two loaded columns.
            grid.Rows[2].Cells["ColumnDataType"].Value = "Int";
            // Moving the current cell to another row ends the edit of row 2, which commits the
            // typed name.
            grid.CurrentCell = grid.Rows[1].Cells["ColumnName"];
        }

        // The dialog itself: its column grid and Add Column link lie inside its editor panel, the loaded
        // columns keep their names, and a column added there is applied.
        [Fact]
        public void TheDialogShowsTheColumnGridAndAppliesAnAddedColumn()
        {
            _database.Run("CREATE TABLE [dbo].[Parts] ([ID] INT NOT NULL PRIMARY KEY, [Name] NVARCHAR(20) NULL)");
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { DefaultDBConnection = Connection() };
            // The change confirmation is answered with its Yes button, and the progress panel is
            // given an empty answer.
            using var answers = new ModalAnswers().On("dlgEditChangesConfirmation", f => Ui.Find<Button>(f, "btnYes").PerformClick()).On("dlgNewProgressPanel", f => { });
            using var dialog = new dlgEditExistingTableConfirmation(Connection().SQLPassword);
            var grid = ShowTable(dialog, "dbo.Parts");
            GroupBox editor = Ui.Find<GroupBox>(dialog, "grpEditTable");
            LinkLabel addColumn = Ui.Find<LinkLabel>(dialog, "lnkAddColumn");
            // The grid must fit inside the editor group box and the link must have a positive left
            // edge. The bounds are printed if the check fails.
            Assert.True(grid.Bottom < editor.Height && grid.Right < editor.Width && addColumn.Left > 0, grid.Bounds + " " + addColumn.Bounds + " in " + editor.Size);

            AddIntColumn(dialog, grid, "Note");
            Ui.Find<Button>(dialog, "btnApply").PerformClick();

            // No message may have been raised, and Note must now exist as the third column.
            Assert.Empty(answers.Messages);
            Assert.Equal(new[] { "ID", "Name", "Note" }, Columns("Parts").Select(c => c.Name));
        }

        // A table in a schema named like its database ("Db.Db.Crates" in the dialog) is found again by
        // its schema and name: the column added there is applied and the grid reloads with it.
        [Fact]
        public void TheDialogAppliesAnAddedColumnInASchemaNamedLikeTheDatabase()
        {
            // The schema has the database's name, so the tree node reads "<database>.Crates".
            _database.Run("CREATE SCHEMA [" + _database.Name + "]");
            _database.Run("CREATE TABLE [" + _database.Name + "].[Crates] ([ID] INT NOT NULL PRIMARY KEY, [Name] NVARCHAR(20) NULL)");
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { DefaultDBConnection = Connection() };
            using var answers = new ModalAnswers().On("dlgEditChangesConfirmation", f => Ui.Find<Button>(f, "btnYes").PerformClick()).On("dlgNewProgressPanel", f => { });
            using var dialog = new dlgEditExistingTableConfirmation(Connection().SQLPassword);
            // The tree node text here is the schema name, not "dbo", followed by the table name.
            var grid = ShowTable(dialog, _database.Name + ".Crates");

            AddIntColumn(dialog, grid, "Note");
            Ui.Find<Button>(dialog, "btnApply").PerformClick();
            // The reload gives each row its column info; the added row has none until then.
            Ui.PumpUntil(() => answers.Messages.Count > 0 || (grid.Rows.Count == 3 && grid.Rows[2].Tag is DatabaseColumnInfo added && added.DatabaseColumnName == "Note"));

            Assert.Empty(answers.Messages);
            var command = new SSDbCommand(Connection(), "");
            // The schema is bracketed inside OBJECT_ID because its name is the database's
            // generated name.
            command.CommandText = "SELECT COUNT(*) FROM sys.columns WHERE object_id = OBJECT_ID('[" + _database.Name + "].[Crates]') AND name = 'Note'";
            Assert.Equal(1, command.ExecuteScalar());
            command.Close();
        }

        // OK on an edit that fails validation (a second column named Name) shows the errors and leaves the dialog
        // open with the edit, to be corrected and applied.
        [Fact]
        public void TheDialogStaysOpenWithAnEditThatFailsValidationOnOk()
        {
            _database.Run("CREATE TABLE [dbo].[Bolts] ([ID] INT NOT NULL PRIMARY KEY, [Name] NVARCHAR(20) NULL)");
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { DefaultDBConnection = Connection() };
            using var answers = new ModalAnswers();
            using var dialog = new dlgEditExistingTableConfirmation(Connection().SQLPassword);
            var grid = ShowTable(dialog, "dbo.Bolts");

            // Name already exists, so the added column repeats it.
            AddIntColumn(dialog, grid, "Name");
            Ui.Find<Button>(dialog, "btnOk").PerformClick();

            // The duplicate must be reported, the dialog must not close with OK, and the edit must
            // remain in the grid.
            Assert.Contains(answers.Messages, m => m.Contains("appears more than once"));
            Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            Assert.Equal("Name", grid.Rows[2].Cells["ColumnName"].Value);
        }

        [Fact]
        public void DroppingTheKeyColumnLeavesTheTableWithoutAKey()
        {
            // Code, removed too, has a unique constraint, and a default and a check named otherwise than
            // DF_/CK_<table>_<column>; Tag's unique constraint is not the removed columns' and stays.
            _database.Run("CREATE TABLE [dbo].[Tags] ([ID] INT NOT NULL PRIMARY KEY, [Tag] NVARCHAR(10) NULL UNIQUE, [Code] NVARCHAR(10) NULL UNIQUE CONSTRAINT [CodeDefault] DEFAULT N'a' CONSTRAINT [CodeCheck] CHECK ([Code] LIKE 'a%'))");
            // Only Tag gets a grid row below, so ID and Code are both dropped.
            var server = new List<DatabaseColumnInfo> { Column("ID", DatabaseColumnTypes.Int, false, key: true), Column("Tag", DatabaseColumnTypes.Nvarchar, true, 10), Column("Code", DatabaseColumnTypes.Nvarchar, true, 10) };
            server[2].HasDefaultValue = true;
            // The default is given in the parenthesised form the catalog stores, (N'a').
            server[2].DefaultValue = "(N'a')";
            var editor = Editor("Tags", server, new List<KeyValuePair<DatabaseColumnInfo, DatabaseColumnInfo>>
            {
                Row(server[1], Copy(server[1]))
            });
            // Code's own unique and check constraints are registered, and SQL Server will not drop
            // a column while constraints depend on it.
            editor.constraintsOnServer.Add(new ColumnConstraintInfo { DatabaseColumnName = "Code", IsUnique = true, HasCheck = true });

            List<string> changes = editor.PrepareAlterActions();
            RunAlter(editor);

            Assert.Equal("", editor.ErrorMessage);
            // Dropping ID must be reported as dropping the primary key constraint.
            Assert.Contains(changes, c => c.Contains("Primary Key constraint will be deleted"));
            Assert.Equal(new[] { "Tag" }, Columns("Tags").Select(c => c.Name));
            Assert.Empty(KeyColumns("Tags"));
            _database.Run("INSERT INTO [dbo].[Tags] VALUES (N'x')");
            // The second 'x' must fail, showing that Tag's own unique constraint survived.
            Assert.ThrowsAny<Exception>(() => _database.Run("INSERT INTO [dbo].[Tags] VALUES (N'x')"));
        }
    }

    // The table tools as the ribbon's Tables group runs them: Create Database (its dialog), Create Table from
    // current range (TableCreatorManager on a list object) and Copy Table (TableCopyManager), on the
    // SQL Server stand-in.
    [Collection("Globals.SSAddIn")]
    public class TableToolsTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public TableToolsTests(TestDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Runs one statement on any connection, including one that names no database, for work
        /// outside the test database.
        /// </summary>
        private static void Run(SSDBConnection connection, string sql)
        {
            var command = new SSDbCommand(connection, "");
            command.CommandText = sql;
            command.ExecuteNonQuery();
            command.Close();
        }

        // Each row of the result as its values joined by "|", NULL for a null.
        private static List<string> Rows(SSDBConnection connection, string sql)
        {
            var command = new SSDbCommand(connection, "");
            command.CommandText = sql;
            var rows = new List<string>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The invariant culture keeps 1.5 printed as "1.5" on any machine. A row (1,
                    // Pen, 4) reads "1|Pen|4".
                    rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "NULL" : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
                }
            }
            command.Close();
            return rows;
        }

        // Shows the dialog modally, as the ribbon does; once it is up, use works on it as the user would.
        // Message boxes it raises meanwhile are closed; the texts of their controls are returned.
        private static List<string> ShowAndUse(Form dlg, Action<Form> use)
        {
            var messages = new List<string>();
            // used makes use run once, on the first tick after the dialog is visible.
            bool used = false;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Every other visible modal form, such as a message box, is recorded by its
                    // controls' texts and closed.
                    foreach (Form other in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != dlg && f.Visible && f.Modal).ToList())
                    {
                        messages.Add(string.Join(" ", other.Controls.Cast<Control>().Select(c => c.Text)));
                        other.Close();
                    }
                    if (!used && dlg.Visible)
                    {
                        // Posted, so that this tick has returned (and the timer ticks again) when a
                        // message box opens.
                        used = true;
                        dlg.BeginInvoke((Action)(() => use(dlg)));
                    }
                };
                timer.Start();
                // ShowDialog blocks, and the timer's ticks run inside its message loop until the
                // dialog closes.
                dlg.ShowDialog();
            }
            return messages;
        }

        private static Control Find(Form dlg, string name)
        {
            // The search covers nested controls too, and Single throws unless exactly one control
            // has that name.
            return dlg.Controls.Find(name, true).Single();
        }

        [Fact]
        public void CreateDatabaseUsesTheCollationPickedFromTheServersList()
        {
            // Eight hex characters of a new GUID give each run a database name that does not yet
            // exist.
            string name = "BrivaRelTests_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The connection names no database, so the dialog works at server level.
            var dlg = new dlgCreateDatabaseConfirmation(TestDatabase.Connection(""), "");
            List<string> collations = null;

            ShowAndUse(dlg, d =>
            {
                var combo = (ComboBox)Find(d, "comboCollations");
                collations = combo.Items.Cast<object>().Select(x => x.ToString()).ToList();
                Find(d, "txtNewDatabaseName").Text = name;
                combo.SelectedItem = "Latin1_General_CI_AS";
                ((Button)Find(d, "btnOk")).PerformClick();
            });

            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            // The list starts with "- Use default", followed by the server's own collations.
            Assert.Equal("- Use default", collations[0]);
            Assert.Contains("SQL_Latin1_General_CP1_CI_AS", collations);
            // The new database's collation is read back from sys.databases, and the database is
            // then dropped.
            Assert.Equal(new[] { "Latin1_General_CI_AS" }, Rows(TestDatabase.Connection(""), "SELECT collation_name FROM sys.databases WHERE name = '" + name + "'"));
            Run(TestDatabase.Connection(""), "DROP DATABASE [" + name + "]");
        }

        [Fact]
        public void ACollationTheServerRefusesCreatesNoDatabase()
        {
            string name = "BrivaRelTests_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var dlg = new dlgCreateDatabaseConfirmation(TestDatabase.Connection(""), "");

            List<string> shown = ShowAndUse(dlg, d =>
            {
                Find(d, "txtNewDatabaseName").Text = name;
                // The name is typed into the combo's text rather than picked from its list, so the
                // server must refuse it.
                Find(d, "comboCollations").Text = "Klingon_CI_AS";
                ((Button)Find(d, "btnOk")).PerformClick();
            });

            Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
            // The server's refusal is shown to the user.
            Assert.Single(shown);
            // No database of that name may exist after the refusal.
            Assert.Empty(Rows(TestDatabase.Connection(""), "SELECT name FROM sys.databases WHERE name = '" + name + "'"));
        }

        // A sheet with a list object over A1:C4 (headers and three rows: these cells if given, those in
        // textCells formatted as text), and the table creator set up on it as the ribbon's Create Table
        // from current range sets it up.
        private TableCreatorManager CreatorForNewListObject(string table, object[,] cells = null, string textCells = null)
        {
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            Worksheet ws = (Worksheet)wb.Worksheets[1];
            // Cells given the text format "@" before the values are written keep a value such as
            // "5E-1" as text instead of being turned into a number.
            if (textCells != null) ws.Range[textCells].NumberFormat = "@";
            ws.Range["A1:C4"].Value2 = cells ?? new object[,] { { "Name", "Qty", "Price" }, { "Apple", 3, 1.5 }, { "Pear", 5, 2.25 }, { "Plum", null, 0.75 } };
            // XlYes takes row 1 as the headers, so A2:C4 are the three data rows.
            ListObject listObject = ws.ListObjects.Add(XlListObjectSourceType.xlSrcRange, ws.Range["A1:C4"], Type.Missing, XlYesNoGuess.xlYes, Type.Missing);
            var creator = new TableCreatorManager(listObject)
            {
                DatabaseConnection = TestDatabase.Connection(_database.Name),
                SQLPasswordNotSavedInDocument = "",
                DatabaseName = _database.Name,
                SchemaName = "dbo",
                IdentityColumn = "ID",
                InsertData = true,
                TableName = table
            };
            // The calls follow the ribbon's order: header names, then table data, then SQL types
            // worked out from that data.
            creator.OnUpdateProgress += delegate { };
            creator.OnProcessingFinished += delegate { };
            creator.GetHeaderNames();
            creator.OnSetMaxProgress += delegate { };
            creator.GetTableData();
            creator.GetSQLColumnTypesFromData();
            return creator;
        }

        [Fact]
        public void CreateTableFromAListObjectUploadsItsRows()
        {
            TableCreatorManager creator = CreatorForNewListObject("Fruit");

            creator.CreateTableAndInsertData();

            Assert.Equal("", creator.ErrorMessage);
            // IDs 1 to 3 follow the sheet's row order, and Plum's empty Qty becomes NULL. Price is
            // cast to FLOAT so its printed form does not depend on the column's type, since money
            // would print 1.5000.
            Assert.Equal(new[] { "1|Apple|3|1.5", "2|Pear|5|2.25", "3|Plum|NULL|0.75" },
                Rows(TestDatabase.Connection(_database.Name), "SELECT [ID], [Name], [Qty], CAST([Price] AS FLOAT) FROM [dbo].[Fruit] ORDER BY [ID]"));
        }

        // Numbers written with an exponent (kept as text) make a money column.
        [Theory]
        [InlineData("Fees", "5E-1", "2.5E-2", "1E-3", "0.5|0.025|0.001")]
        [InlineData("LargeFees", "1E3", "2.5E2", "4E1", "1000|250|40")]
        public void CreateTableFromAListObjectTakesNumbersWithAnExponentAsMoney(string table, string fee1, string fee2, string fee3, string fees)
        {
            // The Fee column is formatted as text in B2:B4, so its exponent values reach the
            // creator as strings. For example, "2.5E-2" must be stored as 0.025.
            TableCreatorManager creator = CreatorForNewListObject(table, new object[,] { { "Name", "Fee", "Price" }, { "Apple", fee1, 1.5 }, { "Pear", fee2, 2.25 }, { "Plum", fee3, 0.75 } }, "B2:B4");

            creator.CreateTableAndInsertData();

            Assert.Equal("", creator.ErrorMessage);
            Assert.Equal(fees.Split('|'), Rows(TestDatabase.Connection(_database.Name), "SELECT CAST([Fee] AS FLOAT) FROM [dbo].[" + table + "] ORDER BY [ID]"));
        }

        [Fact]
        public void CancelWhileUploadingLeavesNoTable()
        {
            TableCreatorManager creator = CreatorForNewListObject("Berries");
            // Raised once the table is created, before the first row goes in.
            creator.OnSetMaxProgress += rows => creator.SetUserHasCanceled();

            creator.CreateTableAndInsertData();

            Assert.True(creator.UserHasCanceled);
            // Once canceled, the table created before the first row went in must be gone.
            Assert.Equal(new[] { "0" }, Rows(TestDatabase.Connection(_database.Name), "SELECT COUNT(*) FROM sys.tables WHERE name = 'Berries'"));
        }

        // The copier set up as the ribbon's Copy Table sets it up, from dbo.Stock (key ID, a default on Qty).
        private TableCopyManager CopierOfStock(string copyName, bool copyData)
        {
            SSDBConnection connection = TestDatabase.Connection(_database.Name);
            // The IF guards let both copy tests use one Stock table, with its two rows inserted
            // only once, in whichever order they run.
            Run(connection, "IF OBJECT_ID('dbo.Stock') IS NULL CREATE TABLE [dbo].[Stock] ([ID] INT NOT NULL PRIMARY KEY, [Item] NVARCHAR(20) NULL, [Qty] INT NOT NULL DEFAULT (0))");
            Run(connection, "IF NOT EXISTS (SELECT 1 FROM [dbo].[Stock]) INSERT INTO [dbo].[Stock] VALUES (1, N'Pen', 4), (2, N'Ink', 7)");
            var copier = new TableCopyManager
            {
                DatabaseConnection = connection,
                SQLPasswordNotSavedInDocument = "",
                DatabaseNameFrom = _database.Name,
                DatabaseNameTo = _database.Name,
                SchemaNameFrom = "dbo",
                SchemaNameTo = "dbo",
                TableNameFrom = "Stock",
                TableNameTo = copyName,
                CopyData = copyData
            };
            string error = "";
            // error is passed by ref to both metadata calls and not checked afterwards.
            copier.columnsOnServer = Metadata.GetTableColumns(_database.Name, "dbo", "Stock", ref error, connection, "");
            copier.constraintsOnServer = Metadata.GetTableConstraints(_database.Name, "dbo", "Stock", ref error, connection, "");
            return copier;
        }

        // The key columns of a table, then those of its other unique indexes and constraints, as
        // "unique:column", then its columns with a default, as "default:column".
        private List<string> KeyAndDefaults(string table)
        {
            // ORDER BY is_primary_key DESC puts the key columns first. For Stock_Copy the expected
            // result is "ID" then "default:Qty", with no other unique index.
            return Rows(TestDatabase.Connection(_database.Name), "SELECT (CASE WHEN i.is_primary_key = 1 THEN '' ELSE 'unique:' END) + c.name FROM sys.indexes i INNER JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id " +
                "INNER JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id WHERE i.is_unique = 1 AND i.object_id = OBJECT_ID('dbo." + table + "') ORDER BY i.is_primary_key DESC")
                .Concat(Rows(TestDatabase.Connection(_database.Name), "SELECT 'default:' + c.name FROM sys.default_constraints d INNER JOIN sys.columns c ON c.object_id = d.parent_object_id AND c.column_id = d.parent_column_id " +
                "WHERE d.parent_object_id = OBJECT_ID('dbo." + table + "')")).ToList();
        }

        [Fact]
        public void CopyTableCopiesRowsKeyAndDefaults()
        {
            TableCopyManager copier = CopierOfStock("Stock_Copy", true);

            copier.CopyTable();

            Assert.Equal("", copier.ErrorMessage);
            Assert.Equal(new[] { "1|Pen|4", "2|Ink|7" }, Rows(TestDatabase.Connection(_database.Name), "SELECT [ID], [Item], [Qty] FROM [dbo].[Stock_Copy] ORDER BY [ID]"));
            Assert.Equal(new[] { "ID", "default:Qty" }, KeyAndDefaults("Stock_Copy"));
        }

        [Fact]
        public void CopyTableWithoutDataLeavesNoRows()
        {
            TableCopyManager copier = CopierOfStock("Stock_Empty", false);

            copier.CopyTable();

            Assert.Equal("", copier.ErrorMessage);
            // Without data, the copy still gets the key and the default but no rows.
            Assert.Equal(new[] { "0" }, Rows(TestDatabase.Connection(_database.Name), "SELECT COUNT(*) FROM [dbo].[Stock_Empty]"));
            Assert.Equal(new[] { "ID", "default:Qty" }, KeyAndDefaults("Stock_Empty"));
        }

        // A new active workbook on a connection that names no database, Design Mode on and the test
        // database picked in the pane's Database tab.
        private SSWorkbook WorkbookWithDatabasePickedInPane()
        {
            // New add-in and application settings replace those left behind by earlier tests.
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { IntroSelectTableShown = true };
            Globals.SSAddIn.Application.Workbooks.Add().Activate();
            var ssWorkbook = new SSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
            // The connection names no database, so the database picked in the pane is the only one
            // the ribbon's tools can use.
            ssWorkbook.objPersistedDocSettings.DatabaseConnection = TestDatabase.Connection("");
            // The host window creates the pane it shows.
            EventHandler showPanes = (s, e) => { foreach (var pane in Globals.SSAddIn.CustomTaskPanes.Where(p => p.Visible)) pane.Control.CreateControl(); };
            Globals.SSAddIn.CustomTaskPanes.Changed += showPanes;
            ssWorkbook.EnableDesignerMode();
            // The handler is removed again so it does not act on panes shown by later tests.
            Globals.SSAddIn.CustomTaskPanes.Changed -= showPanes;
            Ui.Find<ComboBox>(ssWorkbook.GetDesignerConfigurationControl(), "comboDatabase").SelectedItem = _database.Name;
            return ssWorkbook;
        }

        // The ribbon's name prompt (an input box): the name typed, if any, then OK.
        private static void Answer(Form inputBox, string name = null)
        {
            if (name != null) inputBox.Controls.OfType<System.Windows.Forms.TextBox>().Single().Text = name;
            inputBox.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
        }

        // Create Table from current range through the ribbon: the table and its rows go to the database picked in the pane.
        [Fact]
        public void CreateTableFromRangeOnTheRibbonWorksInTheDatabasePickedInThePane()
        {
            Worksheet ws = (Worksheet)WorkbookWithDatabasePickedInPane().objWB.ActiveSheet;
            // Put in past the sheet-change handler, which undoes edits until the workbook's first refresh.
            Globals.SSAddIn.Application.EnableEvents = false;
            ws.Range["A1:B3"].Value2 = new object[,] { { "Code", "Label" }, { "A1", "Bolt" }, { "B2", "Nut" } };
            Globals.SSAddIn.Application.EnableEvents = true;
            ws.ListObjects.Add(XlListObjectSourceType.xlSrcRange, ws.Range["A1:B3"], Type.Missing, XlYesNoGuess.xlYes, Type.Missing);
            // A cell inside the list object is selected as the current range that the ribbon
            // button reads.
            ws.Range["A2"].Select();

            // The input box for the table name is answered with "Widgets".
            using (new ModalAnswers().On("Form", f => Answer(f, "Widgets")))
            {
                Globals.Ribbons.BrivaRelRibbon.btnCreateTableFromRange.PerformClick();
            }

            // The ID column added by the tool numbers the two rows 1 and 2.
            Assert.Equal(new[] { "1|A1|Bolt", "2|B2|Nut" }, Rows(TestDatabase.Connection(_database.Name), "SELECT [ID], [Code], [Label] FROM [dbo].[Widgets] ORDER BY [ID]"));
        }

        // Copy Table through the ribbon: the table of the database picked in the pane is copied there, rows too.
        [Fact]
        public void CopyTableOnTheRibbonWorksInTheDatabasePickedInThePane()
        {
            _database.Run("CREATE TABLE [dbo].[Parts] ([ID] INT NOT NULL PRIMARY KEY, [Name] NVARCHAR(20) NULL)");
            _database.Run("INSERT INTO [dbo].[Parts] VALUES (1, N'Gear')");
            WorkbookWithDatabasePickedInPane();

            // The table's name, then the copy's name as offered; the rows question is answered Yes.
            using (new ModalAnswers().On("Form", f => Answer(f, "Parts")).On("Form", f => Answer(f)))
            {
                Globals.Ribbons.BrivaRelRibbon.btnCopyTable.PerformClick();
            }

            // The single row of Parts must now also be in Parts_Copy.
            Assert.Equal(new[] { "1|Gear" }, Rows(TestDatabase.Connection(_database.Name), "SELECT [ID], [Name] FROM [dbo].[Parts_Copy]"));
        }
    }
}
