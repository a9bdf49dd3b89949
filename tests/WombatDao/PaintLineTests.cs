/*
 * Integration test against SQL Server. It builds a paint-line database from in-memory converter
 * data with PaintLineFactory, then reads it back through SQLSchema2Dao and through the DAO made by
 * DaoFactory. Along the way it extracts an IFS file, rewrites the reflectance geometry directly in
 * SQL to check colour fallback, and finally detaches the database while keeping its MDF file. Each
 * test gets its own temporary data directory, and Dispose removes the part-number database
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using ColorLibWrapper.ColorSpace;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatDao;
using WombatDao.MatchRite;
using WombatDao.PaintLine;
using Xunit;

namespace Tests.WombatDao
{
    /// <summary>
    /// Minimal colour item. ConverterData fills in only Name, Number, ColorCollection and Product.
    /// </summary>
    internal class TestColor : IColorCollectionItem
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string ColorCollection { get; set; }
        public string PaintDatabasePartNumber { get; set; }
        public string Product { get; set; }
        public IReflectanceSet ReflectanceSet { get; set; }
        public EDatabaseType ColorCollectionDatabaseType { get; set; }
    }

    /// <summary>
    /// Rounding stub. FormulaRounding is left at its default of false unless a caller sets it.
    /// </summary>
    internal class Rounding : IFormulaRoundingSettings
    {
        public bool FormulaRounding { get; set; }
    }

    /// <summary>
    /// xUnit never runs tests in the same collection in parallel, so this test does not overlap
    /// other tests that share the SQL Server instance.
    /// </summary>
    [Collection("SqlServer")]
    public class PaintLineTests : IDisposable
    {
        /// <summary>
        /// Part number under which the database is created, read back and removed in Dispose.
        /// </summary>
        private const string Part = "CF903-77";
        private readonly string _dataDirectory;

        public PaintLineTests()
        {
            // A GUID-named directory keeps each test instance's files separate from earlier or
            // concurrent runs.
            _dataDirectory = Path.Combine(Path.GetTempPath(), "wombatdao-paintline-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataDirectory);
        }

        public void Dispose()
        {
            // xUnit calls Dispose after the test even when an assertion fails, so the part-number
            // database is removed either way.
            SqlServerFixture.RemovePartNumberDatabase(Part, _dataDirectory);
        }

        private static MatchriteDatabaseConverterData ConverterData()
        {
            var delimiters = new FormulaDisplaySettings { MajorTitle = "oz", MajorValue = "1", MajorSuffix = "Y", MinorTitle = "48th", MinorValue = "48", SubMinorTitle = "96th", SubMinorValue = "2" };
            var quart = new CanSize("Quart", "QT", 32, 0);
            var gallon = new CanSize("Gallon", "GAL", 128, 1);
            // 31 reflectance values rising from 0.20 to 0.50 in steps of 0.01.
            double[] reflectances = Enumerable.Range(0, 31).Select(i => 0.2 + i * 0.01).ToArray();
            // Every formula uses the gallon can and the Deep base. It has colorant B at 2 major
            // plus 8 minor units and colorant R at 24 minor units, so the colours differ only in
            // name, number and product option.
            Func<string, string, string, IFormulaColorItem> formula = (name, number, option) => new FormulaColorItem
            {
                ColorCollectionItem = new TestColor { Name = name, Number = number, ColorCollection = "Spring", Product = "Interior " + option },
                Option1Value = "Interior", Option2Value = option, BaseIdentifierName = "Deep", BaseDisplayName = "Deep Base", CanSize = "Gallon",
                PigmentQuantityList = new List<IPigmentQuantity>
                {
                    new PigmentQuantity { PigmentName = "B", MajorAmount = 2, MinorAmount = 8, RGB = Color.Blue },
                    new PigmentQuantity { PigmentName = "R", MinorAmount = 24, RGB = Color.Red },
                },
                FormulaFormulationInfo = new FormulaFormulationInfo("deep.ifs", new Base("Deep", "Deep Base", 1), EMatchriteIlluminant.D65, gallon,
                                                                    new ReflectanceSet(reflectances, null, null, null, null, EGeometry.Geometry045as0)),
            };
            return new MatchriteDatabaseConverterData
            {
                DelimiterSettings = delimiters,
                CanSizesList = new List<ICanSize> { quart, gallon },
                DefaultCanSize = 1,
                MatchriteDatabaseColors = new List<MatchriteDatabaseConverterDataItem>
                {
                    new MatchriteDatabaseConverterDataItem { FormulaColorItem = formula("Sea Mist", "SW 1", "Satin"), CanSizeBitMask = 3 },
                    new MatchriteDatabaseConverterDataItem { FormulaColorItem = formula("Sea Mist", "SW 1", "Gloss"), CanSizeBitMask = 2 },
                    new MatchriteDatabaseConverterDataItem { FormulaColorItem = formula("Dune", "SW 2", "Satin"), CanSizeBitMask = 3 },
                },
                ColorantValueList = new List<ColorantValue> { new ColorantValue { ColorantId = "W", ARGB = "#FFFFFF" } },
                IFSFiles = new Dictionary<string, string> { { "deep.ifs", "[Base]\nDeep" } },
            };
        }

        [Fact]
        public void PaintLineIsBuiltReadThroughTheSqlDaoAndDetached()
        {
            // The database files go in a subfolder of the temporary data directory named after the
            // part number without its hyphen.
            string folder = Path.Combine(_dataDirectory, "CF90377");
            Directory.CreateDirectory(folder);
            var factory = new PaintLineFactory();
            MatchriteDatabaseConverterData data = ConverterData();
            // The database is created first and then populated; the DAO reads below depend on both
            // steps having run.
            IDatabase database = factory.CreateDatabase("Spring Line", Part, "1.0", data.DelimiterSettings, folder);
            factory.PopulateDatabase(database, data, true, true);

            var installed = new InstalledDatabasesDao(_dataDirectory);
            var fandeckColorFactory = new FandeckColorFactory(new ColorLib(), new ColorMath());
            // An empty database list is passed, so every read goes through the database object
            // built above.
            var dao = new SQLSchema2Dao(EApplicationType.VTCMR, installed, new ProductNamesSqlFactory(), new Rounding(), new List<IDatabase>(), fandeckColorFactory);

            Assert.Equal(new[] { "Quart", "Gallon" }, dao.GetCanSizesFor(database).Select(c => c.Name));
            // Product names are expected in alphabetical order, Gloss before Satin, not in the
            // order the items were added.
            Assert.Equal(new[] { "Interior Gloss", "Interior Satin" }, dao.GetProductLinesForFormulaBook(database).GetAllProductNames());
            Assert.Equal(new[] { "Interior", "Gloss" }, dao.GetSelectionsForProductName(database, "Interior Gloss"));
            Assert.Equal("Deep Base", dao.GetBasesForDatabase(database).Single().DisplayName);
            Assert.Equal("48th", dao.GetDelimiters(database).MinorTitle);
            // The IDs are sorted before comparing because the DAO's order is not what is under
            // test.
            Assert.Equal(new[] { "B", "R", "W" }, dao.GetColorantsForDatabase(database).Select(c => c.ID).OrderBy(n => n));
            Assert.Equal(Color.Blue.ToArgb(), dao.GetRGBForColorant(database, "B").ToArgb());
            Assert.Equal(new[] { "Dune", "Sea Mist" }, dao.GetColorItems(database).Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Spring" }, dao.GetColorCollectionsForPaintLine(database));

            IList<Formula> formulas = dao.GetFormulasForFormulaBookColorAndNumber(database, "Sea Mist", "SW 1");
            Assert.Equal(3, formulas.Count);
            Formula quartSatin = formulas.Single(f => f.CanSize.Name == "Quart");
            // The quart formula is expected to be the gallon formula scaled by can volume. That is
            // 32 / 128 × (2 + 8 / 48) = 0.25 × 2.1667 ≈ 0.5417 for B, checked to three decimals.
            Assert.Equal(32 / 128.0 * (2 + 8 / 48.0), quartSatin.PigmentQuantities.Single(p => p.PigmentName == "B").Amount, 3);
            Formula gallonGloss = dao.GetFormulaFor(Part, "Sea Mist", "SW 1", "Interior Gloss", "Gallon");
            // In the gallon, the can it was defined for, the stored minor amount of 8 comes back
            // unchanged.
            Assert.Equal(8, gallonGloss.PigmentQuantities.Single(p => p.PigmentName == "B").MinorAmount);

            // A second DAO, built by the factory for schema version 2, must report the same
            // products and can sizes as the direct SQL DAO.
            IWombatDao wombatDao = new DaoFactory(fandeckColorFactory, new Rounding(), EApplicationType.VTCMR, EFormulaBookSchema.Version2, new Cancelable()).CreateWombatDao();
            Assert.Equal(new[] { "Interior Gloss", "Interior Satin" }, wombatDao.GetListofProductsFor(database));
            Assert.Equal(new[] { "Quart", "Gallon" }, wombatDao.GetCanSizesFor(database).Select(c => c.Name));

            Assert.True(dao.SupportsFormulation(database));
            // The IFS file's text is written back out to the folder byte for byte.
            dao.ExtractIFSFile(database, "deep.ifs", folder);
            Assert.Equal("[Base]\nDeep", File.ReadAllText(Path.Combine(folder, "deep.ifs")));

            // Colours whose curves are all of a geometry the colour maths can't use keep white.
            using (var sql = new SqlConnection(SqlConnectionProvider.GetConnectionStringForDatabase(EApplicationType.Matchrite, DatabaseUtility.GetDatabaseNameFromPartNumber(Part))))
            {
                // The connection targets the part's own database, so the update below touches only
                // this test's data.
                sql.Open();
                // Every reflectance row gets geometry 7, with no WHERE clause, so no colour keeps
                // a curve the colour maths can use.
                new SqlCommand("UPDATE REFLECTANCES SET Geometry = 7", sql).ExecuteNonQuery();
            }
            // The filter arguments are empty strings and null, so all designators of the Spring
            // collection come back.
            var designators = dao.GetFormulaDesignatorsForPaintLine(Part, "Spring", "", "", null, new System.ComponentModel.BackgroundWorker());
            Assert.Equal(5, designators.Count);
            Assert.All(designators, d => Assert.Equal(Color.White.ToArgb(), d.Color.ToArgb()));

            // After detaching, SQL Server no longer lists the database, but the MDF file stays in
            // the folder.
            factory.DetachDatabase(Part, folder);
            string connection = SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite);
            Assert.False(DatabaseUtility.IsDatabaseAttached(connection, DatabaseUtility.GetDatabaseNameFromPartNumber(Part)));
            Assert.True(File.Exists(PaintLineFactory.GetMdfFilePath(folder)));
        }
    }
}
