/*
 * A Windows Forms dialog that takes a license key, tests it against the open workbooks and the
 * license server, and on success stores it and switches the add-in's mode. On load it changes the
 * prompt for inactive trial states and records whether the current license is a trial. The OK
 * handler builds a separate license object from the trimmed text. It rejects the key if any open
 * workbook uses features its plan lacks, activates it on the server when needed, then saves it and
 * updates global add-in settings and the ribbon. Callers read DialogResult and
 * IsFirstTimeCommercialLicense after it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using Microsoft.Win32;
using BrivaRel;
using BrivaRel.License;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;



namespace BrivaRel
{
    public class dlgEnterLicenseKey : Form
    {
        private IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private Label lblLicenseKey;
        private TextBox txtKey;
        private Label lblValidating;

        public dlgEnterLicenseKey()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set true only when the dialog opened under a trial and the accepted key's status is
        /// anything but TrialActive; this code never resets it to false.
        /// </summary>
        public bool IsFirstTimeCommercialLicense { get; set; }
        /// <summary>
        /// Snapshot taken at load, so the OK handler compares the new key with the license that was
        /// in force when the dialog opened.
        /// </summary>
        private bool CurrentLicenseIsTrial { get; set; }

        private void dlgSettings_Load(object sender, EventArgs e)
        {
            try
            {
                // The three not-running trial states get a designer-key prompt and title;
                // TrialActive and every other status keep "License Key:".
                if (Globals.SSAddIn.BrivaRelLicense.LicenseStatus == LicenseStatus.TrialNotStarted || 
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == LicenseStatus.TrialInactive ||
                    Globals.SSAddIn.BrivaRelLicense.LicenseStatus == LicenseStatus.TrialExpired)
                {
                    this.lblLicenseKey.Text = Uri.UnescapeDataString("Designer%20Key%3A");
                    this.Text = "Enter your designer key";
                }

                if (Globals.SSAddIn.BrivaRelLicense.IsTrial())
                    CurrentLicenseIsTrial = true;
                else
                    CurrentLicenseIsTrial = false;



                bool gotFocus = txtKey.Focus();
            }
            catch (Exception exc)
            {
                // Load failures are logged with the method name and shown as a warning; the dialog
                // still opens.
                AddinUtilities.HandleError(exc.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this,
                                              Uri.UnescapeDataString(
                                                  "An%20error%20occurred%20while%20loading%20the%20settings%20dialogue." +
                                                  "%20%20Please%20review%20the%20transaction%20log%20file."));
            }
        }
         
        
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Trim drops surrounding whitespace, such as a trailing newline from a pasted key.
                string licensekey = this.txtKey.Text.Trim();

                // The key is tested on a separate instance; this method never assigns it to
                // Globals.SSAddIn.BrivaRelLicense, so a rejected key leaves that object as it was.
                BrivaRel.License.BrivaRelLicense newLicense = new BrivaRel.License.BrivaRelLicense();

                newLicense.UpdateLicenseKey(licensekey);

                // CheckLicenseStatus sets LicenseStatus, which the branches below read; its return
                // value is not used.
                bool isEditorKey = newLicense.CheckLicenseStatus();
                // The feature check compares workbooks against this plan, read from the new key,
                // not against the plan in force.
                PlanNames newLicensePlanEnum = newLicense.GetLicensePlanFromLicenseKey();
                List<SSLicensePlanFeature> lstUnsupFeaturesUsed = new List<SSLicensePlanFeature>();
                foreach (SSWorkbook ssWorkbook in Globals.SSAddIn.lstSSWorkbooks)
                {
                    // Each workbook is checked against the plan of the new key; the list is passed
                    // by ref and only appended to. The first workbook with an unsupported feature
                    // stops the loop.
                    Globals.SSAddIn.CurrentLicensePlan.AreUnsupportedFeaturesUsedInDocument(ssWorkbook.objPersistedDocSettings, ref lstUnsupFeaturesUsed, newLicensePlanEnum);
                    if (lstUnsupFeaturesUsed.Count > 0)
                    {
                        // Each unsupported feature appears on its own line, padded with two spaces
                        // on each side; nothing is saved and the dialog stays open.
                        DialogResult dlr =
                            MessageBox.Show(
                                "Unable to install license key.  The following features used in the workbook are not supported in the license key." +
                                Environment.NewLine + Environment.NewLine +
                                string.Join(Environment.NewLine, lstUnsupFeaturesUsed.Select(x => "  " + x.FeatureDescription + "  ")) +
                                Environment.NewLine + Environment.NewLine +
                                "Please save ALL open workbooks, close this dialog box, and reopen the Enter License Key dialog from the BrivaRel Designer ribbon."
                                );
                     
                        return; 
                    }
                }



                //see if needs activation and try to activate against licnese server
                if (newLicense.NeedsActivation())
                {

                    // If activation fails, the license's message and details are shown and the
                    // method returns, leaving the dialog open and nothing saved.
                    if(!newLicense.ActivateLicenseOnServer_ShowProgress())
                    {
                        DialogResult dlr1 = MessageBox.Show(this, newLicense.LicenseMessage + Environment.NewLine +
                                                                   Environment.NewLine + newLicense.LicenseMessageDetails);

                        return;
                    }
                    else
                    {
                        // Checked again so LicenseStatus reflects the activation before the
                        // acceptance test below.
                        newLicense.CheckLicenseStatus();
                    }
                    
                }



                // Trial keys that have not started or are inactive are also accepted and saved;
                // TrialExpired and any other status fall to the message branch.
                if (newLicense.LicenseStatus == LicenseStatus.Active
                    || newLicense.LicenseStatus == LicenseStatus.TrialActive
                    || newLicense.LicenseStatus == LicenseStatus.TrialNotStarted
                    || newLicense.LicenseStatus == LicenseStatus.TrialInactive
                    )
                {

                    //write down license file
                    newLicense.SaveLicenseSettingsToFile();

                    Globals.SSAddIn.objAddInSettings.objApplicationMode = newLicense.LicenseApplicationMode;
                    // Only TrialActive counts as a trial here, so a saved TrialNotStarted or
                    // TrialInactive key stores false.
                    Globals.SSAddIn.objAddInSettings.IsTrialLicense = (newLicense.LicenseStatus == LicenseStatus.TrialActive);

                    // Example: opened under a trial, the new key comes back Active, so the flag is
                    // set; if it comes back TrialActive, the flag stays false.
                    if (CurrentLicenseIsTrial)
                    {
                        if (newLicense.LicenseStatus != LicenseStatus.TrialActive)
                        {
                            IsFirstTimeCommercialLicense = true;
                        }
                    }

                    // Designer keys with any status but TrialNotStarted set the registry marker
                    // and the in-memory flag together, keeping the two in step.
                    if (newLicense.LicenseApplicationMode == SSApplicationMode.Designer)
                        if (newLicense.LicenseStatus != LicenseStatus.TrialNotStarted)
                        {
                            RegistryKeyUtilities.SetPreventTrialUsersToOpenTheDesigner();
                            Globals.SSAddIn.PreventTrialUsersToOpenTheDesigner = true;
                        }

                    // Called after the settings above change, so the ribbon is rebuilt from the
                    // new application mode.
                    Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();


                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    DialogResult dlr =
                        MessageBox.Show(this, newLicense.LicenseMessage + Environment.NewLine + Environment.NewLine +
                                        newLicense.LicenseMessageDetails);
                }
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this,
                                              Uri.UnescapeDataString(
                                                  "Error%20while%20saving%20data.%20%20Please%20see%20transaction%20log."));
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The Cancel button also carries DialogResult.Cancel and is the form's
                // CancelButton, so Escape runs this same handler.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception exc)
            {
                AddinUtilities.HandleError(exc.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(this,
                                              Uri.UnescapeDataString("Error%20while%20closing%20this%20window."));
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

        /// <summary>
        /// Built in code. It wires the Click and Load handlers and maps Escape to btnCancel. txtKey
        /// gets TabIndex 0 so it takes focus first, and lblValidating starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.lblLicenseKey = new Label();
            this.txtKey = new TextBox();
            this.lblValidating = new Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnOk.Location = new Point(266, 76);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnCancel.Location = new Point(347, 76);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // lblLicenseKey
            // 
            this.lblLicenseKey.AutoSize = true;
            this.lblLicenseKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblLicenseKey.Location = new Point(12, 20);
            this.lblLicenseKey.Name = "lblLicenseKey";
            this.lblLicenseKey.Size = new Size(72, 15);
            this.lblLicenseKey.TabIndex = 3;
            this.lblLicenseKey.Text = "License Key:";
            // 
            // txtKey
            // 
            this.txtKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtKey.Location = new Point(95, 17);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new Size(327, 23);
            this.txtKey.TabIndex = 0;
            // 
            // lblValidating
            // 
            this.lblValidating.AutoSize = true;
            this.lblValidating.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblValidating.Location = new Point(12, 50);
            this.lblValidating.Name = "lblValidating";
            this.lblValidating.Size = new Size(70, 15);
            this.lblValidating.TabIndex = 4;
            this.lblValidating.Text = "Validating...";
            this.lblValidating.Visible = false;
            // 
            // dlgEnterLicenseKey
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(434, 111);
            this.Controls.Add(this.lblValidating);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblLicenseKey);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgEnterLicenseKey";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Enter your license key";
            this.Load += new EventHandler(this.dlgSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
