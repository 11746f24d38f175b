/*
 * Shows a modal picker where the user chooses one parameter token: a database column key, a tree
 * filter parameter, a sheet cell reference or another named value, each on its own tab. The
 * constructor stores the caller's collections and builds the controls. The Load handler then
 * removes tabs according to the InsertFromDialog value and binds each remaining list to a
 * dictionary whose key is the token and whose value is the shown text. OK reads only the selected
 * tab and closes with OK, while a double-click on a list closes with Cancel. In both cases the
 * choice is left in InsertedParameter, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using System.Reflection;

namespace BrivaRel
{
    public class dlgInsertParameter : Form
    {
        /// <summary>
        /// Chooses which tabs are offered. DesignerColumnDetails, DatabaseImport and
        /// ImprovedDataProcessing drop Columns. DatabaseImport also drops Tree filter and adds
        /// LoopSheet and PullSize to Others.
        /// </summary>
        public enum InsertFromDialog
        {
            /// <summary>
            /// Load never tests GeneralInsert, TreeFilters or PostProcessing, so these three keep
            /// all four tabs. GeneralInsert is also the constructor's default.
            /// </summary>
            GeneralInsert = 0,
            DesignerColumnDetails,
            TreeFilters,
            DatabaseImport,
            PostProcessing,
            ImprovedDataProcessing
        }

        /// <summary>
        /// The arguments are stored, not copied. Load enumerates whichever of them its kept tabs
        /// need, so those must be non-null.
        /// </summary>
        public dlgInsertParameter(Dictionary<string, string> LstColumns,
            List<SSFilter> TreeFilters,
            List<string> SheetNames,
            Dictionary<string, HashSet<string>> TreeFilterGroupParameters,
            InsertFromDialog FromDialog = InsertFromDialog.GeneralInsert)
        {
            try
            {
                // Nothing reads these until the Load event, which runs when the form is first
                // shown, so the caller may still fill the collections after construction.
                _LstColumns = LstColumns;
                _LstTreeFilters = TreeFilters;
                _LstSheetNames = SheetNames;
                _InsertFromDialog = FromDialog;
                _TreeFilterGroupParameters = TreeFilterGroupParameters;
                InitializeComponent();
            }
            catch(Exception err)
            {
                // A failure here leaves the form without its controls, and Load will then fail as
                // well.
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error showing dlgInsertParameter.");
            }
        }

        /// <summary>
        /// Null until a choice is made. btnOk_Click sets it to "" when the selected tab has nothing
        /// usable.
        /// </summary>
        public String InsertedParameter { get; set; }

        /// <summary>
        /// Maps a filter name to the set of its group parameter names, and Load looks each filter
        /// up by FilterName. It is public and writable, so a caller may replace it before the form
        /// loads.
        /// </summary>
        public Dictionary<string, HashSet<string>> _TreeFilterGroupParameters;
        /// <summary>
        /// The key is the text handed back as the parameter, and the value is only shown in the
        /// list.
        /// </summary>
        private Dictionary<string, string> _LstColumns { get; set; }

        private List<SSFilter> _LstTreeFilters { get; set; }

        private List<string> _LstSheetNames { get; set; }

        /// <summary>
        /// True while Load fills the controls and false once it finishes normally.
        /// </summary>
        private bool _ControlsUpdatedFromCode { get; set; }
        
        /// <summary>
        /// Read only in Load, to choose which tabs stay and which extra entries the Others list
        /// gets.
        /// </summary>
        private InsertFromDialog _InsertFromDialog { get; set; }
        /// <summary>
        /// Runs when the form is first shown. It prunes tabs first and then fills the lists, so a
        /// removed tab's data is never touched.
        /// </summary>
        private void dlgInsertParameter_Load(object sender, EventArgs e)
        {
            try
            {
                // Cleared again only at the end of loading, so it stays set if any step below
                // throws.
                _ControlsUpdatedFromCode = true; // Disable Events

                // Tab pages are found by their Name, so these strings must match the names set in
                // InitializeComponent.
                if (_InsertFromDialog == InsertFromDialog.DesignerColumnDetails || _InsertFromDialog == InsertFromDialog.DatabaseImport || _InsertFromDialog == InsertFromDialog.ImprovedDataProcessing)
                {
                    // Once the tab is removed, TabPages["tpColumns"] no longer matches
                    // SelectedTab, so btnOk_Click never reads the column list.
                    vtcInsertParameter.TabPages.Remove(vtcInsertParameter.TabPages["tpColumns"]);
                }
                else
                {
                    // An empty dictionary leaves the list unbound. SelectedValue then stays null
                    // and OK yields "".
                    if (_LstColumns.Count > 0)
                    {
                        // A BindingSource over a dictionary exposes KeyValuePair items, whose Key
                        // and Value properties these two members select.
                        lstDatabaseColumns.ValueMember = "key";
                        lstDatabaseColumns.DisplayMember = "value";

                        // With ValueMember "key", SelectedValue is the dictionary key, which
                        // becomes the inserted parameter. The value is only shown.
                        lstDatabaseColumns.DataSource = new BindingSource(_LstColumns, null);
                    }
                }

                // Only DatabaseImport drops this tab, so DesignerColumnDetails and
                // ImprovedDataProcessing still build the tree filter list.
                if (_InsertFromDialog == InsertFromDialog.DatabaseImport)
                {
                    vtcInsertParameter.TabPages.Remove(vtcInsertParameter.TabPages["tpTreeFilter"]);
                }
                else
                {
                    // One dictionary collects the entries of every filter, keyed by parameter
                    // name.
                    Dictionary<string, string> _LstTreeFilterParameters = new Dictionary<string, string>();

                    foreach(SSFilter tFilter in _LstTreeFilters)
                    {
                        // Filters without an entry in the group map still get their code and text
                        // parameters below.
                        if (_TreeFilterGroupParameters.TryGetValue(tFilter.FilterName, out var prmHash))
                        {
                            // Add parameters of selected group only
                            var lstParams = prmHash.ToList().GroupBy(p => {
                                // Each parameter name must contain "@"; the digits after its last
                                // "@" form the group key, so "x@Lvl12(S)" and "x@Lvl12" both group
                                // under "12".
                                int len = p.LastIndexOf("@");
                                // Digits are joined even when they are split by other characters,
                                // so "@A1B2" gives "12".
                                return new string(p.Remove(0, len).Where(char.IsDigit).ToArray()); // Only get digits
                            }
                            );

                            // Groups keep the order in which their first member comes out of the
                            // set.
                            foreach (var lst in lstParams)
                            {
                                // OrderBy puts false before true, so within a group the names
                                // ending in "(S)" are listed first.
                                foreach (string prm in lst.OrderBy(p => !p.EndsWith("(S)")))
                                {
                                    // Any name that does not end in "(S)" is labelled "(U)",
                                    // whatever its suffix.
                                    string prmNumber = prm.EndsWith("(S)") ? "(S)" : "(U)";
                                    int len = prm.LastIndexOf("@");
                                    // This repeats the grouping key, so it equals lst.Key. For
                                    // filter "Region" and parameter "x@Lvl12(S)", the shown text
                                    // is "Region@12%(S)".
                                    string prmAcross = new string(prm.Remove(0, len).Where(char.IsDigit).ToArray()); // Only get digits

                                    // Dictionary.Add throws on a repeated key, so parameter names
                                    // must be unique across all filters. A duplicate jumps to the
                                    // catch and leaves the remaining lists unbound.
                                    _LstTreeFilterParameters.Add(prm, tFilter.FilterName + "@" + prmAcross + "%" + prmNumber);
                                }
                            }
                        }

                        // The display text tells the two entries apart: "~C" marks the code
                        // parameter and "~T" the text parameter.
                        _LstTreeFilterParameters.Add(tFilter.GetFilterCodeParameterName(), tFilter.FilterName + "~C");
                        _LstTreeFilterParameters.Add(tFilter.GetFilterTextParameterName(), tFilter.FilterName + "~T");
                    }

                    // With no filters the dictionary is empty, and the list stays unbound just as
                    // the Columns list does.
                    if (_LstTreeFilterParameters.Count > 0)
                    {
                        lstTreeFilterParameters.ValueMember = "key";
                        lstTreeFilterParameters.DisplayMember = "value";

                        lstTreeFilterParameters.DataSource = new BindingSource(_LstTreeFilterParameters, null);
                    }
                }

                // Cell Values
                _LstSheetNames.Insert(0, " ");
                // The blank at index 0 is inserted into the caller's own list. btnOk_Click treats
                // index 0 as "no sheet chosen" by requiring SelectedIndex > 0.
                comboSheets.DataSource = _LstSheetNames;

                // Other Values
                Dictionary<string, string> _LstOtherParameters = new Dictionary<string, string>();
                // This entry is always added, so the Others list is never empty and the count
                // check below always passes.
                _LstOtherParameters.Add("CurrentUserId", "Current User Id of database connection");

                // These two values are offered only for database import.
                if (_InsertFromDialog == InsertFromDialog.DatabaseImport)
                {
                    _LstOtherParameters.Add("LoopSheet", "Parameter used to loop between all Excel sheets and fills the query with sheet name.");
                    _LstOtherParameters.Add("PullSize", "Parameter used to set number of pulled records per time.");
                }

                if (_LstOtherParameters.Count > 0)
                {
                    lstOtherParameters.ValueMember = "key";
                    lstOtherParameters.DisplayMember = "value";

                    lstOtherParameters.DataSource = new BindingSource(_LstOtherParameters, null);
                }

                _ControlsUpdatedFromCode = false; // Enable Events
            }
            catch(Exception err)
            {
                // The form stays open after a failure, and only the lists bound before the failing
                // step hold items.
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error loading dlgInsertParameter.");
            }
        }

        /// <summary>
        /// Each branch compares SelectedTab with TabPages[name]. A removed tab is not in the
        /// collection, so its branch can never match.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // A selection counts only on the tab that is currently selected. Selections left
                // on other tabs are ignored.
                if (vtcInsertParameter.SelectedTab == vtcInsertParameter.TabPages["tpColumns"] && lstDatabaseColumns.SelectedValue != null)
                {
                    InsertedParameter = lstDatabaseColumns.SelectedValue.ToString();
                }
                else if (vtcInsertParameter.SelectedTab == vtcInsertParameter.TabPages["tpTreeFilter"] && lstTreeFilterParameters.SelectedValue != null)
                {
                    InsertedParameter = lstTreeFilterParameters.SelectedValue.ToString();
                }
                else if (vtcInsertParameter.SelectedTab == vtcInsertParameter.TabPages["tpCellValue"] && comboSheets.SelectedIndex > 0)
                {
                    // The cell reference is taken as typed. For sheet "Data" and cell "B2" this
                    // gives "SheetCell::Data::B2::".
                    InsertedParameter = "SheetCell::" + comboSheets.SelectedItem.ToString() + "::" + txtCellReference.Text + "::";
                }
                else if (vtcInsertParameter.SelectedTab == vtcInsertParameter.TabPages["tpOthers"] && lstOtherParameters.SelectedValue != null)
                {
                    InsertedParameter = lstOtherParameters.SelectedValue.ToString();
                }
                else
                {
                    // Reached when the selected tab's list is unbound or has no selection, or when
                    // the blank sheet row is chosen.
                    InsertedParameter = "";
                }

                // OK is returned even when InsertedParameter is "", so callers must check for an
                // empty value.
                DialogResult = DialogResult.OK;
                // Close on a dialog shown with ShowDialog hides it rather than disposing it, so
                // InsertedParameter can still be read afterwards.
                Close();
            }
            catch(Exception err)
            {
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error handling insert parameter event.");
            }
        }

        /// <summary>
        /// Leaves InsertedParameter as it was, which is null on a fresh dialog. Escape also runs
        /// this handler because the button is the form's CancelButton.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch(Exception err)
            {
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error handling cancel event.");
            }
        }

        /// <summary>
        /// Picks the list's selected key and closes at once, whatever tab OK would have read. The
        /// result is Cancel, so only InsertedParameter shows that a pick was made.
        /// </summary>
        private void lstDatabaseColumns_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // A double-click with nothing selected still closes the dialog and leaves
                // InsertedParameter unchanged.
                if (lstDatabaseColumns.SelectedValue != null)
                    InsertedParameter = lstDatabaseColumns.SelectedValue.ToString();

                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch(Exception err)
            {
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error handling double click event.");
            }
        }

        /// <summary>
        /// Same pattern as the column list, returning the tree filter parameter name with a Cancel
        /// result.
        /// </summary>
        private void lstTreeFilterParameters_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (lstTreeFilterParameters.SelectedValue != null )
                    InsertedParameter = lstTreeFilterParameters.SelectedValue.ToString();

                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch(Exception err)
            {
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error handling double click event.");
            }
        }

        /// <summary>
        /// Same pattern again. The Others keys such as "CurrentUserId" are returned, not their
        /// descriptions.
        /// </summary>
        private void lstOtherParameters_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (lstOtherParameters.SelectedValue != null)
                    InsertedParameter = lstOtherParameters.SelectedValue.ToString();

                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch(Exception err)
            {
                AddinUtilities.HandleError(err.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error handling double click event.");
            }
        }

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose only runs the base
        /// form's disposal.
        /// </summary>
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the tab pages in the order Columns, Tree filter, Cell value, Others, and names each
        /// one so Load and btnOk_Click can find it by key. OK and Cancel also serve as AcceptButton
        /// and CancelButton, so Enter and Escape run their click handlers. OK's own DialogResult of
        /// OK closes the form after its handler runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.vtcInsertParameter = new BrivaRel.GUI.BrivaRelParameters.VerticalTablControl();
            this.tpColumns = new TabPage();
            this.grInsertColumnName = new GroupBox();
            this.lstDatabaseColumns = new ListBox();
            this.tpTreeFilter = new TabPage();
            this.grTreeFilterParameters = new GroupBox();
            this.lstTreeFilterParameters = new ListBox();
            this.tpCellValue = new TabPage();
            this.grpInsertCellValue = new GroupBox();
            this.lblCellReference = new Label();
            this.comboSheets = new ComboBox();
            this.txtCellReference = new TextBox();
            this.lblSelectSheet = new Label();
            this.tpOthers = new TabPage();
            this.grOtherParameters = new GroupBox();
            this.lstOtherParameters = new ListBox();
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
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Font = new Font("Segoe UI", 9F);
            this.btnOk.Location = new Point(416, 326);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Font = new Font("Segoe UI", 9F);
            this.btnCancel.Location = new Point(497, 326);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // vtcInsertParameter
            // 
            this.vtcInsertParameter.Alignment = TabAlignment.Left;
            this.vtcInsertParameter.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.vtcInsertParameter.Controls.Add(this.tpColumns);
            this.vtcInsertParameter.Controls.Add(this.tpTreeFilter);
            this.vtcInsertParameter.Controls.Add(this.tpCellValue);
            this.vtcInsertParameter.Controls.Add(this.tpOthers);
            this.vtcInsertParameter.Font = new Font("Segoe UI", 9F);
            this.vtcInsertParameter.ItemSize = new Size(35, 130);
            this.vtcInsertParameter.Location = new Point(12, 12);
            this.vtcInsertParameter.Margin = new Padding(0);
            this.vtcInsertParameter.Multiline = true;
            this.vtcInsertParameter.Name = "vtcInsertParameter";
            this.vtcInsertParameter.Padding = new Point(6, 3);
            this.vtcInsertParameter.SelectedIndex = 0;
            this.vtcInsertParameter.Size = new Size(560, 308);
            this.vtcInsertParameter.SizeMode = TabSizeMode.Fixed;
            this.vtcInsertParameter.TabIndex = 0;
            // 
            // tpColumns
            // 
            this.tpColumns.Controls.Add(this.grInsertColumnName);
            this.tpColumns.Location = new Point(134, 4);
            this.tpColumns.Name = "tpColumns";
            this.tpColumns.Padding = new Padding(3);
            this.tpColumns.Size = new Size(422, 300);
            this.tpColumns.TabIndex = 0;
            this.tpColumns.Text = "Columns";
            this.tpColumns.UseVisualStyleBackColor = true;
            // 
            // grInsertColumnName
            // 
            this.grInsertColumnName.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.grInsertColumnName.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grInsertColumnName.Controls.Add(this.lstDatabaseColumns);
            this.grInsertColumnName.Font = new Font("Segoe UI", 9F);
            this.grInsertColumnName.ForeColor = Color.Gray;
            this.grInsertColumnName.Location = new Point(6, 6);
            this.grInsertColumnName.Name = "grInsertColumnName";
            this.grInsertColumnName.Size = new Size(410, 288);
            this.grInsertColumnName.TabIndex = 0;
            this.grInsertColumnName.TabStop = false;
            this.grInsertColumnName.Text = "Insert column name";
            // 
            // lstDatabaseColumns
            // 
            this.lstDatabaseColumns.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.lstDatabaseColumns.Font = new Font("Segoe UI", 9F);
            this.lstDatabaseColumns.FormattingEnabled = true;
            this.lstDatabaseColumns.ItemHeight = 15;
            this.lstDatabaseColumns.Location = new Point(6, 22);
            this.lstDatabaseColumns.Name = "lstDatabaseColumns";
            this.lstDatabaseColumns.Size = new Size(398, 259);
            this.lstDatabaseColumns.TabIndex = 0;
            this.lstDatabaseColumns.MouseDoubleClick += new MouseEventHandler(this.lstDatabaseColumns_MouseDoubleClick);
            // 
            // tpTreeFilter
            // 
            this.tpTreeFilter.Controls.Add(this.grTreeFilterParameters);
            this.tpTreeFilter.Location = new Point(134, 4);
            this.tpTreeFilter.Name = "tpTreeFilter";
            this.tpTreeFilter.Padding = new Padding(3);
            this.tpTreeFilter.Size = new Size(422, 300);
            this.tpTreeFilter.TabIndex = 1;
            this.tpTreeFilter.Text = "Tree filter";
            this.tpTreeFilter.UseVisualStyleBackColor = true;
            // 
            // grTreeFilterParameters
            // 
            this.grTreeFilterParameters.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.grTreeFilterParameters.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grTreeFilterParameters.Controls.Add(this.lstTreeFilterParameters);
            this.grTreeFilterParameters.Font = new Font("Segoe UI", 9F);
            this.grTreeFilterParameters.ForeColor = Color.Gray;
            this.grTreeFilterParameters.Location = new Point(6, 6);
            this.grTreeFilterParameters.Name = "grTreeFilterParameters";
            this.grTreeFilterParameters.Size = new Size(410, 288);
            this.grTreeFilterParameters.TabIndex = 0;
            this.grTreeFilterParameters.TabStop = false;
            this.grTreeFilterParameters.Text = "Insert tree filter parameter";
            // 
            // lstTreeFilterParameters
            // 
            this.lstTreeFilterParameters.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.lstTreeFilterParameters.Font = new Font("Segoe UI", 9F);
            this.lstTreeFilterParameters.FormattingEnabled = true;
            this.lstTreeFilterParameters.ItemHeight = 15;
            this.lstTreeFilterParameters.Location = new Point(6, 22);
            this.lstTreeFilterParameters.Name = "lstTreeFilterParameters";
            this.lstTreeFilterParameters.Size = new Size(398, 259);
            this.lstTreeFilterParameters.TabIndex = 0;
            this.lstTreeFilterParameters.MouseDoubleClick += new MouseEventHandler(this.lstTreeFilterParameters_MouseDoubleClick);
            // 
            // tpCellValue
            // 
            this.tpCellValue.Controls.Add(this.grpInsertCellValue);
            this.tpCellValue.Location = new Point(134, 4);
            this.tpCellValue.Name = "tpCellValue";
            this.tpCellValue.Size = new Size(422, 300);
            this.tpCellValue.TabIndex = 2;
            this.tpCellValue.Text = "Cell value";
            this.tpCellValue.UseVisualStyleBackColor = true;
            // 
            // grpInsertCellValue
            // 
            this.grpInsertCellValue.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.grpInsertCellValue.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grpInsertCellValue.BackColor = Color.Transparent;
            this.grpInsertCellValue.Controls.Add(this.lblCellReference);
            this.grpInsertCellValue.Controls.Add(this.comboSheets);
            this.grpInsertCellValue.Controls.Add(this.txtCellReference);
            this.grpInsertCellValue.Controls.Add(this.lblSelectSheet);
            this.grpInsertCellValue.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.grpInsertCellValue.ForeColor = Color.Gray;
            this.grpInsertCellValue.Location = new Point(6, 6);
            this.grpInsertCellValue.Name = "grpInsertCellValue";
            this.grpInsertCellValue.Size = new Size(410, 288);
            this.grpInsertCellValue.TabIndex = 0;
            this.grpInsertCellValue.TabStop = false;
            this.grpInsertCellValue.Text = "Insert cell value";
            // 
            // lblCellReference
            // 
            this.lblCellReference.AutoSize = true;
            this.lblCellReference.Font = new Font("Segoe UI", 9F);
            this.lblCellReference.ForeColor = SystemColors.ControlText;
            this.lblCellReference.Location = new Point(6, 62);
            this.lblCellReference.Name = "lblCellReference";
            this.lblCellReference.Size = new Size(84, 15);
            this.lblCellReference.TabIndex = 2;
            this.lblCellReference.Text = "Cell reference:";
            // 
            // comboSheets
            // 
            this.comboSheets.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.comboSheets.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboSheets.FlatStyle = FlatStyle.Flat;
            this.comboSheets.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboSheets.FormattingEnabled = true;
            this.comboSheets.Location = new Point(110, 25);
            this.comboSheets.Margin = new Padding(3, 3, 3, 3);
            this.comboSheets.Name = "comboSheets";
            this.comboSheets.Size = new Size(294, 23);
            this.comboSheets.TabIndex = 1;
            // 
            // txtCellReference
            // 
            this.txtCellReference.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.txtCellReference.Font = new Font("Segoe UI", 9F);
            this.txtCellReference.Location = new Point(110, 59);
            this.txtCellReference.Margin = new Padding(3, 3, 3, 3);
            this.txtCellReference.Name = "txtCellReference";
            this.txtCellReference.Size = new Size(294, 23);
            this.txtCellReference.TabIndex = 3;
            // 
            // lblSelectSheet
            // 
            this.lblSelectSheet.AutoSize = true;
            this.lblSelectSheet.Font = new Font("Segoe UI", 9F);
            this.lblSelectSheet.ForeColor = SystemColors.ControlText;
            this.lblSelectSheet.Location = new Point(6, 28);
            this.lblSelectSheet.Name = "lblSelectSheet";
            this.lblSelectSheet.Size = new Size(72, 15);
            this.lblSelectSheet.TabIndex = 0;
            this.lblSelectSheet.Text = "Select sheet:";
            // 
            // tpOthers
            // 
            this.tpOthers.Controls.Add(this.grOtherParameters);
            this.tpOthers.Location = new Point(134, 4);
            this.tpOthers.Name = "tpOthers";
            this.tpOthers.Size = new Size(422, 300);
            this.tpOthers.TabIndex = 3;
            this.tpOthers.Text = "Others";
            this.tpOthers.UseVisualStyleBackColor = true;
            // 
            // grOtherParameters
            // 
            this.grOtherParameters.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.grOtherParameters.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grOtherParameters.Controls.Add(this.lstOtherParameters);
            this.grOtherParameters.Font = new Font("Segoe UI", 9F);
            this.grOtherParameters.ForeColor = Color.Gray;
            this.grOtherParameters.Location = new Point(6, 6);
            this.grOtherParameters.Name = "grOtherParameters";
            this.grOtherParameters.Size = new Size(410, 288);
            this.grOtherParameters.TabIndex = 0;
            this.grOtherParameters.TabStop = false;
            this.grOtherParameters.Text = "Insert other parameter";
            // 
            // lstOtherParameters
            // 
            this.lstOtherParameters.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.lstOtherParameters.Font = new Font("Segoe UI", 9F);
            this.lstOtherParameters.FormattingEnabled = true;
            this.lstOtherParameters.ItemHeight = 15;
            this.lstOtherParameters.Location = new Point(6, 22);
            this.lstOtherParameters.Name = "lstOtherParameters";
            this.lstOtherParameters.Size = new Size(398, 259);
            this.lstOtherParameters.TabIndex = 0;
            this.lstOtherParameters.MouseDoubleClick += new MouseEventHandler(this.lstOtherParameters_MouseDoubleClick);
            // 
            // dlgInsertParameter
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(584, 361);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.vtcInsertParameter);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(600, 400);
            this.Name = "dlgInsertParameter";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Insert Parameter";
            this.Load += new EventHandler(this.dlgInsertParameter_Load);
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

        private Button btnOk;
        private Button btnCancel;
        private GroupBox grTreeFilterParameters;
        /// <summary>
        /// Free text that btnOk_Click copies unchecked into the SheetCell token.
        /// </summary>
        private TextBox txtCellReference;
        private GroupBox grpInsertCellValue;
        private Label lblSelectSheet;
        /// <summary>
        /// Bound to the caller's sheet list with a blank first entry. The DropDownList style allows
        /// picking only a listed sheet, never typing one.
        /// </summary>
        private ComboBox comboSheets;
        private Label lblCellReference;
        private ListBox lstTreeFilterParameters;
        /// <summary>
        /// Places the tabs on the left, with a fixed size for each tab.
        /// </summary>
        private BrivaRel.GUI.BrivaRelParameters.VerticalTablControl vtcInsertParameter;
        private TabPage tpColumns;
        private TabPage tpTreeFilter;
        private TabPage tpCellValue;
        private TabPage tpOthers;
        private GroupBox grInsertColumnName;
        private ListBox lstDatabaseColumns;
        private GroupBox grOtherParameters;
        private ListBox lstOtherParameters;
    }
}
