/*
 * Builds a two-tab dialog for picking dropdown values from a database or a fixed list.
 */
namespace BrivaRel
{
    public partial class dlgColumnsTabDropDownList : System.Windows.Forms.Form
    {
        /// <summary>
        /// Layout stays suspended until every control is added, then resumes in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgColumnsTabDropDownList));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblText1 = new System.Windows.Forms.Label();
            this.comboText1Column = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboKeyColumn = new System.Windows.Forms.ComboBox();
            this.lblTable = new System.Windows.Forms.Label();
            this.comboTables = new System.Windows.Forms.ComboBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.txtSeparator1 = new System.Windows.Forms.TextBox();
            this.lblSep1 = new System.Windows.Forms.Label();
            this.comboText2Column = new System.Windows.Forms.ComboBox();
            this.lblText2 = new System.Windows.Forms.Label();
            this.chkShowNullDatabaseLookup = new System.Windows.Forms.CheckBox();
            this.lnkbtnDelete = new System.Windows.Forms.LinkLabel();
            this.tlpFromDatabase = new System.Windows.Forms.TableLayoutPanel();
            this.picProFeatureDatabaseDrivenDDL = new System.Windows.Forms.PictureBox();
            this.grLookupTable = new System.Windows.Forms.GroupBox();
            this.comboDatabases = new System.Windows.Forms.ComboBox();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.grDropDownListTexts = new System.Windows.Forms.GroupBox();
            this.grpFilter = new System.Windows.Forms.GroupBox();
            this.tblpDDLOptions = new System.Windows.Forms.TableLayoutPanel();
            this.chkDisableCreationExcelDataValidationList = new System.Windows.Forms.CheckBox();
            this.lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            this.lblFilter = new System.Windows.Forms.Label();
            this.txtSort = new System.Windows.Forms.TextBox();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.lblSort = new System.Windows.Forms.Label();
            this.tcLookup = new System.Windows.Forms.TabControl();
            this.tabDatabase = new System.Windows.Forms.TabPage();
            this.tabFixedList = new System.Windows.Forms.TabPage();
            this.tlpFromFixedList = new System.Windows.Forms.TableLayoutPanel();
            this.txtItemsList = new System.Windows.Forms.TextBox();
            this.tbllayoutTextAndUniqueValuesBtn = new System.Windows.Forms.TableLayoutPanel();
            this.lnkbtnGetUniqueValuesInColumn = new System.Windows.Forms.LinkLabel();
            this.lblLookupInList = new System.Windows.Forms.Label();
            this.chkShowNullFixedLookup = new System.Windows.Forms.CheckBox();
            this.tlpFromDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDatabaseDrivenDDL)).BeginInit();
            this.grLookupTable.SuspendLayout();
            this.grDropDownListTexts.SuspendLayout();
            this.grpFilter.SuspendLayout();
            this.tblpDDLOptions.SuspendLayout();
            this.tcLookup.SuspendLayout();
            this.tabDatabase.SuspendLayout();
            this.tabFixedList.SuspendLayout();
            this.tlpFromFixedList.SuspendLayout();
            this.tbllayoutTextAndUniqueValuesBtn.SuspendLayout();
            this.SuspendLayout();
            // btnCancel
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(719, 631);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 25);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // btnOk
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(613, 631);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 25);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // lblText1
            this.lblText1.AutoSize = true;
            this.lblText1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblText1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblText1.Location = new System.Drawing.Point(7, 3);
            this.lblText1.Name = "lblText1";
            this.lblText1.Size = new System.Drawing.Size(56, 21);
            this.lblText1.TabIndex = 0;
            this.lblText1.Text = "Text 1";
            // comboText1Column
            this.comboText1Column.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboText1Column.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboText1Column.Enabled = false;
            this.comboText1Column.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboText1Column.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.comboText1Column.FormattingEnabled = true;
            this.comboText1Column.Location = new System.Drawing.Point(5, 34);
            this.comboText1Column.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboText1Column.Name = "comboText1Column";
            this.comboText1Column.Size = new System.Drawing.Size(804, 29);
            this.comboText1Column.TabIndex = 1;
            // label4
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(5, 65);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 21);
            this.label4.TabIndex = 3;
            this.label4.Text = "Key 1";
            // comboKeyColumn
            this.comboKeyColumn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboKeyColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboKeyColumn.Enabled = false;
            this.comboKeyColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboKeyColumn.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.comboKeyColumn.FormattingEnabled = true;
            this.comboKeyColumn.Location = new System.Drawing.Point(5, 99);
            this.comboKeyColumn.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboKeyColumn.Name = "comboKeyColumn";
            this.comboKeyColumn.Size = new System.Drawing.Size(804, 29);
            this.comboKeyColumn.TabIndex = 4;
            // lblTable
            this.lblTable.AutoSize = true;
            this.lblTable.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblTable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTable.Location = new System.Drawing.Point(5, 130);
            this.lblTable.Name = "lblTable";
            this.lblTable.Size = new System.Drawing.Size(54, 21);
            this.lblTable.TabIndex = 5;
            this.lblTable.Text = "Tabell";
            // comboTables
            this.comboTables.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTables.Enabled = false;
            this.comboTables.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboTables.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.comboTables.Location = new System.Drawing.Point(5, 164);
            this.comboTables.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboTables.Name = "comboTables";
            this.comboTables.Size = new System.Drawing.Size(804, 29);
            this.comboTables.TabIndex = 6;
            this.comboTables.SelectedIndexChanged += new System.EventHandler(this.comboTables_SelectedIndexChanged);
            // progressBar
            this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.progressBar.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.progressBar.Location = new System.Drawing.Point(132, 565);
            this.progressBar.MarqueeAnimationSpeed = 10;
            this.progressBar.Maximum = 500;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(825, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 22;
            this.progressBar.Value = 500;
            // txtSeparator1
            this.txtSeparator1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSeparator1.Enabled = false;
            this.txtSeparator1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.txtSeparator1.Location = new System.Drawing.Point(5, 99);
            this.txtSeparator1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtSeparator1.Name = "txtSeparator1";
            this.txtSeparator1.Size = new System.Drawing.Size(804, 29);
            this.txtSeparator1.TabIndex = 5;
            // lblSep1
            this.lblSep1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.Bottom)));
            this.lblSep1.AutoSize = true;
            this.lblSep1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblSep1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSep1.Location = new System.Drawing.Point(7, 65);
            this.lblSep1.Name = "lblSep1";
            this.lblSep1.Size = new System.Drawing.Size(75, 21);
            this.lblSep1.TabIndex = 3;
            this.lblSep1.Text = "Separator";
            // comboText2Column
            this.comboText2Column.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboText2Column.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboText2Column.Enabled = false;
            this.comboText2Column.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboText2Column.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.comboText2Column.FormattingEnabled = true;
            this.comboText2Column.Location = new System.Drawing.Point(5, 164);
            this.comboText2Column.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboText2Column.Name = "comboText2Column";
            this.comboText2Column.Size = new System.Drawing.Size(804, 29);
            this.comboText2Column.TabIndex = 7;
            // lblText2
            this.lblText2.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblText2.AutoSize = true;
            this.lblText2.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblText2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblText2.Location = new System.Drawing.Point(7, 130);
            this.lblText2.Name = "lblText2";
            this.lblText2.Size = new System.Drawing.Size(56, 21);
            this.lblText2.TabIndex = 6;
            this.lblText2.Text = "Text 2";
            // chkShowNullDatabaseLookup
            this.chkShowNullDatabaseLookup.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkShowNullDatabaseLookup.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.chkShowNullDatabaseLookup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkShowNullDatabaseLookup.Location = new System.Drawing.Point(5, 199);
            this.chkShowNullDatabaseLookup.Name = "chkShowNullDatabaseLookup";
            this.chkShowNullDatabaseLookup.Size = new System.Drawing.Size(833, 29);
            this.chkShowNullDatabaseLookup.TabIndex = 9;
            this.chkShowNullDatabaseLookup.Text = "Empty is valid choice (Do not validate against list)";
            this.chkShowNullDatabaseLookup.UseVisualStyleBackColor = true;
            // lnkbtnDelete
            this.lnkbtnDelete.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkbtnDelete.AutoSize = true;
            this.lnkbtnDelete.BackColor = System.Drawing.Color.Transparent;
            this.lnkbtnDelete.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnDelete.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lnkbtnDelete.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnDelete.Location = new System.Drawing.Point(8, 632);
            this.lnkbtnDelete.Name = "lnkbtnDelete";
            this.lnkbtnDelete.Size = new System.Drawing.Size(59, 21);
            this.lnkbtnDelete.TabIndex = 3;
            this.lnkbtnDelete.TabStop = true;
            this.lnkbtnDelete.Text = "Delete";
            this.lnkbtnDelete.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnDelete.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkbtnDelete_LinkClicked);
            // tlpFromDatabase
            this.tlpFromDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpFromDatabase.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpFromDatabase.BackColor = System.Drawing.Color.White;
            this.tlpFromDatabase.ColumnCount = 1;
            this.tlpFromDatabase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpFromDatabase.Controls.Add(this.picProFeatureDatabaseDrivenDDL, 0, 0);
            this.tlpFromDatabase.Controls.Add(this.grLookupTable, 0, 1);
            this.tlpFromDatabase.Controls.Add(this.grDropDownListTexts, 0, 2);
            this.tlpFromDatabase.Controls.Add(this.grpFilter, 0, 3);
            this.tlpFromDatabase.Location = new System.Drawing.Point(4, 5);
            this.tlpFromDatabase.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.tlpFromDatabase.Name = "tlpFromDatabase";
            this.tlpFromDatabase.RowCount = 4;
            this.tlpFromDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFromDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFromDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFromDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFromDatabase.Size = new System.Drawing.Size(823, 495);
            this.tlpFromDatabase.TabIndex = 197;
            // picProFeatureDatabaseDrivenDDL
            this.picProFeatureDatabaseDrivenDDL.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.picProFeatureDatabaseDrivenDDL.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureDatabaseDrivenDDL.Image = ((System.Drawing.Image)(resources.GetObject("picProFeatureDatabaseDrivenDDL.Image")));
            this.picProFeatureDatabaseDrivenDDL.Location = new System.Drawing.Point(6, 3);
            this.picProFeatureDatabaseDrivenDDL.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.picProFeatureDatabaseDrivenDDL.Name = "picProFeatureDatabaseDrivenDDL";
            this.picProFeatureDatabaseDrivenDDL.Size = new System.Drawing.Size(24, 24);
            this.picProFeatureDatabaseDrivenDDL.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picProFeatureDatabaseDrivenDDL.TabIndex = 153;
            this.picProFeatureDatabaseDrivenDDL.TabStop = false;
            this.picProFeatureDatabaseDrivenDDL.Click += new System.EventHandler(this.picProFeatureDatabaseDrivenDDL_Click);
            // grLookupTable
            this.grLookupTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grLookupTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grLookupTable.Controls.Add(this.comboDatabases);
            this.grLookupTable.Controls.Add(this.lblDatabase);
            this.grLookupTable.Controls.Add(this.comboKeyColumn);
            this.grLookupTable.Controls.Add(this.comboTables);
            this.grLookupTable.Controls.Add(this.lblTable);
            this.grLookupTable.Controls.Add(this.label4);
            this.grLookupTable.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.grLookupTable.ForeColor = System.Drawing.Color.Gray;
            this.grLookupTable.Location = new System.Drawing.Point(7, 33);
            this.grLookupTable.Margin = new System.Windows.Forms.Padding(6, 5, 6, 5);
            this.grLookupTable.Name = "grLookupTable";
            this.grLookupTable.Size = new System.Drawing.Size(815, 212);
            this.grLookupTable.TabIndex = 1;
            this.grLookupTable.TabStop = false;
            this.grLookupTable.Text = "Från datakolumn";
            // comboDatabases
            this.comboDatabases.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboDatabases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDatabases.Enabled = false;
            this.comboDatabases.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboDatabases.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.comboDatabases.Location = new System.Drawing.Point(5, 34);
            this.comboDatabases.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboDatabases.Name = "comboDatabases";
            this.comboDatabases.Size = new System.Drawing.Size(804, 29);
            this.comboDatabases.TabIndex = 0;
            this.comboDatabases.SelectedIndexChanged += new System.EventHandler(this.comboDatabase_SelectedIndexChanged);
            // lblDatabase
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblDatabase.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDatabase.Location = new System.Drawing.Point(5, 2);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(81, 21);
            this.lblDatabase.TabIndex = 6;
            this.lblDatabase.Text = "Database";
            // grDropDownListTexts
            this.grDropDownListTexts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grDropDownListTexts.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grDropDownListTexts.Controls.Add(this.comboText2Column);
            this.grDropDownListTexts.Controls.Add(this.txtSeparator1);
            this.grDropDownListTexts.Controls.Add(this.comboText1Column);
            this.grDropDownListTexts.Controls.Add(this.lblText1);
            this.grDropDownListTexts.Controls.Add(this.lblSep1);
            this.grDropDownListTexts.Controls.Add(this.lblText2);
            this.grDropDownListTexts.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.grDropDownListTexts.ForeColor = System.Drawing.Color.Gray;
            this.grDropDownListTexts.Location = new System.Drawing.Point(7, 249);
            this.grDropDownListTexts.Name = "grDropDownListTexts";
            this.grDropDownListTexts.Size = new System.Drawing.Size(815, 199);
            this.grDropDownListTexts.TabIndex = 2;
            this.grDropDownListTexts.TabStop = false;
            this.grDropDownListTexts.Text = "Dropdown list";
            // grpFilter
            this.grpFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpFilter.Controls.Add(this.tblpDDLOptions);
            this.grpFilter.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.grpFilter.ForeColor = System.Drawing.Color.Gray;
            this.grpFilter.Location = new System.Drawing.Point(7, 456);
            this.grpFilter.Name = "grpFilter";
            this.grpFilter.Size = new System.Drawing.Size(815, 227);
            this.grpFilter.TabIndex = 3;
            this.grpFilter.TabStop = false;
            this.grpFilter.Text = "Filtrera/sortera listan efteråt";
            // tblpDDLOptions
            this.tblpDDLOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tblpDDLOptions.ColumnCount = 2;
            this.tblpDDLOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblpDDLOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblpDDLOptions.Controls.Add(this.chkDisableCreationExcelDataValidationList, 0, 5);
            this.tblpDDLOptions.Controls.Add(this.lnkInsertParameter, 1, 0);
            this.tblpDDLOptions.Controls.Add(this.lblFilter, 0, 0);
            this.tblpDDLOptions.Controls.Add(this.chkShowNullDatabaseLookup, 0, 4);
            this.tblpDDLOptions.Controls.Add(this.txtSort, 0, 3);
            this.tblpDDLOptions.Controls.Add(this.txtFilter, 0, 1);
            this.tblpDDLOptions.Controls.Add(this.lblSort, 0, 2);
            this.tblpDDLOptions.Location = new System.Drawing.Point(7, 33);
            this.tblpDDLOptions.Margin = new System.Windows.Forms.Padding(0);
            this.tblpDDLOptions.Name = "tblpDDLOptions";
            this.tblpDDLOptions.RowCount = 6;
            this.tblpDDLOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpDDLOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tblpDDLOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpDDLOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 44F));
            this.tblpDDLOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpDDLOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblpDDLOptions.Size = new System.Drawing.Size(832, 192);
            this.tblpDDLOptions.TabIndex = 0;
            // chkDisableCreationExcelDataValidationList
            this.chkDisableCreationExcelDataValidationList.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkDisableCreationExcelDataValidationList.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.chkDisableCreationExcelDataValidationList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkDisableCreationExcelDataValidationList.Location = new System.Drawing.Point(5, 164);
            this.chkDisableCreationExcelDataValidationList.Name = "chkDisableCreationExcelDataValidationList";
            this.chkDisableCreationExcelDataValidationList.Size = new System.Drawing.Size(822, 28);
            this.chkDisableCreationExcelDataValidationList.TabIndex = 195;
            this.chkDisableCreationExcelDataValidationList.Text = "Avaktivera att en dropdown lista skapas i Excel";
            this.chkDisableCreationExcelDataValidationList.UseVisualStyleBackColor = true;
            // lnkInsertParameter
            this.lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lnkInsertParameter.AutoSize = true;
            this.lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            this.lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Location = new System.Drawing.Point(744, 3);
            this.lnkInsertParameter.Margin = new System.Windows.Forms.Padding(7, 3, 7, 3);
            this.lnkInsertParameter.Name = "lnkInsertParameter";
            this.lnkInsertParameter.Size = new System.Drawing.Size(83, 21);
            this.lnkInsertParameter.TabIndex = 26;
            this.lnkInsertParameter.TabStop = true;
            this.lnkInsertParameter.Text = "Parameter";
            this.lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInsertParameter_LinkClicked);
            // lblFilter
            this.lblFilter.AutoSize = true;
            this.lblFilter.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblFilter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblFilter.Location = new System.Drawing.Point(5, 0);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(34, 21);
            this.lblFilter.TabIndex = 25;
            this.lblFilter.Text = "Filter";
            // txtSort
            this.txtSort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.tblpDDLOptions.SetColumnSpan(this.txtSort, 2);
            this.txtSort.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.txtSort.ForeColor = System.Drawing.SystemColors.ControlText;
            this.txtSort.Location = new System.Drawing.Point(5, 99);
            this.txtSort.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtSort.Multiline = true;
            this.txtSort.Name = "txtSort";
            this.txtSort.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSort.Size = new System.Drawing.Size(822, 58);
            this.txtSort.TabIndex = 8;
            // txtFilter
            this.txtFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tblpDDLOptions.SetColumnSpan(this.txtFilter, 2);
            this.txtFilter.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.txtFilter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.txtFilter.Location = new System.Drawing.Point(5, 34);
            this.txtFilter.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtFilter.Multiline = true;
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFilter.Size = new System.Drawing.Size(822, 58);
            this.txtFilter.TabIndex = 7;
            // lblSort
            this.lblSort.AutoSize = true;
            this.lblSort.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblSort.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSort.Location = new System.Drawing.Point(5, 65);
            this.lblSort.Name = "lblSort";
            this.lblSort.Size = new System.Drawing.Size(41, 21);
            this.lblSort.TabIndex = 25;
            this.lblSort.Text = "Sortera";
            // tcLookup
            this.tcLookup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tcLookup.Controls.Add(this.tabDatabase);
            this.tcLookup.Controls.Add(this.tabFixedList);
            this.tcLookup.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.tcLookup.Location = new System.Drawing.Point(4, 4);
            this.tcLookup.Name = "tcLookup";
            this.tcLookup.SelectedIndex = 0;
            this.tcLookup.Size = new System.Drawing.Size(837, 611);
            this.tcLookup.TabIndex = 3;
            // tabDatabase
            this.tabDatabase.Controls.Add(this.tlpFromDatabase);
            this.tabDatabase.Location = new System.Drawing.Point(4, 34);
            this.tabDatabase.Name = "tabDatabase";
            this.tabDatabase.Padding = new System.Windows.Forms.Padding(3);
            this.tabDatabase.Size = new System.Drawing.Size(829, 573);
            this.tabDatabase.TabIndex = 0;
            this.tabDatabase.Text = "Database";
            this.tabDatabase.UseVisualStyleBackColor = true;
            // tabFixedList
            this.tabFixedList.Controls.Add(this.tlpFromFixedList);
            this.tabFixedList.Location = new System.Drawing.Point(4, 34);
            this.tabFixedList.Name = "tabFixedList";
            this.tabFixedList.Padding = new System.Windows.Forms.Padding(3);
            this.tabFixedList.Size = new System.Drawing.Size(829, 573);
            this.tabFixedList.TabIndex = 1;
            this.tabFixedList.Text = "Fast lista";
            this.tabFixedList.UseVisualStyleBackColor = true;
            // tlpFromFixedList
            this.tlpFromFixedList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpFromFixedList.ColumnCount = 1;
            this.tlpFromFixedList.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpFromFixedList.Controls.Add(this.txtItemsList, 0, 2);
            this.tlpFromFixedList.Controls.Add(this.tbllayoutTextAndUniqueValuesBtn, 0, 1);
            this.tlpFromFixedList.Controls.Add(this.chkShowNullFixedLookup, 0, 0);
            this.tlpFromFixedList.Location = new System.Drawing.Point(4, 5);
            this.tlpFromFixedList.Name = "tlpFromFixedList";
            this.tlpFromFixedList.RowCount = 3;
            this.tlpFromFixedList.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFromFixedList.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpFromFixedList.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFromFixedList.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpFromFixedList.Size = new System.Drawing.Size(821, 563);
            this.tlpFromFixedList.TabIndex = 198;
            // txtItemsList
            this.txtItemsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtItemsList.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.txtItemsList.ForeColor = System.Drawing.Color.DarkGray;
            this.txtItemsList.Location = new System.Drawing.Point(4, 68);
            this.txtItemsList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 6);
            this.txtItemsList.Multiline = true;
            this.txtItemsList.Name = "txtItemsList";
            this.txtItemsList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtItemsList.Size = new System.Drawing.Size(813, 489);
            this.txtItemsList.TabIndex = 2;
            this.txtItemsList.Text = "Rad1\nRad2";
            this.txtItemsList.Enter += new System.EventHandler(this.txtItemsList_Enter);
            this.txtItemsList.Leave += new System.EventHandler(this.txtItemsList_Leave);
            // tbllayoutTextAndUniqueValuesBtn
            this.tbllayoutTextAndUniqueValuesBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tbllayoutTextAndUniqueValuesBtn.AutoSize = true;
            this.tbllayoutTextAndUniqueValuesBtn.ColumnCount = 2;
            this.tbllayoutTextAndUniqueValuesBtn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tbllayoutTextAndUniqueValuesBtn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbllayoutTextAndUniqueValuesBtn.Controls.Add(this.lnkbtnGetUniqueValuesInColumn, 1, 0);
            this.tbllayoutTextAndUniqueValuesBtn.Controls.Add(this.lblLookupInList, 0, 0);
            this.tbllayoutTextAndUniqueValuesBtn.Location = new System.Drawing.Point(7, 34);
            this.tbllayoutTextAndUniqueValuesBtn.Name = "tbllayoutTextAndUniqueValuesBtn";
            this.tbllayoutTextAndUniqueValuesBtn.RowCount = 1;
            this.tbllayoutTextAndUniqueValuesBtn.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutTextAndUniqueValuesBtn.Size = new System.Drawing.Size(810, 24);
            this.tbllayoutTextAndUniqueValuesBtn.TabIndex = 199;
            // lnkbtnGetUniqueValuesInColumn
            this.lnkbtnGetUniqueValuesInColumn.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnGetUniqueValuesInColumn.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lnkbtnGetUniqueValuesInColumn.AutoSize = true;
            this.lnkbtnGetUniqueValuesInColumn.BackColor = System.Drawing.Color.Transparent;
            this.lnkbtnGetUniqueValuesInColumn.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnGetUniqueValuesInColumn.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lnkbtnGetUniqueValuesInColumn.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnGetUniqueValuesInColumn.Location = new System.Drawing.Point(623, 3);
            this.lnkbtnGetUniqueValuesInColumn.Margin = new System.Windows.Forms.Padding(7, 3, 7, 3);
            this.lnkbtnGetUniqueValuesInColumn.Name = "lnkbtnGetUniqueValuesInColumn";
            this.lnkbtnGetUniqueValuesInColumn.Size = new System.Drawing.Size(180, 21);
            this.lnkbtnGetUniqueValuesInColumn.TabIndex = 26;
            this.lnkbtnGetUniqueValuesInColumn.TabStop = true;
            this.lnkbtnGetUniqueValuesInColumn.Text = "Unika värden i kolumn";
            this.lnkbtnGetUniqueValuesInColumn.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkbtnGetUniqueValuesInColumn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkbtnGetUniqueValuesInColumn_LinkClicked);
            // lblLookupInList
            this.lblLookupInList.AutoSize = true;
            this.lblLookupInList.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblLookupInList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblLookupInList.Location = new System.Drawing.Point(7, 3);
            this.lblLookupInList.Margin = new System.Windows.Forms.Padding(7, 3, 7, 3);
            this.lblLookupInList.Name = "lblLookupInList";
            this.lblLookupInList.Size = new System.Drawing.Size(138, 21);
            this.lblLookupInList.TabIndex = 25;
            this.lblLookupInList.Text = "Slagningslista (tabell)";
            // chkShowNullFixedLookup
            this.chkShowNullFixedLookup.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.chkShowNullFixedLookup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkShowNullFixedLookup.Location = new System.Drawing.Point(7, 0);
            this.chkShowNullFixedLookup.Name = "chkShowNullFixedLookup";
            this.chkShowNullFixedLookup.Size = new System.Drawing.Size(808, 29);
            this.chkShowNullFixedLookup.TabIndex = 1;
            this.chkShowNullFixedLookup.Text = "Empty is valid choice (Do not validate against list)";
            this.chkShowNullFixedLookup.UseVisualStyleBackColor = true;
            // dlgColumnsTabDropDownList
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(849, 668);
            this.Controls.Add(this.tcLookup);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lnkbtnDelete);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "dlgColumnsTabDropDownList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Datalyft + DDL";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.dlgSelectRange_FormClosed);
            this.Load += new System.EventHandler(this.dlgColumnsTabDropDownList_Load);
            this.tlpFromDatabase.ResumeLayout(false);
            this.tlpFromDatabase.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDatabaseDrivenDDL)).EndInit();
            this.grLookupTable.ResumeLayout(false);
            this.grLookupTable.PerformLayout();
            this.grDropDownListTexts.ResumeLayout(false);
            this.grDropDownListTexts.PerformLayout();
            this.grpFilter.ResumeLayout(false);
            this.tblpDDLOptions.ResumeLayout(false);
            this.tblpDDLOptions.PerformLayout();
            this.tcLookup.ResumeLayout(false);
            this.tabDatabase.ResumeLayout(false);
            this.tabFixedList.ResumeLayout(false);
            this.tlpFromFixedList.ResumeLayout(false);
            this.tlpFromFixedList.PerformLayout();
            this.tbllayoutTextAndUniqueValuesBtn.ResumeLayout(false);
            this.tbllayoutTextAndUniqueValuesBtn.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
