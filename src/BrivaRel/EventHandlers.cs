namespace BrivaRel
{
    public delegate void OnAfterCheckCompletedEventHandler(object sender, OnAfterCheckCompletedEventArgs e);

    public delegate void OnFilterSelectionChangedEventHandler(object sender, OnFilterSelectionChangedEventArgs e);

    /// <summary>
    /// Returns a value, so with several subscribers only the last handler's result reaches the
    /// caller.
    /// </summary>
    public delegate bool OnHasUnsubmittedDataChangesEventHandler();

    public delegate void OnUserPanelWidthChangedEventHandler();
}
