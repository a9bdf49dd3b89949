/*
 * Holds a native int pointer in a HandleRef. getCPtr turns a null holder into a zero handle for
 * native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class SWIGTYPE_p_int {
  internal HandleRef swigCPtr;

  internal SWIGTYPE_p_int(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_int() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_int obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
