using System;
using System.Drawing;
using System.Windows.Forms;
using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro (modeless): the list of intro steps with the steps done so far ticked off. Each step
    /// reports itself here; a click on the list folds it into dlgIntro00ProgressMinimized.
    /// </summary>
    public class dlgIntro00ProgressExpanded : dlgIntroBase
    {
        public dlgIntro00ProgressExpanded() : base(null, false)
        {
            btnOK.Text = "Hide";
            StartPosition = FormStartPosition.Manual;
            CloseOnClick = false;
            Load += new EventHandler(dlgIntro00ProgressExpanded_Load);
            picIntro.MouseClick += new MouseEventHandler(picIntro_MouseClick);
            ShowStep(1);
        }

        /// <summary>
        /// Set when the workbook was already in design mode as the intro started.
        /// </summary>
        public bool IsDesignerMode { get; set; }

        /// <summary>
        /// The step the user is at: 1 design mode, 2 connect, 3 select a table, 4 change a value,
        /// 5 save, 6 saved, 7 finished.
        /// </summary>
        private int _currentStep;

        public void DesignerModeClicked()
        {
            ShowStep(2);
        }

        public void DatabaseConnected()
        {
            ShowStep(3);
        }

        public void ChangesSaved()
        {
            ShowStep(6);
        }

        public void SetupFinished()
        {
            ShowStep(7);
        }

        /// <summary>
        /// Steps only move forward. Step 1 has no picture of its own and shows the folded progress
        /// picture.
        /// </summary>
        private void ShowStep(int step)
        {
            if (step < _currentStep)
            {
                return;
            }
            _currentStep = step;
            picIntro.Image = step > 1 ? (Image)Resources.ResourceManager.GetObject("Intro_ProgressExpandedStep" + step, Resources.Culture) : Resources.Intro_ProgressMinimized;
        }

        private void dlgIntro00ProgressExpanded_Load(object sender, EventArgs e)
        {
            RePositionDialog();
        }

        /// <summary>
        /// Folds the list into the small progress dialog instead of closing it.
        /// </summary>
        private void picIntro_MouseClick(object sender, MouseEventArgs e)
        {
            dlgIntro00ProgressMinimized objMinimized = Globals.SSAddIn.objdlgIntroProgressMinimized;
            if (objMinimized != null && !objMinimized.IsDisposed)
            {
                objMinimized.Location = Location;
                objMinimized.Show(Owner);
                Hide();
            }
        }
    }
}
