/*
 * Pairs a colorant's ID with its color, keeping both the Color value and a separate ARGB string;
 * all three are set once by the constructor and together define equality and the hash.
 */
namespace SoldaTix
{
    using System;
    using System.Drawing;

    public class Colorant : IColorant
    {
        public string ID { get; private set; }
        public string ARGB { get; private set; }
        public Color Color { get; private set; }

        public Colorant(string id, Color color, string argb)
        {
            ID = id;
            ARGB = argb;
            Color = color;
        }

        public override string ToString()
        {
            return String.Format("ID: {0}, ARGB: {1}", ID, ARGB);
        }

        public bool Equals(Colorant other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            // ARGB is compared as text and not checked against Color, so two colorants with the
            // same color but differently written ARGB strings are unequal.
            return Equals(other.ID, ID) && Equals(other.ARGB, ARGB) && other.Color.Equals(Color);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj)) return true;

            // An exact type match is required, so derived instances never compare equal here.
            if (obj.GetType() != typeof(Colorant)) return false;

            return Equals((Colorant)obj);

        }

        public override int GetHashCode()
        {
            unchecked
            {
                // ReSharper disable NonReadonlyFieldInGetHashCode
                int result = (ID != null ? ID.GetHashCode() : 0);
                result = (result * 397) ^ (ARGB != null ? ARGB.GetHashCode() : 0);
                result = (result * 397) ^ Color.GetHashCode();
                return result;
                // ReSharper restore NonReadonlyFieldInGetHashCode
            }
        }
    }
}
