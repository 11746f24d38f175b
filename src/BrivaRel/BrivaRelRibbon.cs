/*
 * Drives the add-in's ribbon tab. It shows or enables groups by application mode, licence and
 * whether the active workbook is managed, and it routes each button to a dialog or a workbook
 * operation. Most handlers get the managed workbook through GetActiveSSWorkbook and return
 * silently when there is none. They then show a dialog over the host's window through
 * ShowOverExcel, and on OK copy the dialog's results into objPersistedDocSettings and call
 * SaveSSDocSetting. Shared state lives in Globals.SSAddIn (settings, licence, intro dialogs) and
 * in each workbook's persisted settings. The table tools pick a database through
 * GetWorkingDatabase, then set up TableCreatorManager or TableCopyManager and call their steps in
 * a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GUI;
using BrivaRel.GUI.TableCreator;
using BrivaRel.Services.VersionUpdating;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class BrivaRelRibbon
    {
        #region Public Properties

        /// <summary>
        /// Set to true by the Check for updates button just before the check runs, and reset to
        /// false when the ribbon loads.
        /// </summary>
        public bool bUserCheckedForUpdateManually { get; set; }

        public SSDataProcessingScript UserExecutedDataProcessingScript { get; set; }

        #endregion

        private void BrivaRelRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            bUserCheckedForUpdateManually = false;
            // The three data buttons start disabled and stay so until
            // SetDbRelatedPanelEnabledState is called with true, as tglDesignMode_Click does when
            // a managed workbook is active.
            SetDbRelatedPanelEnabledState(false);
        }

        #region Called by the add-in

        /// <summary>
        /// Works in the opposite direction to tglImportFilter_Click: here the caller sets the
        /// toggle, while the click sets the filter pane's visibility from the toggle.
        /// </summary>
        public void SetImportFilterButtonCheckState(bool bChecked)
        {
            tglImportFilter.Checked = bChecked;
        }

        /// <summary>
        /// The designer controls show for a designer licence only; the trial info for a trial.
        /// </summary>
        public void SetupSSRibbonForDesignerOrEditorLicense()
        {
            // Errors are only logged here, with no warning shown, unlike the refresh and click
            // handlers below.
            try
            {
                // grpDesign, grpTables and the design toggle share one flag, so an editor licence
                // hides all three together.
                bool bDesigner = Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.Designer;
                tglDesignMode.Visible = bDesigner;
                grpDesign.Visible = bDesigner;
                grpTables.Visible = bDesigner;
                btnTrialInfo.Visible = Globals.SSAddIn.BrivaRelLicense.IsTrial();
                // Runs after the visibility changes, so the design toggle and grpDesign's enabled
                // state match the active workbook.
                SetupSSRibbonTurnDesignModeOnOrOff();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        public void SetupSSRibbonTurnDesignModeOnOrOff()
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            // The toggle is checked only when a managed workbook is active and its designer pane
            // is visible. With no managed workbook the toggle is unchecked and grpDesign is
            // disabled.
            tglDesignMode.Checked = objSSWorkbook != null && objSSWorkbook.IsDesignerPanelVisible();
            grpDesign.Enabled = tglDesignMode.Checked;
        }

        public void SetDbRelatedPanelEnabledState(bool bEnabled)
        {
            // The three data buttons are always enabled or disabled together. The design-mode
            // click passes whether a managed workbook is active.
            tglImportFilter.Enabled = bEnabled;
            btnRefresh.Enabled = bEnabled;
            btnSaveToDatabase.Enabled = bEnabled;
        }

        public void ActivateBrivaRelTab()
        {
            // ActivateTab takes the tab control's Name, not its Label.
            RibbonUI.ActivateTab(tabBrivaRel.Name);
        }

        public void RefreshFromDatabase()
        {
            try
            {
                SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
                // Nothing happens when no managed workbook is active or the licence check returns
                // false.
                if (objSSWorkbook != null && Globals.SSAddIn.BrivaRelLicense.CheckLicenseDuringRefreshAndSumbit())
                {
                    using dlgProgress objRefresh = new dlgProgress(dlgProgress.enumProcessTasks.ImportFromDatabase, objSSWorkbook, false, true);

                    // The progress dialog runs the import modally over the host's window.
                    // ReleaseHandle then detaches the NativeWindow wrapper from the host's handle
                    // without closing the host window.
                    NativeWindow xlWindow = ExcelWorkbookUtilities.GetExcelWindow();
                    objRefresh.ShowDialog(xlWindow);
                    xlWindow.ReleaseHandle();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged in full, and the user sees only the generic warning
                // text.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }
        }

        public void SubmitToDatabase()
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook != null)
            {
                // Unlike RefreshFromDatabase, this method has no licence check and no exception
                // handler here; ExportDataToSQLServer does all the work.
                objSSWorkbook.ExportDataToSQLServer();
            }
        }

        #endregion

        private SSWorkbook GetActiveSSWorkbook()
        {
            // Returns null when no workbook is active. Otherwise it returns whatever GetSSWorkbook
            // gives, and the handlers treat null as "not a managed workbook".
            Excel.Workbook objWB = Globals.SSAddIn.Application.ActiveWorkbook;
            return objWB == null ? null : Globals.SSAddIn.GetSSWorkbook(objWB);
        }

        /// <summary>
        /// Shows a dialog over the host's window; true when the user pressed OK.
        /// </summary>
        private static bool ShowOverExcel(Form dlg)
        {
            NativeWindow xlWindow = ExcelWorkbookUtilities.GetExcelWindow();
            // Passing the host's window as owner keeps the modal dialog above it.
            DialogResult result = dlg.ShowDialog(xlWindow);
            xlWindow.ReleaseHandle();
            // Only DialogResult.OK gives true, so Cancel, a closed window or any other result
            // counts as false.
            return result == DialogResult.OK;
        }

        #region Data

        /// <summary>
        /// Checked has already flipped when Click runs. The handler then either acts on the new
        /// state or sets it back, and finally rebuilds the ribbon state from the workbook.
        /// </summary>
        private void tglDesignMode_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                Excel.Workbook objWB = Globals.SSAddIn.Application.ActiveWorkbook;
                SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
                if (tglDesignMode.Checked)
                {
                    // The trial block unchecks the toggle and returns before any ribbon state is
                    // refreshed.
                    if (Globals.SSAddIn.PreventTrialUsersToOpenTheDesigner && Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    {
                        tglDesignMode.Checked = false;
                        return;
                    }
                    //Document Settings > Design mode settings: a set password opens the designer only for who knows it
                    if (objSSWorkbook != null && objSSWorkbook.objPersistedDocSettings.DesignModePassword.Length > 0)
                    {
                        using dlgAskForDesignModePassword dlgPassword = new dlgAskForDesignModePassword();
                        // The dialog's own result is not checked; only EnteredPassword is
                        // compared, with ordinal case-sensitive string equality. Any mismatch,
                        // including a null password from a closed dialog, sets the toggle back to
                        // unchecked.
                        ShowOverExcel(dlgPassword);
                        if (dlgPassword.EnteredPassword != objSSWorkbook.objPersistedDocSettings.DesignModePassword)
                        {
                            tglDesignMode.Checked = false;
                            return;
                        }
                    }
                    //The intro moves on from its design-mode step
                    if (Globals.SSAddIn.objdlgClickDesignMode != null && !Globals.SSAddIn.objdlgClickDesignMode.IsDisposed)
                    {
                        Globals.SSAddIn.objdlgClickDesignMode.CloseDialog();
                    }
                    if (Globals.SSAddIn.objdlgIntroProgressExpanded != null && !Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed)
                    {
                        Globals.SSAddIn.objdlgIntroProgressExpanded.DesignerModeClicked();
                    }
                    // Turning design mode on for a workbook the add-in does not manage wraps it in
                    // a new SSWorkbook first, so designer mode can be enabled on any open
                    // workbook.
                    if (objSSWorkbook == null)
                    {
                        objSSWorkbook = new SSWorkbook(objWB);
                    }
                    objSSWorkbook.EnableDesignerMode();
                }
                else if (objSSWorkbook != null)
                {
                    // Unchecking with no managed workbook changes nothing except the ribbon
                    // refresh below.
                    objSSWorkbook.DisableDesignerMode();
                }
                // Queries GetActiveSSWorkbook again instead of reusing objSSWorkbook, so the data
                // buttons follow what the add-in reports after designer mode changed.
                SetDbRelatedPanelEnabledState(GetActiveSSWorkbook() != null);
                // Rebuilds the toggle from the pane's real visibility. If enabling did not show
                // the pane, the toggle ends up unchecked again.
                SetupSSRibbonTurnDesignModeOnOrOff();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }
        }

        private void tglImportFilter_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            // With no managed workbook the toggle flips but no pane changes.
            if (objSSWorkbook != null)
            {
                objSSWorkbook.SetImportFilterPanelVisability(tglImportFilter.Checked);
            }
        }

        private void btnRefresh_Click(object sender, RibbonControlEventArgs e)
        {
            RefreshFromDatabase();
        }

        private void btnSaveToDatabase_Click(object sender, RibbonControlEventArgs e)
        {
            SubmitToDatabase();
        }

        #endregion

        #region Design

        private void btnDatabaseConnection_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            // Every design button returns silently when the active workbook is not managed.
            if (objSSWorkbook == null) return;
            using dlgDatabaseConnection dlg = new dlgDatabaseConnection(objSSWorkbook.objPersistedDocSettings.DatabaseConnection, objSSWorkbook.SQLPasswordNotSavedInDocument,
                Globals.SSAddIn.objAddInSettings.objApplicationMode, objSSWorkbook.objDocumentUserMode, false, true);
            if (ShowOverExcel(dlg))
            {
                //An open designer pane takes the connection as from its own link: it stores it and lists its databases
                if (objSSWorkbook.IsDesignerPanelVisible())
                {
                    objSSWorkbook.GetDesignerConfigurationControl().ucSelectDatabase.ChangeServerConnection(dlg.objUpdatedDBConnection, dlg.strSQLPasswordNotSavedInDocument);
                    return;
                }
                // With no open designer pane, the connection goes into the persisted settings. The
                // password goes to the workbook's SQLPasswordNotSavedInDocument property, not into
                // objPersistedDocSettings, and the settings are then saved.
                objSSWorkbook.objPersistedDocSettings.DatabaseConnection = dlg.objUpdatedDBConnection;
                objSSWorkbook.SQLPasswordNotSavedInDocument = dlg.strSQLPasswordNotSavedInDocument;
                objSSWorkbook.SaveSSDocSetting();
            }
        }

        private void btnManageImports_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook == null) return;
            // Starts the manage and edit cycle from the persisted import list. Nothing is written
            // back until the manage dialog ends with Ok.
            ShowManageImports(objSSWorkbook, objSSWorkbook.objPersistedDocSettings.lstSSImportSettings);
        }

        /// <summary>
        /// The manage dialog only returns New/Edit/Ok/Cancel: the import editor is opened here, on the manage dialog's
        /// copy of the list, beside the sheet (not modal, so its start cell can be picked in the sheet); when the editor
        /// closes, the manage dialog comes back on the editor's list.
        /// </summary>
        private void ShowManageImports(SSWorkbook objSSWorkbook, List<SSImportSetting> lstImports)
        {
            using dlgManageImports dlgManage = new dlgManageImports(objSSWorkbook, lstImports);
            if (ShowOverExcel(dlgManage))
            {
                // Edit opens the editor on the selected setting; any other OK result (New) opens
                // it on a blank import. Both get the manage dialog's working copy of the list.
                dlgEditImport dlgEdit = dlgManage.ManageImportDialogResult == dlgManageImports.ManageImportDialogResults.Edit
                    ? new dlgEditImport(objSSWorkbook, dlgManage.objSelectedSSImportSetting, dlgManage.lstUpdatedSSImportSettings)
                    : new dlgEditImport(objSSWorkbook, dlgManage.lstUpdatedSSImportSettings);
                // Each time the editor closes, this method runs again with the editor's list.
                // Changes therefore carry from round to round until the manage dialog ends with Ok
                // or Cancel.
                dlgEdit.OnCloseEditImport += objDlgEdit => ShowManageImports(objSSWorkbook, objDlgEdit.lstUpdatedSSImportSetting);
                NativeWindow xlWindow = ExcelWorkbookUtilities.GetExcelWindow();
                // Show is modeless and returns at once, so this method ends and disposes dlgManage
                // while the editor stays open. The editor itself is not disposed here.
                dlgEdit.Show(xlWindow);
                xlWindow.ReleaseHandle();
            }
            else if (dlgManage.ManageImportDialogResult == dlgManageImports.ManageImportDialogResults.Ok)
            {
                // This is the only place the list is persisted, so Cancel drops every change from
                // earlier editor rounds. For example, New, then editing and closing, then Ok on
                // the manage dialog saves the edited list.
                objSSWorkbook.objPersistedDocSettings.lstSSImportSettings = dlgManage.lstUpdatedSSImportSettings;
                objSSWorkbook.SaveSSDocSetting();
            }
        }

        private void btnEditImportFilter_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook == null) return;
            using dlgEditImportFilter dlg = new dlgEditImportFilter(objSSWorkbook, objSSWorkbook.objPersistedDocSettings.lstSSImportFilters);
            if (ShowOverExcel(dlg))
            {
                SSPersistedDocSettings objDocSettings = objSSWorkbook.objPersistedDocSettings;
                // Each OK appends the dialog's filter to the list; no existing entry is replaced.
                objDocSettings.lstSSImportFilters.Add(dlg.objUpdatedImportFilter);
                objSSWorkbook.SaveSSDocSetting();

                //The filter pane reads the filters' values again, as when the workbook is opened
                string strManagedSheetName = objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                SSDesignerSetting objSSDesignerSetting = objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strManagedSheetName);
                // The null-conditional call skips the refresh when no filter control is returned.
                objSSWorkbook.GetImportFilterControl(true)?.RefreshFilterPane(objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues,
                    AddinUtilities.GetAddInSettings().objCurrentUser, objDocSettings.DatabaseConnection, objSSWorkbook.SQLPasswordNotSavedInDocument,
                    objDocSettings.RefreshImportDataWhenWorkbookIsOpened, false, objDocSettings.EnableMultiSelectImportFilter, objSSWorkbook.objDocumentUserMode,
                    objSSDesignerSetting?.lstFilterSettings, false, objSSWorkbook);
            }
        }

        private void btnManageExports_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook == null) return;
            // The dialog is held in the workbook's objDlgManageExports field while it is shown.
            // After the using block the field still refers to the disposed dialog. Nothing is
            // saved by this handler.
            using (objSSWorkbook.objDlgManageExports = new dlgManageExports(objSSWorkbook))
            {
                ShowOverExcel(objSSWorkbook.objDlgManageExports);
            }
        }

        private void btnDocSettings_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook == null) return;
            SSPersistedDocSettings objDocSettings = objSSWorkbook.objPersistedDocSettings;
            using dlgDocSettings dlg = new dlgDocSettings(objDocSettings, objSSWorkbook.SQLPasswordNotSavedInDocument, objSSWorkbook.objWB, false);
            if (ShowOverExcel(dlg))
            {
                // On OK every setting is copied back from the dialog, and several property names
                // differ between the two sides (for example RefreshImportdataAfterSave from
                // RefreshImportDataWhenSaveToDatabase).
                objDocSettings.RefreshImportDataWhenWorkbookIsOpened = dlg.RefreshImportDataWhenWorkbookIsOpened;
                objDocSettings.RefreshImportdataAfterSave = dlg.RefreshImportDataWhenSaveToDatabase;
                objDocSettings.CallExcelsRefreshAllAfterSaveToDatabase = dlg.CallExcelsRefreshAllAfterSaveToDatabase;
                objDocSettings.ScrollToTopAfterRefresh = dlg.ScrollToTop;
                objDocSettings.SubmitDataWhenSavingDocument = dlg.SubmitDataWhenSavingDocument;
                objDocSettings.SaveFileAfterSubmitToDatabase = dlg.SaveFileAfterSubmitToDatabase;
                objDocSettings.ConfirmSubmitDataToDB = dlg.ConfirmSubmit;
                objDocSettings.DesignModePassword = dlg.DesignModePassword;
                objDocSettings.ShowAdvancedSetup = dlg.ShowAdvancedSetup;
                objDocSettings.ProtectionPassword = dlg.ProtectionPassword;
                objDocSettings.NullValueIdentifier = dlg.strNullIdentifier;
                // The flag is inverted: ticking legacy encryption in the dialog stores
                // UseAESEncryption as false.
                objDocSettings.UseAESEncryption = !dlg.UseLegacyEncryption;
                objDocSettings.AllowEditorsSaveToSharePoint = dlg.AllowEditorsSaveToSharePoint;
                objDocSettings.ReplaceNullWithEmptyDefaultValue = dlg.ReplaceNullWithEmptyDefaultValue;
            }
            //The after-save SQL editor ends the settings dialog as cancelled
            if (dlg.objUpdatedPostSaveSQLSetting != null)
            {
                objDocSettings.PostSaveSQLSetting = dlg.objUpdatedPostSaveSQLSetting;
            }
            // Runs whatever the dialog returned. A cancelled dialog still saves the settings,
            // which persists an after-save SQL change, or otherwise rewrites the unchanged values.
            objSSWorkbook.SaveSSDocSetting();
        }

        private void btnDataProcessingScripts_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook == null) return;
            using dlgEditDataProcessingScripts dlg = new dlgEditDataProcessingScripts(objSSWorkbook);
            // The dialog's result is ignored; nothing is copied back or saved by this handler.
            ShowOverExcel(dlg);
        }

        private void btnDataDrivenFormatting_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            if (objSSWorkbook == null) return;
            var lstProtections = objSSWorkbook.objPersistedDocSettings.lstDataDrivenColumnProtections;
            // Only the first rule in the list is ever edited. An empty list gives null, and the
            // dialog starts a new rule.
            SSDataDrivenColumnProtection objExisting = lstProtections.Count > 0 ? lstProtections[0] : null;
            //The rule's cells are followed through its named ranges, so the dialog shows where they are now
            bool bNamesExist = objExisting != null && objExisting.AreDataDrivenProtectionReferencesValid();
            if (bNamesExist)
            {
                objExisting.RefreshCellReferencesFromNamedRanges();
            }
            using dlgEditDataDrivenFormatting dlg = new dlgEditDataDrivenFormatting(objExisting);
            if (ShowOverExcel(dlg))
            {
                //ApplyDataDrivenProtection reads the rule's range and counts through these names
                SSDataDrivenColumnProtection objUpdated = dlg.updatedDataDrivenProtection;
                if (bNamesExist)
                {
                    // Old names are deleted only when they were found valid above, so a rule whose
                    // names are broken leaves them alone.
                    objUpdated.DeleteDataDrivenProtectionNamedRanges();
                }
                // Three workbook names are added, one each for the rule's range, column-count cell
                // and row-count cell. Their visibility follows the debugging flag, so normally
                // they are hidden.
                objSSWorkbook.objWB.Names.Add(objUpdated.GetNamedRangeName_CellRangeToProtect(), objUpdated.CellRangeToProtect, Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);
                objSSWorkbook.objWB.Names.Add(objUpdated.GetNamedRangeName_CellNumberOfColumns(), objUpdated.CellRefNumberOfColumnsToProtect, Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);
                objSSWorkbook.objWB.Names.Add(objUpdated.GetNamedRangeName_CellNumberOfRows(), objUpdated.CellRefNumberOfRowsToUnprotect, Visible: Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);
                // List.Remove(null) returns false without throwing. With an empty list this is a
                // no-op, and Insert makes the new rule the first of one, at Count 1.
                lstProtections.Remove(objExisting);
                lstProtections.Insert(0, objUpdated);
                objSSWorkbook.SaveSSDocSetting();
            }
        }

        #endregion

        #region Tables

        private void btnEditExistingTable_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            using dlgEditExistingTableConfirmation dlg = new dlgEditExistingTableConfirmation(objSSWorkbook == null ? "" : objSSWorkbook.SQLPasswordNotSavedInDocument);
            ShowOverExcel(dlg);
        }

        private void btnCreateDatabase_Click(object sender, RibbonControlEventArgs e)
        {
            SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
            // With no managed workbook the application's default connection is used instead of the
            // document's.
            SSDBConnection objConnection = objSSWorkbook == null ? Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection : objSSWorkbook.objPersistedDocSettings.DatabaseConnection;
            using dlgCreateDatabaseConfirmation dlg = new dlgCreateDatabaseConfirmation(objConnection, objSSWorkbook == null ? "" : objSSWorkbook.SQLPasswordNotSavedInDocument);
            ShowOverExcel(dlg);
        }

        /// <summary>
        /// Creates a SQL table from the list object the active cell is in, and uploads its rows.
        /// </summary>
        private void btnCreateTableFromRange_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // ListObject is null when the active cell is not inside an Excel table, and that
                // case ends in the warning below.
                Excel.ListObject objListObject = Globals.SSAddIn.Application.ActiveCell.ListObject;
                SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
                if (objListObject == null || objSSWorkbook == null)
                {
                    AddinUtilities.ShowWarningMsg("Select a cell of the Excel table to create the SQL table from, in a BrivaRel workbook.");
                    return;
                }
                TableCreatorManager objTableCreator = new TableCreatorManager(objListObject);
                //The manager raises its progress events without a null check: it needs listeners
                objTableCreator.OnSetMaxProgress += delegate { };
                objTableCreator.OnUpdateProgress += delegate { };
                objTableCreator.OnProcessingFinished += delegate { };
                objTableCreator.DatabaseConnection = objSSWorkbook.objPersistedDocSettings.DatabaseConnection;
                objTableCreator.SQLPasswordNotSavedInDocument = objSSWorkbook.SQLPasswordNotSavedInDocument;
                // GetWorkingDatabase has already warned when it returns "", so the handler just
                // stops.
                objTableCreator.DatabaseName = GetWorkingDatabase(objSSWorkbook);
                if (objTableCreator.DatabaseName.Length == 0) return;
                // The table is always created in schema dbo with an identity column named ID, and
                // the rows are inserted.
                objTableCreator.SchemaName = "dbo";
                objTableCreator.IdentityColumn = "ID";
                objTableCreator.InsertData = true;
                // InputBox returns "" both on Cancel and for an empty entry, and both stop the
                // command. The table's own name is offered as the default.
                objTableCreator.TableName = Microsoft.VisualBasic.Interaction.InputBox(btnCreateTableFromRange.Label, tabBrivaRel.Label, objListObject.Name);
                if (objTableCreator.TableName.Length == 0) return;
                // The calls run in this order: read headers, read data, derive SQL column types
                // from that data, then create the table and insert.
                objTableCreator.GetHeaderNames();
                objTableCreator.GetTableData();
                objTableCreator.GetSQLColumnTypesFromData();
                objTableCreator.CreateTableAndInsertData();
                // Failures come back through ErrorMessage rather than as exceptions; an empty
                // message means success.
                if (objTableCreator.ErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(objTableCreator.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }
        }

        /// <summary>
        /// Copies a table of the document's database under a new name, with or without its rows.
        /// </summary>
        private void btnCopyTable_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                SSWorkbook objSSWorkbook = GetActiveSSWorkbook();
                if (objSSWorkbook == null) return;
                TableCopyManager objTableCopy = new TableCopyManager();
                objTableCopy.DatabaseConnection = objSSWorkbook.objPersistedDocSettings.DatabaseConnection;
                objTableCopy.SQLPasswordNotSavedInDocument = objSSWorkbook.SQLPasswordNotSavedInDocument;
                objTableCopy.DatabaseNameFrom = GetWorkingDatabase(objSSWorkbook);
                if (objTableCopy.DatabaseNameFrom.Length == 0) return;
                // The copy always stays in the same database and the dbo schema.
                objTableCopy.DatabaseNameTo = objTableCopy.DatabaseNameFrom;
                objTableCopy.SchemaNameFrom = "dbo";
                objTableCopy.SchemaNameTo = "dbo";
                objTableCopy.TableNameFrom = Microsoft.VisualBasic.Interaction.InputBox(btnCopyTable.Label, tabBrivaRel.Label, "");
                if (objTableCopy.TableNameFrom.Length == 0) return;
                // Proposes the source name plus "_Copy", so "Orders" becomes "Orders_Copy". Cancel
                // or an empty name stops here.
                objTableCopy.TableNameTo = Microsoft.VisualBasic.Interaction.InputBox(btnCopyTable.Label, tabBrivaRel.Label, objTableCopy.TableNameFrom + "_Copy");
                if (objTableCopy.TableNameTo.Length == 0) return;
                // Any answer other than Yes copies only the table's structure.
                objTableCopy.CopyData = MessageBox.Show("Copy the rows of the table too?", btnCopyTable.Label, MessageBoxButtons.YesNo) == DialogResult.Yes;
                //CopyTable re-creates the defaults, key and unique constraints from these
                string strErrorMsg = "";
                // Columns and constraints are read from the source table over the document's
                // connection and unsaved password, before CopyTable runs. Both reads share
                // strErrorMsg through ref.
                objTableCopy.columnsOnServer = Metadata.GetTableColumns(objTableCopy.DatabaseNameFrom, objTableCopy.SchemaNameFrom, objTableCopy.TableNameFrom, ref strErrorMsg, objTableCopy.DatabaseConnection, objTableCopy.SQLPasswordNotSavedInDocument);
                objTableCopy.constraintsOnServer = Metadata.GetTableConstraints(objTableCopy.DatabaseNameFrom, objTableCopy.SchemaNameFrom, objTableCopy.TableNameFrom, ref strErrorMsg, objTableCopy.DatabaseConnection, objTableCopy.SQLPasswordNotSavedInDocument);
                objTableCopy.CopyTable();
                if (objTableCopy.ErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(objTableCopy.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.UnknownErrorExceptionOccured);
            }
        }

        /// <summary>
        /// The database the user works in: the one picked in the open designer pane, else the active sheet's bound database,
        /// else the connection's default database; "" (after a warning) when none is known.
        /// </summary>
        private static string GetWorkingDatabase(SSWorkbook objSSWorkbook)
        {
            SSPersistedDocSettings objDocSettings = objSSWorkbook.objPersistedDocSettings;
            // The designer pane's choice counts only while the pane is visible.
            string strDatabase = objSSWorkbook.IsDesignerPanelVisible() ? objSSWorkbook.GetDesignerConfigurationControl().ucSelectDatabase.SelectedDatabase : null;
            if (string.IsNullOrEmpty(strDatabase))
            {
                string strManagedSheetName = objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet);
                // The null-conditional gives null when the active sheet has no designer setting,
                // which falls through to the default database.
                strDatabase = objDocSettings.lstSSDesignerSettings.Find(x => x.ManagedSheetName == strManagedSheetName)?.MappedToDatabase;
            }
            if (string.IsNullOrEmpty(strDatabase))
            {
                // Example: with the pane hidden and the sheet unmapped, a connection whose
                // DefaultDatabase is "DbA" returns "DbA".
                strDatabase = objDocSettings.DatabaseConnection.DefaultDatabase;
            }
            if (strDatabase.Length == 0)
            {
                AddinUtilities.ShowWarningMsg("Pick the database to work in, in the designer pane's Database tab (Design Mode), or set a Default database in the Database Connection's Advanced settings.");
            }
            return strDatabase;
        }

        #endregion

        #region Help

        private void btnCheckForUpdates_Click(object sender, RibbonControlEventArgs e)
        {
            // Set before CheckForUpdate, so it is already true while the check runs.
            bUserCheckedForUpdateManually = true;
            VersionUpdateHandler.CheckForUpdate(false);
        }

        private void btnTrialInfo_Click(object sender, RibbonControlEventArgs e)
        {
            using dlgTrialInfo dlg = new dlgTrialInfo();
            ShowOverExcel(dlg);
        }

        private void btnAbout_Click(object sender, RibbonControlEventArgs e)
        {
            using dlgAbout dlg = new dlgAbout();
            ShowOverExcel(dlg);
        }

        private void btnIntro_Click(object sender, RibbonControlEventArgs e)
        {
            // The reset runs first, so ShowIntro shows the intro even after it has been finished
            // or dismissed.
            Intro.ResetIntroToShowAgain();
            Intro.ShowIntro();
        }

        private void btnSystemInfo_Click(object sender, RibbonControlEventArgs e)
        {
            using dlgShowInfo dlg = new dlgShowInfo(AddinUtilities.GetSystemInfo());
            ShowOverExcel(dlg);
        }

        private void btnEnterLicenseKey_Click(object sender, RibbonControlEventArgs e)
        {
            using dlgEnterLicenseKey dlg = new dlgEnterLicenseKey();
            ShowOverExcel(dlg);
        }

        #endregion
    }
}
