/*
 * Wraps a native formula-book object behind a pointer handle, forwarding each call to the
 * PriviDorPINVOKE bindings with that handle first. The public constructor creates the native
 * object and marks this wrapper as its owner, so Dispose or the finalizer deletes it. Result
 * collections and data wrappers are passed by their own native handles, so the native side works
 * on the caller's objects. Methods that take strings check for a pending exception raised during
 * the native call and rethrow it in .NET before returning.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;

public class MRFormBook : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// cMemoryOwn decides whether Dispose deletes the native object; pass false for a pointer whose
  /// lifetime is managed elsewhere.
  /// </summary>
  internal MRFormBook(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so the native call receives a null pointer rather than a
  /// .NET exception.
  /// </summary>
  internal static HandleRef getCPtr(MRFormBook obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~MRFormBook() {
    Dispose();
  }

  /// <summary>
  /// Ownership is cleared before the delete, so a repeated call never deletes twice; the handle is
  /// zeroed even when not owned.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_MRFormBook(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public MRFormBook() : this(PriviDorPINVOKE.new_MRFormBook(), true) {
  }

  public int OpenDataBase(string strDBPath) {
    int ret = PriviDorPINVOKE.MRFormBook_OpenDataBase(swigCPtr, strDBPath);
    // The native status is only returned after any pending exception has been rethrown.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool CloseFB() {
    bool ret = PriviDorPINVOKE.MRFormBook_CloseFB(swigCPtr);
    return ret;
  }

  public int GetColorsNames(vectorfbname results) {
    int ret = PriviDorPINVOKE.MRFormBook_GetColorsNames(swigCPtr, vectorfbname.getCPtr(results));
    return ret;
  }

  public int GetProductLines(vectorformulabookproductline results) {
    int ret = PriviDorPINVOKE.MRFormBook_GetProductLines(swigCPtr, vectorformulabookproductline.getCPtr(results));
    return ret;
  }

  public int GetFormula(short colorIndex, formbook_prodline_wrap productLine, formula_data_wrap formulaData) {
    int ret = PriviDorPINVOKE.MRFormBook_GetFormula(swigCPtr, colorIndex, formbook_prodline_wrap.getCPtr(productLine), formula_data_wrap.getCPtr(formulaData));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int GetFormulas(formbook_prodline_wrap productLine, formula_data_wrap formulaData) {
    int ret = PriviDorPINVOKE.MRFormBook_GetFormulas(swigCPtr, formbook_prodline_wrap.getCPtr(productLine), formula_data_wrap.getCPtr(formulaData));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int GetCans(vectorformulabookcans cans) {
    int ret = PriviDorPINVOKE.MRFormBook_GetCans(swigCPtr, vectorformulabookcans.getCPtr(cans));
    return ret;
  }

  public void GetColorantNames(vectorstr colorantNames) {
    PriviDorPINVOKE.MRFormBook_GetColorantNames(swigCPtr, vectorstr.getCPtr(colorantNames));
  }

  public formbook_config_wrap GetFormulaBookConfig() {
    // The returned wrapper is created as owner, so disposing it frees the native config.
    formbook_config_wrap ret = new formbook_config_wrap(PriviDorPINVOKE.MRFormBook_GetFormulaBookConfig(swigCPtr), true);
    return ret;
  }

  public int GetColorsName(formbook_color_wrap colorwRap, string colorName, string colorNumber) {
    int ret = PriviDorPINVOKE.MRFormBook_GetColorsName(swigCPtr, formbook_color_wrap.getCPtr(colorwRap), colorName, colorNumber);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
