/*
 * Handles the events of a dialog where the user picks a table from a two-level tree, edits its
 * columns in a grid, and filters the tree by database and table name. Before a different table is
 * selected, each grid row is compared with the column metadata stored in its Tag, and the user is
 * asked before edits are thrown away; after selection the grid is cleared and RetrieveTableColumns
 * loads the new columns. Both filter boxes show a grey placeholder while inactive, keep
 * lower-cased text in _currentDatabaseFilter and _currentTableFilter, and rebuild the tree through
 * PopulateDatabaseTreeView; picShowDBFilter resets both and reselects the remembered table. Grid
 * handlers rerun ValidateColumnsTable and show its message in lboValidationErrors, and data-type
 * changes refresh length and identity settings. Each handler catches any exception, logs it
 * through HandleError and shows a warning.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Reflection;
using System.Linq;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
        /// <summary>
        /// Runs before the tree selection moves, so setting e.Cancel keeps the current table and
        /// its unsaved grid edits; only table nodes at level 1 are checked, and database nodes at
        /// level 0 pass with no prompt.
        /// </summary>
        private void tvDatabaseAndTables_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                if (e.Node.Level == 1)
                {
                    // The label holds "database.schema.table" for the table now loaded. A match means
                    // the same table was reselected, which reloads nothing and needs no prompt.
                    if (e.Node.Parent.Text + "." + e.Node.Text != lblDatabaseAndTable.Text)
                    {
                        bool tableChanged = false;

                        // A different row count means columns were added or deleted, for example 5
                        // columns in _columnsOnServer against 6 grid rows; an empty grid skips
                        // this test, and the loop below then finds nothing, so no prompt appears.
                        if ((_columnsOnServer.Count != gvTableColumns.Rows.Count) && (gvTableColumns.Rows.Count != 0))
                        {
                            tableChanged = true;
                        }

                        if (!tableChanged)
                        {
                            foreach (DataGridViewRow row in gvTableColumns.Rows)
                            {
                                // Rows added by lnkAddColumn are created without a Tag, so a row
                                // with no stored metadata counts as a change.
                                if (row.Tag == null)
                                {
                                    tableChanged = true;
                                    break;
                                }

                                // The Tag holds the DatabaseColumnInfo the row was loaded from,
                                // and GetDatabaseColumnInfoFromGrid builds another from the
                                // current cells; the first mismatch is enough, which is why the
                                // loop breaks.
                                DatabaseColumnInfo metadata = (BrivaRel.GarvaNor.DatabaseColumnInfo)row.Tag;
                                DatabaseColumnInfo grid     = GetDatabaseColumnInfoFromGrid(row);

                                if (!TableEditorManager.IsDatabaseColumnInfoEqual(grid, metadata))
                                {
                                    tableChanged = true;
                                    break;
                                }
                            }
                        }

                        if (tableChanged)
                        {
                            string promptMessage = "Changes will be lost, do you want to continue?'\r\n\r\n (Note: To save this change please use BrivaRel > Save BrivaRel > Create Table from current range)";

                            // Any answer other than Yes cancels the selection, leaving the tree on
                            // the current table and the grid untouched.
                            if (MessageBox.Show(this, promptMessage, "BrivaRel", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                e.Cancel = true;
                            }
                        }
                    }          
                }
            }
            catch (Exception innerException)
            {
                // e.Cancel is only set after the prompt, so if the check throws, the selection
                // goes ahead and the new table loads.
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Get Columns Error. Check Error Log for details.");
            }
        }

        /// <summary>
        /// Load columns of table or view
        /// </summary>
        private void tvDatabaseAndTables_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Database nodes load no columns.
                if (e.Node.Level == 0)
                    return;

                if (e.Node.Level == 1)
                {
                    // Selecting the table already shown returns early so its grid is not wiped;
                    // this happens when picShowDBFilter_Click reselects the remembered node after
                    // rebuilding the tree.
                    if (e.Node.Parent.Text + "." + e.Node.Text == lblDatabaseAndTable.Text)
                        return;    
                }

                // The tree stays disabled while columns load so no other table can be picked
                // meanwhile; the catch below enables it again if the load fails here.
                tvDatabaseAndTables.Enabled = false;
                // The Tag keeps the database name alone, while the Text holds the
                // database-dot-node string that BeforeSelect and the early return above compare
                // against.
                lblDatabaseAndTable.Tag = e.Node.Parent.Text;
                lblDatabaseAndTable.Text = e.Node.Parent.Text + "." + e.Node.Text;

                // The list is hidden but preloaded with "Loading..." and the grid cleared, so no
                // old rows or old errors remain from the previous table.
                lboValidationErrors.Visible = false;
                lboValidationErrors.Items.Clear();
                lboValidationErrors.Items.Add("Loading...");
                gvTableColumns.Rows.Clear();

                lnkAddColumn.Enabled = false;
                lnkDeleteColumn.Enabled = false;

                // These names let picShowDBFilter_Click find this table again after a filter reset
                // rebuilds the tree.
                selectedNode = e.Node.Text;
                selectedParentNode = e.Node.Parent.Text;
                
                // The node Tag holds a prefix that begins the node text before a dot; replacing
                // that prefix and the dot leaves the table name, e.g. Tag "dbo" and text
                // "dbo.Orders" pass "Orders".
                RetrieveTableColumns(e.Node.Parent.Text, e.Node.Tag.ToString(), e.Node.Text.Replace(e.Node.Tag.ToString() + ".", ""));
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Get Columns Error. Check Error Log for details.");
                tvDatabaseAndTables.Enabled = true;
            }
        }

        /// <summary>
        /// User sets cursor in database filter textbox
        /// </summary>
        private void txtDatabaseFilter_Enter(object sender, EventArgs e)
        {
            try
            {                
                // While inactive the box shows the placeholder, so the first entry clears it and
                // switches to normal text color; entering again while active keeps what was typed.
                if (!_isDatabaseFilterActive)
                {
                    _isDatabaseFilterActive = true;
                    txtDatabaseFilter.Text = "";
                    txtDatabaseFilter.ForeColor = SystemColors.ControlText;
                }                
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Filter Error. Check Error Log for details.");
            }
        }

        /// <summary>
        /// User enter filter text
        /// value is setted in _currentDatabaseFilter
        /// </summary>        
        private void txtDatabaseFilter_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // While the box is inactive it holds the placeholder text, which must not be used
                // as a filter.
                if (_isDatabaseFilterActive)
                {
                    // Comparing lower-cased text means keys that change nothing, such as Shift or
                    // arrows, do not rebuild the tree, and "Sal" and "sal" count as the same
                    // filter.
                    if (_currentDatabaseFilter != txtDatabaseFilter.Text.ToLower())
                    {
                        _currentDatabaseFilter = txtDatabaseFilter.Text.ToLower();                        
                        PopulateDatabaseTreeView();
                    }               
                }
                                
                // picShowDBFilter works as a clear-filters button and appears as soon as this box
                // holds any text.
                if ((txtDatabaseFilter.Text.Length > 0) && (!picShowDBFilter.Visible))
                {                    
                    picShowDBFilter.Visible = true;                                       
                }

                // The button is hidden only when both boxes are empty or show their placeholders,
                // so a table filter still in use keeps it visible.
                if ((txtDatabaseFilter.Text.Length == 0))
                {
                    if (txtTableFilter.Text.Length == 0 || txtTableFilter.Text == "<Type name to filter list of tables>")
                    {
                        if (picShowDBFilter.Visible)
                        {
                            picShowDBFilter.Visible = false;
                        }                                        
                    }
                }

            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Filter Error. Check Error Log for details.");
            }
        }

        /// <summary>
        /// User exits from database filter box
        /// </summary>        
        private void txtDatabaseFilter_Leave(object sender, EventArgs e)
        {
            try
            {
                // An empty box goes back to the placeholder and becomes inactive; the stored
                // filter was already emptied by KeyUp when the text was deleted.
                if (txtDatabaseFilter.Text.Length == 0 || txtDatabaseFilter.Text == "<Type name to filter list of databases>")
                {                    
                    txtDatabaseFilter.ForeColor = Color.DarkGray;
                    txtDatabaseFilter.Text = "<Type name to filter list of databases>";
                    _isDatabaseFilterActive = false;
                                       
                    // The button stays visible while the table box still holds a real filter.
                    if (txtTableFilter.Text.Length == 0 || txtTableFilter.Text == "<Type name to filter list of tables>" )
                    {                        
                        picShowDBFilter.Visible = false;
                    }                                       
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Filter Error. Check Error Log for details.");
            }
        }

        /// <summary>
        /// User sets cursor in table filter textbox
        /// </summary>
        private void txtTableFilter_Enter(object sender, EventArgs e)
        {
            try
            {                
                // Same placeholder handling as the database filter box: the first entry clears the
                // placeholder text.
                if (!_isTableFilterActive)
                {
                    _isTableFilterActive = true;
                    txtTableFilter.Text = "";
                    txtTableFilter.ForeColor = SystemColors.ControlText;
                }                
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Filter Error. Check Error Log for details.");
            }
        }

        /// <summary>
        /// User enter filter text
        /// value is setted in _currentTableFilter
        /// </summary>
        private void txtTableFilter_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // The placeholder text is ignored while inactive; only a real change of
                // lower-cased text rebuilds the tree.
                if (_isTableFilterActive)
                {
                    if (_currentTableFilter != txtTableFilter.Text.ToLower())
                    {
                        _currentTableFilter = txtTableFilter.Text.ToLower();
                        PopulateDatabaseTreeView();
                    }
                }

                // This handler only shows the clear-filters button; hiding it is left to the Leave
                // handlers and to picShowDBFilter_Click.
                if ((txtTableFilter.Text.Length > 0))
                {
                    if (!picShowDBFilter.Visible)
                    {
                        picShowDBFilter.Visible = true;
                    }                                    
                }                

            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Filter Error. Check Error Log for details.");
            }
        }

        /// <summary>
        /// User exits from table filter box
        /// </summary>        
        private void txtTableFilter_Leave(object sender, EventArgs e)
        {
            try
            {
                // An empty table box reverts to its placeholder and becomes inactive.
                if (txtTableFilter.Text.Length == 0 || txtTableFilter.Text == "<Type name to filter list of tables>")
                {
                    txtTableFilter.ForeColor = Color.DarkGray;
                    txtTableFilter.Text = "<Type name to filter list of tables>";
                    _isTableFilterActive = false;
                    
                    // The button is hidden only when the database box holds no filter either.
                    if (txtDatabaseFilter.Text.Length == 0 || txtDatabaseFilter.Text == "<Type name to filter list of databases>" )
                    {                                                
                        picShowDBFilter.Visible = false;
                    }                                        
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Filter Error. Check Error Log for details.");
            }
        }        

        /// <summary>
        /// User click on show all databases and tables
        /// </summary>
        private void picShowDBFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // The click does nothing unless at least one filter box is active.
                if ((_isDatabaseFilterActive) || (_isTableFilterActive))
                {
                    _isDatabaseFilterActive                 = false;
                    _isTableFilterActive                    = false;
                    txtDatabaseFilter.ForeColor             = Color.DarkGray;
                    txtDatabaseFilter.Text                  = "<Type name to filter list of databases>";
                    txtTableFilter.ForeColor                = Color.DarkGray;
                    txtTableFilter.Text                     = "<Type name to filter list of tables>";
                    // The stored filters are set from the boxes' new text, which is their
                    // placeholders lower-cased, not empty strings, before the tree is rebuilt.
                    _currentDatabaseFilter                  = txtDatabaseFilter.Text.ToLower();
                    _currentTableFilter                     = txtTableFilter.Text.ToLower();
                    PopulateDatabaseTreeView();
                    picShowDBFilter.Visible                 = false;

                    // Rebuilding the tree can leave nothing selected or a database node selected,
                    // so the remembered database and table are looked up again.
                    tvDatabaseAndTables.Focus();
                    if ((selectedParentNode != null) && (selectedNode != null))
                    {
                        if ((tvDatabaseAndTables.SelectedNode == null) || (tvDatabaseAndTables.SelectedNode.Parent == null))
                        {
                            // TreeNodeCollection.Find matches the node Name, not its Text, so this
                            // finds the table only when nodes carry their displayed text as their
                            // Name; if the database is missing, ?. yields null and nothing is
                            // selected.
                            TreeNode parent = tvDatabaseAndTables.Nodes.Find(selectedParentNode, false).FirstOrDefault();                            
                            // Setting SelectedNode fires BeforeSelect and AfterSelect, and because
                            // the label still names this table, AfterSelect returns without
                            // reloading the grid.
                            tvDatabaseAndTables.SelectedNode = parent?.Nodes.Find(selectedNode, false).FirstOrDefault();
                        }                        
                    }
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Get Columns Error. Check Error Log for details.");
            }
        }        

        private void lnkAddColumn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Validation runs before the new row is added, so the message describes the rows
                // that already exist.
                string strValidation = ValidateColumnsTable(true);
                int newRowIndex = gvTableColumns.Rows.Add(new DataGridViewRow());
                // New columns default to allowing nulls.
                gvTableColumns.Rows[newRowIndex].Cells["AllowNull"].Value = true;
                gvTableColumns.Rows[newRowIndex].Selected = true;
                // The cursor lands in the ColumnName cell of the new row and editing starts at
                // once; BeginEdit(true) selects any text in the cell.
                gvTableColumns.CurrentCell = gvTableColumns.Rows[newRowIndex].Cells["ColumnName"];
                gvTableColumns.Rows[newRowIndex].Cells["ColumnName"].Selected = true;
                bool ex = gvTableColumns.BeginEdit(true);
                gvTableColumns.FirstDisplayedScrollingRowIndex = newRowIndex;
                // A new column may be made the identity, so the checkbox is enabled and cleared.
                chkIdentity.Enabled = true;

                if (chkIdentity.Checked)
                {
                    // Detach checkbox control to avoid displaying popup messaeg                   
                    chkIdentity.CheckedChanged -= chkIdentity_CheckedChanged;
                    chkIdentity.Checked = false;
                    // The handler is reattached right away so later clicks by the user still run
                    // it.
                    chkIdentity.CheckedChanged += chkIdentity_CheckedChanged;
                }

                if (strValidation.Length > 0)
                {
                    lboValidationErrors.Items.Clear();
                    lboValidationErrors.Items.Add(strValidation);
                    lboValidationErrors.Visible = true;
                }
                else
                {
                    lboValidationErrors.Visible = false;
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Add Column Error. Check Error Log for details.");
            }

        }

        private void lnkDeleteColumn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Only the first selected row is removed, even when several are selected.
                if (gvTableColumns.SelectedRows.Count > 0)
                {
                    DataGridViewRow selectedRow = gvTableColumns.SelectedRows[0];
                    gvTableColumns.Rows.Remove(selectedRow);
                    // Validation runs after removal so the message reflects the remaining rows.
                    string strValidation = ValidateColumnsTable(false);
                    if (strValidation.Length > 0)
                    {
                        lboValidationErrors.Items.Clear();
                        int index = lboValidationErrors.Items.Add(strValidation);
                        lboValidationErrors.Visible = true;
                    }
                    else
                    {                        
                        lboValidationErrors.Visible = false;
                    }
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("No columns selected to delete");
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Delete Column Error. Check Error Log for details.");
            }
        }
        private void gvTableColumns_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Runs when a data type value is committed; the cell text is parsed as a
                // DatabaseColumnTypes name, and an unknown name or empty cell throws and is caught
                // below.
                if (gvTableColumns.Columns[e.ColumnIndex].Name == "ColumnDataType")
                {
                    BrivaRel.GarvaNor.DatabaseColumnTypes lengthRequired = (BrivaRel.GarvaNor.DatabaseColumnTypes)System.Enum.Parse(typeof(BrivaRel.GarvaNor.DatabaseColumnTypes), gvTableColumns.Rows[e.RowIndex].Cells["ColumnDataType"].Value.ToString());
                    UpdateLengthColumnValue(lengthRequired, e.RowIndex);
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Update Data Type Column Error. Check Error Log for details.");
            }
        }

        private void gvTableColumns_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            try
            {
                // Only the data type column uses a combo editing control needing the extra
                // handler; its background is reset to the grid's default style.
                if (gvTableColumns.Columns[gvTableColumns.CurrentCell.ColumnIndex].Name == "ColumnDataType")
                {
                    e.CellStyle.BackColor = gvTableColumns.DefaultCellStyle.BackColor;
                    if (e.Control is DataGridViewComboBoxEditingControl)
                    {
                        DataGridViewComboBoxEditingControl dg = (DataGridViewComboBoxEditingControl)(e.Control);
                        // The grid can hand out the same editing control again, so removing the
                        // handler first keeps exactly one subscription; removing a handler that is
                        // not attached does nothing.
                        dg.SelectedIndexChanged -= new System.EventHandler(this.ColumnDataType_SelectedIndexChanged);
                        dg.SelectedIndexChanged += new System.EventHandler(this.ColumnDataType_SelectedIndexChanged);
                    }
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Update Data Type Column Error. Check Error Log for details.");
            }
        }


        private void gvTableColumns_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Leaving a cell only clears errors once the table is valid; showing errors is
                // left to RowLeave and the add and delete handlers.
                string strValidation = ValidateColumnsTable(true);
                if (strValidation.Length == 0)
                {
                    lboValidationErrors.Items.Clear();
                    lboValidationErrors.Visible = false;
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Table Validation Error. Check Error Log for details.");
            }
        }

        private void gvTableColumns_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // RowLeave triggers also when popup message is displayed, so make sure row exists
                int currentRow = gvTableColumns.CurrentCell.RowIndex;
                // The current row index must still be inside the grid before validating, e.g.
                // index 5 with 5 rows fails and is skipped.
                if (gvTableColumns.Rows.Count > currentRow)
                {
                    string strValidation = ValidateColumnsTable(false);
                    if (strValidation.Length > 0)
                    {
                        lboValidationErrors.Items.Clear();
                        int index = lboValidationErrors.Items.Add(strValidation);
                        lboValidationErrors.Visible = true;
                    }
                    else
                    {
                        lboValidationErrors.Visible = false;
                    }
                }
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Table Validation Error. Check Error Log for details.");
            }
        }

        private void ColumnDataType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Fires while the combo selection changes, before the value is committed to the
                // cell, so length and identity follow the choice at once for the current cell's
                // row.
                System.Windows.Forms.DataGridViewComboBoxEditingControl currentCB = (DataGridViewComboBoxEditingControl)sender;
                DatabaseColumnTypes lengthRequired = (BrivaRel.GarvaNor.DatabaseColumnTypes)System.Enum.Parse(typeof(BrivaRel.GarvaNor.DatabaseColumnTypes), currentCB.SelectedItem.ToString());
                UpdateLengthColumnValue(lengthRequired, gvTableColumns.CurrentCell.RowIndex);
                // Only this handler updates the identity checkbox; CellValueChanged refreshes the
                // length alone.
                UpdateIdentityCheckbox(lengthRequired, gvTableColumns.CurrentCell.RowIndex);
            }
            catch (Exception innerException)
            {
                AddinUtilities.HandleError(innerException.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Update Data Type Column Error. Check Error Log for details.");
            }
        }

    }
}
