namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// A file loaded by an <see cref="IConverter"/> and converted into another format.
    /// </summary>
    public interface IConvertFile
    {
    }
}
