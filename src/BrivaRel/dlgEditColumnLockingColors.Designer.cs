namespace BrivaRel
{
    partial class dlgEditColumnLockingColors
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditColumnLockingColors));
            this.imglstNodes = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.imagelstButtons = new System.Windows.Forms.ImageList(this.components);
            this.tablelayoutMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkProtectedRowsSetColor = new System.Windows.Forms.LinkLabel();
            this.lnkProtectedRowsSetTransparent = new System.Windows.Forms.LinkLabel();
            this.txtProtectedRowsColor = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkUnprotectedColsSetColor = new System.Windows.Forms.LinkLabel();
            this.lnktxtUnprotectedColsSetTransparent = new System.Windows.Forms.LinkLabel();
            this.txtUnprotectedColsColor = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkProtectedColsSetColor = new System.Windows.Forms.LinkLabel();
            this.lnkProtectedColsSetTransparent = new System.Windows.Forms.LinkLabel();
            this.txtProtectedColsColor = new System.Windows.Forms.TextBox();
            this.lblProtectedRowsColor = new System.Windows.Forms.Label();
            this.lblProtectedColumnsColor = new System.Windows.Forms.Label();
            this.lblUnprotectedColumnsColor = new System.Windows.Forms.Label();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.tablelayoutMain.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imglstNodes
            // 
            this.imglstNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstNodes.ImageStream")));
            this.imglstNodes.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstNodes.Images.SetKeyName(0, "database.png");
            this.imglstNodes.Images.SetKeyName(1, "table.png");
            this.imglstNodes.Images.SetKeyName(2, "column.png");
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Location = new System.Drawing.Point(246, 227);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(327, 227);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // imagelstButtons
            // 
            this.imagelstButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagelstButtons.ImageStream")));
            this.imagelstButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imagelstButtons.Images.SetKeyName(0, "ok.png");
            this.imagelstButtons.Images.SetKeyName(1, "cancel.png");
            // 
            // tablelayoutMain
            // 
            this.tablelayoutMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablelayoutMain.AutoScroll = true;
            this.tablelayoutMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tablelayoutMain.ColumnCount = 1;
            this.tablelayoutMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tablelayoutMain.Controls.Add(this.tableLayoutPanel3, 0, 6);
            this.tablelayoutMain.Controls.Add(this.tableLayoutPanel2, 0, 4);
            this.tablelayoutMain.Controls.Add(this.tableLayoutPanel1, 0, 2);
            this.tablelayoutMain.Controls.Add(this.lblProtectedRowsColor, 0, 5);
            this.tablelayoutMain.Controls.Add(this.lblProtectedColumnsColor, 0, 1);
            this.tablelayoutMain.Controls.Add(this.lblUnprotectedColumnsColor, 0, 3);
            this.tablelayoutMain.Location = new System.Drawing.Point(12, 12);
            this.tablelayoutMain.Name = "tablelayoutMain";
            this.tablelayoutMain.RowCount = 8;
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablelayoutMain.Size = new System.Drawing.Size(390, 205);
            this.tablelayoutMain.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.lnkProtectedRowsSetColor, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lnkProtectedRowsSetTransparent, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.txtProtectedRowsColor, 0, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 142);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(370, 30);
            this.tableLayoutPanel3.TabIndex = 5;
            // 
            // lnkProtectedRowsSetColor
            // 
            this.lnkProtectedRowsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedRowsSetColor.AutoSize = true;
            this.lnkProtectedRowsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedRowsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.Location = new System.Drawing.Point(123, 7);
            this.lnkProtectedRowsSetColor.Name = "lnkProtectedRowsSetColor";
            this.lnkProtectedRowsSetColor.Size = new System.Drawing.Size(66, 15);
            this.lnkProtectedRowsSetColor.TabIndex = 1;
            this.lnkProtectedRowsSetColor.TabStop = true;
            this.lnkProtectedRowsSetColor.Text = "Select color";
            this.lnkProtectedRowsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedRowsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedRowsSetColor_LinkClicked);
            // 
            // lnkProtectedRowsSetTransparent
            // 
            this.lnkProtectedRowsSetTransparent.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedRowsSetTransparent.AutoSize = true;
            this.lnkProtectedRowsSetTransparent.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedRowsSetTransparent.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.Location = new System.Drawing.Point(195, 7);
            this.lnkProtectedRowsSetTransparent.Name = "lnkProtectedRowsSetTransparent";
            this.lnkProtectedRowsSetTransparent.Size = new System.Drawing.Size(85, 15);
            this.lnkProtectedRowsSetTransparent.TabIndex = 2;
            this.lnkProtectedRowsSetTransparent.TabStop = true;
            this.lnkProtectedRowsSetTransparent.Text = "Set transparent";
            this.lnkProtectedRowsSetTransparent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedRowsSetTransparent.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedRowsSetTransparent_LinkClicked);
            // 
            // txtProtectedRowsColor
            // 
            this.txtProtectedRowsColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProtectedRowsColor.Enabled = false;
            this.txtProtectedRowsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtProtectedRowsColor.Location = new System.Drawing.Point(3, 3);
            this.txtProtectedRowsColor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtProtectedRowsColor.Name = "txtProtectedRowsColor";
            this.txtProtectedRowsColor.Size = new System.Drawing.Size(114, 23);
            this.txtProtectedRowsColor.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.lnkUnprotectedColsSetColor, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lnktxtUnprotectedColsSetTransparent, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtUnprotectedColsColor, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 91);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(370, 30);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // lnkUnprotectedColsSetColor
            // 
            this.lnkUnprotectedColsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkUnprotectedColsSetColor.AutoSize = true;
            this.lnkUnprotectedColsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkUnprotectedColsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.Location = new System.Drawing.Point(123, 7);
            this.lnkUnprotectedColsSetColor.Name = "lnkUnprotectedColsSetColor";
            this.lnkUnprotectedColsSetColor.Size = new System.Drawing.Size(66, 15);
            this.lnkUnprotectedColsSetColor.TabIndex = 1;
            this.lnkUnprotectedColsSetColor.TabStop = true;
            this.lnkUnprotectedColsSetColor.Text = "Select color";
            this.lnkUnprotectedColsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkUnprotectedColsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkUnprotectedColsSetColor_LinkClicked);
            // 
            // lnktxtUnprotectedColsSetTransparent
            // 
            this.lnktxtUnprotectedColsSetTransparent.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnktxtUnprotectedColsSetTransparent.AutoSize = true;
            this.lnktxtUnprotectedColsSetTransparent.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnktxtUnprotectedColsSetTransparent.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.Location = new System.Drawing.Point(195, 7);
            this.lnktxtUnprotectedColsSetTransparent.Name = "lnktxtUnprotectedColsSetTransparent";
            this.lnktxtUnprotectedColsSetTransparent.Size = new System.Drawing.Size(85, 15);
            this.lnktxtUnprotectedColsSetTransparent.TabIndex = 2;
            this.lnktxtUnprotectedColsSetTransparent.TabStop = true;
            this.lnktxtUnprotectedColsSetTransparent.Text = "Set transparent";
            this.lnktxtUnprotectedColsSetTransparent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnktxtUnprotectedColsSetTransparent.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnktxtUnprotectedColsSetTransparent_LinkClicked);
            // 
            // txtUnprotectedColsColor
            // 
            this.txtUnprotectedColsColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUnprotectedColsColor.Enabled = false;
            this.txtUnprotectedColsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtUnprotectedColsColor.Location = new System.Drawing.Point(3, 3);
            this.txtUnprotectedColsColor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtUnprotectedColsColor.Name = "txtUnprotectedColsColor";
            this.txtUnprotectedColsColor.Size = new System.Drawing.Size(114, 23);
            this.txtUnprotectedColsColor.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lnkProtectedColsSetColor, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lnkProtectedColsSetTransparent, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtProtectedColsColor, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 40);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(370, 30);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // lnkProtectedColsSetColor
            // 
            this.lnkProtectedColsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedColsSetColor.AutoSize = true;
            this.lnkProtectedColsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedColsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Location = new System.Drawing.Point(123, 7);
            this.lnkProtectedColsSetColor.Name = "lnkProtectedColsSetColor";
            this.lnkProtectedColsSetColor.Size = new System.Drawing.Size(66, 15);
            this.lnkProtectedColsSetColor.TabIndex = 1;
            this.lnkProtectedColsSetColor.TabStop = true;
            this.lnkProtectedColsSetColor.Text = "Select color";
            this.lnkProtectedColsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedColsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedColsSetColor_LinkClicked);
            // 
            // lnkProtectedColsSetTransparent
            // 
            this.lnkProtectedColsSetTransparent.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedColsSetTransparent.AutoSize = true;
            this.lnkProtectedColsSetTransparent.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedColsSetTransparent.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.Location = new System.Drawing.Point(195, 7);
            this.lnkProtectedColsSetTransparent.Name = "lnkProtectedColsSetTransparent";
            this.lnkProtectedColsSetTransparent.Size = new System.Drawing.Size(85, 15);
            this.lnkProtectedColsSetTransparent.TabIndex = 2;
            this.lnkProtectedColsSetTransparent.TabStop = true;
            this.lnkProtectedColsSetTransparent.Text = "Set transparent";
            this.lnkProtectedColsSetTransparent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedColsSetTransparent.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedColsSetTransparent_LinkClicked);
            // 
            // txtProtectedColsColor
            // 
            this.txtProtectedColsColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProtectedColsColor.Enabled = false;
            this.txtProtectedColsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtProtectedColsColor.Location = new System.Drawing.Point(3, 3);
            this.txtProtectedColsColor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtProtectedColsColor.Name = "txtProtectedColsColor";
            this.txtProtectedColsColor.Size = new System.Drawing.Size(114, 23);
            this.txtProtectedColsColor.TabIndex = 0;
            // 
            // lblProtectedRowsColor
            // 
            this.lblProtectedRowsColor.AutoSize = true;
            this.lblProtectedRowsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblProtectedRowsColor.Location = new System.Drawing.Point(3, 124);
            this.lblProtectedRowsColor.Name = "lblProtectedRowsColor";
            this.lblProtectedRowsColor.Size = new System.Drawing.Size(104, 15);
            this.lblProtectedRowsColor.TabIndex = 4;
            this.lblProtectedRowsColor.Text = "Locked rows color:";
            this.lblProtectedRowsColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProtectedColumnsColor
            // 
            this.lblProtectedColumnsColor.AutoSize = true;
            this.lblProtectedColumnsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblProtectedColumnsColor.Location = new System.Drawing.Point(3, 22);
            this.lblProtectedColumnsColor.Name = "lblProtectedColumnsColor";
            this.lblProtectedColumnsColor.Size = new System.Drawing.Size(124, 15);
            this.lblProtectedColumnsColor.TabIndex = 0;
            this.lblProtectedColumnsColor.Text = "Locked columns color:";
            this.lblProtectedColumnsColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUnprotectedColumnsColor
            // 
            this.lblUnprotectedColumnsColor.AutoSize = true;
            this.lblUnprotectedColumnsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblUnprotectedColumnsColor.Location = new System.Drawing.Point(3, 73);
            this.lblUnprotectedColumnsColor.Name = "lblUnprotectedColumnsColor";
            this.lblUnprotectedColumnsColor.Size = new System.Drawing.Size(137, 15);
            this.lblUnprotectedColumnsColor.TabIndex = 2;
            this.lblUnprotectedColumnsColor.Text = "Unlocked columns color:";
            this.lblUnprotectedColumnsColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            this.colorDialog1.SolidColorOnly = true;
            // 
            // dlgEditColumnLockingColors
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(414, 262);
            this.Controls.Add(this.tablelayoutMain);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Name = "dlgEditColumnLockingColors";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Locking Colors";
            this.Load += new System.EventHandler(this.dlgEditDataDrivenFormatting_Load);
            this.tablelayoutMain.ResumeLayout(false);
            this.tablelayoutMain.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ImageList imglstNodes;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ImageList imagelstButtons;
        private System.Windows.Forms.TableLayoutPanel tablelayoutMain;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Label lblProtectedColumnsColor;
        private System.Windows.Forms.Label lblUnprotectedColumnsColor;
        private System.Windows.Forms.TextBox txtProtectedColsColor;
        private System.Windows.Forms.Label lblProtectedRowsColor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.LinkLabel lnkProtectedColsSetTransparent;
        private System.Windows.Forms.LinkLabel lnkProtectedColsSetColor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.LinkLabel lnkProtectedRowsSetColor;
        private System.Windows.Forms.LinkLabel lnkProtectedRowsSetTransparent;
        private System.Windows.Forms.TextBox txtProtectedRowsColor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.LinkLabel lnkUnprotectedColsSetColor;
        private System.Windows.Forms.LinkLabel lnktxtUnprotectedColsSetTransparent;
        private System.Windows.Forms.TextBox txtUnprotectedColsColor;
    }
}
