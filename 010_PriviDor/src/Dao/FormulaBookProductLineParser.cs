/*
 * Splits a product-line string on the delimiters '#', '$' and '%'. Text after '#' is option 1,
 * text after '$' is option 2 and text after '%' is option 3; each runs to the next expected
 * delimiter or to the end of the string. GetProductOptions chains the three getters, so an option
 * is only gathered when every earlier one was found. GetLastProductLine returns just the final
 * segment. All methods are static and keep no state.
 */
using System.Collections.Generic;

namespace PriviDor.Dao
{
    public static class FormulaBookProductLineParser
    {
        public static string GetLastProductLine(string productLine)
        {
            // Example: "ABC#X$Y%Z" has its last delimiter '%' at index 7, so the result is "Z".
            // With no delimiter the input comes back whole, and a trailing delimiter yields an
            // empty string.
            int index = productLine.LastIndexOfAny(new char[] { '#', '$', '%' });

            if (index >= 0)
            {
                return productLine.Substring(index + 1, productLine.Length - (index + 1));
            }

            return productLine;
        }

        public static IList<string> GetProductOptions(string garroviaProductLine)
        {
            // Stops at the first missing option, so the list holds 0 to 3 items in order:
            // "ABC#X$Y%Z" gives X, Y, Z and "ABC#X" gives just X.
            var list = new List<string>();
            var option1 = GetOption1(garroviaProductLine);
            if (option1 != null)
            {
                list.Add(option1);
                var option2 = GetOption2(garroviaProductLine);
                if (option2 != null)
                {
                    list.Add(option2);

                    var option3 = GetOption3(garroviaProductLine);
                    if (option3 != null)
                        list.Add(option3);
                }
            }
            return list;
        }

        public static string GetOption1(string productLine)
        {
            var delim1 = productLine.IndexOf('#');
            var delim2 = productLine.IndexOf('$');

            if (delim1 > -1)
            {
                // If '$' is missing or comes before '#', option 1 runs to the end of the string.
                if (delim2 > -1 && delim2 > delim1)
                {
                    return productLine.Substring(delim1 + 1, delim2 - delim1 - 1);
                }
                return productLine.Substring(delim1 + 1, productLine.Length - delim1 - 1);
            }
            return null;
        }

        public static string GetOption2(string productLine)
        {
            var delim1 = productLine.IndexOf('$');
            var delim2 = productLine.IndexOf('%');

            if (delim1 > -1)
            {
                if (delim2 > -1 && delim2 > delim1)
                {
                    return productLine.Substring(delim1 + 1, delim2 - delim1 - 1);
                }
                return productLine.Substring(delim1 + 1, productLine.Length - delim1 - 1);
            }
            return null;

        }

        private static bool HasOption2(string productLine)
        {
            return productLine.IndexOf('$') > -1;
        }

        public static string GetOption3(string productLine)
        {
            if (!HasOption2(productLine))
                return null;

            var delim2 = productLine.IndexOf('%');

            if (delim2 > -1 && productLine.Length > delim2)
            {
                return productLine.Substring(delim2 + 1, productLine.Length - delim2 - 1);
            }
            return null;
        }
    }
}
