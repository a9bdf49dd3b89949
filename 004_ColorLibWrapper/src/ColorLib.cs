using System;
using System.Drawing;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper
{
    /// <summary>
    /// Managed colour library behind IColorLib (work in progress).
    /// </summary>
    public class ColorLib : IColorLib
    {
        public double CalculateDE(double[] dReflsStd, double[] dReflsTrial, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public Color XYZtoRGB(XYZ xyz)
        {
            throw new NotSupportedException();
        }

        public double CalculateDE(double[] dReflsStd, double[] dReflsTrial, EIllumObs eIllumObs, EDeltaEType eDEType, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double CalculateDE(Lab labStd, Lab labTrial, EDeltaEType eDEType, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double[] EstimateRefls(int iNumberOfInks, double[][] dInkRefls, int[] iInkPercents, double[] dPaperRefls)
        {
            throw new NotSupportedException();
        }

        public double[] EstimateReflsForBestColor(int iNumberOfInks, double[][] dInkRefls, int[] iInkPercents, double[] dPaperRefls)
        {
            throw new NotSupportedException();
        }

        public Lab ReflToCIELab(double[] dRefls, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public Lab ReflToHunterLab(double[] dRefls, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public LCh ReflToCIELCh(double[] dRefls, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public XYZ ReflToXYZ(double[] dRefls, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public uint ReflToRGB(double[] dRefls, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public double ReflToTrap(double[] dReflsTop, double[] dReflsBottom, double[] dReflsOverprint, double[] dReflPaper, EDensityStatus eStatus, EDensityResponse eFilter)
        {
            throw new NotSupportedException();
        }

        public double ReflToReflDensity(double[] dRefls, EDensityStatus eStatus, EDensityResponse eFilter)
        {
            throw new NotSupportedException();
        }

        public double ReflToDensity(double[] dRefls, double[] dPaperRefls, EDensityStatus eStatus, EDensityResponse eFilter)
        {
            throw new NotSupportedException();
        }

        public double ReflToDIN6172(double[] dStdRefls, double[] dSampRefls, EIllumObs eIllObs1, EIllumObs eIllObs2)
        {
            throw new NotSupportedException();
        }

        public double Metamerism(double[] dStdRefls, double[] dSampRefls, EIllumObs eIllObs1, EIllumObs eIllObs2)
        {
            throw new NotSupportedException();
        }

        public uint XYZtoRGBColorLib(XYZ xyz)
        {
            throw new NotSupportedException();
        }

        public Lab XYZtoCIELab(XYZ xyz, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public LCh XYZtoCIELCh(XYZ xyz, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public LCh CIELabToCIELCh(Lab lab)
        {
            throw new NotSupportedException();
        }

        public XYZ LabToXYZ(Lab lab, EIllumObs eIllumObs)
        {
            throw new NotSupportedException();
        }

        public double LabToDH(Lab labStd, Lab labSample)
        {
            throw new NotSupportedException();
        }

        public double LabToDELab(Lab labTrial, Lab labStandard)
        {
            throw new NotSupportedException();
        }

        public double LabToDEcmc(Lab labTrial, Lab labStandard, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double LabToDE94(Lab labTrial, Lab labStandard, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double LabToDE2000(Lab labTrial, Lab labStandard, double l, double c)
        {
            throw new NotSupportedException();
        }

        public double[] CombineInkColors(double[] dInk1Refls, double[] dInk2Refls)
        {
            throw new NotSupportedException();
        }

        public double[] Combine3InkColors(double[] dInk1Refls, double[] dInk2Refls, double[] dInk3Refls)
        {
            throw new NotSupportedException();
        }

        public double ConvertCieHueToAcwHue(double dCieHue)
        {
            throw new NotSupportedException();
        }

        public double ConvertAcwHueToCieHue(double dAcwHue)
        {
            throw new NotSupportedException();
        }

        public Lab CIELChtoCIELab(LCh lCh)
        {
            throw new NotSupportedException();
        }
    }
}
