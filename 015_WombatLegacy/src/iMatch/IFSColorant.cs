/*
 * Describes one colorant entry. Equality and hashing use only Name, so two colorants with the same
 * Name but different Id or display name count as equal in sets and lookups.
 */
namespace WombatLegacy.iMatch
{
    public class IFSColorant
    {
        public string DisplayName { get; private set; }
        public string Name { get; private set; }
        public string Id { get; private set; }
        /// <summary>
        /// The only mutable property; it starts as an empty string and can be filled in after
        /// construction.
        /// </summary>
        public string RGB { get; set; }
        public bool IsBase { get; private set; }
        public int IdNumber { get; private set; }

        public IFSColorant(string displayName, string name, string id, bool isBase, int idNumber)
        {
            DisplayName = displayName;
            Name = name;
            Id = id;
            RGB = string.Empty;
            IsBase = isBase;
            IdNumber = idNumber;
        }

        public bool Equals(IFSColorant other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Name alone decides equality; Id, IsBase and IdNumber are ignored.
            return Equals(other.Name, Name);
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
            if (obj.GetType() != typeof(IFSColorant))
            {
                return false;
            }
            return Equals((IFSColorant)obj);
        }

        public override int GetHashCode()
        {
            // A null Name hashes to 0, which matches Equals treating two null names as equal.
            if (Name == null)
            {
                return 0;
            }
            return Name.GetHashCode();
        }
    }
}
