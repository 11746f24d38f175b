/*
 * A modal dialog that shows one designer column's database details (name, data type, nullability,
 * identity) and lets the user edit its formula flag, SQL mapping and default value. The
 * constructor only stores its inputs. The Load handler fills the controls from the designer
 * column, branching on table versus view and on license and pivot flags. OK checks the SQL mapping
 * against import filter names, then copies the control values into the public properties for the
 * caller to read after the dialog closes. The Select keys link closes with DialogResult.Yes
 * instead. The `_updatedFromCode` flag is shared by the checkbox and text-box handlers so that
 * each one's programmatic changes do not re-trigger the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// A dialog that shows the details of a designer column and its mapping options
    /// </summary>
    public class dlgTableColumnDetails : Form
    {
        /// <summary>
        /// Container for non-control components; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblColumnName;
        private System.Windows.Forms.Label lblDataType;
        /// <summary>
        /// Receives the database column name, with base table and column details appended for
        /// views.
        /// </summary>
        private System.Windows.Forms.Label lblDBColumnNameText;
        private System.Windows.Forms.Label lblColumnDataTypeText;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Disabled in the designer; Load enables it only for key columns of a view.
        /// </summary>
        private System.Windows.Forms.CheckBox chkIsIdentity;
        /// <summary>
        /// Hidden in the designer, but Load and the text handler still read and set its Checked and
        /// Enabled state.
        /// </summary>
        private System.Windows.Forms.CheckBox chkIsFormulaColumn;
        private System.Windows.Forms.LinkLabel lnkSelectKeys;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox grpColumnInfo;
        private System.Windows.Forms.Label lblIsNullable;
        private System.Windows.Forms.Label lblIsIdentity;
        private System.Windows.Forms.Label lblColumnIsNullableText;
        /// <summary>
        /// Multiline SQL mapping text; its TextChanged handler keeps chkIsFormulaColumn in step
        /// with whether it is empty.
        /// </summary>
        private System.Windows.Forms.TextBox txtMapToSQL;
        private System.Windows.Forms.GroupBox grpDefaultValue;
        private System.Windows.Forms.LinkLabel lnkInsertParameter;
        private System.Windows.Forms.Label lblMapToSQL;
        private System.Windows.Forms.TextBox txtDefault;
        private System.Windows.Forms.Label lblDefaultValue;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Hidden in the designer and has no click handler.
        /// </summary>
        private System.Windows.Forms.PictureBox picProFeatureCustomWriteBack;
        /// <summary>
        /// Clicking it opens either the unsupported-feature dialog or the pricing page, depending
        /// on the license plan.
        /// </summary>
        private System.Windows.Forms.PictureBox picProFeatureDefaultValue;

        /// <summary>
        /// Constructor of the TableColumnDetails dialog
        /// </summary>
        /// <param name="DesignerColumn"></param>
        /// <param name="tableType"></param>
        /// <param name="viewBaseTableColumns"></param>
        /// <param name="HasPivotedColumns"></param>
        /// <param name="IsPivotKeyOrPivotValueColumns"></param>
        public dlgTableColumnDetails(GarvaNor.SSDesignerColumn DesignerColumn, GarvaNor.TableType tableType,
            List<GarvaNor.UpdatebleViewColumn> viewBaseTableColumns, bool HasPivotedColumns,
            bool IsPivotKeyOrPivotValueColumns)
        {
            try
            {

                // Outputs start as false and empty strings rather than null, and stay that way
                // unless OK or the Select keys link updates them.
                SelectKeysButtonClicked = false;
                MapToSQLQuery = "";
                DefaultValue = "";
                // Starts false so the handlers raised by Load's control assignments run normally.
                _updatedFromCode = false;
                // The inputs are stored before InitializeComponent, but they are read only in
                // Load, which runs when the dialog is first shown.
                _objDesignerColumn = DesignerColumn;
                _tableType = tableType;
                _viewBaseTableColumns = viewBaseTableColumns;
                _hasPivotedColumns = HasPivotedColumns;
                _isPivotKeyOrPivotValueColumns = IsPivotKeyOrPivotValueColumns;

                // If control creation throws here, the catch below logs the error and warns the
                // user, but the form object is still returned to the caller.
                InitializeComponent();

            }
            catch (Exception ex)
            {
                // Passes the full exception text and this method's name, obtained through
                // reflection, to the shared error logger.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w1);
            }

        }

        /// <summary>
        /// Holds whether this column is flagged as an identity column or not.
        /// </summary>
        public bool isIdentity { get; set; }
        /// <summary>
        /// Check if the user clicked the SelectKeys link
        /// </summary>
        public bool SelectKeysButtonClicked { get; set; }

        /// <summary>
        /// Check if this column is a Formula column or not.
        /// </summary>
        public bool IsFormulaColumn { get; set; }

        /// <summary>
        /// If the column is a Formula column, then the user
        /// can specify what the SQL is mapped to.
        /// </summary>
        public string MapToSQLQuery { get; set; }

        /// <summary>
        /// If the column is a Formula column, then the user
        /// can specify the Default value for the column
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// The designer column whose details are shown
        /// </summary>
        GarvaNor.SSDesignerColumn _objDesignerColumn { get; set; }

        /// <summary>
        /// Whether this is a Table or a View
        /// </summary>
        private GarvaNor.TableType _tableType { get; set; }

        /// <summary>
        /// In case of a View, this holds the view columns and the underlying base table and column
        /// </summary>
        private List<GarvaNor.UpdatebleViewColumn> _viewBaseTableColumns { get; set; }

        /// <summary>
        /// This flag determines whether the currently active document has pivoted columns or not.
        /// </summary>
        private bool _hasPivotedColumns { get; set; }

        /// <summary>
        /// This flag determines whether the column is a Pivot Key or Pivot Value column or not.
        /// </summary>
        private bool _isPivotKeyOrPivotValueColumns { get; set; }

        /// <summary>
        /// Flag to check if controls on this dialog are being inited from code or from user events
        /// Used to avoid user event processing when change occurs from the code.
        /// </summary>
        private bool _updatedFromCode { get; set; }

        /// <summary>
        /// Function to init dialog controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dlgTableColumnDetails_Load(object sender, EventArgs e)
        {
            // The formula checkbox is set before the SQL text because checking it raises
            // CheckedChanged, which clears txtMapToSQL; in the other order the loaded mapping
            // would be wiped.
            try
            {
                // Stays empty for tables and for views without base-column data, so nothing is
                // appended to the column name label.
                string strViewColBaseDetails = "";

                //
                // Set form control properties
                //
                chkIsFormulaColumn.Checked = _objDesignerColumn.IsFormulaColumn;
                // A non-empty mapping raises txtMapToSQL_TextChanged, which checks and enables
                // chkIsFormulaColumn.
                txtMapToSQL.Text = _objDesignerColumn.MappedToSQLQuery;
                txtDefault.Text = _objDesignerColumn.UserDefinedDefaultValue;

                //
                // Check if the current plan supports DefaultValue mapping feature
                // If not, then disable both the labels as well as the control
                //
                if (Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(GarvaNor.FeatureNames.DefaultValue))
                {
                    // The plan check is made each time the dialog loads, so a change of plan takes
                    // effect on the next open.
                    lblDefaultValue.Enabled = true;
                    // The pro-feature icon stays visible for a supported feature during a trial,
                    // where a click opens the pricing page.
                    txtDefault.Enabled = true;

                    //
                    // If not a trial, then do not show the pro feature icon
                    //
                    if (Globals.SSAddIn.BrivaRelLicense.IsTrial() == false)
                    {
                        //
                        // Hide the pro feature icon
                        //
                        picProFeatureDefaultValue.Visible = false;
                    }
                }
                else
                {

                    // When the plan lacks the feature, the loaded default value is still shown in
                    // txtDefault but cannot be edited.
                    lblDefaultValue.Enabled = false;
                    txtDefault.Enabled = false;

                    //
                    // Show the pro feature icon that can be used to open the Pro feature details right away
                    //
                    picProFeatureDefaultValue.Visible = true;
                }
                //
                // If the document already has pivoted columns, then disable
                //
                if (_hasPivotedColumns)
                    chkIsFormulaColumn.Enabled = false;

                //
                // For Pivot Key or Pivot Value columns,
                // disable the SQL Mapping and the Default Parameter insertion link.
                //
                if (_isPivotKeyOrPivotValueColumns)
                {
                    // This runs after the formula checkbox and text are loaded, so it overrides
                    // any enabling those handlers did.
                    lblMapToSQL.Enabled = false;
                    txtMapToSQL.Enabled = false;
                    lnkInsertParameter.Enabled = false;
                }

                //
                // Check whether we are working on a table or a view
                //
                if (_tableType == BrivaRel.GarvaNor.TableType.Table)
                {
                    //
                    // Populate the table column information.
                    //
                    lblDBColumnNameText.Text = _objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName;
                    // Type and length are formatted by the extension helper; the same call is made
                    // for views below.
                    lblColumnDataTypeText.Text = DatabaseColumnInfoExtensions.GetColumnTypeAndLength(_objDesignerColumn.DatabaseColumnInfo);
                    lblColumnIsNullableText.Text = _objDesignerColumn.DatabaseColumnInfo.IsNullable ? GarvaNor.msgResources.dlgtablecoldet_yes : GarvaNor.msgResources.dlgtablecoldet_no;
                    // For a plain table, identity comes from database metadata and is shown
                    // read-only.
                    chkIsIdentity.Enabled = false;
                    chkIsIdentity.Checked = _objDesignerColumn.DatabaseColumnInfo.IsIdentity;
                }
                else
                {
                    //
                    // If this is a view, then get the base table and column information
                    //
                    if (_viewBaseTableColumns.Count > 0)
                    {
                        // Fallback suffix for a view that has base-column data but none matching
                        // this column's name.
                        strViewColBaseDetails = GarvaNor.msgResources.dlgtablecoldet_w2;

                        //
                        // Get the base column for the view columns
                        //
                        GarvaNor.UpdatebleViewColumn objViewBaseTableColumn = _viewBaseTableColumns.Find(x => x.ViewColumnName == _objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName);
                        // Find returns null when no view column name matches, leaving the identity
                        // checkbox disabled and unchecked as the designer set it.
                        if (objViewBaseTableColumn != null)
                        {
                            // Suffix built from a resource prefix, the schema-qualified base table
                            // name, ConstantStrings.DotString, the base column name and a resource
                            // suffix; it is appended to the column name label below.
                            strViewColBaseDetails = GarvaNor.msgResources.dlgtablecoldet_w3 + objViewBaseTableColumn.BaseTableSchemaAndName + ConstantStrings.DotString +
                                        objViewBaseTableColumn.BaseTableColumnName + GarvaNor.msgResources.dlgtablecoldet_w4;

                            //
                            // If this column is being used as a Key column in the view, then user may want to flag this as an Ientity
                            //
                            if (_objDesignerColumn.IsKeyColumn)
                                chkIsIdentity.Enabled = true;

                            //
                            // Set the current value for the Identity property
                            //
                            chkIsIdentity.Checked = _objDesignerColumn.DatabaseColumnInfo.IsIdentity;
                        }
                    }
                    else
                    {
                        //
                        // If this column is being used as a Key column in the view, then user may want to flag this as an Ientity
                        // Well we don't really have a unique identity here, but there is no issue if we assume he means applying this property
                        // to all of the tables this column refers to. This will make the logic general for views and joined-views. :)
                        //
                        if (_objDesignerColumn.IsKeyColumn)
                            chkIsIdentity.Enabled = true;

                        //
                        // Set the current value for the Identity property
                        //
                        chkIsIdentity.Checked = _objDesignerColumn.DatabaseColumnInfo.IsIdentity;
                    }


                    //
                    // Populate the table column information.
                    //
                    lblDBColumnNameText.Text = _objDesignerColumn.DatabaseColumnInfo.DatabaseColumnName + strViewColBaseDetails;
                    // The view branch shows the same type and nullability as a table, but the name
                    // label carries the base-table suffix.
                    lblColumnDataTypeText.Text = DatabaseColumnInfoExtensions.GetColumnTypeAndLength(_objDesignerColumn.DatabaseColumnInfo);
                    lblColumnIsNullableText.Text = _objDesignerColumn.DatabaseColumnInfo.IsNullable ? GarvaNor.msgResources.dlgtablecoldet_yes : GarvaNor.msgResources.dlgtablecoldet_no;

                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w5);
            }

        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {

                // Settings are read from the active workbook when OK is clicked, not when the
                // dialog loaded.
                GarvaNor.SSPersistedDocSettings objPersistedDocSettings = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).objPersistedDocSettings;

                //
                // If the controller has indicated that the Multi Select import filter option it selected
                // then we cannot use import filters in SQL mapping. We can use params and paramlists only.
                // Refer SQL Mapping from SQL for more information.
                //
                if (objPersistedDocSettings.EnableMultiSelectImportFilter == true)
                {
                    List<string> lstKeys = objPersistedDocSettings.lstSSImportFilters.Select(x => x.FilterName).ToList();

                    // String.Contains is an ordinal, case-sensitive substring test, so a filter
                    // named Year also blocks SQL that contains FiscalYear.
                    foreach (GarvaNor.SSFilter objSSFilter in objPersistedDocSettings.lstSSImportFilters)
                    {
                        //
                        // We should raise a warning and should not allow the user to set
                        // the mapping if we find one or more filters in the SQL+Filter mapping
                        // This is because we cannot match the filter names in the SQL, 
                        // and replace them with the actual values.
                        // Moreover, we will be changing the filter names also for support of the 
                        // multiple dimension values feature for the import filters. We will add the
                        // current row number as the suffix to the filter name, that case the 
                        // SQL may fail again in drill back.
                        //
                        // For this, the workbook should not have any filter with the same filter name

                        // Raising a warning messagebox to the user and blocking the user from saving the 
                        // SQL-DB table name mapping
                        //
                        if (txtMapToSQL.Text.Contains(objSSFilter.FilterName))
                        {
                            // The first matching filter stops the loop, so only one warning is
                            // shown.
                            AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w6);
                   
                            // The button's designer DialogResult of OK is applied to the form
                            // before Click runs; setting None here keeps the modal dialog open so
                            // the user can edit the SQL.
                            this.DialogResult = System.Windows.Forms.DialogResult.None;
                            return;
                        }
                    }

                }


                // The public properties change only on this successful path; closing any other way
                // leaves them at their constructor values, except for the Select keys path.
                isIdentity = chkIsIdentity.Checked;
                IsFormulaColumn = chkIsFormulaColumn.Checked;
                MapToSQLQuery = txtMapToSQL.Text;
                DefaultValue = txtDefault.Text;
                // Setting DialogResult on a modal form already ends ShowDialog, so Close is an
                // extra step.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w7);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w8);
            }
        }

        /// <summary>
        /// If the user clicks the KEysLink then show the select keys dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkSelectKeys_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Only the identity choice is captured; edits to the formula flag, SQL mapping and
                // default value are not copied on this path.
                isIdentity = chkIsIdentity.Checked;
                SelectKeysButtonClicked = true;
                // Yes, rather than OK, lets the caller tell this exit apart from a normal
                // confirmation and open the key-selection step.
                this.DialogResult = System.Windows.Forms.DialogResult.Yes;
                this.Close();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w9);
            }
        }

        private void lnkInsertParameter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                //
                // Get the available Filter names
                //
                Dictionary<string, string> dictSavedParamNames = new Dictionary<string, string>();

                // Supplies the import filters that the parameter dialog offers for insertion.
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                // Only visible sheets are offered as parameter sources.
                List<string> lstSheetNames = ExcelWorkbookUtilities.GetVisibleSheetsInActiveWorkbook();

                // Opened in ColumnSetting mode with an empty saved-parameter dictionary, so only
                // filters and sheet names feed the list.
                dlgInsertParameter objDlgInsertParameter = new dlgInsertParameter(dictSavedParamNames, objSSWorkbook.objPersistedDocSettings.lstSSImportFilters, lstSheetNames, dlgInsertParameter.InsertFromDialog.ColumnSetting);

                DialogResult dialogResult = objDlgInsertParameter.ShowDialog();

                //
                // Insert the parameter at the cursor position
                //
                if (objDlgInsertParameter.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Paste replaces the current selection, or inserts at the caret, and raises
                    // TextChanged, which marks the column as a formula column.
                    txtMapToSQL.Paste(objDlgInsertParameter.InsertedParameter);
                    bool success = txtMapToSQL.Focus();
                }

                // Forms shown with ShowDialog are not disposed on close, so the child dialog is
                // released here.
                objDlgInsertParameter.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w23);
            }
        }

        /// <summary>
        /// In case of a FormulaColumn, the user needs to map the column to an valid SQL.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkIsFormulaColumn_CheckedChanged(object sender, EventArgs e)
        {
            try
            {

                // Skips checkbox changes made by txtMapToSQL_TextChanged so that typing does not
                // clear the text being typed.
                if (_updatedFromCode == true)
                    return;

                if (chkIsFormulaColumn.Checked == true)
                {
                    lblMapToSQL.Enabled = true;
                    lnkInsertParameter.Enabled = true;
                    txtMapToSQL.Enabled = true;

                    //
                    // Clear the mapped SQL without triggering the text change handling
                    //
                    _updatedFromCode = true;
                    // Checking the box always starts from an empty mapping; the flag stops the
                    // text handler from reacting to this clear.
                    txtMapToSQL.Text = "";
                    _updatedFromCode = false;

                }
                else
                {
                    // Unchecking keeps the existing SQL text but makes it read-only, and OK still
                    // returns it in MapToSQLQuery.
                    lblMapToSQL.Enabled = false;
                    lnkInsertParameter.Enabled = false;
                    txtMapToSQL.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w23);
            }
        }

        /// <summary>
        /// If the user enters any value in the mapped SQL
        /// the mark the column as a formula column.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMapToSQL_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (_updatedFromCode == true)
                    return;

                // Set before changing the checkbox so its CheckedChanged handler returns early.
                // For example, typing S gives length 1, so Checked becomes true without erasing
                // the S.
                _updatedFromCode = true;
                // Emptying the text disables the checkbox without unchecking it, so
                // IsFormulaColumn can still come back true with an empty mapping.
                if (txtMapToSQL.Text.Length > 0)
                {
                    chkIsFormulaColumn.Checked = true;
                    chkIsFormulaColumn.Enabled = true;
                }
                else
                    chkIsFormulaColumn.Enabled = false;

                // Not reached if an exception is thrown above, in which case the flag stays true
                // and both handlers keep returning early.
                _updatedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w23);
            }
        }

        private void picProFeatureDefaultValue_Click(object sender, EventArgs e)
        {
            try
            {
                // Unsupported plans get the unsupported-feature dialog; supported plans, such as
                // in a trial where the icon stays visible, open the pricing page with the add-in
                // version appended as the query string.
                if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(GarvaNor.FeatureNames.DefaultValue))
                    LicenseUtilities.ShowUnsupportedFeatureDialog(GarvaNor.FeatureNames.DefaultValue);
                else
                    Process.Start("https://www.product-site.example/pricing" + "?" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(GarvaNor.msgResources.dlgtablecoldet_w23);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Controls are disposed by the base Form; only the components container needs explicit
            // release.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three group boxes in a one-column table layout and wires the Load, OK,
        /// checkbox, text, link and icon handlers. Cancel has no Click wiring here; it closes the
        /// dialog through its DialogResult and the form's CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgTableColumnDetails));
            this.btnOk = new System.Windows.Forms.Button();
            this.lblColumnName = new System.Windows.Forms.Label();
            this.lblDataType = new System.Windows.Forms.Label();
            this.lblDBColumnNameText = new System.Windows.Forms.Label();
            this.lblColumnDataTypeText = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkIsIdentity = new System.Windows.Forms.CheckBox();
            this.chkIsFormulaColumn = new System.Windows.Forms.CheckBox();
            this.lnkSelectKeys = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtMapToSQL = new System.Windows.Forms.TextBox();
            this.picProFeatureCustomWriteBack = new System.Windows.Forms.PictureBox();
            this.lblMapToSQL = new System.Windows.Forms.Label();
            this.lnkInsertParameter = new System.Windows.Forms.LinkLabel();
            this.grpColumnInfo = new System.Windows.Forms.GroupBox();
            this.lblColumnIsNullableText = new System.Windows.Forms.Label();
            this.lblIsIdentity = new System.Windows.Forms.Label();
            this.lblIsNullable = new System.Windows.Forms.Label();
            this.grpDefaultValue = new System.Windows.Forms.GroupBox();
            this.picProFeatureDefaultValue = new System.Windows.Forms.PictureBox();
            this.txtDefault = new System.Windows.Forms.TextBox();
            this.lblDefaultValue = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureCustomWriteBack)).BeginInit();
            this.grpColumnInfo.SuspendLayout();
            this.grpDefaultValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDefaultValue)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Location = new System.Drawing.Point(266, 370);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 27);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblColumnName
            // 
            this.lblColumnName.AutoSize = true;
            this.lblColumnName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblColumnName.Location = new System.Drawing.Point(15, 25);
            this.lblColumnName.Name = "lblColumnName";
            this.lblColumnName.Size = new System.Drawing.Size(84, 15);
            this.lblColumnName.TabIndex = 0;
            this.lblColumnName.Text = "Column name:";
            // 
            // lblDataType
            // 
            this.lblDataType.AutoSize = true;
            this.lblDataType.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDataType.Location = new System.Drawing.Point(15, 47);
            this.lblDataType.Name = "lblDataType";
            this.lblDataType.Size = new System.Drawing.Size(62, 15);
            this.lblDataType.TabIndex = 2;
            this.lblDataType.Text = "Data type:";
            // 
            // lblDBColumnNameText
            // 
            this.lblDBColumnNameText.AutoSize = true;
            this.lblDBColumnNameText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDBColumnNameText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblDBColumnNameText.Location = new System.Drawing.Point(110, 25);
            this.lblDBColumnNameText.Name = "lblDBColumnNameText";
            this.lblDBColumnNameText.Size = new System.Drawing.Size(88, 15);
            this.lblDBColumnNameText.TabIndex = 1;
            this.lblDBColumnNameText.Text = "(column name)";
            // 
            // lblColumnDataTypeText
            // 
            this.lblColumnDataTypeText.AutoSize = true;
            this.lblColumnDataTypeText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColumnDataTypeText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblColumnDataTypeText.Location = new System.Drawing.Point(110, 47);
            this.lblColumnDataTypeText.Name = "lblColumnDataTypeText";
            this.lblColumnDataTypeText.Size = new System.Drawing.Size(67, 15);
            this.lblColumnDataTypeText.TabIndex = 3;
            this.lblColumnDataTypeText.Text = "(data type)";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(347, 370);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // chkIsIdentity
            // 
            this.chkIsIdentity.AutoSize = true;
            this.chkIsIdentity.Enabled = false;
            this.chkIsIdentity.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkIsIdentity.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.chkIsIdentity.Location = new System.Drawing.Point(110, 92);
            this.chkIsIdentity.Name = "chkIsIdentity";
            this.chkIsIdentity.Size = new System.Drawing.Size(15, 14);
            this.chkIsIdentity.TabIndex = 7;
            this.chkIsIdentity.UseVisualStyleBackColor = true;
            // 
            // chkIsFormulaColumn
            // 
            this.chkIsFormulaColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkIsFormulaColumn.AutoSize = true;
            this.chkIsFormulaColumn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkIsFormulaColumn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkIsFormulaColumn.Location = new System.Drawing.Point(250, 24);
            this.chkIsFormulaColumn.Name = "chkIsFormulaColumn";
            this.chkIsFormulaColumn.Size = new System.Drawing.Size(113, 19);
            this.chkIsFormulaColumn.TabIndex = 1;
            this.chkIsFormulaColumn.Text = "Formula column";
            this.chkIsFormulaColumn.UseVisualStyleBackColor = true;
            this.chkIsFormulaColumn.Visible = false;
            this.chkIsFormulaColumn.CheckedChanged += new System.EventHandler(this.chkIsFormulaColumn_CheckedChanged);
            // 
            // lnkSelectKeys
            // 
            this.lnkSelectKeys.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkSelectKeys.AutoSize = true;
            this.lnkSelectKeys.BackColor = System.Drawing.Color.Transparent;
            this.lnkSelectKeys.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkSelectKeys.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.Location = new System.Drawing.Point(12, 376);
            this.lnkSelectKeys.Name = "lnkSelectKeys";
            this.lnkSelectKeys.Size = new System.Drawing.Size(118, 15);
            this.lnkSelectKeys.TabIndex = 3;
            this.lnkSelectKeys.TabStop = true;
            this.lnkSelectKeys.Text = "Select key columns...";
            this.lnkSelectKeys.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSelectKeys.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectKeys_LinkClicked);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.grpColumnInfo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpDefaultValue, 0, 2);
            this.tableLayoutPanel1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(410, 344);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.txtMapToSQL);
            this.groupBox2.Controls.Add(this.picProFeatureCustomWriteBack);
            this.groupBox2.Controls.Add(this.chkIsFormulaColumn);
            this.groupBox2.Controls.Add(this.lblMapToSQL);
            this.groupBox2.Controls.Add(this.lnkInsertParameter);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.ForeColor = System.Drawing.Color.Gray;
            this.groupBox2.Location = new System.Drawing.Point(3, 129);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(404, 120);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Custom write-back";
            // 
            // txtMapToSQL
            // 
            this.txtMapToSQL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMapToSQL.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtMapToSQL.Location = new System.Drawing.Point(18, 45);
            this.txtMapToSQL.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtMapToSQL.Multiline = true;
            this.txtMapToSQL.Name = "txtMapToSQL";
            this.txtMapToSQL.Size = new System.Drawing.Size(370, 45);
            this.txtMapToSQL.TabIndex = 2;
            this.txtMapToSQL.TextChanged += new System.EventHandler(this.txtMapToSQL_TextChanged);
            // 
            // picProFeatureCustomWriteBack
            // 
            this.picProFeatureCustomWriteBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picProFeatureCustomWriteBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureCustomWriteBack.Image = ((System.Drawing.Image)(resources.GetObject("picProFeatureCustomWriteBack.Image")));
            this.picProFeatureCustomWriteBack.Location = new System.Drawing.Point(372, 22);
            this.picProFeatureCustomWriteBack.Margin = new System.Windows.Forms.Padding(0);
            this.picProFeatureCustomWriteBack.Name = "picProFeatureCustomWriteBack";
            this.picProFeatureCustomWriteBack.Size = new System.Drawing.Size(16, 16);
            this.picProFeatureCustomWriteBack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picProFeatureCustomWriteBack.TabIndex = 4;
            this.picProFeatureCustomWriteBack.TabStop = false;
            this.picProFeatureCustomWriteBack.Visible = false;
            // 
            // lblMapToSQL
            // 
            this.lblMapToSQL.AutoSize = true;
            this.lblMapToSQL.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblMapToSQL.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMapToSQL.Location = new System.Drawing.Point(15, 25);
            this.lblMapToSQL.Name = "lblMapToSQL";
            this.lblMapToSQL.Size = new System.Drawing.Size(70, 15);
            this.lblMapToSQL.TabIndex = 0;
            this.lblMapToSQL.Text = "Map to SQL:";
            // 
            // lnkInsertParameter
            // 
            this.lnkInsertParameter.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkInsertParameter.AutoSize = true;
            this.lnkInsertParameter.BackColor = System.Drawing.Color.Transparent;
            this.lnkInsertParameter.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkInsertParameter.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.Location = new System.Drawing.Point(15, 96);
            this.lnkInsertParameter.Name = "lnkInsertParameter";
            this.lnkInsertParameter.Size = new System.Drawing.Size(105, 15);
            this.lnkInsertParameter.TabIndex = 3;
            this.lnkInsertParameter.TabStop = true;
            this.lnkInsertParameter.Text = "Insert parameter...";
            this.lnkInsertParameter.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkInsertParameter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInsertParameter_LinkClicked);
            // 
            // grpColumnInfo
            // 
            this.grpColumnInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpColumnInfo.Controls.Add(this.lblColumnIsNullableText);
            this.grpColumnInfo.Controls.Add(this.lblIsIdentity);
            this.grpColumnInfo.Controls.Add(this.lblIsNullable);
            this.grpColumnInfo.Controls.Add(this.chkIsIdentity);
            this.grpColumnInfo.Controls.Add(this.lblColumnDataTypeText);
            this.grpColumnInfo.Controls.Add(this.lblColumnName);
            this.grpColumnInfo.Controls.Add(this.lblDataType);
            this.grpColumnInfo.Controls.Add(this.lblDBColumnNameText);
            this.grpColumnInfo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.grpColumnInfo.ForeColor = System.Drawing.Color.Gray;
            this.grpColumnInfo.Location = new System.Drawing.Point(3, 3);
            this.grpColumnInfo.Name = "grpColumnInfo";
            this.grpColumnInfo.Size = new System.Drawing.Size(404, 120);
            this.grpColumnInfo.TabIndex = 0;
            this.grpColumnInfo.TabStop = false;
            this.grpColumnInfo.Text = "Column information";
            // 
            // lblColumnIsNullableText
            // 
            this.lblColumnIsNullableText.AutoSize = true;
            this.lblColumnIsNullableText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColumnIsNullableText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblColumnIsNullableText.Location = new System.Drawing.Point(110, 69);
            this.lblColumnIsNullableText.Name = "lblColumnIsNullableText";
            this.lblColumnIsNullableText.Size = new System.Drawing.Size(57, 15);
            this.lblColumnIsNullableText.TabIndex = 5;
            this.lblColumnIsNullableText.Text = "Nullable:";
            // 
            // lblIsIdentity
            // 
            this.lblIsIdentity.AutoSize = true;
            this.lblIsIdentity.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblIsIdentity.Location = new System.Drawing.Point(15, 91);
            this.lblIsIdentity.Name = "lblIsIdentity";
            this.lblIsIdentity.Size = new System.Drawing.Size(54, 15);
            this.lblIsIdentity.TabIndex = 6;
            this.lblIsIdentity.Text = "Identity:";
            // 
            // lblIsNullable
            // 
            this.lblIsNullable.AutoSize = true;
            this.lblIsNullable.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblIsNullable.Location = new System.Drawing.Point(15, 69);
            this.lblIsNullable.Name = "lblIsNullable";
            this.lblIsNullable.Size = new System.Drawing.Size(57, 15);
            this.lblIsNullable.TabIndex = 4;
            this.lblIsNullable.Text = "Nullable:";
            // 
            // grpDefaultValue
            // 
            this.grpDefaultValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDefaultValue.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpDefaultValue.BackColor = System.Drawing.Color.Transparent;
            this.grpDefaultValue.Controls.Add(this.picProFeatureDefaultValue);
            this.grpDefaultValue.Controls.Add(this.txtDefault);
            this.grpDefaultValue.Controls.Add(this.lblDefaultValue);
            this.grpDefaultValue.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDefaultValue.ForeColor = System.Drawing.Color.Gray;
            this.grpDefaultValue.Location = new System.Drawing.Point(3, 255);
            this.grpDefaultValue.Name = "grpDefaultValue";
            this.grpDefaultValue.Size = new System.Drawing.Size(404, 66);
            this.grpDefaultValue.TabIndex = 2;
            this.grpDefaultValue.TabStop = false;
            this.grpDefaultValue.Text = "Default value";
            // 
            // picProFeatureDefaultValue
            // 
            this.picProFeatureDefaultValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picProFeatureDefaultValue.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureDefaultValue.Image = ((System.Drawing.Image)(resources.GetObject("picProFeatureDefaultValue.Image")));
            this.picProFeatureDefaultValue.Location = new System.Drawing.Point(374, 29);
            this.picProFeatureDefaultValue.Margin = new System.Windows.Forms.Padding(0);
            this.picProFeatureDefaultValue.Name = "picProFeatureDefaultValue";
            this.picProFeatureDefaultValue.Size = new System.Drawing.Size(16, 16);
            this.picProFeatureDefaultValue.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picProFeatureDefaultValue.TabIndex = 2;
            this.picProFeatureDefaultValue.TabStop = false;
            this.picProFeatureDefaultValue.Click += new System.EventHandler(this.picProFeatureDefaultValue_Click);
            // 
            // txtDefault
            // 
            this.txtDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDefault.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtDefault.Location = new System.Drawing.Point(110, 25);
            this.txtDefault.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtDefault.Multiline = true;
            this.txtDefault.Name = "txtDefault";
            this.txtDefault.Size = new System.Drawing.Size(256, 25);
            this.txtDefault.TabIndex = 1;
            // 
            // lblDefaultValue
            // 
            this.lblDefaultValue.AutoSize = true;
            this.lblDefaultValue.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblDefaultValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDefaultValue.Location = new System.Drawing.Point(15, 29);
            this.lblDefaultValue.Name = "lblDefaultValue";
            this.lblDefaultValue.Size = new System.Drawing.Size(80, 15);
            this.lblDefaultValue.TabIndex = 0;
            this.lblDefaultValue.Text = "Default value:";
            // 
            // dlgTableColumnDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(434, 409);
            this.Controls.Add(this.lnkSelectKeys);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgTableColumnDetails";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Column details";
            this.Load += new System.EventHandler(this.dlgTableColumnDetails_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureCustomWriteBack)).EndInit();
            this.grpColumnInfo.ResumeLayout(false);
            this.grpColumnInfo.PerformLayout();
            this.grpDefaultValue.ResumeLayout(false);
            this.grpDefaultValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDefaultValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
