/*
 * Represents one selectable option by a name and a short name, both fixed at construction, with
 * value equality over the two strings.
 */
namespace SoldaTix.ProductOptions
{
    public class Option
    {
        public Option(string name, string shortName)
        {
            Name = name;
            ShortName = shortName;
        }

        public bool Equals(Option other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals treats two null names, or two null short names, as equal.
            return Equals(other.Name, this.Name) && Equals(other.ShortName, this.ShortName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so an instance of a derived type never equals an Option.
            return obj.GetType() == typeof(Option) && Equals((Option)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            { //http://stackoverflow.com/questions/263400/what-is-the-best-algorithm-for-an-overridden-system-object-gethashcode
                return ((this.Name != null ? this.Name.GetHashCode() : 0) * 397) ^ (this.ShortName != null ? this.ShortName.GetHashCode() : 0);
            }
        }

        public string Name { get; private set; }
        public string ShortName { get; private set; }


    }
}
