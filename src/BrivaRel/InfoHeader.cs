/*
 * Shows one line of text in an untitled group box; SetText puts it on the ellipsis-trimmed label
 * and on a hover tooltip made on first use. InitializeComponent builds the layout, and the Load
 * handler reapplies font scaling and shows any error as a warning.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    public class InfoHeader : UserControl
    {
        /// <summary>
        /// InitializeComponent never assigns this, so Dispose disposes it only when non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private GroupBox grpDB;
        private Label lblDatabaseAndTable;
        /// <summary>
        /// Stays null until the first SetText call, then is reused by later calls.
        /// </summary>
        private SSToolTip sstt;

        public InfoHeader()
        {
            InitializeComponent();
        }

        private void InfoHeader_Load(object sender, System.EventArgs e)
        {
            try
            {
                AutoScaleMode = AutoScaleMode.Font;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(AddinUtilities.ResString("msgText1100"));
            }
        }

        // Set Text for Label
        public void SetText(string strText)
        {
            try
            {
                // The label cuts long text with an ellipsis, so the same string also goes on the
                // hover tooltip, where it shows in full.
                lblDatabaseAndTable.Text = strText;
                if (sstt == null)
                {
                    sstt = new SSToolTip { InitialDelay = 1000 };
                }
                // Set up the ToolTip text for the Label
                sstt.SetToolTip(lblDatabaseAndTable, strText);
            }
            catch (Exception ex)
            {
                // Failures are logged with the method name and shown as a warning, not rethrown,
                // so the caller carries on.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(AddinUtilities.ResString("msgText1099"));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Base cleanup runs whether or not components exists.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label sits at x 6 with width 288, leaving 6 pixels on each side inside the 300-wide
        /// group box; both anchor left and right, so they stretch with the control.
        /// </summary>
        private void InitializeComponent()
        {
            grpDB = new GroupBox();
            lblDatabaseAndTable = new Label();
            grpDB.SuspendLayout();
            SuspendLayout();
            // 
            // grpDB
            // 
            grpDB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpDB.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            grpDB.Controls.Add(lblDatabaseAndTable);
            grpDB.ForeColor = System.Drawing.Color.DimGray;
            grpDB.Location = new System.Drawing.Point(0, 0);
            grpDB.Margin = new Padding(0);
            grpDB.Name = "grpDB";
            grpDB.Padding = new Padding(0);
            grpDB.Size = new System.Drawing.Size(300, 40);
            grpDB.TabIndex = 0;
            grpDB.TabStop = false;
            grpDB.Text = "";
            // 
            // lblDatabaseAndTable
            // 
            lblDatabaseAndTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblDatabaseAndTable.AutoEllipsis = true;
            lblDatabaseAndTable.BackColor = System.Drawing.Color.Transparent;
            lblDatabaseAndTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblDatabaseAndTable.Location = new System.Drawing.Point(6, 16);
            lblDatabaseAndTable.Margin = new Padding(0, 0, 0, 0);
            lblDatabaseAndTable.Name = "lblDatabaseAndTable";
            lblDatabaseAndTable.Size = new System.Drawing.Size(288, 18);
            lblDatabaseAndTable.TabIndex = 0;
            lblDatabaseAndTable.Text = "";
            // 
            // InfoHeader
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(grpDB);
            Margin = new Padding(0, 0, 0, 0);
            Name = "InfoHeader";
            Size = new System.Drawing.Size(300, 40);
            Load += new System.EventHandler(InfoHeader_Load);
            grpDB.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
