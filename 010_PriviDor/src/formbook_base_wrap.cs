/*
 * Wraps a native object through PriviDorPINVOKE calls that get and set its base name. An instance
 * made by the public constructor owns the native object and deletes it in Dispose or the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class formbook_base_wrap : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal formbook_base_wrap(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(formbook_base_wrap obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~formbook_base_wrap() {
    Dispose();
  }

  /// <summary>
  /// After the first call the handle is zero, so repeated calls delete nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_formbook_base_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getBaseName() {
    string ret = PriviDorPINVOKE.formbook_base_wrap_getBaseName(swigCPtr);
    return ret;
  }

  public void setBaseName(string name) {
    PriviDorPINVOKE.formbook_base_wrap_setBaseName(swigCPtr, name);
    // Errors raised on the native side are stored as pending and rethrown here.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public formbook_base_wrap() : this(PriviDorPINVOKE.new_formbook_base_wrap(), true) {
  }

}

}
