// Binding class the SWIG generator emits for a native std::vector of string; missing from the
// tree, written with the members its callers use (count, indexer, enumeration).
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace PriviDor {

public class vectorstr : IDisposable, IEnumerable<string> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal vectorstr(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(vectorstr obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~vectorstr() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_vectorstr(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string this[int index]  {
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
  public IEnumerator<string> GetEnumerator() {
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
    uint ret = PriviDorPINVOKE.vectorstr_size(swigCPtr);
    return ret;
  }

  public vectorstr() : this(PriviDorPINVOKE.new_vectorstr__SWIG_0(), true) {
  }

  private string getitem(int index) {
    string ret = PriviDorPINVOKE.vectorstr_getitem(swigCPtr, index);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
