using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using QlmLicenseLib;
using System.Net.Http;
using System.Reflection;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public class LicenseUtilities
    {
        #region constructor

        public LicenseUtilities()
        {
            // nothing to do here
        }

        #endregion

        #region public Methods 

        /// <summary>
        /// Shows the upgrade dialog with the current plan and the lowest plan that supports the
        /// feature. Any failure is logged and shown as a warning, so the exception never reaches
        /// the caller.
        /// </summary>
        public static void ShowUnsupportedFeatureDialog(FeatureNames feature)
        {
            try
            {
                PlanNames currentPlanName = Globals.SSAddIn.CurrentLicensePlan.CurrentPlanName;
                PlanNames minPlanForFeature = Globals.SSAddIn.CurrentLicensePlan.GetPlanSupportingFeature(feature);
                dlgFeatureNotSupportedInPlan dlg = new dlgFeatureNotSupportedInPlan(feature, currentPlanName, minPlanForFeature, dlgFeatureNotSupportedInPlan.DialogViewEnum.UpgradePlanUrl);
                // create a wrapper object for the window handle so that the modal dialog will focus on the excel window after closing the dialog (modal dialog as child window messing with focus)
                NativeWindow win = ExcelWorkbookUtilities.GetExcelWindow();
                dlg.ShowDialog(win);
                // Detaches the Excel window handle from the wrapper once the dialog has closed.
                win.ReleaseHandle();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error checking license plan");
            }
        }

        #endregion
    }
}
