using System;
using System.Windows.Forms;
using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro (modeless): the folded intro progress. A click opens dlgIntro00ProgressExpanded again.
    /// </summary>
    public class dlgIntro00ProgressMinimized : dlgIntroBase
    {
        public dlgIntro00ProgressMinimized() : base(Resources.Intro_ProgressMinimized, false)
        {
            btnOK.Visible = false;
            StartPosition = FormStartPosition.Manual;
            CloseOnClick = false;
            picIntro.MouseClick += new MouseEventHandler(picIntro_MouseClick);
        }

        /// <summary>
        /// Set when the workbook was already in design mode as the intro started.
        /// </summary>
        public bool IsDesignerMode { get; set; }

        private void picIntro_MouseClick(object sender, MouseEventArgs e)
        {
            dlgIntro00ProgressExpanded objExpanded = Globals.SSAddIn.objdlgIntroProgressExpanded;
            if (objExpanded != null && !objExpanded.IsDisposed)
            {
                objExpanded.Show();
            }
            Hide();
        }
    }
}
