namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// A setting that the user switches on or off without removing it.
    /// </summary>
    public interface ITogglableSettings
    {
        bool Enable { get; set; }
    }
}
