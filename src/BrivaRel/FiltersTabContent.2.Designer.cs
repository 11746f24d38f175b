namespace BrivaRel
{
    using System.Windows.Forms;

    public partial class FiltersTabContent : UserControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersTabContent));
            lblCombineFilter = new System.Windows.Forms.Label();
            rdbtnAND = new System.Windows.Forms.RadioButton();
            rdbtnOR = new System.Windows.Forms.RadioButton();
            gvFilter = new System.Windows.Forms.DataGridView();
            Type = new System.Windows.Forms.DataGridViewComboBoxColumn();
            FilterDetails = new System.Windows.Forms.DataGridViewTextBoxColumn();
            RemoveFilter = new System.Windows.Forms.DataGridViewImageColumn();
            grCustomWHERE = new System.Windows.Forms.GroupBox();
            tbllayoutCustomSQLFilter = new System.Windows.Forms.TableLayoutPanel();
            lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            lblCustomWHERE = new System.Windows.Forms.Label();
            txtCustomWHERE = new System.Windows.Forms.TextBox();
            lnkSaveCustomWhere = new System.Windows.Forms.LinkLabel();
            tbllayoutFilter = new System.Windows.Forms.TableLayoutPanel();
            ucSelectedTable = new InfoHeader();
            tbllayoutOperator = new System.Windows.Forms.TableLayoutPanel();
            grColumnFilter = new System.Windows.Forms.GroupBox();
            tbllayoutColFilter = new System.Windows.Forms.TableLayoutPanel();
            comboColumnFilterColumn = new System.Windows.Forms.ComboBox();
            comboColumnFilterCondition = new System.Windows.Forms.ComboBox();
            tbllayoutFilterValues = new System.Windows.Forms.TableLayoutPanel();
            txtColumnFilterSingleValue = new System.Windows.Forms.TextBox();
            txtFilterDoubleValue2 = new System.Windows.Forms.TextBox();
            lblBetween = new System.Windows.Forms.Label();
            txtFilterDoubleValue1 = new System.Windows.Forms.TextBox();
            tbllayoutColumnFilterLabel = new System.Windows.Forms.TableLayoutPanel();
            lnkSaveColumnFilter = new System.Windows.Forms.LinkLabel();
            lblRowFilterColumn = new System.Windows.Forms.Label();
            ucPreviewRows = new PreviewRows();
            ((System.ComponentModel.ISupportInitialize)(gvFilter)).BeginInit();
            grCustomWHERE.SuspendLayout();
            tbllayoutCustomSQLFilter.SuspendLayout();
            tbllayoutFilter.SuspendLayout();
            tbllayoutOperator.SuspendLayout();
            grColumnFilter.SuspendLayout();
            tbllayoutColFilter.SuspendLayout();
            tbllayoutFilterValues.SuspendLayout();
            tbllayoutColumnFilterLabel.SuspendLayout();
            SuspendLayout();
            // 
            // lblCombineFilter
            // 
            lblCombineFilter.AutoSize = true;
            lblCombineFilter.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lblCombineFilter.ForeColor = System.Drawing.Color.Black;
            lblCombineFilter.Location = new System.Drawing.Point(3, 0);
            lblCombineFilter.Name = "lblCombineFilter";
            lblCombineFilter.Size = new System.Drawing.Size(86, 13);
            lblCombineFilter.TabIndex = 0;
            lblCombineFilter.Text = "Combine filters";
            lblCombineFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rdbtnAND
            // 
            rdbtnAND.AutoSize = true;
            rdbtnAND.Checked = true;
            rdbtnAND.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            rdbtnAND.ForeColor = System.Drawing.Color.Black;
            rdbtnAND.Location = new System.Drawing.Point(3, 18);
            rdbtnAND.Name = "rdbtnAND";
            rdbtnAND.Size = new System.Drawing.Size(56, 17);
            rdbtnAND.TabIndex = 1;
            rdbtnAND.TabStop = true;
            rdbtnAND.Text = "AND";
            rdbtnAND.UseVisualStyleBackColor = true;
            rdbtnAND.CheckedChanged += rdbtnAND_CheckedChanged;
            // 
            // rdbtnOR
            // 
            rdbtnOR.AutoSize = true;
            rdbtnOR.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            rdbtnOR.ForeColor = System.Drawing.Color.Black;
            rdbtnOR.Location = new System.Drawing.Point(3, 41);
            rdbtnOR.Name = "rdbtnOR";
            rdbtnOR.Size = new System.Drawing.Size(43, 17);
            rdbtnOR.TabIndex = 2;
            rdbtnOR.Text = "OR";
            rdbtnOR.UseVisualStyleBackColor = true;
            // 
            // gvFilter
            // 
            gvFilter.AllowUserToAddRows = false;
            gvFilter.AllowUserToDeleteRows = false;
            gvFilter.AllowUserToResizeColumns = false;
            gvFilter.AllowUserToResizeRows = false;
            gvFilter.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gvFilter.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllHeaders;
            gvFilter.BackgroundColor = System.Drawing.Color.White;
            gvFilter.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            gvFilter.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            gvFilter.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gvFilter.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Type, FilterDetails, RemoveFilter });
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle10.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle10.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle10.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle10.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle10.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle10.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            gvFilter.DefaultCellStyle = dataGridViewCellStyle10;
            gvFilter.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            gvFilter.GridColor = System.Drawing.SystemColors.ControlLight;
            gvFilter.Location = new System.Drawing.Point(3, 3);
            gvFilter.MultiSelect = false;
            gvFilter.Name = "gvFilter";
            gvFilter.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle11.BackColor = System.Drawing.Color.Maroon;
            dataGridViewCellStyle11.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            dataGridViewCellStyle11.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle11.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle11.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle11.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            gvFilter.RowHeadersDefaultCellStyle = dataGridViewCellStyle11;
            gvFilter.RowHeadersWidth = 30;
            gvFilter.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle12.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            gvFilter.RowsDefaultCellStyle = dataGridViewCellStyle12;
            gvFilter.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            gvFilter.RowTemplate.Height = 25;
            gvFilter.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            gvFilter.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            gvFilter.ShowEditingIcon = false;
            gvFilter.Size = new System.Drawing.Size(677, 200);
            gvFilter.TabIndex = 1;
            gvFilter.CellClick += gvFilter_CellClick;
            gvFilter.CellMouseLeave += gvFilter_CellMouseLeave;
            gvFilter.CellMouseMove += gvFilter_CellMouseMove;
            gvFilter.CellValueChanged += gvFilter_CellValueChanged;
            gvFilter.CurrentCellDirtyStateChanged += gvFilter_CurrentCellDirtyStateChanged;
            gvFilter.DataError += gvFilter_DataError;
            gvFilter.SelectionChanged += gvFilter_SelectionChanged;
            // 
            // Type
            // 
            Type.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.Color.Silver;
            Type.DefaultCellStyle = dataGridViewCellStyle8;
            Type.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            Type.HeaderText = "Filter Type";
            Type.MinimumWidth = 50;
            Type.Name = "Type";
            Type.Width = 120;
            // 
            // FilterDetails
            // 
            FilterDetails.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            FilterDetails.FillWeight = 1F;
            FilterDetails.HeaderText = "Filter Details";
            FilterDetails.MinimumWidth = 50;
            FilterDetails.Name = "FilterDetails";
            FilterDetails.ReadOnly = true;
            FilterDetails.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // RemoveFilter
            // 
            RemoveFilter.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            RemoveFilter.HeaderText = "";
            RemoveFilter.Image = (System.Drawing.Image)resources.GetObject("RemoveFilter.Image");
            RemoveFilter.MinimumWidth = 20;
            RemoveFilter.Name = "RemoveFilter";
            RemoveFilter.Width = 24;
            // 
            // grCustomWHERE
            // 
            grCustomWHERE.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grCustomWHERE.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            grCustomWHERE.BackColor = System.Drawing.Color.White;
            grCustomWHERE.Controls.Add(tbllayoutCustomSQLFilter);
            grCustomWHERE.Location = new System.Drawing.Point(97, 349);
            grCustomWHERE.Name = "grCustomWHERE";
            grCustomWHERE.Padding = new System.Windows.Forms.Padding(5, 3, 5, 5);
            grCustomWHERE.Size = new System.Drawing.Size(580, 113);
            grCustomWHERE.TabIndex = 4;
            grCustomWHERE.TabStop = false;
            grCustomWHERE.Text = "Enter Custom SQL Filter";
            // 
            // tbllayoutCustomSQLFilter
            // 
            tbllayoutCustomSQLFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutCustomSQLFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tbllayoutCustomSQLFilter.ColumnCount = 3;
            tbllayoutCustomSQLFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tbllayoutCustomSQLFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tbllayoutCustomSQLFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutCustomSQLFilter.Controls.Add(lnkInsertParameter, 0, 0);
            tbllayoutCustomSQLFilter.Controls.Add(lblCustomWHERE, 0, 1);
            tbllayoutCustomSQLFilter.Controls.Add(txtCustomWHERE, 0, 2);
            tbllayoutCustomSQLFilter.Controls.Add(lnkSaveCustomWhere, 2, 3);
            tbllayoutCustomSQLFilter.Location = new System.Drawing.Point(5, 16);
            tbllayoutCustomSQLFilter.Margin = new System.Windows.Forms.Padding(0);
            tbllayoutCustomSQLFilter.Name = "tbllayoutCustomSQLFilter";
            tbllayoutCustomSQLFilter.RowCount = 4;
            tbllayoutCustomSQLFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutCustomSQLFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tbllayoutCustomSQLFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tbllayoutCustomSQLFilter.Size = new System.Drawing.Size(570, 92);
            tbllayoutCustomSQLFilter.TabIndex = 0;
            // 
            // lnkInsertParameter
            // 
            lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            lnkInsertParameter.AutoSize = true;
            lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.Location = new System.Drawing.Point(3, 0);
            lnkInsertParameter.Margin = new System.Windows.Forms.Padding(3, 0, 3, 2);
            lnkInsertParameter.Name = "lnkInsertParameter";
            lnkInsertParameter.Size = new System.Drawing.Size(121, 13);
            lnkInsertParameter.TabIndex = 0;
            lnkInsertParameter.TabStop = true;
            lnkInsertParameter.Text = "Insert variable parameter";
            lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            lnkInsertParameter.LinkClicked += lnkInsertParameter_LinkClicked;
            // 
            // lblCustomWHERE
            // 
            lblCustomWHERE.AutoSize = true;
            lblCustomWHERE.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lblCustomWHERE.ForeColor = System.Drawing.Color.DimGray;
            lblCustomWHERE.Location = new System.Drawing.Point(3, 15);
            lblCustomWHERE.Name = "lblCustomWHERE";
            lblCustomWHERE.Size = new System.Drawing.Size(273, 13);
            lblCustomWHERE.TabIndex = 1;
            lblCustomWHERE.Text = "Example : Handle = @handle (preset variable parameters)";
            // 
            // txtCustomWHERE
            // 
            txtCustomWHERE.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutCustomSQLFilter.SetColumnSpan(txtCustomWHERE, 3);
            txtCustomWHERE.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            txtCustomWHERE.Location = new System.Drawing.Point(3, 33);
            txtCustomWHERE.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            txtCustomWHERE.Multiline = true;
            txtCustomWHERE.Name = "txtCustomWHERE";
            txtCustomWHERE.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtCustomWHERE.Size = new System.Drawing.Size(561, 33);
            txtCustomWHERE.TabIndex = 2;
            txtCustomWHERE.Leave += txtCustomWHERE_Leave;
            // 
            // lnkSaveCustomWhere
            // 
            lnkSaveCustomWhere.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveCustomWhere.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            lnkSaveCustomWhere.AutoSize = true;
            lnkSaveCustomWhere.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveCustomWhere.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lnkSaveCustomWhere.LinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveCustomWhere.Location = new System.Drawing.Point(506, 76);
            lnkSaveCustomWhere.Name = "lnkSaveCustomWhere";
            lnkSaveCustomWhere.Size = new System.Drawing.Size(61, 16);
            lnkSaveCustomWhere.TabIndex = 3;
            lnkSaveCustomWhere.TabStop = true;
            lnkSaveCustomWhere.Text = "Continue";
            lnkSaveCustomWhere.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveCustomWhere.LinkClicked += lnkSaveCustomWhere_LinkClicked;
            // 
            // tbllayoutFilter
            // 
            tbllayoutFilter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutFilter.BackColor = System.Drawing.Color.Transparent;
            tbllayoutFilter.ColumnCount = 2;
            tbllayoutFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutFilter.Controls.Add(ucSelectedTable, 1, 0);
            tbllayoutFilter.Controls.Add(gvFilter, 0, 0);
            tbllayoutFilter.Controls.Add(tbllayoutOperator, 0, 1);
            tbllayoutFilter.Controls.Add(grCustomWHERE, 0, 5);
            tbllayoutFilter.Controls.Add(grColumnFilter, 0, 4);
            tbllayoutFilter.Controls.Add(ucPreviewRows, 0, 3);
            tbllayoutFilter.Location = new System.Drawing.Point(3, 3);
            tbllayoutFilter.Name = "tbllayoutFilter";
            tbllayoutFilter.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            tbllayoutFilter.RowCount = 6;
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutFilter.Size = new System.Drawing.Size(683, 482);
            tbllayoutFilter.TabIndex = 1;
            // 
            // ucSelectedTable
            // 
            ucSelectedTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ucSelectedTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            ucSelectedTable.Location = new System.Drawing.Point(5, 3);
            ucSelectedTable.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            ucSelectedTable.Name = "ucSelectedTable";
            ucSelectedTable.Size = new System.Drawing.Size(675, 61);
            ucSelectedTable.TabIndex = 5;
            // 
            // tbllayoutOperator
            // 
            tbllayoutOperator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tbllayoutOperator.ColumnCount = 3;
            tbllayoutOperator.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutOperator.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutOperator.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutOperator.Controls.Add(rdbtnOR, 0, 2);
            tbllayoutOperator.Controls.Add(rdbtnAND, 0, 1);
            tbllayoutOperator.Controls.Add(lblCombineFilter, 0, 0);
            tbllayoutOperator.Location = new System.Drawing.Point(5, 210);
            tbllayoutOperator.Name = "tbllayoutOperator";
            tbllayoutOperator.RowCount = 3;
            tbllayoutOperator.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33F));
            tbllayoutOperator.Size = new System.Drawing.Size(89, 136);
            tbllayoutOperator.TabIndex = 6;
            // 
            // grColumnFilter
            // 
            grColumnFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grColumnFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            grColumnFilter.Controls.Add(tbllayoutColFilter);
            grColumnFilter.Location = new System.Drawing.Point(97, 210);
            grColumnFilter.MinimumSize = new System.Drawing.Size(580, 133);
            grColumnFilter.Name = "grColumnFilter";
            grColumnFilter.Size = new System.Drawing.Size(580, 133);
            grColumnFilter.TabIndex = 3;
            grColumnFilter.TabStop = false;
            grColumnFilter.Text = "Column Filter";
            grColumnFilter.Visible = false;
            // 
            // tbllayoutColFilter
            // 
            tbllayoutColFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutColFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tbllayoutColFilter.BackColor = System.Drawing.Color.Transparent;
            tbllayoutColFilter.ColumnCount = 1;
            tbllayoutColFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutColFilter.Controls.Add(comboColumnFilterColumn, 0, 2);
            tbllayoutColFilter.Controls.Add(comboColumnFilterCondition, 0, 3);
            tbllayoutColFilter.Controls.Add(tbllayoutFilterValues, 0, 4);
            tbllayoutColFilter.Controls.Add(tbllayoutColumnFilterLabel, 0, 0);
            tbllayoutColFilter.Location = new System.Drawing.Point(6, 17);
            tbllayoutColFilter.Name = "tbllayoutColFilter";
            tbllayoutColFilter.RowCount = 5;
            tbllayoutColFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutColFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutColFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutColFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutColFilter.Size = new System.Drawing.Size(573, 110);
            tbllayoutColFilter.TabIndex = 5;
            // 
            // comboColumnFilterColumn
            // 
            comboColumnFilterColumn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboColumnFilterColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboColumnFilterColumn.DropDownWidth = 180;
            comboColumnFilterColumn.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            comboColumnFilterColumn.Location = new System.Drawing.Point(3, 18);
            comboColumnFilterColumn.Name = "comboColumnFilterColumn";
            comboColumnFilterColumn.Size = new System.Drawing.Size(567, 25);
            comboColumnFilterColumn.TabIndex = 1;
            comboColumnFilterColumn.SelectedIndexChanged += comboRowFilterColumn_SelectedIndexChanged;
            // 
            // comboColumnFilterCondition
            // 
            comboColumnFilterCondition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboColumnFilterCondition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboColumnFilterCondition.DropDownWidth = 180;
            comboColumnFilterCondition.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            comboColumnFilterCondition.FormattingEnabled = true;
            comboColumnFilterCondition.Location = new System.Drawing.Point(3, 49);
            comboColumnFilterCondition.Name = "comboColumnFilterCondition";
            comboColumnFilterCondition.Size = new System.Drawing.Size(567, 25);
            comboColumnFilterCondition.TabIndex = 2;
            comboColumnFilterCondition.SelectedIndexChanged += comboRowFilterCondition_SelectedIndexChanged;
            // 
            // tbllayoutFilterValues
            // 
            tbllayoutFilterValues.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutFilterValues.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tbllayoutFilterValues.BackColor = System.Drawing.Color.Transparent;
            tbllayoutFilterValues.ColumnCount = 3;
            tbllayoutFilterValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            tbllayoutFilterValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutFilterValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            tbllayoutFilterValues.Controls.Add(txtColumnFilterSingleValue, 0, 0);
            tbllayoutFilterValues.Controls.Add(txtFilterDoubleValue2, 2, 1);
            tbllayoutFilterValues.Controls.Add(lblBetween, 1, 1);
            tbllayoutFilterValues.Controls.Add(txtFilterDoubleValue1, 0, 1);
            tbllayoutFilterValues.Location = new System.Drawing.Point(3, 80);
            tbllayoutFilterValues.Margin = new System.Windows.Forms.Padding(0);
            tbllayoutFilterValues.Name = "tbllayoutFilterValues";
            tbllayoutFilterValues.RowCount = 2;
            tbllayoutFilterValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilterValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutFilterValues.Size = new System.Drawing.Size(570, 27);
            tbllayoutFilterValues.TabIndex = 4;
            // 
            // txtColumnFilterSingleValue
            // 
            txtColumnFilterSingleValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutFilterValues.SetColumnSpan(txtColumnFilterSingleValue, 2);
            txtColumnFilterSingleValue.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            txtColumnFilterSingleValue.Location = new System.Drawing.Point(1, 1);
            txtColumnFilterSingleValue.Name = "txtColumnFilterSingleValue";
            txtColumnFilterSingleValue.Size = new System.Drawing.Size(283, 25);
            txtColumnFilterSingleValue.TabIndex = 4;
            txtColumnFilterSingleValue.KeyPress += txtRowFilterSingleValue_KeyPress;
            txtColumnFilterSingleValue.Leave += txtRowFilterSingleValue_Leave;
            // 
            // txtFilterDoubleValue2
            // 
            txtFilterDoubleValue2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            txtFilterDoubleValue2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            txtFilterDoubleValue2.Location = new System.Drawing.Point(287, 29);
            txtFilterDoubleValue2.Name = "txtFilterDoubleValue2";
            txtFilterDoubleValue2.Size = new System.Drawing.Size(282, 25);
            txtFilterDoubleValue2.TabIndex = 7;
            txtFilterDoubleValue2.Visible = false;
            txtFilterDoubleValue2.KeyPress += txtFilterDoubleValue2_KeyPress;
            txtFilterDoubleValue2.Leave += txtFilterDoubleValue2_Leave;
            // 
            // lblBetween
            // 
            lblBetween.AutoSize = true;
            lblBetween.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lblBetween.ForeColor = System.Drawing.Color.Black;
            lblBetween.Location = new System.Drawing.Point(285, 32);
            lblBetween.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            lblBetween.Name = "lblBetween";
            lblBetween.Size = new System.Drawing.Size(106, 13);
            lblBetween.TabIndex = 10;
            lblBetween.Text = "Values Between:";
            lblBetween.Visible = false;
            // 
            // txtFilterDoubleValue1
            // 
            txtFilterDoubleValue1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            txtFilterDoubleValue1.BackColor = System.Drawing.SystemColors.Window;
            txtFilterDoubleValue1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            txtFilterDoubleValue1.Location = new System.Drawing.Point(1, 29);
            txtFilterDoubleValue1.Name = "txtFilterDoubleValue1";
            txtFilterDoubleValue1.Size = new System.Drawing.Size(282, 25);
            txtFilterDoubleValue1.TabIndex = 3;
            txtFilterDoubleValue1.Visible = false;
            txtFilterDoubleValue1.KeyPress += txtFilterDoubleValue1_KeyPress;
            txtFilterDoubleValue1.Leave += txtFilterDoubleValue1_Leave;
            // 
            // tbllayoutColumnFilterLabel
            // 
            tbllayoutColumnFilterLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutColumnFilterLabel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tbllayoutColumnFilterLabel.BackColor = System.Drawing.Color.Transparent;
            tbllayoutColumnFilterLabel.ColumnCount = 2;
            tbllayoutColumnFilterLabel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutColumnFilterLabel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutColumnFilterLabel.Controls.Add(lnkSaveColumnFilter, 1, 0);
            tbllayoutColumnFilterLabel.Controls.Add(lblRowFilterColumn, 0, 0);
            tbllayoutColumnFilterLabel.Location = new System.Drawing.Point(3, 0);
            tbllayoutColumnFilterLabel.Name = "tbllayoutColumnFilterLabel";
            tbllayoutColumnFilterLabel.RowCount = 1;
            tbllayoutColumnFilterLabel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutColumnFilterLabel.Size = new System.Drawing.Size(564, 15);
            tbllayoutColumnFilterLabel.TabIndex = 0;
            // 
            // lnkSaveColumnFilter
            // 
            lnkSaveColumnFilter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveColumnFilter.Anchor = AnchorStyles.Top;
            lnkSaveColumnFilter.AutoSize = true;
            lnkSaveColumnFilter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveColumnFilter.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lnkSaveColumnFilter.LinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveColumnFilter.Location = new System.Drawing.Point(503, 0);
            lnkSaveColumnFilter.Name = "lnkSaveColumnFilter";
            lnkSaveColumnFilter.Size = new System.Drawing.Size(58, 17);
            lnkSaveColumnFilter.TabIndex = 2;
            lnkSaveColumnFilter.TabStop = true;
            lnkSaveColumnFilter.Text = "Continue";
            lnkSaveColumnFilter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            lnkSaveColumnFilter.LinkClicked += lnkSaveColumnFilter_LinkClicked;
            // 
            // lblRowFilterColumn
            // 
            lblRowFilterColumn.AutoSize = true;
            lblRowFilterColumn.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lblRowFilterColumn.ForeColor = System.Drawing.Color.Black;
            lblRowFilterColumn.Location = new System.Drawing.Point(3, 0);
            lblRowFilterColumn.Name = "lblRowFilterColumn";
            lblRowFilterColumn.Size = new System.Drawing.Size(94, 13);
            lblRowFilterColumn.TabIndex = 1;
            lblRowFilterColumn.Text = "Column to filter:";
            // 
            // ucPreviewRows
            // 
            ucPreviewRows._bIsCheckBoxUpdatedFromCode = false;
            ucPreviewRows.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            ucPreviewRows.ForeColor = System.Drawing.Color.Black;
            ucPreviewRows.Location = new System.Drawing.Point(97, 206);
            ucPreviewRows.Margin = new System.Windows.Forms.Padding(3, 0, 23, 3);
            ucPreviewRows.Name = "ucPreviewRows";
            ucPreviewRows.Size = new System.Drawing.Size(563, 1);
            ucPreviewRows.TabIndex = 2;
            // 
            // FiltersTabContent
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScroll = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            BackColor = System.Drawing.Color.White;
            Controls.Add(tbllayoutFilter);
            Name = "FiltersTabContent";
            Size = new System.Drawing.Size(691, 493);
            Load += FiltersTabContent_Load;
            ((System.ComponentModel.ISupportInitialize)(gvFilter)).EndInit();
            grCustomWHERE.ResumeLayout(false);
            tbllayoutCustomSQLFilter.ResumeLayout(false);
            tbllayoutCustomSQLFilter.PerformLayout();
            tbllayoutFilter.ResumeLayout(false);
            tbllayoutOperator.ResumeLayout(false);
            tbllayoutOperator.PerformLayout();
            grColumnFilter.ResumeLayout(false);
            tbllayoutColFilter.ResumeLayout(false);
            tbllayoutFilterValues.ResumeLayout(false);
            tbllayoutFilterValues.PerformLayout();
            tbllayoutColumnFilterLabel.ResumeLayout(false);
            tbllayoutColumnFilterLabel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
