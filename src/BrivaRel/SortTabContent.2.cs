using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Tab control that edits the sort clauses of the selected table in a grid and reports the full
    /// clause list after every user change. The last grid row is always a "&lt;New Sort&gt;"
    /// placeholder rather than a clause.
    /// </summary>
    public class SortTabContent : UserControl
    {
        # region Event Handling
        /// <summary>
        /// The property names are bound by string as DisplayMember and ValueMember, so renaming
        /// them breaks the combo binding.
        /// </summary>
        private class SortOrderComboboxItem
        {
            public string SortOrderText { get; set; }
            public string SortOrderKey { get; set; }
        }

        /// <summary>
        /// DatabaseColumnName is bound by string as both display and value member of the column
        /// combo.
        /// </summary>
        private class SortColumnsComboboxItem
        {
            public string DatabaseColumnName { get; set; }
        }
      
        public class OnSortSettingsChangedEventArgs : EventArgs
        {
            public List<BrivaRel.GarvaNor.SSDesignerSort> lstSortsSettings { get; set; }
        }

        public delegate void OnSortSettingsChangedEventHandler(object sender, OnSortSettingsChangedEventArgs e);
        public event OnSortSettingsChangedEventHandler OnSortSettingsChanged
        {
            add
            {
                // The same delegate (same target and method) is ignored if added twice, so the
                // change event never reaches one handler twice.
                if (_OnSortSettingsChanged == null || !_OnSortSettingsChanged.GetInvocationList().Contains(value))
                {
                    _OnSortSettingsChanged += value;
                }
            }
            remove
            {
                _OnSortSettingsChanged -= value;
            }
        }
        private OnSortSettingsChangedEventHandler _OnSortSettingsChanged;
        #endregion // event handling

        #region variables

        /// <summary>
        /// While true, CellValueChanged ignores grid changes, so rows filled in by code are not
        /// reported as user edits.
        /// </summary>
        private bool _bIsSortControlsUpdatedFromCode { get; set; }

        private BrivaRel.GarvaNor.SSDesignerSetting _objDesignerSettings { get; set; }
        private List<SortOrderComboboxItem> _objSortOrderComboItems { get; set; }

        private List<GarvaNor.SSDesignerSort> _lstSortsSettings { get; set; }

        private string strNewSortText { get; set; }
        #endregion

        #region controls
        private System.ComponentModel.IContainer components = null;
        private InfoHeader ucSelectedTable;
        private System.Windows.Forms.DataGridView gvSort;
        private System.Windows.Forms.TableLayoutPanel tbllayoutSort;
        private System.Windows.Forms.DataGridViewComboBoxColumn SortColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SortOrder;
        private System.Windows.Forms.DataGridViewImageColumn RemoveSort;
        #endregion

        public SortTabContent()
        {
            try
            {
                _bIsSortControlsUpdatedFromCode = false;
                _objDesignerSettings = new GarvaNor.SSDesignerSetting();
                _lstSortsSettings = new List<GarvaNor.SSDesignerSort>();

                _objSortOrderComboItems = new List<SortOrderComboboxItem>();
                // The keys are the enum names, so stored SortOrder values must match these strings
                // exactly. The list order matters because item 0 (Ascending) is the default for
                // new clauses.
                _objSortOrderComboItems.Add(new SortOrderComboboxItem { SortOrderText = "Ascending", SortOrderKey = BrivaRel.GarvaNor.SSSortOrder.Ascending.ToString() });
                _objSortOrderComboItems.Add(new SortOrderComboboxItem { SortOrderText = "Descending", SortOrderKey = BrivaRel.GarvaNor.SSSortOrder.Descending.ToString() });
              
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in setting up Sort TAB!");
            }
        }

        #region private methods

        private void SortTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                // This runs at Load and overrides the Font scaling mode set in
                // InitializeComponent.
                AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
                gvSort.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                 AddinUtilities.ShowWarningMsg("Error in loading Sort UI Content!");
            }
        }
        /// <summary>
        /// Rebuilds the grid from the given settings: one row per stored clause in
        /// SortColumnsOrdering order, then a placeholder row. With no column settings the grid is
        /// left empty, with no placeholder.
        /// </summary>
        public void UpdateSortTab(BrivaRel.GarvaNor.SSDesignerSetting objDesignerSettings)
        {
            try
            {
                strNewSortText= "<New Sort>";
                _objDesignerSettings = objDesignerSettings;

                _lstSortsSettings.Clear();
                // Items are copied into this control's own list, so the later Clear calls never
                // empty the caller's lstSortSettings.
                _lstSortsSettings.AddRange(objDesignerSettings.lstSortSettings);

                // This is set before Rows.Clear, so the clearing and refilling below do not
                // trigger a refresh of the sheet.
                _bIsSortControlsUpdatedFromCode = true;

                gvSort.Rows.Clear();

                if (objDesignerSettings.lstColumnSettings.Count > 0)
                {
                    List<SortColumnsComboboxItem> gridCompboItems = new List<SortColumnsComboboxItem>();

                    // The placeholder is also a combo item, so the placeholder row's value is one
                    // the combo column accepts.
                    gridCompboItems.Add(new SortColumnsComboboxItem() { DatabaseColumnName = strNewSortText });
                    foreach (var objColumnSetting in objDesignerSettings.lstColumnSettings)
                    {
                        GarvaNor.SSDesignerColumn local_objColumnSetting = objColumnSetting;

                        gridCompboItems.Add(
                                            new SortColumnsComboboxItem()
                                            {
                                                DatabaseColumnName = local_objColumnSetting.DatabaseColumnInfo.DatabaseColumnName
                                            }
                                           );
                    }
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).DataSource = null;
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).DisplayMember = "DatabaseColumnName";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).ValueMember = "DatabaseColumnName";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortColumn"]).DataSource = new BindingList<SortColumnsComboboxItem>(gridCompboItems);

                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).DataSource = null;
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).DisplayMember = "SortOrderText";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).ValueMember = "SortOrderKey";
                    ((DataGridViewComboBoxColumn)gvSort.Columns["SortOrder"]).DataSource = _objSortOrderComboItems;

                    // Rows follow SortColumnsOrdering, but on the next change the grid row index
                    // becomes the new ordering. For example, stored orderings 5, 2, 9 show as rows
                    // 0, 1, 2 and are sent back as 0, 1, 2.
                    foreach (var ItemSetting in _objDesignerSettings.lstSortSettings.OrderBy(o => o.SortColumnsOrdering))
                    {
                        GarvaNor.SSDesignerSort local_objColumnSetting = ItemSetting;

                        int rowIndex = gvSort.Rows.Add(new DataGridViewRow());
                        gvSort.Rows[rowIndex].Tag = local_objColumnSetting.ID.ToString();
                        gvSort.Rows[rowIndex].Cells["SortColumn"].Value = local_objColumnSetting.SortColumn;
                        // This must equal a SortOrderKey, because the order combo uses
                        // SortOrderKey as its value member.
                        gvSort.Rows[rowIndex].Cells["SortOrder"].Value = local_objColumnSetting.SortOrder;
                        gvSort.Rows[rowIndex].Height = 30;
                        gvSort.Rows[rowIndex].Cells["RemoveSort"].Value = Properties.Resources.trash;
                    }
                    // Trailing placeholder row: handlers below treat the last row as "not a
                    // clause".
                    int newCell = gvSort.Rows.Add(new DataGridViewRow());

                    ((DataGridViewComboBoxCell)(gvSort.Rows[newCell].Cells["SortColumn"])).Value = strNewSortText;
                    gvSort.Rows[newCell].Height = 30;
                    // The placeholder gets a blank icon because deleting the last row is refused
                    // in CellClick.
                    gvSort.Rows[newCell].Cells["RemoveSort"].Value = Properties.Resources.blank_trash;

                    gvSort.Rows[newCell].Cells["SortColumn"].Selected = false;
                    gvSort.Rows[newCell].Selected = false;
                }
                _bIsSortControlsUpdatedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                 AddinUtilities.ShowWarningMsg("Error in updating Sort settings!");
            }
        }
        public void UpdateSelectedTableUC(string strTable)
        {
            try
            {
                ucSelectedTable.SetText(strTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in updating selected table UC!");
            }
        }
        # endregion // private methods

        #region ui control events

        private void gvSort_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Ignores changes that UpdateSortTab or this handler make themselves.
                if (_bIsSortControlsUpdatedFromCode == true )
                    return;

                if (e.RowIndex > -1)
                {
                    // This is set first so that the row added and the values written below do not
                    // re-enter this handler.
                    _bIsSortControlsUpdatedFromCode = true;

                    // Editing the placeholder row turns it into a real clause, so a fresh
                    // placeholder is appended to keep one at the end.
                    if (e.RowIndex == (gvSort.Rows.Count - 1))
                    {
                        int newCell = gvSort.Rows.Add();
                        gvSort.Rows[newCell].Height = 30;
                        gvSort.Rows[newCell].Cells["SortColumn"].Value = strNewSortText;
                        gvSort.Rows[newCell].Cells["RemoveSort"].Value = Properties.Resources.blank_trash;
                    }

                    gvSort.Rows[e.RowIndex].Cells["RemoveSort"].Value = Properties.Resources.trash;

                    if (e.ColumnIndex == gvSort.Rows[e.RowIndex].Cells["SortColumn"].ColumnIndex)
                    {
                        // Picking a column on a row without an order defaults the order to
                        // Ascending, the first combo item.
                        if (gvSort.Rows[e.RowIndex].Cells["SortOrder"].Value == null)
                        {
                            gvSort.Rows[e.RowIndex].Cells["SortOrder"].Value = _objSortOrderComboItems[0].SortOrderKey;
                        }
                    }
                     
                    // The flag is cleared before propagating, so later user edits are handled
                    // again.
                    _bIsSortControlsUpdatedFromCode = false;
                    UpdateSpreadsheetWithSortChanges();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                 AddinUtilities.ShowWarningMsg("Error in updating Sort entry!");
            }
        }
        private void gvSort_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            try
            {
                AddinUtilities.ShowWarningMsg("Cannot update sort entry!" + Environment.NewLine + Environment.NewLine + e.Exception.ToString());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Please validate the error in the status messages!");
            }

        }
        /// <summary>
        /// Commits a combo selection as soon as it is made, so CellValueChanged fires right away
        /// instead of only when the cell loses focus.
        /// </summary>
        private void gvSort_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.gvSort.IsCurrentCellDirty)
                {
                    bool success = gvSort.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in setting/resetting cell settings!");
            }
        }

        private void gvSort_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Only clicks on the delete column of a data row go further.
                if (e.RowIndex < 0 || e.ColumnIndex != gvSort.Columns["RemoveSort"].Index)
                    return;

                // The placeholder row cannot be deleted.
                if (e.RowIndex == (gvSort.Rows.Count - 1))
                    return;

                if (MessageBox.Show("Are you sure you want to delete the selected sort clause?", "SQL Spreads", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    int removedCount = _lstSortsSettings.RemoveAll(x => x.SortColumn == gvSort.Rows[e.RowIndex].Cells["SortColumn"].Value.ToString());
                    // The row is removed before the rebuild below, which reads the remaining grid
                    // rows, so the deleted clause is left out.
                    gvSort.Rows.RemoveAt(e.RowIndex);
                    UpdateSpreadsheetWithSortChanges();
                }
            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in deleting the selected Sort clause!");
            }
           
        }

        private void gvSort_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // The header and the placeholder row keep whatever cursor is already set.
                if (e.ColumnIndex < 0 ||
                   e.RowIndex < 0 || e.RowIndex == (gvSort.Rows.Count - 1))
                    return;

                if (gvSort.Columns["RemoveSort"] != null)
                {
                    if (e.ColumnIndex == gvSort.Columns["RemoveSort"].Index)
                    {
                        gvSort.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        gvSort.Cursor = Cursors.Default;
                    }
                }
                else
                {
                    gvSort.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in modifying cursor state!");
            }
        }

        private void gvSort_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                gvSort.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in settings cursor state!");
            }
        }
        #endregion

        #region sort row manipulation
        /// <summary>
        /// Draws the drag handle in each row header. With a header width of 30 and a row height of
        /// 30, the 50x45 icon starts 10 px left of and 7 px above the row, because (30-50)/2 = -10
        /// and (30-45)/2 = -7.
        /// </summary>
        private void gvSort_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                int iconHeight = 45;
                int iconWidth = 50;

                int x = e.RowBounds.X + (gvSort.RowHeadersWidth - iconWidth) / 2;
                int y = e.RowBounds.Y + (gvSort.Rows[e.RowIndex].Height - iconHeight) / 2;

                Rectangle r = new Rectangle(x, y, iconWidth, iconHeight);
                g.DrawIcon(Globals.SSAddIn.DragIcon, r);
                gvSort.Rows[e.RowIndex].HeaderCell.ToolTipText = "Click and Drag to re-order sort-indices";
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in setting up draggable items cursor!");
            }
        }
       
        /// <summary>
        /// Indexes of the rows picked on MouseDown, used as the drag payload and read again on
        /// drop.
        /// </summary>
        List<int> selected_pos_list = new List<int>();
        private void gvSort_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Any move with the left button held starts a drag. DoDragDrop does not return
                // until that drag ends.
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    gvSort.DoDragDrop(selected_pos_list, DragDropEffects.Move);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in initiating drag!");
            }
        }

        private void gvSort_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                int ColumnIndex = gvSort.HitTest(e.X, e.Y).ColumnIndex;
                int RowIndex = gvSort.HitTest(e.X, e.Y).RowIndex;

                // Only the row header, column 0 or column 1 can start a pick. A click in the
                // delete column leaves the list empty, and the drop then does nothing.
                if ((ColumnIndex > 1) || ((e.Button & MouseButtons.Left) != MouseButtons.Left))
                {
                    gvSort.ClearSelection();
                    selected_pos_list.Clear();
                    return;
                }

                gvSort.ClearSelection();
                selected_pos_list.Clear();

                if (RowIndex != -1)
                {
                    // MultiSelect is off, so the list holds at most one index.
                    gvSort.Rows[RowIndex].Selected = true;
                }

                foreach (DataGridViewRow row in gvSort.SelectedRows)
                {
                    selected_pos_list.Add(row.Index);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in setting up the individual drag objects!");
            }
        }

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
                AddinUtilities.ShowWarningMsg("Error in setting up the mouse action!");
            }
        }
        private void gvSort_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Move is always allowed. DragDrop checks for this effect.
                e.Effect = DragDropEffects.Move;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in completing drag operation!");
            }
        }

        private void gvSort_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Effect == DragDropEffects.Move)
                {
                    System.Drawing.Point location = gvSort.PointToClient(new System.Drawing.Point(e.X, e.Y));
                    int indexOfItemUnderMouseToDrop = gvSort.HitTest(location.X, location.Y).RowIndex;

                    // Nothing moves when no row was picked, when the picked row or the target is
                    // not a clause row, or when the row is dropped on itself.
                    if (selected_pos_list.Count == 0 || indexOfItemUnderMouseToDrop < 0 ||
                        indexOfItemUnderMouseToDrop >= gvSort.Rows.Count - 1 ||
                        selected_pos_list[0] >= gvSort.Rows.Count - 1 ||
                        selected_pos_list[0] == indexOfItemUnderMouseToDrop )
                    {
                        gvSort.ClearSelection();
                        selected_pos_list.Clear();
                        return;
                    }

                    List<DataGridViewRow> rows = new List<DataGridViewRow>();

                    // Each row is removed before the insert, so the drop index is applied to the
                    // shortened row list.
                    foreach (int index in selected_pos_list)
                    {
                        rows.Add(gvSort.Rows[index]);
                        gvSort.Rows.RemoveAt(index);
                    }

                    gvSort.Rows.InsertRange(indexOfItemUnderMouseToDrop, rows.ToArray()); 
                    selected_pos_list.Clear();
                    gvSort.ClearSelection();
                    gvSort.Rows[indexOfItemUnderMouseToDrop].Selected = true;

                    UpdateSpreadsheetWithSortChanges();

                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in dragging row!");
            }
        }

        # endregion // drag and drop of rows

        #region propergate changes
        /// <summary>
        /// Rebuilds the clause list from the grid in row order, skips placeholder rows, and writes
        /// each row index as SortColumnsOrdering. For example, rows [Name, City, &lt;New Sort&gt;]
        /// give Name=0 and City=1.
        /// </summary>
        private void UpdateSpreadsheetWithSortChanges()
        {
            try
            {
                _lstSortsSettings.Clear();

                for (int i = 0; i < gvSort.Rows.Count; i++)
                {
                    if (gvSort.Rows[i].Cells["SortColumn"].Value.ToString() != strNewSortText)
                    {
                        _lstSortsSettings.Add(
                                                new GarvaNor.SSDesignerSort()
                                                {
                                                    SortColumn = gvSort.Rows[i].Cells["SortColumn"].Value.ToString(),
                                                    SortOrder = gvSort.Rows[i].Cells["SortOrder"].Value.ToString(),
                                                    SortColumnsOrdering = i
                                                }
                                             );
                    }
                }
                OnSortSettingsChangedEventArgs args = new OnSortSettingsChangedEventArgs();
                args.lstSortsSettings = _lstSortsSettings;
                // Listeners receive this control's own list instance, which is cleared and
                // refilled on the next change.
                _OnSortSettingsChanged(this, args);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in updating spreadsheet with sort changes!");
            }
        }
        #endregion // propergate changes
        #region WindowsFormsDesigner -  added for 15 & below compatability
        private void gvSort_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex < 0)
                    return;
                DataGridView bgv = sender as DataGridView;
                if (e.ColumnIndex == 3)
                {
                    bgv.Cursor = Cursors.NoMoveVert;
                }
                else
                {
                    bgv.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in modifying cursor state!");
            }
        }

        #endregion

        #region component designer generated code
        protected override void Dispose(bool disposing)
        {
            // components holds only designer-created components. The child controls are disposed
            // by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.gvSort.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.None;
            this.gvSort.BackgroundColor = System.Drawing.Color.White;
            this.gvSort.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvSort.DefaultCellStyle = dataGridViewCellStyle2;
            this.gvSort.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gvSort.GridColor = System.Drawing.SystemColors.ControlLight;
            this.gvSort.Location = new System.Drawing.Point(3, 43);
            this.gvSort.MultiSelect = false;
            this.gvSort.Name = "gvSort";
            this.gvSort.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.Maroon;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvSort.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.gvSort.RowHeadersWidth = 30;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvSort.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.gvSort.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvSort.RowTemplate.Height = 30;
            this.gvSort.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.gvSort.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvSort.Size = new System.Drawing.Size(394, 254);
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
            this.SortOrder.MinimumWidth = 100;
            this.SortOrder.Name = "SortOrder";
            this.SortOrder.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.SortOrder.Width = 100;
            // 
            // RemoveSort
            // 
            this.RemoveSort.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.RemoveSort.HeaderText = "";
            this.RemoveSort.Image = ((System.Drawing.Image)(resources.GetObject("RemoveSort.Image")));
            this.RemoveSort.MinimumWidth = 30;
            this.RemoveSort.Name = "RemoveSort";
            this.RemoveSort.Width = 30;
            // 
            // ucSelectedTable
            // 
            this.ucSelectedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedTable.Location = new System.Drawing.Point(3, 3);
            this.ucSelectedTable.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.ucSelectedTable.Name = "ucSelectedTable";
            this.ucSelectedTable.Size = new System.Drawing.Size(394, 37);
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
            this.tbllayoutSort.Size = new System.Drawing.Size(400, 300);
            this.tbllayoutSort.TabIndex = 0;
            // 
            // SortTabContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tbllayoutSort);
            this.Name = "SortTabContent";
            this.Size = new System.Drawing.Size(400, 300);
            this.Load += new System.EventHandler(this.SortTabContent_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gvSort)).EndInit();
            this.tbllayoutSort.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
