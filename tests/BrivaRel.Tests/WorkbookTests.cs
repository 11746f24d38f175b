// The workbook, import/export and designer code (SSWorkbook, DataValidation, Designer,
// DocumentSettingsUtilities) on the host stand-in, with Globals.SSAddIn set up as the host does.
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace BrivaRel.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, never side by side. That matters here
    /// because they all share Globals.SSAddIn: its settings objects, its workbook list and
    /// Application.EnableEvents.
    /// </summary>
    [Collection("Globals.SSAddIn")]
    public class WorkbookTests
    {
        /// <summary>
        /// The same string is used three times: as a workbook-level Name, as the entry in
        /// lstSSManagedSheetNames and as ManagedSheetName of each export setting. All three must
        /// stay equal.
        /// </summary>
        private const string ManagedName = "SSManagedSheet_1";

        // A workbook with a 3-column table at A1:C4 (header + 3 rows, key in A; or from the given first
        // column on) exported to dbo.Items, wrapped in an SSWorkbook as the add-in does for a workbook it manages.
        private static SSWorkbook NewManagedWorkbook(int firstColumn = 1)
        {
            // Both settings objects are replaced on every call, so settings left by an earlier
            // test do not reach this one.
            Globals.SSAddIn.objPersistedApplicationSettings = new PersistedApplicationSettings();
            Globals.SSAddIn.objAddInSettings = new SSAddInSettings();

            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            Worksheet ws = (Worksheet)wb.Worksheets[1];
            // Sheet column letters come from the 1-based firstColumn. For firstColumn 2, first is
            // 'B' and last is 'B' + 2 = 'D', giving B1:D4. Only single-letter columns can be
            // formed, so firstColumn stays at 24 or below.
            string first = ((char)('A' + firstColumn - 1)).ToString(), last = ((char)('A' + firstColumn + 1)).ToString();
            ws.Range[first + "1:" + last + "1"].Value2 = new object[,] { { "ID", "Name", "Qty" } };
            // The key column holds 1, 2, 3 in sheet rows 2, 3, 4, so an edit in row 3 belongs to
            // key 2.
            ws.Range[first + "2:" + last + "4"].Value2 = new object[,] { { 1, "a", 10 }, { 2, "b", 20 }, { 3, "c", 30 } };
            // The Name points at A1 of the sheet whatever firstColumn is.
            wb.Names.Add(ManagedName, "=" + ws.Name + "!$A$1");

            SSPersistedDocSettings docSettings = new SSPersistedDocSettings(Guid.NewGuid());
            docSettings.lstSSManagedSheetNames.Add(ManagedName);
            // RefersToFullRange spans the header and the three data rows, and iNumberOfRowsInTable
            // counts only the data rows.
            SSExportSetting export = new SSExportSetting
            {
                SSExportSettingID = Guid.NewGuid(),
                ManagedSheetName = ManagedName,
                RefersToFullRange = first + "1:" + last + "4",
                HeadersInFirstRow = true,
                MappedToDatabase = "Shop",
                MappedToSchema = "dbo",
                MappedToTable = "Items",
                iNumberOfRowsInTable = 3,
                AllowRowInsert = true,
                AllowRowDelete = true
            };
            // AbsoluteSheetColumnIndex is the 1-based sheet column, so it moves with firstColumn.
            // Only ID is marked as key, and its value is what the tests read back from a changed
            // row.
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "ID", SpreadsheetColumnName = "ID", IsKeyColumn = true, AbsoluteSheetColumnIndex = firstColumn, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Name", SpreadsheetColumnName = "Name", AbsoluteSheetColumnIndex = firstColumn + 1, ColumnType = DatabaseColumnTypes.Nvarchar, MappingType = MappingTypes.MapToSpreadsheet, IsNullable = true });
            export.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Qty", SpreadsheetColumnName = "Qty", AbsoluteSheetColumnIndex = firstColumn + 2, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            docSettings.lstSSExportSettings.Add(export);
            // Called only after all three mappings exist, with sheet row 2 and the count 3
            // matching the data rows. It runs before the SSWorkbook is built.
            export.RefreshPrimaryKeysBeforeChange(ws, 2, 3, docSettings.NullValueIdentifier);

            bool canceled = false;
            // The constructor takes canceled by ref; its value is not checked here.
            SSWorkbook ssWorkbook = new SSWorkbook(wb, docSettings, ref canceled);
            // Set after construction, and in user mode rather than design mode, which the edit and
            // delete tests below depend on.
            ssWorkbook.objDocumentUserMode = SSDocumentMode.UserMode;
            ssWorkbook.IsImportDataRefreshedAfterExportModified = true;
            return ssWorkbook;
        }

        [Fact]
        public void DocumentSettings_RoundTripThroughTheWorkbookFile()
        {
            // A new Application rather than Globals.SSAddIn.Application.
            Application app = new Application();
            Workbook wb = app.Workbooks.Add();
            SSPersistedDocSettings settings = new SSPersistedDocSettings(Guid.NewGuid());
            settings.SubmitDataWhenSavingDocument = true;
            settings.lstSSManagedSheetNames.Add(ManagedName);

            // A fresh workbook carries no settings, so the read gives null.
            Assert.Null(DocumentSettingsUtilities.ReadDocumentSettings(wb));
            // True reports that the workbook content was changed by the write.
            Assert.True(DocumentSettingsUtilities.WriteDocumentSettings(settings, wb));
            // The same settings again change nothing, so the workbook's Saved state can be kept.
            Assert.False(DocumentSettingsUtilities.WriteDocumentSettings(settings, wb));

            // A GUID file name in the temp folder keeps each run from meeting a file left by an
            // earlier one.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            wb.SaveAs(file);
            // The values below are read from the reopened file, not from the workbook in memory,
            // so they prove the settings were saved with it.
            Workbook reopened = app.Workbooks.Open(file);
            SSPersistedDocSettings read = DocumentSettingsUtilities.ReadDocumentSettings(reopened);

            Assert.Equal(settings.SSDoc_GUID, read.SSDoc_GUID);
            Assert.True(read.SubmitDataWhenSavingDocument);
            Assert.Contains(ManagedName, read.lstSSManagedSheetNames);

            // Once these parts are removed the read finds nothing again and gives null.
            DocumentSettingsUtilities.ClearAllSSCustomXMLPartsFromDocument(reopened);
            Assert.Null(DocumentSettingsUtilities.ReadDocumentSettings(reopened));
        }

        [Fact]
        public void Save_OutsideDesignMode_OfWorkbookWithNoImportsOrExports_DropsTheAddInState()
        {
            Workbook wb = Globals.SSAddIn.Application.Workbooks.Add();
            SSWorkbook ssWorkbook = new SSWorkbook(wb);
            // The settings are written first, so the save below has add-in state in the workbook
            // that it can drop.
            ssWorkbook.SaveSSDocSetting();
            ssWorkbook.objDocumentUserMode = SSDocumentMode.UserMode;

            // The save runs the add-in's save handling. The workbook has no import or export
            // settings and is not in design mode, so the asserts expect the wrapper gone from
            // lstSSWorkbooks and no settings left.
            wb.SaveAs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx"));

            Assert.DoesNotContain(ssWorkbook, Globals.SSAddIn.lstSSWorkbooks);
            Assert.Null(DocumentSettingsUtilities.ReadDocumentSettings(wb));
            // Closed so the workbook does not stay open in the shared Application for later tests.
            wb.Close();
        }

        [Fact]
        public void SheetEdit_InExportTable_MarksRowModified()
        {
            SSWorkbook ssWorkbook = NewManagedWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.Worksheets[1];
            SSExportSetting export = ssWorkbook.objPersistedDocSettings.lstSSExportSettings[0];

            // Written from code while events are on, so the sheet's change handling runs. C3 lies
            // in data row 3, whose key in column A is 2.
            ws.Range["C3"].Value2 = 25;
            // Single also fails if more than one changed-row entry was made for this one edit.
            DCR modified = export.lstChangedRows.Single();
            Assert.True(modified.M);
            Assert.False(modified.I);
            Assert.Equal("2", modified.K.PrimaryKeyValue[0].V);
            // Either flag is accepted as proof that the change is waiting to be submitted.
            Assert.True(export.ExportHasUnsavedDBChanges || ssWorkbook.WorkbookHasUnsubmittedDataChanges());
        }

        [Fact]
        public void SheetEdit_InExportTable_IsTrackedWhenAnotherExportTableStandsBesideIt()
        {
            SSWorkbook ssWorkbook = NewManagedWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.Worksheets[1];
            SSPersistedDocSettings docSettings = ssWorkbook.objPersistedDocSettings;
            SSExportSetting export = docSettings.lstSSExportSettings[0];

            // A second exported table at E1:F3, listed first; the edit below lies left of it.
            Globals.SSAddIn.Application.EnableEvents = false;
            // Events are off for these writes, so building the second table raises no change
            // handling.
            ws.Range["E1:F1"].Value2 = new object[,] { { "Code", "Text" } };
            ws.Range["E2:F3"].Value2 = new object[,] { { 7, "x" }, { 8, "y" } };
            // Turned back on before the edit at C3, or that edit would not be seen at all.
            Globals.SSAddIn.Application.EnableEvents = true;
            // This table allows no row inserts or deletes, and its range E1:F3 holds 2 data rows.
            SSExportSetting beside = new SSExportSetting
            {
                SSExportSettingID = Guid.NewGuid(),
                ManagedSheetName = ManagedName,
                RefersToFullRange = "E1:F3",
                HeadersInFirstRow = true,
                MappedToDatabase = "Shop",
                MappedToSchema = "dbo",
                MappedToTable = "Codes",
                iNumberOfRowsInTable = 2
            };
            beside.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Code", SpreadsheetColumnName = "Code", IsKeyColumn = true, AbsoluteSheetColumnIndex = 5, ColumnType = DatabaseColumnTypes.Int, MappingType = MappingTypes.MapToSpreadsheet });
            beside.lstColumnMapping.Add(new SSColumnMapping { DatabaseColumnName = "Text", SpreadsheetColumnName = "Text", AbsoluteSheetColumnIndex = 6, ColumnType = DatabaseColumnTypes.Nvarchar, MappingType = MappingTypes.MapToSpreadsheet, IsNullable = true });
            // Inserting at index 0 makes any walk over the export settings meet this table before
            // the one that holds C3.
            docSettings.lstSSExportSettings.Insert(0, beside);
            // Keys are captured for this table's 2 data rows starting at sheet row 2, as done for
            // the first table.
            beside.RefreshPrimaryKeysBeforeChange(ws, 2, 2, docSettings.NullValueIdentifier);

            ws.Range["C3"].Value2 = 25;

            // The edit must go to the table that holds column C, under key 2, even though the
            // other table comes first in the list.
            Assert.Equal("2", export.lstChangedRows.Single().K.PrimaryKeyValue[0].V);
            Assert.Empty(beside.lstChangedRows);
        }

        [Fact]
        public void RejectedEditOfAGrownTable_RightOfColumnA_ClearsTheColumnNamedInTheLockColumnList()
        {
            // The table at B1:D4: "2" in the lock-column list is its second column, sheet column C.
            SSWorkbook ssWorkbook = NewManagedWorkbook(2);
            Worksheet ws = (Worksheet)ssWorkbook.objWB.Worksheets[1];
            SSExportSetting export = ssWorkbook.objPersistedDocSettings.lstSSExportSettings[0];

            // An edit of row 3 over the lock column, while the table has grown: rejected, and the
            // edited row's lock column is cleared.
            Assert.True(ssWorkbook.GetDataFromCellsInRange(ws.Range["B3:D3"], export, false, true, false, false, "2", ssWorkbook.objPersistedDocSettings.NullValueIdentifier));

            // Only the lock column of the edited row is emptied; the key in B3 keeps its value 2.
            Assert.Null(ws.Range["C3"].Value2);
            Assert.Equal(2d, Convert.ToDouble(ws.Range["B3"].Value2));
        }

        // Runs action while closing each message or dialog that it opens; returns the first one's text.
        private static string CloseDialogsOpenedBy(Action action)
        {
            // Captured by the Tick handler; the ?? below keeps only the first dialog's text.
            string shownText = null;
            // A Windows Forms timer ticks through the thread's message loop. A modal dialog runs
            // its own loop, so ticks keep coming while action is blocked inside it. They fire
            // every 100 ms.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open forms first, because closing a form changes OpenForms
                    // while the loop runs. Only visible modal forms are closed.
                    foreach (var dlg in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Visible && f.Modal).ToList())
                    {
                        // Joins the Text of the dialog's direct child controls, one per line.
                        shownText = shownText ?? string.Join(Environment.NewLine, dlg.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text));
                        dlg.Close();
                    }
                };
                timer.Start();
                // Runs on this thread, so the timer's ticks are handled only while action pumps
                // messages, for example inside a dialog.
                action();
            }
            // Null when action opened no dialog, because the using block has already stopped and
            // disposed the timer.
            return shownText;
        }

        [Fact]
        public void SheetEdit_TypedValueOfWrongDatatype_IsUndone()
        {
            SSWorkbook ssWorkbook = NewManagedWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.Worksheets[1];

            // Typed in the host window (a write from code would clear Undo, as in the real host).
            string shown = CloseDialogsOpenedBy(() => Globals.SSAddIn.Application.TypeIntoCell(ws.Range["C2"], "ten"));

            // A non-null text shows that a message was shown for the bad value.
            Assert.NotNull(shown);

            // The cell holds its old 10 again and no changed row was recorded, so the edit was
            // undone rather than tracked.
            Assert.Equal(10d, Convert.ToDouble(ws.Range["C2"].Value2));
            Assert.Empty(ssWorkbook.objPersistedDocSettings.lstSSExportSettings[0].lstChangedRows);
        }

        [Fact]
        public void DeletingWholeRowsThroughAnExportTable_OutsideDesignMode_IsCancelledAsRowDelete()
        {
            SSWorkbook ssWorkbook = NewManagedWorkbook();
            Worksheet ws = (Worksheet)ssWorkbook.objWB.Worksheets[1];
            // The tracking list is rebuilt from the current workbook, so the check below has a
            // snapshot from before the delete to compare with.
            ssWorkbook.lstExportChangeTracking.Clear();
            ssWorkbook.lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(ssWorkbook.objWB, ssWorkbook.objPersistedDocSettings));

            // The row is deleted with events off, so no handler reacts first; the check is then
            // called directly on the deleted row's position.
            Globals.SSAddIn.Application.EnableEvents = false;
            ws.Range["A3"].EntireRow.Delete();
            Globals.SSAddIn.Application.EnableEvents = true;
            // The last argument is false here and true at the end of the test; only that
            // difference turns the cancelling off.
            CheckForChangeResults results = DBSyncChangeTrackingUtility.CheckIfWorksheetChangeInfluenceDBSync(ssWorkbook, ws.Range["A3"].EntireRow, false);

            Assert.True(results.IsRowOrColumnInsertedOrDeleted);
            Assert.True(results.CancelPreviousOperation);
            Assert.True(results.IsRowDeleted);

            // In design mode the same change is let through.
            Assert.False(DBSyncChangeTrackingUtility.CheckIfWorksheetChangeInfluenceDBSync(ssWorkbook, ws.Range["A3"].EntireRow, true).CancelPreviousOperation);
        }

        [Fact]
        public void DataValidation_ChecksTypedValuesAgainstTheColumnType()
        {
            // Default settings supply the NullValueIdentifier used below.
            SSPersistedDocSettings settings = new SSPersistedDocSettings();
            SSColumnMapping intColumn = new SSColumnMapping { DatabaseColumnName = "Qty", ColumnType = DatabaseColumnTypes.Int };
            SSColumnMapping nullableBigint = new SSColumnMapping { DatabaseColumnName = "Big", ColumnType = DatabaseColumnTypes.Bigint, IsNullable = true };
            // Passed by ref and filled with a message when a check fails.
            string error = "";

            Assert.True(DataValidation.ValidateValueDatatype(intColumn, "42", "", ref error, settings));
            Assert.False(DataValidation.ValidateValueDatatype(intColumn, "forty", "", ref error, settings));
            Assert.NotEqual("", error);
            // The NULL identifier is accepted in a nullable column only.
            Assert.True(DataValidation.ValidateValueDatatype(nullableBigint, settings.NullValueIdentifier, "", ref error, settings));
            Assert.False(DataValidation.ValidateValueDatatype(intColumn, settings.NullValueIdentifier, "", ref error, settings));
            // Text is held to the column's declared length; a max column (-1) takes any length.
            foreach (DatabaseColumnTypes type in new[] { DatabaseColumnTypes.Nvarchar, DatabaseColumnTypes.Char, DatabaseColumnTypes.Nchar })
            {
                // With length 5, "abcde" has 5 characters and fits, while "abcdef" has 6 and
                // fails, for each of the three types.
                Assert.True(DataValidation.ValidateValueDatatype(new SSColumnMapping { ColumnType = type, ColumnLength = 5 }, "abcde", "", ref error, settings));
                Assert.False(DataValidation.ValidateValueDatatype(new SSColumnMapping { ColumnType = type, ColumnLength = 5 }, "abcdef", "", ref error, settings));
            }
            // A ColumnLength of -1 lifts the length limit, so 6 characters pass.
            Assert.True(DataValidation.ValidateValueDatatype(new SSColumnMapping { ColumnType = DatabaseColumnTypes.Nvarchar, ColumnLength = -1 }, "abcdef", "", ref error, settings));
        }

        [Fact]
        public void DataValidation_AcceptsAnEmptyNullableNumberAndALargeFloat()
        {
            SSPersistedDocSettings settings = new SSPersistedDocSettings();
            SSColumnMapping nullableInt = new SSColumnMapping { DatabaseColumnName = "Qty", ColumnType = DatabaseColumnTypes.Int, IsNullable = true };
            SSColumnMapping floatColumn = new SSColumnMapping { DatabaseColumnName = "Mass", ColumnType = DatabaseColumnTypes.Float };
            string error = "";

            // An empty cell in a nullable column is a NULL.
            Assert.True(DataValidation.ValidateValueDatatype(nullableInt, "", "", ref error, settings));
            // A float column holds 64-bit values, beyond the 32-bit range.
            Assert.True(DataValidation.ValidateValueDatatype(floatColumn, "1E+300", "", ref error, settings));
        }

        [Fact]
        public void Designer_WhereAndOrderBy_FromDesignerSetting()
        {
            // Only these two columns are passed to the WHERE builder.
            SSDesignerColumn qty = new SSDesignerColumn { DatabaseColumnInfo = new DatabaseColumnInfo { DatabaseColumnName = "Qty", ColumnType = DatabaseColumnTypes.Int } };
            SSDesignerColumn name = new SSDesignerColumn { DatabaseColumnInfo = new DatabaseColumnInfo { DatabaseColumnName = "Name", ColumnType = DatabaseColumnTypes.Nvarchar } };
            List<SSDesignerFilter> filters = new List<SSDesignerFilter>
            {
                new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Qty", Value1 = "1,000",
                    ColumnFilterOperator = new SSDesignerColumnFilterOperator { ColumnFilterType = DesignerColumnFilterOperatorType.NumberFilter, OperatorKey = "GREATERTHAN", Operator = ">" } },
                new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Name", Value1 = "O'Brien",
                    ColumnFilterOperator = new SSDesignerColumnFilterOperator { ColumnFilterType = DesignerColumnFilterOperatorType.TextFilter, OperatorKey = "EQUALS", Operator = "=" } },
                // No value: left out of the WHERE.
                new SSDesignerFilter { Type = DesignerFilterTypes.ColumnFilter, DatabaseColumn = "Name", Value1 = "",
                    ColumnFilterOperator = new SSDesignerColumnFilterOperator { ColumnFilterType = DesignerColumnFilterOperatorType.TextFilter, OperatorKey = "CONTAINS", Operator = "LIKE" } }
            };

            // "AND" joins the conditions and "[Items]" prefixes each column.
            string where = Designer.GenerateWHEREFromDesignerFilters(new List<SSDesignerColumn> { qty, name }, filters, "AND", "[Items]", false);

            Assert.Contains("[Items].[Qty] > 1000", where);
            Assert.Contains("[Items].[Name] = 'O''Brien'", where);
            // Each joining AND ends its line, so conditions come one per line.
            Assert.Contains(" AND" + Environment.NewLine, where);
            Assert.DoesNotContain("LIKE", where);
            // With no filters the result is empty, not a bare WHERE.
            Assert.Equal("", Designer.GenerateWHEREFromDesignerFilters(new List<SSDesignerColumn>(), new List<SSDesignerFilter>(), "AND", "[Items]", false));

            // SortColumnsOrdering, not list position, sets the order, so Name (1) comes before Qty
            // (2) even though it is listed second.
            List<SSDesignerSort> sorts = new List<SSDesignerSort>
            {
                new SSDesignerSort { SortColumn = "Qty", SortOrder = SSSortOrder.AtoZ.ToString(), SortColumnsOrdering = 2 },
                new SSDesignerSort { SortColumn = "Name", SortOrder = "ZtoA", SortColumnsOrdering = 1 }
            };
            // The table is passed without brackets; the output wraps it as [Items].
            string orderBy = Designer.GenerateORDERBYFromSorting(sorts, new List<SSDesignerColumnLookup>(), "Items");

            Assert.StartsWith(" ORDER BY ", orderBy);
            Assert.True(orderBy.IndexOf("[Items].[Name] DESC", StringComparison.Ordinal) < orderBy.IndexOf("[Items].[Qty] ASC", StringComparison.Ordinal));
            // The comma goes between the entries in sort order, not after the last one.
            Assert.Matches(@"\[Items\]\.\[Name\] DESC , ", orderBy);
            // No comma may follow the last entry, Qty ASC.
            Assert.DoesNotMatch(@"ASC\s*,", orderBy);
            // With no sorts the result is empty, with no ORDER BY keyword.
            Assert.Equal("", Designer.GenerateORDERBYFromSorting(new List<SSDesignerSort>(), new List<SSDesignerColumnLookup>(), "Items"));
        }
    }
}
