/*
 * Lists the caller's TableInfo objects in a list box and preselects the one matching the given
 * table. OK requires a selection, stores it in SelectedBaseTable and closes with DialogResult.OK.
 * Cancel closes through the designer's DialogResult and leaves SelectedBaseTable at the value
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Lets the user pick which base table of an updatable view the editable columns come from.
    /// The caller reads SelectedBaseTable after OK.
    /// </summary>
    public class dlgSelectViewsBaseTable : Form
    {
        #region Controls

        private Label lblInfo;
        private ListBox lstBaseTables;
        private Button btnOk;
        private Button btnCancel;

        #endregion

        #region Properties

        public TableInfo SelectedBaseTable { get; set; }

        #endregion

        #region Constructor

        public dlgSelectViewsBaseTable(List<TableInfo> lstBaseTables, TableInfo objSelectedBaseTable)
        {
            // This call must come first, because it creates the list box that the loop fills.
            InitializeComponent();
            // Preset so that after Cancel the caller gets back the table it passed in, or null.
            SelectedBaseTable = objSelectedBaseTable;
            foreach (TableInfo objTable in lstBaseTables)
            {
                this.lstBaseTables.Items.Add(objTable);
                // Tables are matched by SchemaAndName, not by reference. If several items share
                // the name, the last one stays selected, and a null preselection leaves nothing
                // selected.
                if (objSelectedBaseTable != null && objTable.SchemaAndName == objSelectedBaseTable.SchemaAndName)
                {
                    this.lstBaseTables.SelectedItem = objTable;
                }
            }
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.lstBaseTables = new ListBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Size = new Size(300, 30);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Text = "The view has columns from more than one table. Select the table whose columns can be edited:";

            this.lstBaseTables.Location = new Point(12, 45);
            this.lstBaseTables.Size = new Size(300, 120);
            this.lstBaseTables.Name = "lstBaseTables";

            this.btnOk.Location = new Point(156, 175);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(237, 175);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";

            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(324, 210);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lstBaseTables);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgSelectViewsBaseTable";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select base table";
            this.ResumeLayout(false);
        }

        #endregion

        #region Eventhandler

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstBaseTables.SelectedItem == null)
                {
                    // btnOk has no designer DialogResult, so returning keeps the dialog open until
                    // a table is picked.
                    AddinUtilities.ShowWarningMsg(this, "Select a table.");
                    return;
                }
                SelectedBaseTable = (TableInfo)lstBaseTables.SelectedItem;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // After an error the dialog stays open, and SelectedBaseTable keeps its earlier
                // value.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
            }
        }

        #endregion
    }
}
