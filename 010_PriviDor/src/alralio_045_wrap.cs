/*
 * Wraps a native object through PriviDorPINVOKE calls that get and set its fandeck card string and
 * the fzero_45 float pointer. Whether Dispose deletes the native object depends on the ownership
 * flag given at construction.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class alralio_045_wrap : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal alralio_045_wrap(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(alralio_045_wrap obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~alralio_045_wrap() {
    Dispose();
  }

  /// <summary>
  /// The ownership flag is cleared before deletion and the handle zeroed after, so later calls,
  /// including the finalizer's, delete nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_alralio_045_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getFandeckCard() {
    string ret = PriviDorPINVOKE.alralio_045_wrap_getFandeckCard(swigCPtr);
    return ret;
  }

  public void setFandeckCard(string name) {
    PriviDorPINVOKE.alralio_045_wrap_setFandeckCard(swigCPtr, name);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public SWIGTYPE_p_float fzero_45 {
    set {
      PriviDorPINVOKE.alralio_045_wrap_fzero_45_set(swigCPtr, SWIGTYPE_p_float.getCPtr(value));
    } 
    get {
      IntPtr cPtr = PriviDorPINVOKE.alralio_045_wrap_fzero_45_get(swigCPtr);
      // The pointer wrapper does not own its memory, so disposing it frees nothing; a zero pointer
      // becomes null.
      SWIGTYPE_p_float ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_float(cPtr, false);
      return ret;
    } 
  }

  public alralio_045_wrap() : this(PriviDorPINVOKE.new_alralio_045_wrap(), true) {
  }

}

}
