/*
 * A WinForms user control that lists a designer sheet's database columns in a grid, one row per
 * column, and turns each user edit there into a column-settings event for its owner.
 * UpdateColumnsTab fills the grid from an SSDesignerSetting and keeps that object, the connection
 * and the view's base-table data as shared state, and the handlers compare grid cells with those
 * stored settings. Cell edits, row drags, context-menu moves, the two header check boxes and the
 * dropdown and settings dialogs each work out an SSExcelTableChanges for the sheet. When they go
 * ahead, they pass it to UpdateSpreadsheetWithColumnChanges, which rebuilds the column list from
 * the grid rows and raises OnColumnSettingsChanged. The _bgvColumnUpdatedFromCode flag is held
 * true while code writes cells, so those writes do not loop back into the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Utilities;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System.Drawing;

namespace BrivaRel
{
    /// <summary>
    /// The owner must call UpdateColumnsTab before the user can act, because the handlers read
    /// _objDesignerSettings and the header check boxes without null checks. It must also attach a
    /// handler to OnColumnSettingsChanged, because UpdateSpreadsheetWithColumnChanges invokes the
    /// backing delegate directly.
    /// </summary>
    public class ColumnsTabContent : System.Windows.Forms.UserControl
    {

        #region "Event Handlers and EventArgs"


        /// <summary>
        /// Signature of the single notification this control raises; the payload is the nested
        /// OnColumnSettingsChangedEventArgs.
        /// </summary>
        public delegate void OnColumnSettingsChangedEventHandler(object sender, OnColumnSettingsChangedEventArgs e);
        
        private OnColumnSettingsChangedEventHandler _onColumnSettingsChanged;
        /// <summary>
        /// Custom accessors around _onColumnSettingsChanged so the same handler cannot be queued
        /// twice; otherwise one grid edit would run the owner's sheet update once per duplicate
        /// subscription.
        /// </summary>
        public event OnColumnSettingsChangedEventHandler OnColumnSettingsChanged
        {
            add
            {
                // The first subscription arrives while the field is null, so the null test comes
                // first; later ones are skipped when an equal delegate is already in the
                // invocation list.
                if (_onColumnSettingsChanged == null || !_onColumnSettingsChanged.GetInvocationList().Contains(value))
                {
                    _onColumnSettingsChanged += value;
                }
            }
            remove
            {
                // Removing a handler that was never added leaves the delegate unchanged, as with
                // any multicast delegate.
                _onColumnSettingsChanged -= value;
            }
        }

        /// <summary>
        /// Payload built only by UpdateSpreadsheetWithColumnChanges: the whole column list rebuilt
        /// from the grid plus the single sheet-side change that triggered it.
        /// </summary>
        public class OnColumnSettingsChangedEventArgs : EventArgs
        {
            public OnColumnSettingsChangedEventArgs()
            {

            }

            /// <summary>
            /// One entry per grid row in grid order; left empty when lstNewKeyColumns carries a key
            /// selection.
            /// </summary>
            public List<SSDesignerColumn> lstColumnSettings { get; set; }

            /// <summary>
            /// The base table picked for a view, copied from _selectedBaseTable at send time.
            /// </summary>
            public TableInfo UpdatableBaseTable { get; set; }

            /// <summary>
            /// The sheet-side effect of the edit; its ColumnChange stays at the type's default when
            /// the edit needs no column-level action, for example a rename.
            /// </summary>
            public SSExcelTableChanges ExcelTableColumnChange { get; set; }

            /// <summary>
            /// Column names chosen in the key dialog; empty for every other kind of edit.
            /// </summary>
            public List<string> lstNewKeyColumns { get; set; }
            /// <summary>
            /// The lookup returned by the dropdown dialog, or a new empty lookup when the edit did
            /// not involve one.
            /// </summary>
            public SSDesignerColumnLookup DesignerLookup { get; set; }

            /// <summary>
            /// True only when the dropdown dialog reported the lookup as deleted.
            /// </summary>
            public bool IsLookupDeleted { get; set; }

            /// <summary>
            /// Copied from _UpdatedByUser, which the handlers set true before each send.
            /// </summary>
            public bool UpdatedByUser { get; set; }

            /// <summary>
            /// Grid scroll row captured before the edit, so the owner can pass it back into
            /// UpdateColumnsTab and keep the same rows in view.
            /// </summary>
            public int FirstDisplayedScrollingRowIndex { get; set; }

        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Settings from the last UpdateColumnsTab call; the grid edits do not change it, so the
        /// handlers use it as the last confirmed state when deciding what changed and where a
        /// column sits on the sheet.
        /// </summary>
        private SSDesignerSetting _objDesignerSettings { get; set; }

        /// <summary>
        /// Connection passed on to the key and dropdown dialogs; this control does not open it.
        /// </summary>
        private SSDBConnection _objDBConnection { get; set; }

        /// <summary>
        /// Passed on to the key and dropdown dialogs together with the connection.
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// Maps view column names to their base tables; starts empty and is replaced wholesale by
        /// SetUpdatableViewColumns.
        /// </summary>
        private List<UpdatebleViewColumn> _updatableViewColumns { get; set; }

        /// <summary>
        /// Base table used for updates when the table type is a view; read from the settings on
        /// each fill and replaced when the user picks one in the base-table dialog. Its
        /// SchemaAndName is read directly, so it must not be null on the view paths.
        /// </summary>
        private TableInfo _selectedBaseTable { get; set; }

        /// <summary>
        /// Guard flag: while true, CellValueChanged and both header check box handlers return at
        /// once, so cell writes made by code are not taken for user edits.
        /// </summary>
        private bool _bgvColumnUpdatedFromCode { get; set; }

        /// <summary>
        /// Reset from the settings on each fill, set true by every user action before a send, and
        /// copied into the event args.
        /// </summary>
        private bool _UpdatedByUser { get; set; }

        #endregion

        #region "Controls"

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imlstDBIcons;
        private System.Windows.Forms.DataGridView gvColumns;
        private System.Windows.Forms.TableLayoutPanel tbllayoutColumns;
        private InfoHeader ucSelectedTable;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ShowColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ReadOnly;
        private System.Windows.Forms.DataGridViewImageColumn DropDownList;
        private System.Windows.Forms.DataGridViewImageColumn Settings;
        private System.Windows.Forms.ToolTip toolTipDynamicReadOnlyIcon;
        private System.Windows.Forms.LinkLabel lnkDynamicReadOnly;
        /// <summary>
        /// Holds the last row context menu so it can be disposed on the next right-click or when
        /// the control is disposed.
        /// </summary>
        private System.Windows.Forms.ContextMenu _rowContextMenu;

        #endregion


        #region "Imagelist and images for cell"

        /// <summary>
        /// Index 0 is drawn when the column has no lookup, index 1 when lstColumnLookups holds one
        /// for its database name.
        /// </summary>
        Image[] LookupImages = { global::BrivaRel.Properties.Resources.DropDownListIcon_WithKeyGrey, global::BrivaRel.Properties.Resources.DropDownListIcon_BlueKey_YellowPen };
        /// <summary>
        /// Index 1 marks a column with a SQL mapping, a user default value or a formula; index 0 is
        /// used otherwise.
        /// </summary>
        Image[] SettingsCogImages = { global::BrivaRel.Properties.Resources.Cog, global::BrivaRel.Properties.Resources.Cog_YellowPen };
        #endregion "Imagelist and images for cell"

        #region "user control"
        /// <summary>
        /// Sets up the list and the auto-scroll timestamp before building the controls; like the
        /// other handlers here, any exception is logged and shown as a warning instead of being
        /// rethrown.
        /// </summary>
        public ColumnsTabContent()
        {
            try
            {
                _updatableViewColumns = new List<UpdatebleViewColumn>();
                // Seeds the drag auto-scroll throttle so the first comparison in
                // gvColumns_DragOver has a valid time.
                _lastAutoScroll = DateTime.Now;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("user control --- caused a problem. Possible cause: ColumnsTabContent");
            }  
        }

        
        /// <summary>
        /// Runs when the control first loads; it only adjusts layout and the link tooltip, not the
        /// grid data.
        /// </summary>
        private void ColumnsTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                Dock = System.Windows.Forms.DockStyle.Fill;
                // Fill mode lets ColumnName take the spare width, since the other four columns
                // have AutoSizeMode None and fixed widths.
                gvColumns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
                toolTipDynamicReadOnlyIcon.SetToolTip(lnkDynamicReadOnly, Properties.Resources.DynamicReadOnlyTooltipColumns);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ColumnsTabContent_Load --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        #endregion user control

        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list are seen by the base-table logic here.
        /// </summary>
        public void SetUpdatableViewColumns(List<UpdatebleViewColumn> updatebleViewColumns)
        {
            _updatableViewColumns = updatebleViewColumns;
        }

        //maintain a copy of the session in this form, so we do not have to accech SSDesignerSettings
        public void UpdateColumnsTab(SSDesignerSetting objDesignerSetting, SSDBConnection objDBConnection, string SQLPasswordNotSavedInDocument, int FirstDisplayedScrollingRowIndex)
        {
            // Rebuilds every row from the settings, then re-adds or reuses the header check boxes,
            // restores the scroll position and clears the selection. The order matters: the scroll
            // index is set while the rows exist, the selection is cleared after it, and the header
            // boxes are placed last.
            try
            {
                // Keeps the session objects so later handlers can compare against them and pass
                // them to dialogs without calling back to the owner.
                _objDesignerSettings = objDesignerSetting;
                _objDBConnection = objDBConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
                _UpdatedByUser = _objDesignerSettings.UpdatedByUser;
                _selectedBaseTable = _objDesignerSettings.ViewsUpdatableBaseTable;

                // Raised before Rows.Clear so that clearing and filling the rows cannot reach
                // gvColumns_CellValueChanged as user edits.
                _bgvColumnUpdatedFromCode = true;
                gvColumns.Rows.Clear();

                foreach (SSDesignerColumn objColumn in _objDesignerSettings.lstColumnSettings)
                {
                    SSDesignerColumn col = objColumn;
                    // The row is added empty and fetched back by its index so each cell can be set
                    // by column name.
                    gvColumns.Rows.Add();
                    int rIndex = gvColumns.RowCount - 1;
                    System.Windows.Forms.DataGridViewRow row = gvColumns.Rows[rIndex];
                    // Row.Tag holds the database column name and HeaderCell.Tag holds the key
                    // flag; every later lookup into lstColumnSettings and the key checks depend on
                    // these two tags.
                    row.Tag = col.DatabaseColumnInfo.DatabaseColumnName;
                    row.Cells["ColumnName"].Value = col.CustomColumnName;
                    row.Cells["ShowColumn"].Value = col.ShowColumn;
                    row.Cells["ReadOnly"].Value = col.IsReadOnly;
                    row.HeaderCell.Tag = col.IsKeyColumn;
                    //if it is not shown, then you can not make it read only
                    if (!col.ShowColumn)
                    {
                        // A hidden column gets a disabled ReadOnly check box;
                        // gvColumns_CellValueChanged switches it back on when the column is shown
                        // again.
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells["ReadOnly"]);
                    }
                    else
                    {
                        DataGridViewUtilities.EnableGridViewCheckBox(row.Cells["ReadOnly"]);
                    }
                    // Key columns never get an active ReadOnly box here; their ShowColumn box
                    // stays active only when the key is mapped to a SQL query.
                    if (col.IsKeyColumn){
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells["ReadOnly"]);
                        //if is a key column and mapped to a sql query then show
                        if (col.MappedToSQLQuery.Length == 0)
                        {
                            DataGridViewUtilities.DisableGridViewCheckBox(row.Cells["ShowColumn"]);
                        }
                    }
                    // Audit columns, pivot key and value columns and, when the table has pivoted
                    // columns, the identity column get both check boxes disabled, whatever the
                    // earlier checks set.
                    if (col.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.ModifiedDateColumnName || 
                        col.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.ModifiedByColumnName ||
                        col.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.CreatedDateColumnName || 
                        col.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.CreatedByColumnName ||
                        _objDesignerSettings.IsPivotValueColumn(col)||_objDesignerSettings.IsPivotKeyColumn(col) ||
                        (_objDesignerSettings.HasPivotedColumns() && col.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.IdentityColumn))
                    {
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells["ReadOnly"]);
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells["ShowColumn"]);
                    }

                    // The tooltip on the Settings cell reads as the database name, " - ", the type
                    // text from GetColumnTypeAndLength, then " (Identity)" and " (Not Null)" when
                    // those apply.
                    DataGridViewCell cellShowColumn = row.Cells["Settings"];
                    cellShowColumn.ToolTipText = col.DatabaseColumnInfo.DatabaseColumnName + " - " + col.DatabaseColumnInfo.GetColumnTypeAndLength()
                                                + (col.DatabaseColumnInfo.IsIdentity ? " (Identity)" : "")
                                                + (!col.DatabaseColumnInfo.IsNullable ? " (Not Null)" : "");

                    // The dropdown icon only marks whether a lookup is stored for this database
                    // column name; the lookup itself is loaded when the cell is clicked.
                    if (_objDesignerSettings.lstColumnLookups.Find(x => x.DatabaseColumnName == col.DatabaseColumnInfo.DatabaseColumnName) != null)
                    {
                        row.Cells["DropDownList"].Value = LookupImages[1];
                    }
                    else
                    {
                        row.Cells["DropDownList"].Value = LookupImages[0];
                    }
                    // Any one of the three settings is enough to show the marked cog image.
                    if (col.MappedToSQLQuery.Length > 0 || col.UserDefinedDefaultValue.Length > 0 || col.IsFormulaColumn)
                    {
                        row.Cells["Settings"].Value = SettingsCogImages[1];
                    }
                    else
                    {
                        row.Cells["Settings"].Value = SettingsCogImages[0];
                    }
                }

                //only add the checkboxes if it does not exist yet
                if (gvColumns.Controls["chkShowAll"] == null)
                {
                    // The header check boxes are child controls of the grid, created once and
                    // found again by Name on later fills, so their CheckedChanged handlers are
                    // wired only once.
                    CheckBox chkBox = new CheckBox();
                    chkBox.BackColor = Color.Transparent;
                    chkBox.Name = "chkShowAll";
                    chkBox.Size = new Size(15, 14);
                    chkBox.CheckedChanged += new EventHandler(chkShowAll_Click);

                    gvColumns.Controls.Add(chkBox);
                }

                if (gvColumns.Controls["chkReadOnlyAll"] == null)
                {
                    CheckBox chkBox = new CheckBox();
                    chkBox.BackColor = Color.Transparent;
                    chkBox.Name = "chkReadOnlyAll";
                    chkBox.Size = new Size(15, 14);
                    chkBox.CheckedChanged += new EventHandler(chkReadOnlyAll_Click);

                    gvColumns.Controls.Add(chkBox);
                }

                // Sets each header box to Checked, Unchecked or Indeterminate from the new rows.
                // Both helpers set _bgvColumnUpdatedFromCode false when they return, so the steps
                // after them run with the guard off.
                SetCheckboxShownAllState();
                SetCheckboxAllReadOnlyState();

                // The saved scroll row is clamped to the last row; for example a saved row of 12
                // with 5 rows gives 4, and 0 leaves the grid at its top.
                if (FirstDisplayedScrollingRowIndex > 0 && gvColumns.Rows.Count > 0){
                    gvColumns.FirstDisplayedScrollingRowIndex = Math.Min(FirstDisplayedScrollingRowIndex, gvColumns.Rows.Count - 1);
                }

                //clear selection needs to be after firstdisplayedscrollingrowindex
                gvColumns.ClearSelection();

                //required so the checkboxes remain over the header columns
                RepositionHeaderCheckboxes();

                // Mono puts the first added row's name cell into edit (EditOnEnter) before its
                // value is written; the editor is reloaded so ending that edit keeps the name.
                gvColumns.RefreshEdit();

                // Cleared only after all the fill steps, so user edits are handled again from here
                // on.
                _bgvColumnUpdatedFromCode = false;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("UpdateColumnsTab --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        //the tableControl will send update, so that the Columns tab is actually the selected one displayed on the designer sheet.
        public void UpdateSelectedTableUC(string strTable)
        {
            // Shows the given table name in the header strip above the grid.
            try
            {
                this.ucSelectedTable.SetText(strTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("UpdateSelectedTableUC --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Does nothing before the first UpdateColumnsTab. Afterwards a non-empty
        /// DynamicReadOnlyColumnsNamedRange selects the highlighted icon on the link.
        /// </summary>
        public void SetDynamicReadOnlyIcon()
        {
            try
            {
                if (_objDesignerSettings != null)
                {
                    this.lnkDynamicReadOnly.Image = _objDesignerSettings.DynamicReadOnlyColumnsNamedRange != "" ? global::BrivaRel.Properties.Resources.DynamicReadOnlySelectedThin : global::BrivaRel.Properties.Resources.DynamicReadOnlyThin;
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("UpdateSelectedTableUC --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Routes clicks by column: the row header opens the key dialog, the DropDownList column
        /// opens the lookup dialog and the Settings column opens the column details dialog; other
        /// cells are left to CellValueChanged.
        /// </summary>
        private void gvColumns_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            try
            {
                // Clicks on the column header row have RowIndex -1 and are ignored.
                if (e.RowIndex < 0){
                    return;
                }

                // Captured before any dialog opens, so the row then in view can be restored after
                // the owner redraws the grid.
                int Prev_FirstDisplayedScrollingRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;

                //update the key column columns
                if (e.ColumnIndex == -1)
                {
                    // An empty list means the dialog was cancelled or failed, and nothing is sent.
                    List<string> lstNewKeyColumns = ShowSelectKeysDialog();
                    
                    if (lstNewKeyColumns.Count == 0){
                        return;
                    }

                    // Sends only the key list; with keys present,
                    // UpdateSpreadsheetWithColumnChanges leaves the column list empty.
                    _UpdatedByUser = true;
                    //even though it was not a column opertion as fase as excel is concerned, it is as far as the user is concerned
                    //so make sure the scroller is put on the correct row
                    UpdateSpreadsheetWithColumnChanges(new SSExcelTableChanges(), lstNewKeyColumns, Prev_FirstDisplayedScrollingRowIndex);
                }
                //update the DropDown List
                if (e.ColumnIndex == this.gvColumns.Columns["DropDownList"].Index)
                {
                    //initial show to inforom a new user, they can assign lookups
                    if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown)
                    {
                        // The intro window is shown modeless over the host window once; the
                        // persisted flag and file save stop it appearing again.
                        NativeWindow nw = ExcelWorkbookUtilities.GetExcelWindow();
                        Globals.SSAddIn.objdlgDropDownLists = new dlgIntro10DropDownLists();
                        Globals.SSAddIn.objdlgDropDownLists.Show(nw);

                        // The handle borrowed from the host window is released once the intro has
                        // been shown.
                        nw.ReleaseHandle();

                        Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                    //update the Drop Down List
                    string strDBColumnName = gvColumns.Rows[e.RowIndex].Tag.ToString();
                    
                    //find the lookup for this column
                    SSDesignerColumnLookup objLookup = _objDesignerSettings.lstColumnLookups.FirstOrDefault(x => x.DatabaseColumnName == strDBColumnName);
                    
                    // A column without a stored lookup gets a new empty one, so the dialog always
                    // has an object to edit.
                    if (objLookup == null){
                        objLookup = new SSDesignerColumnLookup();
                    }

                    // Row tags come from the same lstColumnSettings during the fill, so a column
                    // with this name is expected to be found.
                    SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == strDBColumnName);
                    
                    // The dialog gets the mapped database, schema and table, the column name,
                    // whether it allows nulls, and the connection details it needs.
                    dlgColumnsTabDropDownList dlgLookup = new dlgColumnsTabDropDownList(objLookup, _objDesignerSettings.MappedToDatabase, _objDesignerSettings.MappedToSchema, _objDesignerSettings.MappedToTable, strDBColumnName, objColumn.DatabaseColumnInfo.IsNullable, _objDBConnection, _SQLPasswordNotSavedInDocument);
                    System.Windows.Forms.DialogResult dlgResult = dlgLookup.ShowDialog();

                    // Only OK leads to a send; a cancelled dialog is only disposed.
                    if (dlgLookup.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        // Starts at the default change type, which a non-deleting OK keeps, so the
                        // owner gets the new lookup without a column-level sheet change.
                        SSExcelTableChanges excelTableChanges = new SSExcelTableChanges();

                        if (dlgLookup.IsDeleted == true){

                            // A deleted lookup is reported as a removed lookup at the column's
                            // sheet position (the column stays; its list goes). Example: a table
                            // starting at sheet column 3, with the column at table index 2, gives
                            // 3 + 2 - 1 = 4.
                            int ExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(objColumn);
                            int UpperLeftColumnIndex = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(_objDesignerSettings.UpperLeftCell);
                            excelTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.LookupRemoved;
                            excelTableChanges.CurrentExcelColumnIndex = UpperLeftColumnIndex + ExcelTableIndex - 1;

                        }

                        // Passes the dialog's updated lookup and its deleted flag together with
                        // the sheet change.
                        _UpdatedByUser = true;
                        UpdateSpreadsheetWithColumnChanges(excelTableChanges, Prev_FirstDisplayedScrollingRowIndex, dlgLookup.objUpdatedLookupColumn, dlgLookup.IsDeleted);

                        //also update imexport data - when dropdown lookup changes it will refresh the grid, but the panel was not updated - here
                        //or perhaps somewhere else
                        SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                        // The import-filter panel is passed false and may come back null, hence
                        // the conditional call; when present it redraws the filters the worksheet
                        // uses.
                        SelectImportDataFilter importFilterControl = ssWorkbook.GetImportFilterControl(false);
                        importFilterControl?.ShowTreeFiltersInUseByWorksheet(ssWorkbook);
                    }
                    // The dialog is disposed on both OK and cancel.
                    dlgLookup.Dispose();
                }
                //Cog/Settings column (computed value or user default value, or Key color is clicked)
                else if (e.ColumnIndex == this.gvColumns.Columns["Settings"].Index)
                {
                    // The row tag gives the database name that links the grid row to its stored
                    // settings.
                    string strTableCurrentDBColumnName = gvColumns.Rows[e.RowIndex].Tag.ToString();

                    //default value is out of scope
                    //the values that can be updated in this form are Sumif and columnChanged
                    SSDesignerColumn objColumnOnDesigner = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == strTableCurrentDBColumnName);
                    List<string> lstNewKeyColumns = new List<string>();

                    // Dialog results are written into this second column object, built from the
                    // stored one, so each field can still be compared with the stored value below.
                    SSDesignerColumn objColumn = new SSDesignerColumn(objColumnOnDesigner);

                    // The last argument is true when this column is the pivot value or pivot key
                    // column.
                    dlgTableColumnDetails objDlgTableColumns = new dlgTableColumnDetails(objColumnOnDesigner,
                                                                            _objDesignerSettings.TableType,
                                                                            _updatableViewColumns,
                                                                            _objDesignerSettings.HasPivotedColumns(),
                                                                            _objDesignerSettings.PivotValueColumn == strTableCurrentDBColumnName || _objDesignerSettings.PivotKeyColumn == strTableCurrentDBColumnName);

                    // Shown modally without an owner window, unlike the key and base-table
                    // dialogs.
                    objDlgTableColumns.ShowDialog();

                    if (objDlgTableColumns.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        // Becomes true as soon as any compared property differs; when it stays
                        // false, nothing is sent.
                        bool columnPropertyChanged = false;

                        // Keeps the default change type unless the formula setting changes below.
                        SSExcelTableChanges excelTableColumnChange = new SSExcelTableChanges();

                        //lets see if the user has requested to update the key column columns
                        if (objDlgTableColumns.SelectKeysButtonClicked )
                        {
                            // Choosing keys from inside the details dialog opens the key dialog;
                            // cancelling it drops every other change made in the details dialog as
                            // well.
                            lstNewKeyColumns = ShowSelectKeysDialog();

                            if (lstNewKeyColumns.Count > 0){
                                columnPropertyChanged = true;
                            }
                            else{
                                objDlgTableColumns.Dispose();
                                return;
                            }
                        }

                        // A changed identity flag sets both IsIdentity and IsPrimaryKey on the
                        // copy to the dialog's value, so unticking identity also clears the
                        // primary-key flag.
                        if (objColumnOnDesigner.DatabaseColumnInfo.IsIdentity != objDlgTableColumns.isIdentity)
                        {
                            objColumn.DatabaseColumnInfo.IsIdentity = objDlgTableColumns.isIdentity;
                            objColumn.DatabaseColumnInfo.IsPrimaryKey = objDlgTableColumns.isIdentity;
                            columnPropertyChanged = true;
                        }

                        // Switching formula mode on or off asks the sheet to clear that column's
                        // contents. The index sent is the stored ColumnOrder itself, without the
                        // table's first-column offset used elsewhere.
                        if (objColumnOnDesigner.IsFormulaColumn != objDlgTableColumns.IsFormulaColumn)
                        {
                            objColumn.IsFormulaColumn = objDlgTableColumns.IsFormulaColumn;
                            excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnContentCleared;
                            excelTableColumnChange.CurrentExcelColumnIndex = objColumnOnDesigner.ColumnOrder;
                            columnPropertyChanged = true;
                        }

                        //SQL Computed value changed
                        if (objColumnOnDesigner.MappedToSQLQuery != objDlgTableColumns.MapToSQLQuery)
                        {
                            // A changed SQL mapping is sent as column data only; it adds no sheet
                            // change of its own.
                            objColumn.MappedToSQLQuery = objDlgTableColumns.MapToSQLQuery;
                            columnPropertyChanged = true;
                        }
                        //user define default has changed
                        if (objColumnOnDesigner.UserDefinedDefaultValue != objDlgTableColumns.DefaultValue)
                        {
                            // The user default is compared as text, and any difference counts as a
                            // change.
                            objColumn.UserDefinedDefaultValue = objDlgTableColumns.DefaultValue;
                            columnPropertyChanged = true;
                        }

                        // One send carries every changed property together with any key change,
                        // through the copy built from the stored column.
                        if (columnPropertyChanged)
                        {
                            _UpdatedByUser = true;
                            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, objColumn, lstNewKeyColumns, Prev_FirstDisplayedScrollingRowIndex);

                            // Same import-filter refresh as after a lookup edit, since the column
                            // settings it reads may have changed.
                            SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                            SelectImportDataFilter importFilterControl = ssWorkbook.GetImportFilterControl(false);
                            importFilterControl?.ShowTreeFiltersInUseByWorksheet(ssWorkbook);
                        }
                    }
                    // Disposed on every path that reaches here; the cancelled key-dialog path
                    // disposes it before returning.
                    objDlgTableColumns.Dispose();
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_CellClick --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Commits a pending check box edit at once, so CellValueChanged fires on the click instead
        /// of when the cell is left.
        /// </summary>
        private void gvColumns_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            try
            {
                //this event is just for the checkbox single cilck
                bool b = gvColumns.CommitEdit(System.Windows.Forms.DataGridViewDataErrorContexts.Commit);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_CellContentClick --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Turns a changed name, ShowColumn or ReadOnly cell into a sheet change and a send. Edits
        /// that match the stored settings, or that were made by code, are dropped early.
        /// </summary>
        private void gvColumns_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {

            try
            {
                // Header-row events and writes made while the guard is up stop here.
                if (e.RowIndex == -1 || _bgvColumnUpdatedFromCode)
                {
                    return;
                }

                // Mono raises CellValueChanged whenever an edit ends, also when the cell still
                // holds the stored value; such an event changes nothing and sends nothing.
                SSDesignerColumn storedColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());
                // The cell value is read once and compared as text below, because check box cells
                // hold boxed booleans.
                object cellValue = gvColumns.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                // A cell equal to its stored setting means no real change. This check also stops
                // the second event caused when code puts a value back, for example the stored name
                // after an empty rename.
                if (storedColumn != null && cellValue != null &&
                    ((e.ColumnIndex == gvColumns.Columns["ColumnName"].Index && cellValue.ToString() == storedColumn.CustomColumnName) ||
                     (e.ColumnIndex == gvColumns.Columns["ShowColumn"].Index && bool.Parse(cellValue.ToString()) == storedColumn.ShowColumn) ||
                     (e.ColumnIndex == gvColumns.Columns["ReadOnly"].Index && bool.Parse(cellValue.ToString()) == storedColumn.IsReadOnly)))
                {
                    return;
                }

                // Set only after both early exits, so dropped events leave the flag as it was.
                _UpdatedByUser = true;

                // Saved now, before any dialog or message can move the grid.
                int Prev_FirstDisplayedScrollingRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;

                //handle change of Column name
                if (e.ColumnIndex == gvColumns.Columns["ColumnName"].Index)
                {
                    // An empty name is refused: a message is shown, the stored name is written
                    // back and nothing is sent. The write-back raises CellValueChanged again,
                    // which the stored-value check above ends.
                    if (gvColumns.Rows[e.RowIndex].Cells["ColumnName"].Value == null)
                    {
                        System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Please enter a column Name");
                        gvColumns.Rows[e.RowIndex].Cells["ColumnName"].Value = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString()).CustomColumnName;
                        return;
                    }
                }

                // The sheet column number of the table's upper-left cell; each table index below
                // is turned into a sheet column as tableFirstCol + index - 1.
                int tableFirstCol = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(_objDesignerSettings.UpperLeftCell);

                SSExcelTableChanges excelTableColumnChange = new SSExcelTableChanges();

                //handle when showecolumn changes
                if (e.ColumnIndex == gvColumns.Columns["ShowColumn"].Index)
                {
                    //when the show column changes, we have to add/remove the listobject column
                    DataGridViewRow currentDGVRow = gvColumns.Rows[e.RowIndex];

                    // The stored settings still hold the old ShowColumn value, so for a column
                    // being shown the search below cannot find the column itself.
                    SSDesignerColumn designerColumnChangedColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());

                    //when its turned on, the column is placed after the last visible column before it
                    if (bool.Parse(currentDGVRow.Cells["ShowColumn"].Value.ToString()))
                    {
                        // A shown column goes right after the last visible column that comes
                        // before it in ColumnOrder, or to table index 1 when there is none.
                        int ExcelTableIndex = 1;

                        //find the last visible column before this one (with sort order), to find out where to put the new column
                        SSDesignerColumn LastListObjectColumn = _objDesignerSettings.lstColumnSettings.FindAll(x => x.ShowColumn).OrderBy(x => x.ColumnOrder).ToList().LastOrDefault(x => x.ColumnOrder <= designerColumnChangedColumn.ColumnOrder);
                        if (LastListObjectColumn == null)
                        {
                            ExcelTableIndex = 1;
                        }
                        else
                        {
                            // Example: with the last earlier visible column at table index 3, the
                            // new column gets index 4; with the table starting at sheet column 2,
                            // that is sheet column 2 + 4 - 1 = 5.
                            ExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(LastListObjectColumn) + 1;
                            // A pivot value column spreads over several sheet columns, so one per
                            // extra pivoted column is added; with 3 pivoted columns, index 4
                            // becomes 6.
                            if (_objDesignerSettings.IsPivotValueColumn(LastListObjectColumn))
                            {
                                ExcelTableIndex = ExcelTableIndex + _objDesignerSettings.lstPivotedColumns.Count - 1;
                            }
                        }
                        // Reported as an added column at the computed sheet position.
                        excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnAdded;
                        excelTableColumnChange.CurrentExcelColumnIndex = tableFirstCol + ExcelTableIndex - 1;
                    }
                    else
                    {
                        // A hidden column is reported as removed from the sheet position it holds
                        // now, taken from the stored settings.
                        int ExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(designerColumnChangedColumn);
                        excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnRemoved;
                        excelTableColumnChange.CurrentExcelColumnIndex = tableFirstCol + ExcelTableIndex - 1;
                    }

                    // Brings the ShowColumn header box into line with the changed row.
                    SetCheckboxShownAllState();

                    //if the column is not shown, you can not make it readonly
                    if (!bool.Parse(((System.Windows.Forms.DataGridViewCheckBoxCell)currentDGVRow.Cells["ShowColumn"]).Value.ToString()))
                    {
                        // The ReadOnly box follows the new ShowColumn state, as in
                        // UpdateColumnsTab.
                        DataGridViewUtilities.DisableGridViewCheckBox(currentDGVRow.Cells["ReadOnly"]);
                    }
                    else
                    {
                        DataGridViewUtilities.EnableGridViewCheckBox(currentDGVRow.Cells["ReadOnly"]);
                    }
                    

                }
                else if (e.ColumnIndex == gvColumns.Columns["ReadOnly"].Index)
                {
                    // With pivoted columns, clearing ReadOnly on a column that is not a key, not
                    // the identity and not the pivot value column is undone with a warning.
                    if (_objDesignerSettings.HasPivotedColumns())
                    {
                        //if the pivoted column detail row is set to readonly change to editable + show message.
                        if (!bool.Parse(gvColumns.Rows[e.RowIndex].Cells["ReadOnly"].Value.ToString()))
                        {
                            SSDesignerColumn x = _objDesignerSettings.lstColumnSettings.Find(y => y.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());
                            if (!x.IsKeyColumn && !x.DatabaseColumnInfo.IsIdentity && x.DatabaseColumnInfo.DatabaseColumnName != _objDesignerSettings.PivotValueColumn)
                            {
                                if (MessageBox.Show("One of the Key columns or the auto-increment indentity column must be updatable for Updates to occur."
                                                   + Environment.NewLine + Environment.NewLine +
                                                   "If column " + x.DatabaseColumnInfo.DatabaseColumnName + " is keyed, updates only occur when one key is present, or when the Primary Table Detail on Views tab, has the column selected."
                                                    , "Key column"
                                                   , MessageBoxButtons.OK
                                                   , MessageBoxIcon.Warning
                                                   , MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.Cancel)
                                {
                                    // The guard keeps the reset from being handled as a new edit;
                                    // RefreshEdit pushes the value into the check box editor
                                    // before the guard drops. The return means nothing is sent.
                                    _bgvColumnUpdatedFromCode = true;
                                    gvColumns.Rows[e.RowIndex].Cells["ReadOnly"].Value = true;
                                    gvColumns.RefreshEdit();
                                    _bgvColumnUpdatedFromCode = false;
                                    return;
                                }
                            }
                        }
                    }
                    //if the table type is a view, then if no read only columns, set the baseTable columns to all be readonly
                    if (_objDesignerSettings.TableType == TableType.View)
                    {
                        // The base-table check runs only for views that already have a base table
                        // named.
                        if (_selectedBaseTable.SchemaAndName.Length > 0){
                            List<UpdatebleViewColumn> lstEditableColumns = new List<UpdatebleViewColumn>();

                            bool ShowUserBaseTableDlg = false;
                            // Every non-key row whose ReadOnly cell is false is sorted by whether
                            // it maps to a known base table; an unmapped one forces the base-table
                            // dialog.
                            foreach (DataGridViewRow row in gvColumns.Rows)
                            {
                                // HeaderCell.Tag holds the key flag written in UpdateColumnsTab.
                                if (!bool.Parse(row.HeaderCell.Tag.ToString()))
                                {
                                    if (!bool.Parse(row.Cells["ReadOnly"].Value.ToString()))
                                    {
                                        UpdatebleViewColumn objTableToUpdate = _updatableViewColumns.Find(x => x.ViewColumnName == row.Tag.ToString());
                                        if (objTableToUpdate != null)
                                        {
                                            lstEditableColumns.Add(objTableToUpdate);
                                        }
                                        else
                                        {
                                            ShowUserBaseTableDlg = true;
                                        }
                                    }
                                }
                            }

                            //Inform user when changing to a view, if there are readonly columns with multiple base tables, they need to pick the updatable base table
                            //the user may need to select the BaseTable if they may have chaged the read only on a columns that is imported but not showing yet, and if there are more than one base Table
                            if (lstEditableColumns.Select(x => x.BaseTableSchemaName + "." + x.BaseTableName).Distinct().ToList().Count > 1 || ShowUserBaseTableDlg)
                            {
                                // The dialog lists each base table once, taken from all view
                                // columns and not just the rows counted above.
                                List<TableInfo> lstUniqueBaseTables = GetUniqueBaseTables(_updatableViewColumns);

                                TableInfo objSelectedBaseTable = _selectedBaseTable;
                                // The base table of the column just changed is preselected when it
                                // is in the list; otherwise the current base table stays
                                // preselected.
                                UpdatebleViewColumn updatableViewColumn = _updatableViewColumns.Find(x => x.ViewColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());
                                //if the column changing is readonly with a different base table then the current selected, then dont pre-select it
                                if (updatableViewColumn != null && lstUniqueBaseTables.Find(x => x.SchemaAndName == updatableViewColumn.BaseTableSchemaAndName) != null)
                                {
                                    objSelectedBaseTable = lstUniqueBaseTables.Find(x => x.SchemaAndName == updatableViewColumn.BaseTableSchemaAndName);
                                }

                                // The host window is borrowed as the dialog owner and released
                                // straight after the dialog closes.
                                NativeWindow nw = ExcelWorkbookUtilities.GetExcelWindow();
                                dlgSelectViewsBaseTable objdlgSelectViewBaseTable = new dlgSelectViewsBaseTable(lstUniqueBaseTables, objSelectedBaseTable);
                                System.Windows.Forms.DialogResult dr = objdlgSelectViewBaseTable.ShowDialog(nw);
                                nw.ReleaseHandle();

                                //the user clicked cancel, so change the column back to editable willi the trigger firing for the next column change
                                if (objdlgSelectViewBaseTable.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    // Cancel puts the changed cell back to true under the guard
                                    // and returns without sending anything.
                                    _bgvColumnUpdatedFromCode = true;
                                    //set the column back to be read-only = true again <must be true not false>
                                    gvColumns.Rows[e.RowIndex].Cells["ReadOnly"].Value = true;
                                    //this will cause a second cellValueChanged for reach readonly that was changed to be readonly (this just undoes that last readonly change)
                                    gvColumns.RefreshEdit();
                                    _bgvColumnUpdatedFromCode = false;
                                    objdlgSelectViewBaseTable.Dispose();
                                    return;
                                }

                                // The picked table replaces the current base table and is sent
                                // with the change.
                                _selectedBaseTable = objdlgSelectViewBaseTable.SelectedBaseTable;
                                objdlgSelectViewBaseTable.Dispose();
                                //mark all base Table columns as updatable
                                if (_selectedBaseTable.SchemaAndName.Length > 0)
                                {
                                    // After a pick, every column of the chosen base table gets its
                                    // cell set to true and all other rows false. One change of the
                                    // read-only columns with no column index covers the whole table.
                                    SetBaseTableColumnsToEditable(_selectedBaseTable);
                                    // Pre-sets the change type so the per-column branch below is
                                    // skipped.
                                    excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ReadOnlyColumnsChanged;
                                }
                            }
                        }
                    }
                    
                    // Reached for tables, for views without a dialog, and when the picked table
                    // name is empty; the change then names just this column's sheet position.
                    if (excelTableColumnChange.ColumnChange != SSExcelTableChanges.ColumnChangeType.ReadOnlyColumnsChanged)
                    {
                        SSDesignerColumn designerColumnChangedColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());
                        int ExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(designerColumnChangedColumn);
                        if (bool.Parse(gvColumns.Rows[e.RowIndex].Cells["ReadOnly"].Value.ToString()))
                        {
                            excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnSetReadOnly;
                            // A true ReadOnly cell is sent as ColumnSetReadOnly; a false one goes
                            // to the else branch as ColumnSetEditable. Both use the column's
                            // current sheet position.
                            excelTableColumnChange.CurrentExcelColumnIndex = tableFirstCol + ExcelTableIndex - 1;
                        }
                        else
                        {
                            excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnSetEditable;
                            excelTableColumnChange.CurrentExcelColumnIndex = tableFirstCol + ExcelTableIndex - 1;
                        }
                    }

                    // Brings the ReadOnly header box into line with all the rows after the change.
                    SetCheckboxAllReadOnlyState();
                }
                // Every path that reaches here sends; a rename goes with the default change type
                // and only changes the sent column list.
                UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, Prev_FirstDisplayedScrollingRowIndex);

            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_CellValueChanged --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        #region "Drag & Drop"
        /// <summary>
        /// Starts a drag while the left button is held over the row header grip; cells in data
        /// columns never start one.
        /// </summary>
        private void gvColumns_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                //row Index of dragged item
                if ((e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left)
                {
                    //only the row header (the grip) can start a drag
                    if (gvColumns.HitTest(e.X, e.Y).ColumnIndex > -1)
                    {
                        return;
                    }

                    // Passes the list of recorded rows as drag data; when MouseDown recorded
                    // nothing, DragOver and DragDrop return at once.
                    System.Windows.Forms.DragDropEffects ddeffects = gvColumns.DoDragDrop(_selected_pos_list, System.Windows.Forms.DragDropEffects.Move);
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Mouse Move --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Row indexes recorded by MouseDown for dragging; since MultiSelect is off it holds at
        /// most one index.
        /// </summary>
        List<int> _selected_pos_list = new List<int>();

        /// <summary>
        /// Records the clicked row for a drag only on a left click in the row header; any other
        /// click clears the record so no drag can follow.
        /// </summary>
        private void gvColumns_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Both hit tests use the same point; the column index tells the row header (-1)
                // apart from cells.
                int ColumnIndexOfItemUnderMouseClick = gvColumns.HitTest(e.X, e.Y).ColumnIndex;
                int RowIndexOfItemUnderMouseClick = gvColumns.HitTest(e.X, e.Y).RowIndex;

                //we never use the multiple selct feature, we just need to capture the rowIndex & handle dragndrop/custom context menu
                //only a left click on the row header starts a drag
                if (ColumnIndexOfItemUnderMouseClick > -1 || (e.Button & System.Windows.Forms.MouseButtons.Left) == 0)
                {
                    // Clearing here keeps an earlier row from being dragged by a click somewhere
                    // else.
                    _selected_pos_list.Clear();
                    return;
                }

                //clear selection if any
                gvColumns.ClearSelection();
                _selected_pos_list.Clear();

                //add on mouse down
                if (RowIndexOfItemUnderMouseClick != -1)
                {
                    // A click below the last row has RowIndex -1, selects nothing and leaves the
                    // record empty.
                    gvColumns.Rows[RowIndexOfItemUnderMouseClick].Selected = true;
                }

                // The selected rows give the indexes to move; with FullRowSelect and single select
                // this is the clicked row.
                foreach (System.Windows.Forms.DataGridViewRow dgvSRow in gvColumns.SelectedRows)
                {
                    _selected_pos_list.Add(dgvSRow.Index);
                }

            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("UpdateSelectedTableUC --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Time of the last drag auto-scroll, used to limit scrolling to one row per 50 ms.
        /// </summary>
        private DateTime _lastAutoScroll;
        /// <summary>
        /// Allows the move effect and scrolls the grid one row when the pointer nears the top or
        /// bottom edge during a drag.
        /// </summary>
        private void gvColumns_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                e.Effect = System.Windows.Forms.DragDropEffects.Move;

                // A drag with nothing recorded gets no auto-scroll.
                if (_selected_pos_list.Count == 0){
                    return;
                }

                // Drag events give screen coordinates, so the point is converted to grid
                // coordinates first.
                System.Drawing.Point point = gvColumns.PointToClient(new System.Drawing.Point(e.X, e.Y));

                // The top zone is the column header plus half a row; with the 22-pixel row
                // template and a 25-pixel header, any Y up to 36 scrolls up.
                if (point.Y <= gvColumns.ColumnHeadersHeight + (gvColumns.RowTemplate.Height / 2))
                {
                    int CurrentFirstDisplayedScrollingRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;
                    // Already at the first row, so there is nothing above to scroll to.
                    if (CurrentFirstDisplayedScrollingRowIndex == 0){
                        return;
                    }
                    
                    // Limits scrolling to one row per 50 ms; DragOver fires repeatedly, and
                    // without this the grid would scroll far too fast.
                    if (_lastAutoScroll.AddMilliseconds(50) < DateTime.Now){
                        gvColumns.FirstDisplayedScrollingRowIndex = CurrentFirstDisplayedScrollingRowIndex - 1;
                        _lastAutoScroll = DateTime.Now;
                    }
                }
                else if (point.Y >= gvColumns.Height - (gvColumns.RowTemplate.Height / 2))
                {
                    // The bottom zone is the last half row of the grid's height.
                    int CurrentFirstDisplayedScrollingRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;
		            // Stops once the last row is already shown, so the scroll index is not pushed
		            // past the end.
		            if (gvColumns.Rows.GetLastRow(System.Windows.Forms.DataGridViewElementStates.Displayed)  == gvColumns.Rows.Count - 1){
		                return;
                    }

                    if (_lastAutoScroll.AddMilliseconds(50) < DateTime.Now){
                        gvColumns.FirstDisplayedScrollingRowIndex = CurrentFirstDisplayedScrollingRowIndex + 1;
                        _lastAutoScroll = DateTime.Now;
                    }
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("DragOver --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Moves the dragged row to the drop row, works out the matching sheet move first, and
        /// sends both.
        /// </summary>
        private void gvColumns_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                //as we know that the Drag is Move - execute the move
                if (e.Effect == System.Windows.Forms.DragDropEffects.Move)
                {
                    // The drop point is converted from screen to grid coordinates before the hit
                    // test.
                    System.Drawing.Point point = gvColumns.PointToClient(new System.Drawing.Point(e.X, e.Y));
                    // A drop on the header, or below the last row, gives -1 and is treated as no
                    // drop.
                    int RowIndexOfItemUnderMouseToDrop = gvColumns.HitTest(point.X, point.Y).RowIndex;

                    //no item selected OR no row selected OR itself dropped
                    if (_selected_pos_list.Count == 0 || RowIndexOfItemUnderMouseToDrop == -1 || _selected_pos_list[0] == RowIndexOfItemUnderMouseToDrop)
                    {
                        //do some cleaning
                        gvColumns.ClearSelection();
                        _selected_pos_list.Clear();
                        return;
                    }


                    // The sheet change is computed before the rows move, because
                    // GetExcelTableChanges reads the source row's cells and matches grid positions
                    // to stored ColumnOrder values.
                    int rowIndexOfSourceItem = _selected_pos_list[0];
                    SSExcelTableChanges excelTableColumnChange = GetExcelTableChanges(rowIndexOfSourceItem, RowIndexOfItemUnderMouseToDrop);
                    // Null means the move was refused, currently only for the pivot value column,
                    // and the grid is left unchanged.
                    if (excelTableColumnChange == null)
                    {
                        return;
                    }


                    //Start Drag and drop
                    List<DataGridViewRow> lstDGVRow = new List<DataGridViewRow>();
                    // With single selection the list holds one index, so removing it before the
                    // insert leaves the other indexes unchanged.
                    foreach (int x in _selected_pos_list)
                    {
                        lstDGVRow.Add(gvColumns.Rows[x]);
                        gvColumns.Rows.RemoveAt(x);
                    }

                    // Inserting at the drop index after removing the source puts the dragged row
                    // at the drop position; for a downward move the rows in between shift up by
                    // one.
                    gvColumns.Rows.InsertRange(RowIndexOfItemUnderMouseToDrop, lstDGVRow.ToArray());
                    _selected_pos_list.Clear();

                    gvColumns.ClearSelection();
                    // The moved row is reselected and the send follows, which lets the owner
                    // rebuild the grid.
                    gvColumns.Rows[RowIndexOfItemUnderMouseToDrop].Selected = true;
                    _UpdatedByUser = true;

                    int FinalFirstDisplayedScrollingRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;
                    // A drop on the last row scrolls one row further, so the moved row stays in
                    // view after the owner refills the grid.
                    if (RowIndexOfItemUnderMouseToDrop == gvColumns.Rows.Count - 1)
                    {
                        FinalFirstDisplayedScrollingRowIndex = FinalFirstDisplayedScrollingRowIndex + 1;
                    }
                    //End Drag and drop
                    UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, FinalFirstDisplayedScrollingRowIndex);
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("DragDrop --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Clears the highlight and the drag record on every mouse release, so a plain click leaves
        /// no row selected.
        /// </summary>
        private void gvColumns_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                //if one row was clicked, changed, and mouse up, always remove the blue highlight on the row
                gvColumns.ClearSelection();
                _selected_pos_list.Clear();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_MouseDown --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }
        #endregion Drag & Drop

        /// <summary>
        /// Shows or hides every eligible column at once from the header check box, then sends one
        /// change with no column index for the whole table.
        /// </summary>
        private void chkShowAll_Click(object sender, EventArgs e)
        {
            try
            {
                // Also stops the CheckedChanged raised when SetCheckboxShownAllState sets the
                // box's state.
                if (_bgvColumnUpdatedFromCode) return;

                _UpdatedByUser = true;

                // Raised before the loop so the many ShowColumn writes below are not handled one
                // by one in CellValueChanged.
                _bgvColumnUpdatedFromCode = true;

                // The column-level change is one ColumnAdded or ColumnRemoved with no index; the
                // owner works from the sent column list.
                SSExcelTableChanges excelTableColumnChange = new SSExcelTableChanges();

                //make all editable
                if (((CheckBox)gvColumns.Controls["chkShowAll"]).Checked == true)
                {
                    // Shows every column except keys, the pivot value column, the identity column
                    // when pivoted, and the four audit columns; each one shown also gets its
                    // ReadOnly box enabled.
                    excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnAdded;
                    foreach (DataGridViewRow objRow in gvColumns.Rows)
                    {
                        // Each row is matched to its stored settings by the database name in its
                        // Tag.
                        SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objRow.Tag.ToString());
                        string strCurrectDBTable = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                        //if the column is a key column, dont allow to update
                        //if the column is a pivot value column, dont update
                        //if the column is an idenity column, and there are pivoed columsn DONT update
                        if (!objColumn.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(objColumn) && !(_objDesignerSettings.HasPivotedColumns() && objColumn.DatabaseColumnInfo.IsIdentity))
                        {
                            //keep audit columns readonly
                            if (strCurrectDBTable != _objDesignerSettings.CreatedByColumnName
                                && strCurrectDBTable != _objDesignerSettings.CreatedDateColumnName
                                && strCurrectDBTable != _objDesignerSettings.ModifiedByColumnName
                                && strCurrectDBTable != _objDesignerSettings.ModifiedDateColumnName)
                            {
                                objRow.Cells["ShowColumn"].Value = true;
                                DataGridViewUtilities.EnableGridViewCheckBox(objRow.Cells["ReadOnly"]);
                            }

                        }
                    }
                    
                }
                //make all read only
                else
                {
                    // Hides every column except keys, the pivot value column and the audit
                    // columns, and disables the ReadOnly box of each hidden one.
                    excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnRemoved;
                    foreach (DataGridViewRow objRow in gvColumns.Rows)
                    {
                        SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objRow.Tag.ToString());
                        string strCurrectDBTable = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                        if (!objColumn.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(objColumn) && strCurrectDBTable != _objDesignerSettings.CreatedByColumnName
                            && strCurrectDBTable != _objDesignerSettings.CreatedDateColumnName
                            && strCurrectDBTable != _objDesignerSettings.ModifiedByColumnName
                            && strCurrectDBTable != _objDesignerSettings.ModifiedDateColumnName)
                        {
                            objRow.Cells["ShowColumn"].Value = false;
                            DataGridViewUtilities.DisableGridViewCheckBox(objRow.Cells["ReadOnly"]);
                        }
                    }

                }

                // Dropped before RefreshEdit and the send, as other handlers in this control do
                // after writes made by code.
                _bgvColumnUpdatedFromCode = false;

                //need to user refresh to make the above chages to the columsn have immediate effect
                //while this is an expensive call, it happends on user event only, so its ok this time.
                bool b = gvColumns.RefreshEdit();

                 // No scroll position is given, so the owner gets row 0.
                 UpdateSpreadsheetWithColumnChanges(excelTableColumnChange);

            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("chkShowAll_Click --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Sets the ReadOnly cells of all eligible rows from the header box. For views with a base
        /// table it works through the base-table selection instead, and then sends one
        /// ReadOnlyColumnsChanged.
        /// </summary>
        private void chkReadOnlyAll_Click(object sender, EventArgs e)
        {
            try
            {
                // Stops the CheckedChanged raised when SetCheckboxAllReadOnlyState sets the box's
                // state, so fixing the header state cannot start a new round of edits.
                if (_bgvColumnUpdatedFromCode)
                {
                    return;
                }

                // Set before any dialog, so a cancelled dialog still leaves it true.
                _UpdatedByUser = true;

                SSExcelTableChanges excelTableColumnChange = new SSExcelTableChanges();

                // Every path that gets past the cancel check sends a single change of all the
                // read-only columns, with no column index, whatever the box's new state.
                excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ReadOnlyColumnsChanged;

                //make all editable
                if (((CheckBox)gvColumns.Controls["chkReadOnlyAll"]).Checked == true)
                {
                    // Guard raised for the row writes and dropped before RefreshEdit.
                    _bgvColumnUpdatedFromCode = true;
                    // A checked box sets ReadOnly true on every row except keys, the pivot value
                    // column and the four audit columns.
                    foreach (DataGridViewRow objRow in gvColumns.Rows)
                    {
                        SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objRow.Tag.ToString());
                        string strCurrectDBTable = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                        //if the column is a key column, dont allow to update
                        //if the column is a pivot value column, dont update
                        if (!objColumn.IsKeyColumn && _objDesignerSettings.PivotValueColumn != objColumn.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            //keep audit columns readonly
                            if (strCurrectDBTable != _objDesignerSettings.CreatedByColumnName
                                && strCurrectDBTable != _objDesignerSettings.CreatedDateColumnName
                                && strCurrectDBTable != _objDesignerSettings.ModifiedByColumnName
                                && strCurrectDBTable != _objDesignerSettings.ModifiedDateColumnName)
                            {
                                // Written under the guard, so CellValueChanged does not send one
                                // change per row.
                                objRow.Cells["ReadOnly"].Value = true;
                            }

                        }
                    }
                    _bgvColumnUpdatedFromCode = false;
                    //lock manually selected(perhaps last time) baseTable irregardless if Columns are editable or not
                    bool b = gvColumns.RefreshEdit();
                }
                //make all read only -  if none are updatable (IE dropdown source base tables != 1)
                else
                {
                    //if the table type is not a view, the base table would shou show from the current table, but customer may have changed it
                    //so keep it in line.
                    if (_objDesignerSettings.TableType == TableType.Table || _selectedBaseTable.SchemaAndName.Length == 0)
                    {
                        // For tables, or views with no base table, an unchecked box sets ReadOnly
                        // false on the same eligible rows.
                        _bgvColumnUpdatedFromCode = true;
                        foreach (DataGridViewRow objRow in gvColumns.Rows)
                        {
                            SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objRow.Tag.ToString());
                            string strCurrectDBTable = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                            //if the column is a key column, dont allow to update
                            //if the column is a pivot value column, dont update
                            if (!objColumn.IsKeyColumn && _objDesignerSettings.PivotValueColumn != objColumn.DatabaseColumnInfo.DatabaseColumnName)
                            {
                                //keep audit columns readonly
                                if (strCurrectDBTable != _objDesignerSettings.CreatedByColumnName
                                    && strCurrectDBTable != _objDesignerSettings.CreatedDateColumnName
                                    && strCurrectDBTable != _objDesignerSettings.ModifiedByColumnName
                                    && strCurrectDBTable != _objDesignerSettings.ModifiedDateColumnName)
                                {
                                    objRow.Cells["ReadOnly"].Value = false;
                                }
                            }
                        }
                        _bgvColumnUpdatedFromCode = false;
                        //lock manually selected(perhaps last time) baseTable irregardless if Columns are editable or not
                        bool b = gvColumns.RefreshEdit();
                    }
                    else
                    {
                        //to be editable, the column cannot be from more than one base table
                        if (_updatableViewColumns.Select(x => x.BaseTableSchemaName + "." + x.BaseTableName).Distinct().ToList().Count > 1)
                        {
                            // A view whose columns come from more than one base table makes the
                            // user pick one before anything changes.
                            List<TableInfo> lstBaseTablesInView = GetUniqueBaseTables(_updatableViewColumns);

                            NativeWindow nw = ExcelWorkbookUtilities.GetExcelWindow();
                            //must have null value for base table - as default with more than one table, all read only before.
                            dlgSelectViewsBaseTable objdlgSelectViewBaseTable = new dlgSelectViewsBaseTable(lstBaseTablesInView, _selectedBaseTable);
                            // The current base table is preselected in the dialog.
                            System.Windows.Forms.DialogResult dr = objdlgSelectViewBaseTable.ShowDialog(nw);
                            nw.ReleaseHandle();

                            //the user clicked cancel, so change the column back to editable willi the trigger firing for the next column change
                            if (objdlgSelectViewBaseTable.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                            {
                                // Cancel resets the header box from the rows, which are unchanged,
                                // and returns without sending.
                                SetCheckboxAllReadOnlyState();
                                objdlgSelectViewBaseTable.Dispose();
                                return;
                            }

                            // The chosen table becomes the base table sent with the change.
                            _selectedBaseTable = objdlgSelectViewBaseTable.SelectedBaseTable;
                            objdlgSelectViewBaseTable.Dispose();
                            //mark all base Table columns as updatable
                            if (_selectedBaseTable.SchemaAndName.Length > 0)
                            {
                                // An empty pick leaves the rows as they were but still sends the
                                // change below.
                                SetBaseTableColumnsToEditable(_selectedBaseTable);
                            }
                        }
                        else
                        {
                            // With at most one base table, the current one is applied without
                            // asking.
                            SetBaseTableColumnsToEditable(_selectedBaseTable);
                        }
                        // The header box is set from the rows after the base-table update.
                        SetCheckboxAllReadOnlyState();
                    }
                }

                // Reached by the checked path and by every unchecked path except the cancelled
                // dialog.
                UpdateSpreadsheetWithColumnChanges(excelTableColumnChange);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("chkReadOnlyAll_Click --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Builds one TableInfo per distinct schema and name pair, in order of first appearance,
        /// each typed as a table. Example: columns from dbo.A, dbo.B, dbo.A give [dbo.A, dbo.B]. On
        /// error the caller gets an empty list.
        /// </summary>
        private List<TableInfo> GetUniqueBaseTables(List<UpdatebleViewColumn> viewColumns)
        {
            try
            {
                List<TableInfo> lstUniqueBaseTables = new List<TableInfo>();
                foreach (var viewColumn in viewColumns)
                {
                    // Matches on schema and name separately, so tables with the same name in
                    // different schemas stay apart.
                    if (lstUniqueBaseTables.Find(x => x.Schema == viewColumn.BaseTableSchemaName && x.Name == viewColumn.BaseTableName) == null)
                    {
                        lstUniqueBaseTables.Add(new TableInfo()
                        {
                            Name = viewColumn.BaseTableName
                            ,
                            Schema = viewColumn.BaseTableSchemaName
                            ,
                            Type = TableType.Table
                        });
                    }
                }

                // An empty input gives an empty list.
                return lstUniqueBaseTables;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("GetUniqueBaseTables --- caused a problem. Possible cause: ColumnsTabContent");
                return new List<TableInfo>();
            }
        }

        /// <summary>
        /// Sets ReadOnly true on every row whose view column belongs to the given table, and false
        /// on all other rows, key rows included.
        /// </summary>
        private void SetBaseTableColumnsToEditable(TableInfo baseTable)
        {
            try
            {
                //find all columns on this base Table
                List<UpdatebleViewColumn> baseTabelColumns = _updatableViewColumns.FindAll(x => x.BaseTableSchemaName == baseTable.Schema && x.BaseTableName == baseTable.Name);
                // Guard raised so the row writes are not handled as user edits.
                _bgvColumnUpdatedFromCode = true;
                foreach (DataGridViewRow objRow in gvColumns.Rows)
                {
                    //if the column is not a column on the base Table, then set it to be read only (Clear out the check)
                    if (baseTabelColumns.Find(x => x.ViewColumnName == objRow.Tag.ToString()) != null)
                    {
                        // Rows are matched to base-table columns by comparing the view column name
                        // with the row Tag.
                        objRow.Cells["ReadOnly"].Value = true;
                    }
                    else
                    {
                        objRow.Cells["ReadOnly"].Value = false;
                    }
                }
                // Dropped before RefreshEdit, which pushes the new values into any open check box
                // editor.
                _bgvColumnUpdatedFromCode = false;
                //lock manually selected(perhaps last time) baseTable irregardless if Columns are editable or not
                bool b = gvColumns.RefreshEdit();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("SetBaseTableColumnsToEditable --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Sets the ReadOnly header box from the eligible rows (not keys, not the pivot value
        /// column, not audit columns): all true gives Checked, all false gives Unchecked, a mix
        /// gives Indeterminate.
        /// </summary>
        private void SetCheckboxAllReadOnlyState()
        {
            try
            {
                // allUnReadonly stays true only while every counted ReadOnly cell is true;
                // allReadonly stays true only while every one is false.
                bool allUnReadonly = true;
                bool allReadonly = true;

                //on the first row of the table, find what the sort and filters are, to determine the sort indicator of the column headers
                foreach (DataGridViewRow headerCell in gvColumns.Rows)
                {
                    // Rows are matched to stored settings through the database name in the row
                    // Tag.
                    SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == headerCell.Tag.ToString());
                    string strCurrectDBTable = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                    //if the column is a key column, dont allow to update
                    if (!objColumn.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(objColumn) && strCurrectDBTable != _objDesignerSettings.CreatedByColumnName
                        && strCurrectDBTable != _objDesignerSettings.CreatedDateColumnName
                        && strCurrectDBTable != _objDesignerSettings.ModifiedByColumnName
                        && strCurrectDBTable != _objDesignerSettings.ModifiedDateColumnName)
                    {
                        // The cell text is parsed because check box cells hold boxed booleans.
                        if (!bool.Parse(headerCell.Cells["ReadOnly"].Value.ToString()))
                        {
                            allUnReadonly = false;
                        }
                        if (bool.Parse(headerCell.Cells["ReadOnly"].Value.ToString()))
                        {
                            allReadonly = false;
                        }
                    }
                }

                // Guard raised so setting CheckState does not run chkReadOnlyAll_Click.
                _bgvColumnUpdatedFromCode = true;

                // With no counted rows both flags stay true, so Checked is set and then Unchecked,
                // and the box ends Unchecked.
                if (allUnReadonly)
                {
                    ((CheckBox)gvColumns.Controls["chkReadOnlyAll"]).CheckState = CheckState.Checked;
                }
                if (allReadonly)
                {
                    ((CheckBox)gvColumns.Controls["chkReadOnlyAll"]).CheckState = CheckState.Unchecked;
                }
                // Mixed rows give the indeterminate third state.
                if (!allUnReadonly && !allReadonly)
                {
                    ((CheckBox)gvColumns.Controls["chkReadOnlyAll"]).CheckState = CheckState.Indeterminate;
                }
                _bgvColumnUpdatedFromCode = false;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_DataError --- caused a problem. Possible cause: ColumnsTabContent");
            }

        }

        /// <summary>
        /// Same three-state logic as SetCheckboxAllReadOnlyState, applied to the ShowColumn cells
        /// and the chkShowAll box.
        /// </summary>
        private void SetCheckboxShownAllState()
        {
            try
            {
                // allShown stays true only while every counted row is shown; allNotShown stays
                // true only while none is.
                bool allShown = true;
                bool allNotShown = true;

                //on the first row of the table, find what the sort and filters are, to determine the sort indicator of the column headers
                foreach (DataGridViewRow headerCell in gvColumns.Rows)
                {
                    SSDesignerColumn objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == headerCell.Tag.ToString());
                    string strCurrectDBTable = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                    //if the column is a key column, dont allow to update
                    if (!objColumn.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(objColumn) && strCurrectDBTable != _objDesignerSettings.CreatedByColumnName
                        && strCurrectDBTable != _objDesignerSettings.CreatedDateColumnName
                        && strCurrectDBTable != _objDesignerSettings.ModifiedByColumnName
                        && strCurrectDBTable != _objDesignerSettings.ModifiedDateColumnName)
                    {
                        if (!bool.Parse(headerCell.Cells["ShowColumn"].Value.ToString()))
                        {
                            allShown = false;
                        }
                        if (bool.Parse(headerCell.Cells["ShowColumn"].Value.ToString()))
                        {
                            allNotShown = false;
                        }
                    }
                }
                // Guard raised so setting CheckState does not run chkShowAll_Click.
                _bgvColumnUpdatedFromCode = true;

                if (allShown)
                {
                    ((CheckBox)gvColumns.Controls["chkShowAll"]).CheckState = CheckState.Checked;
                }
                // With no counted rows the Unchecked assignment comes last, so the box ends
                // Unchecked.
                if (allNotShown)
                {
                    ((CheckBox)gvColumns.Controls["chkShowAll"]).CheckState = CheckState.Unchecked;
                }
                if (!allShown && !allNotShown)
                {
                    ((CheckBox)gvColumns.Controls["chkShowAll"]).CheckState = CheckState.Indeterminate;
                }

                _bgvColumnUpdatedFromCode = false;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_DataError --- caused a problem. Possible cause: ColumnsTabContent");
            }

        }

        #region "resizing and positioning"
        /// <summary>
        /// Moves the header check boxes when the grid is resized, since they are placed by pixel
        /// position.
        /// </summary>
        private void gvColumns_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty grid has nothing to place, so nothing is done.
                if (gvColumns.Rows.Count == 0){
                    return;
                }

                RepositionHeaderCheckboxes();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_SizeChanged --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Only horizontal scrolling moves the header cells, so only that moves the check boxes.
        /// </summary>
        private void gvColumns_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (e.ScrollOrientation == System.Windows.Forms.ScrollOrientation.HorizontalScroll)
                {
                    if (gvColumns.Rows.Count == 0)
                    {
                        return;
                    }

                    RepositionHeaderCheckboxes();
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_Scroll --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }
        #endregion resizing and positioning

        #region "Column row" events for Icons / context menu / Tooltips
        /// <summary>
        /// Draws the drag grip in each row header after the row is painted, using the key variant
        /// of the icon for key columns, and sets the header and dropdown tooltips.
        /// </summary>
        private void gvColumns_RowPostPaint(object sender, System.Windows.Forms.DataGridViewRowPostPaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                // The grip is 20 by 10 pixels, centered in the 30-pixel row header: (30 - 20) / 2
                // = 5 from the left, and (22 - 10) / 2 = 6 from the top of a 22-pixel row.
                int gripHeight = 10;
                int gripWidth = 20;

                // Calculate a centered position for the grip (which probably isn't necessary as the just the middle of the Colimn width (widthofcolumn / 2 - gripwidth/2), dito for height
                //the reason for DataGridView.RowHeadersWidth - gripWidth its so that it can go at the end of a cell (points to the end of a cell?) 
                int gripLeft = e.RowBounds.X + ((gvColumns.RowHeadersWidth - gripWidth) / 2);
                int gripTop = e.RowBounds.Y + ((gvColumns.Rows[e.RowIndex].Height - gripHeight) / 2);


                Rectangle gripRect = new Rectangle(gripLeft, gripTop, gripWidth, gripHeight);

                // HeaderCell.Tag holds the key flag from UpdateColumnsTab, so it is always a
                // boolean here.
                if (bool.Parse(gvColumns.Rows[e.RowIndex].HeaderCell.Tag.ToString()))
                {
                    g.DrawIcon(Globals.SSAddIn.DragIconWithKey, gripRect);
                }
                else
                {
                    g.DrawIcon(Globals.SSAddIn.DragIcon, gripRect);
                }
                
                // The tooltips are set again on every paint, so any set elsewhere would be
                // replaced.
                gvColumns.Rows[e.RowIndex].HeaderCell.ToolTipText = "Drag to move columns in any direction.";
                gvColumns.Rows[e.RowIndex].Cells["DropDownList"].ToolTipText = Properties.Resources.ColumnDropDownToolTipCascadingDropDown;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_RowPostPaint --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Sets the cursor to show what each cell does: a vertical-move cursor on the row header
        /// grip, a text cursor on names and a hand on the two icon columns.
        /// </summary>
        private void gvColumns_CellMouseEnter(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            try
            {
                System.Windows.Forms.DataGridView current = sender as System.Windows.Forms.DataGridView;
                // Header-row cells get the default cursor.
                if (e.RowIndex < 0){
                    current.Cursor = System.Windows.Forms.Cursors.Default;
                    return;
                }


                // The row header has column index -1, which is mapped to an empty name so the
                // switch can match it.
                string strColName = e.ColumnIndex == -1 ? "" : current.Columns[e.ColumnIndex].Name;
                switch (strColName)
                {
                    //the row header is the drag grip
                    case "":
                        current.Cursor = System.Windows.Forms.Cursors.NoMoveVert;
                        break;
                    case "ColumnName":
                        current.Cursor = System.Windows.Forms.Cursors.IBeam;                        
                        break;
                    case "DropDownList":
                        current.Cursor = System.Windows.Forms.Cursors.Hand;
                        break;
                    case "Settings":
                        current.Cursor = System.Windows.Forms.Cursors.Hand;
                        break;
                    default:
                        current.Cursor = System.Windows.Forms.Cursors.Default;
                        break;
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_CellMouseEnter --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }
        #endregion "Column row" events for Icons / context menu / Tooltips

        /// <summary>
        /// Logs the grid's data-error context and shows a warning.
        /// </summary>
        private void gvColumns_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
            try
            {
                AddinUtilities.HandleError(e.Context.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_DataError");
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_DataError --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// On a right-click over a row, builds a fresh context menu with Move to Top and Move to
        /// Bottom items for that row.
        /// </summary>
        private void gvColumns_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    // A click below the rows or on the header gives a negative index and shows no
                    // menu.
                    int rowIndexOfItemUnderMouseRightClick = gvColumns.HitTest(e.X, e.Y).RowIndex;

                    //nothing has been rightclicked on at all, so do nothing.
                    if (rowIndexOfItemUnderMouseRightClick < 0)
                    {
                        return;
                    }

                    // The previous menu has finished with its click by now, so it is released here.
                    _rowContextMenu?.Dispose();
                    // A new menu is built on each right-click; the field keeps it for disposal.
                    System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
                    _rowContextMenu = contextMenu;
                    System.Windows.Forms.MenuItem mnuMoveToTopOfTable = contextMenu.MenuItems.Add("Move to Top Of Table", new EventHandler((moveToTopSender, moveToTopArgs) =>
                    {
                        // The row index is captured when the menu opens, and the sheet move is
                        // worked out against row 0 before the grid changes.
                        SSExcelTableChanges excelTableColumnChange = GetExcelTableChanges(rowIndexOfItemUnderMouseRightClick, 0);
                        if (excelTableColumnChange == null)
                        {
                            return;
                        }

                        System.Windows.Forms.DataGridViewRow Row = gvColumns.Rows[rowIndexOfItemUnderMouseRightClick];
                        // Removing before inserting at 0 puts the row first; the other rows move
                        // down by one.
                        gvColumns.Rows.RemoveAt(rowIndexOfItemUnderMouseRightClick);
                        gvColumns.Rows.Insert(0, Row);
                        _selected_pos_list.Clear();

                        //do some cleaning
                        gvColumns.ClearSelection();
                        gvColumns.Rows[0].Selected = true;
                        _UpdatedByUser = true;

                        UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, gvColumns.FirstDisplayedScrollingRowIndex);
                    }));

                    System.Windows.Forms.MenuItem mnuMoveToBottomOfTable = contextMenu.MenuItems.Add("Move to Bottom Of Table", new EventHandler((moveToBottomSender, moveToBottomArgs) =>
                    {
                        // The target is the last row index counted before the row is removed.
                        SSExcelTableChanges excelTableColumnChange = GetExcelTableChanges(rowIndexOfItemUnderMouseRightClick, gvColumns.Rows.Count - 1);
                        if (excelTableColumnChange == null)
                        {
                            return;
                        }

                        System.Windows.Forms.DataGridViewRow Row = gvColumns.Rows[rowIndexOfItemUnderMouseRightClick];
                        gvColumns.Rows.RemoveAt(rowIndexOfItemUnderMouseRightClick);
                        // After RemoveAt the count is one lower, so inserting at Rows.Count
                        // appends the row at the end.
                        gvColumns.Rows.Insert(gvColumns.Rows.Count, Row);
                        _selected_pos_list.Clear();

                        //do some cleaning
                        gvColumns.ClearSelection();
                        gvColumns.Rows[gvColumns.Rows.Count - 1].Selected = true;
                        _UpdatedByUser = true;

                        UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, gvColumns.FirstDisplayedScrollingRowIndex);
                    }));

                    // Shown at the click point in grid coordinates.
                    contextMenu.Show(gvColumns, new System.Drawing.Point(e.X, e.Y));
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("gvColumns_MouseClick --- caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Opens the dynamic read-only dialog modally over the host window; its Closed handler
        /// refreshes the link icon.
        /// </summary>
        private void lnkDynamicReadOnly_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                dlgDynamicReadOnlyColumns dlgReadOnly = new dlgDynamicReadOnlyColumns();
                // Hooked before ShowDialog so the icon is updated when the dialog closes.
                dlgReadOnly.Closed += new System.EventHandler(this.objDynamicReadOnlyColumns_Closed);
                NativeWindow nw = ExcelWorkbookUtilities.GetExcelWindow();
                
                //when the dialog form closes, it will close the Ribbon control EditPanel as well. As a hack, release the handle, so the screen doesnt fleekcer
                System.Windows.Forms.DialogResult dr = dlgReadOnly.ShowDialog(nw);
                // The borrowed host handle is released after the dialog closes, and the dialog is
                // then disposed.
                nw.ReleaseHandle();
                dlgReadOnly.Dispose();
                
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("lnkDynamicReadOnly_LinkClicked - caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Refreshes the link icon from the settings once the dialog closes.
        /// </summary>
        private void objDynamicReadOnlyColumns_Closed(object sender, EventArgs e)
        {
            SetDynamicReadOnlyIcon();
        }

        #region "SelectKeys dialog"
        /// <summary>
        /// Opens the key dialog over the host window with the current keys preselected, and returns
        /// the chosen names on OK. Cancel or an error returns an empty list, which callers take as
        /// no change.
        /// </summary>
        private List<string> ShowSelectKeysDialog()
        {
            try
            {
                // The current key columns, by database name, are the initial selection.
                List<string> lstKeys = _objDesignerSettings.lstColumnSettings.FindAll(x => x.IsKeyColumn).Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToList();

                // Every column's database info is offered, not only the columns that are shown.
                List<DatabaseColumnInfo> lstAllColumns = _objDesignerSettings.lstColumnSettings.Select(x => x.DatabaseColumnInfo).ToList();
                // Pivot details are passed so the dialog can apply its pivot rules to the key
                // choice.
                dlgSelectKeyColumn dlgKeys = new dlgSelectKeyColumn(_objDesignerSettings.MappedToDatabase, _objDesignerSettings.MappedToSchema, _objDesignerSettings.MappedToTable, lstAllColumns, lstKeys, _objDBConnection, _SQLPasswordNotSavedInDocument, _objDesignerSettings.HasPivotedColumns(), _objDesignerSettings.PivotKeyColumn, _objDesignerSettings.PivotValueColumn, _objDesignerSettings.PivotAllowNonUniqueKeys);
                
                NativeWindow nw = ExcelWorkbookUtilities.GetExcelWindow();
                System.Windows.Forms.DialogResult dr = dlgKeys.ShowDialog(nw);
                
                //we call this because ShowDialog pushes the sleection to the back, and it will remain selected it excel is minimized or maximized
                nw.ReleaseHandle();

                // The dialog's result is copied before it is disposed.
                if (dlgKeys.DialogResult == System.Windows.Forms.DialogResult.OK){
                    List<string> lstSelectedKeys = dlgKeys.lstSelectedKeyColumns;
                    dlgKeys.Dispose();
                    return lstSelectedKeys;
                }

                dlgKeys.Dispose();
                // A cancelled dialog is disposed and returns an empty list.
                return new List<string>();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("ShowSelectKeysDialog - caused a problem. Possible cause: ColumnsTabContent");
                return new List<string>();
            }
        }

        #endregion "SelectKeys dialog"

        #region "Go to spreadsheetUpdate Sub"

        /// <summary>
        /// Shorthand for a change with no column details, no keys, scroll row 0 and no lookup.
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange)
        {
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), new List<string>(), 0, new SSDesignerColumnLookup(), false);
        }

        /// <summary>
        /// Shorthand that keeps the caller's scroll row; the other arguments are empty.
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, int FirstDisplayedScrollingRowIndex)
        {
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), new List<string>(), FirstDisplayedScrollingRowIndex, new SSDesignerColumnLookup(), false);
        }

        /// <summary>
        /// Shorthand for lookup edits: the dialog's lookup and deleted flag go through, with no
        /// column details or keys.
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, int FirstDisplayedScrollingRowIndex, SSDesignerColumnLookup UpdatedDesignerLookup, bool IsLookupDeleted)
        {
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), new List<string>(), FirstDisplayedScrollingRowIndex, UpdatedDesignerLookup, IsLookupDeleted);
        }

        /// <summary>
        /// Shorthand for key edits: the new key list goes through, with no column details or
        /// lookup.
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, List<string> lstNewKeyColumns, int FirstDisplayedScrollingRowIndex)
        {
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), lstNewKeyColumns, FirstDisplayedScrollingRowIndex, new SSDesignerColumnLookup(), false);
        }

        /// <summary>
        /// Shorthand for settings-dialog edits: the changed column copy and any new keys go
        /// through, with no lookup.
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, SSDesignerColumn updatedColumnDetails, List<string> lstNewKeyColumns, int FirstDisplayedScrollingRowIndex)
        {
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, updatedColumnDetails, lstNewKeyColumns, FirstDisplayedScrollingRowIndex, new SSDesignerColumnLookup(), false);
        }


        /// <summary>
        /// Builds the column list from the grid rows in their current order, takes each row's other
        /// properties from the stored settings or from updatedColumnDetails for the edited column,
        /// and raises OnColumnSettingsChanged with the change and context.
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, SSDesignerColumn updatedColumnDetails, List<string> lstNewKeyColumns, int FirstDisplayedScrollingRowIndex, SSDesignerColumnLookup UpdatedDesignerLookup, bool IsLookupDeleted)
        {
            try
            {
                // Left empty when new key columns are sent, so the owner gets either the rebuilt
                // columns or a key list.
                List<SSDesignerColumn> lstColumnSettings = new List<SSDesignerColumn>();

                //if there are no new key columns, then construct the rows to be sent across
                if (lstNewKeyColumns.Count == 0)
                {
                    // Each grid row becomes one new column object; grid order decides ColumnOrder.
                    foreach (DataGridViewRow Row in gvColumns.Rows)
                    {
                        string changedDBColumnName = Row.Tag.ToString();

                        //get the detail of the current DBColumn that has been changed
                        SSDesignerColumn CurrentDBColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == changedDBColumnName);

                        // Name, visibility, order, read-only state and key flag come from the grid
                        // cells, so unsent edits and moves in the grid are included.
                        SSDesignerColumn c = new SSDesignerColumn();
                        c.ShowColumn = bool.Parse(((System.Windows.Forms.DataGridViewCheckBoxCell)Row.Cells["ShowColumn"]).Value.ToString());
                        c.CustomColumnName = Row.Cells["ColumnName"].Value.ToString();
                        // Order starts at 1: the first grid row gets 1, the third gets 3.
                        c.ColumnOrder = gvColumns.Rows.IndexOf(Row) + 1;
                        c.IsReadOnly = bool.Parse(((System.Windows.Forms.DataGridViewCheckBoxCell)Row.Cells["ReadOnly"]).Value.ToString());
                        c.IsKeyColumn = bool.Parse(Row.HeaderCell.Tag.ToString());

                        //columnsettings for the  current column that triggered to addin to take action
                        if (changedDBColumnName == updatedColumnDetails.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            // The edited column takes its database info, formula flag, SQL mapping
                            // and default value from the copy passed in.
                            c.DatabaseColumnInfo = updatedColumnDetails.DatabaseColumnInfo;
                            c.IsFormulaColumn = updatedColumnDetails.IsFormulaColumn;
                            c.MappedToSQLQuery = updatedColumnDetails.MappedToSQLQuery;
                            c.UserDefinedDefaultValue = updatedColumnDetails.UserDefinedDefaultValue;
                            //for now default lookup is retreived from Db call SelectLookup sproc on addin,
                            //as the column Definition doesnt hold property for default lookup
                        }
                        //unchanged columns
                        else
                        {
                            // Other columns keep these four properties from the stored settings.
                            c.DatabaseColumnInfo = CurrentDBColumn.DatabaseColumnInfo;
                            c.IsFormulaColumn = CurrentDBColumn.IsFormulaColumn;
                            c.MappedToSQLQuery = CurrentDBColumn.MappedToSQLQuery;
                            c.UserDefinedDefaultValue = CurrentDBColumn.UserDefinedDefaultValue;
                        }
                        lstColumnSettings.Add(c);
                    }
                }

                //always rebuild lstColumnSettings (even if it has new key colums), as the new key columns are in a different menu, and may accidently be changed while the dlg is in-flight
                OnColumnSettingsChangedEventArgs onColumnSettingsChangedArgs = new OnColumnSettingsChangedEventArgs();
                // The event args carry the column list together with the change and the context
                // needed to redraw.
                onColumnSettingsChangedArgs.lstColumnSettings = lstColumnSettings;
                onColumnSettingsChangedArgs.UpdatedByUser = _UpdatedByUser;
                onColumnSettingsChangedArgs.UpdatableBaseTable = _selectedBaseTable;
                onColumnSettingsChangedArgs.lstNewKeyColumns = lstNewKeyColumns;
                onColumnSettingsChangedArgs.DesignerLookup = UpdatedDesignerLookup;
                onColumnSettingsChangedArgs.IsLookupDeleted = IsLookupDeleted;
                onColumnSettingsChangedArgs.ExcelTableColumnChange = excelTableColumnChange;
                onColumnSettingsChangedArgs.FirstDisplayedScrollingRowIndex = FirstDisplayedScrollingRowIndex;
                // Invoked directly, so a missing subscriber ends in the catch block below and the
                // change is not delivered.
                _onColumnSettingsChanged(this, onColumnSettingsChangedArgs);

            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("UpdateSpreadsheetWithColumnChanges - caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        #endregion "Go to spreadsheetUpdate Sub"

        #region "Helper functions"

        /// <summary>
        /// Places the two header check boxes in the header cells of grid columns 1 and 2, which are
        /// ShowColumn and ReadOnly in the designer's column order.
        /// </summary>
        public void RepositionHeaderCheckboxes()
        {
            try
            {
                if (gvColumns.Controls["chkShowAll"] != null)
                {
                    // Row -1 gives the header cell's display rectangle; the true argument clips it
                    // to the visible part.
                    System.Drawing.Rectangle r = gvColumns.GetCellDisplayRectangle(1, -1, true);
                    r.Y = 3;
                    // The box sits 3 pixels from the top and 16 from the right edge of the header
                    // cell; a cell at x 150 and 60 wide puts the box at x 194.
                    r.X = r.Location.X + r.Width - 16;
                    ((CheckBox)gvColumns.Controls["chkShowAll"]).Location = r.Location;
                }

                if (gvColumns.Controls["chkReadOnlyAll"] != null)
                {
                    // Same placement for the ReadOnly header, which is grid column 2.
                    System.Drawing.Rectangle r = gvColumns.GetCellDisplayRectangle(2, -1, true);
                    r.Y = 3;
                    r.X = r.Location.X + r.Width - 16;
                    ((CheckBox)gvColumns.Controls["chkReadOnlyAll"]).Location = r.Location;
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("RepositionHeaderCheckboxes - caused a problem. Possible cause: ColumnsTabContent");
            }
        }

        /// <summary>
        /// Turns a move of grid row source to grid row destination into a ColumnMoved change
        /// between sheet columns. Hidden source rows give an empty change, and a source that is the
        /// pivot value column gives null. Grid row i is matched to the stored column whose
        /// ColumnOrder is i + 1.
        /// </summary>
        private SSExcelTableChanges GetExcelTableChanges(int rowIndexOfSourceItem, int rowIndexOfDestinationItem)
        {
            // Stays at the default change type unless a visible column ends up at a different
            // table index.
            SSExcelTableChanges excelTableColumnChange = new SSExcelTableChanges();

            //When a visible column has its sortorder changed, notify the workbook level.
            //this is to allow the backend to add the column when a hidden column has its sortorder changed to visible and vis Vera
            if (bool.Parse(((System.Windows.Forms.DataGridViewCheckBoxCell)gvColumns.Rows[rowIndexOfSourceItem].Cells["ShowColumn"]).Value.ToString()))
            {
                // The table's first sheet column is used to turn table indexes into sheet column
                // numbers.
                int tableFirstCol = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(_objDesignerSettings.UpperLeftCell);

                //If the item droppped on is a hidden column, and it is the last visible colum, the index will point to the end of the table when
                //the hidden (droppedon) column is eventually shown again.
                //so here we have to make sure that the end of the table, correctly accounts for non-visible columns
                SSDesignerColumn firstItemInSortOrder = _objDesignerSettings.lstColumnSettings.OrderBy(x => x.ColumnOrder).First(x => x.ColumnOrder == rowIndexOfSourceItem + 1);
                // Looked up with First, so a missing ColumnOrder throws, and the calling handler's
                // catch reports it.
                SSDesignerColumn designerColumnDroppedOnPosition = _objDesignerSettings.lstColumnSettings.OrderBy(x => x.ColumnOrder).First(x => x.ColumnOrder == rowIndexOfDestinationItem + 1);
                // The pivot value column cannot be moved; the user is told why and null cancels
                // the move.
                if (_objDesignerSettings.IsPivotValueColumn(firstItemInSortOrder))
                {
                    //show pivot info dialog, and return null, so that the dragdrop will not go ahead
                    AddinUtilities.ShowInfoMsg("The pivot value column must always be the last visible column withing the table/view." + Environment.NewLine + Environment.NewLine + "Excel tables must be a contiguous range of columns.");
                    return null;
                }

                //currentExcelColumnIndex - the excel Column index of the first selected item (before the drop
                int ExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(firstItemInSortOrder);
                
                //newExcelTableIndex - the new effected colum index after the drop - which signfies the new cell where the column moved to.
                int newExcelTableIndex = 1;
                // A drop on a visible column takes that column's table index.
                if (designerColumnDroppedOnPosition.ShowColumn)
                {
                    //if the column is dropped on a visible column, it takes that column's position
                    newExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(designerColumnDroppedOnPosition);
                }
                else
                {
                    //but if its dropped on an invisible column, use the last visible column before the drop position
                    SSDesignerColumn LastListObjectColumn = _objDesignerSettings.lstColumnSettings.FindAll(x => x.ShowColumn).OrderBy(x => x.ColumnOrder).ToList().LastOrDefault(x => x.ColumnOrder <= designerColumnDroppedOnPosition.ColumnOrder);
                    // Dropping before any visible column puts the column at table index 1.
                    if (LastListObjectColumn == null){
                        newExcelTableIndex = 1;
                    }
                    else{
                        newExcelTableIndex = _objDesignerSettings.GetExcelTableIndexForColumn(LastListObjectColumn);
                        // When the last visible column before the drop is left of the source, the
                        // moved column goes just after it. Example: a source at index 5 dropped
                        // after index 2 lands at 3.
                        if (newExcelTableIndex < ExcelTableIndex)
                        {
                            newExcelTableIndex = newExcelTableIndex + 1;
                        }
                    }
                    
                }

                if (newExcelTableIndex > ExcelTableIndex)
                {
                    // Moving right onto the pivot value column goes past all its pivoted output
                    // columns; target 5 with 4 pivoted columns becomes 8.
                    if (_objDesignerSettings.IsPivotValueColumn(designerColumnDroppedOnPosition))
                    {
                        newExcelTableIndex = newExcelTableIndex + _objDesignerSettings.lstPivotedColumns.Count - 1;
                    }
                }

                // Equal indexes mean no sheet move, and the change stays at its default type while
                // the grid still reorders.
                if (newExcelTableIndex != ExcelTableIndex)
                {
                    excelTableColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnMoved;
                    excelTableColumnChange.CurrentExcelColumnIndex = tableFirstCol + ExcelTableIndex - 1;
                    excelTableColumnChange.NewExcelColumnIndex = tableFirstCol + newExcelTableIndex - 1;
                }
            }

            // The caller reorders the grid and sends this change, whether or not a sheet move was
            // set.
            return excelTableColumnChange;
        }

        #endregion "Helper functions"

        #region "Component layout"

        /// <summary>
        /// Disposes the designer components and the last row context menu along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The context menu is not in the components container, so it is disposed here
                // separately.
                _rowContextMenu?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a one-column table with the header strip, the grid and the link. The
        /// grid has five columns in a fixed order (index 1 ShowColumn, 2 ReadOnly, which
        /// RepositionHeaderCheckboxes relies on), drop enabled, single full-row selection, edit on
        /// enter, a 30-pixel row header and 22-pixel rows, and all grid handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle columnHeadersCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle defaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowHeadersCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.imlstDBIcons = new System.Windows.Forms.ImageList(this.components);
            this.gvColumns = new System.Windows.Forms.DataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ShowColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ReadOnly = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DropDownList = new System.Windows.Forms.DataGridViewImageColumn();
            this.Settings = new System.Windows.Forms.DataGridViewImageColumn();
            this.tbllayoutColumns = new System.Windows.Forms.TableLayoutPanel();
            this.ucSelectedTable = new InfoHeader();
            this.lnkDynamicReadOnly = new System.Windows.Forms.LinkLabel();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.dataGridViewImageColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.toolTipDynamicReadOnlyIcon = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.gvColumns)).BeginInit();
            this.tbllayoutColumns.SuspendLayout();
            this.SuspendLayout();
            // 
            // imlstDBIcons
            // 
            this.imlstDBIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // gvColumns
            // 
            this.gvColumns.AllowDrop = true;
            this.gvColumns.AllowUserToAddRows = false;
            this.gvColumns.AllowUserToDeleteRows = false;
            this.gvColumns.AllowUserToResizeRows = false;
            this.gvColumns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gvColumns.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.None;
            this.gvColumns.BackgroundColor = System.Drawing.Color.White;
            this.gvColumns.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            columnHeadersCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.BackColor = System.Drawing.SystemColors.Control;
            columnHeadersCellStyle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            columnHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            columnHeadersCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            columnHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            columnHeadersCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvColumns.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this.gvColumns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvColumns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ShowColumn,
            this.ReadOnly,
            this.DropDownList,
            this.Settings});
            this.gvColumns.Cursor = System.Windows.Forms.Cursors.Default;
            defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            defaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 9F);
            defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = System.Drawing.Color.LightGray;
            defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvColumns.DefaultCellStyle = defaultCellStyle;
            this.gvColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvColumns.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gvColumns.GridColor = System.Drawing.SystemColors.ControlLight;
            this.gvColumns.Location = new System.Drawing.Point(3, 33);
            this.gvColumns.MultiSelect = false;
            this.gvColumns.Name = "gvColumns";
            this.gvColumns.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            rowHeadersCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeadersCellStyle.BackColor = System.Drawing.Color.Maroon;
            rowHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeadersCellStyle.Padding = new System.Windows.Forms.Padding(0);
            rowHeadersCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeadersCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvColumns.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
            this.gvColumns.RowHeadersWidth = 30;
            this.gvColumns.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.gvColumns.RowTemplate.Height = 22;
            this.gvColumns.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvColumns.Size = new System.Drawing.Size(294, 400);
            this.gvColumns.TabIndex = 0;
            this.gvColumns.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellClick);
            this.gvColumns.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellContentClick);
            this.gvColumns.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellMouseEnter);
            this.gvColumns.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellValueChanged);
            this.gvColumns.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.gvColumns_DataError);
            this.gvColumns.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.gvColumns_RowPostPaint);
            this.gvColumns.Scroll += new System.Windows.Forms.ScrollEventHandler(this.gvColumns_Scroll);
            this.gvColumns.SizeChanged += new System.EventHandler(this.gvColumns_SizeChanged);
            this.gvColumns.DragDrop += new System.Windows.Forms.DragEventHandler(this.gvColumns_DragDrop);
            this.gvColumns.DragOver += new System.Windows.Forms.DragEventHandler(this.gvColumns_DragOver);
            this.gvColumns.MouseClick += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseClick);
            this.gvColumns.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseDown);
            this.gvColumns.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseMove);
            this.gvColumns.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseUp);
            // 
            // ColumnName
            // 
            this.ColumnName.FillWeight = 60F;
            this.ColumnName.MinimumWidth = 100;
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ColumnName.Width = 150;
            // 
            // ShowColumn
            // 
            this.ShowColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ShowColumn.FillWeight = 20F;
            this.ShowColumn.Name = "ShowColumn";
            this.ShowColumn.Width = 60;
            // 
            // ReadOnly
            // 
            this.ReadOnly.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ReadOnly.FillWeight = 20F;
            this.ReadOnly.Name = "ReadOnly";
            this.ReadOnly.Width = 60;
            // 
            // DropDownList
            // 
            this.DropDownList.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DropDownList.HeaderText = "";
            this.DropDownList.MinimumWidth = 30;
            this.DropDownList.Name = "DropDownList";
            this.DropDownList.Width = 30;
            // 
            // Settings
            // 
            this.Settings.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Settings.HeaderText = "";
            this.Settings.MinimumWidth = 30;
            this.Settings.Name = "Settings";
            this.Settings.Width = 30;
            // 
            // tbllayoutColumns
            // 
            this.tbllayoutColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbllayoutColumns.BackColor = System.Drawing.Color.White;
            this.tbllayoutColumns.ColumnCount = 1;
            this.tbllayoutColumns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutColumns.Controls.Add(this.lnkDynamicReadOnly, 0, 2);
            this.tbllayoutColumns.Controls.Add(this.gvColumns, 0, 1);
            this.tbllayoutColumns.Controls.Add(this.ucSelectedTable, 0, 0);
            this.tbllayoutColumns.Location = new System.Drawing.Point(0, 0);
            this.tbllayoutColumns.Name = "tbllayoutColumns";
            this.tbllayoutColumns.Padding = new System.Windows.Forms.Padding(0);
            this.tbllayoutColumns.RowCount = 3;
            this.tbllayoutColumns.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutColumns.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutColumns.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutColumns.Size = new System.Drawing.Size(300, 460);
            this.tbllayoutColumns.TabIndex = 0;
            // 
            // ucSelectedTable
            // 
            this.ucSelectedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedTable.Location = new System.Drawing.Point(3, 3);
            this.ucSelectedTable.Margin = new System.Windows.Forms.Padding(3);
            this.ucSelectedTable.Name = "ucSelectedTable";
            this.ucSelectedTable.Size = new System.Drawing.Size(294, 24);
            this.ucSelectedTable.TabIndex = 1;
            // 
            // lnkDynamicReadOnly
            // 
            this.lnkDynamicReadOnly.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkDynamicReadOnly.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lnkDynamicReadOnly.AutoSize = true;
            this.lnkDynamicReadOnly.BackColor = System.Drawing.Color.Transparent;
            this.lnkDynamicReadOnly.CausesValidation = false;
            this.lnkDynamicReadOnly.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkDynamicReadOnly.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkDynamicReadOnly.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lnkDynamicReadOnly.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkDynamicReadOnly.Location = new System.Drawing.Point(260, 436);
            this.lnkDynamicReadOnly.Margin = new System.Windows.Forms.Padding(3);
            this.lnkDynamicReadOnly.Name = "lnkDynamicReadOnly";
            this.lnkDynamicReadOnly.Size = new System.Drawing.Size(37, 20);
            this.lnkDynamicReadOnly.TabIndex = 2;
            this.lnkDynamicReadOnly.TabStop = true;
            this.lnkDynamicReadOnly.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkDynamicReadOnly.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkDynamicReadOnly_LinkClicked);
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            // 
            // dataGridViewImageColumn2
            // 
            this.dataGridViewImageColumn2.HeaderText = "";
            this.dataGridViewImageColumn2.Name = "dataGridViewImageColumn2";
            // 
            // ColumnsTabContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tbllayoutColumns);
            this.Name = "ColumnsTabContent";
            this.Size = new System.Drawing.Size(300, 460);
            this.Load += new System.EventHandler(this.ColumnsTabContent_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gvColumns)).EndInit();
            this.tbllayoutColumns.ResumeLayout(false);
            this.tbllayoutColumns.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion "Component layout"

    }
}
