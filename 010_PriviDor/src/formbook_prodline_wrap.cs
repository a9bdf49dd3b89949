/*
 * Managed handle to a native product-line record with three string fields: product line, option 2
 * and option 3. Each field is read and written by one native call, and the string setters rethrow
 * any exception the native call left pending. Instances from the public constructor own their
 * native record. Dispose, or the finalizer if Dispose was never called, deletes it and zeroes the
 * handle.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;

public class formbook_prodline_wrap : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal formbook_prodline_wrap(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(formbook_prodline_wrap obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~formbook_prodline_wrap() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // A zero handle means the wrapper was already disposed or wrapped a null pointer, so nothing
      // is freed twice.
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_formbook_prodline_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getProductLine() {
    string ret = PriviDorPINVOKE.formbook_prodline_wrap_getProductLine(swigCPtr);
    return ret;
  }

  public void setProductLine(string name) {
    PriviDorPINVOKE.formbook_prodline_wrap_setProductLine(swigCPtr, name);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getOption2() {
    string ret = PriviDorPINVOKE.formbook_prodline_wrap_getOption2(swigCPtr);
    return ret;
  }

  public void setOption2(string value) {
    PriviDorPINVOKE.formbook_prodline_wrap_setOption2(swigCPtr, value);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getOption3() {
    string ret = PriviDorPINVOKE.formbook_prodline_wrap_getOption3(swigCPtr);
    return ret;
  }

  public void setOption3(string value) {
    PriviDorPINVOKE.formbook_prodline_wrap_setOption3(swigCPtr, value);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Allocates a new native record and marks it owned.
  /// </summary>
  public formbook_prodline_wrap() : this(PriviDorPINVOKE.new_formbook_prodline_wrap(), true) {
  }

}

}
