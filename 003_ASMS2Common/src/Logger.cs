/*
 * Static wrapper around a single log4net logger. The string overloads prefix each message with
 * "[Type.Method]" for the nearest caller outside this assembly, found by walking the current
 * stack, while Error(Exception) logs the exception's full text without that prefix.
 */
using System;
using System.Diagnostics;


namespace ASMS2.Common
{
    public class Logger
    {
        // Obtain a dedicated logger instance
        public static readonly log4net.ILog Log;
        
        static Logger()
        {
            // Inside this static constructor the current method's declaring type is Logger, so the
            // log4net logger is named after Logger.
            Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
        
        // Provide individual methods for different logging levels
        public static void Error(Exception ex)
        {
            Log.Error(ex.ToString());
        }

        public static void Error(string Message)
        {
            Log.Error(EnrichMessage(Message));
        }

        public static void Error(string Message, object Param)
        {
            // Message is a string.Format pattern, so "Item {0} failed" with 7 becomes "Item 7
            // failed"; unbalanced braces make Format throw.
            Log.Error(EnrichMessage(string.Format(Message, Param)));
        }

        public static void Info(string Message)
        {
            Log.Info(EnrichMessage(Message));
        }

        public static void Debug(string Message)
        {
            Log.Debug(EnrichMessage(Message));
        }

        /// <summary>
        /// Blank or null text becomes "" but is still logged with its prefix.
        /// </summary>
        private static string EnrichMessage(string Message)
        {
            if (string.IsNullOrWhiteSpace(Message)) { Message = string.Empty; }
            string callerIdentifier = "UNAVAILABLE STACK";
            try
            {
                var stacktrace = new System.Diagnostics.StackTrace();
                foreach (var sf in stacktrace.GetFrames())
                {
                    // Every frame from this assembly is skipped, not only Logger's own, so a call
                    // made through MonitoringScope is reported under MonitoringScope's caller.
                    if (sf.GetMethod().DeclaringType != typeof(Logger) && sf.GetMethod().DeclaringType.Assembly.ToString() != typeof(Logger).Assembly.ToString())
                    {
                        callerIdentifier = sf.GetMethod().DeclaringType.ToString() + "." +  sf.GetMethod().Name;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                // On any failure during the walk the prefix stays "UNAVAILABLE STACK", since it is
                // assigned only just before the break.
                Console.WriteLine(ex.Message);
            }
            return "[" + callerIdentifier + "] " + Message;
        }
    }
}
