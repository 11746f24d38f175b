/*
 * Lets the user review and delete one workbook's import settings and choose one to create or edit,
 * working on a serialize/deserialize copy of the list it is given. The list view shows every
 * import that is not an integrity check. Selecting a row points objSelectedSSImportSetting at the
 * matching object in that copy, and Edit and Delete then act on that object. Both look up the
 * import's linked designer setting in the workbook's persisted settings: Edit refuses four kinds
 * of feature, while Delete refuses only unpivot. Designer IDs dropped by Delete wait in a private
 * queue and reach the workbook's lstSSDesignerSettingsToBeDeleted only when the dialog ends
 * through New, Edit or Ok; Cancel never adds them.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Office.Interop.Excel;
using QlmLicenseLib;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Tools.Excel;

namespace BrivaRel
{
    /// <summary>
    /// Modal dialog over a workbook's import settings. After it closes, the caller reads
    /// ManageImportDialogResult, and for Edit also objSelectedSSImportSetting, and takes
    /// lstUpdatedSSImportSettings as the edited list. Ok is reported only through
    /// ManageImportDialogResult, because btnOk sets no form DialogResult.
    /// </summary>
    public class dlgManageImports : Form
    {
        // Declarations
        public enum ManageImportDialogResults
        {
            /// <summary>
            /// Each value is set by the matching button's handler just before the dialog closes.
            /// Cancel is also the constructor's default, so any close that does not go through New,
            /// Edit or Ok reports Cancel.
            /// </summary>
            New,
            Edit,
            Ok,
            Cancel
        }
        /// <summary>
        /// A copy of the caller's list, not the caller's list itself. Delete removes entries from
        /// it, and Edit or Delete may set an entry's CreatedBySSDesignerSettingID to Guid.Empty.
        /// </summary>
        public List<SSImportSetting> lstUpdatedSSImportSettings { get; set; }
        public ManageImportDialogResults ManageImportDialogResult { get; set; }
        /// <summary>
        /// Points at an object inside lstUpdatedSSImportSettings, or is null. It is reset to null
        /// by New and after a successful delete.
        /// </summary>
        public SSImportSetting objSelectedSSImportSetting { get; set; }
        SSWorkbook objSSWB { get; set; }
        /// <summary>
        /// Designer setting IDs dropped by Delete during this session.
        /// QueuePendingDesignerSettingDeletions moves them to the workbook's list.
        /// </summary>
        private List<Guid> lstPendingDesignerSettingDeletions = new List<Guid>();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button bntNew;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.ColumnHeader ImportName;
        private System.Windows.Forms.ListView lvSelections;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ColumnHeader InsertIntoCell;
        private System.Windows.Forms.ColumnHeader CreatedBy;

        //Constructor
        public dlgManageImports(SSWorkbook objCurrentSSWB, List<SSImportSetting> lstSSImportSettingsToManage)
        {
            objSSWB = objCurrentSSWB;
            // The serialize/deserialize round trip builds new objects, so deletions and cleared
            // designer links act on this copy. The caller's list is left as it was passed in.
            lstUpdatedSSImportSettings = Serializing.DeserializeFromString<List<SSImportSetting>>(Serializing.SerializeToString(lstSSImportSettingsToManage));
            // Stays Cancel unless a button sets otherwise, so closing with the title-bar X reports
            // Cancel.
            ManageImportDialogResult = ManageImportDialogResults.Cancel; ;
            objSelectedSSImportSetting = null;
            // The properties above are set before the controls are built, so dlgManageImports_Load
            // can read them when the form first shows.
            InitializeComponent();
        }

        /// <summary>
        /// Wired to Load in InitializeComponent, so it runs once before the dialog first appears
        /// and fills the list from the copied settings.
        /// </summary>
        private void dlgManageImports_Load(object sender, EventArgs e)
        {
            try
            {
                // Nothing is selected on load (the constructor sets null), so Edit and Delete
                // start disabled.
                btnEdit.Enabled = (objSelectedSSImportSetting != null);
                btnDelete.Enabled = (objSelectedSSImportSetting != null);
                ReloadListView();
                this.Focus();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please check the details in the BrivaRel log file and report this to support.");
            }
        }

        /// <summary>
        /// The list is single-select, so at most one item is selected. When the selection becomes
        /// empty, this handler changes nothing: the previous objSelectedSSImportSetting and the
        /// enabled buttons stay as they were.
        /// </summary>
        private void lvSelections_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lvSelections.SelectedItems.Count > 0)
                {
                    // Items are keyed by ImportName (see ReloadListView). If two imports share a
                    // name, the first one in the list is selected.
                    objSelectedSSImportSetting = lstUpdatedSSImportSettings.Find(imp => imp.ImportName == lvSelections.SelectedItems[0].Name);
                    btnEdit.Enabled = true;
                    btnDelete.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// New needs no selection and carries no import back, so the caller sees New with
        /// objSelectedSSImportSetting null. Deletions queued earlier in the session are still
        /// committed.
        /// </summary>
        private void bntNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Reset in case we have an old import selected in the list
                objSelectedSSImportSetting = null;
                ManageImportDialogResult = ManageImportDialogResults.New;
                // Commits designer IDs from earlier Deletes so they are not lost when the dialog
                // closes with New.
                QueuePendingDesignerSettingDeletions();
                // bntNew also has DialogResult.OK set in InitializeComponent, so ShowDialog
                // returns OK on this path.
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please check the details in the BrivaRel log file and report this to support.");
            }

        }

        /// <summary>
        /// Edit needs a current list selection. For a linked import, the checks run in order and
        /// any failure returns with the dialog still open. If all pass, the user must agree to drop
        /// the designer link before the dialog closes with Edit.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvSelections.SelectedItems.Count > 0)
                {
                    // Only imports still linked to a designer setting go through the checks below.
                    // With an empty or unmatched CreatedBySSDesignerSettingID, Edit proceeds
                    // directly.
                    SSDesignerSetting objSSDS = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x =>
                        x.SSDesignerSettingID == objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                    if (objSSDS != null)
                    {
                        // Unsupported features are checked in this order: unpivot, user-defined
                        // defaults, lookups, column SQL. The first hit shows its message and
                        // returns with the dialog open and nothing changed.
                        if (objSSDS.HasPivotedColumns())
                        {
                            DialogResult dr = MessageBox.Show("This import setting uses UNPIVOT which is no longer supported. We recommend that " + Environment.NewLine + Environment.NewLine +
                                                              "• You delete this import setting if you no longer need it " + Environment.NewLine +
                                                              "• You use the column filter to remove the unused columns of your pivoted data " + Environment.NewLine + Environment.NewLine +
                                                              "If you no longer require this import setting, please use the manage import option to delete it. Alternatively, if you still need to use it then upload the designer settings file again.", "Expand Design Mode");
                            return;
                        }
                        else if (objSSDS.lstColumnSettings.Find(x => x.UserDefinedDefaultValue.Length > 0) != null)
                        {
                            DialogResult dr1 = MessageBox.Show("This import setting uses User Defined Default Values which are no longer supported. We recommend that " + Environment.NewLine + Environment.NewLine +
                                                              "• If you no longer need this import setting, please use the manage import option to delete it. " + Environment.NewLine + Environment.NewLine +
                                                              "• Otherwise the suggested solution is to rewrite any user defined defaults using native Excel functions/formulas. This can be done in an automated fashion via Excel VBA, Excel Office Script, Power Automate/Microsoft Flow or similar mechanisms that are scheduled to run after an import takes place. Please contact [ support @ vendor.example ] for more information.", "Expand Design Mode");
                            return;
                        }

                        // Any lookup that uses a different database than the mapping,
                        // ViaImportSetting, sort SQL or filter SQL sets this to false and blocks
                        // editing. An empty lookup list leaves it true.
                        bool blnUsesAdvancedLookupsOnly = true;
                        foreach (SSDesignerColumnLookup objSSDCLookUp in objSSDS.lstColumnLookups)
                        {
                            // Example: a lookup in the same database as MappedToDatabase, with a
                            // type other than ViaImportSetting and empty SortSQL and FilterSQL,
                            // leaves the flag true. Changing any one of these four conditions sets
                            // it to false.
                            if (objSSDCLookUp.LookupInDatabase != objSSDS.MappedToDatabase
                                || (LookupTypes.ViaImportSetting == objSSDCLookUp.LookupType)
                                || (objSSDCLookUp.SortSQL.Length > 0)
                                || objSSDCLookUp.FilterSQL.Length > 0)
                            {
                                blnUsesAdvancedLookupsOnly = false;
                            }
                        }
                        if (!blnUsesAdvancedLookupsOnly)
                        {
                            DialogResult dr = MessageBox.Show("This import setting uses advanced LookUp features which are no longer supported. We recommend that" + Environment.NewLine + Environment.NewLine +
                                "• If you no longer need this import setting, please use the manage import option to delete it." + Environment.NewLine + Environment.NewLine +
                                "• Otherwise the suggested solution is to rewrite any lookups with filters, sort orders etc using an SQL query and serve this to the spreadsheet with an Advanced LookUp." +
                                "Please contact [ support @ vendor.example ] for more information.", "Expand Design Mode");
                            return;
                        }

                        // This is the last feature check. It blocks editing when any column
                        // setting has a non-empty MappedToSQLQuery.
                        if (objSSDS.lstColumnSettings.Find(x => x.MappedToSQLQuery.Length > 0) != null)
                        {
                            DialogResult dr = MessageBox.Show("This import setting uses complex SQL statements in columns which are no longer supported. We recommend that" + Environment.NewLine + Environment.NewLine +
                                "• If you no longer need this import setting, please use the manage import option to delete it. " + Environment.NewLine + Environment.NewLine +
                                "• Otherwise we suggest to use a dedicated database table or view and serve this to the spreadsheet." +
                                "Please contact [ support @ vendor.example ] for more information.", "Expand Design Mode");
                            return;
                        }

                        // Warn user that they will not be able to uplaod these settings anymore
                        if (DialogResult.Yes == MessageBox.Show("Importing a designer settings file from the SQL Spreads studio for this import setting is a required step if you wish to make any changes using the designer mode. If you are not sure, please contact [ support@vendor.example ]." + Environment.NewLine + Environment.NewLine +
                                                                "Are you sure you wish to continue?", "", MessageBoxButtons.YesNo))
                        {
                            // The ID must be queued before it is cleared on the next line,
                            // otherwise Guid.Empty would be queued. Once cleared, the import shows
                            // as "Designer mode locked".
                            objSSWB.lstSSDesignerSettingsToBeDeleted.Add(objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                            objSelectedSSImportSetting.CreatedBySSDesignerSettingID = Guid.Empty;
                        } else
                        {
                            return;
                        }
                    }
                    // Reached either for an unlinked import or after the user confirms dropping
                    // the designer link.
                    ManageImportDialogResult = ManageImportDialogResults.Edit;
                    // Also commits designer IDs queued by any Deletes made earlier in this
                    // session.
                    QueuePendingDesignerSettingDeletions();
                    // Setting DialogResult to OK makes ShowDialog return OK, just as bntNew's
                    // button DialogResult does on the New path.
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please check the details in the BrivaRel log file and report this to support.");
            }
        }

        /// <summary>
        /// The only feature check here is unpivot on a linked designer setting. After that come one
        /// confirmation, or two for a linked import. Then the import is removed from the copied
        /// list, and its designer ID is queued rather than committed.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike Edit, Delete checks the selected object rather than the list selection,
                // and tells the user when none is set.
                if (objSelectedSSImportSetting != null)
                {
                    SSDesignerSetting objSSDS = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.Find(x =>
                            x.SSDesignerSettingID == objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                    // The unpivot block applies only when a linked designer setting exists.
                    // Unlinked imports go straight to confirmation.
                    if (objSSDS != null)
                    {
                        if (objSSDS.HasPivotedColumns())
                        {
                            DialogResult dr = MessageBox.Show("You cannot manage this import as it uses UNPIVOT which is no longer supported. We recommend that " + Environment.NewLine + Environment.NewLine +
                                                              "• You delete this import setting if you no longer need it " + Environment.NewLine +
                                                              "• You use the column filter to remove the unused columns of your pivoted data " + Environment.NewLine + Environment.NewLine +
                                                              "If you still do not feel comfortable with managing this import please use the designer mode instead.", "Expand Manage Mode");
                            return;
                        }
                    }
                    // Confirm
                    if (DialogResult.Yes == MessageBox.Show("You are about to delete Import Setting [" + objSelectedSSImportSetting.ImportName + "], are you sure?", "Confirm deletion", MessageBoxButtons.YesNo))
                    {
                        // Linked imports need a second confirmation. Answering No leaves both the
                        // import and its link untouched.
                        if (objSelectedSSImportSetting.CreatedBySSDesignerSettingID != Guid.Empty)
                        {
                            if (DialogResult.Yes == MessageBox.Show("You are about to delete a import setting that cannot be managed using designer mode anymore):" + Environment.NewLine +
                                                                        Environment.NewLine +
                                                                        "Are you sure you wish to procedure?", "", MessageBoxButtons.YesNo))
                            {
                                // Queue first, then clear, for the same reason as in
                                // btnEdit_Click.
                                lstPendingDesignerSettingDeletions.Add(objSelectedSSImportSetting.CreatedBySSDesignerSettingID);
                                objSelectedSSImportSetting.CreatedBySSDesignerSettingID = Guid.Empty;
                            } else
                            {
                                return;
                            }
                        }


                        // objSelectedSSImportSetting came from Find on this list, so Remove
                        // matches it by reference.
                        lstUpdatedSSImportSettings.Remove(objSelectedSSImportSetting);
                        // Clearing the selection stops a second Delete click from acting on an
                        // object that is no longer in the list.
                        objSelectedSSImportSetting = null;
                        // Rebuilds the rows from the updated list so the deleted import disappears
                        // from the view.
                        ReloadListView();
                        // The selection was just cleared, so both buttons are disabled until the
                        // user picks another row.
                        btnEdit.Enabled = false;
                        btnDelete.Enabled = false;
                    }
                }
                else
                {
                    DialogResult dr = MessageBox.Show("Please select the relevant Import Setting from the list and try again.", "Information", MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please check the details in the BrivaRel log file and report this to support.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Ok carries the whole edited lstUpdatedSSImportSettings back to the caller with
                // no single selection required.
                ManageImportDialogResult = ManageImportDialogResults.Ok;
                // Commits the designer IDs queued by Delete. This happens only on Ok, New or Edit,
                // never on Cancel.
                QueuePendingDesignerSettingDeletions();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Unexpected error, please check the BrivaRel log file for details and contact support.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The pending queue is not flushed here, so designer IDs from this session's
                // Deletes never reach the workbook's lstSSDesignerSettingsToBeDeleted. Because
                // btnCancel is the form's CancelButton, pressing Escape also runs this handler.
                ManageImportDialogResult = ManageImportDialogResults.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private void dlgManageImports_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                ManageImportDialogResult = ManageImportDialogResults.Cancel;
                //No FormClosed at the moment
                this.Dispose();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please check the details in the BrivaRel log file and report this to support.");
            }
        }

        /// <summary>
        /// Copies every queued ID onto the workbook's lstSSDesignerSettingsToBeDeleted and then
        /// empties the queue, so calling it a second time adds nothing. For example, two Deletes
        /// followed by Ok add two IDs.
        /// </summary>
        private void QueuePendingDesignerSettingDeletions()
        {
            foreach (Guid gPending in lstPendingDesignerSettingDeletions)
            {
                objSSWB.lstSSDesignerSettingsToBeDeleted.Add(gPending);
            }
            lstPendingDesignerSettingDeletions.Clear();
        }

        /// <summary>
        /// Rebuilds the rows from lstUpdatedSSImportSettings. It is called on load and after each
        /// delete; the selection handler maps rows back through the item Name.
        /// </summary>
        private void ReloadListView()
        {
            try
            {
                foreach(ListViewItem lvi in lvSelections.Items)
                {
                    lvi.Remove();
                }

                // Integrity-check imports are hidden here but stay in lstUpdatedSSImportSettings,
                // so Ok hands them back unchanged.
                lstUpdatedSSImportSettings.FindAll(x => !x.IsIntegrityCheckImport).ForEach(imp =>
                {
                    // Takes the sheet part of the cell column from the workbook's managed sheet
                    // names, passing in the live workbook and the import's ManagedSheetName.
                    string strWorkSheetName = objSSWB.objPersistedDocSettings.lstSSManagedSheetNames.GetWorksheetName(objSSWB.objWB, imp.ManagedSheetName);
                    // Fills the "Created By Designer" column. An import with no designer link can
                    // no longer be changed in designer mode.
                    string strWarning = imp.CreatedBySSDesignerSettingID == Guid.Empty ? "Designer mode locked" : "yes";
                    // The cell column joins sheet and cell with a dot. For example, worksheet
                    // "Sales" and InsertIntoCell "B2" give "Sales.B2".
                    ListViewItem lvItem = new ListViewItem(new string[] { imp.ImportName, strWorkSheetName + "." + imp.InsertIntoCell, strWarning});
                    // lvSelections_SelectedIndexChanged matches the selection back to a setting
                    // through this Name.
                    lvItem.Name = imp.ImportName;
                    // The three strings fill the columns in the order InitializeComponent adds
                    // them: Import Name, Insert Into Cell, Created By Designer.
                    lvSelections.Items.Add(lvItem);
                });
                lvSelections.Update();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred. Please check the details in the BrivaRel log file and report this to support.");
            }
        }

        /// <summary>
        /// Disposes the designer's components container, if one was created, and then the base
        /// form.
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
        /// Builds the dialog's controls. bntNew and btnCancel carry button DialogResults, while
        /// btnEdit sets its result in code and btnOk sets none. The list is a single-select,
        /// full-row details view with three columns. Escape maps to btnCancel through CancelButton.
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
            this.bntNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bntNew.Location = new System.Drawing.Point(12, 276);
            this.bntNew.Name = "bntNew";
            this.bntNew.Size = new System.Drawing.Size(75, 23);
            this.bntNew.TabIndex = 1;
            this.bntNew.Text = "New";
            this.bntNew.UseVisualStyleBackColor = true;
            this.bntNew.Click += new System.EventHandler(this.bntNew_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEdit.Location = new System.Drawing.Point(93, 276);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 2;
            this.btnEdit.Text = "Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDelete.Location = new System.Drawing.Point(174, 276);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // ImportName
            // 
            this.ImportName.Text = "Import Name";
            this.ImportName.Width = 180;
            // 
            // lvSelections
            // 
            this.lvSelections.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ImportName,
            this.InsertIntoCell,
            this.CreatedBy});
            this.lvSelections.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvSelections.FullRowSelect = true;
            this.lvSelections.Location = new System.Drawing.Point(12, 12);
            this.lvSelections.MultiSelect = false;
            this.lvSelections.Name = "lvSelections";
            this.lvSelections.Size = new System.Drawing.Size(500, 250);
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
            this.CreatedBy.Width = 130;
            // 
            // btnOk
            // 
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(356, 276);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(437, 276);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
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
            this.ClientSize = new System.Drawing.Size(524, 311);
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
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Imports";
            this.Load += new System.EventHandler(this.dlgManageImports_Load);
            this.ResumeLayout(false);
        }
    }
}
