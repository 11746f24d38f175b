using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Utilities;
using GarvaNor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaRel
{
    /// <summary>
    /// Extension methods for the <see cref="SSImportSetting"/> class.
    /// </summary>
    public static class SSImportSettingsExtensions
    {
        /// <summary>
        /// Returns the corresponding database value range name for the specified import setting.
        /// </summary>
        /// <param name="importSetting">The import setting for which to retrieve the database value range name.</param>
        /// <returns>The database value range name for the specified import setting.</returns>
        public static string GetDatabaseImportNameRangeName(this SSImportSetting importSetting)
        {
            // Replace swaps every occurrence of the prefix, not only a leading one; a name without
            // the prefix comes back unchanged.
            return importSetting.ImportName.Replace(SQLGenerator.RangeNameImportPrefix, SQLGenerator.RangeNameDatabaseValue);
        }
    }
    /// <summary>
    /// Provides extension methods for working with <see cref="SSPersistedDocSettings"/> instances.
    /// </summary>
	public static class SSPersistedDocSettingsExtensions
	{
        /// <summary>
        /// Determines whether any export setting in the specified <see cref="SSPersistedDocSettings"/> object has unsaved changes.
        /// </summary>
        /// <param name="objDocSettings">The <see cref="SSPersistedDocSettings"/> object to check for unsaved changes.</param>
        /// <returns>True if the specified <see cref="SSPersistedDocSettings"/> object has unsaved changes in any export setting; otherwise, False.</returns>
        public static bool HasAnyExportUnsavedDBChanges(this SSPersistedDocSettings objDocSettings)
        {
            // An empty export list gives false.
            return objDocSettings.lstSSExportSettings.Exists(x => x.ExportHasUnsavedDBChanges);
        }

        /// <summary>
        /// Determines whether the specified document settings have unsaved database changes for sheets that use filters.
        /// </summary>
        /// <param name="objDocSettings">The document settings to check for unsaved database changes.</param>
        /// <returns>True if the document settings have unsaved database changes for sheets that use filters; otherwise, False.</returns>
        public static bool HasFilteredSheetsExportUnsavedDBChanges(this SSPersistedDocSettings objDocSettings)
        {
            var filteredSheets = new List<string>();

            foreach (var desSetting in objDocSettings.lstSSDesignerSettings)
            {
                // default(int) is 0, so a sheet qualifies once it uses at least one filter.
                if (objDocSettings.lstSSImportFilters.GetFiltersUsedByWorksheet(objDocSettings, desSetting.ManagedSheetName).Count > default(int))
                {
                    filteredSheets.Add(desSetting.ManagedSheetName);
                }
            }

            // The && binds before ?:, so exports without a designer setting ID never count here,
            // even on a filtered sheet.
            return objDocSettings.lstSSExportSettings.Exists(x => x.CreatedBySSDesignerSettingID != Guid.Empty &&
                                                                  filteredSheets.Contains(x.ManagedSheetName) ?
                                                                   x.ExportHasUnsavedDBChanges : default);
        }

        /// <summary>
        /// Determines whether the specified worksheet, or any export not created by a designer setting, has unsaved changes to the export database.
        /// </summary>
        /// <param name="objDocSettings">The document settings object to check for unsaved changes.</param>
        /// <param name="strManagedWorksheetName">The name of the worksheet to check for unsaved changes.</param>
        /// <returns>True if the specified worksheet or an export not created by a designer setting has unsaved changes to the export database; otherwise, False.</returns>
        public static bool HasSheetUnsavedDBChanges(this SSPersistedDocSettings objDocSettings, string strManagedWorksheetName)
        {
            // Both checks always run; either one alone is enough to return true.
            var unsavedChanges = default(bool);

            // The && binds before ?:, so only designer-created exports on this sheet contribute
            // their flag; all others yield false.
            if (objDocSettings.lstSSExportSettings.Exists(x => x.CreatedBySSDesignerSettingID != Guid.Empty &&
                                                                x.ManagedSheetName == strManagedWorksheetName ?
                                                                x.ExportHasUnsavedDBChanges : default))
            {
                unsavedChanges = true;
            }

            // Exports not created by a designer setting are not tied to a sheet, so any unsaved
            // one makes every sheet report changes.
            if (objDocSettings.lstSSExportSettings.Exists(x => x.CreatedBySSDesignerSettingID == Guid.Empty ?
                                                               x.ExportHasUnsavedDBChanges : default))
            {
                unsavedChanges = true;
            }

            return unsavedChanges;
        }
       
        /// <summary>
        /// Resets the <see cref="SSExportSetting.ExportHasUnsavedDBChanges"/> flag for the export setting created by the specified designer setting,
        /// or for all export settings not created by a designer setting when the ID is empty.
        /// </summary>
        /// <param name="objDocSettings">The document settings containing the export settings.</param>
        /// <param name="guidDesignerSettingID">The ID of the designer setting that created the export setting to reset.</param>
        public static void ResetHasUnsavedDBChanges(this SSPersistedDocSettings objDocSettings, Guid guidDesignerSettingID)
        {
            if (guidDesignerSettingID == Guid.Empty)
            {
                // The empty ID selects every export not created by a designer setting; if there
                // are none, nothing changes.
                foreach (var expSetting in objDocSettings.lstSSExportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == Guid.Empty))
                {
                    expSetting.ExportHasUnsavedDBChanges = default;
                }
            }
            else
            {
                // If no export was created by this designer setting, nothing changes; when several
                // match, only the first is reset.
                var expSetting = objDocSettings.lstSSExportSettings.Find(x => x.CreatedBySSDesignerSettingID == guidDesignerSettingID);
                if (expSetting != null)
                {
                    expSetting.ExportHasUnsavedDBChanges = default;
                }
            }
        }
    }
}
