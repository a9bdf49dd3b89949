/*
 * Checks ScalingUtility and ColorantStringCreator. A pigment amount is held in ounces and split
 * into major, minor and sub-minor parts according to an IDelimiters. Scaling between can sizes
 * multiplies amounts by the size ratio and works on copies. With formula rounding, an amount too
 * small to round to a part stops the scaling. Colorant strings are built from the parts using the
 * delimiter prefixes, suffixes and termination string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using global::SoldaTix;
using global::SoldaTix.Formulation;
using Xunit;

namespace Tests.SoldaTix
{
    public class FormulaTests
    {
        /// <summary>
        /// A settable IDelimiters, so each test fills in only the units and separators it needs and
        /// leaves the rest null or zero.
        /// </summary>
        private class TestDelimiters : IDelimiters
        {
            public string MajorTitle { get; set; }
            public float MajorUnit { get; set; }
            public string MajorPrefix { get; set; }
            public string MajorSuffix { get; set; }
            public string MinorTitle { get; set; }
            public float MinorUnit { get; set; }
            public string MinorPrefix { get; set; }
            public string MinorSuffix { get; set; }
            public string SubMinorTitle { get; set; }
            public float SubMinorUnit { get; set; }
            public string SubMinorPrefix { get; set; }
            public string SubMinorSuffix { get; set; }
            public string SubSubMinorTitle { get; set; }
            public float SubSubMinorUnit { get; set; }
            public string SubSubMinorPrefix { get; set; }
            public string SubSubMinorSuffix { get; set; }
            public string TerminationString { get; set; }
            public string NameDatDirectory { get; set; }
            public string PartNumber { get; set; }
            public string Version { get; set; }
        }

        // Ounces, 48ths and half 48ths.
        private static readonly IDelimiters Ounce48 = new TestDelimiters { MajorUnit = 1, MinorUnit = 48, SubMinorUnit = 2 };

        /// <summary>
        /// Builds a quantity from an ounce amount, then fills its part fields from that amount
        /// using Ounce48.
        /// </summary>
        private static PigmentQuantity Pigment(string name, double amount)
        {
            var pq = new PigmentQuantity { PigmentName = name, Amount = amount };
            pq.GetPartsFromVolume(Ounce48);
            return pq;
        }

        [Fact]
        public void ScalingToAnotherCanScalesClonesAndSplitsIntoParts()
        {
            var original = new List<IPigmentQuantity> { Pigment("KX", 1.5), Pigment("B", 0.25) };
            // 1.5 oz gives 1 whole ounce plus 0.5 × 48 = 24 minor parts and no sub-minor part.
            Assert.Equal(new[] { 1f, 24f, 0f }, new[] { original[0].MajorAmount, original[0].MinorAmount, original[0].SubMinorAmount });

            bool ok;
            // 32 to 128 is a factor of 4, so 1.5 becomes 6.0 and 0.25 becomes exactly 1 ounce
            // (1/0/0).
            var scaled = ScalingUtility.ScalePigmentCollection(original, 32, 128, true, out ok);

            Assert.True(ok);
            Assert.Equal(6.0, scaled[0].Amount, 6);
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { scaled[1].MajorAmount, scaled[1].MinorAmount, scaled[1].SubMinorAmount });
            // The input list is left unchanged because the scaled list holds clones.
            Assert.Equal(1.5, original[0].Amount);
            // Scaling to the same size still returns new objects.
            Assert.NotSame(original[1], ScalingUtility.ScalePigmentList(original, 32, 32, true)[1]);
        }

        [Fact]
        public void WithFormulaRoundingAnAmountBelowHalfAPartDoesNotScale()
        {
            // 0.01 oz is 0.48 of a 48th, under half a minor part.
            var tiny = new List<IPigmentQuantity> { Pigment("KX", 0.01) };

            // The amount only blocks scaling when rounding is on. With rounding off it scales, and
            // it never scales when the sizes are equal or the source size is zero.
            Assert.False(ScalingUtility.WillCanSizeScale(tiny, 128, 32, true));
            Assert.True(ScalingUtility.WillCanSizeScale(tiny, 128, 32, false));
            Assert.False(ScalingUtility.WillCanSizeScale(tiny, 128, 128, false));
            Assert.False(ScalingUtility.WillCanSizeScale(tiny, 0, 32, false));
            // Where WillCanSizeScale just returns false, scaling from a zero-sized can with
            // rounding throws.
            Assert.Throws<ApplicationException>(() => { bool ok; ScalingUtility.ScalePigmentCollection(tiny, 0, 32, true, out ok); });
        }

        [Fact]
        public void ColorantStringsInIMatchAndGeneralFormat()
        {
            var iMatch = new TestDelimiters { MajorUnit = 1, MinorUnit = 48, SubMinorUnit = 2, MajorSuffix = "/", SubMinorPrefix = "/", TerminationString = "hv1+2" };
            var pq = new PigmentQuantity { MajorAmount = 1, MinorAmount = 0, SubMinorAmount = 1 };
            // "/" follows the major amount and precedes the sub-minor amount, so 1, 0, 1 reads
            // "1/0/1". The termination string is appended after a space and uppercased.
            Assert.Equal("1/0/1 HV1+2", ColorantStringCreator.CreateString(pq, iMatch));

            // Milliliter-sized major unit: minor parts are written as hundredths; "<*2>" doubles the
            // major amount and "none" is dropped.
            var general = new TestDelimiters { MajorUnit = 0.033814f, MinorUnit = 48, MajorSuffix = "<*2>Y", MinorPrefix = "none", MinorSuffix = "" };
            var pq2 = new PigmentQuantity { MajorAmount = 3, MinorAmount = 12 };
            // 3 doubled is 6, followed by Y; 12 of 48 is 0.25, written as 25.
            Assert.Equal("6Y25", ColorantStringCreator.CreateString(pq2, general));
        }
    }
}
