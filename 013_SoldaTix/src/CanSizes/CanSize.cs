/*
 * Describes a container size by name, short name, volume and number, with value equality over
 * those four values. It also offers a volume comparison within a small tolerance and a helper that
 * reduces a list to one size per name, sorted by volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoldaTix.CanSizes
{
    public class CanSize : ICanSize, ICloneable
    {
        /// <summary>
        /// Leaves all values unset; it can only be called from subclasses.
        /// </summary>
        protected CanSize()
        {}
        
        public CanSize(string name, string shortName, float volume, int number)
        {
            Name = name;
            ShortName = shortName;
            Volume = volume;
            Number = number;
        }


        public string Name { get; private set; }

        public string BaseBarCode { get; set; }

        public string ShortName { get; private set; }

        public float Volume { get; private set; }

        public int Number { get; private set; }

        public static bool IsSameVolume(float volumeA, float volumeB)
        {
            float diff = Math.Abs(volumeA - volumeB);
            // Example: 16.0 and 16.005 differ by 0.005 and count as the same; 16.0 and 16.02 do
            // not.
            return diff < 0.01F; //two decimal places is sufficient precision
        }

        public bool Equals(CanSize other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Volume is compared exactly here, not with IsSameVolume's tolerance, and BaseBarCode
            // takes no part in equality.
            return Equals(other.Name, this.Name) && Equals(other.ShortName, this.ShortName) && other.Volume.Equals(this.Volume) && other.Number == this.Number;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so an instance of a subclass never equals a CanSize.
            if (obj.GetType() != typeof(CanSize)) return false;
            return Equals((CanSize)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (this.Name != null ? this.Name.GetHashCode() : 0);
                result = (result * 397) ^ (this.ShortName != null ? this.ShortName.GetHashCode() : 0);
                result = (result * 397) ^ this.Volume.GetHashCode();
                result = (result * 397) ^ this.Number;
                return result;
            }
        }

        public override string ToString()
        {
            return string.Format("Name: {0}, ShortName: {1}, Volume: {2}, Number: {3}", Name, ShortName, Volume, Number);
        }

        public object Clone()
        {
            return new CanSize(Name, ShortName, Volume, Number);
        }

        public static IEnumerable<ICanSize> GetAllDistinctOrderedCanSizes(IEnumerable<ICanSize> allCanSizes)
        {
            // Keeps the first entry seen for each name, then sorts ascending by volume. Example:
            // Gallon 128, Quart 32, Gallon 130 yields Quart 32, Gallon 128.
            return allCanSizes.GroupBy(x => x.Name).Select(x => x.First()).OrderBy(x => x.Volume).ToList();
        }
    }
}
