using System;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace BrivaRel
{
    ////////////////////////////////////////////////
    // This is the Filters tab UserControl.
    // This filter tab control has these components:
    // 1. PreviewRows UserControl
    // 2. Column Filter Section
    // 3. Custom WHERE clause Section
    ////////////////////////////////////////////////
    public partial class FiltersTabContent : UserControl
    {
        #region Private functions

        //////////////////////////////////////////////////////////////////////////
        //This function basically shows the below components in Filters UserControl based on 
        //"strSelectedFilterType" parameter:
        // 1. Generic Column filter (if strSelectedFilterType == QF)
        // 2. Custom WHERE clause (if strSelectedFilterType == CW)
        private void SetupGUIForFilterType(String strSelectedFilterType)

        {
            // Errors are logged and shown as a warning. Nothing is rethrown, so the controls keep
            // whatever was set before the failure.
            try

            {
                const string QF = "QF";
                // Exact, case-sensitive match. QF takes the second branch; any other value,
                // including null, takes the first.
                if (strSelectedFilterType != QF)
                    //if it's not a QF, show custom where and hide generic column filter
                {
                    grColumnFilter.Visible = false;
                    grCustomWHERE.Visible = true;

                    // set row styles to have custom row content 
                    tbllayoutFilter.RowStyles[0].SizeType = SizeType.Absolute;
                    // The first row is fixed at 28 pixels. The second row, set to Percent, takes
                    // the remaining height.
                    tbllayoutFilter.RowStyles[0].Height = 28;
                    tbllayoutFilter.RowStyles[1].SizeType = SizeType.Percent;

                    ///////////////////////////////////////
                    // Update the GUI
                    ///////////////////////////////////////
                    GarvaNor.SSDesignerFilter objCurrentGenericFilter = _lstDesignerFilters.Find(x => (x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString()));

                    txtCustomWHERE.Text = objCurrentGenericFilter.Value1;
                    return;
                }
                else
                    //if it's a QF, show generic column filter and hide custom where
                {
                    grColumnFilter.Visible = true;
                    grCustomWHERE.Visible = false;

                    // set row styles to have custom row content 
                    tbllayoutFilter.RowStyles[0].SizeType = SizeType.Absolute;
                    tbllayoutFilter.RowStyles[0].Height = 28;
                    tbllayoutFilter.RowStyles[1].SizeType = SizeType.Percent;


                    ///////////////////////////////////////
                    // Update the GUI
                    ///////////////////////////////////////
                    GarvaNor.SSDesignerFilter objCurrentColumnFilter = _lstDesignerFilters.Find(x => (x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString()));
                    // An empty operator key means no condition has been chosen yet, so the column
                    // controls are cleared instead of filled.
                    if (objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "")
                    {
                        //Set the _bIsColumnFilterComboUpdatedFromCode to ignore any triggering control event from here on.
                        _bIsColumnFilterColumnComboUpdatedFromCode = true;

                        // The flag covers only the combo resets, so combo handlers ignore them.
                        // The text boxes below are cleared after it is lowered again.
                        comboColumnFilterColumn.ResetText();
                        comboColumnFilterCondition.ResetText();

                        //Set the _bIsColumnFilterComboUpdatedFromCode back to listen to control event.
                        _bIsColumnFilterColumnComboUpdatedFromCode = false;
                        txtFilterDoubleValue1.Text = "";
                        txtFilterDoubleValue2.Text = "";
                        txtColumnFilterSingleValue.Text = "";

                        // Clears any MistyRose tint left from a previously shown filter.
                        txtFilterDoubleValue1.BackColor = txtFilterDoubleValue2.BackColor = txtColumnFilterSingleValue.BackColor = Color.White;

                        return;
                    }



                    //Set the _bIsColumnFilterComboUpdatedFromCode to ignore any triggering control event from here on.
                    _bIsColumnFilterColumnComboUpdatedFromCode = true;

                    // These setters can fire the combo change events, so they run while the flag
                    // is raised.
                    comboColumnFilterColumn.SelectedItem = objCurrentColumnFilter.DatabaseColumn;
                    comboColumnFilterCondition.SelectedValue = objCurrentColumnFilter.ColumnFilterOperator.OperatorKey;

                    //Set the _bIsColumnFilterComboUpdatedFromCode back to listen to control event.
                    _bIsColumnFilterColumnComboUpdatedFromCode = false;

                    //Update control values based on ColumnFilterType
                    switch (objCurrentColumnFilter.ColumnFilterOperator.ColumnFilterType)
                    {
                        // Between and NotBetween fill the two range boxes and return without
                        // touching the single box. Every other date operator copies Value1 into
                        // the single box.
                        case GarvaNor.DesignerColumnFilterOperatorType.Date:
                            //if control is Date Time picker, then depends on the the type, update the dt picker...
                            //NOTE: this is on the assumption that whenever date is saved in the dictionary, it will be 
                            //correctly parsable
                            if (objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "Between" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "NotBetween")
                            {
                                //operator is "Bweteen" or "Not Between". hence it will have 2 values
                                txtFilterDoubleValue1.Text = objCurrentColumnFilter.Value1;
                                txtFilterDoubleValue2.Text = objCurrentColumnFilter.Value2;

                                return;
                            }

                            //operator is something else, hence 1 value
                            txtColumnFilterSingleValue.Text = objCurrentColumnFilter.Value1;


                            break;

                        case GarvaNor.DesignerColumnFilterOperatorType.Numerical:
                            //if control is Number picker, then depends on the the type, update the picker...

                            //Numbers can have double value too.
                            if (objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "Between" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "NotBetween")
                            {
                                //operator is "Bweteen" or "Not Between". hence it will have 2 values
                                txtFilterDoubleValue1.Text = objCurrentColumnFilter.Value1;
                                txtFilterDoubleValue2.Text = objCurrentColumnFilter.Value2;

                                return;
                            }


                            // For these operators the single box is not written, so it keeps
                            // whatever text it held before.
                            if (objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "IsNull" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "IsNotNull" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "IsEmptyOrNull" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "IsEmpty" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "IsNotEmpty" ||
                                objCurrentColumnFilter.ColumnFilterOperator.OperatorKey == "IsNotEmptyOrNull")
                            {
                                //We don't do anything if user has selected one of the above mentioned operators
                                return;
                            }

                            //operator is something else, hence 1 value
                            txtColumnFilterSingleValue.Text = objCurrentColumnFilter.Value1;

                            break;

                        case GarvaNor.DesignerColumnFilterOperatorType.Text:
                            txtColumnFilterSingleValue.Text = objCurrentColumnFilter.Value1;

                            break;

                        default:
                            break;
                    }
                }


                return;

            }
            catch (Exception ex)

            {

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured while setting up GUI for filter type.");

            }

            return;
        }

        //////////////////////////////////////////////////////////////////////////
        //This function calls the callback OnFilterSettingsChanged event and Delegate to pass the filter tab
        //changes on
        private void UpdateSpreadsheetWithFilterChanges()
        {
            try
            {
                OnFilterSettingsChangedEventArgs args = new OnFilterSettingsChangedEventArgs();

                //Raise OnFilterSettingsChangedEventHandler
                args.lstFiltersSettings = _lstDesignerFilters;
                // Subscribers receive the current filter list together with the preview's
                // show-all-rows choice.
                args.bShowAllRows = this.ucPreviewRows.ShowAllRows;

                _OnFilterSettingsChanged(this, args);


            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured while updating the spreadsheet with sorter changes.");

            }
        }

        /// <summary>
        /// Returns true on every path that finishes, whether the input is valid or not. False only
        /// means an exception was logged. Invalid text is not rejected: it is stored in the filter
        /// and its box is tinted MistyRose.
        /// </summary>
        private bool GetChangedDoubleValue(ref GarvaNor.SSDesignerFilter objSelectedFilter, bool bIsFilterChanged)
        {
            try
            {
                bool bFilterDoubleValue1Validated = false;
                bool bFilterDoubleValue2Validated = false;

                //1. Validate filter datatype
                //2. If valid then Update Value1 and Value2 based current control 
                //3. Reset backcolor of txtBox

                //If current filter has been changed (i.e. current GV row)
                //Then we need to pick the correct values
                if (!bIsFilterChanged)
                {
                    // With the same row selected and both boxes matching the stored values,
                    // nothing is revalidated and the tints stay as they are. Only the Enter step
                    // that moves to the second box still runs.
                    if (objSelectedFilter.Value1 == txtFilterDoubleValue1.Text &&
                        objSelectedFilter.Value2 == txtFilterDoubleValue2.Text)
                    {
                        if (txtFilterDoubleValue1.Focused)
                        {
                            //See NOTE in TxtColumnFilterDoubleValues_TextChanged()
                            //After Enter key event..focus will be moved to Value2 Textbox..
                            if (_bEnterPressed == true)
                            {
                                _bIsColumnFilterValuesUpdatedFromCode = true;
                                txtFilterDoubleValue2.Focus();
                                _bIsColumnFilterValuesUpdatedFromCode = false;
                            }
                        }
                        
                        return true;
                    }
                }

                //Current filter has not been changed
                //Values inside the text box may have been changed
                objSelectedFilter.Value1 = txtFilterDoubleValue1.Text;
                objSelectedFilter.Value2 = txtFilterDoubleValue2.Text;

                // All three boxes, including the single value box, lose any earlier tint before
                // the new check.
                txtFilterDoubleValue1.BackColor 
                    = txtFilterDoubleValue2.BackColor 
                    = txtColumnFilterSingleValue.BackColor 
                    = Color.White;


                //Validate data types
                switch (objSelectedFilter.ColumnFilterOperator.ColumnFilterType)
                {
                    case GarvaNor.DesignerColumnFilterOperatorType.Numerical:
                        // Decimal.TryParse follows the current culture, so whether "1,5" or "1.5"
                        // passes depends on the user's settings. An empty string fails here but is
                        // treated as blank further down.
                        if (Decimal.TryParse(objSelectedFilter.Value1, out _))
                            bFilterDoubleValue1Validated = true;

                        if (Decimal.TryParse(objSelectedFilter.Value2, out _))
                            bFilterDoubleValue2Validated = true;

                        break;
                    case GarvaNor.DesignerColumnFilterOperatorType.Date:
                        //Check if column is datetime offset if yes, then we need to validate dates
                        //with DateTimeOffset class
                        //if no, then we validate with DateTime class.
                        var filterDatabaseColumn = objSelectedFilter.DatabaseColumn;
                        // List.Find returns null when no column setting matches the filter's
                        // column. The property access then throws, and the method returns false
                        // from the catch.
                        if (_objDesignerSetting.lstColumnSettings.Find(x => (x.DatabaseColumn == filterDatabaseColumn)).DatabaseColumnInfo.ColumnType == SqlDbType.DateTimeOffset)
                        {
                            if (DateTimeOffset.TryParse(objSelectedFilter.Value1, out DateTimeOffset tmpDT1))
                            {
                                //While saving -> make sure it is of proper format
                                //While reading -> from a string, parse the string to DT Offset and save its ToString() value
                                objSelectedFilter.Value1 = tmpDT1.ToString();
                                // The offset value is stored in its own ToString() form and
                                // written back to the box, replacing the typed text with the
                                // current culture's format. Plain DateTime entries below are kept
                                // exactly as typed.
                                txtFilterDoubleValue1.Text = objSelectedFilter.Value1;

                                bFilterDoubleValue1Validated = true;
                            }

                            if (DateTimeOffset.TryParse(objSelectedFilter.Value2, out DateTimeOffset tmpDT2))
                            {
                                //While saving -> make sure it is of proper format
                                //While reading -> from a string, parse the string to DT Offset and save its ToString() value
                                objSelectedFilter.Value2 = tmpDT2.ToString();
                                txtFilterDoubleValue2.Text = objSelectedFilter.Value2;

                                bFilterDoubleValue2Validated = true;
                            }
                        }

                        else
                        {
                            if (DateTime.TryParse(objSelectedFilter.Value1, out _))
                                bFilterDoubleValue1Validated = true;

                            if (DateTime.TryParse(objSelectedFilter.Value2, out _))
                                bFilterDoubleValue2Validated = true;
                        }

                            break;
                    // Any other filter type leaves both flags false. Any non-empty Value1 is then
                    // tinted red.
                    default:
                        break;
                }

                // An empty Value1 ends the check before anything is tinted. An invalid Value2
                // therefore stays white while Value1 is blank.
                if (objSelectedFilter.Value1.Length == 0)
                {
                    //Follow up on Enter key press event from 1st text box
                    if (txtFilterDoubleValue1.Focused)
                    {
                        if (_bEnterPressed == true)
                        {
                            _bIsColumnFilterValuesUpdatedFromCode = true;
                            txtFilterDoubleValue2.Focus();
                            _bIsColumnFilterValuesUpdatedFromCode = false;
                        }
                    }

                    return true;
                }

                // When Value1 fails, only its box turns red. Value2 is neither checked nor tinted,
                // and focus does not move even after Enter.
                if (!bFilterDoubleValue1Validated)
                {
                    txtFilterDoubleValue1.BackColor = Color.MistyRose;
                    return true;
                }

                //1st txtbox has valid value
                ///Follow up on Enter key press event from 1st text box
                if (txtFilterDoubleValue1.Focused)
                {
                    if (_bEnterPressed == true)
                    {
                        _bIsColumnFilterValuesUpdatedFromCode = true;
                        txtFilterDoubleValue2.Focus();
                        _bIsColumnFilterValuesUpdatedFromCode = false;
                    }
                }

                if (objSelectedFilter.Value2.Length == 0)
                {
                    return true;
                }

                if (!bFilterDoubleValue2Validated)
                {
                    txtFilterDoubleValue2.BackColor = Color.MistyRose;
                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured while updating the double values on filter content tab.");

                return false;
            }

            
        }
        /// <summary>
        /// strValidationType picks the parser: "N" decimal, "I" int, "D" date by column type, "S"
        /// accepts anything. Any other code leaves the value unvalidated, so non-empty text is
        /// tinted red. Returns false only after an exception, never for bad input.
        /// </summary>
        private bool GetChangedSingleValue(ref GarvaNor.SSDesignerFilter objSelectedFilter, bool bIsFilterChanged, String strValidationType)
        {
            try
            {
                bool bSingleTextboxValueValidated = false;

                //1. Validate filter datatype
                //2. If valid then Update Value1 and Value2 based current control 
                //3. Reset backcolor of txtBox

                //If current filter has been changed (i.e. current GV row)
                //Then we need to pick the correct values
                if (!bIsFilterChanged)
                {
                    // Same row and same text: the early return leaves the current tint untouched.
                    if (objSelectedFilter.Value1 == txtColumnFilterSingleValue.Text)
                        return true;
                }

                //Current filter has not been changed, Values inside the text box may have been changed
                objSelectedFilter.Value1 = txtColumnFilterSingleValue.Text;
                txtFilterDoubleValue1.BackColor
                    = txtFilterDoubleValue2.BackColor
                    = txtColumnFilterSingleValue.BackColor
                    = Color.White;

                switch (strValidationType)
                {
                    case "N" :
                        if (Decimal.TryParse(objSelectedFilter.Value1, out _))
                            bSingleTextboxValueValidated = true;
                        break;

                    case "I" :
                        // int.TryParse rejects fractions such as "1.5" and values outside Int32
                        // such as "2147483648", so those are tinted red.
                        if (int.TryParse(objSelectedFilter.Value1, out _))
                            bSingleTextboxValueValidated = true;
                        break;

                    case "D" :
                        var filterDatabaseColumn = objSelectedFilter.DatabaseColumn;
                        if (_objDesignerSetting.lstColumnSettings.Find(x => (x.DatabaseColumn == filterDatabaseColumn)).DatabaseColumnInfo.ColumnType == SqlDbType.DateTimeOffset)
                        {
                            if (DateTimeOffset.TryParse(objSelectedFilter.Value1, out DateTimeOffset tmpDT))
                            {
                                //While saving -> make sure it is of proper format
                                //While reading -> from a string, parse the string to DT Offset and save its ToString() value
                                objSelectedFilter.Value1 = tmpDT.ToString();
                                txtColumnFilterSingleValue.Text = objSelectedFilter.Value1;

                                bSingleTextboxValueValidated = true;
                            }
                        }

                        else
                        {
                            if (DateTime.TryParse(objSelectedFilter.Value1, out _))
                                bSingleTextboxValueValidated = true;
                        }

                        break;

                    case "S" :
                        bSingleTextboxValueValidated = true;
                        break;

                    default :
                        break;

                }
                
                // An empty value is never tinted, whatever the validation type.
                if (objSelectedFilter.Value1.Length == 0)
                {
                    return true;
                }

                if (!bSingleTextboxValueValidated)
                {
                    txtColumnFilterSingleValue.BackColor = Color.MistyRose;
                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured while updating the single column values on filter content tab.");

                return false;
            }


        }


        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is non-null only when designer components were added.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
