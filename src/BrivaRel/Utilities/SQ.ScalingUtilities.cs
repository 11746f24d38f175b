using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace BrivaRel.Utilities

{
    //Class used to simplify form scaling to different DPI monitors.
    static class ScalingUtilities
    {
        //This works from the right edge. It scales buttons by auto-sizing the button with the longest text and giving all other buttons its size.
        //So if the smallest button is small, say "1234", and the biggest is "12345", the smallest will appear to inflate.
        //Buttons are then adjusted accordingly.
        public static Size ScaleDialogButtons(Control containerControl, params Control[] buttons)
        {
            // Ties keep argument order, so the button listed earlier wins.
            var oldbtnsize = buttons.OrderByDescending(x => x.Text.Length).FirstOrDefault();
            var oldwidth = oldbtnsize.Width;
            var oldheight = oldbtnsize.Height;


            // Auto-sizing grows the button to fit its text. The returned difference is that
            // growth.
            oldbtnsize.AutoSize = true;
            var diffx = oldbtnsize.Width - oldwidth;
            var diffy = oldbtnsize.Height - oldheight;
            var cnt = 0;
            // Rightmost button first, so buttons keep their left-to-right order.
            foreach (var b in buttons.OrderByDescending(x => x.Location.X))
            {
                b.Margin = new Padding(0);
                b.LocationSetY(containerControl.Height - oldbtnsize.Size.Height - 5);
                if (b!= oldbtnsize)
                    b.Size = oldbtnsize.Size;
                // E.g. width 400, button 90: cnt 0 gives X 305, cnt 1 gives 207.
                b.LocationSetX(containerControl.Width - 5 - 8*cnt - oldbtnsize.Size.Width * (cnt+1));//5 is padding from right edge, 8 is the space between buttons.
                cnt++;
            }
            return new Size(diffx, diffy);


        }

        //Helper methods to get width of buttons.
        public static int GetMaxWidth(params Control[] controls)
        {
            return controls.Max(x => x.Width + x.Location.X);
        }

        public static int GetRightEdgeWidth(Control containerControl, Control control)
        {
            // Half the width-minus-client difference is taken as one side's border.
            return containerControl.Width - ( containerControl.Width - containerControl.ClientSize.Width) / 2 - control.Location.X - control.Width;
        }

        //Largest scale factor up to scaleFactor at which the form still fits on the screen it is on.
        public static float GetMaxScaleFactor(Form form, float scaleFactor)
        {
            var workingArea = Screen.FromControl(form).WorkingArea;
            var maxFactor = System.Math.Min((float)workingArea.Width / form.Width, (float)workingArea.Height / form.Height);
            return System.Math.Min(scaleFactor, maxFactor);
        }

        //Moves the form up (not above the screen's top) so that its bottom edge is on the screen.
        public static void AdjustTopToFit(Form form)
        {
            var workingArea = Screen.FromControl(form).WorkingArea;
            if (form.Bottom > workingArea.Bottom)
                form.Top = System.Math.Max(workingArea.Top, workingArea.Bottom - form.Height);
        }
    }
}
