/*
 * Turns a selection list into a lookup key by joining the entries in order with no separator; for
 * example, Interior and Flat become InteriorFlat, and an empty list gives an empty key.
 */
using System.Collections.Generic;
using System.Text;

namespace SoldaTix.ProductNames
{
    public static class ProductNameUtility
    {
        public static string GenerateSelectionKey(IList<string> selections)
        {
            var selectionKey = new StringBuilder();
            foreach (var selection in selections)
            {
                selectionKey.Append(selection);
            }
            return selectionKey.ToString();
        }
    }
}
