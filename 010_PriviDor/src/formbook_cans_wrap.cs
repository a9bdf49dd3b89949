/*
 * Wraps a native object through PriviDorPINVOKE calls that get and set its name, short name and
 * float volume. An instance made by the public constructor owns the native object; one built from
 * an existing pointer with cMemoryOwn false leaves the native memory alone on disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class formbook_cans_wrap : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal formbook_cans_wrap(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(formbook_cans_wrap obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~formbook_cans_wrap() {
    Dispose();
  }

  /// <summary>
  /// The ownership flag is cleared before the native delete and the handle zeroed after, so calling
  /// this again, or from the finalizer, deletes nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_formbook_cans_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getName() {
    string ret = PriviDorPINVOKE.formbook_cans_wrap_getName(swigCPtr);
    return ret;
  }

  public void setName(string value) {
    PriviDorPINVOKE.formbook_cans_wrap_setName(swigCPtr, value);
    // Errors raised natively while setting a string are stored as pending and rethrown here as
    // managed exceptions.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getShortName() {
    string ret = PriviDorPINVOKE.formbook_cans_wrap_getShortName(swigCPtr);
    return ret;
  }

  public void setShortName(string value) {
    PriviDorPINVOKE.formbook_cans_wrap_setShortName(swigCPtr, value);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public float getVolume() {
    float ret = PriviDorPINVOKE.formbook_cans_wrap_getVolume(swigCPtr);
    return ret;
  }

  public void setVolume(float value) {
    PriviDorPINVOKE.formbook_cans_wrap_setVolume(swigCPtr, value);
  }

  public formbook_cans_wrap() : this(PriviDorPINVOKE.new_formbook_cans_wrap(), true) {
  }

}

}
