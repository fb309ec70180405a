namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// An object shown in a property grid that decides itself which of its members are shown.
    /// </summary>
    public interface IPropertyGridVisualizer
    {
        /// <summary>
        /// Whether the object is shown at all under the given parent.
        /// </summary>
        bool ShouldVisualize(object parent, object[] args = null);

        /// <summary>
        /// The grid filter (criteria on [Path]) that selects the members shown under the given
        /// parent; null shows every member.
        /// </summary>
        string Filter(object parent, object[] args = null);

        /// <summary>
        /// Whether the grid groups the members by category.
        /// </summary>
        bool ShowCategories();
    }
}
