namespace BrivaRel.Services.GlobalEvents.WinApi
{
    internal static class HookIds
    {
        /// <summary>
        /// The low-level mouse hook runs on the installing thread, and that thread must pump
        /// messages or mouse input stalls.
        /// </summary>
        internal const int WH_MOUSE_LL = 14;
    }
}
