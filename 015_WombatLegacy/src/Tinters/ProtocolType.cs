namespace WombatLegacy.Tinters
{
    /// <summary>
    /// Protocol Type.
    /// </summary>
    public enum ProtocolType
    {
        /// <summary> The Integrated </summary>
        Integrated,
        /// <summary> The Remote </summary>
        Remote,
        /// <summary> The Direct </summary>
        Direct
    }
}
