namespace BrivaRel
{
    partial class SelectImportDataFilter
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectImportDataFilter));
            this.lblUserPanelLabel = new System.Windows.Forms.Label();
            this.BtnImages = new System.Windows.Forms.ImageList(this.components);
            this.panelLogo = new System.Windows.Forms.Panel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.panelFilters = new System.Windows.Forms.Panel();
            this.linkReadMore = new System.Windows.Forms.LinkLabel();
            this.lblAddTreeFilters = new System.Windows.Forms.Label();
            this.tbllayoutUserPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tbllayoutButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.tvFilters = new BrivaRel.TriStateTreeView();
            this.panelLogo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.panelFilters.SuspendLayout();
            this.tbllayoutUserPanel.SuspendLayout();
            this.tbllayoutButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUserPanelLabel
            // 
            this.lblUserPanelLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblUserPanelLabel.BackColor = System.Drawing.SystemColors.Window;
            this.lblUserPanelLabel.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUserPanelLabel.ForeColor = System.Drawing.Color.LightGray;
            this.lblUserPanelLabel.Location = new System.Drawing.Point(8, 460);
            this.lblUserPanelLabel.Margin = new System.Windows.Forms.Padding(5);
            this.lblUserPanelLabel.Name = "lblUserPanelLabel";
            this.lblUserPanelLabel.Size = new System.Drawing.Size(161, 30);
            this.lblUserPanelLabel.TabIndex = 3;
            this.lblUserPanelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BtnImages
            // 
            this.BtnImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("BtnImages.ImageStream")));
            this.BtnImages.TransparentColor = System.Drawing.Color.Transparent;
            this.BtnImages.Images.SetKeyName(0, "refresh.png");
            this.BtnImages.Images.SetKeyName(1, "save.png");
            // 
            // panelLogo
            // 
            this.panelLogo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.panelLogo.BackColor = System.Drawing.Color.White;
            this.panelLogo.Controls.Add(this.picLogo);
            this.panelLogo.Location = new System.Drawing.Point(8, 508);
            this.panelLogo.Margin = new System.Windows.Forms.Padding(5);
            this.panelLogo.Name = "panelLogo";
            this.panelLogo.Size = new System.Drawing.Size(174, 33);
            this.panelLogo.TabIndex = 4;
            // 
            // picLogo
            // 
            this.picLogo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.picLogo.Image = global::BrivaRel.Properties.Resources.BrivaRel_Logo_152x33;
            this.picLogo.Location = new System.Drawing.Point(11, 0);
            this.picLogo.Margin = new System.Windows.Forms.Padding(5);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(152, 33);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picLogo.TabIndex = 0;
            this.picLogo.TabStop = false;
            // 
            // panelFilters
            // 
            this.panelFilters.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.panelFilters.BackColor = System.Drawing.Color.White;
            this.panelFilters.Controls.Add(this.linkReadMore);
            this.panelFilters.Controls.Add(this.lblAddTreeFilters);
            this.panelFilters.Controls.Add(this.tvFilters);
            this.panelFilters.Location = new System.Drawing.Point(8, 0);
            this.panelFilters.Margin = new System.Windows.Forms.Padding(5);
            this.panelFilters.Name = "panelFilters";
            this.panelFilters.Size = new System.Drawing.Size(174, 450);
            this.panelFilters.TabIndex = 5;
            // 
            // linkReadMore
            // 
            this.linkReadMore.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.linkReadMore.AutoSize = true;
            this.linkReadMore.Font = new System.Drawing.Font("Calibri", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkReadMore.LinkArea = new System.Windows.Forms.LinkArea(3, 10);
            this.linkReadMore.LinkColor = System.Drawing.Color.SteelBlue;
            this.linkReadMore.Location = new System.Drawing.Point(18, 75);
            this.linkReadMore.MaximumSize = new System.Drawing.Size(140, 0);
            this.linkReadMore.MinimumSize = new System.Drawing.Size(140, 0);
            this.linkReadMore.Name = "linkReadMore";
            this.linkReadMore.Size = new System.Drawing.Size(140, 49);
            this.linkReadMore.TabIndex = 2;
            this.linkReadMore.TabStop = true;
            this.linkReadMore.Text = "More details in our user manual";
            this.linkReadMore.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkReadMore.UseCompatibleTextRendering = true;
            this.linkReadMore.Visible = false;
            this.linkReadMore.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.linkReadMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkReadMore_LinkClicked);
            // 
            // lblAddTreeFilters
            // 
            this.lblAddTreeFilters.AutoSize = true;
            this.lblAddTreeFilters.Font = new System.Drawing.Font("Calibri", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAddTreeFilters.ForeColor = System.Drawing.Color.Gray;
            this.lblAddTreeFilters.Location = new System.Drawing.Point(43, 130);
            this.lblAddTreeFilters.MaximumSize = new System.Drawing.Size(140, 0);
            this.lblAddTreeFilters.Name = "lblAddTreeFilters";
            this.lblAddTreeFilters.Size = new System.Drawing.Size(131, 120);
            this.lblAddTreeFilters.TabIndex = 1;
            this.lblAddTreeFilters.Text = "Add Filters in Flow Designer to drive a Pivot with BrivaRel";
            this.lblAddTreeFilters.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblAddTreeFilters.Visible = false;
            // 
            // tbllayoutUserPanel
            // 
            this.tbllayoutUserPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.tbllayoutUserPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tbllayoutUserPanel.BackColor = System.Drawing.Color.Transparent;
            this.tbllayoutUserPanel.ColumnCount = 1;
            this.tbllayoutUserPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutUserPanel.Controls.Add(this.tbllayoutButtons, 0, 0);
            this.tbllayoutUserPanel.Controls.Add(this.lblUserPanelLabel, 0, 2);
            this.tbllayoutUserPanel.Controls.Add(this.panelLogo, 0, 3);
            this.tbllayoutUserPanel.Controls.Add(this.panelFilters, 0, 1);
            this.tbllayoutUserPanel.Location = new System.Drawing.Point(2, 3);
            this.tbllayoutUserPanel.Margin = new System.Windows.Forms.Padding(1);
            this.tbllayoutUserPanel.Name = "tbllayoutUserPanel";
            this.tbllayoutUserPanel.RowCount = 4;
            this.tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutUserPanel.Size = new System.Drawing.Size(192, 553);
            this.tbllayoutUserPanel.TabIndex = 6;
            // 
            // tbllayoutButtons
            // 
            this.tbllayoutButtons.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.tbllayoutButtons.AutoSize = true;
            this.tbllayoutButtons.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbllayoutButtons.ColumnCount = 2;
            this.tbllayoutButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tbllayoutButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tbllayoutButtons.Controls.Add(this.btnSave, 0, 0);
            this.tbllayoutButtons.Controls.Add(this.btnRefresh, 1, 0);
            this.tbllayoutButtons.Location = new System.Drawing.Point(8, 5);
            this.tbllayoutButtons.Margin = new System.Windows.Forms.Padding(5);
            this.tbllayoutButtons.Name = "tbllayoutButtons";
            this.tbllayoutButtons.Padding = new System.Windows.Forms.Padding(3);
            this.tbllayoutButtons.RowCount = 1;
            this.tbllayoutButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutButtons.Size = new System.Drawing.Size(174, 38);
            this.tbllayoutButtons.TabIndex = 7;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnSave.AutoSize = true;
            this.btnSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSave.Enabled = false;
            this.btnSave.Font = new System.Drawing.Font("Calibri", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ForeColor = System.Drawing.Color.Black;
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.ImageKey = "save.png";
            this.btnSave.ImageList = this.BtnImages;
            this.btnSave.Location = new System.Drawing.Point(5, 6);
            this.btnSave.Name = "btnSave";
            this.btnSave.Padding = new System.Windows.Forms.Padding(5, 5, 10, 5);
            this.btnSave.Size = new System.Drawing.Size(77, 26);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRefresh.AutoSize = true;
            this.btnRefresh.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnRefresh.Enabled = false;
            this.btnRefresh.Font = new System.Drawing.Font("Calibri", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRefresh.ForeColor = System.Drawing.Color.Black;
            this.btnRefresh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRefresh.ImageIndex = 0;
            this.btnRefresh.ImageList = this.BtnImages;
            this.btnRefresh.Location = new System.Drawing.Point(92, 6);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Padding = new System.Windows.Forms.Padding(5, 5, 10, 5);
            this.btnRefresh.Size = new System.Drawing.Size(77, 26);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // tvFilters
            // 
            this.tvFilters.BackColor = System.Drawing.SystemColors.Window;
            this.tvFilters.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvFilters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFilters.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvFilters.Location = new System.Drawing.Point(0, 0);
            this.tvFilters.Margin = new System.Windows.Forms.Padding(5);
            this.tvFilters.Name = "tvFilters";
            this.tvFilters.Size = new System.Drawing.Size(174, 450);
            this.tvFilters.TabIndex = 0;
            this.tvFilters.OnAfterCheckComleted += new OnAfterCheckCompletedEventHandler(this.tvFilters_AfterCheckComleted);
            this.tvFilters.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFilters_BeforeCheck);
            this.tvFilters.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFilters_BeforeSelect);
            this.tvFilters.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFilters_AfterSelect);
            this.tvFilters.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvFilters_NodeMouseClick);
            // 
            // SelectImportDataFilter
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tbllayoutUserPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SelectImportDataFilter";
            this.Size = new System.Drawing.Size(192, 559);
            this.Load += new System.EventHandler(this.SelectImportDataFilter_Load);
            this.SizeChanged += new System.EventHandler(this.SelectImportDataFilter_SizeChanged);
            this.panelLogo.ResumeLayout(false);
            this.panelLogo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.panelFilters.ResumeLayout(false);
            this.panelFilters.PerformLayout();
            this.tbllayoutUserPanel.ResumeLayout(false);
            this.tbllayoutUserPanel.PerformLayout();
            this.tbllayoutButtons.ResumeLayout(false);
            this.tbllayoutButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        public System.Windows.Forms.Label lblUserPanelLabel;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ImageList BtnImages;
        private System.Windows.Forms.Panel panelLogo;
        private System.Windows.Forms.Panel panelFilters;
        private TriStateTreeView tvFilters;
        private System.Windows.Forms.TableLayoutPanel tbllayoutUserPanel;
        private System.Windows.Forms.TableLayoutPanel tbllayoutButtons;
        private System.Windows.Forms.Label lblAddTreeFilters;
        private System.Windows.Forms.LinkLabel linkReadMore;
    }
}
