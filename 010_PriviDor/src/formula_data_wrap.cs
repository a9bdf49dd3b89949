/*
 * Wraps one native formula record behind a HandleRef, forwarding every get and set to a
 * PriviDorPINVOKE call on that handle. The public constructor asks the native side for a new
 * record and marks it owned. Dispose, or the finalizer, deletes an owned record at most once. The
 * internal constructor can also wrap a pointer without ownership. The two string setters check
 * SWIGPendingException after the call and rethrow any error recorded natively. Pointer-valued
 * fields come back as new wrapper objects, or null for a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class formula_data_wrap : IDisposable {
  internal HandleRef swigCPtr;
  /// <summary>
  /// True while this object must delete the native record; Dispose clears it before deleting, so a
  /// repeated call cannot delete twice.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// HandleRef keeps this wrapper reachable for the duration of any platform call that receives the
  /// handle.
  /// </summary>
  internal formula_data_wrap(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(formula_data_wrap obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of
    // failing here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Covers objects never disposed explicitly; Dispose suppresses it after an explicit call.
  /// </summary>
  ~formula_data_wrap() {
    Dispose();
  }

  public virtual void Dispose() {
    // The lock keeps two threads calling Dispose at once from both passing the ownership check.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_formula_data_wrap(swigCPtr);
        }
        // Zeroing the handle, even for a pointer that was not owned, makes every later Dispose
        // skip this block.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getProductLine() {
    string ret = PriviDorPINVOKE.formula_data_wrap_getProductLine(swigCPtr);
    return ret;
  }

  public void setProductLine(string name) {
    PriviDorPINVOKE.formula_data_wrap_setProductLine(swigCPtr, name);
    // An error recorded by the native setter is pending after the call returns; Retrieve takes it
    // and it is thrown here.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getBase() {
    string ret = PriviDorPINVOKE.formula_data_wrap_getBase(swigCPtr);
    return ret;
  }

  public void setBase(string name) {
    PriviDorPINVOKE.formula_data_wrap_setBase(swigCPtr, name);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public SWIGTYPE_p_short icolorant {
    set {
      PriviDorPINVOKE.formula_data_wrap_icolorant_set(swigCPtr, SWIGTYPE_p_short.getCPtr(value));
    } 
    get {
      // A zero pointer reads as null; otherwise each read builds a new wrapper over the returned
      // pointer, with false as its second argument.
      IntPtr cPtr = PriviDorPINVOKE.formula_data_wrap_icolorant_get(swigCPtr);
      SWIGTYPE_p_short ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_short(cPtr, false);
      return ret;
    } 
  }

  public SWIGTYPE_p_short ishot1 {
    set {
      PriviDorPINVOKE.formula_data_wrap_ishot1_set(swigCPtr, SWIGTYPE_p_short.getCPtr(value));
    } 
    get {
      IntPtr cPtr = PriviDorPINVOKE.formula_data_wrap_ishot1_get(swigCPtr);
      SWIGTYPE_p_short ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_short(cPtr, false);
      return ret;
    } 
  }

  public SWIGTYPE_p_short ishot2 {
    set {
      PriviDorPINVOKE.formula_data_wrap_ishot2_set(swigCPtr, SWIGTYPE_p_short.getCPtr(value));
    } 
    get {
      IntPtr cPtr = PriviDorPINVOKE.formula_data_wrap_ishot2_get(swigCPtr);
      SWIGTYPE_p_short ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_short(cPtr, false);
      return ret;
    } 
  }

  public SWIGTYPE_p_short ihalf_shot_flag {
    set {
      PriviDorPINVOKE.formula_data_wrap_ihalf_shot_flag_set(swigCPtr, SWIGTYPE_p_short.getCPtr(value));
    } 
    get {
      IntPtr cPtr = PriviDorPINVOKE.formula_data_wrap_ihalf_shot_flag_get(swigCPtr);
      SWIGTYPE_p_short ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_short(cPtr, false);
      return ret;
    } 
  }

  public SWIGTYPE_p_short iquarter_shot_flag {
    set {
      PriviDorPINVOKE.formula_data_wrap_iquarter_shot_flag_set(swigCPtr, SWIGTYPE_p_short.getCPtr(value));
    } 
    get {
      IntPtr cPtr = PriviDorPINVOKE.formula_data_wrap_iquarter_shot_flag_get(swigCPtr);
      SWIGTYPE_p_short ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_short(cPtr, false);
      return ret;
    } 
  }

  /// <summary>
  /// Plain short value copied across the boundary in both directions; no pending-error check is
  /// made.
  /// </summary>
  public short iquantity {
    set {
      PriviDorPINVOKE.formula_data_wrap_iquantity_set(swigCPtr, value);
    } 
    get {
      short ret = PriviDorPINVOKE.formula_data_wrap_iquantity_get(swigCPtr);
      return ret;
    } 
  }

  public short imisc_flags {
    set {
      PriviDorPINVOKE.formula_data_wrap_imisc_flags_set(swigCPtr, value);
    } 
    get {
      short ret = PriviDorPINVOKE.formula_data_wrap_imisc_flags_get(swigCPtr);
      return ret;
    } 
  }

  public SWIGTYPE_p_float fcost {
    set {
      PriviDorPINVOKE.formula_data_wrap_fcost_set(swigCPtr, SWIGTYPE_p_float.getCPtr(value));
    } 
    get {
      IntPtr cPtr = PriviDorPINVOKE.formula_data_wrap_fcost_get(swigCPtr);
      SWIGTYPE_p_float ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_float(cPtr, false);
      return ret;
    } 
  }

  public short imessageID {
    set {
      PriviDorPINVOKE.formula_data_wrap_imessageID_set(swigCPtr, value);
    } 
    get {
      short ret = PriviDorPINVOKE.formula_data_wrap_imessageID_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a fresh native record and passes true, so this instance owns it and Dispose deletes
  /// it.
  /// </summary>
  public formula_data_wrap() : this(PriviDorPINVOKE.new_formula_data_wrap(), true) {
  }

}

}
