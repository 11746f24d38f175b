/*
 * Both constructors give every list, set and child object a fresh empty value, so code reading a
 * new object meets no nulls. The Guid constructor runs the parameterless one first and only then
 * sets SSDoc_GUID. The options are plain flags and strings whose defaults are set here; nothing in
 * the class checks how they relate to one another.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// The settings a workbook keeps about itself: its connection, the designed sheets, the imports
    /// and exports they generate, the import filters, the scripts and the document options.
    /// </summary>
    [Serializable]
    public class SSPersistedDocSettings
    {
        #region Constructors

        /// <summary>
        /// Defaults: Guid.Empty until the Guid constructor sets it, refresh after save on, AES
        /// encryption on, "NULL" as the null marker, the warning for non-unique drop-down values
        /// on, and the user panel visible at width 300. Every other flag is off and each password
        /// is "".
        /// </summary>
        public SSPersistedDocSettings()
        {
            SSDoc_GUID = Guid.Empty;
            CreatedWithAddInVersion = "";
            DatabaseConnection = new SSDBConnection();
            lstSSDesignerSettings = new List<SSDesignerSetting>();
            lstSSImportSettings = new List<SSImportSetting>();
            lstSSExportSettings = new List<SSExportSetting>();
            lstSSImportFilters = new List<SSFilter>();
            lstLastSelectedFilterValues = new List<SSFilterSelectedValue>();
            lstSSManagedSheetNames = new SSManagedSheetNames();
            lstDataDrivenColumnProtections = new List<SSDataDrivenColumnProtection>();
            // A HashSet, so the same script object is held at most once, and its scripts are not
            // kept in an index order.
            DataProcessingScripts = new HashSet<SSDataProcessingScript>();
            PostSaveSQLSetting = new SSPostSaveSQLSetting();

            RefreshImportDataWhenWorkbookIsOpened = false;
            RefreshImportdataAfterSave = true;
            CallExcelsRefreshAllAfterSaveToDatabase = false;
            ScrollToTopAfterRefresh = false;
            SubmitDataWhenSavingDocument = false;
            SaveFileAfterSubmitToDatabase = false;
            ConfirmSubmitDataToDB = false;
            DesignModePassword = "";
            ShowAdvancedSetup = false;
            ProtectionPassword = "";
            NullValueIdentifier = "NULL";
            UseAESEncryption = true;
            AllowEditorsSaveToSharePoint = false;
            ReplaceNullWithEmptyDefaultValue = false;
            ShowWarningForNonUniqueDDLValues = true;
            EnableMultiSelectImportFilter = false;
            IsUserPanelVisible = true;
            UserPanelWidth = 300;
        }

        /// <summary>
        /// Calling this() first sets the defaults before SSDoc_GUID, so the given Guid is not
        /// overwritten by Guid.Empty.
        /// </summary>
        public SSPersistedDocSettings(Guid guidSSDoc) : this()
        {
            SSDoc_GUID = guidSSDoc;
        }

        #endregion

        #region Public Properties

        public Guid SSDoc_GUID { get; set; }

        public string CreatedWithAddInVersion { get; set; }

        public SSDBConnection DatabaseConnection { get; set; }

        public List<SSDesignerSetting> lstSSDesignerSettings { get; set; }

        public List<SSImportSetting> lstSSImportSettings { get; set; }

        public List<SSExportSetting> lstSSExportSettings { get; set; }

        public List<SSFilter> lstSSImportFilters { get; set; }

        public List<SSFilterSelectedValue> lstLastSelectedFilterValues { get; set; }

        public SSManagedSheetNames lstSSManagedSheetNames { get; set; }

        public List<SSDataDrivenColumnProtection> lstDataDrivenColumnProtections { get; set; }

        public HashSet<SSDataProcessingScript> DataProcessingScripts { get; set; }

        public SSPostSaveSQLSetting PostSaveSQLSetting { get; set; }

        public bool RefreshImportDataWhenWorkbookIsOpened { get; set; }

        public bool RefreshImportdataAfterSave { get; set; }

        public bool CallExcelsRefreshAllAfterSaveToDatabase { get; set; }

        public bool ScrollToTopAfterRefresh { get; set; }

        public bool SubmitDataWhenSavingDocument { get; set; }

        public bool SaveFileAfterSubmitToDatabase { get; set; }

        public bool ConfirmSubmitDataToDB { get; set; }

        public string DesignModePassword { get; set; }

        public bool ShowAdvancedSetup { get; set; }

        public string ProtectionPassword { get; set; }

        /// <summary>
        /// The text that stands for NULL in a cell of a nullable column.
        /// </summary>
        public string NullValueIdentifier { get; set; }

        public bool UseAESEncryption { get; set; }

        public bool AllowEditorsSaveToSharePoint { get; set; }

        public bool ReplaceNullWithEmptyDefaultValue { get; set; }

        public bool ShowWarningForNonUniqueDDLValues { get; set; }

        public bool EnableMultiSelectImportFilter { get; set; }

        public bool IsUserPanelVisible { get; set; }

        public int UserPanelWidth { get; set; }

        #endregion
    }
}
