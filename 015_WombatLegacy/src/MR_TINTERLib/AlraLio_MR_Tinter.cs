namespace MR_TINTERLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default interface of the tinter component: the members TinterComWrapper calls. The type
    /// library is not in the tree, so this IID is derived from the library scope and the name;
    /// building against the registered component needs its own.
    /// </summary>
    [ComImport()]
    [Guid("DED9A131-DFE0-5089-8B9D-3488A9B5F75C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMR_Tinter {
        string GetSupportedTinters();
        string GetSupportedTinterBrandsAsString();
        void WombatTint();
        void BringWindowToTopWombat(string application);
        int Purge_Italtinto();
        void Mix_Italtinto();
        void CancelEvent();
        void Continue();
        void Pause(int lTimeout);
        object GetLowColorantsItaltinto();
        void SetColorantsOutOfStock(object pOutOfStock);
        void ClosePort();
        void TrackDispense(object pDispXml);
        void LogErrorText(string message);
        void setFileName(string value);
        void setTinterName(string value);
        void setStrDE1(string value);
        void setTinterNumber(string value);
        void setTinterNum(string value);
        void setFilePath(string value);
        void setColorTrackerMode(string value);
        void setPort(string value);
        void setBaseID(string value);
        void setProduct0(string value);
        void setProduct1(string value);
        void setProduct2(string value);
        void setFormulaName(string value);
        void setFormulaNumber(string value);
        void setPaintSource(string value);
        void setColorSource(string value);
        void setTransactionID(string value);
        void setDisplayDataMode(string value);
        void setCanVolume(string value);
        void setCanSize(string value);
        void setBaseName(string value);
        void setBarcode(string value);
        void setFormulaCode(string value);
        void setFormulaToDispenser(string value);
        void setConfigMajor(string value);
        void setConfigMinor(string value);
        void setConfigSubMinor(string value);
        void setConfigSubSubMinor(string value);
        void setMajorTitle(string value);
        void setCustomerFirstName(string value);
        void setCustomerLastName(string value);
        void setRgb(string value);
        void setEffectiveShotSize(string value);
        void setProductLine(string value);
        void setDatabasePath(string value);
        void setPath(string value);
        void setMajorUnit(string value, int atLocation);
        void setMinorUnit(string value, int atLocation);
        void setSubMinorUnit(string value, int atLocation);
        void setSubSubMinorUnit(string value, int atLocation);
        void setColorantName(string value, int atLocation);
        void setColorantOzAmount(string value, int atLocation);
    }

    /// <summary>
    /// Coclass interface of the tinter component: its default interface plus its events
    /// (LowColorant, DispenserWarning). The caller hands an instance to TinterComWrapper. CoClass
    /// names the class that new creates; under Mono that is the stand-in in stubs/MR_TINTERLib.
    /// </summary>
    [ComImport()]
    [Guid("DED9A131-DFE0-5089-8B9D-3488A9B5F75C")]
    [CoClass(typeof(AlraLio_MR_TinterClass))]
    public interface AlraLio_MR_Tinter : IMR_Tinter, _IXRite_MR_TinterEvents_Event {
    }
}
