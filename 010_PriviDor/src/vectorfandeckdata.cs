/*
 * Exposes a native vector of fandeck_color_wrap elements as a list-like .NET collection,
 * forwarding each operation through PriviDorPINVOKE on the held handle. Ownership works as in the
 * other wrappers: an owned vector is deleted at most once, by Dispose or the finalizer. The
 * indexer wraps elements with false as the ownership flag. CopyTo goes through getitemcopy, which
 * passes true. Most calls that pass an index, count or element check SWIGPendingException
 * afterwards and rethrow native errors. The nested enumerator records Count when created. It stops
 * moving once it reaches the end or sees that Count has changed.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;
using System.Collections;

public class vectorfandeckdata : IDisposable, System.Collections.Generic.IEnumerable<fandeck_color_wrap>
 , System.Collections.IEnumerable 
 {
  internal HandleRef swigCPtr;
  /// <summary>
  /// True while this object must delete the native vector; Dispose clears it before deleting.
  /// </summary>
  protected bool swigCMemOwn;

  internal vectorfandeckdata(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(vectorfandeckdata obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~vectorfandeckdata() {
    Dispose();
  }

  /// <summary>
  /// Same once-only teardown as the other wrappers: delete if owned, zero the handle, suppress
  /// finalization.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_vectorfandeckdata(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Starts from an empty owned vector and Adds elements in enumeration order. The typed foreach
  /// throws InvalidCastException on an element that is not a fandeck_color_wrap.
  /// </summary>
  public vectorfandeckdata(System.Collections.ICollection c) : this() {
    if (c == null)
      throw new ArgumentNullException("c");
    foreach (fandeck_color_wrap element in c) {
      this.Add(element);
    }
  }

  public bool IsFixedSize {
    get {
      return false;
    }
  }

  public bool IsReadOnly {
    get {
      return false;
    }
  }

  /// <summary>
  /// Get goes through getitem and set through setitem; both rethrow any pending native error, such
  /// as an index out of range.
  /// </summary>
  public fandeck_color_wrap this[int index]  {
    get {
      return getitem(index);
    }
    set {
      setitem(index, value);
    }
  }

  public int Capacity {
    get {
      return (int)capacity();
    }
    set {
      // The int is compared with the uint size as a long, so any negative value also throws. With
      // Count 5, setting 3 or -1 throws, and setting 10 reserves room for 10.
      if (value < size())
        throw new ArgumentOutOfRangeException("Capacity");
      reserve((uint)value);
    }
  }

  public int Count {
    get {
      // Each read asks the native side for the size; nothing is cached.
      return (int)size();
    }
  }

  public bool IsSynchronized {
    get {
      return false;
    }
  }

  public void CopyTo(fandeck_color_wrap[] array)
  {
    // Copies the whole vector from its first element into the array starting at slot 0.
    CopyTo(0, array, 0, this.Count);
  }

  public void CopyTo(fandeck_color_wrap[] array, int arrayIndex)
  {
    CopyTo(0, array, arrayIndex, this.Count);
  }

  /// <summary>
  /// Checks run in order: null array, negative index, arrayIndex or count, multi-dimensional array,
  /// then range. With Count 4, index 2 and count 3, 2+3 &gt; 4 throws. Each element comes from
  /// getitemcopy, so every slot gets a wrapper created with true.
  /// </summary>
  public void CopyTo(int index, fandeck_color_wrap[] array, int arrayIndex, int count)
  {
    if (array == null)
      throw new ArgumentNullException("array");
    if (index < 0)
      throw new ArgumentOutOfRangeException("index", "Value is less than zero");
	if (arrayIndex < 0)
      throw new ArgumentOutOfRangeException("arrayIndex", "Value is less than zero");
    if (count < 0)
      throw new ArgumentOutOfRangeException("count", "Value is less than zero");
    if (array.Rank > 1)
      throw new ArgumentException("Multi dimensional array.", "array");
    if (index+count > this.Count || arrayIndex+count > array.Length)
      throw new ArgumentException("Number of elements to copy is too large.");
    for (int i=0; i<count; i++)
      array.SetValue(getitemcopy(index+i), arrayIndex+i);
  }

  System.Collections.Generic.IEnumerator<fandeck_color_wrap> System.Collections.Generic.IEnumerable<fandeck_color_wrap>.GetEnumerator() {
	  return new vectorfandeckdataEnumerator(this);
  }


  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new vectorfandeckdataEnumerator(this);
  }

  /// <summary>
  /// The public typed overload is the one foreach picks for this type; the two explicit interface
  /// versions return the same enumerator class.
  /// </summary>
  public vectorfandeckdataEnumerator GetEnumerator() {
    return new vectorfandeckdataEnumerator(this);
  }

  // Type-safe enumerator
  /// Note that the IEnumerator documentation requires an InvalidOperationException to be thrown
  /// whenever the collection is modified. This has been done for changes in the size of the
  /// collection but not when one of the elements of the collection is modified as it is a bit
  /// tricky to detect unmanaged code that modifies the collection under our feet.
  public sealed class vectorfandeckdataEnumerator : System.Collections.Generic.IEnumerator<fandeck_color_wrap>
, System.Collections.IEnumerator 
    {
    private vectorfandeckdata collectionRef;
    /// <summary>
    /// Starts at -1, meaning MoveNext has not yet been called.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Holds the element read by the last successful MoveNext; null after a failed move, Reset or
    /// Dispose, and Current then throws.
    /// </summary>
    private object currentObject;
    /// <summary>
    /// Count recorded at creation; any later difference ends enumeration.
    /// </summary>
    private int currentSize;

    public vectorfandeckdataEnumerator(vectorfandeckdata collection) {
      collectionRef = collection;
      currentIndex = -1;
      currentObject = null;
      currentSize = collectionRef.Count;
    }

    // Type-safe iterator Current
    /// Current gets an element at the current index. Current throws an InvalidOperation
    /// when the collection is modified as it is not specified in what state the index will be left.
    public fandeck_color_wrap Current {
      // Before the first MoveNext this throws "not started". After a MoveNext that returned false,
      // currentObject is null, so the last check throws.
      get {
        if (currentIndex == -1)
	  throw new InvalidOperationException("Enumeration not started.");
        if (currentIndex > currentSize - 1)
	  throw new InvalidOperationException("Enumeration finished.");
        if (currentObject == null)
	  throw new InvalidOperationException("Collection modified.");
        return (fandeck_color_wrap)currentObject;
      }
    }

    // Type-unsafe IEnumerator.Current
    object System.Collections.IEnumerator.Current {
      get {
        return Current;
      }
    }

    // Type-unsafe IEnumerator.MoveNext
    /// MoveNext throws an InvalidOperation when the collection is modified.
    /// This behaviour is different from other enumerators which continue through as much as
    /// they can. This enumerator will stop even when elements are just modified.
    public bool MoveNext() {
      // Moves only if a next index exists and Count still equals the recorded size. With size 3 at
      // index 1, it moves to 2 and reads that element. The next call fails 3 < 3 and returns
      // false. If an Add had made Count 4, it returns false because the sizes differ.
      int size = collectionRef.Count;
      bool moveOkay = (currentIndex+1 < size) && (size == currentSize);
      if (moveOkay) {
	currentIndex++;
	// Reads through the indexer, so each step builds a new wrapper with false as its ownership
	// flag.
	currentObject = collectionRef[currentIndex];
      } else {
	currentObject = null;
      }
      return moveOkay;
    }

    // Type-unsafe IEnumerator.Reset
    public void Reset() {
      // Position is cleared before the size check, so even when this throws the enumerator is back
      // at its start.
      currentIndex = -1;
      currentObject = null;
      if (collectionRef.Count != currentSize) {
	throw new InvalidOperationException("Collection modified.");
      }
    }

    /// <summary>
    /// Only clears the position; it does not touch the vector or its native memory.
    /// </summary>
    public void Dispose() {
        currentIndex = -1;
        currentObject = null;
    }
  }

  private uint size() {
    uint ret = PriviDorPINVOKE.vectorfandeckdata_size(swigCPtr);
    return ret;
  }

  private uint capacity() {
    uint ret = PriviDorPINVOKE.vectorfandeckdata_capacity(swigCPtr);
    return ret;
  }

  private void reserve(uint n) {
    PriviDorPINVOKE.vectorfandeckdata_reserve(swigCPtr, n);
  }

  /// <summary>
  /// Creates an empty native vector owned by this instance.
  /// </summary>
  public vectorfandeckdata() : this(PriviDorPINVOKE.new_vectorfandeckdata__SWIG_0(), true) {
  }

  /// <summary>
  /// Builds an owned native copy of other; a null other is passed as a zero handle, and any native
  /// error is rethrown.
  /// </summary>
  public vectorfandeckdata(vectorfandeckdata other) : this(PriviDorPINVOKE.new_vectorfandeckdata__SWIG_1(vectorfandeckdata.getCPtr(other)), true) {
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Creates an owned empty vector with the given initial capacity, rethrowing any native error
  /// such as one for a bad value.
  /// </summary>
  public vectorfandeckdata(int capacity) : this(PriviDorPINVOKE.new_vectorfandeckdata__SWIG_2(capacity), true) {
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  private fandeck_color_wrap getitemcopy(int index) {
    // Passes true, so the returned wrapper owns its native copy of the element.
    fandeck_color_wrap ret = new fandeck_color_wrap(PriviDorPINVOKE.vectorfandeckdata_getitemcopy(swigCPtr, index), true);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private fandeck_color_wrap getitem(int index) {
    // Passes false, so disposing the returned wrapper leaves the stored element in place.
    fandeck_color_wrap ret = new fandeck_color_wrap(PriviDorPINVOKE.vectorfandeckdata_getitem(swigCPtr, index), false);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private void setitem(int index, fandeck_color_wrap val) {
    PriviDorPINVOKE.vectorfandeckdata_setitem(swigCPtr, index, fandeck_color_wrap.getCPtr(val));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void Clear() {
    // No pending-error check follows, unlike the calls that take an index or element.
    PriviDorPINVOKE.vectorfandeckdata_Clear(swigCPtr);
  }

  public void Add(fandeck_color_wrap x) {
    PriviDorPINVOKE.vectorfandeckdata_Add(swigCPtr, fandeck_color_wrap.getCPtr(x));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddRange(vectorfandeckdata values) {
    PriviDorPINVOKE.vectorfandeckdata_AddRange(swigCPtr, vectorfandeckdata.getCPtr(values));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public vectorfandeckdata GetRange(int index, int count) {
    IntPtr cPtr = PriviDorPINVOKE.vectorfandeckdata_GetRange(swigCPtr, index, count);
    // A zero pointer becomes null; otherwise the new sub-vector is owned by the returned wrapper.
    vectorfandeckdata ret = (cPtr == IntPtr.Zero) ? null : new vectorfandeckdata(cPtr, true);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Insert(int index, fandeck_color_wrap x) {
    PriviDorPINVOKE.vectorfandeckdata_Insert(swigCPtr, index, fandeck_color_wrap.getCPtr(x));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void InsertRange(int index, vectorfandeckdata values) {
    PriviDorPINVOKE.vectorfandeckdata_InsertRange(swigCPtr, index, vectorfandeckdata.getCPtr(values));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveAt(int index) {
    PriviDorPINVOKE.vectorfandeckdata_RemoveAt(swigCPtr, index);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveRange(int index, int count) {
    PriviDorPINVOKE.vectorfandeckdata_RemoveRange(swigCPtr, index, count);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public static vectorfandeckdata Repeat(fandeck_color_wrap value, int count) {
    IntPtr cPtr = PriviDorPINVOKE.vectorfandeckdata_Repeat(fandeck_color_wrap.getCPtr(value), count);
    // Builds a new owned vector holding count copies of value; a zero pointer becomes null before
    // the pending check.
    vectorfandeckdata ret = (cPtr == IntPtr.Zero) ? null : new vectorfandeckdata(cPtr, true);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Reverse() {
    // Reverses the whole vector in place, with no pending-error check.
    PriviDorPINVOKE.vectorfandeckdata_Reverse__SWIG_0(swigCPtr);
  }

  public void Reverse(int index, int count) {
    PriviDorPINVOKE.vectorfandeckdata_Reverse__SWIG_1(swigCPtr, index, count);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetRange(int index, vectorfandeckdata values) {
    // Overwrites elements starting at index with those of values; any native range error is
    // rethrown here.
    PriviDorPINVOKE.vectorfandeckdata_SetRange(swigCPtr, index, vectorfandeckdata.getCPtr(values));
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
