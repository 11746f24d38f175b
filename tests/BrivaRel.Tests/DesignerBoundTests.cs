// A sheet bound to a table by the designer, with drop-down lists, edited by the user and saved back, on the
// host stand-in and the SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel.Tests
{
    [Collection("Globals.SSAddIn")]
    public class DesignerBoundTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public DesignerBoundTests(TestDatabase database)
        {
            _database = database;
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
            // A new workbook takes the user's last connection.
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { DefaultDBConnection = TestDatabase.Connection(_database.Name) };
        }

        private List<string> Rows(string sql)
        {
            var response = new ExecuteSQLQueryResponse();
            string error = "";
            ExecuteSQL.GetColumnsAndData(sql, 0, ref response, ref error, "", TestDatabase.Connection(_database.Name), "");
            return response.lstDataRows.Select(r => string.Join("|", r.C.Select(c => c.V))).ToList();
        }

        // What the designer pane does when a table is picked on an empty sheet of a new workbook: the sheet
        // bound to dbo.<table> at A3, with setup's column choices; the designer's load closes itself.
        private SSWorkbook BindSheet(string table, Action<SSDesignerSetting> setup = null)
        {
            using var answers = new ModalAnswers().On("dlgProgress", f => { });
            Excel.Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            wb.Activate();
            // The design-mode button on a workbook the add-in does not manage yet.
            var ssWorkbook = new SSWorkbook(wb);
            SSPersistedDocSettings docSettings = ssWorkbook.objPersistedDocSettings;

            string error = "";
            List<DatabaseColumnInfo> columns = Metadata.GetTableColumns(_database.Name, "dbo", table, ref error, docSettings.DatabaseConnection, "");
            var designerSetting = new SSDesignerSetting();
            docSettings.lstSSDesignerSettings.Add(designerSetting);
            designerSetting.EnablePreviewMode();
            designerSetting.MappedToDatabase = _database.Name;
            designerSetting.MappedToSchema = "dbo";
            designerSetting.MappedToTable = table;
            designerSetting.TableType = TableType.Table;
            // The Settings tab's boxes for inserting and deleting rows are ticked.
            designerSetting.AllowRowInsert = designerSetting.AllowRowDelete = true;
            string managedSheetName = docSettings.lstSSManagedSheetNames.GetOrAddStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
            foreach (var column in columns)
            {
                designerSetting.lstColumnSettings.Add(new SSDesignerColumn { DatabaseColumnInfo = column, CustomColumnName = column.DatabaseColumnName, ColumnOrder = columns.IndexOf(column) + 1, ShowColumn = true, IsKeyColumn = column.IsPrimaryKey || column.IsIdentity });
            }
            designerSetting.IdentityColumn = columns.Find(x => x.IsIdentity).DatabaseColumnName;
            designerSetting.ManagedSheetName = managedSheetName;
            designerSetting.UpperLeftCell = "A3";
            setup?.Invoke(designerSetting);
            Globals.SSAddIn.Application.ActiveSheet.Name = ExcelWorkbookUtilities.GenerateUniquieWorksheetName(table);
            Designer.GenerateImportAndExportFromDesignSetting(designerSetting, Globals.SSAddIn.Application.ActiveWorkbook, "", new SSExcelTableChanges(), true);
            ssWorkbook.SaveSSDocSetting();
            return ssWorkbook;
        }

        // A new sheet bound by the designer to a new table of three rows, design mode off again.
        private (SSWorkbook, Excel.Worksheet, SSExportSetting) BindNewTable(string table)
        {
            _database.Run("CREATE TABLE [dbo].[" + table + "] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NULL, [Price] DECIMAL(10,2) NULL)");
            _database.Run("INSERT INTO [dbo].[" + table + "] ([Name], [Qty], [Price]) VALUES ('a', 10, 1.20), ('b', 20, 2.50), ('c', 30, 3.00)");
            SSWorkbook ssWorkbook = BindSheet(table);
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;
            Assert.Equal("b", Convert.ToString(ws.Range["B5"].Value2));
            Assert.NotNull(ws.Range["B5"].ListObject);
            // The design-mode button again.
            ssWorkbook.DisableDesignerMode();
            return (ssWorkbook, ws, Assert.Single(ssWorkbook.objPersistedDocSettings.lstSSExportSettings));
        }

        // What the ribbon's Save runs once the licence check has passed; its progress dialog closes itself.
        private static void Save(SSWorkbook ssWorkbook)
        {
            using var answers = new ModalAnswers().On("dlgProgress", f => { });
            new dlgProgress(dlgProgress.enumProcessTasks.SubmitToDatabase, ssWorkbook, false, false).ShowDialog();
        }

        [Fact]
        public void EditInADesignerBoundSheet_IsTrackedAndSavedToItsTable()
        {
            var (ssWorkbook, ws, export) = BindNewTable("Goods");

            // The user changes b's quantity and price (a decimal).
            ws.Range["C5"].Value2 = 25;
            ws.Range["D5"].Value2 = 2.75;

            DCR modified = Assert.Single(export.lstChangedRows);
            Assert.True(modified.M);
            Assert.Equal("2", modified.K.PrimaryKeyValue[0].V);

            Save(ssWorkbook);

            Assert.Equal(new[] { "1|a|10|1.20", "2|b|25|2.75", "3|c|30|3.00" }, Rows("SELECT [ID], [Name], [Qty], [Price] FROM [dbo].[Goods] ORDER BY [ID]"));
        }

        [Fact]
        public void SaveToDatabase_KeepsTheWorkbooksSavedFlag()
        {
            var (ssWorkbook, ws, _) = BindNewTable("Jars");
            ws.Range["C5"].Value2 = 25;
            // The user has saved the file before saving to the database.
            ssWorkbook.objWB.Saved = true;

            Save(ssWorkbook);

            Assert.Equal(new[] { "2|25" }, Rows("SELECT [ID], [Qty] FROM [dbo].[Jars] WHERE [Name] = 'b'"));
            Assert.True(ssWorkbook.objWB.Saved);
        }

        [Fact]
        public void RowTypedBelowADesignerBoundTable_IsInsertedAndItsIdentityComesBack()
        {
            var (ssWorkbook, ws, _) = BindNewTable("NewGoods");

            // The user types a row just below the table, as the host window hands it on.
            Globals.SSAddIn.Application.TypeIntoCell(ws.Range["B7"], "d");
            Globals.SSAddIn.Application.TypeIntoCell(ws.Range["C7"], "40");
            Globals.SSAddIn.Application.TypeIntoCell(ws.Range["D7"], "4.25");
            Save(ssWorkbook);

            Assert.Equal(new[] { "1|a|10|1.20", "2|b|20|2.50", "3|c|30|3.00", "4|d|40|4.25" }, Rows("SELECT [ID], [Name], [Qty], [Price] FROM [dbo].[NewGoods] ORDER BY [ID]"));
            Assert.Equal("4", Convert.ToString(ws.Range["A7"].Value2));
        }

        [Fact]
        public void RowTypedBelowADesignerBoundTable_WithItsNullableDateBlank_IsInsertedWithNull()
        {
            _database.Run("CREATE TABLE [dbo].[Sown] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [SownOn] DATE NULL)");
            _database.Run("INSERT INTO [dbo].[Sown] ([Name], [SownOn]) VALUES ('a', '2024-02-14')");
            SSWorkbook ssWorkbook = BindSheet("Sown");
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;
            ssWorkbook.DisableDesignerMode();

            // The user types a name just below the table and leaves its date blank.
            Globals.SSAddIn.Application.TypeIntoCell(ws.Range["B5"], "b");
            Save(ssWorkbook);

            Assert.Equal(new[] { "2|b" }, Rows("SELECT [ID], [Name] FROM [dbo].[Sown] WHERE [SownOn] IS NULL"));
        }

        [Fact]
        public void DateEditedToANumberPastTheLastDate_IsNotSavedAsYearOne()
        {
            _database.Run("CREATE TABLE [dbo].[Harvest] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [PickedOn] DATE NULL)");
            _database.Run("INSERT INTO [dbo].[Harvest] ([Name], [PickedOn]) VALUES ('a', '2024-02-14')");
            SSWorkbook ssWorkbook = BindSheet("Harvest");
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;
            ssWorkbook.DisableDesignerMode();

            // The user types a number past the last date there is into a's date.
            ws.Range["C4"].Value2 = 3000000;
            Save(ssWorkbook);

            Assert.Empty(Rows("SELECT [ID] FROM [dbo].[Harvest] WHERE [PickedOn] < '1900-01-01'"));
        }

        [Fact]
        public void RowDeletedFromADesignerBoundTable_IsDeletedBySave()
        {
            var (ssWorkbook, ws, _) = BindNewTable("OldGoods");

            // The user deletes b's row (Edit, Delete Sheet Rows in the host window).
            Globals.SSAddIn.Application.DeleteSheetRows(ws.Range["B5"]);
            Save(ssWorkbook);

            Assert.Equal(new[] { "1|a|10|1.20", "3|c|30|3.00" }, Rows("SELECT [ID], [Name], [Qty], [Price] FROM [dbo].[OldGoods] ORDER BY [ID]"));
        }

        // A DATE column of the bound table shows its values as dates.
        [Fact]
        public void DateColumnOfADesignerBoundSheet_ShowsDates()
        {
            _database.Run("CREATE TABLE [dbo].[Dated] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Added] DATE NULL)");
            _database.Run("INSERT INTO [dbo].[Dated] ([Name], [Added]) VALUES ('a', '2023-12-30'), ('b', '2024-02-14')");
            Excel.Worksheet ws = (Excel.Worksheet)BindSheet("Dated").objWB.ActiveSheet;

            Assert.Equal(new DateTime(2024, 2, 14).ToShortDateString(), ws.Range["C5"].Text);
        }

        // A fixed-list drop-down leaves the table's SELECT to the column itself: the column loads its
        // values and its cells offer the list.
        [Fact]
        public void FixedListDropDown_ColumnLoadsAndOffersTheList()
        {
            _database.Run("CREATE TABLE [dbo].[Graded] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Grade] INT NULL)");
            _database.Run("INSERT INTO [dbo].[Graded] ([Name], [Grade]) VALUES ('a', 1), ('b', 2), ('c', 3)");
            SSWorkbook ssWorkbook = BindSheet("Graded", d => d.lstColumnLookups.Add(new SSDesignerColumnLookup { DatabaseColumnName = "Grade", LookupType = LookupTypes.FixedList, FixedListText = "1\n2\n3" }));
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;

            Assert.Equal("2", Convert.ToString(ws.Range["C5"].Value2));
            Assert.Equal("1,2,3", ws.Range["C5"].Validation.Formula1);
        }

        // A drop-down whose list broke the table's load (its table is gone) can be deleted; the column
        // then loads plain.
        [Fact]
        public void DropDownThatBrokeTheLoad_IsDeleted_ColumnLoadsPlain()
        {
            _database.Run("CREATE TABLE [dbo].[Placed] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [ShelfID] INT NULL)");
            _database.Run("INSERT INTO [dbo].[Placed] ([Name], [ShelfID]) VALUES ('a', 1), ('b', 2)");
            // The load's failure message is closed.
            using var answers = new ModalAnswers().On("dlgProgress", f => { }).On("dlgProgress", f => { });
            SSWorkbook ssWorkbook = BindSheet("Placed", d => d.lstColumnLookups.Add(new SSDesignerColumnLookup { DatabaseColumnName = "ShelfID", LookupInDatabase = _database.Name, LookupTable = new TableInfo { Schema = "dbo", Name = "Shelf" }, LookupTableKeyField = "ShelfID", LookupTableTextField1 = "Name" }));
            SSDesignerSetting designerSetting = ssWorkbook.objPersistedDocSettings.lstSSDesignerSettings[0];
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;

            // What the Columns tab's Delete sends: the lookup gone, reported at the column's sheet position.
            designerSetting.lstColumnLookups.Clear();
            Designer.GenerateImportAndExportFromDesignSetting(designerSetting, ssWorkbook.objWB, "", new SSExcelTableChanges { ColumnChange = SSExcelTableChanges.ColumnChangeType.LookupRemoved, CurrentExcelColumnIndex = 3 });

            Assert.Equal("2", Convert.ToString(ws.Range["C5"].Value2));
            Assert.Null(ws.Range["C5"].Validation.Formula1);
        }

        // A value typed into a column made read-only is undone, and nothing is recorded.
        [Fact]
        public void EditInAReadOnlyColumn_IsUndone()
        {
            _database.Run("CREATE TABLE [dbo].[Stock] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NULL)");
            _database.Run("INSERT INTO [dbo].[Stock] ([Name], [Qty]) VALUES ('a', 10), ('b', 20)");
            SSWorkbook ssWorkbook = BindSheet("Stock", d => d.lstColumnSettings[1].IsReadOnly = true);
            ssWorkbook.DisableDesignerMode();
            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;

            // A value the user puts in B5: the host keeps the cell for Undo, then the value comes in (here from a
            // cell beside the table, as writes from code clear Undo).
            ws.Range["H1"].Value2 = "Kiwi";
            Globals.SSAddIn.Application.RecordUserEdit(ws.Range["B5"]);
            ws.Range["H1"].Copy(ws.Range["B5"]);

            Assert.Equal("b", Convert.ToString(ws.Range["B5"].Value2));
            Assert.Empty(ssWorkbook.objPersistedDocSettings.lstSSExportSettings[0].lstChangedRows);
        }

        // A sheet with a fixed-list drop-down saves an edit (the list's items are its values).
        [Fact]
        public void EditInASheetWithAFixedList_IsSaved()
        {
            _database.Run("CREATE TABLE [dbo].[Sized] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Qty] INT NULL, [Size] NVARCHAR(5) NULL)");
            _database.Run("INSERT INTO [dbo].[Sized] ([Qty], [Size]) VALUES (10, 'S'), (20, 'M')");
            SSWorkbook ssWorkbook = BindSheet("Sized", d => d.lstColumnLookups.Add(new SSDesignerColumnLookup { DatabaseColumnName = "Size", LookupType = LookupTypes.FixedList, FixedListText = "S\nM\nL" }));
            ssWorkbook.DisableDesignerMode();

            ((Excel.Worksheet)ssWorkbook.objWB.ActiveSheet).Range["B5"].Value2 = 25;
            Save(ssWorkbook);

            Assert.Equal(new[] { "1|10|S", "2|25|M" }, Rows("SELECT [ID], [Qty], [Size] FROM [dbo].[Sized] ORDER BY [ID]"));
        }

        // Delete in the Columns tab's drop-down dialog takes the list off its column, which stays in the table.
        [Fact]
        public void FixedListDeletedInTheColumnsTab_ColumnStaysInTheTable()
        {
            _database.Run("CREATE TABLE [dbo].[Listed] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Size] NVARCHAR(5) NULL)");
            _database.Run("INSERT INTO [dbo].[Listed] ([Name], [Size]) VALUES ('a', 'S'), ('b', 'M')");
            SSWorkbook ssWorkbook = BindSheet("Listed", d => d.lstColumnLookups.Add(new SSDesignerColumnLookup { DatabaseColumnName = "Size", LookupType = LookupTypes.FixedList, FixedListText = "S\nM\nL" }));
            SSDesignerSetting designerSetting = ssWorkbook.objPersistedDocSettings.lstSSDesignerSettings[0];
            Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = true;
            // The designer pane takes the tab's change: the lookup gone, the sheet rebuilt.
            var tab = new ColumnsTabContent();
            tab.OnColumnSettingsChanged += (s, e) => { designerSetting.lstColumnLookups.Clear(); Designer.GenerateImportAndExportFromDesignSetting(designerSetting, ssWorkbook.objWB, "", e.ExcelTableColumnChange); };
            tab.UpdateColumnsTab(designerSetting, TestDatabase.Connection(_database.Name), "", 0);
            var grid = Ui.Find<System.Windows.Forms.DataGridView>(tab, "gvColumns");

            using (new ModalAnswers().On("dlgProgress", f => { }).On("dlgColumnsTabDropDownList", dlg => dlg.BeginInvoke(new Action(() => dlg.GetType().GetMethod("lnkbtnDelete_LinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dlg, new object[] { null, null })))))
            {
                tab.GetType().GetMethod("gvColumns_CellClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tab, new object[] { grid, new System.Windows.Forms.DataGridViewCellEventArgs(grid.Columns["DropDownList"].Index, 2) });
            }

            Excel.Worksheet ws = (Excel.Worksheet)ssWorkbook.objWB.ActiveSheet;
            Assert.Equal(3, ws.Range["A3"].ListObject.ListColumns.Count);
            Assert.Null(ws.Range["C5"].Validation.Formula1);
        }

        // OK of the drop-down dialog's lookup check on a key column whose values repeat in its table: the user,
        // asked whether to proceed, answers Yes and the dialog closes with OK.
        [Fact]
        public void DuplicateLookupKeysAnsweredYes_DropDownDialogClosesWithOk()
        {
            _database.Run("CREATE TABLE [dbo].[Kinds] ([Code] NVARCHAR(5) NULL, [Name] NVARCHAR(20) NULL)");
            _database.Run("INSERT INTO [dbo].[Kinds] ([Code], [Name]) VALUES ('A', 'Apple'), ('A', 'Apricot')");
            using var answers = new ModalAnswers();
            using var dialog = new dlgColumnsTabDropDownList(new SSDesignerColumnLookup { DatabaseColumnName = "Code" }, _database.Name, "dbo", "Kinds", "Code", true, TestDatabase.Connection(_database.Name), "");
            dialog.Show();

            dialog.GetType().GetMethod("btnOk_ClickAsync", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialog, new object[] { _database.Name, "dbo", "Kinds", "Code", new List<string> { "Name" }, "", "", TestDatabase.Connection(_database.Name), "", " " });

            Ui.PumpUntil(() => dialog.DialogResult == System.Windows.Forms.DialogResult.OK);
            Assert.Contains(answers.Messages, m => m.Contains("not unique"));
        }

        // A change of the columns' types reformats the table's columns and adds none to it.
        [Fact]
        public void ColumnTypeChange_AddsNoColumnToTheTable()
        {
            _database.Run("CREATE TABLE [dbo].[Typed] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Qty] INT NULL)");
            _database.Run("INSERT INTO [dbo].[Typed] ([Name], [Qty]) VALUES ('a', 10), ('b', 20)");
            SSWorkbook ssWorkbook = BindSheet("Typed");
            using var answers = new ModalAnswers().On("dlgProgress", f => { });

            Designer.GenerateImportAndExportFromDesignSetting(ssWorkbook.objPersistedDocSettings.lstSSDesignerSettings[0], ssWorkbook.objWB, "", new SSExcelTableChanges { ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnTypeChanged });

            Assert.Equal(3, ((Excel.Worksheet)ssWorkbook.objWB.ActiveSheet).Range["A3"].ListObject.ListColumns.Count);
        }

        // A column new in the table's middle, with another removed in the same change, goes in at its place: the
        // column to its right keeps its formats.
        [Fact]
        public void ColumnAddedInTheMiddleWithAnotherRemoved_ColumnToItsRightKeepsItsFormats()
        {
            _database.Run("CREATE TABLE [dbo].[Beds] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Planted] DATE NULL, [Qty] INT NULL)");
            _database.Run("INSERT INTO [dbo].[Beds] ([Planted], [Qty]) VALUES ('2024-02-14', 10)");
            SSWorkbook ssWorkbook = BindSheet("Beds");
            SSDesignerSetting designerSetting = ssWorkbook.objPersistedDocSettings.lstSSDesignerSettings[0];
            // Qty leaves the sheet and the table's new Name comes in after ID.
            _database.Run("ALTER TABLE [dbo].[Beds] ADD [Name] NVARCHAR(50) NULL");
            string error = "";
            DatabaseColumnInfo name = Metadata.GetTableColumns(_database.Name, "dbo", "Beds", ref error, TestDatabase.Connection(_database.Name), "").Find(x => x.DatabaseColumnName == "Name");
            designerSetting.lstColumnSettings.RemoveAll(x => x.DatabaseColumnInfo.DatabaseColumnName == "Qty");
            designerSetting.lstColumnSettings[1].ColumnOrder = 3;
            designerSetting.lstColumnSettings.Add(new SSDesignerColumn { DatabaseColumnInfo = name, CustomColumnName = "Name", ColumnOrder = 2, ShowColumn = true });
            using var answers = new ModalAnswers().On("dlgProgress", f => { });

            Designer.GenerateImportAndExportFromDesignSetting(designerSetting, ssWorkbook.objWB, "", new SSExcelTableChanges { ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnsAddedAndRemoved, DeletedColumnsIndexes = { 3 }, AddedColumnsIndexes = { 2 } });

            Assert.Equal(new DateTime(2024, 2, 14).ToShortDateString(), ((Excel.Worksheet)ssWorkbook.objWB.ActiveSheet).Range["C4"].Text);
        }

        // With conflict detection on, the export names the modified-date column by its name on the sheet.
        [Fact]
        public void ConflictDetection_NamesTheModifiedDateColumnByItsSheetName()
        {
            _database.Run("CREATE TABLE [dbo].[Stamped] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50) NULL, [Changed] DATETIME NULL)");
            SSWorkbook ssWorkbook = BindSheet("Stamped", s =>
            {
                s.IsConflictDetectionEnabled = true;
                s.ModifiedDateColumnName = "Changed";
                s.lstColumnSettings[2].CustomColumnName = "Last change";
            });

            SSExportSetting export = Assert.Single(ssWorkbook.objPersistedDocSettings.lstSSExportSettings);
            Assert.True(export.IsConflictDetectionEnabled);
            Assert.Equal("Last change", export.ConflictDetectionSpreadsheetColumn?.ColumnName);
        }
    }
}
