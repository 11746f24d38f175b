using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// What every intro step dialog shares: the step's picture, an OK button and, on the welcome
    /// screens, a "don't show again" box. Like dlgIntro10DropDownLists, a click on the dialog or a
    /// key closes it. Modal steps are shown with ShowDialog, the guiding steps are modeless.
    /// </summary>
    public class dlgIntroBase : Form
    {
        private IContainer components = null;
        protected PictureBox picIntro;
        protected Button btnOK;
        protected CheckBox chkDontShowAgain;

        /// <summary>
        /// Only for the forms designer.
        /// </summary>
        public dlgIntroBase() : this(null, false)
        {
        }

        protected dlgIntroBase(Image imgIntro, bool showDontShowAgain)
        {
            InitializeComponent();
            picIntro.Image = imgIntro;
            chkDontShowAgain.Visible = showDontShowAgain;
        }

        /// <summary>
        /// Set when the user ticked "don't show again" (welcome screens only).
        /// </summary>
        public bool DontShowAgain
        {
            get { return chkDontShowAgain.Checked; }
        }

        /// <summary>
        /// A click on the dialog or a key closes it unless a step turns this off.
        /// </summary>
        protected bool CloseOnClick { get; set; } = true;

        /// <summary>
        /// Closes the dialog from outside, e.g. when the intro is hidden.
        /// </summary>
        public void CloseDialog()
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)CloseDialog);
                return;
            }
            Close();
        }

        /// <summary>
        /// Puts a modeless step beside its owner form, or at the bottom right of the screen when
        /// it is owned by Excel's window.
        /// </summary>
        public void RePositionDialog()
        {
            if (Owner != null)
            {
                Rectangle area = Screen.FromControl(Owner).WorkingArea;
                int x = Math.Min(Owner.Right + 10, area.Right - Width);
                int y = Math.Max(area.Top, Math.Min(Owner.Top, area.Bottom - Height));
                Location = new Point(x, y);
            }
            else
            {
                Rectangle area = Screen.FromControl(this).WorkingArea;
                Location = new Point(area.Right - Width - 20, area.Bottom - Height - 20);
            }
        }

        #region Events
        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void dlgIntro_MouseClick(object sender, MouseEventArgs e)
        {
            if (CloseOnClick)
            {
                Close();
            }
        }

        private void dlgIntro_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (CloseOnClick)
            {
                Close();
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
            this.picIntro = new PictureBox();
            this.btnOK = new Button();
            this.chkDontShowAgain = new CheckBox();
            ((ISupportInitialize)(this.picIntro)).BeginInit();
            this.SuspendLayout();
            // 
            // picIntro
            // 
            this.picIntro.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.picIntro.Location = new Point(12, 12);
            this.picIntro.Name = "picIntro";
            this.picIntro.Size = new Size(500, 300);
            this.picIntro.SizeMode = PictureBoxSizeMode.Zoom;
            this.picIntro.TabIndex = 0;
            this.picIntro.TabStop = false;
            this.picIntro.MouseClick += new MouseEventHandler(this.dlgIntro_MouseClick);
            // 
            // chkDontShowAgain
            // 
            this.chkDontShowAgain.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkDontShowAgain.AutoSize = true;
            this.chkDontShowAgain.Font = new Font("Segoe UI", 9F);
            this.chkDontShowAgain.ForeColor = Color.FromArgb(64, 64, 64);
            this.chkDontShowAgain.Location = new Point(12, 330);
            this.chkDontShowAgain.Name = "chkDontShowAgain";
            this.chkDontShowAgain.TabIndex = 2;
            this.chkDontShowAgain.Text = "Don't show this again";
            this.chkDontShowAgain.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.BackColor = Color.SkyBlue;
            this.btnOK.Cursor = Cursors.Hand;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.FlatStyle = FlatStyle.Flat;
            this.btnOK.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnOK.ForeColor = Color.White;
            this.btnOK.Location = new Point(412, 322);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(100, 34);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // dlgIntroBase
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(524, 368);
            this.Controls.Add(this.picIntro);
            this.Controls.Add(this.chkDontShowAgain);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgIntroBase";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "";
            this.KeyPress += new KeyPressEventHandler(this.dlgIntro_KeyPress);
            this.MouseClick += new MouseEventHandler(this.dlgIntro_MouseClick);
            ((ISupportInitialize)(this.picIntro)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
