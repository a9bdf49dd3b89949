using System;

namespace ColorLibWrapper.ColorSpace {
    /// <summary>
    /// Mutable CIE tristimulus value, scaled so that the white has Y = 100. Equality uses the
    /// current values, like Lab, so XYZLAB and the measurements that hold one compare by value.
    /// </summary>
    public class XYZ {
        public XYZ()
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public override String ToString() {
            return String.Format("X = {0}, Y = {1}, Z = {2}", X, Y, Z);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(XYZ)) return false;
            return Equals((XYZ)obj);
        }

        public bool Equals(XYZ other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.X.Equals(X) && other.Y.Equals(Y) && other.Z.Equals(Z);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = X.GetHashCode();
                result = (result*397) ^ Y.GetHashCode();
                result = (result*397) ^ Z.GetHashCode();
                return result;
            }
        }
    }
}
