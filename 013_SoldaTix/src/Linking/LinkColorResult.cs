/*
 * Result of a color link that holds an ID, a name and a LinkToNumber, all set in the constructor
 * and exposed through private setters. Equality and the hash code are computed over those three
 * strings, so two separately built results with the same values compare equal.
 */
namespace SoldaTix.Linking
{
    public class LinkColorResult : ILinkColorResult
    {
        public LinkColorResult(string id, string name, string linkToNumber)
        {
            ID = id;
            Name = name;
            LinkToNumber = linkToNumber;
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public string LinkToNumber { get; private set; }

        public override string ToString()
        {
            return string.Format("ID: {0}, Name: {1}, LinkToNumber: {2}", ID, Name, LinkToNumber);
        }

        public bool Equals(LinkColorResult other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Static object.Equals treats two nulls as equal and otherwise uses string equality,
            // which is ordinal and case-sensitive, so "abc" and "ABC" differ.
            return Equals(other.ID, ID) && Equals(other.Name, Name) && Equals(other.LinkToNumber, LinkToNumber);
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
            // The exact type check means an instance of a subclass never equals a LinkColorResult
            // here, even with identical fields.
            if (obj.GetType() != typeof (LinkColorResult))
            {
                return false;
            }
            return Equals((LinkColorResult) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field hashes as 0, and each later field multiplies the running value by
                // 397 before the XOR; unchecked lets overflow wrap. With all three fields null the
                // result is 0, and with only Name set it is Name's own hash.
                var result = (ID != null ? ID.GetHashCode() : 0);
                result = (result*397) ^ (Name != null ? Name.GetHashCode() : 0);
                result = (result*397) ^ (LinkToNumber != null ? LinkToNumber.GetHashCode() : 0);
                return result;
            }
        }
    }
}
