/*
 * An exception whose message is also kept as a Warning UserMessage with severity prefixes
 * stripped.
 */
using System;

namespace Sydevan.Data
{
    public class WarningException : Exception
    {
        public WarningException(string message) : base(message)
        {
            Warning = UserMessage.Warning(message);
        }

        public UserMessage Warning { get; private set; }
    }
}
