/*
 * Exception type that carries only a message and derives from ApplicationException.
 */
using System;

namespace ColorLibWrapper
{
    public class ColorLibCalculationException : ApplicationException
    {
        public ColorLibCalculationException(string strMsg)
            : base(strMsg)
        {
        }
    }
}
