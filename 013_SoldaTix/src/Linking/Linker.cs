using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SoldaTix.Linking
{
    /// <summary>
    /// Links between formula books, fandecks and paint databases.
    /// </summary>
    public interface ILinker
    {
        List<IDatabase> GetFandecksLinkedToFormulaBook(IList<IDatabase> fandecks, IDatabase formulaBook);
        string GetLinkedProductLineName(IDatabase sourceDatabase, IDatabase linkedDatabase, string productName);
        string GetFormulaBookProductLineNameForPaintDatabaseProductLine(IDatabase formulaBook, IDatabase paintDatabase, string paintDatabaseProductLine);
        bool IsColorLinkedInLinkedColorCollection(IDatabase colorCollection, IColorItem colorItem, List<IDatabase> linkedFandecks);
        void GetFandeckLinkToNumberForFormulaBookNumber(IDatabase fandeck, IDatabase formulaBook, string name, string number, out string linkNumber, out string linkName);
    }

    /// <summary>
    /// Reads the links from index files in the database folder of the formula book (or source
    /// database): ColorDesignerIndex.xml (linked fandecks, besides the database's own linked part
    /// numbers), ColorsIndex.xml (colour links) and FormulaBookIndex.xml (product-line names).
    /// Without ColorsIndex.xml a colour links to the fandeck colour of the same number and name;
    /// without FormulaBookIndex.xml product lines keep their names.
    /// </summary>
    public class Linker : ILinker
    {
        public const string FandecksIndexFile = "ColorDesignerIndex.xml";
        public const string ColorsIndexFile = "ColorsIndex.xml";
        public const string FormulaBookIndexFile = "FormulaBookIndex.xml";

        public List<IDatabase> GetFandecksLinkedToFormulaBook(IList<IDatabase> fandecks, IDatabase formulaBook)
        {
            var parts = new List<string>();
            if (formulaBook.LinkedDatabasePartNumbers != null)
            {
                parts.AddRange(formulaBook.LinkedDatabasePartNumbers);
            }
            var index = Load<ColorDesignerIndex>(formulaBook, FandecksIndexFile);
            if (index != null && index.Fandecks != null && index.Fandecks.FandeckList != null)
            {
                parts.AddRange(index.Fandecks.FandeckList.Select(f => f.PartNumber));
            }
            return fandecks.Where(f => parts.Any(p => SameText(p, f.Part))).ToList();
        }

        public string GetLinkedProductLineName(IDatabase sourceDatabase, IDatabase linkedDatabase, string productName)
        {
            var link = GetProductLineLinks(sourceDatabase)
                .FirstOrDefault(b => SameText(b.PartNumber, linkedDatabase.Part) && SameText(b.ProductLine, productName));
            return link != null ? link.LinkedProductLine : productName;
        }

        public string GetFormulaBookProductLineNameForPaintDatabaseProductLine(IDatabase formulaBook, IDatabase paintDatabase, string paintDatabaseProductLine)
        {
            var link = GetProductLineLinks(formulaBook)
                .FirstOrDefault(b => SameText(b.PartNumber, paintDatabase.Part) && SameText(b.LinkedProductLine, paintDatabaseProductLine));
            return link != null ? link.ProductLine : paintDatabaseProductLine;
        }

        /// <summary>
        /// True when a colour of the collection's ColorsIndex.xml links to the colour's number and
        /// name in one of the linked fandecks; false without an index.
        /// </summary>
        public bool IsColorLinkedInLinkedColorCollection(IDatabase colorCollection, IColorItem colorItem, List<IDatabase> linkedFandecks)
        {
            var colors = GetColorLinks(colorCollection);
            if (colors == null)
            {
                return false;
            }
            return colors.Any(c => SameText(c.LinkToNumber, colorItem.Number) && SameText(c.LinkToName, colorItem.Name)
                                   && (string.IsNullOrEmpty(c.FandeckPartNumber) || linkedFandecks.Any(f => SameText(f.Part, c.FandeckPartNumber))));
        }

        void ILinker.GetFandeckLinkToNumberForFormulaBookNumber(IDatabase fandeck, IDatabase formulaBook, string name, string number, out string linkNumber, out string linkName)
        {
            linkNumber = null;
            linkName = null;
            GetFandeckLinkToNumberForFormulaBookNumber(fandeck, formulaBook, name, number, ref linkNumber, ref linkName);
        }

        /// <summary>
        /// Gives the number and name of the fandeck colour linked to the formula-book colour, or
        /// null for both when it has no link in that fandeck.
        /// </summary>
        public void GetFandeckLinkToNumberForFormulaBookNumber(IDatabase fandeck, IDatabase formulaBook, string name, string number, ref string linkNumber, ref string linkName)
        {
            linkNumber = null;
            linkName = null;
            var colors = GetColorLinks(formulaBook);
            if (colors == null)
            {
                linkNumber = number;
                linkName = name;
                return;
            }
            var link = colors.FirstOrDefault(c => SameText(c.Number, number) && SameText(c.Name, name)
                                                  && (string.IsNullOrEmpty(c.FandeckPartNumber) || SameText(c.FandeckPartNumber, fandeck.Part)));
            if (link != null)
            {
                linkNumber = link.LinkToNumber;
                linkName = link.LinkToName;
            }
        }

        private static List<ColorElement> GetColorLinks(IDatabase database)
        {
            var index = Load<ColorsIndex>(database, ColorsIndexFile);
            return index == null ? null : (index.Colors ?? new List<ColorElement>());
        }

        private static IEnumerable<FormulaBook> GetProductLineLinks(IDatabase database)
        {
            var index = Load<FormulaBookIndex>(database, FormulaBookIndexFile);
            return index == null || index.FormulaBooks == null ? Enumerable.Empty<FormulaBook>() : index.FormulaBooks;
        }

        private static T Load<T>(IDatabase database, string fileName) where T : class
        {
            if (database == null || string.IsNullOrEmpty(database.Path))
            {
                return null;
            }
            return XmlSerializationHelper.Deserialize<T>(Path.Combine(database.Path, fileName));
        }

        private static bool SameText(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
