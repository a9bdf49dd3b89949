// STAND-IN for the native formula-book and fandeck engine behind the SWIG bindings (PriviDorPINVOKE).
// The native library cannot be had; these managed entry points keep the engine's objects in a
// handle table and its formula books and fandecks in plain XML files inside each database folder
// (FormulaBookStore and FandeckStore, both in FormulaBookStore.cs). Compiled into the PriviDor assembly.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PriviDor {

internal static partial class PriviDorPINVOKE {

  /// <summary>
  /// Errors raised inside an entry point are parked here and rethrown by the wrapper after the call.
  /// </summary>
  public class SWIGPendingException {
    [ThreadStatic] private static Exception pendingException;

    public static bool Pending {
      get { return pendingException != null; }
    }

    public static void Set(Exception e) {
      // The first error wins; later ones are dropped until it is retrieved.
      if (pendingException == null) pendingException = e;
    }

    public static Exception Retrieve() {
      Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  // ---- handle table: each engine object gets one stable pointer value until it is deleted ----

  private sealed class SameObject : IEqualityComparer<object> {
    public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
    public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
  }

  private static readonly object handleLock = new object();
  private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
  private static readonly Dictionary<object, IntPtr> pointers = new Dictionary<object, IntPtr>(new SameObject());
  private static long nextPointer = 0x1000;

  internal static IntPtr Ptr(object o) {
    if (o == null) return IntPtr.Zero;
    lock (handleLock) {
      IntPtr p;
      if (!pointers.TryGetValue(o, out p)) {
        nextPointer += 16;
        p = new IntPtr(nextPointer);
        pointers[o] = p;
        objects[p] = o;
      }
      return p;
    }
  }

  internal static T Obj<T>(HandleRef h) where T : class {
    object o = null;
    if (h.Handle != IntPtr.Zero) {
      lock (handleLock) objects.TryGetValue(h.Handle, out o);
    }
    T t = o as T;
    if (t == null)
      throw new NullReferenceException("PriviDor: no " + typeof(T).Name + " at pointer 0x" + h.Handle.ToString("x"));
    return t;
  }

  /// <summary>
  /// Deleting an object also frees what it owns (vector elements, member arrays).
  /// </summary>
  internal static void Delete(HandleRef h) {
    if (h.Handle == IntPtr.Zero) return;
    lock (handleLock) {
      object o;
      if (objects.TryGetValue(h.Handle, out o)) Forget(o);
    }
  }

  private static void Forget(object o) {
    IntPtr p;
    if (pointers.TryGetValue(o, out p)) {
      pointers.Remove(o);
      objects.Remove(p);
    }
    var owner = o as IEngineOwner;
    if (owner != null)
      foreach (object child in owner.Owned()) Forget(child);
  }

  /// <summary>
  /// A std::string argument may not be null: SWIG raises ArgumentNullException after the call.
  /// </summary>
  internal static bool NullString(string s) {
    if (s != null) return false;
    SWIGPendingException.Set(new ArgumentNullException("null string"));
    return true;
  }

  // ---- carrays (floatArray, shortArray) ----

  public static float floatArray_getitem(HandleRef ary, int index) {
    return Obj<EngineArray<float>>(ary).Values[index];
  }

  public static void floatArray_setitem(HandleRef ary, int index, float value) {
    Obj<EngineArray<float>>(ary).Values[index] = value;
  }

  public static short shortArray_getitem(HandleRef ary, int index) {
    return Obj<EngineArray<short>>(ary).Values[index];
  }

  /// <summary>
  /// Assigning to a fixed-size array member copies the elements, as the generated C code does.
  /// </summary>
  internal static void CopyArray<T>(EngineArray<T> target, HandleRef source) {
    T[] from = Obj<EngineArray<T>>(source).Values;
    Array.Copy(from, target.Values, Math.Min(from.Length, target.Values.Length));
  }
}

}
