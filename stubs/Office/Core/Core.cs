// Stand-in for the host's shared object library (Microsoft.Office.Core), which can't be had here:
// the enums the add-in uses.
namespace Microsoft.Office.Core
{
    public enum MsoCTPDockPosition { msoCTPDockPositionLeft = 0, msoCTPDockPositionRight = 2 }
    public enum MsoShapeType { msoTextBox = 17 }
    public enum MsoTextOrientation { msoTextOrientationHorizontal = 1 }
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}
