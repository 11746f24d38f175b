using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Edits the document's data-processing scripts (SQL run before a data pull, on demand, or when
    /// a sheet is added). The scripts are edited in place; Cancel puts back the copy taken when the
    /// dialog opened, OK saves the document settings.
    /// </summary>
    partial class dlgEditDataProcessingScripts
    {
        #region Fields and constructor

        private System.ComponentModel.IContainer components = null;

        public dlgEditDataProcessingScripts(SSWorkbook objSSWorkbook)
        {
            try
            {
                InitializeComponent();
                _SSWorkbook = objSSWorkbook;
                _objPersistedDocSettings = objSSWorkbook.objPersistedDocSettings;
                _SQLPasswordNotSavedInDocument = objSSWorkbook.SQLPasswordNotSavedInDocument;
                _lstParameterValues = new Dictionary<string, string>();
                _initialDataProcessingScripts = new HashSet<SSDataProcessingScript>();
                CloneOriginalObjectsToNewObjects();

                SSDataProcessingScript lastUsedScript = DataProcessingScripts.FirstOrDefault(s => s.LastUsedScript);
                _lastScriptName = lastUsedScript != null ? lastUsedScript.Name : null;
                RefreshScriptListbox(_lastScriptName ?? DataProcessingScripts.Select(s => s.Name).OrderBy(n => n).FirstOrDefault());
                pnlScript.Enabled = lstScripts.SelectedItem != null;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        private SSWorkbook _SSWorkbook { get; set; }
        private SSPersistedDocSettings _objPersistedDocSettings { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }
        private Dictionary<string, string> _lstParameterValues { get; set; }

        /// <summary>
        /// The document's scripts, edited in place.
        /// </summary>
        private HashSet<SSDataProcessingScript> DataProcessingScripts
        {
            get { return _objPersistedDocSettings.DataProcessingScripts; }
            set { _objPersistedDocSettings.DataProcessingScripts = value; }
        }

        /// <summary>
        /// Copies of the scripts as they were when the dialog opened, put back on Cancel.
        /// </summary>
        private HashSet<SSDataProcessingScript> _initialDataProcessingScripts { get; set; }

        /// <summary>
        /// The script marked as last used when the dialog opened.
        /// </summary>
        private string _lastScriptName { get; set; }

        #endregion

        #region Events for editing the selected script

        /// <summary>
        /// Shows the selected script and marks it as the last used one.
        /// </summary>
        private void lstScripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                pnlScript.Enabled = lstScripts.SelectedItem != null;
                if (lstScripts.SelectedItem == null)
                {
                    return;
                }

                SSDataProcessingScript selectedScript = DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString());
                foreach (SSDataProcessingScript script in DataProcessingScripts)
                {
                    script.LastUsedScript = script == selectedScript;
                }

                txtScriptName.Text = selectedScript.Name;
                chkDisableScript.Checked = selectedScript.IsEnabled == false;
                txtSQLQuery.Text = selectedScript.SQLQueryText;
                txtSQLResults.Text = "";
                PopulateComboboxOfWhenScriptBeExecuted(selectedScript.ScriptType);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        /// <summary>
        /// A new or changed name must not be taken by another script; otherwise the old name is
        /// put back.
        /// </summary>
        private void txtScriptName_Leave(object sender, EventArgs e)
        {
            try
            {
                if (lstScripts.SelectedItem == null)
                {
                    return;
                }

                SSDataProcessingScript selectedScript = DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString());
                string strNewName = txtScriptName.Text.Trim();
                if (strNewName == selectedScript.Name)
                {
                    return;
                }

                if (strNewName.Length == 0 || !ScriptNameIsUnique(strNewName))
                {
                    AddinUtilities.ShowWarningMsg("This script name is already in use, please use a new name.");
                    txtScriptName.Text = selectedScript.Name;
                    return;
                }

                selectedScript.Name = strNewName;
                RefreshScriptListbox(strNewName);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        private void txtSQLQuery_TextChanged(object sender, EventArgs e)
        {
            if (lstScripts.SelectedItem != null)
            {
                DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString()).SQLQueryText = txtSQLQuery.Text;
            }
        }

        /// <summary>
        /// The confirmation text is kept only for scripts run before a data pull (the box is
        /// disabled otherwise).
        /// </summary>
        private void txtConfirmationText_TextChanged(object sender, EventArgs e)
        {
            if (lstScripts.SelectedItem != null && txtConfirmationText.Enabled)
            {
                DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString()).ConfirmationText = txtConfirmationText.Text;
            }
        }

        private void btnAddScript_Click(object sender, EventArgs e)
        {
            try
            {
                string strNewName = GenerateNewScriptName("Script", new HashSet<string>(DataProcessingScripts.Select(s => s.Name)));
                if (strNewName == null)
                {
                    return;
                }
                DataProcessingScripts.Add(new SSDataProcessingScript() { Name = strNewName });
                RefreshScriptListbox(strNewName);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        private void btnDeleteScript_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstScripts.SelectedItem == null)
                {
                    return;
                }
                DataProcessingScripts.RemoveWhere(s => s.Name == lstScripts.SelectedItem.ToString());
                RefreshScriptListbox(DataProcessingScripts.Select(s => s.Name).OrderBy(n => n).FirstOrDefault());
                pnlScript.Enabled = lstScripts.SelectedItem != null;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        /// <summary>
        /// Runs the selected script on the document's database and shows the server's answer.
        /// </summary>
        private void btnExecuteSQL_Click(object sender, EventArgs e)
        {
            txtSQLResults.Text = "";
            progressBar.Show();
            BackgroundWorker bwExecuteSQL = new BackgroundWorker();
            bwExecuteSQL.DoWork += new DoWorkEventHandler(bwExecuteSQL_DoWork);
            bwExecuteSQL.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwExecuteSQL_RunWorkerCompleted);
            bwExecuteSQL.RunWorkerAsync();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                _SSWorkbook.SaveSSDocSetting();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.lstScripts = new System.Windows.Forms.ListBox();
            this.btnAddScript = new System.Windows.Forms.Button();
            this.btnDeleteScript = new System.Windows.Forms.Button();
            this.pnlScript = new System.Windows.Forms.Panel();
            this.lblScriptName = new System.Windows.Forms.Label();
            this.txtScriptName = new System.Windows.Forms.TextBox();
            this.chkDisableScript = new System.Windows.Forms.CheckBox();
            this.lblWhenScriptBeExecuted = new System.Windows.Forms.Label();
            this.cmbWhenScriptBeExecuted = new System.Windows.Forms.ComboBox();
            this.cmbExecuteForSheets = new System.Windows.Forms.ComboBox();
            this.chkLstSheets = new System.Windows.Forms.CheckedListBox();
            this.pnlScriptBehaviors = new System.Windows.Forms.Panel();
            this.lblConfirmationText = new System.Windows.Forms.Label();
            this.txtConfirmationText = new System.Windows.Forms.TextBox();
            this.chkRefreshDataWhenUserExecutedScript = new System.Windows.Forms.CheckBox();
            this.picProFeatureDataPostProcessing = new System.Windows.Forms.PictureBox();
            this.lblSQLQuery = new System.Windows.Forms.Label();
            this.txtSQLQuery = new System.Windows.Forms.TextBox();
            this.btnExecuteSQL = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.txtSQLResults = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnlScript.SuspendLayout();
            this.pnlScriptBehaviors.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDataPostProcessing)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.lstScripts);
            this.splitContainer.Panel1.Controls.Add(this.btnAddScript);
            this.splitContainer.Panel1.Controls.Add(this.btnDeleteScript);
            this.splitContainer.Panel2.Controls.Add(this.pnlScript);
            this.splitContainer.Size = new System.Drawing.Size(784, 520);
            this.splitContainer.SplitterDistance = 200;
            this.splitContainer.TabIndex = 0;
            // 
            // lstScripts
            // 
            this.lstScripts.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstScripts.IntegralHeight = false;
            this.lstScripts.Location = new System.Drawing.Point(8, 8);
            this.lstScripts.Name = "lstScripts";
            this.lstScripts.Size = new System.Drawing.Size(186, 470);
            this.lstScripts.TabIndex = 0;
            this.lstScripts.SelectedIndexChanged += new System.EventHandler(this.lstScripts_SelectedIndexChanged);
            // 
            // btnAddScript
            // 
            this.btnAddScript.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnAddScript.Location = new System.Drawing.Point(8, 486);
            this.btnAddScript.Name = "btnAddScript";
            this.btnAddScript.Size = new System.Drawing.Size(90, 25);
            this.btnAddScript.TabIndex = 1;
            this.btnAddScript.Text = "Add";
            this.btnAddScript.UseVisualStyleBackColor = true;
            this.btnAddScript.Click += new System.EventHandler(this.btnAddScript_Click);
            // 
            // btnDeleteScript
            // 
            this.btnDeleteScript.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnDeleteScript.Location = new System.Drawing.Point(104, 486);
            this.btnDeleteScript.Name = "btnDeleteScript";
            this.btnDeleteScript.Size = new System.Drawing.Size(90, 25);
            this.btnDeleteScript.TabIndex = 2;
            this.btnDeleteScript.Text = "Delete";
            this.btnDeleteScript.UseVisualStyleBackColor = true;
            this.btnDeleteScript.Click += new System.EventHandler(this.btnDeleteScript_Click);
            // 
            // pnlScript
            // 
            this.pnlScript.Controls.Add(this.lblScriptName);
            this.pnlScript.Controls.Add(this.txtScriptName);
            this.pnlScript.Controls.Add(this.chkDisableScript);
            this.pnlScript.Controls.Add(this.lblWhenScriptBeExecuted);
            this.pnlScript.Controls.Add(this.cmbWhenScriptBeExecuted);
            this.pnlScript.Controls.Add(this.cmbExecuteForSheets);
            this.pnlScript.Controls.Add(this.chkLstSheets);
            this.pnlScript.Controls.Add(this.pnlScriptBehaviors);
            this.pnlScript.Controls.Add(this.lblSQLQuery);
            this.pnlScript.Controls.Add(this.txtSQLQuery);
            this.pnlScript.Controls.Add(this.btnExecuteSQL);
            this.pnlScript.Controls.Add(this.progressBar);
            this.pnlScript.Controls.Add(this.txtSQLResults);
            this.pnlScript.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlScript.Name = "pnlScript";
            this.pnlScript.TabIndex = 0;
            // 
            // lblScriptName
            // 
            this.lblScriptName.Location = new System.Drawing.Point(8, 11);
            this.lblScriptName.Name = "lblScriptName";
            this.lblScriptName.Size = new System.Drawing.Size(90, 20);
            this.lblScriptName.Text = "Name:";
            // 
            // txtScriptName
            // 
            this.txtScriptName.Location = new System.Drawing.Point(104, 8);
            this.txtScriptName.Name = "txtScriptName";
            this.txtScriptName.Size = new System.Drawing.Size(300, 20);
            this.txtScriptName.TabIndex = 0;
            this.txtScriptName.Leave += new System.EventHandler(this.txtScriptName_Leave);
            // 
            // chkDisableScript
            // 
            this.chkDisableScript.AutoSize = true;
            this.chkDisableScript.Location = new System.Drawing.Point(420, 10);
            this.chkDisableScript.Name = "chkDisableScript";
            this.chkDisableScript.TabIndex = 1;
            this.chkDisableScript.Text = "Disable script";
            this.chkDisableScript.UseVisualStyleBackColor = true;
            this.chkDisableScript.CheckedChanged += new System.EventHandler(this.chkDisableScript_CheckedChanged);
            // 
            // lblWhenScriptBeExecuted
            // 
            this.lblWhenScriptBeExecuted.Location = new System.Drawing.Point(8, 41);
            this.lblWhenScriptBeExecuted.Name = "lblWhenScriptBeExecuted";
            this.lblWhenScriptBeExecuted.Size = new System.Drawing.Size(90, 20);
            this.lblWhenScriptBeExecuted.Text = "Run:";
            // 
            // cmbWhenScriptBeExecuted
            // 
            this.cmbWhenScriptBeExecuted.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWhenScriptBeExecuted.Location = new System.Drawing.Point(104, 38);
            this.cmbWhenScriptBeExecuted.Name = "cmbWhenScriptBeExecuted";
            this.cmbWhenScriptBeExecuted.Size = new System.Drawing.Size(450, 21);
            this.cmbWhenScriptBeExecuted.TabIndex = 2;
            this.cmbWhenScriptBeExecuted.SelectedIndexChanged += new System.EventHandler(this.cmbWhenScriptBeExecuted_SelectedIndexChanged);
            // 
            // cmbExecuteForSheets
            // 
            this.cmbExecuteForSheets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbExecuteForSheets.Location = new System.Drawing.Point(104, 66);
            this.cmbExecuteForSheets.Name = "cmbExecuteForSheets";
            this.cmbExecuteForSheets.Size = new System.Drawing.Size(450, 21);
            this.cmbExecuteForSheets.TabIndex = 3;
            this.cmbExecuteForSheets.SelectedIndexChanged += new System.EventHandler(this.cmbExecuteForSheets_SelectedIndexChanged);
            // 
            // chkLstSheets
            // 
            this.chkLstSheets.CheckOnClick = true;
            this.chkLstSheets.IntegralHeight = false;
            this.chkLstSheets.Location = new System.Drawing.Point(104, 94);
            this.chkLstSheets.Name = "chkLstSheets";
            this.chkLstSheets.Size = new System.Drawing.Size(450, 60);
            this.chkLstSheets.TabIndex = 4;
            this.chkLstSheets.Visible = false;
            this.chkLstSheets.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chkLstSheets_ItemCheck);
            // 
            // pnlScriptBehaviors
            // 
            this.pnlScriptBehaviors.Controls.Add(this.lblConfirmationText);
            this.pnlScriptBehaviors.Controls.Add(this.txtConfirmationText);
            this.pnlScriptBehaviors.Controls.Add(this.chkRefreshDataWhenUserExecutedScript);
            this.pnlScriptBehaviors.Controls.Add(this.picProFeatureDataPostProcessing);
            this.pnlScriptBehaviors.Location = new System.Drawing.Point(0, 456);
            this.pnlScriptBehaviors.Name = "pnlScriptBehaviors";
            this.pnlScriptBehaviors.Size = new System.Drawing.Size(570, 64);
            this.pnlScriptBehaviors.TabIndex = 5;
            // 
            // lblConfirmationText
            // 
            this.lblConfirmationText.Location = new System.Drawing.Point(8, 7);
            this.lblConfirmationText.Name = "lblConfirmationText";
            this.lblConfirmationText.Size = new System.Drawing.Size(90, 20);
            this.lblConfirmationText.Text = "Confirmation:";
            // 
            // txtConfirmationText
            // 
            this.txtConfirmationText.Location = new System.Drawing.Point(104, 4);
            this.txtConfirmationText.Name = "txtConfirmationText";
            this.txtConfirmationText.Size = new System.Drawing.Size(420, 20);
            this.txtConfirmationText.TabIndex = 0;
            this.txtConfirmationText.TextChanged += new System.EventHandler(this.txtConfirmationText_TextChanged);
            // 
            // chkRefreshDataWhenUserExecutedScript
            // 
            this.chkRefreshDataWhenUserExecutedScript.AutoSize = true;
            this.chkRefreshDataWhenUserExecutedScript.Location = new System.Drawing.Point(104, 34);
            this.chkRefreshDataWhenUserExecutedScript.Name = "chkRefreshDataWhenUserExecutedScript";
            this.chkRefreshDataWhenUserExecutedScript.TabIndex = 1;
            this.chkRefreshDataWhenUserExecutedScript.Text = "Refresh the data after the script ran";
            this.chkRefreshDataWhenUserExecutedScript.UseVisualStyleBackColor = true;
            this.chkRefreshDataWhenUserExecutedScript.CheckedChanged += new System.EventHandler(this.chkRefreshDataWhenUserExecutedScript_CheckedChanged);
            // 
            // picProFeatureDataPostProcessing
            // 
            this.picProFeatureDataPostProcessing.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picProFeatureDataPostProcessing.Image = global::BrivaRel.Properties.Resources.pro_feature_24_v2;
            this.picProFeatureDataPostProcessing.Location = new System.Drawing.Point(530, 2);
            this.picProFeatureDataPostProcessing.Name = "picProFeatureDataPostProcessing";
            this.picProFeatureDataPostProcessing.Size = new System.Drawing.Size(24, 24);
            this.picProFeatureDataPostProcessing.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picProFeatureDataPostProcessing.TabStop = false;
            this.picProFeatureDataPostProcessing.Click += new System.EventHandler(this.picProFeatureDataPostProcessing_Click);
            // 
            // lblSQLQuery
            // 
            this.lblSQLQuery.Location = new System.Drawing.Point(8, 163);
            this.lblSQLQuery.Name = "lblSQLQuery";
            this.lblSQLQuery.Size = new System.Drawing.Size(90, 20);
            this.lblSQLQuery.Text = "SQL:";
            // 
            // txtSQLQuery
            // 
            this.txtSQLQuery.Location = new System.Drawing.Point(104, 160);
            this.txtSQLQuery.Multiline = true;
            this.txtSQLQuery.Name = "txtSQLQuery";
            this.txtSQLQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSQLQuery.Size = new System.Drawing.Size(450, 120);
            this.txtSQLQuery.TabIndex = 6;
            this.txtSQLQuery.WordWrap = false;
            this.txtSQLQuery.TextChanged += new System.EventHandler(this.txtSQLQuery_TextChanged);
            // 
            // btnExecuteSQL
            // 
            this.btnExecuteSQL.Location = new System.Drawing.Point(104, 286);
            this.btnExecuteSQL.Name = "btnExecuteSQL";
            this.btnExecuteSQL.Size = new System.Drawing.Size(90, 25);
            this.btnExecuteSQL.TabIndex = 7;
            this.btnExecuteSQL.Text = "Run";
            this.btnExecuteSQL.UseVisualStyleBackColor = true;
            this.btnExecuteSQL.Click += new System.EventHandler(this.btnExecuteSQL_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(204, 290);
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(350, 16);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.Visible = false;
            // 
            // txtSQLResults
            // 
            this.txtSQLResults.BackColor = System.Drawing.Color.White;
            this.txtSQLResults.Location = new System.Drawing.Point(104, 317);
            this.txtSQLResults.Multiline = true;
            this.txtSQLResults.Name = "txtSQLResults";
            this.txtSQLResults.ReadOnly = true;
            this.txtSQLResults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSQLResults.Size = new System.Drawing.Size(450, 130);
            this.txtSQLResults.TabIndex = 8;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.Location = new System.Drawing.Point(616, 528);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(697, 528);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgEditDataProcessingScripts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "dlgEditDataProcessingScripts";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data Processing Scripts";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.dlgEditDataProcessingScripts_FormClosing);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.pnlScriptBehaviors.ResumeLayout(false);
            this.pnlScriptBehaviors.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProFeatureDataPostProcessing)).EndInit();
            this.pnlScript.ResumeLayout(false);
            this.pnlScript.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ListBox lstScripts;
        private System.Windows.Forms.Button btnAddScript;
        private System.Windows.Forms.Button btnDeleteScript;
        private System.Windows.Forms.Panel pnlScript;
        private System.Windows.Forms.Label lblScriptName;
        private System.Windows.Forms.TextBox txtScriptName;
        private System.Windows.Forms.CheckBox chkDisableScript;
        private System.Windows.Forms.Label lblWhenScriptBeExecuted;
        private System.Windows.Forms.ComboBox cmbWhenScriptBeExecuted;
        private System.Windows.Forms.ComboBox cmbExecuteForSheets;
        private System.Windows.Forms.CheckedListBox chkLstSheets;
        private System.Windows.Forms.Panel pnlScriptBehaviors;
        private System.Windows.Forms.Label lblConfirmationText;
        private System.Windows.Forms.TextBox txtConfirmationText;
        private System.Windows.Forms.CheckBox chkRefreshDataWhenUserExecutedScript;
        private System.Windows.Forms.PictureBox picProFeatureDataPostProcessing;
        private System.Windows.Forms.Label lblSQLQuery;
        private System.Windows.Forms.TextBox txtSQLQuery;
        private System.Windows.Forms.Button btnExecuteSQL;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.TextBox txtSQLResults;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        #endregion
    }
}
