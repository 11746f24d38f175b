/*
 * Wraps one Excel workbook together with the add-in's state for that document: database connection
 * settings, the filter and designer task panes, change-tracking lists, background workers and
 * event flags. Each constructor adds the wrapper to Globals.SSAddIn.lstSSWorkbooks and then runs
 * the shared initializer. That initializer resets state, creates the user filter pane and then
 * branches. A new workbook gets fresh settings with a new GUID. An opened workbook reuses its
 * persisted settings, may prompt for a SQL password, and may close itself if the user cancels. The
 * designer pane is only built later, by EnableDesignerMode.
 */
using System;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using System.Collections.Generic;
using Microsoft.Office.Tools.Excel;

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {
        /// <summary>
        /// The wrapped Excel workbook. The setter is private, and the shared initializer assigns it
        /// first, before any init step reads objWB.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Workbook objWB { get; private set; }
        public bool IsRangeBeingSelected { get; set; }
        public bool IsImportIntoCellBeingSelected { get; set; }
        public bool IsImportDataRefreshedAfterExportModified { get; set; }
        /// <summary>
        /// Set to true only while EnableDesignerMode creates or shows the designer pane, and set
        /// back to false straight after. It marks the span in which code, not the pane itself,
        /// changes the designer pane.
        /// </summary>
        private bool _isDesignerTaskPaneUpdatedFromCode { get; set; }
        public SSPersistedDocSettings objPersistedDocSettings { get; set; }
        /// <summary>
        /// Password held only in memory. Init_OpenedSSWorkbook fills it from the machine's saved
        /// passwords or from the connection dialog, and EnableDesignerMode refreshes it when a
        /// saved password is found; it starts as an empty string.
        /// </summary>
        public string SQLPasswordNotSavedInDocument { get; set; }
        public string WorkbookNameWhenClosed { get; set; }
        public bool pasteOverTableBorderFirstEventFired { get; set; } // Added as the paste over table border fires twice
        private DateTime _lastTimeReadOnlyDialogShown { get; set; }
        public List<Guid> lstSSDesignerSettingsToBeDeleted { get; set; }
        public dlgManageExports objDlgManageExports { get; set; }
        public dlgEditExport objDlgEditExports { get; set; }
        public SSDocumentMode objDocumentUserMode { get; set; }

        /// <summary>
        /// Export and import change lists. A new workbook starts with them empty, and
        /// Init_OpenedSSWorkbook rebuilds them by clearing and refilling from
        /// DBSyncChangeTrackingUtility.
        /// </summary>
        public List<ExportChangeTracking> lstExportChangeTracking { get; set; }
        public List<ImportChangeTracking> lstImportChangeTracking { get; set; }

        //VBA API  public properties
        public bool VBAAPI_ImportDataLoadedEventEnabled { get; set; }
        /// <summary>
        /// These VBA API switches, and the one above them, all start as false in the shared
        /// initializer and are not set anywhere else in this class.
        /// </summary>
        public bool VBAAPI_SaveCompletedEnabled { get; set; }
        public bool VBAAPI_BeforeSaveEnabled { get; set; }
        public bool VBAAPI_DisableExportDataAfterSave { get; set; }
        public bool VBAAPI_DisableProtectionAfterImport { get; set; }

        /// <summary>
        /// There are two separate workers, one kept for saves. Both are created in the shared
        /// initializer, before either init path runs.
        /// </summary>
        private SSBackgroundWorker objBackgroundWorker { get; set; }
        private SSBackgroundWorker objSaveBackgroundWorker { get; set; }

        #region Constructors ############################################################################################################################

        /// <summary>
        /// Use this constructor for a workbook with no persisted settings. Passing null settings
        /// sends the shared initializer down the new-workbook path, and the cancel flag it returns
        /// is dropped because a new workbook never prompts.
        /// </summary>
        public SSWorkbook(Microsoft.Office.Interop.Excel.Workbook objWB)
        {
            try
            {
                bool UserCanceled = false;
                // The workbook is registered before initialization. An exception reaching this
                // catch, or the shared initializer's own catch, takes it back out of the list.
                Globals.SSAddIn.lstSSWorkbooks.Add(this);
                this.SSWorkbookConsctructor(objWB, null, ref UserCanceled);
            }
            catch (Exception ex)
            {
                // List.Remove just returns false if the inner catch has already removed this
                // instance, so calling it twice is harmless.
                bool removed = Globals.SSAddIn.lstSSWorkbooks.Remove(this);

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");
            }
        }

        /// <summary>
        /// Use this constructor for an opened workbook. UserCanceled comes back true when
        /// Init_OpenedSSWorkbook reports a cancel, which happens when the user dismisses the
        /// connection dialog (the workbook is then closed) or when initialization fails. Null
        /// settings behave like the new-workbook constructor.
        /// </summary>
        public SSWorkbook(Microsoft.Office.Interop.Excel.Workbook objWB, SSPersistedDocSettings objDocSettings, ref bool UserCanceled)
        {
            try
            {
                Globals.SSAddIn.lstSSWorkbooks.Add(this);

                this.SSWorkbookConsctructor(objWB, objDocSettings, ref UserCanceled);
            }
            catch (Exception ex)
            {
                bool removed = Globals.SSAddIn.lstSSWorkbooks.Remove(this);

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");
            }
        }

        /// <summary>
        /// Shared initializer. It must set objWB, the flags, the change lists and the workers
        /// before the init paths run, because Init_OpenedSSWorkbook calls Clear on the change lists
        /// and reads objWB straight away.
        /// </summary>
        private void SSWorkbookConsctructor(Microsoft.Office.Interop.Excel.Workbook objWB, SSPersistedDocSettings objExistingDocSettings, ref bool UserCanceled)
        {
            try
            {
                this.objWB = objWB;

                // Reset first so the new-workbook path, which never prompts, reports "not
                // cancelled".
                UserCanceled = false;

                IsRangeBeingSelected = false;
                IsImportIntoCellBeingSelected = false;
                IsImportDataRefreshedAfterExportModified = false;
                this._isDesignerTaskPaneUpdatedFromCode = false;

                //VBA API
                VBAAPI_ImportDataLoadedEventEnabled = false;
                VBAAPI_SaveCompletedEnabled = false;
                VBAAPI_BeforeSaveEnabled = false;
                VBAAPI_DisableExportDataAfterSave = false;
                VBAAPI_DisableProtectionAfterImport = false;

                SQLPasswordNotSavedInDocument = "";
                WorkbookNameWhenClosed = "";
                pasteOverTableBorderFirstEventFired = false;

                _lastTimeReadOnlyDialogShown = new DateTime(1900, 1, 1, 0, 0, 0);
                // Every wrapper starts in Design mode, and that mode is passed on to the
                // connection dialog and the filter pane.
                objDocumentUserMode = SSDocumentMode.Design;

                lstExportChangeTracking = new List<ExportChangeTracking>();
                lstImportChangeTracking = new List<ImportChangeTracking>();

                objBackgroundWorker = new SSBackgroundWorker();

                objSaveBackgroundWorker = new SSBackgroundWorker();

                // Null settings mean the workbook has no stored document settings yet, so it is
                // treated as new.
                if (objExistingDocSettings == null)
                {
                    // The new GUID identifies this document. For example, Init_OpenedSSWorkbook
                    // includes it in the usage tracking entry when the workbook is reopened.
                    this.objPersistedDocSettings = new SSPersistedDocSettings(Guid.NewGuid());

                    // AES is turned on only when the application is not set to prefer legacy
                    // encryption. Otherwise UseAESEncryption keeps the value the new settings
                    // object starts with.
                    if (Globals.SSAddIn.objPersistedApplicationSettings.UseLegacyEncryptionByDefault == false)
                    {
                        //Use the new encryption
                        this.objPersistedDocSettings.UseAESEncryption = true;
                    }

                    CreateUserPanel(); // Only create the userpanel no need to create the design panel, this will be created when design mode is activated
                    // Runs after CreateUserPanel and after the settings are assigned, so the pane
                    // exists and the default connection can be copied into settings that are
                    // already in place.
                    Init_NewSSWorkbook();
                }
                else
                {
                    this.objPersistedDocSettings = objExistingDocSettings;

                    CreateUserPanel(); // Only create the userpanel no need to create the design panel, this will be created when design mode is activated
                    // True means the user cancelled the connection prompt (the workbook has
                    // already been closed) or opening failed.
                    UserCanceled = Init_OpenedSSWorkbook();

                }

                // The AutoSave switch-off is attached only to workbooks that IsSavedOnSharepoint
                // reports and that are not read-only.
                if (ExcelWorkbookUtilities.IsSavedOnSharepoint(this.objWB))
                {
                    if (this.objWB.ReadOnly == false)
                    {
                        AddinUtilities.AttachAutoSaveSwitchAutoOff(this.objWB);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures that reach this catch unregister the wrapper, so the list holds no
                // half-built instance that got here.
                Globals.SSAddIn.lstSSWorkbooks.Remove(this);

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");
            }
        }

        #endregion

        #region Init workbook ################################# 

        /// <summary>
        /// Prepares a workbook that has just been created. It records the add-in version and the
        /// workbook name, copies the default connection from the application settings, hides the
        /// filter pane and unchecks its ribbon button, and subscribes to events last, once that
        /// state is in place.
        /// </summary>
        private void Init_NewSSWorkbook()
        {
            try
            {
                this.objPersistedDocSettings.CreatedWithAddInVersion = AddinUtilities.GetSSAddInVersion();

                this.WorkbookNameWhenClosed = this.objWB.Name;
                this.objPersistedDocSettings.DatabaseConnection = Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection;

                SetImportFilterPanelVisability(false);
                Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(false);

                this.SubscribeToEvents();
            }
            catch (Exception ex)
            {

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");
            }
        }

        /// <summary>
        /// Sets up a workbook that was opened with persisted settings. It returns true when the
        /// caller should treat opening as cancelled: either the user dismissed the connection
        /// dialog and the workbook was closed, or an exception occurred. It returns false on normal
        /// completion.
        /// </summary>
        public bool Init_OpenedSSWorkbook()
        {
            try
            {

                LogHandler.LogInfoLevelDebug(@"Trace - Workbook was opened from the environment", System.Reflection.MethodInfo.GetCurrentMethod().Name);

                this.WorkbookNameWhenClosed = objWB.Name;

                // Track the event before showing the authenticate Window
                UsageTracking.TrackAction("App_Event", "Name=Workbook_Opened;" + "SSDocId=" + objPersistedDocSettings.SSDoc_GUID.ToString() + ";" + "Description=Event workbook opened;" + "Workbook=" + objWB.Name + ";" + ";");

                // The password is only resolved for SQL-account authentication where the document
                // does not store the password. Other authentication types skip straight to pane
                // and data setup.
                if (objPersistedDocSettings.DatabaseConnection.AuthenticationType == SSAuthenticationType.SQLAccount)
                {

                    if (objPersistedDocSettings.DatabaseConnection.SQLSavePassword == false)
                    {

                        // Find returns the first remembered server whose instance name matches the
                        // document's server, or null when there is none.
                        SSUsedServers objFoundServer = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(delegate (SSUsedServers objSSLastUsedSQLServer)
                        {
                            return objSSLastUsedSQLServer.ServerInstance == objPersistedDocSettings.DatabaseConnection.SQLServerName;
                        });

                        bool passwordTakenFromMachine = false;

                        if (objFoundServer != null)
                        {
                            if (objFoundServer.SavePasswordOnMachine == true)
                            {
                                string strSQLPassword = ""; //do not use the object parameter for deciding if a password is stored or not
                                // DoesSavedPasswordExists writes any stored password into
                                // strSQLPassword through ref. Its return value alone decides
                                // whether the dialog below can be skipped.
                                bool PasswordExists =
                                    Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(
                                        objPersistedDocSettings.DatabaseConnection.SQLServerName, objPersistedDocSettings.DatabaseConnection.SQLUserName, ref strSQLPassword);

                                SQLPasswordNotSavedInDocument = strSQLPassword;
                                passwordTakenFromMachine = PasswordExists;
                            }
                        }

                        if (passwordTakenFromMachine == false)
                        {
                            // The Excel main window is wrapped as the owner so the dialog is modal
                            // to Excel. ReleaseHandle detaches the wrapper afterwards without
                            // touching the window itself.
                            NativeWindow winExcel = ExcelWorkbookUtilities.GetExcelWindow();
                            dlgDatabaseConnection dlgDBConnection = new dlgDatabaseConnection(objPersistedDocSettings.DatabaseConnection, SQLPasswordNotSavedInDocument, AddinUtilities.GetAddInSettings().objApplicationMode, objDocumentUserMode, false, false);
                            DialogResult dlgResult = dlgDBConnection.ShowDialog(winExcel);
                            winExcel.ReleaseHandle();

                            if (dlgDBConnection.DialogResult == DialogResult.OK)
                            {
                                if (dlgDBConnection.objUpdatedDBConnection.AuthenticationType == SSAuthenticationType.SQLAccount)
                                {
                                    if (dlgDBConnection.objUpdatedDBConnection.SQLSavePassword == false)
                                    {
                                        // do not save password, if no password has been entered request it again.
                                        if (dlgDBConnection.strSQLPasswordNotSavedInDocument.Length == 0)
                                        {
                                            // The user kept SQL-account authentication with
                                            // password saving off but entered an empty password.
                                            // The method restarts from the top, which repeats the
                                            // machine lookup and shows the dialog again. This
                                            // loops until a password is entered, the settings
                                            // change, or the user cancels. The recursive call's
                                            // result is returned as this call's result.
                                            dlgDBConnection.Dispose();
                                            return Init_OpenedSSWorkbook();
                                        }
                                    }
                                }

                                // The connection chosen in the dialog replaces the persisted one,
                                // so later saves carry the user's changes.
                                objPersistedDocSettings.DatabaseConnection = dlgDBConnection.objUpdatedDBConnection;

                                SQLPasswordNotSavedInDocument = dlgDBConnection.strSQLPasswordNotSavedInDocument;
                                dlgDBConnection.Dispose();

                            }
                            else
                            {
                                LogHandler.LogInfo("UserCanceled", "dlgDatabaseConnection.Windows.Forms.DialogResult.Cancel - Loading and initializing the workbook was cancelled. Calling Excel.Workbook.Close()");
                                dlgDBConnection.Dispose();

                                // The flag is raised before Close so it is already set while Excel
                                // processes the close. The cast to _Workbook is needed because in
                                // the interop types the name Close is used by both a method and an
                                // event.
                                Globals.SSAddIn.IsWorkbookClosedFromCode = true;

                                ((Microsoft.Office.Interop.Excel._Workbook)objWB).Close(Type.Missing, Type.Missing, Type.Missing);

                                // Signals a cancel to the constructor through UserCanceled; the
                                // rest of the setup is skipped.
                                return true;
                            }
                        }

                    }
                }

                Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;



                // Pane visibility and the ribbon toggle are restored from the persisted
                // IsUserPanelVisible value, so the two stay in step.
                SetImportFilterPanelVisability(objPersistedDocSettings.IsUserPanelVisible);
                Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(objPersistedDocSettings.IsUserPanelVisible);

                // When data is not refreshed on open, the last selected filter values are
                // discarded, so the pane starts with no previous selection.
                if (objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened == false)
                {
                    objPersistedDocSettings.lstLastSelectedFilterValues.Clear();
                }

                // The filter pane is only refreshed when filters are defined and the active sheet
                // is a managed sheet, that is, when GetStaticSheetName returns a non-empty name.
                if (objPersistedDocSettings.lstSSImportFilters.Count > 0)
                {
                    string currentSheetManagedSheetName = objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                    if (currentSheetManagedSheetName != "")
                    {


                        //The filter will only be updated when switching active sheet in the users workbook
                        SSDesignerSetting objFilterSheetSettings = objPersistedDocSettings.lstSSDesignerSettings.Find(delegate (SSDesignerSetting objFilterSetting)
                        {
                            return objFilterSetting.ManagedSheetName == currentSheetManagedSheetName;

                        });

                        // objFilterSheetSettings is null when no designer setting matches the
                        // sheet, and ?. then passes null filter settings. The refresh-on-open flag
                        // is passed through here, so workbooks that have filters leave the data
                        // refresh to this call.
                        this.GetImportFilterControl(true).RefreshFilterPane(
                                                                objPersistedDocSettings.lstSSImportFilters,
                                                                objPersistedDocSettings.lstLastSelectedFilterValues,
                                                                AddinUtilities.GetAddInSettings().objCurrentUser,
                                                                objPersistedDocSettings.DatabaseConnection,
                                                                SQLPasswordNotSavedInDocument,
                                                                objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened,
                                                                true,
                                                                objPersistedDocSettings.EnableMultiSelectImportFilter,
                                                                objDocumentUserMode,
                                                                objFilterSheetSettings?.lstFilterSettings,
                                                                false,
                                                                this);

                    }
                }

                // Both change lists are cleared before they are refilled, so calling this method
                // again does not add duplicate entries.
                lstExportChangeTracking.Clear();
                lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objWB, objPersistedDocSettings));

                lstImportChangeTracking.Clear();
                lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objWB, objPersistedDocSettings));

                // Setting Saved to false marks the workbook as changed in Excel, so Excel treats
                // it as having unsaved changes.
                this.objWB.Saved = false;

                // Events are subscribed only after the connection, panes and change lists are set
                // up, and not on the cancel path above.
                this.SubscribeToEvents();
                Globals.Ribbons.BrivaRelRibbon.ActivateBrivaRelTab();

                // With no filters, the filter pane never triggers an import, so when
                // refresh-on-open is enabled the import runs here through a modal progress dialog.
                if (objPersistedDocSettings.lstSSImportFilters.Count == 0)
                {
                    if (objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened)
                    {
                        // Cell edit mode is ended before the import starts.
                        ExcelWorksheetUtilities.EndEditMode();
                        dlgProgress objProgress = new dlgProgress(dlgProgress.enumProcessTasks.RetrieveImportData,
                                                        this, false, false, null);

                        NativeWindow winExcel = ExcelWorkbookUtilities.GetExcelWindow();
                        DialogResult dlgResult = objProgress.ShowDialog(winExcel);
                        winExcel.ReleaseHandle();
                        objProgress.Dispose();
                    }

                }

                Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;

                return false; //don/t cancel
            }
            catch (Exception ex)
            {

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");
                // Errors are reported as a cancel, so the caller gets UserCanceled set to true.
                return true;
            }
        }

        #endregion

        #region Add or manage userpanels for the Import Datafilter and Design mode themselves to controls #############################################################################

        public event ImportIntoCellAddressChanged OnImportIntoCellAddressChanged;
        public event ImportFilterPanelVisibilitySetEventHandler ImportFilterPanelVisibilitySet;

        /// <summary>
        /// Builds the import filter control and adds it as a task pane docked on the right. It
        /// wires the control's filter-selection, unsubmitted-changes and width-changed events to
        /// this workbook, then sizes the pane and tells the control its tree filter is ready.
        /// </summary>
        private void CreateUserPanel()
        {
            try
            {
                SelectImportDataFilter objUserControl = new SelectImportDataFilter();

                this.tpUserPanel = Globals.SSAddIn.CustomTaskPanes.Add(objUserControl, "Import Data Filter");
                this.tpUserPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                objUserControl.OnFilterSelectionChanged += new
                                            OnFilterSelectionChangedEventHandler(SSWorkbook_OnFilterSelectionChanged);
                objUserControl.HasUnsubmittedDataChanges += new
                                            OnHasUnsubmittedDataChangesEventHandler(WorkbookFilteredSheetsHaveUnsubmittedDataChanges);
                objUserControl.OnUserPanelWidthChanged += new OnUserPanelWidthChangedEventHandler(this.StoreUserPanelWidth);

                // If there are no settings yet, the width comes from a freshly constructed
                // settings object. In the shared initializer the settings are always assigned
                // before this method is called.
                if (objPersistedDocSettings == null)
                {
                    this.tpUserPanel.Width = new SSPersistedDocSettings().UserPanelWidth;
                }
                else
                {
                    this.tpUserPanel.Width = this.objPersistedDocSettings.UserPanelWidth;
                }

                objUserControl.TreeFilterHasBeenInitialized();
            }
            catch (Exception ex)
            {


                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");

                // On failure, screen updating is turned back on.
                Globals.SSAddIn.Application.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Switches the workbook into design mode. The designer pane is created on first use, at a
        /// fixed width and visible; on later calls it is only shown again. A password saved on the
        /// machine is loaded, then the configuration panel is initialized for the active sheet's
        /// managed name. If that succeeds, the mode is set to Design and the ribbon is updated; if
        /// it fails, DisableDesignerMode is called.
        /// </summary>
        public void EnableDesignerMode()
        {
            try
            {

                if (this.tpDesignerPanel == null)
                {
                    this._isDesignerTaskPaneUpdatedFromCode = true;

                    ConfigurationPanel objConfigureField = new ConfigurationPanel();

                    this.tpDesignerPanel = Globals.SSAddIn.CustomTaskPanes.Add(objConfigureField, "SQL Spreads Design");

                    this.tpDesignerPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

                    // The designer pane gets a fixed width, unlike the user pane, which takes its
                    // width from the persisted settings.
                    this.tpDesignerPanel.Width = 295;
                    this.tpDesignerPanel.Visible = true;

                    this._isDesignerTaskPaneUpdatedFromCode = false;

                }
                else
                {
                    this._isDesignerTaskPaneUpdatedFromCode = true;

                    this.SetDesignerPanelVisability(true);

                    this._isDesignerTaskPaneUpdatedFromCode = false;
                }

                string strSQLPassword = "";

                bool PasswordExists =
                    Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(
                        objPersistedDocSettings.DatabaseConnection.SQLServerName, objPersistedDocSettings.DatabaseConnection.SQLUserName, ref strSQLPassword);

                // The in-memory password is only overwritten when a saved one is found, so a
                // password typed in when the workbook was opened is kept otherwise.
                if (PasswordExists == true)
                {
                    this.SQLPasswordNotSavedInDocument = strSQLPassword;
                }

                bool isIntializedSuccessful = this.GetDesignerConfigurationControl().InitConfigurationPanel(this.objPersistedDocSettings,
                        AddinUtilities.GetAddInSettings().objCurrentUser,
                        this.SQLPasswordNotSavedInDocument, this.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));

                // A failed initialization turns design mode back off instead of leaving the pane
                // showing with a panel that was not initialized.
                if (isIntializedSuccessful == true)
                {
                    this.objDocumentUserMode = SSDocumentMode.Design;
                    this.SetDesignerPanelVisability(true);
                    Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonTurnDesignModeOnOrOff();
                }
                else
                {
                    this.DisableDesignerMode();
                }

            }
            catch (Exception ex)
            {


                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("An error occurred while initializing the SQL Spreads add-in, " + "contact your database administator to report the problem.");

            }
        }

        #endregion

        #region Dispose implementation

        /// <summary>
        /// Dispose calls GC.SuppressFinalize, so the runtime will not run a finalizer for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }


        #endregion

    }
}
