/*
 * Shows a borderless trial-status dialog that reports the days left in the trial and draws a
 * progress bar from the license's day counts. It also lets the user pick a different trial plan or
 * switch between the editor and designer application modes. The constructor reads the stored trial
 * plan. Load scales the form to the screen DPI, loads an embedded font and disables the tiles for
 * the current plan and mode by detaching their event handlers. Plan tile clicks re-attach the
 * other tiles and call PlanSwitcher, which checks the open workbooks for features the chosen plan
 * lacks and either warns and stays open or saves the new plan and closes. Mouse handlers set
 * per-tile hover flags that the Paint handlers read to draw a rounded green border.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Properties;
using BrivaRel.Utilities;

namespace BrivaRel.GUI
{
    /// <summary>
    /// Hosts the trial dialog; the plan and mode tiles are plain PictureBoxes whose clickability is
    /// switched on and off by attaching and detaching their Click, MouseEnter and MouseLeave
    /// handlers.
    /// </summary>
    public class dlgTrialInfo : Form
    {
        #region Constructor

        /// <summary>
        /// Plan read once at construction; Load uses it to pick the background image and inert
        /// tile, and PlanSwitcher uses it to decide which tile to detach again after a refused
        /// switch.
        /// </summary>
        private readonly PlanNames _currentLicensePlan;
        /// <summary>
        /// DPI-derived multiplier set in Load; the label font size and the hover border pen width
        /// are multiplied by it, so it must be set before any tile paints a border.
        /// </summary>
        private float _scaleFactor;

        public dlgTrialInfo()
        {
            // Enum.Parse throws if the stored trial plan string is not a PlanNames member name,
            // and the constructor has no try block, so that exception reaches whoever creates the
            // dialog.
            _currentLicensePlan = (PlanNames)Enum.Parse(typeof(PlanNames), Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings().CurrentTrialPlan);

            _isPicBasicHovered = false;
            _isPicProHovered = false;
            _isPicPremiumHovered = false;
            _isPicEditorHovered = false;
            _isPicDesignerHovered = false;

            // The hover flags are cleared before the controls are created so the first Paint of
            // each tile draws no border.
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reset to false in Load and set to true only after PlanSwitcher has saved a new plan, so
        /// the caller can tell after the dialog closes whether the plan changed.
        /// </summary>
        public bool SwitchedToNewTrialPlan { get; set; } = false;

        /// <summary>
        /// One flag per tile; the MouseEnter and MouseLeave handlers write it through a local copy,
        /// because a property cannot be passed by ref, and the tile's Paint handler reads it.
        /// </summary>
        private bool _isPicBasicHovered { get; set; }
        private bool _isPicProHovered { get; set; }
        private bool _isPicPremiumHovered { get; set; }

        private bool _isPicEditorHovered { get; set; }

        private bool _isPicDesignerHovered { get; set; }

        #endregion

        #region Events

        #region System Events

        /// <summary>
        /// Prepares the dialog before it is first shown: scaling, the days-left text, the progress
        /// bar width, the background for the current plan and which tiles respond to the mouse.
        /// </summary>
        private void dlgTrialInfo_Load(object sender, EventArgs e)
        {
            try
            {
                SwitchedToNewTrialPlan = false;

                var graphics = CreateGraphics();
                // Screen DPI relative to the 96 DPI baseline, e.g. 144 DPI gives 1.5.
                _scaleFactor = graphics.DpiX / 96f;
                graphics.Dispose();

                // The result of ScalingUtilities.GetMaxScaleFactor replaces the raw DPI factor,
                // and this final value is what the rest of the dialog uses.
                _scaleFactor = ScalingUtilities.GetMaxScaleFactor(this, _scaleFactor);

                // The form uses AutoScaleMode.None, so this explicit Scale call is what enlarges
                // the form and every child's size and location by the factor.
                Scale(new SizeF(_scaleFactor, _scaleFactor));
                ScalingUtilities.AdjustTopToFit(this);

                using (var stream = new System.IO.MemoryStream(Resources.Roboto_Regular))
                {
                    var fontData = new Byte[stream.Length];
                    var fontCount = stream.Read(fontData, 0, fontData.Length);

                    var cg = lblDaysLeft.CreateGraphics();
                    // Converts 8 pixels to points for the label's DPI and then applies the scale
                    // factor; at 96 DPI 8 * 72 / 96 gives 6 points, and with a factor of 1.25 the
                    // font becomes 7.5 points.
                    var fontSize = (8 * 72 / cg.DpiY) * _scaleFactor;
                    cg.Dispose();

                    var pfc = new PrivateFontCollection();
                    // AddMemoryFont takes an unmanaged pointer, so the font bytes are first copied
                    // into a CoTaskMem block.
                    var data = Marshal.AllocCoTaskMem(fontData.Length);
                    Marshal.Copy(fontData, 0, data, fontData.Length);
                    pfc.AddMemoryFont(data, fontData.Length);
                    Marshal.FreeCoTaskMem(data);

                    lblDaysLeft.Font = new Font(pfc.Families[0], fontSize, FontStyle.Bold);

                    // Any value of one or less takes the singular "day" wording; larger counts use
                    // "days".
                    lblDaysLeft.Text = (Globals.SSAddIn.BrivaRelLicense.DaysLeft + (Globals.SSAddIn.BrivaRelLicense.DaysLeft <= 1 ? " day left until the end of the trial period." : " days left until the end of the trial period."));
                }
                
                // Stacks the grey bar at the back and the green bar with its clipping panel in
                // front, so only the panel's visible width of green shows over the grey.
                picProgress.SendToBack();
                picProgressGreen.BringToFront();
                pnlPicProgressGreen.BringToFront();
                // The panel clips the green image it holds, so its width is the filled part; with
                // 10 of 30 days left and a 300-pixel bar, UpdateProgressBar returns 100 and the
                // panel becomes 100 pixels wide.
                pnlPicProgressGreen.Width = (int)(picProgressGreen.Width * ((double)UpdateProgressBar() / picProgressGreen.Width));

                // The designer sets the Basic background, so only Pro and Premium need a different
                // image here.
                if (_currentLicensePlan == PlanNames.Pro)
                {
                    BackgroundImage = Resources.TrialInfoDialog_Pro;
                }
                else if (_currentLicensePlan == PlanNames.Premium)
                {
                    BackgroundImage = Resources.TrialInfoDialog_Premium;
                }

                // Detaching the handlers of the current plan's tile makes it ignore clicks and
                // never draw a hover border.
                if (_currentLicensePlan == PlanNames.Basic)
                {
                    picBasic.Click -= picBasic_Click;
                    picBasic.MouseEnter -= picBasic_MouseEnter;
                    picBasic.MouseLeave -= picBasic_MouseLeave;
                }
                else if (_currentLicensePlan == PlanNames.Pro)
                {
                    picPro.Click -= picPro_Click;
                    picPro.MouseEnter -= picPro_MouseEnter;
                    picPro.MouseLeave -= picPro_MouseLeave;
                }
                else if (_currentLicensePlan == PlanNames.Premium)
                {
                    picPremium.Click -= picPremium_Click;
                    picPremium.MouseEnter -= picPremium_MouseEnter;
                    picPremium.MouseLeave -= picPremium_MouseLeave;
                }

                // The tile for the mode already in use is made inert the same way, and its hover
                // flag is cleared and repainted so no stale border remains.
                if (Globals.SSAddIn.objAddInSettings.objApplicationMode == SSApplicationMode.DataUser)
                {
                    picEditor.Click -= picEditor_Click;
                    picEditor.MouseEnter -= picEditor_MouseEnter;
                    picEditor.MouseLeave -= picEditor_MouseLeave;
                    _isPicEditorHovered = false;
                    picEditor.Invalidate();
                }
                else
                {
                    picDesigner.Click -= picDesigner_Click;
                    picDesigner.MouseEnter -= picDesigner_MouseEnter;
                    picDesigner.MouseLeave -= picDesigner_MouseLeave;
                    _isPicDesignerHovered = false;
                    picDesigner.Invalidate();
                }

            }
            catch (Exception ex)
            {
                // Load failures are logged and reported but the dialog still opens with whatever
                // state was reached.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Load of the window failed.");
            }
        }

        #endregion

        #region Click Events

        /// <summary>
        /// Closing by the close button reports OK, while Escape reports Cancel.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            CloseDialog();
        }

        /// <summary>
        /// Switches to the DataUser mode: the override is persisted first, then the in-memory mode,
        /// then the ribbon is rebuilt for it before the dialog closes.
        /// </summary>
        private void picEditor_Click(object sender, EventArgs e)
        {
            try
            {
                SSLicenseInfo objLicSettings = Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings();
                objLicSettings.ApplicationModeOverride = SSApplicationMode.DataUser;
                Globals.SSAddIn.objPersistedApplicationSettings.SaveLicenseInfoToAppSettings(objLicSettings);

                Globals.SSAddIn.objAddInSettings.objApplicationMode = SSApplicationMode.DataUser;

                ResetRibbon(objLicSettings);

                Close();
            }
            catch (Exception ex)
            {
                // On failure both the persisted override and the in-memory mode are set to
                // Designer, the mode the dialog offered to leave.
                SSLicenseInfo objLicSettings = Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings();
                objLicSettings.ApplicationModeOverride = SSApplicationMode.Designer;
                Globals.SSAddIn.objPersistedApplicationSettings.SaveLicenseInfoToAppSettings(objLicSettings);

                Globals.SSAddIn.objAddInSettings.objApplicationMode = SSApplicationMode.Designer;

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Changing of the edition failed.");
            }
        }

        /// <summary>
        /// Mirror of picEditor_Click for the Designer mode; on failure it falls back to DataUser.
        /// </summary>
        private void picDesigner_Click(object sender, EventArgs e)
        {
            try
            {
                SSLicenseInfo objLicSettings = Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings();
                objLicSettings.ApplicationModeOverride = SSApplicationMode.Designer;
                Globals.SSAddIn.objPersistedApplicationSettings.SaveLicenseInfoToAppSettings(objLicSettings);

                Globals.SSAddIn.objAddInSettings.objApplicationMode = SSApplicationMode.Designer;

                ResetRibbon(objLicSettings);

                Close();
            }
            catch (Exception ex)
            {
                SSLicenseInfo objLicSettings = Globals.SSAddIn.objPersistedApplicationSettings.GetLicenseInfoFromAppSettings();
                objLicSettings.ApplicationModeOverride = SSApplicationMode.DataUser;
                Globals.SSAddIn.objPersistedApplicationSettings.SaveLicenseInfoToAppSettings(objLicSettings);

                Globals.SSAddIn.objAddInSettings.objApplicationMode = SSApplicationMode.DataUser;

                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Changing of the edition failed.");
            }
        }

        /// <summary>
        /// Opens the pricing page with the system's default handler for the address; the returned
        /// process is not used further.
        /// </summary>
        private void lnkPricing_Click(object sender, EventArgs e)
        {
            try
            {
                var sProcess = Process.Start("http://www.vendor.example/Pricing");
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Visit of the Pricing page failed.");
            }
        }

        /// <summary>
        /// The form's cursor is changed, which shows over this child control because the control
        /// does not set its own cursor.
        /// </summary>
        private void lnkPricing_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void lnkPricing_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Opens the roles video page the same way as the pricing link.
        /// </summary>
        private void lnkRolesVideo_Click(object sender, EventArgs e)
        {
            try
            {
                var sProcess = Process.Start("http://www.vendor.example/Feature/SSDesignerUserRole.html");
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Opening of Role Video failed.");
            }
        }

        private void lnkRolesVideo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void lnkRolesVideo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Escape closes the dialog with a Cancel result.
        /// </summary>
        private void dlgTrialInfo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                CloseDialog();
            }
        }

        /// <summary>
        /// Re-attaches the Basic and Premium tiles, which Load or an earlier refused switch may
        /// have detached, before trying the Pro plan; removing the Basic Click handler first keeps
        /// it subscribed once.
        /// </summary>
        private void picPro_Click(object sender, EventArgs e)
        {
            try
            {
                picBasic.Click -= picBasic_Click;
                picBasic.Click += picBasic_Click;
                picBasic.MouseEnter += picBasic_MouseEnter;
                picBasic.MouseLeave += picBasic_MouseLeave;

                picPremium.Click += picPremium_Click;
                picPremium.MouseEnter += picPremium_MouseEnter;
                picPremium.MouseLeave += picPremium_MouseLeave;
                // Clears the Premium hover flag so the tile repaints without a border once it is
                // active again.
                _isPicPremiumHovered = false;

                PlanSwitcher(PlanNames.Pro);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Re-attaches the Basic and Pro tiles and clears the Pro hover flag before trying the
        /// Premium plan.
        /// </summary>
        private void picPremium_Click(object sender, EventArgs e)
        {
            try
            {
                picBasic.Click += picBasic_Click;
                picBasic.MouseEnter += picBasic_MouseEnter;
                picBasic.MouseLeave += picBasic_MouseLeave;

                picPro.Click += picPro_Click;
                picPro.MouseEnter += picPro_MouseEnter;
                picPro.MouseLeave += picPro_MouseLeave;
                _isPicProHovered = false;

                PlanSwitcher(PlanNames.Premium);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Re-attaches the Pro and Premium tiles, with the Pro Click handler removed first so it
        /// stays subscribed once, and clears their hover flags before trying the Basic plan.
        /// </summary>
        private void picBasic_Click(object sender, EventArgs e)
        {
            try
            { 
                picPro.Click -= picPro_Click;
                picPro.Click += picPro_Click;
                picPro.MouseEnter += picPro_MouseEnter;
                picPro.MouseLeave += picPro_MouseLeave;
                _isPicProHovered = false;

                picPremium.Click += picPremium_Click;
                picPremium.MouseEnter += picPremium_MouseEnter;
                picPremium.MouseLeave += picPremium_MouseLeave;
                _isPicPremiumHovered = false;

                PlanSwitcher(PlanNames.Basic);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Mouse Events

        private void picClose_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Turns on the Basic tile's border and hand cursor through EnableGreenBorder, copying the
        /// flag out and back because properties cannot be ref arguments.
        /// </summary>
        private void picBasic_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                var ret = _isPicBasicHovered;
                EnableGreenBorder(picBasic, ref ret);
                _isPicBasicHovered = ret;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picPro_MouseEnter(object sender, EventArgs e)
        {
            var ret = _isPicProHovered;
            EnableGreenBorder(picPro, ref ret);
            _isPicProHovered = ret;
        }

        private void picPremium_MouseEnter(object sender, EventArgs e)
        {
            var ret = _isPicPremiumHovered;
            EnableGreenBorder(picPremium, ref ret);
            _isPicPremiumHovered = ret;
        }

        private void picEditor_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                var ret = _isPicEditorHovered;
                EnableGreenBorder(picEditor, ref ret);
                _isPicEditorHovered = ret;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picDesigner_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                var ret = _isPicDesignerHovered;
                EnableGreenBorder(picDesigner, ref ret);
                _isPicDesignerHovered = ret;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Turns off the Designer tile's border and restores the default cursor.
        /// </summary>
        private void picDesigner_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                var ret = _isPicDesignerHovered;
                DisableGreenBorder(picDesigner, ref ret);
                _isPicDesignerHovered = ret;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picClose_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picBasic_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                var ret = _isPicBasicHovered;
                DisableGreenBorder(picBasic, ref ret);
                _isPicBasicHovered = ret;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void picPro_MouseLeave(object sender, EventArgs e)
        {
            var ret = _isPicProHovered;
            DisableGreenBorder(picPro, ref ret);
            _isPicProHovered = ret;
        }

        private void picPremium_MouseLeave(object sender, EventArgs e)
        {
            var ret = _isPicPremiumHovered;
            DisableGreenBorder(picPremium, ref ret);
            _isPicPremiumHovered = ret;
        }

        private void picEditor_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                var ret = _isPicEditorHovered;
                DisableGreenBorder(picEditor, ref ret);
                _isPicEditorHovered = ret;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Paint Events

        /// <summary>
        /// Each tile's Paint handler passes its own hover flag, so only the hovered tile draws the
        /// border.
        /// </summary>
        private void picPro_Paint(object sender, PaintEventArgs e)
        {
            MakeGreenBorderOnHover(sender, e, _isPicProHovered);
        }
        private void picPremium_Paint(object sender, PaintEventArgs e)
        {
            MakeGreenBorderOnHover(sender, e, _isPicPremiumHovered);
        }

        private void picEditor_Paint(object sender, PaintEventArgs e)
        {
            MakeGreenBorderOnHover(sender, e, _isPicEditorHovered);
        }

        private void picDesigner_Paint(object sender, PaintEventArgs e)
        {
            MakeGreenBorderOnHover(sender, e, _isPicDesignerHovered);
        }

        private void picBasic_Paint(object sender, PaintEventArgs e)
        {
            MakeGreenBorderOnHover(sender, e, _isPicBasicHovered);
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Returns the filled width in pixels, days left times bar width divided by total days,
        /// e.g. 10 * 300 / 30 = 100. Multiplying before the integer division keeps small fractions
        /// from truncating to zero, and any exception, including a zero total, yields 0.
        /// </summary>
        private int UpdateProgressBar()
        {
            try
            {
                return Globals.SSAddIn.BrivaRelLicense.DaysLeft * picProgressGreen.Width / Globals.SSAddIn.BrivaRelLicense.TotalDays;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }

        /// <summary>
        /// Close must run on the thread that owns the form, so a call from another thread is queued
        /// to it with BeginInvoke.
        /// </summary>
        private void CloseDialog()
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(Close));
                }
                else
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Closing of a Trial Info window failed.");
            }
        }

        /// <summary>
        /// Checks every open workbook against the selected plan and either refuses the switch with
        /// a list of unsupported features or saves the new plan and closes the dialog with an OK
        /// result.
        /// </summary>
        private void PlanSwitcher(PlanNames selectedPlan)
        {
            try
            {
                // One list is shared across all workbooks and passed by ref, so the check may add
                // to it for each workbook it inspects.
                List<SSLicensePlanFeature> lstUnsupportedFeatures = new List<SSLicensePlanFeature>();

                foreach (var objSSWorkbook in Globals.SSAddIn.lstSSWorkbooks)
                {
                    Globals.SSAddIn.CurrentLicensePlan.AreUnsupportedFeaturesUsedInDocument(objSSWorkbook.objPersistedDocSettings, ref lstUnsupportedFeatures, selectedPlan);
                    // The first workbook that leaves any entry in the list stops the loop, so
                    // later workbooks are not checked.
                    if (lstUnsupportedFeatures.Count > 0)
                    {
                        // When a downgrade is refused, the current plan's tile, which the clicked
                        // tile's handler had just re-attached, is detached again so it stays inert
                        // as Load left it.
                        if (selectedPlan == PlanNames.Basic)
                        {
                            if (_currentLicensePlan == PlanNames.Pro)
                            {
                                picPro.Click -= picPro_Click;
                                picPro.MouseEnter -= picPro_MouseEnter;
                                picPro.MouseLeave -= picPro_MouseLeave;
                            }
                            else if (_currentLicensePlan == PlanNames.Premium)
                            {
                                picPremium.Click -= picPremium_Click;
                                picPremium.MouseEnter -= picPremium_MouseEnter;
                                picPremium.MouseLeave -= picPremium_MouseLeave;
                            }
                            
                        }
                        else if (selectedPlan == PlanNames.Pro && _currentLicensePlan == PlanNames.Premium)
                        {
                            picPremium.Click -= picPremium_Click;
                            picPremium.MouseEnter -= picPremium_MouseEnter;
                            picPremium.MouseLeave -= picPremium_MouseLeave;
                        }

                        // The message lists each unsupported feature on its own line; the dialog
                        // stays open so another plan can be chosen.
                        var result = MessageBox.Show($"The following features are used in the current Workbook, " +
                                                     $"and are not supported in selected version of License.{Environment.NewLine}{Environment.NewLine}" +
                                                     $"Unsupported features:{Environment.NewLine}" +
                                                     $"{string.Join(Environment.NewLine, lstUnsupportedFeatures.Select(x => $"- {x.FeatureDescription}- "))}");
                        return;
                    }
                }

                // no unsupported features used in any workbook
                SwitchedToNewTrialPlan = true;
                // The trial plan is stored and written to the settings file before the in-memory
                // plan changes.
                Globals.SSAddIn.BrivaRelLicense.SetCurrentTrialPlan(selectedPlan.ToString());
                Globals.SSAddIn.BrivaRelLicense.SaveLicenseSettingsToFile();
                Globals.SSAddIn.CurrentLicensePlan.SetCurrentPlan(selectedPlan);

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Any exception after the flag was set clears it again, so the caller never sees a
                // half-finished switch as a change.
                SwitchedToNewTrialPlan = false;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There was a problem while changing the trial version. Please review the log file.");
            }
        }

        /// <summary>
        /// Draws a rounded rectangle inside a hovered tile: four arcs of diameter 20 inset by 4
        /// pixels, joined clockwise from the top left. For a 230 by 200 tile the right-hand arcs
        /// start at x = 230 - 20 - 4 - 1 = 205 and the bottom arcs at y = 175.
        /// </summary>
        private void MakeGreenBorderOnHover(object sender, PaintEventArgs e, bool isHovered)
        {
            try
            {
                if (isHovered)
                {
                    var pic = (PictureBox)sender;

                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                    // The stroke width scales with the dialog while the inset and corner size stay
                    // in unscaled pixels.
                    var penWidth = 8.646f * _scaleFactor;
                    using (var pen = new Pen(ColorTranslator.FromHtml("#7bc245"), penWidth))
                    {
                        var lt = 4;
                        var ht = 20;
                        var path = new GraphicsPath();
                        path.AddArc(lt, lt, ht, ht, 180, 90);
                        path.AddArc(pic.Width - ht - lt - 1, lt, ht, ht, 270, 90);
                        path.AddArc(pic.Width - ht - lt - 1, pic.Height - ht - lt - 1, ht, ht, 0, 90);
                        path.AddArc(lt, pic.Height - ht - lt - 1, ht, ht, 90, 90);
                        path.CloseFigure();

                        e.Graphics.DrawPath(pen, path);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Records the hover, shows the hand cursor and invalidates the tile so its Paint handler
        /// redraws it with the border.
        /// </summary>
        private void EnableGreenBorder(PictureBox pictureBox, ref bool isHovered)
        {
            try
            {
                isHovered = true;

                Cursor = Cursors.Hand;

                pictureBox.Invalidate();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Clears the tile's Region and invalidates it, then clears the flag; Invalidate only
        /// queues the repaint, so the flag is already false when Paint runs.
        /// </summary>
        private void DisableGreenBorder(PictureBox pictureBox, ref bool isHovered)
        {
            try
            {
                pictureBox.Region = null;
                pictureBox.Invalidate();

                isHovered = false;

                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Rebuilds the ribbon after a mode change and brings the active workbook's import filter
        /// and database buttons into line with it. Without an active workbook only the database
        /// panel is disabled.
        /// </summary>
        private void ResetRibbon(SSLicenseInfo licenseInfo)
        {
            // This is needed to set Ribbon correctly on the designer
            Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();

            SSWorkbook objActiveSSWorkbook = Globals.SSAddIn.Application.ActiveWorkbook.GetActiveSSWorkbook();
            if (objActiveSSWorkbook != null)
            {
                // updates the import filter button group according to active workbook settings
                Globals.Ribbons.BrivaRelRibbon.SetImportFilterButtonCheckState(objActiveSSWorkbook.objPersistedDocSettings.IsUserPanelVisible);

                // sets the visability of the Import Filter for the active workbook
                objActiveSSWorkbook.SetImportFilterPanelVisability(objActiveSSWorkbook.objPersistedDocSettings.IsUserPanelVisible);

                // refresh the DataFilter panel to enabled save and refresh buttons
                var curSelectImportDataFilter = objActiveSSWorkbook.GetImportFilterControl();
                if (curSelectImportDataFilter != null)
                {
                    curSelectImportDataFilter.SetSaveRefreshEnabledState(true);
                }

                // set the state of the dbsetting buttons correctly. They are set to false
                // if no workbook is yet opened and the license is a designer one
                Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(true);

                // Designer mode is switched off in the active workbook only when the license info
                // carries a trial plan name and the chosen override is DataUser.
                if (licenseInfo.CurrentTrialPlan != "")
                {
                    if (licenseInfo.ApplicationModeOverride == SSApplicationMode.DataUser)
                    {
                        objActiveSSWorkbook.DisableDesignerMode();
                    }
                } 
            }
            else
            {
                Globals.Ribbons.BrivaRelRibbon.SetDbRelatedPanelEnabledState(false);
            }
        }

        #endregion

        #region Designer

        private IContainer components;
        private PictureBox picClose;
        private Label lblDaysLeft;
        private PictureBox picProgress;
        private PictureBox picProgressGreen;
        private PictureBox picPro;
        private PictureBox picPremium;
        private PictureBox picBasic;
        private PictureBox picEditor;
        private PictureBox picDesigner;
        private PictureBox lnkPricing;
        private PictureBox lnkRolesVideo;
        private Panel pnlPicProgressGreen;

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls at 96 DPI sizes; Load scales them afterwards, and the
        /// Gainsboro TransparencyKey makes pixels of that colour transparent, which gives the
        /// borderless window its shape from the background image.
        /// </summary>
        private void InitializeComponent()
        {
            picClose = new PictureBox();
            lblDaysLeft = new Label();
            picProgress = new PictureBox();
            picProgressGreen = new PictureBox();
            picPro = new PictureBox();
            picPremium = new PictureBox();
            picBasic = new PictureBox();
            picEditor = new PictureBox();
            picDesigner = new PictureBox();
            lnkPricing = new PictureBox();
            lnkRolesVideo = new PictureBox();
            pnlPicProgressGreen = new Panel();
            ((ISupportInitialize)picClose).BeginInit();
            ((ISupportInitialize)picProgress).BeginInit();
            ((ISupportInitialize)picProgressGreen).BeginInit();
            ((ISupportInitialize)picPro).BeginInit();
            ((ISupportInitialize)picPremium).BeginInit();
            ((ISupportInitialize)picBasic).BeginInit();
            ((ISupportInitialize)picEditor).BeginInit();
            ((ISupportInitialize)picDesigner).BeginInit();
            ((ISupportInitialize)lnkPricing).BeginInit();
            ((ISupportInitialize)lnkRolesVideo).BeginInit();
            pnlPicProgressGreen.SuspendLayout();
            SuspendLayout();
            // 
            // picClose
            // 
            picClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            picClose.BackColor = Color.Transparent;
            picClose.Location = new Point(760, 10);
            picClose.Name = "picClose";
            picClose.Size = new Size(30, 30);
            picClose.TabIndex = 0;
            picClose.TabStop = false;
            picClose.Click += picClose_Click;
            picClose.MouseEnter += picClose_MouseEnter;
            picClose.MouseLeave += picClose_MouseLeave;
            // 
            // lblDaysLeft
            // 
            lblDaysLeft.AutoSize = true;
            lblDaysLeft.BackColor = Color.FromArgb(255, 255, 255);
            lblDaysLeft.Font = new Font("Microsoft Sans Serif", 8.25F);
            lblDaysLeft.ForeColor = SystemColors.WindowFrame;
            lblDaysLeft.Location = new Point(40, 90);
            lblDaysLeft.Margin = new Padding(0, 0, 0, 0);
            lblDaysLeft.Name = "lblDaysLeft";
            lblDaysLeft.Padding = new Padding(0, 0, 0, 0);
            lblDaysLeft.Size = new Size(250, 20);
            lblDaysLeft.TabIndex = 1;
            lblDaysLeft.Text = "Days left";
            // 
            // picProgress
            // 
            picProgress.BackColor = Color.Transparent;
            picProgress.BackgroundImage = Resources.progress_bar;
            picProgress.BackgroundImageLayout = ImageLayout.Stretch;
            picProgress.Location = new Point(40, 115);
            picProgress.Margin = new Padding(0);
            picProgress.Name = "picProgress";
            picProgress.Size = new Size(300, 12);
            picProgress.SizeMode = PictureBoxSizeMode.StretchImage;
            picProgress.TabIndex = 2;
            picProgress.TabStop = false;
            // 
            // picProgressGreen
            // 
            picProgressGreen.BackColor = Color.Transparent;
            picProgressGreen.BackgroundImage = Resources.progress_bar_green;
            picProgressGreen.BackgroundImageLayout = ImageLayout.Stretch;
            picProgressGreen.Location = new Point(0, 0);
            picProgressGreen.Margin = new Padding(0);
            picProgressGreen.Name = "picProgressGreen";
            picProgressGreen.Size = new Size(300, 12);
            picProgressGreen.SizeMode = PictureBoxSizeMode.StretchImage;
            picProgressGreen.TabIndex = 3;
            picProgressGreen.TabStop = false;
            // 
            // picPro
            // 
            picPro.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            picPro.BackColor = Color.Transparent;
            picPro.Location = new Point(285, 160);
            picPro.Name = "picPro";
            picPro.Size = new Size(230, 200);
            picPro.TabIndex = 4;
            picPro.TabStop = false;
            picPro.Click += picPro_Click;
            picPro.Paint += picPro_Paint;
            picPro.MouseEnter += picPro_MouseEnter;
            picPro.MouseLeave += picPro_MouseLeave;
            // 
            // picPremium
            // 
            picPremium.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            picPremium.BackColor = Color.Transparent;
            picPremium.Location = new Point(530, 160);
            picPremium.Name = "picPremium";
            picPremium.Size = new Size(230, 200);
            picPremium.TabIndex = 5;
            picPremium.TabStop = false;
            picPremium.Click += picPremium_Click;
            picPremium.Paint += picPremium_Paint;
            picPremium.MouseEnter += picPremium_MouseEnter;
            picPremium.MouseLeave += picPremium_MouseLeave;
            // 
            // picBasic
            // 
            picBasic.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            picBasic.BackColor = Color.Transparent;
            picBasic.Location = new Point(40, 160);
            picBasic.Name = "picBasic";
            picBasic.Size = new Size(230, 200);
            picBasic.TabIndex = 6;
            picBasic.TabStop = false;
            picBasic.Click += picBasic_Click;
            picBasic.Paint += picBasic_Paint;
            picBasic.MouseEnter += picBasic_MouseEnter;
            picBasic.MouseLeave += picBasic_MouseLeave;
            // 
            // picEditor
            // 
            picEditor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            picEditor.BackColor = Color.Transparent;
            picEditor.Location = new Point(40, 400);
            picEditor.Name = "picEditor";
            picEditor.Size = new Size(350, 60);
            picEditor.TabIndex = 7;
            picEditor.TabStop = false;
            picEditor.Click += picEditor_Click;
            picEditor.Paint += picEditor_Paint;
            picEditor.MouseEnter += picEditor_MouseEnter;
            picEditor.MouseLeave += picEditor_MouseLeave;
            // 
            // picDesigner
            // 
            picDesigner.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            picDesigner.BackColor = Color.Transparent;
            picDesigner.Location = new Point(410, 400);
            picDesigner.Name = "picDesigner";
            picDesigner.Size = new Size(350, 60);
            picDesigner.TabIndex = 8;
            picDesigner.TabStop = false;
            picDesigner.Click += picDesigner_Click;
            picDesigner.Paint += picDesigner_Paint;
            picDesigner.MouseEnter += picDesigner_MouseEnter;
            picDesigner.MouseLeave += picDesigner_MouseLeave;
            // 
            // lnkPricing
            // 
            lnkPricing.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lnkPricing.BackColor = Color.Transparent;
            lnkPricing.Location = new Point(40, 480);
            lnkPricing.Name = "lnkPricing";
            lnkPricing.Size = new Size(150, 20);
            lnkPricing.TabIndex = 9;
            lnkPricing.TabStop = false;
            lnkPricing.Click += lnkPricing_Click;
            lnkPricing.MouseEnter += lnkPricing_MouseEnter;
            lnkPricing.MouseLeave += lnkPricing_MouseLeave;
            // 
            // lnkRolesVideo
            // 
            lnkRolesVideo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lnkRolesVideo.BackColor = Color.Transparent;
            lnkRolesVideo.Location = new Point(410, 480);
            lnkRolesVideo.Name = "lnkRolesVideo";
            lnkRolesVideo.Size = new Size(200, 20);
            lnkRolesVideo.TabIndex = 10;
            lnkRolesVideo.TabStop = false;
            lnkRolesVideo.Click += lnkRolesVideo_Click;
            lnkRolesVideo.MouseEnter += lnkRolesVideo_MouseEnter;
            lnkRolesVideo.MouseLeave += lnkRolesVideo_MouseLeave;
            // 
            // pnlPicProgressGreen
            // 
            pnlPicProgressGreen.BackColor = Color.Transparent;
            pnlPicProgressGreen.Controls.Add(picProgressGreen);
            pnlPicProgressGreen.Location = new Point(40, 115);
            pnlPicProgressGreen.Name = "pnlPicProgressGreen";
            pnlPicProgressGreen.Size = new Size(300, 12);
            pnlPicProgressGreen.TabIndex = 11;
            // 
            // dlgTrialInfo
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.Gainsboro;
            BackgroundImage = Resources.TrialInfoDialog_Basic;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new Size(800, 520);
            Controls.Add(picProgress);
            Controls.Add(pnlPicProgressGreen);
            Controls.Add(lnkRolesVideo);
            Controls.Add(lnkPricing);
            Controls.Add(picDesigner);
            Controls.Add(picEditor);
            Controls.Add(picBasic);
            Controls.Add(picPremium);
            Controls.Add(picPro);
            Controls.Add(picClose);
            Controls.Add(lblDaysLeft);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgTrialInfo";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Trial Info";
            TransparencyKey = Color.Gainsboro;
            Load += dlgTrialInfo_Load;
            KeyDown += dlgTrialInfo_KeyDown;
            ((ISupportInitialize)picClose).EndInit();
            ((ISupportInitialize)picProgress).EndInit();
            ((ISupportInitialize)picProgressGreen).EndInit();
            ((ISupportInitialize)picPro).EndInit();
            ((ISupportInitialize)picPremium).EndInit();
            ((ISupportInitialize)picBasic).EndInit();
            ((ISupportInitialize)picEditor).EndInit();
            ((ISupportInitialize)picDesigner).EndInit();
            ((ISupportInitialize)lnkPricing).EndInit();
            ((ISupportInitialize)lnkRolesVideo).EndInit();
            pnlPicProgressGreen.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
