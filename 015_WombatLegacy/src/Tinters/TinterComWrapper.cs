/*
 * Wraps an injected AlraLio_MR_Tinter COM object from MR_TINTERLib behind ITinterComWrapper,
 * forwarding setters, commands and two events unchanged. The wrapper holds nothing but the tinter
 * reference, so values passed through the Set methods are stored only inside the COM object. State
 * set through one wrapper is therefore seen only by later calls on the same tinter instance. Tint
 * is the only member that catches an exception; everything else lets COM errors propagate to the
 * caller.
 */
using System;
using System.Runtime.InteropServices;
using MR_TINTERLib;

namespace WombatLegacy.Tinters
{
    public class TinterComWrapper : ITinterComWrapper
    {
        private readonly AlraLio_MR_Tinter _tinter;

        /// <summary>
        /// The tinter is supplied by the caller, not created here, so its lifetime and any sharing
        /// between wrappers are the caller's concern. A null argument is not checked and fails on
        /// first use.
        /// </summary>
        public TinterComWrapper(AlraLio_MR_Tinter tinter)
        {
            _tinter = tinter;
        }

        public string GetSupportedTinters()
        {
            return _tinter.GetSupportedTinters();
        }

        public void SetFileName(string fileName)
        {
            _tinter.setFileName(fileName);
        }

        public void SetTinterName(string value)
        {
            _tinter.setTinterName(value);
        }

        /// <summary>
        /// Only an AccessViolationException is caught and written to the console, after which Tint
        /// returns normally. Every other exception, including COMException, propagates to the
        /// caller.
        /// </summary>
        public void Tint()
        {
            try
            {
                _tinter.WombatTint();
            }
            catch (AccessViolationException exception)
            {
                Console.WriteLine(exception);
            }
        }

        public void BringDispenserSoftwareToTop(string application)
        {
            _tinter.BringWindowToTopWombat(application);            
        }

        /// <summary>
        /// The parameterless overload passes null as the application name to the same COM method.
        /// </summary>
        public void BringDispenserSoftwareToTop()
        {
            _tinter.BringWindowToTopWombat(null);
        }

        /// <summary>
        /// This calls the same COM setter as SetStrDe1, so both names set one value.
        /// </summary>
        public void SetDE(string value)
        {
            _tinter.setStrDE1(value);
        }

        /// <summary>
        /// The int result is returned exactly as the component gives it; its meaning is not
        /// interpreted here.
        /// </summary>
        public int Purge_Italtinto()
        {
            return _tinter.Purge_Italtinto();
        }

        public void Mix_Italtinto()
        {
            _tinter.Mix_Italtinto();
        }

        public void CancelEvent()
        {
            _tinter.CancelEvent();
        }

        public void Continue()
        {
            _tinter.Continue();
        }

        /// <summary>
        /// lTimeout is forwarded unchanged, and its unit is defined by the component.
        /// </summary>
        public void Pause(int lTimeout)
        {
            _tinter.Pause(lTimeout);
        }

        /// <summary>
        /// The result comes back as a plain object, a marshalled COM VARIANT, so callers must cast
        /// it to whatever the component actually returns.
        /// </summary>
        public object GetLowColorantsItaltinto()
        {
            return _tinter.GetLowColorantsItaltinto();
        }

        /// <summary>
        /// The out-of-stock argument goes in as a plain object, marshalled as a COM VARIANT, so its
        /// shape must match what the component expects.
        /// </summary>
        public void SetColorantsOutOfStock(object pOutOfStock)
        {
            _tinter.SetColorantsOutOfStock(pOutOfStock);
        }

        public void ClosePort()
        {
            _tinter.ClosePort();
        }

        public string GetSupportedTinterBrandsAsString()
        {
            return _tinter.GetSupportedTinterBrandsAsString();
        }

        public void TrackDispense(object pDispXml)
        {
            _tinter.TrackDispense(pDispXml);
        }

        public void LogErrorText(string message)
        {
            _tinter.LogErrorText(message);
        }

        /// <summary>
        /// setTinterNumber and setTinterNum are distinct COM methods, so this is not an alias of
        /// SetTinterNum further down.
        /// </summary>
        public void SetTinterNumber(string tinterNo)
        {
            _tinter.setTinterNumber(tinterNo);
        }


        /// <summary>
        /// SetFilePath and SetPath, further down, call different COM setters: setFilePath and
        /// setPath.
        /// </summary>
        public void SetFilePath(string value)
        {
            _tinter.setFilePath(value);
        }

        public void SetColorTrackerMode(string value)
        {
            _tinter.setColorTrackerMode(value);
        }

        public void SetPort(string value)
        {
            _tinter.setPort(value);
        }

        /// <summary>
        /// SetBaseID and SetBaseId both call setBaseID, so either name sets the same value.
        /// </summary>
        public void SetBaseID(string value)
        {
            _tinter.setBaseID(value);
        }

        public void SetTinterNum(string value)
        {
            _tinter.setTinterNum(value);
        }

        public void SetProduct0(string value)
        {
            _tinter.setProduct0(value);
        }

        public void SetProduct1(string value)
        {
            _tinter.setProduct1(value);
        }

        public void SetProduct2(string value)
        {
            _tinter.setProduct2(value);
        }

        public void SetFormulaName(string value)
        {
            _tinter.setFormulaName(value);
        }

        public void SetFormulaNumber(string value)
        {
            _tinter.setFormulaNumber(value);
        }

        public void SetPaintSource(string value)
        {
            _tinter.setPaintSource(value);
        }

        public void SetColorSource(string value)
        {
            _tinter.setColorSource(value);
        }

        public void SetTransactionId(string value)
        {
            _tinter.setTransactionID(value);
        }

        public void SetDisplayDataMode(string value)
        {
            _tinter.setDisplayDataMode(value);
        }

        public void SetStrDe1(string value)
        {
            _tinter.setStrDE1(value);
        }

        public void SetCanVolume(string value)
        {
            _tinter.setCanVolume(value);
        }

        public void SetCanSize(string value)
        {
            _tinter.setCanSize(value);
        }

        public void SetBaseName(string value)
        {
            _tinter.setBaseName(value);
        }

        public void SetBaseId(string value)
        {
            _tinter.setBaseID(value);
        }

        public void SetBarcode(string value)
        {
            _tinter.setBarcode(value);
        }

        public void SetFormulaCode(string value)
        {
            _tinter.setFormulaCode(value);
        }

        public void SetFormulaToDispenser(string value)
        {
            _tinter.setFormulaToDispenser(value);
        }

        public void SetConfigMajor(string value)
        {
            _tinter.setConfigMajor(value);
        }

        public void SetConfigMinor(string value)
        {
            _tinter.setConfigMinor(value);
        }

        public void SetConfigSubMinor(string value)
        {
            _tinter.setConfigSubMinor(value);
        }

        public void SetConfigSubSubMinor(string value)
        {
            _tinter.setConfigSubSubMinor(value);
        }

        public void SetMajorTitle(string value)
        {
            _tinter.setMajorTitle(value);
        }

        public void SetCustomerFirstName(string value)
        {
            _tinter.setCustomerFirstName(value);
        }

        public void SetCustomerLastName(string value)
        {
            _tinter.setCustomerLastName(value);
        }

        public void SetRgb(string value)
        {
            _tinter.setRgb(value);
        }

        public void SetEffectiveShotSize(string value)
        {
            _tinter.setEffectiveShotSize(value);
        }

        /// <summary>
        /// atLocation is passed to the component unchecked. The wrapper applies no bound such as
        /// MaxNumberOfPigments, so an out-of-range slot fails, if at all, inside the COM object.
        /// </summary>
        public void SetMajorUnit(string value, int atLocation)
        {
            _tinter.setMajorUnit(value, atLocation);
        }

        public void SetMinorUnit(string value, int atLocation)
        {
            _tinter.setMinorUnit(value, atLocation);
        }

        public void SetSubMinorUnit(string value, int atLocation)
        {
            _tinter.setSubMinorUnit(value, atLocation);
        }

        public void SetSubSubMinorUnit(string value, int atLocation)
        {
            _tinter.setSubSubMinorUnit(value, atLocation);
        }

        /// <summary>
        /// The colorant name and ounce amount setters also take atLocation, which is passed through
        /// unchanged.
        /// </summary>
        public void SetColorantName(string value, int atLocation)
        {
            _tinter.setColorantName(value, atLocation);
        }

        /// <summary>
        /// SetCustomerFirstSetFirstName and SetCustomerLastSetLastName call the same COM setters as
        /// SetCustomerFirstName and SetCustomerLastName.
        /// </summary>
        public void SetCustomerFirstSetFirstName(string value)
        {
            _tinter.setCustomerFirstName(value);
        }

        public void SetCustomerLastSetLastName(string value)
        {
            _tinter.setCustomerLastName(value);
        }

        public void SetColorantOzAmount(string value, int atLocation)
        {
            _tinter.setColorantOzAmount(value, atLocation);
        }

        /// <summary>
        /// Subscription works as in Dispenser2Wrapper but through _IXRite_MR_TinterEvents_Event.
        /// Each add or remove builds a new ComAwareEventInfo, and the name string must match that
        /// interface's event exactly.
        /// </summary>
        public event _IXRite_MR_TinterEvents_LowColorantEventHandler LowColorant
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(_IXRite_MR_TinterEvents_Event), "LowColorant");
                eventInfo.AddEventHandler(_tinter, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(_IXRite_MR_TinterEvents_Event), "LowColorant");
                eventInfo.RemoveEventHandler(_tinter, value);
            }
        }

        public event _IXRite_MR_TinterEvents_DispenserWarningEventHandler DispenserWarning
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(_IXRite_MR_TinterEvents_Event), "DispenserWarning");
                eventInfo.AddEventHandler(_tinter, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(_IXRite_MR_TinterEvents_Event), "DispenserWarning");
                eventInfo.RemoveEventHandler(_tinter, value);
            }
        }

        public void SetProductLine(string value)
        {
            _tinter.setProductLine(value);
        }

        public void SetDatabasePath(string value)
        {
            _tinter.setDatabasePath(value);
        }

        /// <summary>
        /// The value comes from the Tinter type rather than the wrapped COM object, so it is the
        /// same for every wrapper whichever tinter was injected.
        /// </summary>
        public int MaxNumberOfPigments => Tinter.MaxPigments;

        public void SetPath(string value)
        {
            _tinter.setPath(value);
        }
    }
}
