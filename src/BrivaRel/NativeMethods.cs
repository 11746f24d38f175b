using System;
using System.Runtime.InteropServices;

namespace BrivaRel
{
    /// <summary>
    /// The user32 calls of the add-in: the window-event hook that lets the intro dialogs follow
    /// Excel's window, and the active window lookup.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// idChild value of an event raised for the window itself, not for one of its children.
        /// </summary>
        public const long SWEH_CHILDID_SELF = 0;

        public enum SWEH_Events : uint
        {
            EVENT_SYSTEM_FOREGROUND = 0x0003,
            EVENT_OBJECT_LOCATIONCHANGE = 0x800B
        }

        public enum SWEH_ObjectId : long
        {
            OBJID_WINDOW = 0x00000000
        }

        /// <summary>
        /// WINEVENT_OUTOFCONTEXT: the callback runs in this process, on the thread that set the
        /// hook.
        /// </summary>
        private const uint WINEVENT_OUTOFCONTEXT = 0x0000;

        public delegate void WinEventDelegate(IntPtr hWinEventHook, SWEH_Events eventType, IntPtr hWnd, SWEH_ObjectId idObject, long idChild, uint dwEventThread, uint dwmsEventTime);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(SWEH_Events eventMin, SWEH_Events eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Hooks one event type for the given process and thread.
        /// </summary>
        public static IntPtr WinEventHookOne(SWEH_Events eventType, WinEventDelegate eventDelegate, uint idProcess, uint idThread)
        {
            return SetWinEventHook(eventType, eventType, IntPtr.Zero, eventDelegate, idProcess, idThread, WINEVENT_OUTOFCONTEXT);
        }

        public static bool WinEventUnhook(IntPtr hWinEventHook)
        {
            return UnhookWinEvent(hWinEventHook);
        }

        /// <summary>
        /// The thread that created the window.
        /// </summary>
        public static uint GetWindowThread(IntPtr hWnd)
        {
            uint processId;
            return GetWindowThreadProcessId(hWnd, out processId);
        }
    }
}
