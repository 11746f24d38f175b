namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// In the order of the "when is the script executed" list of the scripts dialog.
    /// </summary>
    public enum DataProcessingScriptType : int
    {
        PreDataPull,
        USER_EXECUTABLE,
        PreSaveScript
    }
}
