/*
 * Converts System.Drawing colors to WPF colors and solid brushes, copying the alpha, red, green
 * and blue channels unchanged.
 */
using System.Windows.Media;

namespace SoldaTix.Utility
{
    public static class ColorUtils
    {
        public static Color ToMediaColor(this System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static SolidColorBrush ToSolidColorBrush(this System.Drawing.Color color)
        {
            return new SolidColorBrush(color.ToMediaColor());
        }
    }
}
