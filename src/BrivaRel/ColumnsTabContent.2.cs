/*
 * Runs the Columns tab grid, with one row per database column, where the user renames, shows,
 * hides, reorders and marks columns read-only, and opens the key, dropdown-list and detail
 * dialogs. UpdateColumnsTab fills the grid from an SSDesignerSetting, storing each row's database
 * column name in its Tag and its key flag in the header cell Tag, and every handler finds the
 * row's settings through that name. Each user action becomes an SSExcelTableChanges for the
 * affected Excel column. That change is raised to OnColumnSettingsChanged with a column list
 * rebuilt from the grid. _bgvColumnUpdatedFromCode is held true around code-driven cell and header
 * writes so the change handlers skip them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Utilities;

namespace BrivaRel
{
    public partial class ColumnsTabContent : UserControl
    {
        #region "Events"


        /// <summary>
        /// Payload raised with OnColumnSettingsChanged. UpdateSpreadsheetWithColumnChanges fills
        /// every property. When new key columns are supplied, lstColumnSettings is left empty and
        /// only lstNewKeyColumns carries the change.
        /// </summary>
        public class OnColumnSettingsChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Grid state rebuilt row by row in the grid's current order, with ColumnOrder numbered
            /// from 1.
            /// </summary>
            public List<SSDesignerColumn> lstColumnSettings { get; set; }
            /// <summary>
            /// The base table currently chosen for a view's editable columns, copied from
            /// _selectedBaseTable at the moment of raising.
            /// </summary>
            public TableInfo UpdatableBaseTable { get; set; }
            /// <summary>
            /// The one sheet-level change the user action implies: a change type plus the current
            /// and new Excel column numbers. A freshly constructed instance is sent when the action
            /// has no positional effect.
            /// </summary>
            public SSExcelTableChanges ExcelTableColumnChange { get; set; }
            /// <summary>
            /// Key column names confirmed in the select-keys dialog; empty unless the user picked
            /// keys.
            /// </summary>
            public List<string> lstNewKeyColumns { get; set; }
            /// <summary>
            /// Lookup returned by the dropdown-list dialog; every other call path sends a newly
            /// constructed lookup.
            /// </summary>
            public SSDesignerColumnLookup DesignerLookup { get; set; }
            /// <summary>
            /// True when the dropdown-list dialog reported that the lookup was deleted.
            /// </summary>
            public bool IsLookupDeleted { get; set; }
            /// <summary>
            /// Copied from _UpdatedByUser, which UpdateColumnsTab loads from the settings and the
            /// user-driven handlers set to true before raising.
            /// </summary>
            public bool UpdatedByUser { get; set; }
            /// <summary>
            /// Grid row to scroll back to. UpdateColumnsTab takes a value with the same name and
            /// clamps it to the row count.
            /// </summary>
            public int FirstDisplayedScrollingRowIndex { get; set; }
        }

        #endregion

        #region "Fields"
        //This delegate is invoked if the user makes changes to the Columns Tab
        public delegate void OnColumnSettingsChangedEventHandler(object sender, OnColumnSettingsChangedEventArgs e);
        //THIS IS THE FIELD CONTAINING A REFERENCE TO THE DELEGATE
        private OnColumnSettingsChangedEventHandler _onColumnSettingsChanged;
        //THIS IS THE EVENT ITSELF
        public event OnColumnSettingsChangedEventHandler OnColumnSettingsChanged
        {
            //TELLS THE CPU WHAT TO DO WHEN THE EVENT IS SUBSCRIBED TO EXTERNALLY
            add
            {
                //Can only add the delegate to the reference (i.e. subscribe) once
                if (_onColumnSettingsChanged == null || !_onColumnSettingsChanged.GetInvocationList().Contains(value))
                {
                    // Delegates compare equal when they wrap the same method on the same target. A
                    // second subscription of the same handler is therefore ignored, and the
                    // handler runs once per raise.
                    _onColumnSettingsChanged += value;
                }
            }
            //TELLS THE CPU WHAT TO DO WHEN THE EVENT IS UNSUBSCRIBED TO EXTERNALLY
            remove
            {
                // Removing a handler that is not subscribed leaves the field unchanged. Removing
                // the last one sets it back to null, which the add accessor checks before calling
                // GetInvocationList.
                _onColumnSettingsChanged -= value;
            }
        }

        /// <summary>
        /// Dropdown-list cell icons: index 0 for a column without a lookup, index 1 for a column
        /// that has an entry in lstColumnLookups.
        /// </summary>
        private Image[] LookupImages;
        /// <summary>
        /// Settings cell icons: index 0 for a plain column, index 1 once the column has an SQL
        /// mapping or a default value, or is a formula column.
        /// </summary>
        private Image[] SettingsCogImages;
        /// <summary>
        /// Time of the last automatic scroll during a drag. DragOver allows another one-row scroll
        /// only after 600 ms have passed since this value.
        /// </summary>
        private DateTime _lastAutoScroll;
        #endregion
        #region "Properties"

        /// <summary>
        /// Settings last passed to UpdateColumnsTab. Every handler resolves a grid row to its
        /// SSDesignerColumn through lstColumnSettings, so this must be set before the user can work
        /// with the grid.
        /// </summary>
        private SSDesignerSetting _objDesignerSettings { get; set; }
        /// <summary>
        /// The connection and the unsaved password are only forwarded to the key-selection and
        /// dropdown-list dialogs.
        /// </summary>
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// Map from view columns to their base tables, set by SetUpdatableViewColumns. It decides
        /// which columns of a view may become editable and which base tables the user may choose
        /// from.
        /// </summary>
        private List<UpdatebleViewColumn> _updatableViewColumns { get; set; }
        /// <summary>
        /// Base table whose columns are editable when the table type is a view. A zero-length
        /// SchemaAndName means no base table has been chosen.
        /// </summary>
        private TableInfo _selectedBaseTable { get; set; }
        /// <summary>
        /// Grid row indexes picked up by MouseDown in the row header and carried through the drag.
        /// Cleared when a drag ends, when a drop is ignored or when the mouse is pressed elsewhere.
        /// </summary>
        private List<int> _selected_pos_list = new List<int>();

        /// <summary>
        /// Guard raised around programmatic cell and header-checkbox writes. CellValueChanged and
        /// both header CheckedChanged handlers return at once while it is true, so code-driven
        /// changes do not raise OnColumnSettingsChanged.
        /// </summary>
        private bool _bgvColumnUpdatedFromCode { get; set; }
        /// <summary>
        /// Passed to subscribers as UpdatedByUser.
        /// </summary>
        private bool _UpdatedByUser { get; set; }
        #endregion
        #region "Contructor/Load"
        public ColumnsTabContent()
        {
            try
            {
                // Starts as an empty list so the view checks work before SetUpdatableViewColumns
                // is called.
                _updatableViewColumns = new List<UpdatebleViewColumn>();
                this.LookupImages = new[] { Properties.Resources.DropDownListIcon_WithKeyGrey, Properties.Resources.DropDownListIcon_BlueKey_YellowPen };
                this.SettingsCogImages = new[] { Properties.Resources.Cog, Properties.Resources.Cog_YellowPen };
                // Seeded so the DragOver throttle has a time to compare against on the first drag.
                _lastAutoScroll = DateTime.Now;
                // Builds the grid, its columns and the event wiring. It runs after the image
                // arrays are in place.
                InitializeComponent();
            }
            catch (Exception exc)
            {
                // Most methods here follow this pattern: the exception text is logged under the
                // method's name and a friendly warning is shown. Errors therefore do not propagate
                // to the caller or to WinForms.
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }

        }
        private void ColumnsTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                // The control fills its host container. Grid column widths stay at their designer
                // values because automatic column sizing is switched off.
                this.Dock = DockStyle.Fill;
                gvColumns.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }
        }
        #endregion
        #region "Updating Controls"
        public void SetUpdatableViewColumns(List<UpdatebleViewColumn> updatebleViewColumns)
        {
            // Keeps the caller's list object itself, so the read-only handlers later see whatever
            // that list holds.
            _updatableViewColumns = updatebleViewColumns;
        }

        public void UpdateColumnsTab(SSDesignerSetting objDesignerSetting, SSDBConnection objDBConnection, string SQLPasswordNotSavedInDocument, int FirstDisplayedScrollingRowIndex)
        {
            try
            {
                _objDesignerSettings = objDesignerSetting;
                _objDBConnection = objDBConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;

                // The user-change flag starts from the stored settings. Handlers only ever set it
                // to true, until the next call here reloads it.
                _UpdatedByUser = _objDesignerSettings.UpdatedByUser;

                _selectedBaseTable = _objDesignerSettings.ViewsUpdatableBaseTable;

                // Raised for the whole rebuild so that filling checkbox cells and header states
                // does not fire CellValueChanged or the header handlers back into
                // OnColumnSettingsChanged.
                _bgvColumnUpdatedFromCode = true;


                // The grid is rebuilt from scratch on each call, in lstColumnSettings order.
                gvColumns.Rows.Clear();

                foreach (SSDesignerColumn objColumn in _objDesignerSettings.lstColumnSettings)
                {

                    var objThisColumn = objColumn;

                    //Open up RowsToAdd and append elements to it
                    //Had to do it this way to adding the Tag Value
                    int intRowIndex = gvColumns.Rows.Add();
                    // AllowUserToAddRows is off in the designer, so the new row is the last one
                    // and this equals intRowIndex.
                    int intInsertedRow = gvColumns.RowCount - 1;

                    DataGridViewRow row = gvColumns.Rows[intInsertedRow];
                    // The database column name in Tag is the key every other handler uses to find
                    // this row's SSDesignerColumn. The custom name in the cell can be edited and
                    // is never used for lookups.
                    row.Tag = objColumn.DatabaseColumnInfo.DatabaseColumnName;
                    row.Cells[_strColumnName].Value = objColumn.CustomColumnName;
                    row.Cells[_strShowColumn].Value = objColumn.ShowColumn;
                    row.Cells[_strReadOnlyColumn].Value = objColumn.IsReadOnly;
                    // The key flag lives on the header cell. RowPostPaint reads it to choose the
                    // drag icon, and UpdateSpreadsheetWithColumnChanges reads it back as
                    // IsKeyColumn.
                    row.HeaderCell.Tag = objColumn.IsKeyColumn;

                    // A hidden column cannot have its read-only state changed, so that checkbox
                    // stays disabled until the column is shown.
                    if (!objColumn.ShowColumn)
                    {
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells[_strReadOnlyColumn]);
                    }
                    else
                    {
                        DataGridViewUtilities.EnableGridViewCheckBox(row.Cells[_strReadOnlyColumn]);
                    }

                    // Key columns never get an editable read-only checkbox. Their Show checkbox is
                    // also locked unless the key is filled by an SQL query mapping.
                    if (objColumn.IsKeyColumn)
                    {
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells[_strReadOnlyColumn]);

                        if (objColumn.MappedToSQLQuery.Length == 0)
                        {
                            DataGridViewUtilities.DisableGridViewCheckBox(row.Cells[_strShowColumn]);
                        }
                    }

                    // Both checkboxes are locked for the created/modified audit columns, the pivot
                    // key and value columns, and the identity column when pivoting is active. This
                    // check runs last, so it overrides any enabling done above.
                    if (objColumn.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.ModifiedDateColumnName ||
                        objColumn.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.ModifiedByColumnName ||
                        objColumn.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.CreatedDateColumnName ||
                        objColumn.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.CreatedByColumnName ||
                        _objDesignerSettings.IsPivotValueColumn(objColumn) ||
                        _objDesignerSettings.IsPivotKeyColumn(objColumn) ||
                        (_objDesignerSettings.HasPivotedColumns() && objColumn.DatabaseColumnInfo.DatabaseColumnName == _objDesignerSettings.IdentityColumn))
                    {
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells[_strReadOnlyColumn]);
                        DataGridViewUtilities.DisableGridViewCheckBox(row.Cells[_strShowColumn]);
                    }



                    // Tooltip on the settings cell. For example, a nullable identity column gets
                    // three lines: the name, the text from GetColumnTypeAndLength, and "Identity".
                    // A non-nullable, non-identity column gets the name, the type and "Required".
                    row.Cells[_strSettings].ToolTipText = objColumn.DatabaseColumnInfo.DatabaseColumnName +
                        Environment.NewLine +
                        objColumn.DatabaseColumnInfo.GetColumnTypeAndLength() +
                         (objColumn.DatabaseColumnInfo.IsIdentity ? Environment.NewLine + "Identity " : "") +
                         (!objColumn.DatabaseColumnInfo.IsNullable ? Environment.NewLine + "Required" : "");

                    // Lookups are matched by database column name, not by custom name.
                    if (_objDesignerSettings.lstColumnLookups.Find(x => x.DatabaseColumnName == objColumn.DatabaseColumnInfo.DatabaseColumnName) != null)
                    {
                        row.Cells[_strDropDownList].Value = this.LookupImages[1];
                    }
                    else
                    {
                        row.Cells[_strDropDownList].Value = this.LookupImages[0];
                    }


                    // The settings icon shows whether any of the three details edited in
                    // dlgTableColumnDetails is set on this column.
                    if (objThisColumn.MappedToSQLQuery.Length > 0 ||
                        objThisColumn.UserDefinedDefaultValue.Length > 0 || 
                        objThisColumn.IsFormulaColumn)
                    {
                        row.Cells[_strSettings].Value = this.SettingsCogImages[1];
                    }
                    else
                    {
                        row.Cells[_strSettings].Value = this.SettingsCogImages[0];
                    }

                }

                // The header checkboxes are child controls of the grid, found by name. They are
                // created only on the first call, so repeated refreshes neither stack duplicates
                // nor subscribe the handlers twice.
                if (gvColumns.Controls[_chkHeaderShowColumn] == null)
                {

                    CheckBox chkHeaderShowColumn = new CheckBox();

                    chkHeaderShowColumn.BackColor = Color.Transparent;
                    chkHeaderShowColumn.Name = _chkHeaderShowColumn;
                    chkHeaderShowColumn.Size = new Size(15, 15);
                    // CheckedChanged also fires for code-driven state changes, which is why
                    // chkShowAll_Click checks the guard flag first.
                    chkHeaderShowColumn.CheckedChanged += chkShowAll_Click;
                    gvColumns.Controls.Add(chkHeaderShowColumn);
                }

                if (gvColumns.Controls[_chkHeaderColumnReadOnly] == null)
                {

                    CheckBox chkHeaderColumnReadOnly = new CheckBox();

                    chkHeaderColumnReadOnly.BackColor = Color.Transparent;
                    chkHeaderColumnReadOnly.Name = _chkHeaderColumnReadOnly;
                    chkHeaderColumnReadOnly.Size = new Size(15, 15);
                    chkHeaderColumnReadOnly.CheckedChanged += chkReadOnlyAll_Click;
                    gvColumns.Controls.Add(chkHeaderColumnReadOnly);
                }

                // Header states are derived from the freshly filled rows. The guard is still
                // raised here, so setting CheckState does not run the bulk handlers.
                SetCheckboxShownAllState();
                SetCheckboxAllReadOnlyState();

                // Restores the caller's scroll position, clamped to the last row. For example, a
                // request of 40 with 12 rows scrolls to row 11. Zero or an empty grid leaves the
                // default position.
                if (FirstDisplayedScrollingRowIndex > 0 && gvColumns.Rows.Count > 0)
                {
                    gvColumns.FirstDisplayedScrollingRowIndex = Math.Min(FirstDisplayedScrollingRowIndex, gvColumns.Rows.Count - 1);
                }


                // Drops the row selection left behind by the rebuild.
                gvColumns.ClearSelection();

                // The header checkboxes are placed from the current header cell rectangles, so
                // this comes after the rows and the scroll position are set.
                RepositionHeaderCheckboxes();

                // From here on, user edits reach CellValueChanged and the header handlers again.
                _bgvColumnUpdatedFromCode = false;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        public void UpdateSelectedTableUC(string strTable)
        {
            try
            {
                // Shows the given table name in the header control above the grid.
                ucSelectedTable.SetText(strTable);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }

        }
        #endregion
        #region "gvColumns events"
        /// <summary>
        /// Handles clicks on the key, dropdown list 
        /// and settings cells of gvColumns
        /// </summary>
        private void gvColumns_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Dispatches by column: the key column index opens key selection, the dropdown-list
            // column opens the lookup dialog, and the settings column opens the column details.
            // The scroll position is captured before any dialog opens and is sent with whatever
            // change results.
            try
            {
                // Clicks on the column header row (index -1) are ignored.
                if (e.RowIndex < 0)
                    return;
                //Store scroll position
                int scrollpos = gvColumns.FirstDisplayedScrollingRowIndex;

                #region "Key Column Clicked"
                // _iHeaderCell is compared with the column index directly rather than looked up by
                // name.
                if (e.ColumnIndex == _iHeaderCell)
                {
                    // An empty result means the dialog was cancelled or failed, and nothing is
                    // raised.
                    List<string> lstSelectedKeyColumns = ShowSelectKeysDialog();

                    //User cancelled key selection. Don't update anything
                    if (lstSelectedKeyColumns.Count == 0)
                        return;

                    // A non-empty key list makes UpdateSpreadsheetWithColumnChanges skip
                    // rebuilding the column list, so subscribers receive only the new keys with an
                    // empty change.
                    _UpdatedByUser = true;

                    //Update the workbook without changing any columns
                    this.UpdateSpreadsheetWithColumnChanges(new SSExcelTableChanges(), lstSelectedKeyColumns, scrollpos);
                }
                #endregion
                #region "Lookup Column Clicked"
                else if (e.ColumnIndex == gvColumns.Columns[_strDropDownList].Index)
                {
                    // The intro dialog is shown once. The flag is set and saved to the app
                    // settings file right after the dialog closes, whichever button closed it.
                    if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown)
                    {
                        dlgIntro10DropDownLists objIntroDlg = new dlgIntro10DropDownLists();
                        NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        DialogResult objResult = objIntroDlg.ShowDialog(objExcelWindow);

                        // Releases the native wrapper around the Excel window once the modal
                        // dialog returns; the same pattern follows every Excel-owned dialog in
                        // this class.
                        objExcelWindow.ReleaseHandle();

                        Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }

                    // Row Tag holds the database column name set in UpdateColumnsTab.
                    string strDBColumnName = gvColumns.Rows[e.RowIndex].Tag.ToString();

                    var objDesignerColumnLookup =
                        _objDesignerSettings.lstColumnLookups
                            .FirstOrDefault(x => x.DatabaseColumnName == strDBColumnName);

                    // When the column has no lookup yet, the dialog starts from an empty one.
                    if (objDesignerColumnLookup == null)
                        objDesignerColumnLookup = new SSDesignerColumnLookup();

                    // The column's nullability is passed to the dialog.
                    var objColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == strDBColumnName);

                    dlgColumnsTabDropDownList dlg =
                        new dlgColumnsTabDropDownList(
                            objDesignerColumnLookup
                            , _objDesignerSettings.MappedToDatabase
                            , _objDesignerSettings.MappedToSchema
                            , _objDesignerSettings.MappedToTable
                            , strDBColumnName
                            , objColumn.DatabaseColumnInfo.IsNullable
                            , _objDBConnection
                            , _SQLPasswordNotSavedInDocument);

                    dlg.ShowDialog();

                    if (dlg.DialogResult == DialogResult.OK)
                    {
                        SSExcelTableChanges objColumnChange = new SSExcelTableChanges();

                        // Deleting a lookup is sent as a DeleteColumn at the column's current
                        // sheet position. For example, a start column of 2 and a table index of 3
                        // give sheet column 2 + 3 - 1 = 4.
                        if (dlg.IsDeleted)
                        {
                            int intExcelColumnIndexOfRemovedColumn = _objDesignerSettings.GetExcelTableIndexForColumn(objColumn);
                            int intStartColumn = _objDesignerSettings.UpperLeftCell.GetExcelColumnNumberFromName();
                            int intCurrentColumn = intStartColumn + intExcelColumnIndexOfRemovedColumn - 1;

                            objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.DeleteColumn;
                            objColumnChange.CurrentExcelColumnIndex = intCurrentColumn;
                        }

                        _UpdatedByUser = true;
                        // Sends the lookup returned by the dialog and the delete flag. The column
                        // list is still rebuilt from the grid because no key list is passed.
                        this.UpdateSpreadsheetWithColumnChanges(objColumnChange, scrollpos, dlg.objUpdatedLookupColumn, dlg.IsDeleted);

                        // After the change is raised, the active workbook's import filter control,
                        // if one exists, refreshes the tree filters this worksheet uses.
                        var objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                        var ImportFilterControl = objSSWorkbook.GetImportFilterControl(false);

                        if (ImportFilterControl != null)
                        {
                            ImportFilterControl.ShowTreeFiltersInUseByWorksheet(objSSWorkbook);
                        }
                    }
                }
                #endregion
                #region "Edit Column Clicked"
                //User clicked the edit icon
                else if (e.ColumnIndex == gvColumns.Columns[_strSettings].Index)
                {
                    // Column details are compared field by field against the dialog's results.
                    // Only differing values are copied onto objChangedColumn, and only then is
                    // anything raised.
                    string strCurrentDBColumnsName = gvColumns.Rows[e.RowIndex].Tag.ToString();
                    List<string> lstSelectedKeyColumns = new List<string>();
                    SSDesignerColumn objOriginalColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == strCurrentDBColumnsName);

                    // Working copy that receives the changed values. In the grid rebuild, it
                    // supplies this column's database info, formula flag, SQL mapping and default
                    // value in place of the stored ones.
                    SSDesignerColumn objChangedColumn = new SSDesignerColumn(objOriginalColumn);

                    // The last argument is true when this column is the pivot key or pivot value
                    // column.
                    dlgTableColumnDetails dlg = new dlgTableColumnDetails(
                        objOriginalColumn,
                        _objDesignerSettings.TableType,
                        _updatableViewColumns,
                        _objDesignerSettings.HasPivotedColumns(),
                        _objDesignerSettings.PivotValueColumn == strCurrentDBColumnsName || _objDesignerSettings.PivotKeyColumn == strCurrentDBColumnsName
                        );

                    dlg.ShowDialog();

                    if (dlg.DialogResult == DialogResult.OK)
                    {
                        bool blnUpdateSpreadsheet = false;

                        SSExcelTableChanges objColumnChange = new SSExcelTableChanges();

                        // Choosing Select Keys in the details dialog opens key selection.
                        // Cancelling it returns before any other field is examined, so the whole
                        // edit is dropped.
                        if (dlg.SelectKeysButtonClicked)
                        {

                            lstSelectedKeyColumns = ShowSelectKeysDialog();

                            if (lstSelectedKeyColumns.Count > 0)
                            {
                                blnUpdateSpreadsheet = true;
                            }
                            else
                            {
                                return;
                            }
                        }

                        // An identity change also sets IsPrimaryKey to the same value.
                        if (objOriginalColumn.DatabaseColumnInfo.IsIdentity != dlg.isIdentity)
                        {
                            objChangedColumn.DatabaseColumnInfo.IsIdentity = dlg.isIdentity;
                            objChangedColumn.DatabaseColumnInfo.IsPrimaryKey = dlg.isIdentity;

                            blnUpdateSpreadsheet = true;
                        }

                        // A formula toggle is sent as a LocationChange whose
                        // CurrentExcelColumnIndex is the column's ColumnOrder, rather than the
                        // start-based sheet column used by the other handlers.
                        if (objOriginalColumn.IsFormulaColumn != dlg.IsFormulaColumn)
                        {
                            objChangedColumn.IsFormulaColumn = dlg.IsFormulaColumn;
                            objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.LocationChange;
                            objColumnChange.CurrentExcelColumnIndex = objOriginalColumn.ColumnOrder;

                            blnUpdateSpreadsheet = true;
                        }

                        // SQL mapping and default value changes only set the update flag; their
                        // new values travel in objChangedColumn.
                        if (objOriginalColumn.MappedToSQLQuery != dlg.MapToSQLQuery)
                        {
                            objChangedColumn.MappedToSQLQuery = dlg.MapToSQLQuery;
                            blnUpdateSpreadsheet = true;
                        }

                        if (objOriginalColumn.UserDefinedDefaultValue != dlg.DefaultValue)
                        {
                            objChangedColumn.UserDefinedDefaultValue = dlg.DefaultValue;
                            blnUpdateSpreadsheet = true;
                        }

                        if (blnUpdateSpreadsheet)
                        {
                            _UpdatedByUser = true;
                            // Sends the working copy and any new keys. A non-empty key list means
                            // the grid-based column list is not built.
                            this.UpdateSpreadsheetWithColumnChanges(objColumnChange, objChangedColumn, lstSelectedKeyColumns, scrollpos);

                            var objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                            var ImportFilterControl = objSSWorkbook.GetImportFilterControl(false);

                            if (ImportFilterControl != null)
                            {
                                ImportFilterControl.ShowTreeFiltersInUseByWorksheet(objSSWorkbook);
                            }
                        }
                    }

                }
                #endregion
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        private void gvColumns_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Checkbox cells raise CellValueChanged only when their edit is committed.
                // Committing on each content click makes every tick take effect immediately
                // instead of when the cell loses focus.
                var blnCommittedLastEdit = gvColumns.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.ExceptionChangingView);
            }
        }

        /// <summary>
        /// Update Spreadsheet when user changes DGV
        /// </summary>
        private void gvColumns_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Turns one user edit into one SSExcelTableChanges and raises it at the end, even for
            // edits such as a rename that leave the change at its default. It returns without
            // raising only for a blank name, a declined pivot warning or a cancelled base-table
            // choice.
            try
            {
                // Ignores header row events and writes made by code under the guard flag.
                if (e.RowIndex < 0 || _bgvColumnUpdatedFromCode)
                    return;

                _UpdatedByUser = true;

                int intScrollLocation = gvColumns.FirstDisplayedScrollingRowIndex;

                #region "Check Custom Column Name isn't blank"
                if (e.ColumnIndex == gvColumns.Columns[_strColumnName].Index)
                {
                    // A cleared text cell holds null. The stored CustomColumnName for this row's
                    // database column is written back, and this pass raises nothing.
                    if (gvColumns.Rows[e.RowIndex].Cells[_strColumnName].Value == null)
                    {
                        MessageBox.Show("Column names cannot be blank");
                        //Revert back to the original value
                        gvColumns.Rows[e.RowIndex].Cells[_strColumnName].Value = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString()).CustomColumnName;
                        return;
                    }
                }
                #endregion

                // Sheet column number of the table's first column. Every table index below is
                // converted to a sheet column as start + tableIndex - 1.
                int intStartingColumn = _objDesignerSettings.UpperLeftCell.GetExcelColumnNumberFromName();

                SSExcelTableChanges objColumnChange = new SSExcelTableChanges();

                #region "Check Show checkbox clicked"
                if (e.ColumnIndex == gvColumns.Columns[_strShowColumn].Index)
                {
                    DataGridViewRow gRow = gvColumns.Rows[e.RowIndex];

                    SSDesignerColumn designerColumnChangedColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());

                    // When the column is shown, it is inserted just right of the nearest visible
                    // column at or before it in ColumnOrder. If that column has table index 3, the
                    // new index is 4. If it is the pivot value column with 5 pivoted columns, the
                    // index becomes 4 + 4 = 8, past the whole pivot block. With start column 2,
                    // the sheet column is then 2 + 8 - 1 = 9.
                    if (bool.Parse(gRow.Cells[_strShowColumn].Value.ToString()) == true)
                    {
                        //Tick was added. Shift right  by: rightmost column + 1 for rowheader
                        int intExcelColumnIndexOfNewlyAddedColumn = 1;

                        var objDesignerColumnRightmostVisibleColumn =
                            _objDesignerSettings.lstColumnSettings.FindAll(x => x.ShowColumn == true)
                            .OrderBy(x => x.ColumnOrder).ToList()
                            .LastOrDefault(x => x.ColumnOrder <= designerColumnChangedColumn.ColumnOrder);

                        // With no visible column at or before it, the column becomes the first one
                        // in the table.
                        if (objDesignerColumnRightmostVisibleColumn == null)
                        {
                            intExcelColumnIndexOfNewlyAddedColumn = 1;
                        }
                        else
                        {
                            intExcelColumnIndexOfNewlyAddedColumn = _objDesignerSettings.GetExcelTableIndexForColumn(objDesignerColumnRightmostVisibleColumn) + 1;

                            if (_objDesignerSettings.IsPivotValueColumn(objDesignerColumnRightmostVisibleColumn))
                            {
                                intExcelColumnIndexOfNewlyAddedColumn += _objDesignerSettings.lstPivotedColumns.Count - 1;
                            }
                        }

                        objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ShowColumn;
                        objColumnChange.CurrentExcelColumnIndex = intStartingColumn + intExcelColumnIndexOfNewlyAddedColumn - 1;
                    }
                    else
                    {
                        //Tick was removed
                        //NOTE: Using ColumnChanged designerColumn as unsure when event is called 
                        // if it returns the column (i.e. ShowColumn = true) if not visible or 
                        // if it returns the column with the new column's order
                        int excelColumnIndex = _objDesignerSettings.GetExcelTableIndexForColumn(designerColumnChangedColumn);

                        // When the column is hidden, it is deleted at its current sheet column.
                        objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.DeleteColumn;
                        objColumnChange.CurrentExcelColumnIndex = intStartingColumn + excelColumnIndex - 1;
                    }

                    // The header Show state is recomputed from the grid after each single tick.
                    SetCheckboxShownAllState();

                    // The row's read-only checkbox follows the new Show value, matching the rule
                    // applied in UpdateColumnsTab.
                    if (bool.Parse(gRow.Cells[_strShowColumn].Value.ToString()) == false)
                    {
                        DataGridViewUtilities.DisableGridViewCheckBox(gRow.Cells[_strColumnReadOnly]);
                    }
                    else
                    {
                        DataGridViewUtilities.EnableGridViewCheckBox(gRow.Cells[_strColumnReadOnly]);
                    }
                }
                #endregion
                #region "Check if ReadOnly Onlcick Clicked"
                else if (e.ColumnIndex == gvColumns.Columns[_strColumnReadOnly].Index)
                {
                    // With pivoting on, making an editable column of one that is not a key, not an
                    // identity and not the pivot value column needs confirmation. Any answer but
                    // Yes puts the tick back under the guard and returns without raising.
                    if (_objDesignerSettings.HasPivotedColumns())
                    {
                        if (bool.Parse(gvColumns.Rows[e.RowIndex].Cells[_strColumnReadOnly].Value.ToString()) == false)
                        {
                            var designerColumn =
                                _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());

                            if (!designerColumn.IsKeyColumn && !designerColumn.DatabaseColumnInfo.IsIdentity && designerColumn.DatabaseColumnInfo.DatabaseColumnName != _objDesignerSettings.PivotValueColumn)
                            {
                                string msg = "Pivoted columns are typically only setup to INSERT/UPDATE in the database when the data is initially inserted. Setting them to Insert/Update is only applied when the Excel row is inserted or updated in the database." +
                                    Environment.NewLine + Environment.NewLine + "Are you sure you want to set " + designerColumn.DatabaseColumnInfo.DatabaseColumnName + " to Insert/Update?";

                                DialogResult dlg = MessageBox.Show(msg, "Are you Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                                if (dlg != System.Windows.Forms.DialogResult.Yes)
                                {
                                    _bgvColumnUpdatedFromCode = true;
                                    gvColumns.Rows[e.RowIndex].Cells[_strColumnReadOnly].Value = true;
                                    // RefreshEdit pushes the reverted value into the active
                                    // editing control so the checkbox shows it.
                                    gvColumns.RefreshEdit();
                                    _bgvColumnUpdatedFromCode = false;
                                    return;
                                }
                            }
                        }
                    }

                    // Within a view, only one base table's columns can be edited. When a base
                    // table is already chosen, the editable non-key rows are collected. If they
                    // map to more than one base table, or any of them has no updatable view
                    // column, the user must pick a base table.
                    if (_objDesignerSettings.TableType == TableType.Views)
                    {
                        if (_selectedBaseTable.SchemaAndName.Length > 0)
                        {

                            List<UpdatebleViewColumn> updatableColumnsCheckedByUser = new List<UpdatebleViewColumn>();
                            bool error = false;

                            foreach (DataGridViewRow row in gvColumns.Rows)
                            {
                                // The header Tag is the key flag, so key rows are left out of this
                                // check.
                                if (!bool.Parse(row.HeaderCell.Tag.ToString()) && (bool.Parse(row.Cells[_strColumnReadOnly].Value.ToString()) == false))
                                {
                                    UpdatebleViewColumn updatableColumn = _updatableViewColumns.Find(x => x.ViewColumnName == row.Tag.ToString());

                                    if (updatableColumn != null)
                                    {
                                        updatableColumnsCheckedByUser.Add(updatableColumn);
                                    }
                                    else
                                    {
                                        error = true;
                                    }
                                }
                            }

                            // Distinct schema.name pairs are counted. For example, editable
                            // columns from dbo.A and dbo.B give 2, which triggers the prompt.
                            if (updatableColumnsCheckedByUser.Select(x => x.BaseTableSchemaName + "." + x.BaseTableName).Distinct().ToList().Count > 1  || error)
                            {
                                // The dialog preselects the clicked column's base table when it
                                // appears among the unique tables; otherwise it preselects the
                                // current one.
                                List<TableInfo> uniqueBaseTables = GetUniqueBaseTables(_updatableViewColumns);
                                //Find the table back in the list by SchemaAndName
                                TableInfo preSelectBaseTable = _selectedBaseTable;

                                //Determine the Base Table of the checked column
                                UpdatebleViewColumn updatableViewColumn = _updatableViewColumns.Find(x => x.ViewColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());

                                if (updatableViewColumn != null)
                                {
                                    if (uniqueBaseTables.Find(x => x.SchemaAndName == updatableViewColumn.BaseTableSchemaAndName) != null)
                                    {
                                        preSelectBaseTable = uniqueBaseTables.Find(x => x.SchemaAndName == updatableViewColumn.BaseTableSchemaAndName);
                                    }
                                }

                                NativeWindow nativeWindow = ExcelWorkbookUtilities.GetExcelWindow();

                                dlgSelectViewsBaseTable dlg = new dlgSelectViewsBaseTable(uniqueBaseTables, preSelectBaseTable);
                                DialogResult objResult = dlg.ShowDialog(nativeWindow);

                                nativeWindow.ReleaseHandle();

                                // Cancel restores the read-only tick and returns without raising.
                                if (dlg.DialogResult == DialogResult.Cancel)
                                {
                                    _bgvColumnUpdatedFromCode = true;
                                    gvColumns.Rows[e.RowIndex].Cells[_strColumnReadOnly].Value = true;
                                    gvColumns.RefreshEdit();
                                    _bgvColumnUpdatedFromCode = false;
                                    return;
                                }
                                else
                                {
                                    // A chosen base table makes exactly its view columns editable
                                    // and every other row read-only. The change is then sent as
                                    // UpdatableTableChange with no column index.
                                    _selectedBaseTable = dlg.SelectedBaseTable;

                                    if (_selectedBaseTable.SchemaAndName.Length > 0)
                                    {
                                        //Selected/changed the updatable table
                                        SetBaseTableColumnsToEditable(_selectedBaseTable);

                                        objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.UpdatableTableChange;
                                    }
                                }
                            }
                        }
                    }

                    // For an ordinary toggle, ReadOnlyColumn or NotReadOnlyColumn is sent for this
                    // column's sheet position. For example, start column 1 and table index 5 give
                    // sheet column 5.
                    if (objColumnChange.ColumnChange != SSExcelTableChanges.ColumnChangeType.UpdatableTableChange)
                    {
                        SSDesignerColumn objDesignerColumnRow =
                            _objDesignerSettings.lstColumnSettings
                                .Find(x => x.DatabaseColumnInfo.DatabaseColumnName == gvColumns.Rows[e.RowIndex].Tag.ToString());

                        int excelColumnIndex = _objDesignerSettings.GetExcelTableIndexForColumn(objDesignerColumnRow);

                        if (bool.Parse(gvColumns.Rows[e.RowIndex].Cells[_strColumnReadOnly].Value.ToString()) == true)
                        {
                            objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ReadOnlyColumn;
                            objColumnChange.CurrentExcelColumnIndex = intStartingColumn + excelColumnIndex - 1;
                        }
                        else
                        {
                            objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.NotReadOnlyColumn;
                            objColumnChange.CurrentExcelColumnIndex = intStartingColumn + excelColumnIndex - 1;
                        }
                    }

                    // The header read-only state is recomputed after any branch that changed
                    // cells.
                    SetCheckboxAllReadOnlyState();
                }
                #endregion

                // The scroll location captured at the start reaches subscribers as
                // FirstDisplayedScrollingRowIndex.
                this.UpdateSpreadsheetWithColumnChanges(objColumnChange, intScrollLocation);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldnNotUpdateColumnsTabSetting);
            }
        }

        private void gvColumns_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // A left-button move outside every data column, such as in the row header, starts
                // a move drag carrying _selected_pos_list. Moves over cells return, so checkbox
                // clicks and text edits are left alone.
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (this.gvColumns.HitTest(e.X, e.Y).ColumnIndex > -1)//validating on row only
                        return;

                    // DoDragDrop blocks until the drop or cancel, and DragOver and DragDrop run in
                    // the meantime.
                    gvColumns.DoDragDrop(_selected_pos_list, DragDropEffects.Move);
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }
        }

        private void gvColumns_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Only a left press outside the data columns starts a drag selection. Any other
                // press clears the pending drag list.
                var hitTestInfo = gvColumns.HitTest(e.X, e.Y);
                int _columnindex = hitTestInfo.ColumnIndex;
                int _rowindex = hitTestInfo.RowIndex;

                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (_columnindex > -1)//validating on row only
                    {
                        _selected_pos_list.Clear();
                        return;
                    }
                }
                else
                {
                    _selected_pos_list.Clear();
                    return;
                }

                // Selects just the pressed row. MultiSelect is off, so the list ends with at most
                // that one index.
                gvColumns.ClearSelection();
                _selected_pos_list.Clear();

                // _rowindex is -1 for the top-left corner or the empty space below the rows. In
                // that case the list stays empty and a later drag carries nothing.
                if (_rowindex != -1)
                    gvColumns.Rows[_rowindex].Selected = true;

                foreach (DataGridViewRow row in gvColumns.SelectedRows)
                {
                    _selected_pos_list.Add(row.Index);
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        private void gvColumns_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Always reports the move effect so DragDrop sees it, then auto-scrolls when the
                // pointer is near an edge.
                e.Effect = DragDropEffects.Move;

                if (_selected_pos_list.Count == 0)
                    return;

                //Scroll through list
                Point localPoint = gvColumns.PointToClient(new Point(e.X, e.Y));

                // The top band is the column header plus a third of a row, which is 24 / 3 = 8
                // pixels with the designer row height. The grid scrolls up one row unless the
                // first row is already at the top.
                if (localPoint.Y <= gvColumns.ColumnHeadersHeight + gvColumns.RowTemplate.Height / 3)
                {
                    var gvTopDisplayedRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;
                    if (gvTopDisplayedRowIndex == 0)
                        return;

                    // At most one row scroll every 600 ms, since DragOver fires repeatedly while
                    // the pointer stays in the band.
                    if (_lastAutoScroll.AddMilliseconds(600) < DateTime.Now)
                    {
                        gvColumns.FirstDisplayedScrollingRowIndex = gvTopDisplayedRowIndex - 1;
                        _lastAutoScroll = DateTime.Now;
                    }
                }
                else if (localPoint.Y >= gvColumns.Height - gvColumns.RowTemplate.Height / 3)
                {
                    // The bottom band lies within a third of a row of the grid's lower edge.
                    // Scrolling down stops once the last row is displayed.
                    var gvTopDisplayedRowIndex = gvColumns.FirstDisplayedScrollingRowIndex;
                    if (gvColumns.Rows.GetLastRow(DataGridViewElementStates.Displayed) == gvColumns.Rows.Count - 1)
                        return;

                    if (_lastAutoScroll.AddMilliseconds(600) < DateTime.Now)
                    {
                        gvColumns.FirstDisplayedScrollingRowIndex = gvTopDisplayedRowIndex + 1;
                        _lastAutoScroll = DateTime.Now;
                    }
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }
        }

        private void gvColumns_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only move drops are acted on.
                if (e.Effect == DragDropEffects.Move)
                {
                    Point localPoint = gvColumns.PointToClient(new Point(e.X, e.Y));

                    // Row under the drop point; -1 when the drop lands on the header or below the
                    // rows.
                    var destinationRowIndex = gvColumns.HitTest(localPoint.X, localPoint.Y).RowIndex;

                    // Nothing to move, no target row, or dropping a row onto itself: the drag ends
                    // with no change.
                    if (_selected_pos_list.Count == 0 ||
                        destinationRowIndex == -1 ||
                        _selected_pos_list[0] == destinationRowIndex)
                    {
                        gvColumns.ClearSelection();
                        _selected_pos_list.Clear();
                        return;
                    }


                    int rowIndexOfSourceItem = _selected_pos_list[0];

                    // Computed before the grid rows move, because GetExcelTableChanges maps grid
                    // row indexes to settings through ColumnOrder and reads the source row's Show
                    // cell. Null means the move was refused, and the grid is left as it is.
                    var changes = GetExcelTableChanges(rowIndexOfSourceItem, destinationRowIndex);

                    if (changes == null)
                        return;

                    List<DataGridViewRow> rowsToMove = new List<DataGridViewRow>();

                    // With MultiSelect off the list holds one index, so a single row is removed
                    // and reinserted.
                    foreach (int _selectedRow in _selected_pos_list)
                    {
                        rowsToMove.Add(gvColumns.Rows[_selectedRow]);
                        gvColumns.Rows.RemoveAt(_selectedRow);
                    }

                    // The row is inserted at the destination index of the shortened collection.
                    // Moving row 2 to 5 places it at index 5, after the row that was at 5. Moving
                    // row 5 to 2 places it before the row that was at 2.
                    gvColumns.Rows.InsertRange(destinationRowIndex, rowsToMove.ToArray());

                    _selected_pos_list.Clear();
                    gvColumns.ClearSelection();

                    gvColumns.Rows[destinationRowIndex].Selected = true;

                    _UpdatedByUser = true;

                    int intRowToScrollTo = gvColumns.FirstDisplayedScrollingRowIndex;

                    // Dropping on the last row adds 6 to the scroll index that is passed on.
                    if (destinationRowIndex == gvColumns.Rows.Count - 1)
                    {
                        intRowToScrollTo += 6;
                    }


                    // The grid's new order becomes ColumnOrder in the rebuilt column list.
                    this.UpdateSpreadsheetWithColumnChanges(changes, intRowToScrollTo);
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        private void gvColumns_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Ends any pending drag selection, so a click without a drag leaves no row
                // highlighted.
                gvColumns.ClearSelection();
                _selected_pos_list.Clear();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }
        #endregion

        #region "All read-only/Shown checkboxes"

        private void chkShowAll_Click(object sender, EventArgs e)
        {
            try
            {
                // The bulk handlers ignore CheckedChanged raised by SetCheckboxShownAllState and
                // UpdateColumnsTab.
                if (_bgvColumnUpdatedFromCode)
                    return;

                _UpdatedByUser = true;
                // Raised while the rows are ticked so CellValueChanged does not emit one change
                // per row. A single ShowColumn or HideColumn change without a column index is
                // raised instead.
                _bgvColumnUpdatedFromCode = true;

                SSExcelTableChanges objColumnChange = new SSExcelTableChanges();

                // The checkbox state after the click decides: checked shows columns, otherwise
                // columns are hidden.
                if ((gvColumns.Controls[_chkHeaderShowColumn] as System.Windows.Forms.CheckBox).Checked == true)
                {
                    objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.ShowColumn;

                    foreach (DataGridViewRow row in gvColumns.Rows)
                    {
                        SSDesignerColumn designerColumnRow = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == row.Tag.ToString());

                        string strDBColumnName = designerColumnRow.DatabaseColumnInfo.DatabaseColumnName;

                        /*
                         * Only manually add unpivoted columns on the "Original Table" because the others are automatically
                         * displayed on the Data Rows / Add/Update Row and can't be turned off
                         */
                        if (!designerColumnRow.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(designerColumnRow))
                        {
                            // With pivoting on, identity columns are skipped in the show branch
                            // and keep their current Show state.
                            if (_objDesignerSettings.HasPivotedColumns())
                            {
                                //Unpivoted columns always (show)/insert/update on the pivoted rows correct
                                if (designerColumnRow.DatabaseColumnInfo.IsIdentity)
                                    continue;
                                //Identity columns are never displayed
                            }

                            // Audit columns keep their state. Every other eligible row is ticked
                            // and its read-only checkbox enabled.
                            if (strDBColumnName != _objDesignerSettings.CreatedByColumnName
                                && strDBColumnName != _objDesignerSettings.CreatedDateColumnName
                                && strDBColumnName != _objDesignerSettings.ModifiedByColumnName
                                && strDBColumnName != _objDesignerSettings.ModifiedDateColumnName)
                            {

                                row.Cells[_strShowColumn].Value = true;
                                DataGridViewUtilities.EnableGridViewCheckBox(row.Cells[_strColumnReadOnly]);
                            }
                        }
                    }
                }
                else
                {
                    objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.HideColumn;

                    foreach (DataGridViewRow row in gvColumns.Rows)
                    {
                        var designerColumnRow = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == row.Tag.ToString());

                        string strDBColumnName = designerColumnRow.DatabaseColumnInfo.DatabaseColumnName;

                        // Hiding skips key, pivot value and audit columns. Identity columns are
                        // not skipped here, unlike in the show branch with pivoting on.
                        if (!designerColumnRow.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(designerColumnRow) &&
                            strDBColumnName != _objDesignerSettings.CreatedByColumnName &&
                            strDBColumnName != _objDesignerSettings.CreatedDateColumnName &&
                            strDBColumnName != _objDesignerSettings.ModifiedByColumnName &&
                            strDBColumnName != _objDesignerSettings.ModifiedDateColumnName)
                        {
                            row.Cells[_strShowColumn].Value = false;
                            DataGridViewUtilities.DisableGridViewCheckBox(row.Cells[_strColumnReadOnly]);
                        }
                    }
                }

                _bgvColumnUpdatedFromCode = false;
                // The guard is lowered before RefreshEdit, and one change is then raised with
                // scroll index 0.
                bool _bRefreshEdit = gvColumns.RefreshEdit();

                UpdateSpreadsheetWithColumnChanges(objColumnChange);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }


        private void chkReadOnlyAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (_bgvColumnUpdatedFromCode)
                {
                    return;
                }

                _UpdatedByUser = true;

                SSExcelTableChanges objColumnChange = new SSExcelTableChanges();
                // The change type is set once here and sent without a column index on every path
                // that reaches the end.
                objColumnChange.ColumnChange = SSExcelTableChanges.ColumnChangeType.NotReadOnlyColumn;

                // When checked, every row except key, pivot value and audit columns becomes
                // read-only.
                if ((gvColumns.Controls[_chkHeaderColumnReadOnly] as System.Windows.Forms.CheckBox).Checked == true)
                {
                    _bgvColumnUpdatedFromCode = true;

                    foreach (DataGridViewRow row in gvColumns.Rows)
                    {
                        SSDesignerColumn designerColumnRow = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == row.Tag.ToString());

                        string strDBColumnName = designerColumnRow.DatabaseColumnInfo.DatabaseColumnName;

                        // The pivot value column is matched by name here rather than through
                        // IsPivotValueColumn as in the show-all handler.
                        if (!designerColumnRow.IsKeyColumn && _objDesignerSettings.PivotValueColumn != designerColumnRow.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            if (strDBColumnName != _objDesignerSettings.CreatedByColumnName
                                && strDBColumnName != _objDesignerSettings.CreatedDateColumnName
                                && strDBColumnName != _objDesignerSettings.ModifiedByColumnName
                                && strDBColumnName != _objDesignerSettings.ModifiedDateColumnName)
                            {
                               row.Cells[_strColumnReadOnly].Value = true;
                            }
                        }
                    }

                    _bgvColumnUpdatedFromCode = false;
                    bool _bRefreshEdit = gvColumns.RefreshEdit();
                }
                else if (_objDesignerSettings.TableType == TableType.OriginalTable || _selectedBaseTable.SchemaAndName.Length == 0)
                {
                    // Unchecked on an original table, or on a view with no base table chosen: the
                    // same set of rows becomes editable.
                    _bgvColumnUpdatedFromCode = true;

                    //Set everything editable on primary table
                    foreach (DataGridViewRow row in gvColumns.Rows)
                    {
                        SSDesignerColumn designerColumnRow = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == row.Tag.ToString());

                        string strDBColumnName = designerColumnRow.DatabaseColumnInfo.DatabaseColumnName;

                        if (!designerColumnRow.IsKeyColumn && _objDesignerSettings.PivotValueColumn != designerColumnRow.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            if (strDBColumnName != _objDesignerSettings.CreatedByColumnName
                                && strDBColumnName != _objDesignerSettings.CreatedDateColumnName
                                && strDBColumnName != _objDesignerSettings.ModifiedByColumnName
                                && strDBColumnName != _objDesignerSettings.ModifiedDateColumnName)
                            {
                                row.Cells[_strColumnReadOnly].Value = false;
                            }
                        }
                    }


                    _bgvColumnUpdatedFromCode = false;
                    bool _bRefreshEdit = gvColumns.RefreshEdit();
                }
                else
                {

                    // A view with a chosen base table. If its updatable columns come from several
                    // base tables, the user picks one first, and cancelling resyncs the header
                    // checkbox from the grid and raises nothing. With a single base table, that
                    // table's columns are made editable directly.
                    if( _updatableViewColumns.Select(x => x.BaseTableSchemaName + "." + x.BaseTableName).Distinct().ToList().Count > 1)
                    {

                        List<TableInfo> uniqueBaseTables = GetUniqueBaseTables(_updatableViewColumns);

                        NativeWindow nativeWindow = ExcelWorkbookUtilities.GetExcelWindow();

                        dlgSelectViewsBaseTable dlg = new dlgSelectViewsBaseTable(uniqueBaseTables, _selectedBaseTable);
                        DialogResult objResult = dlg.ShowDialog(nativeWindow);

                        nativeWindow.ReleaseHandle();

                        if (dlg.DialogResult == DialogResult.Cancel)
                        {
                            SetCheckboxAllReadOnlyState();
                            return;
                        }
                        else
                        {
                            _selectedBaseTable = dlg.SelectedBaseTable;

                            if (_selectedBaseTable.SchemaAndName.Length > 0)
                            {
                                SetBaseTableColumnsToEditable(_selectedBaseTable);
                            }
                        }
                    }
                    else
                    {
                        this.SetBaseTableColumnsToEditable(_selectedBaseTable);
                    }

                    // The header can end up Indeterminate here, because rows outside the base
                    // table stay read-only.
                    SetCheckboxAllReadOnlyState();
                }

                UpdateSpreadsheetWithColumnChanges(objColumnChange);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.ExceptionChangingView);
            }
        }

        #endregion

        #region "Reposition Checkbox after resizing/scrolling gvColumns"

        private void gvColumns_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // The header checkboxes sit on top of the grid as child controls, so they are
                // moved whenever the grid resizes. This is skipped for an empty grid.
                if (gvColumns.Rows.Count == 0)
                    return;
                RepositionHeaderCheckboxes();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        private void gvColumns_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                //Only move the checkboxes if DGV is scrolling horizontally
                if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                {
                    // Vertical scrolling leaves the column headers in place, so only horizontal
                    // scrolling calls for repositioning.
                    if (gvColumns.Rows.Count == 0)
                        return;
                    RepositionHeaderCheckboxes();
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }
        #endregion

        private void gvColumns_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            try
            {
                // Draws the drag handle in each row header after the row paints, using the key
                // variant for key rows.
                Graphics g = e.Graphics;
                //Calculate the rectangle in which to draw the image

                int offset = 16;
                int size = 24;
                // A 24 x 16 rectangle centred in the header. With the designer's header width of
                // 30 and row height of 24, x is 3 pixels past the row's left edge and y is 4
                // pixels below its top.
                int x = e.RowBounds.Location.X + (gvColumns.RowHeadersWidth - size) / 2;
                int y = e.RowBounds.Location.Y + (gvColumns.Rows[e.RowIndex].Height - offset) / 2;
                Rectangle r = new Rectangle(x, y, size, offset);

                // HeaderCell.Tag is the key flag stored as a bool in UpdateColumnsTab.
                if (bool.Parse(gvColumns.Rows[e.RowIndex].HeaderCell.Tag.ToString()))
                {
                    g.DrawIcon(Globals.SSAddIn.DragIconWithKey, r);
                }
                else
                {
                    g.DrawIcon(Globals.SSAddIn.DragIcon, r);
                }

                // Tooltips are reassigned on every paint of the row.
                gvColumns.Rows[e.RowIndex].HeaderCell.ToolTipText = "Drag row to new position in table";
                gvColumns.Rows[e.RowIndex].Cells[_strDropDownList].ToolTipText = "Add, Edit or Delete dropdown list";
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }
        }

        private void gvColumns_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView gv = sender as DataGridView;

                // Over the column header row, the default cursor is used.
                if (e.RowIndex < 0)
                {
                    gv.Cursor = Cursors.Default;
                    return;
                }

                // Column index -1 is the row header. It maps to the empty string, so the switch
                // shows the vertical-move cursor there as a hint that rows can be dragged.
                string strHeaderText = e.ColumnIndex == -1 ? "" : gv.Columns[e.ColumnIndex].Name;

                switch (strHeaderText)
                {
                    case _strColumnName:
                        gv.Cursor = Cursors.IBeam;
                        break;
                    case _strDropDownList:
                        gv.Cursor = Cursors.Hand;
                        break;
                    case _strSettings:
                        gv.Cursor = Cursors.Hand;
                        break;
                    case "":
                        gv.Cursor = Cursors.NoMoveVert;
                        break;
                    default:
                        gv.Cursor = Cursors.Default;
                        break;
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }
        }

        private void gvColumns_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            try
            {
                // Handling DataError keeps DataGridView from showing its own error dialog. The
                // error context, such as Commit or Display, is logged instead of an exception.
                AddinUtilities.HandleError(e.Context.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.ExceptionChangingView);
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.SorryAnErrorHasOccurred);
            }
        }

        private void gvColumns_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // A right-click on a data row opens a context menu with Move to Top and Move to
                // Bottom. Both lambdas capture the row index found here.
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    var hitTestInfo = gvColumns.HitTest(e.X, e.Y);
                    int rowIndexOfItemUnderMouseRightClick = hitTestInfo.RowIndex;

                    if (rowIndexOfItemUnderMouseRightClick >= 0)
                    {
                        ContextMenu right_click_menu =
                            new ContextMenu { MenuItems = { { "Move to Top", (moveToTopSender, moveToTopArgs) =>
                            {
                                // Same order as DragDrop: the changes are computed from the
                                // current row order first, and a null result leaves the grid
                                // alone.
                                var changes = GetExcelTableChanges(rowIndexOfItemUnderMouseRightClick, 0);

                                if (changes == null)
                                    return;

                                DataGridViewRow rowToMove = gvColumns.Rows[rowIndexOfItemUnderMouseRightClick];
                                // The row is removed and reinserted at index 0, so every row that
                                // was above it shifts down by one.
                                gvColumns.Rows.RemoveAt(rowIndexOfItemUnderMouseRightClick);
                                gvColumns.Rows.Insert(0, rowToMove);

                                _selected_pos_list.Clear();
                                gvColumns.ClearSelection();

                                gvColumns.Rows[rowIndexOfItemUnderMouseRightClick].Selected = true;
                                _UpdatedByUser = true;

                                this.UpdateSpreadsheetWithColumnChanges(changes, gvColumns.FirstDisplayedScrollingRowIndex);
                            }

                        } } };

                        right_click_menu.MenuItems.Add("Move to Bottom", (moveToBottomSender, moveToBottomArgs) =>
                            {
                                var changes = GetExcelTableChanges(rowIndexOfItemUnderMouseRightClick, gvColumns.Rows.Count - 1);

                                if (changes == null)
                                    return;

                                DataGridViewRow rowToMove = gvColumns.Rows[rowIndexOfItemUnderMouseRightClick];
                                gvColumns.Rows.RemoveAt(rowIndexOfItemUnderMouseRightClick);
                                // After the removal, Count is one less, so inserting at Count
                                // appends the row at the end.
                                gvColumns.Rows.Insert(gvColumns.Rows.Count, rowToMove);

                                _selected_pos_list.Clear();
                                gvColumns.ClearSelection();

                                gvColumns.Rows[rowIndexOfItemUnderMouseRightClick].Selected = true;
                                _UpdatedByUser = true;

                                this.UpdateSpreadsheetWithColumnChanges(changes, gvColumns.FirstDisplayedScrollingRowIndex);
                            });

                        // The menu opens at the click point in grid coordinates.
                        right_click_menu.Show(this.gvColumns, new Point(e.X, e.Y));
                    }
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }
        #region "Private Functions"

        private List<TableInfo> GetUniqueBaseTables(List<UpdatebleViewColumn> viewColumns)
        {
            try
            {
                // Collects one TableInfo per distinct schema and name, in first-seen order. For
                // example, columns from dbo.A, dbo.B and dbo.A give [dbo.A, dbo.B]. Each entry is
                // marked as an original table for dlgSelectViewsBaseTable.
                List<TableInfo> uniqueBaseTables = new List<TableInfo>();

                foreach (UpdatebleViewColumn viewColumn in viewColumns)
                {
                    if (uniqueBaseTables.Find(x => x.Schema == viewColumn.BaseTableSchemaName && x.Name == viewColumn.BaseTableName) == null)
                    {
                        uniqueBaseTables.Add(new TableInfo()
                        {
                            Name = viewColumn.BaseTableName,
                            Schema = viewColumn.BaseTableSchemaName,
                            Type = TableType.OriginalTable
                        });
                    }
                }


                return uniqueBaseTables;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.ExceptionChangingView);
                // On failure the caller gets an empty list.
                return new List<TableInfo>();
            }
        }

        private void SetBaseTableColumnsToEditable(TableInfo baseTable)
        {
            try
            {

                List<UpdatebleViewColumn> updatableBaseTableColumns = _updatableViewColumns.FindAll(x => x.BaseTableSchemaName == baseTable.Schema && x.BaseTableName == baseTable.Name);

                // Under the guard, each row whose Tag names a view column of the given base table
                // (matched on both schema and name) is made editable. Every other row, key rows
                // included, is made read-only, and no per-cell changes are raised.
                _bgvColumnUpdatedFromCode = true;
                foreach (DataGridViewRow row in gvColumns.Rows)
                {
                    if (updatableBaseTableColumns.Find(x => x.ViewColumnName == row.Tag.ToString()) != null)
                    {
                        row.Cells[_strColumnReadOnly].Value = false;
                    }
                    else
                    {
                        row.Cells[_strColumnReadOnly].Value = true;
                    }
                }

                _bgvColumnUpdatedFromCode = false;
                bool _bRefreshEdit = gvColumns.RefreshEdit();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.ExceptionChangingView);
            }
        }

        /// <summary>
        /// Checks "All Read-only" if all changeable columns are read-only.
        /// Unchecks "All Read-only" if none of them are, otherwise sets it to indeterminate
        /// 
        /// NOTE: Key columns, Pivot value columns and Created/Modified columns are not taken into account
        /// </summary>
        private void SetCheckboxAllReadOnlyState()
        {
            try
            {
                // Both flags start true, and each eligible row clears one of them. For example,
                // three eligible rows with two read-only clear both flags, which gives
                // Indeterminate.
                bool blnAllFalse = true;
                bool blnAllTrue = true;

                foreach (DataGridViewRow row in gvColumns.Rows)
                {
                    var designerColumnRow =
                        _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == row.Tag.ToString());
                    string intDBColumnName = designerColumnRow.DatabaseColumnInfo.DatabaseColumnName;

                    if (!designerColumnRow.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(designerColumnRow) &&
                            intDBColumnName != _objDesignerSettings.CreatedByColumnName &&
                            intDBColumnName != _objDesignerSettings.CreatedDateColumnName &&
                            intDBColumnName != _objDesignerSettings.ModifiedByColumnName &&
                            intDBColumnName != _objDesignerSettings.ModifiedDateColumnName)
                    {
                        if (bool.Parse(row.Cells[_strColumnReadOnly].Value.ToString()) == false)
                        {
                            blnAllTrue = false;
                        }

                        if (bool.Parse(row.Cells[_strColumnReadOnly].Value.ToString()) == true)
                        {
                            blnAllFalse = false;
                        }
                    }
                }

                // The guard keeps these CheckState assignments from running chkReadOnlyAll_Click.
                _bgvColumnUpdatedFromCode = true;
                // With no eligible rows, both flags stay true: the box is set Unchecked and then
                // Checked, ending Checked.
                if (blnAllFalse)
                {
                    (gvColumns.Controls[_chkHeaderColumnReadOnly] as System.Windows.Forms.CheckBox).CheckState = CheckState.Unchecked;
                }
                if (blnAllTrue)
                {
                    (gvColumns.Controls[_chkHeaderColumnReadOnly] as System.Windows.Forms.CheckBox).CheckState = CheckState.Checked;
                }

                if (!blnAllFalse && !blnAllTrue)
                {
                    (gvColumns.Controls[_chkHeaderColumnReadOnly] as System.Windows.Forms.CheckBox).CheckState = CheckState.Indeterminate;
                }

                _bgvColumnUpdatedFromCode = false;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        /// <summary>
        /// Unchecks "All Shown" if at least one hidden column can be shown.
        /// Checks "All Shown" if no hidden columns can be shown
        /// 
        /// NOTE: Key columns, Pivot value columns and Created/Modified columns are not taken into account
        /// </summary>
        private void SetCheckboxShownAllState()
        {
            try
            {
                // Same tri-state scheme as SetCheckboxAllReadOnlyState, applied to the Show cells:
                // all eligible rows shown gives Checked, none shown gives Unchecked, and a mix
                // gives Indeterminate.
                bool blnAllFalse = true;
                bool blnAllTrue = true;

                foreach (DataGridViewRow row in gvColumns.Rows)
                {
                    var designerColumnRow =
                        _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == row.Tag.ToString());
                    string intDBColumnName = designerColumnRow.DatabaseColumnInfo.DatabaseColumnName;

                    if (!designerColumnRow.IsKeyColumn && !_objDesignerSettings.IsPivotValueColumn(designerColumnRow) &&
                            intDBColumnName != _objDesignerSettings.CreatedByColumnName &&
                            intDBColumnName != _objDesignerSettings.CreatedDateColumnName &&
                            intDBColumnName != _objDesignerSettings.ModifiedByColumnName &&
                            intDBColumnName != _objDesignerSettings.ModifiedDateColumnName)
                    {
                        if (bool.Parse(row.Cells[_strShowColumn].Value.ToString()) == false)
                        {
                            blnAllTrue = false;
                        }
                        if (bool.Parse(row.Cells[_strShowColumn].Value.ToString()) == true)
                        {
                            blnAllFalse = false;
                        }
                    }
                }

                // Raised so that chkShowAll_Click ignores these assignments.
                _bgvColumnUpdatedFromCode = true;
                if (blnAllFalse)
                {
                    (gvColumns.Controls[_chkHeaderShowColumn] as System.Windows.Forms.CheckBox).CheckState = CheckState.Unchecked;
                }
                if (blnAllTrue)
                {
                    (gvColumns.Controls[_chkHeaderShowColumn] as System.Windows.Forms.CheckBox).CheckState = CheckState.Checked;
                }

                if (!blnAllFalse && !blnAllTrue)
                {
                    (gvColumns.Controls[_chkHeaderShowColumn] as System.Windows.Forms.CheckBox).CheckState = CheckState.Indeterminate;
                }

                _bgvColumnUpdatedFromCode = false;
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        /// <summary>
        /// Repositions the Show All / Read-Only As All checkboxes
        /// </summary>
        public void RepositionHeaderCheckboxes()
        {
            try
            {
                if (gvColumns.Controls[_chkHeaderShowColumn] != null)
                {
                    // Uses the visible part of the Show column's header cell (row -1). The
                    // checkbox goes 2 pixels from the top and 15 pixels, its own width, left of
                    // the cell's right edge. For example, a cell spanning x 150 to 220 puts it at
                    // x 205.
                    Rectangle rect = gvColumns.GetCellDisplayRectangle(_intHeaderChkShownColumnIndex, -1, true);
                    rect.Y = 2;
                    rect.X = (rect.Location.X + rect.Width) - 15;
                    (gvColumns.Controls[_chkHeaderShowColumn]).Location = rect.Location;
                }


                if (gvColumns.Controls[_chkHeaderColumnReadOnly] != null)
                {
                    // Same placement for the read-only header checkbox.
                    Rectangle rect = gvColumns.GetCellDisplayRectangle(_intHeaderChkReadOnlyColumnIndex, -1, true);
                    rect.Y = 2;
                    rect.X = (rect.Location.X + rect.Width) - 15;
                    gvColumns.Controls[_chkHeaderColumnReadOnly].Location = rect.Location;
                }


            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }

        //Shows the dialog and returns the list of selected keys
        private List<string> ShowSelectKeysDialog()
        {
            try
            {
                // The dialog is seeded with the current keys in lstColumnSettings order, every
                // column's database info, and the pivot settings.
                var lstKeyColumnsOrder = _objDesignerSettings.lstColumnSettings.FindAll(x => x.IsKeyColumn == true).Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToList();
                List<DatabaseColumnInfo> lstAllColumnNames = _objDesignerSettings.lstColumnSettings.Select(x => x.DatabaseColumnInfo).ToList();

                dlgSelectKeyColumn dlg = new dlgSelectKeyColumn(
                    _objDesignerSettings.MappedToDatabase,
                    _objDesignerSettings.MappedToSchema,
                    _objDesignerSettings.MappedToTable,
                    lstAllColumnNames,
                    lstKeyColumnsOrder,
                    _objDBConnection,
                    _SQLPasswordNotSavedInDocument,
                    _objDesignerSettings.HasPivotedColumns(),
                    _objDesignerSettings.PivotKeyColumn,
                    _objDesignerSettings.PivotValueColumn,
                    _objDesignerSettings.PivotAllowNonUniqueKeys);
                // The dialog is owned by the Excel window, and the window wrapper is released
                // after the dialog closes.
                NativeWindow nativeWindow = ExcelWorkbookUtilities.GetExcelWindow();

                DialogResult objResult = dlg.ShowDialog(nativeWindow);
                nativeWindow.ReleaseHandle();

                // Only OK returns the dialog's list. Cancel or an exception returns an empty list,
                // which both callers treat as a cancel.
                if (objResult == DialogResult.OK)
                {
                    return dlg.lstSelectedKeyColumns;
                }
                else
                    return new List<string>();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.ExceptionOpeningSelectKeysUI);
                return new List<string>();
            }
        }

        //Update the Excel spreadsheet. There are no changes to the Columns though
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange)
        {
            // Used by the header checkboxes: no column details, keys or lookup, and scroll index
            // 0.
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), new List<string>(), 0, new SSDesignerColumnLookup(), false);
        }

        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, int FirstDisplayedScrollingRowIndex)
        {
            // Adds a scroll index; used by grid edits, drag and drop, and the context menu.
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), new List<string>(), FirstDisplayedScrollingRowIndex, new SSDesignerColumnLookup(), false);
        }

        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, int FirstDisplayedScrollingRowIndex,
            SSDesignerColumnLookup UpdatedDesignerLookup, bool IsLookupDeleted)
        {
            // Used by the dropdown-list path to pass the edited lookup and the delete flag.
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(),
                new List<string>(), FirstDisplayedScrollingRowIndex, UpdatedDesignerLookup, IsLookupDeleted);
        }

        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, List<string> lstNewKeyColumns, int FirstDisplayedScrollingRowIndex)
        {
            // Used by key selection from the key column.
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, new SSDesignerColumn(), lstNewKeyColumns, FirstDisplayedScrollingRowIndex, new SSDesignerColumnLookup(), false);
        }

        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, SSDesignerColumn updatedColumnDetails, List<string> lstNewKeyColumns, int FirstDisplayedScrollingRowIndex)
        {
            // Used by the column details dialog to pass its working copy and any new keys.
            UpdateSpreadsheetWithColumnChanges(excelTableColumnChange, updatedColumnDetails, lstNewKeyColumns, FirstDisplayedScrollingRowIndex, new SSDesignerColumnLookup(), false);
        }


        /// <summary>
        /// Rebuilds the SSDesignerColumn list using the Columns tab
        /// Then rebuilds the ExcelTable using this designer column object
        /// </summary>
        private void UpdateSpreadsheetWithColumnChanges(SSExcelTableChanges excelTableColumnChange, SSDesignerColumn updatedColumnDetails, List<string> lstNewKeyColumns, int FirstDisplayedScrollingRowIndex, SSDesignerColumnLookup UpdatedDesignerLookup,
             bool IsLookupDeleted)
        {
            // The column list is built from the grid only when no new keys are given. With new
            // keys it stays empty, and subscribers receive just the key names.
            try
            {
                List<SSDesignerColumn> lstColumnSettings = new List<SSDesignerColumn>();

                if (lstNewKeyColumns.Count == 0)
                {
                    //Create a list containing the changed designercolumn data first
                    foreach (DataGridViewRow row in gvColumns.Rows)
                    {
                        var changedDBColumnName = row.Tag.ToString();

                        SSDesignerColumn designerColumn = _objDesignerSettings.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == changedDBColumnName);

                        SSDesignerColumn objDesignerColumn = new SSDesignerColumn();
                        // Checkbox values are read back through their string form, so every
                        // checkbox cell must hold a bool.
                        objDesignerColumn.ShowColumn = bool.Parse(((DataGridViewCheckBoxCell)row.Cells[_strShowColumn]).Value.ToString());
                        objDesignerColumn.CustomColumnName = row.Cells[_strColumnName].Value.ToString();
                        // The grid position becomes ColumnOrder, numbered from 1, so the third row
                        // gets 3.
                        objDesignerColumn.ColumnOrder = gvColumns.Rows.IndexOf(row) + 1;
                        objDesignerColumn.IsReadOnly = bool.Parse(((DataGridViewCheckBoxCell)row.Cells[_strReadOnlyColumn]).Value.ToString());
                        objDesignerColumn.IsKeyColumn = bool.Parse(row.HeaderCell.Tag.ToString());

                        //already have updated column info, so update it
                        if (changedDBColumnName == updatedColumnDetails.DatabaseColumnInfo.DatabaseColumnName)
                        {
                            // The row matching updatedColumnDetails takes its edited details;
                            // every other row keeps the stored ones.
                            objDesignerColumn.DatabaseColumnInfo = updatedColumnDetails.DatabaseColumnInfo;
                            objDesignerColumn.IsFormulaColumn = updatedColumnDetails.IsFormulaColumn;
                            objDesignerColumn.MappedToSQLQuery = updatedColumnDetails.MappedToSQLQuery;
                            objDesignerColumn.UserDefinedDefaultValue = updatedColumnDetails.UserDefinedDefaultValue;
                        }
                        else //set the existing column info
                        {
                            objDesignerColumn.DatabaseColumnInfo = designerColumn.DatabaseColumnInfo;
                            objDesignerColumn.IsFormulaColumn = designerColumn.IsFormulaColumn;
                            objDesignerColumn.MappedToSQLQuery = designerColumn.MappedToSQLQuery;
                            objDesignerColumn.UserDefinedDefaultValue = designerColumn.UserDefinedDefaultValue;
                        }

                        lstColumnSettings.Add(objDesignerColumn);
                    }
                }

                // The args carry _selectedBaseTable and _UpdatedByUser as they are at the moment
                // of raising.
                OnColumnSettingsChangedEventArgs args = new OnColumnSettingsChangedEventArgs();
                args.lstColumnSettings = lstColumnSettings;
                args.UpdatedByUser = _UpdatedByUser;
                args.UpdatableBaseTable = _selectedBaseTable;
                args.lstNewKeyColumns = lstNewKeyColumns;
                args.DesignerLookup = UpdatedDesignerLookup;
                args.IsLookupDeleted = IsLookupDeleted;
                args.ExcelTableColumnChange = excelTableColumnChange;
                args.FirstDisplayedScrollingRowIndex = FirstDisplayedScrollingRowIndex;

                // Subscribers run synchronously before this method returns.
                _onColumnSettingsChanged(this, args);

            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(FriendlyErrors.CouldNotUpdateColumnsTab);
            }
        }


        private SSExcelTableChanges GetExcelTableChanges(int rowIndexOfSourceItem, int rowIndexOfDestinationItem)
        {

            // Translates a grid row move into an Excel column move. It returns a default change
            // when nothing moves in the sheet, and null when the move is refused.
            SSExcelTableChanges changes = new SSExcelTableChanges();

            // A source row with Show unticked is treated as having no sheet column, so its move
            // only reorders the settings and the default change is returned.
            bool isDataRow =
                bool.Parse(((DataGridViewCheckBoxCell)gvColumns.Rows[rowIndexOfSourceItem].Cells[_strShowColumn]).Value.ToString());

            if (isDataRow)
            {
                int firstExcelTableDataColumn = _objDesignerSettings.UpperLeftCell.GetExcelColumnNumberFromName();

                // Grid row i is matched to the setting with ColumnOrder i + 1, so this must run
                // before the grid rows are rearranged. First throws if no setting has that order.
                SSDesignerColumn designerColumnDroppedColumn =
                    _objDesignerSettings.lstColumnSettings.OrderBy(x => x.ColumnOrder).ToList()
                     .First(x => x.ColumnOrder == (rowIndexOfSourceItem + 1));
                SSDesignerColumn designerColumnDroppedOnPosition =
                    _objDesignerSettings.lstColumnSettings.OrderBy(x => x.ColumnOrder).ToList()
                     .First(x => x.ColumnOrder == (rowIndexOfDestinationItem + 1));

                // Pivot value columns cannot be moved. The message is shown, and null tells the
                // caller to leave the grid unchanged.
                if (_objDesignerSettings.IsPivotValueColumn(designerColumnDroppedColumn))
                {
                    AddinUtilities.ShowInfoMsg(
                        "Pivot columns cannot be moved in the Views tab." + Environment.NewLine + Environment.NewLine +
                        "The Pivot columns always follow the primary key columns");

                    return null;
                }
                int indexOfDesignerColumnDroppedColumn =
                    _objDesignerSettings.GetExcelTableIndexForColumn(designerColumnDroppedColumn);

                //Determine the index you're moving the column to in Excel
                //NOTE: In a similar fashion to SQL server, you can't insert at a position
                //i.e. if a column from the top is moved to the bottom, it's not inserted at the end position, 
                //but shifted so it's the final column
                int indexOfDestinationColumn = 0;

                // A visible destination uses its own table index.
                if (designerColumnDroppedOnPosition.ShowColumn)
                {
                    indexOfDestinationColumn =
                        _objDesignerSettings.GetExcelTableIndexForColumn(designerColumnDroppedOnPosition);
                }
                else
                {
                    //Try and find a column visible to the left (Normal Case)
                    var objColumnRightMost =
                        _objDesignerSettings.lstColumnSettings.FindAll(x => x.ShowColumn == true)
                            .OrderBy(x => x.ColumnOrder).ToList().LastOrDefault(x => x.ColumnOrder <= rowIndexOfDestinationItem + 1);

                    // A hidden destination with no visible column at or before it uses index 0.
                    if (objColumnRightMost == null)
                    {
                        //If nothing was found try to the right (i.e. rightmost Column moved over to the first position)
                        indexOfDestinationColumn = 0;
                    }
                    else
                    {
                        // Otherwise the nearest visible column at or before the destination is
                        // used. When it lies left of the source, one is added so the column lands
                        // after it; for example, a source at index 5 and a nearest visible column
                        // at 2 give 3.
                        indexOfDestinationColumn = _objDesignerSettings.GetExcelTableIndexForColumn(objColumnRightMost);

                        //Process drag on row will insert in position, before the destination column
                        //So if I'm dragging and dropping a row BELOW the destination row
                        //need to move to the next column in excel or after the REST of the pivot values for the Standard case
                        if (indexOfDestinationColumn < indexOfDesignerColumnDroppedColumn)
                        {
                            indexOfDestinationColumn = indexOfDestinationColumn + 1;
                        }
                    }

                }

                // Moving right onto the pivot value column skips past the whole pivot block. For
                // example, destination 4 with 3 pivoted columns becomes 4 + 2 = 6.
                if (indexOfDestinationColumn > indexOfDesignerColumnDroppedColumn)
                {
                    if (_objDesignerSettings.IsPivotValueColumn(designerColumnDroppedOnPosition))
                    {
                        indexOfDestinationColumn = indexOfDestinationColumn + _objDesignerSettings.lstPivotedColumns.Count - 1;
                    }
                }

                // Indexes are converted to sheet columns using the table start. For example, start
                // 3, source index 2 and destination 6 give current column 4 and new column 8.
                // Equal indexes leave the default change, which callers still raise.
                if (indexOfDestinationColumn != indexOfDesignerColumnDroppedColumn)
                {
                    changes.ColumnChange = SSExcelTableChanges.ColumnChangeType.LocationChange;
                    changes.CurrentExcelColumnIndex = firstExcelTableDataColumn + indexOfDesignerColumnDroppedColumn - 1;
                    changes.NewExcelColumnIndex = firstExcelTableDataColumn + indexOfDestinationColumn - 1;
                }
            }

            return changes;
        }

        #endregion
    }
}
