using System;
using Sydevan.CAM.Common.Entities;
using Serilog;

namespace Sydevan.CAM.Common.GlobalCounter;

/// <summary>
/// A decorator for counter sources that serializes reads and logs each value read.
/// This class implements the ICounterSource interface around another counter source.
/// </summary>
public class CachedCounterSource : ICounterSource
{
    private readonly ICounterSource _innerSource;
    private readonly object _cacheLock = new object();
    
    /// <summary>
    /// Initializes a new instance of the CachedCounterSource class.
    /// </summary>
    /// <param name="innerSource">The inner counter source to wrap.</param>
    public CachedCounterSource(ICounterSource innerSource)
    {
        _innerSource = innerSource ?? throw new ArgumentNullException(nameof(innerSource));
    }
    
    /// <summary>
    /// Retrieves the current global counter value from the inner source.
    /// </summary>
    /// <returns>The current counter value.</returns>
    public int GetNumber()
    {
        // The lock allows only one inner read at a time, so concurrent callers cannot interleave
        // calls to a file, database or API source.
        lock (_cacheLock)
        {
            // Get the fresh value from the inner source
            var freshValue = _innerSource.GetNumber();
            
            // Log the update
            Log.Debug($"Updated cached counter value: {freshValue}");
            
            // No value is kept between calls; every call reaches the inner source.
            return freshValue;
        }
    }
}
