using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// A header of an exported file whose text is replaced by the user's own.
    /// </summary>
    public interface IReplaceableHeader
    {
        /// <summary>
        /// The kind of header, e.g. "FILE HEADER" or "PART HEADER".
        /// </summary>
        string FileType { get; }

        /// <summary>
        /// Where the header stands in the file.
        /// </summary>
        Sections Section { get; }

        /// <summary>
        /// The text written in place of the default header.
        /// </summary>
        string Replacement { get; set; }
    }
}
