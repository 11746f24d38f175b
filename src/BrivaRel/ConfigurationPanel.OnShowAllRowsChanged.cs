/*
 * Responds to the "show all rows" toggle for the active worksheet. It finds that sheet's designer
 * settings and stops unless OverwriteDataChanges returns true. It then records the new preview
 * limit and regenerates the import and export statements with a forced Excel table rebuild.
 */
namespace BrivaRel
{
    using Microsoft.Office.Tools.Ribbon;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Forms;

    using GarvaNor;

    using Excel = Microsoft.Office.Interop.Excel;
    using Microsoft.Data.SqlClient;

    public partial class ConfigurationPanel : UserControl
    {
        #region Event Handlers

        private void OnShowAllRowsChanged(object sender, DatabaseTabContent.OnPreviewRowsChangedEventHandlerEventArgs e)
        {
            try
            {
                // Matches the active sheet name case-insensitively under the current culture. Find
                // returns the first match, or null for an unmanaged sheet, in which case the
                // toggle does nothing.
                var objDesignerSettingFound = _objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName.Equals(
                   ExcelWorksheetUtilities.GetNameForSheet(Globals.SSAddIn.Application.ActiveSheet), StringComparison.CurrentCultureIgnoreCase));

                if (objDesignerSettingFound != null)
                {
                    //if true, user accepts the data changes and, therefore, settings are overwritten
                    if (!OverwriteDataChanges(objDesignerSettingFound)) return;

                    // Tracking runs only after the overwrite check passes, so declined toggles are
                    // never recorded.
                    UsageTracking.TrackAction("Show all rows", e.bShowAllRows.ToString());

                    // True selects the ALL limit, false selects MAX200; either enum value is
                    // stored as an int.
                    if (e.bShowAllRows)
                        objDesignerSettingFound.PreviewLimit = (int)GarvaNor.constants.designer.PREVIEW_LIMIT.ALL;
                    else
                        objDesignerSettingFound.PreviewLimit = (int)GarvaNor.constants.designer.PREVIEW_LIMIT.MAX200;

                    //Generate again the import and export statements
                    Designer.GenerateImportAndExportFromDesignSetting(objDesignerSettingFound, Globals.SSAddIn.Application.ActiveWorkbook,
                        _SQLPasswordNotStoredInDoc, new GarvaNor.SSExcelTableChanges() { ColumnChange = GarvaNor.SSExcelTableChanges.ColumnChangeType.None },
                        ForceExcelTableRecreate: true);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including from regeneration, is logged with this method's name
                // and shown as a generic warning rather than propagating to the event source.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error attempting to update the no rows of the loaded spreadsheet.");
            }

        }

        #endregion
    }
}
