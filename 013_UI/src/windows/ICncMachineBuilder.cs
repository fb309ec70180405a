namespace UI.windows
{
    /// <summary>
    /// The editor control that MachineTab shows for the selected machine (CncGuillotine or CncTs); see
    /// CncMachineBuilderExtension for how one is made and reused.
    /// </summary>
    public interface ICncMachineBuilder
    {
        /// <summary>The export type of the machine being edited; null when none is set.</summary>
        string GetExportType();
    }

    /// <summary>
    /// A machine editor for one kind of machine info.
    /// </summary>
    public interface ICncMachineBuilder<T> : ICncMachineBuilder where T : InfoMachine
    {
        void SetCurrentMachine(T info);
    }
}
