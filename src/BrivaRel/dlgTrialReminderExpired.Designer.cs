namespace BrivaRel
{
    partial class dlgTrialReminderExpired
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picBuyNow = new System.Windows.Forms.PictureBox();
            this.picPriceAndPricing = new System.Windows.Forms.PictureBox();
            this.picNeedAdditionalHelp = new System.Windows.Forms.PictureBox();
            this.picClose = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picBuyNow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPriceAndPricing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNeedAdditionalHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            this.SuspendLayout();
            // 
            // picBuyNow
            // 
            this.picBuyNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.picBuyNow.BackColor = System.Drawing.Color.Transparent;
            this.picBuyNow.Location = new System.Drawing.Point(15, 105);
            this.picBuyNow.Name = "picBuyNow";
            this.picBuyNow.Size = new System.Drawing.Size(101, 30);
            this.picBuyNow.TabIndex = 0;
            this.picBuyNow.TabStop = false;
            this.picBuyNow.Click += new System.EventHandler(this.picBuyNow_Click);
            this.picBuyNow.MouseEnter += new System.EventHandler(this.picBuyNow_MouseEnter);
            this.picBuyNow.MouseLeave += new System.EventHandler(this.picBuyNow_MouseLeave);
            // 
            // picPriceAndPricing
            // 
            this.picPriceAndPricing.BackColor = System.Drawing.Color.Transparent;
            this.picPriceAndPricing.Location = new System.Drawing.Point(130, 105);
            this.picPriceAndPricing.Name = "picPriceAndPricing";
            this.picPriceAndPricing.Size = new System.Drawing.Size(121, 30);
            this.picPriceAndPricing.TabIndex = 1;
            this.picPriceAndPricing.TabStop = false;
            this.picPriceAndPricing.Click += new System.EventHandler(this.picPriceAndPricing_Click);
            this.picPriceAndPricing.MouseEnter += new System.EventHandler(this.picPriceAndPricing_MouseEnter);
            this.picPriceAndPricing.MouseLeave += new System.EventHandler(this.picPriceAndPricing_MouseLeave);
            // 
            // picNeedAdditionalHelp
            // 
            this.picNeedAdditionalHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.picNeedAdditionalHelp.BackColor = System.Drawing.Color.Transparent;
            this.picNeedAdditionalHelp.Location = new System.Drawing.Point(253, 105);
            this.picNeedAdditionalHelp.Name = "picNeedAdditionalHelp";
            this.picNeedAdditionalHelp.Size = new System.Drawing.Size(154, 30);
            this.picNeedAdditionalHelp.TabIndex = 2;
            this.picNeedAdditionalHelp.TabStop = false;
            this.picNeedAdditionalHelp.Click += new System.EventHandler(this.picNeedAdditionalHelp_Click);
            this.picNeedAdditionalHelp.MouseEnter += new System.EventHandler(this.picNeedAdditionalHelp_MouseEnter);
            this.picNeedAdditionalHelp.MouseLeave += new System.EventHandler(this.picNeedAdditionalHelp_MouseLeave);
            // 
            // picClose
            // 
            this.picClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picClose.BackColor = System.Drawing.Color.Transparent;
            this.picClose.Location = new System.Drawing.Point(381, 8);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(24, 25);
            this.picClose.TabIndex = 3;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            this.picClose.MouseEnter += new System.EventHandler(this.picClose_MouseEnter);
            this.picClose.MouseLeave += new System.EventHandler(this.picClose_MouseLeave);
            // 
            // dlgTrialReminderExpired
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.BackgroundImage = global::BrivaRel.Properties.Resources.trialreminder_expired;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(421, 158);
            this.Controls.Add(this.picClose);
            this.Controls.Add(this.picNeedAdditionalHelp);
            this.Controls.Add(this.picPriceAndPricing);
            this.Controls.Add(this.picBuyNow);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgTrialReminderExpired";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.TransparencyKey = System.Drawing.Color.Gainsboro;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgTrialReminderExpired_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.picBuyNow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPriceAndPricing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNeedAdditionalHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);

        }


        #endregion

        private System.Windows.Forms.PictureBox picBuyNow;
        private System.Windows.Forms.PictureBox picPriceAndPricing;
        private System.Windows.Forms.PictureBox picNeedAdditionalHelp;
        private System.Windows.Forms.PictureBox picClose;
    }
}
