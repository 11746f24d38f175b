/*
 * Event handlers and helpers of the script-editing dialog that keep the in-memory
 * DataProcessingScripts collection in step with its controls. The handlers that edit a script find
 * it by matching its Name to the text of the selected item in lstScripts. Script names therefore
 * have to stay unique, and a selection has to exist, because Single throws on zero or several
 * matches. Changing the execution-time combo rebuilds the sheet-scope combo, and setting that
 * combo's index fires its own handler, which writes ExecuteForAllSheets back. Every method traps
 * its exceptions, logs them under the method name and shows a warning rather than letting them
 * propagate.
 */
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditDataProcessingScripts : Form
    {
        /// <summary>
        /// The checkbox is worded as a disable switch, so the stored IsEnabled flag is its inverse:
        /// a checked box stores IsEnabled false.
        /// </summary>
        private void chkDisableScript_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString()).IsEnabled = chkDisableScript.Checked == false;
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
        /// <summary>
        /// Opens the web page only if no pending rename is blocked: a name box that differs from
        /// the selected script's name and already appears in lstScripts stops the method before the
        /// page opens.
        /// </summary>
        private void picProFeatureDataPostProcessing_Click(object sender, EventArgs e)
        {
            try
            {
                var changedDataScript = DataProcessingScripts.Single(sc => sc.Name == lstScripts.SelectedItem.ToString());

                if (changedDataScript.Name != txtScriptName.Text)
                {
                    if (!ScriptNameIsUnique(txtScriptName.Text))
                    {
                        // The warning, the revert of the name box and the focus move happen only
                        // when focus sits in a SplitContainer; otherwise focus is cleared and the
                        // method returns with no message.
                        if (this.ActiveControl.GetType() == typeof(SplitContainer))
                        {
                            // The control that really holds focus is the SplitContainer's own
                            // ActiveControl, and SelectNextControl moves backwards from it without
                            // wrapping.
                            Control activeControl = ((SplitContainer)ActiveControl).ActiveControl; 
                            AddinUtilities.ShowWarningMsg($"This script name is already in use, please use a new name.");
                            // Puts the stored name back so the duplicate text is not kept.
                            txtScriptName.Text = changedDataScript.Name;
                            bool m = this.SelectNextControl(activeControl, forward: false, tabStopOnly: false, nested: false, wrap: false);
                        }
                        // Clearing the form's focus ends the rename attempt, and returning here
                        // skips opening the page.
                        this.ActiveControl = null;
                        return;
                    }
                }
                // Passes a web address, with the add-in version appended as a query value, to
                // Process.Start to open it.
                System.Diagnostics.Process.Start("https://www.vendor-site.example/data-post-processing-for-sql-queries-spreadsheets/?utm_source=pub_sqlsu&utm_medium=pub_confirmtext&utm_campaign=version_" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
        private void dlgEditDataProcessingScripts_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a cancelled close restores state; any other result keeps the edits made to
            // DataProcessingScripts.
            if (DialogResult == DialogResult.Cancel)
            {
                try
                {
                    // The edited list is emptied first, and then the field is pointed at the saved
                    // initial collection, so afterwards both fields refer to the same object.
                    DataProcessingScripts.Clear();
                    DataProcessingScripts = _initialDataProcessingScripts;
                    // Marks as last used only the scripts named _lastScriptName and clears the
                    // flag on all the others; if no name matches, none is marked.
                    foreach (var script in _initialDataProcessingScripts)
                    {
                        if (script.Name == _lastScriptName)
                        {
                            script.LastUsedScript = true;
                            continue;
                        }
                        script.LastUsedScript = false;
                    }
                }
                catch (Exception exception)
                {
                    AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                    AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
                }
            }
        }
        private void cmbWhenScriptBeExecuted_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Fetched first so both branches can copy values between the script and the
                // controls; with no selection this throws and nothing below runs.
                var selectedScript = DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString());

                // Clearing the items resets the sheet-scope combo's index, so setting it further
                // down is a change and fires cmbExecuteForSheets_SelectedIndexChanged.
                cmbExecuteForSheets.Items.Clear();
                //when to apply online confirmation
                if (cmbWhenScriptBeExecuted.SelectedIndex == (int)DataProcessingScriptType.PreDataPull)
                {
                    #region preDataPullScript
                    // The confirmation text and the refresh option are loaded and enabled only for
                    // the pre-download type. Setting Checked raises
                    // chkRefreshDataWhenUserExecutedScript_CheckedChanged when the value changes,
                    // and that handler writes the same value back.
                    txtConfirmationText.Text = selectedScript.ConfirmationText;
                    txtConfirmationText.Enabled = true;
                    chkRefreshDataWhenUserExecutedScript.Enabled = true;
                    chkRefreshDataWhenUserExecutedScript.Checked = selectedScript.RefreshDataWhenUserExecutedScript;

                    cmbExecuteForSheets.Items.Insert(0, "First sheet when SQL Spreads downloads the data");
                    cmbExecuteForSheets.Items.Insert(1, "Sheets when SQL Spreads downloads the data");
                    #endregion
                }
                else
                {
                    //Online confirmation can be applied only if we select preDataPull Script
                    txtConfirmationText.Text = string.Empty;
                    // The confirmation text is wiped in the script itself, not just in the box, so
                    // switching to another type discards it.
                    selectedScript.ConfirmationText = string.Empty;
                    txtConfirmationText.Enabled = false;
                    chkRefreshDataWhenUserExecutedScript.Enabled = false;
                    // If the box was checked, unchecking it fires
                    // chkRefreshDataWhenUserExecutedScript_CheckedChanged, which stores false in
                    // the script even though the box was just disabled.
                    chkRefreshDataWhenUserExecutedScript.Checked = false;
                    cmbExecuteForSheets.Items.Insert(0, "First sheet");
                    cmbExecuteForSheets.Items.Insert(1, "Sheets when testing connection");
                }
                // Index 0 is the first sheet only and index 1 is all sheets, matching
                // ExecuteForAllSheets false and true.
                cmbExecuteForSheets.SelectedIndex = selectedScript.ExecuteForAllSheets == false ? 0 : 1;
                // Casts the combo index straight to the enum, so the item order built in
                // PopulateComboboxOfWhenScriptBeExecuted must follow the numeric values of
                // DataProcessingScriptType.
                selectedScript.ScriptType = (DataProcessingScriptType)cmbWhenScriptBeExecuted.SelectedIndex;
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
        //check from which sheets we want to execute script
        private void cmbExecuteForSheets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 hides the sheet list and places the behaviour panel 10 pixels below the
            // combo; any other index shows the list and lifts the panel by its own height. Both
            // paths store the choice on the selected script, then call SetCheckedNecessarySheets.
            try
            {
                //All sheets = false
                if (((ComboBox)sender).SelectedIndex == 0)
                {
                    chkLstSheets.Visible = false;
                    pnlScriptBehaviors.Dock = DockStyle.Bottom;
                    pnlScriptBehaviors.Location = new Point(0, this.cmbExecuteForSheets.Location.Y + this.cmbExecuteForSheets.Height + 10);
                    DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString()).ExecuteForAllSheets = false;
                    SetCheckedNecessarySheets();
                    return;
                }

                chkLstSheets.Visible = true;
                pnlScriptBehaviors.LocationSetY(pnlScriptBehaviors.Location.Y - pnlScriptBehaviors.Height);
                pnlScriptBehaviors.Dock = DockStyle.None;
                DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString()).ExecuteForAllSheets = true;
                SetCheckedNecessarySheets();
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
        private void chkRefreshDataWhenUserExecutedScript_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Also runs when cmbWhenScriptBeExecuted_SelectedIndexChanged sets Checked in
                // code, not only on user clicks.
                DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString()).RefreshDataWhenUserExecutedScript = chkRefreshDataWhenUserExecutedScript.Checked;
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
        /// <summary>
        /// Compares the name against the items shown in lstScripts with case-sensitive ordinal
        /// equality, so "Script" and "script" differ. The selected script's own name is among the
        /// items, so a caller must first confirm the name has changed. A failure returns false,
        /// which treats the name as taken.
        /// </summary>
        private bool ScriptNameIsUnique(string scriptName)
        {
            try
            {
                #region Script names check
                foreach (var existingScriptName in lstScripts.Items)
                {
                    if (existingScriptName.ToString() == scriptName)
                    {
                        return false;
                    }
                }
                #endregion
                return true;
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
                return false;
            }
        }
        /// <summary>
        /// Builds the next free name of the form base plus number from the names already in use.
        /// Filtering treats nameToLookFor as a regular expression and keeps only names where it
        /// matches exactly once; the literal split then takes the text after its first occurrence.
        /// </summary>
        private string GenerateNewScriptName(string nameToLookFor, HashSet<string> names)
        {
            try
            {
                HashSet<string> oldNameScripts = new HashSet<string>();

                foreach (var name in names)
                {
                    if (System.Text.RegularExpressions.Regex.Matches(name, nameToLookFor).Count != 1)
                    {
                        continue;
                    }
                    oldNameScripts.Add(name);
                }

                //When we duplicate script addditional value is not parseable since we add "-clone / (1,3,4,..)" at the end of the string.
                HashSet<int> oldNamesParsed = new HashSet<int>();
                //we should add if inserted script name is same as default script name
                foreach (var scriptName in oldNameScripts)
                {
                    string[] splitParts = scriptName.Split(new string[] { nameToLookFor }, StringSplitOptions.None);

                    // A bare base name records 0 and a positive numeric suffix records its number;
                    // any other suffix, such as "-clone", is ignored.
                    if (splitParts[1] == "")
                    {
                        oldNamesParsed.Add(0);
                        continue;
                    }

                    int parsed;

                    if (int.TryParse(splitParts[1], out parsed) && parsed > 0)
                    {
                        oldNamesParsed.Add(parsed);
                    }
                }

                HashSet<int> sortedOldNamesParsed = oldNamesParsed.OrderBy(y => y).ToHashSet();

                int numberToAdd = 0;

                // A number is appended only when the bare base name is taken (0 present);
                // otherwise the base name itself is returned, so {Script1, Script2} gives
                // "Script".
                if (!sortedOldNamesParsed.All(x => x != 0))
                {
                    // DefaultIfEmpty yields 0 when there are no numbered variants, so this branch
                    // needs the smallest suffix to be above 1: {Script, Script3} gives "Script1".
                    if (sortedOldNamesParsed.Where(x => x > 0).DefaultIfEmpty().Min() > 1)
                    {
                        numberToAdd = 1;
                    }
                    else
                    {
                        // Walks the values by position from the smallest and takes the first whose
                        // successor is missing. {Script, Script1, Script3} checks 0, then 1, finds
                        // 2 absent and gives "Script2"; {Script} alone gives "Script1".
                        for (int i = 0; i < sortedOldNamesParsed.Count; i++)
                        {
                            if (!sortedOldNamesParsed.Contains(sortedOldNamesParsed.ElementAt(i) + 1))
                            {
                                numberToAdd = sortedOldNamesParsed.ElementAt(i) + 1;
                                break;
                            }
                        }
                    }
                }

                var newName = nameToLookFor + (numberToAdd == 0 ? "" : numberToAdd.ToString());

                return newName;
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
                // Returns null on failure, so callers receive no name.
                return null;
            }
        }
        private void RefreshScriptListbox(string scriptName = null)
        {
            try
            {
                // With no scripts the list is only cleared and nothing is selected.
                if (DataProcessingScripts.Count > 0)
                {
                    lstScripts.Items.Clear();
                    lstScripts.Items.AddRange(GetSortedScriptNames());
                    if (scriptName != null)
                    {
                        lstScripts.SelectedItem = scriptName;
                    }
                    return;
                }
                lstScripts.Items.Clear();
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
        /// <summary>
        /// Orders names for display: "use the same sheets as the sql query uses" and "use all
        /// sheets" (in any case) come first, then ordinary names alphabetically, and "use only
        /// active sheet" last.
        /// </summary>
        private string[] GetSortedScriptNames()
        {
            try
            {
                int i = 0;

                int groupNumberOfConstantScriptName = 0;
                // The grouping key includes the name itself, so repeated names merge into one
                // entry. The sorts are stable, so names with equal ranks keep the alphabetical
                // order of the first OrderBy.
                return
                DataProcessingScripts.Select(script => script.Name).OrderBy(scriptName => scriptName)
                .GroupBy(scriptName =>
                {
                    // groupNumberOfConstantScriptName stays 0, so groupNumber is 0 for every name.
                    int groupNumber = groupNumberOfConstantScriptName == 0 ? groupNumberOfConstantScriptName : i;
                    // Because && binds tighter than ||, the first OrderNumber test reads
                    // (groupNumber == 0 && same-sheets name) || all-sheets name. Resulting keys:
                    // the two sheet-scope names get group 0, order 0; "use only active sheet" gets
                    // group 1, order 1; every other name gets group 0, order 2. Example: Zeta, Use
                    // all sheets, Alpha, Use only active sheet becomes Use all sheets, Alpha,
                    // Zeta, Use only active sheet.
                    return new
                    {
                        GroupNumber =
                        scriptName.ToLower() == "use the same sheets as the sql query uses" || scriptName.ToLower() == "use all sheets" ? 0 :
                        scriptName.ToLower() == "use only active sheet" ? 1 :
                        groupNumber,
                        ScriptName = scriptName,
                        OrderNumber =
                        groupNumber == 0 && scriptName.ToLower() == "use the same sheets as the sql query uses" || scriptName.ToLower() == "use all sheets" ? 0 :
                        groupNumber == 0 && scriptName.ToLower() == "use only active sheet" ? 1 :
                        groupNumber == 0 ? 2 :
                        i++
                    };
                })
                .Select(c => new
                {
                    GroupNumber = c.Key.GroupNumber,
                    ScriptName = c.Key.ScriptName,
                    OrderNumber = c.Key.OrderNumber
                })
                .OrderBy(p => p.GroupNumber).ThenBy(t => t.OrderNumber)
                .Select(p => p.ScriptName).ToArray();
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
                // Returns null on failure instead of an array.
                return null;
            }
        }
        /// <summary>
        /// Rebuilds the three execution-time choices in a fixed order whose positions must match
        /// the numeric values of DataProcessingScriptType.
        /// </summary>
        private void PopulateComboboxOfWhenScriptBeExecuted(DataProcessingScriptType? scriptType = null)
        {
            try
            {
                cmbWhenScriptBeExecuted.Items.Clear();
                cmbWhenScriptBeExecuted.Items.Insert(0, "Before downloading the data");
                cmbWhenScriptBeExecuted.Items.Insert(1, "On demand (User executes)");
                cmbWhenScriptBeExecuted.Items.Insert(2, "Every time when user injects a visible sheet into the excel workspace");
                if (!scriptType.HasValue)
                {
                    // Clear reset the index to -1, so this is a change that raises
                    // cmbWhenScriptBeExecuted_SelectedIndexChanged; that handler needs a selected
                    // item in lstScripts.
                    cmbWhenScriptBeExecuted.SelectedIndex = 0;
                    return;
                }
                // GetHashCode on the nullable enum gives its underlying integer, so the item at
                // the type's numeric position is selected; a value above 2 makes the setter throw.
                cmbWhenScriptBeExecuted.SelectedIndex = scriptType.GetHashCode();
            }
            catch (Exception exception)
            {
                AddinUtilities.HandleError(exception.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg($"Error, something went wrong in {System.Reflection.MethodBase.GetCurrentMethod().Name}() Check error log for details!");
            }
        }
    }
}
