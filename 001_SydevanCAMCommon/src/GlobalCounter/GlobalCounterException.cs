/*
 * Exception raised by counter sources; the two-argument form keeps the underlying failure as
 * InnerException.
 */
using System;

namespace Sydevan.CAM.Common.GlobalCounter
{
    public class GlobalCounterException : Exception
    {
        public GlobalCounterException(string message) : base(message)
        { }

        public GlobalCounterException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
