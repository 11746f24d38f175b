using System.Drawing;
using System.Runtime.InteropServices;

namespace BrivaRel.Services.GlobalEvents.WinApi
{
    #region Structs

    #region Mouse

    #region MouseStruct

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms644970(v=vs.85).aspx
    /// POINT		The x- and y-coordinates of the cursor, in per-monitor-aware screen coordinates.
    /// mouseData	If the message is WM_MOUSEWHEEL, the high-order word of this member is the wheel delta.
    ///              The low-order word is reserved. A positive value indicates that the wheel was rotated
    ///              forward, away from the user ; a negative value indicates that the wheel was rotated backward,
    ///              toward the user.One wheel click is defined as WHEEL_DELTA, which is 120.
    ///              If the message is WM_XBUTTONDOWN, WM_XBUTTONUP, WM_XBUTTONDBLCLK, WM_NCXBUTTONDOWN,
    ///              WM_NCXBUTTONUP, or WM_NCXBUTTONDBLCLK, the high - order word specifies which X button was
    ///              pressed or released, and the low - order word is reserved. This value can be one or more of
    ///              the following values. Otherwise, mouseData is not used.
    /// flags		Event-injected flag. An application can use the following value to test the mouse flags.
    /// time		The time stamp for the event, in milliseconds. If this parameter is 0, the system will provide
    ///              its own time stamp.
    /// dwExtraInfo	An additional value associated with the mouse event. An application calls GetMessageExtraInfo
    ///              to obtain this extra information.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct MouseStruct
    {
        /// <summary>
        /// Specifies x- and y-coordinates of the cursor.
        /// </summary>
        [FieldOffset(0)]
        public Point Point;

        /// <summary>
        /// If the message is WM_MOUSEWHEEL, the high-order word of this member is the wheel delta. The low-order word is reserved.
        /// A positive value indicates that the wheel was rotated forward, away from the user; a negative value indicates that the
        /// wheel was rotated backward, toward the user. One wheel click is defined as WHEEL_DELTA, which is 120
        /// If the message is WM_XBUTTONDOWN, WM_XBUTTONUP, WM_XBUTTONDBLCLK, WM_NCXBUTTONDOWN, WM_NCXBUTTONUP,
        /// or WM_NCXBUTTONDBLCLK, the high-order word specifies which X button was pressed or released,
        /// and the low-order word is reserved. This value can be one or more of the following values. Otherwise, mouseData is not used.
        /// </summary>
        [FieldOffset(10)]
        public short MouseData;

        /// <summary>
        /// The time stamp for the event, in milliseconds. If this parameter is 0, the system will provide its own time stamp.
        /// </summary>
        [FieldOffset(16)]
        public int Timestamp;
    }
    #endregion

}

#endregion

#endregion

#region Messages
namespace BrivaRel.Services.GlobalEvents.WinApi
{
    internal static class Messages
    {
        /// <summary>
        /// These are the Win32 message ids the low-level mouse hook receives as wParam.
        /// </summary>
        public const int WM_MOUSEMOVE = 0x200;
        /// <summary>
        /// For each button, the down, up and double-click ids differ by one: left is 0x201, 0x202
        /// and 0x203.
        /// </summary>
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_RBUTTONDOWN = 0x204;
        public const int WM_MBUTTONDOWN = 0x207;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_RBUTTONUP = 0x205;
        public const int WM_MBUTTONUP = 0x208;
        public const int WM_LBUTTONDBLCLK = 0x203;
        public const int WM_RBUTTONDBLCLK = 0x206;
        public const int WM_MBUTTONDBLCLK = 0x209;
        /// <summary>
        /// The wheel delta sits in the high word of mouseData. MouseStruct.MouseData reads it at
        /// byte offset 10, so 0x00780000 gives 120.
        /// </summary>
        public const int WM_MOUSEWHEEL = 0x020A;
        /// <summary>
        /// For X buttons the high word of mouseData is 1 for XBUTTON1 and 2 for XBUTTON2.
        /// </summary>
        public const int WM_XBUTTONDOWN = 0x020B;
        public const int WM_XBUTTONUP = 0x20C;
        public const int WM_XBUTTONDBLCLK = 0x20D;
        /// <summary>
        /// This is the horizontal wheel. A positive delta means a tilt to the right.
        /// </summary>
        public const int WM_MOUSEHWHEEL = 0x20E;
    }
}
#endregion
