namespace Sydevan.CAM.Utilities.IO
{
    /// <summary>
    /// An object of a class family that is written to JSON with the name of its concrete class,
    /// so that it can be read back as that class.
    /// </summary>
    public interface ITypeDiscriminator
    {
        /// <summary>
        /// The name of the concrete class.
        /// </summary>
        string Type { get; }
    }
}
