namespace BrivaRel
{
    public class InfoHeader : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public InfoHeader()
        {
            InitializeComponent();
        }

        private void InfoHeader_Load(object sender, System.EventArgs e)
        {
            try
            {
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            }
            catch (System.Exception ex)
            {
                BrivaRel.AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                BrivaRel.AddinUtilities.ShowWarningMsg("Whoops! Something went wrong!");
            }

        }
        public void SetText(string strText)
        {
            try
            {
                this.lblDatabaseAndTable.Text = strText;
                if (this.oToolTip == null)
                {
                    this.oToolTip = new BrivaRel.SSToolTip();
                    this.oToolTip.InitialDelay = 600;
                }
                this.oToolTip.SetToolTip(this.lblDatabaseAndTable, strText);
            }
            catch (System.Exception ex)
            {
                BrivaRel.AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                BrivaRel.AddinUtilities.ShowWarningMsg("Whoops! Something went wrong!");
            }

        }

        private System.Windows.Forms.GroupBox grpDB;
        private System.Windows.Forms.Label lblDatabaseAndTable;
        private BrivaRel.SSToolTip oToolTip;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            grpDB = new System.Windows.Forms.GroupBox();
            lblDatabaseAndTable = new System.Windows.Forms.Label();
            grpDB.SuspendLayout();
            SuspendLayout();
            // 
            // grpDB
            // 
            grpDB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            grpDB.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            grpDB.Controls.Add(lblDatabaseAndTable);
            grpDB.ForeColor = System.Drawing.Color.DimGray;
            grpDB.Location = new System.Drawing.Point(0, 0);
            grpDB.Margin = new System.Windows.Forms.Padding(0);
            grpDB.Name = "grpDB";
            grpDB.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            grpDB.Size = new System.Drawing.Size(539, 55);
            grpDB.TabIndex = 0;
            grpDB.TabStop = false;
            grpDB.Text = "Database.Table";
            // 
            // lblDatabaseAndTable
            // 
            lblDatabaseAndTable.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblDatabaseAndTable.AutoEllipsis = true;
            lblDatabaseAndTable.BackColor = System.Drawing.Color.Transparent;
            lblDatabaseAndTable.Font = new System.Drawing.Font("Arial Narrow", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblDatabaseAndTable.Location = new System.Drawing.Point(12, 16);
            lblDatabaseAndTable.Margin = new System.Windows.Forms.Padding(9, 5, 9, 5);
            lblDatabaseAndTable.Name = "lblDatabaseAndTable";
            lblDatabaseAndTable.Size = new System.Drawing.Size(509, 30);
            lblDatabaseAndTable.TabIndex = 12;
            lblDatabaseAndTable.Text = "-------";
            // 
            // InfoHeader
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Controls.Add(grpDB);
            Margin = new System.Windows.Forms.Padding(0);
            Name = "InfoHeader";
            Size = new System.Drawing.Size(539, 55);
            this.Load += new System.EventHandler(this.InfoHeader_Load);
            grpDB.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

    }
}
