// The designer's Filters tab on a saved setting (the filters' details in its list, a column filter on a
// bit column), the import filter editor's preview of a query and its OK on a saved filter, and the filter
// placeholders a query uses.
using System.Collections.Generic;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    [Collection("Globals.SSAddIn")]
    public class FilterDialogTests
    {
        private static SSDesignerColumn Column(string name, int order, DatabaseColumnTypes type)
        {
            return new SSDesignerColumn { DatabaseColumnInfo = new DatabaseColumnInfo { DatabaseColumnName = name, ColumnType = type, IsNullable = true }, CustomColumnName = name, ColumnOrder = order, ShowColumn = true };
        }

        // The Filters tab as the designer opens it, shown, on a saved setting of dbo.Plants (Qty, Active) with the given filters.
        private static FiltersTabContent SavedFiltersTab(Form form, params SSDesignerFilter[] filters)
        {
            var setting = new SSDesignerSetting { MappedToTable = "Plants", FilterOperator = "And" };
            setting.lstColumnSettings.Add(Column("Qty", 1, DatabaseColumnTypes.Int));
            setting.lstColumnSettings.Add(Column("Active", 2, DatabaseColumnTypes.Bit));
            setting.lstFilterSettings.AddRange(filters);
            var tab = new FiltersTabContent { Dock = DockStyle.Fill };
            form.Controls.Add(tab);
            form.Show();
            tab.UpdateFiltersTab(setting);
            return tab;
        }

        private static SSDesignerColumnFilterOperator Operator(DesignerColumnFilterOperatorType type, string key)
        {
            return new SSDesignerColumnFilterOperator().GetColumnFilterOperators().Find(x => x.ColumnFilterType == type && x.OperatorKey == key);
        }

        // A saved row filter's details show its values: both of a between, a long one cut at 100 characters, and
        // a missing second value is left out.
        [Fact]
        public void FiltersTab_RowFilterDetailsShowTheirValues()
        {
            using var answers = new ModalAnswers();
            using var form = new Form();
            string longValue = new string('x', 150);
            FiltersTabContent tab = SavedFiltersTab(form,
                new SSDesignerFilter { DatabaseColumn = "Qty", Value1 = "10", Value2 = "20", ColumnFilterOperator = Operator(DesignerColumnFilterOperatorType.NumberFilter, "Between") },
                new SSDesignerFilter { DatabaseColumn = "Qty", Value1 = longValue, Value2 = null, ColumnFilterOperator = Operator(DesignerColumnFilterOperatorType.NumberFilter, "=") });
            var grid = Ui.Find<DataGridView>(tab, "gvFilter");

            Assert.Empty(answers.Messages);
            Assert.Equal("(Qty is between 10 and 20)", grid.Rows[0].Cells["FilterDetails"].Value);
            Assert.Equal("(Qty is equal to " + longValue.Substring(0, 100) + "[..])", grid.Rows[1].Cells["FilterDetails"].Value);
        }

        // A bit column's condition needs no value: it shows no value box and makes the filter at once, which
        // is in the WHERE the designer loads the sheet with.
        [Fact]
        public void FiltersTab_BitConditionShowsNoValueBoxAndMakesTheFilter()
        {
            using var answers = new ModalAnswers();
            using var form = new Form();
            FiltersTabContent tab = SavedFiltersTab(form, new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Qty",
                ColumnFilterOperator = Operator(DesignerColumnFilterOperatorType.NumberFilter, "IsEmpty") });
            List<SSDesignerFilter> sent = null;
            tab.OnFilterSettingsChanged += (s, e) => sent = e.lstFiltersSettings;
            var columns = new List<SSDesignerColumn> { Column("Active", 1, DatabaseColumnTypes.Bit) };

            Ui.Find<ComboBox>(tab, "comboColumnFilterColumn").SelectedItem = "Active";
            var condition = Ui.Find<ComboBox>(tab, "comboColumnFilterCondition");
            condition.SelectedIndex = condition.FindStringExact("is Checked");

            Assert.Equal("[Active] is checked", Ui.Find<DataGridView>(tab, "gvFilter").Rows[0].Cells["FilterDetails"].Value);
            Assert.Equal("Checked", Assert.Single(sent).ColumnFilterOperator.OperatorKey);
            Assert.False(Ui.Find<TextBox>(tab, "txtColumnFilterSingleValue").Visible);
            Assert.False(Ui.Find<TextBox>(tab, "txtFilterDoubleValue1").Visible);
            Assert.Contains("[Plants].[Active] = 1", Designer.GenerateWHEREFromDesignerFilters(columns, sent, "AND", "[Plants]", false));
            condition.SelectedIndex = condition.FindStringExact("is Empty");
            Assert.Contains("[Plants].[Active] IS NULL", Designer.GenerateWHEREFromDesignerFilters(columns, sent, "AND", "[Plants]", false));
        }

        // Previewing a filter query whose cell parameter points at a sheet that isn't there tells so.
        [Fact]
        public void ImportFilterEditor_PreviewWithAMissingCellParameterSheetSaysSo()
        {
            using var answers = new ModalAnswers();
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            wb.Activate();
            var editor = new dlgEditImportFilter(new SSWorkbook(wb), new List<SSFilter>());
            editor.Show();
            Ui.Find<TextBox>(editor, "txtName").Text = "Region";
            Ui.Find<TextBox>(editor, "txtSQLQuery").Text = "SELECT [Code] AS [Value], [Name] AS [Text] FROM [dbo].[Regions] WHERE [Code] = CellParameter:[NoSuchSheet].[A1]";
            answers.Messages.Clear();

            Ui.Find<Button>(editor, "btnExecute").PerformClick();

            Ui.PumpUntil(() => answers.Messages.Count > 0);
            Assert.Contains("[NoSuchSheet]", Assert.Single(answers.Messages));
            editor.Close();
        }

        // OK on a saved filter keeps its query: one line break for each of its line breaks, and its tabs.
        [Fact]
        public void ImportFilterEditor_OkKeepsTheQuerysLineBreaksAndTabs()
        {
            using var answers = new ModalAnswers();
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            wb.Activate();
            var filter = new SSFilter { FilterName = "Region", SQLQuery = "SELECT [Code] AS [Value],\r\n\t[Name] AS [Text]\nFROM [dbo].[Regions]" };
            var editor = new dlgEditImportFilter(new SSWorkbook(wb), filter, new List<SSFilter> { filter });
            editor.Show();

            Ui.Find<Button>(editor, "btnOk").PerformClick();

            string nl = System.Environment.NewLine;
            Assert.Equal("SELECT [Code] AS [Value]," + nl + "\t[Name] AS [Text]" + nl + "FROM [dbo].[Regions]", editor.objUpdatedImportFilter.SQLQuery);
        }

        // A filter's placeholder used twice in a query is one parameter to ask for.
        [Fact]
        public void FilterPlaceholderUsedTwice_IsOneParameter()
        {
            var filters = new List<SSFilter> { new SSFilter { FilterName = "Region" } };

            Dictionary<string, string> used = BrivaRel.Database.DBUtilities.GetSQLParametersInUse("SELECT [Name] FROM [dbo].[Stores] WHERE [Region] = $Region_ID$ OR [Area] = $Region_ID$", filters);

            Assert.Equal(new[] { "$Region_ID" }, used.Keys);
        }
    }
}
