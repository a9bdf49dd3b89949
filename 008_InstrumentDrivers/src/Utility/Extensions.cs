/*
 * Extension helpers that map an exception to display text and to an error code, and tell whether
 * an instrument type supports auto sheen. Message text is replaced by the manager's mapped message
 * when one exists for it. Error numbers come from a SOAP fault's detail text or from an inner
 * exception message starting with 0x, and 0x00 is returned for anything else, including failures
 * while reading them.
 */
using System;
using System.Web.Services.Protocols;
using SoldaTix.Utility;

namespace InstrumentDrivers.Utility
{
    public static class Extensions
    {
        public static string GetInstrumentDriverMessage(this Exception exception)
        {
            if (!string.IsNullOrEmpty(exception.Message))
            {
                // The raw message itself is the lookup key; unmapped or empty messages are
                // returned unchanged.
                if (InstrumentDriverManager.HasErrorMessageForInstrumentError(exception.Message))
                {
                    return (InstrumentDriverManager.GetErrorMessageForInstrumentError(exception.Message));
                }
            }

            return exception.Message;
        }

        public static string GetInstrumentErrorNumber(this Exception exception)
        {
            try
            {
                var soapException = exception as SoapException;
                if (soapException != null)
                {
                    // The detail text is returned as it is, with no check for a 0x prefix.
                    return !string.IsNullOrEmpty(soapException.Detail.InnerText)
                                  ? soapException.Detail.InnerText
                                  : "0x00";
                }
                if (exception.InnerException != null && !StringUtils.IsEmpty(exception.InnerException.Message))
                {
                    return exception.InnerException.Message.StartsWith("0x") ? exception.InnerException.Message : "0x00";
                }
                return "0x00";
            }
            catch (Exception)
            {
                // Any failure while reading, for example a null Detail, yields 0x00 instead of
                // throwing.
                return "0x00";
            }
        }

        public static bool SupportsAutoSheen(this InstrumentType instrumentType)
        {
            // Only these three types report auto sheen support.
            return instrumentType == InstrumentType.VS205 || instrumentType == InstrumentType.Ci4x00 ||
                   instrumentType == InstrumentType.Ci6x;
        }
    }
}
