/*
 * Holds one wavelength and the value measured at it, set once by the constructor and then only
 * readable from outside. Two instances count as equal when both the wavelength and the value
 * match, and the hash code is built from the same two fields so equal instances hash alike.
 */
using System;

namespace InstrumentDrivers.Measurement
{
    public class SpectralValue : ISpectralValue
    {
        public SpectralValue(int waveLength, float value)
        {
            this.WaveLength = waveLength;
            this.Value = value;
        }

        public int WaveLength { get; private set; }

        public float Value { get; private set; }

        #region Equality members

        /// <summary>
        /// Value is compared with float.Equals rather than ==, so two NaN values count as equal.
        /// </summary>
        public bool Equals(SpectralValue other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If the WaveLength values are equal, are the values the same?
            if (other.WaveLength == this.WaveLength)
                return other.Value.Equals(this.Value);
            else
                return false;  // Not equal due to WaveLength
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
            // An exact type check, so an instance of a derived class never equals a SpectralValue
            // even with matching fields.
            if (obj.GetType() != typeof(SpectralValue))
            {
                return false;
            }
            return Equals((SpectralValue)obj);
        }

        public override int GetHashCode()
        {
            // For example, wavelength 400 gives 400 * 397 = 158800, which is XORed with the
            // value's hash.
            return (this.WaveLength * 397) ^ this.Value.GetHashCode();
        }

        #endregion

        #region To string
        public override string ToString()
        {
            return string.Format("WaveLength: {0}, Value: {1}", this.WaveLength, this.Value);
        }
        #endregion
    }
}
