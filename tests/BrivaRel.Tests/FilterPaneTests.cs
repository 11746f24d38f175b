// The import filter pane of an opened workbook: its filter values read from the database, a value picked
// (or checked) in it and the sheet's import loaded again for that value, and a script run from it.
using System;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    /// <summary>
    /// This class shares the add-in's test collection, so it never runs at the same time as other
    /// tests using Globals.SSAddIn.
    /// </summary>
    [Collection("Globals.SSAddIn")]
    public class FilterPaneTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public FilterPaneTests(TestDatabase database)
        {
            _database = database;
            // A current user is set for each test, since xUnit builds a new instance per test.
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings { objCurrentUser = new SSDocUser { WindowsLogin = "tester" } };
        }

        // The settings of a workbook whose first sheet is managed: one import into its A1, and one filter.
        private SSPersistedDocSettings ManagedSheetSettings(Workbook wb, string importName, string importQuery, SSFilter filter)
        {
            Worksheet ws = (Worksheet)wb.Worksheets[1];
            // The workbook is activated first, and the name on A1 of its first sheet marks that
            // sheet as managed, as listed in the settings below.
            wb.Activate();
            wb.Names.Add("SSManagedSheet_1", "=" + ws.Name + "!$A$1");
            var settings = new SSPersistedDocSettings { DatabaseConnection = TestDatabase.Connection(_database.Name), SSDoc_GUID = Guid.NewGuid(), IsUserPanelVisible = false };
            settings.lstSSManagedSheetNames.Add("SSManagedSheet_1");
            // The import writes from A1 of the managed sheet. Its query takes the picked filter
            // values, and the filter's own query supplies the pane's values and texts.
            settings.lstSSImportSettings.Add(new SSImportSetting { ImportName = importName, ManagedSheetName = "SSManagedSheet_1", InsertIntoCell = "A1", DefaultDatabase = _database.Name,
                SQLQueryText = importQuery });
            settings.lstSSImportFilters.Add(filter);
            return settings;
        }

        // The user clicks node (under Mono a synthesized mouse down/up does not reach the tree's nodes, so the
        // tree raises its NodeMouseClick as its click handling does).
        private static void ClickNode(TreeView tree, TreeNode node)
        {
            // Reflection reaches TreeView's protected OnNodeMouseClick and raises a left click two
            // pixels inside the node's bounds. If the method were not found, GetMethod would
            // return null and the call would throw.
            typeof(TreeView).GetMethod("OnNodeMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, node.Bounds.X + 2, node.Bounds.Y + 2) });
        }

        [Fact]
        public void PickingAFilterValueInThePane_StoresItAndReloadsTheSheetWithItsRows()
        {
            _database.Run("CREATE TABLE [dbo].[Categories] ([Code] NVARCHAR(10) PRIMARY KEY, [Name] NVARCHAR(20))");
            _database.Run("INSERT INTO [dbo].[Categories] VALUES ('F', 'Fruit'), ('B', 'Bakery')");
            _database.Run("CREATE TABLE [dbo].[Products] ([ID] INT PRIMARY KEY, [Name] NVARCHAR(20), [Category] NVARCHAR(10))");
            // Fruit (F) holds apple and pear and Bakery (B) holds bread, so picking Fruit should
            // load apple and pear in ID order.
            _database.Run("INSERT INTO [dbo].[Products] VALUES (1, 'apple', 'F'), (2, 'bread', 'B'), (3, 'pear', 'F')");
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            Worksheet ws = (Worksheet)wb.Worksheets[1];
            SSPersistedDocSettings settings = ManagedSheetSettings(wb, "Products", "SELECT [Name] FROM [dbo].[Products] WHERE [Category] = @Category_Code ORDER BY [ID]",
                new SSFilter { FilterName = "Category", FilterOrder = 1, SQLQuery = "SELECT [Code] AS [Value], [Name] AS [Text] FROM [dbo].[Categories] ORDER BY [Name]" });
            using var answers = new ModalAnswers().On("dlgProgress", f => { });
            bool canceled = false;
            var ssWorkbook = new SSWorkbook(wb, settings, ref canceled);

            // The ribbon's toggle shows the pane, which read the filter's values when the workbook was opened.
            Globals.Ribbons.BrivaRelRibbon.tglImportFilter.PerformClick();
            Assert.True(ssWorkbook.IsImportFilterPanelVisible());
            SelectImportDataFilter pane = ssWorkbook.GetImportFilterControl();
            TreeView tree = Ui.Find<TreeView>(pane, "tvFilters");
            // Waits until both the filter's node and its values are in the tree.
            Ui.PumpUntil(() => tree.Nodes.Count > 0 && tree.Nodes[0].Nodes.Count > 0);
            TreeNode category = Assert.Single(tree.Nodes.Cast<TreeNode>());
            // The filter query orders by Name, so Bakery comes first and Fruit is Nodes[1].
            Assert.Equal(new[] { "Bakery", "Fruit" }, category.Nodes.Cast<TreeNode>().Select(n => n.Text));

            TreeNode fruit = category.Nodes[1];
            ClickNode(tree, fruit);

            SSFilterSelectedValue picked = Assert.Single(ssWorkbook.objPersistedDocSettings.lstLastSelectedFilterValues);
            // The pick is stored under the filter's name with Fruit's text and its value F.
            Assert.Equal(new[] { "Category", "Fruit", "F" }, new[] { picked.FilterName, picked.FilterTexts, picked.FilterValues });

            // The pick's reload waits behind the licence check, which refuses here; then what it runs once passed.
            Assert.Null((object)ws.Range["A1"].Value2);
            new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, ssWorkbook, false, true, "Category", null).ShowDialog();
            // After the import, A1 and A2 hold apple and pear, and A3 stays empty because bread
            // belongs to B. Convert.ToString turns the empty cell's null into "".
            Assert.Equal(new[] { "apple", "pear", "" }, new[] { "A1", "A2", "A3" }.Select(a => Convert.ToString((object)ws.Range[a].Value2)));
        }

        // With only one filter, picking a value reloads the sheet: unsaved changes on it are warned of first.
        [Fact]
        public void PickingAFilterValueWithUnsavedChanges_WarnsBeforeTheReload()
        {
            _database.Run("CREATE TABLE [dbo].[Regions] ([Code] NVARCHAR(10) PRIMARY KEY, [Name] NVARCHAR(20))");
            _database.Run("INSERT INTO [dbo].[Regions] VALUES ('N', 'North'), ('S', 'South')");
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            // No Stores table is made in this test; it checks only the warning raised before any
            // reload.
            SSPersistedDocSettings settings = ManagedSheetSettings(wb, "Stores", "SELECT [Name] FROM [dbo].[Stores] WHERE [Region] = @Region_Code",
                new SSFilter { FilterName = "Region", FilterOrder = 1, SQLQuery = "SELECT [Code] AS [Value], [Name] AS [Text] FROM [dbo].[Regions] ORDER BY [Name]" });
            // The sheet's table, made in the designer, holds an edit not yet saved to the database.
            var designer = new SSDesignerSetting { SSDesignerSettingID = Guid.NewGuid(), ManagedSheetName = "SSManagedSheet_1" };
            settings.lstSSDesignerSettings.Add(designer);
            // This export was made by the designer setting above, on the same managed sheet, and
            // is flagged as having unsaved database changes.
            settings.lstSSExportSettings.Add(new SSExportSetting { ManagedSheetName = "SSManagedSheet_1", CreatedBySSDesignerSettingID = designer.SSDesignerSettingID, ExportHasUnsavedDBChanges = true });
            using var answers = new ModalAnswers();
            bool canceled = false;
            var ssWorkbook = new SSWorkbook(wb, settings, ref canceled);
            ssWorkbook.SetImportFilterPanelVisability(true);
            TreeView tree = Ui.Find<TreeView>(ssWorkbook.GetImportFilterControl(), "tvFilters");
            Ui.PumpUntil(() => tree.Nodes.Count > 0 && tree.Nodes[0].Nodes.Count > 0);
            TreeNode north = tree.Nodes[0].Nodes[0];
            // Clearing the messages leaves only those raised by the click for the check below.
            answers.Messages.Clear();

            ClickNode(tree, north);

            Assert.Contains(answers.Messages, m => m.Contains(Properties.Resources.uMsgDataChangesWarning));
        }

        // Multi-select: checking a value while another filter has no values stores that value alone, without an error.
        [Fact]
        public void CheckingAValueWhileAnotherFilterHasNone_StoresItAlone()
        {
            _database.Run("CREATE TABLE [dbo].[Sizes] ([Code] NVARCHAR(10) PRIMARY KEY, [Name] NVARCHAR(20))");
            _database.Run("INSERT INTO [dbo].[Sizes] VALUES ('S', 'Small'), ('L', 'Large')");
            // Colours stays empty, so the Colour filter loads no values at all.
            _database.Run("CREATE TABLE [dbo].[Colours] ([Code] NVARCHAR(10) PRIMARY KEY, [Name] NVARCHAR(20))");
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            SSPersistedDocSettings settings = ManagedSheetSettings(wb, "Shirts", "SELECT [Name] FROM [dbo].[Shirts] WHERE [Size] IN (@Size_Code) AND [Colour] IN (@Colour_Code)",
                new SSFilter { FilterName = "Size", FilterOrder = 1, SQLQuery = "SELECT [Code] AS [Value], [Name] AS [Text] FROM [dbo].[Sizes] ORDER BY [Name]" });
            settings.lstSSImportFilters.Add(new SSFilter { FilterName = "Colour", FilterOrder = 2, SQLQuery = "SELECT [Code] AS [Value], [Name] AS [Text] FROM [dbo].[Colours]" });
            settings.EnableMultiSelectImportFilter = true;
            using var answers = new ModalAnswers();
            bool canceled = false;
            var ssWorkbook = new SSWorkbook(wb, settings, ref canceled);
            ssWorkbook.SetImportFilterPanelVisability(true);
            TreeView tree = Ui.Find<TreeView>(ssWorkbook.GetImportFilterControl(), "tvFilters");
            // Waits for both filter nodes and for Size's values.
            Ui.PumpUntil(() => tree.Nodes.Count == 2 && tree.Nodes[0].Nodes.Count > 0);
            answers.Messages.Clear();

            // Size's values are ordered by Name, so the first node checked is Large.
            tree.Nodes[0].Nodes[0].Checked = true;

            Assert.DoesNotContain(answers.Messages, m => m.Contains(Properties.Resources.uMsgErrorOccurred));
            // Only Size is stored, and nothing is stored for Colour, which has no values.
            Assert.Equal("Size", Assert.Single(ssWorkbook.objPersistedDocSettings.lstLastSelectedFilterValues).FilterName);
        }

        // A filter that could not be loaded, then a script run from the pane: the script's success is taken as one.
        [Fact]
        public void RunningAScriptAfterAFilterFailedToLoad_Succeeds()
        {
            _database.Run("CREATE TABLE [dbo].[Runs] ([ID] INT)");
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            SSPersistedDocSettings settings = ManagedSheetSettings(wb, "Stores", "SELECT [Name] FROM [dbo].[Stores] WHERE [Region] = @Region_Code",
                new SSFilter { FilterName = "Region", FilterOrder = 1, SQLQuery = "SELECT [Code] AS [Value], [Name] AS [Text] FROM [dbo].[Regions] WHERE [Code] = CellParameter:[NoSuchSheet].[A1]" });
            var script = new SSDataProcessingScript { Name = "Log run", ScriptType = DataProcessingScriptType.USER_EXECUTABLE, IsEnabled = true, ExecuteForAllSheets = true, SQLQueryText = "INSERT INTO [dbo].[Runs] VALUES (1)" };
            settings.DataProcessingScripts.Add(script);
            // The ribbon is global, so this is reset to null to make sure the later check sees
            // this test's run.
            Globals.Ribbons.BrivaRelRibbon.UserExecutedDataProcessingScript = null;
            using var answers = new ModalAnswers();
            bool canceled = false;
            var ssWorkbook = new SSWorkbook(wb, settings, ref canceled);
            ssWorkbook.SetImportFilterPanelVisability(true);
            SelectImportDataFilter pane = ssWorkbook.GetImportFilterControl();
            // Called directly so the pane lists the document's user-executable scripts; the first
            // link is clicked below.
            pane.OnImportFilterPanelVisibilitySet(ssWorkbook, new SSWorkbook.UserExecutableScriptsEventArgs { SSWorkbook = ssWorkbook });
            // The filter's query points at a sheet that does not exist, so the load fails with a
            // message naming it. That message is awaited and then cleared.
            Ui.PumpUntil(() => answers.Messages.Any(m => m.Contains("[NoSuchSheet]")));
            answers.Messages.Clear();

            pane.DynamicLinkLabel_LinkClicked(Ui.Find<FlowLayoutPanel>(pane, "flpUserExecutableScriptsButtons").Controls[0], EventArgs.Empty);

            // Waits until the script is recorded on the ribbon or a message appears. No message
            // and this very script mean the run counted as a success despite the earlier failure.
            Ui.PumpUntil(() => Globals.Ribbons.BrivaRelRibbon.UserExecutedDataProcessingScript != null || answers.Messages.Count > 0);
            Assert.Empty(answers.Messages);
            Assert.Same(script, Globals.Ribbons.BrivaRelRibbon.UserExecutedDataProcessingScript);
        }
    }
}
