/*
 * Event handlers for a dialog where the user picks a table from a two-level tree, with databases
 * at level 0 and tables at level 1, then views and edits its columns in a grid. Before another
 * table is selected, the grid is compared with the loaded column data in _columnsOnServer and in
 * each row's Tag, and the user confirms before edits are dropped. AfterSelect then resets the
 * label, grid and validation list, stores the chosen names and starts GetColumnsAsync. Two filter
 * boxes switch between gray placeholder text and real input through active flags; typing stores
 * lowercased text and rebuilds the tree, and picShowDBFilter resets both and reselects the
 * remembered table. Grid handlers add or delete rows, rerun ValidateColumnsTable into
 * lboValidationErrors, and keep the length and identity controls in step with the chosen column
 * type, while every handler logs and shows a warning on any exception instead of letting it
 * escape.
 */
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        #region events
        /// <summary>
        /// Handle the BeforeSelect of the tvDatabaseAndTables control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvDatabaseAndTables_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // Only table nodes are checked; selecting a database node is never cancelled here,
                // and AfterSelect ignores it.
                if (e.Node.Level == 1)
                {
                    // The label holds "database.table" for the table now shown, so reselecting
                    // that same table skips the check because nothing would be lost.
                    if (e.Node.Parent.Text + "." + e.Node.Text != lblDatabaseAndTable.Text)
                    {
                        bool isDataModified = false;

                        // check if we have rows in the table and none on the server
                        if (_columnsOnServer.Count != gvTableColumns.Rows.Count)
                        {
                            // A count mismatch counts as a change only when the grid has rows: 3
                            // columns on the server and 4 rows flags it, while 3 on the server and
                            // 0 rows falls through to the row loop, which then has nothing to
                            // compare.
                            if (gvTableColumns.Rows.Count != 0)
                            {
                                isDataModified = true;
                            }
                        }

                        // When the counts match, each row is compared with the column info stored
                        // in its Tag when it was loaded.
                        if (!isDataModified)
                        {
                            foreach (DataGridViewRow dgr in gvTableColumns.Rows)
                            {
                                // A row without a Tag was added in the dialog rather than loaded,
                                // so it is treated as unsaved.
                                if (dgr.Tag == null)
                                {
                                    isDataModified = true;
                                    break;
                                }

                                DatabaseColumnInfo dci = (DatabaseColumnInfo)dgr.Tag;

                                // Reads the row's current cell values back through
                                // GetDatabaseColumnInfoFromGrid and compares them with the stored
                                // info; the first difference ends the scan.
                                if (!TableEditorManager.IsDatabaseColumnInfoEqual(GetDatabaseColumnInfoFromGrid(dgr), dci))
                                {
                                    isDataModified = true;
                                    break;
                                }
                            }
                        }

                        if (isDataModified)
                        {
                            string msg = @"You have unsaved columns in your table. If you change table, your unsaved data will be lost. Are you sure you want to continue?";

                            // Any answer but Yes cancels the selection, so the current table and
                            // grid stay and AfterSelect does not run for the new node.
                            if (MessageBox.Show(this, msg, @"Unsaved Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the AfterSelect of the tvDatabaseAndTables control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvDatabaseAndTables_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Returning here changes no state, so the grid keeps showing the previously
                // selected table.
                if (e.Node.Level == 0)
                {
                    // don't allow databases to be selected
                    return;
                }

                if (e.Node.Level == 1)
                {
                    // Uses the same "database.table" text as BeforeSelect; a match means the table
                    // is already loaded, so nothing is reloaded.
                    if (e.Node.Parent.Text + "." + e.Node.Text == lblDatabaseAndTable.Text)
                    {
                        // avoid the spam
                        return;
                    }
                }

                // disable the tree until we retrieve the data
                tvDatabaseAndTables.Enabled = false;

                // update the tables tag
                lblDatabaseAndTable.Tag = e.Node.Parent.Text;

                // update the table name
                lblDatabaseAndTable.Text = e.Node.Parent.Text + "." + e.Node.Text;

                // The list is hidden and reduced to one informational note; later handlers clear
                // it before adding errors and show it only when validation reports something.
                lboValidationErrors.Visible = false;
                lboValidationErrors.Items.Clear();
                int itemAdded = lboValidationErrors.Items.Add(@"Please note, all changes will be saved only after the table structure is modified.");

                // clear all the columns
                gvTableColumns.Rows.Clear();

                // Adding and deleting columns is possible only once a table has been selected.
                lnkAddColumn.Enabled = true;
                lnkDeleteColumn.Enabled = true;

                // store this for filter
                selectedNode = e.Node.Text;
                // Both texts are kept so picShowDBFilter_Click can find this table again after a
                // filter rebuilds the tree. The table name passed on drops the node Tag's text
                // plus a dot, e.g. Tag "dbo" and text "dbo.Orders" give "Orders". In this method
                // only the catch block turns the tree back on.
                selectedParentNode = e.Node.Parent.Text;

                // load the columns
                GetColumnsAsync(e.Node.Parent.Text, e.Node.Tag.ToString(), e.Node.Text.Replace(e.Node.Tag.ToString() + ".", ""));
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");

                // enable the tree
                tvDatabaseAndTables.Enabled = true;
            }
        }

        /// <summary>
        /// Handle the Enter of the txtDatabaseFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDatabaseFilter_Enter(object sender, EventArgs e)
        {
            try
            {
                // The flag tells whether the box holds its placeholder; on first entry the
                // placeholder is cleared and the normal text color restored, while entering a box
                // that already holds real input leaves it alone.
                if (!_isDatabaseFilterActive)
                {
                    _isDatabaseFilterActive = true;
                    txtDatabaseFilter.Text = "";
                    txtDatabaseFilter.ForeColor = System.Drawing.SystemColors.ControlText;
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the KeyUp of the txtDatabaseFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDatabaseFilter_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Filtering only runs while the box holds real input, so the placeholder is never
                // applied as a filter. Comparing lowercased text means keys that change nothing,
                // such as arrows or a change of case only, do not rebuild the tree.
                if (_isDatabaseFilterActive)
                {
                    if (_currentDatabaseFilter != txtDatabaseFilter.Text.ToLower())
                    {
                        _currentDatabaseFilter = txtDatabaseFilter.Text.ToLower();
                        PopulateDatabaseTreeView();
                    }
                }

                // view the refresh filter button
                if (txtDatabaseFilter.Text.Length > 0)
                {
                    // The refresh button appears as soon as the database box has any text.
                    if (!picShowDBFilter.Visible)
                    {
                        picShowDBFilter.Visible = true;
                    }
                }

                // hide the refresh filter button
                if (txtDatabaseFilter.Text.Length == 0)
                {
                    // Hides the button only when both boxes are empty; this test checks the table
                    // box for empty text only, while the Leave handlers also accept its
                    // placeholder.
                    if (txtTableFilter.Text.Length == 0 && picShowDBFilter.Visible)
                    {
                        picShowDBFilter.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the Leave of the txtDatabaseFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDatabaseFilter_Leave(object sender, EventArgs e)
        {
            try
            {
                // Empty text, or text equal to the placeholder, restores the gray placeholder and
                // turns the database filter off; the stored filter value is left as it is.
                if (txtDatabaseFilter.Text.Length == 0 || txtDatabaseFilter.Text == "-- database filter --")
                {
                    txtDatabaseFilter.ForeColor = System.Drawing.Color.DarkGray;
                    txtDatabaseFilter.Text = "-- database filter --";
                    _isDatabaseFilterActive = false;

                    // The button hides only if the other box is also empty or showing its own
                    // placeholder.
                    if ((txtTableFilter.Text.Length == 0 || txtTableFilter.Text == "-- table filter --") && picShowDBFilter.Visible)
                    {
                        picShowDBFilter.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the Enter of the txtTableFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTableFilter_Enter(object sender, EventArgs e)
        {
            try
            {
                // Same placeholder handling as the database box: the first entry clears the gray
                // text and turns the table filter on.
                if (!_isTableFilterActive)
                {
                    _isTableFilterActive = true;
                    txtTableFilter.Text = "";
                    txtTableFilter.ForeColor = System.Drawing.SystemColors.ControlText;
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the KeyUp of the txtTableFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTableFilter_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Rebuilds the tree only when the lowercased table filter text really changed, and
                // only while the box holds real input.
                if (_isTableFilterActive)
                {
                    if (_currentTableFilter != txtTableFilter.Text.ToLower())
                    {
                        _currentTableFilter = txtTableFilter.Text.ToLower();
                        PopulateDatabaseTreeView();
                    }
                }

                // view the refresh filter button
                if (txtTableFilter.Text.Length > 0)
                {
                    // This handler has no branch that hides the button when the text becomes
                    // empty; hiding happens in the Leave handlers or on a button click.
                    if (!picShowDBFilter.Visible)
                    {
                        picShowDBFilter.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the Leave of the txtTableFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTableFilter_Leave(object sender, EventArgs e)
        {
            try
            {
                // Empty or placeholder text puts the gray placeholder back and turns the table
                // filter off without rebuilding the tree.
                if (txtTableFilter.Text.Length == 0 || txtTableFilter.Text == "-- table filter --")
                {
                    txtTableFilter.ForeColor = System.Drawing.Color.DarkGray;
                    txtTableFilter.Text = "-- table filter --";
                    _isTableFilterActive = false;

                    // As in the database box's Leave handler, the button hides only when the other
                    // box is empty or holds its placeholder too.
                    if ((txtDatabaseFilter.Text.Length == 0 || txtDatabaseFilter.Text == "-- database filter --") && picShowDBFilter.Visible)
                    {
                        picShowDBFilter.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the Click of the picShowDBFilter control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picShowDBFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens unless at least one box holds real input.
                if (_isDatabaseFilterActive || _isTableFilterActive)
                {
                    // deactivate both filters
                    _isDatabaseFilterActive = false;
                    _isTableFilterActive = false;

                    // reset the filters
                    txtDatabaseFilter.ForeColor = System.Drawing.Color.DarkGray;
                    txtDatabaseFilter.Text = "-- database filter --";
                    txtTableFilter.ForeColor = System.Drawing.Color.DarkGray;
                    txtTableFilter.Text = "-- table filter --";

                    // The stored filters become the lowercased placeholder strings, not empty
                    // strings, and the tree rebuild below works from these values.
                    _currentDatabaseFilter = txtDatabaseFilter.Text.ToLower();
                    _currentTableFilter = txtTableFilter.Text.ToLower();

                    // update the tree
                    PopulateDatabaseTreeView();

                    // hide refresh button
                    picShowDBFilter.Visible = false;

                    // focus on the tree
                    bool focus = tvDatabaseAndTables.Focus();

                    // select the node
                    if (selectedParentNode != null && selectedNode != null)
                    {
                        // Reselects only when nothing is selected or a database node is.
                        // Nodes.Find matches node Name keys, not Text, so the table is found only
                        // if its node Names equal the stored texts; with no match the selection is
                        // set to null.
                        if (tvDatabaseAndTables.SelectedNode == null || tvDatabaseAndTables.SelectedNode.Parent == null)
                        {
                            TreeNode parentNode = tvDatabaseAndTables.Nodes.Find(selectedParentNode, false).FirstOrDefault();
                            // Setting SelectedNode raises BeforeSelect and AfterSelect; when this
                            // is the table in the label, both see matching text and leave the grid
                            // untouched.
                            tvDatabaseAndTables.SelectedNode = parentNode != null ? parentNode.Nodes.Find(selectedNode, false).FirstOrDefault() : null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Microsoft Excel was unable to perform the requested action.");
            }
        }

        /// <summary>
        /// Handle the LinkClicked of the lnkAddColumn control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkAddColumn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Validation runs on the rows as they are before the blank row is added.
                string columnErrors = ValidateColumnsTable(true);

                int i = gvTableColumns.Rows.Add(new DataGridViewRow());
                // The new row is marked new with the string "True" and gets no Tag, which
                // BeforeSelect counts as unsaved.
                gvTableColumns.Rows[i].Cells[@"dgvcIsNewColumn"].Value = true.ToString();
                gvTableColumns.Rows[i].Selected = true;
                gvTableColumns.CurrentCell = gvTableColumns.Rows[i].Cells[@"dgvcColumnName"];
                gvTableColumns.Rows[i].Cells[@"dgvcColumnName"].Selected = true;
                // Puts the name cell into edit mode and scrolls so the new row is the first one
                // visible.
                bool focused = gvTableColumns.BeginEdit(true);
                gvTableColumns.FirstDisplayedScrollingRowIndex = i;

                // The identity box is enabled for every new row.
                chkIdentity.Enabled = true;

                // reset identity field
                if (chkIdentity.Checked)
                {
                    // The handler is detached while the box is unchecked for the new row, so
                    // chkIdentity_CheckedChanged does not run for this reset, then attached again.
                    chkIdentity.CheckedChanged -= chkIdentity_CheckedChanged;
                    chkIdentity.Checked = false;
                    chkIdentity.CheckedChanged += chkIdentity_CheckedChanged;
                }

                // Errors found before the add replace the list contents as a single item.
                if (columnErrors.Length > 0)
                {
                    lboValidationErrors.Items.Clear();
                    lboValidationErrors.Items.Add(columnErrors);
                    lboValidationErrors.Visible = true;
                }
                else
                {
                    lboValidationErrors.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to add new column.");
            }
        }

        /// <summary>
        /// Handle the LinkClicked of the lnkDeleteColumn control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkDeleteColumn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Only the first selected row is removed, even when several are selected.
                if (gvTableColumns.SelectedRows.Count > 0)
                {
                    DataGridViewRow dgr = gvTableColumns.SelectedRows[0];
                    gvTableColumns.Rows.Remove(dgr);

                    // Validation runs after the removal, so the result covers only the remaining
                    // rows.
                    string columnErrors = ValidateColumnsTable(false);
                    if (columnErrors.Length > 0)
                    {
                        lboValidationErrors.Items.Clear();
                        int itemAdded = lboValidationErrors.Items.Add(columnErrors);
                        lboValidationErrors.Visible = true;
                    }
                    else
                    {
                        lboValidationErrors.Visible = false;
                    }
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("No column is selected.");
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to delete selected column.");
            }
        }

        /// <summary>
        /// Handle the CellValueChanged of the gvTableColumns control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvTableColumns_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // check if the column type cell was changed
                if (gvTableColumns.Columns[e.ColumnIndex].Name == @"dgvcColumnType")
                {
                    // validate the column
                    DatabaseColumnTypes sqlType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), gvTableColumns.Rows[e.RowIndex].Cells[@"dgvcColumnType"].Value.ToString());

                    // The cell text is parsed by name into DatabaseColumnTypes; an empty cell or a
                    // name that is not a member throws and ends in the catch. The parsed type then
                    // sets the row's length cell.
                    UpdateLengthColumnValue(sqlType, e.RowIndex);
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to perform requested field evaluation, unexpected error occured.");
            }
        }

        /// <summary>
        /// Handle the EditingControlShowing of the gvTableColumns control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvTableColumns_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            try
            {
                // edit dropdown
                if (gvTableColumns.Columns[gvTableColumns.CurrentCell.ColumnIndex].Name == @"dgvcColumnType")
                {

                    // The editor background is set to the grid's default so the dropdown matches
                    // the other cells while editing.
                    e.CellStyle.BackColor = gvTableColumns.DefaultCellStyle.BackColor;

                    if (e.Control is DataGridViewComboBoxEditingControl)
                    {
                        DataGridViewComboBoxEditingControl dcmb = (DataGridViewComboBoxEditingControl)e.Control;

                        // The grid reuses its editing control and this event fires each time
                        // editing starts, so removing before adding keeps exactly one
                        // subscription.
                        dcmb.SelectedIndexChanged -= ColumnDataType_SelectedIndexChanged;
                        dcmb.SelectedIndexChanged += ColumnDataType_SelectedIndexChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to perform requested field evaluation, unexpected error occured.");
            }
        }

        /// <summary>
        /// Handle the CellLeave of the gvTableColumns control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvTableColumns_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                string columnErrors = ValidateColumnsTable(false);
                // This handler only clears the list when validation passes; showing new errors is
                // left to RowLeave and the add and delete handlers.
                if (columnErrors.Length == 0)
                {
                    lboValidationErrors.Items.Clear();
                    lboValidationErrors.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to perform validation, unexpected error occured.");
            }
        }

        /// <summary>
        /// Handle the RowLeave of the gvTableColumns control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvTableColumns_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The index of the row being left is checked against the row count, and validation
                // is skipped when it is no longer within the grid's rows.
                int i = gvTableColumns.CurrentCell.RowIndex;

                if (gvTableColumns.Rows.Count > i)
                {
                    string columnErrors = ValidateColumnsTable(false);

                    if (columnErrors.Length > 0)
                    {
                        lboValidationErrors.Items.Clear();
                        int itemAdded = lboValidationErrors.Items.Add(columnErrors);
                        lboValidationErrors.Visible = true;
                    } else {
                        // With no errors, the list is hidden but keeps its previous items.
                        lboValidationErrors.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to perform validation, unexpected error occured.");
            }
        }

        /// <summary>
        /// Handle the SelectedIndexChanged of the ColumnDataType control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The sender is the shared editing control wired up in EditingControlShowing. This
                // runs while the user is still choosing, before the cell value is committed, so
                // length and identity update at once; CellValueChanged repeats the length update
                // when the value is committed.
                DataGridViewComboBoxEditingControl comboBox = (DataGridViewComboBoxEditingControl)sender;

                // validate the column
                DatabaseColumnTypes sqlType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), comboBox.SelectedItem.ToString());

                // update length field
                UpdateLengthColumnValue(sqlType, gvTableColumns.CurrentCell.RowIndex);

                // update identity checkbox
                UpdateIdentityCheckbox(sqlType, gvTableColumns.CurrentCell.RowIndex);
            }
            catch (Exception ex)
            {
                // log
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // warn
                AddinUtilities.ShowWarningMsg("Unable to perform requested field evaluation, unexpected error occured.");
            }
        }
        #endregion
    }
}
