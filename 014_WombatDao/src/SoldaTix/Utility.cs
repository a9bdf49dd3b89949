namespace SoldaTix.Utility
{
    /// <summary>
    /// What a part number says about its database (only WombatDao's SQL DAO asks).
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Sphere paint databases and paint lines have part numbers starting with CFH (AlraLio
        /// sphere) or CFL (Colorgen sphere), whatever the case.
        /// </summary>
        public static bool IsSphereDatabase(string partNumber)
        {
            return partNumber != null && (StringUtils.StartsWithIgnoreCase(partNumber, "CFH") || StringUtils.StartsWithIgnoreCase(partNumber, "CFL"));
        }

        /// <summary>
        /// Fandeck part numbers carry the fandeck type, 706.
        /// </summary>
        public static bool IsFandeckDatabase(string partNumber)
        {
            return partNumber != null && partNumber.Contains(Database.TypeFandeck);
        }
    }
}
