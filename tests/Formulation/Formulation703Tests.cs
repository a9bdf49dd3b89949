/*
 * Builds a fresh 703 paint database folder under the temp directory for each test: the name files,
 * the options, a formula display file with colorant colours, and a colorant file made from KSLines
 * for two bases and the colorants. It then runs colour match and correction through the formulator
 * the factory returns and checks the formulas, errors and delimiters. Targets and mistints come
 * from PaintSpectra mixes of known parts, so the expected recipe is known in advance. xUnit makes
 * a new instance per test, so each test gets its own folder, and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using ColorLibWrapper.ColorSpace;
using Formulation;
using Formulation.Formulation703;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatDao;
using WombatLegacy.Formulation;
using WombatDao.MatchRite;
using SoldaTix.Fandeck;
using Xunit;
using static Tests.Formulation.PaintSpectra;

namespace Tests.Formulation
{
    /// <summary>
    /// Colour matching and correction on a 703 paint database folder, through FormulatorFactory,
    /// Formulator703, Form32Engine, Form32Factory, the Form32 stand-in and Form32ResultsParser.
    /// </summary>
    public class Formulation703Tests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps runs apart, so none reads another's files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "f703-" + Guid.NewGuid().ToString("N"));
        private readonly IDatabase _database;
        private readonly FormulatorFactory _factory;
        private readonly IFormulator _formulator;
        private readonly ICanSize _gallon;

        /// <summary>
        /// Carries only the directory handed to the factory for the 703 engine.
        /// </summary>
        private class Settings : IFormulationSettings
        {
            public string FormulationDirectory { get; set; }
        }

        public Formulation703Tests()
        {
            var dbPath = Path.Combine(_root, "CF703001");
            Directory.CreateDirectory(dbPath);
            // The code names this file in both cases (NameDat and PaintDatabaseFactory); this file system tells them apart.
            foreach (var nameDat in new[] { "name.dat", "NAME.DAT" })
            {
                // Lines: the database id, a number, the display name, then the shot size and half
                // shots that the delimiters test expects back as minor unit 48 and sub-minor unit
                // 2.
                File.WriteAllLines(Path.Combine(dbPath, nameDat), new[] { "CF703001", "1", "Test 703", "shot size=48", "half shots=1" });
            }
            // The last line ties test.xc to the bases WHITE and DEEP, and the third ties the
            // Interior use to the database.
            File.WriteAllLines(Path.Combine(dbPath, "OPTIONS.DAT"), new[]
            {
                "01/01/20 test", "1", "0,1,1,01/01/20,Use,Interior,INT", "0,test.xc", "test.xc,11,0,WHITE,DEEP"
            });
            // These RGB values come back as a result's ARGB, for example #C02020 for RED.
            File.WriteAllText(Path.Combine(dbPath, "FormulaDisplay.xml"),
                "<FormulaDisplay><AvailablePigments>" +
                "<Pigment ID=\"BLK\"><RGB>#000000</RGB></Pigment><Pigment ID=\"RED\"><RGB>#C02020</RGB></Pigment>" +
                "<Pigment ID=\"YEL\"><RGB>#F0D020</RGB></Pigment><Pigment ID=\"BLU\"><RGB>#2030C0</RGB></Pigment>" +
                "</AvailablePigments></FormulaDisplay>");
            var xc = new List<string>();
            int number = 1;
            // The bases get IDNumber and Base 1 and 2; the counter carries on, so the first
            // colorant gets IDNumber 10 + 3 = 13, the next 14, and so on.
            foreach (var b in new[] { White, Deep })
            {
                xc.AddRange(new[] { "[Colorant]", "ID=" + b.Name, "IDNumber=" + number, "Base=" + number++ });
                xc.AddRange(KSLines(b, true));
            }
            foreach (var c in Colorants)
            {
                xc.AddRange(new[] { "[Colorant]", "ID=" + c.Name, "IDNumber=" + (10 + number++) });
                xc.AddRange(KSLines(c, true));
            }
            xc.Add("[End]");
            File.WriteAllLines(Path.Combine(dbPath, "test.xc"), xc);

            // The ColorMatchingDB type is what makes the factory return a Formulator703, as the
            // factory test checks.
            _database = new Database("Test 703", dbPath, "CF703001", "1", EDatabaseType.ColorMatchingDB);
            // The second argument, the settings for 903 lines, is null here; the 903 tests pass it
            // the other way round.
            _factory = new FormulatorFactory(CreateDaoFactory(), null, new Settings { FormulationDirectory = Path.Combine(_root, "Form32") }, new Form32Engine());
            _formulator = _factory.GetFormulatorForDatabase(_database);
            _gallon = new CanSize("Gallon", "Gallon", 128.0f, 1);
        }

        /// <summary>The DAO factory as Update.exe makes it.</summary>
        internal static DaoFactory CreateDaoFactory()
        {
            // The 903 tests use it too, so both read databases through the same DAO setup.
            return new DaoFactory(new FandeckColorFactory(new ColorLib(), new ColorMath()), new Tests.WombatDao.Rounding(), EApplicationType.Matchrite, EFormulaBookSchema.Version2, new Cancelable());
        }

        public void Dispose()
        {
            // The recursive delete also removes the Form32 directory given to the factory, since
            // it lies under _root.
            Directory.Delete(_root, true);
        }

        private static IReflectanceSet Refls(double[] percent)
        {
            // Only the first curve is given; the second argument is null.
            return new ReflectanceSet(percent, null);
        }

        private List<FormulationResult> Match(double[] target)
        {
            // Auto base selection under Daylight; Interior matches the use in OPTIONS.DAT, and the
            // final null passes no base list.
            return _formulator.Formulate(_database, Refls(target), new List<string> { "Interior" }, "Interior", "test.xc", _gallon,
                new BaseSelection { AutoBaseSelect = true }, new IlluminantSelection(EMatchriteIlluminant.Daylight, false), null);
        }

        private List<FormulationResult> Correct(double[] mistint, double[] target)
        {
            // Correction is pinned to the WHITE base, whereas Match lets the engine choose one.
            var whiteBase = new Base("WHITE", "WHITE", 1);
            return _formulator.Correct(_database, Refls(mistint), Refls(target), new List<string> { "Interior" }, "Interior", "test.xc", _gallon,
                new BaseSelection(whiteBase), new IlluminantSelection(EMatchriteIlluminant.Daylight, false));
        }

        [Fact]
        public void ColorMatchFindsTheColorantsOfTheTargetInTheDatabaseUnits()
        {
            // One part white with 0.01 red and 0.02 yellow, so the expected formula is WHITE with
            // RED and YEL.
            var target = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.02));

            var results = Match(target);

            Assert.NotEmpty(results);
            var best = results[0];
            Assert.True(best.DE1 < 0.5, "DE1 " + best.DE1);
            // Daylight is requested, but the result reports D65.
            Assert.Equal(EMatchriteIlluminant.D65, best.Illuminant);
            var can = best.GetDefaultCanResult();
            Assert.Equal("WHITE", can.FormulaBase.Name);
            Assert.Equal(new[] { "RED", "YEL" }, can.GetPigmentList().Select(p => p.PigmentName).ToArray());
            // 0.01 and 0.02 parts of red and yellow in 1.03 parts of paint, in a 128 oz gallon.
            Assert.InRange(can.GetPigmentList()[0].Amount, 1.1, 1.4);
            // Trace: 0.01 / 1.03 × 128 ≈ 1.24 oz of red and 0.02 / 1.03 × 128 ≈ 2.49 oz of yellow,
            // both inside the ranges.
            Assert.InRange(can.GetPigmentList()[1].Amount, 2.3, 2.7);
            var red = (PigmentQuantity)can.GetPigmentList()[0];
            // MinorUnit 48 is the shot size written to name.dat.
            Assert.Equal(48, red.Delimiters.MinorUnit);
            Assert.Equal("#C02020", red.ARGB);
        }

        [Fact]
        public void CorrectionAddsWhatTheMistintLacks()
        {
            var target = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.02));
            // The mistint has 0.012 yellow instead of 0.02, so the correction must add yellow.
            var mistint = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.012));

            var results = Correct(mistint, target);

            Assert.NotEmpty(results);
            var pigments = results[0].GetDefaultCanResult().GetPigmentList();
            Assert.Contains("YEL", pigments.Select(p => p.PigmentName));
            Assert.True(results[0].DE1 < 1, "DE1 " + results[0].DE1);
        }

        [Fact]
        public void TargetNoBaseReachesEndsInFormulaCannotBeGenerated()
        {
            // A flat 99.5 % curve is brighter than any base can reach.
            var tooBright = Enumerable.Repeat(99.5, 31).ToArray();

            var ex = Assert.Throws<FormulationException>(() => Match(tooBright));

            Assert.StartsWith("Sorry! We cannot formulate your color using current base", ex.Message);
            // The error code must be the engine's no-formula status, not just a matching message.
            Assert.Equal(Form32Engine.StatusNoFormula, ex.ErrorCode);
        }

        [Fact]
        public void ColorsTooCloseEndInTheirMessage()
        {
            var target = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.02));
            // 0.0201 against 0.02 yellow is too small a difference to correct.
            var mistint = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.0201));

            var ex = Assert.Throws<FormulationException>(() => Correct(mistint, target));

            Assert.StartsWith("Sorry! Your selections are too close", ex.Message);
        }

        [Fact]
        public void FactoryChoosesTheEngineByDatabaseTypeBeforePart()
        {
            var paintLine = new Database("Line", _root, "CF903703", "1", EDatabaseType.Paint903);
            var formulaBook = new Database("Book", _root, "CF705001", "1", EDatabaseType.FormulaBook);

            Assert.IsType<Formulator703>(_formulator);
            Assert.IsType<global::Formulation.FensaRel.Formulator903>(_factory.GetFormulatorForDatabase(paintLine));
            // Any other database goes to the legacy COM formulation engine (not run here).
            Assert.IsType<Formulator>(_factory.GetFormulatorForDatabase(formulaBook));
            // The same database gives back the same formulator instance.
            Assert.Same(_formulator, _factory.GetFormulatorForDatabase(_database));
        }

        [Fact]
        public void LegacyMatchRequestCarriesEachSupportedGeometryOnce()
        {
            // Mono aborts on creating the legacy engine's COM object, so the request is taken as it
            // is built for that call.
            var formulaBook = new Database("Book", _root, "CF705001", "1", EDatabaseType.FormulaBook);
            var refls045 = Mix(Part(White, 1), Part(Red, 0.01));
            // Three curves fill the first, second and fifth slots around two nulls, under geometry
            // Zero45; each becomes its own Spectral element in the request.
            var reflectances = new ReflectanceSet(refls045, Mix(Part(White, 1), Part(Yellow, 0.01)), null, null, Mix(Part(White, 1), Part(Blue, 0.01)), EGeometry.Zero45);
            // The private ToFormulaXmlString is invoked through reflection with its full argument
            // list: reflectances, uses, database, IFS name, base and illuminant selection, can
            // size, paint line name and base list.
            var toRequest = typeof(Formulator).GetMethod("ToFormulaXmlString", BindingFlags.NonPublic | BindingFlags.Instance);

            var request = XDocument.Parse((string)toRequest.Invoke(_factory.GetFormulatorForDatabase(formulaBook), new object[] { reflectances, new List<string> { "Interior" },
                formulaBook, "book.ifs", new BaseSelection(new Base("WHITE", "WHITE", 1)), new IlluminantSelection(EMatchriteIlluminant.Daylight, false), _gallon, "Line", new List<IBase>() }));

            var spectra = request.Descendants("ColorMatch").Single().Elements("Spectral").ToList();
            Assert.Equal(new[] { "Reflectance", "AlraLio Included", "Colorgen Excluded" }, spectra.Select(e => (string)e.Attribute("Type")));
            // The first Spectral element holds every other value of the 31-value curve, 16 values
            // starting at index 0.
            Assert.Equal(refls045.Where((v, i) => i % 2 == 0), spectra[0].Elements().Select(e => (double)e));
        }

        [Fact]
        public void DelimitersComeFromTheDatabaseNameDat()
        {
            // Expected: major 1, minor 48, sub-minor 2, all read from the name.dat written above.
            var delimiters = _formulator.GetDelimitersForPaintDatabase(_database);

            Assert.Equal(new[] { 1f, 48f, 2f }, new[] { delimiters.MajorUnit, delimiters.MinorUnit, delimiters.SubMinorUnit });
        }
    }
}
