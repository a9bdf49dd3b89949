/*
 * Holds a title, a numeric unit and prefix/suffix strings, with value equality over all four. The
 * setters are private, so an instance cannot change after construction and its hash code stays
 * stable inside dictionaries and sets.
 */
namespace WombatLegacy.Formulation
{
    public class DelimiterUnit
    {
        public string Title { get; private set; }
        public float Unit { get; private set; }
        public string Prefix { get; private set; }
        public string Suffix { get; private set; }

        public DelimiterUnit(string title, float unit, string prefix, string suffix)
        {
            Title = title;
            Unit = unit;
            Prefix = prefix;
            Suffix = suffix;
        }

        public bool Equals(DelimiterUnit other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Unit is compared with float.Equals, so two NaN units count as equal and stay
            // consistent with GetHashCode.
            return Equals(other.Title, Title) && other.Unit.Equals(Unit) && Equals(other.Prefix, Prefix) && Equals(other.Suffix, Suffix);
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
            // The exact-type check means an instance of a derived type never equals a
            // DelimiterUnit through this overload.
            if (obj.GetType() != typeof(DelimiterUnit))
            {
                return false;
            }
            return Equals((DelimiterUnit)obj);
        }

        public override int GetHashCode()
        {
            var result = (Title != null ? Title.GetHashCode() : 0);
            // Folds each field into the hash by multiplying by 397 and XOR-ing, with 0 for a null
            // string, so equal units always hash alike.
            result = (result * 397) ^ Unit.GetHashCode();
            result = (result * 397) ^ (Prefix != null ? Prefix.GetHashCode() : 0);
            result = (result * 397) ^ (Suffix != null ? Suffix.GetHashCode() : 0);
            return result;
        }

        public override string ToString()
        {
            return string.Format("Title: {0}, Unit: {1}, Prefix: {2}, Suffix: {3}", Title, Unit, Prefix, Suffix);
        }
    }
}
