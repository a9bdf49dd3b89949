namespace WombatDao.MatchRite
{
    /// <summary>
    /// The names of a formula book's SQL database files in its folder.
    /// </summary>
    public static class FormulaBookFiles
    {
        public const string FormulaBookDatabaseName = "formulabook";
        public const string FormulaBookMdfName = "formulabook.mdf";
        public const string FormulaBookLdfName = "formulabook_log.ldf";
    }

    public static class SqlSchemaVersion
    {
        /// <summary>
        /// MATCHRITEDATABASE.SchemaVersion of a database written by FormulaSqlAdderVersion2.
        /// </summary>
        public const int Current = 2;
    }
}
