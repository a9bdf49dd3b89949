/*
 * Pairs a colorant file name with a can size volume as an internal value object. Equality and
 * hashing cover both values, so it can serve as a dictionary or set key. Both values are fixed at
 * construction.
 */
using System;

namespace SoldaTix.Paint
{
    internal class CanSizeXC
    {
        internal CanSizeXC(string xcColorantFile, double canSizeVolume)
        {
            CanSizeVolume = canSizeVolume;
            ColorantFile = xcColorantFile;
        }

        internal string ColorantFile { get; private set; }
        internal double CanSizeVolume{get; private set; }

        public bool Equals(CanSizeXC other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static object.Equals boxes the doubles and uses double.Equals, so volumes must
            // match exactly and two NaN volumes count as equal. Null file names are equal to each
            // other.
            return Equals(other.ColorantFile, ColorantFile) && Equals(other.CanSizeVolume, CanSizeVolume);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact-type test rejects derived types even when both values match.
            if (obj.GetType() != typeof(CanSizeXC))
            {
                return false;
            }
            return Equals((CanSizeXC)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null file name hashes as 0, and unchecked lets the multiplication by 397 wrap
                // on overflow.
                int result = (ColorantFile != null ? ColorantFile.GetHashCode() : 0);
                result = (result * 397) ^ CanSizeVolume.GetHashCode();
                return result;
            }
        }

        public override string ToString()
        {
            return String.Format("ColorantFile: {0}, CanSizeVolume: {1}", ColorantFile, CanSizeVolume);
        }
    }
}
