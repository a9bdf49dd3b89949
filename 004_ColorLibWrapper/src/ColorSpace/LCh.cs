/*
 * Mutable L, C, H colour value with value equality over its three coordinates. Equality uses
 * double.Equals, so two NaN coordinates count as equal, and a match needs exact equality with no
 * tolerance.
 */
using System;

namespace ColorLibWrapper.ColorSpace {
    public class LCh {
        public LCh()
        {
            
        }

        public LCh(double l, double c, double h)
        {
            L = l;
            C = c;
            H = h;
        }

        /// <summary>
        ///     Lightness coordinate.
        /// </summary>
        public double L { get; set; }

        /// <summary>
        ///     Chroma coordinate.
        /// </summary>
        public double C { get; set; }

        /// <summary>
        ///     Hue coordinate.
        /// </summary>
        public double H { get; set; }

        #region Overrides of Object

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override String ToString() {
            return String.Format("L: {0}, C: {1}, H: {2}", L, C, H);
        }

        #endregion Overrides of Object

        /// <summary>
        /// No == operator is defined, so == on two LCh instances compares references, not
        /// coordinates.
        /// </summary>
        public bool Equals(LCh other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.L.Equals(L) && other.C.Equals(C) && other.H.Equals(H);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check means an instance of a subclass never equals an LCh.
            if (obj.GetType() != typeof (LCh)) return false;
            return Equals((LCh) obj);
        }

        public override int GetHashCode()
        {
            // Combines the three coordinate hashes by multiplying by 397 and XORing, with
            // unchecked letting the product wrap. Because the properties are settable, changing
            // one after the object is in a hash-based collection changes its hash.
            unchecked
            {
                int result = L.GetHashCode();
                result = (result*397) ^ C.GetHashCode();
                result = (result*397) ^ H.GetHashCode();
                return result;
            }
        }
    }
}
