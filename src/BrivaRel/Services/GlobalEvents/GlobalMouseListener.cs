using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrivaRel.Services.GlobalEvents.WinApi;

namespace BrivaRel.Services.GlobalEvents
{
    /// <summary>
    /// Installs a low-level mouse hook (WH_MOUSE_LL) for the whole system and raises
    /// GlobalMouseClick when a mouse button is released anywhere. Dispose removes the hook.
    /// </summary>
    internal class GlobalMouseListener : IDisposable
    {
        private readonly HookResult _hookResult;

        public event MouseEventHandler GlobalMouseClick;

        public GlobalMouseListener()
        {
            _hookResult = HookGlobalMouse(Callback);
        }

        private bool Callback(CallbackData data)
        {
            MouseButtons button;
            switch (data.WParam.ToInt32())
            {
                case Messages.WM_LBUTTONUP: button = MouseButtons.Left; break;
                case Messages.WM_RBUTTONUP: button = MouseButtons.Right; break;
                case Messages.WM_MBUTTONUP: button = MouseButtons.Middle; break;
                default: return true;
            }
            MouseStruct mouse = (MouseStruct)Marshal.PtrToStructure(data.LParam, typeof(MouseStruct));
            GlobalMouseClick?.Invoke(this, new MouseEventArgs(button, 1, mouse.Point.X, mouse.Point.Y, 0));
            return true;
        }

        private static HookResult HookGlobalMouse(Callback callback)
        {
            HookProcedure procedure = (nCode, wParam, lParam) =>
            {
                if (nCode == 0)
                    callback(new CallbackData(lParam, wParam));
                return HookNativeMethods.CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
            };
            HookProcedureHandle handle = HookNativeMethods.SetWindowsHookEx(HookIds.WH_MOUSE_LL, procedure, Process.GetCurrentProcess().MainModule.BaseAddress, 0);
            if (handle.IsInvalid)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return new HookResult(handle, procedure);
        }

        public void Dispose()
        {
            _hookResult.Dispose();
        }
    }
}
