/*
 * Mutable L, A, B colour value with value equality; unlike LCh it also overloads == and != so they
 * compare coordinates rather than references.
 */
using System;

namespace ColorLibWrapper.ColorSpace {
    public class Lab {
        public Lab()
        {
            
        }

        public Lab(double l, double a, double b)
        {
            L = l;
            A = a;
            B = b;
        }

        public double L { get; set; }
        public double A { get; set; }
        public double B { get; set; }

        #region Overrides of Object

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString() {
            return string.Format("L = {0}, a = {1}, b = {2}", L, A, B);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(Lab)) return false;
            return Equals((Lab)obj);
        }

        public bool Equals(Lab other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // double.Equals treats two NaN values as equal, so a Lab with NaN coordinates equals a
            // copy of itself.
            return other.L.Equals(L) && other.A.Equals(A) && other.B.Equals(B);
        }

        public static bool operator ==(Lab left, Lab right)
        {
            // With two arguments this resolves to the static object.Equals, which handles null on
            // either side and then calls the overridden Equals(object), so == does not recurse;
            // two nulls compare equal and one null compares unequal.
            return Equals(left, right);
        }

        public static bool operator !=(Lab left, Lab right)
        {
            return !Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Uses the same multiply-by-397-and-XOR scheme as LCh, with unchecked letting the
            // product wrap.
            unchecked
            {
                int result = L.GetHashCode();
                result = (result*397) ^ A.GetHashCode();
                result = (result*397) ^ B.GetHashCode();
                return result;
            }
        }

        #endregion Overrides of Object
    }
}
