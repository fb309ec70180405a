namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Convert POCO file into new format
    /// </summary>
    public interface IConverter
    {
        /// <summary>
        /// One form reads from a path, the other converts a file already loaded.
        /// </summary>
        IConvertFile Convert(string path);
        IConvertFile Convert(IConvertFile path);
    }
}
