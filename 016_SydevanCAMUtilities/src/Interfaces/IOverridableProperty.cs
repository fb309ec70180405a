namespace Sydevan.CAM.Utilities.Interfaces
{
    /// <summary>
    /// A value that can be replaced by one written as text (for example from a template or a CAM note).
    /// </summary>
    public interface IOverridableProperty
    {
        /// <summary>
        /// Replaces the value with the one the text gives; false when the text is not usable.
        /// </summary>
        bool SetFromString(string value);
    }
}
