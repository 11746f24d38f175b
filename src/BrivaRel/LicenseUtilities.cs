using BrivaRel.GarvaNor;
using System;
using System.Reflection;

namespace BrivaRel
{
    public class LicenseUtilities
    {
        public LicenseUtilities()
        {

        }
        /// <summary>
        /// This will show a dialog telling the user that the feature they are trying to use is not supported
        /// by their license and wether or not they can try it out at the premium plan.
        /// </summary>
        /// <param name="feature"></param>
        public static void ShowUnsupportedFeatureDialog(FeatureNames feature)
        {
            try
            {
                //look at what the feature does and what plan the user is licensed for
                System.Windows.Forms.DialogResult resultDialog;
                // The user's current plan and the plan that includes the feature are both passed
                // to the dialog, so it can name the plan the user would need.
                GarvaNor.PlanNames currentPlan = Globals.SSAddIn.CurrentLicensePlan.CurrentPlanName;
                PlanNames PlanForFeature = Globals.SSAddIn.CurrentLicensePlan.GetPlanSupportingFeature(feature);

                dlgFeatureNotSupportedInPlan dlgFeatureNotNotSupported = new dlgFeatureNotSupportedInPlan(feature, currentPlan, PlanForFeature, dlgFeatureNotSupportedInPlan.DialogViewEnum.SelectedFeatureNotSupported);
                var nativeWindow = ExcelWorkbookUtilities.GetExcelWindow();
                resultDialog = dlgFeatureNotNotSupported.ShowDialog(nativeWindow);
                // Release the handle only after the modal dialog has returned, because the dialog
                // uses this window as its owner.
                nativeWindow.ReleaseHandle();
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and the user sees a general warning, so no exception
                // reaches the caller.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.CouldNotCheckLicense);
            }
        }
    }
}
