/*
 * Creates a fresh paint line database for each test through PaintLineFactory, filled with
 * delimiters, two can sizes, colorant colours and an IFS file, then runs colour match and
 * correction through the formulator the factory picks. The FormulationSettings type is reached by
 * name through reflection with non-public constructors allowed. Tests set its base selection
 * method before matching, and since the same instance goes to the factory, that setting steers the
 * engine's choice of base. Dispose removes the database and deletes the folder. The SqlServer
 * collection runs these tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using Formulation;
using Formulation.FensaRel;
using Formulation.Formulation703;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.DatabaseUtils;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using WombatDao;
using WombatDao.PaintLine;
using WombatLegacy.Formulation;
using SoldaTix.Utility;
using Xunit;
using static Tests.Formulation.PaintSpectra;

namespace Tests.Formulation
{
    /// <summary>
    /// Colour matching and correction on a 903 paint line in the SQL Server stand-in, through
    /// FormulatorFactory, Formulator903, GMFormulationEngine and the GM math engine stand-in; the
    /// paint line's IFS file comes out of its FORMULATIONINFOFILES table.
    /// </summary>
    [Collection("SqlServer")]
    public class Formulation903Tests : IDisposable
    {
        /// <summary>
        /// The name the IFS text is stored under; every match and correction passes it.
        /// </summary>
        private const string IfsFile = "TEST.IFS";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "f903-" + Guid.NewGuid().ToString("N"));
        private readonly IDatabase _database;
        private readonly IGMFormulationSettings _settings;
        private readonly FormulatorFactory _factory;
        /// <summary>
        /// The amounts asserted below are in this 128 oz can.
        /// </summary>
        private readonly ICanSize _gallon = new CanSize("Gallon", "GAL", 128.0f, 1);
        private readonly IBase _white = new Base("WHITE", "WHITE", 1);
        /// <summary>
        /// Both bases are offered as the base list in every match.
        /// </summary>
        private readonly IBase _deep = new Base("DEEP", "DEEP", 2);

        public Formulation903Tests()
        {
            Directory.CreateDirectory(_folder);
            // The paint line as the program builds it: its SQL database with delimiters, can
            // sizes, colorants and the IFS file.
            var paintLineFactory = new PaintLineFactory();
            // A random suffix gives each test its own database name, which Dispose removes.
            _database = paintLineFactory.CreateDatabase("Test line", "CF903-" + Guid.NewGuid().ToString("N").Substring(0, 8), "1",
                new FormulaDisplaySettings { MajorTitle = "Ounces", MajorValue = "1", MajorSuffix = "Y", MinorTitle = "Shots", MinorValue = "48", SubMinorTitle = "Halves", SubMinorValue = "2" },
                _folder);
            // The delimiters repeat those given to CreateDatabase: major 1, minor 48, sub-minor 2.
            paintLineFactory.PopulateDatabase(_database, new MatchriteDatabaseConverterData
            {
                DelimiterSettings = new FormulaDisplaySettings { MajorTitle = "Ounces", MajorValue = "1", MajorSuffix = "Y", MinorTitle = "Shots", MinorValue = "48", SubMinorTitle = "Halves", SubMinorValue = "2" },
                CanSizesList = new List<ICanSize> { new CanSize("Quart", "QT", 32, 0), _gallon },
                DefaultCanSize = 1,
                MatchriteDatabaseColors = new List<MatchriteDatabaseConverterDataItem>(),
                ColorantValueList = new List<ColorantValue>
                {
                    new ColorantValue { ColorantId = "BLK", ARGB = "#000000" }, new ColorantValue { ColorantId = "RED", ARGB = "#502020" },
                    new ColorantValue { ColorantId = "YEL", ARGB = "#F0D020" }, new ColorantValue { ColorantId = "BLU", ARGB = "#2030C0" },
                },
                IFSFiles = new Dictionary<string, string> { { IfsFile, Ifs903.Text() } },
            }, true, false);

            // The part's own default settings (D65, CWF and A; traditional targets DE 1 and M2 100).
            _settings = (IGMFormulationSettings)Activator.CreateInstance(typeof(FormulatorFactory).Assembly.GetType("Formulation.FormulationSettings"), true);
            // The settings go in the second argument and the 703 settings are null, the reverse of
            // the 703 tests; the DAO factory is the one those tests build.
            _factory = new FormulatorFactory(Formulation703Tests.CreateDaoFactory(), _settings, null, new Form32Engine());
        }

        public void Dispose()
        {
            // The database lives on the server, not in the folder, so it is removed by name
            // through its own connection string before the folder goes.
            DatabaseUtility.RemoveDatabase(_database.SqlServerDatabaseName(), SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite));
            Directory.Delete(_folder, true);
        }

        private static IReflectanceSet Refls(double[] percent)
        {
            return new ReflectanceSet(percent, null);
        }

        private List<FormulationResult> Match(double[] target, IBaseSelection baseSelection)
        {
            // An empty use list and use name; the IFS file and both bases are passed explicitly.
            return _factory.GetFormulatorForDatabase(_database).Formulate(_database, Refls(target), new List<string>(), "", IfsFile, _gallon,
                baseSelection, new IlluminantSelection(EMatchriteIlluminant.Daylight, false), new List<IBase> { _white, _deep });
        }

        private List<FormulationResult> Correct(double[] mistint, double[] target)
        {
            // Correction fixes the WHITE base and passes no base list.
            return _factory.GetFormulatorForDatabase(_database).Correct(_database, Refls(mistint), Refls(target), new List<string>(), "", IfsFile, _gallon,
                new BaseSelection(_white), new IlluminantSelection(EMatchriteIlluminant.Daylight, false));
        }

        private static string[] Pigments(FormulationResult result)
        {
            // Pigment names only, in the order of the default can result.
            return result.GetDefaultCanResult().GetPigmentList().Select(p => p.PigmentName).ToArray();
        }

        [Fact]
        public void ColorMatchInTheChosenBaseFindsTheTargetsColorants()
        {
            var target = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.02));

            var results = Match(target, new BaseSelection(_white));

            var best = results[0];
            // This engine is judged by MatchRating rather than by DE1 as in the 703 tests.
            Assert.True(best.MatchRating < 0.5, "DE " + best.MatchRating);
            Assert.Equal("WHITE", best.GetDefaultCanResult().FormulaBase.Name);
            Assert.Equal(new[] { "RED", "YEL" }, Pigments(best));
            // 115.2 oz of base prefill is 97.1 % of the formula: 1.16 oz red and 2.31 oz yellow.
            var amounts = best.GetDefaultCanResult().GetPigmentList().Select(p => p.Amount).ToArray();
            Assert.InRange(amounts[0], 1.05, 1.25);
            Assert.InRange(amounts[1], 2.2, 2.45);
            Assert.Equal("#502020", ((PigmentQuantity)best.GetDefaultCanResult().GetPigmentList()[0]).ARGB);
        }

        [Fact]
        public void OutOfStockColorantIsLeftOutOfTheMatch()
        {
            // Writing FormulaDisplay.xml into the line's folder marks BLK out of stock before the
            // match runs.
            File.WriteAllText(Path.Combine(_folder, "FormulaDisplay.xml"),
                "<FormulaDisplay><AvailablePigments><Pigment ID=\"BLK\"><OutOfStock>true</OutOfStock></Pigment></AvailablePigments></FormulaDisplay>");
            // The grey is mixed with black, yet no result may contain BLK.
            var grey = Mix(Part(White, 1), Part(Black, 0.003));

            var results = Match(grey, new BaseSelection(_white));

            Assert.NotEmpty(results);
            Assert.DoesNotContain(results, r => Pigments(r).Contains("BLK"));
        }

        [Fact]
        public void TraditionalAutoBaseStopsAtTheFirstBaseUnderTheTarget()
        {
            // The settings instance belongs to the factory, so this change takes effect in the
            // next Match.
            _settings.BaseSelectionMethod = EBaseSelectionMethod.Traditional;
            var target = Mix(Part(Deep, 1), Part(Blue, 0.01));

            // No fixed base, so the method chooses between WHITE and DEEP from the base list.
            var results = Match(target, new BaseSelection { AutoBaseSelect = true });

            // WHITE comes first in the colorant file's order and gets under DE 1.
            Assert.Equal("WHITE", results[0].GetDefaultCanResult().FormulaBase.Name);
            // Traditional accepts WHITE once it gets under DE 1, even though the target was mixed
            // in DEEP.
            Assert.InRange(results[0].MatchRating, 0.0, 1.0);
        }

        [Fact]
        public void FullAutoBaseKeepsTheBestBase()
        {
            _settings.BaseSelectionMethod = EBaseSelectionMethod.Full;
            var target = Mix(Part(Deep, 1), Part(Blue, 0.01));

            var results = Match(target, new BaseSelection { AutoBaseSelect = true });

            // Full compares the bases and keeps DEEP, the base the target was mixed in, which
            // needs only BLU.
            Assert.Equal("DEEP", results[0].GetDefaultCanResult().FormulaBase.Name);
            Assert.Equal(new[] { "BLU" }, Pigments(results[0]));
        }

        [Fact]
        public void TargetNoBaseReachesEndsInFormulaCannotBeGenerated()
        {
            _settings.BaseSelectionMethod = EBaseSelectionMethod.Full;

            // Full selection still fails on the flat 99.5 % curve.
            var ex = Assert.Throws<FormulationException>(() => Match(Enumerable.Repeat(99.5, 31).ToArray(), new BaseSelection { AutoBaseSelect = true }));

            // The wording differs from the 703 engine's message for the same case.
            Assert.Equal("Formula cannot be generated", ex.Message);
        }

        [Fact]
        public void CorrectionOfAMistintAddsTheMissingColorant()
        {
            // About one DE short of yellow: a difference the too-close check must let through.
            var target = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.02));
            var mistint = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.019));

            var results = Correct(mistint, target);

            Assert.NotEmpty(results);
            Assert.Contains("YEL", Pigments(results[0]));
            // A tighter limit of 0.3 than the 703 correction's 1.
            Assert.True(results[0].MatchRating < 0.3, "DE " + results[0].MatchRating);
        }

        [Fact]
        public void CorrectionFromAKnownFormulaAddsWhatBringsItCloserToTheTarget()
        {
            // The mistint is its formula (115.2 oz of white prefill, red and yellow); the target has more yellow.
            var formula = new List<IPigmentQuantity> { new PigmentQuantity { PigmentName = "RED", Amount = 1.2 }, new PigmentQuantity { PigmentName = "YEL", Amount = 2.2 } };
            var mistint = Mix(Part(White, 115.2), Part(Red, 1.2), Part(Yellow, 2.2));
            var target = Mix(Part(White, 115.2), Part(Red, 1.2), Part(Yellow, 2.45));

            var results = _factory.GetFormulatorForDatabase(_database).CorrectFromFormula(_database, Refls(mistint), Refls(target), new List<string>(), "", IfsFile, _gallon,
                new BaseSelection(_white), new IlluminantSelection(EMatchriteIlluminant.Daylight, false), formula);

            var additions = results[0].GetDefaultCanResult().GetPigmentList();
            Assert.Contains("YEL", Pigments(results[0]));
            // Each colorant's total is its amount in the formula plus any addition; a colorant in
            // neither sums to 0.
            Func<PaintSpectra.Component, Tuple<PaintSpectra.Component, double>> total = c => Part(c, formula.Concat(additions).Where(p => p.PigmentName == c.Name).Sum(p => p.Amount));
            // Mixing white with those totals rebuilds the corrected paint, so its distance to the
            // target can be measured.
            var corrected = Mix(new[] { Part(White, 115.2) }.Concat(Colorants.Select(total)).ToArray());
            var colorLib = new ColorLib();
            double before = colorLib.CalculateDE(target, mistint, EIllumObs.D65_2), after = colorLib.CalculateDE(target, corrected, EIllumObs.D65_2);
            // Both distances are CIELAB delta E under D65/2, and the correction must cut it to
            // under a third.
            Assert.True(after < before / 3, string.Format("DE {0} before, {1} after", before, after));
        }

        [Fact]
        public void ColorsTooCloseEndInTheirMessage()
        {
            var target = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.02));
            // The same 0.0201 against 0.02 pair as in the 703 test.
            var mistint = Mix(Part(White, 1), Part(Red, 0.01), Part(Yellow, 0.0201));

            var ex = Assert.Throws<FormulationException>(() => Correct(mistint, target));

            // Only the message is checked here, and its wording differs from the 703 one.
            Assert.Equal("Correction Failed Colors too close", ex.Message);
        }

        [Fact]
        public void DelimitersComeFromThePaintLine()
        {
            // Expected: major 1, minor 48, sub-minor 2, the values set in the PopulateDatabase
            // delimiter settings.
            var delimiters = _factory.GetFormulatorForDatabase(_database).GetDelimitersForPaintDatabase(_database);

            Assert.Equal(new[] { 1f, 48f, 2f }, new[] { delimiters.MajorUnit, delimiters.MinorUnit, delimiters.SubMinorUnit });
        }
    }
}
