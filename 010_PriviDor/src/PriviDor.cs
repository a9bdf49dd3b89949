// Module class the SWIG generator emits for the PriviDor module (carrays helpers); missing from
// the tree, written with the members the DAO calls.
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

public class PriviDor {
  public static float floatArray_getitem(SWIGTYPE_p_float ary, int index) {
    float ret = PriviDorPINVOKE.floatArray_getitem(SWIGTYPE_p_float.getCPtr(ary), index);
    return ret;
  }

  public static void floatArray_setitem(SWIGTYPE_p_float ary, int index, float value) {
    PriviDorPINVOKE.floatArray_setitem(SWIGTYPE_p_float.getCPtr(ary), index, value);
  }

  public static short shortArray_getitem(SWIGTYPE_p_short ary, int index) {
    short ret = PriviDorPINVOKE.shortArray_getitem(SWIGTYPE_p_short.getCPtr(ary), index);
    return ret;
  }
}

}
