using System;
using System.Linq;

namespace InstrumentDrivers
{
    public static class InstrumentActivationTypeFactory
    {
        public static EInstrumentActivationType CreateActivationType(string activationType)
        {
            // Matching ignores case, so "Direct" and "DIRECT" both work, but a null argument
            // throws before the switch is reached.
            switch (activationType.ToLower())
            {
                case "direct":
                    return EInstrumentActivationType.Direct;

                case "user":
                    return EInstrumentActivationType.User;

                // Both spellings map to UserAndDirect; there is no input that gives UserOrDirect.
                case "userdirect":
                    return EInstrumentActivationType.UserAndDirect;

                // Just another possible spelling for UserDirect
                case "user_direct":
                    return EInstrumentActivationType.UserAndDirect;

                // CI62 Alralio handheld is detected and activated from the button located on the instrument itself.
                case "instrument_display":
                    return EInstrumentActivationType.InstrumentDisplay;

                default:
                    throw new ApplicationException("Activation Type of " + activationType + " is not recognized");
            }
        }
    }
}
