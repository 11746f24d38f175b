/*
 * Manages the pivot settings panel: two drop-downs pick the key column and the value column, and a
 * multiline text box holds one Excel-header/database-key pair per line. UpdatePivotingTab loads a
 * designer setting, the connection and a password into fields, fills the controls from them and
 * sets a flag so the drop-down handlers ignore those changes. Later user edits (a new key column,
 * a new value column, leaving the text box, or clicking Save / Refresh) all end in
 * UpdateSpreadsheetWithPivotingChanges. That method parses the text box into pivot-column entries
 * and raises OnPivotingChanged with the new settings. Whether the controls are enabled depends on
 * the current license plan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Database;
using System.Diagnostics;

namespace BrivaRel
{
	public partial class PivotTabContent : UserControl
    {
        #region-- Class Structures ------------
        /// <summary>
        /// A plain pair of strings: a pivot column header and its key.
        /// </summary>
        public class PivotKey
        {
            public PivotKey()
            {

            }
            public string pivotColumnHeader { get; set; }
            public string pivotColumnKey { get; set; }
        }

        /// <summary>
        /// Carries the pivot settings to OnPivotingChanged subscribers; the constructor sets empty
        /// strings and an empty list, so a fresh instance never holds null members.
        /// </summary>
        public class OnPivotingChangedEventArgs : EventArgs
        {
            public OnPivotingChangedEventArgs()
            {
                lstPivotKeys = new List<SSPivotedColumnInfo>();
                strNewPivotKeyColumn = "";
                strNewPivotValueColumn = "";
            }
            public List<SSPivotedColumnInfo> lstPivotKeys { get; set; }
            public string strNewPivotKeyColumn { get; set; }
            public string strNewPivotValueColumn { get; set; }
        }
        #endregion

        #region-- Events -----------------------
        public delegate void OnPivotingChangedEventHandler(object sender, OnPivotingChangedEventArgs e);
        private OnPivotingChangedEventHandler _OnPivotingChanged;
        /// <summary>
        /// Custom accessors keep the same handler from being added twice, so repeated subscriptions
        /// do not raise the event more than once per change.
        /// </summary>
        public event OnPivotingChangedEventHandler OnPivotingChanged
        {
            add
            {
                // Delegates compare equal by target and method, so a second add of the same
                // handler method on the same object is ignored.
                if (_OnPivotingChanged == null || !_OnPivotingChanged.GetInvocationList().Contains(value))
                {
                    _OnPivotingChanged += value;
                }
            }
            remove
            {
                _OnPivotingChanged -= value;
            }
        }
        #endregion

        #region-- Properties ------------------
        private SSDesignerSetting _objDesignerSettings { get; set; }
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// True while UpdatePivotingTab fills the controls, so the SelectedIndexChanged handlers
        /// return at once instead of querying the database and raising the event.
        /// </summary>
        private Boolean _bIsPivotingControlsUpdatedFromCode { get; set; } = false;
        private String _strSelectPivotKeyComboItemText { get; set; } = "Select Column ...";
        private String _strSelectPivotValueComboItemText { get; set; } = "Select Column ...";
        /// <summary>
        /// False while the text box shows the grey hint, true once it holds keys or the user has
        /// entered it; the parser reads the text only when this is true.
        /// </summary>
        private Boolean _isPivotColumnsTextBoxActive { get; set; } = false;
        #endregion

        #region-- Constructor -----------------
        public PivotTabContent()
        {
            try
            {
                _objDesignerSettings = new SSDesignerSetting();
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(),System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while creating designer settings window, please contact support to resolve this issue.");
            }
        }
        #endregion

        #region-- EventHandlers ---------------
        private void SettingsTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                // Switches off automatic scaling once the control has loaded, so later font
                // changes do not resize it again.
                this.AutoScaleMode = AutoScaleMode.None;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(),System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while loading, please contact support to resolve the issue.");
            }
        }

        /// <summary>
        /// Picking a key column fills the text box with one line per distinct value in that column,
        /// then sends the new settings.
        /// </summary>
        private void comboPivotKeyColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (_bIsPivotingControlsUpdatedFromCode) { return; }
                else
                {
                    // Index of 0 is "Select Column ...".
                    if (comboPivotKeyColumn.SelectedIndex < 1) {
                        return; 
                    }

                    string strErrorMessage = "";
                    // The distinct values come from the mapped database, schema and table for the
                    // selected column name, using the stored connection and password.
                    List<string> lstDistinctValues = Metadata.GetDistinctValuesInColumn(_objDesignerSettings.MappedToDatabase, _objDesignerSettings.MappedToSchema,
                                                             _objDesignerSettings.MappedToTable, comboPivotKeyColumn.SelectedItem.ToString(), "", ref strErrorMessage, _objDBConnection, _SQLPasswordNotSavedInDocument);
                    List<string> lstPivotKeys = new List<string>();
                    foreach (string strKey in lstDistinctValues)
                    {
                        // Need to set Pivot Key Header (Column as it will appear in Excel)
                        if (strKey.Contains("_"))
                        {
                            // The distinct value serves as both header and key. One holding "_" is
                            // joined with " _ ", e.g. "North_East" becomes "North_East _ North_East",
                            // which the parser splits back at " _ ".
                            lstPivotKeys.Add(strKey + " _ " + strKey);
                        }
                        else
                        {
                            // A value without "_" becomes e.g. "North_North", which the parser
                            // splits at its single underscore into header North and key North.
                            lstPivotKeys.Add(strKey + "_" + strKey);
                        }
                    }

                    UpdateKeyHeaderTextBox(lstPivotKeys);

                    // The value column may still be on the placeholder, in which case the settings
                    // sent are empty.
                    UpdateSpreadsheetWithPivotingChanges();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while setting pivot key, please contact support to resolve this issue.");
            }
        }

        private void combolblPivotValueColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (_bIsPivotingControlsUpdatedFromCode) { return; }
                else
                { 
                    // The placeholder at index 0, or no selection (-1), does not trigger an
                    // update.
                    if (comboPivotValueColumn.SelectedIndex < 1) { return; }
                    UpdateSpreadsheetWithPivotingChanges();
                }


            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while setting pivot value, please contact support to resolve this issue.");
            }
        }

        private void lnkSavePivotKeys_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // An empty box is reset to the grey hint, which sets the active flag to false; the
                // parse then finds no keys and the settings sent are empty, so clearing the text
                // clears pivoting.
                if (txtColumnKeys.Text.Length == 0)
                { 
                    UpdateKeyHeaderTextBox(new List<string>()); 
                }

                UpdateSpreadsheetWithPivotingChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while saving pivoting configuration, please contact support to resolve this issue.");
            }
        }

        private void txtColumnKeys_Leave(object sender, EventArgs e)
        {
            try
            {
                // Same reset as Save / Refresh, so leaving the box has the same effect as clicking
                // it.
                if (txtColumnKeys.Text.Length == 0)
                {
                    UpdateKeyHeaderTextBox(new List<string>());
                }

                UpdateSpreadsheetWithPivotingChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while saving pivot columns, please contact support to resolve this issue.");
            }
        }

        private void txtColumnKeys_Enter(object sender, EventArgs e)
        {
            try
            {
                // Only the first entry after the hint is shown clears the box; text that already
                // holds keys is kept, because UpdateKeyHeaderTextBox marks it active.
                if (!_isPivotColumnsTextBoxActive)
                {
                    txtColumnKeys.ForeColor = SystemColors.ControlText;
                    txtColumnKeys.Text = "";
                    _isPivotColumnsTextBoxActive = true;
                }
                
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while entering to the selection, please contact support to resolve this issue.");
            }
        }

        private void picPremiumFeaturePivoting_Click(object sender, EventArgs e)
        {
            try
            {
                // Without the premium feature a click shows the unsupported-feature dialog; with
                // it, the help page opens with the add-in version added as a query value.
                if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.PivotingPremium))
                    LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.PivotingPremium);
                else
                    Process.Start("https://help.example/brivarel/BrivaRel_Pivot_Data.php?ProductVersion=" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(),System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unable to open information page, please visit our web site for information.");
            }
        }

        #endregion

        #region-- Public Members ---------------
        /// <summary>
        /// Must run before the user edits the panel: it stores the setting, connection and password
        /// that the handlers and the parser read later.
        /// </summary>
        public void UpdatePivotingTab(SSDesignerSetting objDesignerSettings, SSDBConnection objDBConnection, string SQLPasswordNotSavedInDocument)
        {
            try
            {
                _objDesignerSettings = objDesignerSettings;
                _objDBConnection = objDBConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;

                // Set before any Items or SelectedIndex change below, since those would otherwise
                // fire the handlers.
                _bIsPivotingControlsUpdatedFromCode = true;

                // Check user licened plan access to see if controls need to be disabled
                //  - All controls are left active for advanced users to see what other functionality they have 
                // but license access prevents them from actually using the controls
                SetupControlsForLicensePlan();

                // Both drop-downs list the database column names in the order of the column
                // settings.
                List<string> lstDatabaseColumns = _objDesignerSettings.lstColumnSettings.Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToList();

                // Clearing the items also clears the selection, so a combo left unset below stays
                // at index -1.
                comboPivotKeyColumn.Items.Clear();
                comboPivotKeyColumn.Items.Add(_strSelectPivotKeyComboItemText);
                comboPivotKeyColumn.Items.AddRange(lstDatabaseColumns.ToArray());

                comboPivotValueColumn.Items.Clear();
                comboPivotValueColumn.Items.Add(_strSelectPivotValueComboItemText);
                comboPivotValueColumn.Items.AddRange(lstDatabaseColumns.ToArray());

                // Update Pivot Info
                if (_objDesignerSettings.HasPivotedColumns())
                {
                    List<string> lstPivotExcelHeaders = new List<string>();
                    foreach (SSPivotedColumnInfo objPivot in _objDesignerSettings.lstPivotedColumns)
                    {
                        // Each stored pivot is shown as ExcelColumnName_DatabaseKey, the same form
                        // the parser reads, e.g. "North_N"; one whose name or key holds "_" as
                        // "ExcelColumnName _ DatabaseKey".
                        if (!objPivot.ExcelColumnName.Contains("_") && !objPivot.DatabaseKey.Contains("_"))
                        { lstPivotExcelHeaders.Add(objPivot.ExcelColumnName + "_" + objPivot.DatabaseKey); }
                        else
                        { lstPivotExcelHeaders.Add(objPivot.ExcelColumnName + " _ " + objPivot.DatabaseKey); }
                    }

                    UpdateKeyHeaderTextBox(lstPivotExcelHeaders);

                    // The saved key or value column is selected only if it is still among the
                    // current columns; otherwise that combo keeps no selection.
                    if (lstDatabaseColumns.Contains(_objDesignerSettings.PivotKeyColumn)) { comboPivotKeyColumn.SelectedItem = _objDesignerSettings.PivotKeyColumn; }
                    if (lstDatabaseColumns.Contains(_objDesignerSettings.PivotValueColumn)) { comboPivotValueColumn.SelectedItem = _objDesignerSettings.PivotValueColumn; }
                }
                else
                {
                    // Without pivoted columns both combos show the placeholder and the text box
                    // shows the hint.
                    comboPivotKeyColumn.SelectedIndex = 0;
                    comboPivotValueColumn.SelectedIndex = 0;
                    UpdateKeyHeaderTextBox(new List<string>());
                }

                // Reset here and in the catch block so the handlers are never left switched off
                // after a failure.
                _bIsPivotingControlsUpdatedFromCode = false;

            }
            catch (Exception ex)
            {
                _bIsPivotingControlsUpdatedFromCode = false;
                AddinUtilities.HandleError(ex.ToString(),System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something wentetting pivoting columns, please contact support to resolve this issue.");
            }
        }
        #endregion

        #region-- Helper Functions ------------
        /// <summary>
        /// Writes one key per line; an empty list shows the grey hint instead and marks the box
        /// inactive so the hint is never parsed as keys.
        /// </summary>
        private void UpdateKeyHeaderTextBox(List<string> lstPivotKeys)
        {
            if (lstPivotKeys.Count > 0)
            {
                _isPivotColumnsTextBoxActive = true;
                txtColumnKeys.Text = String.Join(System.Environment.NewLine, lstPivotKeys);
                txtColumnKeys.ForeColor = SystemColors.ControlText; 
            }
            else
            {
                _isPivotColumnsTextBoxActive = false;
                txtColumnKeys.Text = "Column_Key [or Column_Key1,Column_Key2...]" + Environment.NewLine + "(Leave blank for all Keys)" + Environment.NewLine +
                    "(Click Save/Refresh when done)";
                txtColumnKeys.ForeColor = Color.DarkGray;
            }
        }

        /// <summary>
        /// Sends an event to the main add in to update the spreadsheet with the new pivot information.
        /// </summary>
        private void UpdateSpreadsheetWithPivotingChanges()
        {
            try
            {
                // Collects one SSPivotedColumnInfo for each line that holds an underscore; lines
                // without one are skipped.
                List<SSPivotedColumnInfo> lstPivotKeys = new List<SSPivotedColumnInfo>();
                // Go through the entered text and create a list of key pairs for those entered.
                string[] seperator = new string[] { "\r\n", "\n", "\r" };
                // "\r\n" is listed first so a Windows line break is not split into two separators;
                // blank lines are dropped.
                // The grey hint is not user input, so it yields no keys.
                List<string> lstPivotColumnKeys = _isPivotColumnsTextBoxActive ? txtColumnKeys.Text.Split(seperator, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();

                foreach (string strKey in lstPivotColumnKeys)
                {
                    // Check if Excel column name and SQL key has been specified
                    string strColumnName = "";
                    string strColumnKey = "";

                    if (strKey.Contains("_"))
                    {
                        if (strKey.Count(x => x == '_') == 1)
                            {
                                // One underscore splits into name and key, e.g. "North_N" gives
                                // North and N; "North_" gives an empty key.
                                strColumnName = strKey.Split('_')[0];
                                strColumnKey = strKey.Split('_')[1];
                            }

                        // With two or more underscores, a line holding " _ " (the form of a name
                        // or key that holds "_") is split there: "North_East _ North_East" gives
                        // name and key North_East. Any other line is accepted only if it also
                        // holds a comma, and only the first two segments are kept: "A_B,C_D"
                        // gives name A and key "B,C".
                        if (strKey.Count(x => x == '_') > 1)
                        {
                            // Lines with " _ " are those produced for names or keys holding an
                            // underscore.
                            string strSeparator = strKey.Contains(" _ ") ? " _ " : "_";
                            if(strSeparator == "_" && !strKey.Contains(","))
                            {
                                AddinUtilities.ShowInfoMsg("Info: Found multiple columns entered, but can't tell which column name is related to column keys." + Environment.NewLine + Environment.NewLine +
                                                            "Please remove extra column(s) to have only one column name and multiple column keys such as: SalesPerson_John,Mary,Jane,Joe");
                                // The line is left out and parsing moves to the next one.
                                continue;
                            }
                            strColumnName = strKey.Split(new string[] { strSeparator }, StringSplitOptions.None)[0];
                            strColumnKey = strKey.Split(new string[] { strSeparator }, StringSplitOptions.None)[1];
                        }

                        // ExcelColumnOrder is the 1-based position of the first line with the same
                        // text among all lines, skipped ones included: with lines "Region" and
                        // "North_N", North gets order 2, and a repeated line gets the order of its
                        // first copy.
                        lstPivotKeys.Add(new SSPivotedColumnInfo { ExcelColumnName = strColumnName, DatabaseKey = strColumnKey,  ExcelColumnOrder = (lstPivotColumnKeys.IndexOf(strKey) + 1) });
                    }
                }
                                
                // Helper object holding new pivot settings to store in DesignerSetting
                OnPivotingChangedEventArgs objOnPivotingChangedEventArgs = new OnPivotingChangedEventArgs();
                // Settings are sent only when both combos hold a real column and at least one key
                // was parsed; e.g. a key column with the value combo on the placeholder sends
                // empty settings.
                if (comboPivotKeyColumn.SelectedIndex > 0 && comboPivotValueColumn.SelectedIndex > 0 && lstPivotKeys.Count > 0)
                {
                    objOnPivotingChangedEventArgs.strNewPivotKeyColumn = comboPivotKeyColumn.SelectedItem.ToString();
                    objOnPivotingChangedEventArgs.strNewPivotValueColumn = comboPivotValueColumn.SelectedItem.ToString();
                    objOnPivotingChangedEventArgs.lstPivotKeys = lstPivotKeys;
                }
                else
                {
                    objOnPivotingChangedEventArgs.strNewPivotKeyColumn = "";
                    objOnPivotingChangedEventArgs.strNewPivotValueColumn = "";
                    objOnPivotingChangedEventArgs.lstPivotKeys = new List<SSPivotedColumnInfo>();
                }

                // The subscriber applies these settings to the spreadsheet.
                _OnPivotingChanged(this, objOnPivotingChangedEventArgs);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went wrong while saving pivoting configuration, please close and re-open the add-in.");
            }
        }

        /// <summary>
        /// Updates the top portion of the designer pane to show the currently selected table.
        /// </summary>
        /// <param name="strTable"></param>
        public void UpdateSelectedTableUC(string strTable)
        {
            try
            {
                // Hands the table text to the header control at the top of the panel.
                ucSelectedTable.SetText(strTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, unable to show currently selected table, please temporarily hide the selected table header to continue working, and contact support to resolve this issue.");
            }
        }

        /// <summary>
        /// Based on the license level that the user has, determines whether certain functionality should be enabled.
        /// </summary>
        private void SetupControlsForLicensePlan()
        {
            try
            {
                // After Trial ends and user reverts to Free license or the enterprise user license has ended
                // then this license access check will disabled functionality for the the user.
                if (Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.PivotingPremium))
                {
                    lblPivotKeyColuumn.Enabled = true;
                    comboPivotKeyColumn.Enabled = true;

                    lblPivotValueColuumn.Enabled = true;
                    comboPivotValueColumn.Enabled = true;

                    lblPivotColumnKeys.Enabled = true;
                    lnkSavePivotKeys.Enabled = true;
                    txtColumnKeys.Enabled = true;

                    // Remove the premium indicator only after trial has ended
                    if (!Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        picPremiumFeaturePivoting.Visible = false;
                    }
                }
                else
                {
                    lblPivotKeyColuumn.Enabled = false;
                    comboPivotKeyColumn.Enabled = false;

                    lblPivotValueColuumn.Enabled = false;
                    comboPivotValueColumn.Enabled = false;

                    lblPivotColumnKeys.Enabled = false;
                    lnkSavePivotKeys.Enabled = false;
                    txtColumnKeys.Enabled = false;

                    // With the feature unsupported the icon is shown so the user can click it for
                    // the unsupported-feature dialog.
                    picPremiumFeaturePivoting.Visible = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Sorry, something went through setting up controls for the license plan, please contact support to resolve this issue.");
            }
        }
        #endregion
    }
}
