/*
 * Handles the preview's show-all-rows toggle for the selected sheet by finding its designer
 * setting, confirming pending data changes may be overwritten, setting the preview limit, and
 * regenerating the sheet's import and export.
 */
using QlmLicenseLib;
using BrivaRel.DAssist;
using BrivaRel.GarvaNor;

using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using static BrivaRel.GarvaNor.SSPersistedDocSettings;
using static BrivaRel.SpreadsUserForms.FormCreateQuery;

namespace BrivaRel {
    public partial class ConfigurationPanel : UserControl {
        void OnShowAllRowsChanged(object sender, DatabaseTabContent.OnPreviewRowsChangedEventHandlerEventArgs e) {
            try {
                // Settings are matched by sheet name, and if the selected sheet has no setting,
                // nothing happens.
                SSDesignerSetting objCurrentModel = _objDocSettings.lstSSDesignerSettings.Find(rn => rn.SheetName ==
                    Select_SingleSheetContent.SelectedSheet);
                if (objCurrentModel != null) {
                    // Stops without changing the limit when OverwriteDataChanges returns false.
                    if (!OverwriteDataChanges(objCurrentModel)) return;

                    UsageTracking.TrackAction("ShowAllRowsChanged", e.bShowAllRows.ToString());
                    if (e.bShowAllRows == true)
                        objCurrentModel.PreviewLimit = (int)SSPreviewLimit.AllRows;
                    else
                        objCurrentModel.PreviewLimit = (int)SSPreviewLimit.Default;
                    // Regeneration uses the active workbook and the SQL password kept outside the
                    // document.
                    Designer.GenerateImportAndExportFromDesignSetting(
                        objCurrentModel,
                        Globals.SSAddIn.Application.ActiveWorkbook,
                        _SQLPasswordNotStoredInDoc,
                        new SSExcelTableChanges() { ColumnChange = SSExcelTableChanges.ColumnChangeType.ChangedColumns }, // need to update the columns for coloring the table
                        true);
                }
            } catch (Exception ex) {
                // Any failure is logged with this method's name, and a translated warning is shown
                // instead of the exception propagating.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Common.GetTranslation("Er055"));
            }
        }
    }
}
