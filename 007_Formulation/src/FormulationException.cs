/*
 * Defines an exception for formulation failures that carries a message and an optional integer
 * error code.
 */
using System;

namespace Formulation
{
    public class FormulationException : Exception
    {
        /// <summary>
        /// Stays zero when the message-only constructor is used.
        /// </summary>
        public int ErrorCode { get; private set; }

        public FormulationException(string message)
            : base(message)
        {
        }

        public FormulationException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
