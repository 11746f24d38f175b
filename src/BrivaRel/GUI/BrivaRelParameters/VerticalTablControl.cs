/*
 * A tab control that draws its own tabs in a strip down the left side. The constructor turns on
 * user painting and fixes the tab size and the left alignment. OnPaint then draws the whole
 * control into an off-screen bitmap and copies that to the screen in a single draw. The selected
 * tab gets a gradient fill, a border and a small pointer shape, while the other tabs get a flat
 * grey fill and dim grey text. Errors in either step are logged and shown as a warning instead of
 * being thrown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BrivaRel.GUI.BrivaRelParameters
{
    class VerticalTablControl : System.Windows.Forms.TabControl
    {

        public VerticalTablControl()
        {
            try
            {
                // UserPaint together with AllPaintingInWmPaint stops the system from drawing the
                // tabs and erasing the background, so OnPaint below does all of the drawing.
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
                // Fixed mode gives every tab the ItemSize below. OnPaint takes ItemSize.Height
                // (25) as the width of the tab strip.
                SizeMode = TabSizeMode.Fixed;
                ItemSize = new Size(50, 25);
                Alignment = TabAlignment.Left;
                SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // A failure while setting these properties is logged under the method name and
                // shown as a warning, so the control is still created.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There were errors in ssteting parameters for Tab Control.");
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // The borders use the same grey (191) as the divider lines, and backColor (228)
                // matches the fill of the unselected tabs and the end of the selected tab's
                // gradient.
                Color borders = Color.FromArgb(191, 191, 191);
                Color backColor = Color.FromArgb(228, 228, 228);
                Color backColorSelected = SystemColors.Control;
                // All drawing goes to this bitmap, which is the size of the control. The screen
                // gets the finished image at once from the DrawImage call near the end.
                using (Bitmap mapTemp = new Bitmap(Width, Height))
                using (Graphics graph = Graphics.FromImage(mapTemp))
                {

                // The page colour is not changed while DesignMode is true. The null check covers a
                // control with no tabs.
                if (!DesignMode && SelectedTab != null)
                {
                    SelectedTab.BackColor = backColorSelected;
                }
                graph.Clear(SystemColors.Control);
                // The strip is ItemSize.Height + 5 pixels wide; with the height of 25 set in the
                // constructor, that is 30 pixels across the full height of the control.
                graph.FillRectangle(new SolidBrush(backColor), new Rectangle(0, 0, (ItemSize.Height + 5), Height)); //tabs background
                // The divider runs to y = 1000 rather than to Height. Anything past the bitmap's
                // edge is clipped.
                graph.DrawLine(new Pen(borders), new Point((ItemSize.Height + 5), 0), new Point((ItemSize.Height + 5), 1000)); //tabs spacer bottom
                graph.DrawLine(new Pen(borders), new Point(0, 0), new Point(this.Width + 1, 0)); //top spacer
                graph.DrawLine(new Pen(borders), new Point(0, this.Size.Height - 1), new Point(this.Width + 1, this.Size.Height - 1)); //bottom spacer
                graph.DrawLine(new Pen(borders), new Point(0, 0), new Point(0, this.Size.Height)); //left spacer
                graph.DrawLine(new Pen(borders), new Point(this.Width - 1, 0), new Point(this.Width - 1, this.Size.Height)); //right spacer

                // Each tab is drawn in turn. Only the tab at SelectedIndex takes the highlighted
                // branch.
                for (int i = 0; i <= TabCount - 1; i++)
                {
                    if (i == SelectedIndex)
                    {

                        // The tab rectangle is moved 2 pixels up and left, made 3 wider and 2
                        // shorter. For example, a tab rect at (2, 2) of size 25x50 gives a 28x48
                        // rectangle at (0, 0).
                        Rectangle mainSelected = new Rectangle(
                            new Point(GetTabRect(i).Location.X - 2, GetTabRect(i).Location.Y - 2),
                            new Size(GetTabRect(i).Width + 3, GetTabRect(i).Height - 2));

                        // At an angle of 90 the gradient runs from top to bottom. The black
                        // colours given to the brush are replaced by this three-stop blend, from
                        // near white to the strip's grey.
                        ColorBlend shadingSelected = new ColorBlend();
                        shadingSelected.Colors = new Color[3] { Color.FromArgb(250, 250, 250), Color.FromArgb(240, 240, 240), Color.FromArgb(228, 228, 228) };
                        shadingSelected.Positions = new float[3] { 0, 0.5f, 1 };

                        LinearGradientBrush brush = new LinearGradientBrush(mainSelected, Color.Black, Color.Black, 90);                        
                        brush.InterpolationColors = shadingSelected;

                        graph.FillRectangle(brush, mainSelected);
                        graph.DrawRectangle(new Pen(Color.FromArgb(137, 140, 149)), mainSelected);

                        //arrow
                        graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;                        
                        // The pointer's points sit at x = ItemSize.Height - 2 and + 3, that is 23
                        // and 28 for a height of 25, and at 2, 23 and 27 pixels below the tab's
                        // top. It is filled with the Control colour, the same colour the selected
                        // page is given.
                        Point[] arrow = new Point[3];
                        arrow[0] = new Point(ItemSize.Height - 2, GetTabRect(i).Location.Y + 2);
                        arrow[1] = new Point(ItemSize.Height + 3, GetTabRect(i).Location.Y + 23);
                        arrow[2] = new Point(ItemSize.Height + 3, GetTabRect(i).Location.Y + 27);

                        graph.FillPolygon(SystemBrushes.Control, arrow);
                        graph.DrawPolygon(new Pen(Color.FromArgb(137, 140, 149)), arrow);

                        // With an ImageList, the icon is drawn at the left and the text is
                        // left-aligned after two spaces. An ImageIndex that is not a valid index
                        // into the list, such as -1, makes the Images indexer throw, so the catch
                        // draws centred text instead.
                        if (ImageList != null)
                        {
                            try
                            {
                                graph.DrawImage(ImageList.Images[TabPages[i].ImageIndex],
                                    new Point(mainSelected.Location.X + 3, mainSelected.Location.Y + 1));
                                graph.DrawString("  " + TabPages[i].Text, this.Font, Brushes.Black, mainSelected, new StringFormat()
                                {
                                    LineAlignment = StringAlignment.Center,
                                    Alignment = StringAlignment.Near,
                                    FormatFlags = StringFormatFlags.LineLimit
                                });
                            }
                            catch (System.Exception) //to draw just text if image is empty
                            {
                                graph.DrawString(TabPages[i].Text, new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Regular), Brushes.Black, mainSelected,
                                    new StringFormat()
                                    {
                                        LineAlignment = StringAlignment.Center,
                                        Alignment = StringAlignment.Center,
                                        FormatFlags = StringFormatFlags.LineLimit
                                    });
                            }
                        }
                        else
                        {
                            graph.DrawString(TabPages[i].Text, new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Regular), Brushes.Black, mainSelected, new StringFormat()
                            {
                                LineAlignment = StringAlignment.Center,
                                Alignment = StringAlignment.Center,
                                FormatFlags = StringFormatFlags.LineLimit
                            });
                        }

                        //selected tab spacers
                        graph.DrawLine(new Pen(Color.FromArgb(244, 244, 244)), new Point(mainSelected.Location.X - 3, mainSelected.Location.Y - 2), new Point(mainSelected.Location.X, mainSelected.Location.Y));
                        graph.DrawLine(new Pen(Color.FromArgb(195, 195, 195)), new Point(mainSelected.Location.X - 3, mainSelected.Bottom - 2), new Point(mainSelected.Location.X, mainSelected.Bottom));
                    }
                    else
                    {
                        // Unselected tabs use the same rectangle offsets as the selected one, but
                        // get a flat fill, one line on the right edge and DimGray text.
                        Rectangle main = new Rectangle(
                            new Point(GetTabRect(i).Location.X - 2, GetTabRect(i).Location.Y - 2),
                            new Size(GetTabRect(i).Width + 3, GetTabRect(i).Height - 2));

                        graph.FillRectangle(new SolidBrush(Color.FromArgb(228, 228, 228)), main);
                        graph.DrawLine(new Pen(Color.FromArgb(191, 191, 191)), new Point(main.Right, main.Top), new Point(main.Right, main.Bottom));

                        if (ImageList != null)
                        {
                            try
                            {
                                graph.DrawImage(ImageList.Images[TabPages[i].ImageIndex],
                                    new Point(main.Location.X + 3, main.Location.Y + 1));
                                graph.DrawString("  " + TabPages[i].Text, this.Font, Brushes.DimGray, main, new StringFormat()
                                {
                                    LineAlignment = StringAlignment.Center,
                                    Alignment = StringAlignment.Near,
                                    FormatFlags = StringFormatFlags.LineLimit
                                });

                            }
                            catch (Exception) //to draw just text if image is empty
                            {
                                graph.DrawString(TabPages[i].Text, this.Font, Brushes.DimGray, main, new StringFormat()
                                {
                                    LineAlignment = StringAlignment.Center,
                                    Alignment = StringAlignment.Center,
                                    FormatFlags = StringFormatFlags.LineLimit
                                });

                            }

                        }
                        else
                        {

                            graph.DrawString(TabPages[i].Text, this.Font, Brushes.DimGray, main, new StringFormat()
                            {
                                LineAlignment = StringAlignment.Center,
                                Alignment = StringAlignment.Center,
                                FormatFlags = StringFormatFlags.LineLimit
                            });

                        }
                    }
                }

                // This copies the finished frame to the control's surface at its top-left corner.
                e.Graphics.DrawImage(mapTemp, new Point(0, 0));

                graph.Dispose();
                mapTemp.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure while drawing is logged under the method name and shown as a warning
                // instead of leaving OnPaint as an exception.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("There were errors in ssteting parameters for Tab Control.");
            }
        }
    }
}
