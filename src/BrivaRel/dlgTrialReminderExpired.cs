/*
 * A borderless reminder dialog whose visible content comes from its background image, with four
 * transparent picture boxes laid over it as clickable spots. Because the designer sets
 * TransparencyKey to the same Gainsboro as BackColor, any uncovered background shows through as
 * see-through. Clicking a spot opens a web page in the system's default handler, and hovering
 * swaps the cursor to a hand. Either the top-right spot or the Escape key routes through
 * CloseDialog, which also handles calls from other threads.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using BrivaRel.Properties;
using BrivaRel.Utilities;
using BrivaRel.GarvaNor;

namespace BrivaRel

{
    public partial class dlgTrialReminderExpired : Form
    {
        /// <summary>
        /// The spots have fixed positions and sizes but no images of their own, so they must stay
        /// aligned with the artwork in the background image if either one changes.
        /// </summary>
        public dlgTrialReminderExpired()
        {
            InitializeComponent();
        }

        #region KeyDown event
        private void dlgTrialReminderExpired_KeyDown(object sender, KeyEventArgs e)
        {
            // Every key other than Escape is ignored, so Enter does not close or act on the
            // dialog.
            if (e.KeyCode == Keys.Escape)
                CloseDialog();
        }
        #endregion

        #region Close PictureBox event handlers
        private void picClose_Click(object sender, EventArgs e)
        {
            CloseDialog();
        }

        private void picClose_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // The cursor is set on the whole form, not on the picture box, so each MouseEnter
                // relies on its matching MouseLeave to put the default cursor back.
                Cursor = Cursors.Hand;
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
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region Buy Now! PictureBox event handlers
        private void picBuyNow_Click(object sender, EventArgs e)
        {
            try
            {
                // The pricing URL is passed through the AddUTMParameters extension before the
                // shell opens it; if the launch throws, the error is logged and a warning is shown
                // with this dialog as its owner.
                System.Diagnostics.Process.Start(Constants.ProductPricingAndPurchasingURL.AddUTMParameters(""));
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "An unexpected error occurred while trying to open the web page for purchasing the product.");
            }
        }

        private void picBuyNow_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picBuyNow_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region PriceAndPricing PictureBox event handlers
        private void picPriceAndPricing_Click(object sender, EventArgs e)
        {
            try
            {
                // This spot opens exactly the same URL as the Buy Now spot, so both lead to the
                // same page.
                System.Diagnostics.Process.Start(Constants.ProductPricingAndPurchasingURL.AddUTMParameters(""));
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "An unexpected error occurred while trying to open the web page for purchasing the product.");
            }
        }

        private void picPriceAndPricing_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picPriceAndPricing_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region NeedAdditionalHelp PictureBox event handlers
        private void picNeedAdditionalHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other two spots, this one opens the sales URL, and its failure
                // message names the sales request page.
                System.Diagnostics.Process.Start(Constants.ProductSalesURL.AddUTMParameters(""));
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "An unexpected error occurred while trying to open the 'Sales Request' page form.");
            }
        }

        private void picNeedAdditionalHelp_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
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
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region CloseDialog method
        // Close the form
        private void CloseDialog()
        {
            try
            {
                // When the call comes from a non-UI thread, BeginInvoke queues Close onto the
                // form's thread and returns at once, so the dialog may still be open when
                // CloseDialog returns.
                if (InvokeRequired) BeginInvoke(new Action(() =>
                {
                    Close();
                }));
                else
                    Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // This warning is shown without an owner window, unlike the warnings from the
                // click handlers, which pass the dialog itself.
                AddinUtilities.ShowWarningMsg("An unexpected error occurred while trying to close dialog.");
            }
        }
        #endregion


    }
}
