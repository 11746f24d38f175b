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

        public string EnteredPassword => _strDesignModePassword;

        private void btnOk_Click(object sender, EventArgs e)
        {
            lblText.Enabled = false;
            txtPwd.Enabled = false;
            btnOk.Enabled = false;
            btnCancel.Enabled = false;
            // Convert.ToInt32(true) is 1, so this pauses the UI thread for 1 ms.
            System.Threading.Thread.Sleep(Convert.ToInt32((true)));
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
            lblText.Font = new System.Drawing.Font("Arial", Convert.ToSingle((8.25f)), System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            lblText.Location = new System.Drawing.Point(Convert.ToInt32((12)), Convert.ToInt32((22)));
            lblText.Name = "lblText";
            lblText.Size = new System.Drawing.Size(Convert.ToInt32((306)), Convert.ToInt32((41)));
            lblText.TabIndex = Convert.ToInt32((3));
            lblText.Text = "Enter Password for Design Mode";
            // 
            // txtPwd
            // 
            txtPwd.Font = new System.Drawing.Font("Arial", Convert.ToSingle((8.25f)), System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            txtPwd.Location = new System.Drawing.Point(Convert.ToInt32((13)), Convert.ToInt32((66)));
            txtPwd.Name = "txtPwd";
            txtPwd.Size = new System.Drawing.Size(Convert.ToInt32((296)), Convert.ToInt32((27)));
            txtPwd.TabIndex = Convert.ToInt32((4));
            txtPwd.UseSystemPasswordChar = true;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top;
            btnCancel.Font = new System.Drawing.Font("Arial", Convert.ToSingle((8.25f)), System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            btnCancel.Location = new System.Drawing.Point(Convert.ToInt32((181)), Convert.ToInt32((110)));
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(Convert.ToInt32((124)), Convert.ToInt32((34)));
            btnCancel.TabIndex = Convert.ToInt32((6));
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Top;
            btnOk.Font = new System.Drawing.Font("Arial", Convert.ToSingle((8.25f)), System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            btnOk.Location = new System.Drawing.Point(Convert.ToInt32((51)), Convert.ToInt32((110)));
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(Convert.ToInt32((124)), Convert.ToInt32((34)));
            btnOk.TabIndex = Convert.ToInt32((5));
            btnOk.Text = "Ok";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // dlgAskForDesignModePassword
            // 
            AcceptButton = btnOk;
            AutoScaleDimensions = new System.Drawing.SizeF(Convert.ToSingle((6F)), Convert.ToSingle((13F)));
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(Convert.ToInt32((335)), Convert.ToInt32((157)));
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
            ResumeLayout((bool)(Convert.ToBoolean(0)));
            PerformLayout();
        }
    }
}
