/*
 * Lets the user edit a workbook's document settings in a modal form. The constructor copies the
 * persisted settings into public properties, and the Load handler pushes those values into the
 * controls. When OK is pressed, the values are read back into the same properties, but only after
 * the user confirms a changed design-mode password or NULL identifier. The caller reads the
 * properties after the form closes, and the form itself assigns no field of the persisted settings
 * object. A license-gated button opens the automated SQL editor and keeps that editor's result in
 * a separate property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using BrivaRel.GarvaNor;
using System.IO.Packaging;

namespace BrivaRel
{
    public partial class dlgDocSettings : Form
    {
        #region Private Properties

        /// <summary>
        /// Source of the initial values. It is also the reference that btnOk_Click uses to detect a
        /// changed design-mode password, and it is handed to the automated SQL editor.
        /// </summary>
        private SSPersistedDocSettings _objPersistedDocSettings { get; set; }

        /// <summary>
        /// Passed unchanged to the automated SQL editor; this form neither shows nor edits it.
        /// </summary>
        private string _SQLPasswordNotSavedInDocument { get; set; }

        private Excel.Workbook _objWB { get; set; }

        /// <summary>
        /// When false, the Load handler hides the replace-empty-values checkbox, but that
        /// checkbox's value is still loaded and read back on OK.
        /// </summary>
        private bool _bShowHiddenSettings { get; set; }

        #endregion

        #region Public Properties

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

        public bool AllowEditorsSaveToSharePoint { get; set; }

        /// <summary>
        /// Inverse of the persisted UseAESEncryption flag, so true means the AES option is off.
        /// </summary>
        public bool UseLegacyEncryption { get; set; }

        public bool ReplaceNullWithEmptyDefaultValue { get; set; }

        /// <summary>
        /// Set by this form only when the automated SQL editor closes with OK.
        /// </summary>
        public SSPostSaveSQLSetting objUpdatedPostSaveSQLSetting { get; set; }

        public HashSet<SSDataProcessingScript> listUpdatedDataProcessingScripts { get; set; }

        #endregion

        #region Constructors
        
        /// <summary>
        /// Every public property is taken from objPersistedDocSettings, so passing null throws on
        /// the first property read.
        /// </summary>
        public dlgDocSettings(SSPersistedDocSettings objPersistedDocSettings
            , string strSQLPasswordNotSavedInDocument, Excel.Workbook objWB
            , bool bShowHiddenSettings)
        {
            _objPersistedDocSettings = objPersistedDocSettings;
            _SQLPasswordNotSavedInDocument = strSQLPasswordNotSavedInDocument;
            _objWB = objWB;
            RefreshImportDataWhenWorkbookIsOpened = objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened;
            RefreshImportDataWhenSaveToDatabase = objPersistedDocSettings.RefreshImportdataAfterSave;
            CallExcelsRefreshAllAfterSaveToDatabase = objPersistedDocSettings.CallExcelsRefreshAllAfterSaveToDatabase;
            ScrollToTop = objPersistedDocSettings.ScrollToTopAfterRefresh;
            SubmitDataWhenSavingDocument = objPersistedDocSettings.SubmitDataWhenSavingDocument;
            SaveFileAfterSubmitToDatabase = objPersistedDocSettings.SaveFileAfterSubmitToDatabase;
            ConfirmSubmit = objPersistedDocSettings.ConfirmSubmitDataToDB;
            DesignModePassword = objPersistedDocSettings.DesignModePassword;
            ShowAdvancedSetup = objPersistedDocSettings.ShowAdvancedSetup;
            ProtectionPassword = objPersistedDocSettings.ProtectionPassword;
            strNullIdentifier = objPersistedDocSettings.NullValueIdentifier;
            // Example of the negation: UseAESEncryption true gives false here, which leaves the
            // legacy checkbox unchecked.
            UseLegacyEncryption = !objPersistedDocSettings.UseAESEncryption;
            AllowEditorsSaveToSharePoint = objPersistedDocSettings.AllowEditorsSaveToSharePoint;
            ReplaceNullWithEmptyDefaultValue = objPersistedDocSettings.ReplaceNullWithEmptyDefaultValue;

            _bShowHiddenSettings = bShowHiddenSettings;

            listUpdatedDataProcessingScripts = objPersistedDocSettings.DataProcessingScripts;

            // Runs after the properties are set. The controls only exist from this point, and they
            // are filled in the Load handler rather than here.
            InitializeComponent();
        }

        #endregion
                
        #region Event Handlers

        /// <summary>
        /// Copies each property into its control, so a caller that sets properties after
        /// construction but before showing the form sees those values on screen.
        /// </summary>
        private void dlgSettings_Load(object sender, EventArgs e)
        {
            // set checkbox values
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
            chkAllowEditorsSaveToSharePoint.Checked = AllowEditorsSaveToSharePoint;
            
            chkReplaceNullWithZeros.Checked = ReplaceNullWithEmptyDefaultValue;
            
            // Only hides the checkbox and never makes it visible. Its checked state is set above
            // either way.
            if (!_bShowHiddenSettings)
            {   
                chkReplaceNullWithZeros.Visible = false;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                //check if entered design mode password is equal with the stored one
                //if not ( different or new ) ask for confirmation
                if (txtDesignerPassword.Text != _objPersistedDocSettings.DesignModePassword)
                {
                    using dlgConfirmDesignModePassword d = new dlgConfirmDesignModePassword(txtDesignerPassword.Text);
                    if (d.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }

                // Example: the identifier loaded as NULL and the box now holds #N/A, so the
                // warning appears. Choosing Cancel returns without saving, and the form stays
                // open.
                if (txtNULLIdentifier.Text != strNullIdentifier)
                {
                    System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show("This will change how empty values are handled in the document, which may affect how SQL data is sent to database.\n\nClick OK to confirm",
                        "SQL Spreads", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning);
                    if (dialogResult != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                }

                //Transfers data values to parent form.
                RefreshImportDataWhenWorkbookIsOpened = chkRefreshImportDataWHenWorkbookIsOpened.Checked;
                // Properties are written only after both confirmations pass, so a declined
                // confirmation leaves them at their loaded values.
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
                AllowEditorsSaveToSharePoint = chkAllowEditorsSaveToSharePoint.Checked;
                // The checkbox is read even when hidden, so its loaded value round-trips
                // unchanged.
                ReplaceNullWithEmptyDefaultValue = chkReplaceNullWithZeros.Checked;
                // Set before Close so the code that called ShowDialog receives OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and a warning shown. This handler then does
                // not close the form, and the properties may be only partly updated.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to change Document Settings.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The properties keep whatever values they held, so the caller should ignore them
                // on Cancel.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to Close Document Settings.");
            }
        }

        private void btnAfterSaveSQL_Click(object sender, EventArgs e)
        {
            // Without the post-save SQL feature in the current plan, the unsupported-feature
            // dialog is shown and the editor never opens.
            if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.POSTSAVE_SQL_FOR_WORKSHEET))
            {
                LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.POSTSAVE_SQL_FOR_WORKSHEET);
                return;
            }

            dlgEditAfterSaveSQLQuery objEditAfterSaveSQLQueryForm = new dlgEditAfterSaveSQLQuery(_objPersistedDocSettings, _SQLPasswordNotSavedInDocument);
            // Assigning DialogResult on a form shown with ShowDialog ends its modal loop once this
            // handler returns, and the designer gives this button the same Cancel result. The
            // settings dialog therefore closes as Cancel after the editor closes, and edits in its
            // other controls are not copied into properties.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            var objFormResult = objEditAfterSaveSQLQueryForm.ShowDialog(this);
            // Only an OK from the editor replaces objUpdatedPostSaveSQLSetting; otherwise the
            // property keeps its earlier value.
            if (objEditAfterSaveSQLQueryForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                objUpdatedPostSaveSQLSetting = objEditAfterSaveSQLQueryForm.objUpdatedPostSaveSQLSetting;
            }
            // Disposed explicitly because a form shown with ShowDialog is not disposed when it
            // closes.
            objEditAfterSaveSQLQueryForm.Dispose();
        }
               
        #endregion
    }
}
