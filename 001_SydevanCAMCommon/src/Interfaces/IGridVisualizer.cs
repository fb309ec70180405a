namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Meant  to be used for the raport/Bericht .Sydevan file creation
    /// </summary>
    public interface IGridVisualizer
    {
        /// <summary>
        /// Gives the collection to show in the report grid.
        /// </summary>
        object GetCollection();
    }
}
