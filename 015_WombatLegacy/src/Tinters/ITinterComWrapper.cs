/*
 * Declares the surface over the MR_TINTERLib tinter COM object. String-valued Set methods stage
 * job data such as file, path, port, base, formula, customer and per-colorant amounts. Action
 * methods such as Tint, Mix_Italtinto, Purge_Italtinto and Pause act on the tinter. Many setters
 * line up one for one with ITinter's write-only properties, and the two events surface the COM
 * object's low-colorant and dispenser-warning notifications.
 */
namespace WombatLegacy.Tinters
{
    using MR_TINTERLib;

    /// <summary>
    /// A wrapper around the Tinter com object
    /// </summary>
    public interface ITinterComWrapper
    {
        string GetSupportedTinters();

        void SetFileName(string fileName);

        void SetTinterName(string value);

        void Tint();

        void BringDispenserSoftwareToTop(string application);

        void BringDispenserSoftwareToTop();

        void SetDE(string value);

        /// <summary>
        /// Returns an int, whereas ITinter.PurgeItaltinto returns a bool, so the two signatures
        /// differ here.
        /// </summary>
        int Purge_Italtinto();

        void Mix_Italtinto();

        void CancelEvent();

        void Continue();

        void Pause(int lTimeout);

        /// <summary>
        /// Typed as object, so the shape of the returned low-colorant data is not checked at
        /// compile time.
        /// </summary>
        object GetLowColorantsItaltinto();

        void SetColorantsOutOfStock(object pOutOfStock);

        void ClosePort();

        string GetSupportedTinterBrandsAsString();

        /// <summary>
        /// Takes the dispense data as an untyped object, so its form is not checked at compile
        /// time.
        /// </summary>
        void TrackDispense(object pDispXml);

        void LogErrorText(string message);

        void SetTinterNumber(string tinterNo);

        void SetFilePath( string value );

        void SetColorTrackerMode( string value );
        
        void SetPort( string value );

        void SetBaseID( string value );

        void SetTinterNum( string value );

        void SetProduct0( string value );

        void SetProduct1( string value );

        void SetProduct2( string value );

        void SetFormulaName( string value );

        void SetFormulaNumber( string value );

        void SetPaintSource( string value );

        void SetColorSource( string value );

        void SetTransactionId( string value );

        void SetDisplayDataMode( string value );

        void SetStrDe1( string value );

        void SetCanVolume( string value );
        
        void SetCanSize( string value );

        void SetBaseName( string value );

        void SetBaseId( string value );

        void SetBarcode( string value );

        void SetFormulaCode( string value );

        void SetFormulaToDispenser( string value );

        void SetConfigMajor( string value );

        void SetConfigMinor( string value );

        void SetConfigSubMinor( string value );

        void SetConfigSubSubMinor( string value );

        void SetMajorTitle( string value );
        
        void SetCustomerFirstName( string value );

        void SetCustomerLastName( string value );

        void SetRgb(string value);

        void SetEffectiveShotSize( string value );
        
        /// <summary>
        /// Per-colorant setters take the slot as atLocation, matching the atIndex or i argument of
        /// ITinter's SetColorantName, SetColorantAmount and unit setters.
        /// </summary>
        void SetMajorUnit( string value, int atLocation );

        void SetMinorUnit( string value, int atLocation );

        void SetSubMinorUnit( string value, int atLocation );

        void SetSubSubMinorUnit( string value, int atLocation );

        void SetColorantName( string value, int atLocation );

        void SetCustomerFirstSetFirstName( string value );

        void SetCustomerLastSetLastName( string value );

        void SetColorantOzAmount( string value, int atLocation );

        /// <summary>
        /// Handler types come from MR_TINTERLib, so subscribers depend on that interop library
        /// directly.
        /// </summary>
        event _IXRite_MR_TinterEvents_LowColorantEventHandler LowColorant;

        event _IXRite_MR_TinterEvents_DispenserWarningEventHandler DispenserWarning;

        void SetProductLine(string value);
        
        void SetDatabasePath( string value );

        /// <summary>
        /// Read-only, the counterpart of ITinter.MaxNumberPigments.
        /// </summary>
        int MaxNumberOfPigments { get; }
        
        void SetPath( string value );
            
    }
}
