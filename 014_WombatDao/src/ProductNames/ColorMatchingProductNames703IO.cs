/*
 * Builds the product option list for a 703 color-matching database by loading a paint database
 * through a replaceable factory and turning each of its category selections into up to four option
 * names plus a product name. The product name is the name of the deepest selection, checked from
 * the fourth down to the first, that belongs to the database's product-line category, and it is
 * empty when none does. Repeats within one load get "_1", "_2" and so on appended. Part number,
 * name and version come from a NameDat for the same path, and the file type is fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldaTix.CanSizes;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatLegacy.Dao;

namespace WombatDao.ProductNames
{
    public class ColorMatchingProductNames703IO : ProductNamesIO
    {
        /// <summary>
        /// Public static delegate that each constructor calls once, so assigning a different one
        /// changes the factory only for instances created afterwards.
        /// </summary>
        public static Func<PaintDatabaseFactory> CreatePaintDatabaseFactory = () => new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory());

        private readonly PaintDatabaseFactory _paintDatabaseFactory;
        private readonly NameDat _nameDat;

        public ColorMatchingProductNames703IO(string databasePath)
            : base(databasePath)
        {
            _paintDatabaseFactory = CreatePaintDatabaseFactory();
            // This constructor reads NameDat from the database path; the other one takes a NameDat
            // that was built elsewhere.
            _nameDat = new NameDat(databasePath);
        }

        public ColorMatchingProductNames703IO(string databasePath, NameDat nameDat)
            : base(databasePath)
        {
            _paintDatabaseFactory = CreatePaintDatabaseFactory();
            _nameDat = nameDat;
        }

        public override List<ProductOptions> LoadFromDatabase() 
        {
            // The inherited list is cleared first so a repeated call rebuilds it instead of
            // appending to it.
            ProductOptions.Clear();
            var paintDatabase = _paintDatabaseFactory.LoadDatabase(DatabasePath);
            // Local to one call, so names are unique only within a single load and never across
            // loads.
            var uniqueProductNames = new List<string>();
            var productLineCategory = paintDatabase.GetProductLineCategory();
            paintDatabase.ProductOptions.ForEach(cs =>
                                                 {
                                                     // A missing selection becomes an empty option
                                                     // string.
                                                     var o1 = cs.CategorySelection1 == null ? "" : cs.CategorySelection1.Name;
                                                     var o2 = cs.CategorySelection2 == null ? "" : cs.CategorySelection2.Name;
                                                     var o3 = cs.CategorySelection3 == null ? "" : cs.CategorySelection3.Name;
                                                     var o4 = cs.CategorySelection4 == null ? "" : cs.CategorySelection4.Name;
                                                     string productName = BuildProductName(cs, uniqueProductNames, productLineCategory);
                                                     ProductOptions.Add(new ProductOptions(o1, o2, o3, o4, productName));
                                                     // The name is recorded only after it is built, so
                                                     // each selection is checked against earlier ones
                                                     // only: three selections whose product line is
                                                     // "Gloss" get "Gloss", "Gloss_1" and "Gloss_2".
                                                     uniqueProductNames.Add(productName);
                                                 });
            return ProductOptions;
        }

        /// <summary>
        /// The first selection, from the fourth down to the first, that is one of the product-line
        /// category's options gives the name. When none matches, the name stays empty, so a second
        /// such selection gets "_1" and a third gets "_2".
        /// </summary>
        private static string BuildProductName(CategorySelections selections, IList<string> uniqueProductNames, Category productLineCategories)
        {
            string productName = "";

            if (selections.CategorySelection4 != null && productLineCategories.Options.Contains(selections.CategorySelection4))
            {
                productName = selections.CategorySelection4.Name;
            }
            else if (selections.CategorySelection3 != null && productLineCategories.Options.Contains(selections.CategorySelection3))
            {
                productName = selections.CategorySelection3.Name;
            }
            else if (selections.CategorySelection2 != null && productLineCategories.Options.Contains(selections.CategorySelection2))
            {
                productName = selections.CategorySelection2.Name;
            }
            else if (selections.CategorySelection1 != null && productLineCategories.Options.Contains(selections.CategorySelection1))
            {
                productName = selections.CategorySelection1.Name;
            }

            if (!uniqueProductNames.Contains(productName))
            {
                return productName;
            }

            return GetProductNameWithTrailingIncrement(productName, uniqueProductNames);
        }

        /// <summary>
        /// Tries suffixes from 1 upward and returns the first one not in the list: with "Satin" and
        /// "Satin_1" already present, "Satin" becomes "Satin_2".
        /// </summary>
        private static string GetProductNameWithTrailingIncrement(string productName, IList<string> uniqueProductNames)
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
        /// These values are forwarded from the NameDat chosen in the constructor.
        /// </summary>
        public override string PartNumber { get { return _nameDat.PartNumber; } }
        public override string Name { get { return _nameDat.Name; } }
        public override string Version { get { return _nameDat.Version; } }
        public override string FileType { get { return "FDK"; } }
    }
}
