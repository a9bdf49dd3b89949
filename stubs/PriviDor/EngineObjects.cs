// STAND-IN (part of the PriviDor engine replacement, see PriviDorPINVOKE.cs): the managed objects
// that stand behind the native pointers the SWIG wrappers hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriviDor {

/// <summary>An engine object that frees other engine objects when it is deleted.</summary>
internal interface IEngineOwner {
  IEnumerable<object> Owned();
}

/// <summary>An engine struct that std::vector stores by value.</summary>
internal interface IEngineCopy {
  object Copy();
}

internal sealed class EngineArray<T> {
  public readonly T[] Values;
  public EngineArray(int size) { Values = new T[size]; }
  public EngineArray<T> Copy() { var a = new EngineArray<T>(Values.Length); Values.CopyTo(a.Values, 0); return a; }
}

/// <summary>std::vector: elements are copied in and out by value.</summary>
internal sealed class EngineVector<T> : IEngineOwner {
  public readonly List<T> Items = new List<T>();
  public static T CopyOf(T item) {
    var c = item as IEngineCopy;
    return c == null ? item : (T)c.Copy();
  }
  public IEnumerable<object> Owned() { return Items.Cast<object>(); }
}

internal sealed class FormulaData : IEngineOwner, IEngineCopy {
  public const int Slots = 7;
  public string ProductLine = "", Base = "";
  public EngineArray<short> Colorant = Empty(), Shot1 = new EngineArray<short>(Slots), Shot2 = new EngineArray<short>(Slots),
    HalfShot = new EngineArray<short>(Slots), QuarterShot = new EngineArray<short>(Slots);
  public EngineArray<float> Cost = new EngineArray<float>(3);
  public short Quantity, MiscFlags, MessageID;

  private static EngineArray<short> Empty() {
    var a = new EngineArray<short>(Slots);
    for (int i = 0; i < Slots; i++) a.Values[i] = -1;
    return a;
  }

  public object Copy() {
    return new FormulaData {
      ProductLine = ProductLine, Base = Base, Colorant = Colorant.Copy(), Shot1 = Shot1.Copy(), Shot2 = Shot2.Copy(),
      HalfShot = HalfShot.Copy(), QuarterShot = QuarterShot.Copy(), Cost = Cost.Copy(),
      Quantity = Quantity, MiscFlags = MiscFlags, MessageID = MessageID
    };
  }

  public IEnumerable<object> Owned() { return new object[] { Colorant, Shot1, Shot2, HalfShot, QuarterShot, Cost }; }
}

internal sealed class FormBookColor : IEngineOwner, IEngineCopy {
  public string Name = "", Number = "", Spare = "", DBName = "", DBPath = "";
  public int Index;
  public EngineVector<FormulaData> Formulas = new EngineVector<FormulaData>();

  public object Copy() {
    var c = new FormBookColor { Name = Name, Number = Number, Spare = Spare, DBName = DBName, DBPath = DBPath, Index = Index };
    c.Formulas.Items.AddRange(Formulas.Items.Select(f => (FormulaData)f.Copy()));
    return c;
  }

  public IEnumerable<object> Owned() { return new object[] { Formulas }; }
}

internal sealed class FormBookCan : IEngineCopy {
  public string Name = "", ShortName = "";
  public float Volume;
  public object Copy() { return MemberwiseClone(); }
}

internal sealed class FormBookProductLine : IEngineCopy {
  public string ProductLine = "", Option2 = "", Option3 = "";
  public object Copy() { return MemberwiseClone(); }
}

internal sealed class FormBookBase : IEngineCopy {
  public string BaseName = "";
  public object Copy() { return MemberwiseClone(); }
}

internal sealed class FormBookConfig {
  public readonly List<string> CanNames = new List<string>();
}

internal sealed class DatabaseInfo : IEngineCopy {
  public string Name = "", Part = "", Path = "", Version = "";
  public object Copy() { return MemberwiseClone(); }
}

internal sealed class Alralio045 : IEngineOwner {
  public string FandeckCard = "";
  public EngineArray<float> Zero45 = new EngineArray<float>(FandeckColorData.Points);
  public IEnumerable<object> Owned() { return new object[] { Zero45 }; }
}

internal sealed class FandeckColorData : IEngineOwner, IEngineCopy {
  public const int Points = 16;
  public string Name = "", Number = "";
  public int Index, NativeGeometry;
  public EngineArray<float> Refls045 = new EngineArray<float>(Points), ReflsAlralio = new EngineArray<float>(Points),
    ReflsColorgen = new EngineArray<float>(Points);

  public object Copy() {
    return new FandeckColorData { Name = Name, Number = Number, Index = Index, NativeGeometry = NativeGeometry,
      Refls045 = Refls045.Copy(), ReflsAlralio = ReflsAlralio.Copy(), ReflsColorgen = ReflsColorgen.Copy() };
  }

  public IEnumerable<object> Owned() { return new object[] { Refls045, ReflsAlralio, ReflsColorgen }; }
}

/// <summary>
/// The flat-file load record: a header (book name, units of the four levels, termination string)
/// and a data record (colour, options, base, cans, flags and 30 colorant slots of 4 quantities).
/// </summary>
internal sealed class UniversalRecord {
  public const int ColorantSlots = 30, CanSlots = 16;
  private static readonly string[] HeaderFields = { "FormulaBookName", "TerminationString", "DateCreated", "Type" };
  private static readonly string[] Levels = { "Major", "Minor", "SubMinor", "SubSubMinor" };
  public readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

  public static bool IsHeader(string field) {
    return HeaderFields.Contains(field)
      || Levels.Any(l => field == l + "Title" || field == l + "Unit" || field == l + "Prefix" || field == l + "Suffix");
  }

  public void Clear(bool header) {
    foreach (string key in Fields.Keys.Where(k => IsHeader(k) == header).ToList()) Fields.Remove(key);
  }

  public string Text(string field) { object v; return Fields.TryGetValue(field, out v) ? (string)v : ""; }
  public int Int(string field) { object v; return Fields.TryGetValue(field, out v) ? Convert.ToInt32(v) : 0; }
  public float Float(string field) { object v; return Fields.TryGetValue(field, out v) ? Convert.ToSingle(v) : 0f; }
  public bool Flag(string field) { object v; return Fields.TryGetValue(field, out v) && (bool)v; }

  public static string Slot(string field, int index, int slots) {
    if (index < 0 || index >= slots) throw new ArgumentOutOfRangeException("iIndex", index, field + " index must be 0 to " + (slots - 1));
    return field + index;
  }
}

}
