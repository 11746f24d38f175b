namespace BrivaRel.Services.GlobalEvents
{
    /// <summary>
    /// When several callbacks are combined, only the last one's bool is returned.
    /// </summary>
    internal delegate bool Callback(CallbackData data);
    internal delegate HookResult Subscribe(Callback callbck);
}
