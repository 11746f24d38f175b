/*
 * Checks a retyped password in a small modal form, with Enter wired to OK and Escape to Cancel. A
 * mismatch warns, clears the box and keeps the form open, so the caller only sees OK or Cancel
 * once the form closes.
 */
using System;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Asks for a new or changed design mode password a second time. Ends with OK only when the
    /// text typed here equals the password given to the constructor.
    /// </summary>
    public class dlgConfirmDesignModePassword : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lblText;
        private TextBox txtPwd;
        private Button btnCancel;
        private Button btnOk;

        public dlgConfirmDesignModePassword(string strPasswordToConfirm)
        {
            // A null password is stored as empty, so it is confirmed only by leaving the box
            // empty.
            _strPasswordToConfirm = strPasswordToConfirm ?? "";
            InitializeComponent();
        }

        private string _strPasswordToConfirm { get; set; }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The comparison is exact and case-sensitive, so "Abc" does not match "abc".
            if (txtPwd.Text != _strPasswordToConfirm)
            {
                AddinUtilities.ShowWarningMsg("The passwords do not match.");
                // Clearing the box makes the user type the whole password again.
                txtPwd.Text = "";
                txtPwd.Focus();
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblText = new Label();
            txtPwd = new TextBox();
            btnCancel = new Button();
            btnOk = new Button();
            SuspendLayout();
            // 
            // lblText
            // 
            lblText.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lblText.Location = new System.Drawing.Point(12, 22);
            lblText.Name = "lblText";
            lblText.Size = new System.Drawing.Size(306, 41);
            lblText.TabIndex = 3;
            lblText.Text = "Confirm Password for Design Mode";
            // 
            // txtPwd
            // 
            txtPwd.Location = new System.Drawing.Point(13, 66);
            txtPwd.Name = "txtPwd";
            txtPwd.Size = new System.Drawing.Size(296, 27);
            txtPwd.TabIndex = 4;
            txtPwd.UseSystemPasswordChar = true;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top;
            btnCancel.Location = new System.Drawing.Point(181, 110);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(124, 34);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Top;
            btnOk.Location = new System.Drawing.Point(51, 110);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(124, 34);
            btnOk.TabIndex = 5;
            btnOk.Text = "Ok";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // dlgConfirmDesignModePassword
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(335, 157);
            Controls.Add(txtPwd);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(lblText);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgConfirmDesignModePassword";
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Password";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
