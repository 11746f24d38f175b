/*
 * Wraps an Excel workbook in an SSWorkbook and drives it from creation to design-mode changes. A
 * constructor registers the instance in Globals.SSAddIn.lstSSWorkbooks and hands off to
 * SSWorkbookConsctructor. That method resets per-workbook state, creates the Imported Data pane,
 * and then splits into two paths. A new document gets fresh settings through Init_NewSSWorkbook.
 * An opened document adopts its persisted settings through Init_OpenedSSWorkbook, which can prompt
 * for a SQL password and close the workbook if the user cancels. EnableDesignerMode and
 * DisableDesignerMode switch objDocumentUserMode and the designer pane; disabling also tears the
 * workbook down once it has no imports or exports left.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor;
using BrivaRel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using System.Reflection;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Media;
using QlmLicenseLib;
 

namespace BrivaRel
{
    public partial class SSWorkbook : IDisposable
    {

        /// <summary>
        /// Used for a workbook with no persisted settings, so SSWorkbookConsctructor takes the
        /// new-document path; the local cancel flag is not passed back to the caller.
        /// </summary>
        public SSWorkbook(Excel.Workbook objWB)
        {
            try
            {
                bool UserCanceled = false;

                // The instance is added to the add-in's list before initialization runs, and the
                // catch below removes it again if an exception escapes.
                Globals.SSAddIn.lstSSWorkbooks.Add(this);

                SSWorkbookConsctructor(objWB, null, ref UserCanceled);

            }
            catch (Exception ex)
            {
                // Keeps the list from holding a half-built wrapper after a failure.
                Globals.SSAddIn.lstSSWorkbooks.Remove(this);

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);
            }
        }
        /// <summary>
        /// Used for an opened document, so the caller learns through UserCanceled whether the user
        /// dismissed the password dialog and the workbook was closed.
        /// </summary>
        public SSWorkbook(Excel.Workbook objWB, SSPersistedDocSettings objDocSettings, ref bool UserCanceled)
        {
            try
            {
                Globals.SSAddIn.lstSSWorkbooks.Add(this);

                SSWorkbookConsctructor(objWB, objDocSettings, ref UserCanceled);

            }
            catch (Exception ex)
            {
                Globals.SSAddIn.lstSSWorkbooks.Remove(this);

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);
            }
        }

        /// <summary>
        /// Assigned once in SSWorkbookConsctructor; every event subscription and name lookup in
        /// this class goes through it.
        /// </summary>
        public Excel.Workbook objWB { get; private set; }

        public dlgManageExports objDlgManageExports { get; set; }

        public dlgEditExport objDlgEditExports { get; set; }

        public bool IsRangeBeingSelected { get; set; }

        public bool IsImportIntoCellBeingSelected { get; set; }

        public bool IsImportDataRefreshedAfterExportModified { get; set; }

        /// <summary>
        /// Either a fresh settings object with a new GUID for a new document, or the settings
        /// passed in for an opened one; later replaced piecewise, such as DatabaseConnection after
        /// the password dialog.
        /// </summary>
        public SSPersistedDocSettings objPersistedDocSettings { get; set; }

        /// <summary>
        /// Holds a SQL password taken from the machine's saved-server store or typed into the
        /// connection dialog, kept here in memory instead of in the document settings.
        /// </summary>
        public string SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// Set to objWB.Name during both new and opened initialization.
        /// </summary>
        public string WorkbookNameWhenClosed { get; set; }

        public bool pasteOverTableBorderFirstEventFired { get; set; }

        public List<Guid> lstSSDesignerSettingsToBeDeleted { get; set; }

        /// <summary>
        /// Starts as DesignMode for new documents and is switched to UserMode for opened ones;
        /// EnableDesignerMode and DisableDesignerMode flip it afterwards.
        /// </summary>
        public SSDocumentMode objDocumentUserMode { get; set; }

        /// <summary>
        /// Rebuilt from DBSyncChangeTrackingUtility each time an existing workbook is opened,
        /// together with lstImportChangeTracking.
        /// </summary>
        public List<ExportChangeTracking> lstExportChangeTracking { get; set; }

        public List<ImportChangeTracking> lstImportChangeTracking { get; set; }

        /// <summary>
        /// Cleared while this code itself creates, shows, hides or removes the designer pane, and
        /// set back to true right after.
        /// </summary>
        private bool _isDesignerTaskPaneUpdatedFromCode { get; set; }

        private DateTime _lastTimeReadOnlyDialogShown { get; set; }

        /// <summary>
        /// All five VBAAPI flags start false in SSWorkbookConsctructor, whichever path is taken.
        /// </summary>
        public bool VBAAPI_ImportDataLoadedEventEnabled { get; set; }

        public bool VBAAPI_SaveCompletedEnabled { get; set; }

        public bool VBAAPI_BeforeSaveEnabled { get; set; }

        public bool VBAAPI_DisableExportDataAfterSave { get; set; }

        public bool VBAAPI_DisableProtectionAfterImport { get; set; }

        /// <summary>
        /// Created fresh in SSWorkbookConsctructor; the two workers are kept apart so an import and
        /// a save each have their own instance.
        /// </summary>
        private SSBackgroundWorker objBackgroundWorker { get; set; }

        private SSBackgroundWorker objSaveBackgroundWorker { get; set; }

        public event ImportIntoCellAddressChanged OnImportIntoCellAddressChanged;

        /// <summary>
        /// Created once by CreateUserPanel; tpDesignerPanel stays null until EnableDesignerMode
        /// first runs.
        /// </summary>
        private CustomTaskPane tpUserPanel { get; set; }

        private CustomTaskPane tpDesignerPanel { get; set; }

        /// <summary>
        /// Only suppresses finalization; it does not release events or panes.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Attaches the workbook's events to this SSWorkbook's handlers. The handlers are removed
        /// first, so calling it again never attaches them twice.
        /// </summary>
        void SubscribeToEvents()
        {
            ReleaseEvents();

            objWB.BeforeSave += Workbook_BeforeSave;
            objWB.AfterSave += Workbook_AfterSave;
            objWB.SheetChange += Workbook_SheetChange;
            objWB.SheetSelectionChange += Workbook_SheetSelectionChange;
            objWB.SheetActivate += Workbook_SheetActivate;
            objWB.SheetDeactivate += Workbook_SheetDeactivate;
            objWB.BeforeSheetDelete += Workbook_BeforeSheetDelete;
        }

        /// <summary>
        /// Detaches the same seven handlers that SubscribeToEvents attaches, so that method can
        /// call this first and avoid attaching twice.
        /// </summary>
        void ReleaseEvents()
        {
            objWB.BeforeSave -= Workbook_BeforeSave;
            objWB.AfterSave -= Workbook_AfterSave;
            objWB.SheetChange -= Workbook_SheetChange;
            objWB.SheetSelectionChange -= Workbook_SheetSelectionChange;
            objWB.SheetActivate -= Workbook_SheetActivate;
            objWB.SheetDeactivate -= Workbook_SheetDeactivate;
            objWB.BeforeSheetDelete -= Workbook_BeforeSheetDelete;
        }
        /// <summary>
        /// The shared body of both constructors. Its steps run in order: reset state, choose new or
        /// opened settings, create the user panel, initialize, then apply the SharePoint handling.
        /// A cancelled open returns before that last step.
        /// </summary>
        void SSWorkbookConsctructor(Excel.Workbook objWB, SSPersistedDocSettings objExistingDocSettings, ref bool UserCanceled)
        {
            try
            {
                this.objWB = objWB;

                // Reset first so a new-document run always reports false back through the ref
                // argument.
                UserCanceled = false;

                // Clears selection and refresh flags so no state from outside this instance
                // carries over.
                IsRangeBeingSelected = false;
                IsImportIntoCellBeingSelected = false;
                IsImportDataRefreshedAfterExportModified = false;
                _isDesignerTaskPaneUpdatedFromCode = false;

                VBAAPI_ImportDataLoadedEventEnabled = false;
                VBAAPI_SaveCompletedEnabled = false;
                VBAAPI_BeforeSaveEnabled = false;
                VBAAPI_DisableExportDataAfterSave = false;
                VBAAPI_DisableProtectionAfterImport = false;

                SQLPasswordNotSavedInDocument = "";
                WorkbookNameWhenClosed = "";

                pasteOverTableBorderFirstEventFired = false;

                _lastTimeReadOnlyDialogShown = new DateTime(1976, 12, 11);

                // The default for a new document; the opened-document branch below overrides it.
                objDocumentUserMode = SSDocumentMode.DesignMode;

                lstExportChangeTracking = new List<ExportChangeTracking>();
                lstImportChangeTracking = new List<ImportChangeTracking>();
                lstSSDesignerSettingsToBeDeleted = new List<Guid>();

                //Async Import
                objBackgroundWorker = new SSBackgroundWorker();

                //Async Save
                objSaveBackgroundWorker = new SSBackgroundWorker();

                // A null settings argument marks a brand-new document, so a new GUID identifies it
                // from here on.
                if (objExistingDocSettings == null)
                {
                    //This is a new SS Document so in this case we want to make sure we create new settings 
                    objPersistedDocSettings = new SSPersistedDocSettings(Guid.NewGuid());

                    // AES is switched on only when the application settings do not ask for legacy
                    // encryption by default; otherwise UseAESEncryption keeps whatever the fresh
                    // settings object holds.
                    if (!Globals.SSAddIn.objPersistedApplicationSettings.UseLegacyEncryptionByDefault)
                    {
                        //Use the new AES encryption if it was set in global settings
                        this.objPersistedDocSettings.UseAESEncryption = true;
                    }

                    // Runs after objPersistedDocSettings is assigned, so CreateUserPanel reads the
                    // saved panel width instead of the fallback.
                    CreateUserPanel();

                    Init_NewSSWorkbook();
                }
                else
                {
                    //This was an existing SS workbook with persisted data
                    objPersistedDocSettings = objExistingDocSettings;

                    //An opened document has no designer panel until design mode is turned on
                    objDocumentUserMode = SSDocumentMode.UserMode;

                    // As in the new branch, the panel is created before initialization, because
                    // Init_OpenedSSWorkbook sets its visibility and refreshes its filters.
                    CreateUserPanel();

                    // True means the user dismissed the password dialog and the workbook was
                    // closed, or initialization failed.
                    UserCanceled = Init_OpenedSSWorkbook();

                    // Stops here so nothing further runs against a workbook that was just closed.
                    if (UserCanceled)
                    {
                        return;
                    }
                }


                // Only writable workbooks stored on SharePoint get AttachAutoSaveSwitchAutoOff;
                // read-only copies are left as they are.
                if (ExcelWorkbookUtilities.IsSavedOnSharepoint(objWB))
                {
                    if(!objWB.ReadOnly)
                    {
                        AddinUtilities.AttachAutoSaveSwitchAutoOff(objWB);
                    }
                }
                

            }
            catch (Exception ex)
            {
                // Same cleanup as the constructors, because exceptions caught here never reach
                // their catch blocks.
                Globals.SSAddIn.lstSSWorkbooks.Remove(this);

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);
            }
        }

        /// <summary>
        /// Fills in defaults for a brand-new document. It records the add-in version and the
        /// workbook name, and takes the default database connection from the application settings.
        /// It also hides the Imported Data pane and unchecks the matching ribbon button.
        /// </summary>
        void Init_NewSSWorkbook()
        {
            try
            {
                // Stamped only on new documents; opened documents keep the value they were saved
                // with.
                objPersistedDocSettings.CreatedWithAddInVersion = AddinUtilities.GetSSAddInVersion();

                WorkbookNameWhenClosed = objWB.Name;

                //We can only have one session per document!
                objPersistedDocSettings.DatabaseConnection = Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection;


                //Leave closed by default for now, user will open when needed
                SetImportFilterPanelVisability(false);
                // Kept in step with the hidden pane so the ribbon toggle shows the same state.
                Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(false);

                //We need to attach the events before designer task pane is created or event will not be attached
                //when checking pre-saved settings for application based setting
                SubscribeToEvents();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strBrivaRelTaskPaneCouldNotBeCreated);
            }
        }
        /// <summary>
        /// Returns false when the opened workbook is ready for use. Returns true when the user
        /// cancelled the password prompt, which closes the workbook, or when an exception was
        /// handled.
        /// </summary>
        public bool Init_OpenedSSWorkbook()
        {

            try
            {
                LogHandler.LogInfoLevelDebug(Properties.Resources.strInfo, Properties.Resources.strInitSSWorkbookStarted);

                // Done first so the name is recorded even if a later step fails.
                WorkbookNameWhenClosed = objWB.Name;

                UsageTracking.TrackAction(Properties.Resources.strUsageSSWorkbookInit,
                                           Properties.Resources.strUsageSSWorkbookDocGUID + objPersistedDocSettings.SSDoc_GUID.ToString() + Properties.Resources.strUsageSSWorkbookDocName + objWB.Name +
                                           Properties.Resources.strUsageSSWorkbookActiveSheetName + Properties.Resources.strUsageSSWorkbookDocGUIDSeperator);

                // A password prompt is only considered for SQL Server authentication whose
                // password is not stored in the document; other connections skip straight to the
                // panel setup.
                if (objPersistedDocSettings.DatabaseConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer)
                {

                    // The machine store is searched for an entry with the same server and user
                    // name, and is used only if that entry allows saving the password on the
                    // machine.
                    if (!objPersistedDocSettings.DatabaseConnection.SQLSavePassword)
                    {
                        bool storedPasswordExists = false;

                        //check system settings if password is saved on local machine.
                        //this can be done in global settings only if SQL Authentication with save password has been selected
                        SSUsedServers objServer = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(delegate (SSUsedServers x) { return x.SQLServerName == objPersistedDocSettings.DatabaseConnection.SQLServerName && x.SQLUserName == objPersistedDocSettings.DatabaseConnection.SQLUserName; });

                        if (objServer != null)
                        {
                            if (objServer.SavePasswordOnMachine)
                            {
                                string dummy = "";
                                // DoesSavedPasswordExists returns whether a password was found and
                                // passes it back through the ref argument.
                                storedPasswordExists = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(objPersistedDocSettings.DatabaseConnection.SQLServerName, objPersistedDocSettings.DatabaseConnection.SQLUserName, ref dummy);
                                // Assigned whatever came back through the ref argument, so the
                                // dialog below is seeded with it.
                                SQLPasswordNotSavedInDocument = dummy;
                            }
                        }

                        // Without a stored password the connection dialog is shown modally, with
                        // the Excel window as owner.
                        if (!storedPasswordExists)
                        {
                            NativeWindow winOld = ExcelWorkbookUtilities.GetExcelWindow();

                            dlgDatabaseConnection dlgDatabaseConnection = new dlgDatabaseConnection(objPersistedDocSettings.DatabaseConnection,
                                                                                                    SQLPasswordNotSavedInDocument,
                                                                                                    AddinUtilities.GetAddInSettings().objApplicationMode,
                                                                                                    objDocumentUserMode,
                                                                                                    false,
                                                                                                    false);

                            DialogResult DialogResult = dlgDatabaseConnection.ShowDialog(winOld);

                            // The handle is only borrowed for parenting the dialog, so it is
                            // released as soon as the dialog closes.
                            winOld.ReleaseHandle();

                            // The dialog's own DialogResult property is checked; the local
                            // variable returned by ShowDialog is not used.
                            if (dlgDatabaseConnection.DialogResult == DialogResult.OK)
                            {
                                if (dlgDatabaseConnection.objUpdatedDBConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer)
                                {
                                    if (dlgDatabaseConnection.objUpdatedDBConnection.SQLSavePassword == false)
                                    {
                                        // OK with SQL authentication, no saved password and an
                                        // empty password means nothing was supplied. The whole
                                        // method then runs again, which repeats the machine-store
                                        // lookup and shows the dialog once more until the user
                                        // enters a password or cancels.
                                        if (dlgDatabaseConnection.strSQLPasswordNotSavedInDocument.Length == 0)
                                        {
                                            dlgDatabaseConnection.Dispose();
                                            return Init_OpenedSSWorkbook();

                                        }
                                    }
                                }
                                // On success the edited connection replaces the document's
                                // connection, and the typed password is kept only in memory.
                                objPersistedDocSettings.DatabaseConnection = dlgDatabaseConnection.objUpdatedDBConnection;
                                SQLPasswordNotSavedInDocument = dlgDatabaseConnection.strSQLPasswordNotSavedInDocument;
                                dlgDatabaseConnection.Dispose();
                            }
                            else
                            {
                                // Cancelling means no password can be had, so the open is
                                // abandoned.
                                LogHandler.LogInfo(Properties.Resources.strWarning, Properties.Resources.strUserCanceledBecauseNoPasswordWasFound + Properties.Resources.strOpeningDocument);
                                dlgDatabaseConnection.Dispose();

                                // This flag is set just before Close so the add-in can tell a
                                // close from this code apart from one the user started.
                                Globals.SSAddIn.IsWorkbookClosedFromCode = true;
                                objWB.Close();

                                return true;
                            }
                        }
                    }
                    
                }

                // The cursor is reset here and again at the end, since the dialogs above may have
                // left it changed.
                Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;

                // The pane's visibility and the ribbon button state both follow IsUserPanelVisible
                // as saved in the document.
                SetImportFilterPanelVisability(this.objPersistedDocSettings.IsUserPanelVisible);
                Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(this.objPersistedDocSettings.IsUserPanelVisible);

                //If refresh data on open is set to no we need to make sure "use last refreshed filter for internal option is not checked. So we clear all saved values for use last option
                if (!objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened)
                {
                    // Without refresh-on-open, stored filter selections are cleared so no "last
                    // used" values are offered.
                    objPersistedDocSettings.lstLastSelectedFilterValues.Clear();
                }


                // The filter pane is refreshed only when import filters exist and the active sheet
                // maps to a managed sheet name; GetStaticSheetName returning "" means it does not
                // map.
                if (objPersistedDocSettings.lstSSImportFilters.Count > 0)
                {
                    //Get sheet name of current sheet
                    string currentSheetManagedSheetName = objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                    // Import data filter as per sheet.

                    if (currentSheetManagedSheetName != "")
                    {

                        // Find returns null when no designer setting matches the sheet, and the ?.
                        // below then passes null filter settings.
                        SSDesignerSetting objSSDesignerSetting = objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == currentSheetManagedSheetName);
                        GetImportFilterControl(true).RefreshFilterPane(objPersistedDocSettings.lstSSImportFilters,
                                                objPersistedDocSettings.lstLastSelectedFilterValues,
                                                AddinUtilities.GetAddInSettings().objCurrentUser,
                                                objPersistedDocSettings.DatabaseConnection,
                                                SQLPasswordNotSavedInDocument,
                                                objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened,
                                                false,
                                                objPersistedDocSettings.EnableMultiSelectImportFilter,
                                                objDocumentUserMode,
                                                objSSDesignerSetting?.lstFilterSettings,
                                                false,
                                                this);
                    }
                }

                // Both tracking lists are cleared before AddRange, so they hold exactly what the
                // utility reads from this workbook now.
                lstExportChangeTracking.Clear();
                lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objWB, objPersistedDocSettings));

                lstImportChangeTracking.Clear();
                lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objWB, objPersistedDocSettings));


                // Marks the workbook as changed right after opening.
                objWB.Saved = false;


                //I do not know why but there have been issues with that the event was not attached at times...
                //Solution is to remove it again and then add it back to the event
                SubscribeToEvents();

                // Events are attached before the ribbon tab is activated and before any import
                // runs on open.
                Globals.Ribbons.BrivaRelRibbon.ActivateBrivaRelTab();

                //Try to refresh data if workbook is opened with no filter - if the document has been saved having it active
                if (objPersistedDocSettings.lstSSImportFilters.Count == 0)
                {
                    // With no filters to drive a refresh, a workbook set to refresh on open
                    // imports straight away through a modal progress dialog.
                    if (objPersistedDocSettings.RefreshImportDataWhenWorkbookIsOpened)
                    {
                        ExcelWorksheetUtilities.EndEditMode();

                        // EndEditMode runs first so no cell is still being edited when the import
                        // writes to the sheet.
                        dlgProgress objTest = new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, this, false, false);

                        NativeWindow myWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        objTest.ShowDialog(myWindow);
                        myWindow.ReleaseHandle();
                        objTest.Dispose();
                    }
                }

                Globals.SSAddIn.Application.Cursor = XlMousePointer.xlDefault;

                // Returning false tells SSWorkbookConsctructor to continue with the SharePoint
                // handling.
                return false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);

                // An error is reported the same way as a cancel, so the caller stops initializing.
                return true;

            }

        }

        /// <summary>
        /// Builds the Imported Data filter pane, docks it on the left, and wires its three events
        /// back to this workbook's handlers.
        /// </summary>
        private void CreateUserPanel()
        {

            try
            {
                //Imported Data Selection Control
                SelectImportDataFilter objSelectData = new SelectImportDataFilter();
                // Each SSWorkbook adds its own pane to the add-in's CustomTaskPanes collection.
                tpUserPanel = Globals.SSAddIn.CustomTaskPanes.Add(objSelectData, Properties.Resources.strImportedData);
                tpUserPanel.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionLeft;

                objSelectData.OnFilterSelectionChanged += new OnFilterSelectionChangedEventHandler(SSWorkbook_OnFilterSelectionChanged);

                objSelectData.HasUnsubmittedDataChanges += new OnHasUnsubmittedDataChangesEventHandler(WorkbookFilteredSheetsHaveUnsubmittedDataChanges);

                objSelectData.OnUserPanelWidthChanged += new OnUserPanelWidthChangedEventHandler(StoreUserPanelWidth);

                // The saved width is used when settings exist; otherwise the default width from a
                // fresh SSPersistedDocSettings applies.
                if (objPersistedDocSettings != null)
                {
                    tpUserPanel.Width = objPersistedDocSettings.UserPanelWidth;
                }
                else
                {
                    tpUserPanel.Width = new SSPersistedDocSettings().UserPanelWidth;
                }

                // Called last, after the handlers are attached and the width is set.
                objSelectData.TreeFilterHasBeenInitialized();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);
                // Screen updating is turned back on so Excel is not left frozen after a failure.
                Globals.SSAddIn.Application.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Shows or creates the designer pane, loads any machine-saved password, and then lets the
        /// configuration panel decide. Design mode is entered only if InitConfigurationPanel
        /// succeeds; otherwise DisableDesignerMode runs.
        /// </summary>
        public void EnableDesignerMode()
        {
            try
            {

                // The pane is built only on first use with a fixed width of 437; later calls just
                // make the existing pane visible.
                if (tpDesignerPanel == null)
                {
                    _isDesignerTaskPaneUpdatedFromCode = false;

                    ConfigurationPanel objcontrol = new ConfigurationPanel();                 
                    tpDesignerPanel = Globals.SSAddIn.CustomTaskPanes.Add(objcontrol, Properties.Resources.strDesignerPanel);
                    tpDesignerPanel.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionLeft;
                    tpDesignerPanel.Width = 437;
                    tpDesignerPanel.Visible = true;

                    _isDesignerTaskPaneUpdatedFromCode = true;
                }
                else
                {
                    _isDesignerTaskPaneUpdatedFromCode = false;
                    SetDesignerPanelVisability(true);
                    _isDesignerTaskPaneUpdatedFromCode = true;

                }

                //Check if saved pasword for current SQL server instance and username exists in user settings
                string strSQLPasswordNotSavedInDocument = "";
                // Only a successful lookup overwrites SQLPasswordNotSavedInDocument, so a password
                // typed earlier survives a failed lookup.
                if (Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.DoesSavedPasswordExists(objPersistedDocSettings.DatabaseConnection.SQLServerName, objPersistedDocSettings.DatabaseConnection.SQLUserName, ref strSQLPasswordNotSavedInDocument))
                {
                    SQLPasswordNotSavedInDocument = strSQLPasswordNotSavedInDocument;
                }

                ConfigurationPanel objConPanel = GetDesignerConfigurationControl();


                // InitConfigurationPanel receives the active sheet's managed name, and its boolean
                // result picks design mode or the fallback.
                if (objConPanel.InitConfigurationPanel(objPersistedDocSettings,
                                                           AddinUtilities.GetAddInSettings().objCurrentUser,
                                                           SQLPasswordNotSavedInDocument,
                                                           objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet)))
                {

                    objDocumentUserMode = SSDocumentMode.DesignMode;
                    SetDesignerPanelVisability(true);
                    Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonTurnDesignModeOnOrOff();

                }
                else
                {
                    // A failed panel setup ends in user mode, and may remove the workbook entirely
                    // if it has no imports or exports.
                    DisableDesignerMode();
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);
            }

        }
        /// <summary>
        /// Switches to user mode and hides the designer pane. When the workbook has no imports or
        /// exports left, it removes both panes, the hidden import sheet, the list entry and the
        /// custom XML parts.
        /// </summary>
        public void DisableDesignerMode()
        {

            try
            {
                // The mode is set before the ribbon update so the ribbon reads the new value.
                objDocumentUserMode = SSDocumentMode.UserMode;
                Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonTurnDesignModeOnOrOff();

                // The same false-then-true wrapping as in EnableDesignerMode, applied around
                // hiding the pane.
                _isDesignerTaskPaneUpdatedFromCode = false;
                SetDesignerPanelVisability(false);
                _isDesignerTaskPaneUpdatedFromCode = true;



                //If no imports or Exports we need to close taskpanes
                if (!SSWorkbookUtilities.DoesSSWorkbookHasImportOrExport(this))
                {

                    //TASKPANEHANDLING
                    GetImportFilterControl(true)?.SetSaveRefreshEnabledState(false);
                    // The filter pane's save and refresh controls are disabled before the pane is
                    // removed.
                    RemoveImportFilterTaskPane();
                    Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(false);
                    Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(false);

                    _isDesignerTaskPaneUpdatedFromCode = false;
                    RemoveDesignerTaskPane();
                    _isDesignerTaskPaneUpdatedFromCode = true;

                    //Need to delete the hidden sheet as well
                    SSWorkbookUtilities.DeleteHiddenImportSheet(this);

                    //Remove from list if there is no Exports or import in document anymore
                    SSWorkbookUtilities.RemoveSSWorkbook(this);

                    // Logged after RemoveSSWorkbook, so the workbook and pane counts reflect the
                    // removal.
                    LogHandler.LogInfoLevelDebug(String.Format(Properties.Resources.strWorkbookIsRemovedFromPanel, objWB.FullName, Globals.SSAddIn.lstSSWorkbooks.Count.ToString(), Globals.SSAddIn.CustomTaskPanes.Count.ToString()), MethodBase.GetCurrentMethod().Name);

                    // Runs last, removing the add-in's stored XML parts from the workbook itself.
                    DocumentSettingsUtilities.ClearAllSSCustomXMLPartsFromDocument(objWB);
                }
                
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.strErrorOccured);

            }
        }
    }
}
