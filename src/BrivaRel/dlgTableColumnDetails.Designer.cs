namespace BrivaRel
{
    partial class dlgTableColumnDetails
    {
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.lblColumnName = new System.Windows.Forms.Label();
            this.lblDataType = new System.Windows.Forms.Label();
            this.lblDBColumnNameText = new System.Windows.Forms.Label();
            this.lblColumnDataTypeText = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkIsIdentity = new System.Windows.Forms.CheckBox();
            this.chkIsFormulaColumn = new System.Windows.Forms.CheckBox();
            this.lnkSelectKeys = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtMapToSQL = new System.Windows.Forms.TextBox();
            this.picProFeatureCustomWriteBack = new System.Windows.Forms.PictureBox();
            this.lblMapToSQL = new System.Windows.Forms.Label();
            this.lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            this.grpColumnInfo = new System.Windows.Forms.GroupBox();
            this.lblColumnIsNullableText = new System.Windows.Forms.Label();
            this.lblIsIdentity = new System.Windows.Forms.Label();
            this.lblIsNullable = new System.Windows.Forms.Label();
            this.grpDefaultValue = new System.Windows.Forms.GroupBox();
            this.picProFeatureDefaultValue = new System.Windows.Forms.PictureBox();
            this.txtDefault = new System.Windows.Forms.TextBox();
            this.lblDefaultValue = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureCustomWriteBack)).BeginInit();
            this.grpColumnInfo.SuspendLayout();
            this.grpDefaultValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDefaultValue)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Location = new System.Drawing.Point(282, 494);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 26);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblColumnName
            // 
            this.lblColumnName.AutoSize = true;
            this.lblColumnName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblColumnName.Location = new System.Drawing.Point(24, 18);
            this.lblColumnName.Name = "lblColumnName";
            this.lblColumnName.Size = new System.Drawing.Size(90, 15);
            this.lblColumnName.TabIndex = 0;
            this.lblColumnName.Text = "Column Name:";
            // 
            // lblDataType
            // 
            this.lblDataType.AutoSize = true;
            this.lblDataType.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDataType.Location = new System.Drawing.Point(24, 58);
            this.lblDataType.Name = "lblDataType";
            this.lblDataType.Size = new System.Drawing.Size(69, 15);
            this.lblDataType.TabIndex = 2;
            this.lblDataType.Text = "Data Type:";
            // 
            // lblDBColumnNameText
            // 
            this.lblDBColumnNameText.AutoSize = true;
            this.lblDBColumnNameText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDBColumnNameText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblDBColumnNameText.Location = new System.Drawing.Point(127, 18);
            this.lblDBColumnNameText.Name = "lblDBColumnNameText";
            this.lblDBColumnNameText.Size = new System.Drawing.Size(119, 15);
            this.lblDBColumnNameText.TabIndex = 1;
            this.lblDBColumnNameText.Text = "<DB Column Name>";
            // 
            // lblColumnDataTypeText
            // 
            this.lblColumnDataTypeText.AutoSize = true;
            this.lblColumnDataTypeText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColumnDataTypeText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblColumnDataTypeText.Location = new System.Drawing.Point(127, 58);
            this.lblColumnDataTypeText.Name = "lblColumnDataTypeText";
            this.lblColumnDataTypeText.Size = new System.Drawing.Size(119, 15);
            this.lblColumnDataTypeText.TabIndex = 3;
            this.lblColumnDataTypeText.Text = "<SQL Data Type>";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(388, 494);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 26);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkIsIdentity
            // 
            this.chkIsIdentity.AutoSize = true;
            this.chkIsIdentity.Enabled = false;
            this.chkIsIdentity.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkIsIdentity.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.chkIsIdentity.Location = new System.Drawing.Point(129, 98);
            this.chkIsIdentity.Name = "chkIsIdentity";
            this.chkIsIdentity.Size = new System.Drawing.Size(15, 14);
            this.chkIsIdentity.TabIndex = 5;
            this.chkIsIdentity.UseVisualStyleBackColor = true;
            // 
            // chkIsFormulaColumn
            // 
            this.chkIsFormulaColumn.AutoSize = true;
            this.chkIsFormulaColumn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkIsFormulaColumn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkIsFormulaColumn.Location = new System.Drawing.Point(9, 36);
            this.chkIsFormulaColumn.Name = "chkIsFormulaColumn";
            this.chkIsFormulaColumn.Size = new System.Drawing.Size(126, 19);
            this.chkIsFormulaColumn.TabIndex = 2;
            this.chkIsFormulaColumn.Text = "Is Formula Column";
            this.chkIsFormulaColumn.UseVisualStyleBackColor = true;
            this.chkIsFormulaColumn.CheckedChanged += new System.EventHandler(this.chkIsFormulaColumn_CheckedChanged);
            // 
            // lnkSelectKeys
            // 
            this.lnkSelectKeys.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lnkSelectKeys.AutoSize = true;
            this.lnkSelectKeys.BackColor = System.Drawing.Color.Transparent;
            this.lnkSelectKeys.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkSelectKeys.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.Location = new System.Drawing.Point(146, 469);
            this.lnkSelectKeys.Name = "lnkSelectKeys";
            this.lnkSelectKeys.Size = new System.Drawing.Size(155, 15);
            this.lnkSelectKeys.TabIndex = 7;
            this.lnkSelectKeys.TabStop = true;
            this.lnkSelectKeys.Text = "Select Keys (Optimistic Lock)";
            this.lnkSelectKeys.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectKeys_LinkClicked);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.grpColumnInfo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpDefaultValue, 0, 1);
            this.tableLayoutPanel1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(16, 14);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(482, 449);
            this.tableLayoutPanel1.TabIndex = 101;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.groupBox2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.txtMapToSQL);
            this.groupBox2.Controls.Add(this.picProFeatureCustomWriteBack);
            this.groupBox2.Controls.Add(this.chkIsFormulaColumn);
            this.groupBox2.Controls.Add(this.lblMapToSQL);
            this.groupBox2.Controls.Add(this.lnkInsertParameter);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.groupBox2.ForeColor = System.Drawing.Color.Gray;
            this.groupBox2.Location = new System.Drawing.Point(3, 156);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(476, 182);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Formula Column";
            // 
            // txtMapToSQL
            // 
            this.txtMapToSQL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMapToSQL.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtMapToSQL.Location = new System.Drawing.Point(9, 78);
            this.txtMapToSQL.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.txtMapToSQL.Multiline = true;
            this.txtMapToSQL.Name = "txtMapToSQL";
            this.txtMapToSQL.Size = new System.Drawing.Size(457, 98);
            this.txtMapToSQL.TabIndex = 4;
            this.txtMapToSQL.TextChanged += new System.EventHandler(this.txtMapToSQL_TextChanged);
            // 
            // picProFeatureCustomWriteBack
            // 
            this.picProFeatureCustomWriteBack.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.picProFeatureCustomWriteBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureCustomWriteBack.Image = global::BrivaRel.Properties.Resources.pro_feature_24_v2;
            this.picProFeatureCustomWriteBack.Location = new System.Drawing.Point(416, 35);
            this.picProFeatureCustomWriteBack.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.picProFeatureCustomWriteBack.Name = "picProFeatureCustomWriteBack";
            this.picProFeatureCustomWriteBack.Size = new System.Drawing.Size(50, 22);
            this.picProFeatureCustomWriteBack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picProFeatureCustomWriteBack.TabIndex = 60;
            this.picProFeatureCustomWriteBack.TabStop = false;
            this.picProFeatureCustomWriteBack.Visible = false;
            // 
            // lblMapToSQL
            // 
            this.lblMapToSQL.AutoSize = true;
            this.lblMapToSQL.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblMapToSQL.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMapToSQL.Location = new System.Drawing.Point(6, 58);
            this.lblMapToSQL.Name = "lblMapToSQL";
            this.lblMapToSQL.Size = new System.Drawing.Size(130, 15);
            this.lblMapToSQL.TabIndex = 52;
            this.lblMapToSQL.Text = "Assign Custom Query : ";
            // 
            // lnkInsertParameter
            // 
            this.lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkInsertParameter.AutoSize = true;
            this.lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            this.lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Location = new System.Drawing.Point(143, 59);
            this.lnkInsertParameter.Name = "lnkInsertParameter";
            this.lnkInsertParameter.Size = new System.Drawing.Size(101, 15);
            this.lnkInsertParameter.TabIndex = 32;
            this.lnkInsertParameter.TabStop = true;
            this.lnkInsertParameter.Text = "Insert Parameter";
            this.lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInsertParameter_LinkClicked);
            // 
            // grpColumnInfo
            // 
            this.grpColumnInfo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.grpColumnInfo.Controls.Add(this.lblColumnIsNullableText);
            this.grpColumnInfo.Controls.Add(this.lblIsIdentity);
            this.grpColumnInfo.Controls.Add(this.lblIsNullable);
            this.grpColumnInfo.Controls.Add(this.chkIsIdentity);
            this.grpColumnInfo.Controls.Add(this.lblColumnDataTypeText);
            this.grpColumnInfo.Controls.Add(this.lblColumnName);
            this.grpColumnInfo.Controls.Add(this.lblDataType);
            this.grpColumnInfo.Controls.Add(this.lblDBColumnNameText);
            this.grpColumnInfo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.grpColumnInfo.ForeColor = System.Drawing.Color.Gray;
            this.grpColumnInfo.Location = new System.Drawing.Point(3, 3);
            this.grpColumnInfo.Name = "grpColumnInfo";
            this.grpColumnInfo.Size = new System.Drawing.Size(476, 137);
            this.grpColumnInfo.TabIndex = 6;
            this.grpColumnInfo.TabStop = false;
            this.grpColumnInfo.Text = "Column Information";
            // 
            // lblColumnIsNullableText
            // 
            this.lblColumnIsNullableText.AutoSize = true;
            this.lblColumnIsNullableText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColumnIsNullableText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblColumnIsNullableText.Location = new System.Drawing.Point(127, 38);
            this.lblColumnIsNullableText.Name = "lblColumnIsNullableText";
            this.lblColumnIsNullableText.Size = new System.Drawing.Size(119, 15);
            this.lblColumnIsNullableText.TabIndex = 31;
            this.lblColumnIsNullableText.Text = "<SQL Data Type>";
            // 
            // lblIsIdentity
            // 
            this.lblIsIdentity.AutoSize = true;
            this.lblIsIdentity.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblIsIdentity.Location = new System.Drawing.Point(57, 97);
            this.lblIsIdentity.Name = "lblIsIdentity";
            this.lblIsIdentity.Size = new System.Drawing.Size(59, 15);
            this.lblIsIdentity.TabIndex = 4;
            this.lblIsIdentity.Text = "Is Identity:";
            // 
            // lblIsNullable
            // 
            this.lblIsNullable.AutoSize = true;
            this.lblIsNullable.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblIsNullable.Location = new System.Drawing.Point(57, 38);
            this.lblIsNullable.Name = "lblIsNullable";
            this.lblIsNullable.Size = new System.Drawing.Size(63, 15);
            this.lblIsNullable.TabIndex = 30;
            this.lblIsNullable.Text = "Is Nullable:";
            // 
            // grpDefaultValue
            // 
            this.grpDefaultValue.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.grpDefaultValue.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpDefaultValue.BackColor = System.Drawing.Color.Transparent;
            this.grpDefaultValue.Controls.Add(this.picProFeatureDefaultValue);
            this.grpDefaultValue.Controls.Add(this.txtDefault);
            this.grpDefaultValue.Controls.Add(this.lblDefaultValue);
            this.grpDefaultValue.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDefaultValue.ForeColor = System.Drawing.Color.Gray;
            this.grpDefaultValue.Location = new System.Drawing.Point(3, 146);
            this.grpDefaultValue.Name = "grpDefaultValue";
            this.grpDefaultValue.Size = new System.Drawing.Size(476, 7);
            this.grpDefaultValue.TabIndex = 5;
            this.grpDefaultValue.TabStop = false;
            this.grpDefaultValue.Text = "Default Value";
            // 
            // picProFeatureDefaultValue
            // 
            this.picProFeatureDefaultValue.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.picProFeatureDefaultValue.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureDefaultValue.Image = global::BrivaRel.Properties.Resources.pro_feature_24_v2;
            this.picProFeatureDefaultValue.Location = new System.Drawing.Point(415, 35);
            this.picProFeatureDefaultValue.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.picProFeatureDefaultValue.Name = "picProFeatureDefaultValue";
            this.picProFeatureDefaultValue.Size = new System.Drawing.Size(50, 22);
            this.picProFeatureDefaultValue.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picProFeatureDefaultValue.TabIndex = 59;
            this.picProFeatureDefaultValue.TabStop = false;
            this.picProFeatureDefaultValue.Click += new System.EventHandler(this.picProFeatureDefaultValue_Click);
            // 
            // txtDefault
            // 
            this.txtDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDefault.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtDefault.Location = new System.Drawing.Point(8, 31);
            this.txtDefault.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.txtDefault.Multiline = true;
            this.txtDefault.Name = "txtDefault";
            this.txtDefault.Size = new System.Drawing.Size(457, 98);
            this.txtDefault.TabIndex = 1;
            // 
            // lblDefaultValue
            // 
            this.lblDefaultValue.AutoSize = true;
            this.lblDefaultValue.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblDefaultValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDefaultValue.Location = new System.Drawing.Point(5, 17);
            this.lblDefaultValue.Name = "lblDefaultValue";
            this.lblDefaultValue.Size = new System.Drawing.Size(38, 15);
            this.lblDefaultValue.TabIndex = 0;
            this.lblDefaultValue.Text = "Value";
            // 
            // dlgTableColumnDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(514, 526);
            this.Controls.Add(this.lnkSelectKeys);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgTableColumnDetails";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Table Column Details";
            this.Load += new System.EventHandler(this.dlgTableColumnDetails_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureCustomWriteBack)).EndInit();
            this.grpColumnInfo.ResumeLayout(false);
            this.grpColumnInfo.PerformLayout();
            this.grpDefaultValue.ResumeLayout(false);
            this.grpDefaultValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDefaultValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblColumnName;
        private System.Windows.Forms.Label lblDataType;
        private System.Windows.Forms.Label lblDBColumnNameText;
        private System.Windows.Forms.Label lblColumnDataTypeText;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkIsIdentity;
        private System.Windows.Forms.CheckBox chkIsFormulaColumn;
        private System.Windows.Forms.LinkLabel lnkSelectKeys;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox grpColumnInfo;
        private System.Windows.Forms.Label lblIsNullable;
        private System.Windows.Forms.Label lblIsIdentity;
        private System.Windows.Forms.Label lblColumnIsNullableText;
        private System.Windows.Forms.TextBox txtMapToSQL;
        private System.Windows.Forms.GroupBox grpDefaultValue;
        private System.Windows.Forms.LinkLabel lnkInsertParameter;
        private System.Windows.Forms.Label lblMapToSQL;
        private System.Windows.Forms.TextBox txtDefault;
        private System.Windows.Forms.Label lblDefaultValue;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.PictureBox picProFeatureCustomWriteBack;
        private System.Windows.Forms.PictureBox picProFeatureDefaultValue;
    }
}
