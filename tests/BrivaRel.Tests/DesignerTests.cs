// The designer pane's Database tab after the ribbon's Database Connection, its Columns, Filters, Sort and Pivot
// tabs, the drop-down list dialog and the filter row count
// on the started add-in and the SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Xunit;

namespace BrivaRel.Tests
{
    [Collection("Globals.SSAddIn")]
    public class DesignerTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public DesignerTests(TestDatabase database)
        {
            _database = database;
        }

        private static SSDesignerColumn Column(string name, int order, DatabaseColumnTypes type, bool key = false)
        {
            return new SSDesignerColumn
            {
                DatabaseColumnInfo = new DatabaseColumnInfo { DatabaseColumnName = name, ColumnType = type, IsIdentity = key, IsPrimaryKey = key, IsNullable = !key },
                CustomColumnName = name,
                ColumnOrder = order,
                ShowColumn = true,
                IsKeyColumn = key
            };
        }

        // The Columns tab on dbo.Product (ProductID the key, Name, Qty) placed at B3; what it sends goes to sent.
        private ColumnsTabContent ProductColumnsTab(List<ColumnsTabContent.OnColumnSettingsChangedEventArgs> sent)
        {
            var setting = new SSDesignerSetting { UpperLeftCell = "B3", MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = "Product" };
            setting.lstColumnSettings.Add(Column("ProductID", 1, DatabaseColumnTypes.Int, true));
            setting.lstColumnSettings.Add(Column("Name", 2, DatabaseColumnTypes.Nvarchar));
            setting.lstColumnSettings.Add(Column("Qty", 3, DatabaseColumnTypes.Int));
            var tab = new ColumnsTabContent();
            tab.OnColumnSettingsChanged += (s, e) => sent.Add(e);
            tab.UpdateColumnsTab(setting, TestDatabase.Connection(_database.Name), "", 0);
            return tab;
        }

        // The design-mode button, the host window creating (and loading) the pane it shows and docks.
        private static void EnableDesignerMode(SSWorkbook ssWorkbook)
        {
            EventHandler showPanes = (s, e) => { foreach (var pane in Globals.SSAddIn.CustomTaskPanes.Where(p => p.Visible)) pane.Control.CreateControl(); };
            Globals.SSAddIn.CustomTaskPanes.Changed += showPanes;
            ssWorkbook.EnableDesignerMode();
            Globals.SSAddIn.CustomTaskPanes.Changed -= showPanes;
        }

        // A connection made with the ribbon's Database Connection reaches the open designer pane, which
        // lists the new server's databases.
        [Fact]
        public void RibbonConnection_OpenDesignerPaneListsItsDatabases()
        {
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { IntroSelectTableShown = true };
            Globals.SSAddIn.Application.Workbooks.Add().Activate();
            var ssWorkbook = new SSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
            ssWorkbook.objPersistedDocSettings.DatabaseConnection = new SSDBConnection { SQLServerName = "127.0.0.1,1", iConnectionTimeout = 1 };
            // Design Mode; the pane's warning (no server there) is closed.
            using (new ModalAnswers())
            {
                EnableDesignerMode(ssWorkbook);
            }
            SSDBConnection server = TestDatabase.Connection("");

            using (new ModalAnswers().On("dlgDatabaseConnection", dlg =>
            {
                Ui.Find<ComboBox>(dlg, "cbSQLServer").Text = server.SQLServerName;
                Ui.Find<RadioButton>(dlg, "rbSQLServerAuthentication").Checked = true;
                Ui.Find<TextBox>(dlg, "txtUserName").Text = server.SQLUserName;
                Ui.Find<TextBox>(dlg, "txtPassword").Text = server.SQLPassword;
                Ui.Find<Button>(dlg, "btnOk").PerformClick();
            }))
            {
                Globals.Ribbons.BrivaRelRibbon.btnDatabaseConnection.PerformClick();
            }

            var databases = Ui.Find<ComboBox>(ssWorkbook.GetDesignerConfigurationControl(), "comboDatabase");
            Assert.Contains(_database.Name, databases.Items.Cast<string>());
        }

        // The design-mode button on a new workbook of the user's last connection, then the table picked in the Database tab.
        private ConfigurationPanel DesignerOn(string table)
        {
            // A user who has seen the select-table intro.
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings { DefaultDBConnection = TestDatabase.Connection(_database.Name), IntroSelectTableShown = true };
            Globals.SSAddIn.Application.Workbooks.Add().Activate();
            var ssWorkbook = new SSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
            EnableDesignerMode(ssWorkbook);
            ConfigurationPanel panel = ssWorkbook.GetDesignerConfigurationControl();
            typeof(ConfigurationPanel).GetMethod("OnTableSelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null,
                new DatabaseTabContent.OnTableSelectionChangedHandlerEventArgs { DatabaseName = _database.Name, SchemaName = "dbo", TableName = table, TableType = TableType.Table } });
            return panel;
        }

        // The sheet's first rows in column B (the table's 2nd column; its header is in row 3).
        private static string[] SheetItems(int count)
        {
            var ws = (Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet;
            return Enumerable.Range(4, count).Select(r => System.Convert.ToString((object)ws.Range["B" + r].Value2)).ToArray();
        }

        // The Columns tab sends a hidden column as removed at its sheet column and a ticked
        // read-only box as a read-only column; an edit that ends on the stored value sends nothing.
        [Fact]
        public void ColumnsTab_HideAndReadOnlySendTheirSheetColumn_UnchangedEditSendsNothing()
        {
            var sent = new List<ColumnsTabContent.OnColumnSettingsChangedEventArgs>();
            ColumnsTabContent tab = ProductColumnsTab(sent);
            var grid = (DataGridView)tab.Controls.Find("gvColumns", true).Single();

            // Under Mono ending an edit raises CellValueChanged with the value the cell already held.
            grid.Rows[1].Cells["ColumnName"].Value = "Name";
            grid.Rows[2].Cells["ShowColumn"].Value = true;
            Assert.Empty(sent);

            grid.Rows[2].Cells["ShowColumn"].Value = false;
            var hidden = Assert.Single(sent);
            Assert.Equal(SSExcelTableChanges.ColumnChangeType.ColumnRemoved, hidden.ExcelTableColumnChange.ColumnChange);
            // Qty is the table's 3rd column; the table starts in sheet column B.
            Assert.Equal(4, hidden.ExcelTableColumnChange.CurrentExcelColumnIndex);
            Assert.False(hidden.lstColumnSettings.Single(c => c.DatabaseColumnInfo.DatabaseColumnName == "Qty").ShowColumn);

            grid.Rows[1].Cells["ReadOnly"].Value = true;
            Assert.Equal(2, sent.Count);
            Assert.Equal(SSExcelTableChanges.ColumnChangeType.ColumnSetReadOnly, sent[1].ExcelTableColumnChange.ColumnChange);
            Assert.Equal(3, sent[1].ExcelTableColumnChange.CurrentExcelColumnIndex);
            Assert.True(sent[1].lstColumnSettings.Single(c => c.DatabaseColumnInfo.DatabaseColumnName == "Name").IsReadOnly);
        }

        // The column details' Select Keys link opens the key dialog, and the keys picked there are sent.
        [Fact]
        public void ColumnDetails_SelectKeysSendsTheKeysPickedInTheKeyDialog()
        {
            _database.Run("CREATE TABLE [dbo].[Product] ([ProductID] INT PRIMARY KEY, [Name] NVARCHAR(10), [Qty] INT)");
            _database.Run("INSERT INTO [dbo].[Product] VALUES (1, 'A1', 5), (2, 'A2', 5)");
            Globals.SSAddIn.Application.Workbooks.Add().Activate();
            new SSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
            var sent = new List<ColumnsTabContent.OnColumnSettingsChangedEventArgs>();
            ColumnsTabContent tab = ProductColumnsTab(sent);
            var grid = (DataGridView)tab.Controls.Find("gvColumns", true).Single();

            using (var answers = new ModalAnswers()
                .On("dlgTableColumnDetails", dlg => dlg.GetType().GetMethod("lnkSelectKeys_LinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { null, null }))
                .On("dlgSelectKeyColumn", dlg =>
                {
                    var keys = Ui.Find<DataGridView>(dlg, "gvKeyColumns");
                    keys.Rows[0].Cells["IsKey"].Value = false;
                    keys.Rows[1].Cells["IsKey"].Value = true;
                    Ui.Find<Button>(dlg, "btnOk").PerformClick();
                }))
            {
                tab.GetType().GetMethod("gvColumns_CellClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tab, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["Settings"].Index, 1) });
                Assert.Empty(answers.Messages);
            }

            Assert.Equal(new[] { "Name" }, Assert.Single(sent).lstNewKeyColumns);
        }

        // A fixed list with distinct items is accepted and handed back as the column's lookup.
        [Fact]
        public void DropDownListDialog_DistinctFixedListIsAccepted()
        {
            var existing = new SSDesignerColumnLookup { DatabaseColumnName = "CategoryID", LookupType = LookupTypes.FixedList, FixedListText = "Fruit¦Vegetable¦Dairy" };
            PlanNames plan = Globals.SSAddIn.CurrentLicensePlan.CurrentPlanName;
            Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(PlanNames.Lite);
            try
            {
                using (var dialog = new dlgColumnsTabDropDownList(existing, _database.Name, "dbo", "Product", "CategoryID", true, TestDatabase.Connection(_database.Name), ""))
                {
                    dialog.Show();
                    ((Button)dialog.Controls.Find("btnOk", true).Single()).PerformClick();

                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    Assert.Equal(LookupTypes.FixedList, dialog.objUpdatedLookupColumn.LookupType);
                    Assert.Equal("CategoryID", dialog.objUpdatedLookupColumn.DatabaseColumnName);
                    Assert.Equal(new[] { "Fruit", "Vegetable", "Dairy" }, dialog.objUpdatedLookupColumn.GetListWithFixedItems().Select(x => x.Value));
                }
            }
            finally
            {
                Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(plan);
            }
        }

        // A column filter picked in the Filters tab's grid (Mono's grid commits the type's shown name), its
        // condition picked by its shown text and a number typed for it reload the sheet with the rows that match.
        [Fact]
        public void FiltersTab_ColumnFilterPickedInItsGridReloadsTheMatchingRows()
        {
            _database.Run("CREATE TABLE [dbo].[Bins] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Item] NVARCHAR(20), [Qty] INT, [IsDeleted] BIT NULL)");
            _database.Run("INSERT INTO [dbo].[Bins] ([Item], [Qty], [IsDeleted]) VALUES ('a', 5, 0), ('b', 25, NULL), ('c', 40, 0)");
            using var answers = new ModalAnswers().On("dlgProgress", f => { }).On("dlgProgress", f => { });
            var tab = Ui.Find<FiltersTabContent>(DesignerOn("Bins"), "ucFiltersTab");
            var grid = Ui.Find<DataGridView>(tab, "gvFilter");

            // The user clicks the new-filter row and picks the type.
            grid.Rows[0].Selected = true;
            grid.Rows[0].Cells["Type"].Value = "Column Filter";
            Ui.Find<ComboBox>(tab, "comboColumnFilterColumn").SelectedItem = "Qty";
            var condition = Ui.Find<ComboBox>(tab, "comboColumnFilterCondition");
            condition.SelectedIndex = condition.FindStringExact("is Greater than");
            var value = Ui.Find<TextBox>(tab, "txtColumnFilterSingleValue");
            value.Text = "10";
            typeof(FiltersTabContent).GetMethod("txtRowFilterSingleValue_KeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tab, new object[] { value, new KeyPressEventArgs('\r') });

            Assert.Equal("ColumnFilter", grid.Rows[0].Cells["Type"].Value);
            Assert.Equal(new[] { "b", "c" }, SheetItems(2));
        }

        // The Sort tab can be used once a table is picked, and a sort on one column (its order picked as Mono's
        // grid commits it, by its shown text) orders the sheet's rows.
        [Fact]
        public void SortTab_IsUsableAfterATableIsPickedAndItsSortOrdersTheRows()
        {
            _database.Run("CREATE TABLE [dbo].[Shelf] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Item] NVARCHAR(20), [Qty] INT)");
            _database.Run("INSERT INTO [dbo].[Shelf] ([Item], [Qty]) VALUES ('a', 30), ('b', 10), ('c', 20)");
            using var answers = new ModalAnswers().On("dlgProgress", f => { }).On("dlgProgress", f => { }).On("dlgProgress", f => { });
            var grid = Ui.Find<DataGridView>(Ui.Find<SortTabContent>(DesignerOn("Shelf"), "ucSortTab"), "gvSort");

            Assert.True(grid.Enabled);
            grid.Rows[0].Cells["SortOrder"].Value = "ASC";
            grid.Rows[0].Cells["SortColumn"].Value = "Qty";

            Assert.Equal(new[] { "b", "c", "a" }, SheetItems(3));
        }

        // Two sorts listed out of their order make one ORDER BY in their order, a comma between them.
        [Fact]
        public void SortsListedOutOfTheirOrder_OrderByTakesThemInTheirOrder()
        {
            var sorts = new List<SSDesignerSort>
            {
                new SSDesignerSort { SortColumn = "Qty", SortOrder = SSSortOrder.ZtoA.ToString(), SortColumnsOrdering = 2 },
                new SSDesignerSort { SortColumn = "Item", SortOrder = SSSortOrder.AtoZ.ToString(), SortColumnsOrdering = 1 }
            };

            string orderBy = Designer.GenerateORDERBYFromSorting(sorts, new List<SSDesignerColumnLookup>(), "Shelf");

            Assert.Equal("ORDER BY [Shelf].[Item] ASC , [Shelf].[Qty] DESC", string.Join(" ", orderBy.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        // The row count the designer checks its filters with (ValidateCustomWHEREFilter: the WHERE
        // on the table's own name) follows the filters.
        [Fact]
        public void RowCount_FollowsTheDesignerFilters()
        {
            // The designer's WHERE also keeps only rows not marked deleted ([IsDeleted] = 0 or NULL).
            _database.Run("CREATE TABLE [dbo].[Stock] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Item] NVARCHAR(20), [Qty] INT, [IsDeleted] BIT NULL)");
            _database.Run("INSERT INTO [dbo].[Stock] ([Item], [Qty], [IsDeleted]) VALUES ('a', 5, 0), ('b', 25, NULL), ('c', 40, 0), ('d', 50, 1)");
            var columns = new List<SSDesignerColumn> { Column("ID", 1, DatabaseColumnTypes.Int, true), Column("Item", 2, DatabaseColumnTypes.Nvarchar), Column("Qty", 3, DatabaseColumnTypes.Int) };
            var filters = new List<SSDesignerFilter>
            {
                new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Qty", Value1 = "10",
                    ColumnFilterOperator = new SSDesignerColumnFilterOperator { ColumnFilterType = DesignerColumnFilterOperatorType.NumberFilter, OperatorKey = "GREATERTHAN", Operator = ">" } }
            };
            string error;

            int all = Metadata.GetNumberOfDataRows(_database.Name, "dbo", "Stock", "", out error, TestDatabase.Connection(_database.Name), "");
            int filtered = Metadata.GetNumberOfDataRows(_database.Name, "dbo", "Stock", Designer.GenerateWHEREFromDesignerFilters(columns, filters, "AND", "[Stock]", false), out error, TestDatabase.Connection(_database.Name), "");

            Assert.Equal("", error);
            Assert.Equal(4, all);
            Assert.Equal(2, filtered);
        }

        // The Filters tab as the designer opens it on a saved setting of dbo.Plants: Qty > 10 and Planted > 2000-01-01.
        private static FiltersTabContent SavedFiltersTab(string filterOperator)
        {
            var setting = new SSDesignerSetting { MappedToTable = "Plants", FilterOperator = filterOperator };
            setting.lstColumnSettings.Add(Column("ID", 1, DatabaseColumnTypes.Int, true));
            setting.lstColumnSettings.Add(Column("Qty", 2, DatabaseColumnTypes.Int));
            setting.lstColumnSettings.Add(Column("Planted", 3, DatabaseColumnTypes.Date));
            List<SSDesignerColumnFilterOperator> operators = new SSDesignerColumnFilterOperator().GetColumnFilterOperators();
            setting.lstFilterSettings.Add(new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Qty", Value1 = "10",
                ColumnFilterOperator = operators.Find(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.NumberFilter && x.OperatorKey == ">") });
            setting.lstFilterSettings.Add(new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Planted", Value1 = "2000-01-01",
                ColumnFilterOperator = operators.Find(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.DateFilter && x.OperatorKey == ">") });
            var tab = new FiltersTabContent();
            tab.CreateControl();
            tab.UpdateFiltersTab(setting);
            return tab;
        }

        // Reopening the designer on a sheet with a saved filter opens the Filters tab without a warning.
        [Fact]
        public void FiltersTab_OpensQuietlyOnASavedFilter()
        {
            using var answers = new ModalAnswers();
            SavedFiltersTab("And");
            Ui.Pump(300);

            Assert.Empty(answers.Messages);
        }

        // A saved column filter shows its column, condition and value (a number and a date condition).
        [Fact]
        public void FiltersTab_ShowsASavedColumnFilterBack()
        {
            using var answers = new ModalAnswers();
            FiltersTabContent tab = SavedFiltersTab("And");
            var grid = Ui.Find<DataGridView>(tab, "gvFilter");
            var condition = Ui.Find<ComboBox>(tab, "comboColumnFilterCondition");
            var value = Ui.Find<TextBox>(tab, "txtColumnFilterSingleValue");

            Assert.Equal(new object[] { "Qty", "is Greater than", "10" }, new object[] { Ui.Find<ComboBox>(tab, "comboColumnFilterColumn").SelectedItem, condition.Text, value.Text });
            grid.Rows[1].Selected = true;
            Assert.Equal(new object[] { "Planted", "is Greater than", "2000-01-01" }, new object[] { Ui.Find<ComboBox>(tab, "comboColumnFilterColumn").SelectedItem, condition.Text, value.Text });
        }

        // Combine Filters shows the stored choice; a new designer setting joins its filters with AND.
        [Fact]
        public void FiltersTab_CombineFiltersShowsTheStoredAnd()
        {
            using var answers = new ModalAnswers();
            Assert.True(Ui.Find<RadioButton>(SavedFiltersTab(new SSDesignerSetting().FilterOperator), "rdbtnAND").Checked);
        }

        // The trash icon of a row other than the selected one deletes the clicked row's filter.
        [Fact]
        public void FiltersTab_DeletesTheClickedFilterNotTheSelectedOne()
        {
            using var answers = new ModalAnswers();
            FiltersTabContent tab = SavedFiltersTab("And");
            var grid = Ui.Find<DataGridView>(tab, "gvFilter");
            List<SSDesignerFilter> reached = null;
            tab.OnFilterSettingsChanged += (s, e) => reached = e.lstFiltersSettings;
            grid.Rows[1].Selected = true;

            tab.GetType().GetMethod("gvFilter_CellClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tab, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["RemoveFilter"].Index, 0) });

            Assert.Equal(new[] { "Planted" }, reached.Select(x => x.DatabaseColumn));
        }

        // With Auto-size Excel table on, a narrower filter reloads the sheet and its last data row keeps
        // its formats (the date column's format).
        [Fact]
        public void AutoSizedTable_NarrowerFilterKeepsTheLastRowsFormats()
        {
            _database.Run("CREATE TABLE [dbo].[Beds] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Item] NVARCHAR(20), [Qty] INT, [Planted] DATE, [IsDeleted] BIT NULL)");
            _database.Run("INSERT INTO [dbo].[Beds] ([Item], [Qty], [Planted], [IsDeleted]) VALUES ('a', 5, '2024-02-26', 0), ('b', 25, '2024-02-27', 0), ('c', 40, '2024-02-28', 0)");
            using var answers = new ModalAnswers().On("dlgProgress", f => { }).On("dlgProgress", f => { });
            ConfigurationPanel panel = DesignerOn("Beds");
            SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).objPersistedDocSettings.lstSSDesignerSettings[0].AutoSizeExcelTable = true;
            var filter = new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Qty", Value1 = "10",
                ColumnFilterOperator = new SSDesignerColumnFilterOperator().GetColumnFilterOperators().Find(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.NumberFilter && x.OperatorKey == ">") };
            typeof(ConfigurationPanel).GetMethod("OnFiltersChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null,
                new FiltersTabContent.OnFilterSettingsChangedEventArgs { lstFiltersSettings = new List<SSDesignerFilter> { filter } } });

            var ws = (Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet;
            Assert.Equal(new[] { "b", "c" }, SheetItems(2));
            Assert.Equal((string)ws.Range["D4"].NumberFormat, (string)ws.Range["D5"].NumberFormat);
        }

        // In column-filter mode the list of filters keeps its room above the column-filter editor, so it
        // can be clicked (and another filter added).
        [Fact]
        public void FiltersTab_ColumnFilterModeLeavesTheListOfFiltersInView()
        {
            using var answers = new ModalAnswers();
            FiltersTabContent tab = SavedFiltersTab("And");
            Ui.Pump(300);

            Assert.True(Ui.Find<DataGridView>(tab, "gvFilter").Bottom <= Ui.Find<GroupBox>(tab, "grColumnFilter").Top);
        }

        // Picking a pivot key column keys each of its values, those with an underscore too.
        [Fact]
        public void PivotTab_KeyColumnPickedKeysItsValuesWithAnUnderscore()
        {
            _database.Run("CREATE TABLE [dbo].[Sales] ([ID] INT PRIMARY KEY, [Region] NVARCHAR(20), [Amount] INT)");
            _database.Run("INSERT INTO [dbo].[Sales] VALUES (1, 'North_East', 5), (2, 'South', 7)");
            var setting = new SSDesignerSetting { MappedToDatabase = _database.Name, MappedToSchema = "dbo", MappedToTable = "Sales" };
            setting.lstColumnSettings.Add(Column("ID", 1, DatabaseColumnTypes.Int, true));
            setting.lstColumnSettings.Add(Column("Region", 2, DatabaseColumnTypes.Nvarchar));
            setting.lstColumnSettings.Add(Column("Amount", 3, DatabaseColumnTypes.Int));
            var tab = new PivotTabContent();
            List<SSPivotedColumnInfo> keys = null;
            tab.OnPivotingChanged += (s, e) => keys = e.lstPivotKeys;
            tab.UpdatePivotingTab(setting, TestDatabase.Connection(_database.Name), "");
            using var answers = new ModalAnswers();

            Ui.Find<ComboBox>(tab, "comboPivotValueColumn").SelectedItem = "Amount";
            Ui.Find<ComboBox>(tab, "comboPivotKeyColumn").SelectedItem = "Region";

            Assert.Empty(answers.Messages);
            Assert.Equal(new[] { "North_East|North_East", "South|South" }, keys.Select(x => x.ExcelColumnName + "|" + x.DatabaseKey));

            // The tab reopened on the keys stored, and its keys saved again.
            setting.PivotKeyColumn = "Region";
            setting.PivotValueColumn = "Amount";
            setting.lstPivotedColumns = keys;
            tab.UpdatePivotingTab(setting, TestDatabase.Connection(_database.Name), "");
            tab.GetType().GetMethod("lnkSavePivotKeys_LinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tab, new object[] { null, null });

            Assert.Empty(answers.Messages);
            Assert.Equal(new[] { "North_East|North_East", "South|South" }, keys.Select(x => x.ExcelColumnName + "|" + x.DatabaseKey));
        }
    }
}
