/*
 * Answers lookups in both directions between selection paths and product names. It uses the two
 * maps built by the factory and builds keys with ProductNameUtility.
 */
using System.Collections.Generic;
using System.Linq;

namespace SoldaTix.ProductNames
{
    internal class ProductNamesContainer : IProductNames
    {
        readonly Dictionary<string, string> _selectionKeysToProductNames;
        readonly Dictionary<string, IList<string>> _productNamesToSelections;

        internal ProductNamesContainer(Dictionary<string, string> selectionKeysToProductNames, Dictionary<string, IList<string>> productNamesToSelections)
        {
            // Equal counts keep NumberProductNames, which counts selection keys, in line with the
            // number of names.
            if (selectionKeysToProductNames.Count != productNamesToSelections.Count)
                throw new System.ApplicationException("The number of Selections To Product Names should match the number of Product Names to Selections");
            
            _selectionKeysToProductNames = selectionKeysToProductNames;
            _productNamesToSelections = productNamesToSelections;
        }

        public string GetProductNameFor(IList<string> optionSelections)
        {
            // An empty map and an unknown path both return an empty string rather than throwing.
            if(_selectionKeysToProductNames == null || _selectionKeysToProductNames.Count == 0)
                return "";
            string key = ProductNameUtility.GenerateSelectionKey(optionSelections);
            if (_selectionKeysToProductNames.ContainsKey(key))
            {
                return _selectionKeysToProductNames[key];    
            }
            else
            {
                return "";
            }

        }

        public IList<string> GetSelectionsForProductName(string productName)
        {
            // Checked before ContainsKey, so an empty container returns an empty list even for a
            // null name; otherwise a null name throws from the dictionary.
            if (_productNamesToSelections == null || _productNamesToSelections.Count == 0)
                return new List<string>();
            if (_productNamesToSelections.ContainsKey(productName))
            {
                // The stored list itself is returned, not a copy.
                return _productNamesToSelections[productName];
            }
            return new List<string>();
        }


        public int NumberProductNames
        {
            get
            {
                return _selectionKeysToProductNames.Keys.Count;
            }
        }

        public IList<string> GetAllProductNames()
        {
            var productNames = _productNamesToSelections.Select(productNamesToSelection => productNamesToSelection.Key).ToList();
            // Sorted ascending with the default culture-sensitive string comparison.
            productNames.Sort();
            return productNames;
        }
    }
}
