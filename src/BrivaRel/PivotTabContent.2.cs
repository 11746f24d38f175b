/*
 * Lets the user set up pivoting for one mapped table: a pivot key column, a pivot value column and
 * a list of header-to-key pairs typed one per line. UpdatePivotingTab loads saved settings with a
 * flag raised so the change handlers stay silent, then user actions on the combos, the Save link
 * or leaving the text box parse the box and raise OnPivotingChanged. Choosing a key column also
 * asks the database for that column's distinct values and fills the box with them. The licence
 * plan decides whether the inputs are enabled and whether the premium icon shows.
 */
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// This panel edits the pivot key column, the value column and the header-to-key pairs, and
    /// reports every change to the host through OnPivotingChanged.
    /// </summary>
    public class PivotTabContent : UserControl
    {
        private IContainer components;
        private TableLayoutPanel tblLayoutPivot;
        private InfoHeader ucSelectedTable;
        private GroupBox grpPivot;
        private ComboBox comboPivotValueColumn;
        private Label lblPivotValueColuumn;
        private ComboBox comboPivotKeyColumn;
        private Label lblPivotKeyColuumn;
        private Label lblPivotColumnKeys;
        private TextBox txtColumnKeys;
        private LinkLabel lnkSavePivotKeys;
        private PictureBox picPremiumFeaturePivoting;

        public PivotTabContent()
        {
            try
            {
                _bIsPivotingControlsUpdatedFromCode = false;
                // Starting false means the text box is treated as holding example text until
                // UpdateKeyHeaderTextBox or the Enter handler says otherwise.
                _isPivotColumnsTextBoxActive = false;
                // These two prompts become item 0 of each combo, which is why every handler treats
                // index 0 the same as no selection.
                _strSelectPivotKeyComboItemText = "<Select Pivot Key Column>";
                _strSelectPivotValueComboItemText = "<Select Value Column>";
                // A default settings object keeps the field usable before UpdatePivotingTab
                // supplies the real one.
                _objDesignerSettings = new SSDesignerSetting();

                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem with creating the pivoting tab panel. Please see the logs for more information.");
            }

        }

        public event OnPivotingChangedEventHandler OnPivotingChanged
        {
            add
            {
                // A handler that is already subscribed is not added again. Delegate equality
                // compares target and method, so subscribing the same handler twice still raises
                // it once per change.
                if (_OnPivotingChanged == null || (_OnPivotingChanged.GetInvocationList().Contains(value) == false)) 
                    _OnPivotingChanged += value;
            }
            // Removing a handler that was never added leaves the delegate unchanged; removing the
            // last one sets the field back to null.
            remove { _OnPivotingChanged -= value; }
        }

        /// <summary>
        /// Holds the subscribed handlers; UpdateSpreadsheetWithPivotingChanges invokes it directly,
        /// once per call.
        /// </summary>
        private OnPivotingChangedEventHandler _OnPivotingChanged;

        /// <summary>
        /// Empty column names and an empty key list mean the pivot setup was cleared.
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

        public delegate void OnPivotingChangedEventHandler(object sender, OnPivotingChangedEventArgs e);

        public class PivotKey
        {
            public PivotKey()
            {

            }

            public string pivotColumnHeader { get; set; }
            public string pivotColumnKey { get; set; }
        }

        /// <summary>
        /// Supplies the column list, any saved pivot pairs and columns, and the mapped database,
        /// schema and table used by the distinct-value query.
        /// </summary>
        private SSDesignerSetting _objDesignerSettings { get; set; }
        /// <summary>
        /// The connection and the unsaved password are kept only to be passed on unchanged to
        /// Metadata.GetDistinctValuesInColumn when a key column is picked.
        /// </summary>
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }
        private bool _bIsPivotingControlsUpdatedFromCode { get; set; }
        private string _strSelectPivotKeyComboItemText { get; set; }
        private string _strSelectPivotValueComboItemText { get; set; }
        /// <summary>
        /// True when the box holds real pairs, false when it shows the grey example. The example
        /// lines contain '=', so the parser reads an empty string in the false case rather than
        /// turning the example into pairs.
        /// </summary>
        private bool _isPivotColumnsTextBoxActive { get; set; }
        #region "event handlers"
        private void SettingsTabContent_Load(object sender, EventArgs e)
        {
            try
            {
                // This replaces the Dpi scaling mode set in InitializeComponent.
                AutoScaleMode = AutoScaleMode.None;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem with loading the pivoting panel. Please see the logs for more information.");
            }
        }

        /// <summary>
        /// This loads the settings for the selected table into the panel. The licence state is
        /// applied first, then both combos are rebuilt with a prompt item at index 0 followed by
        /// the table's columns.
        /// </summary>
        public void UpdatePivotingTab(SSDesignerSetting objDesignerSettings, SSDBConnection objDBConnection, string SQLPasswordNotSavedInDocument)
        {
            try
            {
                _objDesignerSettings = objDesignerSettings;
                _objDBConnection = objDBConnection;
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
                // The flag must be set before the combos are cleared, because clearing and
                // selecting items raise SelectedIndexChanged.
                _bIsPivotingControlsUpdatedFromCode = true;

                // The licence state is applied before the combos are filled, so on a plan without
                // pivoting the combos still get their items but stay disabled.
                SetupControlsForLicensePlan();

                // Both combos receive the same list in the same order, so a column sits at the
                // same index in each, one past its position in this list.
                List<string> listColumnNamesInSelectedTable = _objDesignerSettings.lstColumnSettings
                    .Select(x => x.DatabaseColumnInfo.DatabaseColumnName).ToList();

                // Clearing the items resets SelectedIndex to -1, which raises SelectedIndexChanged
                // while the flag is still set.
                comboPivotKeyColumn.Items.Clear();
                comboPivotKeyColumn.Items.Add(_strSelectPivotKeyComboItemText);
                comboPivotKeyColumn.Items.AddRange(listColumnNamesInSelectedTable.ToArray());

                comboPivotValueColumn.Items.Clear();
                comboPivotValueColumn.Items.Add(_strSelectPivotValueComboItemText);
                comboPivotValueColumn.Items.AddRange(listColumnNamesInSelectedTable.ToArray());

                if (_objDesignerSettings.HasPivotedColumns())
                {
                    List<string> lstPivotKeys = new List<string>();
                    foreach (SSPivotedColumnInfo objPivotInfo in _objDesignerSettings.lstPivotedColumns)
                    {
                        // If either side contains '=', the pair is joined with " = " so the parser
                        // can still find the separator. For example, header "x=y" and key "7"
                        // become "x=y = 7".
                        if (objPivotInfo.ExcelColumnName.Contains("=") || objPivotInfo.DatabaseKey.Contains("="))
                        {
                            lstPivotKeys.Add(objPivotInfo.ExcelColumnName + " = " + objPivotInfo.DatabaseKey);
                        }
                        else
                        {
                            lstPivotKeys.Add(objPivotInfo.ExcelColumnName + "=" + objPivotInfo.DatabaseKey);
                        }
                    }
                    // A non-empty list marks the box active, so later parsing reads these saved
                    // pairs instead of treating them as example text.
                    UpdateKeyHeaderTextBox(lstPivotKeys);


                    //in case there are unmatched pivot columns saved, check for the value here
                    if (listColumnNamesInSelectedTable.Contains(_objDesignerSettings.PivotKeyColumn))
                    {
                        // If the saved column is not listed, the combo keeps index -1 after Clear.
                        comboPivotKeyColumn.SelectedItem = _objDesignerSettings.PivotKeyColumn;
                    }

                    if (listColumnNamesInSelectedTable.Contains(_objDesignerSettings.PivotValueColumn))
                    {
                        comboPivotValueColumn.SelectedItem = _objDesignerSettings.PivotValueColumn;
                    }
                }
                else
                {
                    // With no saved pivot both combos show their prompt and the box shows the
                    // example, which any later change event sends on as an empty setup.
                    comboPivotKeyColumn.SelectedIndex = 0;
                    comboPivotValueColumn.SelectedIndex = 0;
                    UpdateKeyHeaderTextBox(new List<string>());
                }
                // The flag is cleared only after every selection above, so none of the
                // SelectedIndexChanged events raised during loading did any work.
                _bIsPivotingControlsUpdatedFromCode = false;

            }
            catch (Exception ex)
            {
                // Clearing the flag here too keeps a failed load from leaving both combo handlers
                // silenced for the rest of the session.
                _bIsPivotingControlsUpdatedFromCode = false;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem while updating the pivoting tab. See the logs for more information.");
            }
        }
        #endregion
        private void comboPivotKeyColumn_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                // This skips the handler while UpdatePivotingTab refills and selects items, so
                // loading saved settings neither queries the database nor raises
                // OnPivotingChanged.
                if (_bIsPivotingControlsUpdatedFromCode)
                    return;

                // Index 0 is the prompt item, and -1 means no selection; neither triggers a
                // lookup.
                if (comboPivotKeyColumn.SelectedIndex < 1)
                    return;

                string strErrMessage = "";
                // The distinct values of the chosen key column in the mapped table replace
                // whatever is in the key text box.
                List<string> lstPivotValues = Metadata.GetDistinctValuesInColumn(_objDesignerSettings.MappedToDatabase, _objDesignerSettings.MappedToSchema, _objDesignerSettings.MappedToTable,
                                                                                 comboPivotKeyColumn.SelectedItem.ToString(), "", ref strErrMessage, _objDBConnection, _SQLPasswordNotSavedInDocument);

                // Values are listed in the order the query returned them, and that order becomes
                // each pair's ExcelColumnOrder when parsed.
                List<string> lstFormatedKeyList = new List<string>();
                foreach (string strKey in lstPivotValues)
                {
                    // Each distinct value is mapped to a header of the same text. For example,
                    // "North" becomes "North=North", and "a=b" becomes "a=b = a=b".
                    if (strKey.Contains("="))
                    {
                        lstFormatedKeyList.Add(strKey + " = " + strKey);
                    }
                    else
                    {
                        lstFormatedKeyList.Add(strKey + "=" + strKey);
                    }
                }
                // An empty result from the query shows the example text and marks the box
                // inactive, so the raise below then sends an empty setup.
                UpdateKeyHeaderTextBox(lstFormatedKeyList);
                // If no value column is chosen yet, this raises an empty setup.
                UpdateSpreadsheetWithPivotingChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem selecting the desired pivot-key-column. Please see the logs for more information.");
            }
        }

        /// <summary>
        /// Picking a value column only re-sends the current pairs and combos; it never touches the
        /// text box.
        /// </summary>
        private void combolblPivotValueColumn_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (_bIsPivotingControlsUpdatedFromCode)
                    return;

                if (comboPivotValueColumn.SelectedIndex < 1)
                    return;

                UpdateSpreadsheetWithPivotingChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem selecting the desired pivot-key-column. Please see the logs for more information.");
            }
        }

        /// <summary>
        /// The Save link and leaving the box run the same steps, so clicking Save right after
        /// editing raises the event twice, once for the Leave and once for the click.
        /// </summary>
        private void lnkSavePivotKeys_LinkClicked(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // An empty box gets the example text back before the change is sent.
                if (txtColumnKeys.Text.Length == 0)
                {
                    UpdateKeyHeaderTextBox(new List<string>()); //reset UI
                }

                UpdateSpreadsheetWithPivotingChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem selecting the desired pivot-key-column. Please see the logs for more information.");
            }
        }

        /// <summary>
        /// Entering the box clears the example, so tabbing in and straight out leaves it empty;
        /// this handler then restores the example and raises an empty setup.
        /// </summary>
        private void txtColumnKeys_Leave(System.Object sender, System.EventArgs e)
        {
            try
            {
                // This handles the same empty case as the Save link, so leaving the box also sends
                // the current setup.
                if (txtColumnKeys.Text.Length == 0)
                {
                    UpdateKeyHeaderTextBox(new List<string>()); //reset UI
                }

                UpdateSpreadsheetWithPivotingChanges();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem selecting the desired pivot-key-column. Please see the logs for more information.");
            }
        }

        private void txtColumnKeys_Enter(System.Object sender, System.EventArgs e)
        {
            try
            {
                // False means the grey example text is showing. It is cleared on entry so the user
                // types over an empty box instead of editing the example.
                if (_isPivotColumnsTextBoxActive == false) //its in example mode at the moment and is greyed out
                {
                    txtColumnKeys.ForeColor = SystemColors.ControlText;
                    txtColumnKeys.Text = "";
                    _isPivotColumnsTextBoxActive = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem selecting the desired pivot-key-column. Please see the logs for more information.");
            }
        }

        #region misc functions

        /// <summary>
        /// Shown only when SetupControlsForLicensePlan makes the icon visible, that is on a plan
        /// without pivoting or on a trial.
        /// </summary>
        private void picPremiumFeaturePivoting_Click(object sender, EventArgs e)
        {
            try
            {
                // On a plan without pivoting, the icon opens the upgrade dialog. Otherwise it
                // opens the pivoting documentation with the add-in version in the query.
                if (Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.Pivoting) == false)
                {
                    LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.Pivoting);
                }
                else
                {
                    Process.Start("http://www.addin-docs.example/documentation/#Pivoting?AddInNewVersion=" + AddinUtilities.GetSSAddInVersion());
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // A failure in either branch, including the dialog or starting the browser, ends
                // up in this one warning.
                AddinUtilities.ShowWarningMsg("Cannot open browser.");
            }
        }
        #endregion
        /// <summary>
        /// A non-empty list shows one pair per line. An empty list shows the grey example and marks
        /// the box inactive, so the next Enter clears it.
        /// </summary>
        private void UpdateKeyHeaderTextBox(List<string> lstPivotKeys)
        {
            if (lstPivotKeys.Count > 0)
            {
                _isPivotColumnsTextBoxActive = true;
                // Lines are joined with Environment.NewLine, the same separator
                // UpdateSpreadsheetWithPivotingChanges splits on, so a loaded list parses back
                // into the same pairs.
                txtColumnKeys.Text = String.Join(Environment.NewLine, lstPivotKeys);
                txtColumnKeys.ForeColor = SystemColors.ControlText;
            }
            else
            {
                _isPivotColumnsTextBoxActive = false;
                txtColumnKeys.Text = "Excel Worksheet Header Column 1 = Database Pivot Key 1" + Environment.NewLine +
                                     "Excel Worksheet Header Column 2 = SQL Database Pivot Key 2" + Environment.NewLine +
                                     "...";
                txtColumnKeys.ForeColor = Color.DarkGray;

            }
        }

        /// <summary>
        /// Parses the text box into pivot pairs and raises OnPivotingChanged with either the full
        /// setup or an empty one. It runs on every combo pick, Save click and Leave, whether or not
        /// anything changed.
        /// </summary>
        private void UpdateSpreadsheetWithPivotingChanges()
        {
            try
            {
                List<SSPivotedColumnInfo> lstNewPivotColumnList = new List<SSPivotedColumnInfo>();

                string strInputPivotKeys = _isPivotColumnsTextBoxActive ? txtColumnKeys.Text : "";
                //split by new lines if it contains multiple entries
                List<string> lstKeysStrings = strInputPivotKeys.Split(new string[] { Environment.NewLine}, StringSplitOptions.None).ToList();


                // Lines without '=' add no pair.
                foreach (string objPivotKey in lstKeysStrings)
                {
                    // Both sides start empty, so a line that is exactly "=" still adds a pair with
                    // an empty header and an empty key.
                    string strSpreadsheetHeaderKey = "";
                    string strDatabasePivotKey = "";

                    // split by = key
                    if (objPivotKey.Contains("="))
                    {
                        // A single '=' splits without trimming. For example, "Sales = 5" gives
                        // header "Sales " and key " 5", with the spaces kept.
                        if (objPivotKey.Count(x => x == '=') == 1)
                        {
                            strSpreadsheetHeaderKey = objPivotKey.Split('=')[0];
                            strDatabasePivotKey = objPivotKey.Split('=')[1];
                        }

                        // split by  '= '  key
                        if (objPivotKey.Count(x => x == '=') > 1)
                        {

                            // When a line has more than one '=', the pair must be separated by " =
                            // ". A line without it is skipped with a message, and the other lines
                            // are still parsed.
                            if (objPivotKey.Contains(" = ") == false)
                            {
                                AddinUtilities.ShowInfoMsg("Keys will not be added. " + Environment.NewLine + Environment.NewLine +
                                                                  "Since there is more than one key detected for one " + "header column, a single space before and after the '=' " +
                                                                  "is required. An example: 'sample header key' = 'sample database key'.");
                                continue;
                            }

                            // Only the first two parts are kept. For example, "a=b = c" gives
                            // header "a=b" and key "c", while "a = b = c" gives "a" and "b".
                            strSpreadsheetHeaderKey = objPivotKey.Split(new string[] { " = " }, StringSplitOptions.None)[0];
                            strDatabasePivotKey = objPivotKey.Split(new string[] { " = " }, StringSplitOptions.None)[1];
                        }

                        // ExcelColumnOrder is the 1-based position of the first identical line,
                        // counting blank and skipped lines. For lines "A=1", "", "B=2" the orders
                        // are 1 and 3, and two identical lines both get the first one's order.
                        lstNewPivotColumnList.Add(new SSPivotedColumnInfo()
                        {
                            ExcelColumnName = strSpreadsheetHeaderKey,
                            DatabaseKey = strDatabasePivotKey,
                            ExcelColumnOrder = lstKeysStrings.IndexOf(objPivotKey) + 1
                        });
                    }
                }

                // The args start empty, so the else branch only restates the defaults the
                // constructor already set.
                OnPivotingChangedEventArgs args = new OnPivotingChangedEventArgs();
                // The host is sent an empty setup unless both combos hold a real column and at
                // least one pair was parsed. This also covers a saved column that was missing from
                // the table, which leaves its combo without a selection.
                if (comboPivotKeyColumn.SelectedIndex > 0 && comboPivotValueColumn.SelectedIndex > 0 && lstNewPivotColumnList.Count > 0)
                {
                    args.strNewPivotKeyColumn = comboPivotKeyColumn.SelectedItem.ToString();
                    args.strNewPivotValueColumn = comboPivotValueColumn.SelectedItem.ToString();
                    args.lstPivotKeys = lstNewPivotColumnList;
                }
                else
                {
                    args.strNewPivotKeyColumn = "";
                    args.strNewPivotValueColumn = "";
                    args.lstPivotKeys = new List<SSPivotedColumnInfo>();
                }

                // Handlers run on the UI thread inside this try, so an exception thrown by a
                // handler is reported with this panel's warning.
                _OnPivotingChanged(this, args);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem attempting to add the pivoting key columns. Please see the logs for more information.");
            }
        }

        /// <summary>
        /// Only changes the header text above the pivot group; it does not reload or clear any
        /// pivot state.
        /// </summary>
        public void UpdateSelectedTableUC(string strTable)
        {
            try
            {
                ucSelectedTable.SetText(strTable);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Cannot update selected table");
            }
        }

        /// <summary>
        /// Called from UpdatePivotingTab, so the enabled state is rechecked every time a table's
        /// settings are loaded.
        /// </summary>
        private void SetupControlsForLicensePlan()
        {
            try
            {
                // Every pivoting input follows the licence plan, and all are disabled together
                // when the plan lacks the feature.
                if ((Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.Pivoting)))
                {
                    lblPivotKeyColuumn.Enabled = true;
                    comboPivotKeyColumn.Enabled = true;
                    lblPivotValueColuumn.Enabled = true;
                    comboPivotValueColumn.Enabled = true;
                    lblPivotColumnKeys.Enabled = true;
                    lnkSavePivotKeys.Enabled = true;
                    txtColumnKeys.Enabled = true;

                    // The premium icon stays visible for trial licences even when the plan
                    // supports pivoting.
                    if(Globals.SSAddIn.BrivaRelLicense.IsTrial()==false)
                    {
                        picPremiumFeaturePivoting.Visible = false;
                    }
                }
                else
                {
                    // Disabled combos and text box raise no user events, so on such a plan
                    // OnPivotingChanged is raised only if code changes a selection outside the
                    // loading flag.
                    lblPivotKeyColuumn.Enabled = false;
                    comboPivotKeyColumn.Enabled = false;
                    lblPivotValueColuumn.Enabled = false;
                    comboPivotValueColumn.Enabled = false;
                    lblPivotColumnKeys.Enabled = false;
                    lnkSavePivotKeys.Enabled = false;
                    txtColumnKeys.Enabled = false;

                    // Making the icon visible is what lets the user reach the upgrade dialog
                    // through its click handler.
                    picPremiumFeaturePivoting.Visible = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem with setting up the pivoting panel for the license plan. Please see the logs for more information.");
            }
        }

        /// <summary>
        /// Releases the designer container when disposing; the child controls are disposed by the
        /// base UserControl through its Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the layout and wires every handler: both combos' SelectedIndexChanged, the box's
        /// Enter and Leave, the Save link, the icon click and Load. Both combos use DropDownList,
        /// so the user can only pick listed items and never types a column name.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PivotTabContent));
            this.tblLayoutPivot = new TableLayoutPanel();
            this.ucSelectedTable = new InfoHeader();
            this.grpPivot = new GroupBox();
            this.picPremiumFeaturePivoting = new PictureBox();
            this.txtColumnKeys = new TextBox();
            this.lblPivotColumnKeys = new Label();
            this.comboPivotValueColumn = new ComboBox();
            this.lblPivotValueColuumn = new Label();
            this.comboPivotKeyColumn = new ComboBox();
            this.lblPivotKeyColuumn = new Label();
            this.lnkSavePivotKeys = new LinkLabel();
            this.tblLayoutPivot.SuspendLayout();
            this.grpPivot.SuspendLayout();
            ((ISupportInitialize)(this.picPremiumFeaturePivoting)).BeginInit();
            this.SuspendLayout();
            // 
            // tblLayoutPivot
            // 
            this.tblLayoutPivot.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tblLayoutPivot.AutoScroll = true;
            this.tblLayoutPivot.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tblLayoutPivot.ColumnCount = 1;
            this.tblLayoutPivot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblLayoutPivot.Controls.Add(this.ucSelectedTable, 0, 0);
            this.tblLayoutPivot.Controls.Add(this.grpPivot, 0, 1);
            this.tblLayoutPivot.Location = new Point(0, 0);
            this.tblLayoutPivot.Name = "tblLayoutPivot";
            this.tblLayoutPivot.Padding = new Padding(3, 3, 3, 3);
            this.tblLayoutPivot.RowCount = 9;
            this.tblLayoutPivot.RowStyles.Add(new RowStyle());
            this.tblLayoutPivot.RowStyles.Add(new RowStyle());
            this.tblLayoutPivot.RowStyles.Add(new RowStyle());
            this.tblLayoutPivot.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblLayoutPivot.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblLayoutPivot.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblLayoutPivot.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblLayoutPivot.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblLayoutPivot.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblLayoutPivot.Size = new Size(300, 500);
            this.tblLayoutPivot.TabIndex = 0;
            // 
            // ucSelectedTable
            // 
            this.ucSelectedTable.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.ucSelectedTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ucSelectedTable.Location = new Point(3, 3);
            this.ucSelectedTable.Margin = new Padding(0, 0, 0, 3);
            this.ucSelectedTable.Name = "ucSelectedTable";
            this.ucSelectedTable.Size = new Size(294, 40);
            this.ucSelectedTable.TabIndex = 0;
            // 
            // grpPivot
            // 
            this.grpPivot.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.grpPivot.Controls.Add(this.picPremiumFeaturePivoting);
            this.grpPivot.Controls.Add(this.txtColumnKeys);
            this.grpPivot.Controls.Add(this.lblPivotColumnKeys);
            this.grpPivot.Controls.Add(this.comboPivotValueColumn);
            this.grpPivot.Controls.Add(this.lblPivotValueColuumn);
            this.grpPivot.Controls.Add(this.comboPivotKeyColumn);
            this.grpPivot.Controls.Add(this.lblPivotKeyColuumn);
            this.grpPivot.Controls.Add(this.lnkSavePivotKeys);
            this.grpPivot.ForeColor = Color.DimGray;
            this.grpPivot.Location = new Point(6, 49);
            this.grpPivot.Name = "grpPivot";
            this.grpPivot.Padding = new Padding(6, 3, 6, 3);
            this.grpPivot.Size = new Size(288, 290);
            this.grpPivot.TabIndex = 1;
            this.grpPivot.TabStop = false;
            this.grpPivot.Text = "Pivoting";
            // 
            // picPremiumFeaturePivoting
            // 
            this.picPremiumFeaturePivoting.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.picPremiumFeaturePivoting.Cursor = Cursors.Hand;
            this.picPremiumFeaturePivoting.Image = ((Image)(resources.GetObject("picPremiumFeaturePivoting.Image")));
            this.picPremiumFeaturePivoting.Location = new Point(262, 0);
            this.picPremiumFeaturePivoting.Margin = new Padding(0, 0, 0, 0);
            this.picPremiumFeaturePivoting.Name = "picPremiumFeaturePivoting";
            this.picPremiumFeaturePivoting.Size = new Size(20, 20);
            this.picPremiumFeaturePivoting.SizeMode = PictureBoxSizeMode.Zoom;
            this.picPremiumFeaturePivoting.TabIndex = 7;
            this.picPremiumFeaturePivoting.TabStop = false;
            this.picPremiumFeaturePivoting.Click += new EventHandler(this.picPremiumFeaturePivoting_Click);
            // 
            // txtColumnKeys
            // 
            this.txtColumnKeys.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtColumnKeys.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtColumnKeys.Location = new Point(9, 150);
            this.txtColumnKeys.Margin = new Padding(3, 3, 3, 3);
            this.txtColumnKeys.Multiline = true;
            this.txtColumnKeys.Name = "txtColumnKeys";
            this.txtColumnKeys.ScrollBars = ScrollBars.Vertical;
            this.txtColumnKeys.Size = new Size(270, 110);
            this.txtColumnKeys.TabIndex = 5;
            this.txtColumnKeys.Enter += new EventHandler(this.txtColumnKeys_Enter);
            this.txtColumnKeys.Leave += new EventHandler(this.txtColumnKeys_Leave);
            // 
            // lblPivotColumnKeys
            // 
            this.lblPivotColumnKeys.AutoSize = true;
            this.lblPivotColumnKeys.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblPivotColumnKeys.ForeColor = SystemColors.ControlText;
            this.lblPivotColumnKeys.Location = new Point(6, 130);
            this.lblPivotColumnKeys.Margin = new Padding(3, 3, 3, 3);
            this.lblPivotColumnKeys.Name = "lblPivotColumnKeys";
            this.lblPivotColumnKeys.Size = new Size(170, 15);
            this.lblPivotColumnKeys.TabIndex = 4;
            this.lblPivotColumnKeys.Text = "Pivot header columns and keys:";
            // 
            // comboPivotValueColumn
            // 
            this.comboPivotValueColumn.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.comboPivotValueColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboPivotValueColumn.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboPivotValueColumn.FormattingEnabled = true;
            this.comboPivotValueColumn.Location = new Point(9, 98);
            this.comboPivotValueColumn.Margin = new Padding(3, 3, 3, 3);
            this.comboPivotValueColumn.Name = "comboPivotValueColumn";
            this.comboPivotValueColumn.Size = new Size(270, 23);
            this.comboPivotValueColumn.TabIndex = 3;
            this.comboPivotValueColumn.SelectedIndexChanged += new EventHandler(this.combolblPivotValueColumn_SelectedIndexChanged);
            // 
            // lblPivotValueColuumn
            // 
            this.lblPivotValueColuumn.AutoSize = true;
            this.lblPivotValueColuumn.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblPivotValueColuumn.ForeColor = SystemColors.ControlText;
            this.lblPivotValueColuumn.Location = new Point(6, 78);
            this.lblPivotValueColuumn.Margin = new Padding(3, 3, 3, 3);
            this.lblPivotValueColuumn.Name = "lblPivotValueColuumn";
            this.lblPivotValueColuumn.Size = new Size(112, 15);
            this.lblPivotValueColuumn.TabIndex = 2;
            this.lblPivotValueColuumn.Text = "Pivot value column:";
            // 
            // comboPivotKeyColumn
            // 
            this.comboPivotKeyColumn.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.comboPivotKeyColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboPivotKeyColumn.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboPivotKeyColumn.Location = new Point(9, 45);
            this.comboPivotKeyColumn.Name = "comboPivotKeyColumn";
            this.comboPivotKeyColumn.Size = new Size(270, 23);
            this.comboPivotKeyColumn.TabIndex = 1;
            this.comboPivotKeyColumn.SelectedIndexChanged += new EventHandler(this.comboPivotKeyColumn_SelectedIndexChanged);
            // 
            // lblPivotKeyColuumn
            // 
            this.lblPivotKeyColuumn.AutoSize = true;
            this.lblPivotKeyColuumn.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblPivotKeyColuumn.ForeColor = SystemColors.ControlText;
            this.lblPivotKeyColuumn.Location = new Point(6, 25);
            this.lblPivotKeyColuumn.Margin = new Padding(3, 3, 3, 3);
            this.lblPivotKeyColuumn.Name = "lblPivotKeyColuumn";
            this.lblPivotKeyColuumn.Size = new Size(105, 15);
            this.lblPivotKeyColuumn.TabIndex = 0;
            this.lblPivotKeyColuumn.Text = "Pivot key column:";
            // 
            // lnkSavePivotKeys
            // 
            this.lnkSavePivotKeys.ActiveLinkColor = Color.SteelBlue;
            this.lnkSavePivotKeys.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.lnkSavePivotKeys.AutoSize = true;
            this.lnkSavePivotKeys.BackColor = Color.Transparent;
            this.lnkSavePivotKeys.DisabledLinkColor = Color.SteelBlue;
            this.lnkSavePivotKeys.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lnkSavePivotKeys.LinkColor = Color.SteelBlue;
            this.lnkSavePivotKeys.Location = new Point(245, 265);
            this.lnkSavePivotKeys.Name = "lnkSavePivotKeys";
            this.lnkSavePivotKeys.Size = new Size(31, 15);
            this.lnkSavePivotKeys.TabIndex = 6;
            this.lnkSavePivotKeys.TabStop = true;
            this.lnkSavePivotKeys.Text = "Save";
            this.lnkSavePivotKeys.VisitedLinkColor = Color.SteelBlue;
            this.lnkSavePivotKeys.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkSavePivotKeys_LinkClicked);
            // 
            // PivotTabContent
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.tblLayoutPivot);
            this.Name = "PivotTabContent";
            this.Size = new Size(300, 500);
            this.Load += new EventHandler(this.SettingsTabContent_Load);
            this.tblLayoutPivot.ResumeLayout(false);
            this.grpPivot.ResumeLayout(false);
            this.grpPivot.PerformLayout();
            ((ISupportInitialize)(this.picPremiumFeaturePivoting)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
