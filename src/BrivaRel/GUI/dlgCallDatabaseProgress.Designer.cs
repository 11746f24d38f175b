using System;

namespace BrivaRel.GUI
{
    public partial class dlgCallDatabaseProgress : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblConnectingToSQLServer;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.LinkLabel lnkChangeServer;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label label1;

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
        private void InitializeComponent()
        {
            btnClose = new System.Windows.Forms.Button();
            lblConnectingToSQLServer = new System.Windows.Forms.Label();
            lblStatus = new System.Windows.Forms.Label();
            lnkChangeServer = new System.Windows.Forms.LinkLabel();
            progressBar = new System.Windows.Forms.ProgressBar();
            label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Font = new System.Drawing.Font("Calibri", 8.25F);
            btnClose.Location = new System.Drawing.Point(160, 81);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(72, 25);
            btnClose.TabIndex = 0;
            btnClose.Text = "Cancel";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new System.EventHandler(btnClose_Click);
            // 
            // lblConnectingToSQLServer
            // 
            lblConnectingToSQLServer.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            lblConnectingToSQLServer.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblConnectingToSQLServer.Location = new System.Drawing.Point(12, 20);
            lblConnectingToSQLServer.Name = "lblConnectingToSQLServer";
            lblConnectingToSQLServer.Size = new System.Drawing.Size(218, 19);
            lblConnectingToSQLServer.TabIndex = 4;
            // 
            // lblStatus
            // 
            lblStatus.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            lblStatus.BackColor = System.Drawing.Color.Transparent;
            lblStatus.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblStatus.Location = new System.Drawing.Point(10, 43);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(217, 13);
            lblStatus.TabIndex = 8;
            lblStatus.Text = "Connecting to SQL:";
            // 
            // lnkChangeServer
            // 
            lnkChangeServer.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            lnkChangeServer.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            lnkChangeServer.AutoSize = true;
            lnkChangeServer.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            lnkChangeServer.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lnkChangeServer.LinkColor = System.Drawing.Color.SteelBlue;
            lnkChangeServer.Location = new System.Drawing.Point(9, 88);
            lnkChangeServer.Name = "lnkChangeServer";
            lnkChangeServer.Size = new System.Drawing.Size(86, 13);
            lnkChangeServer.TabIndex = 9;
            lnkChangeServer.TabStop = true;
            lnkChangeServer.Text = "Change Server";
            lnkChangeServer.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            lnkChangeServer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(lnkChangeServer_LinkClicked);
            // 
            // progressBar
            // 
            progressBar.Location = new System.Drawing.Point(12, 62);
            progressBar.MarqueeAnimationSpeed = 50;
            progressBar.Maximum = 1000;
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(217, 13);
            progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            progressBar.TabIndex = 10;
            progressBar.Tag = "";
            progressBar.Value = 1000;
            // 
            // label1
            // 
            label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            label1.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(9, 4);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(220, 13);
            label1.TabIndex = 11;
            label1.Text = "SQL Server instance:";
            // 
            // dlgCallDatabaseProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(244, 110);
            ControlBox = false;
            this.Controls.Add(label1);
            this.Controls.Add(progressBar);
            this.Controls.Add(lblStatus);
            this.Controls.Add(lnkChangeServer);
            this.Controls.Add(lblConnectingToSQLServer);
            this.Controls.Add(btnClose);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "dlgCallDatabaseProgress";
            Opacity = 0.95D;
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Load += new System.EventHandler(dlgCallDatabaseProgress_Load);
            Shown += new System.EventHandler(dlgCallDatabaseProgress_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


    }
}
