/*
 * Maps the hex status code in a Ci5x command reply to an error message from InstrumentErrors, and
 * names the codes for success and two unfinished states. Matching is exact and case-sensitive, so
 * "0x0b" or any unlisted code such as "0x0A" falls to the default branch.
 */
namespace InstrumentDrivers.Ci5x
{
    public class StatusCodeErrors
    {
        // The status codes a command reply carries: done, still running (OP_PENDING) and no
        // result yet (OP_NONE_YET).
        public const string SuccessStatusCode = "0x00";
        /// <summary>
        /// These two constants hold the same literals as the "0x05" and "0x07" case labels below;
        /// the switch does not use the constants, so a change to one must be made in both places.
        /// </summary>
        public const string BusyStatusCode = "0x05";
        public const string PleaseWaitStatusCode = "0x07";

        /// <summary>
        /// Returns an empty string for success, a fixed message for each listed code, and otherwise
        /// the unknown-code message with the code passed as the argument to the format.
        /// </summary>
        public static string GetMessageForStatusCode(string statusCode)
        {
            switch (statusCode)
            {
                // Success yields an empty string rather than a message, so an empty result means
                // the reply reported no error.
                case "0x00": return "";
                case "0x01": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_BAD_CMD;
                case "0x02": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_BAD_CMD_ARG;
                case "0x03": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_BAD_CMD_FORMAT;
                case "0x04": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_OP_TIMEOUT;
                case "0x05": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_OP_PENDING;
                case "0x06": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_OP_WRONG_MODE;
                case "0x07": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_OP_NONE_YET;
                case "0x08": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_OP_WRONG_OPERATION;
                case "0x09": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_OP_INVALID_OPERATION;
                case "0x0B": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_SCP_PACKET_TOO_BIG;
                case "0x0C": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_SCP_PACKET_TOO_SMALL;
                case "0x0D": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_SCP_INVALID_START_BYTE;
                case "0x0E": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_SCP_INVALID_STOP_BYTE;
                case "0x0F": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_SCP_INVALID_PAYLOAD_LEN;
                case "0x18": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_PARAM_BAD_NAME;
                case "0x1A": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_PARAM_BAD_RANGE;
                case "0x3E": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CLOCK_ERROR;
                case "0x6A": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_TEMP_OUT_OF_RANGE;
                case "0x6B": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_TRIGGER_RELEASED;
                case "0x6C": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_TEMP_DELTA_OUT_OF_RANGE;
                case "0x84": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CAL_NEEDS_BLACK;
                case "0x85": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CAL_NEEDS_WHITE;
                case "0x8B": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_WRONG_BLACK;
                case "0x8C": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_WRONG_WHITE;
                case "0x8D": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_DIRTY;
                case "0x8E": return InstrumentErrors.INSTRUMENT_ERROR_CI5X_CAL_EXPIRED;
                // A null statusCode also lands here, because a string switch matches no case label
                // for null.
                default: return string.Format(InstrumentErrors.INSTRUMENT_ERROR_CI5X_UNKNOWN, statusCode);
            }
        }
    }
}
