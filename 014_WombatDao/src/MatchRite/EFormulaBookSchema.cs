namespace WombatDao.MatchRite
{
    /// <summary>
    /// Formula book storage layout; the numeric values are set explicitly.
    /// </summary>
    public enum EFormulaBookSchema
    {
        Garrovia = 0,
        Version1 = 1,
        Version2 = 2,
    }
}
