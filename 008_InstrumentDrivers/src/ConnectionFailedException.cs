/*
 * Exception that carries a message and, optionally, the inner exception that caused it.
 */
using System;

namespace InstrumentDrivers
{
    public class ConnectionFailedException : Exception
    {
        public ConnectionFailedException(String message) : base(message)
        {
        }

        public ConnectionFailedException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
