/*
 * Dialog for editing an export setting. The constructor stores the parent workbook and creates an
 * empty export setting, an empty list of designer-setting Guids and three background workers. When
 * the form loads, it disables the workbook's designer, sizes the seven mapping-grid columns, flags
 * the workbook as selecting a range and resets the name, header and database fields. It then
 * enables or disables the conflict-detection controls according to the current license plan, and
 * starts the worker that fetches databases so the form is not blocked while they load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        /// <summary>
        /// Controls from here down are built by InitializeComponent, which the constructor calls
        /// first.
        /// </summary>
        private IContainer components;
        private TextBox txtRefersTo;
        private TextBox txtRangeName;
        private Label lblExportName;
        private Label label1;
        private TextBox txtRangeSheet;
        private Label label2;
        private Button btnCancel;
        private Button btnOk;
        private CheckBox chkFirstRowIsHeaders;
        private GroupBox grSettings;
        private GroupBox grSelection;
        private GroupBox grMapping;
        private Label label3;
        private Label label5;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox chkAllowInsertRows;
        private CheckBox chkExportAllRows;
        private CheckBox chkAllowDeleteRows;
        private DataGridView gvMappings;
        private ProgressBar progressBar;
        private ComboBox comboTables;
        private ComboBox comboDatabases;
        private GroupBox groupBox1;
        private TableLayoutPanel tblpConflictDetection;
        private CheckBox chkEnableConflictDetection;
        private Label lblConflictDetectSpreadsheetField;
        private ComboBox comboLastSavedSpreadsheetCol;
        private CheckBox chkUpdateAllColumns;
        /// <summary>
        /// The load handler casts grid columns 0 to 6 to the same types as these seven fields, in
        /// this order: text, text, text, combo, check, check, button.
        /// </summary>
        private DataGridViewTextBoxColumn DatabaseField;
        private DataGridViewTextBoxColumn DBType;
        private DataGridViewTextBoxColumn Length;
        private DataGridViewComboBoxColumn MappedColumn;
        private DataGridViewCheckBoxColumn UpdateForAllRows;
        private DataGridViewCheckBoxColumn IsKey;
        private DataGridViewButtonColumn IntegrityCheck;
        private PictureBox picPremiumFeatureConflictDetection;

        public dlgEditExport(SSWorkbook ParentSSWB)
        {
            // Must run before anything else, because the later steps and the load handler use
            // controls that this call creates.
            this.InitializeComponent();

            this._objParentSSWB = ParentSSWB;
            // Starts from a blank setting, so reading this property before the dialog fills it
            // gives an empty object rather than null.
            this.objModifiedSSExportSetting = new SSExportSetting();

            // Starts empty; it collects Guids of designer settings chosen for deletion while the
            // dialog is open.
            this._lstSSDesignerSettingsToBeDeletedFromEditExport = new List<Guid>();

            // The load handler replaces this database worker with a new instance, so only that
            // instance gets the DoWork and completion handlers.
            this._bwGetDatabases = new BackgroundWorker();
            this._bwGetTables = new BackgroundWorker();
            this._bwGetColumns = new BackgroundWorker();
        }

        //Public Properties
        public SSExportSetting objModifiedSSExportSetting { get; set; }


        //Private Properties
        private SSWorkbook _objParentSSWB { get; set; }
        private BackgroundWorker _bwGetDatabases { get; set; }
        private BackgroundWorker _bwGetTables { get; set; }
        private BackgroundWorker _bwGetColumns { get; set; }

        private string _strSelectedDatabase { get; set; }
        private TableInfo _tiSelectedTable { get; set; }
        private List<TableInfo> _lstTablesInSelectedDB { get; set; }
        private List<DatabaseColumnInfo> _lstTableColumns { get; set; }
        private List<Guid> _lstSSDesignerSettingsToBeDeletedFromEditExport { get; set; }
        private string _strErrorMsg { get; set; }

        public bool IsNewRange { get; set; }


        //Constants
        private const int FirstSpreadsheetColumnInCombo = 7;
        private const string ProFeatureText = " (Pro feature)";

        private void dlgSelectRange_Load(object sender, EventArgs e)
        {
            try
            {
                _objParentSSWB.GetDesignerConfigurationControl().DisableDesigner();

                ((DataGridViewTextBoxColumn)gvMappings.Columns[0]).Width = 25;
                ((DataGridViewTextBoxColumn)gvMappings.Columns[1]).Width = 30;
                ((DataGridViewTextBoxColumn)gvMappings.Columns[2]).Width = 55;
                ((DataGridViewComboBoxColumn)gvMappings.Columns[3]).Width = 65;
                ((DataGridViewCheckBoxColumn)gvMappings.Columns[4]).Width = 35;
                ((DataGridViewCheckBoxColumn)gvMappings.Columns[5]).Width = 90;
                ((DataGridViewButtonColumn)gvMappings.Columns[6]).Width = 75;

                gvMappings.CellClick += gvMappings_CellClick;

                this._objParentSSWB.IsRangeBeingSelected = true;

                this.txtRangeName.Text = "";
                this.chkFirstRowIsHeaders.Checked = true;
                this._strSelectedDatabase = "";

                grSelection.Enabled = true;
                grMapping.Enabled = true;
                grSettings.Enabled = true;

                // The conflict-detection controls are usable only when the plan supports the
                // feature.
                if(Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.CONFLICT_DETECTION_ALLOWED))
                {
                    this.chkEnableConflictDetection.Enabled = true;
                    this.tblpConflictDetection.Enabled = true;

                    // With the feature supported, the premium marker is shown only outside a
                    // trial. In a trial it keeps whatever visibility the designer gave it.
                    if(!Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        picPremiumFeatureConflictDetection.Visible = true;
                    }
                }
                else
                {
                    this.chkEnableConflictDetection.Enabled = false;
                    this.tblpConflictDetection.Enabled = false;

                    // Without plan support, the marker is always shown next to the disabled
                    // controls.
                    picPremiumFeatureConflictDetection.Visible = true;
                }

                //Get Databases
                this._bwGetDatabases = new BackgroundWorker();
                this._bwGetDatabases.DoWork += bwGetDatabases_DoWork;
                this._bwGetDatabases.RunWorkerCompleted += bwGetDatabases_RunWorkerCompleted;
                // Returns at once; the database list is handled by the completion handler once
                // DoWork finishes on a worker thread.
                this._bwGetDatabases.RunWorkerAsync();

                BringWindowToFront();
            }
            catch (Exception ex)
            {
                // The full exception text is logged under this method's name, then a short warning
                // is shown, and the form stays open.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error in loading custom mappings!");
            }
        }
    }
}
