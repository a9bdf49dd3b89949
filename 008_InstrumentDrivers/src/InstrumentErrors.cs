/*
 * Supplies localized error message text for instrument driver failures through static, read-only
 * string properties. Every message property asks the shared ResourceManager for the entry whose
 * key matches the property's own name, passing the class-wide resourceCulture. The first property
 * read creates the manager, and later reads reuse it. If Culture is set, that one language applies
 * to all later lookups; if it is left null, each lookup follows the calling thread's UI culture.
 * The messages fall into two groups by key prefix, CI5X and VS205, and nothing in the class links
 * one group to the other.
 */
namespace InstrumentDrivers {
    using System;
    
    
    /// <summary>
    ///   The head of the strongly-typed resource class for InstrumentErrors.resx, and the
    ///   properties that the rest of the class (InstrumentErrors.Designer.cs) does not hold.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class InstrumentErrors {
        
        /// <summary>
        /// Cached manager, null until ResourceManager is first read, then shared by every message
        /// property for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call. It stays null unless a caller sets Culture, and
        /// null makes ResourceManager use the current thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// All members are static, so reading a message never needs an instance, and the internal
        /// constructor keeps types outside this assembly from creating one.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal InstrumentErrors() {
        }
        
        /// <summary>
        /// Single path for every lookup in this class. Callers can also use it directly to read an
        /// entry by a key string built at run time.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // ReferenceEquals compares references without going through any equality operator.
                // The manager is built only on this first pass, and every later read returns the
                // cached one.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the namespace plus the resource file name, because
                    // the manager finds the embedded InstrumentErrors resources in this type's
                    // assembly by that name. If either is renamed without changing this string,
                    // GetString throws MissingManifestResourceException once no resource set can
                    // be found for the culture or the neutral fallback.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InstrumentDrivers.InstrumentErrors", typeof(InstrumentErrors).Assembly);
                    // The manager is built in a local and stored with one assignment, so the field
                    // goes straight from null to a fully constructed manager.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// The field behind this is static rather than per thread, so setting Culture changes the
        /// language of every later message lookup in the process. Setting it back to null restores
        /// each thread's own UI culture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property returns the text stored under a key identical to its own name. GetString
        /// returns null when the key is found neither in the requested culture nor in the neutral
        /// resources. So a mismatch between a property name here and its resource entry shows up as
        /// a null message, not an exception.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_BAD_CMD {
            get {
                // For example, with Culture set to fr-FR the lookup tries fr-FR, then fr, then the
                // neutral resources, and returns the first match it finds.
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_BAD_CMD", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read performs a fresh lookup, but ResourceManager keeps the resource sets it has
        /// loaded, so repeated reads do not reload the resources.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_BAD_CMD_ARG {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_BAD_CMD_ARG", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_BAD_CMD_FORMAT {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_BAD_CMD_FORMAT", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike the command messages above, this key names result parameters, yet it is fetched
        /// the same way. The text comes back as stored, with no formatting or arguments applied
        /// here.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_BAD_RESULT_PARAMS {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_BAD_RESULT_PARAMS", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CAL_ entries that start here each give one calibration condition its own key.
        /// Callers that need to tell the causes apart must choose the property, because the
        /// returned text is plain and is not meant to be parsed.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_CAL_EXPIRED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CAL_EXPIRED", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_CAL_NEEDS_BLACK {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CAL_NEEDS_BLACK", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_CAL_NEEDS_WHITE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CAL_NEEDS_WHITE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_DIRTY {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_DIRTY", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_WRONG_BLACK {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_WRONG_BLACK", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_WRONG_WHITE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CAL_PLAQUE_WRONG_WHITE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup pattern. Any placeholders inside the stored text are left as they are, since
        /// this class never calls string.Format.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_CLOCK_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_CLOCK_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_INVALID_RESPONSE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_INVALID_RESPONSE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The OP_ entries starting here share the prefix but are separate keys, so adding a new
        /// operation message means adding both a resource entry and a property with exactly the
        /// same name.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_OP_INVALID_OPERATION {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_OP_INVALID_OPERATION", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_OP_NONE_YET {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_OP_NONE_YET", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_OP_PENDING {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_OP_PENDING", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_OP_TIMEOUT {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_OP_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_OP_WRONG_MODE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_OP_WRONG_MODE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_OP_WRONG_OPERATION {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_OP_WRONG_OPERATION", resourceCulture);
            }
        }
        
        /// <summary>
        /// PARAM_ entries. The property returns only the message; which parameter was named or
        /// which range was exceeded is not part of the lookup.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_PARAM_BAD_NAME {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_PARAM_BAD_NAME", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_PARAM_BAD_RANGE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_PARAM_BAD_RANGE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The SCP_ group begins here and runs through the packet size messages. Each key is looked
        /// up independently, with no shared prefix handling.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_SCP_INVALID_PAYLOAD_LEN {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_SCP_INVALID_PAYLOAD_LEN", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_SCP_INVALID_START_BYTE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_SCP_INVALID_START_BYTE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_SCP_INVALID_STOP_BYTE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_SCP_INVALID_STOP_BYTE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_SCP_PACKET_TOO_BIG {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_SCP_PACKET_TOO_BIG", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_SCP_PACKET_TOO_SMALL {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_SCP_PACKET_TOO_SMALL", resourceCulture);
            }
        }
        
        /// <summary>
        /// Temperature messages. The DELTA key and the plain range key are distinct entries, and a
        /// missing translation for one does not affect the other.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_TEMP_DELTA_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_TEMP_DELTA_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_TEMP_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_TEMP_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        /// <summary>
        /// This CI5X timeout key is separate from OP_TIMEOUT above, so the two can carry different
        /// wording and fall back to neutral text independently.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_TIMEOUT {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_CI5X_TRIGGER_RELEASED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_TRIGGER_RELEASED", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text for the CI5X UNKNOWN key. Nothing in this class chooses between messages, so
        /// deciding when this one applies is up to the caller.
        /// </summary>
        internal static string INSTRUMENT_ERROR_CI5X_UNKNOWN {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_CI5X_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        /// The VS205 group starts here and follows the same key-equals-name pattern under its own
        /// prefix. This group has no UNKNOWN entry of its own.
        /// </summary>
        internal static string INSTRUMENT_ERROR_VS205_ABORT_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_ABORT_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_BATTERY_FAILURE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_BATTERY_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The low and failure battery messages are separate keys, so each can be localized or left
        /// on the neutral text independently.
        /// </summary>
        internal static string INSTRUMENT_ERROR_VS205_BATTERY_LOW {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_BATTERY_LOW", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_CALIBRATION_REQUIRED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_CALIBRATION_REQUIRED", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_GRAY_CALIBRATION_FAILED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_GRAY_CALIBRATION_FAILED", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_BUSY {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_BUSY", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_CONFIGURATION_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_CONFIGURATION_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every entry here, this returns null if the culture chain holds no resource under
        /// this exact key.
        /// </summary>
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_CONFIGURATION_SET_TO_DEFAULTS {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_CONFIGURATION_SET_TO_DEFAULTS", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_EVENT_TIMEOUT {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_EVENT_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_FACTORY_INITIALIZATION_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_FACTORY_INITIALIZATION_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_GAIN_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_GAIN_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_HEATER_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_HEATER_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_INTERNAL_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_INTERNAL_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern. The manager is shared by both prefixes, so a resource file that fails to
        /// load affects VS205 and CI5X messages alike.
        /// </summary>
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_INVALID_CALIBRATION_PLAQUE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_INVALID_CALIBRATION_PLAQUE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_LAMP_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_LAMP_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_MEASUREMENT_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_MEASUREMENT_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_POWER_SUPPLY_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_POWER_SUPPLY_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_INSTRUMENT_TEMPERATURE_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INSTRUMENT_TEMPERATURE_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last message property. Any new message goes beside it with a property name that matches
        /// its resource key character for character, because lookups are case sensitive unless
        /// IgnoreCase is turned on for the manager.
        /// </summary>
        internal static string INSTRUMENT_ERROR_VS205_INVALID_COMMAND_ARGUMENT {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_INVALID_COMMAND_ARGUMENT", resourceCulture);
            }
        }
    }
}
