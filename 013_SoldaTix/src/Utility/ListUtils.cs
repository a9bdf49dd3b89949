using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace SoldaTix.Utility
{
    public static class ListUtils
    {
        public static List<string> AsList(string[] items)
        {
            return items.ToList();
        }

        public static List<T> ListWithItems<T>(this T[] items)
        {
            return new List<T>(items);
        }

        /// <summary>
        /// The items' text joined with the separator, e.g. {1, 2} with ' ' gives "1 2".
        /// </summary>
        public static string ToSeparatedString(IEnumerable items, char separator)
        {
            var sb = new StringBuilder();
            foreach (var item in items)
            {
                if (sb.Length > 0) sb.Append(separator);
                sb.Append(item);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Reads tabular text (rows by line, fields by tab, as spreadsheets copy them) from the
    /// clipboard.
    /// </summary>
    public static class ClipboardHelper
    {
        public static List<string[]> ParseClipboardData()
        {
            if (!Clipboard.ContainsText())
            {
                return null;
            }
            var text = Clipboard.GetText();
            return text.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None)
                       .Where(line => line.Length > 0)
                       .Select(line => line.Split('\t'))
                       .ToList();
        }
    }
}
