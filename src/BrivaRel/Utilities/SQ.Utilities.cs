/*
 * Extension methods that move a WinForms control by assigning it a new Point, either shifting it
 * by an offset or setting one or both coordinates while keeping the other. ScalingUtilities uses
 * LocationSetX and LocationSetY to line up dialog buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel.Utilities
{
    //Class containing control extension methods.
    public static class ControlExtensions
    {
        //These are very simple, but are used to do more streamlined control placements.
        public static void LocationAddY(this System.Windows.Forms.Control control, int y)
        {
            // Location returns a copy of the Point struct, so the whole Point must be replaced for
            // the control to move.
            control.Location = new Point(control.Location.X, control.Location.Y + y);
        }

        /// <summary>
        /// A negative x moves the control left.
        /// </summary>
        public static void LocationAddX(this System.Windows.Forms.Control control, int x)
        {
            control.Location = new Point(control.Location.X + x, control.Location.Y);
        }

        public static void LocationSetY(this System.Windows.Forms.Control control, int y)
        {
            control.Location = new Point(control.Location.X, y);
        }

        public static void LocationSetX(this System.Windows.Forms.Control control, int x)
        {
            control.Location = new Point(x, control.Location.Y);
        }

        public static void LocationSetXY(this System.Windows.Forms.Control control, int x,int y)
        {
            control.Location = new Point(x,y);
        }
    }
}
