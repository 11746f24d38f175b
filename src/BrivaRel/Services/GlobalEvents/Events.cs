using System;
using System.Windows.Forms;

namespace BrivaRel.Services.GlobalEvents
{
    using System;

    /// <summary>
    /// Any delegate passed to SetWindowsHookEx must stay referenced while the hook is installed, or
    /// the GC may collect it under native code.
    /// </summary>
    public delegate IntPtr HookProcedure(int nCode, IntPtr wParam, IntPtr lParam);
}
