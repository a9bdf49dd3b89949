/*
 * Loads a formula book's data from SQL into an IMatchriteDatabaseConverterData. It reports
 * progress through the two callbacks passed in, one taking a percentage and one taking busy text.
 */
using SoldaTix;
using SoldaTix.Utility;
using WombatDao.CustomerFiles;
using WombatDao.ProductNames;

namespace WombatDao.MatchRite
{
    public interface IFormulaBookSqlReader
    {
        IMatchriteDatabaseConverterData LoadFormulaBookData(
            IDatabase databaseToConvert, 
            string connectionString, 
            GenericEventWithIntHandler onSaveProgressPercentChanged, 
            GenericEventWithStringHandler onBusyTextChanged);
    }
}
