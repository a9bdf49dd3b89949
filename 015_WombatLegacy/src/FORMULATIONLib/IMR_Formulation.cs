/*
 * Imported COM interface with one method, dispatch id 6, that takes and returns a BSTR string.
 */
using System;
using System.Runtime.InteropServices;

namespace FORMULATIONLib
{
    [ComImport]
    [Guid("DD3C3A4C-ED52-11D4-8787-00C04F394BAD")]
    public interface IMR_Formulation
    {
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FormulateUsingStrings([In][MarshalAs(UnmanagedType.BStr)] string varXMLDOMNode);
    }
}
