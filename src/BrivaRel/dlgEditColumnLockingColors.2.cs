/*
 * A modal dialog for editing three fill colors: protected columns, unprotected columns and
 * protected rows. Each fill is an ARGB int plus a "no fill" flag. The constructor seeds both the
 * public properties and the private working copies with the caller's values. The link handlers
 * change only the working copies and then repaint the preview boxes through UpdateTextBoxColors.
 * Only btnOk_Click copies the working copies into the public properties, so after Cancel or Esc
 * the caller reads back the values it passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    public class dlgEditColumnLockingColors : Form
    {
        #region GLOBALS

        /// <summary>
        /// Owns the two image lists created in InitializeComponent, and Dispose releases it with
        /// them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ImageList imglstNodes;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ImageList imagelstButtons;
        private System.Windows.Forms.TableLayoutPanel tablelayoutMain;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Label lblProtectedColumnsColor;
        private System.Windows.Forms.Label lblUnprotectedColumnsColor;
        private System.Windows.Forms.TextBox txtProtectedColsColor;
        private System.Windows.Forms.Label lblProtectedRowsColor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.LinkLabel lnkProtectedColsSetTransparent;
        private System.Windows.Forms.LinkLabel lnkProtectedColsSetColor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.LinkLabel lnkProtectedRowsSetColor;
        private System.Windows.Forms.LinkLabel lnkProtectedRowsSetTransparent;
        private System.Windows.Forms.TextBox txtProtectedRowsColor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.LinkLabel lnkUnprotectedColsSetColor;
        private System.Windows.Forms.LinkLabel lnktxtUnprotectedColsSetTransparent;
        private System.Windows.Forms.TextBox txtUnprotectedColsColor;

        /// <summary>
        /// The dialog's result, which a caller reads after the dialog closes. These hold the
        /// constructor arguments until OK is clicked.
        /// </summary>
        public int LockedColumnsColor { get; set; }
        public int UnlockedColumnsColor { get; set; }
        public int LockedRowsColor { get; set; }
        public bool LockedColumnsTransparent { get; set; }
        public bool UnlockedColumnsTransparent { get; set; }
        public bool LockedRowsTransparent { get; set; }
        /// <summary>
        /// Working copies changed by the link handlers. They reach the public properties only
        /// through btnOk_Click.
        /// </summary>
        private int _lockedColumnsColor { get; set; }
        private int _unlockedColumnsColor { get; set; }
        private int _lockedRowsColor { get; set; }
        private bool _lockedColumnsTransparent { get; set; }
        private bool _unlockedColumnsTransparent { get; set; }
        private bool _lockedRowsTransparent { get; set; }

        #endregion

        #region OVERRIDES

        /// <summary>
        /// Values are stored before InitializeComponent. The previews are painted later, by the
        /// Load handler, once the text boxes exist.
        /// </summary>
        public dlgEditColumnLockingColors(int LockedColumnsColor, int UnlockedColumnsColor, int LockedRowsColor
            , bool LockedColumnsTransparent, bool UnlockedColumnsTransparent, bool LockedRowsTransparent)
        {
            this.LockedColumnsColor = _lockedColumnsColor = LockedColumnsColor;
            this.UnlockedColumnsColor = _unlockedColumnsColor = UnlockedColumnsColor;
            this.LockedRowsColor = _lockedRowsColor = LockedRowsColor;
            this.LockedColumnsTransparent = _lockedColumnsTransparent = LockedColumnsTransparent;
            this.UnlockedColumnsTransparent = _unlockedColumnsTransparent = UnlockedColumnsTransparent;
            this.LockedRowsTransparent = _lockedRowsTransparent = LockedRowsTransparent;
            InitializeComponent();
            
        }

        /// <summary>
        /// Standard disposal: the components container is disposed only on an explicit dispose, not
        /// on finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Paints all three previews from the working copies when the form loads. A failure is
        /// logged and shown as a warning, so the dialog still opens.
        /// </summary>
        private void dlgEditDataDrivenFormatting_Load(object sender, EventArgs e)
        {
            try
            {
                UpdateTextBoxColors();               
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Load);
            }
        }
        
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // This is the only place the working copies are committed to the public
                // properties.
                LockedColumnsColor = _lockedColumnsColor;
                UnlockedColumnsColor = _unlockedColumnsColor;
                LockedRowsColor = _lockedRowsColor;
                LockedColumnsTransparent = _lockedColumnsTransparent;
                UnlockedColumnsTransparent = _unlockedColumnsTransparent;
                LockedRowsTransparent = _lockedRowsTransparent;
                // DialogResult is set before Close, so a ShowDialog caller receives OK.
                DialogResult = DialogResult.OK;
                this.Hide();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_OK);
            }
        }

        /// <summary>
        /// Leaves the public properties untouched, so the caller still sees the constructor values.
        /// The form's CancelButton is this button, so Esc also runs this handler.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                this.Hide();
                Close();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        private void lnkProtectedColsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // A new picker is created on each click and preset to the current working color.
                // For a "no fill" entry, that color is white.
                ColorDialog clr = new ColorDialog();
                clr.Color = Color.FromArgb(_lockedColumnsColor);
                // If the picker is dismissed, the working color and flag keep their earlier values
                // and the preview is not redrawn.
                if (clr.ShowDialog() != DialogResult.OK) return;
                _lockedColumnsColor = clr.Color.ToArgb();
                // Choosing a real color always turns "no fill" off for this entry.
                _lockedColumnsTransparent = false;
                UpdateTextBoxColors();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        private void lnkProtectedColsSetTransparent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // "No fill" stores white as the color and sets the flag. The flag controls the
                // preview, and white becomes the picker's starting color next time.
                _lockedColumnsColor = Color.White.ToArgb();
                _lockedColumnsTransparent = true;
                UpdateTextBoxColors();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        private void lnkUnprotectedColsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ColorDialog clr = new ColorDialog();
                // Same flow as the protected-columns picker, applied to the unprotected-columns
                // working copy.
                clr.Color = Color.FromArgb(_unlockedColumnsColor);
                if (clr.ShowDialog() != DialogResult.OK) return;
                _unlockedColumnsColor = clr.Color.ToArgb();
                _unlockedColumnsTransparent = false;
                UpdateTextBoxColors();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        private void lnktxtUnprotectedColsSetTransparent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Same as the protected-columns "No fill" link: white plus the flag, for
                // unprotected columns.
                _unlockedColumnsColor = Color.White.ToArgb();
                _unlockedColumnsTransparent = true;
                UpdateTextBoxColors();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        private void lnkProtectedRowsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ColorDialog clr = new ColorDialog();
                // Same flow as the other pickers, except that the result is held in a local
                // variable before the check.
                clr.Color = Color.FromArgb(_lockedRowsColor);
                DialogResult res = clr.ShowDialog();
                if (res != DialogResult.OK) return;
                _lockedRowsColor = clr.Color.ToArgb();
                _lockedRowsTransparent = false;
                UpdateTextBoxColors();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        private void lnkProtectedRowsSetTransparent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // "No fill" for protected rows: white plus the flag, then the preview is
                // repainted.
                _lockedRowsColor = Color.White.ToArgb();
                _lockedRowsTransparent = true;
                UpdateTextBoxColors();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }
        #endregion

        #region UTILITIES

        /// <summary>
        /// Repaints the three disabled preview text boxes. Each box shows either the system Window
        /// color with the text "(none)", or its working color made opaque with empty text. All
        /// three are redrawn on every call, whichever entry changed.
        /// </summary>
        private void UpdateTextBoxColors()
        {
            try
            {
                // The flag, not the stored int, decides the "no fill" look. A colored entry whose
                // flag is set still shows "(none)".
                if (_lockedColumnsTransparent)
                {
                    // this, consistently, gives us a backcolor of "Window" - so that is our version of the "transparent"
                    // no fill color
                    txtProtectedColsColor.BackColor = System.Drawing.SystemColors.Window;
                    txtProtectedColsColor.Text = "(none)";
                }
                else
                {
                    // The alpha byte is forced opaque so the box shows the hue. For example, a
                    // stored 0x00FF0000 (alpha 0) becomes 0xFFFF0000, opaque red, instead of
                    // showing nothing.
                    txtProtectedColsColor.BackColor = Color.FromArgb(RemoveTransparentFromRGBA(_lockedColumnsColor));
                    txtProtectedColsColor.Text = "";
                }
                if (_unlockedColumnsTransparent)
                {
                    // this, consistently, gives us a backcolor of "Window" - so that is our version of the "transparent"
                    // no fill color
                    txtUnprotectedColsColor.BackColor = System.Drawing.SystemColors.Window;
                    txtUnprotectedColsColor.Text = "(none)";
                }
                else
                {
                    // Same opaque conversion for the unprotected-columns color.
                    txtUnprotectedColsColor.BackColor = Color.FromArgb(RemoveTransparentFromRGBA(_unlockedColumnsColor));
                    txtUnprotectedColsColor.Text = "";
                }
                if (_lockedRowsTransparent)
                {
                    // this, consistently, gives us a backcolor of "Window" - so that is our version of the "transparent"
                    // no fill color
                    txtProtectedRowsColor.BackColor = System.Drawing.SystemColors.Window;
                    txtProtectedRowsColor.Text = "(none)";
                }
                else
                {
                    // Same opaque conversion for the protected-rows color.
                    txtProtectedRowsColor.BackColor = Color.FromArgb(RemoveTransparentFromRGBA(_lockedRowsColor));
                    txtProtectedRowsColor.Text = "";
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and shown as a warning. Previews already set stay as they
                // are.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_dlgEditDateDrivenFormatting_Cancel);
            }
        }

        /// <summary>
        /// Remove the first 8 bits of an RGBA color code to return the RGB equivalent
        /// </summary>
        /// <param name="ColorToStrip">System color code</param>
        /// <returns>System color code without alpha value</returns>
        private int RemoveTransparentFromRGBA(int ColorToStrip) // strip off the first 8 bits (or first two characters in hex)
        {
            try
            {
                // Color.FromArgb(int) takes alpha from the top byte and red, green and blue from
                // the lower three bytes. Rebuilding with alpha 255 keeps the color channels. For
                // example, 0x80336699 becomes 0xFF336699.
                Color clrFrom = Color.FromArgb(ColorToStrip);
                Color clrTo = Color.FromArgb(255, clrFrom.R, clrFrom.G, clrFrom.B);
                return clrTo.ToArgb();
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(BrivaRelUIStrings.err_mod_SheetFormatting_RGBAtoRGB);
                // On an exception the result is 0, which the caller turns into fully transparent
                // black.
                return 0;
            }
        }
        #endregion

        #region DESIGNER

        /// <summary>
        /// Lays out a one-column main table. Rows 1, 3 and 5 hold the caption labels, and rows 2, 4
        /// and 6 hold three-column row panels. Each row panel has a disabled 54-pixel preview text
        /// box in a fixed 60-pixel column, a "Set color..." link and a "No fill" link, and every
        /// link is wired to its matching handler. OK and Cancel sit below the table, anchored
        /// bottom-right. The form's CancelButton is set to btnCancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditColumnLockingColors));
            this.imglstNodes = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.imagelstButtons = new System.Windows.Forms.ImageList(this.components);
            this.tablelayoutMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkProtectedRowsSetColor = new System.Windows.Forms.LinkLabel();
            this.lnkProtectedRowsSetTransparent = new System.Windows.Forms.LinkLabel();
            this.txtProtectedRowsColor = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkUnprotectedColsSetColor = new System.Windows.Forms.LinkLabel();
            this.lnktxtUnprotectedColsSetTransparent = new System.Windows.Forms.LinkLabel();
            this.txtUnprotectedColsColor = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lnkProtectedColsSetColor = new System.Windows.Forms.LinkLabel();
            this.lnkProtectedColsSetTransparent = new System.Windows.Forms.LinkLabel();
            this.txtProtectedColsColor = new System.Windows.Forms.TextBox();
            this.lblProtectedRowsColor = new System.Windows.Forms.Label();
            this.lblProtectedColumnsColor = new System.Windows.Forms.Label();
            this.lblUnprotectedColumnsColor = new System.Windows.Forms.Label();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.tablelayoutMain.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imglstNodes
            // 
            this.imglstNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstNodes.ImageStream")));
            this.imglstNodes.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstNodes.Images.SetKeyName(0, "node_0.png");
            this.imglstNodes.Images.SetKeyName(1, "node_1.png");
            this.imglstNodes.Images.SetKeyName(2, "node_2.png");
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Location = new System.Drawing.Point(132, 225);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(213, 225);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // imagelstButtons
            // 
            this.imagelstButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagelstButtons.ImageStream")));
            this.imagelstButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imagelstButtons.Images.SetKeyName(0, "button_0.png");
            this.imagelstButtons.Images.SetKeyName(1, "button_1.png");
            // 
            // tablelayoutMain
            // 
            this.tablelayoutMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablelayoutMain.AutoScroll = true;
            this.tablelayoutMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tablelayoutMain.ColumnCount = 1;
            this.tablelayoutMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tablelayoutMain.Controls.Add(this.tableLayoutPanel3, 0, 6);
            this.tablelayoutMain.Controls.Add(this.tableLayoutPanel2, 0, 4);
            this.tablelayoutMain.Controls.Add(this.tableLayoutPanel1, 0, 2);
            this.tablelayoutMain.Controls.Add(this.lblProtectedRowsColor, 0, 5);
            this.tablelayoutMain.Controls.Add(this.lblProtectedColumnsColor, 0, 1);
            this.tablelayoutMain.Controls.Add(this.lblUnprotectedColumnsColor, 0, 3);
            this.tablelayoutMain.Location = new System.Drawing.Point(12, 12);
            this.tablelayoutMain.Name = "tablelayoutMain";
            this.tablelayoutMain.RowCount = 8;
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablelayoutMain.Size = new System.Drawing.Size(276, 205);
            this.tablelayoutMain.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.lnkProtectedRowsSetColor, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lnkProtectedRowsSetTransparent, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.txtProtectedRowsColor, 0, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 156);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(270, 30);
            this.tableLayoutPanel3.TabIndex = 5;
            // 
            // lnkProtectedRowsSetColor
            // 
            this.lnkProtectedRowsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedRowsSetColor.AutoSize = true;
            this.lnkProtectedRowsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedRowsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.Location = new System.Drawing.Point(63, 7);
            this.lnkProtectedRowsSetColor.Name = "lnkProtectedRowsSetColor";
            this.lnkProtectedRowsSetColor.Size = new System.Drawing.Size(62, 15);
            this.lnkProtectedRowsSetColor.TabIndex = 1;
            this.lnkProtectedRowsSetColor.TabStop = true;
            this.lnkProtectedRowsSetColor.Text = "Set color...";
            this.lnkProtectedRowsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedRowsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedRowsSetColor_LinkClicked);
            // 
            // lnkProtectedRowsSetTransparent
            // 
            this.lnkProtectedRowsSetTransparent.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedRowsSetTransparent.AutoSize = true;
            this.lnkProtectedRowsSetTransparent.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedRowsSetTransparent.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.Location = new System.Drawing.Point(131, 7);
            this.lnkProtectedRowsSetTransparent.Name = "lnkProtectedRowsSetTransparent";
            this.lnkProtectedRowsSetTransparent.Size = new System.Drawing.Size(48, 15);
            this.lnkProtectedRowsSetTransparent.TabIndex = 2;
            this.lnkProtectedRowsSetTransparent.TabStop = true;
            this.lnkProtectedRowsSetTransparent.Text = "No fill";
            this.lnkProtectedRowsSetTransparent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedRowsSetTransparent.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedRowsSetTransparent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedRowsSetTransparent_LinkClicked);
            // 
            // txtProtectedRowsColor
            // 
            this.txtProtectedRowsColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProtectedRowsColor.Enabled = false;
            this.txtProtectedRowsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtProtectedRowsColor.Location = new System.Drawing.Point(3, 3);
            this.txtProtectedRowsColor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtProtectedRowsColor.Name = "txtProtectedRowsColor";
            this.txtProtectedRowsColor.Size = new System.Drawing.Size(54, 23);
            this.txtProtectedRowsColor.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.lnkUnprotectedColsSetColor, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lnktxtUnprotectedColsSetTransparent, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtUnprotectedColsColor, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 98);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(270, 30);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // lnkUnprotectedColsSetColor
            // 
            this.lnkUnprotectedColsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkUnprotectedColsSetColor.AutoSize = true;
            this.lnkUnprotectedColsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkUnprotectedColsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.Location = new System.Drawing.Point(63, 7);
            this.lnkUnprotectedColsSetColor.Name = "lnkUnprotectedColsSetColor";
            this.lnkUnprotectedColsSetColor.Size = new System.Drawing.Size(62, 15);
            this.lnkUnprotectedColsSetColor.TabIndex = 1;
            this.lnkUnprotectedColsSetColor.TabStop = true;
            this.lnkUnprotectedColsSetColor.Text = "Set color...";
            this.lnkUnprotectedColsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkUnprotectedColsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUnprotectedColsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkUnprotectedColsSetColor_LinkClicked);
            // 
            // lnktxtUnprotectedColsSetTransparent
            // 
            this.lnktxtUnprotectedColsSetTransparent.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnktxtUnprotectedColsSetTransparent.AutoSize = true;
            this.lnktxtUnprotectedColsSetTransparent.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnktxtUnprotectedColsSetTransparent.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.Location = new System.Drawing.Point(131, 7);
            this.lnktxtUnprotectedColsSetTransparent.Name = "lnktxtUnprotectedColsSetTransparent";
            this.lnktxtUnprotectedColsSetTransparent.Size = new System.Drawing.Size(48, 15);
            this.lnktxtUnprotectedColsSetTransparent.TabIndex = 2;
            this.lnktxtUnprotectedColsSetTransparent.TabStop = true;
            this.lnktxtUnprotectedColsSetTransparent.Text = "No fill";
            this.lnktxtUnprotectedColsSetTransparent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnktxtUnprotectedColsSetTransparent.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnktxtUnprotectedColsSetTransparent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnktxtUnprotectedColsSetTransparent_LinkClicked);
            // 
            // txtUnprotectedColsColor
            // 
            this.txtUnprotectedColsColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUnprotectedColsColor.Enabled = false;
            this.txtUnprotectedColsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtUnprotectedColsColor.Location = new System.Drawing.Point(3, 3);
            this.txtUnprotectedColsColor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtUnprotectedColsColor.Name = "txtUnprotectedColsColor";
            this.txtUnprotectedColsColor.Size = new System.Drawing.Size(54, 23);
            this.txtUnprotectedColsColor.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lnkProtectedColsSetColor, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lnkProtectedColsSetTransparent, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtProtectedColsColor, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 40);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(270, 30);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // lnkProtectedColsSetColor
            // 
            this.lnkProtectedColsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedColsSetColor.AutoSize = true;
            this.lnkProtectedColsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedColsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Location = new System.Drawing.Point(63, 7);
            this.lnkProtectedColsSetColor.Name = "lnkProtectedColsSetColor";
            this.lnkProtectedColsSetColor.Size = new System.Drawing.Size(62, 15);
            this.lnkProtectedColsSetColor.TabIndex = 1;
            this.lnkProtectedColsSetColor.TabStop = true;
            this.lnkProtectedColsSetColor.Text = "Set color...";
            this.lnkProtectedColsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedColsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedColsSetColor_LinkClicked);
            // 
            // lnkProtectedColsSetTransparent
            // 
            this.lnkProtectedColsSetTransparent.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lnkProtectedColsSetTransparent.AutoSize = true;
            this.lnkProtectedColsSetTransparent.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedColsSetTransparent.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.Location = new System.Drawing.Point(131, 7);
            this.lnkProtectedColsSetTransparent.Name = "lnkProtectedColsSetTransparent";
            this.lnkProtectedColsSetTransparent.Size = new System.Drawing.Size(48, 15);
            this.lnkProtectedColsSetTransparent.TabIndex = 2;
            this.lnkProtectedColsSetTransparent.TabStop = true;
            this.lnkProtectedColsSetTransparent.Text = "No fill";
            this.lnkProtectedColsSetTransparent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedColsSetTransparent.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetTransparent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedColsSetTransparent_LinkClicked);
            // 
            // txtProtectedColsColor
            // 
            this.txtProtectedColsColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProtectedColsColor.Enabled = false;
            this.txtProtectedColsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtProtectedColsColor.Location = new System.Drawing.Point(3, 3);
            this.txtProtectedColsColor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.txtProtectedColsColor.Name = "txtProtectedColsColor";
            this.txtProtectedColsColor.Size = new System.Drawing.Size(54, 23);
            this.txtProtectedColsColor.TabIndex = 0;
            // 
            // lblProtectedRowsColor
            // 
            this.lblProtectedRowsColor.AutoSize = true;
            this.lblProtectedRowsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblProtectedRowsColor.Location = new System.Drawing.Point(3, 135);
            this.lblProtectedRowsColor.Name = "lblProtectedRowsColor";
            this.lblProtectedRowsColor.Size = new System.Drawing.Size(150, 15);
            this.lblProtectedRowsColor.TabIndex = 4;
            this.lblProtectedRowsColor.Text = "Fill color for protected rows:";
            this.lblProtectedRowsColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProtectedColumnsColor
            // 
            this.lblProtectedColumnsColor.AutoSize = true;
            this.lblProtectedColumnsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblProtectedColumnsColor.Location = new System.Drawing.Point(3, 19);
            this.lblProtectedColumnsColor.Name = "lblProtectedColumnsColor";
            this.lblProtectedColumnsColor.Size = new System.Drawing.Size(170, 15);
            this.lblProtectedColumnsColor.TabIndex = 0;
            this.lblProtectedColumnsColor.Text = "Fill color for protected columns:";
            this.lblProtectedColumnsColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUnprotectedColumnsColor
            // 
            this.lblUnprotectedColumnsColor.AutoSize = true;
            this.lblUnprotectedColumnsColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblUnprotectedColumnsColor.Location = new System.Drawing.Point(3, 77);
            this.lblUnprotectedColumnsColor.Name = "lblUnprotectedColumnsColor";
            this.lblUnprotectedColumnsColor.Size = new System.Drawing.Size(185, 15);
            this.lblUnprotectedColumnsColor.TabIndex = 2;
            this.lblUnprotectedColumnsColor.Text = "Fill color for unprotected columns:";
            this.lblUnprotectedColumnsColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            this.colorDialog1.SolidColorOnly = true;
            // 
            // dlgEditColumnLockingColors
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(300, 262);
            this.Controls.Add(this.tablelayoutMain);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Name = "dlgEditColumnLockingColors";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Column Locking Colors";
            this.Load += new System.EventHandler(this.dlgEditDataDrivenFormatting_Load);
            this.tablelayoutMain.ResumeLayout(false);
            this.tablelayoutMain.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
