using System;
using System.Collections.Generic;
using ColorLibWrapper.ColorConverters;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorHarmonyMath
{
    /// <summary>
    /// Makes harmony schemes by rotating the hue in ACW space and converting each result back to
    /// LCh.
    /// </summary>
    public class ColorHarmony : IColorHarmony
    {
        private readonly ILchToACWConverter _lch2ACW;
        private readonly IACWToLChConverter _acw2Lch;
        private readonly bool _restrictBrowns;

        public ColorHarmony() : this(new LchToACWConverter(), new ACWToLChConverter(), false) { }

        public ColorHarmony(bool restrictBrowns) : this(new LchToACWConverter(), new ACWToLChConverter(), restrictBrowns) { }

        public ColorHarmony(ILchToACWConverter lch2ACW, IACWToLChConverter acw2Lch) : this(lch2ACW, acw2Lch, false) { }

        public ColorHarmony(ILchToACWConverter lch2ACW, IACWToLChConverter acw2Lch, bool restrictBrowns)
        {
            // Only lch2ACW is checked; acw2Lch is stored as given.
            if (lch2ACW == null)
                throw new ArgumentNullException("lch2ACW");
            _restrictBrowns = restrictBrowns;
            _lch2ACW = lch2ACW;
            _acw2Lch = acw2Lch;
        }

        public IHarmonyResultSet Harmonize(LCh lch)
        {
            // A null color gives a null result set instead of an exception.
            if (lch == null)
                return null;
            var acw = _lch2ACW.Convert(lch);

            var nearNeighbors = CalculateNearNeighbors(acw);

            var farNeighbors = CalculateFarNeighbors(acw);

            var triadicNeighbors = CalculateTriadicNeighbors(acw);

            return new HarmonyResultSet(CalculateComplement(acw),
                                        CalculateAchromaticColor(lch),
                                        CalculateMonochromaticColor(acw),
                                        nearNeighbors[0],
                                        nearNeighbors[1],
                                        farNeighbors[0],
                                        farNeighbors[1],
                                        CalculateHueMonochromaticColor(lch),
                                        triadicNeighbors[0],
                                        triadicNeighbors[1]);
        }

        private List<LCh> HandleBrownAndNonBrownHarmonization(LCh newCIE)
        {
            var lchList = new List<LCh>(1) {newCIE};
            var isBrown = IsBrown(newCIE.C, newCIE.H);
            // Chroma written into the added variant: 45 when the color counts as brown, otherwise
            // 25.
            var lchLum = isBrown ? 45 : 25;

            // When restricted, only a brown color gets its extra variant; when not restricted,
            // every color gets one, with chroma 45 or 25.
            if (_restrictBrowns)
            {
                if (isBrown)
                {
                    var brown = new LCh(newCIE.L, lchLum, newCIE.H);
                    lchList.Add(brown);
                } 
            }
            else
            {
                var brown = new LCh(newCIE.L, lchLum, newCIE.H);
                lchList.Add(brown);
            }
            return lchList;
        }

        private static bool IsBrown(double dCiec, double newCIEHue)
        {
            // All bounds are strict, so for example a chroma of exactly 40 or a hue of exactly 90
            // is not brown.
            return dCiec > 4 && dCiec < 40 && newCIEHue > 40 && newCIEHue < 90;
        }

        private IEnumerable<LCh> CalculateComplement(ACW acw)
        {
            double reference;
            // Opposite hue, for example 200 becomes 20 and 90 becomes 270; the result always stays
            // in [0, 360).
            if (acw.GetHueAngleDegrees() < 180d)
                reference = acw.GetHueAngleDegrees() + 180d;
            else
                reference = acw.GetHueAngleDegrees() - 180d;

            var newCIE = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), reference));
            var lchList = HandleBrownAndNonBrownHarmonization(newCIE);
            return lchList;
        }

        private List<LCh>[] CalculateNearNeighbors(ACW acw)
        {
            double d3, d4;
            d3 = acw.GetHueAngleDegrees() + 30d;
            d4 = acw.GetHueAngleDegrees() - 30d;
            d3 = AdjustDegrees(d3);
            d4 = AdjustDegrees(d4);
            var newCIE30Plus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d3));
            var newCIE30Minus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d4));
            // Index 0 holds the +30 list and index 1 the -30 list; Harmonize relies on this order.
            var lchLists = HandleBrownAndNonBronBrownHarmonization(newCIE30Plus, newCIE30Minus);
            return lchLists;
        }

        private List<LCh>[] HandleBrownAndNonBronBrownHarmonization(LCh lchPlus, LCh lchMinus)
        {
            var lchLists = new List<LCh>[2];
            lchLists[0] = HandleBrownAndNonBrownHarmonization(lchPlus);
            lchLists[1] = HandleBrownAndNonBrownHarmonization(lchMinus);
            return lchLists;
        }

        private List<LCh>[] CalculateFarNeighbors(ACW acw)
        {
            double d5, d6;
            d5 = acw.GetHueAngleDegrees() + 150d;
            d6 = acw.GetHueAngleDegrees() - 150d;
            d5 = AdjustDegrees(d5);
            d6 = AdjustDegrees(d6);
            var newCIE150Plus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d5));
            var newCIE150Minus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d6));
            var lchLists = HandleBrownAndNonBronBrownHarmonization(newCIE150Plus, newCIE150Minus);
            return lchLists;
        }

        private List<LCh>[] CalculateTriadicNeighbors(ACW acw)
        {
            double d8, d9;
            d8 = acw.GetHueAngleDegrees() + 120d;
            d9 = acw.GetHueAngleDegrees() - 120d;
            d8 = AdjustDegrees(d8);
            d9 = AdjustDegrees(d9);
            var newCIETriadPlus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d8));
            var newCIETriadMinus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d9));
            var lchLists = HandleBrownAndNonBronBrownHarmonization(newCIETriadPlus, newCIETriadMinus);
            return lchLists;
        }

        private static IEnumerable<LCh> CalculateAchromaticColor(LCh lch)
        {
            var lchList = new List<LCh>(1);
            // Keeps lightness and hue and sets chroma to 2, with no trip through ACW.
            lchList.Add(new LCh(lch.L, 2, lch.H));
            return lchList;
        }

        private IEnumerable<LCh> CalculateMonochromaticColor(ACW acw)
        {
            double d7;
            // Above 80 degrees the hue goes down by 10, otherwise up by 10, so the result stays
            // within 0 to 360 for any input in that range.
            if (acw.GetHueAngleDegrees() > 80d)
                d7 = acw.GetHueAngleDegrees() - 10d;
            else
                d7 = acw.GetHueAngleDegrees() + 10d;
            d7 = AdjustDegrees(d7);
            var lchList = new List<LCh>(1);
            var newCIE = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), d7));
            lchList.Add(newCIE);
            return lchList;
        }

        private static IEnumerable<LCh> CalculateHueMonochromaticColor(LCh lch)
        {
            var lchList = new List<LCh>();
            LCh l1, l2;
            // Makes two lightness steps about 33 apart, for example L 20 gives 53 and 86, and L 50
            // gives 17 and 83.
            if (lch.L < 33)
            {
                l1 = new LCh(lch.L + 33d, lch.C, lch.H);
                l2 = new LCh(lch.L + 66d, lch.C, lch.H);
            }
            else if (lch.L < 67)
            {
                l1 = new LCh(lch.L - 33, lch.C, lch.H);
                l2 = new LCh(lch.L + 33, lch.C, lch.H);
            }
            else
            {
                l1 = new LCh(lch.L - 66, lch.C, lch.H);
                l2 = new LCh(lch.L - 33, lch.C, lch.H);
            }
            // Clamps only the lower step up to 10 and the upper step down to 90; l2 is never
            // raised and l1 never lowered.
            if (l1.L < 10)
            {
                l1.L = 10;
            }
            if (l2.L > 90)
            {
                l2.L = 90;
            }
            // A chroma variant is added only above 5: doubled up to 50, halved above it, for
            // example 30 becomes 60 and 80 becomes 40. It is placed first in the list.
            if (lch.C > 5)
            {
                double d;
                if (lch.C <= 50d)
                    d = lch.C*2d;
                else
                    d = lch.C/2d;
                var l3 = new LCh(lch.L, d, lch.H);
                lchList.Add(l3);
            }
            lchList.Add(l1);
            lchList.Add(l2);
            return lchList;
        }

        /// <summary>
        /// Wraps once only, so input must be within (-360, 720); exactly 360 is kept as 360, which
        /// the converter treats as 0.
        /// </summary>
        private static double AdjustDegrees(double dValue)
        {
            var dDegrees = dValue;
            if (dValue > 360d)
                dDegrees = dValue - 360d;
            else if (dValue < 0d)
                dDegrees = dValue + 360d;
            return dDegrees;
        }
    }
}
