/*
 * Factory contract for the data-access objects. It creates Garrovia, formula book, fandeck, paint
 * line, paint database and installed-database DAOs, as well as IWombatDao. It also reports the
 * application type and the formula book schema in use.
 */
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.Paint;
using WombatDao.MatchRite;

namespace WombatDao
{
    public interface IDaoFactory
    {
        IGarroviaDao CreateGarroviaDao();

        IFormulaBookDao CreateFormulaBookDao();

        IFandeckDao CreateFandeckDao();

        IPaintLineDao CreatePaintLineDao();

        IPaintDatabaseDao CreatePaintDatabaseDao();

        /// <summary>
        /// Separate method for the 803 variant, which returns its own IPaintDatabaseDao803 type.
        /// </summary>
        IPaintDatabaseDao803 CreatePaintDatabaseDao803();

        /// <summary>
        /// useGarroviaDao defaults to true.
        /// </summary>
        IWombatDao CreateWombatDao(bool useGarroviaDao = true);

        IFormulaBookDaoGarrovia CreateFormulaBookGarroviaDao();

        IInstalledDatabasesDao CreateInstalledDatabasesDao();

        EFormulaBookSchema GetFormulaBookSchema();

        EApplicationType ApplicationType { get; }

        /// <summary>
        /// Despite the name, it returns an IPaintLineDao rather than an IPaintDatabaseDao.
        /// </summary>
        IPaintLineDao CreatePaintDatabaseDao903();

        /// <summary>
        /// Three fandeck creators share the IFandeckDao return type. The method called decides
        /// which kind the caller gets.
        /// </summary>
        IFandeckDao CreateDualGeometryFandeckDao();

        IFandeckDao CreateGarroviaFandeckDao();
    }
}
