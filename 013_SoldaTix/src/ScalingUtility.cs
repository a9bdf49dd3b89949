/*
 * Scales the pigment quantities of a formula from one can volume to another by the factor
 * newCanVolume / originalCanVolume; going from 1 to 4, for example, gives a factor of 4. The
 * WillCanSizeScale overloads try the scaling on clones and report whether every pigment scaled and
 * kept a non-zero amount. The two Scale methods return the scaled clones. On each clone,
 * IsUsingFormulaRounding is set before ScaleBy is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SoldaTix
{
	public static class ScalingUtility
	{
		/// <summary>
		/// Returns false for a zero volume or for an unchanged volume (within 1e-7), so "no change"
		/// is never reported as scalable. An empty list returns true, and the first failing pigment
		/// ends the check.
		/// </summary>
		public static bool WillCanSizeScale(ObservableCollection <PigmentQuantity> pigmentList, double originalCanVolume, double newCanVolume, bool allowFormulaRounding)
		{
			if (Math.Abs(originalCanVolume - 0) < 0.0000001 || Math.Abs(newCanVolume - 0) < 0.0000001 || Math.Abs(originalCanVolume - newCanVolume) < 0.0000001)
			{
				return false;
			}
			var scalingFactor = newCanVolume / originalCanVolume;
			// ScaleBy runs on the objects returned by Clone, not on the items of the caller's
			// list.
			var pigments = pigmentList.Select(pq => (PigmentQuantity)pq.Clone()).ToList();
			foreach (var pigment in pigments)
			{
				pigment.IsUsingFormulaRounding = allowFormulaRounding;
				if (pigment.ScaleBy(scalingFactor))
				{
					// A pigment whose amount comes out at zero (within 1e-7) counts as a failure
					// even though ScaleBy succeeded.
					if (Math.Abs(pigment.Amount - 0) < 0.0000001)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same rules as the collection overload, and a null list returns false.
		/// </summary>
		public static bool WillCanSizeScale(IList<IPigmentQuantity> pigmentList, double originalCanVolume, double newCanVolume, bool allowFormulaRounding)
		{
			if (pigmentList == null)
			{
				return false;
			}
			if (Math.Abs(originalCanVolume - 0) < 0.0000001 || Math.Abs(newCanVolume - 0) < 0.0000001 || Math.Abs(originalCanVolume - newCanVolume) < 0.0000001)
			{
				return false;
			}
			var scalingFactor = newCanVolume / originalCanVolume;
			var pigments = pigmentList.Select(pq => (IPigmentQuantity)pq.Clone()).ToList();
			foreach (var pigment in pigments)
			{
				pigment.IsUsingFormulaRounding = allowFormulaRounding;
				if (pigment.ScaleBy(scalingFactor))
				{
					if (Math.Abs(pigment.Amount - 0) < 0.0000001)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike WillCanSizeScale, equal volumes are allowed: a factor of 1 returns plain clones
		/// with the rounding flag left as cloned. A new volume of 0 is not rejected and gives a
		/// factor of 0.
		/// </summary>
		public static List<IPigmentQuantity> ScalePigmentCollection(IList<IPigmentQuantity> originalPigmentList, double originalCanVolume, double newCanVolume, bool allowFormulaRounding, out bool scaleSuccessful)
		{
			scaleSuccessful = true;

			if (Math.Abs(originalCanVolume - 0) < 0.0000001)
			{
				throw new ApplicationException("Cannot scale a formula whose original can size is 0");
			}

			var scalingFactor = newCanVolume / originalCanVolume;

			// don't scale
			var scaledPigmentList = new List<IPigmentQuantity>();
			if (Math.Abs(scalingFactor - 1) < 0.0000001)
			{
				scaledPigmentList.AddRange(originalPigmentList.Select(pq => (IPigmentQuantity)pq.Clone()));
			}
			else
			{
				foreach (var originalPigment in originalPigmentList)
				{
					var scaledPigment = (IPigmentQuantity)originalPigment.Clone();
					scaledPigment.IsUsingFormulaRounding = allowFormulaRounding;
					// A failed pigment is still added to the result; the failure shows only
					// through scaleSuccessful, which stays false once set.
					if (!scaledPigment.ScaleBy(scalingFactor))
					{
						scaleSuccessful = false;
					}
					scaledPigmentList.Add(scaledPigment);
				}
			}
			
			return scaledPigmentList;
		}

        /// <summary>
        /// Works like ScalePigmentCollection but ignores ScaleBy's result. Each element's Clone
        /// must return a PigmentQuantity, or the cast throws InvalidCastException.
        /// </summary>
        public static IList<IPigmentQuantity> ScalePigmentList(IList<IPigmentQuantity> originalPigmentList, double originalCanVolume, double newCanVolume, bool allowFormulaRounding)
        {
            double scalingRatio = 0.0;
            if (Math.Abs(originalCanVolume - 0) < 0.0000001)
            {
                throw new ApplicationException("Cannot scale a formula whose original can size is 0");
            }
            else
            {
                scalingRatio = newCanVolume / originalCanVolume;
            }

            var scaledFormula = new List<IPigmentQuantity>();

            // don't scale
            if (Math.Abs(scalingRatio - 1) < 0.0000001)
            {
                scaledFormula.AddRange(originalPigmentList.Select(pq => (IPigmentQuantity)pq.Clone()));
            }
            else
            {
                foreach (var pq in originalPigmentList)
                {
                    var scaledPigment = (PigmentQuantity)pq.Clone();
                    scaledPigment.IsUsingFormulaRounding = allowFormulaRounding;
                    scaledPigment.ScaleBy(scalingRatio);

                    scaledFormula.Add(scaledPigment);
                }
            }

            return scaledFormula;
        }
	}
}
