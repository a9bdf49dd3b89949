/*
 * Managed handle to a native color record. It holds a name, a number, an index, a
 * NativeReflsGeometry integer and three float-array fields: refls_0_45, refls_alralioIncluded and
 * refls_colorgenIncluded. The scalar fields use get/set method pairs, while the arrays are
 * properties that move raw float pointers wrapped as SWIGTYPE_p_float. Only instances made by the
 * public constructor, or wrapped with cMemoryOwn true, delete their native object when disposed.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;

public class fandeck_color_wrap : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True only while this wrapper is responsible for deleting the native object; Dispose clears it
  /// before calling the native delete.
  /// </summary>
  protected bool swigCMemOwn;

  internal fandeck_color_wrap(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(fandeck_color_wrap obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~fandeck_color_wrap() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_fandeck_color_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getName() {
    string ret = PriviDorPINVOKE.fandeck_color_wrap_getName(swigCPtr);
    return ret;
  }

  public string getNumber() {
    string ret = PriviDorPINVOKE.fandeck_color_wrap_getNumber(swigCPtr);
    return ret;
  }

  public int getIndex() {
    int ret = PriviDorPINVOKE.fandeck_color_wrap_getIndex(swigCPtr);
    return ret;
  }

  public int getNativeReflsGeometry() {
    int ret = PriviDorPINVOKE.fandeck_color_wrap_getNativeReflsGeometry(swigCPtr);
    return ret;
  }

  public void setName(string name) {
    PriviDorPINVOKE.fandeck_color_wrap_setName(swigCPtr, name);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void setNumber(string number) {
    PriviDorPINVOKE.fandeck_color_wrap_setNumber(swigCPtr, number);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The int setters skip the pending-exception check that the string setters perform.
  /// </summary>
  public void setIndex(int index) {
    PriviDorPINVOKE.fandeck_color_wrap_setIndex(swigCPtr, index);
  }

  public void setNativeReflsGeometry(int geometry) {
    PriviDorPINVOKE.fandeck_color_wrap_setNativeReflsGeometry(swigCPtr, geometry);
  }

  public SWIGTYPE_p_float refls_0_45 {
    set {
      // getCPtr turns a null value into a zero pointer for the native setter.
      PriviDorPINVOKE.fandeck_color_wrap_refls_0_45_set(swigCPtr, SWIGTYPE_p_float.getCPtr(value));
    } 
    get {
      global::System.IntPtr cPtr = PriviDorPINVOKE.fandeck_color_wrap_refls_0_45_get(swigCPtr);
      // A zero pointer yields null; otherwise the returned address is wrapped with ownership
      // false, so the caller's wrapper is not marked as owning the floats.
      SWIGTYPE_p_float ret = (cPtr == global::System.IntPtr.Zero) ? null : new SWIGTYPE_p_float(cPtr, false);
      return ret;
    } 
  }

  public SWIGTYPE_p_float refls_alralioIncluded {
    set {
      PriviDorPINVOKE.fandeck_color_wrap_refls_alralioIncluded_set(swigCPtr, SWIGTYPE_p_float.getCPtr(value));
    } 
    get {
      global::System.IntPtr cPtr = PriviDorPINVOKE.fandeck_color_wrap_refls_alralioIncluded_get(swigCPtr);
      // Same null mapping and non-owning wrap as refls_0_45.
      SWIGTYPE_p_float ret = (cPtr == global::System.IntPtr.Zero) ? null : new SWIGTYPE_p_float(cPtr, false);
      return ret;
    } 
  }

  public SWIGTYPE_p_float refls_colorgenIncluded {
    set {
      PriviDorPINVOKE.fandeck_color_wrap_refls_colorgenIncluded_set(swigCPtr, SWIGTYPE_p_float.getCPtr(value));
    } 
    get {
      global::System.IntPtr cPtr = PriviDorPINVOKE.fandeck_color_wrap_refls_colorgenIncluded_get(swigCPtr);
      // Same null mapping and non-owning wrap as refls_0_45.
      SWIGTYPE_p_float ret = (cPtr == global::System.IntPtr.Zero) ? null : new SWIGTYPE_p_float(cPtr, false);
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a new native color and takes ownership of it, so Dispose will delete it.
  /// </summary>
  public fandeck_color_wrap() : this(PriviDorPINVOKE.new_fandeck_color_wrap(), true) {
  }

}

}
