/*
 * Modal dialog that shows one designer column's database details and lets the user edit its
 * formula query, default value and identity flag. The constructor only stores its inputs; the Load
 * handler fills the controls from the column and then applies license, pivot and table-versus-view
 * rules. OK copies the control values into the public properties, and Select Keys goes through the
 * same OK path with a flag set. The formula checkbox and the query box keep each other in step
 * through their change handlers, and both share the _updatedFromCode guard so a change one makes
 * from code does not run the other's logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgTableColumnDetails : Form
    {
        /// <summary>
        /// These results are only written by btnOk_Click after its filter check passes; on Cancel
        /// they keep their starting values: false, or the empty strings set in the constructor.
        /// </summary>
        public bool isIdentity { get; set; }
        public bool SelectKeysButtonClicked { get; set; }
        public bool IsFormulaColumn { get; set; }
        public string MapToSQLQuery { get; set; }
        public string DefaultValue { get; set; }

        /// <summary>
        /// Inputs captured by the constructor and read only in the Load handler.
        /// </summary>
        private SSDesignerColumn _objDesignerColumn { get; set; }
		private TableType _tableType { get; set; }
		private List<UpdatebleViewColumn> _viewBaseTableColumns { get; set; }
		private bool _hasPivotedColumns { get; set; }
		private bool _isPivotKeyOrPivotValueColumns { get; set; }
        /// <summary>
        /// Variable to check if the text/checkbox field updated from code
        /// </summary>
        bool _updatedFromCode;

        /// <summary>
        /// Nothing is shown here; the control values are filled later, in Load. If
        /// InitializeComponent throws, the error is logged and a warning shown, and the form is
        /// left partly built.
        /// </summary>
        public dlgTableColumnDetails(SSDesignerColumn DesignerColumn, TableType tableType, List<UpdatebleViewColumn> viewBaseTableColumns, bool HasPivotedColumns, bool IsPivotKeyOrPivotValueColumns)
        {
            try
            {
                SelectKeysButtonClicked = false;
                MapToSQLQuery = "";
                DefaultValue = "";
                _updatedFromCode = false;

                _objDesignerColumn = DesignerColumn;
                _tableType = tableType;
                _viewBaseTableColumns = viewBaseTableColumns;
                _hasPivotedColumns = HasPivotedColumns;
                _isPivotKeyOrPivotValueColumns = IsPivotKeyOrPivotValueColumns;

                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.OperationFailedContactSupportText);
            }
        }

        private void dlgTableColumnDetails_Load(object sender, EventArgs e)
        {
            try
            {
                string viewColumnNameHelpText = "";

                // The checkbox is set before the query text. Its handler clears the query box when
                // the box becomes checked, so with this order that clearing happens before the
                // stored query is loaded and the stored query survives.
                chkIsFormulaColumn.Checked = _objDesignerColumn.IsFormulaColumn;
                txtMapToSQL.Text = _objDesignerColumn.MappedToSQLQuery;
                txtDefault.Text = _objDesignerColumn.UserDefinedDefaultValue;

                // When the plan supports user defaults, the value box is editable and the pro
                // badge is hidden except in trial, where it stays visible as the designer left it.
                // Otherwise the box is disabled and the badge is shown.
                if(Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.USER_DEFINED_DEFAULTS) )
                {
                    lblDefaultValue.Enabled = true;
                    txtDefault.Enabled = true;

                    if(!Globals.SSAddIn.BrivaRelLicense.IsTrial())
                        picProFeatureDefaultValue.Visible = false;
                }
                else
                {
                    lblDefaultValue.Enabled = false;
                    txtDefault.Enabled = false;
                    picProFeatureDefaultValue.Visible = true;
                }

				// Pivoted tables lock the formula checkbox, and pivot key or value columns also
				// lock the query editor.
				if(_hasPivotedColumns)
                    chkIsFormulaColumn.Enabled = false;

				if(_isPivotKeyOrPivotValueColumns)
				{
					lblMapToSQL.Enabled = false;
					txtMapToSQL.Enabled = false;
					lnkInsertParameter.Enabled = false;
				}

                // For a plain table, the metadata comes straight from the column, and identity is
                // shown read-only whatever the key status.
                if (_tableType == TableType.Table)
                {
                    lblDBColumnNameText.Text = _objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName;
                    lblColumnDataTypeText.Text = _objDesignerColumn.DatabaseColumnInfo.GetColumnTypeAndLength();
                    lblColumnIsNullableText.Text = (_objDesignerColumn.DatabaseColumnInfo.IsNullable) ? "True" : "False";

                    chkIsIdentity.Enabled = false;
                    chkIsIdentity.Checked = _objDesignerColumn.DatabaseColumnInfo.IsIdentity;
                }
				else// view
				{
					// For a view with base-table mappings, Find takes the first entry whose view
					// column name equals this column's name. The label then reads, for example,
					// "Qty   <dbo.Orders.Quantity>", or the not-found text. Identity becomes
					// editable only for key columns, and is only loaded when a match exists.
					if(_viewBaseTableColumns.Count > 0)
					{
						viewColumnNameHelpText = "   <base table column not found>";
						UpdatebleViewColumn baseTableColumn = _viewBaseTableColumns.Find(x => x.ViewColumnName == _objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName);

						if(baseTableColumn != null)
						{
							viewColumnNameHelpText = "   <" + baseTableColumn.BaseTableSchemaAndName +
														"." + baseTableColumn.BaseTableColumnName + ">";

							if(_objDesignerColumn.IsKeyColumn)
								chkIsIdentity.Enabled = true;
							chkIsIdentity.Checked = _objDesignerColumn.DatabaseColumnInfo.IsIdentity;
						}
					}
					else
					{
						// With no mapping list, key columns get an editable identity checkbox
						// without any lookup.
						if(_objDesignerColumn.IsKeyColumn)
							chkIsIdentity.Enabled = true;
						chkIsIdentity.Checked = _objDesignerColumn.DatabaseColumnInfo.IsIdentity;
					}
					lblDBColumnNameText.Text = _objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName + viewColumnNameHelpText;
                    lblColumnDataTypeText.Text = _objDesignerColumn.DatabaseColumnInfo.GetColumnTypeAndLength();
                    lblColumnIsNullableText.Text = (_objDesignerColumn.DatabaseColumnInfo.IsNullable) ? "True" : "False";
				}
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Dialog loading failed. Please contact BrivaRel support.");
            }
        }

        /// <summary>
        /// Sends the values back to the caller, after the query is checked against multiselect
        /// filters.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                SSPersistedDocSettings persistedDocSettings = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).objPersistedDocSettings;

                // With multiselect import filters on, any query text that contains a filter name
                // as a substring is refused. For example, a filter "Region" matches a query
                // containing "RegionCode". The dialog is then closed as Cancel and no values are
                // copied.
                if (persistedDocSettings.EnableMultiSelectImportFilter)
                {
                    List<string> listFilters = persistedDocSettings.lstSSImportFilters.Select(x => x.FilterName).ToList();

                    foreach (SSFilter obj in persistedDocSettings.lstSSImportFilters)
                    {
                        if (txtMapToSQL.Text.Contains(obj.FilterName))
                        {
                            AddinUtilities.ShowWarningMsg("Saving a column with a multiselect filter in query isn't allowed.");
                            DialogResult = DialogResult.Cancel;
                            return;
                        }
                    }
                }

                // The values are copied only after the filter check, so a refused query leaves the
                // public properties untouched.
                isIdentity = chkIsIdentity.Checked;
                IsFormulaColumn = chkIsFormulaColumn.Checked;
                MapToSQLQuery = txtMapToSQL.Text;
                DefaultValue = txtDefault.Text;

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Operation failed. Please contact BrivaRel support.");
            }
        }

        /// <summary>
        /// Closes as Cancel without touching the result properties.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Operation failed. Please contact BrivaRel support.");
            }
        }

        private void lnkSelectKeys_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The caller opens key selection when it sees OK with SelectKeysButtonClicked set;
                // the dialog's other values are taken as OK takes them.
                SelectKeysButtonClicked = true;
                // Because this goes through btnOk_Click, the multiselect filter check can still
                // end the dialog as Cancel while SelectKeysButtonClicked remains true.
                btnOk_Click(sender, e);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Operation failed. Please contact BrivaRel support.");
            }
        }

        /// <summary>
        /// Opens the parameter picker with the active workbook's import filters, its visible sheets
        /// and the filter tree groups. An empty dictionary is passed as the current parameter.
        /// </summary>
        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Dictionary<string, string> dictCurrentParameter = new Dictionary<string, string>();
                SSWorkbook curSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                List<string> lstSheets = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();
                Dictionary<string, HashSet<string>> dictPath = curSSWorkbook.GetImportFilterControl()._TreeFilterGroupParameters;

                dlgInsertParameter dlg = new dlgInsertParameter(dictCurrentParameter, curSSWorkbook.objPersistedDocSettings.lstSSImportFilters, lstSheets, dictPath, dlgInsertParameter.InsertFromDialog.DesignerColumnDetails);
                DialogResult dlgResult = dlg.ShowDialog();

                if(dlg.DialogResult == DialogResult.OK)
                {
                    // Paste replaces any selection at the caret. The resulting TextChanged then
                    // checks and locks the formula checkbox.
                    txtMapToSQL.Paste(dlg.InsertedParameter);
                    txtMapToSQL.Focus();
                }
                // The picker is disposed only on this path; an exception before this line skips
                // it.
                dlg.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.OperationFailedContactSupportText);
            }
        }

        /// <summary>
        /// Turning the formula checkbox on enables an empty query editor; turning it off disables
        /// the editor but keeps its text.
        /// </summary>
        private void chkIsFormulaColumn_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The guard is set when txtMapToSQL_TextChanged checked the box itself; returning
                // here keeps the text just typed from being cleared.
                if (_updatedFromCode)
                    return;

                if (chkIsFormulaColumn.Checked)
                {
                    lblMapToSQL.Enabled = true;
                    lnkInsertParameter.Enabled = true;
                    txtMapToSQL.Enabled = true;
                    // The guard makes the clearing below skip txtMapToSQL_TextChanged, so the
                    // checkbox stays enabled for the user.
                    _updatedFromCode = true;
                    txtMapToSQL.Text = "";
                    _updatedFromCode = false;
                }
                else
                {
                    lblMapToSQL.Enabled = false;
                    lnkInsertParameter.Enabled = false;
                    txtMapToSQL.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.OperationFailedContactSupportText);
            }
        }
        /// <summary>
        /// Any non-empty query forces the formula checkbox on and locks it, and emptying the box
        /// unlocks it again.
        /// </summary>
        private void txtMapToSQL_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (_updatedFromCode)
                    return;

                // Set before changing the checkbox. For example, typing "S" checks the box, and
                // without the guard the checkbox handler would clear "S" at once.
                _updatedFromCode = true;

                if (txtMapToSQL.Text.Length > 0)
                {
                    chkIsFormulaColumn.Checked = true;
                    chkIsFormulaColumn.Enabled = false;
                }
                else
                {
                    chkIsFormulaColumn.Enabled = true;
                }

                _updatedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Constants.OperationFailedContactSupportText);
            }
        }

        /// <summary>
        /// On a plan without user defaults, the unsupported-feature dialog is shown. Otherwise the
        /// badge is only visible in trial, and clicking it opens the update address with the add-in
        /// version appended.
        /// </summary>
        private void picProFeatureDefaultValue_Click(object sender, EventArgs e)
        {
            try
            {
                if(!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.USER_DEFINED_DEFAULTS))
                    LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.USER_DEFINED_DEFAULTS);
                else//Trial
                    System.Diagnostics.Process.Start(SSAddIn.UpdateURL + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Operation failed. Please contact BrivaRel support.");
            }
        }
    }
}
