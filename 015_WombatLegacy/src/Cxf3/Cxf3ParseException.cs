/*
 * Exception type carrying an optional message, with no added members.
 */
using System;

namespace WombatLegacy.Cxf3
{
    public class Cxf3ParseException : Exception
    {
        public Cxf3ParseException()
        {}

        public Cxf3ParseException(string message)
            : base(message)
        {} 
    }
}
