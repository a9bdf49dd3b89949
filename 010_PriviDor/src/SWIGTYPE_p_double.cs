/*
 * Holds a native pointer to a double in a HandleRef so managed code can hand it back to native
 * calls, with getCPtr mapping a null wrapper to a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviDor
{
    /// <summary>
    /// class for pointer to a double
    /// </summary>
    public class SWIGTYPE_p_double
    {
        private HandleRef swigCPtr;
        internal SWIGTYPE_p_double(IntPtr cPtr, bool futureUse)
        {
            // Naming this object as the HandleRef wrapper keeps it reachable while a native call
            // uses the pointer.
            this.swigCPtr = new HandleRef(this, cPtr);
        }

        protected SWIGTYPE_p_double()
        {
            this.swigCPtr = new HandleRef(null, IntPtr.Zero);
        }

        internal static HandleRef getCPtr(SWIGTYPE_p_double obj)
        {
            // A null wrapper becomes IntPtr.Zero, so callers can pass null for a native null
            // pointer.
            return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }
    }
}
