// STAND-IN (part of the PriviDor engine replacement, see PriviDorPINVOKE.cs): entry points of the
// formula book reader (MRFormBook), the formula book writer (FormulaBookDatabase), the fandeck
// (CMRFandeck) and the installation config (MRConfig).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PriviDor {

internal sealed class FormBookSession {
  public string Directory;
  public FormulaBookStore Store;
}

internal sealed class FormBookWriter {
  public string Directory;
  public bool Initialized;
  public FormulaBookStore Store;
}

internal sealed class FandeckSession {
  public string Directory;
  public FandeckStore Store;
}

internal sealed class InstallConfig {
}

internal static partial class PriviDorPINVOKE {
  /// <summary>Return codes of OpenDataBase / OpenDatabase: 0 is success.</summary>
  internal const int RcOk = 0, RcNoFolder = 1, RcNoStore = 2, RcBadStore = 3, RcNotOpen = -1;

  // ---- MRFormBook ----

  public static IntPtr new_MRFormBook() { return Ptr(new FormBookSession()); }
  public static void delete_MRFormBook(HandleRef jarg1) { Delete(jarg1); }

  public static int MRFormBook_OpenDataBase(HandleRef jarg1, string jarg2) {
    var book = Obj<FormBookSession>(jarg1);
    if (NullString(jarg2)) return 0;
    if (!System.IO.Directory.Exists(jarg2)) return RcNoFolder;
    try {
      book.Store = FormulaBookStore.Load(jarg2);
    } catch (Exception) {
      return RcBadStore;
    }
    if (book.Store == null) return RcNoStore;
    book.Directory = jarg2;
    return RcOk;
  }

  public static bool MRFormBook_CloseFB(HandleRef jarg1) {
    var book = Obj<FormBookSession>(jarg1);
    bool wasOpen = book.Store != null;
    book.Store = null;
    return wasOpen;
  }

  public static int MRFormBook_GetColorsNames(HandleRef jarg1, HandleRef jarg2) {
    var book = Obj<FormBookSession>(jarg1);
    var results = Obj<EngineVector<FormBookColor>>(jarg2);
    if (book.Store == null) return RcNotOpen;
    for (int i = 0; i < book.Store.Colors.Count; i++) results.Items.Add(book.Store.CopyColor(i, book.Directory));
    return book.Store.Colors.Count;
  }

  public static int MRFormBook_GetColorsName(HandleRef jarg1, HandleRef jarg2, string jarg3, string jarg4) {
    var book = Obj<FormBookSession>(jarg1);
    var color = Obj<FormBookColor>(jarg2);
    if (NullString(jarg3) || NullString(jarg4)) return 0;
    if (book.Store == null) return RcNotOpen;
    int index = book.Store.Colors.FindIndex(c => string.Equals(c.Name, jarg3, StringComparison.OrdinalIgnoreCase)
                                              && string.Equals(c.Number, jarg4, StringComparison.OrdinalIgnoreCase));
    if (index < 0) return 1;
    var found = book.Store.CopyColor(index, book.Directory);
    Delete(new HandleRef(null, Ptr(color.Formulas)));
    color.Name = found.Name; color.Number = found.Number; color.Spare = found.Spare;
    color.DBName = found.DBName; color.DBPath = found.DBPath; color.Index = found.Index;
    color.Formulas = found.Formulas;
    return 0;
  }

  public static int MRFormBook_GetProductLines(HandleRef jarg1, HandleRef jarg2) {
    var book = Obj<FormBookSession>(jarg1);
    var results = Obj<EngineVector<FormBookProductLine>>(jarg2);
    if (book.Store == null) return RcNotOpen;
    results.Items.AddRange(book.Store.ProductLines.Select(p => (FormBookProductLine)p.Copy()));
    return book.Store.ProductLines.Count;
  }

  public static int MRFormBook_GetCans(HandleRef jarg1, HandleRef jarg2) {
    var book = Obj<FormBookSession>(jarg1);
    var results = Obj<EngineVector<FormBookCan>>(jarg2);
    if (book.Store == null) return RcNotOpen;
    results.Items.AddRange(book.Store.Cans.Select(c => (FormBookCan)c.Copy()));
    return book.Store.Cans.Count;
  }

  public static void MRFormBook_GetColorantNames(HandleRef jarg1, HandleRef jarg2) {
    var book = Obj<FormBookSession>(jarg1);
    var results = Obj<EngineVector<string>>(jarg2);
    if (book.Store != null) results.Items.AddRange(book.Store.Colorants);
  }

  public static IntPtr MRFormBook_GetFormulaBookConfig(HandleRef jarg1) {
    var book = Obj<FormBookSession>(jarg1);
    var config = new FormBookConfig();
    if (book.Store != null) config.CanNames.AddRange(book.Store.ConfigCanNames);
    return Ptr(config);
  }

  /// <summary>The formula of the colour at colorIndex for the given product line.</summary>
  public static int MRFormBook_GetFormula(HandleRef jarg1, short jarg2, HandleRef jarg3, HandleRef jarg4) {
    var book = Obj<FormBookSession>(jarg1);
    var productLine = Obj<FormBookProductLine>(jarg3);
    var target = Obj<FormulaData>(jarg4);
    if (book.Store == null) return RcNotOpen;
    if (jarg2 < 0 || jarg2 >= book.Store.Colors.Count) return 1;
    var formula = book.Store.Colors[jarg2].Formulas.Items.FirstOrDefault(f => IsOfProductLine(f, productLine));
    if (formula == null) return 1;
    CopyFormula(formula, target);
    return 0;
  }

  /// <summary>The number of formulas of the given product line; the first of them is copied out.</summary>
  public static int MRFormBook_GetFormulas(HandleRef jarg1, HandleRef jarg2, HandleRef jarg3) {
    var book = Obj<FormBookSession>(jarg1);
    var productLine = Obj<FormBookProductLine>(jarg2);
    var target = Obj<FormulaData>(jarg3);
    if (book.Store == null) return RcNotOpen;
    var formulas = book.Store.Colors.SelectMany(c => c.Formulas.Items).Where(f => IsOfProductLine(f, productLine)).ToList();
    if (formulas.Count > 0) CopyFormula(formulas[0], target);
    return formulas.Count;
  }

  private static bool IsOfProductLine(FormulaData formula, FormBookProductLine productLine) {
    string line = formula.ProductLine;
    int hash = line.IndexOf('#');
    string options = hash < 0 ? "" : line.Substring(hash + 1);
    string wanted = productLine.ProductLine
      + (productLine.Option2.Length + productLine.Option3.Length > 0 ? "$" + productLine.Option2 : "")
      + (productLine.Option3.Length > 0 ? "%" + productLine.Option3 : "");
    return options == wanted;
  }

  private static void CopyFormula(FormulaData from, FormulaData to) {
    var copy = (FormulaData)from.Copy();
    to.ProductLine = copy.ProductLine; to.Base = copy.Base; to.Quantity = copy.Quantity;
    to.MiscFlags = copy.MiscFlags; to.MessageID = copy.MessageID;
    copy.Colorant.Values.CopyTo(to.Colorant.Values, 0);
    copy.Shot1.Values.CopyTo(to.Shot1.Values, 0);
    copy.Shot2.Values.CopyTo(to.Shot2.Values, 0);
    copy.HalfShot.Values.CopyTo(to.HalfShot.Values, 0);
    copy.QuarterShot.Values.CopyTo(to.QuarterShot.Values, 0);
    copy.Cost.Values.CopyTo(to.Cost.Values, 0);
  }

  // ---- FormulaBookDatabase (writes load records into a book) ----

  public static IntPtr new_FormulaBookDatabase(string jarg1) {
    if (NullString(jarg1)) return IntPtr.Zero;
    return Ptr(new FormBookWriter { Directory = jarg1 });
  }

  public static void delete_FormulaBookDatabase(HandleRef jarg1) { Delete(jarg1); }

  /// <summary>A book can be written only where its schema file has been laid down.</summary>
  public static bool FormulaBookDatabase_Initialize(HandleRef jarg1) {
    var writer = Obj<FormBookWriter>(jarg1);
    writer.Initialized = File.Exists(Path.Combine(writer.Directory, FormulaBookStore.SchemaFileName));
    return writer.Initialized;
  }

  public static bool FormulaBookDatabase_OpenDatabase(HandleRef jarg1) {
    var writer = Obj<FormBookWriter>(jarg1);
    if (!writer.Initialized) return false;
    try {
      writer.Store = FormulaBookStore.Load(writer.Directory) ?? new FormulaBookStore();
    } catch (Exception) {
      return false;
    }
    return true;
  }

  public static bool FormulaBookDatabase_AddRecord(HandleRef jarg1, HandleRef jarg2) {
    var writer = Obj<FormBookWriter>(jarg1);
    var record = Obj<UniversalRecord>(jarg2);
    return writer.Store != null && writer.Store.Add(record);
  }

  public static bool FormulaBookDatabase_CloseDatabase(HandleRef jarg1) {
    var writer = Obj<FormBookWriter>(jarg1);
    if (writer.Store == null) return false;
    writer.Store.Save(writer.Directory);
    writer.Store = null;
    return true;
  }

  // ---- CMRFandeck ----

  public static IntPtr new_CMRFandeck() { return Ptr(new FandeckSession()); }
  public static void delete_CMRFandeck(HandleRef jarg1) { Delete(jarg1); }

  public static int CMRFandeck_CreateNewDatabase(HandleRef jarg1, string jarg2) {
    Obj<FandeckSession>(jarg1);
    if (NullString(jarg2)) return 0;
    System.IO.Directory.CreateDirectory(jarg2);
    new FandeckStore().Save(jarg2);
    return RcOk;
  }

  public static int CMRFandeck_OpenDatabase(HandleRef jarg1, string jarg2) {
    var fandeck = Obj<FandeckSession>(jarg1);
    if (NullString(jarg2)) return 0;
    if (!System.IO.Directory.Exists(jarg2)) return RcNoFolder;
    try {
      fandeck.Store = FandeckStore.Load(jarg2);
    } catch (Exception) {
      return RcBadStore;
    }
    if (fandeck.Store == null) return RcNoStore;
    fandeck.Directory = jarg2;
    return RcOk;
  }

  public static bool CMRFandeck_CloseDatabase(HandleRef jarg1) {
    var fandeck = Obj<FandeckSession>(jarg1);
    if (fandeck.Store == null) return false;
    fandeck.Store.Save(fandeck.Directory);
    fandeck.Store = null;
    return true;
  }

  public static int CMRFandeck_AddFandeckColors(HandleRef jarg1, HandleRef jarg2) {
    var fandeck = Obj<FandeckSession>(jarg1);
    var colors = Obj<EngineVector<FandeckColorData>>(jarg2);
    if (fandeck.Store == null) return RcNotOpen;
    foreach (var color in colors.Items) {
      var copy = (FandeckColorData)color.Copy();
      copy.Index = fandeck.Store.Colors.Count;
      fandeck.Store.Colors.Add(copy);
    }
    return colors.Items.Count;
  }

  public static int CMRFandeck_GetFandeckColors(HandleRef jarg1, HandleRef jarg2) {
    var fandeck = Obj<FandeckSession>(jarg1);
    var colors = Obj<EngineVector<FandeckColorData>>(jarg2);
    if (fandeck.Store == null) return RcNotOpen;
    colors.Items.AddRange(fandeck.Store.Colors.Select(c => (FandeckColorData)c.Copy()));
    return fandeck.Store.Colors.Count;
  }

  // ---- MRConfig ----

  public static IntPtr new_MRConfig() { return Ptr(new InstallConfig()); }
  public static void delete_MRConfig(HandleRef jarg1) { Delete(jarg1); }

  /// <summary>
  /// The order (CBO) number of the installation, kept as value "CBO" beside the install path in the
  /// registry; 0 when none is recorded.
  /// </summary>
  public static uint MRConfig_GetCBO(HandleRef jarg1) {
    Obj<InstallConfig>(jarg1);
    using (var key = Registry.LocalMachine.OpenSubKey("Software\\AlraLio\\MatchRite ColorDesigner")) {
      object value = key == null ? null : key.GetValue("CBO");
      uint cbo;
      return value != null && uint.TryParse(value.ToString(), out cbo) ? cbo : 0;
    }
  }
}

}
