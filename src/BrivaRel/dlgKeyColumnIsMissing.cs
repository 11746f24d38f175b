/*
 * Shows a white modal notice that lays out a header, a text label and a picture in a table. The
 * caller opening it with ShowDialog gets Yes from the OK button. That button is also the
 * CancelButton, so Escape returns Yes too.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Application = System.Windows.Forms.Application;
using ErrorEventArgs = System.IO.ErrorEventArgs;
using System.Reflection;
using Microsoft.Data.SqlClient;

namespace BrivaRel
{
    public class dlgKeyColumnIsMissing : Form
    {
        private IContainer components;
        private Button btnOk;
        private PictureBox pictureBox2;
        private Label lblHeader;
        private Label label2;
        private TableLayoutPanel tableLayoutPanel1;

        private string _strCurrentWorksheetName { get; set; }
        private string _strNewTableName { get; set; }
        public bool bInsertIntoNewSheet { get; set; }

        public dlgKeyColumnIsMissing()
        {
            InitializeComponent();
        }

        private void dlgSettings_Load(object sender, EventArgs e)
        {

        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // On a modal form, setting DialogResult by itself ends ShowDialog with this value.
                DialogResult = DialogResult.Yes;
                Close();
            }
            catch (Exception ex)
            {
                // The full exception text is logged under this method's name, then the user sees a
                // generic warning.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured while using the settings dialog!");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.No;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured while using the settings dialog!");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so the null check keeps Dispose from
            // failing.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while controls are added and resumed once at the end, so it runs in
        /// one pass.
        /// </summary>
        private void InitializeComponent()
        {
            btnOk = new Button();
            pictureBox2 = new PictureBox();
            lblHeader = new Label();
            label2 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            ((ISupportInitialize)pictureBox2).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            btnOk.Click += new EventHandler(btnOk_Click);

            pictureBox2.Cursor = Cursors.Default;

            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(lblHeader);
            tableLayoutPanel1.Controls.Add(label2);
            tableLayoutPanel1.Controls.Add(pictureBox2);
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());

            BackColor = Color.White;
            CancelButton = btnOk;
            Controls.Add(tableLayoutPanel1);
            Controls.Add(btnOk);
            Load += new EventHandler(dlgSettings_Load);

            ((ISupportInitialize)pictureBox2).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
