namespace SoldaTix.Formulation
{
    using System;

    public interface IFormulaScaler
    {
        void GetPartsFromVolume(PigmentQuantity pigmentQuantity);
        void GetVolumeFromParts(PigmentQuantity pigmentQuantity);
        void ScaleBy(double scalingFactor, PigmentQuantity pigmentQuantity);
    }

    /// <summary>
    /// Converts between a colorant volume (fluid ounces) and its parts. majorUnit is the volume of
    /// one major unit; each lower unit is how many of that level make one of the level above, and
    /// a level whose unit is 1 or less is not used. Example: 1, 48, 2, 0 splits 1.5 oz into 1
    /// major, 24 minor, 0 sub-minor.
    /// </summary>
    public class FormulaScaler : IFormulaScaler
    {
        private readonly float _majorUnit;
        private readonly float _minorUnit;
        private readonly float _subMinorUnit;
        private readonly float _subSubMinorUnit;

        public FormulaScaler(float majorUnit, float minorUnit, float subMinorUnit, float subSubMinorUnit)
        {
            _majorUnit = majorUnit;
            _minorUnit = minorUnit;
            _subMinorUnit = subMinorUnit;
            _subSubMinorUnit = subSubMinorUnit;
        }

        private static double Factor(float unit)
        {
            return unit > 1 ? unit : 1;
        }

        private double MajorVolume
        {
            get
            {
                if (_majorUnit <= 0)
                {
                    throw new ApplicationException("The major unit must be greater than zero to convert volumes");
                }
                return _majorUnit;
            }
        }

        /// <summary>
        /// Number of smallest parts in one major unit.
        /// </summary>
        private double PartsPerMajor
        {
            get { return Factor(_minorUnit) * Factor(_subMinorUnit) * Factor(_subSubMinorUnit); }
        }

        public double CalculateVolume(double major, double minor, double subMinor, double subSubMinor)
        {
            double majors = major
                            + minor / Factor(_minorUnit)
                            + subMinor / (Factor(_minorUnit) * Factor(_subMinorUnit))
                            + subSubMinor / PartsPerMajor;
            return majors * MajorVolume;
        }

        /// <summary>
        /// Rounds the volume to the nearest smallest part and splits it over the levels in use.
        /// </summary>
        public void GetPartsFromVolume(PigmentQuantity pigmentQuantity)
        {
            var parts = Math.Round(pigmentQuantity.Amount / MajorVolume * PartsPerMajor, MidpointRounding.AwayFromZero);
            if (parts < 0)
            {
                parts = 0;
            }

            double perMinor = Factor(_subMinorUnit) * Factor(_subSubMinorUnit);
            double perSubMinor = Factor(_subSubMinorUnit);

            double major = Math.Floor(parts / PartsPerMajor);
            parts -= major * PartsPerMajor;
            double minor = _minorUnit > 1 ? Math.Floor(parts / perMinor) : 0;
            parts -= minor * perMinor;
            double subMinor = _subMinorUnit > 1 ? Math.Floor(parts / perSubMinor) : 0;
            parts -= subMinor * perSubMinor;
            double subSubMinor = _subSubMinorUnit > 1 ? parts : 0;

            pigmentQuantity.MajorAmount = (float)major;
            pigmentQuantity.MinorAmount = (float)minor;
            pigmentQuantity.SubMinorAmount = (float)subMinor;
            pigmentQuantity.SubSubMinorAmount = (float)subSubMinor;
        }

        public PigmentQuantity GetPartsFromVolume(double volume)
        {
            var pigmentQuantity = new PigmentQuantity { Amount = volume };
            GetPartsFromVolume(pigmentQuantity);
            return pigmentQuantity;
        }

        public void GetVolumeFromParts(PigmentQuantity pigmentQuantity)
        {
            pigmentQuantity.Amount = CalculateVolume(pigmentQuantity.MajorAmount, pigmentQuantity.MinorAmount,
                                                     pigmentQuantity.SubMinorAmount, pigmentQuantity.SubSubMinorAmount);
        }

        /// <summary>
        /// Scales the volume (taken from the parts when it is zero), rounds it to whole smallest
        /// parts and sets the volume of those parts, so an amount below half a part becomes zero.
        /// </summary>
        public void ScaleBy(double scalingFactor, PigmentQuantity pigmentQuantity)
        {
            if (Math.Abs(pigmentQuantity.Amount) < 0.0000001)
            {
                GetVolumeFromParts(pigmentQuantity);
            }
            pigmentQuantity.Amount *= scalingFactor;
            GetPartsFromVolume(pigmentQuantity);
            GetVolumeFromParts(pigmentQuantity);
        }
    }

    public static class ShotSizeUtility
    {
        /// <summary>
        /// Number of smallest dispensable parts (shots) in one fluid ounce. Example: major unit
        /// 1 oz with 48 minor and 2 sub-minor gives 96.
        /// </summary>
        public static int CalculateSmallestDispensibleUnit(IDelimiters delimiters)
        {
            double parts = 1;
            if (delimiters.MinorUnit > 1) parts *= delimiters.MinorUnit;
            if (delimiters.SubMinorUnit > 1) parts *= delimiters.SubMinorUnit;
            if (delimiters.SubSubMinorUnit > 1) parts *= delimiters.SubSubMinorUnit;
            return (int)Math.Round(delimiters.MajorUnit > 0 ? parts / delimiters.MajorUnit : parts);
        }
    }
}
