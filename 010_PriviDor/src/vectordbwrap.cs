/*
 * Exposes a native vector of database_wrap entries as a managed list, with an indexer, Count,
 * Capacity, CopyTo, and range, insert and remove operations. The instance owns its native vector
 * whenever it comes from a public constructor, GetRange or Repeat, and Dispose or the finalizer
 * then deletes it. Element access has two forms: the indexer returns non-owning wrappers, while
 * CopyTo fills arrays with owning copies. The nested enumerator reads through the indexer and
 * compares Count against a snapshot taken at its creation.
 */
namespace PriviDor {
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Managed list over a native vector of database_wrap entries. Every operation goes through
/// PriviDorPINVOKE on the handle in swigCPtr, so nothing is cached on the managed side.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2216:DisposableTypesShouldDeclareFinalizer", Justification="Usages of this class have proper Disposes, so finalizers are not needed.")]
public class vectordbwrap : IDisposable, IEnumerable<database_wrap>
 {
  private HandleRef swigCPtr;
  /// <summary>
  /// True when Dispose must delete the native vector; false for vectors wrapped without ownership
  /// through the internal constructor.
  /// </summary>
  protected bool swigCMemOwn;

  internal vectordbwrap(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(vectordbwrap obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~vectordbwrap() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_vectordbwrap(swigCPtr);
        }
        swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

 
        /// <summary>
        /// Builds an empty owned vector first, then appends each element. The foreach casts every
        /// item to database_wrap, so a collection holding other types throws InvalidCastException.
        /// </summary>
        public vectordbwrap(ICollection c) : this() {
            if (c == null)
                throw new ArgumentNullException("c");
            foreach (database_wrap element in c) {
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
        /// Get wraps the pointer from vectordbwrap_getitem with ownership false, so disposing the
        /// result never deletes anything; CopyTo uses getitemcopy instead, whose results are owned.
        /// </summary>
        public database_wrap this[int index]  {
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
                // Capacity cannot drop below the element count: with 3 elements, setting 2 throws
                // and setting 10 reserves room for 10. Because value is at least size here, the
                // uint cast never sees a negative number.
                if (value < size())
                    throw new ArgumentOutOfRangeException("Capacity");
                this.reserve((uint)value);
            }
        }

        public int Count {
            get {
                return (int)size();
            }
        }

        public bool IsSynchronized {
            get {
                return false;
            }
        }

        public void CopyTo(database_wrap[] array)
        {
            // Copies every element into the array, starting at array position 0.
            CopyTo(0, array, 0, this.Count);
        }

        public void CopyTo(database_wrap[] array, int arrayIndex)
        {
            CopyTo(0, array, arrayIndex, this.Count);
        }

        public void CopyTo(int index, database_wrap[] array, int arrayIndex, int count)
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
            // All bounds are checked before anything is copied, so a failure leaves the array
            // untouched. Example: Count 5, index 3, count 3 gives 6 > 5, which throws.
            if (index+count > this.Count || arrayIndex+count > array.Length)
                throw new ArgumentException("Number of elements to copy is too large.");
            for (int i=0; i<count; i++)
                array.SetValue(getitemcopy(index+i), arrayIndex+i);
        }

        #region IEnumerable<database_wrap> Members
        IEnumerator<database_wrap> IEnumerable<database_wrap>.GetEnumerator()
        {
            return new vectordbwrapEnumerator(this);
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return new vectordbwrapEnumerator(this);
        }

        /// <summary>
        /// This public, concretely typed overload is the one foreach binds to on a vectordbwrap
        /// variable; the two explicit interface versions serve callers that hold interface types.
        /// </summary>
        public vectordbwrapEnumerator GetEnumerator() {
            return new vectordbwrapEnumerator(this);
        }

        // Type-safe enumerator
        /// Note that the IEnumerator documentation requires an InvalidOperationException to be thrown
        /// whenever the collection is modified. This has been done for changes in the size of the
        /// collection but not when one of the elements of the collection is modified as it is a bit
        /// tricky to detect unmanaged code that modifies the collection under our feet.
        public sealed class vectordbwrapEnumerator : IEnumerator<database_wrap>, IDisposable
        {
            private vectordbwrap collectionRef;
            /// <summary>
            /// -1 before the first MoveNext; it advances only while the size matches the snapshot.
            /// </summary>
            private int currentIndex;
            /// <summary>
            /// Holds the element fetched by the last successful MoveNext; null means Current has
            /// nothing to return.
            /// </summary>
            private object currentObject;
            /// <summary>
            /// Count captured at construction and compared on every MoveNext and Reset to detect
            /// additions or removals.
            /// </summary>
            private int currentSize;

            public vectordbwrapEnumerator(vectordbwrap collection)
            {
                collectionRef = collection;
                currentIndex = -1;
                currentObject = null;
                currentSize = collectionRef.Count;
            }

            // Type-safe iterator Current
            public database_wrap Current
            {
                get
                {
                    // The checks run in this order. After a MoveNext that returned false,
                    // currentObject is null, so Current throws.
                    if (currentIndex == -1)
                        throw new InvalidOperationException("Enumeration not started.");
                    if (currentIndex > currentSize - 1)
                        throw new InvalidOperationException("Enumeration finished.");
                    if (currentObject == null)
                        throw new InvalidOperationException("Collection modified.");
                    return (database_wrap)currentObject;
                }
            }

            // Type-unsafe IEnumerator.Current
            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                int size = collectionRef.Count;
                // The next index must exist and the size must still match the snapshot. Example:
                // with a snapshot of 3, one Add makes Count 4, and MoveNext returns false even
                // though index 1 exists.
                bool moveOkay = (currentIndex+1 < size) && (size == currentSize);
                if (moveOkay) {
                    currentIndex++;
                    // Reads through the indexer, so each Current is a non-owning wrapper.
                    currentObject = collectionRef[currentIndex];
                } else {
                    currentObject = null;
                }
                return moveOkay;
            }

            public void Reset()
            {
                currentIndex = -1;
                currentObject = null;
                // The position is rewound before the size check, so the state is reset even when
                // this throws; the snapshot itself is not refreshed.
                if (collectionRef.Count != currentSize) {
                    throw new System.InvalidOperationException("Collection modified.");
                }
            }
            
            public void Dispose() {
                // Only clears the position; the underlying vector is neither disposed nor changed.
                currentIndex = -1;
                currentObject = null;
            }
        }

        #endregion

        public void Clear() {
          PriviDorPINVOKE.vectordbwrap_Clear(swigCPtr);
        }

        public void Add(database_wrap x) {
          // Passes the element's handle, and a null element becomes a zero pointer via getCPtr.
          // Any error the native call records is rethrown.
          PriviDorPINVOKE.vectordbwrap_Add(swigCPtr, database_wrap.getCPtr(x));
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        private uint size() {
          uint ret = PriviDorPINVOKE.vectordbwrap_size(swigCPtr);
          return ret;
        }

        private uint capacity() {
          uint ret = PriviDorPINVOKE.vectordbwrap_capacity(swigCPtr);
          return ret;
        }

        private void reserve(uint n) {
          PriviDorPINVOKE.vectordbwrap_reserve(swigCPtr, n);
        }

        /// <summary>
        /// Empty owned native vector; the ICollection constructor chains through this one.
        /// </summary>
        public vectordbwrap() : this(PriviDorPINVOKE.new_vectordbwrap__SWIG_0(), true) {
        }

        /// <summary>
        /// Built from other's handle; the resulting native vector is owned by the new wrapper.
        /// </summary>
        public vectordbwrap(vectordbwrap other) : this(PriviDorPINVOKE.new_vectordbwrap__SWIG_1(vectordbwrap.getCPtr(other)), true) {
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public vectordbwrap(int capacity) : this(PriviDorPINVOKE.new_vectordbwrap__SWIG_2(capacity), true) {
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        private database_wrap getitemcopy(int index) {
          // Ownership true: the caller's wrapper deletes the returned native object on Dispose.
          database_wrap ret = new database_wrap(PriviDorPINVOKE.vectordbwrap_getitemcopy(swigCPtr, index), true);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
          return ret;
        }

        private database_wrap getitem(int index) {
          // Ownership false: the returned wrapper never deletes the native object it points to.
          database_wrap ret = new database_wrap(PriviDorPINVOKE.vectordbwrap_getitem(swigCPtr, index), false);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
          return ret;
        }

        private void setitem(int index, database_wrap val) {
          PriviDorPINVOKE.vectordbwrap_setitem(swigCPtr, index, database_wrap.getCPtr(val));
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public void AddRange(vectordbwrap values) {
          PriviDorPINVOKE.vectordbwrap_AddRange(swigCPtr, vectordbwrap.getCPtr(values));
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public vectordbwrap GetRange(int index, int count) {
          global::System.IntPtr cPtr = PriviDorPINVOKE.vectordbwrap_GetRange(swigCPtr, index, count);
          // A zero pointer from the native call maps to null; otherwise the new wrapper owns the
          // returned vector. The pending-exception check runs after the wrap.
          vectordbwrap ret = (cPtr == global::System.IntPtr.Zero) ? null : new vectordbwrap(cPtr, true);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
          return ret;
        }

        public void Insert(int index, database_wrap x) {
          PriviDorPINVOKE.vectordbwrap_Insert(swigCPtr, index, database_wrap.getCPtr(x));
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public void InsertRange(int index, vectordbwrap values) {
          PriviDorPINVOKE.vectordbwrap_InsertRange(swigCPtr, index, vectordbwrap.getCPtr(values));
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public void RemoveAt(int index) {
          // No managed bounds check happens here or in the other ranged calls; any error the
          // native call records is rethrown.
          PriviDorPINVOKE.vectordbwrap_RemoveAt(swigCPtr, index);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public void RemoveRange(int index, int count) {
          PriviDorPINVOKE.vectordbwrap_RemoveRange(swigCPtr, index, count);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public static vectordbwrap Repeat(database_wrap value, int count) {
          global::System.IntPtr cPtr = PriviDorPINVOKE.vectordbwrap_Repeat(database_wrap.getCPtr(value), count);
          // Static: builds a new owned vector from value and count, or returns null when the
          // native call gives a zero pointer.
          vectordbwrap ret = (cPtr == global::System.IntPtr.Zero) ? null : new vectordbwrap(cPtr, true);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
          return ret;
        }

        public void Reverse() {
          // Whole-vector reverse; unlike the ranged overload, it does not check for a pending
          // exception.
          PriviDorPINVOKE.vectordbwrap_Reverse__SWIG_0(swigCPtr);
        }

        public void Reverse(int index, int count) {
          PriviDorPINVOKE.vectordbwrap_Reverse__SWIG_1(swigCPtr, index, count);
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

        public void SetRange(int index, vectordbwrap values) {
          // Forwards index and the handle of values to the native call; a native error surfaces as
          // the rethrown pending exception.
          PriviDorPINVOKE.vectordbwrap_SetRange(swigCPtr, index, vectordbwrap.getCPtr(values));
          if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
        }

}

}
