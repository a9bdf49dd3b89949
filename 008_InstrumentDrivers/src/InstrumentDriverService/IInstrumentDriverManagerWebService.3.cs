namespace InstrumentDrivers.InstrumentDriverService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class IInstrumentDriverManagerWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public event createPortableDeviceConnectionCompletedEventHandler createPortableDeviceConnectionCompleted;
        
        public event getSupportedDiagnosticTestNamesCompletedEventHandler getSupportedDiagnosticTestNamesCompleted;
        
        public event testRuntimeExceptionCompletedEventHandler testRuntimeExceptionCompleted;
        
        public event disableDiagnosticsCompletedEventHandler disableDiagnosticsCompleted;
        
        public event isCalibrationRequiredCompletedEventHandler isCalibrationRequiredCompleted;
        
        public event isWhiteSpotCalibrationSupportedCompletedEventHandler isWhiteSpotCalibrationSupportedCompleted;
        
        public event testStringCompletedEventHandler testStringCompleted;
        
        public event resetDisabledComPortsCompletedEventHandler resetDisabledComPortsCompleted;
        
        public event disableComPortsCompletedEventHandler disableComPortsCompleted;
        
        public event getSpotDeviceInstrumentInfoDTOCompletedEventHandler getSpotDeviceInstrumentInfoDTOCompleted;
        
        public event getMeasurementActivationTypeCompletedEventHandler getMeasurementActivationTypeCompleted;
        
        public event doDiagnosticTestCompletedEventHandler doDiagnosticTestCompleted;
        
        public event useSmallMeasurementSpotSizeCompletedEventHandler useSmallMeasurementSpotSizeCompleted;
        
        public event isVerifyCalibrationSupportedCompletedEventHandler isVerifyCalibrationSupportedCompleted;
        
        public event destroySpotDeviceConnectionCompletedEventHandler destroySpotDeviceConnectionCompleted;
        
        public event isBlackSpotCalibrationSupportedCompletedEventHandler isBlackSpotCalibrationSupportedCompleted;
        
        public event disableSpotCalibrationCompletedEventHandler disableSpotCalibrationCompleted;
        
        public event isInstrumentUsingSmallMeasurementSpotSizeCompletedEventHandler isInstrumentUsingSmallMeasurementSpotSizeCompleted;
        
        public event enableSpotMeasurementCompletedEventHandler enableSpotMeasurementCompleted;
        
        public event enableDiagnosticsCompletedEventHandler enableDiagnosticsCompleted;
        
        public event recreateSpotDeviceConnectionCompletedEventHandler recreateSpotDeviceConnectionCompleted;
        
        public event destroyPortableDeviceConnectionCompletedEventHandler destroyPortableDeviceConnectionCompleted;
        
        public event createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedEventHandler createTCPVirtualInstrumentSpotDeviceAutoConnectionCompleted;
        
        public event getWhiteCalibrationStepImageDTOCompletedEventHandler getWhiteCalibrationStepImageDTOCompleted;
        
        public event getCurrentPortCompletedEventHandler getCurrentPortCompleted;
    }
}
