/*
 * Handles the filter tab's user events: saving a typed custom WHERE clause onto the selected
 * filter, choosing the comparison operators a column offers, showing the value boxes an operator
 * needs, and limiting and committing numeric input. Saving edits the shared _lstDesignerFilters
 * entry in place, validates the whole list through the hosting ConfigurationPanel, restores the
 * entry if validation fails, and otherwise updates the grid, the spreadsheet and the workbook's
 * import filter view. The operator handlers feed one another: the column choice fills the operator
 * combo, and the operator choice sets which value boxes are visible. GetColumnFilterDetails then
 * runs at once when no value is needed, or later on Enter or on leaving a double value box. Every
 * handler catches its own exceptions, logs them and shows a warning.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        #region Event Handlers

        /// <summary>
        /// Saves txtCustomWHERE as the selected grid row's filter, turning that filter into a
        /// CustomWHERE filter if it was another type. With no selected row, SelectedRows[0] throws
        /// and the catch shows the save error instead.
        /// </summary>
        private void lnkSaveCustomWhere_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                string sOriginalWHERE = txtCustomWHERE.Text;

                // Rows are matched to filters by comparing the row Tag and the filter ID as
                // strings; if no filter matches, Find returns null and the property access on the
                // next line throws into the catch.
                SSDesignerFilter objFilter =
                 _lstDesignerFilters.Find(x => x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString());

                // An unchanged custom clause needs no validation or refresh, so the click does
                // nothing.
                if (objFilter.Type == DesignerFilterTypes.CustomWHERE && objFilter.Value1 == sOriginalWHERE)
                    return;

                // The old type and text are kept so a rejected clause can be undone.
                DesignerFilterTypes originalFilterType = objFilter.Type;
                string originalFilterWHERE = objFilter.Value1;

                // The candidate clause is written into the live list entry before validation
                // because the validator receives the whole _lstDesignerFilters list, not the
                // single clause.
                objFilter.Type = DesignerFilterTypes.CustomWHERE;
                objFilter.Value1 = sOriginalWHERE;

                // An empty message after the call means the list passed, and any text is the
                // reason it failed. The control must sit three parents below a ConfigurationPanel,
                // or the cast throws into the catch.
                string strValidationMessage = "";
                ((ConfigurationPanel)this.Parent.Parent.Parent).ValidateCustomWHEREFilter(_objDesignerSetting, _lstDesignerFilters, ref strValidationMessage);
                if (strValidationMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg("Not saved - this WHERE filter is invalid." + Environment.NewLine + Environment.NewLine + "\r\n\r\n" + strValidationMessage + "\r\n\r\n");

                    // Restoring the entry leaves the shared list as it was before the click, so a
                    // rejected save changes nothing.
                    objFilter.Type = originalFilterType;
                    objFilter.Value1 = originalFilterWHERE;

                    return;
                }

                objFilter.Type = DesignerFilterTypes.CustomWHERE;
                objFilter.Value1 = sOriginalWHERE;
                // Sets the grid's Type cell so the selected row shows the new filter type
                // alongside the changed object.
                gvFilter.SelectedRows[0].Cells[Type.Index].Value = DesignerFilterTypes.CustomWHERE;

                // Only a clause that passed validation reaches the spreadsheet.
                UpdateSpreadsheetWithFilterChanges();

                SSWorkbook ssWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                // The flag passed is true only when Ctrl alone is held at the click; Ctrl with
                // Shift gives false.
                SelectImportDataFilter importFilterControl = ssWorkbook.GetImportFilterControl((System.Windows.Forms.Control.ModifierKeys == Keys.Control));

                // The null-conditional call skips the tree refresh when the workbook returns no
                // import filter control.
                importFilterControl?.ShowTreeFiltersInUseByWorksheet(ssWorkbook);
            }
            catch (Exception ex)
            {
                // The full exception text and this method's name go to the error handler before a
                // short warning is shown.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error saving custom WHERE clause");
            }
        }

        /// <summary>
        /// Rebinds the operator combo to the operators that suit the data type of the column picked
        /// in comboColumnFilterColumn. The column is found by matching DatabaseColumnName to the
        /// selected item's text; if none matches, Find returns null and the catch shows a warning.
        /// Types not named in the switch leave the operator combo as it was.
        /// </summary>
        private void comboRowFilterColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                bool bColumnsIsNullable = _objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == comboColumnFilterColumn.SelectedItem.ToString()).DatabaseColumnInfo.IsNullable;

                switch (_objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == comboColumnFilterColumn.SelectedItem.ToString()).DatabaseColumnInfo.ColumnType)
                {
                    // Every numeric type shares the number operators.
                    case DatabaseColumnTypes.Bigint:
                    case DatabaseColumnTypes.Decimal:
                    case DatabaseColumnTypes.Float:
                    case DatabaseColumnTypes.Int:
                    case DatabaseColumnTypes.Money:
                    case DatabaseColumnTypes.Numeric:
                    case DatabaseColumnTypes.Real:
                    case DatabaseColumnTypes.Smallint:
                    case DatabaseColumnTypes.Smallmoney:
                    case DatabaseColumnTypes.Tinyint:

                        comboColumnFilterCondition.Enabled = true;
                        comboColumnFilterCondition.DataSource = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.NumberFilter).ToList();

                        break;

                    case DatabaseColumnTypes.Char:
                    case DatabaseColumnTypes.Nchar:
                    case DatabaseColumnTypes.Ntext:
                    case DatabaseColumnTypes.Nvarchar:
                    case DatabaseColumnTypes.Text:
                    case DatabaseColumnTypes.Varchar:
                    case DatabaseColumnTypes.Uniqueidentifier:

                        comboColumnFilterCondition.Enabled = true;
                        // Text columns and uniqueidentifier only get text operators that are
                        // not tied to a specific column type (null or empty
                        // SupportsDatabaseColumnType).
                        comboColumnFilterCondition.DataSource = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.TextFilter).FindAll(x => string.IsNullOrEmpty(x.SupportsDatabaseColumnType));
                        break;

                    // Date and time types share the date operators, split by whether the column is
                    // Time.
                    case DatabaseColumnTypes.Date:
                    case DatabaseColumnTypes.Datetime:
                    case DatabaseColumnTypes.Datetime2:
                    case DatabaseColumnTypes.Smalldatetime:
                    case DatabaseColumnTypes.Timestamp:
                    case DatabaseColumnTypes.Time:

                        comboColumnFilterCondition.Enabled = true;

                        // Example: a Time column gets only date operators tagged "Time" (the enum
                        // name) whose key does not start with "DateTimePart"; a Datetime2 column
                        // gets every date operator not tagged "Time" whose key does not start with
                        // "NextTimePart", including untagged ones and those tagged for other
                        // types.
                        if (_objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == comboColumnFilterColumn.SelectedItem.ToString()).DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.Time)

                            comboColumnFilterCondition.DataSource 
                                = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.DateFilter).ToList()
                                                           .FindAll(x => x.SupportsDatabaseColumnType == DatabaseColumnTypes.Time.ToString()).FindAll(x => !x.OperatorKey.StartsWith("DateTimePart"));

                        else comboColumnFilterCondition.DataSource 
                                    = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.DateFilter).ToList()
                                                               .FindAll(x => !x.OperatorKey.StartsWith("NextTimePart")).FindAll(x=> x.SupportsDatabaseColumnType != DatabaseColumnTypes.Time.ToString());
                        break;

                    case DatabaseColumnTypes.Bit:

                        comboColumnFilterCondition.Enabled = true;
                        // Only bit operators with a null type tag are offered; unlike the text
                        // case, an empty-string tag is excluded here.
                        comboColumnFilterCondition.DataSource = _lstColumnFilterOperators.FindAll(x => x.ColumnFilterType == DesignerColumnFilterOperatorType.BitFilter).FindAll(x => x.SupportsDatabaseColumnType == null);
                        break;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error changing the column filter when the operator was changed from the code");
            }
        }

        /// <summary>
        /// Resets and shows or hides the value boxes for the chosen operator, then builds the
        /// filter at once when the operator needs no typed value.
        /// </summary>
        private void comboRowFilterCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (comboColumnFilterCondition.SelectedItem == null) return;

                bool bHaveAllColumnFilterDetails = false;

                // Clear the form items
                _bIsColumnFilterValuesUpdatedFromCode = true;

                // The boxes are blanked and reset to white while
                // _bIsColumnFilterValuesUpdatedFromCode is true, so code that checks the flag
                // during the resulting text changes can tell them from user typing; the flag is
                // cleared right after.
                txtColumnFilterSingleValue.Text = "";
                txtFilterDoubleValue1.Text = "";
                txtFilterDoubleValue2.Text = "";

                txtFilterDoubleValue2.BackColor = txtColumnFilterSingleValue.BackColor = txtFilterDoubleValue1.BackColor = Color.White;

                _bIsColumnFilterValuesUpdatedFromCode = false;

                // Show the correct form items
                SSDesignerColumnFilterOperator objOperator = (SSDesignerColumnFilterOperator)comboColumnFilterCondition.SelectedItem;

                // lblBetween is hidden in every branch. An operator type not matched by the switch
                // leaves visibility as it was and builds nothing.
                switch (objOperator.ColumnFilterType)
                {
                    case DesignerColumnFilterOperatorType.NumberFilter:

                        // DoubleEqual and DoubleNotEqual compare against two values, so both
                        // double boxes are shown along with the single box.
                        if (objOperator.OperatorKey == "DoubleEqual" || objOperator.OperatorKey == "DoubleNotEqual")
                        {
                            txtColumnFilterSingleValue.Visible = true;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = true;
                            lblBetween.Visible = false;
                        }
                        else
                        {
                            // IS NULL and IS NOT NULL need no value, so all boxes are hidden and
                            // the filter is complete.
                            if (objOperator.OperatorKey == "IS NULL" || objOperator.OperatorKey == "IS NOT NULL")
                            {
                                txtColumnFilterSingleValue.Visible = false;
                                txtFilterDoubleValue1.Visible = false;
                                txtFilterDoubleValue2.Visible = false;
                                lblBetween.Visible = false;

                                bHaveAllColumnFilterDetails = true;
                            }
                            else
                            {
                                // Other number operators take one value, shown in the single box
                                // and the first double box.
                                txtColumnFilterSingleValue.Visible = true;
                                txtFilterDoubleValue1.Visible = true;
                                txtFilterDoubleValue2.Visible = false;
                                lblBetween.Visible = false;
                            }
                        }

                        break;

                    case DesignerColumnFilterOperatorType.TextFilter:

                        if (objOperator.OperatorKey == "DoubleEqual" ||
                            objOperator.OperatorKey == "DoubleNotEqual")
                        {
                            txtColumnFilterSingleValue.Visible = true;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = true;
                            // Focus goes to the first of the two values, in the text case only.
                            txtFilterDoubleValue1.Focus();
                            lblBetween.Visible = false;
                        }
                        else
                        if (objOperator.OperatorKey == "TextInList" ||
                              objOperator.OperatorKey == "TextNotInList" ||
                              objOperator.OperatorKey == "TextLike" ||
                              objOperator.OperatorKey == "TextNotLike" ||
                              objOperator.OperatorKey == "TextStartsWith" ||
                              objOperator.OperatorKey == "TextDoesNotStartWith" ||
                              objOperator.OperatorKey == "TextEndsWith" ||
                              objOperator.OperatorKey == "TextDoesNotEndWith" ||
                              objOperator.OperatorKey == "TextContains" ||
                              objOperator.OperatorKey == "TextDoesNotContain" ||
                              objOperator.OperatorKey == "ContainsAllWords" ||
                              objOperator.OperatorKey == "DoesNotContainAllWords" ||
                              objOperator.OperatorKey == "ContainsAnyWord" ||
                              objOperator.OperatorKey == "DoesNotContainAnyWord" ||
                              // and the keys of the operator list (GetColumnFilterOperators)
                              objOperator.OperatorKey == "=" || objOperator.OperatorKey == "<>" ||
                              objOperator.OperatorKey == "Contains" || objOperator.OperatorKey == "NotContains" ||
                              objOperator.OperatorKey == "begins with" || objOperator.OperatorKey == "EndsWith" ||
                              objOperator.OperatorKey == "EqualsI" || objOperator.OperatorKey == "NotEqualsI"
                           )
                        {
                            // The listed text operators compare against one typed value, so only
                            // the single box is shown; this includes the short keys such as "=",
                            // "<>" and "begins with".
                            txtColumnFilterSingleValue.Visible = true;
                            txtFilterDoubleValue1.Visible = false;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                        }
                        else
                        {
                            // Any text operator not listed takes no value, so the filter is built
                            // at once; a new text operator key that needs a value must be added to
                            // the list above or it is handled this way.
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = false;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;

                            bHaveAllColumnFilterDetails = true;
                        }

                        break;

                    case DesignerColumnFilterOperatorType.DateFilter:

                        if (objOperator.OperatorKey == "IS NULL" || objOperator.OperatorKey == "IS NOT NULL")
                        {
                            txtColumnFilterSingleValue.Visible = false;
                            txtFilterDoubleValue1.Visible = false;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;

                            bHaveAllColumnFilterDetails = true;
                        }
                        else
                        {
                            // Date operators other than the null checks take one value.
                            txtColumnFilterSingleValue.Visible = true;
                            txtFilterDoubleValue1.Visible = true;
                            txtFilterDoubleValue2.Visible = false;
                            lblBetween.Visible = false;
                        }

                        break;

                    case DesignerColumnFilterOperatorType.BitFilter:

                        // Bit operators carry their value (= 1, = 0, IS NULL), so no value box is
                        // shown and the filter is built at once.
                        txtColumnFilterSingleValue.Visible = false;
                        txtFilterDoubleValue1.Visible = false;
                        txtFilterDoubleValue2.Visible = false;
                        lblBetween.Visible = false;
                        bHaveAllColumnFilterDetails = true;

                        break;
                }

                // When a value is still needed, the filter is built later, on Enter or on leaving
                // a double value box.
                if (bHaveAllColumnFilterDetails)
                {
                    GetColumnFilterDetails();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error updating the filter form for the selected filter operator");
            }
        }

        /// <summary>
        /// Lets the first double value box accept only digits, control keys, the culture's decimal
        /// separator, '$' and '-'; Enter builds the filter.
        /// </summary>
        private void txtFilterDoubleValue1_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // The separator comes from the current culture, so under a culture that uses ","
                // the input "12,5" is accepted and "." is rejected.
                char cDecimalSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                // Control characters pass so that Backspace and Enter still reach the checks
                // below; setting Handled drops the character from the box.
                if (!char.IsControl(e.KeyChar) && (!char.IsDigit(e.KeyChar)) && (e.KeyChar != cDecimalSeparator) && (e.KeyChar != '$') && (e.KeyChar != '-'))
                {
                    e.Handled = true;
                }

                // Ensure there only 1 decimal separator.
                if (e.KeyChar == cDecimalSeparator)
                {
                    // A second separator is refused by searching the whole box text, so with "."
                    // as separator, "1.5" blocks another "." even when the existing one is
                    // selected for replacement.
                    if (((TextBox)sender).Text.IndexOf(cDecimalSeparator) > -1)
                    {
                        e.Handled = true;
                    }
                }

                //check if Enter has been presssed and if it has then don't send focus to the next control.
                if (e.KeyChar == 13)
                {
                    // Enter (carriage return, 13) is swallowed and used to build the filter;
                    // _bEnterPressed is true only while GetColumnFilterDetails runs for this key.
                    e.Handled = true;

                    _bEnterPressed = true;

                    GetColumnFilterDetails();

                    _bEnterPressed = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error validating the character to make sure it's a digit or a valid number character");
            }
        }

        /// <summary>
        /// Applies the same key rules as the first double value box, including Enter building the
        /// filter, to the second box.
        /// </summary>
        private void txtFilterDoubleValue2_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                char cDecimalSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                if (!char.IsControl(e.KeyChar) && (!char.IsDigit(e.KeyChar)) && (e.KeyChar != cDecimalSeparator) && (e.KeyChar != '$') && (e.KeyChar != '-'))
                {
                    e.Handled = true;
                }

                // Ensure there only 1 decimal separator.
                if (e.KeyChar == cDecimalSeparator)
                {
                    if (((TextBox)sender).Text.IndexOf(cDecimalSeparator) > -1)
                    {
                        e.Handled = true;
                    }
                }

                //check if Enter has been presssed and if it has then don't send focus to the next control.
                if (e.KeyChar == 13)
                {
                    e.Handled = true;

                    _bEnterPressed = true;

                    GetColumnFilterDetails();

                    _bEnterPressed = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error validating the character to make sure it's a digit or a valid number character");
            }
        }

        /// <summary>
        /// Leaving the box builds the filter from whatever was typed, so tabbing away commits the
        /// value as Enter does.
        /// </summary>
        private void txtFilterDoubleValue1_Leave(object sender, EventArgs e)
        {
            try
            {
                GetColumnFilterDetails();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error getting the column filter details");
            }
        }

        /// <summary>
        /// Leaving the second value box commits its value the same way.
        /// </summary>
        private void txtFilterDoubleValue2_Leave(object sender, EventArgs e)
        {
            try
            {
                GetColumnFilterDetails();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error getting the column filter details");
            }
        }
        #endregion
    }
}
