namespace InstrumentDrivers.InstrumentDriverService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class IInstrumentDriverManagerWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Each completion event stores its handlers in a private delegate field, here fh. The add
        /// and remove accessors only combine and remove delegates on that field. Because custom
        /// accessors are written out, the compiler adds no synchronization, so concurrent subscribe
        /// and unsubscribe calls from several threads can lose a handler. Removing a handler that
        /// was never added leaves the field unchanged, and removing the last one sets it back to
        /// null.
        /// </summary>
        public event createPortableDeviceConnectionCompletedEventHandler createPortableDeviceConnectionCompleted {
            // Adding the same handler twice makes it run twice per completion, and it needs two
            // removals to detach fully.
            add { fh += value; }
            remove { fh -= value; }
        }
        
        /// <summary>
        /// Same pattern, backed by fi. A handler is raised only if it was attached before the
        /// asynchronous call completes, so subscribe first and then start the call.
        /// </summary>
        public event getSupportedDiagnosticTestNamesCompletedEventHandler getSupportedDiagnosticTestNamesCompleted {
            add { fi += value; }
            remove { fi -= value; }
        }
        
        public event testRuntimeExceptionCompletedEventHandler testRuntimeExceptionCompleted {
            add { fj += value; }
            remove { fj -= value; }
        }
        
        public event disableDiagnosticsCompletedEventHandler disableDiagnosticsCompleted {
            add { fk += value; }
            remove { fk -= value; }
        }
        
        public event isCalibrationRequiredCompletedEventHandler isCalibrationRequiredCompleted {
            add { fl += value; }
            remove { fl -= value; }
        }
        
        public event isWhiteSpotCalibrationSupportedCompletedEventHandler isWhiteSpotCalibrationSupportedCompleted {
            add { fm += value; }
            remove { fm -= value; }
        }
        
        /// <summary>
        /// Backed by fn. The field is null while no handler is attached, so any code that raises it
        /// has to check for null.
        /// </summary>
        public event testStringCompletedEventHandler testStringCompleted {
            add { fn += value; }
            remove { fn -= value; }
        }
        
        public event resetDisabledComPortsCompletedEventHandler resetDisabledComPortsCompleted {
            add { fo += value; }
            remove { fo -= value; }
        }
        
        public event disableComPortsCompletedEventHandler disableComPortsCompleted {
            add { fp += value; }
            remove { fp -= value; }
        }
        
        public event getSpotDeviceInstrumentInfoDTOCompletedEventHandler getSpotDeviceInstrumentInfoDTOCompleted {
            add { fq += value; }
            remove { fq -= value; }
        }
        
        public event getMeasurementActivationTypeCompletedEventHandler getMeasurementActivationTypeCompleted {
            add { fr += value; }
            remove { fr -= value; }
        }
        
        public event doDiagnosticTestCompletedEventHandler doDiagnosticTestCompleted {
            add { fs += value; }
            remove { fs -= value; }
        }
        
        public event useSmallMeasurementSpotSizeCompletedEventHandler useSmallMeasurementSpotSizeCompleted {
            add { ft += value; }
            remove { ft -= value; }
        }
        
        public event isVerifyCalibrationSupportedCompletedEventHandler isVerifyCalibrationSupportedCompleted {
            add { fu += value; }
            remove { fu -= value; }
        }
        
        public event destroySpotDeviceConnectionCompletedEventHandler destroySpotDeviceConnectionCompleted {
            add { fv += value; }
            remove { fv -= value; }
        }
        
        public event isBlackSpotCalibrationSupportedCompletedEventHandler isBlackSpotCalibrationSupportedCompleted {
            add { fw += value; }
            remove { fw -= value; }
        }
        
        public event disableSpotCalibrationCompletedEventHandler disableSpotCalibrationCompleted {
            add { fx += value; }
            remove { fx -= value; }
        }
        
        public event isInstrumentUsingSmallMeasurementSpotSizeCompletedEventHandler isInstrumentUsingSmallMeasurementSpotSizeCompleted {
            add { fy += value; }
            remove { fy -= value; }
        }
        
        public event enableSpotMeasurementCompletedEventHandler enableSpotMeasurementCompleted {
            add { fz += value; }
            remove { fz -= value; }
        }
        
        public event enableDiagnosticsCompletedEventHandler enableDiagnosticsCompleted {
            add { ga += value; }
            remove { ga -= value; }
        }
        
        public event recreateSpotDeviceConnectionCompletedEventHandler recreateSpotDeviceConnectionCompleted {
            add { gb += value; }
            remove { gb -= value; }
        }
        
        public event destroyPortableDeviceConnectionCompletedEventHandler destroyPortableDeviceConnectionCompleted {
            add { gc += value; }
            remove { gc -= value; }
        }
        
        /// <summary>
        /// Backed by gd. Fields gb, gc, gd, ge and gf continue the same two-letter sequence as the
        /// events above. Each event pairs with exactly one field, so adding a new event means
        /// adding a field that no other accessor already uses.
        /// </summary>
        public event createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedEventHandler createTCPVirtualInstrumentSpotDeviceAutoConnectionCompleted {
            add { gd += value; }
            remove { gd -= value; }
        }
        
        public event getWhiteCalibrationStepImageDTOCompletedEventHandler getWhiteCalibrationStepImageDTOCompleted {
            add { ge += value; }
            remove { ge -= value; }
        }
        
        public event getCurrentPortCompletedEventHandler getCurrentPortCompleted {
            add { gf += value; }
            remove { gf -= value; }
        }
        
        // The delegate fields behind the events above, one for each.
        private createPortableDeviceConnectionCompletedEventHandler fh;
        private getSupportedDiagnosticTestNamesCompletedEventHandler fi;
        private testRuntimeExceptionCompletedEventHandler fj;
        private disableDiagnosticsCompletedEventHandler fk;
        private isCalibrationRequiredCompletedEventHandler fl;
        private isWhiteSpotCalibrationSupportedCompletedEventHandler fm;
        private testStringCompletedEventHandler fn;
        private resetDisabledComPortsCompletedEventHandler fo;
        private disableComPortsCompletedEventHandler fp;
        private getSpotDeviceInstrumentInfoDTOCompletedEventHandler fq;
        private getMeasurementActivationTypeCompletedEventHandler fr;
        private doDiagnosticTestCompletedEventHandler fs;
        private useSmallMeasurementSpotSizeCompletedEventHandler ft;
        private isVerifyCalibrationSupportedCompletedEventHandler fu;
        private destroySpotDeviceConnectionCompletedEventHandler fv;
        private isBlackSpotCalibrationSupportedCompletedEventHandler fw;
        private disableSpotCalibrationCompletedEventHandler fx;
        private isInstrumentUsingSmallMeasurementSpotSizeCompletedEventHandler fy;
        private enableSpotMeasurementCompletedEventHandler fz;
        private enableDiagnosticsCompletedEventHandler ga;
        private recreateSpotDeviceConnectionCompletedEventHandler gb;
        private destroyPortableDeviceConnectionCompletedEventHandler gc;
        private createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedEventHandler gd;
        private getWhiteCalibrationStepImageDTOCompletedEventHandler ge;
        private getCurrentPortCompletedEventHandler gf;
    }
}
