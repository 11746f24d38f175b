namespace BrivaRel
{
    partial class dlgEditExistingTableConfirmation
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
            this.components = new System.ComponentModel.Container();
            this.grpEditTable = new System.Windows.Forms.GroupBox();
            this.lnkDeleteColumn = new System.Windows.Forms.LinkLabel();
            this.lnkAddColumn = new System.Windows.Forms.LinkLabel();
            this.gvTableColumns = new System.Windows.Forms.DataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnDataType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Length = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsPrimaryKey = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.AllowNull = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IsIdentity = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.HasDefaultValue = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DefaultValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lboValidationErrors = new System.Windows.Forms.ListBox();
            this.tbllayoutDefaultValue = new System.Windows.Forms.TableLayoutPanel();
            this.chkDefaultValue = new System.Windows.Forms.CheckBox();
            this.txtDefaultValue = new System.Windows.Forms.TextBox();
            this.tbllayoutIdentity = new System.Windows.Forms.TableLayoutPanel();
            this.chkIdentity = new System.Windows.Forms.CheckBox();
            this.grpSelectTable = new System.Windows.Forms.GroupBox();
            this.lnkRenameTable = new System.Windows.Forms.LinkLabel();
            this.picShowDBFilter = new System.Windows.Forms.PictureBox();
            this.txtTableFilter = new System.Windows.Forms.TextBox();
            this.txtDatabaseFilter = new System.Windows.Forms.TextBox();
            this.tvDatabaseAndTables = new System.Windows.Forms.TreeView();
            this.imlstDBIcons = new System.Windows.Forms.ImageList(this.components);
            this.grpSqlServer = new System.Windows.Forms.GroupBox();
            this.lnkEditServer = new System.Windows.Forms.LinkLabel();
            this.lblSqlServer = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.imlstFilterButtonImage = new System.Windows.Forms.ImageList(this.components);
            this.tooltipFilterButton = new System.Windows.Forms.ToolTip(this.components);
            this.grpSelectedTable = new System.Windows.Forms.GroupBox();
            this.lblDatabaseAndTable = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.grpEditTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvTableColumns)).BeginInit();
            this.tbllayoutDefaultValue.SuspendLayout();
            this.tbllayoutIdentity.SuspendLayout();
            this.grpSelectTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picShowDBFilter)).BeginInit();
            this.grpSqlServer.SuspendLayout();
            this.grpSelectedTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpEditTable
            // 
            this.grpEditTable.Controls.Add(this.lblDatabaseAndTable);
            this.grpEditTable.Controls.Add(this.lnkDeleteColumn);
            this.grpEditTable.Controls.Add(this.lnkAddColumn);
            this.grpEditTable.Controls.Add(this.gvTableColumns);
            this.grpEditTable.Controls.Add(this.lboValidationErrors);
            this.grpEditTable.Controls.Add(this.tbllayoutDefaultValue);
            this.grpEditTable.Controls.Add(this.tbllayoutIdentity);
            this.grpEditTable.Location = new System.Drawing.Point(15, 134);
            this.grpEditTable.Name = "grpEditTable";
            this.grpEditTable.Size = new System.Drawing.Size(733, 370);
            this.grpEditTable.TabIndex = 3;
            this.grpEditTable.TabStop = false;
            // 
            // lnkDeleteColumn
            // 
            this.lnkDeleteColumn.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkDeleteColumn.AutoSize = true;
            this.lnkDeleteColumn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkDeleteColumn.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkDeleteColumn.LinkVisited = true;
            this.lnkDeleteColumn.Location = new System.Drawing.Point(600, 326);
            this.lnkDeleteColumn.Name = "lnkDeleteColumn";
            this.lnkDeleteColumn.Size = new System.Drawing.Size(118, 17);
            this.lnkDeleteColumn.TabIndex = 11;
            this.lnkDeleteColumn.TabStop = true;
            this.lnkDeleteColumn.Text = "Delete Column(s)";
            this.lnkDeleteColumn.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkDeleteColumn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkDeleteColumn_LinkClicked);
            // 
            // lnkAddColumn
            // 
            this.lnkAddColumn.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkAddColumn.AutoSize = true;
            this.lnkAddColumn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkAddColumn.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkAddColumn.LinkVisited = true;
            this.lnkAddColumn.Location = new System.Drawing.Point(470, 326);
            this.lnkAddColumn.Name = "lnkAddColumn";
            this.lnkAddColumn.Size = new System.Drawing.Size(85, 17);
            this.lnkAddColumn.TabIndex = 10;
            this.lnkAddColumn.TabStop = true;
            this.lnkAddColumn.Text = "Add Columns";
            this.lnkAddColumn.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkAddColumn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAddColumn_LinkClicked);
            // 
            // gvTableColumns
            // 
            this.gvTableColumns.AccessibleRole = System.Windows.Forms.AccessibleRole.List;
            this.gvTableColumns.AllowUserToResizeRows = false;
            this.gvTableColumns.BackgroundColor = System.Drawing.Color.White;
            this.gvTableColumns.BorderStyle = System.Windows.Forms.BorderStyle.None;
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
            this.gvTableColumns.Location = new System.Drawing.Point(15, 15);
            this.gvTableColumns.Name = "gvTableColumns";
            this.gvTableColumns.RowHeadersVisible = false;
            this.gvTableColumns.Size = new System.Drawing.Size(700, 268);
            this.gvTableColumns.TabIndex = 6;
            this.gvTableColumns.VirtualMode = true;
            this.gvTableColumns.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.gvTableColumns_CellBeginEdit);
            this.gvTableColumns.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTableColumns_CellEndEdit);
            this.gvTableColumns.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gvTableColumns_CellValueNeeded);
            this.gvTableColumns.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.gvTableColumns_ColumnHeaderMouseClick);
            this.gvTableColumns.CurrentCellDirtyStateChanged += new System.EventHandler(this.gvTableColumns_CurrentCellDirtyStateChanged);
            this.gvTableColumns.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.gvTableColumns_EditingControlShowing);
            this.gvTableColumns.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTableColumns_CellValueChanged);
            // 
            // ColumnName
            // 
            this.ColumnName.HeaderText = "Name";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ColumnName.Width = 144;
            // 
            // ColumnDataType
            // 
            this.ColumnDataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnDataType.HeaderText = "Data Type";
            this.ColumnDataType.MinimumWidth = 100;
            this.ColumnDataType.Name = "ColumnDataType";
            this.ColumnDataType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Length
            // 
            this.Length.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Length.HeaderText = "Length";
            this.Length.MinimumWidth = 30;
            this.Length.Name = "Length";
            this.Length.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // IsPrimaryKey
            // 
            this.IsPrimaryKey.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.IsPrimaryKey.FalseValue = "false";
            this.IsPrimaryKey.HeaderText = "Primary Key";
            this.IsPrimaryKey.IndeterminateValue = "false";
            this.IsPrimaryKey.MinimumWidth = 40;
            this.IsPrimaryKey.Name = "IsPrimaryKey";
            this.IsPrimaryKey.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.IsPrimaryKey.TrueValue = "true";
            // 
            // AllowNull
            // 
            this.AllowNull.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.AllowNull.FalseValue = "false";
            this.AllowNull.HeaderText = "Allow Nulls";
            this.AllowNull.IndeterminateValue = "false";
            this.AllowNull.MinimumWidth = 35;
            this.AllowNull.Name = "AllowNull";
            this.AllowNull.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.AllowNull.TrueValue = "true";
            // 
            // IsIdentity
            // 
            this.IsIdentity.HeaderText = "Identity";
            this.IsIdentity.Name = "IsIdentity";
            this.IsIdentity.ReadOnly = true;
            this.IsIdentity.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.IsIdentity.Visible = false;
            // 
            // HasDefaultValue
            // 
            this.HasDefaultValue.HeaderText = "HasDefaultValue";
            this.HasDefaultValue.Name = "HasDefaultValue";
            this.HasDefaultValue.ReadOnly = true;
            this.HasDefaultValue.Visible = false;
            // 
            // DefaultValue
            // 
            this.DefaultValue.HeaderText = "DefaultValue";
            this.DefaultValue.Name = "DefaultValue";
            this.DefaultValue.ReadOnly = true;
            this.DefaultValue.Visible = false;
            // 
            // lboValidationErrors
            // 
            this.lboValidationErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lboValidationErrors.FormattingEnabled = true;
            this.lboValidationErrors.HorizontalScrollbar = true;
            this.lboValidationErrors.Location = new System.Drawing.Point(18, 153);
            this.lboValidationErrors.Name = "lboValidationErrors";
            this.lboValidationErrors.Size = new System.Drawing.Size(699, 134);
            this.lboValidationErrors.TabIndex = 2;
            this.lboValidationErrors.Leave += new System.EventHandler(this.lboValidationErrors_Leave);
            // 
            // tbllayoutDefaultValue
            // 
            this.tbllayoutDefaultValue.AutoSize = true;
            this.tbllayoutDefaultValue.ColumnCount = 2;
            this.tbllayoutDefaultValue.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tbllayoutDefaultValue.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutDefaultValue.Controls.Add(this.chkDefaultValue, 0, 0);
            this.tbllayoutDefaultValue.Controls.Add(this.txtDefaultValue, 1, 0);
            this.tbllayoutDefaultValue.Location = new System.Drawing.Point(360, 292);
            this.tbllayoutDefaultValue.Name = "tbllayoutDefaultValue";
            this.tbllayoutDefaultValue.RowCount = 1;
            this.tbllayoutDefaultValue.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutDefaultValue.Size = new System.Drawing.Size(353, 17);
            this.tbllayoutDefaultValue.TabIndex = 8;
            // 
            // chkDefaultValue
            // 
            this.chkDefaultValue.AutoSize = true;
            this.chkDefaultValue.ForeColor = System.Drawing.Color.Black;
            this.chkDefaultValue.Location = new System.Drawing.Point(3, 1);
            this.chkDefaultValue.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.chkDefaultValue.Name = "chkDefaultValue";
            this.chkDefaultValue.Size = new System.Drawing.Size(104, 17);
            this.chkDefaultValue.TabIndex = 8;
            this.chkDefaultValue.Text = "Default = Value";
            this.chkDefaultValue.UseVisualStyleBackColor = true;
            this.chkDefaultValue.CheckedChanged += new System.EventHandler(this.chkDefaultValue_CheckedChanged);
            // 
            // txtDefaultValue
            // 
            this.txtDefaultValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDefaultValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDefaultValue.Enabled = false;
            this.txtDefaultValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.txtDefaultValue.Location = new System.Drawing.Point(116, 0);
            this.txtDefaultValue.Margin = new System.Windows.Forms.Padding(5, 0, 3, 0);
            this.txtDefaultValue.Name = "txtDefaultValue";
            this.txtDefaultValue.Size = new System.Drawing.Size(234, 13);
            this.txtDefaultValue.TabIndex = 9;
            // 
            // tbllayoutIdentity
            // 
            this.tbllayoutIdentity.ColumnCount = 2;
            this.tbllayoutIdentity.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55F));
            this.tbllayoutIdentity.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutIdentity.Controls.Add(this.chkIdentity, 0, 0);
            this.tbllayoutIdentity.Location = new System.Drawing.Point(15, 292);
            this.tbllayoutIdentity.Name = "tbllayoutIdentity";
            this.tbllayoutIdentity.RowCount = 1;
            this.tbllayoutIdentity.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutIdentity.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tbllayoutIdentity.Size = new System.Drawing.Size(339, 17);
            this.tbllayoutIdentity.TabIndex = 9;
            // 
            // chkIdentity
            // 
            this.chkIdentity.AutoSize = true;
            this.chkIdentity.ForeColor = System.Drawing.Color.Black;
            this.chkIdentity.Location = new System.Drawing.Point(3, 1);
            this.chkIdentity.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.chkIdentity.Name = "chkIdentity";
            this.chkIdentity.Size = new System.Drawing.Size(57, 17);
            this.chkIdentity.TabIndex = 7;
            this.chkIdentity.Text = "Identity";
            this.chkIdentity.UseVisualStyleBackColor = true;
            this.chkIdentity.CheckedChanged += new System.EventHandler(this.chkIdentity_CheckedChanged);
            // 
            // grpSelectTable
            // 
            this.grpSelectTable.Controls.Add(this.lnkRenameTable);
            this.grpSelectTable.Controls.Add(this.picShowDBFilter);
            this.grpSelectTable.Controls.Add(this.txtTableFilter);
            this.grpSelectTable.Controls.Add(this.txtDatabaseFilter);
            this.grpSelectTable.Controls.Add(this.tvDatabaseAndTables);
            this.grpSelectTable.Location = new System.Drawing.Point(15, 134);
            this.grpSelectTable.Name = "grpSelectTable";
            this.grpSelectTable.Size = new System.Drawing.Size(239, 337);
            this.grpSelectTable.TabIndex = 2;
            this.grpSelectTable.TabStop = false;
            // 
            // lnkRenameTable
            // 
            this.lnkRenameTable.AutoSize = true;
            this.lnkRenameTable.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkRenameTable.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkRenameTable.LinkVisited = true;
            this.lnkRenameTable.Location = new System.Drawing.Point(4, 315);
            this.lnkRenameTable.Name = "lnkRenameTable";
            this.lnkRenameTable.Size = new System.Drawing.Size(125, 17);
            this.lnkRenameTable.TabIndex = 10;
            this.lnkRenameTable.TabStop = true;
            this.lnkRenameTable.Text = "Rename the Table";
            this.lnkRenameTable.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkRenameTable.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkRenameTable_LinkClicked);
            // 
            // picShowDBFilter
            // 
            this.picShowDBFilter.Location = new System.Drawing.Point(217, 9);
            this.picShowDBFilter.Name = "picShowDBFilter";
            this.picShowDBFilter.Size = new System.Drawing.Size(16, 16);
            this.picShowDBFilter.TabIndex = 13;
            this.picShowDBFilter.TabStop = false;
            this.picShowDBFilter.Click += new System.EventHandler(this.picShowDBFilter_Click);
            this.picShowDBFilter.MouseHover += new System.EventHandler(this.picShowDBFilter_Hover);
            this.picShowDBFilter.Resize += new System.EventHandler(this.picShowDBFilter_Resize);
            // 
            // txtTableFilter
            // 
            this.txtTableFilter.ForeColor = System.Drawing.Color.Black;
            this.txtTableFilter.Location = new System.Drawing.Point(7, 31);
            this.txtTableFilter.Name = "txtTableFilter";
            this.txtTableFilter.Size = new System.Drawing.Size(226, 20);
            this.txtTableFilter.TabIndex = 12;
            this.txtTableFilter.TextChanged += new System.EventHandler(this.txtTableFilter_TextChanged);
            // 
            // txtDatabaseFilter
            // 
            this.txtDatabaseFilter.ForeColor = System.Drawing.Color.Black;
            this.txtDatabaseFilter.Location = new System.Drawing.Point(7, 7);
            this.txtDatabaseFilter.Name = "txtDatabaseFilter";
            this.txtDatabaseFilter.Size = new System.Drawing.Size(226, 20);
            this.txtDatabaseFilter.TabIndex = 10;
            this.txtDatabaseFilter.TextChanged += new System.EventHandler(this.txtDatabaseFilter_TextChanged);
            // 
            // tvDatabaseAndTables
            // 
            this.tvDatabaseAndTables.BackColor = System.Drawing.Color.White;
            this.tvDatabaseAndTables.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvDatabaseAndTables.ForeColor = System.Drawing.Color.Black;
            this.tvDatabaseAndTables.HotTracking = true;
            this.tvDatabaseAndTables.ImageIndex = 0;
            this.tvDatabaseAndTables.ImageList = this.imlstDBIcons;
            this.tvDatabaseAndTables.ItemHeight = 20;
            this.tvDatabaseAndTables.Location = new System.Drawing.Point(7, 57);
            this.tvDatabaseAndTables.Name = "tvDatabaseAndTables";
            this.tvDatabaseAndTables.SelectedImageIndex = 0;
            this.tvDatabaseAndTables.Size = new System.Drawing.Size(226, 255);
            this.tvDatabaseAndTables.TabIndex = 11;
            this.tvDatabaseAndTables.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvDatabaseAndTables_NodeMouseDoubleClick);
            this.tvDatabaseAndTables.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvDatabaseAndTables_AfterSelect);
            this.tvDatabaseAndTables.Leave += new System.EventHandler(this.tvDatabaseAndTables_Leave);
            // 
            // imlstDBIcons
            // 
            this.imlstDBIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imlstDBIcons.ImageSize = new System.Drawing.Size(24, 20);
            this.imlstDBIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // grpSqlServer
            // 
            this.grpSqlServer.Controls.Add(this.lnkEditServer);
            this.grpSqlServer.Controls.Add(this.lblSqlServer);
            this.grpSqlServer.Location = new System.Drawing.Point(15, 15);
            this.grpSqlServer.Name = "grpSqlServer";
            this.grpSqlServer.Size = new System.Drawing.Size(260, 81);
            this.grpSqlServer.TabIndex = 1;
            this.grpSqlServer.TabStop = false;
            // 
            // lnkEditServer
            // 
            this.lnkEditServer.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkEditServer.AutoSize = true;
            this.lnkEditServer.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkEditServer.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkEditServer.LinkVisited = true;
            this.lnkEditServer.Location = new System.Drawing.Point(220, 29);
            this.lnkEditServer.Name = "lnkEditServer";
            this.lnkEditServer.Size = new System.Drawing.Size(33, 17);
            this.lnkEditServer.TabIndex = 2;
            this.lnkEditServer.TabStop = true;
            this.lnkEditServer.Text = "Edit";
            this.lnkEditServer.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(88)))), ((int)(((byte)(162)))));
            this.lnkEditServer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkEditServer_LinkClicked);
            // 
            // lblSqlServer
            // 
            this.lblSqlServer.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSqlServer.Location = new System.Drawing.Point(3, 16);
            this.lblSqlServer.Name = "lblSqlServer";
            this.lblSqlServer.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.lblSqlServer.Size = new System.Drawing.Size(254, 38);
            this.lblSqlServer.TabIndex = 0;
            this.lblSqlServer.Text = "lblSqlServer";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(580, 530);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 24);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(15, 530);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // imlstFilterButtonImage
            // 
            this.imlstFilterButtonImage.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imlstFilterButtonImage.ImageSize = new System.Drawing.Size(16, 16);
            this.imlstFilterButtonImage.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tooltipFilterButton
            // 
            this.tooltipFilterButton.AutomaticDelay = 100;
            // 
            // grpSelectedTable
            // 
            this.grpSelectedTable.Controls.Add(this.grpEditTable);
            this.grpSelectedTable.Controls.Add(this.lblDatabaseAndTable);
            this.splitContainer1.Panel2.Controls.Add(this.btnOk);
            this.grpSelectedTable.Location = new System.Drawing.Point(281, 15);
            this.grpSelectedTable.Name = "grpSelectedTable";
            this.grpSelectedTable.Size = new System.Drawing.Size(765, 514);
            this.grpSelectedTable.TabIndex = 0;
            this.grpSelectedTable.TabStop = false;
            // 
            // lblDatabaseAndTable
            // 
            this.lblDatabaseAndTable.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDatabaseAndTable.Location = new System.Drawing.Point(3, 16);
            this.lblDatabaseAndTable.Name = "lblDatabaseAndTable";
            this.lblDatabaseAndTable.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.lblDatabaseAndTable.Size = new System.Drawing.Size(759, 38);
            this.lblDatabaseAndTable.TabIndex = 1;
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(380, 530);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(80, 24);
            this.btnApply.TabIndex = 10;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.grpSqlServer);
            this.splitContainer1.Panel1.Controls.Add(this.grpSelectTable);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.splitContainer1.Panel2.Controls.Add(this.btnApply);
            this.splitContainer1.Panel2.Controls.Add(this.grpSelectedTable);
            this.splitContainer1.Size = new System.Drawing.Size(1050, 563);
            this.splitContainer1.SplitterDistance = 272;
            this.splitContainer1.SplitterWidth = 8;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.TabStop = false;
            // 
            // dlgEditExistingTableConfirmation
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1050, 563);
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::BrivaRel.Properties.Resources.BrivaRel_16x16;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1062, 601);
            this.Name = "dlgEditExistingTableConfirmation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Edit an Existing Table";
            this.Load += new System.EventHandler(this.dlgEditExistingTableConfirmation_Load);
            this.grpEditTable.ResumeLayout(false);
            this.grpEditTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvTableColumns)).EndInit();
            this.tbllayoutDefaultValue.ResumeLayout(false);
            this.tbllayoutDefaultValue.PerformLayout();
            this.tbllayoutIdentity.ResumeLayout(false);
            this.tbllayoutIdentity.PerformLayout();
            this.grpSelectTable.ResumeLayout(false);
            this.grpSelectTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picShowDBFilter)).EndInit();
            this.grpSqlServer.ResumeLayout(false);
            this.grpSqlServer.PerformLayout();
            this.grpSelectedTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grpEditTable;
        private System.Windows.Forms.Label lblDatabaseAndTable;
        private System.Windows.Forms.ImageList imlstDBIcons;
        private System.Windows.Forms.ImageList imlstFilterButtonImage;
        private System.Windows.Forms.ToolTip tooltipFilterButton;
        private System.Windows.Forms.LinkLabel lnkDeleteColumn;
        private System.Windows.Forms.LinkLabel lnkAddColumn;
        private System.Windows.Forms.DataGridView gvTableColumns;
        private System.Windows.Forms.PictureBox picShowDBFilter;
        private System.Windows.Forms.GroupBox grpSelectTable;
        private System.Windows.Forms.LinkLabel lnkEditServer;
        private System.Windows.Forms.TreeView tvDatabaseAndTables;
        private System.Windows.Forms.TextBox txtTableFilter;
        private System.Windows.Forms.TextBox txtDatabaseFilter;
        private System.Windows.Forms.GroupBox grpSqlServer;
        private System.Windows.Forms.Label lblSqlServer;
        private System.Windows.Forms.GroupBox grpSelectedTable;
        private System.Windows.Forms.LinkLabel lnkRenameTable;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.CheckBox chkDefaultValue;
        private System.Windows.Forms.TextBox txtDefaultValue;
        private System.Windows.Forms.ListBox lboValidationErrors;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnDataType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Length;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsPrimaryKey;
        private System.Windows.Forms.DataGridViewCheckBoxColumn AllowNull;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsIdentity;
        private System.Windows.Forms.DataGridViewCheckBoxColumn HasDefaultValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn DefaultValue;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tbllayoutDefaultValue;
        private System.Windows.Forms.TableLayoutPanel tbllayoutIdentity;
        private System.Windows.Forms.CheckBox chkIdentity;
    }
}
