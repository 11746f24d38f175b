/*
 * The Shown handler sets up the Cancel button before it raises OnStartExecute, so handlers must be
 * attached before the dialog is shown. The bar runs as a marquee until SetMaxProgress switches it
 * to stepped mode. SetMaxProgress, SetCurrentProgress and CloseDialog each check InvokeRequired
 * and re-post themselves with BeginInvoke. Both finishing methods go through CloseDialog, so the
 * work may report from any thread without waiting on the UI. The window has no control box, so it
 * closes only through CloseDialog.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.GUI
{
    /// <summary>
    /// Modal progress window: once shown it raises OnStartExecute, which starts the work, and it
    /// closes when the work reports back through ProcessingFinished (OK) or
    /// OnProcessingFinished(result) (OK on true, Cancel on false). Work that reports its steps
    /// (SetMaxProgress/SetCurrentProgress) gets a step bar, and work that listens to
    /// OnUserCanceled gets a Cancel button.
    /// </summary>
    public class dlgNewProgressPanel : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblProgressText;
        private ProgressBar pbProgress;
        private Button btnCancel;

        public event Action OnStartExecute;
        public event Action OnUserCanceled;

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
                if (OnUserCanceled != null)
                {
                    btnCancel.Visible = true;
                    // Grows the client area from 72 to 104 pixels high to uncover the button,
                    // which sits at y 70.
                    this.ClientSize = new Size(384, 104);
                }
                if (OnStartExecute != null)
                    OnStartExecute();
            }
            catch (Exception ex)
            {
                // Only an exception thrown while the handlers run synchronously lands here. It is
                // logged, and the dialog closes as Cancel.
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
        /// <summary>
        /// The number of steps the work has.
        /// </summary>
        public void SetMaxProgress(int max)
        {
            if (InvokeRequired)
            {
                // The call is queued, not waited for. The re-posted call runs on the UI thread,
                // where InvokeRequired is false.
                BeginInvoke(new Action(() => SetMaxProgress(max)));
                return;
            }
            pbProgress.Style = ProgressBarStyle.Continuous;
            // The maximum is at least 1, so a count of 0 or less still gives a valid range. Value
            // restarts at 0 for the new range.
            pbProgress.Maximum = Math.Max(max, 1);
            pbProgress.Value = 0;
        }

        /// <summary>
        /// The number of steps done so far.
        /// </summary>
        public void SetCurrentProgress(int current)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetCurrentProgress(current)));
                return;
            }
            // Clamped because ProgressBar.Value throws outside 0..Maximum: with Maximum 10, -3
            // shows 0 and 15 shows 10. Update repaints the bar at once.
            pbProgress.Value = Math.Min(Math.Max(current, 0), pbProgress.Maximum);
            pbProgress.Update();
        }

        /// <summary>
        /// Tells the work to stop; it closes the dialog when it has stopped.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Disabled first so repeated clicks raise OnUserCanceled only once. The dialog stays
            // open until the work calls a finishing method.
            btnCancel.Enabled = false;
            OnUserCanceled?.Invoke();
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
            // On a modal form, setting DialogResult ends ShowDialog with that value.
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
            this.btnCancel = new Button();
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
            // btnCancel
            // 
            this.btnCancel.Location = new Point(297, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // dlgNewProgressPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(384, 72);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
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
