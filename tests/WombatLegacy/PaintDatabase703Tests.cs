/*
 * Builds a 703-style database folder and checks what PaintDatabaseDao703 and PaintDatabaseFactory
 * make of it. The checks cover option categories, colorant-file lookups, can sizes, bases with
 * display names, unit delimiters, sheen selection and barcode support. Write703Database writes
 * NAME.DAT and OPTIONS.DAT, and the first test adds BASE_TBL.DAT and MenuSpecialData.xml. The
 * second test uses the OPTIONS2.DAT form instead and checks which missing files stop loading.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatLegacy.BaseBarcode;
using WombatLegacy.Dao;
using Xunit;

namespace Tests.WombatLegacy
{
    public class PaintDatabase703Tests
    {
        /// <summary>
        /// A 703 database folder: two categories (Use, Sheen), colorant file ABC.XC for
        /// Interior/Flat and Interior/Gloss, DEF.XC for Exterior/Flat; ABC.XC has bases DEEP and
        /// PASTEL in quart and gallon, DEF.XC base DEEP in the gallon only.
        /// </summary>
        internal static string Write703Database(TempFolder folder)
        {
            // "shot size=48" is the source of the minor unit 48 that GetDelimiters returns.
            folder.Write("NAME.DAT", "703-1234\r\n3\r\nDemo 703\r\nshot size=48\r\nhalf shots=0\r\n");
            // After the header line and the category count, each category line lists its options
            // with short codes. The lines "00", "01" and "10" pick a colorant file for
            // Interior/Flat, Interior/Gloss and Exterior/Flat, one digit per category in category
            // order. The last two lines list each colorant file's bases.
            folder.Write("OPTIONS.DAT", string.Join("\r\n",
                "01/28/17 demo",
                "2",
                "0,2,1,01/28/17,Use,Interior,INT,Exterior,EXT",
                "1,2,1,01/28/17,Sheen,Flat,FL,Gloss,GL",
                "00,ABC.XC",
                "01,ABC.XC",
                "10,DEF.XC",
                "ABC.XC,11,0,DEEP,PASTEL",
                "DEF.XC,01,0,DEEP") + "\r\n");
            return folder.Path;
        }

        [Fact]
        public void A703FolderIsLoadedAndQueriedThroughTheDao()
        {
            using (var folder = new TempFolder())
            {
                Write703Database(folder);
                // Each BASE= line gives one base with a display name per can, quart then gallon.
                // "n/a" marks a can the base has no name for, so PASTEL drops out of the quart
                // list.
                folder.Write("BASE_TBL.DAT", "[ABC.XC]\r\nBASE=DEEP,Deep Base Qt,Deep Base Gal\r\nBASE=PASTEL,n/a,Pastel Gal\r\n[DEF.XC]\r\nBASE=DEEP,n/a,Ext Deep\r\n");
                // Sheen limits exist for Interior only: Flat up to 10, Gloss up to 100.
                folder.Write("MenuSpecialData.xml", "<MenuSpecialData><Gloss Selection=\"Interior\"><Sheen Name=\"Flat\" MaxGloss=\"10\" /><Sheen Name=\"Gloss\" MaxGloss=\"100\" /></Gloss></MenuSpecialData>");
                var database = new Database("Demo 703", folder.Path, "703-1234", "3");
                var dao = new PaintDatabaseDao703(new BaseBarcodeReaderFactory(),
                    new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory()), new FileUtils(),
                    new ProductNameFactory(null), new StringCollection());

                var categories = dao.GetOptionCategoriesForDatabase(database);
                // Categories keep file order, and Sheen comes back typed as BaseType.
                Assert.Equal(new[] { "Use", "Sheen" }, categories.Select(c => c.Name).ToArray());
                Assert.Equal(ECategoryType.BaseType, categories[1].Type);
                Assert.Equal("ABC.XC", dao.GetColorantFileFor(database, new List<string> { "Interior", "Gloss" }));
                Assert.Equal("DEF.XC", dao.GetColorantFileFor(database, new List<string> { "Exterior", "Flat" }));

                var cans = dao.GetCanSizesFor(database);
                Assert.Equal(new[] { "Quart", "Gallon" }, cans.Select(c => c.Name).ToArray());
                var quartBases = dao.GetBasesFor(database, new List<string> { "Interior", "Flat" }, cans[0]);
                Assert.Equal(new[] { "Deep Base Qt" }, quartBases.Select(b => b.DisplayName).ToArray());
                var exteriorGallon = dao.GetBasesFor(database, new List<string> { "Exterior", "Flat" }, cans[1]);
                Assert.Equal(new[] { "Ext Deep" }, exteriorGallon.Select(b => b.DisplayName).ToArray());

                var delimiters = dao.GetDelimiters(database);
                Assert.Equal(48f, delimiters.MinorUnit);

                Assert.True(dao.IsGlossDataAvailableFor(database, new List<string> { "Interior" }));
                Assert.False(dao.IsGlossDataAvailableFor(database, new List<string> { "Exterior" }));
                // A gloss of 4.5 falls within Flat's 10, while 80 is over it and within Gloss's
                // 100.
                Assert.Equal("Flat", dao.GetSheenSelectionFor(database, new List<string> { "Interior" }, 4.5));
                Assert.Equal("Gloss", dao.GetSheenSelectionFor(database, new List<string> { "Interior" }, 80));

                Assert.False(dao.HasBarCodes(database));
                // With no barcode data the dao gives a NullBaseBarcodeReader instance.
                Assert.IsType<NullBaseBarcodeReader>(dao.GetBaseBarcodeReader(database, "Default"));
            }
        }

        [Fact]
        public void Options2DatAndMissingFiles()
        {
            using (var folder = new TempFolder())
            {
                var factory = new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory());
                folder.Write("NAME.DAT", "703-2\r\n1\r\nDemo\r\n");
                // NAME.DAT alone is not enough: with no options file, loading throws
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => factory.LoadDatabase(folder.Path));

                // OPTIONS2.DAT holds one category with its options inline, and the selection code
                // "1" picks the second option, Beta.
                folder.Write("OPTIONS2.DAT", string.Join("\r\n",
                    "01/28/17 demo", "1", "PL,1,Alpha,Beta", "1,ABC.XC", "ABC.XC,001,0,WHITE") + "\r\n");
                var paintDatabase = factory.LoadDatabase(folder.Path);

                var productLine = paintDatabase.GetOptionCategories().Single();
                Assert.Equal(ECategoryType.ProductLine, productLine.Type);
                Assert.Equal(new[] { "Alpha", "Beta" }, productLine.Options.Select(o => o.Name).ToArray());
                Assert.Equal("ABC.XC", paintDatabase.GetColorantFileForCategorySelections(new List<string> { "Beta" }));
                // The database's cans come out as a single "5 Gallon", and WHITE is its only base.
                Assert.Equal(new[] { "5 Gallon" }, paintDatabase.GetAllCanSizes().Select(c => c.Name).ToArray());
                Assert.Equal("WHITE", paintDatabase.GetAllBases().Single().Name);

                // A folder that does not exist also throws FileNotFoundException, unlike NameDat's
                // ArgumentException.
                Assert.Throws<FileNotFoundException>(() => factory.LoadDatabase(Path.Combine(folder.Path, "none")));
            }
        }
    }
}
