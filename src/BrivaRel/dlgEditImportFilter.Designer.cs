namespace BrivaRel
{
using System;
using Properties;


    public partial class dlgEditImportFilter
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditImportFilter));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.imglstNodes = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.imagelstButtons = new System.Windows.Forms.ImageList(this.components);
            this.btnExecute = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.txtSQLQuery = new System.Windows.Forms.TextBox();
            this.gridResults = new System.Windows.Forms.DataGridView();
            this.chkExpandTopNode = new System.Windows.Forms.CheckBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.grSettings = new System.Windows.Forms.GroupBox();
            this.chkFirstItemAsDefault = new System.Windows.Forms.CheckBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            this.picProFeatureTreeFilters = new System.Windows.Forms.PictureBox();
            this.chkExpandedSelectedNodes = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridResults)).BeginInit();
            this.grSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureTreeFilters)).BeginInit();
            this.SuspendLayout();
            // 
            // imglstNodes
            // 
            this.imglstNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstNodes.ImageStream")));
            this.imglstNodes.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstNodes.Images.SetKeyName(0, Resources.FormEditImportFilter_FormatSQLowercase);
            this.imglstNodes.Images.SetKeyName(1, Resources.FormEditImportFilter_ImageCsvCapitalized);
            this.imglstNodes.Images.SetKeyName(2, Resources.FormEditImportFilter_ImageRepCapitalized);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.btnOk.Location = new System.Drawing.Point(806, 646);
            this.btnOk.Name = Resources.ButtonOk;
            this.btnOk.Size = new System.Drawing.Size(74, 24);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = Resources.ButtonOk;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.btnCancel.Location = new System.Drawing.Point(723, 646);
            this.btnCancel.Name = Resources.ButtonCancel;
            this.btnCancel.Size = new System.Drawing.Size(74, 24);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = Resources.ButtonCancel;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnStop
            // 
            this.btnStop.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.btnStop.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnStop.ImageKey = Resources.ButtonStopLowercase;
            this.btnStop.ImageList = this.imagelstButtons;
            this.btnStop.Location = new System.Drawing.Point(184, 646);
            this.btnStop.Name = Resources.ButtonStop;
            this.btnStop.Size = new System.Drawing.Size(92, 24);
            this.btnStop.TabIndex = 2;
            this.btnStop.Text = Resources.ButtonStop;
            this.btnStop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // imagelstButtons
            // 
            this.imagelstButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagelstButtons.ImageStream")));
            this.imagelstButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imagelstButtons.Images.SetKeyName(0, Resources.ButtonPlayLowercase);
            this.imagelstButtons.Images.SetKeyName(1, Resources.ButtonStopLowercase);
            // 
            // btnExecute
            // 
            this.btnExecute.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.btnExecute.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnExecute.ImageKey = Resources.ButtonPlayLowercase;
            this.btnExecute.ImageList = this.imagelstButtons;
            this.btnExecute.Location = new System.Drawing.Point(86, 646);
            this.btnExecute.Name = Resources.ButtonExecute;
            this.btnExecute.Size = new System.Drawing.Size(92, 24);
            this.btnExecute.TabIndex = 3;
            this.btnExecute.Text = Resources.ButtonExecute;
            this.btnExecute.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new System.EventHandler(this.btnExecute_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.Location = new System.Drawing.Point(13, 75);
            this.splitContainer.Name = Resources.SQSplitContainer;
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.txtSQLQuery);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.gridResults);
            this.splitContainer.Size = new System.Drawing.Size(866, 565);
            this.splitContainer.SplitterDistance = 200;
            this.splitContainer.TabIndex = 4;
            // 
            // txtSQLQuery
            // 
            this.txtSQLQuery.AcceptsReturn = true;
            this.txtSQLQuery.AcceptsTab = true;
            this.txtSQLQuery.AllowDrop = true;
            this.txtSQLQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLQuery.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtSQLQuery.Location = new System.Drawing.Point(0, 0);
            this.txtSQLQuery.Multiline = true;
            this.txtSQLQuery.Name = Resources.FieldTxtsql;
            this.txtSQLQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSQLQuery.Size = new System.Drawing.Size(866, 200);
            this.txtSQLQuery.TabIndex = 1;
            // 
            // gridResults
            // 
            this.gridResults.AllowUserToAddRows = false;
            this.gridResults.AllowUserToDeleteRows = false;
            this.gridResults.AllowUserToResizeRows = false;
            this.gridResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridResults.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.gridResults.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gridResults.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridResults.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.gridResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridResults.DefaultCellStyle = dataGridViewCellStyle2;
            this.gridResults.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridResults.Location = new System.Drawing.Point(-3, 3);
            this.gridResults.Name = Resources.FieldGridresults;
            this.gridResults.ReadOnly = true;
            this.gridResults.RowHeadersVisible = false;
            this.gridResults.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.gridResults.Size = new System.Drawing.Size(869, 359);
            this.gridResults.TabIndex = 5;
            this.gridResults.VirtualMode = true;
            // 
            // chkExpandTopNode
            // 
            this.chkExpandTopNode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkExpandTopNode.AutoSize = true;
            this.chkExpandTopNode.Checked = true;
            this.chkExpandTopNode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkExpandTopNode.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.chkExpandTopNode.Location = new System.Drawing.Point(7, 19);
            this.chkExpandTopNode.Name = Resources.CheckBoxExpandTopNodeLowercase;
            this.chkExpandTopNode.Size = new System.Drawing.Size(167, 20);
            this.chkExpandTopNode.TabIndex = 6;
            this.chkExpandTopNode.Text = Resources.CheckBoxExpandTopNode;
            this.chkExpandTopNode.UseVisualStyleBackColor = true;
            // 
            // txtName
            // 
            this.txtName.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtName.Location = new System.Drawing.Point(86, 12);
            this.txtName.Name = Resources.FieldTxtName;
            this.txtName.Size = new System.Drawing.Size(794, 25);
            this.txtName.TabIndex = 7;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblName.Location = new System.Drawing.Point(13, 16);
            this.lblName.Name = Resources.LabelLblname;
            this.lblName.Size = new System.Drawing.Size(43, 16);
            this.lblName.TabIndex = 8;
            this.lblName.Text = Resources.LabelName;
            // 
            // grSettings
            // 
            this.grSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grSettings.Controls.Add(this.chkExpandedSelectedNodes);
            this.grSettings.Controls.Add(this.chkFirstItemAsDefault);
            this.grSettings.Controls.Add(this.chkExpandTopNode);
            this.grSettings.Location = new System.Drawing.Point(13, 634);
            this.grSettings.Name = Resources.GrGroup1;
            this.grSettings.Size = new System.Drawing.Size(179, 85);
            this.grSettings.TabIndex = 13;
            this.grSettings.TabStop = false;
            this.grSettings.Text = Resources.GrText1;
            // 
            // chkFirstItemAsDefault
            // 
            this.chkFirstItemAsDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkFirstItemAsDefault.AutoSize = true;
            this.chkFirstItemAsDefault.Checked = true;
            this.chkFirstItemAsDefault.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFirstItemAsDefault.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.chkFirstItemAsDefault.Location = new System.Drawing.Point(7, 45);
            this.chkFirstItemAsDefault.Name = Resources.CheckBoxFirstItemAsDefaultLowercase;
            this.chkFirstItemAsDefault.Size = new System.Drawing.Size(127, 20);
            this.chkFirstItemAsDefault.TabIndex = 9;
            this.chkFirstItemAsDefault.Text = Resources.CheckBoxFirstItemAsDefault;
            this.chkFirstItemAsDefault.UseVisualStyleBackColor = true;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.progressBar.Location = new System.Drawing.Point(285, 646);
            this.progressBar.MarqueeAnimationSpeed = 40;
            this.progressBar.Name = nameof(progressBar);
            this.progressBar.Size = new System.Drawing.Size(309, 24);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 10;
            this.progressBar.Visible = false;
            // 
            // lnkInsertParameter
            // 
            this.lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkInsertParameter.AutoSize = true;
            this.lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            this.lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Location = new System.Drawing.Point(683, 16);
            this.lnkInsertParameter.Name = Resources.LinkLinkinsertparameter;
            this.lnkInsertParameter.Size = new System.Drawing.Size(196, 16);
            this.lnkInsertParameter.TabIndex = 11;
            this.lnkInsertParameter.TabStop = true;
            this.lnkInsertParameter.Text = Resources.LinkInsertParameter;
            this.lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInsertParameter_LinkClicked);
            // 
            // picProFeatureTreeFilters
            // 
            this.picProFeatureTreeFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picProFeatureTreeFilters.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureTreeFilters.Image = ((System.Drawing.Image)(resources.GetObject("picProFeatureTreeFilters.Image")));
            this.picProFeatureTreeFilters.Location = new System.Drawing.Point(884, 17);
            this.picProFeatureTreeFilters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.picProFeatureTreeFilters.Name = Resources.PictureBoxPicturebox11;
            this.picProFeatureTreeFilters.Size = new System.Drawing.Size(15, 15);
            this.picProFeatureTreeFilters.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picProFeatureTreeFilters.TabIndex = 12;
            this.picProFeatureTreeFilters.TabStop = false;
            this.picProFeatureTreeFilters.Click += new System.EventHandler(this.picProFeatureTreeFilters_Click);
            // 
            // chkExpandedSelectedNodes
            // 
            this.chkExpandedSelectedNodes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkExpandedSelectedNodes.AutoSize = true;
            this.chkExpandedSelectedNodes.Font = new System.Drawing.Font(Resources.FontNameLibreFranklin, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.chkExpandedSelectedNodes.Location = new System.Drawing.Point(7, 63);
            this.chkExpandedSelectedNodes.Name = Resources.CheckExpandedSelectedNodesLowercase;
            this.chkExpandedSelectedNodes.Size = new System.Drawing.Size(173, 20);
            this.chkExpandedSelectedNodes.TabIndex = 12;
            this.chkExpandedSelectedNodes.Text = Resources.CheckExpandedSelectedNodes;
            this.chkExpandedSelectedNodes.UseVisualStyleBackColor = true;
            // 
            // dlgEditImportFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(912, 679);
            this.Controls.Add(this.picProFeatureTreeFilters);
            this.Controls.Add(this.lnkInsertParameter);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnExecute);
            this.Controls.Add(this.grSettings);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Name = Resources.FormDlgEditImportFilter;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Resources.FormEditImportFilterTitle;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.dlgEditImportFilter_FormClosed);
            this.Load += new System.EventHandler(this.dlgEditImport_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridResults)).EndInit();
            this.grSettings.ResumeLayout(false);
            this.grSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureTreeFilters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ImageList imglstNodes;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TextBox txtSQLQuery;
        private System.Windows.Forms.Button btnExecute;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.DataGridView gridResults;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.ImageList imagelstButtons;
        private System.Windows.Forms.CheckBox chkExpandTopNode;
        private System.Windows.Forms.GroupBox grSettings;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.LinkLabel lnkInsertParameter;
        private System.Windows.Forms.CheckBox chkFirstItemAsDefault;
        private System.Windows.Forms.PictureBox picProFeatureTreeFilters;
        private System.Windows.Forms.CheckBox chkExpandedSelectedNodes;
    }
}
