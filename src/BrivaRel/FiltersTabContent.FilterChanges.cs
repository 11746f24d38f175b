/*
 * Keeps the filter editor controls and the filter objects in step, in both directions.
 * SetupGUIForFilterType shows the column-filter or custom-WHERE group for the filter picked in
 * gvFilter, resizes the layout rows and loads that filter's stored values into the text boxes.
 * GetChangedDoubleValue and GetChangedSingleValue copy edited text back into a filter, check it by
 * type and mark bad input in MistyRose. UpdateSpreadsheetWithFilterChanges raises the
 * settings-changed delegate with the whole filter list and the preview's show-all flag. Shared
 * state includes _lstDesignerFilters, the _bEnterPressed flag and two "updated from code" flags
 * that are true only while this code changes the combos or moves focus.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        /// <summary>
        /// Matches the type name against the DesignerFilterTypes names; any other string hides both
        /// groups. Errors are logged and reported with a warning rather than thrown.
        /// </summary>
        private void SetupGUIForFilterType(string strSelectedFilterType)
        {
            try
            {
                if (strSelectedFilterType == DesignerFilterTypes.ColumnFilter.ToString())
                {
                    grColumnFilter.Visible = true;
                    grCustomWHERE.Visible = false;

                    // Row 0 and row 2 swap roles between the two filter types: here row 2 takes
                    // all the spare height and row 0 shrinks to its content. Row 1 is not touched.
                    var temp = tbllayoutFilter.RowStyles;
                    temp[0].SizeType = SizeType.AutoSize;
                    temp[2].Height = 100;
                    temp[2].SizeType = SizeType.Percent;

                    // The filter is found by comparing its ID string with the Tag of the first
                    // selected grid row. If no row is selected or no filter matches, the exception
                    // that follows is handled by the catch block below.
                    SSDesignerFilter objDesignerFilter = _lstDesignerFilters.Find(x =>
                                    x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString());

                    // An empty operator key means no operator has been chosen yet, so the inputs
                    // are cleared and nothing is loaded.
                    if (objDesignerFilter.ColumnFilterOperator.OperatorKey == "")
                    {
                        // The flag is true only while the combos are reset from this method and is
                        // lowered straight after.
                        _bIsColumnFilterColumnComboUpdatedFromCode = true;
                        comboColumnFilterColumn.ResetText();
                        comboColumnFilterCondition.ResetText();
                        _bIsColumnFilterColumnComboUpdatedFromCode = false;

                        txtFilterDoubleValue1.Text = "";
                        txtFilterDoubleValue2.Text = "";
                        txtColumnFilterSingleValue.Text = "";
                        // White also clears any MistyRose marking left by the value checks below.
                        txtFilterDoubleValue1.BackColor = txtFilterDoubleValue2.BackColor = txtColumnFilterSingleValue.BackColor = Color.White;
                        return;
                    }

                    _bIsColumnFilterColumnComboUpdatedFromCode = true;
                    comboColumnFilterColumn.SelectedItem = objDesignerFilter.DatabaseColumn;
                    comboColumnFilterCondition.SelectedValue = objDesignerFilter.ColumnFilterOperator.OperatorKey;
                    _bIsColumnFilterColumnComboUpdatedFromCode = false;

                    string strOperatorKey = objDesignerFilter.ColumnFilterOperator.OperatorKey;
                    // Text filters always use the single box. Only the operator keys handled below
                    // fill a box; other keys leave the boxes as they are.
                    switch (objDesignerFilter.ColumnFilterOperator.ColumnFilterType)
                    {
                        case DesignerColumnFilterOperatorType.TextFilter:
                            txtColumnFilterSingleValue.Text = objDesignerFilter.Value1;
                            break;
                        case DesignerColumnFilterOperatorType.NumberFilter:
                            // Between and NotBetween need a lower and an upper bound, so they use
                            // the two-value boxes; every other number operator uses the single
                            // box.
                            if (strOperatorKey == DesignerColumnFilterType.Between.ToString() ||
                                strOperatorKey == DesignerColumnFilterType.NotBetween.ToString())
                            {
                                txtFilterDoubleValue1.Text = objDesignerFilter.Value1;
                                txtFilterDoubleValue2.Text = objDesignerFilter.Value2;
                            }
                            else
                            {
                                txtColumnFilterSingleValue.Text = objDesignerFilter.Value1;
                            }
                            break;
                        case DesignerColumnFilterOperatorType.DateFilter:
                            // Date filters fill the single box only for the keys listed in the
                            // else-if, which include both the DesignerColumnFilterType names and
                            // the symbol keys such as ">=".
                            if (strOperatorKey == DesignerColumnFilterType.Between.ToString() ||
                                strOperatorKey == DesignerColumnFilterType.NotBetween.ToString())
                            {
                                txtFilterDoubleValue1.Text = objDesignerFilter.Value1;
                                txtFilterDoubleValue2.Text = objDesignerFilter.Value2;
                            }
                            else if (strOperatorKey == DesignerColumnFilterType.Equals.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.NotEquals.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.GreaterThan.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.GreaterThanEqualsTo.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.NotGreaterThan.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.LessThan.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.LesserThanEqualsTo.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.NotLesserThan.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.Like.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.NotLike.ToString() ||
                                     strOperatorKey == DesignerColumnFilterType.In.ToString() ||
                                     // and the keys of the operator list (GetColumnFilterOperators)
                                     strOperatorKey == "=" || strOperatorKey == ">" || strOperatorKey == ">=" || strOperatorKey == "<" || strOperatorKey == "<=")
                            {
                                txtColumnFilterSingleValue.Text = objDesignerFilter.Value1;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (strSelectedFilterType == DesignerFilterTypes.CustomWHERE.ToString())
                {
                    grColumnFilter.Visible = false;
                    grCustomWHERE.Visible = true;

                    // The reverse of the column-filter layout: row 0, which holds the custom WHERE
                    // editor, takes the spare height and row 2 shrinks to its content.
                    var temp = tbllayoutFilter.RowStyles;
                    temp[0].SizeType = SizeType.Percent;
                    temp[0].Height = 100;
                    temp[2].SizeType = SizeType.AutoSize;

                    SSDesignerFilter objDesignerFilter = _lstDesignerFilters.Find(x =>
                                    x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString());

                    // For a custom WHERE filter, Value1 holds the whole WHERE text.
                    txtCustomWHERE.Text = objDesignerFilter.Value1;
                }
                else
                {
                    grColumnFilter.Visible = false;
                    grCustomWHERE.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the error handler, while the user sees only a
                // short warning.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Column Filters: Error while setting up filter GUI.");
            }
        }

        /// <summary>
        /// Builds the event args from the full filter list and the preview control's show-all
        /// setting, then invokes the handler.
        /// </summary>
        private void UpdateSpreadsheetWithFilterChanges()
        {
            try
            {
                OnFilterSettingsChangedEventArgs e = new OnFilterSettingsChangedEventArgs();
                e.lstFiltersSettings = _lstDesignerFilters;
                e.bShowAllRows = ucPreviewRows.ShowAllRows;

                // Called directly without a null check; if no handler is attached, the exception
                // is caught below and shown as a warning.
                _OnFilterSettingsChanged(this, e);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Column Filters: Error while updating filters settings.");
            }
        }

        /// <summary>
        /// Returns true only when both range values are non-empty and parse for the filter's type;
        /// false covers unchanged, empty and invalid input alike. When Enter was pressed in the
        /// first box, focus moves on to the second box.
        /// </summary>
        private bool GetChangedDoubleValue(ref SSDesignerFilter objSelectedFilter, bool bIsFilterChanged)
        {
            bool bIsFirstValueValid = false;
            bool bIsSecondValueValid = false;

            try
            {
                // When bIsFilterChanged is false and both boxes still match the stored values,
                // nothing is written and false is returned. When it is true, the values are always
                // rewritten and checked again.
                if (bIsFilterChanged == false)
                {
                    //Check if both values got changed and validated already with Value Changed event
                    if (objSelectedFilter.Value1 == txtFilterDoubleValue1.Text &&
                       objSelectedFilter.Value2 == txtFilterDoubleValue2.Text)
                    {
                        //Move cursor to next textbox
                        if (txtFilterDoubleValue1.Focused)
                        {
                            if (_bEnterPressed)
                            {
                                _bIsColumnFilterValuesUpdatedFromCode = true;
                                txtFilterDoubleValue2.Focus();
                                _bIsColumnFilterValuesUpdatedFromCode = false;
                            }
                        }

                        // False here means "nothing new", not "invalid".
                        return false;
                    }
                }

                //Set txtbox values to SSDesignerFilter Object
                objSelectedFilter.Value1 = txtFilterDoubleValue1.Text;
                objSelectedFilter.Value2 = txtFilterDoubleValue2.Text;

                //Reset background color
                txtFilterDoubleValue1.BackColor = txtFilterDoubleValue2.BackColor = txtColumnFilterSingleValue.BackColor = Color.White;

                // Number values must parse as decimal. Date values are parsed as DateTimeOffset or
                // DateTime, depending on the column type in the designer settings.
                switch (objSelectedFilter.ColumnFilterOperator.ColumnFilterType)
                {
                    case DesignerColumnFilterOperatorType.NumberFilter:
                        decimal decimalResult;
                        if (decimal.TryParse(objSelectedFilter.Value1, out decimalResult) == true)
                            bIsFirstValueValid = true;
                        if (decimal.TryParse(objSelectedFilter.Value2, out decimalResult) == true)
                            bIsSecondValueValid = true;
                        break;
                    case DesignerColumnFilterOperatorType.DateFilter:
                        var filterDatabaseColumn = objSelectedFilter.DatabaseColumn;
                        // The column setting is looked up by database column name. If no setting
                        // matches, the exception is caught below and the method returns false.
                        if (_objDesignerSetting.lstColumnSettings.Find(x =>
                                x.DatabaseColumnInfo.DatabaseColumnName == filterDatabaseColumn).DatabaseColumnInfo.ColumnType
                                                == DatabaseColumnTypes.Datetimeoffset)
                        {
                            DateTimeOffset dtDateTime;
                            if (DateTimeOffset.TryParse(objSelectedFilter.Value1, out dtDateTime) == true)
                            {
                                // The parsed offset value is written back in
                                // DateTimeOffset.ToString form to both the filter and the box.
                                // Because the box then matches the stored value, a later call with
                                // bIsFilterChanged false returns early.
                                objSelectedFilter.Value1 = dtDateTime.ToString();
                                txtFilterDoubleValue1.Text = objSelectedFilter.Value1;
                                bIsFirstValueValid = true;
                            }
                            if (DateTimeOffset.TryParse(objSelectedFilter.Value2, out dtDateTime) == true)
                            {
                                objSelectedFilter.Value2 = dtDateTime.ToString();
                                txtFilterDoubleValue2.Text = objSelectedFilter.Value2;
                                bIsSecondValueValid = true;
                            }
                        }
                        else
                        {
                            DateTime dtDateTime;
                            if (DateTime.TryParse(objSelectedFilter.Value1, out dtDateTime) == true)
                                bIsFirstValueValid = true;
                            if (DateTime.TryParse(objSelectedFilter.Value2, out dtDateTime) == true)
                                bIsSecondValueValid = true;
                        }
                        break;
                }

                //Check for empty values
                if (objSelectedFilter.Value1.Length == 0)
                {
                    //Move cursor to next textbox
                    if (txtFilterDoubleValue1.Focused)
                    {
                        if (_bEnterPressed)
                        {
                            _bIsColumnFilterValuesUpdatedFromCode = true;
                            txtFilterDoubleValue2.Focus();
                            _bIsColumnFilterValuesUpdatedFromCode = false;
                        }
                    }

                    // An empty first value stops here, so the second value is neither checked nor
                    // marked.
                    return false;
                }
                else if (bIsFirstValueValid == false)
                {
                    // An invalid first value is marked and returns at once, without moving focus,
                    // so the user stays on the bad entry.
                    txtFilterDoubleValue1.BackColor = Color.MistyRose; return false;
                }
                else
                {
                    //Move cursor to next textbox
                    if (txtFilterDoubleValue1.Focused)
                    {
                        // Focus moves to the second box only after a valid first value, with the
                        // from-code flag true while it moves.
                        if (_bEnterPressed)
                        {
                            _bIsColumnFilterValuesUpdatedFromCode = true;
                            txtFilterDoubleValue2.Focus();
                            _bIsColumnFilterValuesUpdatedFromCode = false;
                        }
                    }
                }

                // Example for a number Between: "10" and "abc" marks the second box and returns
                // false, while "10" and "20" return true.
                if (objSelectedFilter.Value2.Length == 0) return false;
                else if (bIsSecondValueValid == false) { txtFilterDoubleValue2.BackColor = Color.MistyRose; return false; }

                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Column Filters: Error while updating filter value.");
                return false;
            }
        }

        /// <summary>
        /// Single-value counterpart of GetChangedDoubleValue, except it never moves focus. The
        /// check is chosen by strValidationType, which accepts either a short name or a .NET type
        /// name.
        /// </summary>
        private bool GetChangedSingleValue(ref SSDesignerFilter objSelectedFilter, bool bIsFilterChanged, string strValidationType)
        {
            bool bIsValueValid = false;

            try
            {
                // With bIsFilterChanged false, an unchanged box returns false without checking it
                // again.
                if (bIsFilterChanged == false)
                {
                    //Check if values got changed and validated already with Value Changed event
                    if (objSelectedFilter.Value1 == txtColumnFilterSingleValue.Text)
                        return false;
                }

                //Set txtbox value to SSDesignerFilter Object
                objSelectedFilter.Value1 = txtColumnFilterSingleValue.Text;

                //Reset background color
                txtFilterDoubleValue1.BackColor = txtFilterDoubleValue2.BackColor = txtColumnFilterSingleValue.BackColor = Color.White;

                // A validation type not listed below leaves bIsValueValid false, so any non-empty
                // value is marked invalid.
                switch (strValidationType)
                {
                    case "NumericValue":
                    case "System.Decimal":
                        decimal decimalResult;
                        if (decimal.TryParse(objSelectedFilter.Value1, out decimalResult) == true)
                            bIsValueValid = true;
                        break;
                    // Example: "12.5" fails here and turns the box MistyRose, but passes under
                    // "NumericValue" because decimal.TryParse accepts it.
                    case "IntValue":
                    case "System.Int32":
                        int intResult;
                        if (int.TryParse(objSelectedFilter.Value1, out intResult) == true)
                            bIsValueValid = true;
                        break;
                    case "DateTimeValue":
                    case "System.DateTime":
                        var filterDatabaseColumn = objSelectedFilter.DatabaseColumn;
                        if (_objDesignerSetting.lstColumnSettings.Find(x =>
                                x.DatabaseColumnInfo.DatabaseColumnName == filterDatabaseColumn).DatabaseColumnInfo.ColumnType
                                                == DatabaseColumnTypes.Datetimeoffset)
                        {
                            DateTimeOffset dtDateTime;
                            if (DateTimeOffset.TryParse(objSelectedFilter.Value1, out dtDateTime) == true)
                            {
                                // As in the two-value case, the offset value is normalised to
                                // DateTimeOffset.ToString form and shown in the box, so an
                                // unchanged box returns early on the next call.
                                objSelectedFilter.Value1 = dtDateTime.ToString();
                                txtColumnFilterSingleValue.Text = objSelectedFilter.Value1;
                                bIsValueValid = true;
                            }
                        }
                        else
                        {
                            DateTime dtDateTime;
                            if (DateTime.TryParse(objSelectedFilter.Value1, out dtDateTime) == true)
                                bIsValueValid = true;
                        }
                        break;
                    case "TextValue":
                    case "System.String":
                        // Text needs no parsing: any non-empty string is accepted.
                        bIsValueValid = true;
                        break;
                }

                //Check for empty values
                if (objSelectedFilter.Value1.Length == 0) return false;
                else if (bIsValueValid == false) { txtColumnFilterSingleValue.BackColor = Color.MistyRose; return false; }

                // True only when the value is new or was forced by bIsFilterChanged, is non-empty
                // and passed its check.
                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Column Filters: Error while updating filter value.");
                return false;
            }
        }

        /// <summary>
        /// Releases the designer's component container only on an explicit dispose, then lets the
        /// base UserControl release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
