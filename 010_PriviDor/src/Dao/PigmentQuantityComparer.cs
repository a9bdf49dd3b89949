/*
 * Decides whether two pigment lists are equal position by position. They must have the same
 * length, and at each index the same name, amounts within 1e-7 of each other, and identical major,
 * minor, sub-minor and sub-sub-minor parts.
 */
using System;
using System.Collections.Generic;
using SoldaTix;

namespace PriviDor.Dao
{
    /// <summary>
    /// Compares two pigment lists entry by entry, in order.
    /// </summary>
    public class PigmentQuantityComparer
    {
        public bool ArePigmentQuantityListEqual(IList<IPigmentQuantity> pigmentQuantities, IList<IPigmentQuantity> otherPigmentQuantities)
        {
            // The same instance, including both being null, counts as equal.
            if (ReferenceEquals(pigmentQuantities, otherPigmentQuantities)) return true;
            if (pigmentQuantities == null || otherPigmentQuantities == null) return false;
            if (pigmentQuantities.Count != otherPigmentQuantities.Count) return false;
            // Order matters: the same pigments in a different order compare unequal.
            for (var i = 0; i < pigmentQuantities.Count; i++)
            {
                var a = pigmentQuantities[i];
                var b = otherPigmentQuantities[i];
                // The tolerance applies only to Amount; 1.0 and 1.00000005 match, but the split
                // parts must be exactly equal.
                if (a.PigmentName != b.PigmentName
                    || Math.Abs(a.Amount - b.Amount) > 0.0000001
                    || a.MajorAmount != b.MajorAmount || a.MinorAmount != b.MinorAmount
                    || a.SubMinorAmount != b.SubMinorAmount || a.SubSubMinorAmount != b.SubSubMinorAmount)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
