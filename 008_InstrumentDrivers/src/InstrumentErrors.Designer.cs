namespace InstrumentDrivers {
    internal partial class InstrumentErrors {
        
        internal static string INSTRUMENT_ERROR_VS205_LAMP_FAILED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_LAMP_FAILED", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_LAMP_WEAK {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_LAMP_WEAK", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_NO_EXISTING_CONNECTION {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_NO_EXISTING_CONNECTION", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_PARSE_CALIBRATION_PLAQUE_VALUES_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_PARSE_CALIBRATION_PLAQUE_VALUES_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_PARSE_CALIBRATION_STATUS_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_PARSE_CALIBRATION_STATUS_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_PARSE_MEASUREMENT_RESULT_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_PARSE_MEASUREMENT_RESULT_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_PERMISSIONS_FAILURE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_PERMISSIONS_FAILURE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_POWER_INTERRUPTION_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_POWER_INTERRUPTION_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_RECONNECT_FAILURE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_RECONNECT_FAILURE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_RESOURCE_LOAD_ERROR {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_RESOURCE_LOAD_ERROR", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_UNRECOGNIZED_COMMAND {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_UNRECOGNIZED_COMMAND", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_UNRECOGNIZED_STATUS_CODE {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_UNRECOGNIZED_STATUS_CODE", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_VS205_WHITE_CALIBRATION_FAILED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_VS205_WHITE_CALIBRATION_FAILED", resourceCulture);
            }
        }
        
        internal static string INSTRUMENT_ERROR_WHITE_CALIBRATION_FAILED {
            get {
                return ResourceManager.GetString("INSTRUMENT_ERROR_WHITE_CALIBRATION_FAILED", resourceCulture);
            }
        }
    }
}
