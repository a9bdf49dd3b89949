/*
 * Loads a database's ProductNames.xml into two-way lookups between menu selection paths and
 * product names. If the file is missing, it first asks the product name generator to write it.
 * Each ProductName element contributes up to four Option values, taken by ID 1 to 4, which become
 * a selection list and, joined together, a selection key. A duplicate key or a duplicate name
 * makes loading throw, so the resulting container holds one-to-one maps. File checks and XML
 * loading go through static delegates that can be replaced.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Globalization;
using System.Linq;
using SoldaTix.Utility;

namespace SoldaTix.ProductNames
{
    public class ProductNameFactory : IProductNameFactory
    {
        /// <summary>
        /// Read once in the public constructor, so a replacement must be assigned before the
        /// factory is built.
        /// </summary>
        public static CreateFileUtilsDelegate CreateFileUtilsDelegate = () =>  new FileUtils();
        public static LoadXMLDocumentDelegate LoadXmlDocumentDelegate = (string fileNamePath) => XDocument.Load(fileNamePath);

        private readonly IProductNameGenerator _productNameGenerator;
        private readonly IFileUtils _fileUtils;

        public ProductNameFactory(IProductNameGenerator productNameGenerator)
        {
            this._productNameGenerator = productNameGenerator;
            this._fileUtils = CreateFileUtilsDelegate();
        }


        /// <summary>
        /// Leaves the generator and the file helper null; callable only from subclasses.
        /// </summary>
        protected ProductNameFactory()
        {
        }

        public virtual IProductNames LoadProductNames(IDatabase database)
        {
            const string ProductNamesFileName = "ProductNames.xml";

            var selectionKeysToProductNames = new Dictionary<string, string>();
            var productNamesToSelections = new Dictionary<string, IList<string>>();

            var fileNamePath = Path.Combine(database.Path, ProductNamesFileName);
            this.CreateProductNamesFileIfNecessary(database, fileNamePath);

            // Checked again after generation. If the file still does not exist, an empty container
            // is returned.
            if (this._fileUtils.FileExist(fileNamePath))
            { 
                LoadProductNames(fileNamePath, selectionKeysToProductNames, productNamesToSelections);
            }
            return new ProductNamesContainer(selectionKeysToProductNames, productNamesToSelections);
           
        }

        private void CreateProductNamesFileIfNecessary(IDatabase database, String fileNamePath)
        {
            if (!this._fileUtils.FileExist(fileNamePath))
            {
                this._productNameGenerator.GenerateProductNamesFile(database);
            }
        }

        private static void LoadProductNames(String fileNamePath, IDictionary<string, string> selectionKeysToProductNames, Dictionary<string, IList<string>> productNamesToSelections)
        {
            const String ProductNameElementKey = "ProductName";

            var productNamesDocument = LoadXmlDocumentDelegate(fileNamePath);

            foreach (var productNameElement in productNamesDocument.Root().Elements(ProductNameElementKey))
            {
                var optionA = GetOptionElement(productNameElement, 1);
                var optionB = GetOptionElement(productNameElement, 2);
                var optionC = GetOptionElement(productNameElement, 3);
                var optionD = GetOptionElement(productNameElement, 4);
                var productName = productNameElement.NameAttribute().Value;

                IList<string> selections = CreateSelectionList(optionA, optionB, optionC, optionD);

                string key = ProductNameUtility.GenerateSelectionKey(selections);

                // Example: options Interior and Flat give the key InteriorFlat, and a second
                // element with the same path aborts the whole load.
                if (selectionKeysToProductNames.ContainsKey(key))
                {
                    throw new ApplicationException(String.Format("The database {0} is invalid because it defines the same menu selection path [{1}] multiple times.", fileNamePath, key));
                }

                // The key is added before the name check. If that check throws, both local
                // dictionaries are discarded along with the exception.
                selectionKeysToProductNames.Add(key, productName);
                if (productNamesToSelections.ContainsKey(productName))
                {
                    throw new ApplicationException(String.Format("The database {0} is invalid because it defines the ProductName [{1}] multiple times.", fileNamePath, productName));
                }
                productNamesToSelections.Add(productName, selections);
            }
        }

        public virtual IProductNames CreateEmptyProductNames()
        {
            return new ProductNamesContainer(new Dictionary<string, string>(), new Dictionary<string, IList<string>>());
        }

        /// <summary>
        /// Null or empty values are skipped and later ones move up: "", "Gloss", "", "Red" gives
        /// [Gloss, Red].
        /// </summary>
        private static IList<string> CreateSelectionList(string o1, string o2, string o3, string o4)
        {
            var selections = new List<string>();
            if (!string.IsNullOrEmpty(o1))
            {
                selections.Add(o1);
            }

            if (!string.IsNullOrEmpty(o2))
            {
                selections.Add(o2);
            }

            if (!string.IsNullOrEmpty(o3))
            {
                selections.Add(o3);
            }

            if (!string.IsNullOrEmpty(o4))
            {
                selections.Add(o4);
            }
            
            return selections;
        }

        private static string GetOptionElement(XContainer productNameElement, int id)
        {
            // IDs are compared as invariant-culture text, so an ID of "1" matches id 1 but "01"
            // does not.
            var options = productNameElement.Elements("Option").Where(o => o.IDAttribute().Value == id.ToString(CultureInfo.InvariantCulture));
            if (!options.Any())
            {
                // A missing option yields an empty string, which CreateSelectionList then drops.
                return "";
            }
            // When several Option elements share the same ID, the text of the first one is used.
            var items = options.First().Value;
            return items;
        }
    }
}
