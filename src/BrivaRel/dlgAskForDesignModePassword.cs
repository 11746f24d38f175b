/*
 * Shows a small dialog that asks for a design-mode password in a masked text box. OK copies the
 * typed text into EnteredPassword and closes the form. Cancel or closing the window leaves it
 * empty, so callers read it after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace BrivaRel
{
    public class dlgAskForDesignModePassword : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lblText;
        private TextBox txtPwd;
        private Button btnCancel;
        private Button btnOk;

        public dlgAskForDesignModePassword()
        {
            // Stays empty unless OK is clicked; Cancel or closing the window leaves it empty.
            _strDesignModePassword = "";
            InitializeComponent();
        }

        private string _strDesignModePassword { get; set; }

        /// <summary>
        /// An empty value cannot tell Cancel apart from OK pressed with an empty box.
        /// </summary>
        public string EnteredPassword => _strDesignModePassword;

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Disables every control so nothing can change before the text is copied.
            lblText.Enabled = false;
            txtPwd.Enabled = false;
            btnOk.Enabled = false;
            btnCancel.Enabled = false;
            // Pauses the UI thread for 1 ms.
            System.Threading.Thread.Sleep(1);
            // The text is copied before Close, so the value is already set when closing begins.
            _strDesignModePassword = txtPwd.Text;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it can be null here.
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
            lblText.Font = new System.Drawing.Font("Arial", 8.25f, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            lblText.Location = new System.Drawing.Point(12, 22);
            lblText.Name = "lblText";
            lblText.Size = new System.Drawing.Size(306, 41);
            lblText.TabIndex = 3;
            lblText.Text = "Enter Password for Design Mode";
            // 
            // txtPwd
            // 
            txtPwd.Font = new System.Drawing.Font("Arial", 8.25f, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            txtPwd.Location = new System.Drawing.Point(13, 66);
            txtPwd.Name = "txtPwd";
            txtPwd.Size = new System.Drawing.Size(296, 27);
            txtPwd.TabIndex = 4;
            txtPwd.UseSystemPasswordChar = true;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top;
            btnCancel.Font = new System.Drawing.Font("Arial", 8.25f, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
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
            btnOk.Font = new System.Drawing.Font("Arial", 8.25f, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            btnOk.Location = new System.Drawing.Point(51, 110);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(124, 34);
            btnOk.TabIndex = 5;
            btnOk.Text = "Ok";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // dlgAskForDesignModePassword
            // 
            AcceptButton = btnOk;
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
            Name = "dlgAskForDesignModePassword";
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Password";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
