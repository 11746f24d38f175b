using System;
using Microsoft.Win32.SafeHandles;
using BrivaRel.Services.GlobalEvents.WinApi;

namespace BrivaRel.Services.GlobalEvents
{
    /// <summary>
    /// The wParam (message id) and lParam (pointer to the MouseStruct) a hook procedure receives.
    /// </summary>
    internal struct CallbackData
    {
        public CallbackData(IntPtr lParam, IntPtr wParam)
        {
            LParam = lParam;
            WParam = wParam;
        }

        public IntPtr LParam { get; }
        public IntPtr WParam { get; }
    }

    /// <summary>
    /// The handle SetWindowsHookEx returns; releasing it removes the hook.
    /// </summary>
    internal class HookProcedureHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public HookProcedureHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return HookNativeMethods.UnhookWindowsHookEx(handle) != 0;
        }
    }

    /// <summary>
    /// An installed hook: its handle and the procedure, which is kept referenced here for as long
    /// as the hook is installed. Dispose removes the hook.
    /// </summary>
    internal class HookResult : IDisposable
    {
        public HookResult(HookProcedureHandle handle, HookProcedure procedure)
        {
            Handle = handle;
            Procedure = procedure;
        }

        public HookProcedureHandle Handle { get; }
        public HookProcedure Procedure { get; }

        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
