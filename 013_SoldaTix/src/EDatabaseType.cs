namespace SoldaTix
{
    /// <summary>
    /// Kind of database folder. Several spellings are used across the code for the same kind;
    /// they are aliases with the same value.
    /// </summary>
    public enum EDatabaseType
    {
        Unknown = 0,
        FormulaBook = 1,
        PaintLine = 2,
        Paint903 = PaintLine,
        ColorMatchingDB = 3,
        PaintDatabase = ColorMatchingDB,
        Paint703 = ColorMatchingDB,
        Fandeck = 4,
        Manual = 5,
        Waybase = 6,
        eBase = FormulaBook,
        UniversalWaterBased = 8,
        UniversalOilBased = 9,
        ColorantDesigner = 10,
        NA = 11,
    }

    /// <summary>
    /// The program flavour, which also picks the SQL Server instance. Matchrite, STANDARD, eMRPC
    /// and VTCMR name the same flavour; Mrdc and eMRDC name the other.
    /// </summary>
    public enum EApplicationType
    {
        Unknown = 0,
        Matchrite = 1,
        STANDARD = Matchrite,
        eMRPC = Matchrite,
        VTCMR = Matchrite,
        Mrdc = 2,
        eMRDC = Mrdc,
        WombatLab = 3,
    }

    public enum EUnitOfMeasurement
    {
        Ounces,
        Milliliters,
        Metric,
        AmericanOunces,
    }

    /// <summary>
    /// How a formula was produced.
    /// </summary>
    public enum EGeneratedFormulaType
    {
        Standard,
    }
}
