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

        // Names the callers use for the current schema: 012 (MATCHRITE_STANDARD) and 011 (MR120,
        // "already at schema 2").
        MATCHRITE_STANDARD = Version2,
        MR120 = Version2,
    }
}
