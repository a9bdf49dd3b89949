#pragma warning disable 1591

namespace InstrumentDrivers.InstrumentDriverService {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="IInstrumentDriverManagerWebServiceHttpBinding", Namespace="InstrumentDriverManagerWebService")]
    public partial class IInstrumentDriverManagerWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback isSmallMeasurementSpotSizeSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSpotDeviceInstrumentNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback performGraySpotCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback isInstrumentPositionNormalOperationCompleted;
        
        private System.Threading.SendOrPostCallback doKeyboardTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback isGraySpotCalibrationSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback abortSpotCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSpotDeviceInstrumentInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback testVoidOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAvailableComPortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback enableSpotCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCalibrationWavelengthsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSystemComPortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback doRAMTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBlackCalibrationStepImageDTOOperationCompleted;
        
        private System.Threading.SendOrPostCallback doOpticsTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback getInstrumentFirmwareVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback doPowerSupplyTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback doEEPROMTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback isSpotDeviceConnectedOperationCompleted;
        
        private System.Threading.SendOrPostCallback abortSpotMeasurementOperationCompleted;
        
        private System.Threading.SendOrPostCallback doEPROMTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSpotDeviceInstrumentModelOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCalibrationPlaqueDataAsMeasurementOperationCompleted;
        
        private System.Threading.SendOrPostCallback useDefaultMeasurementSpotSizeOperationCompleted;
        
        private System.Threading.SendOrPostCallback disableInstrumentConnectionInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback isDisplayCalibrationSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback disableSpotMeasurementOperationCompleted;
        
        private System.Threading.SendOrPostCallback performWhiteSpotCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback isDiagnosticsSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCalibrationPlaqueValuesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSupportedSpotDevicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback performSpotMeasurementOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGrayCalibrationStepImageDTOOperationCompleted;
        
        private System.Threading.SendOrPostCallback getInstrumentSerialNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback isConnectionCreatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCalibrationActivationTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback performBlackSpotCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCalibrationPlaqueReflectancesOperationCompleted;
        
        private System.Threading.SendOrPostCallback isConnectionPreferencesAvailableOperationCompleted;
        
        private System.Threading.SendOrPostCallback createSpotDeviceAutoConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCalibrationDelayRequiredMillisOperationCompleted;
        
        private System.Threading.SendOrPostCallback createPortableDeviceConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSupportedDiagnosticTestNamesOperationCompleted;
        
        private System.Threading.SendOrPostCallback testRuntimeExceptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback disableDiagnosticsOperationCompleted;
        
        private System.Threading.SendOrPostCallback isCalibrationRequiredOperationCompleted;
        
        private System.Threading.SendOrPostCallback isWhiteSpotCalibrationSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback testStringOperationCompleted;
        
        private System.Threading.SendOrPostCallback resetDisabledComPortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback disableComPortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSpotDeviceInstrumentInfoDTOOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMeasurementActivationTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback doDiagnosticTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback useSmallMeasurementSpotSizeOperationCompleted;
        
        private System.Threading.SendOrPostCallback isVerifyCalibrationSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback destroySpotDeviceConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback isBlackSpotCalibrationSupportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback disableSpotCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback isInstrumentUsingSmallMeasurementSpotSizeOperationCompleted;
        
        private System.Threading.SendOrPostCallback enableSpotMeasurementOperationCompleted;
        
        private System.Threading.SendOrPostCallback enableDiagnosticsOperationCompleted;
        
        private System.Threading.SendOrPostCallback recreateSpotDeviceConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback destroyPortableDeviceConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback createTCPVirtualInstrumentSpotDeviceAutoConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getWhiteCalibrationStepImageDTOOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCurrentPortOperationCompleted;
        
        private System.Threading.SendOrPostCallback performSpotMeasurementWithTextureVerifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback enableInstrumentConnectionInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback createSpotDeviceAutoConnection1OperationCompleted;
        
        private System.Threading.SendOrPostCallback performSpotMeasurementReflsOperationCompleted;
        
        private System.Threading.SendOrPostCallback performVerifyCalibrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback isPortableDeviceConnectedOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public IInstrumentDriverManagerWebService() {
            this.Url = global::InstrumentDrivers.Properties.Settings.Default.InstrumentDrivers_InstrumentDriverService_IInstrumentDriverManagerWebService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event isSmallMeasurementSpotSizeSupportedCompletedEventHandler isSmallMeasurementSpotSizeSupportedCompleted;
        
        /// <remarks/>
        public event getSpotDeviceInstrumentNameCompletedEventHandler getSpotDeviceInstrumentNameCompleted;
        
        /// <remarks/>
        public event performGraySpotCalibrationCompletedEventHandler performGraySpotCalibrationCompleted;
        
        /// <remarks/>
        public event isInstrumentPositionNormalCompletedEventHandler isInstrumentPositionNormalCompleted;
        
        /// <remarks/>
        public event doKeyboardTestCompletedEventHandler doKeyboardTestCompleted;
        
        /// <remarks/>
        public event isGraySpotCalibrationSupportedCompletedEventHandler isGraySpotCalibrationSupportedCompleted;
        
        /// <remarks/>
        public event abortSpotCalibrationCompletedEventHandler abortSpotCalibrationCompleted;
        
        /// <remarks/>
        public event getSpotDeviceInstrumentInfoCompletedEventHandler getSpotDeviceInstrumentInfoCompleted;
        
        /// <remarks/>
        public event testVoidCompletedEventHandler testVoidCompleted;
        
        /// <remarks/>
        public event getAvailableComPortsCompletedEventHandler getAvailableComPortsCompleted;
        
        /// <remarks/>
        public event enableSpotCalibrationCompletedEventHandler enableSpotCalibrationCompleted;
        
        /// <remarks/>
        public event getCalibrationWavelengthsCompletedEventHandler getCalibrationWavelengthsCompleted;
        
        /// <remarks/>
        public event getSystemComPortsCompletedEventHandler getSystemComPortsCompleted;
        
        /// <remarks/>
        public event doRAMTestCompletedEventHandler doRAMTestCompleted;
        
        /// <remarks/>
        public event getBlackCalibrationStepImageDTOCompletedEventHandler getBlackCalibrationStepImageDTOCompleted;
        
        /// <remarks/>
        public event doOpticsTestCompletedEventHandler doOpticsTestCompleted;
    }
}

#pragma warning restore 1591
