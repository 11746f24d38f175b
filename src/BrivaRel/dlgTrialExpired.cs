/*
 * Shows the user how many trial days remain, or that the trial has expired, with a purchase button
 * and a close link. The day count is handed to the constructor and stored, and the Load handler
 * turns it into the status label text. Both actions set DialogResult to OK and close the form;
 * checkout first opens the pricing page. Any exception is logged and shown as a warning instead of
 * being thrown.
 */
using System;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgTrialExpired : Form
    {
        public dlgTrialExpired(int NumberOfDaysLeft)
        {
            _numberOfDaysLeft = NumberOfDaysLeft;
            this.InitializeComponent();
        }

        private int _numberOfDaysLeft { get; set; }

        private void dlgTrialExpired_Load(object sender, EventArgs e)
        {
            try
            {
                // Only exactly zero gives the expired message; any other value, e.g. 5, reads "You
                // have 5 days left in your trial."
                if (_numberOfDaysLeft == 0)
                {
                    lbTrialStatus.Text = "Your trial has expired!";
                }
                else
                {
                    lbTrialStatus.Text = "You have " + _numberOfDaysLeft.ToString() + " days left in your trial.";
                }

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "Failed to collect trial details for " + SSConstants.c_strAppTitle + " to display to you. Please contact " + SSConstants.c_strAppTitle + " support.");
            }
        }

        private void btnCheckout_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.OK;
                // The add-in version is appended straight to the pricing URL. If starting the
                // process throws, Close is skipped and the dialog stays open behind the warning.
                System.Diagnostics.Process.Start(GarvaNor.Constants.ProductPricingAndPurchasingURL + BrivaRel.AddinUtilities.GetSSAddInVersion());
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "Failed to buy " + SSConstants.c_strAppTitle + ". Please contact " + SSConstants.c_strAppTitle + " support.");
            }
        }

        private void lnkClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // OK is returned here too, so the caller cannot tell closing apart from checkout
                // by DialogResult alone.
                DialogResult = DialogResult.OK ;
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this, "Failed to collect trial details for " + SSConstants.c_strAppTitle + " to display to you. Please contact " + SSConstants.c_strAppTitle + " support.");
            }
        }
    }
}
