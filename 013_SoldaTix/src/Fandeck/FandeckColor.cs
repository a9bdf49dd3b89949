/*
 * Builds fandeck colours from up to three reflectance arrays, one per measuring geometry. The
 * constructor keeps all three in a ReflectanceSet and picks the array of the native geometry. When
 * both a colour library and colour maths are given, it turns that array into XYZ under one
 * illuminant, then into the display RGB and an LCh value. FandeckColorFactory holds one library,
 * maths object and illuminant and passes them to each colour it creates, starting from Color.Empty
 * with no colour collection.
 */
using System.Drawing;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using ColorLibWrapper.ColorSpace;

namespace SoldaTix.Fandeck
{
    /// <summary>
    /// A colour of a fandeck with its 16-point reflectances per geometry. With a colour library
    /// and colour maths the display colour and LCh are computed from the native reflectances;
    /// otherwise the given colour is kept and LCh stays null.
    /// </summary>
    public class FandeckColor
    {
        /// <summary>
        /// Built once in the constructor from double copies of the three arrays; the reflectance
        /// accessors below all read from it.
        /// </summary>
        private readonly ReflectanceSet _reflectanceSet;

        public FandeckColor(string name, string number, int index, EGeometry nativeGeometry, float[] refls045, float[] reflsSphereIncluded,
                            float[] reflsColorgen, IColorLib colorLib = null, IColorMath colorMath = null, Color rgb = default(Color),
                            string colorCollection = null, EColorMath16Illuminant illuminant = EColorMath16Illuminant.Daylight)
        {
            Name = name;
            Number = number;
            Index = index;
            NativeGeometry = nativeGeometry;
            ColorCollection = colorCollection;
            RGBColor = rgb;
            // Each array is converted separately, so a null or empty one becomes null in the set
            // without affecting the others.
            _reflectanceSet = new ReflectanceSet(ToDoubles(refls045), ToDoubles(reflsSphereIncluded), ToDoubles(reflsColorgen), nativeGeometry);

            var native = ToDoubles(GetNativeFloats(nativeGeometry, refls045, reflsSphereIncluded, reflsColorgen));
            // If either helper is missing, or the chosen array is null or empty, RGBColor keeps
            // the value passed in and LCh stays null.
            if (colorLib != null && colorMath != null && native != null)
            {
                // One XYZ value feeds both conversions, so the display colour and LCh are computed
                // under the same illuminant.
                var xyz = colorMath.CalculateXYZfromRefls16(native, illuminant);
                RGBColor = colorLib.XYZtoRGB(xyz);
                LCh = colorLib.XYZtoCIELCh(xyz, ToIllumObs(illuminant));
            }
        }

        public string Name { get; private set; }
        public string Number { get; private set; }
        public int Index { get; private set; }
        public EGeometry NativeGeometry { get; private set; }
        public string ColorCollection { get; private set; }
        /// <summary>
        /// Settable, so a caller can replace the computed display colour or LCh afterwards.
        /// </summary>
        public Color RGBColor { get; set; }
        public LCh LCh { get; set; }
        public string BarCode { get; set; }
        public string InstrumentName { get; set; }
        public Reflectance Reflectance { get; set; }

        public ReflectanceSet GetReflectanceSet()
        {
            return _reflectanceSet;
        }

        public double[] GetReflectances16(EGeometry geometry)
        {
            return _reflectanceSet.GetReflectances16(geometry);
        }

        public double[] GetNativeReflectances()
        {
            return _reflectanceSet.GetNativeReflectances();
        }

        public override string ToString()
        {
            return string.Format("Name: {0}, Number: {1}, NativeGeometry: {2}", Name, Number, NativeGeometry);
        }

        /// <summary>
        /// Each of the two sphere geometries returns its own array even when that array is null,
        /// with no fallback. Only the default case tries the arrays in order, 0/45 first, then
        /// sphere, then colorgen. For example, Geo8DegreesDRISphereIncluded with reflsColorgen null
        /// gives null, so no RGB or LCh is computed.
        /// </summary>
        private static float[] GetNativeFloats(EGeometry geometry, float[] refls045, float[] reflsSphereIncluded, float[] reflsColorgen)
        {
            switch (geometry)
            {
                case EGeometry.Geo8DegreesSphereRingIncluded:
                    return reflsSphereIncluded;
                case EGeometry.Geo8DegreesDRISphereIncluded:
                    return reflsColorgen;
                default:
                    return refls045 ?? reflsSphereIncluded ?? reflsColorgen;
            }
        }

        /// <summary>
        /// A missing or empty array gives null, so that geometry counts as not measured.
        /// </summary>
        private static double[] ToDoubles(float[] refls)
        {
            return refls == null || refls.Length == 0 ? null : refls.Select(r => (double)r).ToArray();
        }

        /// <summary>
        /// Incandescent maps to A, Flourescent to F7 and D50 to D50; Daylight and any other value
        /// map to D65. Every case uses the 10-degree observer.
        /// </summary>
        private static EIllumObs ToIllumObs(EColorMath16Illuminant illuminant)
        {
            switch (illuminant)
            {
                case EColorMath16Illuminant.Incandescent:
                    return EIllumObs.A_10;
                case EColorMath16Illuminant.Flourescent:
                    return EIllumObs.F7_10;
                case EColorMath16Illuminant.D50:
                    return EIllumObs.D50_10;
                default:
                    return EIllumObs.D65_10;
            }
        }
    }

    public interface IFandeckColorFactory
    {
        FandeckColor CreateFandeckColor(string name, string number, int index, EGeometry nativeGeometry, float[] refls045, float[] reflsSphereIncluded, float[] reflsColorgen);
    }

    /// <summary>
    /// Creates fandeck colours whose display colour and LCh are computed under one illuminant.
    /// </summary>
    public class FandeckColorFactory : IFandeckColorFactory
    {
        private readonly IColorLib _colorLib;
        private readonly IColorMath _colorMath;
        private readonly EColorMath16Illuminant _illuminant;

        /// <summary>
        /// Daylight is the illuminant when none is given.
        /// </summary>
        public FandeckColorFactory(IColorLib colorLib, IColorMath colorMath) : this(colorLib, colorMath, EColorMath16Illuminant.Daylight)
        {
        }

        public FandeckColorFactory(IColorLib colorLib, IColorMath colorMath, EColorMath16Illuminant illuminant)
        {
            _colorLib = colorLib;
            _colorMath = colorMath;
            _illuminant = illuminant;
        }

        public FandeckColor CreateFandeckColor(string name, string number, int index, EGeometry nativeGeometry, float[] refls045, float[] reflsSphereIncluded, float[] reflsColorgen)
        {
            // Color.Empty is the starting display colour, so a colour created without a library
            // and maths keeps Color.Empty as its RGBColor.
            return new FandeckColor(name, number, index, nativeGeometry, refls045, reflsSphereIncluded, reflsColorgen, _colorLib, _colorMath, Color.Empty, null, _illuminant);
        }
    }
}
