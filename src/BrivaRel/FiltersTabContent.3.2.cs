using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// FiltersTabContent.cs
    /// This file contains the methods for the main Filters tab of the Designer
    /// </summary>
    public partial class FiltersTabContent : UserControl
    {
        #region _UI_events

        /// <summary>
        /// Triger fires for the column filter value text boxes
        ///
        /// Updates this.lstDesignerFilters with user selections and commits database values
        /// to the spreadsheet upon pressing Enter for the column filter criteria
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtRowFilterSingleValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // KeyChar 13 is the carriage return sent by Enter. No other key commits a column
                // filter value from these text boxes.
                if (e.KeyChar == 13)
                {
                    // Handled stays false, so the text box still gets its normal processing of the
                    // key.
                    e.Handled = false;

                    // The flag is true only while GetColumnFilterDetails runs from an Enter press.
                    // It is cleared right after the call returns.
                    this._bEnterPressed = true;

                    this.GetColumnFilterDetails();

                    // GetColumnFilterDetails catches its own exceptions, so a failed commit still
                    // reaches this reset.
                    this._bEnterPressed = false;
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.UnhandledError_PleaseContactDeveloper);
            }
        }

        /// <summary>
        /// Called when the Enter key is pressed for the column value filter text boxes
        ///
        /// Updates this.lstDesignerFilters with user selections and commits database values
        /// to the spreadsheet upon pressing Enter for the column filter criteria
        /// </summary>
        private void GetColumnFilterDetails()
        {
            try
            {
                //  Ignore update event to avoid multiple events for filter update
                if (this._bIsColumnFilterValuesUpdatedFromCode || this.comboColumnFilterCondition.SelectedItem == null || !this.comboColumnFilterCondition.Enabled)
                {
                    // Nothing is committed while values are being set from code, when no condition
                    // is chosen, or when the condition combo is disabled.
                    return;
                }

                var blIsFilterColumnChanged = true;

                // The selected row's Tag holds the filter ID as a string, set when the row was
                // turned into a filter. A selected row whose Tag is unset, or whose ID is missing
                // from the list, throws here, and the catch below turns that into a warning.
                var filter = this._lstDesignerFilters.Find(x => x.ID.ToString() == this.gvFilter.SelectedRows[0].Tag.ToString());

                // Items in the condition combo are SSDesignerColumnFilterOperator instances, so
                // the cast assumes that combo was filled with them.
                var colFilterOperator = (SSDesignerColumnFilterOperator)this.comboColumnFilterCondition.SelectedItem;

                if (filter.DatabaseColumn != this.comboColumnFilterColumn.SelectedItem.ToString() || filter.ColumnFilterOperator != colFilterOperator)
                {
                    blIsFilterColumnChanged = true;
                }

                // Column, operator and type are written to the filter before any value is checked.
                // If a value helper below returns false, they stay changed, but the grid text and
                // the spreadsheet are not updated.
                filter.DatabaseColumn = this.comboColumnFilterColumn.SelectedItem.ToString();
                filter.ColumnFilterOperator = colFilterOperator;
                filter.Type = DesignerFilterTypes.COLUMN_FILTER;

                // The operator's filter type decides how many values are read and how they are
                // parsed.
                switch (colFilterOperator.ColumnFilterType)
                {
                    //  Double Value Filters (C Between X and Y)
                    case DesignerColumnFilterOperatorType.DoubleValueFilter:

                        switch (colFilterOperator.OperatorKey)
                        {
                            case Constants.DependencyFilterColumnOperatorBetween:
                            case Constants.DependencyFilterColumnOperatorNotBetween:
                                {
                                    // The helpers return false when the entered values are not
                                    // accepted, and the whole commit is then abandoned.
                                    if (this.GetChangedDoubleValue(ref filter, blIsFilterColumnChanged))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            case Constants.DependencyFilterColumnOperatorGreaterThanAndLessThanThis:
                            case Constants.DependencyFilterColumnOperatorLessThanThisOrGreaterThanThis:
                                {
                                    if (this.GetChangedDoubleValue(ref filter, blIsFilterColumnChanged))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            default:
                                {
                                    // Any other double-value operator falls back to reading one
                                    // decimal value.
                                    if (this.GetChangedSingleValue(ref filter, blIsFilterColumnChanged, typeof(decimal).ToString()))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                        }
                        break;

                    //  SingleValueFilter
                    case DesignerColumnFilterOperatorType.SingleValueFilter:

                        switch (colFilterOperator.OperatorKey)
                        {
                            case Constants.DependencyFilterColumnOperatorLessThan:
                            case Constants.DependencyFilterColumnOperatorLessThanOrEqual:

                            case Constants.DependencyFilterColumnOperatorGreaterThan:
                            case Constants.DependencyFilterColumnOperatorGreaterThanOrEqual:

                            case Constants.DependencyFilterColumnOperatorNotEqual:
                            case Constants.DependencyFilterColumnOperatorEquals:
                                {
                                    // Plain comparison operators read one decimal value.
                                    if (this.GetChangedSingleValue(ref filter, blIsFilterColumnChanged, typeof(decimal).ToString()))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }

                            case Constants.DependencyFilterColumnOperatorDateLessThanOrEqual:
                            case Constants.DependencyFilterColumnOperatorDateLessThan:

                            case Constants.DependencyFilterColumnOperatorDateGreaterThanOrEqual:
                            case Constants.DependencyFilterColumnOperatorDateGreaterThan:

                            case Constants.DependencyFilterColumnOperatorDateNotEqual:
                            case Constants.DependencyFilterColumnOperatorDateEquals:
                                {
                                    // Date operators read one value as a DateTime.
                                    if (this.GetChangedSingleValue(ref filter, blIsFilterColumnChanged, typeof(DateTime).ToString()))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }

                            case Constants.DependencyFilterColumnOperatorIntegerLessThan:
                            case Constants.DependencyFilterColumnOperatorIntegerLessThanOrEqual:

                            case Constants.DependencyFilterColumnOperatorIntegerGreaterThan:
                            case Constants.DependencyFilterColumnOperatorIntegerGreaterThanOrEqual:

                            case Constants.DependencyFilterColumnOperatorIntegerNotEqual:
                            case Constants.DependencyFilterColumnOperatorIntegerEquals:
                                {
                                    // Integer operators read one value as an int.
                                    if (this.GetChangedSingleValue(ref filter, blIsFilterColumnChanged, typeof(int).ToString()))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            default:
                                {
                                    // A single-value operator without a case here cannot be
                                    // committed. The catch below shows the could-not-filter
                                    // warning.
                                    throw new Exception(Properties.strings.Exception_SSOperatorNotConfigured);
                                }
                        }
                        break;

                    //  No value fields e.g. 'IS NULL'
                    case DesignerColumnFilterOperatorType.NoValueFilter:
                        // Operators such as IS NULL need no value and go straight to the grid text
                        // and spreadsheet update.
                        break;

                    //  String Value Filter
                    case DesignerColumnFilterOperatorType.TextValueFilter:

                        switch (colFilterOperator.OperatorKey)
                        {
                            case Constants.DependencyFilterColumnOperatorIn:
                            case Constants.DependencyFilterColumnOperatorNotIn:

                            case Constants.DependencyFilterColumnOperatorTextEquals:
                            case Constants.DependencyFilterColumnOperatorTextNotEqual:

                            case Constants.DependencyFilterColumnOperatorDontCare:
                                // These text operators skip the value helper, so the filter keeps
                                // whatever Value1 and Value2 already hold.
                                break;
                            default:
                                //  Equals,  Not Equal and As A String Option
                                if (this.GetChangedSingleValue(ref filter, blIsFilterColumnChanged, typeof(string).ToString()))
                                {
                                    break;
                                }
                                else
                                {
                                    return;
                                }
                        }
                        break;
                }


                //  Gridview shows all the items - make it easier for the user
                this.gvFilter.SelectedRows[0].Cells["Value"].Value = filter.DatabaseColumn + " " + filter.ColumnFilterOperator.OperatorName.ToLower() +
                    ((filter.Value1.Length > 0) ? " '" + filter.Value1 + "'" : "") + ((filter.Value2.Length > 0) ? " '" + filter.Value2 + "' " : "");

                // This is reached only after every needed value was accepted. The row text above
                // reads, for column Amount, operator Between and values 10 and 20: "Amount between
                // '10' '20' ". Value1 and Value2 must be non-null for their Length checks.
                this.UpdateSpreadsheetWithFilterChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.DesignerColumnFilter_CouldNotFilterColumn);
            }
        }

        /// <summary>
        /// Moves the focus back to the column filter column selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkSaveColumnFilter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Focus and Select both return the cursor to the column combo, ready for the next
                // filter.
                this.comboColumnFilterColumn.Focus();
                this.comboColumnFilterColumn.Select();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.ErrorTryingToSaveColumnFilter);
            }
        }

        /// <summary>
        /// Event triggers when the filter type of an entry in the main filter grid view changes
        /// Creates the filter and a new '+ Filter' row if necessary and sets up the GUI for the filter type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                //  Ignore update event to avoid multiple events for filter update
                if (this._bIsFilterGridViewUpdatedFromCode || this.gvFilter.Columns["Type"] == null || e.ColumnIndex != this.gvFilter.Columns["Type"].Index)
                {
                    return;
                }

                if (e.RowIndex >= 0)
                {
                    var sFilterType = this.gvFilter.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                    if (sFilterType != Properties.strings.AddFilter)
                    {
                        // A null Tag means this row was the '+ Filter' row and has no filter
                        // object yet.
                        if (this.gvFilter.SelectedRows[0].Tag == null)
                        {
                            //  Only create the filter here if a filter criterion is actually created
                            var ssDesignerFilter = new SSDesignerFilter { Type = DesignerFilterTypes.NEW_FILTER };

                            // This is raised so that the row added and the Type value set below do
                            // not re-enter this handler or the selection handler.
                            this._bIsFilterGridViewUpdatedFromCode = true;

                            // The ID is stored as a string because GetColumnFilterDetails matches
                            // it with ID.ToString().
                            this.gvFilter.SelectedRows[0].Tag = ssDesignerFilter.ID.ToString();
                            this._lstDesignerFilters.Add(ssDesignerFilter);

                            // A fresh '+ Filter' row is appended so the last grid row is always
                            // the add row. The click and mouse handlers rely on that.
                            var iRowNo = this.gvFilter.Rows.Add();
                            this.gvFilter.Rows[iRowNo].Height = 30;
                            this.gvFilter.Rows[iRowNo].Cells["Type"].Value = Properties.strings.AddFilter;
                            // The add row gets a blank icon, so it shows no delete symbol.
                            this.gvFilter.Rows[iRowNo].Cells["Delete"].Value = Properties.Resources.blank_trash;

                            this._bIsFilterGridViewUpdatedFromCode = false;
                        }
                    }

                    if (sFilterType != Properties.strings.AddFilter)
                    {
                        // Only real filter rows get the trash icon.
                        this.gvFilter.Rows[e.RowIndex].Cells["Delete"].Value = Properties.Resources.trash;
                    }

                    // This also runs when '+ Filter' stays selected, so the editors match that
                    // choice.
                    this.SetupGUIForFilterType(sFilterType);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.ErrorTryingToAddUpdateFiltering);
            }
        }

        /// <summary>
        /// Event triggers when the selected entry in the main filter grid view changes
        /// Sets up the GUI for the filter type of the selected entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_SelectionChanged(object sender, EventArgs e)
        {
            try
            {

                // SelectedRows can be empty after a removal. Selection changes caused by code are
                // skipped.
                if (this.gvFilter.SelectedRows.Count > 0 && !this._bIsFilterGridViewUpdatedFromCode)
                {
                    this.SetupGUIForFilterType(this.gvFilter.SelectedRows[0].Cells["Type"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.ErrorTryingToUpdateFilterResults);
            }
        }

        /// <summary>
        /// Shows a warning when the filter grid view reports a data error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            try
            {
                // Handling DataError replaces the grid's own error dialog with this warning.
                AddinUtilities.ShowWarningMsg(Properties.strings.DesignerColumnFilter_AnErrorOccurred +
                    Environment.NewLine + Environment.NewLine + e.Exception.ToString());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.UIMsg_UnhandledError);
            }

            return;
        }

        /// <summary>
        /// Event fires when a cell is updated, to make click events to change the type of filter to base on
        /// work
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // A combo box cell raises CellValueChanged only after its edit is committed.
                // Committing on dirty makes a Type choice take effect at once rather than when the
                // cell is left.
                if (gvFilter.IsCurrentCellDirty)
                {
                    // Make the trigger happen immediately
                    gvFilter.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.UIMsg_UnhandledError);
            }
        }

        /// <summary>
        /// Event handler fires on a users selection of the delete button for when the user clicks delete for a filter criteria
        /// sets up the GUI accordingly to the remaining filter criteria left remaining and updates the spreadsheet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Header clicks give RowIndex -1. Only the Delete column removes filters.
                if (e.RowIndex < 0 || e.ColumnIndex != this.gvFilter.Columns["Delete"].Index)
                {
                    //  Not a valid cell
                    return;
                }

                //  Does nothing when the user selects x to remove the '+ Filter' option
                if (e.RowIndex == this.gvFilter.Rows.Count - 1)
                {
                    // The last row is always the '+ Filter' row, which has no filter to remove.
                    return;
                }

                if (MessageBox.Show(Properties.strings.DesignerColumnFilter_AreYouSureYouWishToRemoveThisFilter,
                    Properties.strings.DesignerColumnFilter_RemoveFilter,
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The filter is found by its index in the list, so the list order must match
                    // the grid row order for every row but the add row.
                    var intRemovedRecords = this._lstDesignerFilters.RemoveAll(x => x.ID == this._lstDesignerFilters[e.RowIndex].ID);

                    // The grid row is removed after the list entry, keeping both in step.
                    this.gvFilter.Rows.RemoveAt(e.RowIndex);

                    //  Get the actual control to the ResetText when text changes do NOT happen because for example
                    //  the value is taken as being the same text
                    this.comboColumnFilterColumn.ResetText();
                    this.comboColumnFilterCondition.ResetText();
                    // The editors are cleared so the removed filter's values do not carry over
                    // into whichever row is selected next.
                    this.txtCustomWHERE.Text = "";
                    this.txtFilterDoubleValue1.Text = "";
                    this.txtFilterDoubleValue2.Text = "";
                    this.txtColumnFilterSingleValue.Text = "";

                    // If a row is still selected, the editors are set up for it. With none
                    // selected, both editor groups are hidden.
                    if (this.gvFilter.SelectedRows.Count > 0)
                    {
                        this.SetupGUIForFilterType(this.gvFilter.SelectedRows[0].Cells["Type"].Value.ToString());
                    }
                    else
                    {
                        this.grColumnFilter.Visible = false;
                        this.grCustomWHERE.Visible = false;
                    }

                    // The spreadsheet is written once the filter is gone from both the list and
                    // the grid.
                    this.UpdateSpreadsheetWithFilterChanges();

                    //  Update the filter workpane vars to reflect changes
                    //  Update the main filter panel to reflect changes
                    var ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                    var importFilterControl = ssWorkbook.GetImportFilterControl(true);
                    // The filter control may be null, and in that case the tree refresh is
                    // skipped.
                    importFilterControl?.ShowTreeFiltersInUseByWorksheet(ssWorkbook);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.DesignerColumnFilter_ErrorTryingToRemoveFilter);
            }
        }

        /// <summary>
        /// Event triggers when a user moves the mouse over a filter criteria
        /// changes the point to a hand when the cursor hovers above the trash icon
        /// to make the delete event more user friendly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Row headers (ColumnIndex -1), column headers and the '+ Filter' row never get
                // the hand cursor.
                if (e.ColumnIndex < 0 || e.RowIndex < 0 || e.RowIndex == this.gvFilter.Rows.Count - 1)
                {
                    //  Not a valid cell
                    return;
                }

                if (this.gvFilter.Columns["Delete"] != null && e.ColumnIndex == this.gvFilter.Columns["Delete"].Index)
                {
                    this.gvFilter.Cursor = Cursors.Hand;
                }
                else
                {
                    this.gvFilter.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.ErrorOccurredOnFilterColumnHovering);
            }
        }

        /// <summary>
        /// Event triggers when a user moves the mouse away from the filter field 
        /// so that the cursor changes back again to its original state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFilter_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The cursor is reset on leaving any cell, because CellMouseMove does not run for
                // cells it skips.
                this.gvFilter.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.strings.ErrorOccurredOnFilterColumnHovering);
            }
        }
        #endregion

    }
}
