// Binding class the SWIG generator emits for a native std::vector of formula_data_wrap; missing from the
// tree, written with the members its callers use (count, indexer, enumeration).
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace PriviDor {

/// <summary>
/// Holds a native vector of formula_data_wrap through swigCPtr. Native memory is freed on Dispose
/// only while swigCMemOwn is true, as it is after the public constructor.
/// </summary>
public class vectorformuladata : IDisposable, IEnumerable<formula_data_wrap> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal vectorformuladata(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other binding calls take this vector. Null maps to a zero pointer rather than throwing.
  /// </summary>
  internal static HandleRef getCPtr(vectorformuladata obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~vectorformuladata() {
    Dispose();
  }

  /// <summary>
  /// Shared by Dispose and the finalizer. Dropping ownership and zeroing the handle inside the lock
  /// makes a repeated call a no-op, so the native vector is freed at most once.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_vectorformuladata(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public formula_data_wrap this[int index]  {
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
  public IEnumerator<formula_data_wrap> GetEnumerator() {
    // Count is captured here and compared on each step. If it was 4 and becomes 5 after two items,
    // the third step throws InvalidOperationException.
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
    uint ret = PriviDorPINVOKE.vectorformuladata_size(swigCPtr);
    return ret;
  }

  public vectorformuladata() : this(PriviDorPINVOKE.new_vectorformuladata__SWIG_0(), true) {
  }

  private formula_data_wrap getitem(int index) {
    // The item is created without ownership, so it stays owned by this vector. A native error
    // pending from the call is raised as a managed exception.
    formula_data_wrap ret = new formula_data_wrap(PriviDorPINVOKE.vectorformuladata_getitem(swigCPtr, index), false);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
