/*
 * A WinForms user control that lets the user build an ordered list of sort rules, each a column
 * plus ascending or descending, in a grid, and reports every edit by raising
 * OnSortSettingsChanged. UpdateSortTab loads an SSDesignerSetting into the grid: it fills both
 * combo columns, adds one row per stored sort in SortColumnsOrdering order, and ends with a
 * placeholder row. Cell edits, trash-icon clicks and row-header drag and drop change the grid, and
 * then UpdateSpreadsheetWithSortChanges rebuilds _lstSortsSettings from the grid rows and raises
 * the event. While code itself writes cells, _bIsSortControlsUpdatedFromCode is true, so
 * CellValueChanged ignores those writes. Most methods catch their exceptions, log them through
 * AddinUtilities and show a warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel;
using BrivaRel.GarvaNor;


namespace BrivaRel
{
    /// <summary>
    /// The grid always keeps its last row as a placeholder whose SortColumn text is strNewSortText,
    /// and every handler below skips or special-cases that last row.
    /// </summary>
    public class SortTabContent : UserControl
    {
        #region EventStuff

        /// <summary>
        /// Subscribers receive the rebuilt sort list in the event args.
        /// </summary>
        public delegate void OnSortSettingsChangedEventHandler(object sender, OnSortSettingsChangedEventArgs e);

        /// <summary>
        /// Carries the list that UpdateSpreadsheetWithSortChanges has just rebuilt from the grid
        /// rows.
        /// </summary>
        public class OnSortSettingsChangedEventArgs : EventArgs
        {
            public List<SSDesignerSort> lstSortsSettings { get; set; }
        }

        /// <summary>
        /// This event is fired when the Users changes the sort settings.
        /// By treating this event the MainPane knows if something changed and if yes it can start the preview automatically
        /// </summary>
        public event OnSortSettingsChangedEventHandler OnSortSettingsChanged
        {
            // A handler that is already subscribed is not added again, so subscribing the same
            // handler twice still gives one call per change.
            add
            {
                // Contains compares delegates by target and method, so only the same method on the
                // same instance counts as a duplicate.
                if (_OnSortSettingsChanged == null || !_OnSortSettingsChanged.GetInvocationList().Contains(value))
                {
                    this._OnSortSettingsChanged += value;
                }
            }
            // Removing a handler that was never added leaves the delegate unchanged.
            remove { this._OnSortSettingsChanged -= value; }
        }
        /// <summary>
        /// Backing delegate for the event; it stays null until the first subscription.
        /// </summary>
        private OnSortSettingsChangedEventHandler _OnSortSettingsChanged;
        /// <summary>
        /// Returns if the controls where updated by code or by using them
        /// </summary>
        private bool _bIsSortControlsUpdatedFromCode { get; set; }

        /// <summary>
        /// Settings received from Database
        /// </summary>
        private SSDesignerSetting _objDesignerSettings { get; set; }

        /// <summary>
        /// Contains the strings of the order settings
        /// </summary>
        private List<SortOrderComboboxItem> _objSortOrderComboItems { get; set; }

        /// <summary>
        /// Current sort rules; UpdateSortTab copies them in, and UpdateSpreadsheetWithSortChanges
        /// clears and refills them from the grid.
        /// </summary>
        private List<SSDesignerSort> _lstSortsSettings { get; set; }

        /// <summary>
        /// Text of the placeholder row; it is set in UpdateSortTab and is null until then.
        /// </summary>
        private string strNewSortText { get; set; }
        #endregion

        #region Constructor
        public SortTabContent()
        {
            // Created before the try block, so the drag handlers have a list even if the rest of
            // initialisation throws.
            selected_pos_list = new List<int>();
            try
            {
                _bIsSortControlsUpdatedFromCode = false;
                _objDesignerSettings = new SSDesignerSetting();
                _lstSortsSettings = new List<SSDesignerSort>();
                _objSortOrderComboItems = new List<SortOrderComboboxItem>();
                // Index 0 (shown as ASC, key AtoZ) is also the default order that CellValueChanged
                // applies when a column is picked.
                _objSortOrderComboItems.Add(new SortOrderComboboxItem () { SortOrderText = "ASC", SortOrderKey = SSSortOrder.AtoZ.ToString() });
                _objSortOrderComboItems.Add(new SortOrderComboboxItem () { SortOrderText = "DESC", SortOrderKey = SSSortOrder.ZtoA.ToString() });
                // The fields above are set before InitializeComponent wires the grid events, so
                // handlers that fire during setup find them in place.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Initializing SortTabContent failed");
            }
        }
        #endregion

        #region EventHandling


        /// <summary>
        /// Applies font scaling and a grid-wide column auto-size mode once the control loads.
        /// </summary>
        private void SortTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                AutoScaleMode = AutoScaleMode.Font;
                gvSort.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Loading of SortTabContent failed");
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Updates the Controls of this Tab with the current Settings
        /// </summary>
        /// <param name="objDesignerSettings"></param>
        public void UpdateSortTab(SSDesignerSetting objDesignerSettings)
        {
            // Rebuilds the grid from scratch each time, so calling it again replaces the rows
            // rather than adding to them.
            try
            {
                // The placeholder text is also the first combo item, so the placeholder cell holds
                // a valid combo value.
                strNewSortText = "Add Sort Column ...";
                _objDesignerSettings = objDesignerSettings;
                // Copies the incoming items into the existing list instead of keeping the caller's
                // list instance.
                _lstSortsSettings.Clear();
                _lstSortsSettings.AddRange(objDesignerSettings.lstSortSettings);
                // Every cell write from here to the end would otherwise fire CellValueChanged and
                // raise the change event for data that only came from the settings.
                _bIsSortControlsUpdatedFromCode = true;
                gvSort.Rows.Clear();
                // With no column settings the grid stays empty and gets no placeholder row.
                if (objDesignerSettings.lstColumnSettings.Count > 0)
                {
                    #region Build ComboBox List for Sort Column
                    // The column choices are the placeholder followed by each configured database
                    // column name. Below, each combo's DataSource is cleared before DisplayMember
                    // and ValueMember are set, and only then is it given a new source, so the new
                    // member names apply when it binds. SortOrder shows ASC or DESC but stores the
                    // SSSortOrder key.
                    List<SortColumnsComboboxItem> lstComboItemBlanked = new List<SortColumnsComboboxItem>();
                    lstComboItemBlanked.Add(new SortColumnsComboboxItem() { DatabaseColumnName = strNewSortText });
                    foreach (SSDesignerColumn objColumnSetting in objDesignerSettings.lstColumnSettings)
                    {
                        lstComboItemBlanked.Add(new SortColumnsComboboxItem() { DatabaseColumnName = objColumnSetting.DatabaseColumnInfo.DatabaseColumnName });
                    }
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).DataSource = null;
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).DisplayMember = "DatabaseColumnName";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).ValueMember = "DatabaseColumnName";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).DataSource = new BindingList<SortColumnsComboboxItem>(lstComboItemBlanked);
                    #endregion


                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).DataSource = null;
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).DisplayMember = "SortOrderText";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).ValueMember = "SortOrderKey";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).DataSource = _objSortOrderComboItems;

                    #region Fill Sort Data in Grid
                    // Rows are added in ascending SortColumnsOrdering, so a stored ordering of 2,
                    // 0, 1 shows the sorts in the order 0, 1, 2.
                    foreach (var objDesignerSort in _objDesignerSettings.lstSortSettings.OrderBy(o => o.SortColumnsOrdering))
                    {
                        int iSortRowIndex = gvSort.Rows.Add(new DataGridViewRow());
                        // The row Tag keeps the stored sort ID as a string.
                        // UpdateSpreadsheetWithSortChanges does not read it.
                        gvSort.Rows[iSortRowIndex].Tag = objDesignerSort.ID.ToString();
                        gvSort.Rows[iSortRowIndex].Cells["SortColumn"].Value = objDesignerSort.SortColumn;
                        // The stored SortOrder must equal one of the combo keys, such as "AtoZ",
                        // or the grid raises DataError, which gvSort_DataError reports.
                        gvSort.Rows[iSortRowIndex].Cells["SortOrder"].Value = objDesignerSort.SortOrder;
                        gvSort.Rows[iSortRowIndex].Height = 22;
                        ((DataGridViewImageCell)gvSort.Rows[iSortRowIndex].Cells["RemoveSort"]).Value = Properties.Resources.trash;
                    }
                    #endregion
                    #region Add Blanked Row
                    // Trailing placeholder row with a blank trash image; CellClick and the drag
                    // handlers ignore it.
                    int iBlankedIndex = gvSort.Rows.Add(new DataGridViewRow());
                    ((DataGridViewComboBoxCell)gvSort.Rows[iBlankedIndex].Cells["SortColumn"]).Value = strNewSortText;
                    gvSort.Rows[iBlankedIndex].Height = 22;
                    ((DataGridViewImageCell)gvSort.Rows[iBlankedIndex].Cells["RemoveSort"]).Value = Properties.Resources.blank_trash;
                    // Clears any selection on the new row so that it does not appear highlighted
                    // after loading.
                    gvSort.Rows[iBlankedIndex].Cells["SortColumn"].Selected = false;
                    gvSort.Rows[iBlankedIndex].Selected = false;
                    #endregion
                }
                // From here on, user edits reach CellValueChanged again.
                _bIsSortControlsUpdatedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Updating of Sort Tab failed");
            }
        }

        /// <summary>
        /// Shows the given table name in the header control above the grid.
        /// </summary>
        public void UpdateSelectedTableUC(string strTable)
        {
            try
            {
                ucSelectedTable.SetText(strTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Updating of selected Table failed");
            }
        }

        /// <summary>
        /// Combo item for the SortOrder column: the text is shown and the key is stored in the
        /// cell.
        /// </summary>
        private class SortOrderComboboxItem
        {
            public string SortOrderText { get; set; }
            public string SortOrderKey { get; set; }
        }

        /// <summary>
        /// Combo item for the SortColumn column; the same name is used for both display and value.
        /// </summary>
        private class SortColumnsComboboxItem
        {
            public string DatabaseColumnName { get; set; }
        }

        /// <summary>
        /// Runs on each committed cell value. Because of CurrentCellDirtyStateChanged, it also runs
        /// as soon as a combo choice is made.
        /// </summary>
        private void gvSort_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Ignores writes made by UpdateSortTab and by this handler itself.
                if (_bIsSortControlsUpdatedFromCode)
                {
                    return;
                }
                if (e.RowIndex > -1)
                {
                    // Set before the writes below, so they do not re-enter this handler.
                    _bIsSortControlsUpdatedFromCode = true;
                    // Mono's combo cell commits the shown order ("ASC"), not its key: the key is put back.
                    SortOrderComboboxItem shownOrder = _objSortOrderComboItems.Find(x => x.SortOrderText == Convert.ToString(gvSort.Rows[e.RowIndex].Cells["SortOrder"].Value));
                    if (shownOrder != null)
                        gvSort.Rows[e.RowIndex].Cells["SortOrder"].Value = shownOrder.SortOrderKey;
                    // Editing the placeholder row turns it into a real sort. A new placeholder is
                    // appended so one always stays last: with rows 0 to 2, where 2 is the
                    // placeholder, an edit to row 2 adds a placeholder at index 3.
                    if (e.RowIndex == gvSort.Rows.Count - 1)
                    {
                        int iNewRowIndex = gvSort.Rows.Add();
                        gvSort.Rows[iNewRowIndex].Height = 22;
                        gvSort.Rows[iNewRowIndex].Cells["SortColumn"].Value = strNewSortText;
                        ((DataGridViewImageCell)gvSort.Rows[iNewRowIndex].Cells["RemoveSort"]).Value = Properties.Resources.blank_trash;
                    }
                    ((DataGridViewImageCell)gvSort.Rows[e.RowIndex].Cells["RemoveSort"]).Value = Properties.Resources.trash;
                    // Picking a column on a row with no order yet gives it order AtoZ, so the
                    // rebuild below can read a non-null order.
                    if (e.ColumnIndex == gvSort.Rows[e.RowIndex].Cells["SortColumn"].ColumnIndex)
                    {
                        if (gvSort.Rows[e.RowIndex].Cells["SortOrder"].Value == null)
                        {
                            gvSort.Rows[e.RowIndex].Cells["SortOrder"].Value = _objSortOrderComboItems[0].SortOrderKey; 
                        }
                    }
                    // The flag is cleared before the rebuild, so only this single change event is
                    // raised for the edit.
                    _bIsSortControlsUpdatedFromCode = false;
                    UpdateSpreadsheetWithSortChanges();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Changing Sort Settings failed"); 
            }

        }

        /// <summary>
        /// Handling DataError replaces the grid's default error dialog with a warning that includes
        /// the exception text.
        /// </summary>
        private void gvSort_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            try
            {
                AddinUtilities.ShowWarningMsg("A data error occured when selecting the sort settings. Please check your selections!" + Environment.NewLine + Environment.NewLine + e.Exception.ToString() );
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("In the given time no Data Warehouse could be loaded");
            }
        }

        /// <summary>
        /// Commits a combo choice right away, so CellValueChanged fires without waiting for the
        /// cell to lose focus.
        /// </summary>
        private void gvSort_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (gvSort.IsCurrentCellDirty)
                {
                    bool Commit = gvSort.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Update of Cell in Sort data grid failed");
            }
        }


        /// <summary>
        /// Deletes a sort when its trash icon is clicked, after the user confirms.
        /// </summary>
        private void gvSort_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Column header clicks and clicks outside the trash column do nothing.
                if (e.RowIndex < 0 || e.ColumnIndex != gvSort.Columns["RemoveSort"].Index)
                {
                    return;
                }
                // The placeholder row has no sort to delete.
                if (e.RowIndex == gvSort.Rows.Count - 1)
                {
                    return;
                }
                if (MessageBox.Show("Do you really want to delete the sort of this table?", "Delete sort", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    // Removes every stored entry with this row's column name. The rebuild below
                    // then refills the list from the grid, which holds the final state.
                    int iRemoved = _lstSortsSettings.RemoveAll(x => x.SortColumn == gvSort.Rows[e.RowIndex].Cells["SortColumn"].Value.ToString());
                    // Removing the grid row is what makes the deletion stick, because the rebuild
                    // reads the grid rows.
                    gvSort.Rows.RemoveAt(e.RowIndex);
                    UpdateSpreadsheetWithSortChanges();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Removing of sort setting failed");
            }
        }


        /// <summary>
        /// Wired to both CellMouseMove and CellMouseDown; it shows a hand cursor over the trash
        /// icons of real rows.
        /// </summary>
        private void gvSort_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Header cells and the placeholder row leave the cursor as it is.
                if (e.ColumnIndex < 0 || e.RowIndex < 0 || e.RowIndex == (gvSort.Rows.Count - 1))
                {
                    return;
                }
                if (gvSort.Columns["RemoveSort"] != null && e.ColumnIndex == gvSort.Columns["RemoveSort"].Index)
                {
                    gvSort.Cursor = Cursors.Hand;
                }
                else
                {
                    gvSort.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Checking of Row mouse events failed");
            }
        }

        /// <summary>
        /// Restores the default cursor whenever the pointer leaves a cell.
        /// </summary>
        private void gvSort_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                gvSort.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Resetting mouse cursor failed");
            }
        }

        /// <summary>
        /// Draws a 16×16 drag icon in the centre of each row header to show where rows can be
        /// dragged from.
        /// </summary>
        private void gvSort_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                //Get the appropriate image size and location (I m using the rowheader cell size and image size)
                
                int iHeight = 16;
                int iWidth = 16;

                // With RowHeadersWidth 30, the icon starts (30 − 16) / 2 = 7 pixels into the
                // header.
                int x = e.RowBounds.X + (gvSort.RowHeadersWidth - iWidth) / 2;
                // With a row height of 22, the icon starts (22 − 16) / 2 = 3 pixels below the row
                // top.
                int y = e.RowBounds.Y + (gvSort.Rows[e.RowIndex].Height - iHeight) / 2;
                Rectangle objDragDropRectangle = new Rectangle(x, y, iWidth, iHeight);

                //draw the image to the cell
                g.DrawIcon(Globals.SSAddIn.DragIcon, objDragDropRectangle);
                // Sets the tooltip on every repaint; the value never changes.
                gvSort.Rows[e.RowIndex].HeaderCell.ToolTipText = "Drag the row to change the sort order";
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Drag and Drop of sort order failed");
            }
        }

        /// <summary>
        /// Starts a move drag while the left button is held, carrying the row indexes recorded in
        /// MouseDown.
        /// </summary>
        private void gvSort_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    // DoDragDrop does not return until the drop ends. If the list is empty,
                    // DragDrop rejects the drop.
                    DragDropEffects dde = gvSort.DoDragDrop(selected_pos_list, DragDropEffects.Move);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Drag start of sort failed");
            }
        }
        /// <summary>
        /// Row indexes picked for dragging, filled in MouseDown and cleared on mouse up, on drop
        /// and on rejected presses. It holds at most one index because MultiSelect is false.
        /// </summary>
        List<int> selected_pos_list;
        /// <summary>
        /// Records the row under a left press in the row header or the first column as the drag
        /// source.
        /// </summary>
        private void gvSort_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                int iCellIndex = gvSort.HitTest(e.X, e.Y).ColumnIndex;
                int iRowIndex = gvSort.HitTest(e.X, e.Y).RowIndex;
                // A hit in column 0 or in the row header (column −1) may start a drag. Other
                // columns and other buttons only clear the selection.
                if (iCellIndex > 0 || e.Button != MouseButtons.Left)
                {
                    gvSort.ClearSelection();
                    selected_pos_list.Clear();
                    return;
                }
                gvSort.ClearSelection();
                selected_pos_list.Clear();

                // A press below the last row hits row −1, which leaves the list empty.
                if (iRowIndex != -1)
                {
                    gvSort.Rows[iRowIndex].Selected = true;
                }

                // Reads the selection back from the grid, so the list holds the selected row's
                // index.
                foreach (DataGridViewRow dgr in gvSort.SelectedRows)
                {
                    selected_pos_list.Add(dgr.Index);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Preperation of drag and drop for sort order failed");
            }
        }


        /// <summary>
        /// Clears the drag source when the button is released, whether or not a drag took place.
        /// </summary>
        private void gvSort_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                gvSort.ClearSelection();
                selected_pos_list.Clear();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("End of drag and drop for sort order failed");
            }
        }

        /// <summary>
        /// Accepts every drag over the grid as a move, so DragDrop sees Effect == Move.
        /// </summary>
        private void gvSort_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                e.Effect = DragDropEffects.Move;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("During drag and drop for sort order failed");
            }
        }

        /// <summary>
        /// Moves the dragged row to the row under the drop point, then reports the new order.
        /// </summary>
        private void gvSort_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Effect == DragDropEffects.Move)
                {
                    // Convert the DataGridView cursor location to client coordinates
                    Point clientPoint = gvSort.PointToClient(new Point(e.X, e.Y));

                    // The drop point comes in screen coordinates and is converted to client
                    // coordinates above, because HitTest needs client coordinates.
                    int iTargetRowIndex = gvSort.HitTest(clientPoint.X, clientPoint.Y).RowIndex;
                    // The drop is rejected if there is no source, no target row, the source and
                    // target are the same row, or either one is the placeholder, so the
                    // placeholder stays last.
                    if (selected_pos_list.Count == 0 || iTargetRowIndex == -1 || selected_pos_list[0] == iTargetRowIndex
                        || selected_pos_list[0] == gvSort.Rows.Count - 1 || iTargetRowIndex == gvSort.Rows.Count - 1)
                    {
                        gvSort.ClearSelection();
                        selected_pos_list.Clear();
                        return;
                    }

                    // Each row is removed before the insert, so the target index refers to the
                    // list after removal. With rows A, B, C and a placeholder, dragging A onto
                    // index 2 removes A, leaving B, C and the placeholder, and inserts A at index
                    // 2, giving B, C, A and then the placeholder.
                    List<DataGridViewRow> rows = new List<DataGridViewRow>();

                    foreach (int i in selected_pos_list)
                    {
                        rows.Add(gvSort.Rows[i]);
                        gvSort.Rows.RemoveAt(i);
                    }

                    // InsertRange inserts the detached row objects themselves, so their cell
                    // values move with them.
                    gvSort.Rows.InsertRange(iTargetRowIndex, rows.ToArray());
                    selected_pos_list.Clear();
                    gvSort.ClearSelection();
                    gvSort.Rows[iTargetRowIndex].Selected = true;
                    // The rebuild gives SortColumnsOrdering values that match the new row
                    // positions.
                    UpdateSpreadsheetWithSortChanges();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("End of drag and drop for sort order failed");
            }
        }

        /// <summary>
        /// Turns the grid rows into _lstSortsSettings and raises OnSortSettingsChanged. It is
        /// called after every user edit, deletion or move.
        /// </summary>
        private void UpdateSpreadsheetWithSortChanges()
        {
            try
            {
                _lstSortsSettings.Clear();
                // Each row is read, and the placeholder row is skipped by comparing its text with
                // strNewSortText.
                for (int i = 0; i < gvSort.Rows.Count; i++)
                {
                    if (gvSort.Rows[i].Cells["SortColumn"].Value.ToString() != strNewSortText)
                    {
                        // SortColumnsOrdering is the grid row index. Since the placeholder is
                        // last, real sorts are numbered 0, 1, 2 and so on without gaps.
                        _lstSortsSettings.Add(new SSDesignerSort()
                        {
                            SortColumn = gvSort.Rows[i].Cells["SortColumn"].Value.ToString(),
                            SortOrder = gvSort.Rows[i].Cells["SortOrder"].Value.ToString(),
                            SortColumnsOrdering = i

                        });
                    }
                }

                OnSortSettingsChangedEventArgs objArgs = new OnSortSettingsChangedEventArgs();
                // The event passes the control's own list, which is cleared and refilled on the
                // next change.
                objArgs.lstSortsSettings = this._lstSortsSettings;
                _OnSortSettingsChanged(this, objArgs);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }
        /// <summary>
        /// The header row is ignored. Over data cells the cursor becomes NoMoveVert for column
        /// index 4 and the default cursor otherwise.
        /// </summary>
        private void gvSort_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex < 0)
                {
                    return;
                }
                DataGridView dgv = sender as DataGridView;
                if (e.ColumnIndex == 4)
                {
                    dgv.Cursor = Cursors.NoMoveVert;
                }
                else
                {
                    dgv.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                 AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                 AddinUtilities.ShowWarningMsg("Checking of Row mouse events failed");
            }
        }
        #endregion

        #region Designer

        /// <summary>
        /// Holds designer components; Dispose disposes them when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private InfoHeader ucSelectedTable;
        /// <summary>
        /// Grid with three columns: SortColumn, SortOrder and the RemoveSort trash icon.
        /// </summary>
        private System.Windows.Forms.DataGridView gvSort;
        private System.Windows.Forms.TableLayoutPanel tbllayoutSort;
        private System.Windows.Forms.DataGridViewComboBoxColumn SortColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SortOrder;
        private System.Windows.Forms.DataGridViewImageColumn RemoveSort;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid: user row adding and deleting are off so the placeholder row is managed
        /// in code, EditOnEnter opens the combos on entry, single full-row selection supports the
        /// one-row drag, AllowDrop enables DragDrop and DragOver, and all grid handlers above are
        /// wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortTabContent));
            this.gvSort = new System.Windows.Forms.DataGridView();
            this.SortColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.SortOrder = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.RemoveSort = new System.Windows.Forms.DataGridViewImageColumn();
            this.ucSelectedTable = new InfoHeader();
            this.tbllayoutSort = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gvSort)).BeginInit();
            this.tbllayoutSort.SuspendLayout();
            this.SuspendLayout();
            // 
            // gvSort
            // 
            this.gvSort.AllowDrop = true;
            this.gvSort.AllowUserToAddRows = false;
            this.gvSort.AllowUserToDeleteRows = false;
            this.gvSort.AllowUserToResizeColumns = false;
            this.gvSort.AllowUserToResizeRows = false;
            this.gvSort.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gvSort.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gvSort.BackgroundColor = System.Drawing.Color.White;
            this.gvSort.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvSort.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.gvSort.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvSort.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SortColumn,
            this.SortOrder,
            this.RemoveSort});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvSort.DefaultCellStyle = dataGridViewCellStyle2;
            this.gvSort.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gvSort.GridColor = System.Drawing.SystemColors.ControlLight;
            this.gvSort.Location = new System.Drawing.Point(3, 33);
            this.gvSort.MultiSelect = false;
            this.gvSort.Name = "gvSort";
            this.gvSort.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.Maroon;
            dataGridViewCellStyle3.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvSort.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.gvSort.RowHeadersWidth = 30;
            dataGridViewCellStyle4.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvSort.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.gvSort.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvSort.RowTemplate.Height = 22;
            this.gvSort.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.gvSort.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvSort.Size = new System.Drawing.Size(294, 264);
            this.gvSort.TabIndex = 1;
            this.gvSort.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvSort_CellClick);
            this.gvSort.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.gvSort_CellMouseMove);
            this.gvSort.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvSort_CellMouseEnter);
            this.gvSort.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvSort_CellMouseLeave);
            this.gvSort.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.gvSort_CellMouseMove);
            this.gvSort.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvSort_CellValueChanged);
            this.gvSort.CurrentCellDirtyStateChanged += new System.EventHandler(this.gvSort_CurrentCellDirtyStateChanged);
            this.gvSort.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.gvSort_DataError);
            this.gvSort.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.gvSort_RowPostPaint);
            this.gvSort.DragDrop += new System.Windows.Forms.DragEventHandler(this.gvSort_DragDrop);
            this.gvSort.DragOver += new System.Windows.Forms.DragEventHandler(this.gvSort_DragOver);
            this.gvSort.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvSort_MouseDown);
            this.gvSort.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gvSort_MouseMove);
            this.gvSort.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gvSort_MouseUp);
            // 
            // SortColumn
            // 
            this.SortColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.Color.Silver;
            this.SortColumn.DefaultCellStyle = dataGridViewCellStyle5;
            this.SortColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.SortColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SortColumn.HeaderText = "Column";
            this.SortColumn.Name = "SortColumn";
            this.SortColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // SortOrder
            // 
            this.SortOrder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.SortOrder.DefaultCellStyle = dataGridViewCellStyle6;
            this.SortOrder.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.SortOrder.FillWeight = 50F;
            this.SortOrder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SortOrder.HeaderText = "Order";
            this.SortOrder.MinimumWidth = 60;
            this.SortOrder.Name = "SortOrder";
            this.SortOrder.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.SortOrder.Width = 70;
            // 
            // RemoveSort
            // 
            this.RemoveSort.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.RemoveSort.HeaderText = "";
            this.RemoveSort.Image = ((System.Drawing.Image)(resources.GetObject("RemoveSort.Image")));
            this.RemoveSort.MinimumWidth = 25;
            this.RemoveSort.Name = "RemoveSort";
            this.RemoveSort.Width = 25;
            // 
            // ucSelectedTable
            // 
            this.ucSelectedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedTable.Location = new System.Drawing.Point(3, 3);
            this.ucSelectedTable.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.ucSelectedTable.Name = "ucSelectedTable";
            this.ucSelectedTable.Size = new System.Drawing.Size(294, 25);
            this.ucSelectedTable.TabIndex = 0;
            // 
            // tbllayoutSort
            // 
            this.tbllayoutSort.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbllayoutSort.BackColor = System.Drawing.Color.White;
            this.tbllayoutSort.ColumnCount = 1;
            this.tbllayoutSort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutSort.Controls.Add(this.ucSelectedTable, 0, 0);
            this.tbllayoutSort.Controls.Add(this.gvSort, 0, 1);
            this.tbllayoutSort.Location = new System.Drawing.Point(0, 0);
            this.tbllayoutSort.Name = "tbllayoutSort";
            this.tbllayoutSort.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tbllayoutSort.RowCount = 2;
            this.tbllayoutSort.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutSort.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutSort.Size = new System.Drawing.Size(300, 300);
            this.tbllayoutSort.TabIndex = 0;
            // 
            // SortTabContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tbllayoutSort);
            this.Name = "SortTabContent";
            this.Size = new System.Drawing.Size(300, 300);
            this.Load += new System.EventHandler(this.SortTabContent_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gvSort)).EndInit();
            this.tbllayoutSort.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
