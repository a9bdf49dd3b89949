/*
 * Maps true to Visible and false to Hidden, matching WPF Visibility names.
 */
namespace SoldaTix.Utility
{
    public static class BoolUtils
    {
        public static string ToVisibilityString(this bool input)
        {
            if (input) return "Visible";
            return "Hidden";
        }
    }
}
