/*
 * Lets the user choose a worksheet and the columns on it that become read-only, and stores the
 * choice as a workbook Name. The Name carries a reserved prefix plus a GUID, and the designer
 * setting of the sheet that was active when the dialog opened records it. The constructor finds
 * that setting, keeps a copy of its current Name and fills the worksheet list. Each worksheet
 * change first validates and commits the text typed for the previously shown sheet, then loads the
 * text for the new one. OK validates and commits the same way, while Cancel restores the copied
 * Name string in FormClosing. _selectedWorksheetIndex and _selectedManagedSheetName always
 * describe the sheet whose text is on screen, and SetNamedRange and DeleteNamedRange read the
 * combo item at that index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public class dlgDynamicReadOnlyColumns : Form
    {
        /// <summary>
        /// Workbook wrapper of the active Excel workbook; its persisted settings hold the managed
        /// sheet names and the designer settings this dialog edits.
        /// </summary>
        private SSWorkbook _SSWorkbook { get; set; }
        /// <summary>
        /// Designer setting of the sheet that was active when the dialog opened. Every Name this
        /// dialog creates is stored in its DynamicReadOnlyColumnsNamedRange, whichever worksheet is
        /// picked.
        /// </summary>
        private SSDesignerSetting _objDesignerSetting { get; set; }
        /// <summary>
        /// Managed name of the sheet whose text is shown. It stays empty until the first
        /// SelectedIndexChanged finishes, and UpdateDynamicReadOnlyColumns does nothing while it is
        /// empty.
        /// </summary>
        private string _selectedManagedSheetName { get; set; }
        /// <summary>
        /// Combo index of the sheet whose text is shown. SetNamedRange and DeleteNamedRange read
        /// the item at this index, and an invalid entry reverts the combo to it.
        /// </summary>
        private int _selectedWorksheetIndex { get; set; }
        private List<string> _initialDynamicReadOnlyWorksheets { get; set; }
        /// <summary>
        /// Name string as it was on open; FormClosing writes it back when the dialog is cancelled.
        /// </summary>
        private string _initialNamedRangeOfDynamicReadOnlyColumns { get; set; }
        /// <summary>
        /// Set only by the catch in SetNamedRange; btnOk_Click clears it before committing and
        /// reads it afterwards to keep the dialog open after a failure.
        /// </summary>
        private bool _setNamedRangeFailed { get; set; }

        public dlgDynamicReadOnlyColumns()
        {
            Excel.Worksheet currentActiveWorksheet;

            _SSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
            SSManagedSheetNames managedSheetNames = _SSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames;

            currentActiveWorksheet = Globals.SSAddIn.Application.ActiveSheet;
            // The static sheet name of the active worksheet is the key used to find its designer
            // setting below.
            var currentSheetManagedSheetName = managedSheetNames.GetStaticSheetName(currentActiveWorksheet);

            //double check to make sure the managed sheet name exists
            _objDesignerSetting = _SSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == currentSheetManagedSheetName);

            _selectedManagedSheetName = "";
            _initialDynamicReadOnlyWorksheets = new List<string>();
            _initialNamedRangeOfDynamicReadOnlyColumns = "";

            // Controls must exist before the combo is filled, and the SelectedIndexChanged handler
            // is wired here.
            InitializeComponent();
            
            // The copy is taken before PopulateWorksheetNames, whose SelectedIndex assignment can
            // fire the change handler.
            CloneDynamicReadOnlyObjects();
            // Setting SelectedIndex here raises SelectedIndexChanged. Because
            // _selectedManagedSheetName is still empty, that first call only loads the text and
            // does not write any Name.
            PopulateWorksheetNames();
        }

        /// <summary>
        /// btnOk has DialogResult OK, so the form closes after this handler unless the handler sets
        /// DialogResult to None.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                string strValidation = "";
                strValidation = ValidateCellAddress();
                if (strValidation.Length > 0)
                {
                    // None cancels the pending close, so the user can correct the text.
                    DialogResult = DialogResult.None;
                    AddinUtilities.ShowWarningMsg(strValidation);
                    return;
                }
                _setNamedRangeFailed = false;
                // Commits the text to the sheet currently shown, which may differ from the sheet
                // the dialog opened on.
                UpdateDynamicReadOnlyColumns();
                if (_setNamedRangeFailed)
                {
                    DialogResult = DialogResult.None;
                    return;
                }

                // UpdatedByUser becomes true only while the setting still holds a Name; an empty
                // text field after a delete leaves it false.
                if (_objDesignerSetting.DynamicReadOnlyColumnsNamedRange != "")
                {
                    _objDesignerSetting.UpdatedByUser = true;
                }
                else
                {
                    _objDesignerSetting.UpdatedByUser = false;
                }

                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error adding dynamic readonly columns to worksheet");
            }
        }

        /// <summary>
        /// Runs after the selection has already moved, so _selectedWorksheetIndex still points at
        /// the sheet whose text is in the box.
        /// </summary>
        private void cmbWorksheetNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            Excel.Range objNamedRange = null;

            try
            {
                // If the text is invalid, show the user and return, resetting the combo box selection
                var strValidation = ValidateCellAddress();
                if (strValidation.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(strValidation);
                    // The handler is detached while the selection is reverted, so setting
                    // SelectedIndex does not re-enter this method and warn again.
                    cmbWorksheetNames.SelectedIndexChanged -= cmbWorksheetNames_SelectedIndexChanged;
                    cmbWorksheetNames.SelectedIndex = _selectedWorksheetIndex;
                    cmbWorksheetNames.SelectedIndexChanged += cmbWorksheetNames_SelectedIndexChanged;
                    return;
                }

                //This is to capture the current values in case another worksheet has been selected
                var selectedItem = cmbWorksheetNames.SelectedItem;
                
                // Saves the text typed for the previously shown sheet before the box is
                // overwritten.
                UpdateDynamicReadOnlyColumns();

                if (_objDesignerSetting.DynamicReadOnlyColumnsNamedRange != "")
                {
                    if (ExcelWorkbookUtilities.IsNameValid(_SSWorkbook.objWB, _objDesignerSetting.DynamicReadOnlyColumnsNamedRange))
                    {
                        objNamedRange = _SSWorkbook.objWB.Application.Evaluate(_objDesignerSetting.DynamicReadOnlyColumnsNamedRange);
                        // The box shows the stored range only when that range lies on the newly
                        // selected sheet; any other sheet gets an empty box.
                        txtReadOnlyColumns.Text = ((string)selectedItem?.GetType().GetProperty("Value")?.GetValue(selectedItem) == objNamedRange.Worksheet.Name) ? ExcelWorkbookUtilities.GetRelativeCellAddress(_SSWorkbook.objWB, _objDesignerSetting.DynamicReadOnlyColumnsNamedRange) : "";
                        AddinUtilities.FinalReleaseComObject(objNamedRange);
                    }
                    else
                        txtReadOnlyColumns.Text = "";
                }
                else
                    txtReadOnlyColumns.Text = "";
                // The anonymous combo items are read by reflection; Name holds the managed sheet
                // code and Value holds the visible sheet name.
                _selectedManagedSheetName = (string)selectedItem?.GetType().GetProperty("Name")?.GetValue(selectedItem);
                _selectedWorksheetIndex = cmbWorksheetNames.SelectedIndex;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error adding dynamic readonly columns to worksheet");
                AddinUtilities.FinalReleaseComObject(objNamedRange);
            }
        }

        private void dlgDynamicReadOnlyColumns_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The Cancel button, Escape through CancelButton and closing with the window's X
                // all arrive here with DialogResult Cancel.
                if (DialogResult == DialogResult.Cancel)
                {
                    // If no Name existed on open, any Name created during the session is deleted.
                    // A Name that existed is only restored as a string.
                    if (_initialNamedRangeOfDynamicReadOnlyColumns == "")
                        DeleteNamedRange();
                    _objDesignerSetting.DynamicReadOnlyColumnsNamedRange = _initialNamedRangeOfDynamicReadOnlyColumns;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error closing dynamic readonly columns dialog");
            }
        }

        /// <summary>
        /// Adds one item per sheet and creates a managed name for any sheet that lacks one. It then
        /// preselects a sheet: the active sheet's entry by default, or the sheet the stored range
        /// points to when a Name exists.
        /// </summary>
        private void PopulateWorksheetNames()
        {
            Excel.Range objNamedRange = null;

            try
            {
                var selectedSheetIndex = -1;
                var iIndex = 0;

                // Get Worksheet Names to populate cmbWorksheetNames
                foreach (string strWorkSheetName in ExcelWorkbookUtilities.GetAllSheetsInActiveWorkbook())
                {
                    var managedSheetNames = _SSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames;
                    // GetOrAddStaticSheetName can add entries to the persisted managed sheet list
                    // while the combo is being filled.
                    string code = managedSheetNames.GetOrAddStaticSheetName((Excel.Worksheet)_SSWorkbook.objWB.Worksheets[strWorkSheetName]);
                    cmbWorksheetNames.Items.Add(new { Name = code, Value = strWorkSheetName });
                    if (_objDesignerSetting.ManagedSheetName == code)
                        selectedSheetIndex = iIndex;
                    iIndex += 1;
                }

                var items = cmbWorksheetNames.Items.Cast<object>().Select(item => item).ToList();

                if (_objDesignerSetting.DynamicReadOnlyColumnsNamedRange != "")
                {
                    objNamedRange = _SSWorkbook.objWB.Application.Evaluate(_objDesignerSetting.DynamicReadOnlyColumnsNamedRange);
                    // FindIndex returns -1 when no item matches, which leaves the combo with no
                    // selection.
                    selectedSheetIndex = items.FindIndex(item => ((dynamic) item).Value == objNamedRange.Worksheet.Name);
                    AddinUtilities.FinalReleaseComObject(objNamedRange);
                }
                
                // DisplayMember and ValueMember are set before SelectedIndex, so the change
                // handler sees the final binding.
                cmbWorksheetNames.DisplayMember = "Value";
                cmbWorksheetNames.ValueMember = "Name";
                cmbWorksheetNames.SelectedIndex = selectedSheetIndex;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error populating worksheets, ready to add dynamic readonly columns");
                AddinUtilities.FinalReleaseComObject(objNamedRange);
            }
        }

        /// <summary>
        /// Copies only the Name string; the Excel Name object itself is not copied.
        /// </summary>
        private void CloneDynamicReadOnlyObjects()
        {
            try
            {
                _initialNamedRangeOfDynamicReadOnlyColumns = _objDesignerSetting.DynamicReadOnlyColumnsNamedRange;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error cloning dynamic readonly columns");
            }
        }
        
        /// <summary>
        /// Commits the text box for the shown sheet. Empty or whitespace text removes the Name;
        /// anything else creates or retargets it.
        /// </summary>
        private void UpdateDynamicReadOnlyColumns()
        {
            try
            {
                if (_selectedManagedSheetName != "")
                {
                    //if the cells collection is empty delete the named range, else add/update the named range
                    if (string.IsNullOrWhiteSpace(txtReadOnlyColumns.Text))
                    {
                        DeleteNamedRange();
                    }
                    else if (!string.IsNullOrWhiteSpace(txtReadOnlyColumns.Text))
                    {
                        SetNamedRange();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error updating dynamic readonly columns");
            }
        }

        /// <summary>
        /// Creates or retargets the Name for the shown sheet. It first looks for a prefixed Name
        /// whose range lies on the shown sheet and that belongs to this dialog's managed sheet.
        /// </summary>
        private void SetNamedRange()
        {
            Excel.Worksheet namedRangeWS = null;
            Excel.Range namedRange = null;

            try
            {
                var selectedItem = cmbWorksheetNames.Items[_selectedWorksheetIndex];
                SSDesignerSetting designerSetting = null;
                //See if a named range already exists for the displayed worksheet
                foreach (Excel.Name namedRangeName in _SSWorkbook.objWB.Names)
                {
                    // Only Names carrying the reserved prefix are considered, so user-defined
                    // Names on the sheet are ignored.
                    if (namedRangeName.Name.StartsWith(ReservedNamedRanges.DynamicReadOnlyPrefix))
                    {
                        if ((string)selectedItem?.GetType().GetProperty("Value")?.GetValue(selectedItem) ==
                             namedRangeName.RefersToRange.Parent.Name)
                        {
                            // SingleOrDefault throws if two settings hold the same Name; the catch
                            // then reports the failure and sets _setNamedRangeFailed.
                            designerSetting = _SSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.SingleOrDefault(dSetting => dSetting.DynamicReadOnlyColumnsNamedRange == namedRangeName.Name);
                            break;
                        }
                    }
                }

                if (designerSetting != null)
                {
                    if (ExcelWorkbookUtilities.IsNameValid(_SSWorkbook.objWB, designerSetting.DynamicReadOnlyColumnsNamedRange))
                    {
                        // An existing Name is reused only when it belongs to this dialog's managed
                        // sheet; a Name owned by another setting falls through to creating a new
                        // one.
                        if (designerSetting.ManagedSheetName == _objDesignerSetting.ManagedSheetName)
                        {
                            // Excel converts the upper-cased text from R1C1 to A1 style before it
                            // is put into the new RefersTo.
                            var formattedString = _SSWorkbook.objWB.Application.ConvertFormula(txtReadOnlyColumns.Text.ToUpper(), 
                                Excel.XlReferenceStyle.xlR1C1, Excel.XlReferenceStyle.xlA1, 0, Type.Missing);

                            var objName = _SSWorkbook.objWB.Names.Item(designerSetting.DynamicReadOnlyColumnsNamedRange
                                , Type.Missing, Type.Missing);
                            // The sheet name is wrapped in single quotes so that names containing
                            // spaces still form a valid reference.
                            objName.RefersTo = "='" + (string)selectedItem?.GetType().GetProperty("Value")?.GetValue(selectedItem) + 
                                               "'!" + formattedString;
                            
                            AddinUtilities.FinalReleaseComObject(namedRangeWS);
                            AddinUtilities.FinalReleaseComObject(namedRange);

                            return;
                        }
                    }
                }
                
                // The reuse path did not apply, so any Name this setting holds is deleted and
                // replaced by a new one.
                designerSetting = _objDesignerSetting;

                //Existing name must be destroyed
                if (designerSetting.DynamicReadOnlyColumnsNamedRange != "")
                {
                    _SSWorkbook.objWB.Names.Item(designerSetting.DynamicReadOnlyColumnsNamedRange
                        , Type.Missing, Type.Missing).Delete();
                }

                //Get the displayed worksheet

                namedRangeWS = Globals.SSAddIn.Application.Worksheets[(string)selectedItem?.GetType().GetProperty("Value")?.GetValue(selectedItem)];
                // The text is doubled into a whole-column range; for example "C" becomes "C:C".
                namedRange = namedRangeWS.Range[txtReadOnlyColumns.Text.ToUpper() + ":" + txtReadOnlyColumns.Text.ToUpper(), Type.Missing];

                //Create the named range now
                var strGUID = ReservedNamedRanges.DynamicReadOnlyPrefix + Guid.NewGuid().ToString("N");
                // The address is stored in A1 form. The last argument controls whether the name
                // is visible in Excel.
                _SSWorkbook.objWB.Names.Add(strGUID, "='" + (string)selectedItem?.GetType().GetProperty("Value")?.GetValue(selectedItem)
                    + "'!" + namedRange.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1
                        , Type.Missing, Type.Missing], Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);

                // Only the dialog's own setting is pointed at the new Name; FormClosing uses this
                // value when deciding what to undo.
                _objDesignerSetting.DynamicReadOnlyColumnsNamedRange = strGUID;

                AddinUtilities.FinalReleaseComObject(namedRangeWS);
                AddinUtilities.FinalReleaseComObject(namedRange);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                _setNamedRangeFailed = true;
                AddinUtilities.ShowWarningMsg("Error adding dynamic readonly columns to worksheet");
                AddinUtilities.FinalReleaseComObject(namedRangeWS);
                AddinUtilities.FinalReleaseComObject(namedRange);
            }
        }

        /// <summary>
        /// Removes at most one Name: the first Name owned by a designer setting that either lies on
        /// the shown sheet or belongs to this dialog's managed sheet.
        /// </summary>
        private void DeleteNamedRange()
        {
            try
            {
                var selectedItem = cmbWorksheetNames.Items[_selectedWorksheetIndex];

                //See if a named range name already exists for the deisplay worksheet and if so get rid of it
                foreach (Excel.Name namedRangeName in _SSWorkbook.objWB.Names)
                {
                    var designerSetting = _SSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.SingleOrDefault(dSetting => dSetting.DynamicReadOnlyColumnsNamedRange == namedRangeName.Name);
                    // The null check comes first, so RefersToRange is read only for Names that a
                    // designer setting owns.
                    if (designerSetting != null
                        && (((string)selectedItem?.GetType().GetProperty("Value")?.GetValue(selectedItem) ==
                             namedRangeName.RefersToRange.Parent.Name) ||
                            (designerSetting.ManagedSheetName == _objDesignerSetting.ManagedSheetName)))
                    {
                        _SSWorkbook.objWB.Names.Item(designerSetting.DynamicReadOnlyColumnsNamedRange
                            , Type.Missing, Type.Missing).Delete();
                        // The owning setting is cleared, which may be a different sheet's setting
                        // when its range lies on the shown sheet.
                        designerSetting.DynamicReadOnlyColumnsNamedRange = "";
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error deleting dynamic readonly columns from worksheet");
            }
        }

        /// <summary>
        /// Returns an error message, or an empty string when the text is empty or valid. Empty text
        /// is valid and means the Name is deleted.
        /// </summary>
        private string ValidateCellAddress()
        {
            try
            {
                // Accepts one or two capital letters, or three letters whose first two are not I,
                // O or S. For example, "C", "AB" and "ABC" pass, while "ISA", lowercase "c" and
                // "A,B" fail. The match is case-sensitive even though later code upper-cases the
                // text.
                Regex rgx = new Regex("^(?:[A-Z]{1,2}|[A-HJ-NP-RT-Z][A-HJ-NP-RT-Z][A-Z])$");
                MatchCollection matches = rgx.Matches(txtReadOnlyColumns.Text);
                if (!string.IsNullOrWhiteSpace(txtReadOnlyColumns.Text))
                {
                    if (matches.Count == 0)
                        return "Incorrect format for readonly columns";
                }
                return "";
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error validating dynamic readonly column names");
                // On an exception the check reports no error, so the caller goes on to commit.
                return "";
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, if one was created, before the base form releases
            // its own handles.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblHelpText = new Label();
            lblWorksheetName = new Label();
            cmbWorksheetNames = new ComboBox();
            lblReadOnlyColumns = new Label();
            txtReadOnlyColumns = new TextBox();
            btnCancel = new Button();
            btnOk = new Button();
            SuspendLayout();
            // 
            // lblHelpText
            // 
            lblHelpText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblHelpText.Font = new Font("Segoe UI", 9.75F);
            lblHelpText.Location = new Point(12, 9);
            lblHelpText.Name = "lblHelpText";
            lblHelpText.Size = new Size(320, 51);
            lblHelpText.TabIndex = 24;
            lblHelpText.Text = "Dynamic readonly columns will appear only when an Excel BrivaRel Table is active. To set the Dynamic readonly columns for an Excel worksheet, select the chosen worksheet and enter dynamic readonly columns";
            // 
            // lblWorksheetName
            // 
            lblWorksheetName.AutoSize = true;
            lblWorksheetName.Font = new Font("Segoe UI", 9.75F);
            lblWorksheetName.Location = new Point(12, 63);
            lblWorksheetName.Name = "lblWorksheetName";
            lblWorksheetName.Size = new Size(104, 17);
            lblWorksheetName.TabIndex = 25;
            lblWorksheetName.Text = "Worksheet Name:";
            // 
            // cmbWorksheetNames
            // 
            cmbWorksheetNames.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmbWorksheetNames.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbWorksheetNames.Font = new Font("Segoe UI", 9.75F);
            cmbWorksheetNames.FormattingEnabled = true;
            cmbWorksheetNames.Location = new Point(122, 60);
            cmbWorksheetNames.Name = "cmbWorksheetNames";
            cmbWorksheetNames.Size = new Size(210, 25);
            cmbWorksheetNames.TabIndex = 26;
            cmbWorksheetNames.SelectedIndexChanged += cmbWorksheetNames_SelectedIndexChanged;
            // 
            // lblReadOnlyColumns
            // 
            lblReadOnlyColumns.AutoSize = true;
            lblReadOnlyColumns.Font = new Font("Segoe UI", 9.75F);
            lblReadOnlyColumns.Location = new Point(12, 100);
            lblReadOnlyColumns.Name = "lblReadOnlyColumns";
            lblReadOnlyColumns.Size = new Size(168, 17);
            lblReadOnlyColumns.TabIndex = 27;
            lblReadOnlyColumns.Text = "Dynamic Readonly Columns:";
            // 
            // txtReadOnlyColumns
            // 
            txtReadOnlyColumns.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtReadOnlyColumns.Font = new Font("Segoe UI", 9.75F);
            txtReadOnlyColumns.Location = new Point(12, 124);
            txtReadOnlyColumns.Multiline = true;
            txtReadOnlyColumns.Name = "txtReadOnlyColumns";
            txtReadOnlyColumns.Size = new Size(320, 111);
            txtReadOnlyColumns.TabIndex = 28;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Segoe UI", 9.75F);
            btnCancel.Location = new Point(257, 252);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 29;
            btnCancel.Text = "&Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Font = new Font("Segoe UI", 9.75F);
            btnOk.Location = new Point(176, 252);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 27;
            btnOk.Text = "O&k";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // dlgDynamicReadOnlyColumns
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(344, 283);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(txtReadOnlyColumns);
            Controls.Add(lblReadOnlyColumns);
            Controls.Add(cmbWorksheetNames);
            Controls.Add(lblWorksheetName);
            Controls.Add(lblHelpText);
            Name = "dlgDynamicReadOnlyColumns";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Dynamic Readonly Collumns";
            FormClosing += dlgDynamicReadOnlyColumns_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The controls are created in InitializeComponent; the items in cmbWorksheetNames are
        /// anonymous objects with Name and Value properties.
        /// </summary>
        private Label lblHelpText;
        private Label lblWorksheetName;
        private ComboBox cmbWorksheetNames;
        private Label lblReadOnlyColumns;
        private TextBox txtReadOnlyColumns;
        private Button btnCancel;
        private Button btnOk;
    }
}
