/*
 * Checks, updates, backs out and probes SQL databases for a given application type. Progress goes
 * out through two events, one carrying a percentage and one carrying busy text.
 */
using SoldaTix;
using SoldaTix.Utility;

namespace WombatDao.MatchRite
{
    public interface ISqlSchemaUpdater
    {
        bool IsSqlSchemaCurrent(IDatabase db, EApplicationType applicationType);

        /// <summary>
        /// Both update methods return bool to report the outcome. UpdateSqlDatabaseFandeck is the
        /// fandeck form.
        /// </summary>
        bool UpdateSqlDatabase(IDatabase databaseToConvert, EApplicationType applicationType);

        event GenericEventWithIntHandler SaveProgressPercentChanged;
        event GenericEventWithStringHandler BusyTextChanged;

        void RestoreBackedUpSQLDatabase(IDatabase db, EApplicationType applicationType);

        bool DoesSqlDatabaseExist(IDatabase db, EApplicationType applicationType);

        bool UpdateSqlDatabaseFandeck(IDatabase db, EApplicationType applicationType);
    }
}
