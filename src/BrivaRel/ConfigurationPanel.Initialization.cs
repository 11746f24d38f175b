/*
 * Sets up and drives the tabbed configuration panel that edits a document's database query
 * settings. InitConfigurationPanel stores the document settings, user and password. It wires each
 * tab's change event to a handler on this panel, initializes the database tab, clears the preview
 * row counts and then refreshes the other tabs through UpdateConfigurationPanel. The Load handler
 * must run before InitConfigurationPanel, because it creates the row-count list that
 * initialization clears. Intro dialogs are shown at most once each, based on flags in the
 * persisted application settings that are saved right after each dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {

        #region Controls

        private IContainer components;
        private TabControl tcDesignerPanel;
        private TabPage tpSettings;
        private DataGridViewImageColumn dataGridViewImageColumn1;
        private TabPage tpColumns;
        private DataGridView gvSort;
        private DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private DataGridViewComboBoxColumn Column1;
        private DataGridViewImageColumn Remove;
        private DataGridViewImageColumn dataGridViewImageColumn2;
        private DataGridViewImageColumn dataGridViewImageColumn3;
        private DataGridViewImageColumn dataGridViewImageColumn4;
        private InfoHeader infofHeaderSort;
        private TabPage tpDatabase;
        /// <summary>
        /// Declared internal rather than private, so other types in the assembly can reach the
        /// database tab directly.
        /// </summary>
        internal DatabaseTabContent ucSelectDatabase;
        private ColumnsTabContent ucTableColumns;
        private TabPage tpFilters;
        private FiltersTabContent ucFiltersTab;
        private TabPage tpSortOld;
        private TabPage tpSort;
        private SortTabContent sortTabContent1;
        private SortTabContent ucSortTab;
        private SettingsTabContent ucSettingsTab;
        private TabPage tpPivot;
        private PivotTabContent ucPivotTab;

        #endregion Controls

        #region Constructors

        public ConfigurationPanel()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        private SSPersistedDocSettings _objDocSettings { get; set; }
        private SSDocUser _objUser { get; set; }
        /// <summary>
        /// Holds the SQL password passed to InitConfigurationPanel in this control's memory; it is
        /// handed on to InitDatabaseTab.
        /// </summary>
        private string _SQLPasswordNotStoredInDoc { get; set; }
        /// <summary>
        /// Stays null until ConfigurationPanel_Load runs; InitConfigurationPanel clears it, so a
        /// Clear on null would throw and make initialization return false.
        /// </summary>
        private List<DesignerPreviewRowCount> _lstPreviewModeRowCounts { get; set; }

        #endregion Properties

        #region Eventhandler

        private void ConfigurationPanel_Load(object sender, EventArgs e)
        {
            try
            {
                // Turns off WinForms automatic scaling, so the control keeps its layout regardless
                // of font or DPI.
                this.AutoScaleMode = AutoScaleMode.None;

                _lstPreviewModeRowCounts = new List<DesignerPreviewRowCount>();
            }
            catch (Exception ex)
            {
                // Failures are logged with the handler's name and reported as a generic warning,
                // so no exception escapes into the WinForms event loop.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        private void tcDesignerPanel_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (tcDesignerPanel.SelectedTab == tcDesignerPanel.TabPages["tpColumns"])
                {
                    // Runs on every switch to the columns tab, before any intro dialog is
                    // considered.
                    ucTableColumns.RepositionHeaderCheckboxes();

                    // Only one intro is shown per switch. With both flags false, the first switch
                    // shows the customize-columns intro and a later switch shows the
                    // drop-down-lists intro. After that, nothing more is shown.
                    if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown)
                    {
                        dlgIntro8CustomizeColumns dlg = new dlgIntro8CustomizeColumns();
                        var window = ExcelWorkbookUtilities.GetExcelWindow();
                        var result = dlg.ShowDialog(window);
                        // The Excel window wrapper is released only after the modal dialog
                        // returns, because it acts as the dialog's owner while the dialog is open.
                        window.ReleaseHandle();

                        // The flag is set and saved to file straight away, so the intro is not
                        // shown again in later sessions; if the dialog throws, the flag stays
                        // false.
                        Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    } 
                    else if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown)
                    {
                        dlgIntro10DropDownLists dlg = new dlgIntro10DropDownLists();
                        var window = ExcelWorkbookUtilities.GetExcelWindow();
                        dlg.ShowDialog(window);
                        window.ReleaseHandle();

                        Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                }

                // Works like the columns check, but with a single one-time intro for the pivot
                // tab.
                if (tcDesignerPanel.SelectedTab == tcDesignerPanel.TabPages["tpPivot"])
                {
                    if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroPivotTabClickedShown)
                    {
                        dlgIntro9Pivot dlg = new dlgIntro9Pivot();
                        var window = ExcelWorkbookUtilities.GetExcelWindow();
                        var result = dlg.ShowDialog(window);
                        window.ReleaseHandle();

                        Globals.SSAddIn.objPersistedApplicationSettings.IntroPivotTabClickedShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        #endregion Eventhandler

        #region Public Methods

        /// <summary>
        /// Returns false when the database tab fails to initialize or when any exception is caught,
        /// and true otherwise. Every call adds another subscription to each tab event; nothing here
        /// removes them.
        /// </summary>
        public bool InitConfigurationPanel(SSPersistedDocSettings objDocSettings, SSDocUser objUser, string SQLPassword, string strStaticSheetName)
        {
            try
            {
                _objDocSettings = objDocSettings;
                _objUser = objUser;
                _SQLPasswordNotStoredInDoc = SQLPassword;

                //set Tab visibility
                EnableTab(tcDesignerPanel.TabPages["tpColumns"], true);
                // All five tabs after the database tab are enabled unconditionally here.
                EnableTab(tcDesignerPanel.TabPages["tpFilters"], true);
                EnableTab(tcDesignerPanel.TabPages["tpSort"], true);
                EnableTab(tcDesignerPanel.TabPages["tpPivot"], true);
                EnableTab(tcDesignerPanel.TabPages["tpSettings"], true);

                //register Eventhandler
                ucSelectDatabase.OnTableSelectionChanged += new DatabaseTabContent.OnTableSelectionChangedEventHandler(OnTableSelectionChanged);
                // Each tab's change event is routed to a matching handler on this panel, which
                // keeps the tabs in step with one another.
                ucSelectDatabase.OnShowAllRowsChanged += new DatabaseTabContent.OnShowAllChangedEventHandler(OnShowAllRowsChanged);
                ucSelectDatabase.OnServerConnectionChanged += new DatabaseTabContent.OnServerConnectionChangedEventHandler(OnServerConnectionChanged);
                ucSelectDatabase.OnRefreshClicked += new DatabaseTabContent.OnRefreshClickedEventHandler(OnRefreshClicked);

                ucTableColumns.OnColumnSettingsChanged += new ColumnsTabContent.OnColumnSettingsChangedEventHandler(OnColumnsChanged);
                ucFiltersTab.OnFilterSettingsChanged += new FiltersTabContent.OnFilterSettingsChangedEventHandler(OnFiltersChanged);
                ucSortTab.OnSortSettingsChanged += new SortTabContent.OnSortSettingsChangedEventHandler(OnSortingChanged);
                ucPivotTab.OnPivotingChanged += new PivotTabContent.OnPivotingChangedEventHandler(OnPivotingChanged);
                ucSettingsTab.OnSettingsChanged += new SettingsTabContent.OnSettingsChangedEventHandler(OnSettingsChanged);

                // The wait cursor is set before the database tab loads; Invalidate asks for a
                // repaint so the change shows during the work.
                this.Cursor = Cursors.WaitCursor;
                Invalidate();

                //Aufzeitmessung starten
                Stopwatch objSW = Stopwatch.StartNew();

                // Tab Database Init
                if (ucSelectDatabase.InitDatabaseTab(_objDocSettings, _SQLPasswordNotStoredInDoc) == false)
                {
                    // On a failed database init, the cursor is restored before returning false,
                    // and the other tabs are not updated.
                    this.Cursor = Cursors.Default;
                    Invalidate();
                    return false;
                }

                objSW.Stop();

                // Row counts gathered for a previous configuration are discarded before the other
                // tabs are refreshed.
                _lstPreviewModeRowCounts.Clear();

                // Restliche Tabs Init
                UpdateConfigurationPanel(strStaticSheetName);

                // The select-table intro takes priority; the trial intro is considered only once
                // that intro has been shown and the table-loaded intro has also been shown.
                if (Globals.SSAddIn.objPersistedApplicationSettings.IntroSelectTableShown == false)
                {
                    // Shown modelessly and kept in a shared field, so this method returns while
                    // the dialog is still open.
                    Globals.SSAddIn.objdlgIntro3SelectTable = new dlgIntro3SelectTable();
                    var window = ExcelWorkbookUtilities.GetExcelWindow();
                    Globals.SSAddIn.objdlgIntro3SelectTable.Show(window);
                    // Repositioned after Show, once the dialog has a window.
                    Globals.SSAddIn.objdlgIntro3SelectTable.RePositionDialog();
                    window.ReleaseHandle();

                    Globals.SSAddIn.objPersistedApplicationSettings.IntroSelectTableShown = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                }
                else if (Globals.SSAddIn.objPersistedApplicationSettings.IntroTableLoadedShown == true)
                {
                    // If the table-loaded intro has not been shown yet, no dialog appears on this
                    // call.
                    if (Globals.SSAddIn.objPersistedApplicationSettings.IntroSwitchTrialShown == false)
                    {
                        dlgIntroSwitchTrial objdlgIntroSwitchTrial = new dlgIntroSwitchTrial();
                        var window = ExcelWorkbookUtilities.GetExcelWindow();
                        var result = objdlgIntroSwitchTrial.ShowDialog();
                        window.ReleaseHandle();

                        Globals.SSAddIn.objPersistedApplicationSettings.IntroSwitchTrialShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);

                // Callers see false for any exception, the same as for a failed database tab init.
                return false;
            }
        }

        #endregion Public Methods
    }
}
