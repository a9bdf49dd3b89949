/*
 * Holds one colorant's name, id, volume percentage, RGB text and density. Identity rests on Id
 * alone: two colorants with the same Id are equal and hash alike, even when every other value
 * differs.
 */
namespace WombatLegacy.Cxf3
{
    public class Cxf3Colorant
    {
        public Cxf3Colorant(string name, double value, string id = "", string rgb="")
        {
            Name = name;
            Id = id;
            PercentVolume = value;
            RGB = rgb;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Id
        {
            get;
            private set;
        }

        public double PercentVolume
        {
            get;
            private set;
        }

        public string RGB
        {
            get;
            set;
        }

        public double Density
        {
            get;
            set;
        }

        #region Equality Members

        public bool Equals(Cxf3Colorant other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static object.Equals treats two null Ids as equal and one null Id as unequal.
            // This matches GetHashCode, which maps a null Id to 0.
            return Equals(other.Id, Id);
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
            // This is an exact type match, so an instance of a derived type never equals a
            // Cxf3Colorant, even with the same Id.
            if (obj.GetType() != typeof(Cxf3Colorant))
            {
                return false;
            }
            return Equals((Cxf3Colorant)obj);
        }

        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : 0;
        }

        #endregion
    }
}
