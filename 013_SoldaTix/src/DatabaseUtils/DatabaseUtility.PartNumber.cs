namespace SoldaTix.DatabaseUtils
{
    /// <summary>
    /// Naming of the SQL Server database that holds a paint database (the rest of the class, the
    /// SQL Server side, is in the other part of this partial class).
    /// </summary>
    public static partial class DatabaseUtility
    {
        /// <summary>
        /// The database name is the part number without its dashes ("703-1234" gives "7031234"), as
        /// the customer-file restore names it.
        /// </summary>
        public static string GetDatabaseNameFromPartNumber(string partNumber)
        {
            return partNumber.Replace("-", "");
        }
    }
}
