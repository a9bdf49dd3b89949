// 011 UpdateDb imports WombatDao.MatchRite.Brand and WombatDao.MatchRite.Upgrade; SqlSchemaUpdater
// lives in Upgrade, and Brand holds the name of the formula book database file.
namespace WombatDao.MatchRite.Brand
{
    public static class FormulaBookFiles
    {
        public const string FormulaBookDatabaseName = "formulabook";
        public const string FormulaBookMdfName = "formulabook.mdf";
        public const string FormulaBookLdfName = "formulabook_log.ldf";
    }
}
