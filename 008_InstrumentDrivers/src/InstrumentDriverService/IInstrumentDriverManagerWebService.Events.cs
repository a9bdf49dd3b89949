namespace InstrumentDrivers.InstrumentDriverService {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    public partial class IInstrumentDriverManagerWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event getInstrumentFirmwareVersionCompletedEventHandler getInstrumentFirmwareVersionCompleted;
        
        /// <remarks/>
        public event doPowerSupplyTestCompletedEventHandler doPowerSupplyTestCompleted;
        
        /// <remarks/>
        public event doEEPROMTestCompletedEventHandler doEEPROMTestCompleted;
        
        /// <remarks/>
        public event isSpotDeviceConnectedCompletedEventHandler isSpotDeviceConnectedCompleted;
        
        /// <remarks/>
        public event abortSpotMeasurementCompletedEventHandler abortSpotMeasurementCompleted;
        
        /// <remarks/>
        public event doEPROMTestCompletedEventHandler doEPROMTestCompleted;
        
        /// <remarks/>
        public event getSpotDeviceInstrumentModelCompletedEventHandler getSpotDeviceInstrumentModelCompleted;
        
        /// <remarks/>
        public event getCalibrationPlaqueDataAsMeasurementCompletedEventHandler getCalibrationPlaqueDataAsMeasurementCompleted;
        
        /// <remarks/>
        public event useDefaultMeasurementSpotSizeCompletedEventHandler useDefaultMeasurementSpotSizeCompleted;
        
        /// <remarks/>
        public event disableInstrumentConnectionInformationCompletedEventHandler disableInstrumentConnectionInformationCompleted;
        
        /// <remarks/>
        public event isDisplayCalibrationSupportedCompletedEventHandler isDisplayCalibrationSupportedCompleted;
        
        /// <remarks/>
        public event disableSpotMeasurementCompletedEventHandler disableSpotMeasurementCompleted;
        
        /// <remarks/>
        public event performWhiteSpotCalibrationCompletedEventHandler performWhiteSpotCalibrationCompleted;
        
        /// <remarks/>
        public event isDiagnosticsSupportedCompletedEventHandler isDiagnosticsSupportedCompleted;
        
        /// <remarks/>
        public event getCalibrationPlaqueValuesCompletedEventHandler getCalibrationPlaqueValuesCompleted;
        
        /// <remarks/>
        public event getSupportedSpotDevicesCompletedEventHandler getSupportedSpotDevicesCompleted;
        
        /// <remarks/>
        public event performSpotMeasurementCompletedEventHandler performSpotMeasurementCompleted;
        
        /// <remarks/>
        public event getGrayCalibrationStepImageDTOCompletedEventHandler getGrayCalibrationStepImageDTOCompleted;
        
        /// <remarks/>
        public event getInstrumentSerialNumberCompletedEventHandler getInstrumentSerialNumberCompleted;
        
        /// <remarks/>
        public event isConnectionCreatedCompletedEventHandler isConnectionCreatedCompleted;
        
        /// <remarks/>
        public event getCalibrationActivationTypeCompletedEventHandler getCalibrationActivationTypeCompleted;
        
        /// <remarks/>
        public event performBlackSpotCalibrationCompletedEventHandler performBlackSpotCalibrationCompleted;
        
        /// <remarks/>
        public event getCalibrationPlaqueReflectancesCompletedEventHandler getCalibrationPlaqueReflectancesCompleted;
        
        /// <remarks/>
        public event isConnectionPreferencesAvailableCompletedEventHandler isConnectionPreferencesAvailableCompleted;
        
        /// <remarks/>
        public event createSpotDeviceAutoConnectionCompletedEventHandler createSpotDeviceAutoConnectionCompleted;
        
        /// <remarks/>
        public event getCalibrationDelayRequiredMillisCompletedEventHandler getCalibrationDelayRequiredMillisCompleted;
    }
}
