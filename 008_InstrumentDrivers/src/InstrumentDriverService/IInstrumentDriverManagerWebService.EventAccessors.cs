/*
 * Exposes completion events for the asynchronous calls of a SOAP client that derives from
 * SoapHttpClientProtocol, one event per operation. Each event stores its subscribers in a matching
 * private multicast delegate field declared at the end of this part of the partial class. The add
 * and remove accessors only combine delegates into that field or remove them from it. None of the
 * members here invoke a handler, so raising an event is left to code that reads these private
 * fields.
 */
namespace InstrumentDrivers.InstrumentDriverService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class IInstrumentDriverManagerWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Each completion event stores its handlers in a private delegate field named after it. The
        /// add and remove accessors only combine and remove delegates on that field. Because custom
        /// accessors are written out, the compiler adds no synchronization, so concurrent subscribe
        /// and unsubscribe calls from several threads can lose a handler. Removing a handler that
        /// was never added leaves the field unchanged, and removing the last one sets it back to
        /// null.
        /// </summary>
        public event createPortableDeviceConnectionCompletedEventHandler createPortableDeviceConnectionCompleted {
            add { createPortableDeviceConnectionCompletedHandlers += value; }
            remove { createPortableDeviceConnectionCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Same pattern. A handler is raised only if it was attached before the asynchronous call
        /// completes, so subscribe first and then start the call.
        /// </summary>
        public event getSupportedDiagnosticTestNamesCompletedEventHandler getSupportedDiagnosticTestNamesCompleted {
            add { getSupportedDiagnosticTestNamesCompletedHandlers += value; }
            remove { getSupportedDiagnosticTestNamesCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// A delegate is removed by equality of its target and method, so unsubscribing with a
        /// second lambda written the same way as the first removes nothing. Keep the delegate
        /// instance you added and pass that same instance to remove.
        /// </summary>
        public event testRuntimeExceptionCompletedEventHandler testRuntimeExceptionCompleted {
            add { testRuntimeExceptionCompletedHandlers += value; }
            remove { testRuntimeExceptionCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Adding the same handler twice puts it in the invocation list twice, and it then runs
        /// twice for each completion. Remove takes off only the last occurrence: adding A, B and A
        /// and then removing A leaves A and B.
        /// </summary>
        public event disableDiagnosticsCompletedEventHandler disableDiagnosticsCompleted {
            add { disableDiagnosticsCompletedHandlers += value; }
            remove { disableDiagnosticsCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Handlers run in the order they were added. If one throws, the handlers after it in the
        /// list do not run for that completion.
        /// </summary>
        public event isCalibrationRequiredCompletedEventHandler isCalibrationRequiredCompleted {
            add { isCalibrationRequiredCompletedHandlers += value; }
            remove { isCalibrationRequiredCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Adding or removing null leaves the field as it was, because combining a delegate with
        /// null returns the other delegate unchanged.
        /// </summary>
        public event isWhiteSpotCalibrationSupportedCompletedEventHandler isWhiteSpotCalibrationSupportedCompleted {
            add { isWhiteSpotCalibrationSupportedCompletedHandlers += value; }
            remove { isWhiteSpotCalibrationSupportedCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// The field is null while no handler is attached, so any code that raises it has to check
        /// for null.
        /// </summary>
        public event testStringCompletedEventHandler testStringCompleted {
            // Because this event declares its own accessors, code inside the class cannot invoke
            // testStringCompleted by name and must invoke testStringCompletedHandlers. Copying the
            // field to a local before the null check keeps a concurrent remove from nulling it
            // between the check and the call.
            add { testStringCompletedHandlers += value; }
            remove { testStringCompletedHandlers -= value; }
        }
        
        public event resetDisabledComPortsCompletedEventHandler resetDisabledComPortsCompleted {
            add { resetDisabledComPortsCompletedHandlers += value; }
            remove { resetDisabledComPortsCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Each event has its own delegate type, so a delegate instance created for one event
        /// cannot be attached to another. The same method group can still be converted to either
        /// type if its signature matches.
        /// </summary>
        public event disableComPortsCompletedEventHandler disableComPortsCompleted {
            add { disableComPortsCompletedHandlers += value; }
            remove { disableComPortsCompletedHandlers -= value; }
        }
        
        public event getSpotDeviceInstrumentInfoDTOCompletedEventHandler getSpotDeviceInstrumentInfoDTOCompleted {
            add { getSpotDeviceInstrumentInfoDTOCompletedHandlers += value; }
            remove { getSpotDeviceInstrumentInfoDTOCompletedHandlers -= value; }
        }
        
        public event getMeasurementActivationTypeCompletedEventHandler getMeasurementActivationTypeCompleted {
            add { getMeasurementActivationTypeCompletedHandlers += value; }
            remove { getMeasurementActivationTypeCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// The field holds a strong reference to the target of each subscribed handler. An object
        /// that subscribes therefore stays reachable for as long as this client instance does,
        /// unless it unsubscribes.
        /// </summary>
        public event doDiagnosticTestCompletedEventHandler doDiagnosticTestCompleted {
            add { doDiagnosticTestCompletedHandlers += value; }
            remove { doDiagnosticTestCompletedHandlers -= value; }
        }
        
        public event useSmallMeasurementSpotSizeCompletedEventHandler useSmallMeasurementSpotSizeCompleted {
            add { useSmallMeasurementSpotSizeCompletedHandlers += value; }
            remove { useSmallMeasurementSpotSizeCompletedHandlers -= value; }
        }
        
        public event isVerifyCalibrationSupportedCompletedEventHandler isVerifyCalibrationSupportedCompleted {
            add { isVerifyCalibrationSupportedCompletedHandlers += value; }
            remove { isVerifyCalibrationSupportedCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Outside code can only add and remove handlers through these accessors. Because the
        /// fields are private, it cannot raise an event, read the handler list or clear it in one
        /// step.
        /// </summary>
        public event destroySpotDeviceConnectionCompletedEventHandler destroySpotDeviceConnectionCompleted {
            add { destroySpotDeviceConnectionCompletedHandlers += value; }
            remove { destroySpotDeviceConnectionCompletedHandlers -= value; }
        }
        
        public event isBlackSpotCalibrationSupportedCompletedEventHandler isBlackSpotCalibrationSupportedCompleted {
            add { isBlackSpotCalibrationSupportedCompletedHandlers += value; }
            remove { isBlackSpotCalibrationSupportedCompletedHandlers -= value; }
        }
        
        public event disableSpotCalibrationCompletedEventHandler disableSpotCalibrationCompleted {
            add { disableSpotCalibrationCompletedHandlers += value; }
            remove { disableSpotCalibrationCompletedHandlers -= value; }
        }
        
        public event isInstrumentUsingSmallMeasurementSpotSizeCompletedEventHandler isInstrumentUsingSmallMeasurementSpotSizeCompleted {
            add { isInstrumentUsingSmallMeasurementSpotSizeCompletedHandlers += value; }
            remove { isInstrumentUsingSmallMeasurementSpotSizeCompletedHandlers -= value; }
        }
        
        public event enableSpotMeasurementCompletedEventHandler enableSpotMeasurementCompleted {
            add { enableSpotMeasurementCompletedHandlers += value; }
            remove { enableSpotMeasurementCompletedHandlers -= value; }
        }
        
        public event enableDiagnosticsCompletedEventHandler enableDiagnosticsCompleted {
            add { enableDiagnosticsCompletedHandlers += value; }
            remove { enableDiagnosticsCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Subscribing several times across repeated calls piles up handlers, since the field keeps
        /// every handler added until it is removed. A handler attached once therefore fires for
        /// every later completion of this operation, not only for the next one.
        /// </summary>
        public event recreateSpotDeviceConnectionCompletedEventHandler recreateSpotDeviceConnectionCompleted {
            add { recreateSpotDeviceConnectionCompletedHandlers += value; }
            remove { recreateSpotDeviceConnectionCompletedHandlers -= value; }
        }
        
        public event destroyPortableDeviceConnectionCompletedEventHandler destroyPortableDeviceConnectionCompleted {
            add { destroyPortableDeviceConnectionCompletedHandlers += value; }
            remove { destroyPortableDeviceConnectionCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// Each event pairs with exactly one field, so adding a new event means adding a field that
        /// no other accessor already uses.
        /// </summary>
        public event createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedEventHandler createTCPVirtualInstrumentSpotDeviceAutoConnectionCompleted {
            add { createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedHandlers += value; }
            remove { createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedHandlers -= value; }
        }
        
        public event getWhiteCalibrationStepImageDTOCompletedEventHandler getWhiteCalibrationStepImageDTOCompleted {
            add { getWhiteCalibrationStepImageDTOCompletedHandlers += value; }
            remove { getWhiteCalibrationStepImageDTOCompletedHandlers -= value; }
        }
        
        /// <summary>
        /// A handler attached while a completion is being raised joins the field's new delegate but
        /// not the invocation list already in progress. It runs from the next completion on, and a
        /// handler removed mid-raise can still run once.
        /// </summary>
        public event getCurrentPortCompletedEventHandler getCurrentPortCompleted {
            add { getCurrentPortCompletedHandlers += value; }
            remove { getCurrentPortCompletedHandlers -= value; }
        }
        
        // The delegate fields behind the events above, one for each.
        private createPortableDeviceConnectionCompletedEventHandler createPortableDeviceConnectionCompletedHandlers;
        /// <summary>
        /// Each field's type must be the delegate type of its event for += and -= in the accessors
        /// to compile. Since this is one part of a partial class, no other part may declare a
        /// member with the same name.
        /// </summary>
        private getSupportedDiagnosticTestNamesCompletedEventHandler getSupportedDiagnosticTestNamesCompletedHandlers;
        private testRuntimeExceptionCompletedEventHandler testRuntimeExceptionCompletedHandlers;
        private disableDiagnosticsCompletedEventHandler disableDiagnosticsCompletedHandlers;
        private isCalibrationRequiredCompletedEventHandler isCalibrationRequiredCompletedHandlers;
        private isWhiteSpotCalibrationSupportedCompletedEventHandler isWhiteSpotCalibrationSupportedCompletedHandlers;
        private testStringCompletedEventHandler testStringCompletedHandlers;
        private resetDisabledComPortsCompletedEventHandler resetDisabledComPortsCompletedHandlers;
        private disableComPortsCompletedEventHandler disableComPortsCompletedHandlers;
        private getSpotDeviceInstrumentInfoDTOCompletedEventHandler getSpotDeviceInstrumentInfoDTOCompletedHandlers;
        private getMeasurementActivationTypeCompletedEventHandler getMeasurementActivationTypeCompletedHandlers;
        private doDiagnosticTestCompletedEventHandler doDiagnosticTestCompletedHandlers;
        private useSmallMeasurementSpotSizeCompletedEventHandler useSmallMeasurementSpotSizeCompletedHandlers;
        private isVerifyCalibrationSupportedCompletedEventHandler isVerifyCalibrationSupportedCompletedHandlers;
        /// <summary>
        /// Combining and removing replace the field with a new delegate instead of changing the old
        /// one. Code that copied the field before a change keeps invoking the old list.
        /// </summary>
        private destroySpotDeviceConnectionCompletedEventHandler destroySpotDeviceConnectionCompletedHandlers;
        private isBlackSpotCalibrationSupportedCompletedEventHandler isBlackSpotCalibrationSupportedCompletedHandlers;
        private disableSpotCalibrationCompletedEventHandler disableSpotCalibrationCompletedHandlers;
        private isInstrumentUsingSmallMeasurementSpotSizeCompletedEventHandler isInstrumentUsingSmallMeasurementSpotSizeCompletedHandlers;
        private enableSpotMeasurementCompletedEventHandler enableSpotMeasurementCompletedHandlers;
        private enableDiagnosticsCompletedEventHandler enableDiagnosticsCompletedHandlers;
        private recreateSpotDeviceConnectionCompletedEventHandler recreateSpotDeviceConnectionCompletedHandlers;
        private destroyPortableDeviceConnectionCompletedEventHandler destroyPortableDeviceConnectionCompletedHandlers;
        /// <summary>
        /// The accessors refer to these fields by name, so renaming a field means updating both the
        /// add and the remove accessor of its event.
        /// </summary>
        private createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedEventHandler createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedHandlers;
        private getWhiteCalibrationStepImageDTOCompletedEventHandler getWhiteCalibrationStepImageDTOCompletedHandlers;
        /// <summary>
        /// Adding an operation follows the same shape: declare the event with add and remove over a
        /// new private field of its delegate type here.
        /// </summary>
        private getCurrentPortCompletedEventHandler getCurrentPortCompletedHandlers;
    }
}
