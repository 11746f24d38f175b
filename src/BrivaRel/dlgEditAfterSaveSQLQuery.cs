/*
 * Shows the document's after-save SQL setting in a check box and a multi-line text box and, on OK,
 * builds a new setting from them, leaving the document's own setting object untouched. Load and OK
 * each read the current setting, or a fresh default when the document has none, so both see the
 * same starting values. OK copies the parameter list into the new object, sets the dialog result
 * and closes; if that throws, the warning is shown and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Edits the SQL that runs after data is saved to the database (SSPostSaveSQLSetting). The
    /// document settings are not changed here: after OK the caller takes
    /// objUpdatedPostSaveSQLSetting.
    /// </summary>
    public class dlgEditAfterSaveSQLQuery : Form
    {
        private IContainer components = null;
        private CheckBox chkIsEnabled;
        private Label lblSQLQuery;
        private TextBox txtSQLQuery;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// The SQL password is part of the caller's call; this dialog does not connect to the
        /// server, so it is not kept.
        /// </summary>
        public dlgEditAfterSaveSQLQuery(SSPersistedDocSettings objPersistedDocSettings, string strSQLPasswordNotSavedInDocument)
        {
            this._objPersistedDocSettings = objPersistedDocSettings;
            // Cleared here so a dialog closed by Cancel or the close box returns no setting.
            this.objUpdatedPostSaveSQLSetting = null;

            InitializeComponent();
        }

        /// <summary>
        /// Null until OK is clicked.
        /// </summary>
        public SSPostSaveSQLSetting objUpdatedPostSaveSQLSetting { get; set; }

        private SSPersistedDocSettings _objPersistedDocSettings { get; set; }

        private void dlgEditAfterSaveSQLQuery_Load(object sender, EventArgs e)
        {
            try
            {
                // A document without a setting yet shows the values of a new SSPostSaveSQLSetting
                // instead of failing on null.
                SSPostSaveSQLSetting objCurrent = _objPersistedDocSettings.PostSaveSQLSetting ?? new SSPostSaveSQLSetting();
                chkIsEnabled.Checked = objCurrent.IsEnabled;
                txtSQLQuery.Text = objCurrent.SQLQueryText;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to load the After Save SQL query.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                SSPostSaveSQLSetting objCurrent = _objPersistedDocSettings.PostSaveSQLSetting ?? new SSPostSaveSQLSetting();

                // The parameters are kept as they were; only the text and the switch are edited.
                objUpdatedPostSaveSQLSetting = new SSPostSaveSQLSetting();
                objUpdatedPostSaveSQLSetting.IsEnabled = chkIsEnabled.Checked;
                objUpdatedPostSaveSQLSetting.SQLQueryText = txtSQLQuery.Text;
                // A new list is built, so adding or removing parameters on the new setting does
                // not change the document's list, though the parameter objects themselves are
                // shared.
                objUpdatedPostSaveSQLSetting.lstPostSaveSQLParameters = new List<SSImportParameter>(objCurrent.lstPostSaveSQLParameters);

                // The result is set before Close so that ShowDialog returns OK to the caller.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to change the After Save SQL query.");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // objUpdatedPostSaveSQLSetting stays null on this path.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chkIsEnabled = new System.Windows.Forms.CheckBox();
            this.lblSQLQuery = new System.Windows.Forms.Label();
            this.txtSQLQuery = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkIsEnabled
            // 
            this.chkIsEnabled.AutoSize = true;
            this.chkIsEnabled.Location = new System.Drawing.Point(12, 12);
            this.chkIsEnabled.Name = "chkIsEnabled";
            this.chkIsEnabled.Size = new System.Drawing.Size(65, 17);
            this.chkIsEnabled.TabIndex = 0;
            this.chkIsEnabled.Text = "Enabled";
            this.chkIsEnabled.UseVisualStyleBackColor = true;
            // 
            // lblSQLQuery
            // 
            this.lblSQLQuery.AutoSize = true;
            this.lblSQLQuery.Location = new System.Drawing.Point(9, 40);
            this.lblSQLQuery.Name = "lblSQLQuery";
            this.lblSQLQuery.Size = new System.Drawing.Size(260, 13);
            this.lblSQLQuery.TabIndex = 1;
            this.lblSQLQuery.Text = "SQL query to run after data is saved to the database:";
            // 
            // txtSQLQuery
            // 
            this.txtSQLQuery.AcceptsReturn = true;
            this.txtSQLQuery.AcceptsTab = true;
            this.txtSQLQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLQuery.Font = new System.Drawing.Font("Courier New", 9F);
            this.txtSQLQuery.Location = new System.Drawing.Point(12, 58);
            this.txtSQLQuery.Multiline = true;
            this.txtSQLQuery.Name = "txtSQLQuery";
            this.txtSQLQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSQLQuery.Size = new System.Drawing.Size(560, 250);
            this.txtSQLQuery.TabIndex = 2;
            this.txtSQLQuery.WordWrap = false;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(416, 318);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 27);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(497, 318);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // dlgEditAfterSaveSQLQuery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(584, 357);
            this.Controls.Add(this.chkIsEnabled);
            this.Controls.Add(this.lblSQLQuery);
            this.Controls.Add(this.txtSQLQuery);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "dlgEditAfterSaveSQLQuery";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "After Save SQL Query";
            this.Load += new System.EventHandler(this.dlgEditAfterSaveSQLQuery_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
