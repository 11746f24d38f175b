namespace BrivaRel
{
    partial class dlgDocSettings
    {
        private System.ComponentModel.IContainer components = null;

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
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkSaveFileAfterSubmitToDatabase = new System.Windows.Forms.CheckBox();
            this.chkScrollToTop = new System.Windows.Forms.CheckBox();
            this.chkRefreshImportDataAfterSave = new System.Windows.Forms.CheckBox();
            this.chkConfirmSubmit = new System.Windows.Forms.CheckBox();
            this.chkSubmitDataWhenSavingDocument = new System.Windows.Forms.CheckBox();
            this.chkRefreshImportDataWHenWorkbookIsOpened = new System.Windows.Forms.CheckBox();
            this.grpImportSettings = new System.Windows.Forms.GroupBox();
            this.grpSaveToDatabase = new System.Windows.Forms.GroupBox();
            this.chkRefreshAll = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.grpOtherSettings = new System.Windows.Forms.GroupBox();
            this.chkAllowEditorsSaveToSharePoint = new System.Windows.Forms.CheckBox();
            this.chkUseLegacyEncryption = new System.Windows.Forms.CheckBox();
            this.btnAfterSaveSQL = new System.Windows.Forms.Button();
            this.chkReplaceNullWithZeros = new System.Windows.Forms.CheckBox();
            this.txtNULLIdentifier = new System.Windows.Forms.TextBox();
            this.lblNULLIdentifier = new System.Windows.Forms.Label();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.lblDocumentProtectionPwd = new System.Windows.Forms.Label();
            this.grpDesignModeSettings = new System.Windows.Forms.GroupBox();
            this.chkShowAdvancedSetup = new System.Windows.Forms.CheckBox();
            this.txtDesignerPassword = new System.Windows.Forms.TextBox();
            this.lblDesignerPwd = new System.Windows.Forms.Label();
            this.grpImportSettings.SuspendLayout();
            this.grpSaveToDatabase.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.grpOtherSettings.SuspendLayout();
            this.grpDesignModeSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(383, 660);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(88, 28);
            this.btnOk.TabIndex = 13;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(477, 660);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(92, 28);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkSaveFileAfterSubmitToDatabase
            // 
            this.chkSaveFileAfterSubmitToDatabase.AutoSize = true;
            this.chkSaveFileAfterSubmitToDatabase.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkSaveFileAfterSubmitToDatabase.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSaveFileAfterSubmitToDatabase.Location = new System.Drawing.Point(19, 115);
            this.chkSaveFileAfterSubmitToDatabase.Name = "chkSaveFileAfterSubmitToDatabase";
            this.chkSaveFileAfterSubmitToDatabase.Size = new System.Drawing.Size(468, 21);
            this.chkSaveFileAfterSubmitToDatabase.TabIndex = 32;
            this.chkSaveFileAfterSubmitToDatabase.Text = "Save document after data is saved to database (needed for Offline Sync)";
            this.chkSaveFileAfterSubmitToDatabase.UseVisualStyleBackColor = true;
            // 
            // chkScrollToTop
            // 
            this.chkScrollToTop.AutoSize = true;
            this.chkScrollToTop.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkScrollToTop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkScrollToTop.Location = new System.Drawing.Point(19, 87);
            this.chkScrollToTop.Name = "chkScrollToTop";
            this.chkScrollToTop.Size = new System.Drawing.Size(232, 21);
            this.chkScrollToTop.TabIndex = 34;
            this.chkScrollToTop.Text = "Scroll back to top after refresh";
            this.chkScrollToTop.UseVisualStyleBackColor = true;
            // 
            // chkRefreshImportDataAfterSave
            // 
            this.chkRefreshImportDataAfterSave.AutoSize = true;
            this.chkRefreshImportDataAfterSave.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkRefreshImportDataAfterSave.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRefreshImportDataAfterSave.Location = new System.Drawing.Point(19, 59);
            this.chkRefreshImportDataAfterSave.Name = "chkRefreshImportDataAfterSave";
            this.chkRefreshImportDataAfterSave.Size = new System.Drawing.Size(312, 21);
            this.chkRefreshImportDataAfterSave.TabIndex = 33;
            this.chkRefreshImportDataAfterSave.Text = "Refresh import data after save to database";
            this.chkRefreshImportDataAfterSave.UseVisualStyleBackColor = true;
            // 
            // chkConfirmSubmit
            // 
            this.chkConfirmSubmit.AutoSize = true;
            this.chkConfirmSubmit.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkConfirmSubmit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkConfirmSubmit.Location = new System.Drawing.Point(19, 143);
            this.chkConfirmSubmit.Name = "chkConfirmSubmit";
            this.chkConfirmSubmit.Size = new System.Drawing.Size(277, 21);
            this.chkConfirmSubmit.TabIndex = 38;
            this.chkConfirmSubmit.Text = "Display dialog to confirm submit data";
            this.chkConfirmSubmit.UseVisualStyleBackColor = true;
            // 
            // chkSubmitDataWhenSavingDocument
            // 
            this.chkSubmitDataWhenSavingDocument.AutoSize = true;
            this.chkSubmitDataWhenSavingDocument.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkSubmitDataWhenSavingDocument.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSubmitDataWhenSavingDocument.Location = new System.Drawing.Point(19, 31);
            this.chkSubmitDataWhenSavingDocument.Name = "chkSubmitDataWhenSavingDocument";
            this.chkSubmitDataWhenSavingDocument.Size = new System.Drawing.Size(401, 21);
            this.chkSubmitDataWhenSavingDocument.TabIndex = 39;
            this.chkSubmitDataWhenSavingDocument.Text = "Submit data to database when saving document";
            this.chkSubmitDataWhenSavingDocument.UseVisualStyleBackColor = true;
            // 
            // chkRefreshImportDataWHenWorkbookIsOpened
            // 
            this.chkRefreshImportDataWHenWorkbookIsOpened.AutoSize = true;
            this.chkRefreshImportDataWHenWorkbookIsOpened.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkRefreshImportDataWHenWorkbookIsOpened.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRefreshImportDataWHenWorkbookIsOpened.Location = new System.Drawing.Point(19, 31);
            this.chkRefreshImportDataWHenWorkbookIsOpened.Name = "chkRefreshImportDataWHenWorkbookIsOpened";
            this.chkRefreshImportDataWHenWorkbookIsOpened.Size = new System.Drawing.Size(315, 21);
            this.chkRefreshImportDataWHenWorkbookIsOpened.TabIndex = 40;
            this.chkRefreshImportDataWHenWorkbookIsOpened.Text = "Refresh import data when workbook is opened";
            this.chkRefreshImportDataWHenWorkbookIsOpened.UseVisualStyleBackColor = true;
            // 
            // grpImportSettings
            // 
            this.grpImportSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpImportSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpImportSettings.Controls.Add(this.chkRefreshImportDataWHenWorkbookIsOpened);
            this.grpImportSettings.Controls.Add(this.chkRefreshImportDataAfterSave);
            this.grpImportSettings.Controls.Add(this.chkScrollToTop);
            this.grpImportSettings.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpImportSettings.ForeColor = System.Drawing.Color.Gray;
            this.grpImportSettings.Location = new System.Drawing.Point(3, 3);
            this.grpImportSettings.Name = "grpImportSettings";
            this.grpImportSettings.Size = new System.Drawing.Size(560, 115);
            this.grpImportSettings.TabIndex = 42;
            this.grpImportSettings.TabStop = false;
            this.grpImportSettings.Text = "Import settings";
            // 
            // grpSaveToDatabase
            // 
            this.grpSaveToDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSaveToDatabase.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSaveToDatabase.Controls.Add(this.chkRefreshAll);
            this.grpSaveToDatabase.Controls.Add(this.chkSubmitDataWhenSavingDocument);
            this.grpSaveToDatabase.Controls.Add(this.chkConfirmSubmit);
            this.grpSaveToDatabase.Controls.Add(this.chkSaveFileAfterSubmitToDatabase);
            this.grpSaveToDatabase.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpSaveToDatabase.ForeColor = System.Drawing.Color.Gray;
            this.grpSaveToDatabase.Location = new System.Drawing.Point(3, 124);
            this.grpSaveToDatabase.Name = "grpSaveToDatabase";
            this.grpSaveToDatabase.Size = new System.Drawing.Size(560, 200);
            this.grpSaveToDatabase.TabIndex = 43;
            this.grpSaveToDatabase.TabStop = false;
            this.grpSaveToDatabase.Text = "Save to database settings";
            // 
            // chkRefreshAll
            // 
            this.chkRefreshAll.AutoSize = true;
            this.chkRefreshAll.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkRefreshAll.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRefreshAll.Location = new System.Drawing.Point(19, 59);
            this.chkRefreshAll.Name = "chkRefreshAll";
            this.chkRefreshAll.Size = new System.Drawing.Size(303, 21);
            this.chkRefreshAll.TabIndex = 40;
            this.chkRefreshAll.Text = "Call Excel.RefreshAll to refresh all pulled data";
            this.chkRefreshAll.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.grpImportSettings, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpSaveToDatabase, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.grpOtherSettings, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.grpDesignModeSettings, 0, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(566, 655);
            this.tableLayoutPanel1.TabIndex = 44;
            // 
            // grpOtherSettings
            // 
            this.grpOtherSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpOtherSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpOtherSettings.Controls.Add(this.chkAllowEditorsSaveToSharePoint);
            this.grpOtherSettings.Controls.Add(this.chkUseLegacyEncryption);
            this.grpOtherSettings.Controls.Add(this.btnAfterSaveSQL);
            this.grpOtherSettings.Controls.Add(this.chkReplaceNullWithZeros);
            this.grpOtherSettings.Controls.Add(this.txtNULLIdentifier);
            this.grpOtherSettings.Controls.Add(this.lblNULLIdentifier);
            this.grpOtherSettings.Controls.Add(this.txtPwd);
            this.grpOtherSettings.Controls.Add(this.lblDocumentProtectionPwd);
            this.grpOtherSettings.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpOtherSettings.ForeColor = System.Drawing.Color.Gray;
            this.grpOtherSettings.Location = new System.Drawing.Point(3, 333);
            this.grpOtherSettings.Name = "grpOtherSettings";
            this.grpOtherSettings.Size = new System.Drawing.Size(560, 232);
            this.grpOtherSettings.TabIndex = 0;
            this.grpOtherSettings.TabStop = false;
            this.grpOtherSettings.Text = "Other settings";
            // 
            // chkAllowEditorsSaveToSharePoint
            // 
            this.chkAllowEditorsSaveToSharePoint.AutoSize = true;
            this.chkAllowEditorsSaveToSharePoint.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkAllowEditorsSaveToSharePoint.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkAllowEditorsSaveToSharePoint.Location = new System.Drawing.Point(19, 27);
            this.chkAllowEditorsSaveToSharePoint.Name = "chkAllowEditorsSaveToSharePoint";
            this.chkAllowEditorsSaveToSharePoint.Size = new System.Drawing.Size(442, 21);
            this.chkAllowEditorsSaveToSharePoint.TabIndex = 21;
            this.chkAllowEditorsSaveToSharePoint.Text = "Editors with licensed access can save to SharePoint/Teams";
            this.chkAllowEditorsSaveToSharePoint.UseVisualStyleBackColor = true;
            // 
            // chkUseLegacyEncryption
            // 
            this.chkUseLegacyEncryption.AutoSize = true;
            this.chkUseLegacyEncryption.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkUseLegacyEncryption.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkUseLegacyEncryption.Location = new System.Drawing.Point(19, 199);
            this.chkUseLegacyEncryption.Name = "chkUseLegacyEncryption";
            this.chkUseLegacyEncryption.Size = new System.Drawing.Size(320, 21);
            this.chkUseLegacyEncryption.TabIndex = 11;
            this.chkUseLegacyEncryption.Text = "Use legacy XorString method for encryption";
            this.chkUseLegacyEncryption.UseVisualStyleBackColor = true;
            // 
            // btnAfterSaveSQL
            // 
            this.btnAfterSaveSQL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAfterSaveSQL.Font = new System.Drawing.Font("Arial", 12.45F);
            this.btnAfterSaveSQL.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAfterSaveSQL.Location = new System.Drawing.Point(363, 59);
            this.btnAfterSaveSQL.Name = "btnAfterSaveSQL";
            this.btnAfterSaveSQL.Size = new System.Drawing.Size(173, 22);
            this.btnAfterSaveSQL.TabIndex = 10;
            this.btnAfterSaveSQL.Text = "Edit Automated SQL";
            this.btnAfterSaveSQL.UseVisualStyleBackColor = true;
            this.btnAfterSaveSQL.Click += new System.EventHandler(this.btnAfterSaveSQL_Click);
            // 
            // chkReplaceNullWithZeros
            // 
            this.chkReplaceNullWithZeros.AutoSize = true;
            this.chkReplaceNullWithZeros.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkReplaceNullWithZeros.Location = new System.Drawing.Point(19, 171);
            this.chkReplaceNullWithZeros.Name = "chkReplaceNullWithZeros";
            this.chkReplaceNullWithZeros.Size = new System.Drawing.Size(213, 21);
            this.chkReplaceNullWithZeros.TabIndex = 22;
            this.chkReplaceNullWithZeros.Text = "Replace empty values with 0";
            this.chkReplaceNullWithZeros.UseVisualStyleBackColor = true;
            this.chkReplaceNullWithZeros.Visible = false;
            // 
            // txtNULLIdentifier
            // 
            this.txtNULLIdentifier.Font = new System.Drawing.Font("Arial", 12.45F);
            this.txtNULLIdentifier.Location = new System.Drawing.Point(288, 117);
            this.txtNULLIdentifier.Name = "txtNULLIdentifier";
            this.txtNULLIdentifier.Size = new System.Drawing.Size(248, 23);
            this.txtNULLIdentifier.TabIndex = 31;
            // 
            // lblNULLIdentifier
            // 
            this.lblNULLIdentifier.AutoSize = true;
            this.lblNULLIdentifier.Font = new System.Drawing.Font("Arial", 12.45F);
            this.lblNULLIdentifier.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNULLIdentifier.Location = new System.Drawing.Point(18, 121);
            this.lblNULLIdentifier.Name = "lblNULLIdentifier";
            this.lblNULLIdentifier.Size = new System.Drawing.Size(222, 17);
            this.lblNULLIdentifier.TabIndex = 30;
            this.lblNULLIdentifier.Text = "Identifier for NULL field in database";
            // 
            // txtPwd
            // 
            this.txtPwd.Font = new System.Drawing.Font("Arial", 12.45F);
            this.txtPwd.Location = new System.Drawing.Point(288, 88);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.Size = new System.Drawing.Size(248, 23);
            this.txtPwd.TabIndex = 26;
            this.txtPwd.UseSystemPasswordChar = true;
            // 
            // lblDocumentProtectionPwd
            // 
            this.lblDocumentProtectionPwd.AutoSize = true;
            this.lblDocumentProtectionPwd.Font = new System.Drawing.Font("Arial", 12.45F);
            this.lblDocumentProtectionPwd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDocumentProtectionPwd.Location = new System.Drawing.Point(18, 92);
            this.lblDocumentProtectionPwd.Name = "lblDocumentProtectionPwd";
            this.lblDocumentProtectionPwd.Size = new System.Drawing.Size(268, 17);
            this.lblDocumentProtectionPwd.TabIndex = 25;
            this.lblDocumentProtectionPwd.Text = "Password for document protection";
            // 
            // grpDesignModeSettings
            // 
            this.grpDesignModeSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDesignModeSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpDesignModeSettings.Controls.Add(this.chkShowAdvancedSetup);
            this.grpDesignModeSettings.Controls.Add(this.txtDesignerPassword);
            this.grpDesignModeSettings.Controls.Add(this.lblDesignerPwd);
            this.grpDesignModeSettings.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDesignModeSettings.ForeColor = System.Drawing.Color.Gray;
            this.grpDesignModeSettings.Location = new System.Drawing.Point(3, 571);
            this.grpDesignModeSettings.Name = "grpDesignModeSettings";
            this.grpDesignModeSettings.Size = new System.Drawing.Size(560, 75);
            this.grpDesignModeSettings.TabIndex = 2;
            this.grpDesignModeSettings.TabStop = false;
            this.grpDesignModeSettings.Text = "Design mode settings";
            // 
            // chkShowAdvancedSetup
            // 
            this.chkShowAdvancedSetup.AutoSize = true;
            this.chkShowAdvancedSetup.Font = new System.Drawing.Font("Arial", 12.45F);
            this.chkShowAdvancedSetup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkShowAdvancedSetup.Location = new System.Drawing.Point(19, 54);
            this.chkShowAdvancedSetup.Name = "chkShowAdvancedSetup";
            this.chkShowAdvancedSetup.Size = new System.Drawing.Size(174, 21);
            this.chkShowAdvancedSetup.TabIndex = 24;
            this.chkShowAdvancedSetup.Text = "Show managed setup";
            this.chkShowAdvancedSetup.UseVisualStyleBackColor = true;
            // 
            // txtDesignerPassword
            // 
            this.txtDesignerPassword.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDesignerPassword.Location = new System.Drawing.Point(287, 26);
            this.txtDesignerPassword.Name = "txtDesignerPassword";
            this.txtDesignerPassword.Size = new System.Drawing.Size(248, 23);
            this.txtDesignerPassword.TabIndex = 23;
            this.txtDesignerPassword.UseSystemPasswordChar = true;
            // 
            // lblDesignerPwd
            // 
            this.lblDesignerPwd.AutoSize = true;
            this.lblDesignerPwd.Font = new System.Drawing.Font("Arial", 12.45F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesignerPwd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDesignerPwd.Location = new System.Drawing.Point(18, 30);
            this.lblDesignerPwd.Name = "lblDesignerPwd";
            this.lblDesignerPwd.Size = new System.Drawing.Size(261, 17);
            this.lblDesignerPwd.TabIndex = 22;
            this.lblDesignerPwd.Text = "Password for design mode (advanced)";
            // 
            // dlgDocSettings
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(572, 700);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDocSettings";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SQL Spreads - Document Settings";
            this.Load += new System.EventHandler(this.dlgSettings_Load);
            this.grpImportSettings.ResumeLayout(false);
            this.grpImportSettings.PerformLayout();
            this.grpSaveToDatabase.ResumeLayout(false);
            this.grpSaveToDatabase.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.grpOtherSettings.ResumeLayout(false);
            this.grpOtherSettings.PerformLayout();
            this.grpDesignModeSettings.ResumeLayout(false);
            this.grpDesignModeSettings.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkRefreshImportDataWHenWorkbookIsOpened;
        private System.Windows.Forms.CheckBox chkSubmitDataWhenSavingDocument;
        private System.Windows.Forms.CheckBox chkConfirmSubmit;
        private System.Windows.Forms.CheckBox chkRefreshImportDataAfterSave;
        private System.Windows.Forms.CheckBox chkScrollToTop;
        private System.Windows.Forms.CheckBox chkSaveFileAfterSubmitToDatabase;
        private System.Windows.Forms.GroupBox grpImportSettings;
        private System.Windows.Forms.GroupBox grpSaveToDatabase;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox grpOtherSettings;
        private System.Windows.Forms.GroupBox grpDesignModeSettings;
        private System.Windows.Forms.TextBox txtDesignerPassword;
        private System.Windows.Forms.Label lblDesignerPwd;
        private System.Windows.Forms.CheckBox chkShowAdvancedSetup;
        private System.Windows.Forms.CheckBox chkReplaceNullWithZeros;
        private System.Windows.Forms.TextBox txtNULLIdentifier;
        private System.Windows.Forms.Label lblNULLIdentifier;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.Label lblDocumentProtectionPwd;
        private System.Windows.Forms.Button btnAfterSaveSQL;
        private System.Windows.Forms.CheckBox chkRefreshAll;
        private System.Windows.Forms.CheckBox chkUseLegacyEncryption;
        private System.Windows.Forms.CheckBox chkAllowEditorsSaveToSharePoint;
    }
}
