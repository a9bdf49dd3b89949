using System;
using System.Globalization;
using System.Linq;

namespace SoldaTix.Utility
{
    /// <summary>
    /// String helpers, usable as extension methods. "English" conversions use the invariant
    /// culture (decimal point); the others use the current culture. Searches ignore case.
    /// </summary>
    public static class StringUtils
    {
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s) || s.Trim().Length == 0;
        }

        public static string EmptyStringIfNull(this string s)
        {
            return s ?? string.Empty;
        }

        public static bool EqualsIgnoreCase(this string s, string other)
        {
            return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
        }

        public static bool StartsWithIgnoreCase(this string s, string start)
        {
            return s != null && start != null && s.StartsWith(start, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when find occurs anywhere in s.
        /// </summary>
        public static bool AnyFound(this string s, string find)
        {
            return s != null && find != null && s.IndexOf(find, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True when every one of finds occurs in s.
        /// </summary>
        public static bool AllFound(this string s, string[] finds)
        {
            return s != null && finds.All(f => AnyFound(s, f));
        }

        /// <summary>
        /// The last n characters, or all of s when it is shorter.
        /// </summary>
        public static string Right(this string s, int n)
        {
            if (s == null) return null;
            return s.Length <= n ? s : s.Substring(s.Length - n);
        }

        /// <summary>
        /// The text between the first start and the next end after it; "" when either is missing.
        /// </summary>
        public static string Between(this string s, string start, string end)
        {
            if (s == null) return string.Empty;
            int from = s.IndexOf(start, StringComparison.OrdinalIgnoreCase);
            if (from < 0) return string.Empty;
            from += start.Length;
            int to = s.IndexOf(end, from, StringComparison.OrdinalIgnoreCase);
            return to < 0 ? string.Empty : s.Substring(from, to - from);
        }

        /// <summary>
        /// The text after the first sep; "" when sep is missing.
        /// </summary>
        public static string After(this string s, string sep)
        {
            if (s == null) return string.Empty;
            int pos = s.IndexOf(sep, StringComparison.OrdinalIgnoreCase);
            return pos < 0 ? string.Empty : s.Substring(pos + sep.Length);
        }

        /// <summary>
        /// The text before the first sep; all of s when sep is missing.
        /// </summary>
        public static string Before(this string s, string sep)
        {
            if (s == null) return string.Empty;
            int pos = s.IndexOf(sep, StringComparison.OrdinalIgnoreCase);
            return pos < 0 ? s : s.Substring(0, pos);
        }

        /// <summary>
        /// The text after the last separator, e.g. a file name from a path.
        /// </summary>
        public static string LastStringAfterSepearator(this string s, char separator)
        {
            if (s == null) return string.Empty;
            return s.Substring(s.LastIndexOf(separator) + 1);
        }

        /// <summary>
        /// Cuts the text at the first carriage return or line feed.
        /// </summary>
        public static string TrimAtCR(this string s)
        {
            if (s == null) return null;
            int pos = s.IndexOfAny(new[] { '\r', '\n' });
            return pos < 0 ? s : s.Substring(0, pos);
        }

        public static string RemoveSpaces(this string s)
        {
            return s == null ? null : s.Replace(" ", string.Empty);
        }

        public static string AddToFrontAndBack(this string s, string wrap)
        {
            return wrap + s + wrap;
        }

        public static int ToInt(this string s)
        {
            return int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// 0 for text that is not a whole number.
        /// </summary>
        public static int ToIntDefaultZero(this string s)
        {
            int value;
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static short ToShort(this string s)
        {
            return short.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty or missing value is 0: 015 reads CRF amount columns that may be left empty and
        /// delimiter values an IFS file does not set.
        /// </summary>
        public static float ToFloat(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0;
            }
            return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        public static float ToFloatEnglish(this string s)
        {
            return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string s)
        {
            return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        public static double ToDoubleEnglish(this string s)
        {
            return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static DateTime ToDateTimeEnglish(this string s)
        {
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        public static string ToStringEnglish(this float number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToStringEnglish(this double number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToStringEnglish2DecimalPlaces(this double number)
        {
            return number.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits at the separator (empty entries skipped) and parses each number in the culture.
        /// </summary>
        public static float[] ToFloatArray(this string s, char separator, CultureInfo culture)
        {
            return s.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => float.Parse(v.Trim(), NumberStyles.Float, culture))
                    .ToArray();
        }
    }
}
