/*
 * Borderless dialog whose look comes from a background image, with three transparent picture boxes
 * acting as clickable areas over that image. One area closes the dialog, and Escape does the same;
 * both go through CloseDialog. The other two areas open web pages through Process.Start, passing
 * each address through StringExtensions.AddUTMParameters first. If opening a page fails, the error
 * is logged with AddinUtilities.HandleError and a warning tells the user which address to visit by
 * hand. Hover handlers on each area switch the cursor to a hand and back again.
 */
using BrivaRel.Utilities;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Dialog that is displayed when the logged-in user's trial period has expired
    /// </summary>
    public class dlgTrialReminderExpiredExtendTrial
        : Form
    {
        /// <summary>
        /// Each picture box has no image of its own and a transparent background, so only the
        /// region it covers on the background image is clickable.
        /// </summary>
        PictureBox picClose;
        PictureBox picRequestTrialExtension;
        PictureBox picNeedAdditionalHelp;
        /// <summary>
        /// Released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public dlgTrialReminderExpiredExtendTrial()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Close the dialog if the user pressed Escape
        /// </summary>
        private void dlgTrialReminderExpiredExtendTrial_KeyDown(object sender, KeyEventArgs e)
        {
            // Any other key is ignored.
            if (e.KeyCode == Keys.Escape)
            {
                CloseDialog();
            }
        }

        /// <summary>
        /// User has clicked on Close button
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            CloseDialog();
        }

        /// <summary>
        /// The cursor is set on the form rather than on the picture box, so the matching MouseLeave
        /// handler must restore Cursors.Default or the hand stays for the whole dialog.
        /// </summary>
        private void picClose_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picClose_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picRequestTrialExtension_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty string is passed as the second argument. If the page cannot be opened,
                // the catch block below handles it.
                Process.Start(StringExtensions.AddUTMParameters("https://www.product-home.example/contact?reason=Request%20trial%20extension", ""));
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // The fallback message is owned by this dialog and names the plain address without
                // the added parameters.
                AddinUtilities.ShowWarningMsg(this, "Please manually request a trial extension at https://www.product-home.example/contact");
            }
        }

        private void picRequestTrialExtension_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picRequestTrialExtension_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picNeedAdditionalHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the trial-extension area: the address is passed through
                // AddUTMParameters with an empty second argument, and failures fall back to a
                // manual-navigation warning.
                Process.Start(StringExtensions.AddUTMParameters("https://product-home.example/docs", ""));
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "Please manually navigate to https://product-home.example/docs");
            }
        }

        private void picNeedAdditionalHelp_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picNeedAdditionalHelp_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void CloseDialog()
        {
            try
            {
                // When called from a thread other than the one that owns the form, Close is queued
                // onto the UI thread with BeginInvoke and this method returns before the form has
                // closed. Otherwise it closes at once.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Close();
                    }));
                }
                else
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // Unlike the other warnings, this one is shown without the dialog as its owner.
                AddinUtilities.ShowWarningMsg("An error occured while trying to close a dialog");
            }
        }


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
        /// <summary>
        /// BackColor and TransparencyKey are both Gainsboro, so any Gainsboro pixels become
        /// see-through and the background image gives the window its visible shape. The close area
        /// at (537, 17) sits near the right edge of the 568-wide client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.picClose = new System.Windows.Forms.PictureBox();
            this.picRequestTrialExtension = new System.Windows.Forms.PictureBox();
            this.picNeedAdditionalHelp = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRequestTrialExtension)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNeedAdditionalHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // picClose
            // 
            this.picClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.picClose.BackColor = System.Drawing.Color.Transparent;
            this.picClose.Location = new System.Drawing.Point(537, 17);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(25, 26);
            this.picClose.TabIndex = 2;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            this.picClose.MouseEnter += new System.EventHandler(this.picClose_MouseEnter);
            this.picClose.MouseLeave += new System.EventHandler(this.picClose_MouseLeave);
            // 
            // picRequestTrialExtension
            // 
            this.picRequestTrialExtension.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picRequestTrialExtension.BackColor = System.Drawing.Color.Transparent;
            this.picRequestTrialExtension.Location = new System.Drawing.Point(104, 175);
            this.picRequestTrialExtension.Name = "picRequestTrialExtension";
            this.picRequestTrialExtension.Size = new System.Drawing.Size(402, 36);
            this.picRequestTrialExtension.TabIndex = 0;
            this.picRequestTrialExtension.TabStop = false;
            this.picRequestTrialExtension.Click += new System.EventHandler(this.picRequestTrialExtension_Click);
            this.picRequestTrialExtension.MouseEnter += new System.EventHandler(this.picRequestTrialExtension_MouseEnter);
            this.picRequestTrialExtension.MouseLeave += new System.EventHandler(this.picRequestTrialExtension_MouseLeave);
            // 
            // picNeedAdditionalHelp
            // 
            this.picNeedAdditionalHelp.BackColor = System.Drawing.Color.Transparent;
            this.picNeedAdditionalHelp.Location = new System.Drawing.Point(104, 231);
            this.picNeedAdditionalHelp.Name = "picNeedAdditionalHelp";
            this.picNeedAdditionalHelp.Size = new System.Drawing.Size(402, 36);
            this.picNeedAdditionalHelp.TabIndex = 1;
            this.picNeedAdditionalHelp.TabStop = false;
            this.picNeedAdditionalHelp.Click += new System.EventHandler(this.picNeedAdditionalHelp_Click);
            this.picNeedAdditionalHelp.MouseEnter += new System.EventHandler(this.picNeedAdditionalHelp_MouseEnter);
            this.picNeedAdditionalHelp.MouseLeave += new System.EventHandler(this.picNeedAdditionalHelp_MouseLeave);
            // 
            // dlgTrialReminderExpiredExtendTrial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.BackgroundImage = global::BrivaRel.Properties.Resources.trialreminder_expiredextendtrial;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(568, 313);
            this.Controls.Add(this.picNeedAdditionalHelp);
            this.Controls.Add(this.picRequestTrialExtension);
            this.Controls.Add(this.picClose);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgTrialReminderExpiredExtendTrial";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.TransparencyKey = System.Drawing.Color.Gainsboro;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgTrialReminderExpiredExtendTrial_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRequestTrialExtension)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNeedAdditionalHelp)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
