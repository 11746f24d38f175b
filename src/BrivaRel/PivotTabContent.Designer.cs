namespace BrivaRel
{
    partial class PivotTabContent
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PivotTabContent));
            this.tblLayoutPivot = new System.Windows.Forms.TableLayoutPanel();
            this.ucSelectedTable = new BrivaRel.InfoHeader();
            this.grpPivot = new System.Windows.Forms.GroupBox();
            this.picPremiumFeaturePivoting = new System.Windows.Forms.PictureBox();
            this.txtColumnKeys = new System.Windows.Forms.TextBox();
            this.lblPivotColumnKeys = new System.Windows.Forms.Label();
            this.comboPivotValueColumn = new System.Windows.Forms.ComboBox();
            this.lblPivotValueColuumn = new System.Windows.Forms.Label();
            this.comboPivotKeyColumn = new System.Windows.Forms.ComboBox();
            this.lblPivotKeyColuumn = new System.Windows.Forms.Label();
            this.lnkSavePivotKeys = new System.Windows.Forms.LinkLabel();
            this.tblLayoutPivot.SuspendLayout();
            this.grpPivot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPremiumFeaturePivoting)).BeginInit();
            this.SuspendLayout();
            // 
            // tblLayoutPivot
            // 
            this.tblLayoutPivot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tblLayoutPivot.AutoScroll = true;
            this.tblLayoutPivot.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tblLayoutPivot.ColumnCount = 1;
            this.tblLayoutPivot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblLayoutPivot.Controls.Add(this.ucSelectedTable, 0, 0);
            this.tblLayoutPivot.Controls.Add(this.grpPivot, 0, 1);
            this.tblLayoutPivot.Location = new System.Drawing.Point(1, 1);
            this.tblLayoutPivot.Name = "tblLayoutPivot";
            this.tblLayoutPivot.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.tblLayoutPivot.RowCount = 7;
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblLayoutPivot.Size = new System.Drawing.Size(198, 294);
            this.tblLayoutPivot.TabIndex = 37;
            // 
            // ucSelectedTable
            // 
            this.ucSelectedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedTable.Location = new System.Drawing.Point(10, 0);
            this.ucSelectedTable.Margin = new System.Windows.Forms.Padding(0);
            this.ucSelectedTable.Name = "ucSelectedTable";
            this.ucSelectedTable.Size = new System.Drawing.Size(178, 20);
            this.ucSelectedTable.TabIndex = 0;
            // 
            // grpPivot
            // 
            this.grpPivot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPivot.Controls.Add(this.picPremiumFeaturePivoting);
            this.grpPivot.Controls.Add(this.txtColumnKeys);
            this.grpPivot.Controls.Add(this.lblPivotColumnKeys);
            this.grpPivot.Controls.Add(this.comboPivotValueColumn);
            this.grpPivot.Controls.Add(this.lblPivotValueColuumn);
            this.grpPivot.Controls.Add(this.comboPivotKeyColumn);
            this.grpPivot.Controls.Add(this.lblPivotKeyColuumn);
            this.grpPivot.Controls.Add(this.lnkSavePivotKeys);
            this.grpPivot.ForeColor = System.Drawing.Color.DimGray;
            this.grpPivot.Location = new System.Drawing.Point(10, 30);
            this.grpPivot.Name = "grpPivot";
            this.grpPivot.Padding = new System.Windows.Forms.Padding(6);
            this.grpPivot.Size = new System.Drawing.Size(175, 244);
            this.grpPivot.TabIndex = 2;
            this.grpPivot.TabStop = false;
            this.grpPivot.Text = "Pivot Table";
            // 
            // picPremiumFeaturePivoting
            // 
            this.picPremiumFeaturePivoting.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.picPremiumFeaturePivoting.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picPremiumFeaturePivoting.Image = ((System.Drawing.Image)(resources.GetObject("picPremiumFeaturePivoting.Image")));
            this.picPremiumFeaturePivoting.Location = new System.Drawing.Point(155, 19);
            this.picPremiumFeaturePivoting.Margin = new System.Windows.Forms.Padding(12, 13, 0, 0);
            this.picPremiumFeaturePivoting.Name = "picPremiumFeaturePivoting";
            this.picPremiumFeaturePivoting.Size = new System.Drawing.Size(15, 15);
            this.picPremiumFeaturePivoting.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picPremiumFeaturePivoting.TabIndex = 1;
            this.picPremiumFeaturePivoting.TabStop = false;
            this.picPremiumFeaturePivoting.Click += new System.EventHandler(this.picPremiumFeaturePivoting_Click);
            // 
            // txtColumnKeys
            // 
            this.txtColumnKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtColumnKeys.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtColumnKeys.Location = new System.Drawing.Point(5, 108);
            this.txtColumnKeys.Margin = new System.Windows.Forms.Padding(0);
            this.txtColumnKeys.Multiline = true;
            this.txtColumnKeys.Name = "txtColumnKeys";
            this.txtColumnKeys.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtColumnKeys.Size = new System.Drawing.Size(165, 107);
            this.txtColumnKeys.TabIndex = 6;
            this.txtColumnKeys.Enter += new System.EventHandler(this.txtColumnKeys_Enter);
            this.txtColumnKeys.Leave += new System.EventHandler(this.txtColumnKeys_Leave);
            // 
            // lblPivotColumnKeys
            // 
            this.lblPivotColumnKeys.AutoSize = true;
            this.lblPivotColumnKeys.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPivotColumnKeys.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPivotColumnKeys.Location = new System.Drawing.Point(5, 91);
            this.lblPivotColumnKeys.Margin = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.lblPivotColumnKeys.Name = "lblPivotColumnKeys";
            this.lblPivotColumnKeys.Size = new System.Drawing.Size(77, 13);
            this.lblPivotColumnKeys.TabIndex = 5;
            this.lblPivotColumnKeys.Text = "Pivot Columns";
            // 
            // comboPivotValueColumn
            // 
            this.comboPivotValueColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboPivotValueColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPivotValueColumn.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboPivotValueColumn.FormattingEnabled = true;
            this.comboPivotValueColumn.Location = new System.Drawing.Point(5, 66);
            this.comboPivotValueColumn.Margin = new System.Windows.Forms.Padding(0);
            this.comboPivotValueColumn.Name = "comboPivotValueColumn";
            this.comboPivotValueColumn.Size = new System.Drawing.Size(165, 21);
            this.comboPivotValueColumn.TabIndex = 4;
            this.comboPivotValueColumn.SelectedIndexChanged += new System.EventHandler(this.combolblPivotValueColumn_SelectedIndexChanged);
            // 
            // lblPivotValueColuumn
            // 
            this.lblPivotValueColuumn.AutoSize = true;
            this.lblPivotValueColuumn.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPivotValueColuumn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPivotValueColuumn.Location = new System.Drawing.Point(5, 50);
            this.lblPivotValueColuumn.Margin = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.lblPivotValueColuumn.Name = "lblPivotValueColuumn";
            this.lblPivotValueColuumn.Size = new System.Drawing.Size(93, 13);
            this.lblPivotValueColuumn.TabIndex = 3;
            this.lblPivotValueColuumn.Text = "Pivot Value Column";
            // 
            // comboPivotKeyColumn
            // 
            this.comboPivotKeyColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboPivotKeyColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPivotKeyColumn.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboPivotKeyColumn.Location = new System.Drawing.Point(5, 25);
            this.comboPivotKeyColumn.Name = "comboPivotKeyColumn";
            this.comboPivotKeyColumn.Size = new System.Drawing.Size(165, 21);
            this.comboPivotKeyColumn.TabIndex = 2;
            this.comboPivotKeyColumn.SelectedIndexChanged += new System.EventHandler(this.comboPivotKeyColumn_SelectedIndexChanged);
            // 
            // lblPivotKeyColuumn
            // 
            this.lblPivotKeyColuumn.AutoSize = true;
            this.lblPivotKeyColuumn.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPivotKeyColuumn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPivotKeyColuumn.Location = new System.Drawing.Point(5, 9);
            this.lblPivotKeyColuumn.Margin = new System.Windows.Forms.Padding(0);
            this.lblPivotKeyColuumn.Name = "lblPivotKeyColuumn";
            this.lblPivotKeyColuumn.Size = new System.Drawing.Size(74, 13);
            this.lblPivotKeyColuumn.TabIndex = 1;
            this.lblPivotKeyColuumn.Text = "Pivot Key Column";
            // 
            // lnkSavePivotKeys
            // 
            this.lnkSavePivotKeys.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSavePivotKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkSavePivotKeys.AutoSize = true;
            this.lnkSavePivotKeys.BackColor = System.Drawing.Color.Transparent;
            this.lnkSavePivotKeys.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSavePivotKeys.Font = new System.Drawing.Font("Segoe UI Semibold", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkSavePivotKeys.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSavePivotKeys.Location = new System.Drawing.Point(5, 219);
            this.lnkSavePivotKeys.Name = "lnkSavePivotKeys";
            this.lnkSavePivotKeys.Size = new System.Drawing.Size(87, 13);
            this.lnkSavePivotKeys.TabIndex = 0;
            this.lnkSavePivotKeys.TabStop = true;
            this.lnkSavePivotKeys.Text = "Save / Refresh";
            this.lnkSavePivotKeys.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSavePivotKeys.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSavePivotKeys_LinkClicked);
            // 
            // PivotSettingsUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tblLayoutPivot);
            this.Name = "PivotSettingsUC";
            this.Size = new System.Drawing.Size(200, 296);
            this.Load += new System.EventHandler(this.SettingsTabContent_Load);
            this.tblLayoutPivot.ResumeLayout(false);
            this.grpPivot.ResumeLayout(false);
            this.grpPivot.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPremiumFeaturePivoting)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tblLayoutPivot;
        private InfoHeader ucSelectedTable;
        private System.Windows.Forms.GroupBox grpPivot;
        private System.Windows.Forms.ComboBox comboPivotValueColumn;
        private System.Windows.Forms.Label lblPivotValueColuumn;
        private System.Windows.Forms.ComboBox comboPivotKeyColumn;
        private System.Windows.Forms.Label lblPivotKeyColuumn;
        private System.Windows.Forms.Label lblPivotColumnKeys;
        private System.Windows.Forms.TextBox txtColumnKeys;
        private System.Windows.Forms.LinkLabel lnkSavePivotKeys;
        private System.Windows.Forms.PictureBox picPremiumFeaturePivoting;
    }
}
