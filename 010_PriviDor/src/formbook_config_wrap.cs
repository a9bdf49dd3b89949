// Binding class the SWIG generator emits for the native formula-book configuration; missing from
// the tree, written with the members MRFormBook and the DAO call.
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class formbook_config_wrap : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal formbook_config_wrap(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(formbook_config_wrap obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~formbook_config_wrap() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_formbook_config_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getCanName(int index) {
    string ret = PriviDorPINVOKE.formbook_config_wrap_getCanName(swigCPtr, index);
    return ret;
  }

}

}
