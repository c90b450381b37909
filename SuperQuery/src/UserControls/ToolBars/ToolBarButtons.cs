namespace SuperQuery.UserControls.ToolBars
{
    /// <summary>
    /// The toolbar buttons a query tab acts on.
    /// </summary>
    public enum ToolBarButtons
    {
        RunAll,
        RunSelected,
        Stop,
        AddDatabase,
        RemoveDataBase,
        SelectAll,
        SelectFailures,
        SelectSuccesses,
        InvertSelection
    }
}
