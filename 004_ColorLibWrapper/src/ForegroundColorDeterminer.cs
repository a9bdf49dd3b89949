/*
 * Picks black for backgrounds whose luminosity exceeds 80 and white otherwise, including exactly
 * 80.
 */
using System.Drawing;

namespace ColorLibWrapper {
    public class ForegroundColorDeterminer {
        public static Color GetForegroundColor(double luminosityOfBackgroundColor) {
            return luminosityOfBackgroundColor > 80 ? 
                Color.Black : 
                Color.White;
        }
    }
}
