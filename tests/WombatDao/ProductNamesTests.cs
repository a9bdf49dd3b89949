/*
 * Writes an options.xml describing a paint database as a Use menu with a Product Line submenu
 * ending in Can Size. It then checks that a ProductNames.xml is generated from that file and read
 * back through IProductNames and through the Paint803 IO. The class is outside the SqlServer
 * collection, and all files live in a temp folder that Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using SoldaTix;
using SoldaTix.ProductNames;
using WombatDao.MatchRite;
using WombatDao.ProductNames;
using Xunit;

namespace Tests.WombatDao
{
    public class ProductNamesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wombatdao-names-" + Guid.NewGuid().ToString("N"));

        public ProductNamesTests()
        {
            Directory.CreateDirectory(_folder);
            // Every product path ends in this same Can Size menu, giving three leaves:
            // Interior/Premium, Interior/Value and Exterior/Premium.
            const string end = "<MenuOption ID=\"5\"><Name>Can Size</Name></MenuOption>";
            File.WriteAllText(Path.Combine(_folder, "options.xml"),
                "<Options><PaintDatabase><PartNumber>CF803-9</PartNumber><Name>Paint 803</Name><Revision>2</Revision>" +
                "<MenuOption ID=\"1\"><Name>Use</Name>" +
                "<Option><value>Interior</value><MenuOption ID=\"2\"><Name>Product Line</Name>" +
                "<Option><value>Premium</value>" + end + "</Option><Option><value>Value</value>" + end + "</Option></MenuOption></Option>" +
                "<Option><value>Exterior</value><MenuOption ID=\"2\"><Name>Product Line</Name>" +
                "<Option><value>Premium</value>" + end + "</Option></MenuOption></Option>" +
                "</MenuOption></PaintDatabase></Options>");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ProductNamesFileIsGeneratedFromAn803DatabaseAndReadBack()
        {
            IDatabase database = new Database("Paint 803", _folder, "CF803-9", "2", EDatabaseType.Paint703);
            // The folder has no ProductNames.xml yet, so loading names creates it, as the next
            // assert checks.
            IProductNames names = new ProductNameFactory(new ProductNameGenerator(EFormulaBookSchema.Version2, EApplicationType.Matchrite)).LoadProductNames(database);

            Assert.True(File.Exists(Path.Combine(_folder, "ProductNames.xml")));
            // Two paths end in "Premium"; the second one, Exterior/Premium, gets the suffix "_1".
            Assert.Equal(new[] { "Premium", "Premium_1", "Value" }, names.GetAllProductNames().OrderBy(n => n));
            Assert.Equal("Premium_1", names.GetProductNameFor(new[] { "Exterior", "Premium" }));
            // Empty option slots are filtered out before the comparison.
            Assert.Equal(new[] { "Interior", "Value" }, names.GetSelectionsForProductName("Value").Where(s => !string.IsNullOrEmpty(s)));

            IProductNamesIO io = new Paint803ProductNamesIOFactory().Create(_folder);
            Assert.Equal(3, io.Load(false).Count);
            // SaveAsCSV returns the path it wrote; the first line holds name, part, revision and
            // folder, and the file has 5 lines.
            string csv = ((ProductNamesIO)io).SaveAsCSV();
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Paint 803,CF803-9,2," + _folder, lines[0]);
            Assert.Equal(5, lines.Length);
        }

        [Fact]
        public void OnlyPaintDatabasesAndFormulaBooksGetAProductNamesFile()
        {
            var generator = new ProductNameGenerator(EFormulaBookSchema.Version2, EApplicationType.Matchrite);
            // A PaintLine database makes generation throw ApplicationException.
            Assert.Throws<ApplicationException>(() => generator.GenerateProductNamesFile(new Database("Line", _folder, "CF903-1", "1", EDatabaseType.PaintLine)));
        }
    }
}
