using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// Serialization Settings for Sydevan.CAM Operations
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SerializeSettings
    {
        /// <summary>
        /// Encoding of the text to be Serialized
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.Default;

        /// <summary>
        /// type of line break to be used while serialization
        /// </summary>
        public LineBreak LineBreak { get; set; }

        public bool IsNesting { get; set; }
    }
}
