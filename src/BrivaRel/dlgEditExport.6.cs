/*
 * Defines the state and startup of a dialog for editing a spreadsheet export mapping against a
 * database table. The constructor creates an empty export setting, a deletion list and three
 * background workers. On load, the dialog disables the workbook's designer, sizes and wires the
 * mapping grid, and resets the inputs. It also disables the selection, mapping and settings groups
 * and sets up the conflict-detection controls according to the license plan. It then starts a
 * background worker that fetches the databases, so database loading runs off the UI thread while
 * the form stays responsive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtRefersTo;
        private System.Windows.Forms.TextBox txtRangeName;
        private System.Windows.Forms.Label lblExportName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtRangeSheet;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckBox chkFirstRowIsHeaders;
        private System.Windows.Forms.GroupBox grSettings;
        private System.Windows.Forms.GroupBox grSelection;
        private System.Windows.Forms.GroupBox grMapping;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox chkAllowInsertRows;
        private System.Windows.Forms.CheckBox chkExportAllRows;
        private System.Windows.Forms.CheckBox chkAllowDeleteRows;
        /// <summary>
        /// Grid of database fields and their mapped spreadsheet columns; the Load handler finds its
        /// columns by the names declared below and casts them to these exact column types, so
        /// renaming a column or changing its type makes Load throw into its catch block.
        /// </summary>
        private System.Windows.Forms.DataGridView gvMappings;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ComboBox comboTables;
        private System.Windows.Forms.ComboBox comboDatabases;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tblpConflictDetection;
        private System.Windows.Forms.CheckBox chkEnableConflictDetection;
        private System.Windows.Forms.Label lblConflictDetectSpreadsheetField;
        private System.Windows.Forms.ComboBox comboLastSavedSpreadsheetCol;
        private System.Windows.Forms.CheckBox chkUpdateAllColumns;
        private System.Windows.Forms.DataGridViewTextBoxColumn DatabaseField;
        private System.Windows.Forms.DataGridViewTextBoxColumn DBType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Length;
        private System.Windows.Forms.DataGridViewComboBoxColumn MappedColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn UpdateForAllRows;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsKey;
        private System.Windows.Forms.DataGridViewButtonColumn IntegrityCheck;
        private System.Windows.Forms.PictureBox picPremiumFeatureConflictDetection;

        /// <summary>
        /// Public so the caller can read the edited export setting after the dialog closes; the
        /// constructor sets it to a new, empty instance so it is never null before Load.
        /// </summary>
        public BrivaRel.GarvaNor.SSExportSetting objModifiedSSExportSetting { get; set; }
        /// <summary>
        /// Workbook that opened this dialog; Load uses it to disable the designer and to set its
        /// range-selection flag.
        /// </summary>
        private SSWorkbook _objParentSSWB { get; set; }

        /// <summary>
        /// One worker each for fetching databases, tables and columns.
        /// </summary>
        private BackgroundWorker _bwGetDatabases { get; set; }
        private BackgroundWorker _bwGetTables { get; set; }
        private BackgroundWorker _bwGetColumns { get; set; }

        //holds value of selected database
        private string _strSelectedDatabase { get; set; }
        //holds value of selected table info object
        private BrivaRel.GarvaNor.TableInfo _tiSelectedTable { get; set; }
        //holds values of list of the tables retrieved from selected database
        private List<BrivaRel.GarvaNor.TableInfo> _lstTablesInSelectedDB { get; set; }
        //holds values of list of the column info retrieved from selected tables
        private List<BrivaRel.GarvaNor.DatabaseColumnInfo> _lstTableColumns { get; set; }
        //holds the ssexporttasks to be deleted from edit export form
        private List<Guid> _lstSSDesignerSettingsToBeDeletedFromEditExport { get; set; }
        //holds error that would be shown if there are issue in retrieving databases, tables and columnns
        private string _strErrorMsg { get; set; }
        private const int FirstSpreadsheetColumnInCombo = 7;

        //PRO-ONLY: Used mark the Conflict Detection dropdown has having a Pro-feature
        private const string ProFeatureText = " (Pro feature)";

        public bool IsNewRange { get; set; }

        /// <summary>
        /// InitializeComponent must run first so every control field is created before any other
        /// code touches them.
        /// </summary>
        public dlgEditExport(SSWorkbook ParentSSWB)
        {
            InitializeComponent();
            _objParentSSWB = ParentSSWB;
            this.objModifiedSSExportSetting = new GarvaNor.SSExportSetting();
            _lstSSDesignerSettingsToBeDeletedFromEditExport = new List<Guid>();
            _bwGetDatabases = new System.ComponentModel.BackgroundWorker();
            _bwGetTables = new System.ComponentModel.BackgroundWorker();
            _bwGetColumns = new System.ComponentModel.BackgroundWorker();
        }

        private void dlgSelectRange_Load(object sender, EventArgs e)
        {
            try
            {
                // Turns off the parent workbook's designer while this dialog is loading and open.
                _objParentSSWB.GetDesignerConfigurationControl().DisableDesigner();
                //set grid view column width. percentage of overall grid view width
                //calculate width off all column first and deduct to 100 percent to width of column headers
                ((DataGridViewTextBoxColumn)this.gvMappings.Columns["DatabaseField"]).Width = (int)(0.25 * 100) + 1;
                ((DataGridViewTextBoxColumn)this.gvMappings.Columns["DBType"]).Width = (int)(0.25 * 100) - 1;
                ((DataGridViewTextBoxColumn)this.gvMappings.Columns["Length"]).Width = (int)(0.10 * 100) - 1;
                ((DataGridViewComboBoxColumn)this.gvMappings.Columns["MappedColumn"]).Width = (int)(0.25 * 100) - 1;
                ((DataGridViewCheckBoxColumn)this.gvMappings.Columns["UpdateForAllRows"]).Width = (int)(0.10 * 100) - 1;
                ((DataGridViewCheckBoxColumn)this.gvMappings.Columns["IsKey"]).Width = (int)(0.04 * 100) - 1;
                ((DataGridViewButtonColumn)this.gvMappings.Columns["IntegrityCheck"]).Width = (int)(0.10 * 100) - 1;

                // Subscribed here rather than in the designer code, so the handler is added each
                // time Load runs.
                gvMappings.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(gvMappings_CellClick);
                
                // Marks the parent workbook as being in range selection before any input is reset.
                _objParentSSWB.IsRangeBeingSelected = true;
                txtRangeName.Text = "";
                chkFirstRowIsHeaders.Checked = true;
                _strSelectedDatabase = "";

                // All three groups start disabled; Load itself does not re-enable them.
                grSelection.Enabled = false;
                grMapping.Enabled = false;
                grSettings.Enabled = false;

                // In both branches the conflict-detection checkbox and its panel end up disabled.
                // The branches differ only in the lock icon, which is hidden for a supported plan
                // that is not a trial and shown for an unsupported plan. For a supported trial
                // plan, the icon keeps whatever visibility the designer gave it.
                if (Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(GarvaNor.FeatureNames.ConflictDetection))
                {
                    chkEnableConflictDetection.Enabled = false;
                    tblpConflictDetection.Enabled = false;
                    if (!Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        picPremiumFeatureConflictDetection.Visible = false;
                    }
                }
                else
                {
                    chkEnableConflictDetection.Enabled = false;
                    tblpConflictDetection.Enabled = false;
                    picPremiumFeatureConflictDetection.Visible = true;// show the lock icon
                }

                // Replaces the worker made in the constructor with a fresh one, and attaches the
                // DoWork and completion handlers to this new instance only; RunWorkerAsync must
                // come after the handlers are attached, or the work would start with nothing
                // subscribed.
                _bwGetDatabases = new System.ComponentModel.BackgroundWorker();
                _bwGetDatabases.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetDatabases_DoWork);
                _bwGetDatabases.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetDatabases_RunWorkerCompleted);
                _bwGetDatabases.RunWorkerAsync();
                // Runs right after the fetch is queued, without waiting for the databases to
                // arrive.
                BringWindowToFront();
            }
            catch(Exception ex)
            {
                // Any exception in the steps above is logged with this method's name, then the
                // user sees a warning. Steps after the failing one, including starting the
                // database fetch, do not run.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.msgRangeNotAdded_);
            }
        }
    }
}
