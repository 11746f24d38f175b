/*
 * Responds to a worksheet about to be deleted by checking persisted document settings for a
 * designer setting tied to that sheet's static managed name; when one is found it protects the
 * workbook structure, sets DisplayAlerts from a constant and shows a warning. In the finally
 * block, if the counter ns is 0 and the structure is protected, it starts a BackgroundWorker whose
 * completion handler unprotects the workbook with the same password constant.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        #region BwBeforeSheetDelete_RunWorkerCompleted
        /// <summary>
        /// With no DoWork handler attached, the worker finishes at once and this handler does all
        /// the deferred work; errors are logged and shown as a warning, not rethrown.
        /// </summary>
        void bwBeforeSheetDelete_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                ((Excel._Workbook)objWB).Unprotect(ObfuscatedConstants.protectWorkbookPW);
                objWB.Application.DisplayAlerts = Convert.ToBoolean(ObfuscatedConstants.displayAlertsFalse);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(ObfuscatedConstants.notAbleToEnableKeyboardEvents);
            }
        }
        #endregion
        void Workbook_BeforeSheetDelete(object Sh)
        {
            // This cast runs before the try, so if it throws, neither the catch nor the finally
            // runs.
            Excel.Worksheet objWS = (Excel.Worksheet)Sh;

            // Only the catch replaces this starting value, with the count returned by
            // FinalReleaseComObject.
            int ns = Convert.ToInt32(ObfuscatedConstants.rcsNull);

            try
            {
                string managedSheetName = objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName(objWS);
                bool delSheetIsManaged = Convert.ToBoolean(ObfuscatedConstants.crtFalse);
                // With no workbook names the loop body never runs and the sheet counts as
                // unmanaged.
                for (int i = Convert.ToInt32(ObfuscatedConstants.rcsBaseIdx); i <= objWB.Names.Count; i++)
                {
                    // The lookup does not use i, so each pass finds the same setting; more than
                    // one match makes SingleOrDefault throw into the catch.
                    SSDesignerSetting designerSetting = objPersistedDocSettings.lstSSDesignerSettings.SingleOrDefault(rs => rs.ManagedSheetName == managedSheetName);
                    // A found setting already satisfies the first comparison, so the ||
                    // short-circuits and the name's range is not read.
                    if (designerSetting != null && (designerSetting.ManagedSheetName == managedSheetName || objWB.Names.Item(i).RefersToRange.Parent.Name.ToString() == objWS.Name))
                    {
                        delSheetIsManaged = Convert.ToBoolean(ObfuscatedConstants.crtTrue);
                        break;
                    }
                }

                if (delSheetIsManaged)
                {
                    ((Excel._Workbook)objWB).Protect(ObfuscatedConstants.protectWorkbookPW);
                    objWB.Application.DisplayAlerts = Convert.ToBoolean(ObfuscatedConstants.rcsTrue);
                    AddinUtilities.ShowWarningMsg(ObfuscatedConstants.keyboardEventsRestored);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(ObfuscatedConstants.notAbleToConnectDesignerSettingsEvents);
                // On failure the sheet's COM wrapper is released. With the returned count 0, the
                // deferred unlock runs whenever the check left the workbook protected.
                ns = Marshal.FinalReleaseComObject(objWS);
            }
            finally
            {
                if (ns == 0 && objWB.ProtectStructure)
                {
                    // No DoWork handler is attached, so only RunWorkerCompleted does any work.
                    BackgroundWorker bwBeforeSheetDelete = new BackgroundWorker();
                    bwBeforeSheetDelete.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwBeforeSheetDelete_RunWorkerCompleted);
                    bwBeforeSheetDelete.RunWorkerAsync();
                }
            }
        }
    }
}
