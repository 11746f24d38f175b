/*
 * Lets the user pick one parameter token and hands it back in InsertedParameter. The constructor
 * only stores the caller's column map, filter list, sheet list and caller kind. Load runs when the
 * form is first shown: it uses the caller kind to drop tabs and binds the lists that have entries.
 * OK builds the result from whichever tab is active, forming a Range expression for the Cell
 * Address tab. A double-click on any list takes that list's value at once, and every path that
 * succeeds ends with DialogResult.OK. Each handler logs errors and shows a warning instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    //! Dialog window to allow user to insert parameters in the content of a query
    public class dlgInsertParameter : Form
    {
        //! Properties

        //! Insert Parameter
        public string InsertedParameter { get; set; }

        //! List of Columns that can be inserted // Displayed Descriptionm, Actual Value (Address for Spreadsheet Column Designer, Column Name for Database Load)
        private Dictionary<string, string>          _LstColumns             { get; set; }

        //! List of Filters allowed for Parameter Insert
        private List<SSFilter>                      _LstTreeFilters         { get; set; }

        //! List of sheet names updated
        private List<string>                        _LstSheetNames          { get; set; }

        //! Check if Dialog Controls are being updated from Program Code
        private bool                                _ControlsUpdatedFromCode { get; set; }

        //! Check for Originating UI from which Dialog was opened
        private InsertFromDialog                    _InsertFromDialog       { get; set; }

        //! Event Handling

        #region Event Handling
        /// \brief Constructor
        public dlgInsertParameter(Dictionary<string, string> LstColumns, List<SSFilter> TreeFilters, List<string> SheetNames,
            InsertFromDialog FromDialog = InsertFromDialog.GeneralInsert)
        {
            try
            {
                // The lists are kept by reference, and Load later changes the sheet list in place.
                _LstColumns = LstColumns;
                // Load enumerates TreeFilters for every caller except DatabaseImport, and it reads
                // LstColumns only for TreeFilters and DatabaseImport, so those are the cases where
                // each must be non-null.
                _LstTreeFilters = TreeFilters;
                // SheetNames is used for every caller. A null list makes Load fail at the sheet
                // step, so the Others list is never bound.
                _LstSheetNames = SheetNames;
                _InsertFromDialog = FromDialog;

                // The fields are set before InitializeComponent, but nothing reads them until Load
                // fires.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // If this fails, the constructor still returns a form, and its controls may be
                // missing.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred. The Insert Parameter Dialog could not be initialized");
            }
        }

        /// <summary>
        /// Runs once, when the form is first shown, so all tab removal and binding finish before
        /// the user can choose anything. The steps run in this order: tabs and columns, tree
        /// filters, sheets, then Others. A throw at any step leaves the later ones unset.
        /// </summary>
        void dlgInsertParameter_Load(object sender, EventArgs e)
        {
            try
            {
                // This flag is true for the whole of Load. If Load throws, it stays true.
                _ControlsUpdatedFromCode = true;

                //
                // Remove Tabs Not Applicable based on Call Context
                //

                if (_InsertFromDialog == InsertFromDialog.PostProcessing ||
                    _InsertFromDialog == InsertFromDialog.GeneralInsert ||
                    _InsertFromDialog == InsertFromDialog.DesignerColumnDetails)
                {
                    // Only the TreeFilters and DatabaseImport callers keep the Columns tab.
                    // Because of the else-if below, the column list is bound only when the tab
                    // stays.
                    this.vtcInsertParameter.TabPages.Remove(this.vtcInsertParameter.TabPages["tpColumns"]);
                }

                //
                // Databse Columns
                //

                else if (_LstColumns.Count > 0)
                {
                    // Binding a Dictionary yields KeyValuePair items. The list shows each Value,
                    // and SelectedValue returns its Key, which is the text that gets inserted.
                    this.lstDatabaseColumns.ValueMember = "Key";
                    // With an empty column map the Columns tab is still shown, but its list stays
                    // unbound, so OK on that tab falls through to an empty result.
                    this.lstDatabaseColumns.DisplayMember = "Value";
                    this.lstDatabaseColumns.DataSource = new System.Windows.Forms.BindingSource(_LstColumns, null);
                }

                //
                // Remove Tree Filter Tab when loading from Database
                //

                if (_InsertFromDialog == InsertFromDialog.DatabaseImport)
                {
                    // After this removal, TabPages["tpTreeFilter"] returns null, so the matching
                    // branch in btnOk_Click can never be taken.
                    this.vtcInsertParameter.TabPages.Remove(this.vtcInsertParameter.TabPages["tpTreeFilter"]);
                }

                //
                // Tre Filter Parameters
                //

                else
                {
                    // Each filter adds two entries, one for its code and one for its description.
                    // If two filters give the same parameter name, Add throws and the catch skips
                    // all remaining setup, including sheets and Others.
                    var dictFilters = new Dictionary<string, string>();

                    //
                    // Add Possible Filter Parameters
                    //

                    foreach(SSFilter Filter in _LstTreeFilters)
                    {
                        // For a filter named Region this adds its code parameter name shown as
                        // "Region (Code)" and its text parameter name shown as "Region
                        // (Description)". The keys come from SSFilter and are the text that gets
                        // inserted.
                        dictFilters.Add(Filter.GetFilterCodeParameterName(), Filter.FilterName + " (Code)");
                        dictFilters.Add(Filter.GetFilterTextParameterName(), Filter.FilterName + " (Description)");
                    }

                    //
                    // Make Libst Bindings
                    //

                    if (dictFilters.Count > 0)
                    {
                        // With no filters the tab remains, but its list is empty and unbound.
                        this.lstTreeFilterParameters.ValueMember = "Key";
                        this.lstTreeFilterParameters.DisplayMember = "Value";
                        this.lstTreeFilterParameters.DataSource = new System.Windows.Forms.BindingSource(dictFilters, null);
                    }
                }

                //
                // Sheet Names
                //

                // Add empty option at top
                _LstSheetNames.Insert(0, "");
                // _LstSheetNames is the caller's list, not a copy, so the caller also sees the
                // blank first entry. Index 0 means no sheet is chosen, and btnOk_Click requires
                // SelectedIndex > 0.
                this.comboSheets.DataSource = _LstSheetNames;

                //
                // Other Document Properties
                //

                var dictOtherParameters = new Dictionary<string, string>();

                // The server name is always offered, so the Others list is never empty.
                dictOtherParameters.Add(ReservedParameters.CInputServer, "Current Server Name");

                // Workbook and worksheet names are offered only to the post-processing caller.
                if (_InsertFromDialog == InsertFromDialog.PostProcessing)
                {
                    // Dictionary.Add throws if a key is already present, which would skip the
                    // binding below.
                    dictOtherParameters.Add(ReservedParameters.CIDWorkbookName, "Current Workbook Name");
                    dictOtherParameters.Add(ReservedParameters.CIDWorksheetName, "Current Worksheet Name");
                }

                if (dictOtherParameters.Count > 0)
                {
                    this.lstOtherParameters.ValueMember = "Key";
                    this.lstOtherParameters.DisplayMember = "Value";
                    this.lstOtherParameters.DataSource = new System.Windows.Forms.BindingSource(dictOtherParameters, null);
                }

                // Reached only if every step above succeeded.
                _ControlsUpdatedFromCode = false;
            }
            catch (Exception e2)
            {
                // The form still opens after this warning, showing only the tabs and lists that
                // were set up before the failure.
                AddinUtilities.HandleError(e2.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred. The Insert Parameter Dialog could not be initialized");
            }
        }

        //! Handle the Save Button Click Event
        void btnOk_Click(object sender, EventArgs e)
        {
            // Clicking OK, or activating it as the form's AcceptButton, runs this handler. Each
            // tab is found by looking up its page by Name. The first branch whose tab is active
            // and has a selection decides the result.
            try
            {
                //
                // Column Selection
                //

                if (this.vtcInsertParameter.SelectedTab == this.vtcInsertParameter.TabPages["tpColumns"] &&
                    this.lstDatabaseColumns.SelectedValue != null)
                {
                    // Each branch needs both the active tab and a selection. If the tab has a
                    // selection but the check fails, the else branch runs and returns an empty
                    // string.
                    InsertedParameter = this.lstDatabaseColumns.SelectedValue.ToString();
                }

                //
                // Tree Filter Selection
                //

                else if (this.vtcInsertParameter.SelectedTab == this.vtcInsertParameter.TabPages["tpTreeFilter"] &&
                    this.lstTreeFilterParameters.SelectedValue != null)
                {
                    InsertedParameter = this.lstTreeFilterParameters.SelectedValue.ToString();
                }

                //
                // Cell Value Selection
                //

                else if (this.vtcInsertParameter.SelectedTab == this.vtcInsertParameter.TabPages["tpCellValue"] &&
                    comboSheets.SelectedIndex > 0)
                {
                    // Doubled braces are written as literal braces. The sheet and cell are joined
                    // as 'Sheet!Cell', so Sheet1 and B2 give Range('Sheet1!B2', ... The cell text
                    // is not checked, so an empty box still produces an expression.
                    InsertedParameter = String.Format("{{Range('{0}!{1}', '{2}') | applySkipToCurrent | defaultIfEmpty('{3}') }}",
                        comboSheets.SelectedItem.ToString(), txtCellReference.Text, ReservedParameters.CIsActiveCell, ReservedParameters.CDefault);
                }

                //
                // Other Select
                //

                else if (this.vtcInsertParameter.SelectedTab == this.vtcInsertParameter.TabPages["tpOthers"] &&
                    this.lstOtherParameters.SelectedValue != null)
                {
                    InsertedParameter = this.lstOtherParameters.SelectedValue.ToString();
                }

                //
                // No Selection
                //

                else
                {
                    // The dialog still closes with OK, so callers must treat an empty string as
                    // nothing picked.
                    InsertedParameter = "";
                }

                //
                // Close
                //

                this.DialogResult = DialogResult.OK;
                // DialogResult is set before Close, so ShowDialog returns OK to the caller.
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                // If the failure comes before the assignment, InsertedParameter keeps the value it
                // had before this click.
                AddinUtilities.ShowWarningMsg("The inserted item could not be added. Please verify the values and select again");
            }
        }

        //! Handle the Cancel Button Click event
        void btnCancel_Click(object sender, EventArgs e)
        {
            // Clicking Cancel runs this handler. Pressing Esc does too, because btnCancel is the
            // form's CancelButton.
            try
            {
                // Cancel leaves InsertedParameter unchanged, so callers must check DialogResult
                // before reading it.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception e2)
            {
                AddinUtilities.HandleError(e2.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred. The Window could not be closed");
            }
        }

        /// <summary>
        /// Double-clicking the column list returns its value without pressing OK. This list can be
        /// reached only when Load kept the Columns tab.
        /// </summary>
        void lstDatabaseColumns_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.lstDatabaseColumns.SelectedValue != null)
                {
                    InsertedParameter = this.lstDatabaseColumns.SelectedValue.ToString();
                }

                // Double-clicking an empty area still closes with OK. In that case
                // InsertedParameter keeps its earlier value, which is null if it was never set.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception e2)
            {
                AddinUtilities.HandleError(e2.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The inserted item could not be added. Please verify the values and select again");
            }
        }

        /// <summary>
        /// Works like the column double-click: with a selection it takes the filter's parameter
        /// name, otherwise the previous InsertedParameter is kept, and the form closes with OK
        /// either way.
        /// </summary>
        void lstTreeFilterParameters_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.lstTreeFilterParameters.SelectedValue != null)
                {
                    InsertedParameter = this.lstTreeFilterParameters.SelectedValue.ToString();
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception e2)
            {
                AddinUtilities.HandleError(e2.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The inserted item could not be added. Please verify the values and select again");
            }
        }

        /// <summary>
        /// Same pattern for the Others list, whose values are the reserved parameter names bound in
        /// Load.
        /// </summary>
        void lstOtherParameters_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.lstOtherParameters.SelectedValue != null)
                {
                    InsertedParameter = this.lstOtherParameters.SelectedValue.ToString();
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception e2)
            {
                AddinUtilities.HandleError(e2.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The inserted item could not be added. Please verify the values and select again");
            }
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Load and btnOk_Click find pages by Name, so tpColumns, tpTreeFilter, tpCellValue and
        /// tpOthers must keep those names or their lookups return null.
        /// </summary>
        void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.vtcInsertParameter = new BrivaRel.GUI.BrivaRelParameters.VerticalTablControl();
            this.tpColumns = new System.Windows.Forms.TabPage();
            this.grInsertColumnName = new System.Windows.Forms.GroupBox();
            this.lstDatabaseColumns = new System.Windows.Forms.ListBox();
            this.tpTreeFilter = new System.Windows.Forms.TabPage();
            this.grTreeFilterParameters = new System.Windows.Forms.GroupBox();
            this.lstTreeFilterParameters = new System.Windows.Forms.ListBox();
            this.tpCellValue = new System.Windows.Forms.TabPage();
            this.grpInsertCellValue = new System.Windows.Forms.GroupBox();
            this.lblCellReference = new System.Windows.Forms.Label();
            this.comboSheets = new System.Windows.Forms.ComboBox();
            this.txtCellReference = new System.Windows.Forms.TextBox();
            this.lblSelectSheet = new System.Windows.Forms.Label();
            this.tpOthers = new System.Windows.Forms.TabPage();
            this.grOtherParameters = new System.Windows.Forms.GroupBox();
            this.lstOtherParameters = new System.Windows.Forms.ListBox();
            this.vtcInsertParameter.SuspendLayout();
            this.tpColumns.SuspendLayout();
            this.grInsertColumnName.SuspendLayout();
            this.tpTreeFilter.SuspendLayout();
            this.grTreeFilterParameters.SuspendLayout();
            this.tpCellValue.SuspendLayout();
            this.grpInsertCellValue.SuspendLayout();
            this.tpOthers.SuspendLayout();
            this.grOtherParameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.btnOk.Location = new System.Drawing.Point(892, 332);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.btnCancel.Location = new System.Drawing.Point(1067, 332);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // vtcInsertParameter
            // 
            this.vtcInsertParameter.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.vtcInsertParameter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vtcInsertParameter.Controls.Add(this.tpColumns);
            this.vtcInsertParameter.Controls.Add(this.tpTreeFilter);
            this.vtcInsertParameter.Controls.Add(this.tpCellValue);
            this.vtcInsertParameter.Controls.Add(this.tpOthers);
            this.vtcInsertParameter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.vtcInsertParameter.ItemSize = new System.Drawing.Size(30, 100);
            this.vtcInsertParameter.Location = new System.Drawing.Point(3, 3);
            this.vtcInsertParameter.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.vtcInsertParameter.Multiline = true;
            this.vtcInsertParameter.Name = "vtcInsertParameter";
            this.vtcInsertParameter.Padding = new System.Drawing.Point(9, 0);
            this.vtcInsertParameter.SelectedIndex = 0;
            this.vtcInsertParameter.Size = new System.Drawing.Size(1151, 323);
            this.vtcInsertParameter.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.vtcInsertParameter.TabIndex = 3;
            // 
            // tpColumns
            // 
            this.tpColumns.Controls.Add(this.grInsertColumnName);
            this.tpColumns.Location = new System.Drawing.Point(104, 4);
            this.tpColumns.Name = "tpColumns";
            this.tpColumns.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tpColumns.Size = new System.Drawing.Size(1043, 315);
            this.tpColumns.TabIndex = 0;
            this.tpColumns.Text = "Columns";
            this.tpColumns.UseVisualStyleBackColor = true;
            // 
            // grInsertColumnName
            // 
            this.grInsertColumnName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grInsertColumnName.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grInsertColumnName.Controls.Add(this.lstDatabaseColumns);
            this.grInsertColumnName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grInsertColumnName.ForeColor = System.Drawing.Color.Gray;
            this.grInsertColumnName.Location = new System.Drawing.Point(3, 3);
            this.grInsertColumnName.Name = "grInsertColumnName";
            this.grInsertColumnName.Size = new System.Drawing.Size(1037, 309);
            this.grInsertColumnName.TabIndex = 2;
            this.grInsertColumnName.TabStop = false;
            this.grInsertColumnName.Text = "Select Column";
            // 
            // lstDatabaseColumns
            // 
            this.lstDatabaseColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstDatabaseColumns.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lstDatabaseColumns.FormattingEnabled = true;
            this.lstDatabaseColumns.ItemHeight = 13;
            this.lstDatabaseColumns.Location = new System.Drawing.Point(3, 16);
            this.lstDatabaseColumns.Name = "lstDatabaseColumns";
            this.lstDatabaseColumns.Size = new System.Drawing.Size(1031, 290);
            this.lstDatabaseColumns.TabIndex = 3;
            this.lstDatabaseColumns.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstDatabaseColumns_MouseDoubleClick);
            // 
            // tpTreeFilter
            // 
            this.tpTreeFilter.Controls.Add(this.grTreeFilterParameters);
            this.tpTreeFilter.Location = new System.Drawing.Point(104, 4);
            this.tpTreeFilter.Name = "tpTreeFilter";
            this.tpTreeFilter.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tpTreeFilter.Size = new System.Drawing.Size(1043, 315);
            this.tpTreeFilter.TabIndex = 2;
            this.tpTreeFilter.Text = "Tree Filter Parameters";
            this.tpTreeFilter.UseVisualStyleBackColor = true;
            // 
            // grTreeFilterParameters
            // 
            this.grTreeFilterParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grTreeFilterParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grTreeFilterParameters.Controls.Add(this.lstTreeFilterParameters);
            this.grTreeFilterParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grTreeFilterParameters.ForeColor = System.Drawing.Color.Gray;
            this.grTreeFilterParameters.Location = new System.Drawing.Point(3, 3);
            this.grTreeFilterParameters.Name = "grTreeFilterParameters";
            this.grTreeFilterParameters.Size = new System.Drawing.Size(1037, 309);
            this.grTreeFilterParameters.TabIndex = 4;
            this.grTreeFilterParameters.TabStop = false;
            this.grTreeFilterParameters.Text = "Select Tree Filter Parameter";
            // 
            // lstTreeFilterParameters
            // 
            this.lstTreeFilterParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstTreeFilterParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lstTreeFilterParameters.FormattingEnabled = true;
            this.lstTreeFilterParameters.ItemHeight = 13;
            this.lstTreeFilterParameters.Location = new System.Drawing.Point(3, 16);
            this.lstTreeFilterParameters.Name = "lstTreeFilterParameters";
            this.lstTreeFilterParameters.Size = new System.Drawing.Size(1031, 290);
            this.lstTreeFilterParameters.TabIndex = 4;
            this.lstTreeFilterParameters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstTreeFilterParameters_MouseDoubleClick);
            // 
            // tpCellValue
            // 
            this.tpCellValue.Controls.Add(this.grpInsertCellValue);
            this.tpCellValue.Location = new System.Drawing.Point(104, 4);
            this.tpCellValue.Name = "tpCellValue";
            this.tpCellValue.Size = new System.Drawing.Size(1043, 315);
            this.tpCellValue.TabIndex = 3;
            this.tpCellValue.Text = "Cell Address";
            this.tpCellValue.UseVisualStyleBackColor = true;
            // 
            // grpInsertCellValue
            // 
            this.grpInsertCellValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpInsertCellValue.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpInsertCellValue.BackColor = System.Drawing.Color.Transparent;
            this.grpInsertCellValue.Controls.Add(this.lblCellReference);
            this.grpInsertCellValue.Controls.Add(this.comboSheets);
            this.grpInsertCellValue.Controls.Add(this.txtCellReference);
            this.grpInsertCellValue.Controls.Add(this.lblSelectSheet);
            this.grpInsertCellValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpInsertCellValue.ForeColor = System.Drawing.Color.Gray;
            this.grpInsertCellValue.Location = new System.Drawing.Point(3, 3);
            this.grpInsertCellValue.Name = "grpInsertCellValue";
            this.grpInsertCellValue.Size = new System.Drawing.Size(1037, 309);
            this.grpInsertCellValue.TabIndex = 3;
            this.grpInsertCellValue.TabStop = false;
            this.grpInsertCellValue.Text = "Insert Cell Value";
            // 
            // lblCellReference
            // 
            this.lblCellReference.AutoSize = true;
            this.lblCellReference.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblCellReference.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCellReference.Location = new System.Drawing.Point(23, 61);
            this.lblCellReference.Name = "lblCellReference";
            this.lblCellReference.Size = new System.Drawing.Size(83, 13);
            this.lblCellReference.TabIndex = 7;
            this.lblCellReference.Text = "Cell Reference :";
            // 
            // comboSheets
            // 
            this.comboSheets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.comboSheets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSheets.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboSheets.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboSheets.FormattingEnabled = true;
            this.comboSheets.Location = new System.Drawing.Point(123, 27);
            this.comboSheets.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.comboSheets.Name = "comboSheets";
            this.comboSheets.Size = new System.Drawing.Size(305, 21);
            this.comboSheets.TabIndex = 10;
            // 
            // txtCellReference
            // 
            this.txtCellReference.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.txtCellReference.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtCellReference.Location = new System.Drawing.Point(123, 60);
            this.txtCellReference.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtCellReference.Name = "txtCellReference";
            this.txtCellReference.Size = new System.Drawing.Size(100, 20);
            this.txtCellReference.TabIndex = 9;
            // 
            // lblSelectSheet
            // 
            this.lblSelectSheet.AutoSize = true;
            this.lblSelectSheet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblSelectSheet.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSelectSheet.Location = new System.Drawing.Point(23, 27);
            this.lblSelectSheet.Name = "lblSelectSheet";
            this.lblSelectSheet.Size = new System.Drawing.Size(38, 13);
            this.lblSelectSheet.TabIndex = 8;
            this.lblSelectSheet.Text = "Sheet :";
            // 
            // tpOthers
            // 
            this.tpOthers.Controls.Add(this.grOtherParameters);
            this.tpOthers.Location = new System.Drawing.Point(104, 4);
            this.tpOthers.Name = "tpOthers";
            this.tpOthers.Size = new System.Drawing.Size(1043, 315);
            this.tpOthers.TabIndex = 4;
            this.tpOthers.Text = "Others";
            this.tpOthers.UseVisualStyleBackColor = true;
            // 
            // grOtherParameters
            // 
            this.grOtherParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grOtherParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grOtherParameters.Controls.Add(this.lstOtherParameters);
            this.grOtherParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grOtherParameters.ForeColor = System.Drawing.Color.Gray;
            this.grOtherParameters.Location = new System.Drawing.Point(3, 3);
            this.grOtherParameters.Name = "grOtherParameters";
            this.grOtherParameters.Size = new System.Drawing.Size(1036, 309);
            this.grOtherParameters.TabIndex = 5;
            this.grOtherParameters.TabStop = false;
            this.grOtherParameters.Text = "Select Parameter";
            // 
            // lstOtherParameters
            // 
            this.lstOtherParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstOtherParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lstOtherParameters.FormattingEnabled = true;
            this.lstOtherParameters.ItemHeight = 13;
            this.lstOtherParameters.Location = new System.Drawing.Point(3, 16);
            this.lstOtherParameters.Name = "lstOtherParameters";
            this.lstOtherParameters.Size = new System.Drawing.Size(1030, 290);
            this.lstOtherParameters.TabIndex = 5;
            this.lstOtherParameters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstOtherParameters_MouseDoubleClick);
            // 
            // dlgInsertParameter
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1157, 364);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.vtcInsertParameter);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1173, 403);
            this.Name = "dlgInsertParameter";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Parameter";
            this.Load += new System.EventHandler(this.dlgInsertParameter_Load);
            this.vtcInsertParameter.ResumeLayout(false);
            this.tpColumns.ResumeLayout(false);
            this.grInsertColumnName.ResumeLayout(false);
            this.tpTreeFilter.ResumeLayout(false);
            this.grTreeFilterParameters.ResumeLayout(false);
            this.tpCellValue.ResumeLayout(false);
            this.grpInsertCellValue.ResumeLayout(false);
            this.grpInsertCellValue.PerformLayout();
            this.tpOthers.ResumeLayout(false);
            this.grOtherParameters.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grTreeFilterParameters;
        private System.Windows.Forms.TextBox txtCellReference;
        private System.Windows.Forms.GroupBox grpInsertCellValue;
        private System.Windows.Forms.Label lblSelectSheet;
        /// <summary>
        /// Set to DropDownList in InitializeComponent, so the sheet can only be one of the bound
        /// names, never typed text.
        /// </summary>
        private System.Windows.Forms.ComboBox comboSheets;
        private System.Windows.Forms.Label lblCellReference;
        private System.Windows.Forms.ListBox lstTreeFilterParameters;
        /// <summary>
        /// Tab control from BrivaRel.GUI.BrivaRelParameters. InitializeComponent sets it to show
        /// its tabs down the left side at a fixed size of 30 by 100.
        /// </summary>
        private GUI.BrivaRelParameters.VerticalTablControl vtcInsertParameter;
        private TabPage tpColumns;
        private TabPage tpTreeFilter;
        private TabPage tpCellValue;
        private TabPage tpOthers;
        private GroupBox grInsertColumnName;
        private ListBox lstDatabaseColumns;
        private GroupBox grOtherParameters;
        private ListBox lstOtherParameters;
        #endregion

        /// <summary>
        /// This names the screen that opened the dialog, and it decides which tabs are shown.
        /// Columns appears only for TreeFilters and DatabaseImport. Tree Filter Parameters is
        /// hidden only for DatabaseImport. Workbook and worksheet names appear only for
        /// PostProcessing.
        /// </summary>
        public enum InsertFromDialog
        {
            /// <summary>
            /// GeneralInsert is the constructor's default when no caller kind is passed.
            /// </summary>
            GeneralInsert = 0,
            DesignerColumnDetails = 1,
            TreeFilters = 2,
            PostProcessing = 3,
            DatabaseImport = 4
        }
    }
}
