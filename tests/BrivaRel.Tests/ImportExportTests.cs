// Custom SQL imports, import filters and exports as the ribbon and their dialogs run them, on the
// started add-in (AddInFixture), a workbook of its own and a database of its own (TestDatabase).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;
using Xunit;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;

namespace BrivaRel.Tests
{
    // Answers the modal dialogs a call opens: each dialog type gets the next of its queued answers once it is
    // shown; a message box is answered with its default button (after its text is recorded). Runs on a form
    // timer, which the modal loops pump.
    internal sealed class ModalAnswers : IDisposable
    {
        /// <summary>
        /// The 50 ms timer fires only while a message loop runs: inside a modal dialog's own loop,
        /// or during Ui.Pump and Ui.PumpUntil. Dialogs opened by plain code that never pumps go
        /// unanswered.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 50 };
        private readonly Dictionary<string, Queue<Action<Form>>> _answers = new Dictionary<string, Queue<Action<Form>>>();
        /// <summary>
        /// Holds every form already handled, so a form that stays in OpenForms while it closes is
        /// not answered again on the next tick. Entries are never removed.
        /// </summary>
        private readonly HashSet<Form> _answered = new HashSet<Form>();

        public List<string> Messages { get; } = new List<string>();

        public ModalAnswers()
        {
            _timer.Tick += (s, e) =>
            {
                // Works on a snapshot because closing a form during the loop changes
                // Application.OpenForms.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    // Hidden forms are skipped. A visible non-modal form with no queued answer,
                    // such as an editor shown beside the sheet, falls through every branch and is
                    // left open.
                    if (!form.Visible || _answered.Contains(form))
                        continue;
                    string type = form.GetType().Name;
                    // Matches any form whose type name contains "MessageBox", e.g.
                    // "MessageBoxForm".
                    if (type.Contains("MessageBox"))
                    {
                        _answered.Add(form);
                        // The entry is the texts of the box's controls joined by spaces, then its
                        // message text. Tests therefore check it with Contains, or take the part
                        // after the button text "OK ".
                        Messages.Add(string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)) + " " + MessageText(form));
                        // Setting DialogResult before Close makes the blocked MessageBox.Show call
                        // return Yes.
                        form.DialogResult = DialogResult.Yes;
                        form.Close();
                    }
                    else if (_answers.TryGetValue(type, out Queue<Action<Form>> queue) && queue.Count > 0)
                    {
                        _answered.Add(form);
                        // The answer runs inside the tick. Any dialog it opens is handled by later
                        // ticks of this same timer.
                        queue.Dequeue()(form);
                    }
                    else if (form.Modal)
                    {
                        // Any other modal dialog (an intro, a notice) is recorded and closed.
                        _answered.Add(form);
                        // Only the type name is recorded for such dialogs, which is what tests see
                        // in Messages.
                        Messages.Add(type);
                        form.Close();
                    }
                }
            };
            _timer.Start();
        }

        /// <summary>
        /// Answers for one type are used in the order they were queued. In the first test, the
        /// first dlgManageImports shown clicks New and the second clicks OK. Returns this so calls
        /// can be chained.
        /// </summary>
        public ModalAnswers On(string formType, Action<Form> answer)
        {
            if (!_answers.ContainsKey(formType))
                _answers[formType] = new Queue<Action<Form>>();
            _answers[formType].Enqueue(answer);
            return this;
        }

        // Mono's message box keeps its text in a field of its own.
        private static string MessageText(Form form)
        {
            // When the field does not exist, only the control texts end up in Messages.
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return field == null ? "" : (string)field.GetValue(form);
        }

        public void Dispose()
        {
            // The timer is stopped before disposal so no tick runs against a disposed instance;
            // the tests' using declarations dispose it at the end of each test.
            _timer.Stop();
            _timer.Dispose();
        }
    }

    internal static class Ui
    {
        // A dialog's control by its designer field (not every designer names its controls).
        public static T Find<T>(Control root, string name) where T : Control
        {
            // Public and non-public instance fields are searched first. The fallback searches
            // child controls recursively, and Single throws when no control or more than one
            // carries the name. A field of another type makes the cast throw.
            var field = root.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            return field != null ? (T)field.GetValue(root) : (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs DoEvents every 10 ms so queued UI work and form timers proceed until done() holds
        /// or 20 s pass. done() is checked once more afterwards, and a timeout fails the test with
        /// "timed out".
        /// </summary>
        public static void PumpUntil(Func<bool> done, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// Pumps for a fixed time with no condition, for checks that something did not happen, such
        /// as no preview after 500 ms.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Shares the collection with the licence tests, so xUnit never runs these in parallel with
    /// other tests on the shared Globals.SSAddIn.
    /// </summary>
    [Collection("Globals.SSAddIn")]
    public class ImportExportTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// One database serves every test in this class, so each test creates tables under names of
        /// its own: Fruit, Products, Orders, Notes.
        /// </summary>
        private readonly TestDatabase _database;

        // The host's window, which the dialogs shown beside the sheet take as their owner.
        private static readonly Form HostWindow = new Form();

        public ImportExportTests(TestDatabase database)
        {
            _database = database;
            // xUnit builds a new instance per test, so each test starts with fresh add-in and
            // application settings.
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings();
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
            // Reading Handle creates the form's window; its handle, cut to an int, becomes the
            // application's Hwnd.
            Globals.SSAddIn.Application.Hwnd = HostWindow.Handle.ToInt32();
        }

        // A new workbook, active, managed by the add-in and connected to the test database, as after the
        // ribbon's Design Mode and Database Connection.
        private SSWorkbook NewWorkbook()
        {
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            // Activation makes ActiveSheet and the selection in the tests refer to this workbook.
            wb.Activate();
            var ssWorkbook = new SSWorkbook(wb);
            ssWorkbook.objPersistedDocSettings.DatabaseConnection = TestDatabase.Connection(_database.Name);
            return ssWorkbook;
        }

        // What the ribbon's Refresh runs once the licence lets it: the import of the workbook's data.
        private static string Refresh(SSWorkbook ssWorkbook)
        {
            // null means the load is still running. OnSuccess sets "" and OnFail sets the error,
            // or "failed" when the error is null, so "" means success and any other text a
            // failure. The events may come later, hence the pumping.
            string result = null;
            var import = new ImportFromDatabase();
            import.OnSuccess += () => result = "";
            import.OnFail += error => result = error ?? "failed";
            import.Load(ssWorkbook.objPersistedDocSettings, ssWorkbook, false, false, false);
            Ui.PumpUntil(() => result != null);
            return result;
        }

        /// <summary>
        /// One string per row of the range, with cell values joined by "|". An empty two-column row
        /// gives "|".
        /// </summary>
        private static List<string> Cells(Worksheet ws, string address)
        {
            Range range = ws.Range[address];
            var rows = new List<string>();
            for (int r = 1; r <= range.Rows.Count; r++)
            {
                var cells = new List<string>();
                for (int c = 1; c <= range.Columns.Count; c++)
                    cells.Add(Convert.ToString(((Range)range.Cells[r, c]).Value2, System.Globalization.CultureInfo.InvariantCulture));
                rows.Add(string.Join("|", cells));
            }
            return rows;
        }

        [Fact]
        public void CustomSqlImport_MadeThroughManageImports_IsPreviewedStoredAndLoadedAtItsCell()
        {
            _database.Run("CREATE TABLE [dbo].[Fruit] ([ID] INT PRIMARY KEY, [Name] NVARCHAR(20))");
            _database.Run("INSERT INTO [dbo].[Fruit] VALUES (1, 'Apple'), (2, 'Pear')");
            SSWorkbook ssWorkbook = NewWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.ActiveSheet;
            // The import editor takes the selected cell as its insert cell, checked below as the
            // sheet name plus "!$B$3".
            ws.Range["B3"].Select();

            // Manage Imports: New opens the import editor beside the sheet; the editor's OK brings the manage
            // dialog back, whose OK stores the list.
            using var answers = new ModalAnswers()
                .On("dlgManageImports", f => Ui.Find<Button>(f, "bntNew").PerformClick())
                .On("dlgManageImports", f => Ui.Find<Button>(f, "btnOk").PerformClick());
            Globals.Ribbons.BrivaRelRibbon.btnManageImports.PerformClick();
            // The editor is non-modal, so it is still open when the ribbon click returns. Single
            // throws if no editor, or more than one, is visible.
            dlgEditImport editor = System.Windows.Forms.Application.OpenForms.OfType<dlgEditImport>().Single(f => f.Visible);
            Assert.Equal(ws.Name + "!$B$3", Ui.Find<TextBox>(editor, "txtInsertIntoCell").Text);
            Ui.Find<TextBox>(editor, "txtName").Text = "Fruit";
            Ui.Find<TextBox>(editor, "txtSQLQuery").Text = "SELECT [ID], [Name] FROM [dbo].[Fruit] ORDER BY [ID]";

            Ui.Find<Button>(editor, "btnExecute").PerformClick();
            DataGridView preview = Ui.Find<DataGridView>(editor, "gridResults");
            // The preview fills gridResults later, so the test pumps until its DataSource is set.
            Ui.PumpUntil(() => preview.DataSource != null);
            var table = (System.Data.DataTable)preview.DataSource;
            Assert.Equal(new[] { "ID", "Name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Each row's ItemArray joined by "|", e.g. ID 1 and Name Apple give "1|Apple".
            Assert.Equal(new[] { "1|Apple", "2|Pear" }, table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));

            Ui.Find<Button>(editor, "btnOk").PerformClick();
            SSImportSetting import = Assert.Single(ssWorkbook.objPersistedDocSettings.lstSSImportSettings);
            Assert.Equal("Fruit", import.ImportName);
            // The stored insert cell has no sheet name, unlike the editor's text box.
            Assert.Equal("$B$3", import.InsertIntoCell);
            Assert.Equal("SELECT [ID], [Name] FROM [dbo].[Fruit] ORDER BY [ID]", import.SQLQueryText);

            Assert.Equal("", Refresh(ssWorkbook));

            // Four rows are read from B3: header, two data rows, and an empty "|" row showing
            // nothing was written below the data.
            Assert.Equal(new[] { "ID|Name", "1|Apple", "2|Pear", "|" }, Cells(ws, "B3:C6"));
        }

        [Fact]
        public void EmptyQuery_IsNotPreviewedAndNotRunOnRefresh()
        {
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            ((Worksheet)ssWorkbook.objWB.ActiveSheet).Range["A1"].Value2 = "kept";
            var imports = ssWorkbook.objPersistedDocSettings.lstSSImportSettings;
            // Built with only the list, the editor creates a new import.
            var editor = new dlgEditImport(ssWorkbook, imports);
            editor.OnCloseEditImport += sender => { };
            editor.Show();
            Ui.Find<TextBox>(editor, "txtName").Text = "Nothing";

            Ui.Find<Button>(editor, "btnExecute").PerformClick();
            // There is nothing to wait for, so the test pumps a fixed 500 ms, then checks that no
            // preview appeared.
            Ui.Pump(500);
            Assert.Null(Ui.Find<DataGridView>(editor, "gridResults").DataSource);

            Ui.Find<Button>(editor, "btnOk").PerformClick();
            // OK still stores the import, with its query text "".
            Assert.Equal("", Assert.Single(imports).SQLQueryText);
            string error = "";
            // Asked directly for this import's data, the import code returns no rows.
            Assert.Empty(Import.GetImportData(ssWorkbook.objPersistedDocSettings, ref error, SSDocumentMode.DesignMode, ssWorkbook.objPersistedDocSettings.DatabaseConnection, "", new List<CellParameter>(), true, imports[0].ManagedSheetName, null));
            Assert.Equal("", Refresh(ssWorkbook));
            Assert.Equal("kept", ((Worksheet)ssWorkbook.objWB.ActiveSheet).Range["A1"].Value2);
        }

        // A load that fails after it has unprotected its sheets protects them again: here the second import's
        // sheet is protected with the user's own password, which the load cannot lift.
        [Fact]
        public void ImportThatFails_ProtectsTheSheetsItUnprotectedAgain()
        {
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            SSPersistedDocSettings settings = ssWorkbook.objPersistedDocSettings;
            settings.ProtectionPassword = "pw";
            var userProtected = (Worksheet)ssWorkbook.objWB.ActiveSheet;
            // Added before the active sheet, so the document-protected sheet's import is listed
            // first and loaded first.
            var documentProtected = (Worksheet)ssWorkbook.objWB.Worksheets.Add(Before: userProtected);
            foreach (Worksheet ws in new[] { documentProtected, userProtected })
                settings.lstSSImportSettings.Add(new SSImportSetting { ImportName = ws.Name, SQLQueryText = "SELECT 1 AS [One]", ManagedSheetName = settings.lstSSManagedSheetNames.GetOrAddStaticSheetName(ws), InsertIntoCell = "$A$1", InsertHeaderRow = true });
            // Protected with the document's password, which the load can lift.
            documentProtected.Protect("pw");
            userProtected.Protect("mine");

            // Any non-empty result is the failure text from OnFail.
            Assert.NotEqual("", Refresh(ssWorkbook));
            // The first sheet, unprotected by the load before the second failed, is protected
            // again.
            Assert.True(documentProtected.ProtectContents);
        }

        [Fact]
        public void ImportName_TakenByAnotherImport_IsRefusedAndEditingKeepsTheImportsOrder()
        {
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            ((Worksheet)ssWorkbook.objWB.ActiveSheet).Range["A1"].Select();
            var imports = ssWorkbook.objPersistedDocSettings.lstSSImportSettings;
            string sheet = ssWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Worksheet)ssWorkbook.objWB.ActiveSheet);
            imports.Add(new SSImportSetting { ImportName = "First", SQLQueryText = "SELECT 1", ManagedSheetName = sheet, InsertIntoCell = "$A$1" });
            imports.Add(new SSImportSetting { ImportName = "Second", SQLQueryText = "SELECT 2", ManagedSheetName = sheet, InsertIntoCell = "$A$5" });
            // Passing imports[0] makes the editor edit "First" rather than add a new import.
            var editor = new dlgEditImport(ssWorkbook, imports[0], imports);
            editor.OnCloseEditImport += sender => { };
            editor.Show();

            // Drops anything recorded before, so the single message below is the name check's.
            answers.Messages.Clear();
            Ui.Find<TextBox>(editor, "txtName").Text = "Second";
            Ui.Find<Button>(editor, "btnOk").PerformClick();
            Assert.Contains(Properties.Resources.strEnterUniqueValidSQLQueryName, Assert.Single(answers.Messages));
            // Still visible means OK was refused and the editor kept its input.
            Assert.True(editor.Visible);

            Ui.Find<TextBox>(editor, "txtName").Text = "Renamed";
            Ui.Find<Button>(editor, "btnOk").PerformClick();
            // The renamed import keeps its first place, so it was changed in place rather than
            // removed and added again.
            Assert.Equal(new[] { "Renamed", "Second" }, imports.Select(i => i.ImportName));
            Assert.Equal(new[] { "SELECT 1", "$A$1" }, new[] { imports[0].SQLQueryText, imports[0].InsertIntoCell });
        }

        [Fact]
        public void ImportEditorOk_OutsideDesignMode_ClosesWithTheImportsAsTheOwnerIsHandedThem()
        {
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            ((Worksheet)ssWorkbook.objWB.ActiveSheet).Range["A1"].Select();
            var imports = ssWorkbook.objPersistedDocSettings.lstSSImportSettings;
            var editor = new dlgEditImport(ssWorkbook, imports);
            // -1 shows whether OnCloseEditImport was raised at all.
            int importsHandedBack = -1;
            editor.OnCloseEditImport += sender => importsHandedBack = sender.lstUpdatedSSImportSetting.Count;
            editor.Show();
            // Design Mode is turned off while the editor is open: its OK closes it and adds nothing after
            // the owner has been handed the list.
            ssWorkbook.objDocumentUserMode = SSDocumentMode.UserMode;
            Ui.Find<TextBox>(editor, "txtName").Text = "Outside";
            Ui.Find<TextBox>(editor, "txtSQLQuery").Text = "SELECT 1";

            Ui.Find<Button>(editor, "btnOk").PerformClick();

            // The owner was handed the list while it was still empty.
            Assert.Equal(0, importsHandedBack);
            Assert.Empty(imports);
            Assert.Empty(answers.Messages);
        }

        [Fact]
        public void ImportFilter_MadeThroughTheRibbon_IsStoredAndThePaneListsItsValues()
        {
            _database.Run("CREATE TABLE [dbo].[Products] ([ID] INT PRIMARY KEY, [Category] NVARCHAR(20))");
            _database.Run("INSERT INTO [dbo].[Products] VALUES (1, 'Fruit'), (2, 'Bakery'), (3, 'Fruit')");
            using var answers = new ModalAnswers().On("dlgEditImportFilter", f =>
            {
                Ui.Find<TextBox>(f, "txtName").Text = "Category";
                Ui.Find<TextBox>(f, "txtSQLQuery").Text = "SELECT DISTINCT [Category] AS [Value], [Category] AS [Text] FROM [dbo].[Products] ORDER BY 1";
                Ui.Find<Button>(f, "btnOk").PerformClick();
            });
            SSWorkbook ssWorkbook = NewWorkbook();
            // The panel must be visible for GetImportFilterControl to hold the tree checked below.
            ssWorkbook.SetImportFilterPanelVisability(true);

            // The ribbon button opens dlgEditImportFilter, which the queued answer fills and
            // confirms with OK.
            Globals.Ribbons.BrivaRelRibbon.btnEditImportFilter.PerformClick();

            SSFilter filter = Assert.Single(ssWorkbook.objPersistedDocSettings.lstSSImportFilters);
            Assert.Equal("Category", filter.FilterName);
            // The first filter in a workbook gets order 1.
            Assert.Equal(1, filter.FilterOrder);
            TreeView tree = Ui.Find<TreeView>(ssWorkbook.GetImportFilterControl(), "tvFilters");
            // The tree is filled later; the test pumps until the filter node and its value nodes
            // exist.
            Ui.PumpUntil(() => tree.Nodes.Count > 0 && tree.Nodes[0].Nodes.Count > 0);
            TreeNode node = Assert.Single(tree.Nodes.Cast<TreeNode>());
            Assert.Equal("Category", node.Text);
            // DISTINCT with ORDER BY 1 gives each category once, in alphabetical order: Bakery,
            // then Fruit.
            Assert.Equal(new[] { "Bakery", "Fruit" }, node.Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        // Manage Exports > New: the export editor beside the sheet, with the range picked in the sheet, the table
        // chosen and its columns mapped as given (database column -> sheet column, key).
        // What Manage Exports > New opens: the export editor beside the sheet, with the range picked in the sheet
        // and the table chosen.
        private dlgEditExport NewExportEditor(SSWorkbook ssWorkbook, Worksheet ws, string range, string table)
        {
            // The export editor works beside the designer (Design Mode on).
            Globals.SSAddIn.objAddInSettings.objCurrentUser = new SSDocUser { WindowsLogin = "tester" };
            ssWorkbook.EnableDesignerMode();
            // The editor's OK brings this manage dialog back, so it must exist before the editor
            // is used.
            ssWorkbook.objDlgManageExports = new dlgManageExports(ssWorkbook);
            var editor = new dlgEditExport(ssWorkbook) { objModifiedSSExportSetting = new SSExportSetting(), IsNewRange = true };
            ssWorkbook.objDlgEditExports = editor;
            editor.Show();
            ws.Range[range].Select();
            // Hands the editor the selection made on the line before.
            editor.SelectedCellsChanged(true);
            ComboBox databases = Ui.Find<ComboBox>(editor, "comboDatabases");
            // The database list fills later, so the test waits until the test database appears
            // before choosing it.
            Ui.PumpUntil(() => databases.Items.Contains(_database.Name));
            databases.SelectedItem = _database.Name;
            ComboBox tables = Ui.Find<ComboBox>(editor, "comboTables");
            // The first table item whose text ends with the given name is chosen. For example,
            // "Orders" would also match a different table whose name ends in "Orders".
            Ui.PumpUntil(() => tables.Items.Cast<object>().Any(t => t.ToString().EndsWith(table)));
            tables.SelectedItem = tables.Items.Cast<object>().First(t => t.ToString().EndsWith(table));
            DataGridView mappings = Ui.Find<DataGridView>(editor, "gvMappings");
            // Choosing a table fills the mapping grid later; the test waits for its rows.
            Ui.PumpUntil(() => mappings.Rows.Count > 0);
            return editor;
        }

        private static void Map(dlgEditExport editor, string databaseColumn, string sheetColumn, bool key)
        {
            DataGridView mappings = Ui.Find<DataGridView>(editor, "gvMappings");
            // Single throws when the table has no column of that name.
            DataGridViewRow row = mappings.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["DatabaseField"].Value == databaseColumn);
            row.Cells["MappedColumn"].Value = sheetColumn;
            row.Cells["IsKey"].Value = key;
        }

        [Fact]
        public void Export_MadeInTheExportEditor_IsStoredWithItsRangeTableAndKey()
        {
            _database.Run("CREATE TABLE [dbo].[Orders] ([OrderID] INT PRIMARY KEY, [Customer] NVARCHAR(50) NULL, [Amount] DECIMAL(10,2) NULL)");
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.ActiveSheet;
            // A header row and two data rows. The export range picked later covers only the
            // header, A1:C1.
            ws.Range["A1:C3"].Value2 = new object[,] { { "OrderID", "Customer", "Amount" }, { 101, "Alice", 12.5 }, { 102, "Bob", 7.25 } };

            dlgEditExport editor = NewExportEditor(ssWorkbook, ws, "A1:C1", "Orders");
            Ui.Find<TextBox>(editor, "txtRangeName").Text = "Orders";
            Map(editor, "OrderID", "OrderID", true);
            Map(editor, "Customer", "Customer", false);
            Map(editor, "Amount", "Amount", false);
            // OK brings the manage dialog back; its OK stores the exports.
            answers.On("dlgManageExports", f => Ui.Find<Button>(f, "btnOk").PerformClick());
            Ui.Find<Button>(editor, "btnOk").PerformClick();

            SSExportSetting export = Assert.Single(ssWorkbook.objPersistedDocSettings.lstSSExportSettings);
            // The range is stored in absolute form, with the table's schema "dbo" kept separately.
            Assert.Equal(new[] { "Orders", "$A$1:$C$1", _database.Name, "dbo", "Orders" }, new[] { export.Name, export.RefersToFullRange, export.MappedToDatabase, export.MappedToSchema, export.MappedToTable });
            // Mappings are stored in the order they were made, each with its key flag.
            Assert.Equal(new[] { "OrderID:OrderID:True", "Customer:Customer:False", "Amount:Amount:False" }, export.lstColumnMapping.Select(m => m.DatabaseColumnName + ":" + m.SpreadsheetColumnName + ":" + m.IsKeyColumn));
        }

        [Fact]
        public void Export_WithoutKeyColumn_IsRefused()
        {
            _database.Run("CREATE TABLE [dbo].[Notes] ([ID] INT PRIMARY KEY, [Text] NVARCHAR(50) NULL)");
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.ActiveSheet;
            ws.Range["A1:B1"].Value2 = new object[,] { { "ID", "Text" } };
            dlgEditExport editor = NewExportEditor(ssWorkbook, ws, "A1:B1", "Notes");
            Ui.Find<TextBox>(editor, "txtRangeName").Text = "Notes";
            Map(editor, "ID", "ID", false);
            Map(editor, "Text", "Text", false);
            answers.Messages.Clear();

            Ui.Find<Button>(editor, "btnOk").PerformClick();

            // The recorded entry holds the button text, then the message. Splitting on "OK " and
            // taking the last part leaves only the message, e.g. "OK This export does not contain
            // any Key columns." gives "This export does not contain any Key columns.".
            Assert.Equal("This export does not contain any Key columns.", Assert.Single(answers.Messages).Trim().Split(new[] { "OK " }, StringSplitOptions.None).Last().Trim());
            Assert.True(editor.Visible);
            Assert.Empty(ssWorkbook.objPersistedDocSettings.lstSSExportSettings);
            // Cancel closes the editor that OK left open.
            Ui.Find<Button>(editor, "btnCancel").PerformClick();
        }

        [Fact]
        public void ImportFilter_WithTheNameOfAnotherFilter_IsRefused()
        {
            using var answers = new ModalAnswers();
            SSWorkbook ssWorkbook = NewWorkbook();
            // An existing filter holds the name the new filter is given.
            var filters = new List<SSFilter> { new SSFilter { FilterName = "Region" } };
            var editor = new dlgEditImportFilter(ssWorkbook, filters);
            editor.Show();
            Ui.Find<TextBox>(editor, "txtName").Text = "Region";
            answers.Messages.Clear();

            Ui.Find<Button>(editor, "btnOk").PerformClick();

            Assert.Contains(Properties.Resources.FilterNameAlreadyInUse, Assert.Single(answers.Messages));
            Assert.True(editor.Visible);
            // The refused OK leaves DialogResult other than OK, and the dialog stays open until
            // closed here.
            Assert.NotEqual(DialogResult.OK, editor.DialogResult);
            editor.Close();
        }
    }
}
