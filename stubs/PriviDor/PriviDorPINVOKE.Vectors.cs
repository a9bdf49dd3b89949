// STAND-IN (part of the PriviDor engine replacement, see PriviDorPINVOKE.cs): entry points of the
// std::vector wrappers. A vector holds its elements by value: adding copies the element in,
// getitem hands out a pointer into the vector, getitemcopy a new copy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace PriviDor {

internal static partial class PriviDorPINVOKE {

  private static List<T> Items<T>(HandleRef h) { return Obj<EngineVector<T>>(h).Items; }

  private static T Element<T>(HandleRef h) where T : class {
    if (h.Handle != IntPtr.Zero) return Obj<T>(h);
    SWIGPendingException.Set(new ArgumentNullException(typeof(T).Name + " const & type is null"));
    return null;
  }

  private static bool BadIndex(int index, int limit) {
    if (index >= 0 && index < limit) return false;
    SWIGPendingException.Set(new ArgumentOutOfRangeException("index", "Index out of range"));
    return true;
  }

  private static bool BadRange(int index, int count, int size) {
    if (index < 0) { SWIGPendingException.Set(new ArgumentOutOfRangeException("index")); return true; }
    if (count < 0) { SWIGPendingException.Set(new ArgumentOutOfRangeException("count")); return true; }
    if (index >= size + 1 || index + count > size) { SWIGPendingException.Set(new ArgumentException("invalid range")); return true; }
    return false;
  }

  private static IntPtr VecNew<T>(IEnumerable<T> items) {
    var v = new EngineVector<T>();
    v.Items.AddRange(items.Select(EngineVector<T>.CopyOf));
    return Ptr(v);
  }

  private static void Drop<T>(IEnumerable<T> items) {
    foreach (T item in items.ToList()) if (item != null && !(item is string)) Delete(new HandleRef(null, Ptr(item)));
  }

  private static IntPtr VecCopy<T>(HandleRef other) where T : class {
    if (other.Handle == IntPtr.Zero) { SWIGPendingException.Set(new ArgumentNullException("std::vector const & type is null")); return IntPtr.Zero; }
    return VecNew(Items<T>(other));
  }

  private static IntPtr VecSized<T>(int capacity) {
    if (capacity < 0) { SWIGPendingException.Set(new ArgumentOutOfRangeException("capacity")); return IntPtr.Zero; }
    var v = new EngineVector<T>();
    v.Items.Capacity = capacity;
    return Ptr(v);
  }

  private static void VecAdd<T>(HandleRef self, HandleRef x) where T : class {
    T item = Element<T>(x);
    if (item != null) Items<T>(self).Add(EngineVector<T>.CopyOf(item));
  }

  private static void VecAddRange<T>(HandleRef self, HandleRef values) where T : class {
    if (values.Handle == IntPtr.Zero) { Element<EngineVector<T>>(values); return; }
    Items<T>(self).AddRange(Items<T>(values).Select(EngineVector<T>.CopyOf).ToList());
  }

  private static void VecClear<T>(HandleRef self) {
    var items = Items<T>(self);
    Drop(items);
    items.Clear();
  }

  private static IntPtr VecGetRange<T>(HandleRef self, int index, int count) {
    var items = Items<T>(self);
    return BadRange(index, count, items.Count) ? IntPtr.Zero : VecNew(items.GetRange(index, count));
  }

  private static void VecInsert<T>(HandleRef self, int index, HandleRef x) where T : class {
    var items = Items<T>(self);
    T item = Element<T>(x);
    if (item != null && !BadIndex(index, items.Count + 1)) items.Insert(index, EngineVector<T>.CopyOf(item));
  }

  private static void VecInsertRange<T>(HandleRef self, int index, HandleRef values) where T : class {
    var items = Items<T>(self);
    if (values.Handle == IntPtr.Zero) { Element<EngineVector<T>>(values); return; }
    if (!BadIndex(index, items.Count + 1)) items.InsertRange(index, Items<T>(values).Select(EngineVector<T>.CopyOf).ToList());
  }

  private static void VecRemoveAt<T>(HandleRef self, int index) {
    var items = Items<T>(self);
    if (BadIndex(index, items.Count)) return;
    Drop(new[] { items[index] });
    items.RemoveAt(index);
  }

  private static void VecRemoveRange<T>(HandleRef self, int index, int count) {
    var items = Items<T>(self);
    if (BadRange(index, count, items.Count)) return;
    Drop(items.GetRange(index, count));
    items.RemoveRange(index, count);
  }

  private static IntPtr VecRepeat<T>(HandleRef value, int count) where T : class {
    T item = Element<T>(value);
    if (item == null) return IntPtr.Zero;
    if (count < 0) { SWIGPendingException.Set(new ArgumentOutOfRangeException("count")); return IntPtr.Zero; }
    return VecNew(Enumerable.Repeat(item, count));
  }

  private static void VecReverse<T>(HandleRef self, int index, int count) {
    var items = Items<T>(self);
    if (!BadRange(index, count, items.Count)) items.Reverse(index, count);
  }

  private static void VecSetRange<T>(HandleRef self, int index, HandleRef values) where T : class {
    var items = Items<T>(self);
    if (values.Handle == IntPtr.Zero) { Element<EngineVector<T>>(values); return; }
    var from = Items<T>(values);
    if (index < 0) { SWIGPendingException.Set(new ArgumentOutOfRangeException("index")); return; }
    if (index + from.Count > items.Count) { SWIGPendingException.Set(new ArgumentOutOfRangeException("index")); return; }
    for (int i = 0; i < from.Count; i++) {
      Drop(new[] { items[index + i] });
      items[index + i] = EngineVector<T>.CopyOf(from[i]);
    }
  }

  private static IntPtr VecGetItem<T>(HandleRef self, int index) {
    var items = Items<T>(self);
    // The pointer from getitem stays on the same element here after later adds, inserts or
    // capacity growth, unlike a std::vector, where reallocation leaves earlier element pointers
    // dangling.
    return BadIndex(index, items.Count) ? IntPtr.Zero : Ptr(items[index]);
  }

  private static IntPtr VecGetItemCopy<T>(HandleRef self, int index) {
    var items = Items<T>(self);
    return BadIndex(index, items.Count) ? IntPtr.Zero : Ptr(EngineVector<T>.CopyOf(items[index]));
  }

  private static void VecSetItem<T>(HandleRef self, int index, HandleRef x) where T : class {
    var items = Items<T>(self);
    T item = Element<T>(x);
    if (item == null || BadIndex(index, items.Count)) return;
    Drop(new[] { items[index] });
    items[index] = EngineVector<T>.CopyOf(item);
  }

  // ---- vectordbwrap ----
  public static IntPtr new_vectordbwrap__SWIG_0() { return Ptr(new EngineVector<DatabaseInfo>()); }
  public static IntPtr new_vectordbwrap__SWIG_1(HandleRef jarg1) { return VecCopy<DatabaseInfo>(jarg1); }
  public static IntPtr new_vectordbwrap__SWIG_2(int jarg1) { return VecSized<DatabaseInfo>(jarg1); }
  public static void delete_vectordbwrap(HandleRef jarg1) { Delete(jarg1); }
  public static void vectordbwrap_Add(HandleRef jarg1, HandleRef jarg2) { VecAdd<DatabaseInfo>(jarg1, jarg2); }
  public static void vectordbwrap_AddRange(HandleRef jarg1, HandleRef jarg2) { VecAddRange<DatabaseInfo>(jarg1, jarg2); }
  public static void vectordbwrap_Clear(HandleRef jarg1) { VecClear<DatabaseInfo>(jarg1); }
  public static IntPtr vectordbwrap_GetRange(HandleRef jarg1, int jarg2, int jarg3) { return VecGetRange<DatabaseInfo>(jarg1, jarg2, jarg3); }
  public static void vectordbwrap_Insert(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecInsert<DatabaseInfo>(jarg1, jarg2, jarg3); }
  public static void vectordbwrap_InsertRange(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecInsertRange<DatabaseInfo>(jarg1, jarg2, jarg3); }
  public static void vectordbwrap_RemoveAt(HandleRef jarg1, int jarg2) { VecRemoveAt<DatabaseInfo>(jarg1, jarg2); }
  public static void vectordbwrap_RemoveRange(HandleRef jarg1, int jarg2, int jarg3) { VecRemoveRange<DatabaseInfo>(jarg1, jarg2, jarg3); }
  public static IntPtr vectordbwrap_Repeat(HandleRef jarg1, int jarg2) { return VecRepeat<DatabaseInfo>(jarg1, jarg2); }
  public static void vectordbwrap_Reverse__SWIG_0(HandleRef jarg1) { Items<DatabaseInfo>(jarg1).Reverse(); }
  public static void vectordbwrap_Reverse__SWIG_1(HandleRef jarg1, int jarg2, int jarg3) { VecReverse<DatabaseInfo>(jarg1, jarg2, jarg3); }
  public static void vectordbwrap_SetRange(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecSetRange<DatabaseInfo>(jarg1, jarg2, jarg3); }
  public static uint vectordbwrap_capacity(HandleRef jarg1) { return (uint)Items<DatabaseInfo>(jarg1).Capacity; }
  public static void vectordbwrap_reserve(HandleRef jarg1, uint jarg2) { var items = Items<DatabaseInfo>(jarg1); if (jarg2 > items.Capacity) items.Capacity = (int)jarg2; }
  public static uint vectordbwrap_size(HandleRef jarg1) { return (uint)Items<DatabaseInfo>(jarg1).Count; }
  public static IntPtr vectordbwrap_getitem(HandleRef jarg1, int jarg2) { return VecGetItem<DatabaseInfo>(jarg1, jarg2); }
  public static IntPtr vectordbwrap_getitemcopy(HandleRef jarg1, int jarg2) { return VecGetItemCopy<DatabaseInfo>(jarg1, jarg2); }
  public static void vectordbwrap_setitem(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecSetItem<DatabaseInfo>(jarg1, jarg2, jarg3); }

  // ---- vectorfandeckdata ----
  public static IntPtr new_vectorfandeckdata__SWIG_0() { return Ptr(new EngineVector<FandeckColorData>()); }
  public static IntPtr new_vectorfandeckdata__SWIG_1(HandleRef jarg1) { return VecCopy<FandeckColorData>(jarg1); }
  public static IntPtr new_vectorfandeckdata__SWIG_2(int jarg1) { return VecSized<FandeckColorData>(jarg1); }
  public static void delete_vectorfandeckdata(HandleRef jarg1) { Delete(jarg1); }
  public static void vectorfandeckdata_Add(HandleRef jarg1, HandleRef jarg2) { VecAdd<FandeckColorData>(jarg1, jarg2); }
  public static void vectorfandeckdata_AddRange(HandleRef jarg1, HandleRef jarg2) { VecAddRange<FandeckColorData>(jarg1, jarg2); }
  public static void vectorfandeckdata_Clear(HandleRef jarg1) { VecClear<FandeckColorData>(jarg1); }
  public static IntPtr vectorfandeckdata_GetRange(HandleRef jarg1, int jarg2, int jarg3) { return VecGetRange<FandeckColorData>(jarg1, jarg2, jarg3); }
  public static void vectorfandeckdata_Insert(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecInsert<FandeckColorData>(jarg1, jarg2, jarg3); }
  public static void vectorfandeckdata_InsertRange(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecInsertRange<FandeckColorData>(jarg1, jarg2, jarg3); }
  public static void vectorfandeckdata_RemoveAt(HandleRef jarg1, int jarg2) { VecRemoveAt<FandeckColorData>(jarg1, jarg2); }
  public static void vectorfandeckdata_RemoveRange(HandleRef jarg1, int jarg2, int jarg3) { VecRemoveRange<FandeckColorData>(jarg1, jarg2, jarg3); }
  public static IntPtr vectorfandeckdata_Repeat(HandleRef jarg1, int jarg2) { return VecRepeat<FandeckColorData>(jarg1, jarg2); }
  public static void vectorfandeckdata_Reverse__SWIG_0(HandleRef jarg1) { Items<FandeckColorData>(jarg1).Reverse(); }
  public static void vectorfandeckdata_Reverse__SWIG_1(HandleRef jarg1, int jarg2, int jarg3) { VecReverse<FandeckColorData>(jarg1, jarg2, jarg3); }
  public static void vectorfandeckdata_SetRange(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecSetRange<FandeckColorData>(jarg1, jarg2, jarg3); }
  public static uint vectorfandeckdata_capacity(HandleRef jarg1) { return (uint)Items<FandeckColorData>(jarg1).Capacity; }
  public static void vectorfandeckdata_reserve(HandleRef jarg1, uint jarg2) { var items = Items<FandeckColorData>(jarg1); if (jarg2 > items.Capacity) items.Capacity = (int)jarg2; }
  public static uint vectorfandeckdata_size(HandleRef jarg1) { return (uint)Items<FandeckColorData>(jarg1).Count; }
  public static IntPtr vectorfandeckdata_getitem(HandleRef jarg1, int jarg2) { return VecGetItem<FandeckColorData>(jarg1, jarg2); }
  public static IntPtr vectorfandeckdata_getitemcopy(HandleRef jarg1, int jarg2) { return VecGetItemCopy<FandeckColorData>(jarg1, jarg2); }
  public static void vectorfandeckdata_setitem(HandleRef jarg1, int jarg2, HandleRef jarg3) { VecSetItem<FandeckColorData>(jarg1, jarg2, jarg3); }

  // ---- vectorfbname ----
  public static IntPtr new_vectorfbname__SWIG_0() { return Ptr(new EngineVector<FormBookColor>()); }
  public static void delete_vectorfbname(HandleRef jarg1) { Delete(jarg1); }
  public static uint vectorfbname_size(HandleRef jarg1) { return (uint)Items<FormBookColor>(jarg1).Count; }
  public static IntPtr vectorfbname_getitem(HandleRef jarg1, int jarg2) { return VecGetItem<FormBookColor>(jarg1, jarg2); }

  // ---- vectorformulabookproductline ----
  public static IntPtr new_vectorformulabookproductline__SWIG_0() { return Ptr(new EngineVector<FormBookProductLine>()); }
  public static void delete_vectorformulabookproductline(HandleRef jarg1) { Delete(jarg1); }
  public static uint vectorformulabookproductline_size(HandleRef jarg1) { return (uint)Items<FormBookProductLine>(jarg1).Count; }
  public static IntPtr vectorformulabookproductline_getitem(HandleRef jarg1, int jarg2) { return VecGetItem<FormBookProductLine>(jarg1, jarg2); }

  // ---- vectorformulabookcans ----
  public static IntPtr new_vectorformulabookcans__SWIG_0() { return Ptr(new EngineVector<FormBookCan>()); }
  public static void delete_vectorformulabookcans(HandleRef jarg1) { Delete(jarg1); }
  public static uint vectorformulabookcans_size(HandleRef jarg1) { return (uint)Items<FormBookCan>(jarg1).Count; }
  public static IntPtr vectorformulabookcans_getitem(HandleRef jarg1, int jarg2) { return VecGetItem<FormBookCan>(jarg1, jarg2); }

  // ---- vectorformuladata ----
  public static IntPtr new_vectorformuladata__SWIG_0() { return Ptr(new EngineVector<FormulaData>()); }
  public static void delete_vectorformuladata(HandleRef jarg1) { Delete(jarg1); }
  public static uint vectorformuladata_size(HandleRef jarg1) { return (uint)Items<FormulaData>(jarg1).Count; }
  public static IntPtr vectorformuladata_getitem(HandleRef jarg1, int jarg2) { return VecGetItem<FormulaData>(jarg1, jarg2); }

  // ---- vectorstr ----
  public static IntPtr new_vectorstr__SWIG_0() { return Ptr(new EngineVector<string>()); }
  public static void delete_vectorstr(HandleRef jarg1) { Delete(jarg1); }
  public static uint vectorstr_size(HandleRef jarg1) { return (uint)Items<string>(jarg1).Count; }

  public static string vectorstr_getitem(HandleRef jarg1, int jarg2) {
    var items = Items<string>(jarg1);
    return BadIndex(jarg2, items.Count) ? null : items[jarg2];
  }
}

}
