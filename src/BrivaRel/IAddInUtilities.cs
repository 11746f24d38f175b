using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace BrivaRel
{
    /// <summary>
    /// COM Interface which provides SQL Spreads functionality
    /// </summary>
    [ComVisible(true)]
    public interface IAddInUtilities
    {
        /// <summary>
        /// Enable or disable import completion event
        /// </summary>
        /// <param name="Enable">True to enable the event, False to disable it</param>
        void EnableImportDataLoadedEvent(bool Enable);

        /// <summary>
        /// Enable or disable save import completion event
        /// </summary>
        /// <param name="Enable">True to enable the event, False to disable it</param>
        void EnableSaveCompletedEvent(bool Enable);

        /// <summary>
        /// Enable or disable before save event
        /// </summary>
        /// <param name="Enable">True to enable the event, False to disable it</param>
        void EnableBeforeSaveEvent(bool Enable);

        /// <summary>
        /// Enable or disable the export of import range into defined database on workbook save
        /// </summary>
        /// <param name="Enable">True to enable workbook save export, False to disable it</param>
        void DisableExportDataAfterSave(bool Enable);

        /// <summary>
        /// Enable or disable worksheet protection after data import
        /// </summary>
        /// <param name="Enable">True to disable protection after import, False to leave worksheet protected after import</param>
        void DisableProtectionAfterImport(bool Enable);

        /// <summary>
        /// Toggle filtering pane
        /// </summary>
        void ToggleFilterPane();

        /// <summary>
        /// Refreshing the import data range
        /// </summary>
        void RefreshImportData();

        /// <summary>
        /// Exports the data from the import range into defined database
        /// </summary>
        void ExportDataToSQLServer();

        /// <summary>
        /// Calculates if there are any unexported changes in input range.
        /// </summary>
        /// <returns>
        /// True if there are unsaved changes, otherwise False.
        /// </returns>
        bool HasUnsavedChanges();

        /// <summary>
        /// Protects active worksheets
        /// </summary>
        void ProtectWorksheets();

        /// <summary>
        /// Unprotects active worksheets
        /// </summary>
        void UnProtectWorksheets();

    }
}
