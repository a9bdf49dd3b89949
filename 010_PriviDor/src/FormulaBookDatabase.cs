/*
 * Wraps a native formula-book database object behind a HandleRef. The public constructor creates
 * the native object from a database path and owns it. OpenDatabase, CloseDatabase, Initialize and
 * AddRecord each forward to one native call and return its bool result. Dispose or the finalizer
 * deletes the owned native object.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;

public class FormulaBookDatabase : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal FormulaBookDatabase(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(FormulaBookDatabase obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~FormulaBookDatabase() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        // The ownership flag is cleared before deleting and the handle is zeroed after, so a
        // repeat Dispose, or the finalizer after an explicit Dispose, never frees the native
        // object twice.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_FormulaBookDatabase(swigCPtr);
        }
        swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public FormulaBookDatabase(string strDatabasePath) : this(PriviDorPINVOKE.new_FormulaBookDatabase(strDatabasePath), true) {
    // A failure in the native constructor is recorded as a pending exception and rethrown here as
    // a managed exception.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool OpenDatabase() {
    bool ret = PriviDorPINVOKE.FormulaBookDatabase_OpenDatabase(swigCPtr);
    return ret;
  }

  public bool CloseDatabase() {
    bool ret = PriviDorPINVOKE.FormulaBookDatabase_CloseDatabase(swigCPtr);
    return ret;
  }

  public bool Initialize() {
    bool ret = PriviDorPINVOKE.FormulaBookDatabase_Initialize(swigCPtr);
    return ret;
  }

  public bool AddRecord(CUniversalRecord oUniversalRecord) {
    bool ret = PriviDorPINVOKE.FormulaBookDatabase_AddRecord(swigCPtr, CUniversalRecord.getCPtr(oUniversalRecord));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
