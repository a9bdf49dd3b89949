/*
 * Produces connection strings for customer files, for an application type, for a named database
 * under an application type, and for the MatchRite database.
 */
using SoldaTix;

namespace WombatDao
{
    public interface ISqlConnectionProvider
    {
        string CustomerFilesConnectionString();

        string ConnectionString(EApplicationType applicationType);

        string ConnectionStringForDatabase(EApplicationType applicationType, string databaseName);

        string ConnectionStringForMatchriteDatabase();
    }
}
