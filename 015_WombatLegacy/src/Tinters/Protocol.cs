namespace WombatLegacy.Tinters
{
    /// <summary>
    /// Defines a tinting protocol
    /// </summary>
    public class Protocol : IProtocol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Protocol" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        public Protocol(string id, string name)
        {
            // Both values are fixed at construction because they form the equality key.
            ID = id;
            Name = name;
        }

        /// <summary>
        /// Gets the protocol ID from the CAN
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// Gets the protocol name from the CAN standard data
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(Protocol other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two protocols are equal when both ID and Name match. Null equals null.
            return Equals(other.ID, ID) && Equals(other.Name, Name);
        }

        /// <summary>
        /// Equalses the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only the exact type Protocol can be equal, so a subclass instance never matches.
            if (obj.GetType() != typeof(Protocol)) return false;
            return Equals((Protocol)obj);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same fields as Equals, so equal protocols always produce the same hash
                // code.
                return ((ID != null ? ID.GetHashCode() : 0) * 397) ^ (Name != null ? Name.GetHashCode() : 0);
            }
        }
    }
}
