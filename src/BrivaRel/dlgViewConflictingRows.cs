/*
 * Lists each conflicting database row beside the sheet row with the same primary key hash, with
 * every row ticked at first. The Overwrite handler collects the hashes of ticked rows into
 * lstPrimaryKeysToOverwrite and sets ConflictDialogResult to OverwriteDatabase. Cancel, Escape or
 * closing the window leaves the constructor's Cancel state and an empty list. Callers read both
 * properties after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Shown when rows the user changed were changed in the database by someone else since they
    /// were loaded. Lists each conflicting row with the database's and the sheet's values; the user
    /// ticks the rows whose sheet values should overwrite the database.
    /// </summary>
    public class dlgViewConflictingRows : Form
    {
        public enum ConflictDialogResultStates
        {
            Cancel,
            OverwriteDatabase
        }

        private IContainer components = null;
        private Label lblInfo;
        private DataGridView gvConflictingRows;
        private DataGridViewCheckBoxColumn colOverwrite;
        private DataGridViewTextBoxColumn colKey;
        private DataGridViewTextBoxColumn colDatabaseValues;
        private DataGridViewTextBoxColumn colSpreadsheetValues;
        private Button btnOverwrite;
        private Button btnCancel;

        public dlgViewConflictingRows(SSExportSetting objExportSetting, List<DCR> lstConflictingDBRows, List<DCR> lstConflictingSpreadsheetRows)
        {
            InitializeComponent();
            // Cancel is the starting value, so any close that does not pass through
            // btnOverwrite_Click reports Cancel.
            ConflictDialogResult = ConflictDialogResultStates.Cancel;
            lstPrimaryKeysToOverwrite = new List<string>();
            lblInfo.Text = "These rows of table " + objExportSetting.MappedToTable + " were changed in the database after they were loaded." + Environment.NewLine +
                "Tick the rows whose values in the sheet should overwrite the database.";

            foreach (DCR objDBRow in lstConflictingDBRows)
            {
                // The sheet row is matched by primary key hash. When no sheet row matches, the
                // sheet values cell is left as an empty string.
                DCR objSheetRow = lstConflictingSpreadsheetRows.FirstOrDefault(x => x.K.PrimaryKeyHash == objDBRow.K.PrimaryKeyHash);
                // The first value, true, fills the Overwrite checkbox column, so each row starts
                // ticked and the user unticks the rows to keep.
                int rowIndex = gvConflictingRows.Rows.Add(true,
                    string.Join(", ", objDBRow.K.PrimaryKeyValue.Select(c => c.V)),
                    RowValuesText(objDBRow),
                    objSheetRow != null ? RowValuesText(objSheetRow) : "");
                // The hash is kept in Tag so the Overwrite handler can report the row by key
                // without parsing the joined key text shown in the grid.
                gvConflictingRows.Rows[rowIndex].Tag = objDBRow.K.PrimaryKeyHash;
            }
        }

        /// <summary>
        /// What the user chose: overwrite the database with the ticked rows, or cancel the save.
        /// </summary>
        public ConflictDialogResultStates ConflictDialogResult { get; private set; }

        /// <summary>
        /// Primary key hashes of the rows the user chose to overwrite.
        /// </summary>
        public List<string> lstPrimaryKeysToOverwrite { get; private set; }

        private static string RowValuesText(DCR objRow)
        {
            return string.Join(" | ", objRow.C.OrderBy(c => c.I).Select(c => c.V));
        }

        #region Events
        private void btnOverwrite_Click(object sender, EventArgs e)
        {
            // EndEdit commits a checkbox still being edited, so a tick clicked just before the
            // button is counted.
            gvConflictingRows.EndEdit();
            foreach (DataGridViewRow row in gvConflictingRows.Rows)
            {
                // Convert.ToBoolean returns false for a null cell value, so a row with an empty
                // cell is not added.
                if (Convert.ToBoolean(row.Cells[colOverwrite.Index].Value))
                {
                    lstPrimaryKeysToOverwrite.Add((string)row.Tag);
                }
            }
            ConflictDialogResult = ConflictDialogResultStates.OverwriteDatabase;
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

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.gvConflictingRows = new DataGridView();
            this.colOverwrite = new DataGridViewCheckBoxColumn();
            this.colKey = new DataGridViewTextBoxColumn();
            this.colDatabaseValues = new DataGridViewTextBoxColumn();
            this.colSpreadsheetValues = new DataGridViewTextBoxColumn();
            this.btnOverwrite = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)(this.gvConflictingRows)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblInfo.Location = new Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(660, 36);
            this.lblInfo.TabIndex = 0;
            // 
            // gvConflictingRows
            // 
            this.gvConflictingRows.AllowUserToAddRows = false;
            this.gvConflictingRows.AllowUserToDeleteRows = false;
            this.gvConflictingRows.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gvConflictingRows.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.gvConflictingRows.BackgroundColor = Color.White;
            this.gvConflictingRows.Columns.AddRange(new DataGridViewColumn[] {
            this.colOverwrite,
            this.colKey,
            this.colDatabaseValues,
            this.colSpreadsheetValues});
            this.gvConflictingRows.Location = new Point(12, 54);
            this.gvConflictingRows.Name = "gvConflictingRows";
            this.gvConflictingRows.RowHeadersVisible = false;
            this.gvConflictingRows.Size = new Size(660, 300);
            this.gvConflictingRows.TabIndex = 1;
            // 
            // colOverwrite
            // 
            this.colOverwrite.FillWeight = 15F;
            this.colOverwrite.HeaderText = "Overwrite";
            this.colOverwrite.Name = "colOverwrite";
            // 
            // colKey
            // 
            this.colKey.FillWeight = 20F;
            this.colKey.HeaderText = "Key";
            this.colKey.Name = "colKey";
            this.colKey.ReadOnly = true;
            // 
            // colDatabaseValues
            // 
            this.colDatabaseValues.HeaderText = "Values in the database";
            this.colDatabaseValues.Name = "colDatabaseValues";
            this.colDatabaseValues.ReadOnly = true;
            // 
            // colSpreadsheetValues
            // 
            this.colSpreadsheetValues.HeaderText = "Values in the sheet";
            this.colSpreadsheetValues.Name = "colSpreadsheetValues";
            this.colSpreadsheetValues.ReadOnly = true;
            // 
            // btnOverwrite
            // 
            this.btnOverwrite.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOverwrite.Location = new Point(436, 364);
            this.btnOverwrite.Name = "btnOverwrite";
            this.btnOverwrite.Size = new Size(155, 25);
            this.btnOverwrite.TabIndex = 2;
            this.btnOverwrite.Text = "Overwrite ticked rows";
            this.btnOverwrite.UseVisualStyleBackColor = true;
            this.btnOverwrite.Click += new EventHandler(this.btnOverwrite_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(597, 364);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgViewConflictingRows
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(684, 401);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.gvConflictingRows);
            this.Controls.Add(this.btnOverwrite);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "dlgViewConflictingRows";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Conflicting Rows";
            ((ISupportInitialize)(this.gvConflictingRows)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
