namespace SoldaTix
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Reads the colorants of a database from its FormulaDisplay.xml:
    /// &lt;FormulaDisplay&gt;&lt;AvailablePigments&gt;&lt;Pigment ID="name"&gt;&lt;RGB&gt;#RRGGBB&lt;/RGB&gt;&lt;OutOfStock&gt;true&lt;/OutOfStock&gt;...
    /// </summary>
    public class FormulaDisplayParser
    {
        private const string FormulaDisplayFileName = "FormulaDisplay.xml";

        /// <summary>
        /// One colorant per Pigment element, in file order; none when the file is missing.
        /// </summary>
        public List<IColorant> GetColorantsFromFile(IDatabase database)
        {
            return GetPigmentElements(database.Path)
                .Select(p => (IColorant)CreateColorant((string)p.Attribute("ID"), (string)p.Element("RGB")))
                .ToList();
        }

        /// <summary>
        /// Names of the pigments marked out of stock (OutOfStock "true" or "1").
        /// </summary>
        public static IEnumerable<string> GetOutOfStockColorants(string databasePath)
        {
            return GetPigmentElements(databasePath)
                .Where(p => IsTrue((string)p.Element("OutOfStock")) || IsTrue((string)p.Attribute("OutOfStock")))
                .Select(p => (string)p.Attribute("ID"))
                .ToList();
        }

        private static bool IsTrue(string value)
        {
            return value != null && (value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<XElement> GetPigmentElements(string databasePath)
        {
            var file = Path.Combine(databasePath, FormulaDisplayFileName);
            if (!File.Exists(file))
            {
                return Enumerable.Empty<XElement>();
            }
            var root = XDocument.Load(file).Root;
            var pigments = root == null ? null : root.Element("AvailablePigments");
            return pigments == null ? Enumerable.Empty<XElement>() : pigments.Elements("Pigment").ToList();
        }

        private static Colorant CreateColorant(string id, string rgb)
        {
            var color = Color.Empty;
            if (!string.IsNullOrEmpty(rgb))
            {
                try
                {
                    color = ColorTranslator.FromHtml(rgb.StartsWith("#") ? rgb : "#" + rgb);
                }
                catch (Exception)
                {
                    color = Color.Empty;
                }
            }
            return new Colorant(id, color, rgb);
        }
    }

    public interface IFormulaDisplaySettings
    {
        string MajorValue { get; }
        string MinorValue { get; }
        string SubMinorValue { get; }
        string SubSubMinorValue { get; }
    }

    /// <summary>
    /// Delimiter settings read from a colorant (IFS) file. The Value strings hold the unit of each
    /// level: the major volume, then how many of each level make one of the level above.
    /// </summary>
    public class FormulaDisplaySettings : IFormulaDisplaySettings
    {
        public string MajorValue { get; set; }
        public string MinorValue { get; set; }
        public string SubMinorValue { get; set; }
        public string SubSubMinorValue { get; set; }
        public string MajorTitle { get; set; }
        public string MinorTitle { get; set; }
        public string SubMinorTitle { get; set; }
        public string SubSubMinorTitle { get; set; }
        public string MajorPrefix { get; set; }
        public string MajorSuffix { get; set; }
        public string MinorPrefix { get; set; }
        public string MinorSuffix { get; set; }
        public string SubMinorPrefix { get; set; }
        public string SubMinorSuffix { get; set; }
        public bool GeometrySphere { get; set; }

        public int MajorVal { get { return ToInt(MajorValue); } }
        public int MinorVal { get { return ToInt(MinorValue); } }
        public int SubMinorVal { get { return ToInt(SubMinorValue); } }

        /// <summary>
        /// Number of smallest parts in one major unit, e.g. 48 minor by 2 sub-minor gives 96.
        /// </summary>
        public int Units
        {
            get { return Math.Max(MinorVal, 1) * Math.Max(SubMinorVal, 1); }
        }

        private static int ToInt(string value)
        {
            double number;
            return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)
                       ? (int)number
                       : 0;
        }
    }

    /// <summary>
    /// Whether scaled formulas are rounded to dispensable amounts.
    /// </summary>
    public interface IFormulaRoundingSettings
    {
        bool FormulaRounding { get; set; }
    }

    /// <summary>
    /// What every data-access object of a database answers: its base barcodes, product names
    /// and selections, bases, colorants and delimiters.
    /// </summary>
    public interface IDaoCommon
    {
        BaseBarcode.IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database, string selectedBarCodeSet);

        string GetProductNameForSelections(IDatabase database, System.Collections.Generic.IList<string> selections);

        System.Collections.Generic.IList<string> GetSelectionsForProductName(IDatabase database, string productName);

        System.Collections.Generic.List<Paint.IBase> GetBasesForDatabase(IDatabase database);

        System.Collections.Generic.List<IColorant> GetColorantsForDatabase(IDatabase database);

        IDelimiters GetDelimiters(IDatabase database);
    }
}
