#pragma warning disable 1591

// The web methods of the instrument service proxy that ServiceDriver calls, with the data type
// they use, in the style of the generated pieces beside this file. The service's WSDL is not in
// the tree: the request and response elements follow the binding's namespace, with the
// parameters named in0, in1, ... and the result named out.
namespace InstrumentDrivers.InstrumentDriverService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    public partial class IInstrumentDriverManagerWebService {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isConnectionCreated() {
            // Invoke sends the request named by its first argument and returns the reply's output
            // values in order, so with the single out element index 0 holds the answer. An empty
            // argument array sends a request element with no children.
            object[] results = this.Invoke("isConnectionCreated", new object[0]);
            // The unboxing cast needs a bool in that slot: a null there throws
            // NullReferenceException and a value of any other type throws InvalidCastException,
            // rather than either one being read as false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("out", IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("string", IsNullable=false)]
        public string[] getSupportedSpotDevices() {
            // Each item is one device string. By the InstrumentType enum's own contract these are
            // matched to its member names, so a string with no matching member has no
            // InstrumentType on this side.
            object[] results = this.Invoke("getSupportedSpotDevices", new object[0]);
            // Because out is nillable, a nil reply gives null here rather than an empty array, and
            // the cast passes that null through unchanged, so a caller that enumerates the result
            // has to allow for both null and empty.
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createSpotDeviceAutoConnection([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string in0) {
            // in0 is nillable, so a null argument is sent as an element marked xsi:nil instead of
            // being left out. Nothing is returned, so a failed connection attempt reaches the
            // caller only as an exception thrown from Invoke, such as a SoapException or a
            // WebException.
            this.Invoke("createSpotDeviceAutoConnection", new object[] {
                        in0});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isConnectionPreferencesAvailable([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string in0) {
            // The one-element array maps onto in0 by position; adding a parameter would mean
            // adding an element in the same order as the request expects.
            object[] results = this.Invoke("isConnectionPreferencesAvailable", new object[] {
                        in0});
            // The answer comes straight from the reply. This proxy caches nothing, so each call is
            // a fresh round trip and two calls in a row may answer differently.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void recreateSpotDeviceConnection([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string in0) {
            // Same shape as createSpotDeviceAutoConnection, one nillable string and no result. On
            // this side the two calls differ only in the operation name passed to Invoke.
            this.Invoke("recreateSpotDeviceConnection", new object[] {
                        in0});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isSpotDeviceConnected() {
            // isConnectionCreated and isSpotDeviceConnected are separate requests, in line with
            // IWombatDriver's separate IsConnectionCreated and IsConnected, and this proxy does
            // not relate their answers to each other.
            object[] results = this.Invoke("isSpotDeviceConnected", new object[0]);
            // Unboxed the same way as the other bool results, so a reply whose out slot is not a
            // bool throws here.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void destroySpotDeviceConnection() {
            // The request carries no argument, so it names no particular connection and acts on
            // whatever spot connection the service currently holds.
            this.Invoke("destroySpotDeviceConnection", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void enableDiagnostics() {
            // Diagnostics are spread over an enable call, a list of test names, a per-name test, a
            // support query and a disable call. Each method only forwards its own step and does
            // not check that enable was sent first.
            this.Invoke("enableDiagnostics", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void disableDiagnostics() {
            // Sent as a separate request; nothing here ties it to a prior enableDiagnostics, so
            // calling it twice simply sends it twice.
            this.Invoke("disableDiagnostics", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("out", IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("string", IsNullable=false)]
        public string[] getSupportedDiagnosticTestNames() {
            // Returns the test names as a string array read from item elements named string inside
            // out.
            object[] results = this.Invoke("getSupportedDiagnosticTestNames", new object[0]);
            // A nil out gives null, so a caller that loops over the names needs to check for null
            // before enumerating.
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public DiagnosticResultDTO doDiagnosticTest([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string in0) {
            // The reply's out element is deserialized into a DiagnosticResultDTO, matching its
            // child elements by the namespace set on that type.
            object[] results = this.Invoke("doDiagnosticTest", new object[] {
                        in0});
            // A nil out yields null here, so a caller must check for null before reading
            // testPassed or extendedData.
            return ((DiagnosticResultDTO)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isDiagnosticsSupported() {
            // Sent whether or not enableDiagnostics has been called; the proxy adds no state, so
            // the answer depends on the service alone.
            object[] results = this.Invoke("isDiagnosticsSupported", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void enableSpotCalibration() {
            // Calibration, measurement, connection information and diagnostics each have an enable
            // and a disable request. These methods send them as called and pair nothing
            // themselves.
            this.Invoke("enableSpotCalibration", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void disableSpotCalibration() {
            // Takes no arguments and returns nothing, so an exception from Invoke is its only sign
            // of failure.
            this.Invoke("disableSpotCalibration", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void abortSpotCalibration() {
            // Differs from disableSpotCalibration only in the operation name sent; what each one
            // does to a calibration under way is decided by the service.
            this.Invoke("abortSpotCalibration", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool performWhiteSpotCalibration() {
            // There is one perform and one isSupported operation for each ECalibrationType member,
            // White, Black and Gray, rather than one call taking the type, so a caller has to pick
            // the operation that matches the type it holds.
            object[] results = this.Invoke("performWhiteSpotCalibration", new object[0]);
            // Invoke blocks until the reply arrives, so when this returns the white step has
            // finished at the service, and the bool is its outcome as the service reports it.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool performBlackSpotCalibration() {
            // The black step, sent on its own; these methods put no order on the white, black and
            // gray steps.
            object[] results = this.Invoke("performBlackSpotCalibration", new object[0]);
            // As with the white step, the call returns only after the service has replied, and
            // false is a reported result, not an exception.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool performGraySpotCalibration() {
            // The gray step completes the set of three; a caller that skips it just never sends
            // this request.
            object[] results = this.Invoke("performGraySpotCalibration", new object[0]);
            // A false here comes from the service's reply; transport or service errors arrive as
            // exceptions from Invoke instead.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isWhiteSpotCalibrationSupported() {
            // Support is asked per step, so a caller can test each ECalibrationType member before
            // choosing which perform call to send.
            object[] results = this.Invoke("isWhiteSpotCalibrationSupported", new object[0]);
            // Each of the three support queries is a separate round trip; asking about all three
            // costs three requests.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isBlackSpotCalibrationSupported() {
            // Black support is queried on its own; its answer is independent of the white query as
            // far as this proxy is concerned.
            object[] results = this.Invoke("isBlackSpotCalibrationSupported", new object[0]);
            // Unboxed from the reply the same way as every other bool result in this class.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isGraySpotCalibrationSupported() {
            // Gray support query, the last of the three per-step support operations.
            object[] results = this.Invoke("isGraySpotCalibrationSupported", new object[0]);
            // A reply that is not a bool throws InvalidCastException at this cast.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isCalibrationRequired() {
            // One query for the whole instrument with no step named, unlike the per-step support
            // queries above.
            object[] results = this.Invoke("isCalibrationRequired", new object[0]);
            // The proxy keeps no record of past calibrations, so this reflects only what the
            // service reports at the moment of the call.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string getCalibrationActivationType() {
            // The activation type comes back as text, not as EInstrumentActivationType; turning it
            // into the enum is left to the caller.
            object[] results = this.Invoke("getCalibrationActivationType", new object[0]);
            // out is nillable, so this can be null, and any conversion the caller makes has to
            // handle a null string as well as unexpected text.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string getMeasurementActivationType() {
            // The measurement counterpart of getCalibrationActivationType, again returned as text
            // that the caller has to convert itself.
            object[] results = this.Invoke("getMeasurementActivationType", new object[0]);
            // Null when the reply's out element is nil; the cast does not turn it into an empty
            // string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void enableSpotMeasurement() {
            // Sent as called; the proxy does not require enableSpotMeasurement before
            // performSpotMeasurement.
            this.Invoke("enableSpotMeasurement", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void disableSpotMeasurement() {
            // Mirrors enableSpotMeasurement with no arguments and no result.
            this.Invoke("disableSpotMeasurement", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void abortSpotMeasurement() {
            // A separate request from disableSpotMeasurement; only the operation name passed to
            // Invoke differs.
            this.Invoke("abortSpotMeasurement", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string performSpotMeasurement() {
            // The whole measurement comes back as one string. This method does not parse it, so
            // its layout is whatever the service sends.
            object[] results = this.Invoke("performSpotMeasurement", new object[0]);
            // Null when out is nil, so a caller that parses the text has to check for null first.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string performSpotMeasurementWithTextureVerify() {
            // Same shape as performSpotMeasurement; only the operation name differs, so any
            // difference in the returned text comes from the service.
            object[] results = this.Invoke("performSpotMeasurementWithTextureVerify", new object[0]);
            // Nillable like the plain measurement result; the cast passes a null through
            // unchanged.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void enableInstrumentConnectionInformation() {
            // Opens the information mode that the serial number, firmware version, model and
            // plaque queries below sit beside; the proxy itself does not require it.
            this.Invoke("enableInstrumentConnectionInformation", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void disableInstrumentConnectionInformation() {
            // Closes that mode; it is sent as a plain request with no arguments.
            this.Invoke("disableInstrumentConnectionInformation", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string getInstrumentSerialNumber() {
            // The serial number comes back as nillable text.
            object[] results = this.Invoke("getInstrumentSerialNumber", new object[0]);
            // Null passes through the cast, so a caller showing the serial number needs a fallback
            // for a missing value.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string getInstrumentFirmwareVersion() {
            // Firmware version as text; it is not parsed into a version number here.
            object[] results = this.Invoke("getInstrumentFirmwareVersion", new object[0]);
            // Can be null for the same reason as the other nillable string results.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string getSpotDeviceInstrumentModel() {
            // Reports the model as free text; it is a separate request from
            // getSupportedSpotDevices and is not checked against that list here.
            object[] results = this.Invoke("getSpotDeviceInstrumentModel", new object[0]);
            // A null result is returned as is.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("out", IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("double", IsNullable=false)]
        public double[] getCalibrationPlaqueValues() {
            // Plaque values arrive as doubles in item elements named double inside out. Nothing
            // here checks their count against getCalibrationWavelengths.
            object[] results = this.Invoke("getCalibrationPlaqueValues", new object[0]);
            // A nil out gives null rather than an empty array.
            return ((double[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out", IsNullable=true)]
        public string getCalibrationPlaqueDataAsMeasurement() {
            // The plaque data comes back as one measurement-shaped string, unlike the numeric
            // array from getCalibrationPlaqueValues; it is not parsed here.
            object[] results = this.Invoke("getCalibrationPlaqueDataAsMeasurement", new object[0]);
            // Nillable like the other string results.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("out", IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("string", IsNullable=false)]
        public string[] getCalibrationWavelengths() {
            // Wavelengths come as strings, not numbers, so a caller pairing them with the plaque
            // values by index has to parse them itself; IWombatDriver.GetCalibrationWavelengths
            // keeps this string[] form.
            object[] results = this.Invoke("getCalibrationWavelengths", new object[0]);
            // Null when out is nil; an empty array and null are distinct results.
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isSmallMeasurementSpotSizeSupported() {
            // The service speaks of a small and a default spot size; none of these spot-size calls
            // names a large one.
            object[] results = this.Invoke("isSmallMeasurementSpotSizeSupported", new object[0]);
            // Asking whether small is supported is separate from asking which size is in use,
            // below.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void useSmallMeasurementSpotSize() {
            // Switches to the small spot and returns nothing, so the caller can confirm the change
            // only through isInstrumentUsingSmallMeasurementSpotSize.
            this.Invoke("useSmallMeasurementSpotSize", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void useDefaultMeasurementSpotSize() {
            // The only way back from the small spot through these calls; there is no request that
            // takes a size as an argument.
            this.Invoke("useDefaultMeasurementSpotSize", new object[0]);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isInstrumentUsingSmallMeasurementSpotSize() {
            // Reports only whether the small spot is in use; false means not small, which these
            // calls name default.
            object[] results = this.Invoke("isInstrumentUsingSmallMeasurementSpotSize", new object[0]);
            // Unboxed like the other bool results.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="InstrumentDriverManagerWebService", ResponseNamespace="InstrumentDriverManagerWebService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("out")]
        public bool isInstrumentPositionNormal() {
            // A single query with no arguments; the proxy adds no polling or retry around it.
            object[] results = this.Invoke("isInstrumentPositionNormal", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            // The new modifier hides the inherited method with one that only forwards to it, so
            // the behaviour is the same through either type. userState has to match the token
            // given when an asynchronous call was started for anything to be cancelled.
            base.CancelAsync(userState);
        }
        
        /// <summary>
        /// Decides from a URL alone whether the service is addressed on the local machine at an
        /// unprivileged port.
        /// </summary>
        private bool IsLocalFileSystemWebService(string url) {
            // Checked first because new Uri throws on a null string, and an empty string is not a
            // valid absolute URI either.
            if (((url == null) 
                        || (url == string.Empty))) {
                // No address means it is not treated as local.
                return false;
            }
            // Parsing a relative or malformed URL throws UriFormatException here; this method does
            // not catch it.
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                // Reached only for a localhost host, in any letter case, with a port of 1024 or
                // higher.
                return true;
            }
            // Any other host, or a port below 1024, counts as not local.
            return false;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="InstrumentDriverManagerWebService")]
    public partial class DiagnosticResultDTO {
        
        /// <summary>
        /// Backs extendedData; it stays null when the element is nil or absent from the reply.
        /// </summary>
        private string[] extendedDataField;
        
        /// <summary>
        /// Backs testPassed; it keeps the bool default of false when the element is absent.
        /// </summary>
        private bool testPassedField;
        
        /// <summary>
        /// Used by the XML serializer's Specified pattern: it is set true when testPassed is read
        /// from the XML, and when it is false testPassed is not written out.
        /// </summary>
        private bool testPassedFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("string", IsNullable=false)]
        public string[] extendedData {
            get {
                // Returns the array as stored, so changes a caller makes to its items change the
                // DTO's contents.
                return this.extendedDataField;
            }
            set {
                // Accepts null, which serializes as a nil extendedData element because the array
                // is marked nillable.
                this.extendedDataField = value;
            }
        }
        
        /// <remarks/>
        public bool testPassed {
            get {
                // A false here cannot tell a failed test from a missing element;
                // testPassedSpecified makes that difference.
                return this.testPassedField;
            }
            set {
                // Setting this alone does not set testPassedSpecified, so when serializing, the
                // value is written only if that flag is also true.
                this.testPassedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool testPassedSpecified {
            get {
                // True after deserialization only if the reply contained a testPassed element.
                return this.testPassedFieldSpecified;
            }
            set {
                // Has to be set true alongside testPassed for the value to be written when the
                // object is serialized.
                this.testPassedFieldSpecified = value;
            }
        }
    }
    
    // The handlers of the proxy's completion events. The ...Async methods that would raise them are
    // not written, since nothing calls them, so every handler takes the plain completion arguments.
    public delegate void abortSpotCalibrationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// AsyncCompletedEventArgs carries only Error, Cancelled and UserState, so a handler of this
    /// shape learns whether the call failed or was cancelled but receives no result value.
    /// </summary>
    public delegate void abortSpotMeasurementCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void createPortableDeviceConnectionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void createSpotDeviceAutoConnectionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void createTCPVirtualInstrumentSpotDeviceAutoConnectionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void destroyPortableDeviceConnectionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void destroySpotDeviceConnectionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void disableComPortsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void disableDiagnosticsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void disableInstrumentConnectionInformationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void disableSpotCalibrationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void disableSpotMeasurementCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// The DiagnosticResultDTO that doDiagnosticTest returns cannot reach a handler through these
    /// arguments; the blocking doDiagnosticTest returns it directly.
    /// </summary>
    public delegate void doDiagnosticTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void doEEPROMTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void doEPROMTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void doKeyboardTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void doOpticsTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void doPowerSupplyTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void doRAMTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void enableDiagnosticsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void enableSpotCalibrationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void enableSpotMeasurementCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getAvailableComPortsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getBlackCalibrationStepImageDTOCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// Likewise the activation type text is not carried by this handler's arguments; the blocking
    /// getCalibrationActivationType returns it.
    /// </summary>
    public delegate void getCalibrationActivationTypeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCalibrationDelayRequiredMillisCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCalibrationPlaqueDataAsMeasurementCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCalibrationPlaqueReflectancesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCalibrationPlaqueValuesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCalibrationWavelengthsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCurrentPortCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getGrayCalibrationStepImageDTOCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getInstrumentFirmwareVersionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getInstrumentSerialNumberCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getMeasurementActivationTypeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSpotDeviceInstrumentInfoCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSpotDeviceInstrumentInfoDTOCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSpotDeviceInstrumentModelCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSpotDeviceInstrumentNameCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSupportedDiagnosticTestNamesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// For getSupportedSpotDevices too, the device list is available only from the blocking method,
    /// since the handler arguments hold no result.
    /// </summary>
    public delegate void getSupportedSpotDevicesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSystemComPortsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getWhiteCalibrationStepImageDTOCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isBlackSpotCalibrationSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isCalibrationRequiredCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isConnectionCreatedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isConnectionPreferencesAvailableCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isDiagnosticsSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isDisplayCalibrationSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isGraySpotCalibrationSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isInstrumentPositionNormalCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isInstrumentUsingSmallMeasurementSpotSizeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isSmallMeasurementSpotSizeSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isSpotDeviceConnectedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isVerifyCalibrationSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isWhiteSpotCalibrationSupportedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void performBlackSpotCalibrationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void performGraySpotCalibrationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// A handler of this type learns only whether the measurement request completed, failed or was
    /// cancelled; the measurement string comes from performSpotMeasurement itself.
    /// </summary>
    public delegate void performSpotMeasurementCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void performWhiteSpotCalibrationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void recreateSpotDeviceConnectionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void resetDisabledComPortsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void testRuntimeExceptionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void testStringCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void testVoidCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void useDefaultMeasurementSpotSizeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// All of these delegates share one signature, so a single method with that signature can be
    /// bound to any of them.
    /// </summary>
    public delegate void useSmallMeasurementSpotSizeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}

#pragma warning restore 1591
