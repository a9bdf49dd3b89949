// Binding class the SWIG generator emits for a native std::vector of formbook_cans_wrap; missing from the
// tree, written with the members its callers use (count, indexer, enumeration).
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace PriviDor {

/// <summary>
/// Holds a native vector of formbook_cans_wrap through the pointer in swigCPtr. The public
/// constructor sets swigCMemOwn to true, so Dispose frees that native vector.
/// </summary>
public class vectorformulabookcans : IDisposable, IEnumerable<formbook_cans_wrap> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal vectorformulabookcans(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Hands the raw pointer to other binding calls; a null vector gives a zero pointer instead of
  /// throwing.
  /// </summary>
  internal static HandleRef getCPtr(vectorformulabookcans obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~vectorformulabookcans() {
    Dispose();
  }

  /// <summary>
  /// Both Dispose and the finalizer run this. Under the lock, ownership is cleared and the handle
  /// zeroed, so a second call sees a zero handle and frees nothing twice.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_vectorformulabookcans(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public formbook_cans_wrap this[int index]  {
    get {
      return getitem(index);
    }
  }

  public int Count {
    get {
      return (int)size();
    }
  }

  /// <summary>
  /// Elements are read through the indexer; enumeration stops when the vector changes size.
  /// </summary>
  public IEnumerator<formbook_cans_wrap> GetEnumerator() {
    // The size is read once here and again on every step. A change then throws instead of reading
    // past the end: if the size is 3 and drops to 2 after the first item, the second step throws.
    int currentSize = Count;
    for (int i = 0; i < currentSize; i++) {
      if (Count != currentSize)
        throw new InvalidOperationException("Collection modified.");
      yield return getitem(i);
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  private uint size() {
    uint ret = PriviDorPINVOKE.vectorformulabookcans_size(swigCPtr);
    return ret;
  }

  public vectorformulabookcans() : this(PriviDorPINVOKE.new_vectorformulabookcans__SWIG_0(), true) {
  }

  private formbook_cans_wrap getitem(int index) {
    // The item is wrapped with cMemoryOwn false, so the vector keeps ownership. Any native error
    // left pending by the call is rethrown here.
    formbook_cans_wrap ret = new formbook_cans_wrap(PriviDorPINVOKE.vectorformulabookcans_getitem(swigCPtr, index), false);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
