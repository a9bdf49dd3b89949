namespace WombatLegacy.Tinters
{
    /// <summary>
    /// A representation of a protocol.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Gets the ID of protocol.
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Gets the name of the protocol.
        /// </summary>
        string Name { get; }
    }
}
