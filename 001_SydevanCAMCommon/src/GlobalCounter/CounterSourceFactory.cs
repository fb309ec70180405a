/*
 * Builds the ICounterSource matching a counter configuration's SourceType: a file,
 * stored-procedure or API source. Each source gets its own settings from the configuration plus
 * the shared FailOnBadRead flag. A null configuration throws before any source is chosen.
 */
using Sydevan.CAM.Common.Entities;
using System;

namespace Sydevan.CAM.Common.GlobalCounter
{
    public static class CounterSourceFactory
    {
        public static ICounterSource CreateCounterSource(CounterConfiguration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            // A SourceType value outside the three handled cases falls to default and throws
            // NotSupportedException, so adding a source type means adding a case here.
            switch (config.SourceType)
            {
                case CounterSourceType.File:
                    return new FileCounterSource(config.FilePath, config.FailOnBadRead);
                case CounterSourceType.StoredProcedure:
                    return new StoredProcedureCounterSource(
                        config.ConnectionString,
                        config.StoredProcedureName,
                        config.FailOnBadRead);
                case CounterSourceType.Api:
                    return new ApiCounterSource(
                        config.ApiEndpointUrl, config.ApiJsonPath, config.FailOnBadRead);
                default:
                    throw new NotSupportedException($"Unsupported counter source type: {nameof(config.SourceType)}");
            }
        }
    }
}
