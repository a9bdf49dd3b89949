/*
 * Reads product option combinations for an 803 color-matching database from options.xml in the
 * database folder, which the constructor loads once. Below a PaintDatabase element, MenuOption
 * elements nest through Option elements. LoadFromDatabase walks that tree depth first and collects
 * each Option value along a path until it reaches an Option whose child MenuOption has the
 * can-size ID; each such path becomes one ProductOptions entry. The product name is the value at
 * the depth of the menu named "Product Line", which is found before the walk, with "_1", "_2"
 * suffixes keeping names unique within a load. Part number, name and revision are read from the
 * PaintDatabase element on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SoldaTix.CanSizes;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatLegacy.Dao;

namespace WombatDao.ProductNames
{
    public class ColorMatchingProductNames803IO : ProductNamesIO
    {
        public static Func<PaintDatabaseFactory> CreatePaintDatabaseFactory = () => new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory());

        private readonly XDocument _xdocument;
        /// <summary>
        /// Zero-based depth of the "Product Line" menu. LoadFromDatabase sets it before the walk
        /// and GetUniqueProductName reads it for every path.
        /// </summary>
        private int _productLineCategoryIndex;
        /// <summary>
        /// One list is shared by the whole recursive walk so that every combination sees the names
        /// already given out; each load clears it.
        /// </summary>
        private readonly IList<string> _uniqueProductNames;
        /// <summary>
        /// When an Option's child MenuOption has this ID, that Option's value is the last one
        /// collected. Options of the can-size menu itself are never collected.
        /// </summary>
        private const string CanSizeID = "5";
        private const string ProductLineMenuOptionName = "Product Line";

        public ColorMatchingProductNames803IO(string databasePath)
            : base(databasePath)
        {
            _uniqueProductNames = new List<string>();
            string optionsFilePath = CreateFileUtils().PathCombine(databasePath, "options.xml");
            // The XML is parsed only here, so a missing or malformed file fails construction, and
            // changes on disk after that are not seen by later loads.
            _xdocument = XDocument.Load(optionsFilePath);
        }

        public override List<ProductOptions> LoadFromDatabase()
        {
            // All three pieces of state are reset so a repeated load carries no index, names or
            // entries over from the previous one.
            _productLineCategoryIndex = 0;
            _uniqueProductNames.Clear();
            ProductOptions.Clear();

            XElement rootMenuOptionElement = GetPaintDatabaseRoot().Element(XName.Get("MenuOption"));

            if (rootMenuOptionElement == null)
            {
                throw new ApplicationException("The database could not be loaded because the Options.xml file does not contain a MenuOption element");
            }

            // This must run before the walk, because GetUniqueProductName reads the index for
            // every finished path.
            _productLineCategoryIndex = GetProductLineCategoryIndex(rootMenuOptionElement);

            // The walk starts with an empty current value, so the root level adds nothing to the
            // path.
            BuildProductOptions(rootMenuOptionElement, "", new List<string>());

            return ProductOptions;
        }

        /// <summary>
        /// Each level receives its own copy of the values collected above it, so sibling branches
        /// never see each other's values. For example, Brand "A" leading to Product Line "Gloss",
        /// whose child menu has the can-size ID, yields ["A", "Gloss"].
        /// </summary>
        private void BuildProductOptions(XElement menuElement, string currentOptionValue, ICollection<string> optionValues)
        {
            // A value that IsEmpty rejects is not added, so the root call adds nothing and an
            // Option with an empty value is left out of the path.
            if (!currentOptionValue.IsEmpty())
            {
                optionValues.Add(currentOptionValue);
            }

            foreach (XElement optionElement in menuElement.Elements(XName.Get("Option")))
            {
                string optionValue = optionElement.GetChildValue(XName.Get("value"));
                bool isEndOfProductOptionsChain = optionElement.MenuOptionElement().IDAttribute().Value == CanSizeID;

                if (isEndOfProductOptionsChain)
                {
                    // A fresh list per final Option keeps sibling can-size-level options from
                    // accumulating each other's values.
                    var finalOptionValues = new List<string>(optionValues) {optionValue};
                    ProductOptions.Add(CreateProductOptions(finalOptionValues));
                }
                else
                {
                    // The recursive call adds optionValue to this copy itself, at its first step.
                    BuildProductOptions(optionElement.Element(XName.Get("MenuOption")), optionValue, new List<string>(optionValues));
                }
            }
        }

        private ProductOptions CreateProductOptions(List<string> finalOptionList)
        {
            // Paths shorter than four are padded with empty strings, and values past the fourth do
            // not go into the options. The product name is still taken from the full list.
            var option1 = finalOptionList.Count > 0 ? finalOptionList[0] : "";
            var option2 = finalOptionList.Count > 1 ? finalOptionList[1] : "";
            var option3 = finalOptionList.Count > 2 ? finalOptionList[2] : "";
            var option4 = finalOptionList.Count > 3 ? finalOptionList[3] : "";

            var uniqueProductNameValue = GetUniqueProductName(finalOptionList);
            // The name is recorded before the next combination is built, so later duplicates get
            // suffixes.
            _uniqueProductNames.Add(uniqueProductNameValue);

            return new ProductOptions(option1, option2, option3, option4, uniqueProductNameValue);
        }

        private string GetUniqueProductName(List<string> options)
        {
            // The index must point inside this path; a path that ends above the "Product Line"
            // depth makes the whole load throw.
            if (_productLineCategoryIndex < 0 || _productLineCategoryIndex > options.Count - 1)
            {
                throw new ApplicationException("This 803 paint database is invalid because it does not contain a '" + ProductLineMenuOptionName + "' MenuOption");
            }

            var productName = options[_productLineCategoryIndex];

            // A name that is already used gets the first free "_n" suffix, starting at "_1".
            if (_uniqueProductNames.Contains(productName))
            {
                productName = GetProductNameWithTrailingIncrement(productName, _uniqueProductNames);
            }

            return productName;
        }

        private string GetProductNameWithTrailingIncrement(string productName, ICollection<string> uniqueProductNames)
        {
            int productNameTrailingValue = 1;

            while (true)
            {
                var productNameWithTrailingValue = productName + String.Format("_{0}", productNameTrailingValue);

                if (!uniqueProductNames.Contains(productNameWithTrailingValue))
                {
                    return productNameWithTrailingValue;
                }

                productNameTrailingValue++;
            }
        }

        /// <summary>
        /// Counts levels by following only the first Option of each menu down to its child
        /// MenuOption, until a menu's Name is "Product Line". For example, root "Brand" and then
        /// "Product Line" gives 1. The depth found this way is then applied to every path.
        /// </summary>
        private int GetProductLineCategoryIndex(XElement rootMenuOptionElement)
        {
            var optionIndex = 0;
            var menuElement = rootMenuOptionElement;
            var isOptionFound = false;

            while (!isOptionFound)
            {
                if (menuElement.NameElement().Value == ProductLineMenuOptionName)
                {
                    isOptionFound = true;
                }
                else
                {
                    optionIndex++;
                    menuElement = menuElement.OptionElement().MenuOptionElement();
                }
            }

            return optionIndex;
        }

        private XElement GetPaintDatabaseRoot()
        {
            // PaintDatabase must be a child of the document root; if it is missing, loading and
            // the three properties below throw.
            var paintDatabaseRootElement = SoldaTix.Utility.Extensions.Root(_xdocument).Element(XName.Get("PaintDatabase"));

            if (paintDatabaseRootElement == null)
            {
                throw new ApplicationException("The database could not be loaded because the Options.xml file does not contain a PaintDatabase element");
            }

            return paintDatabaseRootElement;
        }


        /// <summary>
        /// Each read searches the document loaded in the constructor again rather than the file on
        /// disk.
        /// </summary>
        public override string PartNumber { get { return GetPaintDatabaseRoot().GetChildValue(XName.Get("PartNumber")); } }
        public override string Name { get { return GetPaintDatabaseRoot().GetChildValue(XName.Get("Name")); } }
        public override string Version { get { return GetPaintDatabaseRoot().GetChildValue(XName.Get("Revision")); } }
        public override string FileType { get { return "FDK"; } }
    }
}
