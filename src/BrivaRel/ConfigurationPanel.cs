using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
	public partial class ConfigurationPanel : UserControl
	{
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
		private DatabaseTabContent ucSelectDatabase;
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

		public ConfigurationPanel()
		{
			InitializeComponent();
		}

		BrivaRel.GarvaNor.SSPersistedDocSettings _objDocSettings { get; set; }
		BrivaRel.GarvaNor.SSDocUser _objUser { get; set; }
		string _SQLPasswordNotStoredInDoc { get; set; }
		private List<DesignerPreviewRowCount> _lstPreviewModeRowCounts { get; set; }

		private void ConfigurationPanel_Load(object sender, EventArgs e)
		{
			try
			{
				// never scale with different font size, as it causes resizing trouble with designer
				this.AutoScaleMode = AutoScaleMode.None;

				_lstPreviewModeRowCounts = new List<DesignerPreviewRowCount>();
			}
			catch (Exception e2)
			{
				// handle any exception and don't rethrow
				AddinUtilities.HandleError(e2.ToString(), MethodBase.GetCurrentMethod().Name);

				AddinUtilities.ShowWarningMsg("An error occurred while initializing the BrivaRel Designer. You can try to restart BrivaRel and select the table in the Database tab to redisplay the BrivaRel Designer.");
			}
		}

		private void tcDesignerPanel_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// check for columns tab click
				if (tcDesignerPanel.SelectedTab == tcDesignerPanel.TabPages["tpColumns"])
				{
					// reposition header checkboxes of columns tab
					ucTableColumns.RepositionHeaderCheckboxes();

					// check if the Columns tab intro was not yet shown
					if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown)
					{
						// show columns tab intro dialog
						var oDialogIntro08CustomizeColumns = new dlgIntro08CustomizeColumns();
						var win = ExcelWorkbookUtilities.GetExcelWindow();
						var result = oDialogIntro08CustomizeColumns.ShowDialog(win);
						win.ReleaseHandle();

						// set flag of intro shown
						Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown = true;

						// persist to file
						Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
					}
					else if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown)
					{
						// show drop down lists intro dialog
						var win = ExcelWorkbookUtilities.GetExcelWindow();
						Globals.SSAddIn.objdlgDropDownLists = new dlgIntro10DropDownLists();
						Globals.SSAddIn.objdlgDropDownLists.Show(win);
						// The modeless dialog stays open after Show returns, yet the owner
						// wrapper's handle is released right away.
						win.ReleaseHandle();

						// set flag of intro shown
						Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = true;

						// persist to file
						Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
					}
				}

				// check for pivot tab click
				if (tcDesignerPanel.SelectedTab == tcDesignerPanel.TabPages["tpPivot"])
				{
					// check if the Pivot tab intro was not yet shown
					if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroPivotTabClickedShown)
					{
						// show pivot tab intro dialog
						var oDialogIntro09Pivot = new dlgIntro09Pivot();
						var win = ExcelWorkbookUtilities.GetExcelWindow();
						var result = oDialogIntro09Pivot.ShowDialog(win);
						win.ReleaseHandle();

						// set flag of intro shown
						Globals.SSAddIn.objPersistedApplicationSettings.IntroPivotTabClickedShown = true;

						// persist to file
						Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
					}
				}
			}
			catch (Exception e2)
			{
				// handle any exception and don't rethrow
				AddinUtilities.HandleError(e2.ToString(), MethodBase.GetCurrentMethod().Name);

				AddinUtilities.ShowWarningMsg("An error occurred while opening the selected tab, the BrivaRel Designer may need a restart of BrivaRel.");
			}
		}

		/// <summary>
		/// Returns false if the database tab cannot be initialised or if anything throws. Errors
		/// are reported to the user, never rethrown.
		/// </summary>
		public bool InitConfigurationPanel(BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings, BrivaRel.GarvaNor.SSDocUser objUser, string SQLPassword, string strStaticSheetName)
		{
			try
			{
				_objDocSettings = objDocSettings;
				_objUser = objUser;
				// The password is handed in apart from objDocSettings and passed to
				// InitDatabaseTab below.
				_SQLPasswordNotStoredInDoc = SQLPassword;

				// enable tabs
				EnableTab(tcDesignerPanel.TabPages["tpColumns"], true);
				EnableTab(tcDesignerPanel.TabPages["tpFilters"], true);
				EnableTab(tcDesignerPanel.TabPages["tpSort"], true);
				EnableTab(tcDesignerPanel.TabPages["tpPivot"], true);
				EnableTab(tcDesignerPanel.TabPages["tpSettings"], true);

				// register database tabe events
				ucSelectDatabase.OnTableSelectionChanged += OnTableSelectionChanged;
				ucSelectDatabase.OnShowAllRowsChanged += OnShowAllRowsChanged;
				ucSelectDatabase.OnServerConnectionChanged += OnServerConnectionChanged;
				ucSelectDatabase.OnRefreshClicked += OnRefreshClicked;

				// Events for columns, filters, sorting, pivot, and settings
				ucTableColumns.OnColumnSettingsChanged += OnColumnsChanged;
				ucFiltersTab.OnFilterSettingsChanged += OnFiltersChanged;
				ucSortTab.OnSortSettingsChanged += OnSortingChanged;
				ucPivotTab.OnPivotingChanged += OnPivotingChanged;
				ucSettingsTab.OnSettingsChanged += OnSettingsChanged;

				// show wait cursor while connecting to database
				this.Cursor = Cursors.WaitCursor;
				this.Invalidate();

				// query any data
				Stopwatch sw = Stopwatch.StartNew();
				// On failure the default cursor is restored before returning.
				if (!ucSelectDatabase.InitDatabaseTab(_objDocSettings, _SQLPasswordNotStoredInDoc))
				{
					// show default cursor
					this.Cursor = Cursors.Default;
					this.Invalidate();

					return false;
				}
				sw.Stop();

				// Load creates this list, so Load must have run before this call. Otherwise Clear
				// throws, the catch below reports it, and the method returns false.
				_lstPreviewModeRowCounts.Clear();

				// update the configuration panel
				UpdateConfigurationPanel(strStaticSheetName);

				// show default cursor
				this.Cursor = Cursors.Default;
				this.Invalidate();

				// check if user did select a table already
				bool blnTableSelected = false;

				// check if the Select Table intro was not yet shown
				if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroSelectTableShown)
				{
					// show select table intro dialog
					var win = ExcelWorkbookUtilities.GetExcelWindow();
					Globals.SSAddIn.objdlgSelectTable = new dlgIntro03SelectTable();
					Globals.SSAddIn.objdlgSelectTable.Show(win);
					win.ReleaseHandle();

					// set flag of intro shown
					Globals.SSAddIn.objPersistedApplicationSettings.IntroSelectTableShown = true;

					// persist to file
					Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

					// intercept table selection changed event to show next introduction
					ucSelectDatabase.OnTableSelectionChanged += ucSelectDatabase_OnTableSelectionChangedIntro;

					// no need to display swith trial dialog right now
					blnTableSelected = true;
				}
				else
				{
					// if progress vialog still opened make sure to set flag
					if (Globals.SSAddIn.objdlgIntroProgressExpanded != null)
					{
						// The progress dialog may already be closed, and TableSelected is only
						// called on a live form.
						if (!Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed)
						{
							Globals.SSAddIn.objdlgIntroProgressExpanded.TableSelected();
						}
					}
				}

				// check if the SwitchTrial intro was not yet shown
				if (!Globals.SSAddIn.objPersistedApplicationSettings.IntroSwitchTrialShown && !blnTableSelected)
				{
					// only display if in trial mode
					if (Globals.SSAddIn.objAddInSettings.IsTrialLicense)
					{
						// show select table intro dialog
						var oDialog = new dlgIntroSwitchTrial();
						var win = ExcelWorkbookUtilities.GetExcelWindow();
						var result = oDialog.ShowDialog(win);
						win.ReleaseHandle();

						// set flag of intro shown
						Globals.SSAddIn.objPersistedApplicationSettings.IntroSwitchTrialShown = true;

						// persist to file
						Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
					}
				}

				return true;
			}
			catch (Exception e)
			{
				// handle any exception and don't rethrow
				// show default cursor
				this.Cursor = Cursors.Default;
				this.Invalidate();

				AddinUtilities.HandleError(e.ToString(), MethodBase.GetCurrentMethod().Name);

				AddinUtilities.ShowWarningMsg("An error occurred initializing the BrivaRel Designer. " +
					"BrivaRel may need a restart in order to restore full functionality.");

				return false;
			}
		}
	}
}
