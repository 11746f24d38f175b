using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;
using System.Globalization;

namespace BrivaRel
{
    /// <summary>
    /// Panel showing the fetched-row count, with a show-all checkbox that appears only when the
    /// fetch exceeds the preview limit.
    /// </summary>
    public class PreviewRows : UserControl
    {
        //event
        public delegate void OnPreviewRowsChangedEventHandler();
        private OnPreviewRowsChangedEventHandler _onPreviewRowsChanged;
        public event OnPreviewRowsChangedEventHandler OnPreviewRowsChanged
        {
            add
            {
                // Duplicate subscriptions are ignored, so a handler runs once per user change even
                // if it is added twice.
                if (_onPreviewRowsChanged == null || !_onPreviewRowsChanged.GetInvocationList().Contains(value))
                {
                    _onPreviewRowsChanged += value;
                }
            }
            remove
            {
                _onPreviewRowsChanged -= value;
            }
        }

        private System.ComponentModel.IContainer components;
        private Label lblNmbrOfRows;
        private CheckBox chkShowAll;
        private TableLayoutPanel tbllayoutPreview;

        //flag is set when checkbox is updated within code. ChkBox Checkchanged event should not be handled in this scenario
        public bool _bIsCheckBoxUpdatedFromCode { get; set; }

        //Gets value denoting value of Chkbox
        public bool ShowAllRows
        {
            get { return chkShowAll.Checked; }
        }

        //Denotes whether preview limit has been reached or not. Show all chkbox is visible when limit has been reached
        public bool PreviewLimitReached
        {
            // True exactly when the last update had more rows than the limit.
            get { return chkShowAll.Visible; }
        }

        //Ctor
        public PreviewRows()
        {
            _bIsCheckBoxUpdatedFromCode = false;
            InitializeComponent();
        }

        /// <summary>
        /// Updates number of rows fetched and also updates the Show all rows checkbox
        /// When number of rows fetched is greater then preview limit, Show all rows checkbox is displayed
        /// When number of rows fetched is less then preview limit, Show all rows checkbox is hidden.
        /// Show all Rows checkbox lets the user decide whether Preview should display all available rows
        /// In this case previewlimit will be ignored
        /// </summary>
        /// <param name="iNumberOfRows">No. of Rows fetched during Preview</param>
        /// <param name="iPreviewLimit">No. fo rows to display during preview</param>
        public void UpdatePreviewRowsAndShowAllChk(int iNumberOfRows, int iPreviewLimit)
        {
            try
            {
                // Checked is set below; while this flag is true, the CheckedChanged handler
                // returns without raising OnPreviewRowsChanged.
                _bIsCheckBoxUpdatedFromCode = true;
                if (iPreviewLimit > 0 && iNumberOfRows > iPreviewLimit)
                {
                    // "#,#" groups digits, e.g. 12345 gives "12,345" in en-US; the limit is
                    // printed without grouping.
                    lblNmbrOfRows.Text = Properties.Resources.NumberRowsIgnored + iPreviewLimit.ToString() + Properties.Resources.Last
                        + iNumberOfRows.ToString("#,#", CultureInfo.CurrentCulture) + Properties.Resources.RowsFetched;
                }
                else if (iNumberOfRows > 0)
                {
                    lblNmbrOfRows.Text = iNumberOfRows.ToString("#,#", CultureInfo.CurrentCulture) + Properties.Resources.RowsFetched;
                }
                else
                {
                    lblNmbrOfRows.Text = Properties.Resources.NoPreviewResults;
                }

                // With a limit of 0, any positive row count shows the checkbox, e.g. 500 rows and
                // limit 0 give a visible, checked box.
                if (iNumberOfRows > iPreviewLimit)
                {
                    chkShowAll.Visible = true;
                }
                else
                {
                    chkShowAll.Visible = false;
                }

                // A limit of 0 is shown as the show-all state.
                if (iPreviewLimit == 0)
                {
                    chkShowAll.Checked = true;
                }
                else
                {
                    chkShowAll.Checked = false;
                }
                // Repaints the label at once instead of waiting for the next paint message.
                lblNmbrOfRows.Refresh();
                _bIsCheckBoxUpdatedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorStatus);
            }
        }

        /// <summary>
        /// Shows a message in place of the row count, without the show-all checkbox
        /// </summary>
        public void UpdatePreviewText(string strHeader, string strText)
        {
            chkShowAll.Visible = false;
            lblNmbrOfRows.Text = strHeader + Environment.NewLine + strText;
            lblNmbrOfRows.Refresh();
        }

        //If Chkbox is checked, raise an event to UI control. UI control takes care of updating the preview rows
        private void chkShowAll_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (_bIsCheckBoxUpdatedFromCode)
                {
                    return;
                }
                // Raised for user changes in both directions, unchecking as well as checking.
                _onPreviewRowsChanged();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorStatus);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblNmbrOfRows = new Label();
            chkShowAll = new CheckBox();
            tbllayoutPreview = new TableLayoutPanel();
            tbllayoutPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNmbrOfRows
            // 
            lblNmbrOfRows.AutoSize = true;
            lblNmbrOfRows.Font = new Font("Segoe UI", 9F);
            lblNmbrOfRows.Location = new Point(3, 0);
            lblNmbrOfRows.Name = "lblNmbrOfRows";
            lblNmbrOfRows.Padding = new Padding(0, 5, 0, 0);
            lblNmbrOfRows.Size = new Size(110, 20);
            lblNmbrOfRows.TabIndex = 0;
            lblNmbrOfRows.Text = Properties.Resources.NoPreviewResults;
            // 
            // chkShowAll
            // 
            chkShowAll.Anchor = AnchorStyles.Left;
            chkShowAll.AutoSize = true;
            chkShowAll.Font = new Font("Segoe UI", 9F);
            chkShowAll.Location = new Point(119, 3);
            chkShowAll.Margin = new Padding(6, 3, 3, 3);
            chkShowAll.Name = "chkShowAll";
            chkShowAll.Size = new Size(96, 19);
            chkShowAll.TabIndex = 1;
            chkShowAll.Text = "Show all rows";
            chkShowAll.UseVisualStyleBackColor = true;
            chkShowAll.Visible = false;
            chkShowAll.CheckedChanged += new EventHandler(chkShowAll_CheckedChanged);
            // 
            // tbllayoutPreview
            // 
            tbllayoutPreview.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutPreview.BackColor = Color.Transparent;
            tbllayoutPreview.ColumnCount = 2;
            tbllayoutPreview.ColumnStyles.Add(new ColumnStyle());
            tbllayoutPreview.ColumnStyles.Add(new ColumnStyle());
            tbllayoutPreview.Controls.Add(lblNmbrOfRows, 0, 0);
            tbllayoutPreview.Controls.Add(chkShowAll, 1, 0);
            tbllayoutPreview.Location = new Point(0, 0);
            tbllayoutPreview.Margin = new Padding(0);
            tbllayoutPreview.Name = "tbllayoutPreview";
            tbllayoutPreview.RowCount = 1;
            tbllayoutPreview.RowStyles.Add(new RowStyle());
            tbllayoutPreview.Size = new Size(400, 26);
            tbllayoutPreview.TabIndex = 0;
            // 
            // PreviewRows
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(tbllayoutPreview);
            this.Margin = new Padding(0);
            this.Name = "PreviewRows";
            this.Size = new Size(400, 26);
            tbllayoutPreview.ResumeLayout(false);
            tbllayoutPreview.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
