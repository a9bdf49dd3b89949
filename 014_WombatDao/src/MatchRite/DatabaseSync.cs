/*
 * Converts formula books read through a Garrovia formula-book DAO into SQL Server. For each book,
 * Sync either skips it, when a copy exists and ForceOverwrite is off, or writes it. Schema 1 books
 * go into the shared MatchRite database once earlier copies of the same part and version are
 * removed; other schemas get a fresh database whose files lie in the book's folder, filled by a
 * version 2 writer. Load builds one such database from converter data instead, so it depends on
 * the converter-data constructor, the only one that sets that field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using log4net;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.DatabaseUtils;
using SoldaTix.ProductNames;
using WombatDao.PaintLine;
using WombatDao.Properties;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Converts formula books into SQL Server: each installed Garrovia formula book (or the given
    /// converter data) becomes the attached database of its part number, stored as
    /// formulabook.mdf in the book's folder, in the schema the factory names. Schema 1 books are
    /// written into the shared MatchRite database instead.
    /// </summary>
    public class DatabaseSync
    {
        // The DAOs the sync reads through are handed in; the factory argument is not needed.
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseSync));

        /// <summary>
        /// These are the books Sync converts; the list is empty when the object is built from
        /// converter data, so Sync then only removes databases, if asked to.
        /// </summary>
        private readonly ReadOnlyCollection<IDatabase> _databases;
        /// <summary>
        /// Only the converter-data constructor sets this field; Load reads it.
        /// </summary>
        private readonly IMatchriteDatabaseConverterData _converterData;
        private readonly IFormulaBookDaoGarrovia _formulaBookDao;
        private readonly ProductNameFactory _productNameFactory;
        private readonly EFormulaBookSchema _formulaBookSchema;
        private readonly EApplicationType _applicationType;
        /// <summary>
        /// Supplies both the database writers and the creation scripts.
        /// </summary>
        private readonly MatchriteDatabaseWriterFactory _writerFactory = new MatchriteDatabaseWriterFactory();
        /// <summary>
        /// Used only on the schema 1 path, to check and delete books in the MatchRite database.
        /// </summary>
        private readonly MatchRiteDao _matchRiteDao = new MatchRiteDao();

        public DatabaseSync(ReadOnlyCollection<IDatabase> databases, IFormulaBookDaoGarrovia formulaBookDao, ProductNameFactory productNameFactory,
                            EFormulaBookSchema formulaBookSchema, EApplicationType applicationType, IDaoFactory daoFactory)
        {
            _databases = databases;
            _formulaBookDao = formulaBookDao;
            _productNameFactory = productNameFactory;
            _formulaBookSchema = formulaBookSchema;
            _applicationType = applicationType;
        }

        public DatabaseSync(IMatchriteDatabaseConverterData converterData, IFormulaBookDaoGarrovia formulaBookDao, ProductNameFactory productNameFactory,
                            EFormulaBookSchema formulaBookSchema, EApplicationType applicationType, IDaoFactory daoFactory)
            : this(new List<IDatabase>().AsReadOnly(), formulaBookDao, productNameFactory, formulaBookSchema, applicationType, daoFactory)
        {
            _converterData = converterData;
        }

        /// <summary>
        /// Converts a book again even when its SQL database already exists.
        /// </summary>
        public bool ForceOverwrite { get; set; }

        /// <summary>
        /// Before a sync, removes the formula-book databases of the SQL Server, so only the books
        /// synced now stay attached.
        /// </summary>
        public bool IsShouldRemoveDatabases { get; set; }

        public void Sync(EApplicationType applicationType)
        {
            // Sync uses its argument here and below, not the application type stored at
            // construction, which Load uses.
            string connectionString = SqlConnectionProvider.GetConnectionString(applicationType);
            if (IsShouldRemoveDatabases)
            {
                // Removal runs once, before the loop, so it precedes every conversion in this
                // call.
                DatabaseUtility.RemoveAllSQLPartNumberDatabases(connectionString);
            }
            foreach (IDatabase database in _databases)
            {
                bool isVersion1 = _formulaBookSchema == EFormulaBookSchema.Version1;
                // Schema 1 asks the MatchRite database for the part and version, and other schemas
                // only look for the .mdf file in the book's folder, not at whether a database is
                // attached.
                bool exists = isVersion1 ? _matchRiteDao.DoesFormulaBookExistWithPartAndVersion(database.Part, database.Version)
                                         : File.Exists(Path.Combine(database.Path, FormulaBookFiles.FormulaBookMdfName));
                // With ForceOverwrite off and the file present, the book is logged and skipped;
                // with it on, the book is converted again, and CreateEmptyDatabase clears the old
                // database first.
                if (!ForceOverwrite && exists)
                {
                    Log.Info("SQL database exists for " + database.Part + "; not converted again");
                    continue;
                }
                Log.Info("Converting formula book " + database.Part + " to SQL");
                if (isVersion1)
                {
                    SyncVersion1(database);
                }
                else
                {
                    // The database must exist before PopulateFromFormulaBook connects to it by its
                    // part-derived name.
                    CreateEmptyDatabase(database, applicationType);
                    PopulateFromFormulaBook(database, applicationType);
                }
            }
        }

        /// <summary>
        /// Creates the SQL database of the given book from the converter data.
        /// </summary>
        public void Load(IDatabase database)
        {
            CreateEmptyDatabase(database, _applicationType);
            // The writer connects to the new database by name, so CreateEmptyDatabase has to run
            // first.
            var adder = new FormulaSqlAdderVersion2(SqlConnectionProvider.GetConnectionStringForDatabase(_applicationType, database.SqlServerDatabaseName()));
            var productNames = new ProductNames.FormulaBookProductNamesIOFactory(EFormulaBookSchema.Version2, _applicationType).CreateSQLProductNames(database.Path);
            adder.AddDatabase(database);
            adder.AddDelimitersToDatabase(_converterData.DelimiterSettings);
            adder.AddCansizes(_converterData.CanSizesList, _converterData.DefaultCanSize);
            // Up to the formulas, Load writes in the same order as PopulateFromFormulaBook:
            // database, delimiters, can sizes, reset, formulas.
            adder.ResetDatabaseIDs();
            adder.AddFormulas(_converterData, productNames, database);
            adder.AddUPCs(_converterData);
            adder.AddColorants(_converterData.ColorantValueList);
            adder.AddFormulationInfoFiles(database.Path, _converterData.IFSFiles);
        }

        private void PopulateFromFormulaBook(IDatabase database, EApplicationType applicationType)
        {
            IDictionary<IColorItem, IList<Formula>> formulas;
            int totalFormulas;
            // Reads every colour with its formulas from the Garrovia book; the formula dictionary
            // and the total are outputs passed on to AddFormulas.
            IList<IColorItem> colorItems = _formulaBookDao.GetColorsItemsFormulasForFormulaBook(database, out formulas, out totalFormulas);
            IProductNames productNames = _productNameFactory.LoadProductNames(database);

            var adder = _writerFactory.CreateVersion2DatabaseWriter(SqlConnectionProvider.GetConnectionStringForDatabase(applicationType, database.SqlServerDatabaseName()));
            adder.AddDatabase(database);
            ((FormulaSqlAdderVersion2)adder).AddDelimitersToDatabase(_formulaBookDao.GetDelimiters(database));
            // The second argument is 0 here, where Load passes the converter data's default can
            // size.
            adder.AddCansizes(_formulaBookDao.GetCanSizesForFormulaBook(database).ToList(), 0);
            adder.ResetDatabaseIDs();
            adder.AddFormulas(colorItems, formulas, null, productNames, database, totalFormulas);
            // UPC values are added only when BaseBarcodes.xml is in the book's folder, into a set
            // named by Strings.Default.
            if (File.Exists(Path.Combine(database.Path, "BaseBarcodes.xml")))
            {
                adder.AddUPCValuesFromBaseBarcodesXml(adder.AddUPCSet(Strings.Default, true), database);
            }
        }

        /// <summary>
        /// An earlier copy of the book (same part and version) goes first, with the colours and
        /// product lines only it used.
        /// </summary>
        private void SyncVersion1(IDatabase database)
        {
            // Earlier copies match the part and version exactly, across all formula-book rows, and
            // every id that matches is deleted.
            var earlierCopies = _matchRiteDao.FormulaBookRows().Rows.Cast<FormulaBookDataSet.FORMULABOOKRow>()
                                             .Where(row => row.FormulaBookPart == database.Part && row.FormulaBookVersion == database.Version)
                                             .Select(row => row.FormulaBookId).ToList();
            if (earlierCopies.Count > 0)
            {
                _matchRiteDao.DeleteFormulaBooksWithIds(earlierCopies);
                // Orphaned colours and product lines are cleared only once books were deleted.
                _matchRiteDao.DeleteColorsThatDontBelongToAFormula();
                _matchRiteDao.DeleteProductLinesThatDontBelongToAFormula();
            }

            IDictionary<IColorItem, IList<Formula>> formulas;
            int totalFormulas;
            IList<IColorItem> colorItems = _formulaBookDao.GetColorsItemsFormulasForFormulaBook(database, out formulas, out totalFormulas);
            IProductNames productNames = _productNameFactory.LoadProductNames(database);
            var adder = (FormulaSqlAdder)_writerFactory.CreateVersion1DatabaseWriter(SqlConnectionProvider.GetConnectionStringForMatchriteDatabase());
            // The new book's id keys its can sizes, delimiters and formulas.
            Guid formulaBookId = adder.AddFormulaBook(database);
            adder.AddCanSizes(formulaBookId, _formulaBookDao.GetCanSizesForFormulaBook(database));
            adder.AddDelimitersToFormulaBook(formulaBookId, _formulaBookDao.GetDelimiters(database));
            adder.AddFormulas(formulaBookId, colorItems, formulas, null, productNames);
        }

        /// <summary>
        /// formulabook.mdf in the book's folder, created from the database and schema 2 scripts;
        /// a database or files left from an earlier conversion are removed first.
        /// </summary>
        private void CreateEmptyDatabase(IDatabase database, EApplicationType applicationType)
        {
            string connectionString = SqlConnectionProvider.GetConnectionString(applicationType);
            string databaseName = DatabaseUtility.GetDatabaseNameFromPartNumber(database.Part);
            // The path has no extension, and both scripts are formatted with the database name as
            // {0} and this path as {1}.
            string pathWithoutExtension = Path.Combine(database.Path, FormulaBookFiles.FormulaBookDatabaseName);
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var server = new Server(new ServerConnection(connection));
                PaintLineFactory.RemovePreexistingDatabase(connectionString, Path.Combine(database.Path, FormulaBookFiles.FormulaBookMdfName),
                                                           Path.Combine(database.Path, FormulaBookFiles.FormulaBookLdfName), server, databaseName);
                // The Matchrite creation script runs first, then the version 2 script, on the same
                // server connection.
                server.ConnectionContext.ExecuteNonQuery(string.Format(_writerFactory.GetCreateMatchriteSqlDatabaseScript(), databaseName, pathWithoutExtension));
                server.ConnectionContext.ExecuteNonQuery(string.Format(_writerFactory.GetCreateSqlDatabaseVersion2Script(), databaseName, pathWithoutExtension));
                // The collection is refreshed so the database just created through raw SQL can be
                // looked up by name.
                server.Databases.Refresh();
                var createdDatabase = server.Databases[databaseName];
                // With SMO the recovery-model change only reaches the server when Alter runs.
                createdDatabase.RecoveryModel = RecoveryModel.BulkLogged;
                createdDatabase.Alter();
                connection.Close();
            }
        }
    }
}
