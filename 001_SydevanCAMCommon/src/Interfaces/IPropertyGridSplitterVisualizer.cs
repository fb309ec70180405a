namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// A member object that the split property grid shows in its own section, when it decides so.
    /// </summary>
    public interface IPropertyGridSplitterVisualizer
    {
        /// <summary>
        /// Whether the section is shown under the given parent.
        /// </summary>
        bool ShouldVisualize(object parent, object[] args = null);
    }
}
