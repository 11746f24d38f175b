using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// The change-tracking column that a Settings tab change is about
    /// </summary>
    public enum ChangeTrackingColumn
    {
        None,
        CreatedBy,
        CreatedOn,
        ModifiedBy,
        ModifiedOn
    }

    /// <summary>
    /// The designer pane's Settings tab: row insert/delete, Excel table layout, conflict detection
    /// and the change-tracking (created/modified by/on) columns of the designer setting.
    /// </summary>
    public class SettingsTabContent : UserControl
    {
        #region EventStuff

        public delegate void OnSettingsChangedEventHandler(object sender, OnSettingsChangedEventArgs e);

        public class OnSettingsChangedEventArgs : EventArgs
        {
            public string strSheetName { get; set; }
            public bool bAllowInsertRows { get; set; }
            public bool bAllowDeleteRows { get; set; }
            public bool bOnlyAllowInsertRows { get; set; }
            public bool bAutoSizeExcelColumns { get; set; }
            public bool bAutoSizeExcelTable { get; set; }
            public bool bWrapCellText { get; set; }
            public bool IsConflictDetectionEnabled { get; set; }
            public ChangeTrackingColumn changedTrackingColumn { get; set; }
            public string strNewCreatedByColumn { get; set; }
            public string strNewCreatedOnColumn { get; set; }
            public string strNewModifiedByColumn { get; set; }
            public string strNewModifiedOnColumn { get; set; }
            public bool bDeleteColumns { get; set; }
        }

        /// <summary>
        /// Fired when the user changes a setting
        /// </summary>
        public event OnSettingsChangedEventHandler OnSettingsChanged;

        #endregion

        #region Controls

        private TableLayoutPanel tblLayoutSettings;
        private Label lblSelectedTable;
        private CheckBox chkAllowInsertRows;
        private CheckBox chkAllowDeleteRows;
        private CheckBox chkOnlyAllowInsertRows;
        private CheckBox chkAutoSizeExcelColumns;
        private CheckBox chkAutoSizeExcelTable;
        private CheckBox chkWrapCellText;
        private CheckBox chkConflictDetection;
        private Label lblCreatedBy;
        private ComboBox comboCreatedBy;
        private Label lblCreatedOn;
        private ComboBox comboCreatedOn;
        private Label lblModifiedBy;
        private ComboBox comboModifiedBy;
        private Label lblModifiedOn;
        private ComboBox comboModifiedOn;

        #endregion

        #region Properties

        private SSDesignerSetting _objDesignerSettings { get; set; }

        /// <summary>
        /// While true, control changes come from code and raise no event
        /// </summary>
        private bool _bUpdatedFromCode { get; set; }

        #endregion

        #region Constructor

        public SettingsTabContent()
        {
            _bUpdatedFromCode = false;
            _objDesignerSettings = new SSDesignerSetting();
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.tblLayoutSettings = new TableLayoutPanel();
            this.lblSelectedTable = new Label();
            this.chkAllowInsertRows = new CheckBox();
            this.chkAllowDeleteRows = new CheckBox();
            this.chkOnlyAllowInsertRows = new CheckBox();
            this.chkAutoSizeExcelColumns = new CheckBox();
            this.chkAutoSizeExcelTable = new CheckBox();
            this.chkWrapCellText = new CheckBox();
            this.chkConflictDetection = new CheckBox();
            this.lblCreatedBy = new Label();
            this.comboCreatedBy = new ComboBox();
            this.lblCreatedOn = new Label();
            this.comboCreatedOn = new ComboBox();
            this.lblModifiedBy = new Label();
            this.comboModifiedBy = new ComboBox();
            this.lblModifiedOn = new Label();
            this.comboModifiedOn = new ComboBox();
            this.tblLayoutSettings.SuspendLayout();
            this.SuspendLayout();

            Control[] controls = new Control[] { lblSelectedTable, chkAllowInsertRows, chkAllowDeleteRows, chkOnlyAllowInsertRows,
                chkAutoSizeExcelColumns, chkAutoSizeExcelTable, chkWrapCellText, chkConflictDetection,
                lblCreatedBy, comboCreatedBy, lblCreatedOn, comboCreatedOn, lblModifiedBy, comboModifiedBy, lblModifiedOn, comboModifiedOn };

            this.tblLayoutSettings.ColumnCount = 1;
            this.tblLayoutSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblLayoutSettings.Dock = DockStyle.Fill;
            this.tblLayoutSettings.AutoScroll = true;
            this.tblLayoutSettings.Name = "tblLayoutSettings";
            this.tblLayoutSettings.RowCount = controls.Length + 1;
            for (int i = 0; i < controls.Length; i++)
            {
                this.tblLayoutSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                this.tblLayoutSettings.Controls.Add(controls[i], 0, i);
            }
            this.tblLayoutSettings.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            this.lblSelectedTable.AutoSize = true;
            this.lblSelectedTable.Name = "lblSelectedTable";

            SetupCheckBox(chkAllowInsertRows, "chkAllowInsertRows", "Allow inserting new rows");
            SetupCheckBox(chkAllowDeleteRows, "chkAllowDeleteRows", "Allow deleting rows");
            SetupCheckBox(chkOnlyAllowInsertRows, "chkOnlyAllowInsertRows", "Only allow inserting new rows");
            SetupCheckBox(chkAutoSizeExcelColumns, "chkAutoSizeExcelColumns", "Auto-size Excel columns");
            SetupCheckBox(chkAutoSizeExcelTable, "chkAutoSizeExcelTable", "Auto-size Excel table");
            SetupCheckBox(chkWrapCellText, "chkWrapCellText", "Wrap text in cells");
            SetupCheckBox(chkConflictDetection, "chkConflictDetection", "Enable conflict detection");

            SetupComboBox(lblCreatedBy, "Created by column:", comboCreatedBy, "comboCreatedBy");
            SetupComboBox(lblCreatedOn, "Created on column:", comboCreatedOn, "comboCreatedOn");
            SetupComboBox(lblModifiedBy, "Modified by column:", comboModifiedBy, "comboModifiedBy");
            SetupComboBox(lblModifiedOn, "Modified on column:", comboModifiedOn, "comboModifiedOn");

            this.Controls.Add(this.tblLayoutSettings);
            this.Name = "SettingsTabContent";
            this.Size = new Size(280, 500);
            this.tblLayoutSettings.ResumeLayout(false);
            this.tblLayoutSettings.PerformLayout();
            this.ResumeLayout(false);
        }

        private void SetupCheckBox(CheckBox chk, string strName, string strText)
        {
            chk.AutoSize = true;
            chk.Name = strName;
            chk.Text = strText;
            chk.CheckedChanged += new EventHandler(this.Setting_Changed);
        }

        private void SetupComboBox(Label lbl, string strLabel, ComboBox combo, string strName)
        {
            lbl.AutoSize = true;
            lbl.Text = strLabel;
            combo.Dock = DockStyle.Fill;
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Name = strName;
            combo.SelectedIndexChanged += new EventHandler(this.Setting_Changed);
        }

        #endregion

        #region Public Methods

        public void UpdateSelectedTableUC(string strTable)
        {
            lblSelectedTable.Text = strTable;
        }

        /// <summary>
        /// Shows the options of the designer setting
        /// </summary>
        public void UpdateSettingsTab(SSDesignerSetting objDesignerSetting)
        {
            try
            {
                _bUpdatedFromCode = true;
                _objDesignerSettings = objDesignerSetting;

                chkAllowInsertRows.Checked = objDesignerSetting.AllowRowInsert;
                chkAllowDeleteRows.Checked = objDesignerSetting.AllowRowDelete;
                chkOnlyAllowInsertRows.Checked = objDesignerSetting.OnlyAllowInserts;
                chkAutoSizeExcelColumns.Checked = objDesignerSetting.AutoSizeExcelColumns;
                chkAutoSizeExcelTable.Checked = objDesignerSetting.AutoSizeExcelTable;
                chkWrapCellText.Checked = objDesignerSetting.WrapTextInCells;
                chkConflictDetection.Checked = objDesignerSetting.IsConflictDetectionEnabled;

                // "" stands for no column
                object[] columns = new object[] { "" }.Concat(objDesignerSetting.lstColumnSettings.Select(x => (object)x.DatabaseColumnInfo.DatabaseColumnName)).ToArray();
                FillComboBox(comboCreatedBy, columns, objDesignerSetting.CreatedByColumnName);
                FillComboBox(comboCreatedOn, columns, objDesignerSetting.CreatedDateColumnName);
                FillComboBox(comboModifiedBy, columns, objDesignerSetting.ModifiedByColumnName);
                FillComboBox(comboModifiedOn, columns, objDesignerSetting.ModifiedDateColumnName);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
            finally
            {
                _bUpdatedFromCode = false;
            }
        }

        #endregion

        #region Private Methods

        private static void FillComboBox(ComboBox combo, object[] columns, string strSelectedColumn)
        {
            combo.Items.Clear();
            combo.Items.AddRange(columns);
            combo.SelectedItem = strSelectedColumn ?? "";
        }

        private static string SelectedColumn(ComboBox combo)
        {
            return combo.SelectedItem == null ? "" : combo.SelectedItem.ToString();
        }

        #endregion

        #region Eventhandler

        private void Setting_Changed(object sender, EventArgs e)
        {
            try
            {
                if (_bUpdatedFromCode || OnSettingsChanged == null)
                {
                    return;
                }

                OnSettingsChangedEventArgs args = new OnSettingsChangedEventArgs()
                {
                    strSheetName = _objDesignerSettings.ManagedSheetName,
                    bAllowInsertRows = chkAllowInsertRows.Checked,
                    bAllowDeleteRows = chkAllowDeleteRows.Checked,
                    bOnlyAllowInsertRows = chkOnlyAllowInsertRows.Checked,
                    bAutoSizeExcelColumns = chkAutoSizeExcelColumns.Checked,
                    bAutoSizeExcelTable = chkAutoSizeExcelTable.Checked,
                    bWrapCellText = chkWrapCellText.Checked,
                    IsConflictDetectionEnabled = chkConflictDetection.Checked,
                    changedTrackingColumn = ChangeTrackingColumn.None,
                    strNewCreatedByColumn = SelectedColumn(comboCreatedBy),
                    strNewCreatedOnColumn = SelectedColumn(comboCreatedOn),
                    strNewModifiedByColumn = SelectedColumn(comboModifiedBy),
                    strNewModifiedOnColumn = SelectedColumn(comboModifiedOn),
                    bDeleteColumns = false
                };

                if (sender == comboCreatedBy)
                {
                    args.changedTrackingColumn = ChangeTrackingColumn.CreatedBy;
                }
                else if (sender == comboCreatedOn)
                {
                    args.changedTrackingColumn = ChangeTrackingColumn.CreatedOn;
                }
                else if (sender == comboModifiedBy)
                {
                    args.changedTrackingColumn = ChangeTrackingColumn.ModifiedBy;
                }
                else if (sender == comboModifiedOn)
                {
                    args.changedTrackingColumn = ChangeTrackingColumn.ModifiedOn;
                }

                OnSettingsChanged(this, args);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        #endregion
    }
}
