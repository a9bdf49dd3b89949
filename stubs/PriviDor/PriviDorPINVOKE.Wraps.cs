// STAND-IN (part of the PriviDor engine replacement, see PriviDorPINVOKE.cs): entry points of the
// plain structs the engine hands out (colours, formulas, cans, product lines, fandeck colours).
using System;
using System.Runtime.InteropServices;

namespace PriviDor {

internal static partial class PriviDorPINVOKE {

  // ---- formbook_color_wrap ----
  public static IntPtr new_formbook_color_wrap() { return Ptr(new FormBookColor()); }
  public static void delete_formbook_color_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string formbook_color_wrap_getName(HandleRef jarg1) { return Obj<FormBookColor>(jarg1).Name; }
  public static void formbook_color_wrap_setName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookColor>(jarg1).Name = jarg2; }
  public static string formbook_color_wrap_getNumber(HandleRef jarg1) { return Obj<FormBookColor>(jarg1).Number; }
  public static void formbook_color_wrap_setNumber(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookColor>(jarg1).Number = jarg2; }
  public static string formbook_color_wrap_getSpare(HandleRef jarg1) { return Obj<FormBookColor>(jarg1).Spare; }
  public static void formbook_color_wrap_setSpare(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookColor>(jarg1).Spare = jarg2; }
  public static string formbook_color_wrap_getDBName(HandleRef jarg1) { return Obj<FormBookColor>(jarg1).DBName; }
  public static void formbook_color_wrap_setDBName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookColor>(jarg1).DBName = jarg2; }
  public static string formbook_color_wrap_getDBPath(HandleRef jarg1) { return Obj<FormBookColor>(jarg1).DBPath; }
  public static void formbook_color_wrap_setDBPath(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookColor>(jarg1).DBPath = jarg2; }
  public static int formbook_color_wrap_getIndex(HandleRef jarg1) { return Obj<FormBookColor>(jarg1).Index; }
  public static void formbook_color_wrap_setIndex(HandleRef jarg1, int jarg2) { Obj<FormBookColor>(jarg1).Index = jarg2; }
  public static IntPtr formbook_color_wrap_getFormulaData(HandleRef jarg1) { return Ptr(Obj<FormBookColor>(jarg1).Formulas); }

  // ---- formula_data_wrap ----
  public static IntPtr new_formula_data_wrap() { return Ptr(new FormulaData()); }
  public static void delete_formula_data_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string formula_data_wrap_getProductLine(HandleRef jarg1) { return Obj<FormulaData>(jarg1).ProductLine; }
  public static void formula_data_wrap_setProductLine(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormulaData>(jarg1).ProductLine = jarg2; }
  public static string formula_data_wrap_getBase(HandleRef jarg1) { return Obj<FormulaData>(jarg1).Base; }
  public static void formula_data_wrap_setBase(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormulaData>(jarg1).Base = jarg2; }
  public static IntPtr formula_data_wrap_icolorant_get(HandleRef jarg1) { return Ptr(Obj<FormulaData>(jarg1).Colorant); }
  public static void formula_data_wrap_icolorant_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FormulaData>(jarg1).Colorant, jarg2); }
  public static IntPtr formula_data_wrap_ishot1_get(HandleRef jarg1) { return Ptr(Obj<FormulaData>(jarg1).Shot1); }
  public static void formula_data_wrap_ishot1_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FormulaData>(jarg1).Shot1, jarg2); }
  public static IntPtr formula_data_wrap_ishot2_get(HandleRef jarg1) { return Ptr(Obj<FormulaData>(jarg1).Shot2); }
  public static void formula_data_wrap_ishot2_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FormulaData>(jarg1).Shot2, jarg2); }
  public static IntPtr formula_data_wrap_ihalf_shot_flag_get(HandleRef jarg1) { return Ptr(Obj<FormulaData>(jarg1).HalfShot); }
  public static void formula_data_wrap_ihalf_shot_flag_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FormulaData>(jarg1).HalfShot, jarg2); }
  public static IntPtr formula_data_wrap_iquarter_shot_flag_get(HandleRef jarg1) { return Ptr(Obj<FormulaData>(jarg1).QuarterShot); }
  public static void formula_data_wrap_iquarter_shot_flag_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FormulaData>(jarg1).QuarterShot, jarg2); }
  public static IntPtr formula_data_wrap_fcost_get(HandleRef jarg1) { return Ptr(Obj<FormulaData>(jarg1).Cost); }
  public static void formula_data_wrap_fcost_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FormulaData>(jarg1).Cost, jarg2); }
  public static short formula_data_wrap_iquantity_get(HandleRef jarg1) { return Obj<FormulaData>(jarg1).Quantity; }
  public static void formula_data_wrap_iquantity_set(HandleRef jarg1, short jarg2) { Obj<FormulaData>(jarg1).Quantity = jarg2; }
  public static short formula_data_wrap_imisc_flags_get(HandleRef jarg1) { return Obj<FormulaData>(jarg1).MiscFlags; }
  public static void formula_data_wrap_imisc_flags_set(HandleRef jarg1, short jarg2) { Obj<FormulaData>(jarg1).MiscFlags = jarg2; }
  public static short formula_data_wrap_imessageID_get(HandleRef jarg1) { return Obj<FormulaData>(jarg1).MessageID; }
  public static void formula_data_wrap_imessageID_set(HandleRef jarg1, short jarg2) { Obj<FormulaData>(jarg1).MessageID = jarg2; }

  // ---- formbook_cans_wrap ----
  public static IntPtr new_formbook_cans_wrap() { return Ptr(new FormBookCan()); }
  public static void delete_formbook_cans_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string formbook_cans_wrap_getName(HandleRef jarg1) { return Obj<FormBookCan>(jarg1).Name; }
  public static void formbook_cans_wrap_setName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookCan>(jarg1).Name = jarg2; }
  public static string formbook_cans_wrap_getShortName(HandleRef jarg1) { return Obj<FormBookCan>(jarg1).ShortName; }
  public static void formbook_cans_wrap_setShortName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookCan>(jarg1).ShortName = jarg2; }
  public static float formbook_cans_wrap_getVolume(HandleRef jarg1) { return Obj<FormBookCan>(jarg1).Volume; }
  public static void formbook_cans_wrap_setVolume(HandleRef jarg1, float jarg2) { Obj<FormBookCan>(jarg1).Volume = jarg2; }

  // ---- formbook_prodline_wrap ----
  public static IntPtr new_formbook_prodline_wrap() { return Ptr(new FormBookProductLine()); }
  public static void delete_formbook_prodline_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string formbook_prodline_wrap_getProductLine(HandleRef jarg1) { return Obj<FormBookProductLine>(jarg1).ProductLine; }
  public static void formbook_prodline_wrap_setProductLine(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookProductLine>(jarg1).ProductLine = jarg2; }
  public static string formbook_prodline_wrap_getOption2(HandleRef jarg1) { return Obj<FormBookProductLine>(jarg1).Option2; }
  public static void formbook_prodline_wrap_setOption2(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookProductLine>(jarg1).Option2 = jarg2; }
  public static string formbook_prodline_wrap_getOption3(HandleRef jarg1) { return Obj<FormBookProductLine>(jarg1).Option3; }
  public static void formbook_prodline_wrap_setOption3(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookProductLine>(jarg1).Option3 = jarg2; }

  // ---- formbook_base_wrap ----
  public static IntPtr new_formbook_base_wrap() { return Ptr(new FormBookBase()); }
  public static void delete_formbook_base_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string formbook_base_wrap_getBaseName(HandleRef jarg1) { return Obj<FormBookBase>(jarg1).BaseName; }
  public static void formbook_base_wrap_setBaseName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FormBookBase>(jarg1).BaseName = jarg2; }

  // ---- formbook_config_wrap ----
  public static void delete_formbook_config_wrap(HandleRef jarg1) { Delete(jarg1); }

  /// <summary>The configured name of can slot i; empty for an unconfigured slot.</summary>
  public static string formbook_config_wrap_getCanName(HandleRef jarg1, int jarg2) {
    var config = Obj<FormBookConfig>(jarg1);
    return jarg2 >= 0 && jarg2 < config.CanNames.Count ? config.CanNames[jarg2] : "";
  }

  // ---- database_wrap ----
  public static IntPtr new_database_wrap() { return Ptr(new DatabaseInfo()); }
  public static void delete_database_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string database_wrap_getName(HandleRef jarg1) { return Obj<DatabaseInfo>(jarg1).Name; }
  public static void database_wrap_setName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<DatabaseInfo>(jarg1).Name = jarg2; }
  public static string database_wrap_getPart(HandleRef jarg1) { return Obj<DatabaseInfo>(jarg1).Part; }
  public static void database_wrap_setPart(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<DatabaseInfo>(jarg1).Part = jarg2; }
  public static string database_wrap_getPath(HandleRef jarg1) { return Obj<DatabaseInfo>(jarg1).Path; }
  public static void database_wrap_setPath(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<DatabaseInfo>(jarg1).Path = jarg2; }
  public static string database_wrap_getVersion(HandleRef jarg1) { return Obj<DatabaseInfo>(jarg1).Version; }
  public static void database_wrap_setVersion(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<DatabaseInfo>(jarg1).Version = jarg2; }

  // ---- alralio_045_wrap ----
  public static IntPtr new_alralio_045_wrap() { return Ptr(new Alralio045()); }
  public static void delete_alralio_045_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string alralio_045_wrap_getFandeckCard(HandleRef jarg1) { return Obj<Alralio045>(jarg1).FandeckCard; }
  public static void alralio_045_wrap_setFandeckCard(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<Alralio045>(jarg1).FandeckCard = jarg2; }
  public static IntPtr alralio_045_wrap_fzero_45_get(HandleRef jarg1) { return Ptr(Obj<Alralio045>(jarg1).Zero45); }
  public static void alralio_045_wrap_fzero_45_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<Alralio045>(jarg1).Zero45, jarg2); }

  // ---- fandeck_color_wrap ----
  public static IntPtr new_fandeck_color_wrap() { return Ptr(new FandeckColorData()); }
  public static void delete_fandeck_color_wrap(HandleRef jarg1) { Delete(jarg1); }
  public static string fandeck_color_wrap_getName(HandleRef jarg1) { return Obj<FandeckColorData>(jarg1).Name; }
  public static void fandeck_color_wrap_setName(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FandeckColorData>(jarg1).Name = jarg2; }
  public static string fandeck_color_wrap_getNumber(HandleRef jarg1) { return Obj<FandeckColorData>(jarg1).Number; }
  public static void fandeck_color_wrap_setNumber(HandleRef jarg1, string jarg2) { if (!NullString(jarg2)) Obj<FandeckColorData>(jarg1).Number = jarg2; }
  public static int fandeck_color_wrap_getIndex(HandleRef jarg1) { return Obj<FandeckColorData>(jarg1).Index; }
  public static void fandeck_color_wrap_setIndex(HandleRef jarg1, int jarg2) { Obj<FandeckColorData>(jarg1).Index = jarg2; }
  public static int fandeck_color_wrap_getNativeReflsGeometry(HandleRef jarg1) { return Obj<FandeckColorData>(jarg1).NativeGeometry; }
  public static void fandeck_color_wrap_setNativeReflsGeometry(HandleRef jarg1, int jarg2) { Obj<FandeckColorData>(jarg1).NativeGeometry = jarg2; }
  public static IntPtr fandeck_color_wrap_refls_0_45_get(HandleRef jarg1) { return Ptr(Obj<FandeckColorData>(jarg1).Refls045); }
  public static void fandeck_color_wrap_refls_0_45_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FandeckColorData>(jarg1).Refls045, jarg2); }
  public static IntPtr fandeck_color_wrap_refls_alralioIncluded_get(HandleRef jarg1) { return Ptr(Obj<FandeckColorData>(jarg1).ReflsAlralio); }
  public static void fandeck_color_wrap_refls_alralioIncluded_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FandeckColorData>(jarg1).ReflsAlralio, jarg2); }
  public static IntPtr fandeck_color_wrap_refls_colorgenIncluded_get(HandleRef jarg1) { return Ptr(Obj<FandeckColorData>(jarg1).ReflsColorgen); }
  public static void fandeck_color_wrap_refls_colorgenIncluded_set(HandleRef jarg1, HandleRef jarg2) { CopyArray(Obj<FandeckColorData>(jarg1).ReflsColorgen, jarg2); }
}

}
