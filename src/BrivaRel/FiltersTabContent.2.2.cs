/*
 * Handles the filter tab's user edits: saving a custom WHERE text onto the selected filter row,
 * narrowing the condition list to operators that fit the chosen column's database type, and
 * switching which value boxes are shown for the chosen operator. A saved WHERE is first written
 * into the shared _lstDesignerFilters and then validated by the ConfigurationPanel three parents
 * up. It is then either rolled back or pushed to the grid, the spreadsheet and the workbook's
 * import filter tree. The chosen column feeds the condition combo, and choosing a condition clears
 * and lays out the value boxes. Value entry ends in GetColumnFilterDetails on Enter, on leaving a
 * box, or at once for IN lists and string operators. Each handler catches its own exceptions, logs
 * them with the method name and shows a warning instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GarvaNor = BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        /// <summary>
        /// Stores the text of txtCustomWHERE as a Where filter on the grid's selected row, but only
        /// after the whole filter list passes validation; when validation reports an error, the
        /// filter gets back its old type and value.
        /// </summary>
        private void lnkSaveCustomWhere_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Captured once so the same text is used for the change check, the model and the
                // grid cell.
                string strPreviousCustomWHERE = txtCustomWHERE.Text;

                // The filter is found by comparing its ID as a string with the selected row's Tag,
                // so each row's Tag must hold its filter's ID. With no selected row, or no
                // matching ID, this line or the next throws and the catch below reports it.
                GarvaNor.SSDesignerFilter objDesignerFilter = _lstDesignerFilters.Find(x => x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString());
                // Nothing to do when the filter is already a Where with this exact text, which
                // also skips validation and the spreadsheet update.
                if ((objDesignerFilter.Type == GarvaNor.DesignerFilterTypes.Where) && (txtCustomWHERE.Text == objDesignerFilter.Value1)) return;
                // Old type and value are kept so a rejected WHERE can be undone.
                GarvaNor.DesignerFilterTypes tPreviosDesignerFilterTypeValue = objDesignerFilter.Type;
                string strPreviousValue1 = objDesignerFilter.Value1;
                // The change goes into the shared list before validation because
                // ValidateCustomWHEREFilter receives the whole list, not the new text, so it has
                // to see this filter in its new form.
                objDesignerFilter.Type = GarvaNor.DesignerFilterTypes.Where;
                objDesignerFilter.Value1 = strPreviousCustomWHERE;

                string strErrorMessage = "";

                // The cast needs this control to sit exactly three parents below a
                // ConfigurationPanel; otherwise it throws InvalidCastException, caught below.
                // Rejection is decided by whether an error message came back, not by the returned
                // bool.
                bool bCustomWHEREFilterValidated = ((ConfigurationPanel)Parent.Parent.Parent).ValidateCustomWHEREFilter(_objDesignerSetting, _lstDesignerFilters, ref strErrorMessage);
                if (strErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(@"WHERE statement invalid. " + Environment.NewLine + Environment.NewLine + @"Error message: " + strErrorMessage + Environment.NewLine + Environment.NewLine + @"Please reenter your WHERE statement!");
                    // Both fields go back to what they were, so a filter of another type with
                    // Value1 "5" returns to exactly that, and the grid cell, not yet touched,
                    // still matches it.
                    objDesignerFilter.Type = tPreviosDesignerFilterTypeValue;
                    objDesignerFilter.Value1 = strPreviousValue1;
                    return;
                }

                objDesignerFilter.Type = GarvaNor.DesignerFilterTypes.Where;
                objDesignerFilter.Value1 = strPreviousCustomWHERE;

                // The grid cell is written only after validation passes, keeping the visible row
                // in step with the model.
                gvFilter.SelectedRows[0].Cells["Value1"].Value = strPreviousCustomWHERE;

                // The spreadsheet is updated first; then the active workbook's import filter
                // control, when one is returned, redraws its tree of filters in use per worksheet.
                UpdateSpreadsheetWithFilterChanges();
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
                objSSWorkbook.GetImportFilterControl(true)?.ShowTreeFiltersInUseByWorksheet(objSSWorkbook);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error on 'Save custom WHERE statement'");
            }
        }
        /// <summary>
        /// Rebinds the condition combo to the operators for the selected column's database type.
        /// The column is matched by name against the selected item's text; if no column setting
        /// matches, reading DatabaseColumnInfo throws and the catch reports it.
        /// </summary>
        private void comboRowFilterColumn_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                GarvaNor.DatabaseColumnInfo objColumnsInfo = _objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == comboColumnFilterColumn.SelectedItem.ToString()).DatabaseColumnInfo;
                // Used by the datetime, string and bit groups to drop IS NULL and IS NOT NULL when
                // the column cannot hold nulls.
                bool bColumnIsNullable = objColumnsInfo.IsNullable;
                switch (objColumnsInfo.ColumnType)
                {
                    case GarvaNor.DatabaseColumnTypes.TypeBigInt:
                    case GarvaNor.DatabaseColumnTypes.TypeInt:
                    case GarvaNor.DatabaseColumnTypes.TypeSmallInt:
                    case GarvaNor.DatabaseColumnTypes.TypeTinyInt:
                    case GarvaNor.DatabaseColumnTypes.TypeDecimal:
                    case GarvaNor.DatabaseColumnTypes.TypeNumeric:
                    case GarvaNor.DatabaseColumnTypes.TypeSmallMoney:
                    case GarvaNor.DatabaseColumnTypes.TypeMoney:
                    case GarvaNor.DatabaseColumnTypes.TypeFloat:
                    case GarvaNor.DatabaseColumnTypes.TypeReal: //.Number

                        // The numeric group is bound without the nullability filter, so whatever
                        // null tests the Number list holds stay offered even for non-nullable
                        // columns.
                        comboColumnFilterCondition.Enabled = true;
                        comboColumnFilterCondition.DataSource = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == GarvaNor.DesignerColumnFilterOperatorType.Number).ToList();
                        break;
                    case GarvaNor.DatabaseColumnTypes.TypeDate:
                    case GarvaNor.DatabaseColumnTypes.TypeDateTime:
                    case GarvaNor.DatabaseColumnTypes.TypeDateTime2:
                    case GarvaNor.DatabaseColumnTypes.TypeSmallDateTime:
                    case GarvaNor.DatabaseColumnTypes.TypeTime:
                    case GarvaNor.DatabaseColumnTypes.TypeDateTimeOffset:
                    case GarvaNor.DatabaseColumnTypes.TypeTimestamp:    //.Datetime

                        comboColumnFilterCondition.Enabled = true;
                        // For example, a non-nullable datetime column gets the Datetime operators
                        // minus IS NULL and IS NOT NULL, while a nullable one gets them all.
                        comboColumnFilterCondition.DataSource = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == GarvaNor.DesignerColumnFilterOperatorType.Datetime).ToList().FindAll(x => bColumnIsNullable || (x.OperatorKey != "IS NULL" && x.OperatorKey != "IS NOT NULL"));
                        break;
                    case GarvaNor.DatabaseColumnTypes.TypeChar:
                    case GarvaNor.DatabaseColumnTypes.TypeNChar:
                    case GarvaNor.DatabaseColumnTypes.TypeVarChar:
                    case GarvaNor.DatabaseColumnTypes.TypeNVarChar:
                    case GarvaNor.DatabaseColumnTypes.TypeText:
                    case GarvaNor.DatabaseColumnTypes.TypeNText: //.String

                        comboColumnFilterCondition.Enabled = true;
                        // Text and NText columns also lose =, <>, LIKE, NOT LIKE, IN and NOT IN; the
                        // other string types keep the full string list.
                        comboColumnFilterCondition.DataSource = (objColumnsInfo.ColumnType == GarvaNor.DatabaseColumnTypes.TypeText || objColumnsInfo.ColumnType == GarvaNor.DatabaseColumnTypes.TypeNText) ? (_lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == GarvaNor.DesignerColumnFilterOperatorType.String).ToList().FindAll(x => bColumnIsNullable || (x.OperatorKey != "IS NULL" && x.OperatorKey != "IS NOT NULL")).ToList().FindAll(x => x.OperatorKey != "=" && x.OperatorKey != "<>" && x.OperatorKey != "LIKE" && x.OperatorKey != "NOT LIKE" && x.OperatorKey != "IN" && x.OperatorKey != "NOT IN") as List<GarvaNor.SSDesignerColumnFilterOperator>) : (_lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == GarvaNor.DesignerColumnFilterOperatorType.String).ToList().FindAll(x => bColumnIsNullable || (x.OperatorKey != "IS NULL" && x.OperatorKey != "IS NOT NULL")).ToList());
                        break;
                    case GarvaNor.DatabaseColumnTypes.TypeBit:
                        comboColumnFilterCondition.Enabled = true;
                        // Bit columns follow the same nullability rule, using the Boolean operator
                        // list.
                        comboColumnFilterCondition.DataSource = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == GarvaNor.DesignerColumnFilterOperatorType.Boolean).ToList().FindAll(x => bColumnIsNullable || (x.OperatorKey != "IS NULL" && x.OperatorKey != "IS NOT NULL")).ToList();
                        break;
                }

                // Column types outside the listed groups leave the condition combo's source and
                // Enabled state as they were. The flag is set after any branch, but not when an
                // exception skips to the catch.
                _bIsFilterGridViewUpdatedFromCode = true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error on 'Column Filter Column Selection'");
            }
        }
        /// <summary>
        /// Clears the value boxes and shows the ones the chosen operator needs: the single text
        /// box, the first numeric box alone, or both numeric boxes with the between label.
        /// </summary>
        private void comboRowFilterCondition_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // With no selected operator there is nothing to lay out, and the member access
                // below would throw.
                if (comboColumnFilterCondition.SelectedItem == null) return;

                // Set only by the branches that read details at once: IN and NOT IN for Boolean,
                // Datetime and Number, and every String operator.
                bool bRunGetRowFilterDetails = false;
                // The flag is raised only while code clears these boxes and whitens their
                // backgrounds, and is dropped again before the layout changes.
                _bIsColumnFilterValuesUpdatedFromCode = true;
                txtColumnFilterSingleValue.Text = "";
                txtFilterDoubleValue1.Text = "";
                txtFilterDoubleValue2.Text = "";
                txtFilterDoubleValue2.BackColor = txtColumnFilterSingleValue.BackColor = txtFilterDoubleValue1.BackColor = Color.White;
                _bIsColumnFilterValuesUpdatedFromCode = false;

                GarvaNor.SSDesignerColumnFilterOperator objDesignerFilterType = (GarvaNor.SSDesignerColumnFilterOperator)comboColumnFilterCondition.SelectedItem;
                switch (objDesignerFilterType.ColumnFilterType)
                {
                    case GarvaNor.DesignerColumnFilterOperatorType.Boolean:
                        //? Boolean filters typically use a simple operator (e.g., '=' or '<>') or a predefined value like 'IS NULL' if column is nullable!
                        if (objDesignerFilterType.OperatorKey == "BETWEEN" || objDesignerFilterType.OperatorKey == "NOT BETWEEN")
                        {
                            //? (column >= value1 AND column <= value2).
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = true;
                            lblBetween.Visible = true;
                        }
                        else if (objDesignerFilterType.OperatorKey == "IN" || objDesignerFilterType.OperatorKey == "NOT IN")
                        {
                            txtColumnFilterSingleValue.Visible = true;
                            txtFilterDoubleValue1.Visible = false;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                            bRunGetRowFilterDetails = true;
                        }
                        else
                        {
                            //? column = true, column <> 1 (true), Column LIKE '%suffix', Column NOT LIKE '%prefix%
                            txtColumnFilterSingleValue.Visible = true;
                            txtFilterDoubleValue1.Visible = false;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                        }
                        break;
                    case GarvaNor.DesignerColumnFilterOperatorType.Datetime:
                        //? Datetime filters accommodate a broader range of operators (>, <, BETWEEN, or including time portions if needed!
                        if (objDesignerFilterType.OperatorKey == "BETWEEN" || objDesignerFilterType.OperatorKey == "NOT BETWEEN")
                        {
                            //? (column >= value1 AND column <= value2).
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = true;
                            // The first bound gets focus so it can be typed straight away; the
                            // result of Focus is not used.
                            bool bEnterFilterValueFocused = txtFilterDoubleValue1.Focus();
                            lblBetween.Visible = true;
                        }
                        else if (objDesignerFilterType.OperatorKey == "IN" || objDesignerFilterType.OperatorKey == "NOT IN")
                        {
                            // Datetime and Number values, lists included, go in the first numeric
                            // box, which accepts only the characters its KeyPress handler lets
                            // through.
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                            bRunGetRowFilterDetails = true;
                        }
                        else
                        {
                            //? column = '2024-01-01', column < '2020-12-31 23.59.55', column BETWEEN, column IS NULL, column IS NOT NULL!
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                        }
                        break;
                    case GarvaNor.DesignerColumnFilterOperatorType.Number:
                        // Number operators other than IN and NOT IN all share the one-box layout
                        // below.
                        if (objDesignerFilterType.OperatorKey == "IN" || objDesignerFilterType.OperatorKey == "NOT IN")
                        {
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                            bRunGetRowFilterDetails = true;
                        }
                        else
                        {
                            //? column = 10, column <= 100, column IS NULL, column IS NOT NULL.
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                        }
                        break;
                    case GarvaNor.DesignerColumnFilterOperatorType.String:
                        //? column = 'ABC123', column LIKE '%suffix', column NOT LIKE '%prefix%'.
                        txtColumnFilterSingleValue.Visible = true;
                        txtFilterDoubleValue1.Visible = false;
                        txtFilterDoubleValue2.Visible = false;
                        lblBetween.Visible = false;
                        bRunGetRowFilterDetails = true;
                        break;
                }

                // Runs after the boxes are cleared and laid out, never before.
                if (bRunGetRowFilterDetails) GetColumnFilterDetails();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error on 'Column Filter Condition Selection'");
            }
        }
        /// <summary>
        /// Filters keys in the first numeric box: control keys, digits, the current culture's
        /// decimal separator, 'é' and Enter pass; anything else, a minus sign included, is
        /// swallowed.
        /// </summary>
        private void txtFilterDoubleValue1_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Convert.ToChar needs the separator string to be exactly one character; a longer
                // one throws FormatException, caught below. In en-US it is '.', in many European
                // cultures ','.
                char chrDecimalSeparator = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && (e.KeyChar != chrDecimalSeparator) && (e.KeyChar != 'é') && (e.KeyChar != '\r')) e.Handled = true;
                // Only one separator per box: typing "3.5" works, but a second '.' after it is
                // rejected because the text already holds one.
                if (e.KeyChar == chrDecimalSeparator && (sender as TextBox).Text.IndexOf(chrDecimalSeparator) > -1) e.Handled = true;
                // Enter is swallowed so it does not reach the box, and instead commits the value;
                // _bEnterPressed is true only for the span of this GetColumnFilterDetails call.
                if (e.KeyChar == '\r')
                {
                    e.Handled = true;
                    _bEnterPressed = true;
                    GetColumnFilterDetails();
                    _bEnterPressed = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error when Numerical Input was made");
            }
        }
        /// <summary>
        /// Applies the same key rules as the first box, so both BETWEEN bounds accept the same
        /// characters and Enter commits either one.
        /// </summary>
        private void txtFilterDoubleValue2_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                char chrDecimalSeparator = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && (e.KeyChar != chrDecimalSeparator) && (e.KeyChar != 'é') && (e.KeyChar != '\r')) e.Handled = true;
                if (e.KeyChar == chrDecimalSeparator && (sender as TextBox).Text.IndexOf(chrDecimalSeparator) > -1) e.Handled = true;
                if (e.KeyChar == '\r')
                {
                    e.Handled = true;
                    _bEnterPressed = true;
                    GetColumnFilterDetails();
                    _bEnterPressed = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error when Numerical Input was made");
            }
        }
        /// <summary>
        /// Leaving a value box also runs GetColumnFilterDetails, so a value is read whether Enter
        /// is pressed or focus just moves; on this path _bEnterPressed is not set.
        /// </summary>
        private void txtFilterDoubleValue1_Leave(object sender, EventArgs e)
        {
            try
            {
                GetColumnFilterDetails();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error when Numerical Input Box 1Was left by cursor");
            }
        }
        /// <summary>
        /// Second-bound counterpart of the handler above, reading details when focus leaves the
        /// second numeric box.
        /// </summary>
        private void txtFilterDoubleValue2_Leave(object sender, EventArgs e)
        {
            try
            {
                GetColumnFilterDetails();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error when Numerical Input Box 2 was left by cursor");
            }
        }
        /// <summary>
        /// Single text box counterpart, reading details when focus leaves it.
        /// </summary>
        private void txtRowFilterSingleValue_Leave(object sender, EventArgs e)
        {
            try
            {
                GetColumnFilterDetails();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(@"Error when Single String Input Box was left by cursor");
            }
        }
    }
}
