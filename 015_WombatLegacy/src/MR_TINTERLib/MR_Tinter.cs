/*
 * Declares the COM event contract of a tinter component: a dispatch sink interface with two
 * methods, and a matching interface that exposes each of those methods as a .NET event through a
 * paired delegate.
 */
namespace MR_TINTERLib {
    using System.Runtime.InteropServices;
    using System;
    
    
    [ComImport()]
    [Guid("E08FC7BE-BD5E-4220-B6DB-886EF2862C53")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IXRite_MR_TinterEvents {
        
        // Summary:
        //     Generated as result of low colorant event
        [DispId(1)]
        void LowColorant();
        
        /// <summary>
        /// Receives the warning identifier marshalled as a COM BSTR string.
        /// </summary>
        [DispId(2)]
        void DispenserWarning([MarshalAs(UnmanagedType.BStr)] string bstrWarningID);
    }

    [ComImport()]
    [Guid("E08FC7BE-BD5E-4220-B6DB-886EF2862C53")]
    [ComEventInterface(typeof(_IXRite_MR_TinterEvents), typeof(_IXRite_MR_TinterEvents))]
    public interface _IXRite_MR_TinterEvents_Event
    {
        
        // Summary:
        //     Generated as result of low colorant event
        event _IXRite_MR_TinterEvents_LowColorantEventHandler LowColorant;

        event _IXRite_MR_TinterEvents_DispenserWarningEventHandler DispenserWarning;
    }

    /// <summary>
    /// Each delegate's signature mirrors its sink method, so low-colorant handlers take no
    /// arguments.
    /// </summary>
    public delegate void _IXRite_MR_TinterEvents_LowColorantEventHandler();

    public delegate void _IXRite_MR_TinterEvents_DispenserWarningEventHandler([MarshalAs(UnmanagedType.BStr)] string bstrWarningID);
}
