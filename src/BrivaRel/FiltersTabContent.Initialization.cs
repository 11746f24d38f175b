/*
 * Filter tab of a designer. UpdateFiltersTab loads one SSDesignerSetting into the controls: it
 * copies its filters, sets the AND/OR radio buttons, fills the column combo and lists each filter
 * as a grid row, followed by an empty row for a new filter. Handlers write user changes back into
 * that same settings object and then call UpdateSpreadsheetWithFilterChanges.
 * _bIsFilterGridViewUpdatedFromCode is true while the code fills the controls, so that handlers
 * can tell the code's changes from the user's. Every public entry point and handler catches its
 * own exceptions, logs them and shows a warning instead of letting them escape.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        private System.ComponentModel.IContainer components;
        private InfoHeader ucSelectedTable;
        private System.Windows.Forms.DataGridView gvFilter;
        private System.Windows.Forms.GroupBox grCustomWHERE;
        private System.Windows.Forms.TextBox txtCustomWHERE;
        private System.Windows.Forms.Label lblCustomWHERE;
        private System.Windows.Forms.LinkLabel lnkSaveCustomWhere;
        private System.Windows.Forms.Label lblCombineFilter;
        private System.Windows.Forms.RadioButton rdbtnAND;
        private System.Windows.Forms.RadioButton rdbtnOR;
        private System.Windows.Forms.TableLayoutPanel tbllayoutFilter;
        private System.Windows.Forms.TableLayoutPanel tbllayoutOperator;
        private PreviewRows ucPreviewRows;
        private System.Windows.Forms.GroupBox grColumnFilter;
        private System.Windows.Forms.TableLayoutPanel tbllayoutColFilter;
        private System.Windows.Forms.Label lblRowFilterColumn;
        private System.Windows.Forms.ComboBox comboColumnFilterColumn;
        private System.Windows.Forms.ComboBox comboColumnFilterCondition;
        private System.Windows.Forms.TableLayoutPanel tbllayoutCustomSQLFilter;
        private System.Windows.Forms.TableLayoutPanel tbllayoutColumnFilterLabel;
        private System.Windows.Forms.LinkLabel lnkSaveColumnFilter;
        private System.Windows.Forms.TableLayoutPanel tbllayoutFilterValues;
        private System.Windows.Forms.TextBox txtColumnFilterSingleValue;
        private System.Windows.Forms.TextBox txtFilterDoubleValue2;
        private System.Windows.Forms.Label lblBetween;
        private System.Windows.Forms.TextBox txtFilterDoubleValue1;
        private System.Windows.Forms.DataGridViewComboBoxColumn Type;
        private System.Windows.Forms.DataGridViewTextBoxColumn FilterDetails;
        private System.Windows.Forms.DataGridViewImageColumn RemoveFilter;
        private System.Windows.Forms.LinkLabel lnkInsertParameter;

        #region Delegates

        #region Filter changed delegate

        /// <summary>
        /// Backing delegate for OnFilterSettingsChanged. It stays null until the first subscriber
        /// is added.
        /// </summary>
        private OnFilterSettingsChangedEventHandler _OnFilterSettingsChanged;

        //Reference: https://learn.microsoft.com/en-us/dotnet/csharp/programming-guide/events/how-to-raise-and-consume-events
        public event OnFilterSettingsChangedEventHandler OnFilterSettingsChanged
        {
            add
            {
                // A handler whose target and method are already in the invocation list is not
                // added again. Subscribing the same method twice therefore still calls it only
                // once per raise.
                if (_OnFilterSettingsChanged == null || !_OnFilterSettingsChanged.GetInvocationList().Contains(value))
                {
                    _OnFilterSettingsChanged += value;
                }
            }
            remove
            {
                // Removing a handler that was never added leaves the delegate unchanged.
                _OnFilterSettingsChanged -= value;
            }
        }

        #endregion Filter changed delegate

        #endregion Delegates

        public FiltersTabContent()
        {
            try
            {
                // All state is set before InitializeComponent. Any handler that runs while the
                // designer code sets control properties, such as rdbtnAND_CheckedChanged writing
                // _objDesignerSetting.FilterOperator, then finds non-null objects.
                _bIsFilterGridViewUpdatedFromCode = false;
                _bIsColumnFilterColumnComboUpdatedFromCode = false;
                _bIsColumnFilterValuesUpdatedFromCode = false;
                _bEnterPressed = false;
                _objDesignerSetting = new BrivaRel.GarvaNor.SSDesignerSetting();
                _lstDesignerFilters = new List<BrivaRel.GarvaNor.SSDesignerFilter>();
                _lstComboBoxFilterTypes = new List<ComboBoxFilterType>();
                // Operator list kept on the control; the code here reads it nowhere.
                _lstColumnFilterOperators = new BrivaRel.GarvaNor.SSDesignerColumnFilterOperator().GetColumnFilterOperators();
                //Combo box items for Type
                _lstComboBoxFilterTypes.Add(new ComboBoxFilterType() { FilterTypeKey = Enum.GetName(typeof(BrivaRel.GarvaNor.DesignerFilterTypes), BrivaRel.GarvaNor.DesignerFilterTypes.NewFilter), FilterTypeName = "Row Filter" });
                // The three keys are enum member names such as "NewFilter". They are the values of
                // the grid's Type combo column, so a Type cell must hold the same name string to
                // show its display text.
                _lstComboBoxFilterTypes.Add(new ComboBoxFilterType() { FilterTypeKey = Enum.GetName(typeof(BrivaRel.GarvaNor.DesignerFilterTypes), BrivaRel.GarvaNor.DesignerFilterTypes.ColumnFilter), FilterTypeName = "Column Filter" });
                _lstComboBoxFilterTypes.Add(new ComboBoxFilterType() { FilterTypeKey = Enum.GetName(typeof(BrivaRel.GarvaNor.DesignerFilterTypes), BrivaRel.GarvaNor.DesignerFilterTypes.CustomWHERE), FilterTypeName = "Custom T-SQL Filter" });

                // If anything above throws, InitializeComponent is skipped and the control is left
                // without its child controls; only the warning is shown.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error encountered while loading Filters tab. Please restart MyDataTypes studio.");
            }
        }

        #region Define custom data types
        /// <summary>
        /// Key/display pair used as the data source of the grid's Type combo column: FilterTypeKey
        /// is the stored value and FilterTypeName the visible text.
        /// </summary>
        class ComboBoxFilterType
        {
            public string FilterTypeKey { get; set; }
            public string FilterTypeName { get; set; }
        }
        #endregion Define custom data types

        #region Properties
        /// <summary>
        /// True while UpdateFiltersTab fills the controls; rdbtnAND_CheckedChanged checks it so
        /// that loading does not refresh the spreadsheet.
        /// </summary>
        private bool _bIsFilterGridViewUpdatedFromCode { get; set; }
        private bool _bIsColumnFilterColumnComboUpdatedFromCode { get; set; }
        private bool _bIsColumnFilterValuesUpdatedFromCode { get; set; }
        private bool _bEnterPressed { get; set; }
        private List<ComboBoxFilterType> _lstComboBoxFilterTypes { get; set; }
        private BrivaRel.GarvaNor.SSDesignerSetting _objDesignerSetting { get; set; }
        /// <summary>
        /// Working copies of the filters, rebuilt on each UpdateFiltersTab call from the settings'
        /// filter list.
        /// </summary>
        private List<BrivaRel.GarvaNor.SSDesignerFilter> _lstDesignerFilters { get; set; }
        /// <summary>
        /// Hidden from designer serialization so the forms designer does not write this list into
        /// InitializeComponent.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<BrivaRel.GarvaNor.SSDesignerColumnFilterOperator> _lstColumnFilterOperators { get; set; }
        #endregion Properties

        #region Public methods

        #region Update Filter tab
        /// <summary>
        /// Must be called to show a setting; until then the tab holds the empty objects made in the
        /// constructor.
        /// </summary>
        public void UpdateFiltersTab(BrivaRel.GarvaNor.SSDesignerSetting objDesignerSettings)
        {
            try
            {
                // Keeps a reference, not a copy: later radio button changes write FilterOperator
                // straight into the caller's settings object.
                _objDesignerSetting = objDesignerSettings;

                grCustomWHERE.Visible = true;
                grColumnFilter.Visible = true;

                _lstDesignerFilters.Clear();
                foreach (var objDesignerFilter in objDesignerSettings.lstFilterSettings)
                {
                    // Each stored filter is wrapped in a new SSDesignerFilter built from it, so
                    // clearing first prevents filters from an earlier call from piling up.
                    _lstDesignerFilters.Add(new GarvaNor.SSDesignerFilter(objDesignerFilter));
                }

                // Set before the radio buttons change. If changing Checked raises
                // rdbtnAND_CheckedChanged, it still stores the operator but skips the spreadsheet
                // refresh.
                _bIsFilterGridViewUpdatedFromCode = true;

                // The comparison ignores case, so a stored "And" selects AND; anything else,
                // including null, selects OR.
                if (string.Equals(_objDesignerSetting.FilterOperator, Enum.GetName(typeof(BrivaRel.GarvaNor.SSDataTypeExportFilterOperator), BrivaRel.GarvaNor.SSDataTypeExportFilterOperator.AND), StringComparison.OrdinalIgnoreCase))
                {
                    rdbtnAND.Checked = true;
                }
                else
                {
                    rdbtnOR.Checked = true;
                }

                #region Update Column Filter Tab
                // The column combo lists each column name of the setting, in the order of
                // lstColumnSettings.
                comboColumnFilterColumn.Items.Clear();
                comboColumnFilterColumn.Items.AddRange(objDesignerSettings.lstColumnSettings.Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToArray());
                #region Update the item collection in Where Condition column
                // The condition combo is unbound and disabled here; its Value/Display member names
                // match the OperatorKey/OperatorName properties of the operator objects that are
                // bound to it elsewhere.
                comboColumnFilterCondition.DataSource = null;
                comboColumnFilterCondition.ValueMember = "OperatorKey";
                comboColumnFilterCondition.DisplayMember = "OperatorName";
                #endregion Update the item collection in Where Condition column
                #endregion Update Column Filter Tab

                comboColumnFilterCondition.Enabled = false;

                #region Update Filter List Grid

                // clear rows
                gvFilter.Rows.Clear();

                #region Update Combobox column items with filter types
                ((DataGridViewComboBoxColumn)gvFilter.Columns["Type"]).DataSource = _lstComboBoxFilterTypes;
                ((DataGridViewComboBoxColumn)gvFilter.Columns["Type"]).DisplayMember = "FilterTypeName";
                ((DataGridViewComboBoxColumn)gvFilter.Columns["Type"]).ValueMember = "FilterTypeKey";
                #endregion Update Combobox column items with filter types

                // add rows
                foreach (var objDesignerFilter in _objDesignerSetting.lstFilterSettings)
                {
                    // Rows.Add returns the index of the new row, which is used to address its
                    // cells.
                    int iRowCount = gvFilter.Rows.Add(new DataGridViewRow());
                    // The filter ID is kept in the row's Tag as a string, linking the row back to
                    // its filter.
                    gvFilter.Rows[iRowCount].Tag = objDesignerFilter.ID.ToString();
                    // Type.ToString() gives the enum member name, which matches a FilterTypeKey in
                    // the Type column's data source.
                    gvFilter.Rows[iRowCount].Cells["Type"].Value = objDesignerFilter.Type.ToString();

                    // Only NewFilter and CustomWHERE rows get a details text; a ColumnFilter row
                    // keeps an empty FilterDetails cell.
                    switch (objDesignerFilter.Type)
                    {
                        case BrivaRel.GarvaNor.DesignerFilterTypes.NewFilter:
                            {
                                // Values longer than 100 characters are cut to their first 100
                                // and marked "[..]"; an empty or null Value2 is left out, and
                                // Value1 must be non-null. With Value1 "10" and Value2 "20" the
                                // cell reads "(Col op 10 and 20)".
                                gvFilter.Rows[iRowCount].Cells["FilterDetails"].Value =
                                "(" + objDesignerFilter.DatabaseColumn + " " +
                                objDesignerFilter.ColumnFilterOperator.OperatorName.ToLower() + " " +
                                (objDesignerFilter.Value1.Length > 100 ? objDesignerFilter.Value1.Substring(0, 100) + "[..]" : objDesignerFilter.Value1) +
                                (string.IsNullOrEmpty(objDesignerFilter.Value2) ? "" : " and " + (objDesignerFilter.Value2.Length > 100 ? objDesignerFilter.Value2.Substring(0, 100) + "[..]" : objDesignerFilter.Value2)) + ")"; break;
                            }
                        // A custom filter shows its full WHERE text, without the 100-character cut
                        // applied to row filters.
                        case BrivaRel.GarvaNor.DesignerFilterTypes.CustomWHERE:
                            {
                                gvFilter.Rows[iRowCount].Cells["FilterDetails"].Value = objDesignerFilter.Value1; break;
                            }
                    }
                    gvFilter.Rows[iRowCount].Height = 25;
                    // Stored filters get the trash icon; the empty row added below gets the blank
                    // icon instead.
                    gvFilter.Rows[iRowCount].Cells["RemoveFilter"].Value = BrivaRel.Properties.Resources.trash;
                }

                //add a extra row to Type
                int irowCount = gvFilter.Rows.Add(new DataGridViewRow());
                // The empty row at the end has type NewFilter but no Tag and no details text, so
                // it holds no stored filter.
                gvFilter.Rows[irowCount].Cells["Type"].Value = Enum.GetName(typeof(BrivaRel.GarvaNor.DesignerFilterTypes), BrivaRel.GarvaNor.DesignerFilterTypes.NewFilter);
                gvFilter.Rows[irowCount].Height = 25;
                gvFilter.Rows[irowCount].Cells["RemoveFilter"].Value = BrivaRel.Properties.Resources.blank_trash;
                // With two stored filters, rows 0 and 1 hold them and this empty row is row 2.
                gvFilter.Rows[irowCount].Cells["FilterDetails"].Selected = false;
                // Nothing stays selected, so selecting row 0 below raises SelectionChanged and
                // shows its filter.
                gvFilter.ClearSelection();

                // Cleared before row 0 is selected, so handlers reacting to that selection treat
                // it like a user choice.
                _bIsFilterGridViewUpdatedFromCode = false;

                // Always true here, because the empty row was just added.
                if (gvFilter.Rows.Count > 0)
                {
                    gvFilter.Rows[0].Selected = true;
                }
                // With no stored filters, row 0 is the empty row itself, so this line deselects it
                // again and nothing stays selected.
                gvFilter.Rows[irowCount].Selected = false;
                #endregion Update Filter List Grid
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error changing filter tab.");
            }
        }
        #endregion Update Filter tab

        #region Update selected table
        /// <summary>
        /// Shows the given table name in the header control.
        /// </summary>
        public void UpdateSelectedTableUC(string strTable)
        {
            try
            {
                ucSelectedTable.SetText(strTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error updating selected table.");
            }
        }
        #endregion Update selected table

        #region Update preview rows
        /// <summary>
        /// Passes the row count and preview limit to the preview control, which updates its text
        /// and its show-all checkbox.
        /// </summary>
        public void UpdatePreviewText(int iNumberOfRows, int iPreviewLimit)
        {
            try
            {
                ucPreviewRows.UpdatePreviewRowsAndShowAllChk(iNumberOfRows, iPreviewLimit);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error updating preview rows.");
            }
        }

        /// <summary>
        /// Sets header and text on the preview control; unlike the other overload it has no
        /// try/catch, so exceptions reach the caller.
        /// </summary>
        public void UpdatePreviewText(string strHeader, string strText)
        {
            ucPreviewRows.UpdatePreviewText(strHeader, strText);
        }
        #endregion

        #endregion Public methods

        #region Events

        #region loads

        #region FilterTabContent_Load
        private void FiltersTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                //Set properties
                this.Dock = System.Windows.Forms.DockStyle.Fill;
                gvFilter.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                // Each change of the preview row setting then refreshes the spreadsheet through
                // OnFilterTabPreviewRowsChanged.
                ucPreviewRows.OnPreviewRowsChanged += new PreviewRows.OnPreviewRowsChangedEventHandler(OnFilterTabPreviewRowsChanged);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error loading filter tab.");
            }
        }
        #endregion loads

        #endregion events

        #region ToolStrip events

        #region Insert columns
        private void contextmenuInsertColumns_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                // TextBox.Paste(string) replaces the current selection, or inserts at the caret,
                // with the clicked item's text.
                txtCustomWHERE.Paste(e.ClickedItem.Text);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error inserting columns.");
            }
        }
        #endregion Insert columns


        #endregion ToolStrip events

        #region Update filters while loading

        private void rdbtnAND_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs on every change, even while loading: checked stores "AND", unchecked stores
                // "OR". A loaded value "and" is rewritten as "AND" if the button's state changes.
                _objDesignerSetting.FilterOperator = rdbtnAND.Checked ? Enum.GetName(typeof(BrivaRel.GarvaNor.SSDataTypeExportFilterOperator), BrivaRel.GarvaNor.SSDataTypeExportFilterOperator.AND) : Enum.GetName(typeof(BrivaRel.GarvaNor.SSDataTypeExportFilterOperator), BrivaRel.GarvaNor.SSDataTypeExportFilterOperator.OR);

                // Only user changes refresh the spreadsheet; during UpdateFiltersTab the flag is
                // true.
                if (!_bIsFilterGridViewUpdatedFromCode)
                {
                    UpdateSpreadsheetWithFilterChanges();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error updating filter in background.");
            }
        }

        #endregion Update filters while loading

        #region Update Preview Rows

        private void OnFilterTabPreviewRowsChanged()
        {
            try
            {
                // A changed preview setting is treated like a filter change and refreshes the
                // spreadsheet.
                UpdateSpreadsheetWithFilterChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error updating rows preview in filter tab.");
            }
        }
        #endregion Update Preview Rows

        #region Remove Text and Color

        private void txtCustomWHERE_Leave(object sender, EventArgs e)
        {
        }
        #endregion Remove Text and Color

        #region lnkInsertParameter

        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Maps each insertable column reference to itself; keys and values are the same
                // string.
                Dictionary<string, string> dictColumnsVarName = new Dictionary<string, string>();

                // Pivoted settings use bare column names; otherwise each name is qualified with
                // MappedToTable, so table Orders and column Qty give "[Orders].[Qty]".
                if (_objDesignerSetting.HasPivotedColumns())
                {
                    foreach (BrivaRel.GarvaNor.SSDesignerColumn objDesignerColumn in _objDesignerSetting.lstColumnSettings)
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate key, so two
                        // columns with the same name end in the catch block and the dialog is not
                        // shown.
                        dictColumnsVarName.Add("[" + objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName + "]", "[" + objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName + "]");
                    }
                }
                else
                {
                    foreach (BrivaRel.GarvaNor.SSDesignerColumn objDesignerColumn in _objDesignerSetting.lstColumnSettings)
                    {
                        dictColumnsVarName.Add("[" + _objDesignerSetting.MappedToTable + "].[" + objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName + "]", "[" + _objDesignerSetting.MappedToTable +"].[" + objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName + "]");
                    }
                }

                // The dialog also receives the active workbook's import filters, its visible sheet
                // names and the filter group parameters from its import filter control.
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                List<string> lstVisibleSheetsInActiveWorkbooks = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();
                dlgInsertParameter objInsertParameter = new dlgInsertParameter(dictColumnsVarName, objSSWorkbook.objPersistedDocSettings.lstSSImportFilters, lstVisibleSheetsInActiveWorkbooks, objSSWorkbook.GetImportFilterControl(true)._TreeFilterGroupParameters, dlgInsertParameter.InsertFromDialog.GeneralInsert);
                // The dialog is modal; the code continues only after it closes.
                var dialogResult = objInsertParameter.ShowDialog();

                // Checks the dialog's DialogResult property, which holds the same value that
                // ShowDialog returned.
                if (objInsertParameter.DialogResult == DialogResult.OK)
                {
                    // The chosen parameter replaces the selection in the custom WHERE box, and
                    // focus returns there so typing can continue.
                    txtCustomWHERE.Paste(objInsertParameter.InsertedParameter);
                    txtCustomWHERE.Focus();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error inserting parameter.");
            }
        }
        #endregion lnkInsertParameter

        #endregion Events
    }
}
