namespace UI.Services
{
    /// <summary>
    /// The ribbon actions that MainWindow routes to the active tab (ImportAction, MachineAction, ...).
    /// </summary>
    public enum ActionButtons
    {
        None,
        New,
        Load,
        Save,
        SaveAs,
        SaveAll,
        SaveAllAs,
        Delete,
        Copy,
        Refresh,
        edit,
        GenerateComponents,
        CanShutdown,
    }
}
