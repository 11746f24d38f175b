/*
 * Keeps the selected data-processing script's sheet lists in step with the sheet check boxes. When
 * a box is about to change, the handler finds the script whose Name matches the selected entry in
 * lstScripts, then adds or removes that sheet's name. Errors are logged and reported to the user
 * rather than thrown.
 */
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
                // Items are the sheet names SetCheckedNecessarySheets lists.
                string sheetName = checkedListBox.Items[e.Index].ToString();

                // NewValue is the pending state; the Contains checks keep sheet names unique.
                if (e.NewValue == CheckState.Unchecked && selectedScript.lstSheetsToExecute.Contains(sheetName))
                {
                    selectedScript.lstSheetsToExecute.Remove(sheetName);
                }
                else if (e.NewValue == CheckState.Checked && !selectedScript.lstSheetsToExecute.Contains(sheetName))
                {
                    selectedScript.lstSheetsToExecute.Add(sheetName);
                    // A checked sheet is also added to prevLstSheetsToExecute. Unchecking removes
                    // names from lstSheetsToExecute only, so names are never taken out of
                    // prevLstSheetsToExecute here.
                    selectedScript.prevLstSheetsToExecute.Add(sheetName);
                }
            }
            catch (Exception ex)
            {
                // This catches any exception from the lookup or the list updates, for example when
                // no script is selected. e.NewValue is left as it is, so the check box still
                // changes even though the script's lists were not updated.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please see the log for more information");
            }
        }
        #endregion 


    }
}
