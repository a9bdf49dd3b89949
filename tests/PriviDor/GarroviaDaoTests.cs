/*
 * Tests the DAOs over a fresh temporary data directory per test. InstalledDatabasesDao classifies
 * each subfolder by its name.dat. The book DAO writes a formula book from converter data and
 * Delimiters. The tests then read back colours, formulas, can conversions, menus, can sizes and
 * search results through the same DAO. A fandeck is also written and loaded again. Dispose deletes
 * the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.Fandeck;
using SoldaTix.Linking;
using SoldaTix.Utility;
using WombatLegacy.Formulation;
using Tests.WombatLegacy;
using Xunit;

namespace Tests.PriviDor
{
    /// <summary>
    /// The Garrovia DAO over a data directory laid out by each test: installed databases, a formula
    /// book written from converter data and read back, the colour search and a fandeck.
    /// </summary>
    public class GarroviaDaoTests : IDisposable
    {
        /// <summary>
        /// This part number identifies the book from CreateBook, and the error test reuses it.
        /// </summary>
        private const string BookPart = "705-100";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "privi-" + Guid.NewGuid().ToString("N"));
        private readonly InstalledDatabasesDao _installed;
        private readonly GarroviaDao _garroviaDao;
        private readonly FormulaBookDaoGarrovia _bookDao;

        public GarroviaDaoTests()
        {
            Directory.CreateDirectory(_data);
            _installed = new InstalledDatabasesDao(_data);
            _garroviaDao = new GarroviaDao(new Linker(), _installed);
            // The book DAO shares _installed, so the books it writes are found by part number.
            _bookDao = new FormulaBookDaoGarrovia(_garroviaDao, null, _installed);
        }

        public void Dispose()
        {
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// When nameDat is null, the folder is left without name.dat.
        /// </summary>
        private string Folder(string name, string nameDat)
        {
            var dir = Path.Combine(_data, name);
            Directory.CreateDirectory(dir);
            if (nameDat != null)
            {
                File.WriteAllText(Path.Combine(dir, "name.dat"), nameDat);
            }
            return dir;
        }

        [Fact]
        public void InstalledDatabasesAreListedByKindFromTheirNameDat()
        {
            // A name.dat holds the part number, version and name lines. These part numbers yield a
            // formula book, a fandeck, a paint line and a colour matching database, as asserted
            // below.
            Folder("a", "705-001\n1.0\nBook One\n");
            Folder("b", "706-002\n2.0\nDeck\n");
            Folder("c", "903-003\n1.0\nLine\n");
            Folder("d", "CF803A\n1.0\nPaint\n");
            Folder("e", null);

            // Single() requires exactly one formula book among the five folders.
            var book = _installed.GetFormulaBookDatabases().Single();
            Assert.Equal(new[] { "Book One", Path.Combine(_data, "a"), "705-001", "1.0" }, new[] { book.Name, book.Path, book.Part, book.Version });
            Assert.Equal(EDatabaseType.FormulaBook, book.Type);
            Assert.Equal("Deck", _installed.GetFandeckDatabaseForPartNumber("706-002").Name);
            Assert.Equal("Line", _installed.GetPaintLineDatabases().Single().Name);
            Assert.IsType<Database803>(_installed.GetColorMatchingDatabases().Single());
            Assert.True(_installed.HasPaintDatabaseForPartNumber("CF803A"));
            // Asking for a part of another kind returns null and does not throw.
            Assert.Null(_installed.GetFormulaBookDatabaseForPartNumber("706-002"));
            // A database folder without its name.dat is installed but unusable.
            Assert.Throws<FileLoadException>(() => _installed.GetPaintDatabaseForPartNumber("e"));
        }

        private IDatabase CreateBook()
        {
            var dir = Path.Combine(_data, "book");
            var data = new MatchriteDatabaseConverterData { MinorUnit = 32, SubMinorUnit = 2 };
            data.CanNameVolumeList.Add(new CanNameVolume("Quart", 32));
            data.CanNameVolumeList.Add(new CanNameVolume("Gallon", 128));
            // Amounts are given as major ounces and 32nds: KX 1 + 4/32 = 1.125 oz and B 0 + 16/32
            // = 0.5 oz, as the read-back asserts check.
            data.MatchriteDatabaseColors.Add(Item("Red", "R1", "Interior", "Flat", "Quart", "Deep", "3", 0, Pigment("KX", 1, 4), Pigment("B", 0, 16)));
            // Can mask 0x02 is read back as MisFlags 2.
            data.MatchriteDatabaseColors.Add(Item("Red", "R1", "Exterior", null, "Gallon", "Pastel", "0", 0x02, Pigment("KX", 2, 0)));
            data.MatchriteDatabaseColors.Add(Item("Blue", "B2", "Interior", "Flat", "Quart", "Deep", "0", 0, Pigment("L", 0, 8)));
            // The units are ounces (1), 32nds (32) and halves (2). dir is the output folder, and
            // BookPart with version 1.0 identifies the book.
            var delimiters = new Delimiters(new DelimiterUnit("Ounces", 1, "", "Y"), new DelimiterUnit("32nds", 32, "", ""),
                                            new DelimiterUnit("Half", 2, "", ""), null, dir, "", BookPart, "1.0");

            _bookDao.CreateFormulaBook("Test Book", data, delimiters, new ListLogger(), true, true);

            // The book's amounts are read with the units of the NAME.DAT that NameDatBuilder wrote,
            // and its menus are named in ProductNames.xml.
            File.AppendAllText(Path.Combine(dir, "NAME.DAT"), "major title=Ounces\nmajor unit=1\nminor title=32nds\nminor unit=32\nsub-minor title=Half\nsub-minor unit=2\n");
            File.WriteAllText(Path.Combine(dir, "ProductNames.xml"),
                "<ProductNames><ProductName Name=\"Interior Flat\"><Option ID=\"1\">Interior</Option><Option ID=\"2\">Flat</Option></ProductName>" +
                "<ProductName Name=\"Exterior\"><Option ID=\"1\">Exterior</Option></ProductName></ProductNames>");
            // Message ID 3 matches the "3" given to the first Red item.
            File.WriteAllText(Path.Combine(dir, "CustomMessage.xml"), "<Messages><Message ID=\"3\">Stir well</Message></Messages>");
            // The lookup relies on the name.dat written into dir.
            return _installed.GetFormulaBookDatabaseForPartNumber(BookPart);
        }

        private static MatchriteDatabaseConverterDataItem Item(string name, string number, string option1, string option2, string can,
                                                               string baseName, string message, int canMask, params IPigmentQuantity[] pigments)
        {
            return new MatchriteDatabaseConverterDataItem
            {
                CanSizeBitMask = canMask,
                FormulaColorItem = new FormulaColorItem
                {
                    ColorCollectionItem = new ColorCollectionItem { Name = name, Number = number },
                    Option1Value = option1, Option2Value = option2, CanSize = can, BaseDisplayName = baseName,
                    PopupMessage = message, PigmentQuantityList = pigments.ToList()
                }
            };
        }

        private static IPigmentQuantity Pigment(string name, float major, float minor)
        {
            // Only the major and minor amounts are set; the volumes test sets Amount directly.
            return new PigmentQuantity { PigmentName = name, MajorAmount = major, MinorAmount = minor };
        }

        [Fact]
        public void FormulaBookWrittenFromConverterDataReadsBack()
        {
            var book = CreateBook();
            Assert.Equal("Test Book", book.Name);

            // Colours come back in the converter's order.
            Assert.Equal(new[] { "Red", "Blue" }, _bookDao.GetColorsItemsForFormulaBook(book).Select(c => c.Name).ToArray());

            // The lower-case name and number still find Red R1. false asks for no can conversions.
            var formulas = _bookDao.GetFormulasForFormulaBookColorAndNumber(book, "red", "r1", false);
            Assert.Equal(2, formulas.Count);
            var interior = formulas.Single(f => f.Option1 == "Interior");
            Assert.Equal(new[] { "Flat", null }, new[] { interior.Option2, interior.Option3 });
            Assert.Equal("Quart", interior.CanSize.Name);
            Assert.Equal("Deep", interior.BaseName);
            Assert.Equal(new[] { "KX", "B" }, interior.PigmentQuantities.Select(p => p.PigmentName).ToArray());
            Assert.Equal(1.125, interior.PigmentQuantities[0].Amount, 6);
            Assert.Equal(0.5, interior.PigmentQuantities[1].Amount, 6);
            Assert.Equal("Stir well", _bookDao.GetFormulaMessage(BookPart, interior.MessageID));
            // The exterior formula is stored for the gallon and allowed only there.
            var exterior = formulas.Single(f => f.Option1 == "Exterior");
            Assert.Equal(new object[] { "Gallon", (short)2, "Pastel" }, new object[] { exterior.CanSize.Name, exterior.MisFlags, exterior.BaseName });

            // With conversions, the exterior formula stays in its one can; the interior one is
            // scaled into the other cans.
            var all = _bookDao.GetFormulasForFormulaBookColorAndNumber(book, "Red", "R1");
            Assert.Single(all, f => f.Option1 == "Exterior");
            // Converting from the 32 oz quart to the 128 oz gallon multiplies by 4: 1.125 × 4 =
            // 4.5.
            Assert.Equal(4.5, all.Single(f => f.Option1 == "Interior" && f.CanSize.Name == "Gallon").PigmentQuantities[0].Amount, 6);

            // "Interior Flat" resolves through ProductNames.xml to the options Interior and Flat.
            var gallon = _bookDao.GetFormulaFor(BookPart, "Red", "R1", "Interior Flat", "Gallon");
            Assert.Equal("Gallon", gallon.CanSize.Name);
            // B follows the same rule: 0.5 × 4 = 2.0.
            Assert.Equal(new[] { 4.5, 2.0 }, gallon.PigmentQuantities.Select(p => Math.Round(p.Amount, 6)).ToArray());
            Assert.Null(_bookDao.GetFormulaFor(BookPart, "Red", "R1", "Interior Flat", "Drum"));

            var menus = _bookDao.GetMenuSelectionsForDatabase(book);
            Assert.Equal(new[] { "Interior/Flat/", "Exterior//" }, menus.Select(m => m.Option1 + "/" + m.Option2 + "/" + m.Option3).ToArray());
            var menuBases = _bookDao.GetMenuAndBaseSelectionsForDatabase(book);
            Assert.Equal(new[] { "Interior/Flat/Deep", "Exterior//Pastel" },
                         menuBases.Select(m => m.Option1 + "/" + m.Option2 + "/" + m.OptionBase.Name).ToArray());

            var cans = _bookDao.GetCanSizesForFormulaBook(BookPart);
            // The DAO returns ten can sizes, not just the two declared in the converter data.
            Assert.Equal(10, cans.Count);
            Assert.Equal("1/2 Pint", cans.First().Name);
            // The unknown product "Primer" gives an empty list.
            Assert.Empty(_bookDao.GetCanSizesForFormulaBook(book, "Primer"));
            Assert.Equal(new[] { "Interior", "Flat" }, _bookDao.GetSelectionsForProductName(book, "Interior Flat").ToArray());
            Assert.Equal("Exterior", _bookDao.GetProductNameForSelections(book, new List<string> { "Exterior" }));
            Assert.Equal(32, _bookDao.GetDelimiters(book).MinorUnit);

            // The bulk read hands out every colour with all its formulas.
            IDictionary<IColorItem, IList<Formula>> byColor;
            int total;
            var colors = _bookDao.GetColorsItemsFormulasForFormulaBook(book, out byColor, out total);
            // There are three formulas in total: two for Red (colors[0]) and one for Blue.
            Assert.Equal(3, total);
            Assert.Equal(2, byColor[colors[0]].Count);
        }

        [Fact]
        public void VolumesAreSplitIntoPartsAndFormulasWithNothingLeftAreSkipped()
        {
            var dir = Path.Combine(_data, "volumes");
            var data = new MatchriteDatabaseConverterData();
            data.CanNameVolumeList.Add(new CanNameVolume("Quart", 32));
            // Amounts here are given as plain ounces, and B has zero.
            data.MatchriteDatabaseColors.Add(Item("Green", "G1", "Interior", null, "Quart", "Deep", "0", 0,
                new PigmentQuantity { PigmentName = "KX", Amount = 1.125 }, new PigmentQuantity { PigmentName = "B", Amount = 0 }));
            data.MatchriteDatabaseColors.Add(Item("Grey", "G2", "Interior", null, "Quart", "Deep", "0", 0,
                new PigmentQuantity { PigmentName = "KX", Amount = 0.001 }));
            var delimiters = new Delimiters(new DelimiterUnit("Ounces", 1, "", "Y"), new DelimiterUnit("32nds", 32, "", ""),
                                            new DelimiterUnit("Half", 2, "", ""), null, dir, "", "705-300", "1.0");
            var logger = new ListLogger();

            // The last argument is false here, unlike CreateBook.
            _bookDao.CreateFormulaBook("Volumes", data, delimiters, logger, true, false);
            // This name.dat supplies the part number, version and name that make the folder
            // findable, plus the units the amounts are read with.
            File.WriteAllText(Path.Combine(dir, "NAME.DAT"), "705-300\n1.0\nVolumes\nmajor unit=1\nminor unit=32\nsub-minor unit=2\n");
            var book = _installed.GetFormulaBookDatabaseForPartNumber("705-300");

            // Grey's 0.001 oz is below the smallest step of 1/64 oz, so nothing is left and Grey
            // is skipped.
            Assert.Equal(new[] { "Green" }, _bookDao.GetColorsItemsForFormulaBook(book).Select(c => c.Name).ToArray());
            var kx = _bookDao.GetFormulasForFormulaBookColorAndNumber(book, "Green", "G1", false).Single().PigmentQuantities.Single();
            // 1.125 oz splits into 1 ounce, 4/32 and 0 halves. The zero-amount B is not stored, so
            // KX is the only pigment.
            Assert.Equal(new[] { 1f, 4f, 0f }, new[] { kx.MajorAmount, kx.MinorAmount, kx.SubMinorAmount });
            Assert.Equal(2, logger.Warnings.Count);

            // A fourth menu option cannot be stored.
            data.MatchriteDatabaseColors[0].FormulaColorItem.Option4Value = "Extra";
            // The same data with one extra option makes the write throw.
            Assert.Throws<ApplicationException>(() => _bookDao.CreateFormulaBook("Volumes", data, delimiters, logger, true, false));
        }

        [Fact]
        public void ColourSearchFiltersByNameOrNumberAndProduct()
        {
            // The returned database is not needed, since the search goes by part number.
            CreateBook();

            // The partial name "BLU" finds Blue.
            var blue = _bookDao.GetFormulaDesignatorsForFormulaBook(BookPart, "BLU", "Interior Flat", null, null);
            Assert.Equal("B2", blue.Single().Number);
            // "b2" matches Blue by number, but Blue has no Exterior formula.
            Assert.Empty(_bookDao.GetFormulaDesignatorsForFormulaBook(BookPart, "b2", "Exterior", null, null));
            // Without a product, every formula of a matching colour is a designator.
            var red = _bookDao.GetFormulaDesignatorsForFormulaBook(BookPart, "r1", "", null, null);
            Assert.Equal(new[] { "Interior Flat", "Exterior" }, red.Select(d => d.ProductLine).ToArray());
            // The exterior formula is shown in the smallest can it allows.
            Assert.Equal("Gallon", red[1].CanSize.Name);
        }

        [Fact]
        public void UnknownPartOrEmptyFolderGivesTheCodesError()
        {
            // This folder registers the book part with an empty product list and no formula data.
            var folder = Folder("empty", BookPart + "\n1.0\nNo Book\n");
            File.WriteAllText(Path.Combine(folder, "ProductNames.xml"), "<ProductNames/>");
            var empty = _installed.GetFormulaBookDatabaseForPartNumber(BookPart);

            // The DAO's exception carries a nonzero error number.
            var error = Assert.Throws<GarroviaDbException>(() => _bookDao.GetFormulasForFormulaBookColorAndNumber(empty, "Red", "R1"));
            Assert.NotEqual(0, error.ErrorNumber);
            Assert.Empty(_bookDao.GetFormulaDesignatorsForFormulaBook(BookPart, "", "", null, null));
            // The unknown part "999" throws.
            Assert.ThrowsAny<Exception>(() => _bookDao.GetFormulaFor("999", "Red", "R1", "Interior Flat", "Quart"));
        }

        [Fact]
        public void FandeckColoursAddedAreLoadedBack()
        {
            var dir = Folder("deck", "706-200\n1.0\nDeck\n");
            // Colour i gets index i, 0/45 reflectances of 0.1·i, and 0.2 and 0.3 in the other two
            // sets. C2's 0/45 value is therefore 0.2, and its third set holds 0.3.
            var colors = Enumerable.Range(0, 3).Select(i => new FandeckColor("C" + i, "N" + i, i, EGeometry.Zero45,
                Refls(0.1f * i), Refls(0.2f), Refls(0.3f))).ToList();
            var reporter = new Reporter();

            // The fandeck is created in the folder before colours are added to it.
            _garroviaDao.CreateGarroviaFandeck(dir);
            _garroviaDao.AddGarroviaFandeckColors(dir, colors, reporter);
            var loaded = _garroviaDao.LoadFandeckColors(new ColorFactory(), _installed.GetFandeckDatabaseForPartNumber("706-200"),
                                                        null, null, "", "", "");

            // Progress is incremented once per colour.
            Assert.Equal(3, reporter.Count);
            Assert.Equal(new[] { "C0", "C1", "C2" }, loaded.Select(c => c.Name).ToArray());
            Assert.Equal(new[] { 0, 1, 2 }, loaded.Select(c => c.Index).ToArray());
            Assert.Equal(EGeometry.Zero45, loaded[2].NativeGeometry);
            Assert.Equal(0.2, loaded[2].GetReflectances16(EGeometry.Zero45)[15], 6);
            Assert.Equal(0.3, loaded[2].GetReflectances16(EGeometry.ColorgenSphere)[0], 6);
            // Loading is only for fandecks.
            Assert.Throws<ApplicationException>(() => _garroviaDao.LoadFandeckColors(new ColorFactory(), new Database("x", dir, "705-1", "1", EDatabaseType.FormulaBook),
                                                                                      null, null, "", "", ""));
        }

        private static float[] Refls(float value)
        {
            return Enumerable.Repeat(value, 16).ToArray();
        }

        private class Reporter : IProgressReporter
        {
            public int Count;
            public void IncrementProgress() { Count++; }
        }

        private class ColorFactory : IFandeckColorFactory
        {
            public FandeckColor CreateFandeckColor(string name, string number, int index, EGeometry nativeGeometry, float[] refls045, float[] reflsSphereIncluded, float[] reflsColorgen)
            {
                // The arguments are passed unchanged to the FandeckColor constructor.
                return new FandeckColor(name, number, index, nativeGeometry, refls045, reflsSphereIncluded, reflsColorgen);
            }
        }
    }
}
