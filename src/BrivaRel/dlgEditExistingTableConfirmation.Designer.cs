namespace BrivaRel
{
   public partial class dlgEditExistingTableConfirmation
   {
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditExistingTableConfirmation));
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
         this.btnOk = new System.Windows.Forms.Button();
         this.btnCancel = new System.Windows.Forms.Button();
         this.imlstDBIcons = new System.Windows.Forms.ImageList(this.components);
         this.grpEditTable = new System.Windows.Forms.GroupBox();
         this.tbllayoutIdentity = new System.Windows.Forms.TableLayoutPanel();
         this.chkIdentity = new System.Windows.Forms.CheckBox();
         this.tbllayoutDefaultValue = new System.Windows.Forms.TableLayoutPanel();
         this.txtDefaultValue = new System.Windows.Forms.TextBox();
         this.chkDefaultValue = new System.Windows.Forms.CheckBox();
         this.gvTableColumns = new System.Windows.Forms.DataGridView();
         this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.ColumnDataType = new System.Windows.Forms.DataGridViewComboBoxColumn();
         this.Length = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.IsPrimaryKey = new System.Windows.Forms.DataGridViewCheckBoxColumn();
         this.AllowNull = new System.Windows.Forms.DataGridViewCheckBoxColumn();
         this.IsIdentity = new System.Windows.Forms.DataGridViewCheckBoxColumn();
         this.HasDefaultValue = new System.Windows.Forms.DataGridViewCheckBoxColumn();
         this.DefaultValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.lnkDeleteColumn = new System.Windows.Forms.LinkLabel();
         this.lboValidationErrors = new System.Windows.Forms.ListBox();
         this.lnkAddColumn = new System.Windows.Forms.LinkLabel();
         this.lblDatabaseAndTable = new System.Windows.Forms.Label();
         this.imlstFilterButtonImage = new System.Windows.Forms.ImageList(this.components);
         this.tooltipFilterButton = new System.Windows.Forms.ToolTip(this.components);
         this.picShowDBFilter = new System.Windows.Forms.PictureBox();
         this.grpSelectTable = new System.Windows.Forms.GroupBox();
         this.lnkRenameTable = new System.Windows.Forms.LinkLabel();
         this.tvDatabaseAndTables = new System.Windows.Forms.TreeView();
         this.txtTableFilter = new System.Windows.Forms.TextBox();
         this.txtDatabaseFilter = new System.Windows.Forms.TextBox();
         this.lnkEditServer = new System.Windows.Forms.LinkLabel();
         this.grpSqlServer = new System.Windows.Forms.GroupBox();
         this.lblSqlServer = new System.Windows.Forms.Label();
         this.grpSelectedTable = new System.Windows.Forms.GroupBox();
         this.btnApply = new System.Windows.Forms.Button();
         this.splitContainer1 = new System.Windows.Forms.SplitContainer();
         this.grpEditTable.SuspendLayout();
         this.tbllayoutIdentity.SuspendLayout();
         this.tbllayoutDefaultValue.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.gvTableColumns)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.picShowDBFilter)).BeginInit();
         this.grpSelectTable.SuspendLayout();
         this.grpSqlServer.SuspendLayout();
         this.grpSelectedTable.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
         this.splitContainer1.Panel1.SuspendLayout();
         this.splitContainer1.Panel2.SuspendLayout();
         this.splitContainer1.SuspendLayout();
         this.SuspendLayout();
         // 
         // btnOk
         // 
         this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.btnOk.Location = new System.Drawing.Point(441, 321);
         this.btnOk.Name = "btnOk";
         this.btnOk.Size = new System.Drawing.Size(62, 27);
         this.btnOk.TabIndex = 4;
         this.btnOk.Text = "&Ok";
         this.btnOk.UseVisualStyleBackColor = true;
         this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.btnCancel.Location = new System.Drawing.Point(369, 321);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(62, 27);
         this.btnCancel.TabIndex = 3;
         this.btnCancel.Text = "&Cancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
         // 
         // imlstDBIcons
         // 
         this.imlstDBIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlstDBIcons.ImageStream")));
         this.imlstDBIcons.TransparentColor = System.Drawing.Color.Transparent;
         this.imlstDBIcons.Images.SetKeyName(0, "Server.bmp");
         this.imlstDBIcons.Images.SetKeyName(1, "Database.ico");
         this.imlstDBIcons.Images.SetKeyName(2, "Table.ico");
         this.imlstDBIcons.Images.SetKeyName(3, "View.ico");
         this.imlstDBIcons.Images.SetKeyName(4, "VwColumn.ico");
         // 
         // grpEditTable
         // 
         this.grpEditTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.grpEditTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.grpEditTable.Controls.Add(this.tbllayoutIdentity);
         this.grpEditTable.Controls.Add(this.tbllayoutDefaultValue);
         this.grpEditTable.Controls.Add(this.gvTableColumns);
         this.grpEditTable.Controls.Add(this.lnkDeleteColumn);
         this.grpEditTable.Controls.Add(this.lboValidationErrors);
         this.grpEditTable.Controls.Add(this.lnkAddColumn);
         this.grpEditTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.grpEditTable.ForeColor = System.Drawing.Color.DimGray;
         this.grpEditTable.Location = new System.Drawing.Point(9, 7);
         this.grpEditTable.Margin = new System.Windows.Forms.Padding(3);
         this.grpEditTable.Name = "grpEditTable";
         this.grpEditTable.Padding = new System.Windows.Forms.Padding(3);
         this.grpEditTable.Size = new System.Drawing.Size(494, 306);
         this.grpEditTable.TabIndex = 2;
         this.grpEditTable.TabStop = false;
         this.grpEditTable.Text = "Table Definition";
         // 
         // tbllayoutIdentity
         // 
         this.tbllayoutIdentity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.tbllayoutIdentity.ColumnCount = 1;
         this.tbllayoutIdentity.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tbllayoutIdentity.Controls.Add(this.chkIdentity, 0, 0);
         this.tbllayoutIdentity.ForeColor = System.Drawing.Color.White;
         this.tbllayoutIdentity.Location = new System.Drawing.Point(216, 3);
         this.tbllayoutIdentity.Name = "tbllayoutIdentity";
         this.tbllayoutIdentity.RowCount = 1;
         this.tbllayoutIdentity.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tbllayoutIdentity.Size = new System.Drawing.Size(99, 48);
         this.tbllayoutIdentity.TabIndex = 13;
         // 
         // chkIdentity
         // 
         this.chkIdentity.Anchor = System.Windows.Forms.AnchorStyles.Right;
         this.chkIdentity.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.chkIdentity.ForeColor = System.Drawing.Color.DimGray;
         this.chkIdentity.Location = new System.Drawing.Point(26, 0);
         this.chkIdentity.Name = "chkIdentity";
         this.chkIdentity.Size = new System.Drawing.Size(73, 48);
         this.chkIdentity.TabIndex = 16;
         this.chkIdentity.Text = "Identity";
         this.chkIdentity.UseVisualStyleBackColor = true;
         this.chkIdentity.CheckedChanged += new System.EventHandler(this.chkIdentity_CheckedChanged);
         // 
         // tbllayoutDefaultValue
         // 
         this.tbllayoutDefaultValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.tbllayoutDefaultValue.ColumnCount = 2;
         this.tbllayoutDefaultValue.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tbllayoutDefaultValue.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tbllayoutDefaultValue.Controls.Add(this.txtDefaultValue, 1, 0);
         this.tbllayoutDefaultValue.Controls.Add(this.chkDefaultValue, 0, 0);
         this.tbllayoutDefaultValue.Location = new System.Drawing.Point(11, 95);
         this.tbllayoutDefaultValue.Name = "tbllayoutDefaultValue";
         this.tbllayoutDefaultValue.RowCount = 1;
         this.tbllayoutDefaultValue.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tbllayoutDefaultValue.Size = new System.Drawing.Size(304, 50);
         this.tbllayoutDefaultValue.TabIndex = 18;
         // 
         // txtDefaultValue
         // 
         this.txtDefaultValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
         this.txtDefaultValue.Enabled = false;
         this.txtDefaultValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.txtDefaultValue.ForeColor = System.Drawing.Color.Black;
         this.txtDefaultValue.Location = new System.Drawing.Point(95, 15);
         this.txtDefaultValue.Margin = new System.Windows.Forms.Padding(3, 15, 6, 15);
         this.txtDefaultValue.Name = "txtDefaultValue";
         this.txtDefaultValue.Size = new System.Drawing.Size(203, 20);
         this.txtDefaultValue.TabIndex = 17;
         this.txtDefaultValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtDefaultValue_KeyUp);
         // 
         // chkDefaultValue
         // 
         this.chkDefaultValue.Anchor = System.Windows.Forms.AnchorStyles.Right;
         this.chkDefaultValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.chkDefaultValue.Location = new System.Drawing.Point(12, 0);
         this.chkDefaultValue.Name = "chkDefaultValue";
         this.chkDefaultValue.Size = new System.Drawing.Size(74, 50);
         this.chkDefaultValue.TabIndex = 16;
         this.chkDefaultValue.Text = "Default Value";
         this.chkDefaultValue.UseVisualStyleBackColor = true;
         this.chkDefaultValue.CheckedChanged += new System.EventHandler(this.chkDefaultValue_CheckedChanged);
         // 
         // gvTableColumns
         // 
         this.gvTableColumns.AllowUserToAddRows = false;
         this.gvTableColumns.AllowUserToDeleteRows = false;
         this.gvTableColumns.AllowUserToResizeRows = false;
         this.gvTableColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.gvTableColumns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
         this.gvTableColumns.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
         this.gvTableColumns.BackgroundColor = System.Drawing.Color.White;
         this.gvTableColumns.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
         this.gvTableColumns.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
         dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
         dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
         dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
         this.gvTableColumns.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
         this.gvTableColumns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.gvTableColumns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnDataType,
            this.Length,
            this.IsPrimaryKey,
            this.AllowNull,
            this.IsIdentity,
            this.HasDefaultValue,
            this.DefaultValue});
         this.gvTableColumns.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
         this.gvTableColumns.GridColor = System.Drawing.SystemColors.ControlLight;
         this.gvTableColumns.Location = new System.Drawing.Point(6, 55);
         this.gvTableColumns.MultiSelect = false;
         this.gvTableColumns.Name = "gvTableColumns";
         dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle2.BackColor = System.Drawing.Color.DarkGray;
         dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
         dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
         dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
         this.gvTableColumns.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
         this.gvTableColumns.RowHeadersVisible = false;
         this.gvTableColumns.RowHeadersWidth = 20;
         this.gvTableColumns.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
         this.gvTableColumns.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.gvTableColumns.RowTemplate.Height = 25;
         this.gvTableColumns.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
         this.gvTableColumns.ShowEditingIcon = false;
         this.gvTableColumns.Size = new System.Drawing.Size(480, 147);
         this.gvTableColumns.TabIndex = 14;
         this.gvTableColumns.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTableColumns_CellEnter);
         this.gvTableColumns.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTableColumns_CellLeave);
         this.gvTableColumns.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTableColumns_CellValueChanged);
         this.gvTableColumns.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.gvTableColumns_EditingControlShowing);
         this.gvTableColumns.RowLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTableColumns_RowLeave);
         // 
         // ColumnName
         // 
         this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.ColumnName.FillWeight = 30F;
         this.ColumnName.HeaderText = "Name";
         this.ColumnName.Name = "ColumnName";
         // 
         // ColumnDataType
         // 
         this.ColumnDataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.ColumnDataType.FillWeight = 30F;
         this.ColumnDataType.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
         this.ColumnDataType.HeaderText = "DataType";
         this.ColumnDataType.Name = "ColumnDataType";
         this.ColumnDataType.Width = 130;
         // 
         // Length
         // 
         this.Length.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
         dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         this.Length.DefaultCellStyle = dataGridViewCellStyle3;
         this.Length.FillWeight = 15F;
         this.Length.HeaderText = "Length";
         this.Length.Name = "Length";
         this.Length.Width = 54;
         // 
         // IsPrimaryKey
         // 
         this.IsPrimaryKey.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.IsPrimaryKey.HeaderText = "Primary Key";
         this.IsPrimaryKey.Name = "IsPrimaryKey";
         this.IsPrimaryKey.Width = 60;
         // 
         // AllowNull
         // 
         this.AllowNull.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.AllowNull.HeaderText = "Null?";
         this.AllowNull.Name = "AllowNull";
         this.AllowNull.Width = 45;
         // 
         // IsIdentity
         // 
         this.IsIdentity.HeaderText = "Identity";
         this.IsIdentity.Name = "IsIdentity";
         this.IsIdentity.Visible = false;
         // 
         // HasDefaultValue
         // 
         this.HasDefaultValue.HeaderText = "Default";
         this.HasDefaultValue.Name = "HasDefaultValue";
         this.HasDefaultValue.Visible = false;
         // 
         // DefaultValue
         // 
         this.DefaultValue.HeaderText = "Default Value";
         this.DefaultValue.Name = "DefaultValue";
         this.DefaultValue.Visible = false;
         // 
         // lnkDeleteColumn
         // 
         this.lnkDeleteColumn.ActiveLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkDeleteColumn.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.lnkDeleteColumn.DisabledLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkDeleteColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lnkDeleteColumn.LinkColor = System.Drawing.Color.SteelBlue;
         this.lnkDeleteColumn.Location = new System.Drawing.Point(387, 14);
         this.lnkDeleteColumn.Name = "lnkDeleteColumn";
         this.lnkDeleteColumn.Size = new System.Drawing.Size(90, 35);
         this.lnkDeleteColumn.TabIndex = 11;
         this.lnkDeleteColumn.TabStop = true;
         this.lnkDeleteColumn.Text = "Remove Column";
         this.lnkDeleteColumn.VisitedLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkDeleteColumn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkDeleteColumn_LinkClicked);
         // 
         // lboValidationErrors
         // 
         this.lboValidationErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.lboValidationErrors.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.lboValidationErrors.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.lboValidationErrors.ForeColor = System.Drawing.Color.DimGray;
         this.lboValidationErrors.FormattingEnabled = true;
         this.lboValidationErrors.HorizontalScrollbar = true;
         this.lboValidationErrors.ItemHeight = 13;
         this.lboValidationErrors.Location = new System.Drawing.Point(323, 147);
         this.lboValidationErrors.Name = "lboValidationErrors";
         this.lboValidationErrors.SelectionMode = System.Windows.Forms.SelectionMode.None;
         this.lboValidationErrors.Size = new System.Drawing.Size(164, 143);
         this.lboValidationErrors.TabIndex = 15;
         // 
         // lnkAddColumn
         // 
         this.lnkAddColumn.ActiveLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkAddColumn.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.lnkAddColumn.DisabledLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkAddColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lnkAddColumn.LinkColor = System.Drawing.Color.SteelBlue;
         this.lnkAddColumn.Location = new System.Drawing.Point(16, 14);
         this.lnkAddColumn.Name = "lnkAddColumn";
         this.lnkAddColumn.Size = new System.Drawing.Size(67, 35);
         this.lnkAddColumn.TabIndex = 9;
         this.lnkAddColumn.TabStop = true;
         this.lnkAddColumn.Text = "Add Column";
         this.lnkAddColumn.VisitedLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkAddColumn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAddColumn_LinkClicked);
         // 
         // lblDatabaseAndTable
         // 
         this.lblDatabaseAndTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.lblDatabaseAndTable.AutoEllipsis = true;
         this.lblDatabaseAndTable.BackColor = System.Drawing.Color.Transparent;
         this.lblDatabaseAndTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lblDatabaseAndTable.Location = new System.Drawing.Point(11, 17);
         this.lblDatabaseAndTable.Name = "lblDatabaseAndTable";
         this.lblDatabaseAndTable.Size = new System.Drawing.Size(485, 14);
         this.lblDatabaseAndTable.TabIndex = 18;
         this.lblDatabaseAndTable.Text = "label1";
         // 
         // imlstFilterButtonImage
         // 
         this.imlstFilterButtonImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlstFilterButtonImage.ImageStream")));
         this.imlstFilterButtonImage.TransparentColor = System.Drawing.Color.Transparent;
         this.imlstFilterButtonImage.Images.SetKeyName(0, "FilterActive.png");
         this.imlstFilterButtonImage.Images.SetKeyName(1, "FilterNormal.png");
         // 
         // tooltipFilterButton
         // 
         this.tooltipFilterButton.AutoPopDelay = 5000;
         this.tooltipFilterButton.BackColor = System.Drawing.Color.White;
         this.tooltipFilterButton.InitialDelay = 500;
         this.tooltipFilterButton.ReshowDelay = 200;
         // 
         // picShowDBFilter
         // 
         this.picShowDBFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.picShowDBFilter.Cursor = System.Windows.Forms.Cursors.Hand;
         this.picShowDBFilter.Image = global::BrivaRel.Properties.Resources.Filter;
         this.picShowDBFilter.Location = new System.Drawing.Point(426, 16);
         this.picShowDBFilter.Margin = new System.Windows.Forms.Padding(3, 5, 6, 0);
         this.picShowDBFilter.Name = "picShowDBFilter";
         this.picShowDBFilter.Size = new System.Drawing.Size(62, 37);
         this.picShowDBFilter.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
         this.picShowDBFilter.TabIndex = 16;
         this.picShowDBFilter.TabStop = false;
         this.picShowDBFilter.Visible = false;
         this.picShowDBFilter.Click += new System.EventHandler(this.picShowDBFilter_Click);
         // 
         // grpSelectTable
         // 
         this.grpSelectTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.grpSelectTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.grpSelectTable.Controls.Add(this.lnkRenameTable);
         this.grpSelectTable.Controls.Add(this.picShowDBFilter);
         this.grpSelectTable.Controls.Add(this.tvDatabaseAndTables);
         this.grpSelectTable.Controls.Add(this.txtTableFilter);
         this.grpSelectTable.Controls.Add(this.txtDatabaseFilter);
         this.grpSelectTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.grpSelectTable.ForeColor = System.Drawing.Color.DimGray;
         this.grpSelectTable.Location = new System.Drawing.Point(12, 90);
         this.grpSelectTable.Margin = new System.Windows.Forms.Padding(3);
         this.grpSelectTable.Name = "grpSelectTable";
         this.grpSelectTable.Padding = new System.Windows.Forms.Padding(3);
         this.grpSelectTable.Size = new System.Drawing.Size(494, 325);
         this.grpSelectTable.TabIndex = 0;
         this.grpSelectTable.TabStop = false;
         this.grpSelectTable.Text = "Database Selection";
         // 
         // lnkRenameTable
         // 
         this.lnkRenameTable.ActiveLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkRenameTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.lnkRenameTable.BackColor = System.Drawing.Color.White;
         this.lnkRenameTable.DisabledLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkRenameTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lnkRenameTable.LinkColor = System.Drawing.Color.SteelBlue;
         this.lnkRenameTable.Location = new System.Drawing.Point(338, 288);
         this.lnkRenameTable.Name = "lnkRenameTable";
         this.lnkRenameTable.Size = new System.Drawing.Size(79, 35);
         this.lnkRenameTable.TabIndex = 2;
         this.lnkRenameTable.TabStop = true;
         this.lnkRenameTable.Text = "Rename Table";
         this.lnkRenameTable.VisitedLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkRenameTable.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkRenameTable_LinkClicked);
         // 
         // tvDatabaseAndTables
         // 
         this.tvDatabaseAndTables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.tvDatabaseAndTables.BackColor = System.Drawing.SystemColors.Window;
         this.tvDatabaseAndTables.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.tvDatabaseAndTables.HideSelection = false;
         this.tvDatabaseAndTables.ImageIndex = 0;
         this.tvDatabaseAndTables.ImageList = this.imlstDBIcons;
         this.tvDatabaseAndTables.Location = new System.Drawing.Point(11, 60);
         this.tvDatabaseAndTables.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
         this.tvDatabaseAndTables.Name = "tvDatabaseAndTables";
         this.tvDatabaseAndTables.SelectedImageIndex = 0;
         this.tvDatabaseAndTables.ShowLines = false;
         this.tvDatabaseAndTables.Size = new System.Drawing.Size(477, 222);
         this.tvDatabaseAndTables.TabIndex = 1;
         this.tvDatabaseAndTables.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDatabaseAndTables_BeforeSelect);
         this.tvDatabaseAndTables.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvDatabaseAndTables_AfterSelect);
         // 
         // txtTableFilter
         // 
         this.txtTableFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.txtTableFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.txtTableFilter.ForeColor = System.Drawing.Color.DarkGray;
         this.txtTableFilter.Location = new System.Drawing.Point(214, 16);
         this.txtTableFilter.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
         this.txtTableFilter.Name = "txtTableFilter";
         this.txtTableFilter.Size = new System.Drawing.Size(208, 20);
         this.txtTableFilter.TabIndex = 16;
         this.txtTableFilter.Text = "Table filter criteria...";
         this.txtTableFilter.Enter += new System.EventHandler(this.txtTableFilter_Enter);
         this.txtTableFilter.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtTableFilter_KeyUp);
         this.txtTableFilter.Leave += new System.EventHandler(this.txtTableFilter_Leave);
         // 
         // txtDatabaseFilter
         // 
         this.txtDatabaseFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.txtDatabaseFilter.ForeColor = System.Drawing.Color.DarkGray;
         this.txtDatabaseFilter.Location = new System.Drawing.Point(3, 16);
         this.txtDatabaseFilter.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
         this.txtDatabaseFilter.Name = "txtDatabaseFilter";
         this.txtDatabaseFilter.Size = new System.Drawing.Size(208, 20);
         this.txtDatabaseFilter.TabIndex = 0;
         this.txtDatabaseFilter.Text = "Database filter criteria...";
         this.txtDatabaseFilter.Enter += new System.EventHandler(this.txtDatabaseFilter_Enter);
         this.txtDatabaseFilter.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtDatabaseFilter_KeyUp);
         this.txtDatabaseFilter.Leave += new System.EventHandler(this.txtDatabaseFilter_Leave);
         // 
         // lnkEditServer
         // 
         this.lnkEditServer.ActiveLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkEditServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.lnkEditServer.BackColor = System.Drawing.Color.White;
         this.lnkEditServer.DisabledLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkEditServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lnkEditServer.LinkColor = System.Drawing.Color.SteelBlue;
         this.lnkEditServer.Location = new System.Drawing.Point(435, 12);
         this.lnkEditServer.Margin = new System.Windows.Forms.Padding(3);
         this.lnkEditServer.Name = "lnkEditServer";
         this.lnkEditServer.Size = new System.Drawing.Size(59, 15);
         this.lnkEditServer.TabIndex = 2;
         this.lnkEditServer.TabStop = true;
         this.lnkEditServer.Text = "Edit";
         this.lnkEditServer.VisitedLinkColor = System.Drawing.Color.SteelBlue;
         this.lnkEditServer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkEditServer_LinkClicked);
         // 
         // grpSqlServer
         // 
         this.grpSqlServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.grpSqlServer.Controls.Add(this.lnkEditServer);
         this.grpSqlServer.Controls.Add(this.lblSqlServer);
         this.grpSqlServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.grpSqlServer.ForeColor = System.Drawing.Color.DimGray;
         this.grpSqlServer.Location = new System.Drawing.Point(12, 8);
         this.grpSqlServer.Margin = new System.Windows.Forms.Padding(3);
         this.grpSqlServer.Name = "grpSqlServer";
         this.grpSqlServer.Size = new System.Drawing.Size(500, 79);
         this.grpSqlServer.TabIndex = 1;
         this.grpSqlServer.TabStop = false;
         this.grpSqlServer.Text = "SQL Server";
         // 
         // lblSqlServer
         // 
         this.lblSqlServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.lblSqlServer.BackColor = System.Drawing.Color.Transparent;
         this.lblSqlServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lblSqlServer.Location = new System.Drawing.Point(8, 17);
         this.lblSqlServer.Margin = new System.Windows.Forms.Padding(3);
         this.lblSqlServer.Name = "lblSqlServer";
         this.lblSqlServer.Size = new System.Drawing.Size(424, 14);
         this.lblSqlServer.TabIndex = 1;
         this.lblSqlServer.Text = "label1";
         // 
         // grpSelectedTable
         // 
         this.grpSelectedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.grpSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.grpSelectedTable.Controls.Add(this.lblDatabaseAndTable);
         this.grpSelectedTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.grpSelectedTable.ForeColor = System.Drawing.Color.DimGray;
         this.grpSelectedTable.Location = new System.Drawing.Point(9, 8);
         this.grpSelectedTable.Margin = new System.Windows.Forms.Padding(3);
         this.grpSelectedTable.Name = "grpSelectedTable";
         this.grpSelectedTable.Size = new System.Drawing.Size(500, 46);
         this.grpSelectedTable.TabIndex = 5;
         this.grpSelectedTable.TabStop = false;
         this.grpSelectedTable.Text = "Selected Table";
         // 
         // btnApply
         // 
         this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.btnApply.Location = new System.Drawing.Point(297, 321);
         this.btnApply.Name = "btnApply";
         this.btnApply.Size = new System.Drawing.Size(62, 27);
         this.btnApply.TabIndex = 2;
         this.btnApply.Text = "Apply";
         this.btnApply.UseVisualStyleBackColor = true;
         this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
         // 
         // splitContainer1
         // 
         this.splitContainer1.BackColor = System.Drawing.Color.DimGray;
         this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.splitContainer1.Location = new System.Drawing.Point(0, 0);
         this.splitContainer1.Name = "splitContainer1";
         // 
         // splitContainer1.Panel1
         // 
         this.splitContainer1.Panel1.BackColor = System.Drawing.Color.White;
         this.splitContainer1.Panel1.Controls.Add(this.grpSqlServer);
         this.splitContainer1.Panel1.Controls.Add(this.grpSelectTable);
         // 
         // splitContainer1.Panel2
         // 
         this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
         this.splitContainer1.Panel2.Controls.Add(this.btnApply);
         this.splitContainer1.Panel2.Controls.Add(this.grpSelectedTable);
         this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
         this.splitContainer1.Panel2.Controls.Add(this.grpEditTable);
         this.splitContainer1.Panel2.Controls.Add(this.btnOk);
         this.splitContainer1.Size = new System.Drawing.Size(1040, 621);
         this.splitContainer1.SplitterDistance = 520;
         this.splitContainer1.SplitterWidth = 2;
         this.splitContainer1.TabIndex = 0;
         this.splitContainer1.TabStop = false;
         // 
         // dlgEditExistingTableConfirmation
         // 
         this.AcceptButton = this.btnOk;
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.Color.White;
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size(1040, 621);
         this.Controls.Add(this.splitContainer1);
         this.Name = "dlgEditExistingTableConfirmation";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Edit Table Definition";
         this.Load += new System.EventHandler(this.dlgEditExistingTableConfirmation_Load);
         this.grpEditTable.ResumeLayout(false);
         this.tbllayoutIdentity.ResumeLayout(false);
         this.tbllayoutDefaultValue.ResumeLayout(false);
         this.tbllayoutDefaultValue.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.gvTableColumns)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.picShowDBFilter)).EndInit();
         this.grpSelectTable.ResumeLayout(false);
         this.grpSelectTable.PerformLayout();
         this.grpSqlServer.ResumeLayout(false);
         this.grpSelectedTable.ResumeLayout(false);
         this.splitContainer1.Panel1.ResumeLayout(false);
         this.splitContainer1.Panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
         this.splitContainer1.ResumeLayout(false);
         this.ResumeLayout(false);

      }
   }
}
