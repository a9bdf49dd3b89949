/*
 * Managed handle to a native formula-book color record. Its fields are name, number, spare,
 * database name, database path and index, and a getter returns its formula data as a
 * vectorformuladata list. Each accessor makes one native call on the stored handle, and the string
 * setters then rethrow any pending native exception. The parameterless constructor creates and
 * owns the native record, and Dispose deletes it only when owned.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;

public class formbook_color_wrap : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Set by the constructor; Dispose clears it before the native delete, so the record is deleted
  /// at most once.
  /// </summary>
  protected bool swigCMemOwn;

  internal formbook_color_wrap(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(formbook_color_wrap obj) {
    // Lets other wrappers pass this record to native calls; a null record becomes a zero handle.
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~formbook_color_wrap() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_formbook_color_wrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string getName() {
    string ret = PriviDorPINVOKE.formbook_color_wrap_getName(swigCPtr);
    return ret;
  }

  public void setName(string name) {
    PriviDorPINVOKE.formbook_color_wrap_setName(swigCPtr, name);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getNumber() {
    string ret = PriviDorPINVOKE.formbook_color_wrap_getNumber(swigCPtr);
    return ret;
  }

  public void setNumber(string number) {
    PriviDorPINVOKE.formbook_color_wrap_setNumber(swigCPtr, number);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getSpare() {
    string ret = PriviDorPINVOKE.formbook_color_wrap_getSpare(swigCPtr);
    return ret;
  }

  public void setSpare(string spare) {
    PriviDorPINVOKE.formbook_color_wrap_setSpare(swigCPtr, spare);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getDBName() {
    string ret = PriviDorPINVOKE.formbook_color_wrap_getDBName(swigCPtr);
    return ret;
  }

  public void setDBName(string dbName) {
    PriviDorPINVOKE.formbook_color_wrap_setDBName(swigCPtr, dbName);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getDBPath() {
    string ret = PriviDorPINVOKE.formbook_color_wrap_getDBPath(swigCPtr);
    return ret;
  }

  public void setDBPath(string dbPath) {
    PriviDorPINVOKE.formbook_color_wrap_setDBPath(swigCPtr, dbPath);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public int getIndex() {
    int ret = PriviDorPINVOKE.formbook_color_wrap_getIndex(swigCPtr);
    return ret;
  }

  public void setIndex(int value) {
    // This int setter is not followed by a pending-exception check.
    PriviDorPINVOKE.formbook_color_wrap_setIndex(swigCPtr, value);
  }

  public vectorformuladata getFormulaData() {
    // The list is wrapped with ownership false, so disposing it leaves the native formula data in
    // place. It refers to whatever the native getter returned for this record's handle.
    vectorformuladata ret = new vectorformuladata(PriviDorPINVOKE.formbook_color_wrap_getFormulaData(swigCPtr), false);
    return ret;
  }

  /// <summary>
  /// Creates a fresh native record owned by this wrapper.
  /// </summary>
  public formbook_color_wrap() : this(PriviDorPINVOKE.new_formbook_color_wrap(), true) {
  }

}

}
