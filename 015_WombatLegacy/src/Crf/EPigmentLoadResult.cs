namespace WombatLegacy.Crf
{
    /// <summary>
    /// Result of loading a pigment entry
    /// </summary>
    internal enum EPigmentLoadResult
    {
        /// <summary>
        /// The pigment was loaded
        /// </summary>
        Ok = 0,
        /// <summary>
        /// The pigment quantity is invalid
        /// </summary>
        InvalidQuantity,
        /// <summary>
        /// The pigment name is invalid
        /// </summary>
        InvalidName
    }
}
