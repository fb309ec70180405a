namespace Sydevan.CAM.Common.GlobalCounter;

/// <summary>
/// Interface for global counter sources.
/// This interface defines the methods that any counter source implementation must provide.
/// </summary>
public interface ICounterSource
{
    /// <summary>
    /// Retrieves the current value of the global counter.
    /// </summary>
    /// <returns>The current counter value.</returns>
    int GetNumber();
}
