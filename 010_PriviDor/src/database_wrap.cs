/*
 * Managed handle to a native record with four string fields: name, path, part and version. Each
 * field is read and written through a getter/setter pair on PriviDorPINVOKE. The public
 * constructor allocates and owns a fresh native object. The internal constructor wraps an existing
 * pointer; with cMemoryOwn false, as vectordbwrap's indexer passes, disposal leaves the native
 * memory alone.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;

public class database_wrap : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal database_wrap(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(database_wrap obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of a
    // NullReferenceException being raised here.
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~database_wrap() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_database_wrap(swigCPtr);
        }
        // The handle is zeroed even when the object was not owned, so later calls on this wrapper
        // pass a null pointer.
        swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getName() {
    string ret = PriviDorPINVOKE.database_wrap_getName(swigCPtr);
    return ret;
  }

  public void setName(string value) {
    PriviDorPINVOKE.database_wrap_setName(swigCPtr, value);
    // Each string setter checks for a native error afterwards and rethrows it; the getters do not
    // check.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getPath() {
    string ret = PriviDorPINVOKE.database_wrap_getPath(swigCPtr);
    return ret;
  }

  public void setPath(string value) {
    PriviDorPINVOKE.database_wrap_setPath(swigCPtr, value);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getPart() {
    string ret = PriviDorPINVOKE.database_wrap_getPart(swigCPtr);
    return ret;
  }

  public void setPart(string value) {
    PriviDorPINVOKE.database_wrap_setPart(swigCPtr, value);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getVersion() {
    string ret = PriviDorPINVOKE.database_wrap_getVersion(swigCPtr);
    return ret;
  }

  public void setVersion(string value) {
    PriviDorPINVOKE.database_wrap_setVersion(swigCPtr, value);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public database_wrap() : this(PriviDorPINVOKE.new_database_wrap(), true) {
  }

}

}
