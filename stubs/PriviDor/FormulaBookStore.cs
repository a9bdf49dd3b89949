// STAND-IN (part of the PriviDor engine replacement, see PriviDorPINVOKE.cs): the plain store of a
// formula book, one XML file "formbook.xml" in the database folder. FormulaBookDatabase.AddRecord
// adds flat-file load records to it; MRFormBook reads colours, formulas, product lines, cans and
// colorant names back from it. A new book needs the schema file "formbook.dbd" in the folder
// (GarroviaFandeckResources.CreateSourceDbdFiles writes it). Like the engine's, the book folder
// holds "names.dat", here the book's product lines, one "use$sheen%quality" a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PriviDor {

internal sealed class FormulaBookStore {
  public const string FileName = "formbook.xml";
  public const string SchemaFileName = "formbook.dbd";
  public const string NamesFileName = "names.dat";

  public readonly Dictionary<string, string> Header = new Dictionary<string, string>();
  public readonly List<string> ConfigCanNames = new List<string>();
  public readonly List<string> Colorants = new List<string>();
  public readonly List<FormBookCan> Cans = new List<FormBookCan>();
  public readonly List<FormBookProductLine> ProductLines = new List<FormBookProductLine>();
  /// <summary>In the order the book hands them out: the colour of the latest record first.</summary>
  public readonly List<FormBookColor> Colors = new List<FormBookColor>();

  public string Name {
    get { string n; return Header.TryGetValue("FormulaBookName", out n) ? n : ""; }
  }

  /// <summary>
  /// Adds one load record as a formula of its colour. Fails when the record holds more colorants
  /// than a formula has slots.
  /// </summary>
  public bool Add(UniversalRecord record) {
    foreach (var field in record.Fields.Where(f => UniversalRecord.IsHeader(f.Key)))
      Header[field.Key] = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
    var formula = new FormulaData {
      Base = record.Text("BaseName"),
      Quantity = (short)record.Int("CanSize"),
      MiscFlags = (short)record.Int("MiscFlag"),
      MessageID = (short)record.Int("MessageID")
    };
    int slot = 0;
    for (int i = 0; i < UniversalRecord.ColorantSlots; i++) {
      string colorant = record.Text("ColorantName" + i);
      if (colorant.Length == 0) continue;
      if (slot == FormulaData.Slots) return false;
      int id = Colorants.IndexOf(colorant);
      if (id < 0) { Colorants.Add(colorant); id = Colorants.Count - 1; }
      formula.Colorant.Values[slot] = (short)id;
      formula.Shot1.Values[slot] = (short)record.Int("MajorQuantity" + i);
      formula.Shot2.Values[slot] = (short)record.Int("MinorQuantity" + i);
      formula.HalfShot.Values[slot] = (short)record.Int("SubMinorQuantity" + i);
      formula.QuarterShot.Values[slot] = (short)record.Int("SubSubMinorQuantity" + i);
      slot++;
    }
    // The product line reads "book#use$sheen%quality"; the options run from the first one given.
    string use = record.Text("Use"), sheen = record.Text("Sheen"), quality = record.Text("Quality");
    formula.ProductLine = record.Text("FormulaBookName");
    if (use.Length + sheen.Length + quality.Length > 0) formula.ProductLine += "#" + use;
    if (sheen.Length + quality.Length > 0) formula.ProductLine += "$" + sheen;
    if (quality.Length > 0) formula.ProductLine += "%" + quality;
    // The book hands its records out last loaded first: the latest record's product line,
    // colour and formula come first.
    var line = ProductLines.FirstOrDefault(p => p.ProductLine == use && p.Option2 == sheen && p.Option3 == quality)
               ?? new FormBookProductLine { ProductLine = use, Option2 = sheen, Option3 = quality };
    ProductLines.Remove(line);
    ProductLines.Insert(0, line);

    string name = record.Text("ColorName"), number = record.Text("ColorNumber");
    var color = Colors.FirstOrDefault(c => c.Name == name && c.Number == number)
                ?? new FormBookColor { Name = name, Number = number };
    Colors.Remove(color);
    Colors.Insert(0, color);
    color.Formulas.Items.Insert(0, formula);
    return true;
  }

  /// <summary>Copies of the colours as the engine hands them out, numbered in order.</summary>
  public FormBookColor CopyColor(int index, string directory) {
    var c = (FormBookColor)Colors[index].Copy();
    c.Index = index;
    c.DBName = Name;
    c.DBPath = directory;
    return c;
  }

  public static FormulaBookStore Load(string directory) {
    string file = Path.Combine(directory, FileName);
    if (!File.Exists(file)) return null;
    var root = XDocument.Load(file).Root;
    var store = new FormulaBookStore();
    foreach (var a in root.Element("Header").Attributes()) store.Header[a.Name.LocalName] = a.Value;
    store.ConfigCanNames.AddRange(root.Element("Config").Elements("CanName").Select(e => e.Value));
    store.Colorants.AddRange(root.Element("Colorants").Elements("Colorant").Select(e => (string)e.Attribute("name")));
    store.Cans.AddRange(root.Element("Cans").Elements("Can").Select(e => new FormBookCan {
      Name = (string)e.Attribute("name"), ShortName = (string)e.Attribute("shortName"), Volume = (float)e.Attribute("volume") }));
    store.ProductLines.AddRange(root.Element("ProductLines").Elements("ProductLine").Select(e => new FormBookProductLine {
      ProductLine = (string)e.Attribute("line"), Option2 = (string)e.Attribute("option2"), Option3 = (string)e.Attribute("option3") }));
    foreach (var e in root.Element("Colors").Elements("Color")) {
      var color = new FormBookColor { Name = (string)e.Attribute("name"), Number = (string)e.Attribute("number"), Spare = (string)e.Attribute("spare") ?? "" };
      foreach (var f in e.Elements("Formula")) {
        var formula = new FormulaData {
          ProductLine = (string)f.Attribute("productLine"), Base = (string)f.Attribute("base"),
          Quantity = (short)f.Attribute("quantity"), MiscFlags = (short)f.Attribute("miscFlags"), MessageID = (short)f.Attribute("messageID")
        };
        ReadShorts(f, "colorant", formula.Colorant);
        ReadShorts(f, "shot1", formula.Shot1);
        ReadShorts(f, "shot2", formula.Shot2);
        ReadShorts(f, "halfShot", formula.HalfShot);
        ReadShorts(f, "quarterShot", formula.QuarterShot);
        ReadFloats((string)f.Attribute("cost"), formula.Cost);
        color.Formulas.Items.Add(formula);
      }
      store.Colors.Add(color);
    }
    return store;
  }

  public void Save(string directory) {
    var root = new XElement("FormulaBook",
      new XElement("Header", Header.Select(h => new XAttribute(h.Key, h.Value))),
      new XElement("Config", ConfigCanNames.Select(n => new XElement("CanName", n))),
      new XElement("Colorants", Colorants.Select(n => new XElement("Colorant", new XAttribute("name", n)))),
      new XElement("Cans", Cans.Select(c => new XElement("Can", new XAttribute("name", c.Name),
        new XAttribute("shortName", c.ShortName), new XAttribute("volume", c.Volume)))),
      new XElement("ProductLines", ProductLines.Select(p => new XElement("ProductLine", new XAttribute("line", p.ProductLine),
        new XAttribute("option2", p.Option2), new XAttribute("option3", p.Option3)))),
      new XElement("Colors", Colors.Select(c => new XElement("Color", new XAttribute("name", c.Name),
        new XAttribute("number", c.Number), new XAttribute("spare", c.Spare),
        c.Formulas.Items.Select(f => new XElement("Formula", new XAttribute("productLine", f.ProductLine),
          new XAttribute("base", f.Base), new XAttribute("quantity", f.Quantity), new XAttribute("miscFlags", f.MiscFlags),
          new XAttribute("messageID", f.MessageID), new XAttribute("colorant", Join(f.Colorant)),
          new XAttribute("shot1", Join(f.Shot1)), new XAttribute("shot2", Join(f.Shot2)),
          new XAttribute("halfShot", Join(f.HalfShot)), new XAttribute("quarterShot", Join(f.QuarterShot)),
          new XAttribute("cost", Join(f.Cost))))))));
    new XDocument(root).Save(Path.Combine(directory, FileName));
    File.WriteAllLines(Path.Combine(directory, NamesFileName), ProductLines.Select(p => p.ProductLine + "$" + p.Option2 + "%" + p.Option3));
  }

  internal static string Join<T>(EngineArray<T> a) where T : IFormattable {
    return string.Join(" ", a.Values.Select(v => v.ToString(typeof(T) == typeof(float) ? "R" : null, CultureInfo.InvariantCulture)));
  }

  private static void ReadShorts(XElement e, string attribute, EngineArray<short> target) {
    string[] parts = ((string)e.Attribute(attribute) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    for (int i = 0; i < parts.Length && i < target.Values.Length; i++) target.Values[i] = short.Parse(parts[i], CultureInfo.InvariantCulture);
  }

  internal static void ReadFloats(string text, EngineArray<float> target) {
    string[] parts = (text ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    for (int i = 0; i < parts.Length && i < target.Values.Length; i++) target.Values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
  }
}

/// <summary>The plain store of a fandeck, one XML file "fandeck.xml" in the database folder.</summary>
internal sealed class FandeckStore {
  public const string FileName = "fandeck.xml";
  public readonly List<FandeckColorData> Colors = new List<FandeckColorData>();

  public static FandeckStore Load(string directory) {
    string file = Path.Combine(directory, FileName);
    if (!File.Exists(file)) return null;
    var store = new FandeckStore();
    foreach (var e in XDocument.Load(file).Root.Elements("Color")) {
      var color = new FandeckColorData { Name = (string)e.Attribute("name"), Number = (string)e.Attribute("number"),
        Index = store.Colors.Count, NativeGeometry = (int)e.Attribute("geometry") };
      FormulaBookStore.ReadFloats((string)e.Attribute("refls045"), color.Refls045);
      FormulaBookStore.ReadFloats((string)e.Attribute("reflsAlralioIncluded"), color.ReflsAlralio);
      FormulaBookStore.ReadFloats((string)e.Attribute("reflsColorgenIncluded"), color.ReflsColorgen);
      store.Colors.Add(color);
    }
    return store;
  }

  public void Save(string directory) {
    new XDocument(new XElement("Fandeck", Colors.Select(c => new XElement("Color", new XAttribute("name", c.Name),
      new XAttribute("number", c.Number), new XAttribute("geometry", c.NativeGeometry),
      new XAttribute("refls045", FormulaBookStore.Join(c.Refls045)),
      new XAttribute("reflsAlralioIncluded", FormulaBookStore.Join(c.ReflsAlralio)),
      new XAttribute("reflsColorgenIncluded", FormulaBookStore.Join(c.ReflsColorgen))))))
      .Save(Path.Combine(directory, FileName));
  }
}

}
