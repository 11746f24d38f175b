/*
 * Shows caller-supplied text in a read-only, scrollable, resizable dialog, with a link that copies
 * it to the clipboard and OK and Cancel buttons that close it with the matching DialogResult. The
 * constructor stores the text, and the Load handler then puts it in the box.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Displays caller-supplied text read-only; each handler logs any exception and shows the
    /// general warning rather than letting it escape.
    /// </summary>
    public class dlgShowInfo : Form
    {
        private System.ComponentModel.IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private TableLayoutPanel tlpSystemInfo;
        private LinkLabel lnkCopy;
        private TextBox txtSystemInfo;

        public dlgShowInfo(string infoToShow)
        {
            InitializeComponent();
            // The text reaches the box only in Load, so it must be stored before the form is
            // shown.
            _infoToShow = infoToShow;
        }
        /// <summary>
        /// Holds the constructor's text until Load copies it into txtSystemInfo; nothing in this
        /// class reads it after that.
        /// </summary>
        private string _infoToShow { get; set; }
        private void dlgSystemInfo_Load(object sender, EventArgs e)
        {
            try
            {
                // A null from the caller leaves the box empty, so the copy link would then end in
                // the warning.
                txtSystemInfo.Text = _infoToShow;
            }
            catch (System.Exception ex)
            {
                // GetCurrentMethod supplies this handler's name, so the log entry shows which
                // event failed.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRel.Properties.Resources.UnexpectedError);
            }
            
        }
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Enter also arrives here, since btnOk is the AcceptButton.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRel.Properties.Resources.UnexpectedError);
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Escape also arrives here, since btnCancel is the CancelButton.
                DialogResult = DialogResult.Cancel;
                // btnCancel also has its DialogResult set to Cancel in InitializeComponent, so on
                // a modal form a click closes it with Cancel even before this handler runs.
                Close();
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(BrivaRel.Properties.Resources.UnexpectedError);
            }
        }
        private void lnkCopy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on null or empty text, so an empty box ends in the
                // general warning.
                System.Windows.Forms.Clipboard.SetText(txtSystemInfo.Text);
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRel.Properties.Resources.UnexpectedError);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so it can be null here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 580 by 362 client area keeps 12-pixel margins: the table spans 12 to 568 across and
        /// 12 to 312 down, and the buttons run from 322 to 350, anchored bottom-right to hold that
        /// corner on resize. The table's first row takes all spare height for the text box, and the
        /// second row sizes to the copy link.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.tlpSystemInfo = new TableLayoutPanel();
            this.lnkCopy = new LinkLabel();
            this.txtSystemInfo = new TextBox();
            this.tlpSystemInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.Location = new Point(382, 322);
            this.btnOk.Size = new Size(90, 28);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(478, 322);
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // tlpSystemInfo
            // 
            this.tlpSystemInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tlpSystemInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpSystemInfo.ColumnCount = 1;
            this.tlpSystemInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpSystemInfo.Controls.Add(this.txtSystemInfo, 0, 0);
            this.tlpSystemInfo.Controls.Add(this.lnkCopy, 0, 1);
            this.tlpSystemInfo.Location = new Point(12, 12);
            this.tlpSystemInfo.Margin = new Padding(0);
            this.tlpSystemInfo.RowCount = 2;
            this.tlpSystemInfo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpSystemInfo.RowStyles.Add(new RowStyle());
            this.tlpSystemInfo.Size = new Size(556, 300);
            this.tlpSystemInfo.TabIndex = 0;
            // 
            // lnkCopy
            // 
            this.lnkCopy.ActiveLinkColor = Color.SteelBlue;
            this.lnkCopy.AutoSize = true;
            this.lnkCopy.DisabledLinkColor = Color.SteelBlue;
            this.lnkCopy.LinkColor = Color.SteelBlue;
            this.lnkCopy.Location = new Point(3, 283);
            this.lnkCopy.Size = new Size(100, 17);
            this.lnkCopy.TabIndex = 1;
            this.lnkCopy.TabStop = true;
            this.lnkCopy.Text = "Copy to clipboard";
            this.lnkCopy.VisitedLinkColor = Color.SteelBlue;
            this.lnkCopy.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkCopy_LinkClicked);
            // 
            // txtSystemInfo
            // 
            this.txtSystemInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSystemInfo.Location = new Point(3, 3);
            this.txtSystemInfo.Multiline = true;
            this.txtSystemInfo.ReadOnly = true;
            this.txtSystemInfo.ScrollBars = ScrollBars.Both;
            this.txtSystemInfo.Size = new Size(550, 277);
            this.txtSystemInfo.TabIndex = 0;
            // 
            // dlgShowInfo
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(580, 362);
            this.Controls.Add(this.tlpSystemInfo);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.ShowIcon = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "System Info";
            this.Load += new EventHandler(this.dlgSystemInfo_Load);
            this.tlpSystemInfo.ResumeLayout(false);
            this.tlpSystemInfo.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
