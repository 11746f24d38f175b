/*
 * Edits the designer filters shown in the gvFilter grid and in the column-filter editor beside it.
 * Pressing Enter in the single-value box, or leaving it, copies the chosen column, operator and
 * values into the filter tied to the selected row, rewrites that row's summary and pushes the
 * change to the spreadsheet. Grid events keep the rows and _lstDesignerFilters in step: picking a
 * type on the trailing "NewFilter" row creates a filter, tags the row with its ID and appends a
 * new placeholder row, while a trash click removes both row and filter. The
 * _bIsFilterGridViewUpdatedFromCode and _bIsColumnFilterValuesUpdatedFromCode flags mark
 * programmatic changes so the handlers ignore them. Each handler catches every exception, logs it
 * and shows a warning by message key.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using System.Runtime.InteropServices;
using System.Reflection;
using BrivaRel.Properties;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        /// <summary>
        /// Commits the editor when focus leaves the box, so a value typed without pressing Enter
        /// still reaches the filter.
        /// </summary>
        private void txtRowFilterSingleValue_Leave(object sender, EventArgs e)
        {
            try
            {
                GetColumnFilterDetails();
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9002");
            }
        }

        private void txtRowFilterSingleValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Character 13 is the carriage return sent by Enter; marking it handled keeps the
                // text box from processing the key itself.
                if (e.KeyChar == (char)13)
                {
                    e.Handled = true;
                    // _bEnterPressed is true only for the length of this call, so code reached
                    // from GetColumnFilterDetails can tell an Enter commit from a Leave commit;
                    // GetColumnFilterDetails catches its own exceptions, so the reset below is
                    // reached.
                    _bEnterPressed = true;
                    GetColumnFilterDetails();
                    _bEnterPressed = false;
                }
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9003");
            }
        }

        /// <summary>
        /// Runs only for user edits, with an operator chosen and the condition combo enabled. The
        /// filter is found by comparing each ID's string form with the selected row's Tag. If no
        /// filter matches, the null reference lands in the catch below and warning 9004 is shown.
        /// </summary>
        private void GetColumnFilterDetails()
        {
            try
            {
                if (!_bIsColumnFilterValuesUpdatedFromCode && comboColumnFilterCondition.SelectedItem != null && comboColumnFilterCondition.Enabled)
                {
                    var bFilterUpdated = false;
                    SSDesignerFilter designerFilter = _lstDesignerFilters.Find(x => x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString());
                    var filterOperator = (SSDesignerColumnFilterOperator)comboColumnFilterCondition.SelectedItem;
                    // The object casts make this a reference comparison, so a different operator
                    // instance counts as a change even if its key is the same; the result is
                    // handed to the value readers below.
                    if (designerFilter.DatabaseColumn != comboColumnFilterColumn.SelectedItem.ToString() || (object)designerFilter.ColumnFilterOperator != (object)filterOperator)
                    {
                        bFilterUpdated = true;
                    }
                    designerFilter.DatabaseColumn = comboColumnFilterColumn.SelectedItem.ToString();
                    designerFilter.ColumnFilterOperator = filterOperator;
                    designerFilter.Type = DesignerFilterTypes.ColumnFilter;
                    // The operator type decides how many values are read and as which type.
                    // Operators that take no value leave Value1 and Value2 untouched. A value
                    // reader that returns false ends the method before the row summary and the
                    // spreadsheet are updated.
                    switch (filterOperator.ColumnFilterType)
                    {
                        case DesignerColumnFilterOperatorType.NumberFilter:
                            switch (filterOperator.OperatorKey)
                            {
                                case "IsNull":
                                case "IsNotNull":
                                    // No changes, so do nothing
                                    break;
                                case "Between":
                                case "IsNotBetween":
                                    if (!GetChangedDoubleValue(ref designerFilter, bFilterUpdated))
                                        return;
                                    break;
                                default:
                                    // Single number values are read as decimal.
                                    if (!GetChangedSingleValue(ref designerFilter, bFilterUpdated, typeof(decimal).ToString()))
                                        return;
                                    break;
                            }
                            break;
                        case DesignerColumnFilterOperatorType.TextFilter:
                            switch (filterOperator.OperatorKey)
                            {
                                case "IsNull":
                                case "IsNotNull":
                                case "IsEmpty":
                                case "IsNotEmpty":
                                    // No changes, so do nothing
                                    break;
                                default:
                                    if (!GetChangedSingleValue(ref designerFilter, bFilterUpdated, typeof(string).ToString()))
                                        return;
                                    break;
                            }
                            break;
                        // Date operators fall into four groups: those that take no value here,
                        // Between pairs that take two values, comparison and text-like operators
                        // that take one DateTime value, and the Is_InLast-style operators that
                        // take one int. Any other key throws, which the catch below reports as
                        // warning 9004.
                        case DesignerColumnFilterOperatorType.DateFilter:
                            switch (filterOperator.OperatorKey)
                            {
                                case "IsNull":
                                case "IsNotNull":
                                case "Begins":
                                case "In":
                                case "Is":
                                case "Not_Begins":
                                case "Not_In":
                                case "Not_Is":
                                    // No changes, so do nothing
                                    break;
                                case "Between":
                                case "IsNotBetween":
                                    if (!GetChangedDoubleValue(ref designerFilter, bFilterUpdated))
                                        return;
                                    break;
                                case "=":
                                case ">":
                                case ">=":
                                case "<":
                                case "<=":
                                case "Contains":
                                case "Not_Contains":
                                case "Ends":
                                case "Not_Ends":
                                case "Not_IsMaximised":
                                    if (!GetChangedSingleValue(ref designerFilter, bFilterUpdated, typeof(DateTime).ToString()))
                                        return;
                                    break;
                                case "BetweenDates":
                                case "Not_BetweenDates":
                                case "Is_InLast":
                                case "Not_InLast":
                                case "Is_InNext":
                                case "Not_InNext":
                                    if (!GetChangedSingleValue(ref designerFilter, bFilterUpdated, typeof(int).ToString()))
                                        return;
                                    break;
                                default:
                                    throw new Exception("Unrecognised filter type found");
                            }
                            break;
                        case DesignerColumnFilterOperatorType.NotApplicable:
                        default:
                            break;
                    }
                    // Example: column Price, operator name "Is Between", Value1 "10" and Value2
                    // "20" give "[Price] is between '10' and '20'". An empty Value2 drops the
                    // "and" part, and empty values on both drop all quotes. Both values must be
                    // non-null, because Length is read.
                    gvFilter.SelectedRows[0].Cells["FilterDetails"].Value = "[" + designerFilter.DatabaseColumn + "] " + designerFilter.ColumnFilterOperator.OperatorName.ToLower() + (designerFilter.Value1.Length > 0 ? " '" + designerFilter.Value1 + "'" : "") + (designerFilter.Value2.Length > 0 ? " and '" + designerFilter.Value2 + "'" : "");
                    UpdateSpreadsheetWithFilterChanges();
                }
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9004");
            }
        }

        /// <summary>
        /// When the value box has focus, moving focus to the column combo raises that box's Leave
        /// event, which commits the edited values.
        /// </summary>
        private void lnkSaveColumnFilter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                comboColumnFilterColumn.Focus();
                comboColumnFilterColumn.Select();
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9005");
            }
        }

        private void gvFilter_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Reacts only to user edits in the Type column of a real row; header events have
                // RowIndex -1.
                if (!_bIsFilterGridViewUpdatedFromCode && gvFilter.Columns["Type"] != null && e.ColumnIndex == gvFilter.Columns["Type"].Index && e.RowIndex >= 0)
                {
                    var cellValue = gvFilter.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                    // Mono's combo cell commits the shown name ("Column Filter"), not its key: the key is put back.
                    ComboBoxFilterType shownType = _lstComboBoxFilterTypes.Find(x => x.FilterTypeName == cellValue);
                    if (shownType != null)
                    {
                        // The flag stops writing the key back from re-entering this handler.
                        _bIsFilterGridViewUpdatedFromCode = true;
                        gvFilter.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = cellValue = shownType.FilterTypeKey;
                        _bIsFilterGridViewUpdatedFromCode = false;
                    }
                    // Check row isnt the add new row
                    if (cellValue != "NewFilter")
                    {
                        // Check this is a new row that has been added and add the object to the lists of objects for tracking/processing
                        if (gvFilter.SelectedRows[0].Tag == null)
                        {
                            // A new filter starts as CustomWHERE; GetColumnFilterDetails switches
                            // it to ColumnFilter once column values are saved. The row's Tag holds
                            // the ID as a string, matching the string comparisons used elsewhere.
                            SSDesignerFilter filter = new SSDesignerFilter() { Type = DesignerFilterTypes.CustomWHERE };
                            _bIsFilterGridViewUpdatedFromCode = true;
                            gvFilter.SelectedRows[0].Tag = filter.ID.ToString();
                            _lstDesignerFilters.Add(filter);
                            // The appended row restores the trailing "NewFilter" placeholder. Its
                            // blank trash icon, together with the last-row checks in CellClick and
                            // CellMouseMove, makes it undeletable.
                            int iAddedRow = gvFilter.Rows.Add();
                            gvFilter.Rows[iAddedRow].Height = 30;
                            gvFilter.Rows[iAddedRow].Cells["Type"].Value = "NewFilter";
                            gvFilter.Rows[iAddedRow].Cells["RemoveFilter"].Value = Resources.blank_trash;
                            _bIsFilterGridViewUpdatedFromCode = false;
                        }
                    }
                    // Load GUI with correct filter type, blank values for edited filter rows and "new" rul when adding filters
                    if (cellValue != "NewFilter")
                        gvFilter.Rows[e.RowIndex].Cells["RemoveFilter"].Value = Resources.trash;
                    // Runs for the placeholder as well, so choosing "NewFilter" still sets up the
                    // editor.
                    SetupGUIForFilterType(cellValue);
                }
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9006");
            }
        }

        private void gvFilter_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (gvFilter.SelectedRows.Count > 0 && !_bIsFilterGridViewUpdatedFromCode)
                {
                    // Reloads the editor for the newly selected row. Selection changes made from
                    // code, such as adding rows, are skipped. The row's Type cell must have a
                    // value.
                    SetupGUIForFilterType(gvFilter.SelectedRows[0].Cells["Type"].Value.ToString());
                }
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9009");
            }
        }

        private void gvFilter_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            try
            {
                // Handling DataError stops the grid's own error dialog; the grid's exception text
                // is appended after the message key instead.
                AddinUtilities.ShowWarningMsg("FilterControlMessages9011" + Environment.NewLine + Environment.NewLine + e.Exception.ToString());
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9012");
            }
        }

        private void gvFilter_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Committing right away makes a combo-cell choice raise CellValueChanged at once,
                // not only when the cell loses focus.
                if (gvFilter.IsCurrentCellDirty)
                    gvFilter.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9013");
            }
        }

        private void gvFilter_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Check this is the remove_column column
                if (e.RowIndex >= 0 && e.ColumnIndex == gvFilter.Columns["RemoveFilter"].Index)
                {
                    // The last row is the "NewFilter" placeholder, so a click on its trash cell
                    // does nothing.
                    if (e.RowIndex == gvFilter.Rows.Count - 1)
                        return;
                    // Confirm delete
                    if (MessageBox.Show("Are you sure you wish to delete this filter?", "Delete filter?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // Every filter whose ID matches the clicked row's Tag is removed.
                        int iRemovedCount = _lstDesignerFilters.RemoveAll(x => x.ID.ToString() == gvFilter.Rows[e.RowIndex].Tag.ToString());
                        // After the filter and its row are gone, the editor fields are cleared so
                        // they no longer show the removed filter's values.
                        gvFilter.Rows.RemoveAt(e.RowIndex);
                        comboColumnFilterColumn.ResetText();
                        comboColumnFilterCondition.ResetText();
                        txtCustomWHERE.Text = "";
                        txtFilterDoubleValue1.Text = "";
                        txtFilterDoubleValue2.Text = "";
                        txtColumnFilterSingleValue.Text = "";
                        // If a row is still selected, the editor is rebuilt for it; otherwise both
                        // editor groups are hidden, because no filter is left to edit.
                        if (gvFilter.SelectedRows.Count > 0)
                        {
                            SetupGUIForFilterType(gvFilter.SelectedRows[0].Cells["Type"].Value.ToString());
                        }
                        else
                        {
                            grColumnFilter.Visible = false;
                            grCustomWHERE.Visible = false;
                        }
                        // The spreadsheet is updated first, so the in-use tree refreshed next
                        // reflects the removal.
                        UpdateSpreadsheetWithFilterChanges();
                        // Update the filter tree to see which filters are in use
                        SSWorkbook wb = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                        // With false passed, the import filter control may come back null; the
                        // null-conditional call below then skips the tree refresh.
                        SelectImportDataFilter importFilterControl = wb.GetImportFilterControl(false);
                        importFilterControl?.ShowTreeFiltersInUseByWorksheet(wb);
                    }
                }
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9014");
            }
        }

        private void gvFilter_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Header cells have index -1, and the placeholder row is skipped, so the cursor
                // stays as it was on those cells.
                if (e.ColumnIndex < 0 || e.RowIndex < 0 || e.RowIndex == gvFilter.Rows.Count - 1)
                    return;
                // Shows the hand cursor only over trash cells, which CellClick treats as delete
                // buttons.
                if (gvFilter.Columns["RemoveFilter"] != null && e.ColumnIndex == gvFilter.Columns["RemoveFilter"].Index)
                    gvFilter.Cursor = Cursors.Hand;
                else
                    gvFilter.Cursor = Cursors.Default;
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9015");
            }
        }

        private void gvFilter_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Resets the cursor on leaving a cell, so the hand does not stay after the mouse
                // leaves a trash cell.
                gvFilter.Cursor = Cursors.Default;
            }
            catch (Exception generatedExceptionName)
            {
                AddinUtilities.HandleError(generatedExceptionName.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("FilterControlMessages9016");
            }
        }
    }
}
