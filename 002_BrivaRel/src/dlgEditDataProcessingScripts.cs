using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgEditDataProcessingScripts : Form
    {

        #region Events and Methods for Handling data
        private void chkLstSheets_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                // Single throws unless exactly one script has the selected name.
                var selectedScript = DataProcessingScripts.Single(sc => sc.Name == lstScripts.SelectedItem.ToString());
                var checkedListBox = (CheckedListBox)sender;
                // Items are anonymous objects, so members bind at run time; a missing member
                // throws, and the catch logs it.
                dynamic ci = checkedListBox.Items[e.Index];

                // NewValue is the pending state; the Contains checks keep sheet names unique.
                if (e.NewValue == CheckState.Unchecked && selectedScript.lstSheetsToExecute.Contains(ci.SheetName))
                {
                    selectedScript.lstSheetsToExecute.Remove(ci.SheetName);
                }
                else if (e.NewValue == CheckState.Checked && !selectedScript.lstSheetsToExecute.Contains(ci.SheetName))
                {
                    selectedScript.lstSheetsToExecute.Add(ci.SheetName);
                    selectedScript.prevLstSheetsToExecute.Add(ci.SheetName);

                    // Replacing the item refreshes its row, with Step copying Value.
                    checkedListBox.Items[e.Index] = new { ci.Value, Step = ci.Value, ci.SheetName, ci.Description };
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please see the log for more information");
            }
        }
        #endregion 


    }
}
