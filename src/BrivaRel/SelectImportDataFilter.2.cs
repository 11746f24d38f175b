/*
 * Shows a tree of filters in an Excel task pane, loads the filters' values on a background worker,
 * keeps the user's pick for each filter and raises OnFilterSelectionChanged so the host can reload
 * data. RefreshFilterPane stores the context and starts the worker. GetFilterData_DoWork queries
 * the values off the UI thread. GetFilterData_RunWorkerCompleted runs back on the UI thread: it
 * builds the tree with PopulateTreeFilterItems, restores picks with
 * SelectPreviousOrDefaultFilterItems and raises the event. In single-select mode, clicks on leaves
 * pick values; in multi-select mode, check boxes do. The two "UpdatedFromCode" flags mute the tree
 * handlers while code changes the tree, and nodes drawn gray are treated as read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Drawing;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using System.ComponentModel;
using System.Reflection;

namespace BrivaRel
{
    /// <summary>
    /// Representation of a User Control within the Excel Task Pane
    /// </summary>
    public partial class SelectImportDataFilter : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Raised only from RefreshImportData. It carries the live pick list, the name of the
        /// filter that changed (or null) and the all-sheets flag.
        /// </summary>
        public event OnFilterSelectionChangedEventHandler OnFilterSelectionChanged;
        /// <summary>
        /// Invoked by tvFilters_NodeMouseClick before a click changes a pick. A true result can
        /// lead to a Yes/No prompt that may cancel the click.
        /// </summary>
        public event OnHasUnsubmittedDataChangesEventHandler HasUnsubmittedDataChanges;
        /// <summary>
        /// Raised from SelectImportDataFilter_SizeChanged, and only after
        /// TreeFilterHasBeenInitialized has cleared _isFilterPanelBeeingInitialized.
        /// </summary>
        public event OnUserPanelWidthChangedEventHandler OnUserPanelWidthChanged;

        /// <summary>
        /// Returns the internal list object itself, so callers see every later change made by
        /// UpdateLastSelectedFilterValue and SelectPreviousOrDefaultFilterItems.
        /// </summary>
        public List<SSFilterSelectedValue> SelectedFilterValues { get { return _lstLastSelectedFilterValues; } }
        public List<SSFilter> lstTreeFilters { get { return _lstTreeFilters; } }

        /// <summary>
        /// Set true in the constructor and cleared by TreeFilterHasBeenInitialized. While it is
        /// true, width changes are not reported to the host.
        /// </summary>
        public bool _isFilterPanelBeeingInitialized { get; set; }

        /// <summary>
        /// Filter definitions handed in by RefreshFilterPane. The loop in GetFilterData_DoWork, the
        /// pick rebuilds and the default selection all iterate over this list.
        /// </summary>
        private List<SSFilter> _lstTreeFilters { get; set; }
        /// <summary>
        /// At most one entry per filter name is kept by UpdateLastSelectedFilterValue. In
        /// single-select mode FilterValues holds one row Value; in multi-select mode it holds a
        /// comma-separated list of single-quoted values that SplitQuotedFilterValues reads back.
        /// </summary>
        private List<SSFilterSelectedValue> _lstLastSelectedFilterValues { get; set; }
        /// <summary>
        /// Rows returned by the filter-value query, one SSFilterRows per filter name. It stays null
        /// until the first load completes, and both the tree builder and the pick restore look
        /// filters up in it with Find.
        /// </summary>
        private List<SSFilterRows> _lstTreeFiltersItems { get; set; }

        /// <summary>
        /// Chooses the interaction mode. When true, the tree shows tri-state check boxes and
        /// tvFilters_AfterCheckComleted drives refreshes; when false, leaf clicks in
        /// tvFilters_NodeMouseClick do.
        /// </summary>
        private bool _enableMultiSelectTreeFilters { get; set; }
        /// <summary>
        /// Set around code that changes Checked, colors or selection in single-select mode. The
        /// click, select and check handlers return early while it is true, so those changes are not
        /// taken as user actions.
        /// </summary>
        private bool _filterSelectionUpdatedFromCode { get; set; }
        /// <summary>
        /// Set by the multi-select branch of SelectPreviousOrDefaultFilterItems while it checks
        /// nodes. tvFilters_AfterCheckComleted ignores events while it is true, so restoring picks
        /// does not trigger a reload for every checked node.
        /// </summary>
        private bool _filterCheckStateUpdatedFromCode { get; set; }

        private SSDocUser _objWindowsUser { get; set; }
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPassword { get; set; }

        /// <summary>
        /// Workbook whose password setting, user mode and persisted settings are passed to the
        /// filter-value query in GetFilterData_DoWork.
        /// </summary>
        private SSWorkbook _objSSWorkbook { get; set; }

        /// <summary>
        /// One worker is reused for every load. Its DoWork and RunWorkerCompleted handlers are
        /// attached in RefreshFilterPane and removed in GetFilterData_RunWorkerCompleted or
        /// CancelLoadFilter.
        /// </summary>
        private SSBackgroundWorker _objBackgroundWorker { get; set; }

        /// <summary>
        /// Together with _IsDocumentOpening, decides whether a filter click while the document is
        /// opening prompts the user and reloads data. When the document is opening and this is
        /// false, a click changes the pick without a reload.
        /// </summary>
        private bool _RefreshImportDataWhenWorkbookIsOpened { get; set; }
        /// <summary>
        /// Cleared in GetFilterData_RunWorkerCompleted once the first load has built the tree, so
        /// later clicks always reload.
        /// </summary>
        private bool _IsDocumentOpening { get; set; }
        /// <summary>
        /// Copied from the query's ref result in GetFilterData_DoWork. When it is true, completion
        /// of the load requires the IntelligentFilters licence feature.
        /// </summary>
        private bool _HasMultiLevelFilters { get; set; }
        /// <summary>
        /// Written on the worker thread and read in GetFilterData_RunWorkerCompleted. A non-empty
        /// message there clears the tree and is shown to the user.
        /// </summary>
        private string _strErrorMsg { get; set; }

        /// <summary>
        /// In Developer mode the tree lists every filter, graying those the active sheet does not
        /// use, and the "add filters" hint may appear. In other modes only the sheet's own filters
        /// are listed.
        /// </summary>
        private SSDocumentMode _documentUserMode { get; set; }

        private List<SSDesignerFilter> _currentSheetDesignerFiltersSettings { get; set; }
        /// <summary>
        /// True while the control is narrower than 190 pixels. In that state the hint label and
        /// link are always hidden.
        /// </summary>
        private bool _isSmallSize { get; set; }
        /// <summary>
        /// Passed unchanged to RefreshImportData when a load completes.
        /// </summary>
        private bool _bRefreshDataForAllSheets { get; set; }

        /// <summary>
        /// Parameterless constructor needed for designer support
        /// </summary>
        public SelectImportDataFilter()
        {
            // Creates the lists before InitializeComponent, so SelectedFilterValues and
            // lstTreeFilters are never null even before RefreshFilterPane runs.
            // _lstTreeFiltersItems is not created here.
            try
            {
                _isFilterPanelBeeingInitialized = true;
                _objBackgroundWorker = new SSBackgroundWorker();
                _lstLastSelectedFilterValues = new List<SSFilterSelectedValue>();
                _lstTreeFilters = new List<SSFilter>();
                _HasMultiLevelFilters = false;
                _isSmallSize = false;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Attaches the save and refresh tooltips once the control loads.
        /// </summary>
        private void SelectImportDataFilter_Load(object sender, EventArgs e)
        {
            try
            {
                SSToolTip toolTipButtonSave = new SSToolTip();
                toolTipButtonSave.SetToolTip(this.btnSave, Language.PivotSaveChanges); /*Save changes of the selected Pivot table back to the database*/

                SSToolTip toolTipButtonRefresh = new SSToolTip();
                toolTipButtonRefresh.SetToolTip(this.btnRefresh, Language.PivotRefreshValues); /*Refresh the values of the selected Pivot table from the database*/
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Single-select handler. A click on a value leaf makes it its filter's only pick. Once
        /// every top-level filter reports Checked, it rebuilds the pick list and raises the change
        /// event for the clicked filter.
        /// </summary>
        private void tvFilters_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Ignores clicks while code is changing the tree.
                if (_filterSelectionUpdatedFromCode) { return; }
                // The && binds tighter than ||, so the click is ignored when either the node's
                // parent or the node itself is gray, meaning its filter is not used by the active
                // sheet.
                if (e.Node.Parent != null && e.Node.Parent.ForeColor == Color.Gray || e.Node.ForeColor == Color.Gray) { return; }
                // In multi-select mode, check boxes are handled by tvFilters_AfterCheckComleted
                // instead.
                if (_enableMultiSelectTreeFilters) { return; }
                // Only leaves carry values; clicking a group or filter node just leaves it to
                // expand or collapse.
                if (e.Node.Nodes.Count > 0) { return; }

                // Asks the host whether there are edits that would be lost by a reload.
                if (HasUnsubmittedDataChanges())
                {
                    bool selectionHasChanged = true;

                    // The prompt is shown only when every top-level filter other than the clicked
                    // one is checked, as only then does the click refresh the data below.
                    foreach (TreeNode objNode in tvFilters.Nodes)
                    {
                        if (objNode != GetFilterTopNode(e.Node))
                        {
                            if (!objNode.Checked)
                            {
                                selectionHasChanged = false;
                            }
                        }
                    }

                    // When the test above found another filter without a pick, no reload will
                    // follow the click, so no prompt is needed.
                    if (selectionHasChanged)
                    {
                        // A prompt is shown only when the click would actually reload data, which
                        // is the same condition used before RefreshImportData below.
                        if (!_IsDocumentOpening || _RefreshImportDataWhenWorkbookIsOpened)
                        {
                            // Any answer other than Yes cancels the click, and the previous pick
                            // stays in place.
                            if (MessageBox.Show(Language.PivotTableContainsAFilter + Environment.NewLine + Environment.NewLine + Language.PivotSubmitOrDiscardChangesQuestion, /* A Pivot tab who's filter you just changed seems to contain unsubmitted data. Submit or discard changes of this Pivot tab before continuing. Do you wish to discard your data changes? */
                                                Language.FilterChange, /* Filter Change */
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question) != DialogResult.Yes)
                            { return; }
                        }
                    }
                }

                // Clears the native selection; the pick is shown by the colors set below instead.
                tvFilters.SelectedNode = null;

                // The flag and BeginUpdate together mean the Checked and color changes below
                // neither reach the handlers nor repaint one by one. Both are reset after
                // EndUpdate.
                _filterSelectionUpdatedFromCode = true;
                tvFilters.BeginUpdate();
                TreeNode objRootNode = GetFilterTopNode(e.Node);

                // Unchecking the filter node and repainting its whole subtree wipes the earlier
                // pick's check state and highlight within this filter only.
                objRootNode.Checked = false;
                // Tag true means the active sheet does not use this filter, so the subtree is
                // repainted gray, keeping the same scheme as SelectPreviousOrDefaultFilterItems.
                // Otherwise it gets the tree's default colors.
                if (objRootNode.Tag != null && (bool?)objRootNode.Tag == true)
                {
                    SetNodeTreeColor(objRootNode, objRootNode.BackColor, Color.Gray);
                }
                else
                {
                    ClearNodeTreeColor(objRootNode);
                }

                // The picked leaf is marked Checked and highlighted with white text on light gray.
                // SelectPreviousOrDefaultFilterItems uses the same colors when it restores a pick.
                e.Node.Checked = true;
                e.Node.ForeColor = Color.White;
                e.Node.BackColor = Color.FromArgb(226, 226, 226);
                tvFilters.EndUpdate();
                _filterSelectionUpdatedFromCode = false;
                tvFilters.Refresh();

                // The pick list is rebuilt and the event raised only when every top-level filter
                // node reports Checked. If any does not, the method ends with just the visual
                // change.
                foreach (TreeNode objNode in tvFilters.Nodes)
                {
                    if (objNode.Checked == false)
                    {
                        return;
                    }
                }

                // Rebuilds _lstLastSelectedFilterValues from the tree for all filters, not only
                // the clicked one.
                GetSelectedItemsForSingleSelect();

                if (!_IsDocumentOpening || _RefreshImportDataWhenWorkbookIsOpened)
                {
                    string filterName = objRootNode.Text;
                    // Raises the event only when the clicked node's top text is still the name of
                    // a defined filter.
                    if (_lstTreeFilters.Any(x => x.FilterName == filterName))
                    {
                        RefreshImportData(filterName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Vetoes selecting any node in a gray filter, unless code is changing the tree.
        /// </summary>
        private void tvFilters_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) { return; }

                if (e.Node.Parent != null && e.Node.Parent.ForeColor == Color.Gray
                    || e.Node.ForeColor == Color.Gray)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// In single-select mode the selection is dropped right away, so the only visible mark of a
        /// pick is the highlight colors.
        /// </summary>
        private void tvFilters_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) { return; }
                if (!_enableMultiSelectTreeFilters)
                {
                    e.Node.TreeView.SelectedNode = null;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Vetoes check changes on gray nodes, so the user cannot change picks of filters the
        /// active sheet does not use. Changes made while _filterSelectionUpdatedFromCode is set
        /// pass through.
        /// </summary>
        private void tvFilters_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                if (_filterSelectionUpdatedFromCode) { return; }

                if (e.Node.Parent != null && e.Node.Parent.ForeColor == Color.Gray
                    || e.Node.ForeColor == Color.Gray)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Multi-select handler, raised by the tri-state tree after a check change. It rebuilds
        /// every filter's pick list and raises the change event naming the filter that owns the
        /// node.
        /// </summary>
        private void tvFilters_AfterCheckComleted(object sender, OnAfterCheckCompletedEventArgs e)
        {
            try
            {
                if (_enableMultiSelectTreeFilters)
                {
                    // Ignores the check changes made while SelectPreviousOrDefaultFilterItems
                    // restores picks.
                    if (_filterCheckStateUpdatedFromCode) { return; }

                    // As written, the first clause implies the second, so this returns whenever
                    // the checked node itself is gray.
                    if (e.CheckedTreeNode.Parent != null && e.CheckedTreeNode.ForeColor == Color.Gray
                        || e.CheckedTreeNode.ForeColor == Color.Gray)
                    {
                        return;
                    }

                    // Recollects the checked values of all filters, so the list always reflects
                    // the whole tree.
                    GetSelectedItemsForMultiSelect();

                    // FullPath joins the node texts from the top node down with the backslash
                    // separator. Its first part is the filter node's text, the filter name; for
                    // example, "Region\Europe\FR" gives "Region".
                    string strFilterName = e.CheckedTreeNode.FullPath.Split('\\')[0];

                    RefreshImportData(strFilterName, false);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.PivotLoadChanges); /* An error occured while the filter change was loading. No changes have been made to this Pivot table view. */
            }
        }

        /// <summary>
        /// Hands the refresh to the ribbon's database refresh.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                Globals.Ribbons.BrivaRelRibbon.RefreshFromDatabase();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Hands the save to the ribbon's database submit.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                Globals.Ribbons.BrivaRelRibbon.SubmitToDatabase();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Reflows the pane for its width. It places the save button, chooses the button labels and
        /// logo for the width band, fits the hint text to the tree, and tells the host about the
        /// width change.
        /// </summary>
        private void SelectImportDataFilter_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Width changes during initialization are not reported to the host.
                if (OnUserPanelWidthChanged != null)
                {
                    if (!_isFilterPanelBeeingInitialized)
                    {
                        OnUserPanelWidthChanged();
                    }
                }

                // Below 190 pixels, Save is moved to row 1 under the two-button row and the button
                // panel grows from 38 to 70 pixels. Removing it first lets Add place it in the new
                // cell.
                if (this.Width < 190)
                {
                    this.tbllayoutButtons.Controls.Remove(this.btnSave);
                    this.tbllayoutButtons.Controls.Add(this.btnSave, 0, 1);
                    this.tbllayoutButtons.Height = 70;

                    // The hint is re-evaluated only when the 190-pixel threshold is crossed, not
                    // on every resize.
                    if (!_isSmallSize)
                    {
                        _isSmallSize = true;
                        ShowInfoText(true, _documentUserMode);
                    }
                }
                else
                {
                    this.tbllayoutButtons.Controls.Remove(this.btnSave);
                    this.tbllayoutButtons.Controls.Add(this.btnSave, 0, 0);
                    this.tbllayoutButtons.Height = 38;

                    if (_isSmallSize)
                    {
                        _isSmallSize = false;
                        ShowInfoText(true, _documentUserMode);
                    }
                }

                // There are three width bands. At 270 or more, the full labels and the logo show.
                // From 220 to 269, the alternate save label shows, with the logo only from 250.
                // Below 220, the buttons show icons only at a 30-pixel minimum. For example, at
                // width 240 Refresh keeps its label, Save shows ButtonPostponeSave and the logo is
                // hidden.
                if (this.Width >= 270)
                {
                    this.btnRefresh.Text = Language.ButtonRefresh;
                    this.btnRefresh.ImageAlign = ContentAlignment.MiddleLeft;
                    this.btnRefresh.MinimumSize = new Size(85, 0);
                    this.btnSave.Text = Language.ButtonSave;
                    this.btnSave.ImageAlign = ContentAlignment.MiddleLeft;
                    this.btnSave.MinimumSize = new Size(85, 0);

                    this.picLogo.Visible = true;
                }
                else if (this.Width >= 220)
                {
                    this.btnRefresh.Text = Language.ButtonRefresh;
                    this.btnRefresh.ImageAlign = ContentAlignment.MiddleLeft;
                    this.btnRefresh.MinimumSize = new Size(85, 0);
                    this.btnSave.Text = Language.ButtonPostponeSave;
                    this.btnSave.ImageAlign = ContentAlignment.MiddleLeft;
                    this.btnSave.MinimumSize = new Size(85, 0);
                    if (this.Width < 250)
                    {
                        this.picLogo.Visible = false;
                    }
                    else
                    {
                        this.picLogo.Visible = true;
                    }
                }
                else
                {
                    this.btnRefresh.Text = String.Empty;
                    this.btnRefresh.ImageAlign = ContentAlignment.MiddleCenter;
                    this.btnRefresh.MinimumSize = new Size(30, 0);
                    this.btnSave.Text = String.Empty;
                    this.btnSave.ImageAlign = ContentAlignment.MiddleCenter;
                    this.btnSave.MinimumSize = new Size(30, 0);

                    this.picLogo.Visible = false;
                }

                // The hint wraps at the tree width minus twice its left offset, centering it. With
                // the designer values, 174 minus 2 times 43 gives 88 pixels. The link gets the
                // same width and sits 20 pixels below the hint.
                this.lblAddTreeFilters.MaximumSize = new Size(this.tvFilters.Width - this.lblAddTreeFilters.Location.X * 2, 0);
                this.linkReadMore.MaximumSize = new Size(this.lblAddTreeFilters.MaximumSize.Width, 0);
                this.linkReadMore.Location = new Point(this.lblAddTreeFilters.Location.X, this.lblAddTreeFilters.Location.Y + this.lblAddTreeFilters.Size.Height + 20);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Hands the manual's address to the shell, which opens it with the default handler.
        /// </summary>
        private void linkReadMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://docs.example/pivot-creation-and-documentation/#designer-to-pivot");
        }

        /// <summary>
        /// Populate the filter with filter criteria that each correspond to a certain region within the Excel sheet
        /// </summary>
        public void RefreshFilterPane(List<SSFilter> lstTreeFilter, List<SSFilterSelectedValue> lstLastSelectedFilterValues,
                                        SSDocUser objUser, SSDBConnection objDBConnection, string SQLPassword,
                                        bool RefreshImportDataWhenWorkbookIsOpened, bool IsDocumentOpening,
                                        bool IsMultiSelectFiltersEnabled, SSDocumentMode documentUserMode,
                                        List<SSDesignerFilter> currentSheetDesignerFiltersSettings, bool bRefreshDataForAllSheets, SSWorkbook objSSWorkbook)
        {
            // Stores the whole context for the background load. The worker and the completion
            // handler read these fields rather than parameters.
            try
            {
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

                // The wait cursor stays until GetFilterData_RunWorkerCompleted or CancelLoadFilter
                // calls HideWaitCursor.
                ShowWaitCursor();

                // Handlers are attached for this load and removed when it finishes or is
                // cancelled, so the next call attaches a fresh pair.
                _objBackgroundWorker.DoWork += new DoWorkEventHandler(GetFilterData_DoWork);
                _objBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetFilterData_RunWorkerCompleted);
                _objBackgroundWorker.RunWorkerAsync();                
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// The host calls this to end the initialization phase. It sets the hint's visibility,
        /// showing it only with no filters, in Developer mode and at normal width, then lets width
        /// changes reach the host.
        /// </summary>
        public void TreeFilterHasBeenInitialized()
        {
            try
            {
                if (!_lstTreeFilters.Any() && _documentUserMode == SSDocumentMode.Developer && !_isSmallSize)
                {
                    this.lblAddTreeFilters.Visible = true;
                    this.linkReadMore.Visible = true;
                }
                else
                {
                    this.lblAddTreeFilters.Visible = false;
                    this.linkReadMore.Visible = false;
                }
                _isFilterPanelBeeingInitialized = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Enables or disables Save and Refresh together. Nothing is done while the control is
        /// disposing, and each button is assigned only when its state actually differs.
        /// </summary>
        public void SetSaveRefreshEnabledState(bool enableddState)
        {
            try
            {
                if (this.Disposing) { return; }

                if (this.btnRefresh.Enabled != enableddState)
                {
                    this.btnRefresh.Enabled = enableddState;
                }

                if (this.btnSave.Enabled != enableddState)
                {
                    this.btnSave.Enabled = enableddState;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Display only the filters needed for the data that will be displayed within the current worksheet
        /// </summary>
        public void ShowTreeFiltersInUseByWorksheet(SSWorkbook objSSWorkbook)
        {
            // Rebuilds the tree for the active sheet from the rows of the last load, without
            // querying again. It then restores picks.
            try
            {
                // Looks up the active sheet's managed name; an empty result means the sheet is not
                // managed.
                string currentSheetManagedSheetName = objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                List<SSDesignerFilter> currentSheetDesignerFiltersSettings = new List<SSDesignerFilter>();
                // For an unmanaged sheet, or a sheet without designer filter settings, the
                // designer-filter list stays empty.
                if (currentSheetManagedSheetName != "")
                {
                    SSDesignerSetting currentSheetDesignerSettings = objSSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == currentSheetManagedSheetName);
                    if (currentSheetDesignerSettings != null)
                    {
                        if (currentSheetDesignerSettings.lstFilterSettings != null)
                        {
                            currentSheetDesignerFiltersSettings = currentSheetDesignerSettings.lstFilterSettings;
                        }
                    }
                }

                _documentUserMode = objSSWorkbook.objDocumentUserMode;
                _currentSheetDesignerFiltersSettings = currentSheetDesignerFiltersSettings;
                // Must run before SelectPreviousOrDefaultFilterItems, which finds nodes by name in
                // the rebuilt tree.
                PopulateTreeFilterItems(currentSheetManagedSheetName);

                SelectPreviousOrDefaultFilterItems();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.PivotLoadFilterException); /* An error occured while applying the filter settings to this worksheet. No filter could be displayed */
            }
        }

        /// <summary>
        /// Add an informational text that provides a supporting explanatory note
        /// in case there are no other items displayed in the control
        /// </summary>
        public void ShowInfoText(bool show, SSDocumentMode documentMode)
        {
            // The mode is kept so SelectImportDataFilter_SizeChanged can call this again with it.
            _documentUserMode = documentMode;
            // When the hint is allowed but the tree has nodes, this returns without touching
            // visibility. The hide below runs only when the hint is not allowed at all.
            if (show && !_isSmallSize && documentMode == SSDocumentMode.Developer)
            {
                if (tvFilters.Nodes.Count == 0)
                {
                    this.lblAddTreeFilters.Visible = true;
                    this.linkReadMore.Visible = true;
                }
                return;
            }

            this.lblAddTreeFilters.Visible = false;
            this.linkReadMore.Visible = false;
        }

        /// <summary>
        /// Returns the values of selected filters
        /// </summary>
        private void GetSelectedItemsForSingleSelect()
        {
            // For each defined filter, finds its top node by name and follows the checked path to
            // the picked leaf. It then stores or removes that filter's entry in the pick list.
            try
            {
                foreach (SSFilter objTreeNodeData in _lstTreeFilters)
                {
                    string strFilterText = "";
                    string strFilterValue = "";

                    // Find with true searches every level and matches on Name, which for a filter
                    // node is the filter name.
                    TreeNode objFilterParentNode = tvFilters.Nodes.Find(objTreeNodeData.FilterName, true).FirstOrDefault();

                    // Filters not present in the tree, such as those hidden for the sheet, keep
                    // whatever entry they already had.
                    if (objFilterParentNode == null) { continue; }

                    // Both strings start empty. If no checked leaf is reached they stay empty, and
                    // UpdateLastSelectedFilterValue removes the filter's entry.
                    GetSingleSelectionFilterValue(objFilterParentNode, ref strFilterText, ref strFilterValue);

                    UpdateLastSelectedFilterValue(objTreeNodeData.FilterName, strFilterText, strFilterValue);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.PivotLoadFilterValues); /* A filter might not be showing all of its values correctly. We advise you to close other open Excel windows and reopen this Pivot, or delete your local cache files and restart excel. */
            }
        }

        /// <summary>
        /// Returns the values of selected filters
        /// </summary>
        private void GetSelectedItemsForMultiSelect()
        {
            // Multi-select counterpart of GetSelectedItemsForSingleSelect. It gathers every
            // checked leaf of each filter as a quoted, comma-separated list.
            try
            {
                foreach (SSFilter objTreeNodeData in _lstTreeFilters)
                {
                    string strFilterText = "";
                    string strFilterValue = "";

                    TreeNode objFilterParentNode = tvFilters.Nodes.Find(objTreeNodeData.FilterName, true).FirstOrDefault();

                    if (objFilterParentNode == null) { continue; }

                    GetMultiSelectionFilterValues(objFilterParentNode, ref strFilterText, ref strFilterValue);

                    // Each value arrives with a leading comma. For example, FR and DE checked give
                    // ",'FR','DE'", trimmed to "'FR','DE'". An empty result removes the filter's
                    // entry.
                    if (strFilterText.Length > 0)
                    {
                        /* Remove the leading separator */
                        strFilterText = strFilterText.Remove(0, 1);
                        strFilterValue = strFilterValue.Remove(0, 1);
                    }

                    UpdateLastSelectedFilterValue(objTreeNodeData.FilterName, strFilterText, strFilterValue);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.PivotLoadMultiSelFilterValues); /* A filter might not be showing all of its values correctly. We advise you to close other open Excel windows and reopen this Pivot, or delete your local cache files and restart excel. */
            }
        }

        /// <summary>
        /// Upserts or removes the entry for one filter. An entry is kept only when both text and
        /// value are non-empty; otherwise any existing entry is dropped, so a filter without a pick
        /// has no entry.
        /// </summary>
        private void UpdateLastSelectedFilterValue(string filterName, string filterText, string filterValue)
        {
            // Matches by name and takes the first match, which is the only one as long as names
            // are not duplicated through this method.
            SSFilterSelectedValue objLastSelectedFilterValue = _lstLastSelectedFilterValues.FirstOrDefault(x => x.FilterName == filterName);

            if (filterText.Length > 0)
            {
                if (filterValue.Length > 0)
                {

                    if (objLastSelectedFilterValue == null)
                    {
                        _lstLastSelectedFilterValues.Add(new SSFilterSelectedValue()
                        {
                            FilterName = filterName,
                            FilterTexts = filterText,
                            FilterValues = filterValue
                        });
                    }
                    else
                    {
                        objLastSelectedFilterValue.FilterTexts = filterText;
                        objLastSelectedFilterValue.FilterValues = filterValue;
                    }

                    return;
                }
            }

            if (objLastSelectedFilterValue != null)
            {
                // Remove compares entries by reference, which holds here because the entry came
                // from this same list.
                bool blnRemoveLastItemResult = _lstLastSelectedFilterValues.Remove(objLastSelectedFilterValue);
            }
        }

        /// <summary>
        /// Add the filter items to the appropriate tree nodes 
        /// </summary>
        private void PopulateTreeFilterItems(string currentSheetManagedSheetName)
        {
            // Builds a fresh top node for every filter to show, in FilterOrder, and compares each
            // with the existing node at the same position. Only the changed suffix is replaced, so
            // an unchanged tree is left as it is. Nothing in the tree changes until all new nodes
            // are built.
            try
            {
                // Reads the settings from the active workbook at call time rather than from
                // _objSSWorkbook.
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                // Filters used by the active sheet; non-developers see only these.
                List<SSFilter> lstTreeFiltersCurrentSheet = _lstTreeFilters.GetFiltersUsedByWorksheet(objSSWorkbook.objPersistedDocSettings, currentSheetManagedSheetName);
                List<SSFilter> lstTreeFiltersAll = lstTreeFiltersCurrentSheet.ToList();
                foreach (string otherSheetManagedSheetName in objSSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.Where(x => x.ManagedSheetName != currentSheetManagedSheetName).Select(x => x.ManagedSheetName))
                {
                    foreach (SSFilter filter in _lstTreeFilters.GetFiltersUsedByWorksheet(objSSWorkbook.objPersistedDocSettings, otherSheetManagedSheetName))
                    {
                        if (!lstTreeFiltersAll.Contains(filter))
                        {
                            lstTreeFiltersAll.Add(filter);
                        }
                    }
                }


                List<SSFilter> lstFiltersToBeUsed;

                // Developers see every defined filter. Those the sheet does not use are marked
                // through Tag and later painted gray.
                if (_documentUserMode != SSDocumentMode.Developer)
                {
                    lstFiltersToBeUsed = lstTreeFiltersCurrentSheet;
                }
                else
                {
                    lstFiltersToBeUsed = _lstTreeFilters;
                }
                
                // Shows the hint only when a developer has no filters to show and the pane is not
                // narrow.
                if (_documentUserMode == SSDocumentMode.Developer && !lstFiltersToBeUsed.Any() && !_isSmallSize)
                {
                    this.lblAddTreeFilters.Visible = true;
                    this.linkReadMore.Visible = true;
                }
                else
                {
                    this.lblAddTreeFilters.Visible = false;
                    this.linkReadMore.Visible = false;
                }

                // The index walks the existing top nodes in step with the new ones. The two lists
                // collect the old nodes to drop and the new nodes to append.
                List<TreeNode> lstNewFilterNodeList = new List<TreeNode>();
                List<TreeNode> lstFilterNodeListToRemove = new List<TreeNode>();
                int intFilterTreeNodeIndex = 0;

                // Sorting by FilterOrder makes position i in the tree always hold the i-th filter,
                // which the position-by-position comparison below relies on.
                foreach (SSFilter objTreeFilter in lstFiltersToBeUsed.OrderBy(x => x.FilterOrder))
                {
                    SSFilterRows objFilterRows = _lstTreeFiltersItems.Find(x => x.FilterName == objTreeFilter.FilterName);

                    // A filter without loaded rows stops the whole rebuild after a warning.
                    // Because nothing has been changed yet, the tree keeps its previous content.
                    if (objFilterRows == null)
                    {
                        MessageBox.Show(Language.PivotMissingFilterDesignation, "", MessageBoxButtons.OK, MessageBoxIcon.Warning); /* Each filter has to have a Name and a Value designation within the first and second column of the Designer sheet. One of the filters is missing this designation. */
                        return;
                    }

                    // Name is set to the filter name so that Nodes.Find with a FilterName locates
                    // this node.
                    TreeNode objFilterTreeNode = new TreeNode(objTreeFilter.FilterName);
                    objFilterTreeNode.Name = objTreeFilter.FilterName;                    
                    // Tag records whether the active sheet does not use this filter. The coloring code
                    // later reads it to paint the whole filter gray.
                    objFilterTreeNode.Tag = !lstTreeFiltersCurrentSheet.Contains(objTreeFilter);
                    
                    // Builds up to five group levels from Gr1 to Gr5. At each level, rows with an
                    // empty group field become leaves right there, and the rest get one group node
                    // per distinct value, in first-seen order. For example, rows ("EU", FR) and
                    // ("", US) give a group "EU" holding FR, plus a direct leaf US.
                    foreach (SSFilterRow objGroup1 in objFilterRows.FilterRows.GroupBy(x => x.Gr1).Select(y => y.FirstOrDefault()))
                    {
                        // The empty group is handled in one pass by FindAll over all rows of this
                        // level; continue then moves to the next group.
                        if (objGroup1.Gr1 == "")
                        {
                            foreach (SSFilterRow objLeaf2 in objFilterRows.FilterRows.FindAll(x => x.Gr1 == ""))
                            {
                                // Nodes.Add(key, text) sets Name to the row Value and shows Text.
                                // Selection code reads Name as the value and searches by it.
                                TreeNode objLeafNode2 = objFilterTreeNode.Nodes.Add(objLeaf2.Value, objLeaf2.Text);
                            }
                            continue;
                        }

                        TreeNode objGroup1TreeNode = new TreeNode(objGroup1.Gr1);
                        objGroup1TreeNode.Name = objGroup1.Gr1;
                        int objGroup1TreeNodeIndex = objFilterTreeNode.Nodes.Add(objGroup1TreeNode);

                        // Only the rows of this group feed the next level, so deeper groups are
                        // built per parent.
                        List<SSFilterRow> lstGroup2 = objFilterRows.FilterRows.FindAll(x => x.Gr1 == objGroup1.Gr1);

                        foreach (SSFilterRow objGroup2 in lstGroup2.GroupBy(x => x.Gr2).Select(y => y.FirstOrDefault()))
                        {
                            if (objGroup2.Gr2 == "")
                            {
                                foreach (SSFilterRow objLeaf3 in lstGroup2.FindAll(x => x.Gr2 == ""))
                                {
                                    TreeNode objLeafNode3 = objGroup1TreeNode.Nodes.Add(objLeaf3.Value, objLeaf3.Text);
                                }
                                continue;
                            }

                            TreeNode objGroup2TreeNode = new TreeNode(objGroup2.Gr2);
                            objGroup2TreeNode.Name = objGroup2.Gr2;
                            int objGroup2TreeNodeIndex = objGroup1TreeNode.Nodes.Add(objGroup2TreeNode);

                            List<SSFilterRow> lstGroup3 = lstGroup2.FindAll(x => x.Gr2 == objGroup2.Gr2);

                            foreach (SSFilterRow objGroup3 in lstGroup3.GroupBy(x => x.Gr3).Select(y => y.FirstOrDefault()))
                            {
                                if (objGroup3.Gr3 == "")
                                {
                                    foreach (SSFilterRow objLeaf4 in lstGroup3.FindAll(x => x.Gr3 == ""))
                                    {
                                        TreeNode objLeafNode4 = objGroup2TreeNode.Nodes.Add(objLeaf4.Value, objLeaf4.Text);
                                    }
                                    continue;
                                }

                                TreeNode objGroup3TreeNode = new TreeNode(objGroup3.Gr3);
                                objGroup3TreeNode.Name = objGroup3.Gr3;
                                int objGroup3TreeNodeIndex = objGroup2TreeNode.Nodes.Add(objGroup3TreeNode);

                                List<SSFilterRow> lstGroup4 = lstGroup3.FindAll(x => x.Gr3 == objGroup3.Gr3);

                                foreach (SSFilterRow objGroup4 in lstGroup4.GroupBy(x => x.Gr4).Select(y => y.FirstOrDefault()))
                                {
                                    if (objGroup4.Gr4 == "")
                                    {
                                        foreach (SSFilterRow objLeaf5 in lstGroup4.FindAll(x => x.Gr4 == ""))
                                        {
                                            TreeNode objLeafNode5 = objGroup3TreeNode.Nodes.Add(objLeaf5.Value, objLeaf5.Text);
                                        }
                                        continue;
                                    }

                                    TreeNode objGroup4TreeNode = new TreeNode(objGroup4.Gr4);
                                    objGroup4TreeNode.Name = objGroup4.Gr4;
                                    int objGroup4TreeNodeIndex = objGroup3TreeNode.Nodes.Add(objGroup4TreeNode);

                                    List<SSFilterRow> lstGroup5 = lstGroup4.FindAll(x => x.Gr4 == objGroup4.Gr4);

                                    foreach (SSFilterRow objGroup5 in lstGroup5.GroupBy(x => x.Gr5).Select(y => y.FirstOrDefault()))
                                    {
                                        if (objGroup5.Gr5 == "")
                                        {
                                            foreach (SSFilterRow objFilterRow in lstGroup5.FindAll(x => x.Gr5 == ""))
                                            {
                                                TreeNode objNode = objGroup4TreeNode.Nodes.Add(objFilterRow.Value, objFilterRow.Text);
                                            }
                                            continue;
                                        }

                                        TreeNode objGroup5TreeNode = new TreeNode(objGroup5.Gr5);
                                        objGroup5TreeNode.Name = objGroup5.Gr5;
                                        int objGroup5TreeNodeIndex = objGroup4TreeNode.Nodes.Add(objGroup5TreeNode);

                                        List<SSFilterRow> lstGroup6 = lstGroup5.FindAll(x => x.Gr5 == objGroup5.Gr5);

                                        // At the fifth level, every row in the group becomes a
                                        // leaf; there is no deeper grouping.
                                        foreach (SSFilterRow objFilterRow in lstGroup6)
                                        {
                                            objGroup5TreeNode.Nodes.Add(objFilterRow.Value, objFilterRow.Text);
                                        }

                                        // Each group's expand state comes from the first row of
                                        // that group. If that row's flag is true the group opens,
                                        // whatever the other rows say.
                                        if (lstGroup6.FirstOrDefault().Gr5Expanded)
                                        {
                                            objGroup5TreeNode.Expand();
                                        }
                                    }
                                    if (lstGroup5.FirstOrDefault().Gr4Expanded)
                                    {
                                        objGroup4TreeNode.Expand();
                                    }
                                }
                                if (lstGroup4.FirstOrDefault().Gr3Expanded)
                                {
                                    objGroup3TreeNode.Expand();
                                }
                            }
                            if (lstGroup3.FirstOrDefault().Gr2Expanded)
                            {
                                objGroup2TreeNode.Expand();
                            }
                        }
                        if (lstGroup2.FirstOrDefault().Gr1Expanded)
                        {
                            objGroup1TreeNode.Expand();
                        }
                    }

                    // Expanding the filter node itself follows the filter definition's IsExpanded.
                    if (objTreeFilter.IsExpanded)
                    {
                        objFilterTreeNode.Expand();
                    }

                    // Once one position differs, every later position is replaced too because the
                    // lists are no longer empty. This keeps replacements a suffix, so appending at
                    // the end preserves order. A change of check-box mode replaces everything from
                    // the first position on.
                    if (tvFilters.Nodes.Count > intFilterTreeNodeIndex)
                    {
                        if (lstNewFilterNodeList.Count > 0
                            || lstFilterNodeListToRemove.Count > 0)
                        {
                            lstFilterNodeListToRemove.Add(tvFilters.Nodes[intFilterTreeNodeIndex]);
                            lstNewFilterNodeList.Add(objFilterTreeNode);
                        }
                        else
                        {
                            if (tvFilters.CheckBoxes != _enableMultiSelectTreeFilters)
                            {
                                lstFilterNodeListToRemove.Add(tvFilters.Nodes[intFilterTreeNodeIndex]);
                                lstNewFilterNodeList.Add(objFilterTreeNode);
                            }
                            else if (!objFilterTreeNode.IsEqualTo(tvFilters.Nodes[intFilterTreeNodeIndex]))
                            {
                                lstFilterNodeListToRemove.Add(tvFilters.Nodes[intFilterTreeNodeIndex]);
                                lstNewFilterNodeList.Add(objFilterTreeNode);
                            }
                        }
                    }
                    else
                    {
                        // Filters beyond the current node count are new and are simply appended.
                        lstNewFilterNodeList.Add(objFilterTreeNode); 
                    }
                    intFilterTreeNodeIndex += 1;
                }

                // Old top nodes past the last new filter are removed.
                if (tvFilters.Nodes.Count > intFilterTreeNodeIndex)
                {
                    for (int i = intFilterTreeNodeIndex; i < tvFilters.Nodes.Count; i += 1)
                    {
                        lstFilterNodeListToRemove.Add(tvFilters.Nodes[i]);
                    }
                }

                // Applies removals, mode changes and additions in one update batch. For example, a
                // tree [A,B,C] with new filters [A,B2,D] keeps A, removes B and C, then appends B2
                // and D, giving [A,B2,D].
                tvFilters.BeginUpdate();
                if (tvFilters.Nodes.Count > 0)
                {
                    if (lstFilterNodeListToRemove.Count > 0)
                    {
                        // When every node is to go, Clear replaces removing the nodes one by one.
                        if (lstFilterNodeListToRemove.Count == tvFilters.Nodes.Count)
                        {
                            tvFilters.Nodes.Clear();
                        }
                        else
                        {
                            foreach (TreeNode objFilterNodeToRemove in lstFilterNodeListToRemove)
                            {
                                tvFilters.Nodes.Remove(objFilterNodeToRemove);
                            }
                        }
                    }
                }

                // Both check-box properties follow the multi-select flag and are set only when
                // they differ.
                if (tvFilters.CheckBoxes != _enableMultiSelectTreeFilters)
                {
                    tvFilters.CheckBoxes = _enableMultiSelectTreeFilters;
                }

                if (tvFilters.CheckBoxesTriState != _enableMultiSelectTreeFilters)
                {
                    tvFilters.CheckBoxesTriState = _enableMultiSelectTreeFilters;
                }

                if (lstNewFilterNodeList.Count > 0)
                {
                    tvFilters.Refresh();
                    // AddRange appends after the nodes that were kept, completing the ordered
                    // tree.
                    tvFilters.Nodes.AddRange(lstNewFilterNodeList.ToArray());
                }
                tvFilters.EndUpdate();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Restores picks after the tree is rebuilt. In single-select mode it drops stale picks,
        /// adds defaults, paints gray filters and highlights each picked leaf. In multi-select mode
        /// it checks the stored leaves, then paints.
        /// </summary>
        private void SelectPreviousOrDefaultFilterItems()
        {
            try
            {
                if (!_enableMultiSelectTreeFilters)
                {
                    /** Collect any possible filters loaded from the workbook that are not used */
                    List<string> lstSelectedFiltersToDelete = new List<string>();
                    foreach (var selectedFilter in _lstLastSelectedFilterValues)
                    {
                        // A pick is stale when its filter has no loaded rows, or when its single
                        // stored value matches no row Value.
                        SSFilterRows objFilterRows = _lstTreeFiltersItems.Find(x => x.FilterName == selectedFilter.FilterName);

                        if (objFilterRows == null)
                        {
                            lstSelectedFiltersToDelete.Add(selectedFilter.FilterName);
                            continue;
                        }

                        SSFilterRow objTreeFilterRow = objFilterRows.FilterRows.Find(x => x.Value == selectedFilter.FilterValues);

                        if (objTreeFilterRow == null)
                        {
                            lstSelectedFiltersToDelete.Add(selectedFilter.FilterName);
                        }
                    }

                    /** Remove unused filter values from list of LastSelectedFilterValues */
                    int intRemoveFiltersCount = _lstLastSelectedFilterValues.RemoveAll(x => lstSelectedFiltersToDelete.Contains(x.FilterName));

                    /** Set filter selections to default any filters that dont have a last selected value */
                    foreach (SSFilter objTreeFilter in _lstTreeFilters.OrderBy(x => x.FilterOrder))
                    {
                        // Filters marked for it and left without a pick get the first loaded row
                        // as the default pick. Filters with no rows get none.
                        if (objTreeFilter.SelectFirstItemAsDefaultSelection)
                        {
                            if (_lstLastSelectedFilterValues.Find(x => x.FilterName == objTreeFilter.FilterName) == null)
                            {
                                if (_lstTreeFiltersItems.Find(x => x.FilterName == objTreeFilter.FilterName).FilterRows.Count != 0)
                                {
                                    SSFilterRow objFilterRow = _lstTreeFiltersItems.Find(x => x.FilterName == objTreeFilter.FilterName).FilterRows.First();
                                    _lstLastSelectedFilterValues.Add(new SSFilterSelectedValue()
                                    {
                                        FilterName = objTreeFilter.FilterName,
                                        FilterTexts = objFilterRow.Text,
                                        FilterValues = objFilterRow.Value
                                    });
                                }
                            }
                        }
                    }

                    /** Color filters that are in use by the current worksheet from those that are not in use */
                    foreach (TreeNode objTreeFilterItem in tvFilters.Nodes)
                    {
                        if (objTreeFilterItem.Tag != null && (bool?)objTreeFilterItem.Tag == true)
                        {
                            SetNodeTreeColor(objTreeFilterItem, objTreeFilterItem.BackColor, Color.Gray);
                        }
                        else
                        {
                            ClearNodeTreeColor(objTreeFilterItem);
                        }
                    }

                    /** Select filter items stored in LastSelectedFilterValues */
                    foreach (SSFilterSelectedValue objSelectedFilterValue in _lstLastSelectedFilterValues)
                    {
                        // Only picks of defined filters are applied to the tree.
                        if (_lstTreeFilters.Count(x => x.FilterName == objSelectedFilterValue.FilterName) != 0)
                        {
                            TreeNode objFilterNode = tvFilters.Nodes.Find(objSelectedFilterValue.FilterName, true).FirstOrDefault();
                            if (objFilterNode == null) { continue; }

                            // The flag and BeginUpdate are set per pick and reset after EndUpdate,
                            // so handlers ignore these changes.
                            _filterSelectionUpdatedFromCode = true;
                            tvFilters.BeginUpdate();
                            // Checked on the filter node marks the filter as having a pick; the
                            // click handler's all-filters test reads it.
                            objFilterNode.Checked = true;

                            // Searches below the filter by value Name. Only a leaf is marked, so a
                            // group node with the same name is ignored.
                            TreeNode objFilterSubNode = objFilterNode.Nodes.Find(objSelectedFilterValue.FilterValues, true).FirstOrDefault();

                            if (objFilterSubNode != null)
                            {
                                if (objFilterSubNode.Nodes.Count == 0)
                                {
                                    objFilterSubNode.Checked = true;
                                    SSFilter objTreeFilter = _lstTreeFilters.Find(x => x.FilterName == objSelectedFilterValue.FilterName);
                                    if (objTreeFilter != null)
                                    {
                                        if (objTreeFilter.ExpandNodeTreesWithSelections == true)
                                        {
                                            ExpandNodeTree(objFilterSubNode);
                                        }
                                    }
                                    // Uses the same highlight as a user click.
                                    objFilterSubNode.ForeColor = Color.White;
                                    objFilterSubNode.BackColor = Color.FromArgb(226, 226, 226);
                                }
                            }
                            tvFilters.EndUpdate();
                            _filterSelectionUpdatedFromCode = false;
                        }
                    }
                }
                else
                {
                    // One flag and one update batch cover the whole restore, so
                    // tvFilters_AfterCheckComleted raises no reload for the restored checks.
                    _filterCheckStateUpdatedFromCode = true;
                    tvFilters.BeginUpdate();
                    foreach (SSFilterSelectedValue objSelectedFilterValue in _lstLastSelectedFilterValues)
                    {
                        TreeNode objFilterNode = tvFilters.Nodes.Find(objSelectedFilterValue.FilterName, true).FirstOrDefault();
                        SSFilter objTreeFilter = _lstTreeFilters.Find(x => x.FilterName == objSelectedFilterValue.FilterName);

                        if (objFilterNode != null)
                        {
                            // Each stored value is unquoted back to the Name given to its leaf.
                            foreach (string item in SplitQuotedFilterValues(objSelectedFilterValue.FilterValues))
                            {
                                // Stored multi-select values are comma-separated and
                                // single-quoted. Unquoting turns
                                // "'FR'" into the node name "FR".
                                string strNodeName = item;

                                TreeNode objFilterSubNode = objFilterNode.Nodes.Find(strNodeName, true).FirstOrDefault();

                                if (objFilterSubNode != null)
                                {
                                    // Only leaves are checked here; group check states are left to
                                    // the tri-state tree.
                                    if (objFilterSubNode.Nodes.Count == 0)
                                    {
                                        objFilterSubNode.Checked = true;

                                        if (objTreeFilter != null)
                                        {
                                            if (objTreeFilter.ExpandNodeTreesWithSelections == true)
                                            {
                                                ExpandNodeTree(objFilterSubNode);
                                            }      
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Gray painting runs after the checks, inside the same update batch.
                    foreach (TreeNode objTreeFilterItem in tvFilters.Nodes)
                    {
                        if (objTreeFilterItem.Tag != null && (bool?)objTreeFilterItem.Tag ==true)
                        {
                            SetNodeTreeColor(objTreeFilterItem, objTreeFilterItem.BackColor, Color.Gray);
                        }
                        else
                        {
                            ClearNodeTreeColor(objTreeFilterItem);
                        }
                    }
                    tvFilters.EndUpdate();
                    _filterCheckStateUpdatedFromCode = false;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Splits a comma-separated list of single-quoted values. Commas inside quotes stay in the
        /// value, and a doubled quote inside quotes becomes one quote. For example,
        /// "'FR','O''Hare'" gives FR and O'Hare, the inverse of the quoting in
        /// GetMultiSelectionFilterValues.
        /// </summary>
        private static List<string> SplitQuotedFilterValues(string strValues)
        {
            List<string> lstValues = new List<string>();
            System.Text.StringBuilder sbValue = new System.Text.StringBuilder();
            bool blnInQuotes = false;
            for (int i = 0; i < strValues.Length; i++)
            {
                char c = strValues[i];
                if (c == '\'')
                {
                    // A quote followed by another quote while inside quotes is an escaped quote.
                    // Skipping the second one keeps it from toggling the quote state.
                    if (blnInQuotes && i + 1 < strValues.Length && strValues[i + 1] == '\'')
                    {
                        sbValue.Append('\'');
                        i++;
                    }
                    else
                    {
                        blnInQuotes = !blnInQuotes;
                    }
                }
                else if (c == ',' && !blnInQuotes)
                {
                    lstValues.Add(sbValue.ToString());
                    sbValue.Clear();
                }
                else
                {
                    sbValue.Append(c);
                }
            }
            // The last value has no trailing comma, so it is added after the loop.
            lstValues.Add(sbValue.ToString());
            return lstValues;
        }

        /// <summary>
        /// When called off the UI thread, it posts itself with BeginInvoke and returns without
        /// waiting. The posted call finds InvokeRequired false and sets the cursor.
        /// </summary>
        private void ShowWaitCursor()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    var result = this.BeginInvoke((MethodInvoker)(() =>
                    {
                        ShowWaitCursor();
                    }));
                }
                else
                {
                    this.Cursor = Cursors.WaitCursor;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Same marshaling as ShowWaitCursor; it puts the control's cursor back to the default.
        /// </summary>
        private void HideWaitCursor()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    var result = this.BeginInvoke((MethodInvoker)(() =>
                    {
                        HideWaitCursor();
                    }));
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Recursively search through multi select filters to find filter names and values that were checked
        /// and record them within their corresponding lists
        /// </summary>
        private void GetMultiSelectionFilterValues(TreeNode objFilterParentNode, ref string strFilterText, ref string strFilterValue)
        {
            // Depth-first walk through checked children only. Each leaf reached adds ",'Text'" to
            // the texts and ",'Name'" to the values, with any single quote doubled; for example, a
            // Text of O'Hare adds ",'O''Hare'". The caller strips the leading comma.
            try
            {
                // A leaf below the filter's top node is a value; the top node of a filter without values is none.
                if (objFilterParentNode.Nodes.Count == 0 && objFilterParentNode.Parent != null)
                {
                    strFilterText = strFilterText + ",'" + objFilterParentNode.Text.Replace("'", "''") + "'";
                    strFilterValue = strFilterValue + ",'" + objFilterParentNode.Name.Replace("'", "''") + "'";
                }
                else
                {
                    foreach (TreeNode objSubFilterSelectionParentNode in objFilterParentNode.Nodes)
                    {
                        if (objSubFilterSelectionParentNode.Checked)
                        {
                            GetMultiSelectionFilterValues(objSubFilterSelectionParentNode, ref strFilterText, ref strFilterValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Follows checked children down from the filter node and appends each leaf's Text and Name
        /// with no separator. Called on the filter node, it normally yields the one picked leaf.
        /// </summary>
        private void GetSingleSelectionFilterValue(TreeNode objFilterParentNode, ref string strFilterText, ref string strFilterValue)
        {
            try
            {
                if (objFilterParentNode.Nodes.Count == 0)
                {
                    strFilterText = strFilterText + objFilterParentNode.Text;
                    strFilterValue = strFilterValue + objFilterParentNode.Name;
                }
                else
                {
                    foreach (TreeNode objSubFilterSelectionParentNode in objFilterParentNode.Nodes)
                    {
                        if (objSubFilterSelectionParentNode.Checked)
                        {
                            GetSingleSelectionFilterValue(objSubFilterSelectionParentNode, ref strFilterText, ref strFilterValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// When given a filter tree node the root of the node will be returned
        /// </summary>
        private TreeNode GetFilterTopNode(TreeNode objNode)
        {
            // Walks Parent up to level 0 and returns that filter node. On an exception it returns
            // a new, detached node, so comparisons with tree nodes then fail.
            try
            {
                TreeNode objRetValue = objNode;
                while (objRetValue.Level > 0)
                {
                    objRetValue = objRetValue.Parent;
                }

                return objRetValue;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
                return new TreeNode();
            }
        }

        /// <summary>
        /// Expand all parent nodes of a given tree node
        /// </summary>
        private void ExpandNodeTree(TreeNode objNode)
        {
            // Expands every ancestor but not the node itself, so a picked leaf becomes visible
            // when the tree is drawn.
            try
            {
                TreeNode objRetValue = objNode;
                while (objRetValue.Level > 0)
                {
                    objRetValue = objRetValue.Parent;
                    objRetValue.Expand();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.PivotLoadFilterNodes); /* A filter is not able to expand and shows no filter values. We advise you to close other open Excel windows and reopen this Pivot, or delete your local cache files and restart excel. */
            }
        }

        /// <summary>
        /// Change the color of all the nodes given a tree node
        /// </summary>
        private void ClearNodeTreeColor(TreeNode objNodeToClear)
        {
            // Resets the node and all its descendants to the tree's own back and fore colors.
            SetNodeTreeColor(objNodeToClear, tvFilters.BackColor, tvFilters.ForeColor);
        }

        /// <summary>
        /// Recursively set the foreground and background color of a given tree node
        /// </summary>
        private void SetNodeTreeColor(TreeNode objNodeToSet, Color backColor, Color foreColor)
        {
            // Assigns each color only when it differs, then recurses into every child. A gray fore
            // color set here is what the click, select and check handlers test.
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


                foreach (TreeNode childNode in objNodeToSet.Nodes)
                {
                    SetNodeTreeColor(childNode, backColor, foreColor);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Raise the filter selection change event
        /// </summary>
        private void RefreshImportData(bool bRefreshDataForAllSheets)
        {
            // A null filter name tells subscribers that no single filter triggered the refresh.
            RefreshImportData(null, bRefreshDataForAllSheets);
        }

        /// <summary>
        /// Raise the filter selection change event
        /// </summary>
        private void RefreshImportData(string filterName, bool bRefreshDataForAllSheets)
        {
            // The event is raised only when someone subscribes, and then only if there is at least
            // one pick or multi-select is on. In multi-select mode an empty list still means
            // something: nothing is checked.
            try
            {
                if (OnFilterSelectionChanged != null)
                {
                    if (_lstLastSelectedFilterValues.Count > 0 || _enableMultiSelectTreeFilters)
                    {
                        OnFilterSelectionChangedEventArgs e = new OnFilterSelectionChangedEventArgs();
                        // Subscribers receive the live pick list, not a copy.
                        e.lstSelectedFilterValues = _lstLastSelectedFilterValues;
                        e.filterName = filterName;
                        e.bRefreshDataForAllSheets = bRefreshDataForAllSheets;
                        OnFilterSelectionChanged(this, e);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

        /// <summary>
        /// Get the unique filter values 
        /// </summary>
        private void GetFilterData_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and touches no controls. It gathers cell parameters from
            // every filter's SQL, then fetches all filter rows in one call into e.Result, copying
            // the ref results into fields for the completion handler.
            try
            {
                string strMessage = "";
                List<CellParameter> lstCellParameters = new List<CellParameter>();
                foreach (SSFilter objfilter in _lstTreeFilters)
                {
                    string strFilterName = "";
                    lstCellParameters.AddRange(CellParameter.GetCellParametersInQuery(objfilter.SQLQuery, objfilter.FilterName, ref strMessage));

                    // The first filter whose SQL yields a message stops the work. e.Result stays
                    // unset and the completion handler shows the message.
                    if (strMessage.Length > 0)
                    {
                        _strErrorMsg = strMessage;
                        return;
                    }
                }

                bool blnHasMultiLevelFilters = false;

                // The result is read in GetFilterData_RunWorkerCompleted as a list of
                // SSFilterRows.
                e.Result = Database.Import.GetFilterValues(_lstTreeFilters, _lstLastSelectedFilterValues, lstCellParameters, ref blnHasMultiLevelFilters, ref strMessage, _objWindowsUser, _objDBConnection, _objSSWorkbook.SQLPasswordNotSavedInDocument, _objSSWorkbook.objDocumentUserMode, _objSSWorkbook.objPersistedDocSettings);
                _HasMultiLevelFilters = blnHasMultiLevelFilters;
                _strErrorMsg = strMessage;
            }
            catch (Exception ex)
            {
                // CancelLoadFilter detaches both handlers and hides the wait cursor;
                // HideWaitCursor marshals itself to the UI thread.
                CancelLoadFilter();
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // Timeouts get their own message; other failures get a generic load message.
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Language.DatabaseTimeoutError); /* Your data could not load because of a database timeout. If you use the Pivot designer please set a higher timeout. The value can be found in tab 0. Admin. */
                }
                else
                {
                    AddinUtilities.ShowWarningMsg(Language.PivotLoadFilterNames); /* An error occured while loading the filter names from the database. No filter could be loaded. */
                }
            }
        }

        /// <summary>
        /// Evaluate the result data and display any messages if any errors occured
        /// </summary>
        private void GetFilterData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Re-posts itself to the UI thread when needed, since everything below touches
                // controls.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(
                    (MethodInvoker)delegate { GetFilterData_RunWorkerCompleted(sender, e); }
                    );
                    return;
                }
                                
                // Detaching here lets the next RefreshFilterPane attach exactly one fresh pair.
                _objBackgroundWorker.DoWork -= new DoWorkEventHandler(GetFilterData_DoWork);
                _objBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(GetFilterData_RunWorkerCompleted);

                // On a worker error or cancellation the tree is emptied, and no event is raised.
                if ((e.Error != null) || e.Cancelled)
                {
                    CancelLoadFilter();

                    tvFilters.Nodes.Clear();
                    return;
                }

                // A message from the worker also empties the tree and is shown to the user.
                if (_strErrorMsg.Length > 0)
                {
                    CancelLoadFilter();

                    tvFilters.Nodes.Clear();

                    AddinUtilities.ShowWarningMsg(_strErrorMsg);
                    return;
                }

                // Multi-level filters need the IntelligentFilters feature. Without it, the tree is
                // left as it was and the licence dialog is shown.
                if (_HasMultiLevelFilters)
                {
                    if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.IntelligentFilters))
                    {
                        HideWaitCursor();
                        LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.IntelligentFilters);
                        return;
                    }
                }

                _lstTreeFiltersItems = (List<SSFilterRows>)e.Result;

                // Resolves the active sheet's managed name, so the tree shows what that sheet
                // uses.
                string currentSheetManagedSheetName = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook).objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                PopulateTreeFilterItems(currentSheetManagedSheetName);

                // Cleared before restoring picks, so from now on clicks prompt and reload
                // normally.
                _IsDocumentOpening = false;
                SelectPreviousOrDefaultFilterItems();
                // Each completed load raises the change event once, with the all-sheets flag given
                // to RefreshFilterPane.
                RefreshImportData(_bRefreshDataForAllSheets); 
                HideWaitCursor();
            }
            catch (Exception ex)
            {
                CancelLoadFilter();

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.PivotLoadFilterValues); /* A filter might not be showing all of its values correctly. We advise you to close other open Excel windows and reopen this Pivot, or delete your local cache files and restart excel. */
            }
        }

        /// <summary>
        /// Ends a load early. It detaches both worker handlers and puts Excel's EnableEvents,
        /// ScreenUpdating and cursor back to their normal values, then hides the pane's wait
        /// cursor.
        /// </summary>
        private void CancelLoadFilter()
        {
            try
            {
                _objBackgroundWorker.DoWork -= new DoWorkEventHandler(GetFilterData_DoWork);
                _objBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(GetFilterData_RunWorkerCompleted);
                Globals.SSAddIn.Application.EnableEvents = true;
                Globals.SSAddIn.Application.ScreenUpdating = true;
                Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;
                HideWaitCursor();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Language.GenericError); /* Generic error */
            }
        }

    }

    /// <summary>
    /// When the selection is changed of a tri-state checkbox of the SelectFilter User Control 
    /// fire an event if the event handler is registered already.
    /// </summary>
    public delegate void OnFilterSelectionChangedEventHandler(object sender, OnFilterSelectionChangedEventArgs args);

    /// <summary>
    /// Returns true when the host has edits not yet submitted; see tvFilters_NodeMouseClick.
    /// </summary>
    public delegate bool OnHasUnsubmittedDataChangesEventHandler();

    /// <summary>
    /// Takes no arguments; the host reads the pane's width itself.
    /// </summary>
    public delegate void OnUserPanelWidthChangedEventHandler();
}
