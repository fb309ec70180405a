/*
 * Builds a Serilog configuration whose minimum level follows one shared static switch. Every event
 * is written asynchronously to trace output and to a daily rolling file. The file folder comes
 * from custom settings, falls back to a fixed path, and then to the temp folder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Sydevan.CAM.Common.Entities.Custom;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// Logger Settings within Common Library for Sydevan.CAM Implementations
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LogSettings {
        /// <summary>
        /// Public and static: changing its MinimumLevel at runtime changes the level of loggers
        /// built from this configuration.
        /// </summary>
        public static LoggingLevelSwitch levelSwitch = new LoggingLevelSwitch(LogEventLevel.Verbose);
        private const string format = "CAM- {Timestamp:yyyy-MM-dd HH:mm:ss} [{Level}] {Section} {FileType}{Exception}{Message}{NewLine}";

        public static LoggerConfiguration GetLoggerConfiguration() {
            // https://github.com/Serilog/Serilog.Sinks.Async
            return new LoggerConfiguration().MinimumLevel.ControlledBy(levelSwitch).Enrich.FromLogContext()
                .WriteTo.Async(a => a.Trace(LogEventLevel.Verbose,format))
                .WriteTo.Async(a => a.File(Path.Combine(getLoggingDir(), "CI-.log"), LogEventLevel.Verbose,
                    format, null,
                    1073741824L, shared: true, rollingInterval: RollingInterval.Day));
        }

        private static string getLoggingDir()
        {
            var loggingPath = CustomSettings.Settings.LogPath??@"C:\SYDEVAN\LOG";
            if (!Directory.Exists(loggingPath))
            {
                try
                {
                    Directory.CreateDirectory(loggingPath);
                }
                catch (Exception)
                {
                    // If the folder cannot be created for any reason, logs go to the temp folder.
                    loggingPath = Path.GetTempPath();
                }
            }
            return loggingPath;
        }
    }
}
