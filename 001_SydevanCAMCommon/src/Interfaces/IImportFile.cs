using System.IO;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Import the POCO file into memory
    /// </summary>
    public interface IImportFile
    {
        /// <summary>
        /// Read returns the import object; Populate returns whether filling it from the source
        /// worked.
        /// </summary>
        IImportFile Read(string path);
        IImportFile Read(Stream stream);
        bool Populate(string path);
        bool Populate(Stream stream);
    }
}
