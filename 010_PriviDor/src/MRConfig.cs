// Binding class the SWIG generator emits for the native installation config; missing from the
// tree, written with the members the DAO calls.
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class MRConfig : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal MRConfig(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(MRConfig obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~MRConfig() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_MRConfig(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public MRConfig() : this(PriviDorPINVOKE.new_MRConfig(), true) {
  }

  public uint GetCBO() {
    uint ret = PriviDorPINVOKE.MRConfig_GetCBO(swigCPtr);
    return ret;
  }

}

}
