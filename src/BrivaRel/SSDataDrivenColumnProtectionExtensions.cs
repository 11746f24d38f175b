/*
 * Applies, validates, removes and re-reads a data-driven lock on an Excel range whose protected
 * column count and unlocked row count come from two linked cells, each found through a workbook
 * name. The three names are built from a fixed prefix plus the protection's UniqueID text, and
 * every other method looks them up through the application's Names collection.
 * ApplyDataDrivenProtection reads both linked counts, checks them against the size of the target
 * range, then locks and/or colours blocks of that range. The COM range objects it gets are
 * released on every exit path.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    // SSDataDrivenProtection

    /// <summary>
    /// Class contains Extension methods for SSDataDrivenColumnProtection instance
    /// </summary>
    public static class SSDataDrivenColumnProtectionExtensions
    {
        /// <summary>
        /// Apply Protection from Bindings of Cells Totals etc...
        /// </summary>
        /// <param name="datadrivenProtection"></param>
        /// <param name="IsDesignModeTurnedOn"></param>
        public static void ApplyDataDrivenProtection(this SSDataDrivenColumnProtection datadrivenProtection, bool IsDesignModeTurnedOn)
        {
            // Both counts stay 0 unless int.TryParse succeeds for them; only parsed values reach
            // the code after the first guard.
            int NumberOfColumnsToProtect = 0;
            int NumberRowsToUnprotect = 0;

            // Range formulas
            var r_RangeLinkNumberOfColumnsToProtect = Globals.SSAddIn.Application.Names.Item(datadrivenProtection.GetNamedRangeName_CellNumberOfColumns(), Type.Missing, Type.Missing).RefersToRange;
            // The lookup for the target range comes later, so an early exit here only has the two
            // link ranges to release.
            var r_RangeLinkNumberRowsToUnprotect = Globals.SSAddIn.Application.Names.Item(datadrivenProtection.GetNamedRangeName_CellNumberOfRows(), Type.Missing, Type.Missing).RefersToRange;

            // An empty linked cell gives a null Value2. A numeric cell gives a double whose text
            // must be a whole number: 3.0 becomes "3" and parses, but 2.5 becomes "2.5" and fails.
            // A multi-cell link gives an array whose text also fails to parse.
            if (r_RangeLinkNumberOfColumnsToProtect.Value2 == null ||
                r_RangeLinkNumberRowsToUnprotect.Value2 == null ||
                !int.TryParse(r_RangeLinkNumberOfColumnsToProtect.Value2.ToString(), out NumberOfColumnsToProtect) ||
                !int.TryParse(r_RangeLinkNumberRowsToUnprotect.Value2.ToString(), out NumberRowsToUnprotect))
            {
                // not valid, show error message

                // Only show in Design mode, not when doing database refresh
                if (IsDesignModeTurnedOn)
                {
                    // The warning only appears in design mode, but the release and return below
                    // run in either mode.
                    AddinUtilities.ShowWarningMsg(string.Concat(
                        @"Column and/or row protection linking values are invalid." + Environment.NewLine + Environment.NewLine,
                        "Condition Name: " + datadrivenProtection.Description + Environment.NewLine + Environment.NewLine,
                        @"The column Protection will not be applied because of difficulties evaluating the numeric link ranges for number of columns or number or rows to protect or unprotect." + Environment.NewLine + Environment.NewLine,
                        "Number of Columns to protect in Column to protect: " + r_RangeLinkNumberOfColumnsToProtect.get_Address() + Environment.NewLine,
                        "Number of Rows to unprotect: " + r_RangeLinkNumberRowsToUnprotect.get_Address() + Environment.NewLine + Environment.NewLine,
                        "Exiting... (No Column Lock applied)"
                    ));
                }

                // Both link ranges are released before the early return so that no Excel reference
                // is held.
                AddinUtilities.FinalReleaseComObject(r_RangeLinkNumberOfColumnsToProtect);
                AddinUtilities.FinalReleaseComObject(r_RangeLinkNumberRowsToUnprotect);
                return;
            }

            // Columns to protect range
            var r_RangeColumnsToProtect =
                Globals.SSAddIn.Application.Names.Item(datadrivenProtection.GetNamedRangeName_CellRangeToProtect(), Type.Missing, Type.Missing).RefersToRange;

            // Check if values are valid

            if (NumberOfColumnsToProtect < 1 || 
                NumberOfColumnsToProtect > r_RangeColumnsToProtect.Columns.Count || 
                NumberRowsToUnprotect > r_RangeColumnsToProtect.Rows.Count)
            {
                // Larger than allowed range values
                // show error

                // Only show in Design mode, not when doing database refresh
                if (IsDesignModeTurnedOn)
                {
                    // Columns must lie between 1 and the range's column count. Rows only have an
                    // upper bound here, so 0 passes; the steps below then skip every block that
                    // needs rows.
                    AddinUtilities.ShowWarningMsg(
                        @"Column and/or row protection linking values are invalid, please define valid values for the number of columns and number of rows.");
                }

                // value log
                LogHandler.LogInfoLevelDebug(string.Format(
                    @"Cannot apply Data Driven lock: Columns to protect: {0} from number of columns in range {1}, Rows to Unprotect: {2} from number of rows in range {3}.",
                        NumberOfColumnsToProtect, r_RangeColumnsToProtect.Columns.Count, NumberRowsToUnprotect, r_RangeColumnsToProtect.Rows.Count),
                    @"ApplyDataDrivenProtection");

                // Three ranges are held at this point, so all three are released before returning.
                AddinUtilities.FinalReleaseComObject(r_RangeLinkNumberOfColumnsToProtect);
                AddinUtilities.FinalReleaseComObject(r_RangeLinkNumberRowsToUnprotect);
                AddinUtilities.FinalReleaseComObject(r_RangeColumnsToProtect);

                return;
            }

            // Lock and unlock as required
            if (datadrivenProtection.ColumnLockingType == SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor 
                || (int)datadrivenProtection.ColumnLockingType == 1)
            {
                // The whole range is locked first, then the top-right block is unlocked. Reversing
                // this order would lock those cells again. Example: for B2:F11 (5 columns, 10
                // rows) with 2 columns and 4 rows, the range Cells[1,3] to Cells[4,5] unlocks
                // D2:F5.
                r_RangeColumnsToProtect.Cells.Locked = true;

                // unlock the rows to unprotect right of the protected columns
                if (NumberOfColumnsToProtect < r_RangeColumnsToProtect.Columns.Count && NumberRowsToUnprotect > 0)
                {
                    // The guard needs at least one column to the right of the protected ones and
                    // at least one row to unlock. Otherwise the unlock block has no cells inside
                    // the range.
                    r_RangeColumnsToProtect.Range[
                        r_RangeColumnsToProtect.Cells[1, NumberOfColumnsToProtect + 1],
                        r_RangeColumnsToProtect.Cells[NumberRowsToUnprotect, r_RangeColumnsToProtect.Columns.Count]]
                        .Cells.Locked = false;
                }
            }

            // ProtectAndColor runs both this block and the locking block above. The value checked
            // by the cast runs only the colouring step.
            if (datadrivenProtection.ColumnLockingType == SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor 
                || (int)datadrivenProtection.ColumnLockingType == 2)
            {
                // Row Colouring
                if (datadrivenProtection.ProtectedRowsIsTransparent)
                {
                    // The whole range gets its base colour first, so the two later blocks
                    // overwrite only their own top part. Rows below the unlock count keep this
                    // base colour.
                    r_RangeColumnsToProtect.Interior.Color = XlColorIndex.xlColorIndexNone;
                }
                else
                {
                    // Color was set from a Windows Forms control colour,
                    // so it is converted to an OLE color for Excel
                    r_RangeColumnsToProtect.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(datadrivenProtection.ProtectedRowsColor));
                }

                // column colouring
                // set protected columns
                if (NumberRowsToUnprotect > 0 && NumberOfColumnsToProtect > 0)
                {
                    // The top-left block covers rows 1 to the row count and columns 1 to the
                    // protected column count. With 4 rows and 2 columns on B2:F11 that is B2:C5.
                    if (datadrivenProtection.ProtectedColumnsIsTransparent)
                    {
                        // The transparent case uses the same block bounds as the coloured case
                        // below.
                        r_RangeColumnsToProtect.Range[
                            r_RangeColumnsToProtect.Cells[1, 1],
                            r_RangeColumnsToProtect.Cells[NumberRowsToUnprotect, NumberOfColumnsToProtect]]
                        .Interior.Color = XlColorIndex.xlColorIndexNone;
                    }
                    else
                    {
                        // The stored colour is an ARGB integer, so it is turned back into a Color
                        // and then into the OLE value Excel expects.
                        r_RangeColumnsToProtect.Range[
                            r_RangeColumnsToProtect.Cells[1, 1],
                            r_RangeColumnsToProtect.Cells[NumberRowsToUnprotect, NumberOfColumnsToProtect]]
                        .Interior.Color = System.Drawing.ColorTranslator.ToOle(
                            System.Drawing.Color.FromArgb(datadrivenProtection.ProtectedColumnsColor));
                    }
                }

                // Set unprotected columns
                if (NumberRowsToUnprotect > 0)
                {
                    // If every column is protected, there is no unprotected block to colour.
                    if (NumberOfColumnsToProtect < r_RangeColumnsToProtect.Columns.Count)
                    {
                        // The unprotected colouring covers the same cells that the locking step
                        // unlocks, D2:F5 in the example above.
                        if (datadrivenProtection.UnprotectedColumnsIsTransparent)
                        {
                            // This block starts one column past the protected ones and runs to the
                            // range's last column.
                            r_RangeColumnsToProtect.Range[
                                r_RangeColumnsToProtect.Cells[1, NumberOfColumnsToProtect + 1],
                                r_RangeColumnsToProtect.Cells[NumberRowsToUnprotect, r_RangeColumnsToProtect.Columns.Count]]
                            .Interior.Color = XlColorIndex.xlColorIndexNone;
                        }
                        else
                        {
                            // The same ARGB-to-OLE conversion as the protected block, but using
                            // the unprotected colour.
                            r_RangeColumnsToProtect.Range[
                                r_RangeColumnsToProtect.Cells[1, NumberOfColumnsToProtect + 1],
                                r_RangeColumnsToProtect.Cells[NumberRowsToUnprotect, r_RangeColumnsToProtect.Columns.Count]]
                            .Interior.Color = System.Drawing.ColorTranslator.ToOle(
                                System.Drawing.Color.FromArgb(datadrivenProtection.UnprotectedColumnsColor));
                        }
                    }
                }
            }

            // This normal exit releases the same three ranges as the range-check exit above.
            AddinUtilities.FinalReleaseComObject(r_RangeLinkNumberOfColumnsToProtect);
            AddinUtilities.FinalReleaseComObject(r_RangeLinkNumberRowsToUnprotect);
            AddinUtilities.FinalReleaseComObject(r_RangeColumnsToProtect);
        } // ApplyDataDrivenProtection()

        /// <summary>
        /// See If cell references are still valid
        /// </summary>
        public static bool AreDataDrivenProtectionReferencesValid(this SSDataDrivenColumnProtection datadrivenProtection)
        {
            // All three names must exist and refer to a valid reference, and the first failed
            // check ends the method with false. The names come from the GetNamedRangeName methods,
            // which swap "-" and "{" in the UniqueID text for "_".
            if (ExcelWorkbookUtilities.IsNameAndReferenceValid(Globals.SSAddIn.Application.ActiveWorkbook, datadrivenProtection.GetNamedRangeName_CellRangeToProtect()))
            {
                // This checks the name of the cell holding the number of columns.
                if (ExcelWorkbookUtilities.IsNameAndReferenceValid(Globals.SSAddIn.Application.ActiveWorkbook, datadrivenProtection.GetNamedRangeName_CellNumberOfColumns()))
                {
                    // This checks the name of the cell holding the number of rows.
                    if (ExcelWorkbookUtilities.IsNameAndReferenceValid(Globals.SSAddIn.Application.ActiveWorkbook, datadrivenProtection.GetNamedRangeName_CellNumberOfRows()))
                    {
                        // True is returned only when all three nested checks pass.
                        return true;
                    }
                }
            }

            // not
            return false;
        }


        /// <summary>
        /// Delete the 3 named ranges that create cell references
        /// </summary>
        public static void DeleteDataDrivenProtectionNamedRanges(this SSDataDrivenColumnProtection datadrivenProtection)
        {
            // Delete
            // delete first one associated with binding
            if (ExcelWorkbookUtilities.IsNameValid(
                Globals.SSAddIn.Application.ActiveWorkbook,
                datadrivenProtection.GetNamedRangeName_CellRangeToProtect()))
            {
                // Each name is checked and deleted on its own. A name that is already gone is
                // skipped without stopping the deletion of the other two.
                Globals.SSAddIn.Application.Names.Item(
                    datadrivenProtection.GetNamedRangeName_CellRangeToProtect(), Type.Missing, Type.Missing).Delete();
            }
            // delete second one associated with binding
            if (ExcelWorkbookUtilities.IsNameValid(
                Globals.SSAddIn.Application.ActiveWorkbook,
                datadrivenProtection.GetNamedRangeName_CellNumberOfColumns()))
            {
                // The columns link name is deleted only if it is still valid.
                Globals.SSAddIn.Application.Names.Item(
                    datadrivenProtection.GetNamedRangeName_CellNumberOfColumns(), Type.Missing, Type.Missing).Delete();
            }
            // delete third one associated with binding
            if (ExcelWorkbookUtilities.IsNameValid(
                Globals.SSAddIn.Application.ActiveWorkbook,
                datadrivenProtection.GetNamedRangeName_CellNumberOfRows()))
            {
                // The rows link name is deleted only if it is still valid.
                Globals.SSAddIn.Application.Names.Item(
                    datadrivenProtection.GetNamedRangeName_CellNumberOfRows(), Type.Missing, Type.Missing).Delete();
            }
        } // DeleteDataDrivenProtectionNamedRanges()

        /// <summary>
        /// Refresh Cell references from point of named ranges
        /// </summary>
        public static void RefreshCellReferencesFromNamedRanges(this SSDataDrivenColumnProtection datadrivenProtection)
        {
            // Refresh cell references
            datadrivenProtection.CellRangeToProtect =
                "=" + Globals.SSAddIn.Application.Names.Item(
                    datadrivenProtection.GetNamedRangeName_CellRangeToProtect(), Type.Missing, Type.Missing)
                .RefersToRange.Worksheet.Name + "!" +
                Globals.SSAddIn.Application.Names.Item(datadrivenProtection.GetNamedRangeName_CellRangeToProtect(), Type.Missing, Type.Missing).RefersToRange.get_AddressLocal();

            // Each stored reference is rebuilt as "=", the sheet name, "!" and the local address,
            // for example "=Sheet1!$B$2". The name must resolve to a range;
            // AreDataDrivenProtectionReferencesValid checks exactly these three names.
            datadrivenProtection.CellRefNumberOfColumnsToProtect =
                "=" + Globals.SSAddIn.Application.Names.Item(
                    datadrivenProtection.GetNamedRangeName_CellNumberOfColumns(), Type.Missing, Type.Missing)
                .RefersToRange.Worksheet.Name + "!" +
                Globals.SSAddIn.Application.Names.Item(datadrivenProtection.GetNamedRangeName_CellNumberOfColumns(), Type.Missing, Type.Missing).RefersToRange.get_AddressLocal();

            // This builds the rows reference the same way, looking the name up once for the sheet
            // and once for the address.
            datadrivenProtection.CellRefNumberOfRowsToUnprotect =
                        "=" + Globals.SSAddIn.Application.Names.Item(
                            datadrivenProtection.GetNamedRangeName_CellNumberOfRows(), Type.Missing, Type.Missing)
                        .RefersToRange.Worksheet.Name + "!" +
                        Globals.SSAddIn.Application.Names.Item(datadrivenProtection.GetNamedRangeName_CellNumberOfRows(), Type.Missing, Type.Missing).RefersToRange.get_AddressLocal();
        } // RefreshCellReferencesFromNamedRanges()
        
        /// <summary>
        /// Unique name for cell range associated with binding
        /// </summary>
        public static string GetNamedRangeName_CellRangeToProtect(this SSDataDrivenColumnProtection datadrivenProtection)
        {
            // Unique name for cell range associated with binding
            return "SSNamedRange_CellRange_" +
                datadrivenProtection.UniqueID.ToString().Replace(@"-", @"_").Replace(@"{", @"_");
        }

        /// <summary>
        /// Unique name for the cell holding the number of columns to protect
        /// </summary>
        public static string GetNamedRangeName_CellNumberOfColumns(this SSDataDrivenColumnProtection datadrivenProtection)
        {
            // Unique name for cell range associated with binding
            return "SSNamedRange_CellNumberOfColumns_" +
                datadrivenProtection.UniqueID.ToString().Replace(@"-", @"_").Replace(@"{", @"_");
        }

        /// <summary>
        /// Unique name for the cell holding the number of rows to unprotect
        /// </summary>
        public static string GetNamedRangeName_CellNumberOfRows(this SSDataDrivenColumnProtection datadrivenProtection)
        {
            // Unique name for cell range associated with binding
            return "SSNamedRange_CellNumberOfRows_" +
                datadrivenProtection.UniqueID.ToString().Replace(@"-", @"_").Replace(@"{", @"_");
        }
    } // class SSDataDrivenColumnProtectionExtensions
} // namespace
