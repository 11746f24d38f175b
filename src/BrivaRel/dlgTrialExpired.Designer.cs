namespace BrivaRel
{
    partial class dlgTrialExpired
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lbTrialStatus;
        private System.Windows.Forms.Button btnCheckout;
        private System.Windows.Forms.TableLayoutPanel tlpPurchase;
        private System.Windows.Forms.Label lblPurchase;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.LinkLabel lnkClose;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lbTrialStatus = new System.Windows.Forms.Label();
            this.btnCheckout = new System.Windows.Forms.Button();
            this.tlpPurchase = new System.Windows.Forms.TableLayoutPanel();
            this.lblPurchase = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkClose = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.tlpPurchase.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            this.picLogo.Image = global::BrivaRel.Properties.Resources.BrivaRelLogo180x38;
            this.picLogo.Location = new System.Drawing.Point(3, 3);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(240, 50);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picLogo.TabIndex = 16;
            this.picLogo.TabStop = false;
            // 
            // lbTrialStatus
            // 
            this.lbTrialStatus.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lbTrialStatus.AutoSize = true;
            this.lbTrialStatus.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTrialStatus.ForeColor = System.Drawing.Color.Black;
            this.lbTrialStatus.Location = new System.Drawing.Point(127, 256);
            this.lbTrialStatus.Margin = new System.Windows.Forms.Padding(10);
            this.lbTrialStatus.Name = "lbTrialStatus";
            this.lbTrialStatus.Padding = new System.Windows.Forms.Padding(10);
            this.lbTrialStatus.Size = new System.Drawing.Size(146, 35);
            this.lbTrialStatus.TabIndex = 1;
            this.lbTrialStatus.Text = "Trial Status:";
            this.lbTrialStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCheckout
            // 
            this.btnCheckout.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnCheckout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnCheckout.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(41)))));
            this.btnCheckout.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCheckout.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCheckout.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
            this.btnCheckout.FlatAppearance.BorderSize = 0;
            this.btnCheckout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCheckout.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCheckout.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnCheckout.Location = new System.Drawing.Point(56, 331);
            this.btnCheckout.Margin = new System.Windows.Forms.Padding(10);
            this.btnCheckout.Name = "btnCheckout";
            this.btnCheckout.Padding = new System.Windows.Forms.Padding(24, 7, 24, 7);
            this.btnCheckout.Size = new System.Drawing.Size(283, 39);
            this.btnCheckout.TabIndex = 0;
            this.btnCheckout.Text = "Get @smartQuery ADD-IN Pro edition";
            this.btnCheckout.UseVisualStyleBackColor = false;
            this.btnCheckout.Click += new System.EventHandler(this.btnCheckout_Click);
            // 
            // tlpPurchase
            // 
            this.tlpPurchase.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.tlpPurchase.ColumnCount = 1;
            this.tlpPurchase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPurchase.Controls.Add(this.lblPurchase, 0, 2);
            this.tlpPurchase.Controls.Add(this.lbTrialStatus, 0, 1);
            this.tlpPurchase.Controls.Add(this.btnCheckout, 0, 3);
            this.tlpPurchase.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tlpPurchase.Location = new System.Drawing.Point(113, 135);
            this.tlpPurchase.Margin = new System.Windows.Forms.Padding(10);
            this.tlpPurchase.Name = "tlpPurchase";
            this.tlpPurchase.RowCount = 4;
            this.tlpPurchase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpPurchase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpPurchase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpPurchase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpPurchase.Size = new System.Drawing.Size(394, 380);
            this.tlpPurchase.TabIndex = 14;
            // 
            // lblPurchase
            // 
            this.lblPurchase.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblPurchase.AutoSize = true;
            this.lblPurchase.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPurchase.ForeColor = System.Drawing.Color.Black;
            this.lblPurchase.Location = new System.Drawing.Point(32, 301);
            this.lblPurchase.Margin = new System.Windows.Forms.Padding(10);
            this.lblPurchase.Name = "lblPurchase";
            this.lblPurchase.Padding = new System.Windows.Forms.Padding(10);
            this.lblPurchase.Size = new System.Drawing.Size(331, 35);
            this.lblPurchase.TabIndex = 15;
            this.lblPurchase.Text = "You will regain all of SQL Spreads\' features.";
            this.lblPurchase.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.picLogo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lnkClose, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(67, 31);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(260, 60);
            this.tableLayoutPanel1.TabIndex = 16;
            // 
            // lnkClose
            // 
            this.lnkClose.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkClose.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkClose.AutoSize = true;
            this.lnkClose.Cursor = System.Windows.Forms.Cursors.Default;
            this.lnkClose.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkClose.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkClose.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkClose.Location = new System.Drawing.Point(250, 25);
            this.lnkClose.Name = "lnkClose";
            this.lnkClose.Size = new System.Drawing.Size(15, 15);
            this.lnkClose.TabIndex = 1;
            this.lnkClose.TabStop = true;
            this.lnkClose.Text = "✕";
            this.lnkClose.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkClose_LinkClicked);
            // 
            // dlgTrialExpired
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.lnkClose;
            this.ClientSize = new System.Drawing.Size(618, 518);
            this.ControlBox = false;
            this.Controls.Add(this.tlpPurchase);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 256);
            this.Name = "dlgTrialExpired";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.dlgTrialExpired_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.tlpPurchase.ResumeLayout(false);
            this.tlpPurchase.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
