/*
 * Declares the colour calculations the wrapper exposes. Reflectance spectra go in as double arrays
 * to the ReflTo and DE methods, and an EIllumObs value chooses the illuminant and observer. The
 * XYZ, Lab and LCh results can then go through the XYZ and Lab conversions. Density and trap calls
 * take a status and a filter response instead of an EIllumObs value.
 */
using System.Drawing;
using ColorLibWrapper.ColorSpace;
using ColorLibWrapper.ColorConverters;
using ColorLibWrapper.ColorHarmonyMath;
using ColorLibWrapper.ColorMath16;

namespace ColorLibWrapper
{
    public interface IColorLib
    {
        double CalculateDE(double[] dReflsStd, double[] dReflsTrial, EIllumObs eIllumObs);
        Color XYZtoRGB(XYZ xyz);
        double CalculateDE(double[] dReflsStd, double[] dReflsTrial, EIllumObs eIllumObs, EDeltaEType eDEType, double l, double c);
        /// <summary>
        /// Standard comes before trial here, while the LabToDE methods take the trial first; CMC
        /// weights by the standard, so swapping them changes the result.
        /// </summary>
        double CalculateDE(Lab labStd, Lab labTrial, EDeltaEType eDEType, double l, double c);
        double[] EstimateRefls(int iNumberOfInks, double[][] dInkRefls, int[] iInkPercents, double[] dPaperRefls);
        double[] EstimateReflsForBestColor(int iNumberOfInks, double[][] dInkRefls, int[] iInkPercents, double[] dPaperRefls);
        Lab ReflToCIELab(double[] dRefls, EIllumObs eIllumObs);
        Lab ReflToHunterLab(double[] dRefls, EIllumObs eIllumObs);
        LCh ReflToCIELCh(double[] dRefls, EIllumObs eIllumObs);
        XYZ ReflToXYZ(double[] dRefls, EIllumObs eIllumObs);
        uint ReflToRGB(double[] dRefls, EIllumObs eIllumObs);
        /// <summary>
        /// Takes top, bottom and overprint ink spectra plus paper; the status and response select
        /// the density filter.
        /// </summary>
        double ReflToTrap(double[] dReflsTop, double[] dReflsBottom, double[] dReflsOverprint, double[] dReflPaper, EDensityStatus eStatus, EDensityResponse eFilter);
        double ReflToReflDensity(double[] dRefls, EDensityStatus eStatus, EDensityResponse eFilter);
        double ReflToDensity(double[] dRefls, double[] dPaperRefls, EDensityStatus eStatus, EDensityResponse eFilter);
        /// <summary>
        /// Both metamerism calls compare one standard and one sample spectrum under two illuminant
        /// and observer pairs.
        /// </summary>
        double ReflToDIN6172(double[] dStdRefls, double[] dSampRefls, EIllumObs eIllObs1, EIllumObs eIllObs2);
        double Metamerism(double[] dStdRefls, double[] dSampRefls, EIllumObs eIllObs1, EIllumObs eIllObs2);
        uint XYZtoRGBColorLib(XYZ xyz);
        /// <summary>
        /// Lab is relative to a white point, so the illuminant and observer should be the ones the
        /// XYZ was computed with.
        /// </summary>
        Lab XYZtoCIELab(XYZ xyz, EIllumObs eIllumObs);
        LCh XYZtoCIELCh(XYZ xyz, EIllumObs eIllumObs);
        LCh CIELabToCIELCh(Lab lab);
        XYZ LabToXYZ(Lab lab, EIllumObs eIllumObs);
        double LabToDH(Lab labStd, Lab labSample);
        double LabToDELab(Lab labTrial, Lab labStandard);
        double LabToDEcmc(Lab labTrial, Lab labStandard, double l, double c);
        double LabToDE94(Lab labTrial, Lab labStandard, double l, double c);
        double LabToDE2000(Lab labTrial, Lab labStandard, double l, double c);
        double[] CombineInkColors(double[] dInk1Refls, double[] dInk2Refls);
        double[] Combine3InkColors(double[] dInk1Refls, double[] dInk2Refls, double[] dInk3Refls);
        double ConvertCieHueToAcwHue(double dCieHue);
        double ConvertAcwHueToCieHue(double dAcwHue);
        Lab CIELChtoCIELab(LCh lCh);
    }
}
