namespace UI.infoFiles
{
    /// <summary>
    /// A template file shown as a card in an OverviewControl (import template, machine, post, strategy):
    /// validated and saved by AddNewExportEntity, saved and deleted from the card.
    /// </summary>
    public interface IInfoFile
    {
        string Path { get; }
        string Name { get; }
        bool Save();
        bool Delete();
        bool Validate();
        object GetContext();
    }
}
