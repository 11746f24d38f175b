/*
 * Shows a workbook's imports in a modal list and returns the user's choice to create, edit, remove
 * or keep them. The constructor works on a serialized copy of the supplied list. ReloadListView
 * builds rows from that copy without integrity-check imports, and the selection handler maps the
 * picked row back to a setting by ImportName. Edit and Delete look up the designer setting
 * matching the import's CreatedBySSDesignerSettingID and refuse when its checks fail; after
 * confirmation they queue that ID on the workbook and clear the link. New, Edit, OK and Cancel set
 * ManageImportDialogResult before closing, and each event handler catches and logs its own
 * exceptions.
 */
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Modal dialog over a workbook's imports. After it closes, the caller reads
    /// ManageImportDialogResult, objSelectedSSImportSetting and lstUpdatedSSImportSettings.
    /// </summary>
    public class dlgManageImports : Form
    {
        /// <summary>
        /// Container for non-control components; Dispose releases it only when it is not null.
        /// </summary>
        private IContainer components = null;
        private Button bntNew;
        private Button btnEdit;
        private Button btnDelete;
        private ColumnHeader ImportName;
        /// <summary>
        /// Details view with single selection and full-row select, so SelectedItems holds at most
        /// one item and the handlers read index 0 of it.
        /// </summary>
        private ListView lvSelections;
        private Button btnOk;
        private Button btnCancel;
        private ColumnHeader InsertIntoCell;
        private ColumnHeader CreatedBy;

        /// <summary>
        /// objCurrentSSWB supplies the persisted designer settings and managed sheet names, and
        /// receives queued designer-setting IDs. Rows are not built here: InitializeComponent hooks
        /// Load, and ReloadListView runs from that handler.
        /// </summary>
        public dlgManageImports(SSWorkbook objCurrentSSWB, List<SSImportSetting> lstSSImportSettingsToManage)
        {

            this.objSSWB = objCurrentSSWB;
            // Every removal and link change below acts on this serialized round trip of
            // lstSSImportSettingsToManage, not on the list passed in. Callers take the result from
            // lstUpdatedSSImportSettings.
            this.lstUpdatedSSImportSettings = Serializing.DeserializeFromString<List<SSImportSetting>>(Serializing.SerializeToString(lstSSImportSettingsToManage));

            // These defaults hold until a button sets them: Cancel, with no selection.
            this.ManageImportDialogResult = ManageImportDialogResults.Cancel;
            this.objSelectedSSImportSetting = null;

            InitializeComponent();
            
        }

        /// <summary>
        /// Holds integrity-check imports as well as the listed ones, in their original order.
        /// Delete removes elements from it, and Edit or Delete set CreatedBySSDesignerSettingID to
        /// Guid.Empty on its elements.
        /// </summary>
        public List<SSImportSetting> lstUpdatedSSImportSettings { get; set; }
        /// <summary>
        /// Only New, Edit and OK set a value other than Cancel, each just before closing.
        /// </summary>
        public ManageImportDialogResults ManageImportDialogResult { get; set; }
        public enum ManageImportDialogResults { New, Edit, Ok, Cancel}

        /// <summary>
        /// Null for New; otherwise an element of lstUpdatedSSImportSettings, found by ImportName.
        /// </summary>
        public SSImportSetting objSelectedSSImportSetting { get; set; }

        /// <summary>
        /// Read for designer settings, managed sheet names and the workbook object. It is written
        /// only by adding IDs to its lstSSDesignerSettingsToBeDeleted.
        /// </summary>
        private SSWorkbook objSSWB { get; set; }

        /// <summary>
        /// Runs when the form is first shown. A failure is logged and warned about (code 6812), and
        /// the dialog stays open.
        /// </summary>
        private void dlgManageImports_Load(object sender, EventArgs e)
        {
            try
            {
                // Edit and Delete stay disabled until a row is picked in lvSelections.
                btnEdit.Enabled = false;
                btnDelete.Enabled = false;

                ReloadListView();

                this.Focus();
            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue displaying the Manage Import Dialog (Code: 6812).");
            }
        }

        /// <summary>
        /// Fires both when a row is picked and when the selection is cleared, for example by a
        /// click on empty space. Only the picked case changes any state.
        /// </summary>
        private void lvSelections_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lvSelections.SelectedItems.Count > 0)
                {
                    // ListViewItem.Name holds ImportName (set in ReloadListView), so if two
                    // imports share a name the first match wins. When the selection becomes empty,
                    // the previous setting and the enabled buttons stay as they were.
                    objSelectedSSImportSetting = lstUpdatedSSImportSettings.Find(imp => imp.ImportName == lvSelections.SelectedItems[0].Name);

                    btnEdit.Enabled = true;
                    btnDelete.Enabled = true;

                }

            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// A null selection with result New tells the caller to start a fresh import. The button's
        /// DialogResult property is OK, so a modal caller's ShowDialog also returns OK. Removals
        /// made earlier stay in lstUpdatedSSImportSettings and in the workbook queue.
        /// </summary>
        private void bntNew_Click(object sender, EventArgs e)
        {
            try
            {
                this.objSelectedSSImportSetting = null;
                this.ManageImportDialogResult = ManageImportDialogResults.New;
                this.Close();
            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue during the New Import Process. (Code: 6814)");
            }

        }

        /// <summary>
        /// Checks run in a fixed order: pivoted columns, default-value length, lookups, custom SQL
        /// length, then the confirmation. The first failure shows its alert and returns, leaving
        /// the import, the queue and the open dialog unchanged. Only when every check passes and
        /// the user confirms is the link cleared and the dialog closed with Edit.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {

                // The selection handler has already set objSelectedSSImportSetting for this row,
                // and the designer lookup below reads it. Nothing happens when no row is selected.
                if (lvSelections.SelectedItems.Count > 0)
                {
                    // With no match, including an import whose CreatedBySSDesignerSettingID is
                    // Guid.Empty, every check and the warning are skipped and the dialog goes
                    // straight to Edit.
                    SSDesignerSetting createdBySSDesignerSetting = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.SSDesignerSettingID == this.objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                    if (createdBySSDesignerSetting != null)
                    {
                        // Designer settings with pivoted columns block the edit outright, before
                        // any other check.
                        if (createdBySSDesignerSetting.HasPivotedColumns())
                        {
                            DialogResult dr = MessageBox.Show("You cannot edit the structure of an Import definition that contains pivoted columns. If you need to make changes to this import, you must modify the export definition from within this workbook to reflect the structure of the new view. You may also delete and recreate an ew import definition. (Code: 20905)", "***ALERT***");
                            return;
                        }

                        // Blocks when any column's UserDefinedDefaultValue is longer than
                        // SSStatics.UserDefinedDefaultValueSize. A length equal to the limit
                        // passes.
                        if (createdBySSDesignerSetting.lstColumnSettings.Find(x => x.UserDefinedDefaultValue.Length > SSStatics.UserDefinedDefaultValueSize) != null)
                        {
                            string[] msg = { "You cannot edit the structure of this Import definition because the export contains settings that exceed the following:", Environment.NewLine, Environment.NewLine, "- Set DEFAULT TO columns that exceed the character limit of " + SSStatics.UserDefinedDefaultValueSize.ToString() + ".", Environment.NewLine, Environment.NewLine, "To edit this Import setting, modify the set DEFAULT TO condition so that it does not exceed the defined limit. (Code: 20906)" };
                            DialogResult dr = MessageBox.Show(string.Concat(msg), "***ALERT***");

                            return;
                        }

                        // Set by any failing lookup. The loop does not stop early, and later
                        // passing lookups never reset it.
                        bool bError = false;

                        // A lookup passes only when it reads from the designer's own
                        // MappedToDatabase, is not of type SQLStatement, and has empty SortSQL and
                        // FilterSQL. One failing lookup blocks the edit, and an empty
                        // lstColumnLookups blocks nothing.
                        foreach (SSDesignerColumnLookup lup in createdBySSDesignerSetting.lstColumnLookups)
                        {
                            // Example: a lookup in another database fails through the else branch
                            // whatever its SQL. A lookup in the same database, of a type other
                            // than SQLStatement, with empty SortSQL but non-empty FilterSQL fails
                            // at the inner test.
                            if ((lup.LookupInDatabase == createdBySSDesignerSetting.MappedToDatabase) && (lup.LookupType != LookupTypes.SQLStatement))
                            {
                                if ((lup.SortSQL.Length > 0) || (lup.FilterSQL.Length > 0))
                                {
                                    bError = true;
                                }
                            }
                            else
                            {
                                bError = true;
                            }
                        }

                        if (bError)
                        {
                            string[] msg2 = { "You cannot edit the structure of this Import definition because the export contains settings that exceed the following:", Environment.NewLine, Environment.NewLine, "- The lookup must refer to a database object in the menu.", Environment.NewLine, "- The lookup cannot contain a SORT or FILTER statement.", Environment.NewLine, "- The lookup cannot be defined by a SQL Statement.", Environment.NewLine, "- Constant Options are allowed.", Environment.NewLine, Environment.NewLine, "To edit this Import setting, you can make changes to your lookups to be HAVE LOOKUP IN ERROR COLLECTION DATABASE if the LOOKUP IN DATABASE option has a SORT or FILTER statement. Review all lookups in your design to correct and options that do not meet these guidelines. (Code: 20907)" };
                            DialogResult dr = MessageBox.Show(string.Concat(msg2), "***ALERT***");
                            return;
                        }


                        // Same rule for MappedToSQLQuery against
                        // SSStatics.UserDefinedQueryValueSize; a length equal to the limit passes.
                        if (createdBySSDesignerSetting.lstColumnSettings.Find(x => x.MappedToSQLQuery.Length > SSStatics.UserDefinedQueryValueSize) != null)
                        {
                            string[] msg = { "You cannot edit the structure of this Import definition because the export contains settings that exceed the following:", Environment.NewLine, Environment.NewLine, "- Custom user SQL columns that exceed the character limit of " + SSStatics.UserDefinedQueryValueSize.ToString() + ".", Environment.NewLine, Environment.NewLine, "To edit this Import setting, modify the set custom SQL definitions so that they do not exceed the defined limit. (Code: 20907)" };
                            MessageBox.Show(string.Concat(msg), "***ALERT***");
                            return;
                        }


                        // Only OK goes on to unlink. Cancel leaves the import and the workbook
                        // queue untouched and keeps the dialog open.
                        if (MessageBox.Show("***WARNING***" + Environment.NewLine + Environment.NewLine + "Editing settings that create imports has the potential to affect import definitions in existing workbooks and import settings in all versions of the Import Editor saved in this database. In many cases, editing settings that create output may invalidate all saved import versions to the database and future use of the import process. You should consider saving a new import version prior to editing the structure of an import as a precaution. If you elect to save a new version at this time, please Cancel this screen and use the ADMIN SAVE NEW IMPORT VERSION command to save a new version now.", "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            // The ID must be queued before it is overwritten with Guid.Empty;
                            // swapping these two lines would queue Guid.Empty. The queue lives on
                            // the workbook, so it stays filled even if the caller discards
                            // lstUpdatedSSImportSettings.
                            objSSWB.lstSSDesignerSettingsToBeDeleted.Add(objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                            objSelectedSSImportSetting.CreatedBySSDesignerSettingID = Guid.Empty;
                        }
                        else
                            return;
                        
                    }
                    // Also reached for imports with no designer setting found. The caller gets the
                    // setting to edit through objSelectedSSImportSetting.
                    this.ManageImportDialogResult = ManageImportDialogResults.Edit;
                    // On a form shown with ShowDialog, setting DialogResult ends the modal loop,
                    // and the caller's ShowDialog returns OK.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    

                }
                
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue during the edit process. (Code: 6816)");
            }
        }

        /// <summary>
        /// Delete checks only for pivoted columns, then asks Yes/No, then asks OK/Cancel a second
        /// time for linked imports. Any refusal returns with the list, the queue and the selection
        /// as they were.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if(objSelectedSSImportSetting != null)
                {
                    // Same lookup as in Edit. When nothing matches, the pivot check is skipped and
                    // deletion goes straight to the confirmation.
                    SSDesignerSetting createdBySSDesignerSetting = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x => x.SSDesignerSettingID == this.objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                    if (createdBySSDesignerSetting != null)
                    {
                        // Pivoted designer settings block deletion before the user is asked
                        // anything.
                        if (createdBySSDesignerSetting.HasPivotedColumns())
                        {
                            DialogResult dr = MessageBox.Show("You cannot delete an import that contains pivoted columns. If you need to make changes to this import, you must delete the export definition and resave a new one. (Code: 20908)", "***ALERT***");
                            return;
                        }
                    }

                    // No leaves everything unchanged and keeps the dialog open.
                    if (MessageBox.Show("Are you sure you want to remove the " + objSelectedSSImportSetting.ImportName + " import within this workbook?", "Remove Import?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // Designer-linked imports need a second confirmation, and cancelling it
                        // aborts the removal even after Yes. The ID is queued whether or not a
                        // designer setting with that ID was found above.
                        if (objSelectedSSImportSetting.CreatedBySSDesignerSettingID != Guid.Empty)
                        {
                            if (MessageBox.Show(string.Concat("***WARNING***", Environment.NewLine, Environment.NewLine, "Removing an import setting that was created using an export setting has the potential to affect export definitions in existing workbooks and export settings in all versions of the Export Designer/Integrity check saved in this database. In many cases, removing an import setting that was created using an export setting may invalidate all saved export versions to the database and future use of the import process. You should consider saving a new export version prior to editing the structure of an import as a precaution. If you elect to save a new version at this time, please Cancel this screen and use the ADMIN SAVE NEW EXPORT VERSION command to save a new version now."), "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                this.objSSWB.lstSSDesignerSettingsToBeDeleted.Add(objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                                objSelectedSSImportSetting.CreatedBySSDesignerSettingID = Guid.Empty;
                            }
                            else
                                return;

                        }
                        
                        
                        // Remove compares by reference. objSelectedSSImportSetting came from Find
                        // on this same list, so it matches an element.
                        bool bRemoved = lstUpdatedSSImportSettings.Remove(this.objSelectedSSImportSetting);
                        // The removed row is gone from the rebuilt list, so the selection is
                        // cleared and both buttons disabled.
                        this.objSelectedSSImportSetting = null;
                        // Rebuilds the rows from the list, so the removed import's row disappears
                        // and the other rows keep their order.
                        ReloadListView();

                        this.btnEdit.Enabled = false;
                        this.btnDelete.Enabled = false;


                    }
                }
                else
                {
                    // Reached when no setting is selected; nothing is changed and the dialog stays
                    // open.
                    DialogResult dr = MessageBox.Show("No selection has been made for an import to drop. Please make a selection and click DELETE again.", "Remove Import?", MessageBoxButtons.OK);
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue removing the import selected. (Code: 6818)");

            }
        }

        /// <summary>
        /// Removals and cleared links were already applied to lstUpdatedSSImportSettings as each
        /// Delete or Edit step ran. This handler only reports Ok, so the caller takes that list.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.ManageImportDialogResult = ManageImportDialogResults.Ok;
                this.Close();
            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue saving your changes.");

            }
        }

        /// <summary>
        /// Also runs on Esc, since btnCancel is the CancelButton. It does not undo earlier removals
        /// in lstUpdatedSSImportSettings or IDs already queued on the workbook.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.ManageImportDialogResult = ManageImportDialogResults.Cancel;
                this.Close();
            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void dlgManageImports_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                this.ManageImportDialogResult = ManageImportDialogResults.Cancel;
                this.Dispose();

            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue displaying the Manage Import Dialog. {Code: 6820)");
            }
        }

        /// <summary>
        /// Called on Load and after each delete. It clears lvSelections and re-adds one row per
        /// non-integrity-check import, in list order. Errors are logged and warned about (code
        /// 6822), and any rows added before the error remain.
        /// </summary>
        private void ReloadListView()
        {
            try
            {
                // ToList takes a snapshot first, so removing items does not change the collection
                // being enumerated.
                foreach (ListViewItem item in lvSelections.Items.Cast<ListViewItem>().ToList())
                {
                    item.Remove();
                }

                // Integrity-check imports are never listed, so they cannot be edited or deleted
                // here, but they stay in lstUpdatedSSImportSettings.
                List<SSImportSetting> lstNonIntegrityChecksOnly = lstUpdatedSSImportSettings.FindAll(x => x.IsIntegrityCheckImport == false);

                foreach (SSImportSetting imp in lstNonIntegrityChecksOnly)
                {
                    // Maps imp.ManagedSheetName to the sheet name shown in the row, using the
                    // persisted managed sheet names and the workbook.
                    string sheet = SSStaticSheetNamesExtensions.GetWorksheetName(objSSWB.objPersistedDocSettings.lstSSManagedSheetNames, objSSWB.objWB, imp.ManagedSheetName);

                    // The label depends only on whether the link is set. Once an edit or delete
                    // clears the link, the import shows as unlinked.
                    string createdBy = (imp.CreatedBySSDesignerSettingID == Guid.Empty) ? "EXTERNAL API Designer" : "QLM API DESIGNER";

                    // The sheet and the target cell share the second column, separated by a
                    // carriage return.
                    String[] arr = { imp.ImportName, (sheet + "\r" + imp.InsertIntoCell), createdBy };

                    // The array becomes the item text followed by two subitems, matching the
                    // Import Name, Insert Into Cell and Created By Designer columns.
                    ListViewItem lviSelection = new ListViewItem(arr);
                    // The selection handler matches this key, not the row text, against
                    // ImportName.
                    lviSelection.Name = imp.ImportName;

                    ListViewItem added = this.lvSelections.Items.Add(lviSelection);
                }

                // Redraws the list after the batch of adds.
                this.lvSelections.Update();


            }
            catch(Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was an issue displaying the Manage Import Dialog  (Code: 6822).");
            }
        }

        /// <summary>
        /// Releases components, then the form's own resources through base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// bntNew carries DialogResult.OK and btnCancel carries DialogResult.Cancel. btnCancel is
        /// also the CancelButton, so Esc runs btnCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.bntNew = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.ImportName = new System.Windows.Forms.ColumnHeader();
            this.lvSelections = new System.Windows.Forms.ListView();
            this.InsertIntoCell = new System.Windows.Forms.ColumnHeader();
            this.CreatedBy = new System.Windows.Forms.ColumnHeader();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bntNew
            // 
            this.bntNew.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bntNew.Location = new System.Drawing.Point(12, 272);
            this.bntNew.Name = "bntNew";
            this.bntNew.Size = new System.Drawing.Size(75, 27);
            this.bntNew.TabIndex = 1;
            this.bntNew.Text = "New";
            this.bntNew.UseVisualStyleBackColor = true;
            this.bntNew.Click += new System.EventHandler(this.bntNew_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Location = new System.Drawing.Point(93, 272);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 27);
            this.btnEdit.TabIndex = 2;
            this.btnEdit.Text = "Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(174, 272);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 27);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // ImportName
            // 
            this.ImportName.Text = "Import Name";
            this.ImportName.Width = 200;
            // 
            // lvSelections
            // 
            this.lvSelections.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ImportName,
            this.InsertIntoCell,
            this.CreatedBy});
            this.lvSelections.FullRowSelect = true;
            this.lvSelections.Location = new System.Drawing.Point(12, 12);
            this.lvSelections.MultiSelect = false;
            this.lvSelections.Name = "lvSelections";
            this.lvSelections.Size = new System.Drawing.Size(560, 250);
            this.lvSelections.TabIndex = 0;
            this.lvSelections.UseCompatibleStateImageBehavior = false;
            this.lvSelections.View = System.Windows.Forms.View.Details;
            this.lvSelections.SelectedIndexChanged += new System.EventHandler(this.lvSelections_SelectedIndexChanged);
            // 
            // InsertIntoCell
            // 
            this.InsertIntoCell.Text = "Insert Into Cell";
            this.InsertIntoCell.Width = 180;
            // 
            // CreatedBy
            // 
            this.CreatedBy.Text = "Created By Designer";
            this.CreatedBy.Width = 170;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(416, 272);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 27);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(497, 272);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // dlgManageImports
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(584, 311);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lvSelections);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.bntNew);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgManageImports";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Manage Imports";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.dlgManageImports_Load);
            this.ResumeLayout(false);

        }

    }
}
