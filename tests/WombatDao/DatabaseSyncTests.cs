/*
 * Converts a formula book, written through FormulaBookDaoGarrovia into a temp folder, to SQL with
 * DatabaseSync, then reads it back. Schema Version2 produces a formulabook.mdf in the book's
 * folder, read through SQLSchema2Dao and changed through SqlSchemaUpdater. Schema Version1 puts
 * the book into the shared MatchRite database, from which it is later deleted. CreateGarroviaBook
 * must run first in each test, because it registers BookPart in _installed and every later lookup
 * goes through that. Dispose removes the part's SQL database and the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using SoldaTix.Linking;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatDao;
using WombatDao.MatchRite;
using WombatDao.ProductNames;
using WombatLegacy.Formulation;
using Xunit;

namespace Tests.WombatDao
{
    /// <summary>
    /// Joining the "SqlServer" collection gives these tests the shared SqlServerFixture, and xUnit
    /// runs the tests of one collection one at a time, never in parallel.
    /// </summary>
    [Collection("SqlServer")]
    public class DatabaseSyncTests : IDisposable
    {
        private const string BookPart = "705-300";
        /// <summary>
        /// Each test instance gets its own folder, named with a new Guid, so the installed-database
        /// list and the book files start empty.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "wombatdao-sync-" + Guid.NewGuid().ToString("N"));
        private readonly InstalledDatabasesDao _installed;
        private readonly FormulaBookDaoGarrovia _bookDao;

        public DatabaseSyncTests()
        {
            Directory.CreateDirectory(_data);
            _installed = new InstalledDatabasesDao(_data);
            // The Garrovia DAO and the book DAO share _installed, so a book written through
            // _bookDao can be found by part number through _installed.
            _bookDao = new FormulaBookDaoGarrovia(new GarroviaDao(new Linker(), _installed), null, _installed);
        }

        public void Dispose()
        {
            // The fixture swallows any failure here, so teardown still completes when a test
            // stopped before a database or the folder existed.
            SqlServerFixture.RemovePartNumberDatabase(BookPart, _data);
        }

        /// <summary>
        /// Builds one converter row from a colour name and number, two option values, a can size, a
        /// base display name and pigments; canMask goes unchanged into CanSizeBitMask.
        /// </summary>
        private static MatchriteDatabaseConverterDataItem Item(string name, string number, string option1, string option2, string can, string baseName, int canMask, params IPigmentQuantity[] pigments)
        {
            return new MatchriteDatabaseConverterDataItem
            {
                CanSizeBitMask = canMask,
                FormulaColorItem = new FormulaColorItem
                {
                    ColorCollectionItem = new TestColor { Name = name, Number = number },
                    Option1Value = option1, Option2Value = option2, CanSize = can, BaseDisplayName = baseName, PigmentQuantityList = pigments.ToList()
                }
            };
        }

        /// <summary>
        /// A Garrovia formula book written through the formula-book engine stand-in, with its
        /// NAME.DAT units and ProductNames.xml.
        /// </summary>
        private IDatabase CreateGarroviaBook()
        {
            string dir = Path.Combine(_data, "book");
            // MinorUnit 32 and SubMinorUnit 2 agree with the "32nds" and "Half" delimiter units
            // below.
            var data = new MatchriteDatabaseConverterData { MinorUnit = 32, SubMinorUnit = 2 };
            data.CanNameVolumeList.Add(new CanNameVolume("Quart", 32));
            data.CanNameVolumeList.Add(new CanNameVolume("Gallon", 128));
            // Red R1 appears twice, with different options, cans and bases, and Blue B2 once, so
            // the book holds two colours, two product names, bases Deep and Pastel, and colorants
            // KX and L.
            data.MatchriteDatabaseColors.Add(Item("Red", "R1", "Interior", "Flat", "Quart", "Deep", 0, new PigmentQuantity { PigmentName = "KX", MajorAmount = 1, MinorAmount = 4 }));
            data.MatchriteDatabaseColors.Add(Item("Red", "R1", "Exterior", null, "Gallon", "Pastel", 0x02, new PigmentQuantity { PigmentName = "KX", MajorAmount = 2 }));
            data.MatchriteDatabaseColors.Add(Item("Blue", "B2", "Interior", "Flat", "Quart", "Deep", 0, new PigmentQuantity { PigmentName = "L", MinorAmount = 8 }));
            var delimiters = new Delimiters(new DelimiterUnit("Ounces", 1, "", "Y"), new DelimiterUnit("32nds", 32, "", ""),
                                            new DelimiterUnit("Half", 2, "", ""), null, dir, "", BookPart, "1.0");
            _bookDao.CreateFormulaBook("Sync Book", data, delimiters, new Tests.WombatLegacy.ListLogger(), true, true);
            // NAME.DAT repeats the delimiter titles and units, and ProductNames.xml maps each
            // product name to its four option slots, empty slots included; the SQL copy later
            // reports "32nds" and these two names.
            File.AppendAllText(Path.Combine(dir, "NAME.DAT"), "major title=Ounces\nmajor unit=1\nminor title=32nds\nminor unit=32\nsub-minor title=Half\nsub-minor unit=2\n");
            File.WriteAllText(Path.Combine(dir, "ProductNames.xml"),
                "<ProductNames><ProductName Name=\"Interior Flat\"><Option ID=\"1\">Interior</Option><Option ID=\"2\">Flat</Option><Option ID=\"3\" /><Option ID=\"4\" /></ProductName>" +
                "<ProductName Name=\"Exterior\"><Option ID=\"1\">Exterior</Option><Option ID=\"2\" /><Option ID=\"3\" /><Option ID=\"4\" /></ProductName></ProductNames>");
            // This lookup finds the book only because CreateFormulaBook registered it under
            // BookPart in _data.
            return _installed.GetFormulaBookDatabaseForPartNumber(BookPart);
        }

        [Fact]
        public void GarroviaFormulaBookIsConvertedToSqlAndReadBack()
        {
            IDatabase book = CreateGarroviaBook();
            var fandeckColorFactory = new FandeckColorFactory(new ColorLib(), new ColorMath());
            var daoFactory = new DaoFactory(fandeckColorFactory, new Rounding(), EApplicationType.Matchrite, EFormulaBookSchema.Version2, new Cancelable());
            var productNameFactory = new ProductNameFactory(new ProductNameGenerator(EFormulaBookSchema.Version2, EApplicationType.Matchrite));

            // With ForceOverwrite set and schema Version2, Sync turns each listed database into a
            // formulabook.mdf in that database's own folder.
            new DatabaseSync(new List<IDatabase> { book }.AsReadOnly(), _bookDao, productNameFactory, EFormulaBookSchema.Version2, EApplicationType.Matchrite, daoFactory) { ForceOverwrite = true }
                .Sync(EApplicationType.Matchrite);

            Assert.True(File.Exists(Path.Combine(book.Path, "formulabook.mdf")));
            var dao = new SQLSchema2Dao(EApplicationType.Matchrite, _installed, new ProductNamesSqlFactory(), new Rounding(), new List<IDatabase>(), fandeckColorFactory);
            // The can-size names read from SQL must equal, in the same order, those the Garrovia
            // DAO reports for the same book.
            Assert.Equal(_bookDao.GetCanSizesForFormulaBook(book).Select(c => c.Name), dao.GetCanSizesForFormulaBook(book).Select(c => c.Name));
            // Without the Garrovia DAO, the factory's schema 2 formula-book DAO answers from SQL.
            Assert.Equal(new[] { "Exterior", "Interior Flat" }, daoFactory.CreateWombatDao(false).GetListofProductsFor(book));
            Assert.Equal(new[] { "Exterior", "Interior Flat" }, dao.GetProductLinesForFormulaBook(book).GetAllProductNames());
            Assert.Equal(new[] { "Interior", "Flat" }, dao.GetSelectionsForProductName(book, "Interior Flat"));
            Assert.Equal(new[] { "Deep", "Pastel" }, dao.GetBasesForDatabase(book).Select(b => b.DisplayName).OrderBy(n => n));
            Assert.Equal("32nds", dao.GetDelimiters(book).MinorTitle);
            Assert.Equal(new[] { "Blue", "Red" }, dao.GetColorsItemsForFormulaBook(book).Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(new[] { "KX", "L" }, dao.GetColorantsForDatabase(book).Select(c => c.ID).OrderBy(n => n));

            IList<Formula> formulas = dao.GetFormulasForFormulaBookColorAndNumber(book, "Red", "R1");
            Formula interiorGallon = formulas.Single(f => f.Option1 == "Interior" && f.CanSize.Name == "Gallon");
            Assert.Equal("Deep", interiorGallon.BaseName);
            // Worked value: the Interior row was a Quart of 1 major plus 4 of 32 minor units,
            // 1.125; the Gallon formula must hold 4 times that, 4.5, the same ratio as the 128 and
            // 32 can volumes.
            Assert.Equal(4 * (1 + 4 / 32.0), interiorGallon.PigmentQuantities.Single().Amount, 4);
            // GetFormulaFor finds the book by part number, not by IDatabase; the Exterior row's
            // MajorAmount of 2 must come back unchanged.
            Formula exterior = dao.GetFormulaFor(BookPart, "Red", "R1", "Exterior", "Gallon");
            Assert.Equal(2, exterior.PigmentQuantities.Single().MajorAmount);

            var updater = new SqlSchemaUpdater(new FormulaBookProductNamesIOFactory(EFormulaBookSchema.MR120, EApplicationType.Matchrite), daoFactory, productNameFactory);
            // Right after Sync the updater must already treat the schema as current.
            Assert.True(updater.IsSqlSchemaCurrent(book, EApplicationType.Matchrite));

            // Converting again keeps the old file, which can be put back.
            Assert.True(updater.UpdateSqlDatabase(book, EApplicationType.Matchrite));
            Assert.True(File.Exists(Path.Combine(book.Path, "formulabook.mdf.bak")));
            // After the .bak copy is restored, the schema check and the product names must still
            // hold.
            updater.RestoreBackedUpSQLDatabase(book, EApplicationType.Matchrite);
            Assert.True(updater.IsSqlSchemaCurrent(book, EApplicationType.Matchrite));
            Assert.Equal(new[] { "Exterior", "Interior Flat" }, dao.GetProductLinesForFormulaBook(book).GetAllProductNames());

            // A renamed entry renames only the rows whose options are exactly its own.
            new FormulaBookProductNamesIOFactory(EFormulaBookSchema.MR120, EApplicationType.Matchrite).CreateSQLProductNames(book.Path).UpdateSQLProducts(
                new List<ProductOptions> { new ProductOptions("Interior", "", "", "", "Interior"), new ProductOptions("Exterior", "", "", "", "Outdoor") });
            // The "Interior" entry has an empty second option, so it does not match the
            // Interior/Flat row and "Interior Flat" stays; "Exterior" matches exactly and becomes
            // "Outdoor".
            Assert.Equal(new[] { "Interior Flat", "Outdoor" }, dao.GetProductLinesForFormulaBook(book).GetAllProductNames().OrderBy(n => n));
        }

        [Fact]
        public void Schema1BookGoesIntoTheMatchRiteDatabaseAndIsDeletedWithItsColors()
        {
            IDatabase book = CreateGarroviaBook();
            var daoFactory = new DaoFactory(new FandeckColorFactory(new ColorLib(), new ColorMath()), new Rounding(), EApplicationType.Matchrite, EFormulaBookSchema.Version1, new Cancelable());
            var productNameFactory = new ProductNameFactory(new ProductNameGenerator(EFormulaBookSchema.Version1, EApplicationType.Matchrite));
            var matchRiteDao = new MatchRiteDao();

            // With schema Version1, Sync writes into the shared MatchRite database, keyed by part
            // and version, instead of a file in the book folder.
            new DatabaseSync(new List<IDatabase> { book }.AsReadOnly(), _bookDao, productNameFactory, EFormulaBookSchema.Version1, EApplicationType.Matchrite, daoFactory) { ForceOverwrite = true }
                .Sync(EApplicationType.Matchrite);

            Assert.True(matchRiteDao.DoesFormulaBookExistWithPartAndVersion(BookPart, "1.0"));
            // Converting the book again replaces the earlier copy and the colours only it used.
            new DatabaseSync(new List<IDatabase> { book }.AsReadOnly(), _bookDao, productNameFactory, EFormulaBookSchema.Version1, EApplicationType.Matchrite, daoFactory) { ForceOverwrite = true }
                .Sync(EApplicationType.Matchrite);
            // Single throws unless exactly one FORMULABOOK row has BookPart, so this also checks
            // that the second Sync replaced the book; COLORS holds Red and Blue, 2, not 4.
            Guid bookId = matchRiteDao.FormulaBookRows().Rows.Cast<FormulaBookDataSet.FORMULABOOKRow>().Single(r => r.FormulaBookPart == BookPart).FormulaBookId;
            Assert.Equal(2, Count("SELECT COUNT(*) FROM COLORS"));

            // The book goes first, which leaves its colours and product lines without a formula;
            // the two clean-up calls then remove those, and the zero counts check all three
            // tables.
            matchRiteDao.DeleteFormulaBooksWithIds(new[] { bookId });
            matchRiteDao.DeleteColorsThatDontBelongToAFormula();
            matchRiteDao.DeleteProductLinesThatDontBelongToAFormula();

            Assert.False(matchRiteDao.DoesFormulaBookExistWithPartAndVersion(BookPart, "1.0"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM FORMULAS"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM COLORS"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PRODUCTLINES"));
        }

        private static int Count(string sql)
        {
            // COUNT(*) comes back from ExecuteScalar as a boxed int, which Convert.ToInt32
            // unboxes; the query runs on the MatchRite database's connection string.
            return Convert.ToInt32(SqlServerFixture.Scalar(SqlConnectionProvider.GetConnectionStringForMatchriteDatabase(), sql));
        }
    }
}
