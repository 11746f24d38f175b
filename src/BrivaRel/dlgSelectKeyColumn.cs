/*
 * Shows a dialog where the user picks key columns for a mapped database table and returns the
 * chosen names to the caller. The constructor stores the table identity, the column list, the
 * initial selection and the pivot settings, then builds the controls. On load the grid gets one
 * row per column with its key checkbox preset. Clicks toggle those checkboxes by code, and OK
 * checks the selection before closing. The caller reads lstSelectedKeyColumns and
 * AllowNonUniqueKeys once the dialog returns DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;

namespace BrivaRel
{
    public class dlgSelectKeyColumn : Form
    {
        private IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private DataGridView gvKeyColumns;
        private DataGridViewCheckBoxColumn IsKey;
        private DataGridViewTextBoxColumn ColumnName;
        private DataGridViewTextBoxColumn DataType;
        private Label lblSelectKeys;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox chkNonUniqueKeys;

        /// <summary>
        /// The database, schema and table names, along with the connection and password below, are
        /// passed only to Metadata.AreTableRowsUnique when OK is pressed.
        /// </summary>
        private string _mappedToDatabase { get; set; }
        private string _mappedToSchema { get; set; }
        private string _mappedToTable { get; set; }
        private List<DatabaseColumnInfo> _lstDatabaseColumns { get; set; }
        private List<string> _lstInitiallySelectedKeyColumns { get; set; }
        private SSDBConnection _dbConnection { get; set; }
        private string _sqlPassword { get; set; }
        private bool _hasPivotedColumns { get; set; }
        /// <summary>
        /// The pivot key and value column names are compared by exact string equality against
        /// DatabaseColumnName and the grid's ColumnName cells.
        /// </summary>
        private string _pivotKeyColumn { get; set; }
        private string _pivotValueColumn { get; set; }
        /// <summary>
        /// Serves as both input and output: Load copies it into chkNonUniqueKeys in pivot mode, and
        /// btnOk_Click reads the checkbox back into it before validating.
        /// </summary>
        public bool AllowNonUniqueKeys { get; set; }

        /// <summary>
        /// Starts as an empty list and is replaced only when OK validation passes, so after Cancel
        /// or a failed check it stays empty.
        /// </summary>
        public List<string> lstSelectedKeyColumns { get; set; }

        public dlgSelectKeyColumn(string mappedToDatabase, string mappedToSchema, string mappedToTable,
            List<DatabaseColumnInfo> lstDatabaseColumns, List<string> lstInitiallySelectedKeyColumns,
            SSDBConnection dbConnection, string sqlPassword, bool hasPivotedColumns = false,
            string pivotKeyColumn = "", string pivotValueColumn = "", bool AllowNonUniqueKeys = false)
        {
            try
            {
                _mappedToDatabase = mappedToDatabase;
                _mappedToSchema = mappedToSchema;
                _mappedToTable = mappedToTable;
                _lstDatabaseColumns = lstDatabaseColumns;
                _lstInitiallySelectedKeyColumns = lstInitiallySelectedKeyColumns;
                _dbConnection = dbConnection;
                _sqlPassword = sqlPassword;
                _hasPivotedColumns = hasPivotedColumns;
                _pivotKeyColumn = pivotKeyColumn;
                _pivotValueColumn = pivotValueColumn;
                this.AllowNonUniqueKeys = AllowNonUniqueKeys;

                // Initialized before InitializeComponent so the property is never null, even if
                // control creation throws into the catch below.
                lstSelectedKeyColumns = new List<string>();

                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The key column dialog could not be opened.");
            }

        }

        /// <summary>
        /// Runs through the Load event wired in InitializeComponent, so it fills the grid once,
        /// just before the form is first shown.
        /// </summary>
        private void dlgSettings_Load(object sender, EventArgs e)
        {
            try
            {
                if (_hasPivotedColumns)
                {
                    lblSelectKeys.Text = $"They are 2 checkboxes that allow you to group one or more columns to build a unique key." +
                        $"{Environment.NewLine}{Environment.NewLine}Note that PivotKeyColumn and PivotValueColumn from your connection must already be selected.";
                    chkNonUniqueKeys.Checked = AllowNonUniqueKeys;
                }
                else
                {
                    lblSelectKeys.Text = $"Please select your key column(s).";
                }

                foreach (var c in _lstDatabaseColumns)
                {
                    // In pivot mode, identity columns get no row and so can never be chosen as
                    // keys; outside pivot mode every column is listed.
                    if (!_hasPivotedColumns || !c.IsIdentity)
                    {
                        var isselected = false;
                        // The pivot key column is pre-checked even when it is missing from the
                        // initial list. The pivot value column is pre-checked only when the list
                        // contains it.
                        if (_lstInitiallySelectedKeyColumns.Contains(c.DatabaseColumnName) || 
                            c.DatabaseColumnName == _pivotKeyColumn)
                        {
                            isselected = true;
                        }

                        int rowIndex = gvKeyColumns.Rows.Add(new DataGridViewRow());
                        gvKeyColumns.Rows[rowIndex].Cells["ColumnName"].Value = c.DatabaseColumnName;
                        gvKeyColumns.Rows[rowIndex].Cells["DataType"].Value = c.GetColumnTypeAndLength();
                        gvKeyColumns.Rows[rowIndex].Cells["IsKey"].Value = isselected;
                        if (_hasPivotedColumns)
                        {
                            if (c.DatabaseColumnName == _pivotKeyColumn || c.DatabaseColumnName == _pivotValueColumn)
                            {
                                // Pivot key and value rows get a disabled checkbox, and
                                // gvKeyColumns_CellClick also ignores them, so their preset state
                                // cannot be changed.
                                DataGridViewUtilities.DisableGridViewCheckBox(gvKeyColumns.Rows[rowIndex].Cells["IsKey"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The key columns could not be loaded.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                var lstSelectedCols = new List<string>();
                // The checkbox is read before validation, so a rejected attempt still updates
                // AllowNonUniqueKeys.
                AllowNonUniqueKeys = chkNonUniqueKeys.Checked;

                foreach (DataGridViewRow r in gvKeyColumns.Rows)
                {
                    // Cells with no value count as unchecked. The null check keeps the bool cast
                    // from throwing.
                    if (r.Cells["IsKey"].Value != null)
                    {
                        if ((bool)r.Cells["IsKey"].Value)
                        {
                            lstSelectedCols.Add(r.Cells["ColumnName"].Value.ToString());
                        }
                    }
                }

                if (lstSelectedCols.Count == 0)
                {
                    var res = MessageBox.Show($"You need to select at least one key column to start to work on this excel table.");
                    // Returning without setting DialogResult keeps the dialog open so the user can
                    // change the selection.
                    return;
                }

                if (AllowNonUniqueKeys)
                {
                    // With non-unique keys allowed, at least two columns are required. For
                    // example, a single checked column is rejected with the same message used for
                    // zero.
                    if (lstSelectedCols.Count < 2)
                    {
                        var res = MessageBox.Show($"You need to select at least one key column to start to work on this excel table.");
                        return;
                    }
                }
                else
                {
                    string tuplesCapture = "";
                    // The returned list holds one inner list of values per reported row. The
                    // uniqueness check is skipped entirely when non-unique keys are allowed.
                    List<List<string>> nonUniqueKeys = Metadata.AreTableRowsUnique(_mappedToDatabase,
                        _mappedToSchema, _mappedToTable, lstSelectedCols, _dbConnection, _sqlPassword,
                        ref tuplesCapture, 2, "");
                    // The selection is rejected only when more than one row comes back. Each row
                    // is joined with commas on its own line, so two entries such as [x, 1] and [x,
                    // 1] show as two "x, 1" lines under the selected column names.
                    if (nonUniqueKeys.Count > 1)
                    {
                        var missingRow = "";
                        foreach (var u in nonUniqueKeys)
                        {
                            missingRow += string.Join(", ", u) + Environment.NewLine;
                        }
                        var res = MessageBox.Show($"The table contains identical rows (or close to be identicals) for the selected key columns. Please adjust your selections." +
                            Environment.NewLine + Environment.NewLine + $"Selected key columns and identical rows:" + Environment.NewLine +
                            string.Join(",", lstSelectedCols) + Environment.NewLine + missingRow);
                        return;
                    }
                }
                // The result, OK status and closing happen only after every check above has
                // passed.
                lstSelectedKeyColumns = lstSelectedCols;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("The key column selection could not be saved.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // btnCancel already carries DialogResult.Cancel and is the form's CancelButton, so
                // Escape also closes the dialog with the same result.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred.");
            }
        }

        /// <summary>
        /// The grid uses EditMode.EditProgrammatically, so clicks do not change checkboxes on their
        /// own; this handler writes the new value instead. A click anywhere in a row toggles that
        /// row's key.
        /// </summary>
        private void gvKeyColumns_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Row index -1 is the column header row, which has no checkbox to toggle.
                if (e.RowIndex == -1)
                {
                    return;
                }

                if (gvKeyColumns.Rows[e.RowIndex].Cells["ColumnName"].Value.ToString() == _pivotKeyColumn ||
                    gvKeyColumns.Rows[e.RowIndex].Cells["ColumnName"].Value.ToString() == _pivotValueColumn)
                {
                    return;
                }
                var checkbox = gvKeyColumns.Rows[e.RowIndex].Cells["IsKey"].Value;

                bool isCheckboxChecked = false;
                // Rows filled by Load always hold a bool, so normally the else branch runs and
                // inverts the current value.
                if (checkbox == null)
                {
                    isCheckboxChecked = false;
                }
                else
                {
                    isCheckboxChecked = (bool)checkbox ? false : true;
                }

                gvKeyColumns.Rows[e.RowIndex].Cells["IsKey"].Value = isCheckboxChecked;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred.");
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base Form release
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid with three columns named IsKey, ColumnName and DataType, which the
        /// handlers use as cell keys. It places the label, grid and checkbox in a single-column
        /// layout whose middle row stretches, and wires the Load, Click and CellClick handlers.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            btnOk = new Button();
            btnCancel = new Button();
            gvKeyColumns = new DataGridView();
            IsKey = new DataGridViewCheckBoxColumn();
            ColumnName = new DataGridViewTextBoxColumn();
            DataType = new DataGridViewTextBoxColumn();
            lblSelectKeys = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            chkNonUniqueKeys = new CheckBox();
            ((ISupportInitialize)gvKeyColumns).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnOk.Location = new Point(316, 395);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(87, 27);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.Location = new Point(409, 395);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(87, 27);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // gvKeyColumns
            // 
            gvKeyColumns.AllowUserToAddRows = false;
            gvKeyColumns.AllowUserToDeleteRows = false;
            gvKeyColumns.AllowUserToResizeRows = false;
            gvKeyColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gvKeyColumns.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            gvKeyColumns.BackgroundColor = Color.White;
            gvKeyColumns.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            gvKeyColumns.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            gvKeyColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gvKeyColumns.Columns.AddRange(new DataGridViewColumn[] {
                IsKey,
                ColumnName,
                DataType});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Segoe UI", 9F);
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = Color.White;
            defaultCellStyle.SelectionForeColor = SystemColors.ControlText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            gvKeyColumns.DefaultCellStyle = defaultCellStyle;
            gvKeyColumns.EditMode = DataGridViewEditMode.EditProgrammatically;
            gvKeyColumns.GridColor = SystemColors.ControlLight;
            gvKeyColumns.Location = new Point(3, 28);
            gvKeyColumns.Name = "gvKeyColumns";
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.Padding = new Padding(2, 0, 0, 0);
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            gvKeyColumns.RowHeadersDefaultCellStyle = rowHeadersStyle;
            gvKeyColumns.RowHeadersVisible = false;
            rowsStyle.Font = new Font("Segoe UI", 9F);
            rowsStyle.Padding = new Padding(2, 0, 0, 0);
            gvKeyColumns.RowsDefaultCellStyle = rowsStyle;
            gvKeyColumns.RowTemplate.Height = 24;
            gvKeyColumns.ScrollBars = ScrollBars.Vertical;
            gvKeyColumns.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gvKeyColumns.Size = new Size(478, 306);
            gvKeyColumns.TabIndex = 0;
            gvKeyColumns.CellClick += new DataGridViewCellEventHandler(gvKeyColumns_CellClick);
            // 
            // IsKey
            // 
            IsKey.HeaderText = "Key";
            IsKey.Name = "IsKey";
            IsKey.Resizable = DataGridViewTriState.False;
            IsKey.Width = 40;
            // 
            // ColumnName
            // 
            ColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            ColumnName.HeaderText = "Column Name";
            ColumnName.Name = "ColumnName";
            ColumnName.ReadOnly = true;
            ColumnName.SortMode = DataGridViewColumnSortMode.NotSortable;
            ColumnName.Width = 220;
            // 
            // DataType
            // 
            DataType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            DataType.HeaderText = "Data Type";
            DataType.Name = "DataType";
            DataType.ReadOnly = true;
            DataType.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // lblSelectKeys
            // 
            lblSelectKeys.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lblSelectKeys.AutoSize = true;
            lblSelectKeys.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSelectKeys.ForeColor = SystemColors.ControlText;
            lblSelectKeys.Location = new Point(3, 5);
            lblSelectKeys.Name = "lblSelectKeys";
            lblSelectKeys.Size = new Size(478, 15);
            lblSelectKeys.TabIndex = 3;
            lblSelectKeys.Text = "Please select your key column(s).";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(chkNonUniqueKeys, 0, 2);
            tableLayoutPanel1.Controls.Add(lblSelectKeys, 0, 0);
            tableLayoutPanel1.Controls.Add(gvKeyColumns, 0, 1);
            tableLayoutPanel1.Location = new Point(12, 12);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new Size(484, 371);
            tableLayoutPanel1.TabIndex = 4;
            // 
            // chkNonUniqueKeys
            // 
            chkNonUniqueKeys.AutoSize = true;
            chkNonUniqueKeys.Font = new Font("Segoe UI", 9F);
            chkNonUniqueKeys.Location = new Point(3, 340);
            chkNonUniqueKeys.Name = "chkNonUniqueKeys";
            chkNonUniqueKeys.Size = new Size(154, 19);
            chkNonUniqueKeys.TabIndex = 5;
            chkNonUniqueKeys.Text = "Allow non-unique keys";
            chkNonUniqueKeys.UseVisualStyleBackColor = true;
            chkNonUniqueKeys.Visible = false;
            // 
            // dlgSelectKeyColumn
            // 
            AcceptButton = btnOk;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.White;
            CancelButton = btnCancel;
            ClientSize = new Size(508, 434);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(tableLayoutPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgSelectKeyColumn";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Key Columns";
            Load += new EventHandler(dlgSettings_Load);
            ((ISupportInitialize)gvKeyColumns).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
