/*
 * Builds SQL Server connection strings for a local server from fixed text, choosing a named
 * instance by application type. The instance members only forward to the static methods, so both
 * paths return the same strings. GetConnectionString and GetConnectionStringForDatabase share one
 * switch: each supported type yields a template with catalog Master, and the caller's database
 * name then replaces that catalog. Unsupported types throw ApplicationException.
 */
using System;
using SoldaTix;

namespace WombatDao
{
    /// <summary>
    /// Holds no fields, so any instance behaves the same as any other.
    /// </summary>
    public class SqlConnectionProvider : ISqlConnectionProvider
    {

        #region ISqlConnectionProvider Members

        public string CustomerFilesConnectionString()
        {
            return GetCustomerFilesConnectionString();
        }

        public string ConnectionString(EApplicationType applicationType)
        {
            return GetConnectionString(applicationType);
        }

        public string ConnectionStringForDatabase(EApplicationType applicationType, string databaseName)
        {
            return GetConnectionStringForDatabase(applicationType, databaseName);
        }


        public string ConnectionStringForMatchriteDatabase()
        {
            return GetConnectionStringForMatchriteDatabase();
        }

        #endregion

        /// <summary>
        /// Names the instance in lower case and sets no Pooling key, unlike the other strings here.
        /// </summary>
        public static string GetCustomerFilesConnectionString()
        {
            return "Data Source=localhost\\matchrite;Initial Catalog=CUSTOMER;Persist Security Info=True;User ID=sa;Password=<password>";
        }

        /// <summary>
        /// Passes "Master" through the replacement, so the template comes back unchanged.
        /// </summary>
        public static string GetConnectionString(EApplicationType applicationType)
        {
            return GetConnectionStringForDatabase(applicationType, "Master");
        }

        /// <summary>
        /// Covers the same two types as the connection switch and returns only the upper-case
        /// instance name; any other type throws.
        /// </summary>
        public static string GetServerInstance(EApplicationType applicationType)
        {
            switch (applicationType)
            {
                case EApplicationType.Matchrite:
                    return "MATCHRITE";
                case EApplicationType.Mrdc:
                    return "MRDC";
                default:
                    throw new ApplicationException(string.Format("The Application Type {0} does not have a supported Server Instance", applicationType));
            }
        }

        public static string GetConnectionStringForDatabase(EApplicationType applicationType, string sqlDatabaseName)
        {
            string connectionString;

            switch (applicationType)
            {
                // The Matchrite template turns pooling on, while the Mrdc one turns it off.
                case EApplicationType.Matchrite:
                    connectionString = "Data Source=localhost\\MATCHRITE;Initial Catalog=Master;Persist Security Info=True;User ID=sa;Password=<password>;Pooling=true";
                    break;
                case EApplicationType.Mrdc:
                    connectionString = "Data Source=localhost\\MRDC;Initial Catalog=Master;Persist Security Info=True;User ID=sa;Password=<password>;Pooling=false";
                    break;
                default:
                    throw new ApplicationException(string.Format("The Application Type {0} is not supported for database connections", applicationType));
            }

            //-- Replace the Catalog (sqlDatabaseName) with the specific DB name
            connectionString = connectionString.Replace("Catalog=Master", string.Format("Catalog={0}", sqlDatabaseName));

            // For example, Mrdc with "Sales" gives Data Source=localhost\MRDC;Initial
            // Catalog=Sales with pooling off.
            return connectionString;
        }

        /// <summary>
        /// Matches what GetConnectionStringForDatabase returns for Matchrite with "MatchRite".
        /// </summary>
        public static string GetConnectionStringForMatchriteDatabase()
        {
            return "Data Source=localhost\\MATCHRITE;Initial Catalog=MatchRite;Persist Security Info=True;User ID=sa;Password=<password>;Pooling=true";
        }
    }
}
