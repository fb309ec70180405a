using System.Xml.Serialization;
using Sydevan.CAM.Common.Entities.Tooling;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any milling shape operation (currently used by Geo and Pocket types)
    /// </summary>
    public interface IMillToolBased : IToolBased
    {
        /// <summary>
        /// Void property returning the reference to the external registered tool that can mill this operation.
        /// </summary>
        [XmlIgnore]
        MillingTool ToolObject { get; }
    }
}
