/*
 * Exception that keeps the EyeOne error value it was built with and exposes it, read-only, through
 * Error.
 */
using System;

namespace InstrumentDrivers.EyeOne
{
    class EyeOneDeviceErrorException : Exception
    {
        public EyeOneErrorType Error { get; private set; }

        public EyeOneDeviceErrorException(EyeOneErrorType result)
        {
            Error = result;
        }
    }
}
