namespace Sydevan.Common.interfaces
{
    /// <summary>
    /// An object that gives a full copy of itself, typed.
    /// </summary>
    public interface ICloneableTyped<T>
    {
        T DeepCloneTyped();
    }
}
