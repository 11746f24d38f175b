/*
 * A small Windows Forms dialog whose button-click, mouse-click and key-press handlers all just
 * close it, so any of those inputs dismisses the form.
 */
using System;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgIntro8CustomizeColumns : Form
    {
        public dlgIntro8CustomizeColumns()
        {
            InitializeComponent();
        }

        private void dlgIntro_Load(object sender, EventArgs e)
        {

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void dlgIntro1_MouseClick(object sender, MouseEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// KeyPress is raised only for keys that produce a character, so arrow, Shift or function
        /// keys alone do not close the form through this handler.
        /// </summary>
        private void dlgIntro1_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.Close();
        }


    }
}
