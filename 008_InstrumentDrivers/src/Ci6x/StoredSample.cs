/*
 * Holds one stored sample's color, measurement time and index, and derives a short date-time text
 * and an HTML color string from them.
 */
using System;
using System.Drawing;

namespace InstrumentDrivers.Ci6x
{
    public class StoredSample : IStoredSample
    {
        String _hexColor;
        public Color Color { get; set; }
        public DateTime DateOfMeasurement { get; set; }
        public string ReadableDateTime { get { return DateOfMeasurement.ToString("g"); } }
        public int SampleIndex { get; set; }
        public string HexColor
        {
            get
            {
                // The HTML string is computed on first read and cached, so setting Color after
                // that does not change HexColor.
                return _hexColor ?? (_hexColor = ColorTranslator.ToHtml(Color));
            }
        }
    }
}
