/*
 * A WinForms side panel that lets the user pick import filter values from a tree and passes each
 * choice on through OnFilterSelectionChanged. RefreshFilterPane stores the workbook context and
 * starts a background worker that loads filter rows from the database. When that worker completes,
 * the tree is rebuilt from the rows, earlier or default selections are restored and the selection
 * is raised. In single-select mode a click on a leaf replaces a filter's value; in multi-select
 * mode checkbox changes do, and both record the old and new value per filter so that a subscriber
 * who cancels gets the previous state back. A gray node colour marks filters the active sheet does
 * not use and blocks clicks, selects and checks on them, while two flags keep the handlers quiet
 * while code changes nodes. The panel also hosts pull and push buttons that call the ribbon, and
 * one link label per user-executable SQL script, which runs on its own background worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.Properties;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;

namespace BrivaRel
{
     
    /// <summary>
    /// UserControl that holds the filter tree, the two database buttons and the script links. Most
    /// of the state below is replaced by each RefreshFilterPane call and by the load it starts.
    /// </summary>
    public class SelectImportDataFilter : UserControl
    {
        #region Events

        /// <summary>
        /// Raised by RefreshImportData with the previous and current selection lists; a subscriber
        /// may set Cancel on the arguments to make the panel roll its selection back.
        /// </summary>
        public event OnFilterSelectionChangedEventHandler OnFilterSelectionChanged;
        /// <summary>
        /// Invoked as a query that returns true when the worksheet holds changes not yet pushed to
        /// the database; both click paths call it directly, so a subscriber must be attached before
        /// the user can click filters.
        /// </summary>
        public event OnHasUnsubmittedDataChangesEventHandler HasUnsubmittedDataChanges;
        /// <summary>
        /// Raised on every size change once TreeFilterHasBeenInitialized has cleared the
        /// initialising flag, so layout work done during set-up does not reach the listener.
        /// </summary>
        public event OnUserPanelWidthChangedEventHandler OnUserPanelWidthChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Filled by Database.Import.GetFilterValues through ref parameters during each filter
        /// load; public so other code can read what the last load reported.
        /// </summary>
        public Dictionary<string, bool> _HasImprovedFilterGroups;
        public Dictionary<string, HashSet<string>> _TreeFilterGroupParameters;

        /// <summary>
        /// Returns the live list, not a copy. A cancelled refresh replaces the field with a new
        /// list, so a reference taken earlier no longer tracks the panel after that.
        /// </summary>
        public List<SSFilterSelectedValue> SelectedFilterValues
        {
            get { return _lstLastSelectedFilterValues; }
        }

        public List<SSFilter> lstTreeFilters
        {
            get { return _lstTreeFilters; }
        }

        /// <summary>
        /// True from construction until TreeFilterHasBeenInitialized runs; while it is true,
        /// SizeChanged does not raise OnUserPanelWidthChanged.
        /// </summary>
        public bool _isFilterPanelBeeingInitialized { get; set; }
        private List<SSFilter> _lstTreeFilters { get; set; }
        private List<SSFilterSelectedValue> _lstLastSelectedFilterValues { get; set; }
        /// <summary>
        /// Node the user last checked in multi-select mode; RefreshImportData unchecks it when a
        /// subscriber cancels the change.
        /// </summary>
        private TreeNode _lastSelectedMultiSelectNode { get; set; }
        /// <summary>
        /// Holds, per filter, the value that was current before the latest change;
        /// UpdateLastSelectedFilterValue maintains it and RefreshImportData restores from it on
        /// cancel.
        /// </summary>
        private List<SSFilterSelectedValue> _lstPreviouslySelectedFilterValues { get; set; }
        /// <summary>
        /// Filter rows from the last completed load, one SSFilterRows per filter name. The tree is
        /// built and reselected from this cache, so ShowTreeFiltersInUseByWorksheet can redraw
        /// without a database round trip.
        /// </summary>
        private List<SSFilterRows> _lstTreeFiltersItems { get; set; }
        private bool _enableMultiSelectTreeFilters { get; set; }
        /// <summary>
        /// Set while code changes node selection or Checked state in single-select mode, so
        /// NodeMouseClick, BeforeSelect, AfterSelect and BeforeCheck return at once.
        /// </summary>
        private bool _filterSelectionUpdatedFromCode { get; set; }
        /// <summary>
        /// Set while code changes checkboxes in multi-select mode so tvFilters_AfterCheckComleted
        /// ignores the change; NodeMouseClick also reads it when deciding on the unsaved-data
        /// prompt.
        /// </summary>
        private bool _filterCheckStateUpdatedFromCode { get; set; }
        private SSDocUser _objWindowsUser { get; set; }
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPassword { get; set; }
        private SSWorkbook _objSSWorkbook { get; set; }
        private SSBackgroundWorker _objBackgroundWorker { get; set; }
        private bool _RefreshImportDataWhenWorkbookIsOpened { get; set; }
        /// <summary>
        /// True while the workbook is being opened; GetFilterData_RunWorkerCompleted clears it
        /// after the first tree build. Together with _RefreshImportDataWhenWorkbookIsOpened it
        /// decides whether a single-select click prompts and refreshes.
        /// </summary>
        private bool _IsDocumentOpening { get; set; }
        /// <summary>
        /// Set by the worker from GetFilterValues; when true, the completion handler requires the
        /// advanced-items licence feature before it builds the tree.
        /// </summary>
        private bool _HasMultiLevelFilters { get; set; }
        /// <summary>
        /// Error text shared by the filter-load worker and the script worker; each completion
        /// handler shows it and then resets it to empty.
        /// </summary>
        private string _strErrorMsg { get; set; }
        private SSDocumentMode _documentUserMode { get; set; }
        private List<SSDesignerFilter> _currentSheetDesignerFiltersSettings { get; set; }
        /// <summary>
        /// True while the panel is narrower than 150 pixels; the set-up hint stays hidden in that
        /// state.
        /// </summary>
        private bool _isSmallSize { get; set; }
        private bool _bRefreshDataForAllSheets { get; set; }
        /// <summary>
        /// Script picked by the last clicked link label. The script worker and its completion
        /// handler both read this field rather than a copy.
        /// </summary>
        private SSDataProcessingScript _dataProcessingScript { get; set; }
        /// <summary>
        /// Remembers the answer to the multi-select unsaved-data prompt; true after Yes, which
        /// stops NodeMouseClick from asking again for code-driven checks.
        /// </summary>
        private bool _bShowChangedDataWarning { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Fields are initialised before InitializeComponent, so any handler raised while the
        /// designer code runs sees the lists created and the initialising flag set.
        /// </summary>
        public SelectImportDataFilter()
        {
            try
            {
                _isFilterPanelBeeingInitialized = true;
                _objBackgroundWorker = new SSBackgroundWorker();
                _lstLastSelectedFilterValues = new List<SSFilterSelectedValue>();
                _lstPreviouslySelectedFilterValues = new List<SSFilterSelectedValue>();
                _lstTreeFilters = new List<SSFilter>();
                _HasMultiLevelFilters = false;
                _HasImprovedFilterGroups = new Dictionary<string,bool>();
                _TreeFilterGroupParameters = new Dictionary<string, HashSet<string>>();
                _isSmallSize = false;
                _bShowChangedDataWarning = false;
                _strErrorMsg = "";
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }
        
        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Adds tooltips to the two buttons and collapses the script link panel to zero height;
        /// PopulateUserExecutableButtons later sizes it to fit its links.
        /// </summary>
        private void SelectImportDataFilter_Load(object sender, EventArgs e)
        {
            try
            {
                SSToolTip objtt = new SSToolTip();
                objtt.SetToolTip(btnSave, Resources.uTooltipSaveButton);

                SSToolTip objtt1 = new SSToolTip();
                objtt1.SetToolTip(btnRefresh, Resources.uTooltipRefreshButton);

                flpUserExecutableScriptsButtons.Height = 0;
                flpUserExecutableScriptsButtons.Padding = new Padding(10, 6, 0, 0);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }
        
        /// <summary>
        /// Single-select path: a click on a leaf replaces that filter's value, recolours its
        /// subtree, stores the selection and, once every filter has a value, asks for a refresh. In
        /// multi-select mode the method only handles the unsaved-data prompt;
        /// tvFilters_AfterCheckComleted processes the change itself.
        /// </summary>
        private void tvFilters_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) return; 
                // A gray fore colour marks a filter the active sheet does not use
                // (SetNodeTreeColor paints the whole subtree), so clicks on such a node or its
                // direct children are ignored.
                if ((e.Node.Parent != null && e.Node.Parent.ForeColor == Color.Gray) || e.Node.ForeColor == Color.Gray) return;
                
                // Keeps the tree control's own mode flag in step with the panel before the click
                // is processed.
                tvFilters.EnableMultiSelectTreeFilters = _enableMultiSelectTreeFilters;

                if (_enableMultiSelectTreeFilters)
                {
                    var showDataChangeWarning = true;
                    // The prompt is offered only when _filterCheckStateUpdatedFromCode is true and
                    // the user has not yet answered Yes; every other combination leaves
                    // showDataChangeWarning false.
                    if (_filterCheckStateUpdatedFromCode && _bShowChangedDataWarning)
                    {
                        showDataChangeWarning = false;
                    }
                    else if (_filterCheckStateUpdatedFromCode == false)
                    {
                        showDataChangeWarning = false;
                    }

                    // Short-circuiting means HasUnsubmittedDataChanges is queried only for
                    // node-area clicks that may prompt. Answering No sets PreventNextCheckFromCode
                    // on the tree control and returns without any change here.
                    if (tvFilters.NodeAreaClicked && showDataChangeWarning && HasUnsubmittedDataChanges.Invoke())
                    {
                        if (MessageBox.Show(Resources.uMsgDataChangesWarningMultiFilter, Resources.uMsgConfirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                        {
                            _bShowChangedDataWarning = false;
                            tvFilters.PreventNextCheckFromCode = true;
                            return;
                        }
                        else
                        {
                            _bShowChangedDataWarning = true;
                        }
                    }
                    return;
                }
                
                //Only select single filters without child nodes
                if (e.Node.Nodes.Count > 0) return; 

                //Check if there's any unsubmitted data changes and warn user
                if (HasUnsubmittedDataChanges.Invoke())
                {
                    // The prompt appears only if every other filter's top node is Checked, because
                    // the refresh further down runs only when all top nodes are Checked; otherwise
                    // the click changes no data and needs no warning.
                    bool showWarning = true;
                    foreach (TreeNode objTreeNode in tvFilters.Nodes)
                    {
                        if (objTreeNode != GetFilterTopNode(e.Node))
                        {
                            if (!objTreeNode.Checked)
                            {
                                showWarning = false;
                            }
                        }
                    }
                    if (showWarning)
                    {
                        // While a workbook opens, the prompt is skipped unless the document is set
                        // to refresh on open, which matches the refresh condition further down.
                        if (_IsDocumentOpening == false || _RefreshImportDataWhenWorkbookIsOpened)
                        {
                            if (MessageBox.Show(Resources.uMsgDataChangesWarning + System.Environment.NewLine + System.Environment.NewLine + Resources.uMsgAreYouSureYouWant2ContinueDataChangeWarning,
                                                                Resources.uMsgConfirmationDataChanges, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                return;
                            }
                        }
                    }
                }

                // SelectedNode is cleared and the flag is set before any node is touched, so
                // BeforeSelect, AfterSelect and BeforeCheck raised by the changes below return at
                // once.
                tvFilters.SelectedNode = null;
                _filterSelectionUpdatedFromCode = true;
                tvFilters.BeginUpdate();
                // faultyNode is the clicked leaf's top-level filter node. Resetting its Checked
                // state and recolouring its whole subtree removes the highlight from the leaf
                // chosen before.
                var faultyNode = GetFilterTopNode(e.Node);
                faultyNode.Checked = false;
                // A top node whose Tag is false belongs to a filter the active sheet does not use;
                // it is repainted gray instead of being reset to the tree colours.
                if ((faultyNode.Tag != null && (faultyNode.Tag as bool?) == false))
                {
                    SetNodeTreeColor(faultyNode, faultyNode.BackColor, Color.Gray);
                }
                else
                {
                    ClearNodeTreeColor(faultyNode);
                }
                // The clicked leaf gets the same fixed highlight colours that
                // SelectPreviousOrDefaultFilterItems uses for restored selections.
                e.Node.Checked = true;
                e.Node.ForeColor = Color.White;
                e.Node.BackColor = Color.FromArgb(160, 210, 0);
                tvFilters.EndUpdate();
                _filterSelectionUpdatedFromCode = false;
                tvFilters.Refresh();

                // Stops here unless every top-level filter node is Checked, so values are read and
                // a refresh is raised only once each shown filter has a value.
                foreach (TreeNode objTreeNode in tvFilters.Nodes)
                {
                    if (objTreeNode.Checked == false) return;
                }
                
                // Reads the current value of every filter from the tree and records the old and
                // new value per filter before the refresh event is raised.
                GetSelectedItemsForSingleSelect();

                if (_IsDocumentOpening == false || _RefreshImportDataWhenWorkbookIsOpened)
                {
                    //Refresh the selected items
                    string filterName = faultyNode.Text;
                    // The top node's text is the filter name; RefreshImportData is called only for
                    // names present in _lstTreeFilters.
                    if (_lstTreeFilters.Any(x => x.FilterName == filterName))
                    {
                        RefreshImportData(filterName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }


        /// <summary>
        /// Cancels selection of gray nodes and of children of gray nodes, unless the change comes
        /// from code.
        /// </summary>
        private void tvFilters_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) return;
                if ((e.Node.Parent != null && e.Node.Parent.ForeColor == Color.Gray) || e.Node.ForeColor == Color.Gray)
                {
                    e.Cancel = true;
                } 
                
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }


        /// <summary>
        /// In single-select mode the native selection is dropped at once; the selection is shown
        /// through node colours and Checked state instead.
        /// </summary>
        private void tvFilters_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) return;
                if (_enableMultiSelectTreeFilters == false)
                {
                    e.Node.TreeView.SelectedNode = null;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Applies the same guard as BeforeSelect to check changes.
        /// </summary>
        private void tvFilters_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) return;
                if ((e.Node.Parent != null && e.Node.Parent.ForeColor == Color.Gray) || e.Node.ForeColor == Color.Gray)
                {
                    e.Cancel = true;
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Multi-select path, raised by the tree control once a check change is complete. It
        /// rereads the checked leaves of every filter, remembers the node for a possible rollback
        /// and raises the refresh for the affected filter.
        /// </summary>
        private void tvFilters_AfterCheckComleted(object sender, OnAfterCheckCompletedEventArgs e)
        {
            try
            {
                if (_enableMultiSelectTreeFilters)
                {
                    if (_filterCheckStateUpdatedFromCode) return;

                    // Gray nodes hold filters the active sheet does not use; their check changes
                    // do not trigger a refresh.
                    if ((e.CheckedTreeNode.Parent != null && e.CheckedTreeNode.ForeColor == Color.Gray) || e.CheckedTreeNode.ForeColor == Color.Gray) return;

                    GetSelectedItemsForMultiSelect();
                    _lastSelectedMultiSelectNode = e.CheckedTreeNode;

                    // Splitting FullPath on the backslash and taking the first part gives the top
                    // node's text, which is the filter name: a path Region\Europe\Oslo gives
                    // Region.
                    string fileterName = e.CheckedTreeNode.FullPath.Split('\\')[0];

                    RefreshImportData(fileterName, false);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurredWhileEditingTreeFilters);
            }
        }

        /// <summary>
        /// Pull button: hands the whole refresh to the ribbon's RefreshFromDatabase.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                Globals.Ribbons.BrivaRelRibbon.RefreshFromDatabase();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Push button: hands submission to the ribbon's SubmitToDatabase.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                Globals.Ribbons.BrivaRelRibbon.SubmitToDatabase();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Rearranges the buttons for the panel width in three bands and, once initialisation is
        /// over, tells the host about the new width.
        /// </summary>
        private void SelectImportDataFilter_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (OnUserPanelWidthChanged != null && _isFilterPanelBeeingInitialized == false)
                {
                    OnUserPanelWidthChanged.Invoke();
                }

                    
                // Below 150 pixels, btnSave moves from cell (1,0) to cell (0,1) so it stacks under
                // btnRefresh, and the button table grows to 60 pixels. Entering or leaving this
                // state toggles the hint text once, not on every resize.
                if (this.Width < 150 )
                {
                    tbllayoutButtons.Controls.Remove(btnSave);
                    tbllayoutButtons.Controls.Add(btnSave, 0, 1);
                    tbllayoutButtons.Height = 60;

                    if (_isSmallSize == false)
                    {
                        _isSmallSize = true;
                        ShowInfoText(false /*show*/, _documentUserMode);
                    }

                }
                else
                {
                    tbllayoutButtons.Controls.Remove(btnSave);
                    tbllayoutButtons.Controls.Add(btnSave, 1, 0);
                    tbllayoutButtons.Height = 30;

                    if (_isSmallSize == true)
                    {
                        _isSmallSize = false;
                        ShowInfoText(true /*show*/, _documentUserMode);
                    }
                    

                }


                // Text bands: at 230 pixels or more, full captions with icons at the left; from
                // 135 to 229, a short save caption, centred icons and taller buttons, with the
                // logo only from 160; below 135, icons only. A width of 140, for example, gives
                // stacked buttons, short captions and no logo.
                if (this.Width >= 230)
                {
                    btnRefresh.Text = Resources.uButtonTextPullData;
                    btnRefresh.ImageAlign = ContentAlignment.MiddleLeft;
                    btnRefresh.MinimumSize = new Size(60, 26);
                    btnSave.Text = Resources.uButtonTextPushChanges;
                    btnSave.ImageAlign = ContentAlignment.MiddleLeft;
                    btnSave.MinimumSize = new Size(70, 26);
                    picLogo.Visible = true;
                }
                else if (this.Width >= 135)
                {
                    btnRefresh.Text = Resources.uButtonTextPullData;
                    btnRefresh.ImageAlign = ContentAlignment.MiddleCenter;
                    btnRefresh.MinimumSize = new Size(45, 40);
                    btnSave.Text = Resources.uButtonTextPushChangesShort;
                    btnSave.ImageAlign = ContentAlignment.MiddleCenter;
                    btnSave.MinimumSize = new Size(50, 40);
                    if (this.Width >= 160)
                    {
                        picLogo.Visible = true;
                    }
                    else
                    {
                        picLogo.Visible = false;
                    }
                }
                else
                {
                    btnRefresh.Text = "";
                    btnRefresh.ImageAlign = ContentAlignment.MiddleCenter;
                    btnRefresh.MinimumSize = new Size(40, 40);
                    btnSave.Text = "";
                    btnSave.ImageAlign = ContentAlignment.MiddleCenter;
                    btnSave.MinimumSize = new Size(40, 40);
                    picLogo.Visible = false;
                }

                // The hint label may be as wide as the tree minus its left offset on both sides,
                // e.g. 178 - 2 * 9 = 160 pixels. The read-more link takes the same width and sits
                // 3 pixels below the label's current height.
                lblAddTreeFilters.MaximumSize = new Size(tvFilters.Width - lblAddTreeFilters.Location.X * 2, 0);
                linkReadMore.MaximumSize = new Size(lblAddTreeFilters.MaximumSize.Width, 0);
                linkReadMore.Location = new Point(lblAddTreeFilters.Location.X, lblAddTreeFilters.Location.Y + lblAddTreeFilters.Size.Height + 3);

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Passes the resource string to Process.Start, which opens it with the system's associated
        /// handler.
        /// </summary>
        private void linkReadMore_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Resources.uURLFilterReadMore);
        }

        /// <summary>
        /// Handler attached to each script link label by PopulateUserExecutableButtons. It looks
        /// the script up by the label text, checks that it has SQL, asks for confirmation when the
        /// script defines a confirmation text, and starts it on a background worker.
        /// </summary>
        public void DynamicLinkLabel_LinkClicked(System.Object sender, System.EventArgs e)
        {
            try
            {

                LinkLabel linkLabel = sender as LinkLabel;

                if (linkLabel == null) return;

                // Single requires exactly one script with the label's name; none or several throw
                // and end in the catch with the script error message. The match is kept in
                // _dataProcessingScript for the worker and its completion handler.
                _dataProcessingScript = _objSSWorkbook.objPersistedDocSettings.DataProcessingScripts.Single(dps => dps.Name == linkLabel.Text);


                if (String.IsNullOrWhiteSpace(_dataProcessingScript.SQLQueryText))
                {
                    AddinUtilities.ShowWarningMsg(Resources.uMsgScriptIsEmpty);
                    return;
                }

                // Without confirmation text the script runs at once; a No answer to the
                // confirmation leaves it unrun.
                if (!String.IsNullOrWhiteSpace(_dataProcessingScript.ConfirmationText))
                {
                    if (MessageBox.Show(_dataProcessingScript.ConfirmationText, Resources.uBoxMessageConfirmation, MessageBoxButtons.YesNo)==DialogResult.Yes)
                    {
                        ExecuteUserExecutableSQLQuery();
                    }
                }
                else
                {
                    ExecuteUserExecutableSQLQuery();
                }

                linkLabel.Click -= DynamicLinkLabel_LinkClicked;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgUnexpectedErrorOccuredExecutingScript);
            }
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Entry point for a full reload: stores the caller's context and loads filter data off the
        /// UI thread. The lists are kept by reference, so selection changes made here also change
        /// the caller's lstLastSelectedFilterValues until a cancelled refresh swaps in a copy.
        /// </summary>
        public void RefreshFilterPane(List<SSFilter> lstTreeFilter, List<SSFilterSelectedValue> lstLastSelectedFilterValues,
                                            SSDocUser objUser, SSDBConnection objDBConnection, string SQLPassword, 
                                            bool RefreshImportDataWhenWorkbookIsOpened, bool IsDocumentOpening, bool IsMultiSelectFiltersEnabled,
                                            SSDocumentMode documentUserMode, List<SSDesignerFilter> currentSheetDesignerFiltersSettings,
                                            bool bRefreshDataForAllSheets, SSWorkbook objSSWorkbook)
        {
            try
            {
                //Store method arguments at panel level
                _lstTreeFilters = lstTreeFilter;
                _lstLastSelectedFilterValues = lstLastSelectedFilterValues;
                _objWindowsUser = objUser;
                _objDBConnection = objDBConnection;
                _objSSWorkbook = objSSWorkbook;
                _SQLPassword = SQLPassword;
                _RefreshImportDataWhenWorkbookIsOpened = RefreshImportDataWhenWorkbookIsOpened;
                _IsDocumentOpening = IsDocumentOpening;
                _enableMultiSelectTreeFilters = IsMultiSelectFiltersEnabled;
                _documentUserMode = documentUserMode;
                _currentSheetDesignerFiltersSettings = currentSheetDesignerFiltersSettings;
                _bRefreshDataForAllSheets = bRefreshDataForAllSheets;

                // The worker handlers are attached on each call and detached when the run
                // completes or is cancelled, so a finished load leaves no subscription behind.
                ShowWaitCursor();
                _objBackgroundWorker.DoWork += GetFilterData_DoWork;
                _objBackgroundWorker.RunWorkerCompleted += GetFilterData_RunWorkerCompleted;
                _objBackgroundWorker.RunWorkerAsync();

            }
             catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Called once the host has finished setting up the panel. It shows the set-up hint only in
        /// design mode, with no filters and a wide panel, then clears the initialising flag so
        /// width changes reach OnUserPanelWidthChanged.
        /// </summary>
        public void TreeFilterHasBeenInitialized()
        {
            try
            {
                // Do not display this message when there is no panel width
                if (!_lstTreeFilters.Any() && _documentUserMode == SSDocumentMode.DesignMode && !_isSmallSize)
                {
                    lblAddTreeFilters.Visible = true;
                    linkReadMore.Visible = true;
                }
                else
                {
                    lblAddTreeFilters.Visible = false;
                    linkReadMore.Visible = false;
                }
             _isFilterPanelBeeingInitialized = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Enables or disables both buttons together. The method does nothing while the control is
        /// being disposed, and each property is written only when its value differs.
        /// </summary>
        public void SetSaveRefreshEnabledState(bool enableddState)
        {
            try
            {
                if (this.Disposing) return;

                if (btnRefresh.Enabled != enableddState)
                {
                    btnRefresh.Enabled = enableddState;
                }
                if (btnSave.Enabled != enableddState)
                {
                    btnSave.Enabled = enableddState;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Redraws the tree for the active sheet from the cached filter rows, with no database
        /// call; it relies on a completed load having filled _lstTreeFiltersItems.
        /// </summary>
        public void ShowTreeFiltersInUseByWorksheet(SSWorkbook objSSWorkbook)
        {
            try
            {
                var currentSheetManagedSheetName = objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                var currentSheetDesignerFiltersSettings = new List<SSDesignerFilter>();

                // An empty static name (a sheet that is not managed) or a sheet without designer
                // filter settings leaves the settings list empty.
                if (currentSheetManagedSheetName != "")
                {
                    var currentSheetDesignerSetting = objSSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == currentSheetManagedSheetName);
                    if (currentSheetDesignerSetting != null)
                    {
                        if (currentSheetDesignerSetting.lstFilterSettings != null)
                        {
                            currentSheetDesignerFiltersSettings = currentSheetDesignerSetting.lstFilterSettings;
                        }

                    }
                }
                _documentUserMode = objSSWorkbook.objDocumentUserMode;
                _currentSheetDesignerFiltersSettings = currentSheetDesignerFiltersSettings;
                // The tree must be rebuilt before selections are restored, because restoring looks
                // up nodes by name in the new tree.
                PopulateTreeFilterItems(currentSheetManagedSheetName);
                SelectPreviousOrDefaultFilterItems();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurredShowingTreeFilters);
            }
        }

        /// <summary>
        /// Shows the hint only when asked to, when the panel is wide and when the document is in
        /// design mode with an empty tree; if only the tree is non-empty, visibility is left as it
        /// is. Every other case hides the hint. The mode is stored in both cases.
        /// </summary>
        public void ShowInfoText(bool show, SSDocumentMode documentMode)
        {
            _documentUserMode = documentMode;

            // Do not display this message when there is no panel width or when server-side
            if (show == true && !_isSmallSize && documentMode == SSDocumentMode.DesignMode)
            {
                if (tvFilters.Nodes.Count == 0)
                {
                    lblAddTreeFilters.Visible = true;
                    linkReadMore.Visible = true;
                }
            }
            else
            {
                lblAddTreeFilters.Visible = false;
                linkReadMore.Visible = false;
            }

        }

        /// <summary>
        /// Raised when the panel's visibility is set for a workbook; keeps that workbook for later
        /// script lookups and rebuilds the script links.
        /// </summary>
        public void OnImportFilterPanelVisibilitySet(object sender, SSWorkbook.UserExecutableScriptsEventArgs e)
        {
            _objSSWorkbook = e.SSWorkbook;
            PopulateUserExecutableButtons();
        }

        /// <summary>
        /// Rebuilds the script links for the newly active sheet.
        /// </summary>
        public void OnSheetActivated(object sender)
        {
            PopulateUserExecutableButtons();
        }


        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Lists the enabled user-executable scripts that name the active sheet or run for all
        /// sheets, adds one link label for each, and sizes the panel to fit them. Does nothing
        /// until a workbook has been supplied.
        /// </summary>
        private void PopulateUserExecutableButtons()
        {
            try
            {
                if (_objSSWorkbook != null)
                {

                    var activeStaticSheetName = _objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                    var dataProcessingScripts = _objSSWorkbook.objPersistedDocSettings.DataProcessingScripts.Where(dps => ((dps.IsEnabled == true) && (dps.ScriptType == DataProcessingScriptType.USER_EXECUTABLE) && (dps.lstSheetsToExecute.Contains(activeStaticSheetName) || (dps.ExecuteForAllSheets)))).ToList();

                    if (dataProcessingScripts.Any())
                    {
                        flpUserExecutableScriptsButtons.Controls.Clear();

                        int count = 0;
                        dataProcessingScripts.ToList().ForEach(dps =>
                        {
                            LinkLabel linkLabel = AddinUtilities.CreateLinkLabel(dps.Name, "Microsoft Sans Serif", 8.25F, true);
                            linkLabel.Margin = new Padding(0, 0, 0, 0);
                            linkLabel.LinkClicked += DynamicLinkLabel_LinkClicked;
                            flpUserExecutableScriptsButtons.Controls.Add(linkLabel);

                            ++count;
                        });

                        // Each row counts as the first label's height plus 6 pixels. Up to 10
                        // scripts the panel fits them all; beyond that it stays at 10 rows and
                        // scrolls. With 13-pixel labels, 3 scripts give 57 pixels and 12 give 190.
                        if (dataProcessingScripts.Count > 10)
                        {
                            flpUserExecutableScriptsButtons.AutoScroll = true;
                            flpUserExecutableScriptsButtons.Height = (flpUserExecutableScriptsButtons.Controls[0].Height + 6) * 10;
                        }
                        else
                        {
                            flpUserExecutableScriptsButtons.AutoScroll = false;
                            flpUserExecutableScriptsButtons.Height = (flpUserExecutableScriptsButtons.Controls[0].Height + 6) * count;
                        }
                    }
                    else
                    {
                        // With no matching script the panel collapses to zero height.
                        flpUserExecutableScriptsButtons.Controls.Clear();
                        flpUserExecutableScriptsButtons.Height = 0;
                    }

                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurredPopulatingDataProcessingScripts);
            }
        }


        /// <summary>
        /// Rebuilds the single-select value of every filter from the tree: each filter's top node
        /// is found by Name, its Checked leaf is read, and the result is stored through
        /// UpdateLastSelectedFilterValue. Filters with no top node in the tree are left untouched.
        /// </summary>
        private void GetSelectedItemsForSingleSelect()
        {
            try
            {
                foreach (var objFilter in _lstTreeFilters)
                {
                    var strFilterText = "";
                    var strFilterValue = "";
                    var objSSFilterRowGroups = new List<List<SSFilterRowGroup>>();

                    //Find the top level node
                    TreeNode[] nodes = tvFilters.Nodes.Find(objFilter.FilterName, false);

                    var objFilterTopNode = nodes.FirstOrDefault();

                    if (objFilterTopNode != null)
                    {
                        GetSingleSelectionFilterValue(objFilterTopNode, ref strFilterText, ref strFilterValue, ref objSSFilterRowGroups);

                        //Store the last selected filter value
                        UpdateLastSelectedFilterValue(objFilter.FilterName, strFilterText, strFilterValue, objSSFilterRowGroups);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurredGettingSelectedFilterValues);
            }
        }

        /// <summary>
        /// Multi-select counterpart: collects all Checked leaves of each filter into delimited
        /// strings, with one group list per leaf, before storing them.
        /// </summary>
        private void GetSelectedItemsForMultiSelect()
        {
            try
            {
                foreach (var objFilter in _lstTreeFilters)
                {
                    var strFilterText = "";
                    var strFilterValue = "";
                    var objSSFilterRowGroups = new List<List<SSFilterRowGroup>>();

                    //Find the top level node
                    var nodes = tvFilters.Nodes.Find(objFilter.FilterName, false);

                    var objFilterTopNode = nodes.FirstOrDefault();

                    if (objFilterTopNode != null)
                    {
                        GetMultiSelectionFilterValues(objFilterTopNode, ref strFilterText, ref strFilterValue, ref objSSFilterRowGroups);

                        //Remove the leading delimiting characters of the multi-select filter
                        if (strFilterText.Length > 0)
                        {
                            strFilterText = strFilterText.Remove(0, 2);
                            strFilterValue = strFilterValue.Remove(0, 2);
                        }

                        //Store the last selected filter value
                        UpdateLastSelectedFilterValue(objFilter.FilterName, strFilterText, strFilterValue, objSSFilterRowGroups);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurredGettingSelectedFilterValues);
            }
        }

        /// <summary>
        /// Keeps at most one entry per filter in each list, provided that holds on entry. A
        /// non-empty new value moves the current value, if any, into the previous list and
        /// overwrites it in place; a first value drops any stale previous entry. An empty value
        /// moves the current value to the previous list and removes it. Example: current
        /// Region=North, new South gives previous North and current South.
        /// </summary>
        private void UpdateLastSelectedFilterValue(string filterName, string filterText, string filterValue, List<List<SSFilterRowGroup>> objSSFilterRowGroups)
        {
            var objLastSelectedFilterValue = _lstLastSelectedFilterValues.FirstOrDefault(x => x.FilterName == filterName);
            var objPreviousSelectedFilterValue = _lstPreviouslySelectedFilterValues.FirstOrDefault(x => x.FilterName == filterName);

            // The text and the value must both be non-empty to count as a selection; otherwise the
            // filter is treated as cleared.
            if (filterText.Length > 0 && filterValue.Length > 0)
            {
                if (objLastSelectedFilterValue == null)
                {
                    if (objPreviousSelectedFilterValue != null)
                    {
                        _lstPreviouslySelectedFilterValues.Remove(objPreviousSelectedFilterValue);
                    }
                    _lstLastSelectedFilterValues.Add(new SSFilterSelectedValue() { FilterName = filterName, FilterTexts = filterText, FilterValues = filterValue, FilterRowGroups = objSSFilterRowGroups });
                }
                else
                {
                    if (objPreviousSelectedFilterValue != null)
                    {
                        _lstPreviouslySelectedFilterValues.Remove(objPreviousSelectedFilterValue);
                    }
                    // The previous entry is a new object holding the old field values, because the
                    // current object is overwritten in place on the next lines.
                    _lstPreviouslySelectedFilterValues.Add(new SSFilterSelectedValue() { FilterName = filterName, FilterTexts = objLastSelectedFilterValue.FilterTexts, FilterValues = objLastSelectedFilterValue.FilterValues, FilterRowGroups = objLastSelectedFilterValue.FilterRowGroups });
                    objLastSelectedFilterValue.FilterTexts = filterText;
                    objLastSelectedFilterValue.FilterValues = filterValue;
                    objLastSelectedFilterValue.FilterRowGroups = objSSFilterRowGroups;
                }

            }
            else
            {
                if (objLastSelectedFilterValue != null)
                {
                    if (objPreviousSelectedFilterValue != null)
                    {
                        _lstPreviouslySelectedFilterValues.Remove(objPreviousSelectedFilterValue);
                    }
                    _lstPreviouslySelectedFilterValues.Add(new SSFilterSelectedValue() { FilterName = filterName, FilterTexts = objLastSelectedFilterValue.FilterTexts, FilterValues = objLastSelectedFilterValue.FilterValues, FilterRowGroups = objLastSelectedFilterValue.FilterRowGroups });
                    _lstLastSelectedFilterValues.Remove(objLastSelectedFilterValue);
                }
            }
        }

        /// <summary>
        /// Scans a filter's rows and warns at the first conflict, returning true: the same Text
        /// with a different Value, or the same group number and group text with a different group
        /// value. Repeated pairs with equal values pass; e.g. rows North/1 and North/2 warn, while
        /// North/1 twice does not.
        /// </summary>
        private bool ShowTextCodeDifferenceWarning(SSFilterRows objFilterData)
        {
            var lstCompare = new Dictionary<string, string>();
            var lstGroupCompare = new Dictionary<Tuple<int, string>, string>();

            foreach (var objFilterRow in objFilterData.FilterRows)
            {
                if (lstCompare.ContainsKey(objFilterRow.Text))
                {
                    if (lstCompare[objFilterRow.Text] != objFilterRow.Value)
                    {
                        AddinUtilities.ShowWarningMsg(Resources.uMsgFiltersUsingSameTextAndDifferentCodeFoundBegin + objFilterData.FilterName + Resources.uMsgFiltersUsingSameTextAndDifferentCodeFoundEnd + objFilterRow.Text + Resources.uMsgFiltersUsingSameTextAndDifferentCodeFoundEnd1);
                        return true;
                    }
                }
                else
                {
                    lstCompare.Add(objFilterRow.Text, objFilterRow.Value);
                }

                //Compare Filter Group differences
                foreach (var objFilterRowGroup in objFilterRow.Groups)
                {
                    if (lstGroupCompare.ContainsKey(Tuple.Create(objFilterRowGroup.GroupNumber, objFilterRowGroup.GroupText)))
                    {
                        if (lstGroupCompare[Tuple.Create(objFilterRowGroup.GroupNumber, objFilterRowGroup.GroupText)] != objFilterRowGroup.GroupValue)
                        {
                            AddinUtilities.ShowWarningMsg(Resources.uMsgFiltersUsingSameTextAndDifferentCodeFoundBegin + objFilterData.FilterName + Resources.uMsgFiltersUsingSameTextAndDifferentCodeFoundEnd + objFilterRow.Text + Resources.uMsgFiltersUsingSameTextAndDifferentCodeFoundEnd1);
                            return true;
                        }
                    }
                    else
                    {
                        lstGroupCompare.Add(Tuple.Create(objFilterRowGroup.GroupNumber, objFilterRowGroup.GroupText), objFilterRowGroup.GroupValue);
                    }
                }

            }

            return false;
        }



        /// <summary>
        /// Builds the subtree of one filter: group nodes nested by group number, with each row's
        /// leaf under its highest-numbered group. A row without groups becomes a leaf directly
        /// under the filter. Leaves carry the row Value as Name, the key used by Nodes.Find, and
        /// the row's group list as Tag, which the selection readers cast back.
        /// </summary>
        private TreeNode[] CreateGroupNodes(List<SSFilterRow> filterRows)
        {
            List<TreeNode> lstGroupNodes = new List<TreeNode>();
            var nodeCollection = new Dictionary<Tuple<int, string, string>, TreeNode>();

            foreach (var filterRow in filterRows)
            {
                // Groups are visited in ascending number, so a parent group's node always exists
                // before its child looks it up in nodeCollection.
                foreach (var group in filterRow.Groups.OrderBy(x => x.GroupNumber))
                {
                    var parentGroup = filterRow.Groups.Where(x => x.GroupNumber == (group.GroupNumber - 1)).FirstOrDefault();

                    var fullPathParentGroups = filterRow.Groups.Where(x => x.GroupNumber < group.GroupNumber);

                    string groupPath = null;
                    if (fullPathParentGroups.Any())
                    {
                        // The key includes the path of all lower-numbered groups, so the same
                        // group text under different parents gives separate nodes. Example: groups
                        // 1:Europe and 2:Nordic give keys (1, Europe, null) and (2, Nordic,
                        // "1:Europe").
                        groupPath = string.Join("-", fullPathParentGroups.Select(x => x.GroupNumber + ":" + x.GroupText));
                    }

                    var nodeKey = Tuple.Create(group.GroupNumber, group.GroupText, groupPath);

                    if (!nodeCollection.ContainsKey(nodeKey))
                    {
                        var groupNode = new TreeNode(group.GroupText);

                        if (group.GroupExpanded) groupNode.Expand();

                        nodeCollection.Add(nodeKey, groupNode);

                        // Only the group numbered one less counts as the parent; a group with no
                        // such group in its row is placed at the top of the subtree.
                        if (parentGroup == null)
                        {
                            lstGroupNodes.Add(groupNode);
                        }
                        else
                        {
                            // The parent's key is rebuilt the same way, from the groups numbered
                            // below the parent.
                            var fullPathParentGroups2 = filterRow.Groups.Where(x => x.GroupNumber < parentGroup.GroupNumber);
                            string groupPath2 = null;
                            if (fullPathParentGroups2.Any())
                            {
                                groupPath2 = string.Join("-", fullPathParentGroups2.Select(x => x.GroupNumber + ":" + x.GroupText));
                            }

                            var parentNodeKey = Tuple.Create(parentGroup.GroupNumber, parentGroup.GroupText, groupPath2);

                            nodeCollection[parentNodeKey].Nodes.Add(groupNode);
                        }
                    }
                }

                //Create the tree filter element in correct groups
                var objFilterRowTreeNode = new TreeNode(filterRow.Text) { Name = filterRow.Value, Tag = filterRow.Groups };

                if (filterRow.Groups.Count == 0)
                {
                    lstGroupNodes.Add(objFilterRowTreeNode);
                }
                else
                {
                    // The leaf goes under the node of the highest-numbered group, found with the
                    // same key scheme; with the groups above, a row Oslo ends up under Europe >
                    // Nordic.
                    var lastgroup = filterRow.Groups.OrderBy(x => x.GroupNumber).Last();

                    var fullPathParentGroups = filterRow.Groups.Where(x => x.GroupNumber < lastgroup.GroupNumber);

                    string groupPath = null;
                    if (fullPathParentGroups.Any())
                    {
                        groupPath = string.Join("-", fullPathParentGroups.Select(x => x.GroupNumber + ":" + x.GroupText));
                    }

                    nodeCollection[Tuple.Create(lastgroup.GroupNumber, lastgroup.GroupText, groupPath)].Nodes.Add(objFilterRowTreeNode);
                }
            }

            return lstGroupNodes.ToArray();
        }



        /// <summary>
        /// Rebuilds the top-level filter nodes for the active sheet, keeping unchanged nodes, and
        /// so their state, where it can. Design mode shows every filter and other modes show only
        /// those the sheet uses; each top node's Tag records whether the sheet uses it, which later
        /// decides the gray colouring.
        /// </summary>
        private void PopulateTreeFilterItems(string currentSheetManagedSheetName)
        {
            try
            {
                var objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                //Filters used by worksheet's parameter
                var filtersUsedByWorksheet = _lstTreeFilters.GetFiltersUsedByWorksheet(objSSWorkbook.objPersistedDocSettings, currentSheetManagedSheetName);
                

                // Filters used by this worksheet and by the other worksheets
                var filtersUsedByInvisibleWorksheets = filtersUsedByWorksheet.ToList();
                foreach (var managedSheetName in objSSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.Where(x => x.ManagedSheetName != currentSheetManagedSheetName).Select(x=>x.ManagedSheetName))
                    foreach (var objFilter in _lstTreeFilters.GetFiltersUsedByWorksheet(objSSWorkbook.objPersistedDocSettings, managedSheetName))
                        if (!filtersUsedByInvisibleWorksheets.Contains(objFilter))
                            filtersUsedByInvisibleWorksheets.Add(objFilter);
                
                //Filters to be displayed in Filter Selection pane
                var filtersToDisplay = _documentUserMode != SSDocumentMode.DesignMode ? filtersUsedByWorksheet : _lstTreeFilters;

                // Do not display this message when there is no panel width
                if (_documentUserMode == SSDocumentMode.DesignMode && !filtersToDisplay.Any() && !_isSmallSize)
                {
                    lblAddTreeFilters.Visible = true;
                    linkReadMore.Visible = true;
                }
                else
                {
                    lblAddTreeFilters.Visible = false;
                    linkReadMore.Visible = false;
                }

                var lstTreeNodes = new List<TreeNode>();
                var lstTreeNodesToRemove = new List<TreeNode>();
                var nodeInsertOrRemoveOffset = 0;

                foreach (var objTreeFilter in filtersToDisplay.OrderBy(x => x.FilterOrder))
                {
                    // Check if there is data for the filter:

                    var objFilterRows = _lstTreeFiltersItems.Find(x => x.FilterName == objTreeFilter.FilterName);

                    // A filter without loaded rows shows an error and ends the rebuild before the
                    // tree is touched, so the old nodes stay in place.
                    if (objFilterRows == null)
                    {
                        MessageBox.Show(Resources.uMsgNoDataReceivedForFilter, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Create a top level filter node:

                    var objTreeFilterTopLevelNode = new TreeNode(objTreeFilter.FilterName);
                    objTreeFilterTopLevelNode.Name = objTreeFilter.FilterName;
                    
                    // Tag true marks filters the active sheet uses; nodes tagged false are painted
                    // gray and cannot be clicked or checked.
                    if (filtersUsedByWorksheet.Contains(objTreeFilter))
                    {
                        objTreeFilterTopLevelNode.Tag = true;
                    }
                    else
                    {
                        objTreeFilterTopLevelNode.Tag = false;
                    }

                    // Create the rest filter nodes:

                    var lstGroupNodes = CreateGroupNodes(objFilterRows.FilterRows);

                    // Add the filter nodes to the top level node:

                    objTreeFilterTopLevelNode.Nodes.AddRange(lstGroupNodes);

                    // Expand the node if expanded
                    if (objTreeFilter.IsExpanded)
                    {
                        objTreeFilterTopLevelNode.Expand();
                    }

                    // Remove or replace old top level tree nodes (if they exist):

                    if (tvFilters.Nodes.Count > nodeInsertOrRemoveOffset)
                    {
                        if (lstTreeNodes.Count > 0 || lstTreeNodesToRemove.Count > 0)
                        {
                            lstTreeNodesToRemove.Add(tvFilters.Nodes[nodeInsertOrRemoveOffset]);
                            lstTreeNodes.Add(objTreeFilterTopLevelNode);
                        }
                        else if (tvFilters.CheckBoxes != _enableMultiSelectTreeFilters)
                        {
                            lstTreeNodesToRemove.Add(tvFilters.Nodes[nodeInsertOrRemoveOffset]);
                            lstTreeNodes.Add(objTreeFilterTopLevelNode);
                        }
                        else
                        {
                            if (!objTreeFilterTopLevelNode.IsEqualTo(tvFilters.Nodes[nodeInsertOrRemoveOffset]))
                            {
                                lstTreeNodesToRemove.Add(tvFilters.Nodes[nodeInsertOrRemoveOffset]);
                                lstTreeNodes.Add(objTreeFilterTopLevelNode);
                            }
                        }
                    }
                    else
                    {
                        lstTreeNodes.Add(objTreeFilterTopLevelNode);
                    }

                    // Manipulating node insert or remove offset indexes since there can be unused filters on the document level

                    nodeInsertOrRemoveOffset++;
                }

                // Removing leftover nodes since they are placed before nodes we will insert

                if (tvFilters.Nodes.Count > nodeInsertOrRemoveOffset)
                {
                    // Old nodes past the last displayed filter are removed as well; there are such
                    // nodes when the sheet now shows fewer filters than before.
                    for (var i = nodeInsertOrRemoveOffset; i < tvFilters.Nodes.Count; i++)
                    {
                        lstTreeNodesToRemove.Add(tvFilters.Nodes[i]);
                    }
                }

                tvFilters.BeginUpdate();
                if (tvFilters.Nodes.Count > 0 && lstTreeNodesToRemove.Count > 0)
                {
                    // When every node has to go, a single Clear takes the place of the per-node
                    // removals.
                    if (lstTreeNodesToRemove.Count == tvFilters.Nodes.Count) 
                    {
                        tvFilters.Nodes.Clear();
                    }
                    else 
                    {
                        foreach (var objTreeNode in lstTreeNodesToRemove)
                        {
                            tvFilters.Nodes.Remove(objTreeNode);
                        }
                    }
                }

                // Both checkbox settings follow the multi-select flag and are written only when
                // they differ.
                if (tvFilters.CheckBoxes != _enableMultiSelectTreeFilters)
                {
                    tvFilters.CheckBoxes = _enableMultiSelectTreeFilters;
                }
                if (tvFilters.CheckBoxesTriState != _enableMultiSelectTreeFilters)
                {
                    tvFilters.CheckBoxesTriState = _enableMultiSelectTreeFilters;

                }

                // Inserting new filter tree elements

                if (lstTreeNodes.Count > 0)
                {
                    tvFilters.Refresh();

                    tvFilters.Nodes.AddRange(lstTreeNodes.ToArray());
                }

                tvFilters.EndUpdate();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Restores selections into the newly built tree. Single-select drops stored values that no
        /// longer exist, adds first-row defaults where configured, paints the filter subtrees, then
        /// checks and highlights each stored leaf. Multi-select checks every stored leaf per filter
        /// and paints the subtrees. Each path sets its own code-update flag so the tree handlers
        /// stay silent.
        /// </summary>
        private void SelectPreviousOrDefaultFilterItems()
        {
            try
            {
                // If single filter selection

                if (!_enableMultiSelectTreeFilters)
                {
                    var lstSelectedFiltersToDelete = new List<string>();

                    // Names are collected and removed after the loop, because the list cannot
                    // change while it is being enumerated. A value is dropped when its filter has
                    // no loaded rows or its leaf is gone; a filter without a top node in the tree
                    // keeps its value.
                    foreach (var selectedFilter in _lstLastSelectedFilterValues)
                    {
                        if (_lstTreeFiltersItems.Find(x => x.FilterName == selectedFilter.FilterName) == null)
                        {
                            lstSelectedFiltersToDelete.Add(selectedFilter.FilterName);
                            continue;
                        }

                        var objFilterTopNode = tvFilters.Nodes.Find(selectedFilter.FilterName, false).FirstOrDefault();

                        if (objFilterTopNode == null) continue;

                        var objFilterValue = FindLastSelectedFilterNode(selectedFilter.FilterValues, objFilterTopNode, selectedFilter);

                        if (objFilterValue == null)
                        {
                            lstSelectedFiltersToDelete.Add(selectedFilter.FilterName);
                        }
                    }

                    _lstLastSelectedFilterValues.RemoveAll(x => lstSelectedFiltersToDelete.Contains(x.FilterName));

                    // Defaults are added in FilterOrder: a filter marked
                    // SelectFirstItemAsDefaultSelection that has no stored value and at least one
                    // row gets its first row, with that row's groups as its only group list.
                    foreach (var objTreeFilter in _lstTreeFilters.OrderBy(x => x.FilterOrder))
                    {
                        if (objTreeFilter.SelectFirstItemAsDefaultSelection == false) continue;

                        if (_lstLastSelectedFilterValues.Find(x => x.FilterName == objTreeFilter.FilterName) != null) continue;

                        if (_lstTreeFiltersItems.Find(x => x.FilterName == objTreeFilter.FilterName).FilterRows.Count == 0) continue;

                        var objFilterRow = _lstTreeFiltersItems.Find(x => x.FilterName == objTreeFilter.FilterName).FilterRows.First();

                        _lstLastSelectedFilterValues.Add(new SSFilterSelectedValue() { FilterName = objTreeFilter.FilterName, FilterTexts = objFilterRow.Text, FilterValues = objFilterRow.Value, FilterRowGroups = new List<List<SSFilterRowGroup>> { objFilterRow.Groups } });
                    }

                    // Top nodes are repainted before any highlight is set, because
                    // ClearNodeTreeColor resets the whole subtree and would wipe out a highlight
                    // set earlier.
                    foreach (TreeNode faultyNode in tvFilters.Nodes)
                    {
                        if ((faultyNode.Tag != null && ((faultyNode.Tag as bool?) == false)))
                        {
                            SetNodeTreeColor(faultyNode, faultyNode.BackColor, Color.Gray);
                        }
                        else
                        {
                            ClearNodeTreeColor(faultyNode);
                        }
                    }

                    foreach (var objSelectedFilterValue in _lstLastSelectedFilterValues)
                    {

                        if (_lstTreeFilters.Count(x => x.FilterName == objSelectedFilterValue.FilterName) != 0)
                        {
                            var objFilterTopNode = tvFilters.Nodes.Find(objSelectedFilterValue.FilterName, false).FirstOrDefault();

                            if (objFilterTopNode != null)
                            {
                                // The top node is Checked as well, so the all-checked test in
                                // tvFilters_NodeMouseClick sees this filter as having a value.
                                _filterSelectionUpdatedFromCode = true;
                                tvFilters.BeginUpdate();
                                objFilterTopNode.Checked = true;
                                var objFilterValue = FindLastSelectedFilterNode(objSelectedFilterValue.FilterValues, objFilterTopNode, objSelectedFilterValue);
                                // Only a leaf is marked; a match that still has children is left
                                // plain.
                                if (objFilterValue != null && objFilterValue.Nodes.Count == 0)
                                {
                                    objFilterValue.Checked = true;
                                    var objTreeFilter = _lstTreeFilters.Find(x => x.FilterName == objSelectedFilterValue.FilterName);
                                    if (objTreeFilter != null)
                                    {
                                        // ExpandNodeTree opens the leaf's ancestors so the
                                        // restored leaf is visible.
                                        if (objTreeFilter.ExpandNodeTreesWithSelections == true)
                                        {
                                            ExpandNodeTree(objFilterValue);
                                        }
                                    }
                                    objFilterValue.ForeColor = Color.White;
                                    objFilterValue.BackColor = Color.FromArgb(160, 210, 0);
                                }

                                tvFilters.EndUpdate();
                                _filterSelectionUpdatedFromCode = false;
                            }
                        }
                    }
                }
                else // If multi-filter selection
                {
                    _filterCheckStateUpdatedFromCode = true;
                    tvFilters.BeginUpdate();
                    foreach (var objSelectedFilterValue in _lstLastSelectedFilterValues)
                    {
                        var objFilterTopNode = tvFilters.Nodes.Find(objSelectedFilterValue.FilterName, false).FirstOrDefault();
                        var objTreeFilter = _lstTreeFilters.Find(x => x.FilterName == objSelectedFilterValue.FilterName);

                        if (objFilterTopNode == null) continue;

                        // Values are split on the backslash. The position of each part, found with
                        // IndexOf (which returns the first match), selects the group list passed
                        // to FindLastSelectedFilterNode, and the part's first character is dropped
                        // before it is used as a node Name.
                        var selectedFilterValues = objSelectedFilterValue.FilterValues.Split('\\').ToList();
                        var selectedFilterTexts = objSelectedFilterValue.FilterTexts.Split('\\').ToList();

                        foreach (var objFilterValueString in selectedFilterValues)
                        {
                            var filterText = selectedFilterTexts[selectedFilterValues.IndexOf(objFilterValueString)];
                            var filterValue = objFilterValueString.Substring(1, objFilterValueString.Length - 1);
                            var objFilterNode = FindLastSelectedFilterNode(filterValue, objFilterTopNode, objSelectedFilterValue, selectedFilterValues.IndexOf(objFilterValueString));

                            if (objFilterNode != null && objFilterNode.Nodes.Count == 0)
                            {
                                objFilterNode.Checked = true;
                                if (objTreeFilter != null && objTreeFilter.ExpandNodeTreesWithSelections == true)
                                {
                                    ExpandNodeTree(objFilterNode);
                                }
                            }
                        }
                    }

                    // Unlike the single-select path, the repaint comes after the checks, since no
                    // highlight colours are set here that it could wipe out.
                    foreach (TreeNode faultyNode in tvFilters.Nodes)
                    {
                        if ((faultyNode.Tag != null && ((faultyNode.Tag as bool?) == false)))
                        {
                            SetNodeTreeColor(faultyNode, faultyNode.BackColor, Color.Gray);
                        }
                        else
                        {
                            ClearNodeTreeColor(faultyNode);
                        }
                    }

                    tvFilters.EndUpdate();
                    _filterCheckStateUpdatedFromCode = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }



        /// <summary>
        /// Finds the leaf for a stored value under one filter's top node. A unique Name match is
        /// returned as it is. With several matches, the leaf must sit at depth group count + 1, and
        /// its ancestors' texts, from the nearest up, must equal the stored groups in descending
        /// number. Example: groups 1:Europe and 2:Nordic need level 3, with parent Nordic and
        /// grandparent Europe.
        /// </summary>
        private TreeNode FindLastSelectedFilterNode(string strFilterValue, TreeNode objCurrentFilterTopNode, SSFilterSelectedValue objSelectedFilterValue, int filterRowGroupIndex = 0)    
        {
            var findNodes = objCurrentFilterTopNode.Nodes.Find(strFilterValue, true);

            if (findNodes.Length == 0) return null;

            if (findNodes.Length == 1) return findNodes[0];

            foreach (var findNode in findNodes)
            {
                var checkInLevel = 0;

                // Without a group list for the given index, the expected level stays 0, which no
                // node below the top node has, so no candidate matches and the result is null.
                if (objSelectedFilterValue.FilterRowGroups != null 
                    && objSelectedFilterValue.FilterRowGroups.Count > filterRowGroupIndex)
                {
                    checkInLevel = objSelectedFilterValue.FilterRowGroups[filterRowGroupIndex].Count + 1;
                }

                if (findNode.Nodes.Count == 0 
                    && findNode.Level == checkInLevel
                    && objSelectedFilterValue.FilterRowGroups != null 
                    && objSelectedFilterValue.FilterRowGroups.Count > filterRowGroupIndex)
                {
                    var allGroupsMatched = true;

                    var parentNode = findNode;

                    foreach (var group in objSelectedFilterValue.FilterRowGroups[filterRowGroupIndex].OrderByDescending(x => x.GroupNumber))
                    {
                        if (parentNode.Parent.Text != group.GroupText)
                        {
                            allGroupsMatched = false;
                            break;
                        }

                        allGroupsMatched = true;

                        parentNode = parentNode.Parent;
                    }

                    if (allGroupsMatched)
                    {
                        return findNode;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Sets the wait cursor on this control. When called from another thread, the call is
        /// posted to the control's thread with BeginInvoke, so the change may appear later.
        /// </summary>
        private void ShowWaitCursor()
        {
            try
            {
              if (InvokeRequired)
              {
                this.BeginInvoke((MethodInvoker)delegate { ShowWaitCursor(); });
              }
              else
              {
                this.Cursor = Cursors.WaitCursor;
              }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Counterpart of ShowWaitCursor; restores the default cursor in the same way.
        /// </summary>
        private void HideWaitCursor()
        {
            try
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)delegate { HideWaitCursor(); });
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Depth-first walk over Checked children. Each leaf below the top node appends its text
        /// and Name, each wrapped in backslashes, and adds its Tag group list.
        /// </summary>
        private void GetMultiSelectionFilterValues(TreeNode objFilterParentNode, ref string strFilterText, ref string strFilterValue, ref List<List<SSFilterRowGroup>> objSSFilterRowGroups)
        {
            try
            {

                // A leaf below the filter's top node is a value; the top node of a filter without values is none.
                if (objFilterParentNode.Nodes.Count == 0 && objFilterParentNode.Parent != null)
                {
                    // Backslashes inside the text and Name are removed so that the separator stays
                    // unambiguous when SelectPreviousOrDefaultFilterItems splits on it.
                    strFilterText = strFilterText + @"\" + objFilterParentNode.Text.Replace(@"\", string.Empty) + @"\";
                    strFilterValue = strFilterValue + @"\" + objFilterParentNode.Name.Replace(@"\", string.Empty) + @"\";
                    objSSFilterRowGroups.Add((List<SSFilterRowGroup>)objFilterParentNode.Tag);
                }
                else
                {
                    foreach (TreeNode objNode in objFilterParentNode.Nodes)
                    {
                        if (objNode.Checked)
                        {
                            GetMultiSelectionFilterValues(objNode, ref strFilterText, ref strFilterValue, ref objSSFilterRowGroups);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Single-select walk: descends through Checked children and appends the text and Name of
        /// each leaf it reaches with no separator, so one Checked path per filter yields one value.
        /// Unlike the multi-select walk, a top node without children counts as a leaf.
        /// </summary>
        private void GetSingleSelectionFilterValue(TreeNode objFilterParentNode, ref string strFilterText, ref string strFilterValue, ref List<List<SSFilterRowGroup>> objSSFilterRowGroups)
        {
            try
            {

                if (objFilterParentNode.Nodes.Count == 0)
                {
                    strFilterText = strFilterText + objFilterParentNode.Text;
                    strFilterValue = strFilterValue + objFilterParentNode.Name;
                    objSSFilterRowGroups.Add((List<SSFilterRowGroup>)objFilterParentNode.Tag);
                }
                else
                {
                    foreach (TreeNode objNode in objFilterParentNode.Nodes)
                    {
                        if (objNode.Checked)
                        {
                            GetSingleSelectionFilterValue(objNode, ref strFilterText, ref strFilterValue, ref objSSFilterRowGroups);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Climbs Parent links up to level 0. On error it returns a new detached node instead of
        /// null, so callers can read the result without a null check.
        /// </summary>
        private TreeNode GetFilterTopNode(TreeNode objNode)
        {
            try
            {
                var objTreeNode = objNode;
                while (objTreeNode.Level != 0)
                {
                    objTreeNode = objTreeNode.Parent;
                }
                return objTreeNode;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
                return new TreeNode();
            }
        }

        /// <summary>
        /// Expands every ancestor of the node up to the top level, but not the node itself.
        /// </summary>
        private void ExpandNodeTree(TreeNode objNode)
        {
            try
            {
                var objTreeNode = objNode;
                while (objTreeNode.Level != 0)
                {
                    objTreeNode = objTreeNode.Parent;
                    objTreeNode.Expand();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorExpandingNode);
            }
        }

        /// <summary>
        /// Resets a subtree to the tree's own colours, which also removes the gray that marks a
        /// filter as unusable.
        /// </summary>
        private void ClearNodeTreeColor(TreeNode objNodeToClear)
        {
            SetNodeTreeColor(objNodeToClear, tvFilters.BackColor, tvFilters.ForeColor);
        }

        /// <summary>
        /// Applies the colours to the node and recursively to all its descendants, writing each
        /// property only when it differs. The gray ForeColor set here is what the click, select and
        /// check handlers test to block a filter.
        /// </summary>
        private void SetNodeTreeColor(TreeNode objNodeToSet, Color backColor, Color foreColor)
        {
            try
            {
                if (objNodeToSet.BackColor != backColor)
                {
                    objNodeToSet.BackColor = backColor;
                }

                if (objNodeToSet.ForeColor != foreColor)
                {
                    objNodeToSet.ForeColor = foreColor;
                }

                foreach (TreeNode objListedNode in objNodeToSet.Nodes)
                {
                    SetNodeTreeColor(objListedNode, backColor, foreColor);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Raises the refresh without a filter name, for all filters.
        /// </summary>
        private void RefreshImportData(bool bRefreshDataForAllSheets)
        {
            RefreshImportData(null, bRefreshDataForAllSheets);
        }

        /// <summary>
        /// Raises OnFilterSelectionChanged when there is a subscriber and either a selection exists
        /// or multi-select is on. If the subscriber sets Cancel, the whole current list is replaced
        /// by a copy of the previous-values list. The last multi-select check is then undone with
        /// the check flag set, so no new event follows, and the tree is reselected from the
        /// restored values.
        /// </summary>
        private void RefreshImportData(string filterName, bool bRefreshDataForAllSheets)
        {
            try
            {
                if (OnFilterSelectionChanged != null && (_lstLastSelectedFilterValues.Count > 0 || _enableMultiSelectTreeFilters))
                {
                    var onFilterSelectionChangedEventArgs = new OnFilterSelectionChangedEventArgs
                    {
                        lstPreviouslySelectedFilterValues = _lstPreviouslySelectedFilterValues,
                        lstSelectedFilterValues = _lstLastSelectedFilterValues,
                        filterName = filterName,
                        bRefreshDataForAllSheets = bRefreshDataForAllSheets
                    };

                    OnFilterSelectionChanged.Invoke(this, onFilterSelectionChangedEventArgs);
                    
                    if (onFilterSelectionChangedEventArgs.Cancel)
                    {
                        _lstLastSelectedFilterValues = onFilterSelectionChangedEventArgs.lstPreviouslySelectedFilterValues.ToList();

                        if (_enableMultiSelectTreeFilters)
                        {
                            _filterCheckStateUpdatedFromCode = true;
                            _lastSelectedMultiSelectNode.Checked = false;
                            _filterCheckStateUpdatedFromCode = false;
                        }
  

                        SelectPreviousOrDefaultFilterItems();
                    }

                      
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccurred);
            }
        }

        /// <summary>
        /// Runs the chosen script on a new worker each time; the handlers detach themselves from
        /// that worker.
        /// </summary>
        private void ExecuteUserExecutableSQLQuery()
        {
            try
            {
                var sqlQueryBackgroundWoker = new BackgroundWorker();
                sqlQueryBackgroundWoker.RunWorkerCompleted += bwRunUserExecutableScript_RunWorkerCompleted;
                sqlQueryBackgroundWoker.DoWork += bwRunUserExecutableScript_DoWork;
                sqlQueryBackgroundWoker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgNoAccessToTheExecuteSQLProcedure);
            }

        }

        /// <summary>
        /// Runs on the worker thread. It gathers cell parameters from every filter's SQL, stopping
        /// at the first parsing error, then loads the rows for all filters in one call. Results
        /// come back through e.Result and through fields the completion handler reads:
        /// _strErrorMsg, _HasMultiLevelFilters and the two public dictionaries.
        /// </summary>
        private void GetFilterData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                var strErrorMsg = "";

                var objCellParameters = new List<CellParameter>();

                foreach (var objFilter in _lstTreeFilters)
                {
                    string strParameterName = "";
                    objCellParameters.AddRange(CellParameter.GetCellParametersInQuery(objFilter.SQLQuery, objFilter.FilterName, ref strErrorMsg));

                    // An error here ends the work with no result; the completion handler then sees
                    // _strErrorMsg and clears the tree.
                    if (strErrorMsg.Length > 0)
                    {
                        _strErrorMsg = strErrorMsg;
                        return;
                    }
                }
                //Populate Filters
                bool usesAdvancedGroupMode = false;
                e.Result = Database.Import.GetFilterValues(_lstTreeFilters, 
                                                                            _lstLastSelectedFilterValues, 
                                                                            objCellParameters,
                                                                            ref usesAdvancedGroupMode,
                                                                            ref _HasImprovedFilterGroups,
                                                                            ref _TreeFilterGroupParameters,
                                                                            ref strErrorMsg, 
                                                                            _objWindowsUser, _objDBConnection, 
                                                                            _objSSWorkbook.SQLPasswordNotSavedInDocument, _objSSWorkbook.objDocumentUserMode, _objSSWorkbook.objPersistedDocSettings);

                _HasMultiLevelFilters = usesAdvancedGroupMode;
                _strErrorMsg = strErrorMsg;
            }
            catch (Exception ex)
            {
                // On an exception the worker handlers are detached and the Excel application state
                // is restored before the message is shown; a timeout gets its own message.
                CancelLoadFilter();
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Resources.uMsgErrorOccuredWhenPopulatingFilters);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg(Resources.uMsgEitherErrorOccurredWhenImportingFilters);
                }
            }
        }

        /// <summary>
        /// Finishes a load on the UI thread. It detaches the handlers and stops with a cleared tree
        /// on error, cancellation or a reported error message, and it requires the advanced-items
        /// feature when the data uses multi-level groups. Otherwise it caches the rows, rebuilds
        /// and reselects the tree for the active sheet and raises the refresh.
        /// </summary>
        private void GetFilterData_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // When raised off the control's thread, the call is posted back with BeginInvoke
                // and handled in the re-entered call.
                if (InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)delegate { GetFilterData_RunWorkerCompleted(sender, e); });
                }
                else
                {
                    _objBackgroundWorker.DoWork -= GetFilterData_DoWork;
                    _objBackgroundWorker.RunWorkerCompleted -= GetFilterData_RunWorkerCompleted;

                    if (e.Error != null || e.Cancelled)
                    {
                        CancelLoadFilter();
                        tvFilters.Nodes.Clear();
                        return;
                    }

                    if (_strErrorMsg.Length > 0)
                    {
                        CancelLoadFilter();
                        tvFilters.Nodes.Clear();
                        AddinUtilities.ShowWarningMsg(_strErrorMsg);
                        _strErrorMsg = "";
                        return;
                    }

                    // Multi-level data without the licence feature stops here with the wait cursor
                    // hidden and no change to the tree.
                    if (_HasMultiLevelFilters)
                    {
                        if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.ADVANCEEDITEMS))
                        {
                            HideWaitCursor();
                            LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.ADVANCEEDITEMS);
                            return;
                        }

                    }

                    _lstTreeFiltersItems = (List<SSFilterRows>)e.Result;

                    var objSheetName = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).objPersistedDocSettings.lstSSManagedSheetNames;
                    string currentSheetManagedSheetName = objSheetName.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                    // Order matters: the tree is built first, _IsDocumentOpening is cleared,
                    // selections are restored into the new nodes, and only then is the refresh
                    // raised with them.
                    PopulateTreeFilterItems(currentSheetManagedSheetName);
                    _IsDocumentOpening = false;
                    SelectPreviousOrDefaultFilterItems();

                    RefreshImportData(_bRefreshDataForAllSheets);
                    // The ribbon's record of a user-run script, set by
                    // bwRunUserExecutableScript_RunWorkerCompleted, is reset after the refresh has
                    // been raised.
                    Globals.Ribbons.BrivaRelRibbon.UserExecutedDataProcessingScript = null;
                    HideWaitCursor();

                }
            }
            catch (Exception ex)
            {
                CancelLoadFilter();
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgOccurredPopulatingDataOnWorksheet);
            }
        }

        /// <summary>
        /// Undoes a load: detaches the worker handlers, switches Excel events and screen updating
        /// back on, restores Excel's default cursor, then restores the panel cursor. It is called
        /// from the worker thread as well as from the UI thread.
        /// </summary>
        private void CancelLoadFilter()
        {
            try
            {
                _objBackgroundWorker.DoWork -= GetFilterData_DoWork;
                _objBackgroundWorker.RunWorkerCompleted -= GetFilterData_RunWorkerCompleted;

                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;
                Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;
                HideWaitCursor();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Resources.uMsgOccuredLoadingFilterData);
            }
        }
        #endregion Private Methods

        #region Background Worker Execute Data Processing Script

        /// <summary>
        /// Runs the chosen script on the worker thread. The SQL is looked up again by name among
        /// enabled scripts. Filter values, the Windows login and the multi-select setting are
        /// inserted, then the cell parameters tagged with Common.PostSaveSQLQueryName, and the
        /// result is executed as a non-query. A failure leaves the full text in e.Result and a
        /// message in _strErrorMsg for the completion handler.
        /// </summary>
        private void bwRunUserExecutableScript_DoWork(System.Object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var strErrorMsg = "";
            try
            {
                var bw = ((BackgroundWorker)sender);
                bw.DoWork -= bwRunUserExecutableScript_DoWork;

                string strQuery = _objSSWorkbook.objPersistedDocSettings.DataProcessingScripts.Single(dps => dps.Name == _dataProcessingScript.Name && dps.IsEnabled).SQLQueryText;
                string strParameterName1 = "";
                var objCellParameters1 = CellParameter.GetCellParametersInQuery(strQuery, Common.PostSaveSQLQueryName, ref strParameterName1);


                if (!ExecuteSQL.ExecuteSQLNonQuery(CellParameter.InsertCellParameterValues(
                    DBUtilities.InsertSQLParameterValues(strQuery, _objSSWorkbook.objPersistedDocSettings.lstSSImportFilters, _objSSWorkbook.objPersistedDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, _objSSWorkbook.objPersistedDocSettings.EnableMultiSelectImportFilter),
                    objCellParameters1.FindAll(x => x.strSQLQyeryName == Common.PostSaveSQLQueryName)),
                    ref strErrorMsg, _objSSWorkbook.objPersistedDocSettings.DatabaseConnection, _objSSWorkbook.SQLPasswordNotSavedInDocument))
                {
                    var strFullErrorMsg = Resources.uMsgExecuteSQLError + _dataProcessingScript.Name + Resources.uMsgExecuteSQLErrorPossibleCause + System.Environment.NewLine + System.Environment.NewLine + Resources.uMsgExecuteSQLErrorDetails + strErrorMsg;
                    e.Result = strFullErrorMsg;

                    // Only a designer session on a document in design mode gets the detailed error
                    // text; other users get the shorter message.
                    if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.Designer && _objSSWorkbook.objDocumentUserMode == SSDocumentMode.DesignMode)
                    {
                        _strErrorMsg = strFullErrorMsg;
                    }
                    else
                    {
                        _strErrorMsg = Resources.uMsgExecuteSQLError + _dataProcessingScript.Name + Resources.uMsgExecuteSQLErrorPossibleCause + System.Environment.NewLine + System.Environment.NewLine + Resources.uMsgExecuteSQLErrorThanks;
                    }

                }
                // When the error text contains the cell-override marker, the text from 26
                // characters past the marker's start up to the message's first line break is
                // logged as the cell value.
                if (strErrorMsg.IndexOf(Resources.uMsgExecuteSQLCellOveride) != -1)
                {
                    var startIndex = strErrorMsg.IndexOf(Resources.uMsgExecuteSQLCellOveride) + 26;
                    var cellValue = strErrorMsg.Substring(startIndex, strErrorMsg.IndexOf("\r\n") - startIndex);
                    LogHandler.LogInfo(Resources.uMsgExecuteSQLCellOverideLog1 + _dataProcessingScript.Name + Resources.uMsgExecuteSQLCellOverideLog2 + cellValue + Resources.uMsgExecuteSQLCellOverideLog3, "");
                }
            }
            catch (Exception ex)
            {
                _strErrorMsg = Resources.uMsgExecuteSQLError + _dataProcessingScript.Name + Resources.uMsgExecuteSQLErrorPossibleCause;
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Completes a script run on the UI thread. On error it logs e.Result, shows _strErrorMsg
        /// and then clears it; on success it hands the script to the ribbon and, if the script asks
        /// for it, starts a full refresh from the database.
        /// </summary>
        private void bwRunUserExecutableScript_RunWorkerCompleted(System.Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                ((BackgroundWorker)sender).RunWorkerCompleted -= bwRunUserExecutableScript_RunWorkerCompleted;

                if (InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)delegate { bwRunUserExecutableScript_RunWorkerCompleted(sender, e); });
                }
                else
                {
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.HandleError(Convert.ToString(e.Result), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                        AddinUtilities.ShowWarningMsg(_strErrorMsg);
                        _strErrorMsg = "";
                    }
                    else
                    {
                        Globals.Ribbons.BrivaRelRibbon.UserExecutedDataProcessingScript = _dataProcessingScript;
                        if (_dataProcessingScript.RefreshDataWhenUserExecutedScript)
                        {
                            Globals.Ribbons.BrivaRelRibbon.RefreshFromDatabase();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The warning is also marshalled to the control's thread when the handler runs on
                // another thread.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                if (InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)delegate { AddinUtilities.ShowWarningMsg(Resources.uMsgNoAccessToTheExecuteSQLProcedureQuestion); });
                }
                else
                {
                    AddinUtilities.ShowWarningMsg(Resources.uMsgNoAccessToTheExecuteSQLProcedureQuestion);
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer component container, which owns the button image list, before the
        /// base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Controls

        /// <summary>
        /// Designer-built layout: a five-row table holds the title label, the filter panel (the
        /// only row that stretches), the script link panel, the logo and the button table. Both
        /// buttons start disabled until SetSaveRefreshEnabledState enables them, and the tree's
        /// click, select and check events are wired here.
        /// </summary>
        private void InitializeComponent()
        {

            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectImportDataFilter));
            lblUserPanelLabel = new System.Windows.Forms.Label();
            BtnImages = new System.Windows.Forms.ImageList(components);
            panelLogo = new System.Windows.Forms.Panel();
            picLogo = new System.Windows.Forms.PictureBox();
            panelFilters = new System.Windows.Forms.Panel();
            linkReadMore = new System.Windows.Forms.LinkLabel();
            lblAddTreeFilters = new System.Windows.Forms.Label();
            tbllayoutUserPanel = new System.Windows.Forms.TableLayoutPanel();
            tbllayoutButtons = new System.Windows.Forms.TableLayoutPanel();
            btnSave = new System.Windows.Forms.Button();
            btnRefresh = new System.Windows.Forms.Button();
            tvFilters = new TriStateTreeView();
            flpUserExecutableScriptsButtons = new System.Windows.Forms.FlowLayoutPanel();
            panelLogo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            panelFilters.SuspendLayout();
            tbllayoutUserPanel.SuspendLayout();
            tbllayoutButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUserPanelLabel
            // 
            lblUserPanelLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblUserPanelLabel.BackColor = System.Drawing.SystemColors.Window;
            lblUserPanelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblUserPanelLabel.ForeColor = System.Drawing.Color.LightGray;
            lblUserPanelLabel.Location = new System.Drawing.Point(-2, 2);
            lblUserPanelLabel.Margin = new System.Windows.Forms.Padding(3);
            lblUserPanelLabel.Name = "lblUserPanelLabel";
            lblUserPanelLabel.Size = new System.Drawing.Size(120, 21);
            lblUserPanelLabel.TabIndex = 8;
            lblUserPanelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BtnImages
            // 
            BtnImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("BtnImages.ImageStream")));
            BtnImages.TransparentColor = System.Drawing.Color.Transparent;
            BtnImages.Images.SetKeyName(0, "BrivaRel-Refresh-Icon.svg.png");
            BtnImages.Images.SetKeyName(1, "BrivaRel-Save-Icon.svg.png");
            // 
            // panelLogo
            // 
            panelLogo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            panelLogo.BackColor = System.Drawing.Color.White;
            panelLogo.Controls.Add(picLogo);
            panelLogo.Location = new System.Drawing.Point(0, 264);
            panelLogo.Margin = new System.Windows.Forms.Padding(3);
            panelLogo.Name = "panelLogo";
            panelLogo.Size = new System.Drawing.Size(178, 33);
            panelLogo.TabIndex = 2;
            // 
            // picLogo
            // 
            picLogo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            picLogo.Image = BrivaRel.Properties.Resources.BrivaRel_Logo_152x33;
            picLogo.Location = new System.Drawing.Point(28, 0);
            picLogo.Margin = new System.Windows.Forms.Padding(3);
            picLogo.Name = "picLogo";
            picLogo.Size = new System.Drawing.Size(150, 33);
            picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            picLogo.TabIndex = 2;
            picLogo.TabStop = false;
            // 
            // panelFilters
            // 
            panelFilters.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            panelFilters.BackColor = System.Drawing.Color.White;
            panelFilters.Controls.Add(linkReadMore);
            panelFilters.Controls.Add(lblAddTreeFilters);
            panelFilters.Controls.Add(tvFilters);
            panelFilters.Location = new System.Drawing.Point(0, 0);
            panelFilters.Margin = new System.Windows.Forms.Padding(3);
            panelFilters.Name = "panelFilters";
            panelFilters.Size = new System.Drawing.Size(178, 261);
            panelFilters.TabIndex = 0;
            // 
            // linkReadMore
            // 
            linkReadMore.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            linkReadMore.AutoSize = true;
            linkReadMore.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            linkReadMore.LinkArea = new System.Windows.Forms.LinkArea(0, 10);
            linkReadMore.LinkColor = System.Drawing.Color.SteelBlue;
            linkReadMore.Location = new System.Drawing.Point(9, 39);
            linkReadMore.MaximumSize = new System.Drawing.Size(145, 0);
            linkReadMore.MinimumSize = new System.Drawing.Size(145, 14);
            linkReadMore.Name = "linkReadMore";
            linkReadMore.Size = new System.Drawing.Size(145, 14);
            linkReadMore.TabIndex = 5;
            linkReadMore.TabStop = true;
            linkReadMore.Text = "Read more";
            linkReadMore.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            linkReadMore.UseCompatibleTextRendering = true;
            linkReadMore.Visible = false;
            linkReadMore.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            linkReadMore.LinkClicked += linkReadMore_LinkClicked;
            // 
            // lblAddTreeFilters
            // 
            lblAddTreeFilters.AutoSize = true;
            lblAddTreeFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            lblAddTreeFilters.ForeColor = System.Drawing.Color.Gray;
            lblAddTreeFilters.Location = new System.Drawing.Point(9, 9);
            lblAddTreeFilters.MaximumSize = new System.Drawing.Size(145, 0);
            lblAddTreeFilters.Name = "lblAddTreeFilters";
            lblAddTreeFilters.Size = new System.Drawing.Size(143, 13);
            lblAddTreeFilters.TabIndex = 6;
            lblAddTreeFilters.Text = "Configure Selection Filters using";
            lblAddTreeFilters.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            lblAddTreeFilters.Visible = false;
            // 
            // tbllayoutUserPanel
            // 
            tbllayoutUserPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tbllayoutUserPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tbllayoutUserPanel.BackColor = System.Drawing.Color.Transparent;
            tbllayoutUserPanel.ColumnCount = 1;
            tbllayoutUserPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutUserPanel.Controls.Add(tbllayoutButtons, 0, 4);
            tbllayoutUserPanel.Controls.Add(lblUserPanelLabel, 0, 0);
            tbllayoutUserPanel.Controls.Add(panelLogo, 0, 3);
            tbllayoutUserPanel.Controls.Add(panelFilters, 0, 1);
            tbllayoutUserPanel.Controls.Add(flpUserExecutableScriptsButtons, 0, 2);
            tbllayoutUserPanel.Location = new System.Drawing.Point(7, 7);
            tbllayoutUserPanel.Margin = new System.Windows.Forms.Padding(3);
            tbllayoutUserPanel.Name = "tbllayoutUserPanel";
            tbllayoutUserPanel.RowCount = 5;
            tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutUserPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutUserPanel.Size = new System.Drawing.Size(178, 443);
            tbllayoutUserPanel.TabIndex = 9;
            // 
            // tbllayoutButtons
            // 
            tbllayoutButtons.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tbllayoutButtons.AutoSize = true;
            tbllayoutButtons.BackColor = System.Drawing.Color.WhiteSmoke;
            tbllayoutButtons.ColumnCount = 1;
            tbllayoutButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tbllayoutButtons.Controls.Add(btnSave, 1, 0);
            tbllayoutButtons.Controls.Add(btnRefresh, 0, 0);
            tbllayoutButtons.Location = new System.Drawing.Point(0, 351);
            tbllayoutButtons.Margin = new System.Windows.Forms.Padding(0);
            tbllayoutButtons.Name = "tbllayoutButtons";
            tbllayoutButtons.Padding = new System.Windows.Forms.Padding(0);
            tbllayoutButtons.RowCount = 2;
            tbllayoutButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tbllayoutButtons.Size = new System.Drawing.Size(178, 30);
            tbllayoutButtons.TabIndex = 9;
            // 
            // btnSave
            // 
            btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnSave.AutoSize = true;
            btnSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            btnSave.Enabled = false;
            btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            btnSave.ForeColor = System.Drawing.Color.Black;
            btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnSave.ImageKey = "BrivaRel-Save-Icon.svg.png";
            btnSave.ImageList = BtnImages;
            btnSave.Location = new System.Drawing.Point(90, 1);
            btnSave.Name = "btnSave";
            btnSave.Padding = new System.Windows.Forms.Padding(2, 4, 10, 5);
            btnSave.Size = new System.Drawing.Size(88, 28);
            btnSave.TabIndex = 10;
            btnSave.Text = "Push Changes";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // btnRefresh
            // 
            btnRefresh.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnRefresh.AutoSize = true;
            btnRefresh.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            btnRefresh.Enabled = false;
            btnRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            btnRefresh.ForeColor = System.Drawing.Color.Black;
            btnRefresh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnRefresh.ImageIndex = 0;
            btnRefresh.ImageList = BtnImages;
            btnRefresh.Location = new System.Drawing.Point(2, 1);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Padding = new System.Windows.Forms.Padding(2, 4, 10, 5);
            btnRefresh.Size = new System.Drawing.Size(85, 28);
            btnRefresh.TabIndex = 9;
            btnRefresh.Text = "Pull Data";
            btnRefresh.UseVisualStyleBackColor = true;
            btnRefresh.Click += btnRefresh_Click;
            // 
            // tvFilters
            // 
            tvFilters.BackColor = System.Drawing.SystemColors.Window;
            tvFilters.BorderStyle = System.Windows.Forms.BorderStyle.None;
            tvFilters.Dock = System.Windows.Forms.DockStyle.Fill;
            tvFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            tvFilters.Location = new System.Drawing.Point(0, 0);
            tvFilters.Margin = new System.Windows.Forms.Padding(3);
            tvFilters.Name = "tvFilters";
            tvFilters.Size = new System.Drawing.Size(178, 261);
            tvFilters.TabIndex = 5;
            tvFilters.OnAfterCheckComleted += tvFilters_AfterCheckComleted;
            tvFilters.BeforeCheck += tvFilters_BeforeCheck;
            tvFilters.BeforeSelect += tvFilters_BeforeSelect;
            tvFilters.AfterSelect += tvFilters_AfterSelect;
            tvFilters.NodeMouseClick += tvFilters_NodeMouseClick;
            // 
            // flpUserExecutableScriptsButtons
            // 
            flpUserExecutableScriptsButtons.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            flpUserExecutableScriptsButtons.BackColor = System.Drawing.Color.WhiteSmoke;
            flpUserExecutableScriptsButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            flpUserExecutableScriptsButtons.Location = new System.Drawing.Point(0, 265);
            flpUserExecutableScriptsButtons.Margin = new System.Windows.Forms.Padding(0);
            flpUserExecutableScriptsButtons.Name = "flpUserExecutableScriptsButtons";
            flpUserExecutableScriptsButtons.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            flpUserExecutableScriptsButtons.Size = new System.Drawing.Size(178, 26);
            flpUserExecutableScriptsButtons.TabIndex = 10;
            flpUserExecutableScriptsButtons.WrapContents = false;
            // 
            // SelectImportDataFilter
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(tbllayoutUserPanel);
            Margin = new System.Windows.Forms.Padding(3);
            Name = "SelectImportDataFilter";
            Size = new System.Drawing.Size(192, 458);
            Load += SelectImportDataFilter_Load;
            SizeChanged += SelectImportDataFilter_SizeChanged;
            panelLogo.ResumeLayout(false);
            panelLogo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            panelFilters.ResumeLayout(false);
            panelFilters.PerformLayout();
            tbllayoutUserPanel.ResumeLayout(false);
            tbllayoutUserPanel.PerformLayout();
            tbllayoutButtons.ResumeLayout(false);
            tbllayoutButtons.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Container for the designer components; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private PictureBox picLogo;
        private Button btnRefresh;
        private Button btnSave;
        public Label lblUserPanelLabel;
        private Label lblAddTreeFilters;
        private LinkLabel linkReadMore;
        private ImageList BtnImages;
        private Panel panelLogo;
        private Panel panelFilters;
        /// <summary>
        /// Tree control used in both modes; PopulateTreeFilterItems switches its checkbox settings
        /// at run time.
        /// </summary>
        private TriStateTreeView tvFilters;
        private TableLayoutPanel tbllayoutUserPanel;
        /// <summary>
        /// Button table; SizeChanged moves btnSave between its cells.
        /// </summary>
        private TableLayoutPanel tbllayoutButtons;
        /// <summary>
        /// Host of the script link labels; PopulateUserExecutableButtons sets its height from the
        /// number of links.
        /// </summary>
        private FlowLayoutPanel flpUserExecutableScriptsButtons;

        #endregion Windows Form Controls
    }

}
