/*
 * Edits one workbook's settings in a modal form, with public properties as the buffer between the
 * caller and the controls. The constructor copies each value from the persisted settings object
 * into those properties. The Load handler copies the properties into the controls. OK copies the
 * controls back, after any changed designer password is confirmed. Cancel leaves the properties as
 * loaded. This form's own code never assigns to the persisted object: it is only read, compared
 * against and passed to the post-save query editor, whose result is exposed through a separate
 * property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;


namespace BrivaRel
{
    /// <summary>
    /// Modal dialog for per-workbook settings. The public properties carry values in and out, and
    /// the caller should read them back only after an OK result.
    /// </summary>
    public class dlgDocSettings : Form
    {
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips its branch.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkRefreshImportDataWHenWorkbookIsOpened;
        private System.Windows.Forms.CheckBox chkSubmitDataWhenSavingDocument;
        private System.Windows.Forms.CheckBox chkConfirmSubmit;
        private System.Windows.Forms.CheckBox chkRefreshImportDataAfterSave;
        private System.Windows.Forms.CheckBox chkScrollToTop;
        private System.Windows.Forms.CheckBox chkSaveFileAfterSubmitToDatabase;
        private System.Windows.Forms.GroupBox grpImportSettings;
        private System.Windows.Forms.GroupBox grpSaveToDatabase;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox grpOtherSettings;
        private System.Windows.Forms.GroupBox grpDesignModeSettings;
        /// <summary>
        /// txtDesignerPassword and txtPwd both set UseSystemPasswordChar, so their text is masked
        /// on screen.
        /// </summary>
        private System.Windows.Forms.TextBox txtDesignerPassword;
        private System.Windows.Forms.Label lblDesignerPwd;
        private System.Windows.Forms.CheckBox chkShowAdvancedSetup;
        /// <summary>
        /// Bound to ReplaceNullWithEmptyDefaultValue in both Load and btnOk_Click.
        /// </summary>
        private System.Windows.Forms.CheckBox chkReplaceNullWithZeros;
        private System.Windows.Forms.TextBox txtNULLIdentifier;
        private System.Windows.Forms.Label lblNULLIdentifier;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.Label lblDocumentProtectionPwd;
        private System.Windows.Forms.Button btnAfterSaveSQL;
        private System.Windows.Forms.CheckBox chkRefreshAll;
        /// <summary>
        /// Bound to UseLegacyEncryption, which holds the negation of the persisted
        /// UseAESEncryption.
        /// </summary>
        private System.Windows.Forms.CheckBox chkUseLegacyEncryption;

        /// <summary>
        /// objPersistedDocSettings must not be null, because every setting is read from it here.
        /// The same object is compared against in btnOk_Click and handed to the post-save query
        /// editor.
        /// </summary>
        public dlgDocSettings(GarvaNor.SSPersistedDocSettings objPersistedDocSettings, 
            string strSQLPasswordNotSavedInDocument, 
            Excel.Workbook objWB, bool bShowHiddenSettings)
        {
            // Kept so btnOk_Click can compare against it and btnAfterSaveSQL_Click can pass it on,
            // long after the constructor returns.
            _objPersistedDocSettings = objPersistedDocSettings;
            _SQLPasswordNotSavedInDocument = strSQLPasswordNotSavedInDocument;
            _objWB = objWB;
            RefreshImportDataWhenWorkbookIsOpened = objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened;
            // The persisted name RefreshImportdataAfterSave maps to
            // RefreshImportDataWhenSaveToDatabase, so callers writing back must use this pairing.
            RefreshImportDataWhenSaveToDatabase = objPersistedDocSettings.RefreshImportdataAfterSave;
            CallExcelsRefreshAllAfterSaveToDatabase = objPersistedDocSettings.CallExcelsRefreshAllAfterSaveToDatabase;
            ScrollToTop = objPersistedDocSettings.ScrollToTopAfterRefresh;
            SubmitDataWhenSavingDocument = objPersistedDocSettings.SubmitDataWhenSavingDocument;
            SaveFileAfterSubmitToDatabase = objPersistedDocSettings.SaveFileAfterSubmitToDatabase;
            // The persisted ConfirmSubmitDataToDB maps to ConfirmSubmit.
            ConfirmSubmit = objPersistedDocSettings.ConfirmSubmitDataToDB;
            DesignModePassword = objPersistedDocSettings.DesignModePassword;
            ShowAdvancedSetup = objPersistedDocSettings.ShowAdvancedSetup;
            ProtectionPassword = objPersistedDocSettings.ProtectionPassword;
            // This loaded value is the baseline that btnOk_Click compares the text box against
            // before it raises the NULL identifier notice.
            strNullIdentifier = objPersistedDocSettings.NullValueIdentifier;
            // The checkbox shows the inverse of UseAESEncryption: true there gives false here.
            // Whoever reads UseLegacyEncryption back must negate it again.
            UseLegacyEncryption = objPersistedDocSettings.UseAESEncryption ? 0 == 1 : 1 == 1;
            ReplaceNullWithEmptyDefaultValue = objPersistedDocSettings.ReplaceNullWithEmptyDefaultValue;
            // Read only in dlgSettings_Load, where it decides whether chkReplaceNullWithZeros
            // becomes visible.
            _bShowHiddenSettings = bShowHiddenSettings;

            // Controls are filled in dlgSettings_Load, not here, so setting properties before
            // InitializeComponent does not touch any control.
            InitializeComponent();
        }

        #region Private properties
        /// <summary>
        /// Private holders for constructor arguments, read later by the event handlers.
        /// </summary>
        private GarvaNor.SSPersistedDocSettings _objPersistedDocSettings { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }
        private Excel.Workbook _objWB { get; set; }
        private bool _bShowHiddenSettings { get; set; }
        #endregion

        #region public properties
        /// <summary>
        /// Each public property has a value from the constructor and is overwritten from its
        /// control only when OK completes. After Cancel, Esc or a closed window, it still holds the
        /// loaded value.
        /// </summary>
        public bool RefreshImportDataWhenWorkbookIsOpened { get; set; }
        public bool RefreshImportDataWhenSaveToDatabase { get; set; }
        public bool CallExcelsRefreshAllAfterSaveToDatabase { get; set; }
        public bool ScrollToTop { get; set; }
        public bool SubmitDataWhenSavingDocument { get; set; }
        public bool SaveFileAfterSubmitToDatabase { get; set; }
        public bool ConfirmSubmit { get; set; }
        public string DesignModePassword { get; set; }
        public bool ShowAdvancedSetup { get; set; }
        public string ProtectionPassword { get; set; }
        public string strNullIdentifier { get; set; }
        public bool UseLegacyEncryption { get; set; }
        public bool ReplaceNullWithEmptyDefaultValue { get; set; }
        /// <summary>
        /// This is never loaded from the persisted settings. It stays null unless the post-save
        /// query editor returns OK.
        /// </summary>
        public GarvaNor.SSPostSaveSQLSetting objUpdatedPostSaveSQLSetting { get; set; }

        #endregion

        /// <summary>
        /// Wired to the form's Load event in InitializeComponent, so it runs once after the
        /// constructor and before the form is first shown. This is the only place the properties
        /// flow into the controls.
        /// </summary>
        private void dlgSettings_Load(object sender, EventArgs e)
        {
            chkRefreshImportDataWHenWorkbookIsOpened.Checked = RefreshImportDataWhenWorkbookIsOpened;
            chkRefreshImportDataAfterSave.Checked = RefreshImportDataWhenSaveToDatabase;
            chkRefreshAll.Checked = CallExcelsRefreshAllAfterSaveToDatabase;
            chkScrollToTop.Checked = ScrollToTop;
            chkSubmitDataWhenSavingDocument.Checked = SubmitDataWhenSavingDocument;
            chkSaveFileAfterSubmitToDatabase.Checked = SaveFileAfterSubmitToDatabase;
            chkConfirmSubmit.Checked = ConfirmSubmit;
            txtDesignerPassword.Text = DesignModePassword;
            chkShowAdvancedSetup.Checked = ShowAdvancedSetup;
            txtPwd.Text = ProtectionPassword;
            txtNULLIdentifier.Text = strNullIdentifier;
            chkUseLegacyEncryption.Checked = UseLegacyEncryption;
            chkReplaceNullWithZeros.Checked = ReplaceNullWithEmptyDefaultValue;

            // The checkbox is hidden by default, but btnOk_Click still copies its loaded value
            // back, so the setting passes through unchanged when hidden.
            if (_bShowHiddenSettings)
            {
                chkReplaceNullWithZeros.Visible = true;
            }

        }

        /// <summary>
        /// Steps run in a fixed order: confirm a changed designer password, show the NULL
        /// identifier notice if needed, copy every control into its property, then set OK and
        /// close. Each step depends on the one before it still seeing the loaded values.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {

                // check if designer password has changed
                // if so, make sure it is confirmed
                if (txtDesignerPassword.Text != _objPersistedDocSettings.DesignModePassword)
                {
                    // The new password is compared against the persisted value, not the
                    // DesignModePassword property, so edits made during this dialog cannot hide a
                    // change.
                    using (dlgConfirmDesignModePassword dlgConfirmDesignerPwd = new dlgConfirmDesignModePassword(txtDesignerPassword.Text))
                    {
                        // The confirmation dialog gets the new password text. Only its own
                        // DialogResult decides whether saving goes on.
                        DialogResult confirmResult = dlgConfirmDesignerPwd.ShowDialog();
                        if (dlgConfirmDesignerPwd.DialogResult != System.Windows.Forms.DialogResult.OK)
                        {
                            // Returning before any property is assigned leaves every setting as
                            // loaded. btnOk sets no DialogResult of its own, so the form stays open.
                            return;
                        }
                    }

                }
                
                // strNullIdentifier still holds the loaded value here because it is reassigned
                // only below. Moving that assignment up would suppress the notice. The notice is
                // informational and does not stop the save.
                if (txtNULLIdentifier.Text != strNullIdentifier)
                {
                    // The message text is a constant held by the add-in's global instance.
                    MessageBox.Show(Globals.SSAddIn._MSG_NULL_VALUE_IDENTIFIER, "Changed NULL identifier", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // Properties are written only after the password is confirmed, so a cancelled
                // confirmation changes nothing.
                RefreshImportDataWhenWorkbookIsOpened = chkRefreshImportDataWHenWorkbookIsOpened.Checked;
                RefreshImportDataWhenSaveToDatabase = chkRefreshImportDataAfterSave.Checked;
                CallExcelsRefreshAllAfterSaveToDatabase = chkRefreshAll.Checked;
                ScrollToTop = chkScrollToTop.Checked;
                SubmitDataWhenSavingDocument = chkSubmitDataWhenSavingDocument.Checked;
                SaveFileAfterSubmitToDatabase = chkSaveFileAfterSubmitToDatabase.Checked;
                ConfirmSubmit = chkConfirmSubmit.Checked;
                DesignModePassword = txtDesignerPassword.Text;
                ShowAdvancedSetup = chkShowAdvancedSetup.Checked;
                ProtectionPassword = txtPwd.Text;
                strNullIdentifier = txtNULLIdentifier.Text;
                UseLegacyEncryption = chkUseLegacyEncryption.Checked;
                ReplaceNullWithEmptyDefaultValue = chkReplaceNullWithZeros.Checked;
                

                // On a modal form, setting DialogResult ends ShowDialog with OK.
                DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();

            }
            catch (Exception ex)
            {
                // On an exception the error is logged with this method's name and a warning is
                // shown. DialogResult is not set to OK here, so the dialog stays open.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to save settings");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // btnCancel also has DialogResult.Cancel and is the form's CancelButton, so Esc
                // gives the same result.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                // Failures are reported the same way as in btnOk_Click.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to cancel");
            }
        }

        private void btnAfterSaveSQL_Click(object sender, EventArgs e)
        {
            // The licence check comes first, so the editor is never created on an unsupported
            // plan.
            if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(GarvaNor.FeatureNames.AfterSaveSQLQueries))
            {
                LicenseUtilities.ShowUnsupportedFeatureDialog(GarvaNor.FeatureNames.AfterSaveSQLQueries);
                return;
            }

            // The editor gets the persisted settings and the SQL password that is kept outside the
            // document. The using block disposes it once its result has been read.
            using (dlgEditAfterSaveSQLQuery dlgeditAfterSaveSQLQuery = new dlgEditAfterSaveSQLQuery(_objPersistedDocSettings, _SQLPasswordNotSavedInDocument))
            {
                // Clears any result already set on this form, so the nested editor closing does
                // not also end this dialog.
                DialogResult = System.Windows.Forms.DialogResult.None;
                // Passing this form as owner makes the editor modal over the settings dialog
                // rather than over Excel.
                dlgeditAfterSaveSQLQuery.ShowDialog(this);

                // objUpdatedPostSaveSQLSetting is kept only when the editor returns OK. Otherwise any
                // earlier value stays.
                if (dlgeditAfterSaveSQLQuery.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // keep the updated post-save SQL settings
                    objUpdatedPostSaveSQLSetting = dlgeditAfterSaveSQLQuery.objUpdatedPostSaveSQLSetting;
                }
            }
        }

        /// <summary>
        /// Managed components are released only when disposing is true. The base Form then releases
        /// its controls.
        /// </summary>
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
        /// Places four group boxes in rows 0 to 3 of a one-column table; row 4 is a fixed 20
        /// pixels. OK and Cancel are anchored bottom-right. AcceptButton is btnOk, so Enter runs
        /// btnOk_Click, which sets the result itself because btnOk has no DialogResult.
        /// CancelButton is btnCancel. chkReplaceNullWithZeros starts hidden, and the form's Load
        /// event is wired to dlgSettings_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkSaveFileAfterSubmitToDatabase = new System.Windows.Forms.CheckBox();
            this.chkScrollToTop = new System.Windows.Forms.CheckBox();
            this.chkRefreshImportDataAfterSave = new System.Windows.Forms.CheckBox();
            this.chkConfirmSubmit = new System.Windows.Forms.CheckBox();
            this.chkSubmitDataWhenSavingDocument = new System.Windows.Forms.CheckBox();
            this.chkRefreshImportDataWHenWorkbookIsOpened = new System.Windows.Forms.CheckBox();
            this.grpImportSettings = new System.Windows.Forms.GroupBox();
            this.grpSaveToDatabase = new System.Windows.Forms.GroupBox();
            this.chkRefreshAll = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.grpOtherSettings = new System.Windows.Forms.GroupBox();
            this.chkUseLegacyEncryption = new System.Windows.Forms.CheckBox();
            this.btnAfterSaveSQL = new System.Windows.Forms.Button();
            this.chkReplaceNullWithZeros = new System.Windows.Forms.CheckBox();
            this.txtNULLIdentifier = new System.Windows.Forms.TextBox();
            this.lblNULLIdentifier = new System.Windows.Forms.Label();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.lblDocumentProtectionPwd = new System.Windows.Forms.Label();
            this.grpDesignModeSettings = new System.Windows.Forms.GroupBox();
            this.chkShowAdvancedSetup = new System.Windows.Forms.CheckBox();
            this.txtDesignerPassword = new System.Windows.Forms.TextBox();
            this.lblDesignerPwd = new System.Windows.Forms.Label();
            this.grpImportSettings.SuspendLayout();
            this.grpSaveToDatabase.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.grpOtherSettings.SuspendLayout();
            this.grpDesignModeSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(292, 550);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(373, 550);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkSaveFileAfterSubmitToDatabase
            // 
            this.chkSaveFileAfterSubmitToDatabase.AutoSize = true;
            this.chkSaveFileAfterSubmitToDatabase.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkSaveFileAfterSubmitToDatabase.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSaveFileAfterSubmitToDatabase.Location = new System.Drawing.Point(15, 68);
            this.chkSaveFileAfterSubmitToDatabase.Name = "chkSaveFileAfterSubmitToDatabase";
            this.chkSaveFileAfterSubmitToDatabase.Size = new System.Drawing.Size(283, 19);
            this.chkSaveFileAfterSubmitToDatabase.TabIndex = 2;
            this.chkSaveFileAfterSubmitToDatabase.Text = "Save the workbook after saving to the database";
            this.chkSaveFileAfterSubmitToDatabase.UseVisualStyleBackColor = true;
            // 
            // chkScrollToTop
            // 
            this.chkScrollToTop.AutoSize = true;
            this.chkScrollToTop.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkScrollToTop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkScrollToTop.Location = new System.Drawing.Point(15, 68);
            this.chkScrollToTop.Name = "chkScrollToTop";
            this.chkScrollToTop.Size = new System.Drawing.Size(186, 19);
            this.chkScrollToTop.TabIndex = 2;
            this.chkScrollToTop.Text = "Scroll to the top after refresh";
            this.chkScrollToTop.UseVisualStyleBackColor = true;
            // 
            // chkRefreshImportDataAfterSave
            // 
            this.chkRefreshImportDataAfterSave.AutoSize = true;
            this.chkRefreshImportDataAfterSave.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkRefreshImportDataAfterSave.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRefreshImportDataAfterSave.Location = new System.Drawing.Point(15, 45);
            this.chkRefreshImportDataAfterSave.Name = "chkRefreshImportDataAfterSave";
            this.chkRefreshImportDataAfterSave.Size = new System.Drawing.Size(254, 19);
            this.chkRefreshImportDataAfterSave.TabIndex = 1;
            this.chkRefreshImportDataAfterSave.Text = "Refresh data after saving to the database";
            this.chkRefreshImportDataAfterSave.UseVisualStyleBackColor = true;
            // 
            // chkConfirmSubmit
            // 
            this.chkConfirmSubmit.AutoSize = true;
            this.chkConfirmSubmit.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkConfirmSubmit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkConfirmSubmit.Location = new System.Drawing.Point(15, 45);
            this.chkConfirmSubmit.Name = "chkConfirmSubmit";
            this.chkConfirmSubmit.Size = new System.Drawing.Size(240, 19);
            this.chkConfirmSubmit.TabIndex = 1;
            this.chkConfirmSubmit.Text = "Confirm before saving to the database";
            this.chkConfirmSubmit.UseVisualStyleBackColor = true;
            // 
            // chkSubmitDataWhenSavingDocument
            // 
            this.chkSubmitDataWhenSavingDocument.AutoSize = true;
            this.chkSubmitDataWhenSavingDocument.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkSubmitDataWhenSavingDocument.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSubmitDataWhenSavingDocument.Location = new System.Drawing.Point(15, 22);
            this.chkSubmitDataWhenSavingDocument.Name = "chkSubmitDataWhenSavingDocument";
            this.chkSubmitDataWhenSavingDocument.Size = new System.Drawing.Size(276, 19);
            this.chkSubmitDataWhenSavingDocument.TabIndex = 0;
            this.chkSubmitDataWhenSavingDocument.Text = "Save to the database when the workbook is saved";
            this.chkSubmitDataWhenSavingDocument.UseVisualStyleBackColor = true;
            // 
            // chkRefreshImportDataWHenWorkbookIsOpened
            // 
            this.chkRefreshImportDataWHenWorkbookIsOpened.AutoSize = true;
            this.chkRefreshImportDataWHenWorkbookIsOpened.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkRefreshImportDataWHenWorkbookIsOpened.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRefreshImportDataWHenWorkbookIsOpened.Location = new System.Drawing.Point(15, 22);
            this.chkRefreshImportDataWHenWorkbookIsOpened.Name = "chkRefreshImportDataWHenWorkbookIsOpened";
            this.chkRefreshImportDataWHenWorkbookIsOpened.Size = new System.Drawing.Size(253, 19);
            this.chkRefreshImportDataWHenWorkbookIsOpened.TabIndex = 0;
            this.chkRefreshImportDataWHenWorkbookIsOpened.Text = "Refresh data when the workbook is opened";
            this.chkRefreshImportDataWHenWorkbookIsOpened.UseVisualStyleBackColor = true;
            // 
            // grpImportSettings
            // 
            this.grpImportSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpImportSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpImportSettings.Controls.Add(this.chkRefreshImportDataWHenWorkbookIsOpened);
            this.grpImportSettings.Controls.Add(this.chkRefreshImportDataAfterSave);
            this.grpImportSettings.Controls.Add(this.chkScrollToTop);
            this.grpImportSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpImportSettings.ForeColor = System.Drawing.Color.Gray;
            this.grpImportSettings.Location = new System.Drawing.Point(3, 3);
            this.grpImportSettings.Name = "grpImportSettings";
            this.grpImportSettings.Size = new System.Drawing.Size(430, 95);
            this.grpImportSettings.TabIndex = 0;
            this.grpImportSettings.TabStop = false;
            this.grpImportSettings.Text = "Import";
            // 
            // grpSaveToDatabase
            // 
            this.grpSaveToDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSaveToDatabase.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSaveToDatabase.Controls.Add(this.chkRefreshAll);
            this.grpSaveToDatabase.Controls.Add(this.chkSubmitDataWhenSavingDocument);
            this.grpSaveToDatabase.Controls.Add(this.chkConfirmSubmit);
            this.grpSaveToDatabase.Controls.Add(this.chkSaveFileAfterSubmitToDatabase);
            this.grpSaveToDatabase.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpSaveToDatabase.ForeColor = System.Drawing.Color.Gray;
            this.grpSaveToDatabase.Location = new System.Drawing.Point(3, 104);
            this.grpSaveToDatabase.Name = "grpSaveToDatabase";
            this.grpSaveToDatabase.Size = new System.Drawing.Size(430, 118);
            this.grpSaveToDatabase.TabIndex = 1;
            this.grpSaveToDatabase.TabStop = false;
            this.grpSaveToDatabase.Text = "Save to database";
            // 
            // chkRefreshAll
            // 
            this.chkRefreshAll.AutoSize = true;
            this.chkRefreshAll.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkRefreshAll.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRefreshAll.Location = new System.Drawing.Point(15, 91);
            this.chkRefreshAll.Name = "chkRefreshAll";
            this.chkRefreshAll.Size = new System.Drawing.Size(306, 19);
            this.chkRefreshAll.TabIndex = 3;
            this.chkRefreshAll.Text = "Call Excel\'s Refresh All after saving to the database";
            this.chkRefreshAll.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.grpImportSettings, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpSaveToDatabase, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.grpOtherSettings, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.grpDesignModeSettings, 0, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(436, 530);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // grpOtherSettings
            // 
            this.grpOtherSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpOtherSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpOtherSettings.Controls.Add(this.chkUseLegacyEncryption);
            this.grpOtherSettings.Controls.Add(this.btnAfterSaveSQL);
            this.grpOtherSettings.Controls.Add(this.chkReplaceNullWithZeros);
            this.grpOtherSettings.Controls.Add(this.txtNULLIdentifier);
            this.grpOtherSettings.Controls.Add(this.lblNULLIdentifier);
            this.grpOtherSettings.Controls.Add(this.txtPwd);
            this.grpOtherSettings.Controls.Add(this.lblDocumentProtectionPwd);
            this.grpOtherSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpOtherSettings.ForeColor = System.Drawing.Color.Gray;
            this.grpOtherSettings.Location = new System.Drawing.Point(3, 228);
            this.grpOtherSettings.Name = "grpOtherSettings";
            this.grpOtherSettings.Size = new System.Drawing.Size(430, 165);
            this.grpOtherSettings.TabIndex = 2;
            this.grpOtherSettings.TabStop = false;
            this.grpOtherSettings.Text = "Other";
            // 
            // chkUseLegacyEncryption
            // 
            this.chkUseLegacyEncryption.AutoSize = true;
            this.chkUseLegacyEncryption.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkUseLegacyEncryption.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkUseLegacyEncryption.Location = new System.Drawing.Point(15, 113);
            this.chkUseLegacyEncryption.Name = "chkUseLegacyEncryption";
            this.chkUseLegacyEncryption.Size = new System.Drawing.Size(146, 19);
            this.chkUseLegacyEncryption.TabIndex = 5;
            this.chkUseLegacyEncryption.Text = "Use legacy encryption";
            this.chkUseLegacyEncryption.UseVisualStyleBackColor = true;
            // 
            // btnAfterSaveSQL
            // 
            this.btnAfterSaveSQL.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAfterSaveSQL.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnAfterSaveSQL.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAfterSaveSQL.Location = new System.Drawing.Point(15, 80);
            this.btnAfterSaveSQL.Name = "btnAfterSaveSQL";
            this.btnAfterSaveSQL.Size = new System.Drawing.Size(180, 27);
            this.btnAfterSaveSQL.TabIndex = 4;
            this.btnAfterSaveSQL.Text = "Post-save SQL queries...";
            this.btnAfterSaveSQL.UseVisualStyleBackColor = true;
            this.btnAfterSaveSQL.Click += new System.EventHandler(this.btnAfterSaveSQL_Click);
            // 
            // chkReplaceNullWithZeros
            // 
            this.chkReplaceNullWithZeros.AutoSize = true;
            this.chkReplaceNullWithZeros.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkReplaceNullWithZeros.Location = new System.Drawing.Point(15, 136);
            this.chkReplaceNullWithZeros.Name = "chkReplaceNullWithZeros";
            this.chkReplaceNullWithZeros.Size = new System.Drawing.Size(245, 19);
            this.chkReplaceNullWithZeros.TabIndex = 6;
            this.chkReplaceNullWithZeros.Text = "Replace NULL with empty default values";
            this.chkReplaceNullWithZeros.UseVisualStyleBackColor = true;
            this.chkReplaceNullWithZeros.Visible = false;
            // 
            // txtNULLIdentifier
            // 
            this.txtNULLIdentifier.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtNULLIdentifier.Location = new System.Drawing.Point(210, 51);
            this.txtNULLIdentifier.Name = "txtNULLIdentifier";
            this.txtNULLIdentifier.Size = new System.Drawing.Size(200, 23);
            this.txtNULLIdentifier.TabIndex = 3;
            // 
            // lblNULLIdentifier
            // 
            this.lblNULLIdentifier.AutoSize = true;
            this.lblNULLIdentifier.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblNULLIdentifier.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNULLIdentifier.Location = new System.Drawing.Point(12, 54);
            this.lblNULLIdentifier.Name = "lblNULLIdentifier";
            this.lblNULLIdentifier.Size = new System.Drawing.Size(123, 15);
            this.lblNULLIdentifier.TabIndex = 2;
            this.lblNULLIdentifier.Text = "NULL value identifier:";
            // 
            // txtPwd
            // 
            this.txtPwd.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtPwd.Location = new System.Drawing.Point(210, 22);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.Size = new System.Drawing.Size(200, 23);
            this.txtPwd.TabIndex = 1;
            this.txtPwd.UseSystemPasswordChar = true;
            // 
            // lblDocumentProtectionPwd
            // 
            this.lblDocumentProtectionPwd.AutoSize = true;
            this.lblDocumentProtectionPwd.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblDocumentProtectionPwd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDocumentProtectionPwd.Location = new System.Drawing.Point(12, 25);
            this.lblDocumentProtectionPwd.Name = "lblDocumentProtectionPwd";
            this.lblDocumentProtectionPwd.Size = new System.Drawing.Size(176, 15);
            this.lblDocumentProtectionPwd.TabIndex = 0;
            this.lblDocumentProtectionPwd.Text = "Document protection password:";
            // 
            // grpDesignModeSettings
            // 
            this.grpDesignModeSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDesignModeSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpDesignModeSettings.Controls.Add(this.chkShowAdvancedSetup);
            this.grpDesignModeSettings.Controls.Add(this.txtDesignerPassword);
            this.grpDesignModeSettings.Controls.Add(this.lblDesignerPwd);
            this.grpDesignModeSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDesignModeSettings.ForeColor = System.Drawing.Color.Gray;
            this.grpDesignModeSettings.Location = new System.Drawing.Point(3, 399);
            this.grpDesignModeSettings.Name = "grpDesignModeSettings";
            this.grpDesignModeSettings.Size = new System.Drawing.Size(430, 85);
            this.grpDesignModeSettings.TabIndex = 3;
            this.grpDesignModeSettings.TabStop = false;
            this.grpDesignModeSettings.Text = "Design mode";
            // 
            // chkShowAdvancedSetup
            // 
            this.chkShowAdvancedSetup.AutoSize = true;
            this.chkShowAdvancedSetup.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkShowAdvancedSetup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkShowAdvancedSetup.Location = new System.Drawing.Point(15, 54);
            this.chkShowAdvancedSetup.Name = "chkShowAdvancedSetup";
            this.chkShowAdvancedSetup.Size = new System.Drawing.Size(140, 19);
            this.chkShowAdvancedSetup.TabIndex = 2;
            this.chkShowAdvancedSetup.Text = "Show advanced setup";
            this.chkShowAdvancedSetup.UseVisualStyleBackColor = true;
            // 
            // txtDesignerPassword
            // 
            this.txtDesignerPassword.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDesignerPassword.Location = new System.Drawing.Point(210, 22);
            this.txtDesignerPassword.Name = "txtDesignerPassword";
            this.txtDesignerPassword.Size = new System.Drawing.Size(200, 23);
            this.txtDesignerPassword.TabIndex = 1;
            this.txtDesignerPassword.UseSystemPasswordChar = true;
            // 
            // lblDesignerPwd
            // 
            this.lblDesignerPwd.AutoSize = true;
            this.lblDesignerPwd.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesignerPwd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDesignerPwd.Location = new System.Drawing.Point(12, 25);
            this.lblDesignerPwd.Name = "lblDesignerPwd";
            this.lblDesignerPwd.Size = new System.Drawing.Size(110, 15);
            this.lblDesignerPwd.TabIndex = 0;
            this.lblDesignerPwd.Text = "Designer password:";
            // 
            // dlgDocSettings
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(460, 585);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDocSettings";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Document settings";
            this.Load += new System.EventHandler(this.dlgSettings_Load);
            this.grpImportSettings.ResumeLayout(false);
            this.grpImportSettings.PerformLayout();
            this.grpSaveToDatabase.ResumeLayout(false);
            this.grpSaveToDatabase.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.grpOtherSettings.ResumeLayout(false);
            this.grpOtherSettings.PerformLayout();
            this.grpDesignModeSettings.ResumeLayout(false);
            this.grpDesignModeSettings.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
