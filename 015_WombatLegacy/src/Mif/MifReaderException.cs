/*
 * Declares MifReaderException, a System.Exception subclass with the standard empty, message,
 * message-plus-inner and serialization constructors, each passing straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace WombatLegacy.Mif
{
    public class MifReaderException : System.Exception
    {
        public MifReaderException()
        {
        }

        public MifReaderException(string message) : base(message)
        {
        }

        public MifReaderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected MifReaderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
