using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.GUI
{
    /// <summary>
    /// Modal progress window: once shown it raises OnStartExecute, which starts the work, and it
    /// closes when the work reports back through ProcessingFinished (OK) or
    /// OnProcessingFinished(result) (OK on true, Cancel on false).
    /// </summary>
    public class dlgNewProgressPanel : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblProgressText;
        private ProgressBar pbProgress;

        public event Action OnStartExecute;

        public dlgNewProgressPanel(string title)
        {
            InitializeComponent();
            this.Text = title;
        }

        public string ProgressText
        {
            get { return lblProgressText.Text; }
            set { lblProgressText.Text = value; }
        }

        #region Events
        private void dlgNewProgressPanel_Shown(object sender, EventArgs e)
        {
            try
            {
                if (OnStartExecute != null)
                    OnStartExecute();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                CloseDialog(DialogResult.Cancel);
            }
        }

        /// <summary>
        /// Called when the work is done.
        /// </summary>
        public void ProcessingFinished()
        {
            CloseDialog(DialogResult.OK);
        }

        /// <summary>
        /// Called when the work is done, with its result.
        /// </summary>
        public void OnProcessingFinished(bool result)
        {
            CloseDialog(result ? DialogResult.OK : DialogResult.Cancel);
        }
        #endregion

        #region Private Functions
        private void CloseDialog(DialogResult result)
        {
            // the work may report back from another thread
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => CloseDialog(result)));
                return;
            }
            DialogResult = result;
            Close();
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
            this.lblProgressText = new Label();
            this.pbProgress = new ProgressBar();
            this.SuspendLayout();
            // 
            // lblProgressText
            // 
            this.lblProgressText.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblProgressText.Location = new Point(12, 12);
            this.lblProgressText.Name = "lblProgressText";
            this.lblProgressText.Size = new Size(360, 20);
            this.lblProgressText.TabIndex = 0;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new Point(12, 40);
            this.pbProgress.MarqueeAnimationSpeed = 30;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new Size(360, 18);
            this.pbProgress.Style = ProgressBarStyle.Marquee;
            this.pbProgress.TabIndex = 1;
            // 
            // dlgNewProgressPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(384, 72);
            this.ControlBox = false;
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblProgressText);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgNewProgressPanel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Shown += new EventHandler(this.dlgNewProgressPanel_Shown);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
