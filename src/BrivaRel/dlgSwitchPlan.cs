/*
 * Lets the user choose one of three PlanNames values with radio buttons. The constructor stores
 * the current plan in SelectedPlan. The Load handler checks the matching button. OK reads the
 * checked button back into SelectedPlan and closes with DialogResult.OK. Cancel closes through the
 * designer's DialogResult without changing SelectedPlan. The buttons sit in one group box, so at
 * most one is checked at a time.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Lets the user pick the trial plan (Basic, Pro or Premium). The plan in use is preselected;
    /// SelectedPlan holds the pick once the dialog returns OK.
    /// </summary>
    public class dlgSwitchPlan : Form
    {
        private System.ComponentModel.IContainer components = null;
        private GroupBox grpPlans;
        private RadioButton rbBasic;
        private RadioButton rbPro;
        private RadioButton rbPremium;
        private Button btnOk;
        private Button btnCancel;

        public dlgSwitchPlan(PlanNames currentPlan)
        {
            InitializeComponent();
            // Set after the controls are built. The Load handler reads this value to check the
            // matching radio button.
            SelectedPlan = currentPlan;
        }

        public PlanNames SelectedPlan { get; set; }

        #region Events
        private void dlgSwitchPlan_Load(object sender, EventArgs e)
        {
            try
            {
                // Each line assigns true only for the plan that matches. If the plan is none of
                // the three, every button stays unchecked.
                rbBasic.Checked = SelectedPlan == PlanNames.Basic;
                rbPro.Checked = SelectedPlan == PlanNames.Pro;
                rbPremium.Checked = SelectedPlan == PlanNames.Premium;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Load of the window failed.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // If no button is checked, SelectedPlan keeps the constructor's value and the
                // dialog still returns OK.
                if (rbBasic.Checked)
                    SelectedPlan = PlanNames.Basic;
                else if (rbPro.Checked)
                    SelectedPlan = PlanNames.Pro;
                else if (rbPremium.Checked)
                    SelectedPlan = PlanNames.Premium;

                // btnOk has no designer DialogResult, so this line is what makes ShowDialog return
                // OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // On failure the dialog stays open, and SelectedPlan may already hold the new
                // choice.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Switching of the plan failed.");
            }
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grpPlans = new GroupBox();
            this.rbBasic = new RadioButton();
            this.rbPro = new RadioButton();
            this.rbPremium = new RadioButton();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.grpPlans.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpPlans
            // 
            this.grpPlans.Controls.Add(this.rbBasic);
            this.grpPlans.Controls.Add(this.rbPro);
            this.grpPlans.Controls.Add(this.rbPremium);
            this.grpPlans.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.grpPlans.Location = new Point(12, 12);
            this.grpPlans.Name = "grpPlans";
            this.grpPlans.Size = new Size(260, 100);
            this.grpPlans.TabIndex = 0;
            this.grpPlans.TabStop = false;
            this.grpPlans.Text = "Plan";
            // 
            // rbBasic
            // 
            this.rbBasic.AutoSize = true;
            this.rbBasic.Location = new Point(16, 22);
            this.rbBasic.Name = "rbBasic";
            this.rbBasic.TabIndex = 0;
            this.rbBasic.Text = "Basic";
            // 
            // rbPro
            // 
            this.rbPro.AutoSize = true;
            this.rbPro.Location = new Point(16, 46);
            this.rbPro.Name = "rbPro";
            this.rbPro.TabIndex = 1;
            this.rbPro.Text = "Pro";
            // 
            // rbPremium
            // 
            this.rbPremium.AutoSize = true;
            this.rbPremium.Location = new Point(16, 70);
            this.rbPremium.Name = "rbPremium";
            this.rbPremium.TabIndex = 2;
            this.rbPremium.Text = "Premium";
            // 
            // btnOk
            // 
            this.btnOk.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnOk.Location = new Point(116, 124);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnCancel.Location = new Point(197, 124);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgSwitchPlan
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 161);
            this.Controls.Add(this.grpPlans);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgSwitchPlan";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Switch plan";
            this.Load += new EventHandler(this.dlgSwitchPlan_Load);
            this.grpPlans.ResumeLayout(false);
            this.grpPlans.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
