using System.Runtime.InteropServices;

namespace FORMULATIONLib
{
    /// <summary>
    /// Coclass interface of the formulation engine (CLSID DD3C3A4D-ED52-11D4-8787-00C04F394BAD);
    /// the object created from that CLSID is cast to it, and it carries the default interface's IID.
    /// </summary>
    [ComImport]
    [Guid("DD3C3A4C-ED52-11D4-8787-00C04F394BAD")]
    public interface MR_Formulation : IMR_Formulation
    {
    }
}
