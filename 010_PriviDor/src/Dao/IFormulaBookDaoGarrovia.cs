using SoldaTix;

namespace PriviDor.Dao
{
    /// <summary>
    /// Formula Book Dao interface specifically for GARROVIA databases
    /// </summary>
    public interface IFormulaBookDaoGarrovia : IFormulaBookDao
    {
        /// <summary>
        /// Create Formula Book database and set constant values
        /// </summary>
        void CreateFormulaBook(string name, IMatchriteDatabaseConverterData matchriteDatabaseConverterData, IDelimiters delimiters,
                               WombatLegacy.Crf.IConversionLogger formulaBookLogger, bool generateGarroviaData, bool isCrf);
    }
}
