using Sydevan.CAM.Common.Entities.Tooling;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any operation that is machined with a tool of the tool registry.
    /// </summary>
    public interface IToolBased
    {
        /// <summary>
        /// Identifier (name) of the tool in the tool registry.
        /// </summary>
        string ToolId { get; set; }

        /// <summary>
        /// Takes the tool for this operation; false when the tool does not fit it.
        /// </summary>
        bool AssignTool(Tool tool);
    }
}
