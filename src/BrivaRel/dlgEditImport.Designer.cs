using System;
using System.Windows.Forms;
using System.Drawing;
namespace BrivaRel
{
    partial class dlgEditImport
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditImport));
            this.imglstNodes = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.imagelstButtons = new System.Windows.Forms.ImageList(this.components);
            this.chkInsertHeaders = new System.Windows.Forms.CheckBox();
            this.numericMinimumNumberOfReturnedRows = new System.Windows.Forms.NumericUpDown();
            this.lblMinimumRows = new System.Windows.Forms.Label();
            this.chkIsEnabled = new System.Windows.Forms.CheckBox();
            this.txtInsertIntoCell = new System.Windows.Forms.TextBox();
            this.lblInsertIntoCell = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.chkClearImportRows = new System.Windows.Forms.CheckBox();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.txtSQLQuery = new System.Windows.Forms.TextBox();
            this.gridResults = new System.Windows.Forms.DataGridView();
            this.btnExecute = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.txtFormulaRows = new System.Windows.Forms.TextBox();
            this.lblFormulaRows = new System.Windows.Forms.Label();
            this.grSettings = new System.Windows.Forms.GroupBox();
            this.chkAutoSizeExcelTable = new System.Windows.Forms.CheckBox();
            this.lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinimumNumberOfReturnedRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridResults)).BeginInit();
            this.grSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // imglstNodes
            // 
            this.imglstNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstNodes.ImageStream")));
            this.imglstNodes.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstNodes.Images.SetKeyName(0, "folder.ico");
            this.imglstNodes.Images.SetKeyName(1, "spreadsheet.ico");
            this.imglstNodes.Images.SetKeyName(2, "_filter.ico");
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(554, 704);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(114, 30);
            this.btnOk.TabIndex = 11;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(770, 704);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(89, 30);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.progressBar.Location = new System.Drawing.Point(12, 747);
            this.progressBar.MarqueeAnimationSpeed = 25;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(849, 14);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 0;
            this.progressBar.Visible = false;
            // 
            // imagelstButtons
            // 
            this.imagelstButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagelstButtons.ImageStream")));
            this.imagelstButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imagelstButtons.Images.SetKeyName(0, "play-arrow.png");
            this.imagelstButtons.Images.SetKeyName(1, "stop-button.png");
            // 
            // chkInsertHeaders
            // 
            this.chkInsertHeaders.AutoSize = true;
            this.chkInsertHeaders.Checked = true;
            this.chkInsertHeaders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInsertHeaders.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkInsertHeaders.Location = new System.Drawing.Point(16, 21);
            this.chkInsertHeaders.Name = "chkInsertHeaders";
            this.chkInsertHeaders.Size = new System.Drawing.Size(99, 19);
            this.chkInsertHeaders.TabIndex = 7;
            this.chkInsertHeaders.Text = "Insert Headers";
            this.chkInsertHeaders.UseVisualStyleBackColor = true;
            // 
            // numericMinimumNumberOfReturnedRows
            // 
            this.numericMinimumNumberOfReturnedRows.Enabled = false;
            this.numericMinimumNumberOfReturnedRows.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericMinimumNumberOfReturnedRows.Location = new System.Drawing.Point(177, 49);
            this.numericMinimumNumberOfReturnedRows.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericMinimumNumberOfReturnedRows.Name = "numericMinimumNumberOfReturnedRows";
            this.numericMinimumNumberOfReturnedRows.Size = new System.Drawing.Size(110, 23);
            this.numericMinimumNumberOfReturnedRows.TabIndex = 10;
            this.numericMinimumNumberOfReturnedRows.ThousandsSeparator = true;
            // 
            // lblMinimumRows
            // 
            this.lblMinimumRows.AutoSize = true;
            this.lblMinimumRows.Enabled = false;
            this.lblMinimumRows.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMinimumRows.Location = new System.Drawing.Point(16, 52);
            this.lblMinimumRows.Name = "lblMinimumRows";
            this.lblMinimumRows.Size = new System.Drawing.Size(144, 15);
            this.lblMinimumRows.TabIndex = 9;
            this.lblMinimumRows.Text = "Minimum rows to return:";
            // 
            // chkIsEnabled
            // 
            this.chkIsEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Bottom)));
            this.chkIsEnabled.AutoSize = true;
            this.chkIsEnabled.Checked = true;
            this.chkIsEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsEnabled.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkIsEnabled.Location = new System.Drawing.Point(554, 40);
            this.chkIsEnabled.Name = "chkIsEnabled";
            this.chkIsEnabled.Size = new System.Drawing.Size(71, 19);
            this.chkIsEnabled.TabIndex = 6;
            this.chkIsEnabled.Text = "Enabled";
            this.chkIsEnabled.UseVisualStyleBackColor = true;
            this.chkIsEnabled.Visible = false;
            // 
            // txtInsertIntoCell
            // 
            this.txtInsertIntoCell.Enabled = false;
            this.txtInsertIntoCell.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtInsertIntoCell.Location = new System.Drawing.Point(167, 71);
            this.txtInsertIntoCell.Name = "txtInsertIntoCell";
            this.txtInsertIntoCell.Size = new System.Drawing.Size(358, 23);
            this.txtInsertIntoCell.TabIndex = 5;
            // 
            // lblInsertIntoCell
            // 
            this.lblInsertIntoCell.AutoSize = true;
            this.lblInsertIntoCell.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInsertIntoCell.Location = new System.Drawing.Point(11, 74);
            this.lblInsertIntoCell.Name = "lblInsertIntoCell";
            this.lblInsertIntoCell.Size = new System.Drawing.Size(151, 15);
            this.lblInsertIntoCell.TabIndex = 4;
            this.lblInsertIntoCell.Text = "Insert SQL query results @";
            // 
            // txtName
            // 
            this.txtName.Font = new System.Drawing.Font("Calibri", 11F);
            this.txtName.Location = new System.Drawing.Point(167, 11);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(358, 23);
            this.txtName.TabIndex = 1;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("Calibri", 11F);
            this.lblName.Location = new System.Drawing.Point(11, 14);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(147, 15);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "SQL query table name:";
            // 
            // chkClearImportRows
            // 
            this.chkClearImportRows.AutoSize = true;
            this.chkClearImportRows.Checked = true;
            this.chkClearImportRows.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClearImportRows.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkClearImportRows.Location = new System.Drawing.Point(324, 21);
            this.chkClearImportRows.Name = "chkClearImportRows";
            this.chkClearImportRows.Size = new System.Drawing.Size(129, 19);
            this.chkClearImportRows.TabIndex = 8;
            this.chkClearImportRows.Text = "Clear before insert";
            this.chkClearImportRows.UseVisualStyleBackColor = true;
            this.chkClearImportRows.CheckedChanged += new System.EventHandler(this.chkClearImportRows_CheckedChanged);
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.splitContainer.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.splitContainer.Location = new System.Drawing.Point(14, 146);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.txtSQLQuery);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.gridResults);
            this.splitContainer.Size = new System.Drawing.Size(845, 418);
            this.splitContainer.SplitterDistance = 283;
            this.splitContainer.TabIndex = 14;
            // 
            // txtSQLQuery
            // 
            this.txtSQLQuery.AcceptsReturn = true;
            this.txtSQLQuery.AcceptsTab = true;
            this.txtSQLQuery.AllowDrop = true;
            this.txtSQLQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLQuery.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSQLQuery.Location = new System.Drawing.Point(72, 5);
            this.txtSQLQuery.Multiline = true;
            this.txtSQLQuery.Name = "txtSQLQuery";
            this.txtSQLQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSQLQuery.Size = new System.Drawing.Size(770, 274);
            this.txtSQLQuery.TabIndex = 11;
            // 
            // gridResults
            // 
            this.gridResults.AllowUserToAddRows = false;
            this.gridResults.AllowUserToDeleteRows = false;
            this.gridResults.AllowUserToResizeRows = false;
            this.gridResults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.gridResults.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridResults.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.gridResults.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.gridResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridResults.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridResults.Location = new System.Drawing.Point(30, 3);
            this.gridResults.Name = "gridResults";
            this.gridResults.ReadOnly = true;
            this.gridResults.Size = new System.Drawing.Size(812, 130);
            this.gridResults.TabIndex = 1;
            this.gridResults.VirtualMode = true;
            // 
            // btnExecute
            // 
            this.btnExecute.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExecute.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExecute.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnExecute.ImageKey = "play-arrow.png";
            this.btnExecute.ImageList = this.imagelstButtons;
            this.btnExecute.Location = new System.Drawing.Point(635, 9);
            this.btnExecute.Name = "btnExecute";
            this.btnExecute.Size = new System.Drawing.Size(106, 44);
            this.btnExecute.TabIndex = 2;
            this.btnExecute.Text = "Execute SQL";
            this.btnExecute.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new System.EventHandler(this.btnExecute_Click);
            // 
            // btnStop
            // 
            this.btnStop.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnStop.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStop.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnStop.ImageKey = "stop-button.png";
            this.btnStop.ImageList = this.imagelstButtons;
            this.btnStop.Location = new System.Drawing.Point(747, 9);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(106, 44);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop";
            this.btnStop.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // txtFormulaRows
            // 
            this.txtFormulaRows.Enabled = false;
            this.txtFormulaRows.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFormulaRows.Location = new System.Drawing.Point(115, 78);
            this.txtFormulaRows.Name = "txtFormulaRows";
            this.txtFormulaRows.Size = new System.Drawing.Size(172, 23);
            this.txtFormulaRows.TabIndex = 12;
            // 
            // lblFormulaRows
            // 
            this.lblFormulaRows.AutoSize = true;
            this.lblFormulaRows.Enabled = false;
            this.lblFormulaRows.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFormulaRows.Location = new System.Drawing.Point(16, 81);
            this.lblFormulaRows.Name = "lblFormulaRows";
            this.lblFormulaRows.Size = new System.Drawing.Size(93, 15);
            this.lblFormulaRows.TabIndex = 13;
            this.lblFormulaRows.Text = "Formula rows:";
            // 
            // grSettings
            // 
            this.grSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Bottom)));
            this.grSettings.Controls.Add(this.chkAutoSizeExcelTable);
            this.grSettings.Controls.Add(this.numericMinimumNumberOfReturnedRows);
            this.grSettings.Controls.Add(this.chkInsertHeaders);
            this.grSettings.Controls.Add(this.txtFormulaRows);
            this.grSettings.Controls.Add(this.chkClearImportRows);
            this.grSettings.Controls.Add(this.lblFormulaRows);
            this.grSettings.Controls.Add(this.lblMinimumRows);
            this.grSettings.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grSettings.Location = new System.Drawing.Point(554, 98);
            this.grSettings.Name = "grSettings";
            this.grSettings.Size = new System.Drawing.Size(305, 110);
            this.grSettings.TabIndex = 15;
            this.grSettings.TabStop = false;
            this.grSettings.Text = "Settings";
            // 
            // chkAutoSizeExcelTable
            // 
            this.chkAutoSizeExcelTable.AutoSize = true;
            this.chkAutoSizeExcelTable.Checked = true;
            this.chkAutoSizeExcelTable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoSizeExcelTable.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAutoSizeExcelTable.Location = new System.Drawing.Point(16, 104);
            this.chkAutoSizeExcelTable.Name = "chkAutoSizeExcelTable";
            this.chkAutoSizeExcelTable.Size = new System.Drawing.Size(276, 19);
            this.chkAutoSizeExcelTable.TabIndex = 14;
            this.chkAutoSizeExcelTable.Text = "Expand Excel table when rows are inserted";
            this.chkAutoSizeExcelTable.UseVisualStyleBackColor = true;
            // 
            // lnkInsertParameter
            // 
            this.lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkInsertParameter.AutoSize = true;
            this.lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            this.lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Font = new System.Drawing.Font("Calibri", 9F);
            this.lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Location = new System.Drawing.Point(219, 712);
            this.lnkInsertParameter.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lnkInsertParameter.Name = "lnkInsertParameter";
            this.lnkInsertParameter.Size = new System.Drawing.Size(313, 14);
            this.lnkInsertParameter.TabIndex = 18;
            this.lnkInsertParameter.TabStop = true;
            this.lnkInsertParameter.Text = "Insert parameter placeholder             (WHERE date=\'@CELL_START_DATE\')";
            this.lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInsertParameter_LinkClicked);
            // 
            // dlgEditImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(873, 800);
            this.Controls.Add(this.lnkInsertParameter);
            this.Controls.Add(this.grSettings);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnExecute);
            this.Controls.Add(this.txtInsertIntoCell);
            this.Controls.Add(this.lblInsertIntoCell);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.chkIsEnabled);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Name = "dlgEditImport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SQL Export";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.dlgEditImport_FormClosed);
            this.Load += new System.EventHandler(this.dlgEditImport_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericMinimumNumberOfReturnedRows)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridResults)).EndInit();
            this.grSettings.ResumeLayout(false);
            this.grSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ImageList imglstNodes;
        private Button btnOk;
        private Button btnCancel;
        private ProgressBar progressBar;
        private CheckBox chkIsEnabled;
        private TextBox txtInsertIntoCell;
        private Label lblInsertIntoCell;
        private TextBox txtName;
        private Label lblName;
        private ImageList imagelstButtons;
        private NumericUpDown numericMinimumNumberOfReturnedRows;
        private Label lblMinimumRows;
        private CheckBox chkInsertHeaders;
        private CheckBox chkClearImportRows;
        private SplitContainer splitContainer;
        private TextBox txtSQLQuery;
        private DataGridView gridResults;
        private Button btnExecute;
        private Button btnStop;
        private TextBox txtFormulaRows;
        private Label lblFormulaRows;
        private GroupBox grSettings;
        private CheckBox chkAutoSizeExcelTable;
        private LinkLabel lnkInsertParameter;
    }
}
