// Binding class the SWIG generator emits for the native fandeck engine; missing from the tree,
// written with the members the DAO calls.
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class CMRFandeck : IDisposable {
  /// <summary>
  /// The native object pointer, wrapped in HandleRef so this wrapper stays alive during each
  /// P/Invoke call that uses it.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True only for wrappers that created their native object through the public constructor; only
  /// those delete it in Dispose.
  /// </summary>
  protected bool swigCMemOwn;

  internal CMRFandeck(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CMRFandeck obj) {
    // A null wrapper is passed to native code as a zero pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer still deletes the native object of an owning wrapper that was never disposed.
  /// </summary>
  ~CMRFandeck() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // Zeroing the handle makes a second Dispose, or the finalizer after Dispose, do nothing.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_CMRFandeck(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public CMRFandeck() : this(PriviDorPINVOKE.new_CMRFandeck(), true) {
  }

  public int CreateNewDatabase(string strDBPath) {
    int ret = PriviDorPINVOKE.CMRFandeck_CreateNewDatabase(swigCPtr, strDBPath);
    // A native error is recorded as a pending exception and rethrown here, so the return code is
    // lost in that case; CloseDatabase and the colour calls make no such check.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int OpenDatabase(string strDBPath) {
    int ret = PriviDorPINVOKE.CMRFandeck_OpenDatabase(swigCPtr, strDBPath);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool CloseDatabase() {
    bool ret = PriviDorPINVOKE.CMRFandeck_CloseDatabase(swigCPtr);
    return ret;
  }

  public int AddFandeckColors(vectorfandeckdata colors) {
    int ret = PriviDorPINVOKE.CMRFandeck_AddFandeckColors(swigCPtr, vectorfandeckdata.getCPtr(colors));
    return ret;
  }

  public int GetFandeckColors(vectorfandeckdata colors) {
    int ret = PriviDorPINVOKE.CMRFandeck_GetFandeckColors(swigCPtr, vectorfandeckdata.getCPtr(colors));
    return ret;
  }

}

}
