/*
 * Array extension methods: Contains defers to LINQ's Enumerable.Contains with default equality,
 * and ToCommaSeparatedString joins each element's ToString text with a separator.
 */
using System.Linq;
using System.Text;

namespace SoldaTix.Utility
{
    public static class ArrayUtils
    {
        public static bool Contains<T>(this T[] input, T containsThis)
        {
            return Enumerable.Contains(input, containsThis);
        }

        public static string ToCommaSeparatedString<T>(this T[] input, bool useSpaces = false)
        {
            var sb = new StringBuilder();
            var separator = useSpaces ? ", " : ",";
            // For example, {1, 2, 3} gives 1,2,3, or 1, 2, 3 with useSpaces. An empty array gives
            // empty text, and a null element throws.
            if (input.Length > 0)
            {
                sb.Append(input[0].ToString());
            }

            for (var i = 1; i < input.Length; i++)
            {
                sb.Append(separator).Append(input[i].ToString());
            }
            return sb.ToString();
        }
    }
}
