/*
 * A modal dialog for choosing three colors: locked columns, unlocked columns and locked rows. Each
 * is either a packed ARGB color or marked transparent. The constructor copies the caller's values
 * into the public properties and into private working copies. The link handlers change only the
 * working copies and then call UpdateTextBoxColors to repaint the three read-only text boxes. OK
 * copies the working values into the public properties. Cancel leaves them at the constructor's
 * values, so after ShowDialog the caller can read the public properties whatever the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgEditColumnLockingColors : Form
    {
        /// <summary>
        /// Colors are ints as produced by Color.ToArgb. Each argument goes into both the public
        /// property and its private twin, so a cancelled dialog hands back exactly what it was
        /// given.
        /// </summary>
        public dlgEditColumnLockingColors(int LockedColumnsColor,int UnlockedColumnsColor
            ,int LockedRowsColor,bool LockedColumnsTransparent,bool UnlockedColumnsTransparent
            ,bool LockedRowsTransparent)
        {
            InitializeComponent();

            this.LockedColumnsColor = _lockedColumnsColor = LockedColumnsColor;
            this.UnlockedColumnsColor=  _unlockedColumnsColor =UnlockedColumnsColor;
            this.LockedRowsColor =_lockedRowsColor=LockedRowsColor;
            this.LockedColumnsTransparent = _lockedColumnsTransparent = LockedColumnsTransparent;
            this.UnlockedColumnsTransparent = _unlockedColumnsTransparent = UnlockedColumnsTransparent;
            this.LockedRowsTransparent = _lockedRowsTransparent = LockedRowsTransparent;

        }
        /// <summary>
        /// The public properties hold the committed result. Inside this class they are written only
        /// here at construction and in btnOk_Click.
        /// </summary>
        public int LockedColumnsColor { get; set; }

        public int UnlockedColumnsColor { get; set; }
        public int LockedRowsColor { get; set; }

        public bool LockedColumnsTransparent { get; set; }
        public bool UnlockedColumnsTransparent { get; set; }

        public bool LockedRowsTransparent { get; set; }

        /// <summary>
        /// Working copies that the link handlers edit while the dialog is open. They reach the
        /// public properties only when OK is pressed.
        /// </summary>
        private int _lockedColumnsColor { get; set; }
        private int _unlockedColumnsColor { get; set; }
        private int _lockedRowsColor { get; set; }

        private bool _lockedColumnsTransparent { get; set; }
        private bool _unlockedColumnsTransparent { get; set; }
        private bool _lockedRowsTransparent { get; set; }

        /// <summary>
        /// Runs on the form's Load event. It paints the text boxes from the working values once the
        /// controls exist.
        /// </summary>
        private void dlgEditDataDrivenFormatting_Load(object sender, EventArgs e)
        {
            try
            {
                
                UpdateTextBoxColors();
            }

            catch (Exception ex)
            {
                // As in every handler here, an exception is logged and shown as a warning instead
                // of being rethrown, so the dialog stays open.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_FORMATTING_FORM);
            }

        }

        /// <summary>
        /// Commits the working values to the public properties before closing with DialogResult.OK.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {

            try
            {
                LockedColumnsColor = _lockedColumnsColor;
                UnlockedColumnsColor = _unlockedColumnsColor;
                LockedRowsColor = _lockedRowsColor;
                LockedColumnsTransparent = _lockedColumnsTransparent;
                UnlockedColumnsTransparent = _unlockedColumnsTransparent;
                LockedRowsTransparent = _lockedRowsTransparent;

                
                DialogResult = DialogResult.OK;
                this.Hide();
                this.Close();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_SAVING_COLOR_SETTINGS);

            }
        }

        /// <summary>
        /// Leaves the public properties untouched. This button is also the form's CancelButton, so
        /// pressing Escape takes this path.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {

            try
            {


                // Setting DialogResult to Cancel is what tells the caller of ShowDialog that
                // nothing was committed.
                DialogResult = DialogResult.Cancel;
                this.Hide();
                this.Close();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_CANCELING_CHANGES_TO_COLORS);

            }
        }

        private void lnkProtectedColsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {

                // A fresh ColorDialog opens on the current working color. After "Set transparent"
                // that is white.
                ColorDialog dlgColor = new ColorDialog() { Color = Color.FromArgb(_lockedColumnsColor) };

                DialogResult dlgRes =dlgColor.ShowDialog();
                // If the user dismisses the color dialog, the working color and transparent flag
                // stay unchanged.
                if (dlgRes != DialogResult.OK)
                    return;
                _lockedColumnsColor = dlgColor.Color.ToArgb();
                // Picking a real color always clears the transparent flag, so the text box shows
                // the color instead of the prompt.
                _lockedColumnsTransparent = false;
             
                UpdateTextBoxColors();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_FORMATTING_FORM);

            }
        }

        private void lnkProtectedColsSetTransparent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Transparent is stored as white plus the flag. White packs to -1 (all four bytes
                // 0xFF). UpdateTextBoxColors shows the prompt text rather than this color while
                // the flag is set.
                _lockedColumnsColor = Color.White.ToArgb();

                _lockedColumnsTransparent = true;

                UpdateTextBoxColors();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_SETTING_COLOR_TO_TRANSPARENT);

            }
        }

        /// <summary>
        /// Same flow as the locked-columns picker, applied to the unlocked-columns working values.
        /// </summary>
        private void lnkUnprotectedColsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            try
            {

                ColorDialog dlgColor = new ColorDialog() { Color = Color.FromArgb(_unlockedColumnsColor) };

                DialogResult dlgRes = dlgColor.ShowDialog();
                if (dlgRes != DialogResult.OK)
                    return;

                
                _unlockedColumnsColor = dlgColor.Color.ToArgb();

                _unlockedColumnsTransparent = false;

                UpdateTextBoxColors();



            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_SET_UNLOCKED_COLOR);

            }

        }

        /// <summary>
        /// Same as the locked-columns transparent link: white plus the flag, for unlocked columns.
        /// </summary>
        private void lnktxtUnprotectedColsSetTransparent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                _unlockedColumnsColor = Color.White.ToArgb();

                _unlockedColumnsTransparent = true;

                UpdateTextBoxColors();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_SETTING_COLOR_TO_TRANSPARENT);

            }
        }

        /// <summary>
        /// Same flow as the locked-columns picker, applied to the locked-rows working values.
        /// </summary>
        private void lnkProtectedRowsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {

                ColorDialog dlgColor = new ColorDialog() { Color = Color.FromArgb(_lockedRowsColor) };

                DialogResult dlgRes = dlgColor.ShowDialog();
                if (dlgRes != DialogResult.OK)
                    return;

            
                _lockedRowsColor = dlgColor.Color.ToArgb();
                

                _lockedRowsTransparent = false;

                UpdateTextBoxColors();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_FORMATTING_FORM);

            }
        }

        /// <summary>
        /// Marks locked rows transparent, storing white as the color the picker opens on next time.
        /// </summary>
        private void lnkProtectedRowsSetTransparent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                _lockedRowsColor = Color.White.ToArgb();

                _lockedRowsTransparent = true;

                UpdateTextBoxColors();

            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_SETTING_COLOR_TO_TRANSPARENT);

            }
        }
        /// <summary>
        /// Repaints all three text boxes from the working values, not only the one that changed.
        /// For each, a set transparent flag gives the system window color and the SELECT_COLOR
        /// resource text. Otherwise the box shows the stored color as an opaque background with
        /// empty text.
        /// </summary>
        private void UpdateTextBoxColors()
        {
            try
            {
                //Locked Columns
                //--------------
              
                if (_lockedColumnsTransparent==true)
                {
                    txtProtectedColsColor.BackColor = SystemColors.Window;
                    txtProtectedColsColor.Text = Properties.Resources.SELECT_COLOR;
                }
                else
                {
                    // The alpha is forced to 255 first because a WinForms TextBox rejects a
                    // BackColor that is not fully opaque. A stored value with partial alpha would
                    // otherwise throw.
                    txtProtectedColsColor.BackColor = Color.FromArgb(RemoveTransparentFromRGBA(_lockedColumnsColor));
                    txtProtectedColsColor.Text = "";
                }

                //Unlocked Columns
                //----------------
              
                if (_unlockedColumnsTransparent == true)
                {
                    txtUnprotectedColsColor.BackColor = SystemColors.Window;
                    txtUnprotectedColsColor.Text = Properties.Resources.SELECT_COLOR;
                }
                else
                {
                    txtUnprotectedColsColor.BackColor = Color.FromArgb(RemoveTransparentFromRGBA(_unlockedColumnsColor));
                    txtUnprotectedColsColor.Text = "";
                }


                //Locked Rows
                //-----------
                if (_lockedRowsTransparent == true)
                {
                    txtProtectedRowsColor.BackColor = SystemColors.Window;
                    txtProtectedRowsColor.Text = Properties.Resources.SELECT_COLOR;
                }
                else
                {
                    txtProtectedRowsColor.BackColor = Color.FromArgb(RemoveTransparentFromRGBA(_lockedRowsColor));
                    txtProtectedRowsColor.Text = "";
                }

            }

            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_FORMATTING_FORM);
            }
        }

        /// <summary>
        /// Unpacks the int, rebuilds the color with alpha 255 and the same red, green and blue,
        /// then repacks it. For example, 0x80FF0000 (half-transparent red) becomes 0xFFFF0000.
        /// </summary>
        private int RemoveTransparentFromRGBA(int ColorToStrip)
        {
            try
            {
                Color clrconvert = Color.FromArgb(ColorToStrip);

                // Only the alpha byte changes. R, G and B pass through unchanged.
                Color clrTemp = Color.FromArgb(255, clrconvert.R,
                        clrconvert.G, clrconvert.B);


                return clrTemp.ToArgb();

            }            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Properties.Resources.ERROR_REMOVING_TRANSPARENCY_FROM_COLOR);
                // After logging and warning, the method returns 0 in place of a color.
                return 0;
            }
        }
    }
}
