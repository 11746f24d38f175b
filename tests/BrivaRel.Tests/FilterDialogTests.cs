// The import filter editor's preview of a query.
using System.Collections.Generic;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    [Collection("Globals.SSAddIn")]
    public class FilterDialogTests
    {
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
    }
}
