using System.Xml.Serialization;
using Sydevan.CAM.Common.Entities.Tooling;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any drill operation (hole) 
    /// </summary>
    public interface IDrillToolBased : IToolBased
    {
        /// <summary>
        /// A drill is sized by radius, not diameter.
        /// </summary>
        double Radius { get; set; }

        /// <summary>
        /// Left out of XML so the tool is looked up by ToolId and not written with the operation.
        /// </summary>
        [XmlIgnore]
        DrillTool ToolObject { get; }

    }
}
