using System;
using Sydevan.CAM.Common.Entities;
using Serilog;

namespace Sydevan.CAM.Common.GlobalCounter;

/// <summary>
/// Static access point to the global program counter.
/// This class provides methods to initialize the counter and retrieve its current value.
/// It supports different counter sources (file, database, or API) as specified during initialization.
/// </summary>
public class GlobalCounter
{
    /// <summary>
    /// Lock object for thread-safe access to configuration.
    /// </summary>
    private static readonly object _configLock = new object();

    /// <summary>
    /// Holds the latest configuration passed to Initialize and is read only once, when the counter
    /// source is first created.
    /// </summary>
    private static CounterConfiguration? _configuration = null;

    /// <summary>
    /// Lazy-initialized counter source.
    /// </summary>
    private static readonly Lazy<ICounterSource> _lazyCounterSource = new Lazy<ICounterSource>(() =>
    {
        // Runs on the first GetNumber call; calling GetNumber before Initialize throws here.
        if (_configuration == null)
        {
            throw new System.InvalidOperationException("GlobalCounter has not been initialized with a configuration. Call Initialize() first.");
        }
        
        // The source is built once; Lazy keeps the result, so calling Initialize again afterwards
        // does not change which source is used.
        return new CachedCounterSource(CounterSourceFactory.CreateCounterSource(_configuration));
    });
    
    /// <summary>
    /// Initializes the GlobalCounter with the specified configuration.
    /// </summary>
    /// <param name="configuration">The counter configuration.</param>
    public static void Initialize(CounterConfiguration configuration)
    {
        // A null configuration is rejected before the lock so the stored configuration is never
        // cleared.
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        lock (_configLock)
        {
            // Update configuration
            _configuration = configuration;
            
            // Log the initialization
            Log.Information("GlobalCounter initialized with source type: {SourceType}", configuration.SourceType);
        }
    }

    /// <summary>
    /// Retrieves the current global counter value.
    /// </summary>
    /// <returns>The current counter value.</returns>
    public static int GetNumber()
    {
        // The first call creates the source from the configuration current at that moment; every
        // later call reuses the same source.
        return _lazyCounterSource.Value.GetNumber();
    }
}
