namespace BrivaRel.Services.GlobalEvents.WinApi
{
    using System;
    using System.Runtime.InteropServices;

    internal static class HookNativeMethods
    {
        /// <summary>
        /// Hook procedures should pass every event on through this, so that other hooks in the
        /// chain still receive it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why installing the hook failed.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        internal static extern HookProcedureHandle SetWindowsHookEx(int idHook, HookProcedure lpfn, IntPtr hMod, int dwThreadId);

        /// <summary>
        /// Returns zero on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        internal static extern int UnhookWindowsHookEx(IntPtr idHook);
    }
}
