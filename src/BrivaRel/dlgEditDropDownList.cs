/*
 * Moves an integrity check between an SSForeignKey and a set of input controls. Load fills the
 * controls from objFK and ColumnIsNullable. OK checks that a table and a key column were typed,
 * and only then writes every field back. Delete and Cancel leave objFK's fields unchanged. The
 * layout is built in code, with one label and one input per table row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Edits one integrity check of an export: the lookup table and key column the exported
    /// column's values must exist in, the text columns shown for them, and the lookup's filter and
    /// sort. The caller fills objFK before showing the dialog and reads it after OK; Delete closes
    /// with OK and IsDeleted set.
    /// </summary>
    public class dlgEditDropDownList : Form
    {
        private IContainer components = null;
        private TableLayoutPanel tbllayoutFields;
        private Label lblTable;
        private TextBox txtTable;
        private Label lblKeyField;
        private TextBox txtKeyField;
        private Label lblTextField1;
        private TextBox txtTextField1;
        private Label lblSeparator1;
        private TextBox txtSeparator1;
        private Label lblTextField2;
        private TextBox txtTextField2;
        private Label lblSeparator2;
        private TextBox txtSeparator2;
        private Label lblTextField3;
        private TextBox txtTextField3;
        private Label lblFilterSQL;
        private TextBox txtFilterSQL;
        private Label lblSortSQL;
        private TextBox txtSortSQL;
        private CheckBox chkAllowNull;
        private CheckBox chkDisableCreationExcelDataValidationList;
        private Button btnDelete;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// objFK starts as a new SSForeignKey. To edit an existing check, assign objFK before
        /// ShowDialog, because Load reads it at that point.
        /// </summary>
        public dlgEditDropDownList(SSWorkbook objParentSSWB)
        {
            InitializeComponent();
            _objParentSSWB = objParentSSWB;
            objFK = new SSForeignKey();
        }

        private SSWorkbook _objParentSSWB { get; set; }

        /// <summary>
        /// The integrity check being edited.
        /// </summary>
        public SSForeignKey objFK { get; set; }

        /// <summary>
        /// NULL values can be allowed only when the exported column is nullable.
        /// </summary>
        public bool ColumnIsNullable { get; set; }

        /// <summary>
        /// Set when the user removed the integrity check.
        /// </summary>
        public bool IsDeleted { get; private set; }

        #region Events
        private void dlgEditDropDownList_Load(object sender, EventArgs e)
        {
            Text = "Integrity Check for " + objFK.ParentDatabaseColumnName;
            // A check with no table yet (an empty Name) shows an empty box instead of its
            // SchemaAndName.
            txtTable.Text = objFK.FKTable.Name.Length > 0 ? objFK.FKTable.SchemaAndName : "";
            txtKeyField.Text = objFK.FKField;
            txtTextField1.Text = objFK.TextField1;
            txtSeparator1.Text = objFK.Separator1;
            txtTextField2.Text = objFK.TextField2;
            txtSeparator2.Text = objFK.Separator2;
            txtTextField3.Text = objFK.TextField3;
            txtFilterSQL.Text = objFK.FilterSQL;
            txtSortSQL.Text = objFK.SortSQL;
            chkAllowNull.Enabled = ColumnIsNullable;
            // For a non-nullable column the box is disabled and unchecked even when objFK allows
            // NULL. Pressing OK then stores false, so AllowNullForNullableColumns set to true with
            // ColumnIsNullable false comes back as false.
            chkAllowNull.Checked = ColumnIsNullable && objFK.AllowNullForNullableColumns;
            chkDisableCreationExcelDataValidationList.Checked = objFK.DisableCreationExcelDataValidationList;
        }

        /// <summary>
        /// The table is given as schema.table; without a schema dbo is used.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string strTable = txtTable.Text.Trim();
            if (strTable.Length == 0 || txtKeyField.Text.Trim().Length == 0)
            {
                AddinUtilities.ShowWarningMsg("Please enter the lookup table and its key column.");
                // None keeps the dialog open so the input can be corrected. Nothing in objFK has
                // been written yet, because this check runs before the first assignment.
                DialogResult = DialogResult.None;
                return;
            }

            // Only the first dot splits the text. "sales.Customer" gives schema "sales" and name
            // "Customer", and "a.b.c" gives "a" and "b.c". "Customer" (index -1) and ".Customer"
            // (index 0) both fall back to dbo, with the whole text as the name.
            int iSchemaEnd = strTable.IndexOf('.');
            objFK.FKTable = new TableInfo()
            {
                Schema = iSchemaEnd > 0 ? strTable.Substring(0, iSchemaEnd) : "dbo",
                Name = iSchemaEnd > 0 ? strTable.Substring(iSchemaEnd + 1) : strTable,
                Type = TableType.Table
            };
            // Column names are trimmed, but the separators and the WHERE and ORDER BY text are
            // kept exactly as typed, so a separator such as " - " keeps its spaces.
            objFK.FKField = txtKeyField.Text.Trim();
            objFK.TextField1 = txtTextField1.Text.Trim();
            objFK.Separator1 = txtSeparator1.Text;
            objFK.TextField2 = txtTextField2.Text.Trim();
            objFK.Separator2 = txtSeparator2.Text;
            objFK.TextField3 = txtTextField3.Text.Trim();
            objFK.FilterSQL = txtFilterSQL.Text;
            objFK.SortSQL = txtSortSQL.Text;
            objFK.AllowNullForNullableColumns = chkAllowNull.Checked;
            objFK.DisableCreationExcelDataValidationList = chkDisableCreationExcelDataValidationList.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Delete also returns OK and changes no field of objFK, so a caller must test
            // IsDeleted before treating the result as an edit.
            IsDeleted = true;
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the label in column 0 and the input in column 1 of the given row. Anchoring the
        /// input left and right stretches it across the percent-sized column.
        /// </summary>
        private void AddField(Label label, string text, Control control, int row)
        {
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Text = text;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.tbllayoutFields.Controls.Add(label, 0, row);
            this.tbllayoutFields.Controls.Add(control, 1, row);
        }

        /// <summary>
        /// The nine labelled inputs take rows 0 to 8, and the two check boxes take rows 9 and 10 in
        /// column 1, matching RowCount 11. Cancel closes through its DialogResult alone, while
        /// Enter runs btnOk_Click through AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbllayoutFields = new TableLayoutPanel();
            this.lblTable = new Label();
            this.txtTable = new TextBox();
            this.lblKeyField = new Label();
            this.txtKeyField = new TextBox();
            this.lblTextField1 = new Label();
            this.txtTextField1 = new TextBox();
            this.lblSeparator1 = new Label();
            this.txtSeparator1 = new TextBox();
            this.lblTextField2 = new Label();
            this.txtTextField2 = new TextBox();
            this.lblSeparator2 = new Label();
            this.txtSeparator2 = new TextBox();
            this.lblTextField3 = new Label();
            this.txtTextField3 = new TextBox();
            this.lblFilterSQL = new Label();
            this.txtFilterSQL = new TextBox();
            this.lblSortSQL = new Label();
            this.txtSortSQL = new TextBox();
            this.chkAllowNull = new CheckBox();
            this.chkDisableCreationExcelDataValidationList = new CheckBox();
            this.btnDelete = new Button();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.tbllayoutFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbllayoutFields
            // 
            this.tbllayoutFields.ColumnCount = 2;
            this.tbllayoutFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            this.tbllayoutFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tbllayoutFields.Location = new Point(12, 12);
            this.tbllayoutFields.Name = "tbllayoutFields";
            this.tbllayoutFields.RowCount = 11;
            this.tbllayoutFields.Size = new Size(400, 300);
            this.tbllayoutFields.TabIndex = 0;
            AddField(this.lblTable, "Table (schema.table):", this.txtTable, 0);
            AddField(this.lblKeyField, "Key column:", this.txtKeyField, 1);
            AddField(this.lblTextField1, "Text column 1:", this.txtTextField1, 2);
            AddField(this.lblSeparator1, "Separator 1:", this.txtSeparator1, 3);
            AddField(this.lblTextField2, "Text column 2:", this.txtTextField2, 4);
            AddField(this.lblSeparator2, "Separator 2:", this.txtSeparator2, 5);
            AddField(this.lblTextField3, "Text column 3:", this.txtTextField3, 6);
            AddField(this.lblFilterSQL, "WHERE:", this.txtFilterSQL, 7);
            AddField(this.lblSortSQL, "ORDER BY:", this.txtSortSQL, 8);
            // 
            // chkAllowNull
            // 
            this.chkAllowNull.AutoSize = true;
            this.chkAllowNull.Text = "Allow empty (NULL) values";
            this.chkAllowNull.UseVisualStyleBackColor = true;
            this.tbllayoutFields.Controls.Add(this.chkAllowNull, 1, 9);
            // 
            // chkDisableCreationExcelDataValidationList
            // 
            this.chkDisableCreationExcelDataValidationList.AutoSize = true;
            this.chkDisableCreationExcelDataValidationList.Text = "Don't create a drop-down list in the sheet";
            this.chkDisableCreationExcelDataValidationList.UseVisualStyleBackColor = true;
            this.tbllayoutFields.Controls.Add(this.chkDisableCreationExcelDataValidationList, 1, 10);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new Point(12, 324);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(75, 25);
            this.btnDelete.TabIndex = 1;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(256, 324);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(337, 324);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgEditDropDownList
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(424, 361);
            this.Controls.Add(this.tbllayoutFields);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgEditDropDownList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.dlgEditDropDownList_Load);
            this.tbllayoutFields.ResumeLayout(false);
            this.tbllayoutFields.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
