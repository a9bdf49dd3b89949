namespace WombatLegacy.Dao
{
    /// <summary>
    /// Name Dat Builder
    /// </summary>
    public interface INameDatBuilder
    {
        /// <summary>
        /// Builds the name dat file.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="name">The name.</param>
        /// <param name="partnumber">The partnumber.</param>
        /// <param name="version">The version.</param>
        void BuildNameDatFile(string directory, string name, string partnumber, string version);
    }
}
