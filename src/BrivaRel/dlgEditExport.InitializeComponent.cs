using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditExport));
            txtRefersTo = new TextBox();
            txtRangeName = new TextBox();
            lblExportName = new Label();
            label1 = new Label();
            txtRangeSheet = new TextBox();
            label2 = new Label();
            btnCancel = new Button();
            btnOk = new Button();
            chkFirstRowIsHeaders = new CheckBox();
            grSettings = new GroupBox();
            chkUpdateAllColumns = new CheckBox();
            chkAllowInsertRows = new CheckBox();
            chkExportAllRows = new CheckBox();
            chkAllowDeleteRows = new CheckBox();
            grSelection = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            grMapping = new GroupBox();
            gvMappings = new DataGridView();
            DatabaseField = new DataGridViewTextBoxColumn();
            DBType = new DataGridViewTextBoxColumn();
            Length = new DataGridViewTextBoxColumn();
            MappedColumn = new DataGridViewComboBoxColumn();
            UpdateForAllRows = new DataGridViewCheckBoxColumn();
            IsKey = new DataGridViewCheckBoxColumn();
            IntegrityCheck = new DataGridViewButtonColumn();
            tableLayoutPanel1 = new TableLayoutPanel();
            label3 = new Label();
            comboTables = new ComboBox();
            label5 = new Label();
            comboDatabases = new ComboBox();
            progressBar = new ProgressBar();
            groupBox1 = new GroupBox();
            picPremiumFeatureConflictDetection = new PictureBox();
            tblpConflictDetection = new TableLayoutPanel();
            comboLastSavedSpreadsheetCol = new ComboBox();
            lblConflictDetectSpreadsheetField = new Label();
            chkEnableConflictDetection = new CheckBox();
            grSettings.SuspendLayout();
            grSelection.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            grMapping.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gvMappings).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picPremiumFeatureConflictDetection).BeginInit();
            tblpConflictDetection.SuspendLayout();
            SuspendLayout();
            // 
            // txtRefersTo
            // 
            txtRefersTo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtRefersTo.Enabled = false;
            txtRefersTo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtRefersTo.Location = new Point(3, 27);
            txtRefersTo.Name = "txtRefersTo";
            txtRefersTo.Size = new Size(692, 22);
            txtRefersTo.TabIndex = 0;
            // 
            // txtRangeName
            // 
            txtRangeName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtRangeName.Location = new Point(3, 27);
            txtRangeName.Name = "txtRangeName";
            txtRangeName.Size = new Size(346, 22);
            txtRangeName.TabIndex = 0;
            // 
            // lblExportName
            // 
            lblExportName.AutoSize = true;
            lblExportName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblExportName.Location = new Point(9, 9);
            lblExportName.Name = "lblExportName";
            lblExportName.Size = new Size(37, 14);
            lblExportName.TabIndex = 0;
            lblExportName.Text = "Name";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(3, 3);
            label1.Name = "label1";
            label1.Size = new Size(52, 14);
            label1.TabIndex = 0;
            label1.Text = "Refers To";
            // 
            // txtRangeSheet
            // 
            txtRangeSheet.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtRangeSheet.Enabled = false;
            txtRangeSheet.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtRangeSheet.Location = new Point(3, 27);
            txtRangeSheet.Name = "txtRangeSheet";
            txtRangeSheet.Size = new Size(692, 22);
            txtRangeSheet.TabIndex = 0;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.Location = new Point(3, 3);
            label2.Name = "label2";
            label2.Size = new Size(38, 14);
            label2.TabIndex = 0;
            label2.Text = "Sheet";
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.Location = new Point(473, 538);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(87, 27);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOk.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnOk.Location = new Point(574, 538);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(87, 27);
            btnOk.TabIndex = 7;
            btnOk.Text = "Ok";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // chkFirstRowIsHeaders
            // 
            chkFirstRowIsHeaders.AutoSize = true;
            chkFirstRowIsHeaders.Checked = true;
            chkFirstRowIsHeaders.CheckState = CheckState.Checked;
            chkFirstRowIsHeaders.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkFirstRowIsHeaders.Location = new Point(7, 12);
            chkFirstRowIsHeaders.Name = "chkFirstRowIsHeaders";
            chkFirstRowIsHeaders.Size = new Size(141, 18);
            chkFirstRowIsHeaders.TabIndex = 0;
            chkFirstRowIsHeaders.Text = "First row is headers";
            chkFirstRowIsHeaders.UseVisualStyleBackColor = true;
            chkFirstRowIsHeaders.CheckedChanged += chkFirstRowIsHeaders_CheckedChanged;
            // 
            // grSettings
            // 
            grSettings.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            grSettings.Controls.Add(chkUpdateAllColumns);
            grSettings.Controls.Add(chkAllowInsertRows);
            grSettings.Controls.Add(chkExportAllRows);
            grSettings.Controls.Add(chkAllowDeleteRows);
            grSettings.Controls.Add(chkFirstRowIsHeaders);
            grSettings.Location = new Point(10, 64);
            grSettings.Name = "grSettings";
            grSettings.Size = new Size(651, 85);
            grSettings.TabIndex = 3;
            grSettings.TabStop = false;
            grSettings.Text = "Settings";
            // 
            // chkUpdateAllColumns
            // 
            chkUpdateAllColumns.AutoSize = true;
            chkUpdateAllColumns.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkUpdateAllColumns.Location = new Point(7, 60);
            chkUpdateAllColumns.Name = "chkUpdateAllColumns";
            chkUpdateAllColumns.Size = new Size(234, 18);
            chkUpdateAllColumns.TabIndex = 3;
            chkUpdateAllColumns.Text = "Update all columns after a successful save";
            chkUpdateAllColumns.UseVisualStyleBackColor = true;
            // 
            // chkAllowInsertRows
            // 
            chkAllowInsertRows.AutoSize = true;
            chkAllowInsertRows.Checked = true;
            chkAllowInsertRows.CheckState = CheckState.Checked;
            chkAllowInsertRows.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkAllowInsertRows.Location = new Point(440, 12);
            chkAllowInsertRows.Name = "chkAllowInsertRows";
            chkAllowInsertRows.Size = new Size(113, 18);
            chkAllowInsertRows.TabIndex = 2;
            chkAllowInsertRows.Text = "Allow insert rows";
            chkAllowInsertRows.UseVisualStyleBackColor = true;
            // 
            // chkExportAllRows
            // 
            chkExportAllRows.AutoSize = true;
            chkExportAllRows.Checked = true;
            chkExportAllRows.CheckState = CheckState.Checked;
            chkExportAllRows.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkExportAllRows.Location = new Point(154, 12);
            chkExportAllRows.Name = "chkExportAllRows";
            chkExportAllRows.Size = new Size(110, 18);
            chkExportAllRows.TabIndex = 1;
            chkExportAllRows.Text = "Export all rows";
            chkExportAllRows.UseVisualStyleBackColor = true;
            // 
            // chkAllowDeleteRows
            // 
            chkAllowDeleteRows.AutoSize = true;
            chkAllowDeleteRows.Checked = true;
            chkAllowDeleteRows.CheckState = CheckState.Checked;
            chkAllowDeleteRows.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkAllowDeleteRows.Location = new Point(303, 12);
            chkAllowDeleteRows.Name = "chkAllowDeleteRows";
            chkAllowDeleteRows.Size = new Size(119, 18);
            chkAllowDeleteRows.TabIndex = 2;
            chkAllowDeleteRows.Text = "Allow delete rows";
            chkAllowDeleteRows.UseVisualStyleBackColor = true;
            // 
            // grSelection
            // 
            grSelection.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            grSelection.Controls.Add(tableLayoutPanel2);
            grSelection.Location = new Point(11, 156);
            grSelection.Name = "grSelection";
            grSelection.Size = new Size(650, 57);
            grSelection.TabIndex = 6;
            grSelection.TabStop = false;
            grSelection.Text = "Refers To Worksheet Range";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel2.BackColor = Color.Transparent;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(txtRefersTo, 0, 1);
            tableLayoutPanel2.Controls.Add(label1, 0, 0);
            tableLayoutPanel2.Controls.Add(label2, 1, 0);
            tableLayoutPanel2.Controls.Add(txtRangeSheet, 1, 1);
            tableLayoutPanel2.Location = new Point(7, 18);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(696, 54);
            tableLayoutPanel2.TabIndex = 0;
            // 
            // grMapping
            // 
            grMapping.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grMapping.Controls.Add(gvMappings);
            grMapping.Controls.Add(tableLayoutPanel1);
            grMapping.Location = new Point(11, 219);
            grMapping.Name = "grMapping";
            grMapping.Size = new Size(653, 313);
            grMapping.TabIndex = 5;
            grMapping.TabStop = false;
            grMapping.Text = "Mapping";
            // 
            // gvMappings
            // 
            gvMappings.AllowUserToAddRows = false;
            gvMappings.AllowUserToDeleteRows = false;
            gvMappings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gvMappings.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gvMappings.BackgroundColor = Color.White;
            gvMappings.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            gvMappings.ColumnHeadersHeight = 25;
            gvMappings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            gvMappings.Columns.AddRange(new DataGridViewColumn[] { DatabaseField, DBType, Length, MappedColumn, UpdateForAllRows, IsKey, IntegrityCheck });
            gvMappings.EditMode = DataGridViewEditMode.EditOnEnter;
            gvMappings.GridColor = SystemColors.ControlLight;
            gvMappings.Location = new Point(7, 71);
            gvMappings.Name = "gvMappings";
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.DarkGray;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.Padding = new Padding(2, 0, 3, 0);
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            gvMappings.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            gvMappings.RowHeadersVisible = false;
            gvMappings.RowHeadersWidth = 26;
            gvMappings.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            gvMappings.RowTemplate.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            gvMappings.RowTemplate.Height = 20;
            gvMappings.SelectionMode = DataGridViewSelectionMode.CellSelect;
            gvMappings.ShowEditingIcon = false;
            gvMappings.Size = new Size(639, 232);
            gvMappings.TabIndex = 1;
            gvMappings.DataError += gvMappings_DataError;
            // 
            // DatabaseField
            // 
            DatabaseField.FillWeight = 50F;
            DatabaseField.HeaderText = "Database";
            DatabaseField.Name = "DatabaseField";
            DatabaseField.ReadOnly = true;
            // 
            // DBType
            // 
            DBType.FillWeight = 30F;
            DBType.HeaderText = "Type";
            DBType.Name = "DBType";
            DBType.ReadOnly = true;
            // 
            // Length
            // 
            Length.FillWeight = 20F;
            Length.HeaderText = "Length";
            Length.Name = "Length";
            Length.ReadOnly = true;
            // 
            // MappedColumn
            // 
            MappedColumn.FillWeight = 70F;
            MappedColumn.FlatStyle = FlatStyle.Popup;
            MappedColumn.HeaderText = "Worksheet field";
            MappedColumn.Name = "MappedColumn";
            // 
            // UpdateForAllRows
            // 
            UpdateForAllRows.HeaderText = "All rows";
            UpdateForAllRows.Name = "UpdateForAllRows";
            UpdateForAllRows.ToolTipText = "Update for all rows (including an update for null values) not only different values";
            // 
            // IsKey
            // 
            IsKey.HeaderText = "Key";
            IsKey.Name = "IsKey";
            // 
            // IntegrityCheck
            // 
            IntegrityCheck.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            IntegrityCheck.FillWeight = 80F;
            IntegrityCheck.FlatStyle = FlatStyle.Popup;
            IntegrityCheck.HeaderText = "Conflict detection field";
            IntegrityCheck.Name = "IntegrityCheck";
            IntegrityCheck.Text = "Integrity";
            IntegrityCheck.Width = 150;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.BackColor = Color.Transparent;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(label3, 0, 0);
            tableLayoutPanel1.Controls.Add(comboTables, 0, 1);
            tableLayoutPanel1.Controls.Add(label5, 1, 0);
            tableLayoutPanel1.Controls.Add(comboDatabases, 1, 1);
            tableLayoutPanel1.Location = new Point(7, 18);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(639, 50);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label3.AutoSize = true;
            label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label3.Location = new Point(3, 1);
            label3.Name = "label3";
            label3.Size = new Size(31, 14);
            label3.TabIndex = 0;
            label3.Text = "Table";
            // 
            // comboTables
            // 
            comboTables.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            comboTables.DropDownStyle = ComboBoxStyle.DropDownList;
            comboTables.FlatStyle = FlatStyle.Popup;
            comboTables.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            comboTables.FormattingEnabled = true;
            comboTables.Location = new Point(3, 25);
            comboTables.Name = "comboTables";
            comboTables.Size = new Size(313, 22);
            comboTables.TabIndex = 1;
            comboTables.SelectedIndexChanged += comboTables_SelectedIndexChanged;
            // 
            // label5
            // 
            label5.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label5.AutoSize = true;
            label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label5.Location = new Point(322, 1);
            label5.Name = "label5";
            label5.Size = new Size(53, 14);
            label5.TabIndex = 0;
            label5.Text = "Database";
            // 
            // comboDatabases
            // 
            comboDatabases.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            comboDatabases.DropDownStyle = ComboBoxStyle.DropDownList;
            comboDatabases.FlatStyle = FlatStyle.Popup;
            comboDatabases.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            comboDatabases.FormattingEnabled = true;
            comboDatabases.Location = new Point(322, 25);
            comboDatabases.Name = "comboDatabases";
            comboDatabases.Size = new Size(314, 22);
            comboDatabases.TabIndex = 1;
            comboDatabases.SelectedIndexChanged += comboDatabases_SelectedIndexChanged;
            // 
            // progressBar
            // 
            progressBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Cursor = Cursors.AppStarting;
            progressBar.Location = new Point(10, 546);
            progressBar.MarqueeAnimationSpeed = 30;
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(348, 11);
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.TabIndex = 0;
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Controls.Add(picPremiumFeatureConflictDetection);
            groupBox1.Controls.Add(tblpConflictDetection);
            groupBox1.Controls.Add(chkEnableConflictDetection);
            groupBox1.Location = new Point(11, 4);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(650, 54);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            groupBox1.Text = "Conflict detection";
            // 
            // picPremiumFeatureConflictDetection
            // 
            picPremiumFeatureConflictDetection.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            picPremiumFeatureConflictDetection.Cursor = Cursors.Hand;
            picPremiumFeatureConflictDetection.Image = (Image)resources.GetObject("picPremiumFeatureConflictDetection.Image");
            picPremiumFeatureConflictDetection.Location = new Point(576, 13);
            picPremiumFeatureConflictDetection.Margin = new Padding(9, 8, 9, 8);
            picPremiumFeatureConflictDetection.Name = "picPremiumFeatureConflictDetection";
            picPremiumFeatureConflictDetection.Size = new Size(61, 34);
            picPremiumFeatureConflictDetection.SizeMode = PictureBoxSizeMode.StretchImage;
            picPremiumFeatureConflictDetection.TabIndex = 4;
            picPremiumFeatureConflictDetection.TabStop = false;
            picPremiumFeatureConflictDetection.Click += picPremiumFeatureConflictDetection_Click;
            // 
            // tblpConflictDetection
            // 
            tblpConflictDetection.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tblpConflictDetection.BackColor = Color.Transparent;
            tblpConflictDetection.ColumnCount = 2;
            tblpConflictDetection.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tblpConflictDetection.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tblpConflictDetection.Controls.Add(comboLastSavedSpreadsheetCol, 1, 1);
            tblpConflictDetection.Controls.Add(lblConflictDetectSpreadsheetField, 1, 0);
            tblpConflictDetection.Location = new Point(7, 18);
            tblpConflictDetection.Name = "tblpConflictDetection";
            tblpConflictDetection.RowCount = 2;
            tblpConflictDetection.RowStyles.Add(new RowStyle());
            tblpConflictDetection.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tblpConflictDetection.Size = new Size(558, 34);
            tblpConflictDetection.TabIndex = 0;
            // 
            // comboLastSavedSpreadsheetCol
            // 
            comboLastSavedSpreadsheetCol.DropDownStyle = ComboBoxStyle.DropDownList;
            comboLastSavedSpreadsheetCol.Enabled = false;
            comboLastSavedSpreadsheetCol.FlatStyle = FlatStyle.Popup;
            comboLastSavedSpreadsheetCol.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            comboLastSavedSpreadsheetCol.FormattingEnabled = true;
            comboLastSavedSpreadsheetCol.Location = new Point(282, 7);
            comboLastSavedSpreadsheetCol.Name = "comboLastSavedSpreadsheetCol";
            comboLastSavedSpreadsheetCol.Size = new Size(273, 22);
            comboLastSavedSpreadsheetCol.TabIndex = 1;
            // 
            // lblConflictDetectSpreadsheetField
            // 
            lblConflictDetectSpreadsheetField.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lblConflictDetectSpreadsheetField.AutoSize = true;
            lblConflictDetectSpreadsheetField.Enabled = false;
            lblConflictDetectSpreadsheetField.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblConflictDetectSpreadsheetField.Location = new Point(282, 1);
            lblConflictDetectSpreadsheetField.Name = "lblConflictDetectSpreadsheetField";
            lblConflictDetectSpreadsheetField.Size = new Size(168, 14);
            lblConflictDetectSpreadsheetField.TabIndex = 0;
            lblConflictDetectSpreadsheetField.Text = "Last saved spreadsheet column";
            // 
            // chkEnableConflictDetection
            // 
            chkEnableConflictDetection.AutoSize = true;
            chkEnableConflictDetection.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkEnableConflictDetection.Location = new Point(7, 19);
            chkEnableConflictDetection.Name = "chkEnableConflictDetection";
            chkEnableConflictDetection.Size = new Size(130, 18);
            chkEnableConflictDetection.TabIndex = 0;
            chkEnableConflictDetection.Text = "Enable and disable";
            chkEnableConflictDetection.UseVisualStyleBackColor = true;
            chkEnableConflictDetection.CheckedChanged += chkEnableConflictDetection_CheckedChanged;
            // 
            // dlgEditExport
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            CancelButton = btnCancel;
            ClientSize = new Size(672, 573);
            Controls.Add(groupBox1);
            Controls.Add(grSelection);
            Controls.Add(progressBar);
            Controls.Add(grMapping);
            Controls.Add(txtRangeName);
            Controls.Add(btnOk);
            Controls.Add(lblExportName);
            Controls.Add(btnCancel);
            Controls.Add(grSettings);
            Name = "dlgEditExport";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Database synchronization";
            FormClosed += dlgEditExport_FormClosed;
            Load += dlgSelectRange_Load;
            grSettings.ResumeLayout(false);
            grSettings.PerformLayout();
            grSelection.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            grMapping.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gvMappings).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picPremiumFeatureConflictDetection).EndInit();
            tblpConflictDetection.ResumeLayout(false);
            tblpConflictDetection.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
