// 011 UpdateDb imports WombatDao.MatchRite.Brand and WombatDao.MatchRite.Upgrade: Brand holds the
// names of a formula book's SQL database files, Upgrade the schema version SqlSchemaUpdater checks.
namespace WombatDao.MatchRite.Brand
{
    public static class FormulaBookFiles
    {
        public const string FormulaBookDatabaseName = "formulabook";
        public const string FormulaBookMdfName = "formulabook.mdf";
        public const string FormulaBookLdfName = "formulabook_log.ldf";
    }
}

namespace WombatDao.MatchRite.Upgrade
{
    public static class SqlSchemaVersion
    {
        /// <summary>
        /// MATCHRITEDATABASE.SchemaVersion of a database written by FormulaSqlAdderVersion2.
        /// </summary>
        public const int Current = 2;
    }
}
