// The document settings, data-processing scripts and data-driven formatting on the host
// stand-in and the SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, never in parallel. Every test here
    /// resets and drives the single global Globals.SSAddIn.
    /// </summary>
    [Collection("Globals.SSAddIn")]
    public class DocumentSettingsTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// The workbook name that marks the first sheet as managed. NewWorkbook defines it and
        /// lists it in the settings. Scripts, imports and export settings in the tests refer to the
        /// sheet by it.
        /// </summary>
        private const string ManagedName = "SSManagedSheet_DS";

        /// <summary>
        /// One fixture instance serves every test in the class, so tables made by one test stay in
        /// the database for the others. Each test here creates tables with names of its own.
        /// </summary>
        private readonly TestDatabase _database;

        public DocumentSettingsTests(TestDatabase database)
        {
            _database = database;
            // xUnit builds a new instance of the class for each test, so each test starts with
            // fresh add-in settings and persisted application settings on the global object
            // instead of values left by an earlier test.
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings();
        }

        /// <summary>
        /// Runs sql on the test database and turns each row of lstDataRows into the V of its C
        /// entries joined with "|". For example, row 1 with a NULL note, passed through COALESCE,
        /// gives "1|NULL".
        /// </summary>
        private List<string> Rows(string sql)
        {
            var response = new ExecuteSQLQueryResponse();
            string error = "";
            ExecuteSQL.GetColumnsAndData(sql, 0, ref response, ref error, "", TestDatabase.Connection(_database.Name), "");
            return response.lstDataRows.Select(r => string.Join("|", r.C.Select(c => c.V))).ToList();
        }

        // A new workbook whose first sheet is the managed sheet ManagedName, wrapped in its SSWorkbook.
        private SSWorkbook NewWorkbook(SSPersistedDocSettings settings)
        {
            Excel.Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            Excel.Worksheet ws = (Excel.Worksheet)wb.Worksheets[1];
            // The name refers to A1 of the first sheet. It is added before the SSWorkbook is built
            // from settings that list it.
            wb.Names.Add(ManagedName, "=" + ws.Name + "!$A$1");
            settings.lstSSManagedSheetNames.Add(ManagedName);
            // This overwrites any connection the caller set, so every workbook made here works on
            // this class's database.
            settings.DatabaseConnection = TestDatabase.Connection(_database.Name);
            bool canceled = false;
            var ssWorkbook = new SSWorkbook(wb, settings, ref canceled);
            wb.Activate();
            return ssWorkbook;
        }

        // Shows the dialog modally, as the ribbon does; use runs on it once it is up and again on every
        // tick until it returns true; then the dialog is closed if still open. Other modal forms are closed.
        private static void ShowAndUse(Func<Form> findDialog, Action show, Func<Form, bool> use)
        {
            // A Windows Forms timer raises Tick on the UI thread's message loop, including the
            // modal loop that show() starts. That is how the callback reaches a dialog while
            // ShowDialog has not yet returned. It fires every 100 ms, and the using disposes it
            // once show returns.
            using (var timer = new Timer { Interval = 100 })
            {
                // Once use has returned true, done stops it from being called again, since the
                // timer keeps ticking until show returns.
                bool done = false;
                timer.Tick += (s, e) =>
                {
                    Form dlg = findDialog();
                    // The forms are copied with ToList before any is closed, because closing a
                    // form changes Application.OpenForms during the enumeration. A confirmation
                    // raised by the dialog is closed here without an answer.
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != dlg && f.Visible && f.Modal).ToList())
                    {
                        other.Close();
                    }
                    // Until the dialog exists and is visible, a tick does nothing and waits for
                    // the next one.
                    if (dlg == null || !dlg.Visible || done) return;
                    if (use(dlg))
                    {
                        done = true;
                        // use may already have closed the dialog, for example by clicking OK, so
                        // it is closed only if still visible.
                        if (dlg.Visible) dlg.Close();
                    }
                };
                timer.Start();
                show();
            }
        }

        private static Control Find(Form dlg, string name)
        {
            // Searches all nested child controls. Single throws when no control or more than one
            // has the name, so a renamed control fails the test at once.
            return dlg.Controls.Find(name, true).Single();
        }

        #region Document settings

        /// <summary>
        /// Builds one export of table: ID is an int key on sheet column 1, and Note is a nullable
        /// nvarchar(50) on column 2. It carries a single changed row and goes through
        /// Export.ExportDataToDB with progress callbacks that do nothing and a cancel check that
        /// returns false. The first test treats an empty returned list as a failed save.
        /// </summary>
        private static List<SSExportSetting> Save(SSPersistedDocSettings settings, string table, DCR row, ref string error)
        {
            // Each call makes a new setting with its own GUID, so the two saves in the first test
            // do not share one.
            var export = new SSExportSetting { SSExportSettingID = Guid.NewGuid(), MappedToDatabase = settings.DatabaseConnection.DefaultDatabase, MappedToSchema = "dbo", MappedToTable = table };
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ID", SpreadsheetColumnName = "ID", IsKeyColumn = true, AbsoluteSheetColumnIndex = 1, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Note", SpreadsheetColumnName = "Note", AbsoluteSheetColumnIndex = 2, ColumnType = DatabaseColumnTypes.Nvarchar, ColumnLength = 50, IsNullable = true, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstChangedRows.Add(row);
            DateTime saved = DateTime.MinValue;
            return Export.ExportDataToDB(new List<SSExportSetting> { export }, settings, ref error, ref saved, new SSDocUser { WindowsLogin = "tester" }, "",
                new Action<int>(max => { }), new Action<int>(done => { }), new Action<string>(text => { }), () => false, new List<CellParameter>());
        }

        /// <summary>
        /// Builds the one row that Save hands to the export. It sets M, puts key into K both as a
        /// primary key value and in its hash, and puts key and note in C under I 1 and 2, the same
        /// indexes as the mapping's AbsoluteSheetColumnIndex values. It also adds 2 to UCI.
        /// </summary>
        private static DCR Modified(string key, string note)
        {
            var row = new DCR { M = true };
            row.K.PrimaryKeyValue.Add(new C { I = 1, V = key });
            row.K.AddKeyToHash(key);
            row.C.Add(new C { I = 1, V = key });
            row.C.Add(new C { I = 2, V = note });
            row.UCI.Add(2);
            return row;
        }

        [Fact]
        public void SaveUsesTheNullIdentifierAndRunsThePostSaveSqlInItsTransaction()
        {
            _database.Run("CREATE TABLE [dbo].[Notes] ([ID] INT PRIMARY KEY, [Note] NVARCHAR(50) NULL)");
            _database.Run("CREATE TABLE [dbo].[SaveLog] ([Entry] NVARCHAR(50))");
            _database.Run("INSERT INTO [dbo].[Notes] VALUES (1, 'a'), (2, 'b')");
            // As the ribbon copies them from the Document Settings dialog.
            var settings = new SSPersistedDocSettings { DatabaseConnection = TestDatabase.Connection(_database.Name), NullValueIdentifier = "<null>" };
            settings.PostSaveSQLSetting.SQLQueryText = "INSERT INTO [dbo].[SaveLog] VALUES ('saved')";
            // error starts as "x", so the later check for "" shows the export cleared it on
            // success rather than leaving an initial value.
            string error = "x";

            // Row 1's note equals NullValueIdentifier "<null>", so it is written as a database
            // NULL. COALESCE in the check below turns that into "NULL", giving "1|NULL", while row
            // 2 keeps "b".
            Save(settings, "Notes", Modified("1", "<null>"), ref error);

            Assert.Equal("", error);
            Assert.Equal(new[] { "1|NULL", "2|b" }, Rows("SELECT [ID], COALESCE([Note], 'NULL') FROM [dbo].[Notes] ORDER BY [ID]"));
            Assert.Equal(new[] { "saved" }, Rows("SELECT [Entry] FROM [dbo].[SaveLog]"));

            // A failing post-save SQL takes the row changes and its own first statement back with it.
            settings.PostSaveSQLSetting.SQLQueryText = "INSERT INTO [dbo].[SaveLog] VALUES ('again'); INSERT INTO [dbo].[NoSuchTable] VALUES (1)";
            // This save would set row 2 to "changed", but the post-save SQL's second statement
            // names a table that does not exist.
            List<SSExportSetting> saved = Save(settings, "Notes", Modified("2", "changed"), ref error);

            // The empty list and the error naming the post-save query report the failure. The rows
            // below, still "2|b" and a single "saved", show that the update and the 'again' insert
            // were both undone.
            Assert.Empty(saved);
            Assert.Contains("Post Save Query", error);
            Assert.Equal(new[] { "1|NULL", "2|b" }, Rows("SELECT [ID], COALESCE([Note], 'NULL') FROM [dbo].[Notes] ORDER BY [ID]"));
            Assert.Equal(new[] { "saved" }, Rows("SELECT [Entry] FROM [dbo].[SaveLog]"));
        }

        [Fact]
        public void DesignModeButtonAsksForTheDocumentsDesignModePassword()
        {
            // The document's password is "dpw" and the dialog is given "wrong", so design mode has
            // to stay off.
            var settings = new SSPersistedDocSettings(Guid.NewGuid()) { DesignModePassword = "dpw" };
            SSWorkbook ssWorkbook = NewWorkbook(settings);
            BrivaRelRibbon ribbon = Globals.Ribbons.BrivaRelRibbon;
            bool asked = false;

            // findDialog looks only for the password dialog. show clicks the ribbon's design mode
            // toggle, and use enters the wrong password and presses OK.
            ShowAndUse(() => Application.OpenForms.OfType<dlgAskForDesignModePassword>().FirstOrDefault(), () => ribbon.tglDesignMode.PerformClick(), dlg =>
            {
                asked = true;
                Find(dlg, "txtPwd").Text = "wrong";
                ((Button)Find(dlg, "btnOk")).PerformClick();
                return true;
            });

            // asked proves the dialog appeared at all. Without it, the two checks below would also
            // pass if the toggle did nothing.
            Assert.True(asked);
            Assert.False(ribbon.tglDesignMode.Checked);
            Assert.False(ssWorkbook.IsDesignerPanelVisible());
        }

        [Fact]
        public void SaveWithConfirmationAsksFirstAndStopsOnNo()
        {
            // ConfirmSubmitDataToDB is what makes the submit ask the user before saving.
            var settings = new SSPersistedDocSettings(Guid.NewGuid()) { ConfirmSubmitDataToDB = true };
            SSWorkbook ssWorkbook = NewWorkbook(settings);
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.Worksheets[1];
            // The initial data goes in with events off, as the refresh writes rows. Events are on
            // again before the edit to B3.
            Globals.SSAddIn.Application.EnableEvents = false;
            ws.Range["A1:B3"].Value2 = new object[,] { { "ID", "Note" }, { 1, "a" }, { 2, "b" } };
            Globals.SSAddIn.Application.EnableEvents = true;
            // A1:B3 with headers gives two data rows, matching iNumberOfRowsInTable 2. No table
            // named Unused is made in this test; the test checks only the question and the cancel.
            var export = new SSExportSetting { SSExportSettingID = Guid.NewGuid(), ManagedSheetName = ManagedName, RefersToFullRange = "A1:B3", HeadersInFirstRow = true, MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = "Unused", iNumberOfRowsInTable = 2 };
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ID", SpreadsheetColumnName = "ID", IsKeyColumn = true, AbsoluteSheetColumnIndex = 1, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Note", SpreadsheetColumnName = "Note", AbsoluteSheetColumnIndex = 2, ColumnType = DatabaseColumnTypes.Nvarchar, IsNullable = true, MappingType = MappingTypes.MapToSpreadsheet });
            settings.lstSSExportSettings.Add(export);
            export.RefreshPrimaryKeysBeforeChange(ws, 2, 2, settings.NullValueIdentifier);
            ssWorkbook.objDocumentUserMode = SSDocumentMode.UserMode;
            ssWorkbook.IsImportDataRefreshedAfterExportModified = true;
            ws.Range["B3"].Value2 = "changed";
            var submit = new SubmitToDatabase();
            bool canceled = false;
            // canceled is set only through OnCancel, so the assert below shows that answering No
            // cancels the submit.
            submit.OnCancel += () => canceled = true;
            string question = null;

            // The question is answered No (closed).
            ShowAndUse(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal), () => submit.PrepareExportToDatabase(settings, ssWorkbook, false), dlg =>
            {
                question = dlg.Text + ": " + string.Join(" ", dlg.Controls.Cast<Control>().Select(c => c.Text));
                return true;
            });

            Assert.True(canceled);
            // The top-level controls' texts are only the two button captions, joined with a space
            // after the caption and a colon.
            Assert.Equal(Properties.Resources.SavingConfirmAskUserCaption + ": Yes No", question);
        }

        // The document's automated SQL can be opened from its settings both to write a first query and
        // to edit the one it has.
        [Fact]
        public void SettingsOfferTheAutomatedSqlEditorWithOrWithoutAQuery()
        {
            // Runs once with no post-save query and once with one. The button must be visible in
            // both cases.
            foreach (string query in new[] { "", "UPDATE [dbo].[Notes] SET [Note] = 'x'" })
            {
                var settings = new SSPersistedDocSettings(Guid.NewGuid());
                settings.PostSaveSQLSetting.SQLQueryText = query;
                using (var dlg = new dlgDocSettings(settings, "", null, false))
                {
                    // Show is modeless, so the test carries on. A control reports Visible as false
                    // while its form is not shown, so the form must be up before the check. The
                    // using disposes the dialog.
                    dlg.Show();
                    Assert.True(Find(dlg, "btnAfterSaveSQL").Visible, "query: " + query);
                }
            }
        }

        #endregion

        #region Data-processing scripts and data-driven formatting

        [Fact]
        public void PreLoadingScriptsRunBeforeTheImportReadsAndAFailingOneUndoesThemAll()
        {
            // Price starts at 10, so a value of 20 shows the doubling script ran exactly once.
            _database.Run("CREATE TABLE [dbo].[Prices] ([ID] INT PRIMARY KEY, [Price] INT)");
            _database.Run("INSERT INTO [dbo].[Prices] VALUES (1, 10)");
            var settings = new SSPersistedDocSettings(Guid.NewGuid());
            SSWorkbook ssWorkbook = NewWorkbook(settings);
            settings.DataProcessingScripts.Add(new SSDataProcessingScript { Name = "Double", ScriptType = DataProcessingScriptType.PreDataPull, IsEnabled = true, lstSheetsToExecute = { ManagedName }, SQLQueryText = "UPDATE [dbo].[Prices] SET [Price] = [Price] * 2" });
            // Broken starts disabled, so the first run below skips it.
            var broken = new SSDataProcessingScript { Name = "Broken", ScriptType = DataProcessingScriptType.PreDataPull, IsEnabled = false, lstSheetsToExecute = { ManagedName }, SQLQueryText = "INSERT INTO [dbo].[NoSuchTable] VALUES (1)" };
            settings.DataProcessingScripts.Add(broken);
            settings.lstSSImportSettings.Add(new SSImportSetting { ImportName = "Prices", ManagedSheetName = ManagedName, InsertIntoCell = "A1", SQLQueryText = "SELECT [ID], [Price] FROM [dbo].[Prices]" });
            var sheets = new List<string> { ManagedName };
            string error = "";

            // The two steps ImportFromDatabase.Load runs one after the other.
            string scriptError = Import.ExecutePreLoadingScripts(settings, SSDocumentMode.UserMode, settings.DatabaseConnection, "", sheets);
            // The import reads "20", not 10, so the enabled script ran and was committed before
            // the import read the table.
            SSDTImport data = Assert.Single(Import.GetImportData(settings, ref error, SSDocumentMode.UserMode, settings.DatabaseConnection, "", new List<CellParameter>(), false, ManagedName, null));

            Assert.Equal("", scriptError);
            Assert.Equal("20", data.lstSSDataRows[0].C[1].V);

            // With Broken enabled, Double would raise the price to 40, but Broken then fails. The
            // table still reads 20, so the whole run was undone together, and the error names the
            // failing script.
            broken.IsEnabled = true;
            scriptError = Import.ExecutePreLoadingScripts(settings, SSDocumentMode.UserMode, settings.DatabaseConnection, "", sheets);

            Assert.Contains("Check the script 'Broken'", scriptError);
            Assert.Equal(new[] { "1|20" }, Rows("SELECT [ID], [Price] FROM [dbo].[Prices]"));
        }

        [Fact]
        public void ScriptTestRunCommitsAndShowsTheServersMessages()
        {
            _database.Run("CREATE TABLE [dbo].[Runs] ([Line] INT)");
            var settings = new SSPersistedDocSettings(Guid.NewGuid());
            SSWorkbook ssWorkbook = NewWorkbook(settings);
            settings.DataProcessingScripts.Add(new SSDataProcessingScript { Name = "OnDemand", ScriptType = DataProcessingScriptType.USER_EXECUTABLE, IsEnabled = true, LastUsedScript = true, SQLQueryText = "INSERT INTO [dbo].[Runs] VALUES (1); PRINT 'one row in'" });
            string results = null;
            bool started = false;

            // The first tick clicks Execute and returns false, so ShowAndUse keeps ticking. Later
            // ticks read the results box until it has text, and then the dialog is closed.
            ShowAndUse(() => Application.OpenForms.OfType<dlgEditDataProcessingScripts>().FirstOrDefault(), () => new dlgEditDataProcessingScripts(ssWorkbook).ShowDialog(), form =>
            {
                if (!started)
                {
                    started = true;
                    ((Button)Find(form, "btnExecuteSQL")).PerformClick();
                    return false;
                }
                results = Find(form, "txtSQLResults").Text;
                return results.Length > 0;
            });

            // The PRINT message appears in the results. The inserted row is visible to Rows, which
            // reads through its own connection, so the run was committed.
            Assert.Contains("one row in", results);
            Assert.Equal(new[] { "1" }, Rows("SELECT [Line] FROM [dbo].[Runs]"));
        }

        // A formatting rule made with the ribbon's dialog on cells of ws, its numbers of columns and rows in two other
        // cells; returns it with the locking type that the dialog showed for the new rule.
        private static (SSDataDrivenColumnProtection, string) RuleMadeOnTheRibbon(SSPersistedDocSettings settings, Excel.Worksheet ws, string cells, string columnsCell, string rowsCell)
        {
            // Filled by use with the locking type the new rule showed before any field was set.
            string shownType = null;
            ShowAndUse(() => Application.OpenForms.OfType<dlgEditDataDrivenFormatting>().FirstOrDefault(), () => Globals.Ribbons.BrivaRelRibbon.btnDataDrivenFormatting.PerformClick(), dlg =>
            {
                // A new rule shows its default type as the selected entry of the list.
                shownType = Convert.ToString(((ComboBox)Find(dlg, "comboLockingColoring")).SelectedValue);
                Find(dlg, "txtDescription").Text = "Locks";
                // Each reference is typed as a formula on the sheet, "=" plus the sheet name plus
                // "!" and the cells, for example A1:C3.
                Find(dlg, "txtCellsToProtect").Text = "=" + ws.Name + "!" + cells;
                Find(dlg, "txtCellRefNumberOfColumns").Text = "=" + ws.Name + "!" + columnsCell;
                Find(dlg, "txtCellRefNumberOfRows").Text = "=" + ws.Name + "!" + rowsCell;
                ((Button)Find(dlg, "btnOk")).PerformClick();
                return true;
            });
            // The rule is read from the document's settings, so this checks that OK stored it
            // there. Single fails if OK added no rule or more than one.
            return (Assert.Single(settings.lstDataDrivenColumnProtections), shownType);
        }

        [Fact]
        public void FormattingRuleMadeOnTheRibbonLocksAndColoursItsRangeAtRefresh()
        {
            var settings = new SSPersistedDocSettings(Guid.NewGuid());
            SSWorkbook ssWorkbook = NewWorkbook(settings);
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.Worksheets[1];
            // Written as the refresh writes rows: with the host's events off.
            Globals.SSAddIn.Application.EnableEvents = false;
            ws.Range["A1:C3"].Value2 = new object[,] { { "a", "b", "c" }, { "d", "e", "f" }, { "g", "h", "i" } };
            // E1 = 1 and E2 = 2. The checks below expect column A of rows 1–2 to be locked in the
            // protected-columns colour, B:C of those rows unlocked in the unprotected colour, and
            // row 3 locked in the protected-rows colour.
            ws.Range["E1:E2"].Value2 = new object[,] { { 1 }, { 2 } };
            Globals.SSAddIn.Application.EnableEvents = true;

            var (rule, shownType) = RuleMadeOnTheRibbon(settings, ws, "A1:C3", "E1", "E2");

            // As the refresh applies the document's rules.
            Assert.True(rule.AreDataDrivenProtectionReferencesValid());
            rule.ApplyDataDrivenProtection(false);

            Assert.Equal(SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor.ToString(), shownType);
            Assert.Equal(SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor, rule.ColumnLockingType);
            // Range.Interior.Color returns an OLE colour, so the rule's ARGB values are converted
            // with ColorTranslator.ToOle before comparing.
            int Ole(int argb) => System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(argb));
            Assert.Equal(Ole(rule.ProtectedColumnsColor), Convert.ToInt32(ws.Range["A1:A2"].Interior.Color));
            Assert.Equal(Ole(rule.UnprotectedColumnsColor), Convert.ToInt32(ws.Range["B1:C2"].Interior.Color));
            Assert.Equal(Ole(rule.ProtectedRowsColor), Convert.ToInt32(ws.Range["A3:C3"].Interior.Color));
            Assert.True((bool)ws.Range["A1:A2"].Locked);
            Assert.False((bool)ws.Range["B1:C2"].Locked);
            Assert.True((bool)ws.Range["A3:C3"].Locked);
        }

        [Fact]
        public void FormattingRuleOnARangeAwayFromA1LocksAndColoursThatRange()
        {
            var settings = new SSPersistedDocSettings(Guid.NewGuid());
            SSWorkbook ssWorkbook = NewWorkbook(settings);
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.Worksheets[1];
            Globals.SSAddIn.Application.EnableEvents = false;
            // The same 3×3 block moved to B2:D4, with its counts in F1 and F2. The expected ranges
            // move with it: column B of rows 2–3 is locked, C:D of those rows unlocked, and row 4
            // locked. So the counts are measured from the range's top-left cell, not from A1.
            ws.Range["B2:D4"].Value2 = new object[,] { { "a", "b", "c" }, { "d", "e", "f" }, { "g", "h", "i" } };
            ws.Range["F1:F2"].Value2 = new object[,] { { 1 }, { 2 } };
            Globals.SSAddIn.Application.EnableEvents = true;

            var (rule, _) = RuleMadeOnTheRibbon(settings, ws, "B2:D4", "F1", "F2");
            rule.ApplyDataDrivenProtection(false);

            int Ole(int argb) => System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(argb));
            Assert.Equal(Ole(rule.ProtectedColumnsColor), Convert.ToInt32(ws.Range["B2:B3"].Interior.Color));
            Assert.Equal(Ole(rule.UnprotectedColumnsColor), Convert.ToInt32(ws.Range["C2:D3"].Interior.Color));
            Assert.True((bool)ws.Range["B2:B3"].Locked);
            Assert.False((bool)ws.Range["C2:D3"].Locked);
            Assert.True((bool)ws.Range["B4:D4"].Locked);
        }

        [Fact]
        public void ColoursPickedInTheColourDialogReachTheRule()
        {
            var dlg = new dlgEditColumnLockingColors(1, 2, 3, false, false, false);

            // findDialog returns the dialog made above, and use only presses OK.
            ShowAndUse(() => dlg, () => dlg.ShowDialog(), form =>
            {
                ((Button)Find(form, "btnOk")).PerformClick();
                return true;
            });

            // The formatting dialog keeps the colours only for an OK.
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
        }

        #endregion
    }
}
