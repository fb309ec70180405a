/*
 * Times a block of code for the log, typically inside a using statement. The constructor writes an
 * Info entry line with a random id and the start time; Debug and DebugAndRestart write Debug lines
 * with the milliseconds since the last restart; Dispose writes an Info line with the total time
 * since construction.
 */
using System;
using System.Diagnostics;

namespace ASMS2.Common
{
    // used to provide statistics
    public class MonitoringScope : IDisposable
    {
        private Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Printed in "N" format, 32 hex digits, on every line so the lines of one scope can be
        /// matched up.
        /// </summary>
        private Guid uniqueid = Guid.NewGuid();
        private string scopedescription;
        private DateTime startedat = DateTime.Now;

        public MonitoringScope() : this (null)
        { }

        public MonitoringScope(string ScopeDescription)
        {
            if (!string.IsNullOrWhiteSpace(ScopeDescription))
            {
                scopedescription = "'" + ScopeDescription + "' ";
            }
            else
            {
                scopedescription = "";
            }
            Logger.Info(uniqueid.ToString("N") + " entering monitored scope " + scopedescription + "at " + startedat.ToString("yyy-MM-dd hh:mm:ss"));
            stopwatch.Start();
        }

        public void Restart()
        {
            // Only lap times are affected; Dispose measures from startedat, not from the
            // stopwatch.
            stopwatch.Restart();
        }

        public void DebugAndRestart(string message)
        {
            // Blank messages are ignored and the stopwatch keeps running.
            if (string.IsNullOrWhiteSpace(message)) { return; }
            Logger.Debug(uniqueid.ToString("N") + " " + message.Trim() + " after " + stopwatch.ElapsedMilliseconds.ToString() + "ms");
            stopwatch.Restart();
        }

        public void Debug(string message)
        {
            if (string.IsNullOrWhiteSpace(message)) { return; }
            Logger.Debug(uniqueid.ToString("N") + " " + message.Trim() + " after " + stopwatch.ElapsedMilliseconds.ToString() + "ms");
        }

        public void Dispose()
        {
            stopwatch.Stop();
            // Wall-clock time from construction, unaffected by any Restart calls.
            Logger.Info(uniqueid.ToString("N") + " leaving monitored scope " + scopedescription + "after " + DateTime.Now.Subtract(startedat).TotalMilliseconds.ToString() + "ms");
        }
    }
}
