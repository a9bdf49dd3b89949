/*
 * Reads base barcodes from BaseBarcodes.xml, from barcode*.dat sets through PaintDatabaseDao703,
 * and from a CSV. The CSV is validated, written out as dat sets and read back, or built into
 * BaseBarcodes.xml with converted colours. Dat and CSV tests first write a 703 database with
 * PaintDatabase703Tests.Write703Database, whose can sizes give the indexes used in the lookups.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using SoldaTix.ProductNames;
using SoldaTix.Utility;
using WombatLegacy.BaseBarcode;
using WombatLegacy.Dao;
using Xunit;

namespace Tests.WombatLegacy
{
    public class BaseBarcodeTests
    {
        /// <summary>
        /// Six data rows, where the fifth repeats the first; the columns after "Can Size Name",
        /// Retail and Pro, become the UPC sets.
        /// </summary>
        private const string CsvText =
            "Product,Menu1,Menu2,Menu3,Menu4,Base ID,Base Name,Can Size Name,Retail,Pro\r\n" +
            "Int Flat,Interior,Flat,,,PASTEL,Pastel Base,Gallon,122,222\r\n" +
            "Int Flat,Interior,Flat,,,DEEP,Deep Base,Quart,111,211\r\n" +
            "Int Flat,Interior,Flat,,,DEEP,Deep Base,Gallon,112,212\r\n" +
            "Int Flat,Interior,Flat,,,PASTEL,Pastel Base,Quart,121,221\r\n" +
            "Int Flat,Interior,Flat,,,PASTEL,Pastel Base,Gallon,122,222\r\n" +
            "Ext Flat,Exterior,Flat,,,DEEP,Ext Deep,Gallon,132,232\r\n";

        /// <summary>
        /// The dat writer needs the loaded 703 paint database, so the files are written before
        /// LoadDatabase reads the folder.
        /// </summary>
        private static IPaintDatabase Load703(TempFolder folder)
        {
            PaintDatabase703Tests.Write703Database(folder);
            return new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory()).LoadDatabase(folder.Path);
        }

        [Fact]
        public void BaseBarcodesXmlIsReadThroughTheFactory()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.Write("BaseBarcodes.xml",
                    "<Bases><BaseSelect UseType=\"Interior\" Sheen=\"Flat\" Product=\"Latex\" Base=\"Deep\">" +
                    "<Barcode Cansize=\"0\">0001</Barcode><Barcode Cansize=\"1\">0002</Barcode></BaseSelect></Bases>");

                var reader = new BaseBarcodeReaderFactory().CreateXMLBaseBarCodeReader(file);

                // Index 1 gives "0002"; index 5, an unmatched selection or an empty selection list
                // each give "".
                Assert.Equal("0002", reader.GetBarcodeFor(new List<string> { "Interior", "Flat", "Latex" }, "Deep", 1));
                Assert.Equal("", reader.GetBarcodeFor(new List<string> { "Interior", "Flat", "Latex" }, "Deep", 5));
                Assert.Equal("", reader.GetBarcodeFor(new List<string> { "Exterior", "Flat", "Latex" }, "Deep", 0));
                Assert.Equal("", reader.GetBarcodeFor(new List<string>(), "Deep", 0));
                // GetBarcodes returns each Barcode element in document order, with CanSizeIndex
                // kept as the attribute's string.
                var all = reader.GetBarcodes().ToList();
                Assert.Equal(2, all.Count);
                Assert.Equal("0001", all[0].Barcode);
                Assert.Equal("0", all[0].CanSizeIndex);
            }
        }

        [Fact]
        public void BarcodeDatSetsAreReadThroughThe703Dao()
        {
            using (var folder = new TempFolder())
            {
                PaintDatabase703Tests.Write703Database(folder);
                // barcode.dat holds set Retail and barcode1.dat holds set Pro; each BASE line
                // lists one barcode per can index, and "n/a" yields "".
                folder.Write("barcode.dat", "[UPCSet]\r\nName=Retail\r\n[ABC.XC]\r\nPL=Int\r\nBASE=DEEP,111,112\r\nBASE=PASTEL,n/a,122\r\n[DEF.XC]\r\nPL=Ext\r\nBASE=DEEP,n/a,132\r\n");
                folder.Write("barcode1.dat", "[UPCSet]\r\nName=Pro\r\n[ABC.XC]\r\nPL=Int\r\nBASE=DEEP,211,212\r\n");
                var database = new Database("Demo 703", folder.Path, "703-1234", "3");
                var dao = new PaintDatabaseDao703(new BaseBarcodeReaderFactory(),
                    new PaintDatabaseFactory(new CanSizeIniFactory(), new BaseTblFactory()), new FileUtils(),
                    new ProductNameFactory(null), new StringCollection());

                Assert.True(dao.HasBarCodes(database));
                // Choosing "Pro" reads barcode1.dat, whose DEEP line gives 212 at index 1.
                var reader = dao.GetBaseBarcodeReader(database, "Pro");
                var interiorFlat = new List<string> { "Interior", "Flat" };
                Assert.Equal("212", reader.GetBarcodeFor(interiorFlat, "DEEP", 1));

                // After reloading Retail: DEEP index 0 gives 111, PASTEL index 0 is "n/a" so "",
                // and the Exterior line comes from the second section, 132.
                reader.ReloadReaderForSelectedBarcode("Retail");
                Assert.Equal("111", reader.GetBarcodeFor(interiorFlat, "DEEP", 0));
                Assert.Equal("", reader.GetBarcodeFor(interiorFlat, "PASTEL", 0));
                Assert.Equal("132", reader.GetBarcodeFor(new List<string> { "Exterior", "Flat" }, "DEEP", 1));
                Assert.Equal(new[] { "Pro", "Retail" }, reader.GetBarcodeSetNamesForPaintLine(database).OrderBy(n => n).ToArray());
                // The default set is the one in barcode.dat.
                Assert.Equal("Retail", reader.GetDefaultBarcodeSetName(database));

                // An unknown set falls back to barcode.dat.
                reader.ReloadReaderForSelectedBarcode("Unknown");
                Assert.Equal("112", reader.GetBarcodeFor(interiorFlat, "DEEP", 1));
            }
        }

        [Fact]
        public void BarcodesCsvIsValidatedAndWrittenAsDatSetsThatReadBack()
        {
            using (var folder = new TempFolder())
            {
                var paintDatabase = Load703(folder);
                var logger = new ListLogger();
                var data = new BaseBarcodeCsvReader(folder.Write("Barcodes.csv", CsvText), logger).BarcodeData;
                Assert.Equal(6, data.Count);
                // UPC keys follow the header order.
                Assert.Equal(new[] { "Retail", "Pro" }, data[0].UPC.Keys.ToArray());

                // Validate(false) drops the repeated PASTEL Gallon row, taking 6 rows to 5, and
                // logs one warning instead of throwing.
                BaseBarcodeCsvValidation.Create(data, new[] { "Quart", "Gallon" }, logger).Validate(false);
                Assert.Equal(5, data.Count);
                Assert.Single(logger.Warnings);

                // One dat is written per UPC set; the asserts expect Retail in barcode.dat and Pro
                // in barcode2.dat.
                BaseBarcodeDatWriter.CreateBarcodeDats(data, paintDatabase, folder.Path);

                Assert.Equal("Retail", BaseBarcodeDatReader.ParseUPCSetName(folder.File_("barcode.dat")));
                Assert.Equal("Pro", BaseBarcodeDatReader.ParseUPCSetName(folder.File_("barcode2.dat")));
                var database = new Database("Demo 703", folder.Path, "703-1234", "3");
                var reader = new BaseBarcodeDatReader(paintDatabase, database, "Pro");
                var interiorFlat = new List<string> { "Interior", "Flat" };
                // Pro column: DEEP Quart 211 at index 0 and PASTEL Gallon 222 at index 1; Ext Flat
                // has only a Gallon row, so index 0 is "" and index 1 is 232.
                Assert.Equal("211", reader.GetBarcodeFor(interiorFlat, "DEEP", 0));
                Assert.Equal("222", reader.GetBarcodeFor(interiorFlat, "PASTEL", 1));
                Assert.Equal("", reader.GetBarcodeFor(new List<string> { "Exterior", "Flat" }, "DEEP", 0));
                Assert.Equal("232", reader.GetBarcodeFor(new List<string> { "Exterior", "Flat" }, "DEEP", 1));
            }
        }

        [Fact]
        public void BarcodesCsvErrors()
        {
            using (var folder = new TempFolder())
            {
                var logger = new ListLogger();
                var badHeader = folder.Write("bad.csv", "Name,Menu1,Menu2,Menu3,Menu4,Base ID,Base Name,Can Size Name,Retail\r\nA,B,C,,,D,E,Quart,1\r\n");
                // A header whose first column is not "Product" is refused.
                Assert.Throws<BaseBarcodeException>(() => new BaseBarcodeCsvReader(badHeader, logger));

                var shortLine = folder.Write("short.csv", "Product,Menu1,Menu2,Menu3,Menu4,Base ID,Base Name,Can Size Name,Retail\r\nA,B,C,,,D,E,Quart\r\n");
                // A data line with fewer fields than the header is refused.
                Assert.Throws<BaseBarcodeException>(() => new BaseBarcodeCsvReader(shortLine, logger));

                var data = new BaseBarcodeCsvReader(folder.Write("ok.csv", CsvText), logger).BarcodeData;
                var validation = BaseBarcodeCsvValidation.Create(data, new[] { "Quart", "Gallon", "5 Gallon" }, logger);
                // Validate(true) throws instead of warning; the listed "5 Gallon" has no barcode,
                // and the message names base PASTEL.
                var error = Assert.Throws<BaseBarcodeException>(() => validation.Validate(true));
                Assert.Contains("'PASTEL' for can size '5 Gallon'", error.Message);
            }
        }

        [Fact]
        public void BaseBarcodesXmlIsBuiltFromConvertedColorsAndTheCsv()
        {
            using (var folder = new TempFolder())
            {
                var data = new BaseBarcodeCsvReader(folder.Write("Barcodes.csv", CsvText), new ListLogger()).BarcodeData;
                var converterData = new MatchriteDatabaseConverterData
                {
                    BaseBarcodeCsvData = data,
                    CanNameVolumeList = new List<CanNameVolume> { new CanNameVolume("Quart", 32), new CanNameVolume("Gallon", 128) },
                };
                // Pastel is given mask 2 and Deep mask 0; the lookups below depend on these masks.
                converterData.MatchriteDatabaseColors.Add(new MatchriteDatabaseConverterDataItem
                {
                    CanSizeBitMask = 2,
                    FormulaColorItem = new FormulaColorItem { Option1Value = "Interior Flat", BaseDisplayName = "Pastel Base" }
                });
                converterData.MatchriteDatabaseColors.Add(new MatchriteDatabaseConverterDataItem
                {
                    CanSizeBitMask = 0,
                    FormulaColorItem = new FormulaColorItem { Option1Value = "Interior Flat", BaseDisplayName = "Deep Base" }
                });

                new BaseBarcodeXMLBuilder(new BaseBarcodeWriter()).CreateBaseBarcodeXML(converterData, folder.Path);

                var reader = new BaseBarcodeReaderFactory().CreateXMLBaseBarCodeReader(folder.File_("BaseBarcodes.xml"));
                var selections = new List<string> { "Interior Flat", null, null };
                // Expected values are the Retail column: Pastel with mask 2 yields only index 1,
                // 122, and index 0 is "" although the CSV has 121 for Pastel Quart; Deep with mask
                // 0 yields both 111 and 112.
                Assert.Equal("122", reader.GetBarcodeFor(selections, "Pastel Base", 1));
                Assert.Equal("", reader.GetBarcodeFor(selections, "Pastel Base", 0));
                Assert.Equal("111", reader.GetBarcodeFor(selections, "Deep Base", 0));
                Assert.Equal("112", reader.GetBarcodeFor(selections, "Deep Base", 1));
            }
        }
    }
}
