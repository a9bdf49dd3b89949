/*
 * Builds a set of harmony colours around one LCh colour. Harmonize converts the input to ACW once.
 * Each hue-based harmony then shifts the ACW hue by 180, ±30, ±150, ±120 or 10 degrees, wraps it
 * with AdjustDegrees and converts it back through the injected ACW-to-LCh converter. The
 * achromatic and lightness/chroma variants skip ACW and work on the input LCh directly. Shifted
 * results pass through HandleBrownAndNonBrownHarmonization, which may add a fixed-chroma copy
 * depending on the restrictBrowns flag set at construction, and the ten sequences go positionally
 * into HarmonyResultSet.
 */
using System;
using System.Collections.Generic;
using ColorLibWrapper.ColorConverters;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorHarmonyMath
{
    public class ColorHarmony : IColorHarmony
    {
        private readonly ILchToACWConverter _lch2ACW;
        private readonly IACWToLChConverter _acw2Lch;
        /// <summary>
        /// When true, the fixed-chroma copy is added only to hues that IsBrown accepts; when false
        /// it is added to every shifted colour.
        /// </summary>
        private readonly bool _restrictBrowns;

        public ColorHarmony() : this(new LchToACWConverter(), new ACWToLChConverter(), false) { }

        public ColorHarmony(bool restrictBrowns) : this(new LchToACWConverter(), new ACWToLChConverter(), restrictBrowns) { }

        public ColorHarmony(ILchToACWConverter lch2ACW, IACWToLChConverter acw2Lch) : this(lch2ACW, acw2Lch, false) { }

        public ColorHarmony(ILchToACWConverter lch2ACW, IACWToLChConverter acw2Lch, bool restrictBrowns)
        {
            if (lch2ACW == null)
                throw new ArgumentNullException("lch2ACW");
            _restrictBrowns = restrictBrowns;
            _lch2ACW = lch2ACW;
            _acw2Lch = acw2Lch;
        }

        public IHarmonyResultSet Harmonize(LCh lch)
        {
            // A null input yields a null result set rather than an exception.
            if (lch == null)
                return null;
            var acw = _lch2ACW.Convert(lch);

            var nearNeighbors = CalculateNearNeighbors(acw);

            var farNeighbors = CalculateFarNeighbors(acw);

            var triadicNeighbors = CalculateTriadicNeighbors(acw);

            // Arguments are positional and must follow the HarmonyResultSet constructor order;
            // index 0 of each pair is the plus shift and index 1 the minus shift.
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

        /// <summary>
        /// Returns the shifted colour first, then possibly a copy whose chroma (the second LCh
        /// argument) is replaced by lchLum: 45 for a brown, 25 otherwise. For example C 20 and H 60
        /// is brown, so the copy gets chroma 45; with restrictBrowns set, a non-brown returns a
        /// one-element list.
        /// </summary>
        private List<LCh> HandleBrownAndNonBrownHarmonization(LCh newCIE)
        {
            var lchList = new List<LCh>(1) {newCIE};
            var isBrown = IsBrown(newCIE.C, newCIE.H);
            var lchLum = isBrown ? 45 : 25;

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
            // All bounds are exclusive, so chroma 40 or a hue of exactly 40 or 90 is not brown.
            return dCiec > 4 && dCiec < 40 && newCIEHue > 40 && newCIEHue < 90;
        }

        private IEnumerable<LCh> CalculateComplement(ACW acw)
        {
            double reference;
            // Adding or subtracting 180 keeps the result inside 0 to 360, so no wrap is needed:
            // 200 becomes 20 and 180 becomes 0.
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
            double huePlus30, hueMinus30;
            huePlus30 = acw.GetHueAngleDegrees() + 30d;
            hueMinus30 = acw.GetHueAngleDegrees() - 30d;
            huePlus30 = AdjustDegrees(huePlus30);
            hueMinus30 = AdjustDegrees(hueMinus30);
            var newCIE30Plus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), huePlus30));
            var newCIE30Minus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), hueMinus30));
            // The plus-shifted colour goes to index 0 and the minus-shifted to index 1; the far
            // and triadic neighbours use the same layout.
            var lchLists = HandleBrownAndNonBrownHarmonization(newCIE30Plus, newCIE30Minus);
            return lchLists;
        }

        private List<LCh>[] HandleBrownAndNonBrownHarmonization(LCh lchPlus, LCh lchMinus)
        {
            var lchLists = new List<LCh>[2];
            lchLists[0] = HandleBrownAndNonBrownHarmonization(lchPlus);
            lchLists[1] = HandleBrownAndNonBrownHarmonization(lchMinus);
            return lchLists;
        }

        private List<LCh>[] CalculateFarNeighbors(ACW acw)
        {
            double huePlus150, hueMinus150;
            huePlus150 = acw.GetHueAngleDegrees() + 150d;
            hueMinus150 = acw.GetHueAngleDegrees() - 150d;
            huePlus150 = AdjustDegrees(huePlus150);
            hueMinus150 = AdjustDegrees(hueMinus150);
            var newCIE150Plus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), huePlus150));
            var newCIE150Minus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), hueMinus150));
            var lchLists = HandleBrownAndNonBrownHarmonization(newCIE150Plus, newCIE150Minus);
            return lchLists;
        }

        private List<LCh>[] CalculateTriadicNeighbors(ACW acw)
        {
            double huePlus120, hueMinus120;
            huePlus120 = acw.GetHueAngleDegrees() + 120d;
            hueMinus120 = acw.GetHueAngleDegrees() - 120d;
            huePlus120 = AdjustDegrees(huePlus120);
            hueMinus120 = AdjustDegrees(hueMinus120);
            var newCIETriadPlus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), huePlus120));
            var newCIETriadMinus = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), hueMinus120));
            var lchLists = HandleBrownAndNonBrownHarmonization(newCIETriadPlus, newCIETriadMinus);
            return lchLists;
        }

        private static IEnumerable<LCh> CalculateAchromaticColor(LCh lch)
        {
            var lchList = new List<LCh>(1);
            // Keeps lightness and hue and sets chroma to the fixed low value 2.
            lchList.Add(new LCh(lch.L, 2, lch.H));
            return lchList;
        }

        private IEnumerable<LCh> CalculateMonochromaticColor(ACW acw)
        {
            double hue;
            // Hues above 80 step down by 10 and others step up, so the result stays within 10 to
            // 350 and never wraps: 85 gives 75, 80 gives 90.
            if (acw.GetHueAngleDegrees() > 80d)
                hue = acw.GetHueAngleDegrees() - 10d;
            else
                hue = acw.GetHueAngleDegrees() + 10d;
            hue = AdjustDegrees(hue);
            var lchList = new List<LCh>(1);
            var newCIE = _acw2Lch.Convert(new ACW(acw.GetLightness(), acw.GetChroma(), hue));
            lchList.Add(newCIE);
            return lchList;
        }

        /// <summary>
        /// Returns two lightness steps at the input's chroma and hue, preceded by a chroma variant
        /// when C exceeds 5, so the list holds two or three colours.
        /// </summary>
        private static IEnumerable<LCh> CalculateHueMonochromaticColor(LCh lch)
        {
            var lchList = new List<LCh>();
            LCh lowerStep, upperStep;
            // L 20 gives 53 and 86, L 50 gives 17 and 83, L 80 gives 14 and 47.
            if (lch.L < 33)
            {
                lowerStep = new LCh(lch.L + 33d, lch.C, lch.H);
                upperStep = new LCh(lch.L + 66d, lch.C, lch.H);
            }
            else if (lch.L < 67)
            {
                lowerStep = new LCh(lch.L - 33, lch.C, lch.H);
                upperStep = new LCh(lch.L + 33, lch.C, lch.H);
            }
            else
            {
                lowerStep = new LCh(lch.L - 66, lch.C, lch.H);
                upperStep = new LCh(lch.L - 33, lch.C, lch.H);
            }
            // Clamps only the lower step up to 10 and the upper step down to 90; upperStep is never
            // raised and lowerStep never lowered.
            if (lowerStep.L < 10)
            {
                lowerStep.L = 10;
            }
            if (upperStep.L > 90)
            {
                upperStep.L = 90;
            }
            // Chroma up to 50 is doubled and above 50 halved, so 30 becomes 60 and 80 becomes 40;
            // chroma of 5 or less gets no variant.
            if (lch.C > 5)
            {
                double chroma;
                if (lch.C <= 50d)
                    chroma = lch.C*2d;
                else
                    chroma = lch.C/2d;
                var chromaVariant = new LCh(lch.L, chroma, lch.H);
                lchList.Add(chromaVariant);
            }
            lchList.Add(lowerStep);
            lchList.Add(upperStep);
            return lchList;
        }

        /// <summary>
        /// Wraps by a single 360, which covers inputs between -360 and 720; 360 itself is left as
        /// is, and ACWToLChConverter folds it to 0. For example 350 + 30 = 380 gives 20, and 10 -
        /// 30 = -20 gives 340.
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
