namespace BrivaRel
{
    partial class ColumnsTabContent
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnsTabContent));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.imlstDBIcons = new System.Windows.Forms.ImageList(this.components);
            this.gvColumns = new System.Windows.Forms.DataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ShowColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ReadOnly = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DropDownList = new System.Windows.Forms.DataGridViewImageColumn();
            this.Settings = new System.Windows.Forms.DataGridViewImageColumn();
            this.tbllayoutColumns = new System.Windows.Forms.TableLayoutPanel();
            this.ucSelectedTable = new InfoHeader();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.dataGridViewImageColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gvColumns)).BeginInit();
            this.tbllayoutColumns.SuspendLayout();
            this.SuspendLayout();
            // 
            // imlstDBIcons
            // 
            this.imlstDBIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlstDBIcons.ImageStream")));
            this.imlstDBIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imlstDBIcons.Images.SetKeyName(0, "");
            this.imlstDBIcons.Images.SetKeyName(1, "");
            this.imlstDBIcons.Images.SetKeyName(2, "");
            // 
            // gvColumns
            // 
            this.gvColumns.AllowDrop = true;
            this.gvColumns.AllowUserToAddRows = false;
            this.gvColumns.AllowUserToDeleteRows = false;
            this.gvColumns.AllowUserToResizeRows = false;
            this.gvColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gvColumns.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.None;
            this.gvColumns.BackgroundColor = System.Drawing.Color.White;
            this.gvColumns.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvColumns.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.gvColumns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvColumns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ShowColumn,
            this.ReadOnly,
            this.DropDownList,
            this.Settings});
            this.gvColumns.Cursor = System.Windows.Forms.Cursors.Default;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightGray;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvColumns.DefaultCellStyle = dataGridViewCellStyle2;
            this.gvColumns.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gvColumns.GridColor = System.Drawing.SystemColors.ControlLight;
            this.gvColumns.Location = new System.Drawing.Point(3, 33);
            this.gvColumns.MultiSelect = false;
            this.gvColumns.Name = "gvColumns";
            this.gvColumns.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.Maroon;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvColumns.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.gvColumns.RowHeadersWidth = 30;
            this.gvColumns.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvColumns.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.gvColumns.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvColumns.RowTemplate.Height = 24;
            this.gvColumns.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.RowHeaderSelect;
            this.gvColumns.Size = new System.Drawing.Size(394, 431);
            this.gvColumns.TabIndex = 0;
            this.gvColumns.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellClick);
            this.gvColumns.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellContentClick);
            this.gvColumns.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellMouseEnter);
            this.gvColumns.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvColumns_CellValueChanged);
            this.gvColumns.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.gvColumns_DataError);
            this.gvColumns.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.gvColumns_RowPostPaint);
            this.gvColumns.Scroll += new System.Windows.Forms.ScrollEventHandler(this.gvColumns_Scroll);
            this.gvColumns.SizeChanged += new System.EventHandler(this.gvColumns_SizeChanged);
            this.gvColumns.DragDrop += new System.Windows.Forms.DragEventHandler(this.gvColumns_DragDrop);
            this.gvColumns.DragOver += new System.Windows.Forms.DragEventHandler(this.gvColumns_DragOver);
            this.gvColumns.MouseClick += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseClick);
            this.gvColumns.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseDown);
            this.gvColumns.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseMove);
            this.gvColumns.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gvColumns_MouseUp);
            // 
            // ColumnName
            // 
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ColumnName.DefaultCellStyle = dataGridViewCellStyle5;
            this.ColumnName.FillWeight = 100F;
            this.ColumnName.HeaderText = "";
            this.ColumnName.MinimumWidth = 100;
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ColumnName.Width = 150;
            // 
            // ShowColumn
            // 
            this.ShowColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ShowColumn.FillWeight = 50F;
            this.ShowColumn.HeaderText = "";
            this.ShowColumn.Name = "ShowColumn";
            this.ShowColumn.Width = 70;
            // 
            // ReadOnly
            // 
            this.ReadOnly.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ReadOnly.FillWeight = 50F;
            this.ReadOnly.HeaderText = "";
            this.ReadOnly.Name = "ReadOnly";
            this.ReadOnly.Width = 90;
            // 
            // DropDownList
            // 
            this.DropDownList.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DropDownList.HeaderText = "";
            this.DropDownList.MinimumWidth = 30;
            this.DropDownList.Name = "DropDownList";
            this.DropDownList.Width = 30;
            // 
            // Settings
            // 
            this.Settings.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Settings.Description = "";
            this.Settings.HeaderText = "";
            this.Settings.Image = ((System.Drawing.Image)(resources.GetObject("Settings.Image")));
            this.Settings.MinimumWidth = 30;
            this.Settings.Name = "Settings";
            this.Settings.Width = 30;
            // 
            // tbllayoutColumns
            // 
            this.tbllayoutColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbllayoutColumns.BackColor = System.Drawing.Color.White;
            this.tbllayoutColumns.ColumnCount = 1;
            this.tbllayoutColumns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutColumns.Controls.Add(this.gvColumns, 0, 1);
            this.tbllayoutColumns.Controls.Add(this.ucSelectedTable, 0, 0);
            this.tbllayoutColumns.Location = new System.Drawing.Point(0, 0);
            this.tbllayoutColumns.Name = "tbllayoutColumns";
            this.tbllayoutColumns.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.tbllayoutColumns.RowCount = 2;
            this.tbllayoutColumns.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutColumns.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutColumns.Size = new System.Drawing.Size(400, 470);
            this.tbllayoutColumns.TabIndex = 0;
            // 
            // ucSelectedTable
            // 
            this.ucSelectedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedTable.Location = new System.Drawing.Point(3, 3);
            this.ucSelectedTable.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.ucSelectedTable.Name = "ucSelectedTable";
            this.ucSelectedTable.Size = new System.Drawing.Size(394, 24);
            this.ucSelectedTable.TabIndex = 1;
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            // 
            // dataGridViewImageColumn2
            // 
            this.dataGridViewImageColumn2.Description = "";
            this.dataGridViewImageColumn2.HeaderText = "";
            this.dataGridViewImageColumn2.Image = ((System.Drawing.Image)(resources.GetObject("dataGridViewImageColumn2.Image")));
            this.dataGridViewImageColumn2.Name = "dataGridViewImageColumn2";
            // 
            // ColumnsTabContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tbllayoutColumns);
            this.Name = "ColumnsTabContent";
            this.Size = new System.Drawing.Size(400, 470);
            this.Load += new System.EventHandler(this.ColumnsTabContent_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gvColumns)).EndInit();
            this.tbllayoutColumns.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imlstDBIcons;
        private System.Windows.Forms.DataGridView gvColumns;
        private System.Windows.Forms.TableLayoutPanel tbllayoutColumns;
        private InfoHeader ucSelectedTable;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ShowColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ReadOnly;
        private System.Windows.Forms.DataGridViewImageColumn DropDownList;
        private System.Windows.Forms.DataGridViewImageColumn Settings;
    }
}
