// STAND-IN (part of the PriviDor engine replacement, see PriviDorPINVOKE.cs): entry points of the
// flat-file load record (CUniversalRecord). Each field is kept by name; indexed fields (colorant
// slots 0-29, can slots 0-15) by name and index.
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

internal static partial class PriviDorPINVOKE {
  private static UniversalRecord Rec(HandleRef h) { return Obj<UniversalRecord>(h); }

  public static IntPtr new_CUniversalRecord() { return Ptr(new UniversalRecord()); }
  public static void delete_CUniversalRecord(HandleRef jarg1) { Delete(jarg1); }

  public static void CUniversalRecord_ClearAll(HandleRef jarg1) { var r = Rec(jarg1); r.Clear(true); r.Clear(false); }
  public static void CUniversalRecord_ClearDataRecord(HandleRef jarg1) { Rec(jarg1).Clear(false); }
  public static void CUniversalRecord_ClearHeaderRecord(HandleRef jarg1) { Rec(jarg1).Clear(true); }
  public static string CUniversalRecord_GetBaseName(HandleRef jarg1) { return Rec(jarg1).Text("BaseName"); }
  public static bool CUniversalRecord_GetCanAvailability(HandleRef jarg1, int jarg2) { return Rec(jarg1).Flag(UniversalRecord.Slot("CanAvailability", jarg2, UniversalRecord.CanSlots)); }
  public static int CUniversalRecord_GetCanSize(HandleRef jarg1) { return Rec(jarg1).Int("CanSize"); }
  public static string CUniversalRecord_GetColorBarcode(HandleRef jarg1) { return Rec(jarg1).Text("ColorBarcode"); }
  public static string CUniversalRecord_GetColorName(HandleRef jarg1) { return Rec(jarg1).Text("ColorName"); }
  public static string CUniversalRecord_GetColorNumber(HandleRef jarg1) { return Rec(jarg1).Text("ColorNumber"); }
  public static string CUniversalRecord_GetColorantName(HandleRef jarg1, int jarg2) { return Rec(jarg1).Text(UniversalRecord.Slot("ColorantName", jarg2, UniversalRecord.ColorantSlots)); }
  public static int CUniversalRecord_GetConfigSpare(HandleRef jarg1) { return Rec(jarg1).Int("ConfigSpare"); }
  public static string CUniversalRecord_GetDateCreated(HandleRef jarg1) { return Rec(jarg1).Text("DateCreated"); }
  public static string CUniversalRecord_GetFormulaBookName(HandleRef jarg1) { return Rec(jarg1).Text("FormulaBookName"); }
  public static string CUniversalRecord_GetMajorPrefix(HandleRef jarg1) { return Rec(jarg1).Text("MajorPrefix"); }
  public static int CUniversalRecord_GetMajorQuantity(HandleRef jarg1, int jarg2) { return Rec(jarg1).Int(UniversalRecord.Slot("MajorQuantity", jarg2, UniversalRecord.ColorantSlots)); }
  public static string CUniversalRecord_GetMajorSuffix(HandleRef jarg1) { return Rec(jarg1).Text("MajorSuffix"); }
  public static string CUniversalRecord_GetMajorTitle(HandleRef jarg1) { return Rec(jarg1).Text("MajorTitle"); }
  public static float CUniversalRecord_GetMajorUnit(HandleRef jarg1) { return Rec(jarg1).Float("MajorUnit"); }
  public static int CUniversalRecord_GetMessageID(HandleRef jarg1) { return Rec(jarg1).Int("MessageID"); }
  public static string CUniversalRecord_GetMinorPrefix(HandleRef jarg1) { return Rec(jarg1).Text("MinorPrefix"); }
  public static int CUniversalRecord_GetMinorQuantity(HandleRef jarg1, int jarg2) { return Rec(jarg1).Int(UniversalRecord.Slot("MinorQuantity", jarg2, UniversalRecord.ColorantSlots)); }
  public static string CUniversalRecord_GetMinorSuffix(HandleRef jarg1) { return Rec(jarg1).Text("MinorSuffix"); }
  public static string CUniversalRecord_GetMinorTitle(HandleRef jarg1) { return Rec(jarg1).Text("MinorTitle"); }
  public static int CUniversalRecord_GetMinorUnit(HandleRef jarg1) { return Rec(jarg1).Int("MinorUnit"); }
  public static int CUniversalRecord_GetMiscFlag(HandleRef jarg1) { return Rec(jarg1).Int("MiscFlag"); }
  public static string CUniversalRecord_GetQuality(HandleRef jarg1) { return Rec(jarg1).Text("Quality"); }
  public static string CUniversalRecord_GetSheen(HandleRef jarg1) { return Rec(jarg1).Text("Sheen"); }
  public static int CUniversalRecord_GetSpare(HandleRef jarg1) { return Rec(jarg1).Int("Spare"); }
  public static string CUniversalRecord_GetSubMinorPrefix(HandleRef jarg1) { return Rec(jarg1).Text("SubMinorPrefix"); }
  public static int CUniversalRecord_GetSubMinorQuantity(HandleRef jarg1, int jarg2) { return Rec(jarg1).Int(UniversalRecord.Slot("SubMinorQuantity", jarg2, UniversalRecord.ColorantSlots)); }
  public static string CUniversalRecord_GetSubMinorSuffix(HandleRef jarg1) { return Rec(jarg1).Text("SubMinorSuffix"); }
  public static string CUniversalRecord_GetSubMinorTitle(HandleRef jarg1) { return Rec(jarg1).Text("SubMinorTitle"); }
  public static int CUniversalRecord_GetSubMinorUnit(HandleRef jarg1) { return Rec(jarg1).Int("SubMinorUnit"); }
  public static string CUniversalRecord_GetSubSubMinorPrefix(HandleRef jarg1) { return Rec(jarg1).Text("SubSubMinorPrefix"); }
  public static int CUniversalRecord_GetSubSubMinorQuantity(HandleRef jarg1, int jarg2) { return Rec(jarg1).Int(UniversalRecord.Slot("SubSubMinorQuantity", jarg2, UniversalRecord.ColorantSlots)); }
  public static string CUniversalRecord_GetSubSubMinorSuffix(HandleRef jarg1) { return Rec(jarg1).Text("SubSubMinorSuffix"); }
  public static string CUniversalRecord_GetSubSubMinorTitle(HandleRef jarg1) { return Rec(jarg1).Text("SubSubMinorTitle"); }
  public static int CUniversalRecord_GetSubSubMinorUnit(HandleRef jarg1) { return Rec(jarg1).Int("SubSubMinorUnit"); }
  public static string CUniversalRecord_GetTerminationString(HandleRef jarg1) { return Rec(jarg1).Text("TerminationString"); }
  public static string CUniversalRecord_GetType(HandleRef jarg1) { return Rec(jarg1).Text("Type"); }
  public static string CUniversalRecord_GetUse(HandleRef jarg1) { return Rec(jarg1).Text("Use"); }
  public static bool CUniversalRecord_GetUsesDistinctCansizes(HandleRef jarg1) { return Rec(jarg1).Flag("UsesDistinctCansizes"); }
  public static void CUniversalRecord_IncrementMajorQuantity(HandleRef jarg1, int jarg2) { var r = Rec(jarg1); string k = UniversalRecord.Slot("MajorQuantity", jarg2, UniversalRecord.ColorantSlots); r.Fields[k] = r.Int(k) + 1; }
  public static void CUniversalRecord_IncrementMinorQuantity(HandleRef jarg1, int jarg2) { var r = Rec(jarg1); string k = UniversalRecord.Slot("MinorQuantity", jarg2, UniversalRecord.ColorantSlots); r.Fields[k] = r.Int(k) + 1; }
  public static void CUniversalRecord_IncrementSubMinorQuantity(HandleRef jarg1, int jarg2) { var r = Rec(jarg1); string k = UniversalRecord.Slot("SubMinorQuantity", jarg2, UniversalRecord.ColorantSlots); r.Fields[k] = r.Int(k) + 1; }
  public static void CUniversalRecord_IncrementSubSubMinorQuantity(HandleRef jarg1, int jarg2) { var r = Rec(jarg1); string k = UniversalRecord.Slot("SubSubMinorQuantity", jarg2, UniversalRecord.ColorantSlots); r.Fields[k] = r.Int(k) + 1; }
  public static void CUniversalRecord_SetBaseName(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["BaseName"] = jarg2; }
  public static void CUniversalRecord_SetCanAvailability(HandleRef jarg1, int jarg2, bool jarg3) { Rec(jarg1).Fields[UniversalRecord.Slot("CanAvailability", jarg2, UniversalRecord.CanSlots)] = jarg3; }
  public static void CUniversalRecord_SetCanSize(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["CanSize"] = jarg2; }
  public static void CUniversalRecord_SetColorBarcode(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["ColorBarcode"] = jarg2; }
  public static void CUniversalRecord_SetColorName(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["ColorName"] = jarg2; }
  public static void CUniversalRecord_SetColorNumber(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["ColorNumber"] = jarg2; }
  public static void CUniversalRecord_SetColorantName(HandleRef jarg1, int jarg2, string jarg3) { if (NullString(jarg3)) return; Rec(jarg1).Fields[UniversalRecord.Slot("ColorantName", jarg2, UniversalRecord.ColorantSlots)] = jarg3; }
  public static void CUniversalRecord_SetConfigSpare(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["ConfigSpare"] = jarg2; }
  public static void CUniversalRecord_SetDateCreated(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["DateCreated"] = jarg2; }
  public static void CUniversalRecord_SetFormulaBookName(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["FormulaBookName"] = jarg2; }
  public static void CUniversalRecord_SetMajorPrefix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["MajorPrefix"] = jarg2; }
  public static void CUniversalRecord_SetMajorQuantity(HandleRef jarg1, int jarg2, int jarg3) { Rec(jarg1).Fields[UniversalRecord.Slot("MajorQuantity", jarg2, UniversalRecord.ColorantSlots)] = jarg3; }
  public static void CUniversalRecord_SetMajorSuffix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["MajorSuffix"] = jarg2; }
  public static void CUniversalRecord_SetMajorTitle(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["MajorTitle"] = jarg2; }
  public static void CUniversalRecord_SetMajorUnit(HandleRef jarg1, float jarg2) { Rec(jarg1).Fields["MajorUnit"] = jarg2; }
  public static void CUniversalRecord_SetMessageID(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["MessageID"] = jarg2; }
  public static void CUniversalRecord_SetMinorPrefix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["MinorPrefix"] = jarg2; }
  public static void CUniversalRecord_SetMinorQuantity(HandleRef jarg1, int jarg2, int jarg3) { Rec(jarg1).Fields[UniversalRecord.Slot("MinorQuantity", jarg2, UniversalRecord.ColorantSlots)] = jarg3; }
  public static void CUniversalRecord_SetMinorSuffix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["MinorSuffix"] = jarg2; }
  public static void CUniversalRecord_SetMinorTitle(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["MinorTitle"] = jarg2; }
  public static void CUniversalRecord_SetMinorUnit(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["MinorUnit"] = jarg2; }
  public static void CUniversalRecord_SetMiscFlag(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["MiscFlag"] = jarg2; }
  public static void CUniversalRecord_SetQuality(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["Quality"] = jarg2; }
  public static void CUniversalRecord_SetSheen(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["Sheen"] = jarg2; }
  public static void CUniversalRecord_SetSpare(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["Spare"] = jarg2; }
  public static void CUniversalRecord_SetSubMinorPrefix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["SubMinorPrefix"] = jarg2; }
  public static void CUniversalRecord_SetSubMinorQuantity(HandleRef jarg1, int jarg2, int jarg3) { Rec(jarg1).Fields[UniversalRecord.Slot("SubMinorQuantity", jarg2, UniversalRecord.ColorantSlots)] = jarg3; }
  public static void CUniversalRecord_SetSubMinorSuffix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["SubMinorSuffix"] = jarg2; }
  public static void CUniversalRecord_SetSubMinorTitle(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["SubMinorTitle"] = jarg2; }
  public static void CUniversalRecord_SetSubMinorUnit(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["SubMinorUnit"] = jarg2; }
  public static void CUniversalRecord_SetSubSubMinorPrefix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["SubSubMinorPrefix"] = jarg2; }
  public static void CUniversalRecord_SetSubSubMinorQuantity(HandleRef jarg1, int jarg2, int jarg3) { Rec(jarg1).Fields[UniversalRecord.Slot("SubSubMinorQuantity", jarg2, UniversalRecord.ColorantSlots)] = jarg3; }
  public static void CUniversalRecord_SetSubSubMinorSuffix(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["SubSubMinorSuffix"] = jarg2; }
  public static void CUniversalRecord_SetSubSubMinorTitle(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["SubSubMinorTitle"] = jarg2; }
  public static void CUniversalRecord_SetSubSubMinorUnit(HandleRef jarg1, int jarg2) { Rec(jarg1).Fields["SubSubMinorUnit"] = jarg2; }
  public static void CUniversalRecord_SetTerminationString(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["TerminationString"] = jarg2; }
  public static void CUniversalRecord_SetType(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["Type"] = jarg2; }
  public static void CUniversalRecord_SetUse(HandleRef jarg1, string jarg2) { if (NullString(jarg2)) return; Rec(jarg1).Fields["Use"] = jarg2; }
  public static void CUniversalRecord_SetUsesDistinctCansizes(HandleRef jarg1, bool jarg2) { Rec(jarg1).Fields["UsesDistinctCansizes"] = jarg2; }
}

}
