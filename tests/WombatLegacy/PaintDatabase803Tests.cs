/*
 * Checks the 803-format paint database reader from end to end. The test writes an options tree and
 * a delimiter definition into a temporary folder, points a Database803 at that folder, and queries
 * everything through PaintDatabasedao803. The tree nests Use, then Product Line, then Can Size,
 * then Base, so each expected answer can be traced by hand through the XML constants. For example,
 * the Interior path reaches Premium, whose can sizes are Quart and Gallon. The folder is deleted
 * when the using block ends, so every assertion has to run inside that block.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using WombatLegacy.Dao;
using Xunit;

namespace Tests.WombatLegacy
{
    public class PaintDatabase803Tests
    {
        /// <summary>
        /// Interior leads to Premium, with a Quart (DEEP base, volume 32) and a Gallon (PASTEL
        /// base, volume 128). Exterior leads to Shield, with a 5 Gallon (DEEP base, volume 640).
        /// SourceData holds the header values read back at the end of the test.
        /// </summary>
        private const string OptionsXml =
            "<Root><SourceData><VelocisName>Velo 1</VelocisName><ShotSize>0.25</ShotSize><PartNumber>803-7</PartNumber><SortCriteria>Name</SortCriteria></SourceData>" +
            "<PaintDatabase><MenuOption ID=\"1\"><Name>Use</Name>" +
            "<Option><value>Interior</value><MenuOption ID=\"4\"><Name>Product Line</Name>" +
            "<Option><value>Premium</value><AutoIlluminant>D65_10</AutoIlluminant><MenuOption ID=\"5\"><Name>Can Size</Name>" +
            "<Option><value>Quart</value><Volume>32</Volume><MenuOption ID=\"6\"><Name>Base</Name>" +
            "<Option><value>DEEP</value><RetailName>Deep Base</RetailName><CalSetID>3</CalSetID><WhiteColorantID>1</WhiteColorantID><TopoffColorantID>2</TopoffColorantID><OverfillPercent>5</OverfillPercent><PrefillPercent>90</PrefillPercent></Option>" +
            "</MenuOption></Option>" +
            "<Option><value>Gallon</value><Volume>128</Volume><MenuOption ID=\"6\"><Name>Base</Name>" +
            "<Option><value>PASTEL</value><RetailName>Pastel Base</RetailName><CalSetID>3</CalSetID><WhiteColorantID>1</WhiteColorantID><TopoffColorantID>2</TopoffColorantID><OverfillPercent>5</OverfillPercent><PrefillPercent>95</PrefillPercent></Option>" +
            "</MenuOption></Option>" +
            "</MenuOption></Option></MenuOption></Option>" +
            "<Option><value>Exterior</value><MenuOption ID=\"4\"><Name>Product Line</Name>" +
            "<Option><value>Shield</value><AutoIlluminant>A_10</AutoIlluminant><MenuOption ID=\"5\"><Name>Can Size</Name>" +
            "<Option><value>5 Gallon</value><Volume>640</Volume><MenuOption ID=\"6\"><Name>Base</Name>" +
            "<Option><value>DEEP</value><RetailName>Deep Base</RetailName><CalSetID>3</CalSetID><WhiteColorantID>1</WhiteColorantID><TopoffColorantID>2</TopoffColorantID><OverfillPercent>5</OverfillPercent><PrefillPercent>90</PrefillPercent></Option>" +
            "</MenuOption></Option></MenuOption></Option></MenuOption></Option>" +
            "</MenuOption></PaintDatabase></Root>";

        /// <summary>
        /// Delimiter levels that the reader turns into a Delimiters object; the test checks the
        /// minor unit 48, the sub-minor prefix "." and the termination string "#".
        /// </summary>
        private const string DelimiterXml =
            "<Delimiters><Major><Title>Ounces</Title><unit>1</unit><prefix></prefix><suffix>Y</suffix></Major>" +
            "<Minor><Title>Shots</Title><unit>48</unit><prefix></prefix><suffix></suffix></Minor>" +
            "<SubMinor><Title>Half</Title><unit>2</unit><prefix>.</prefix><suffix></suffix></SubMinor>" +
            "<SubSubMinor><Title></Title><unit>0</unit><prefix></prefix><suffix></suffix></SubSubMinor>" +
            "<TerminationString>#</TerminationString></Delimiters>";

        [Fact]
        public void An803DatabaseIsQueriedFromOptionsXmlAndDelimiterXml()
        {
            using (var folder = new TempFolder())
            {
                folder.Write("options.xml", OptionsXml);
                folder.Write("delimiter.xml", DelimiterXml);
                // Both this constructor and the SourceData block give 803-7, so the PartNumber
                // checks below hold whichever of the two the reader uses.
                var database = new Database803("Demo 803", folder.Path, "803-7", "1");
                var dao = new PaintDatabasedao803(new ProductNameFactory(null));

                var categories = dao.GetOptionCategoriesForDatabase(database);
                // Only Use and Product Line come back as categories, although the tree also holds
                // Can Size and Base menus; the second category must have the TAG type.
                Assert.Equal(new[] { "Use", "Product Line" }, categories.Select(c => c.Name).ToArray());
                Assert.Equal(ECategoryType.TAG, categories[1].Type);
                Assert.Equal(new[] { "Interior", "Exterior" }, categories[0].Options.Select(o => o.Name).ToArray());
                // Filtering by the Interior choice returns the options one level down, so
                // Exterior's Shield is left out.
                Assert.Equal(new[] { "Premium" }, dao.GetFilteredOptionsForCategory(database, new List<string> { "Interior" }).Select(o => o.Name).ToArray());
                // From the selections Interior and Premium, the product-line answer is the Premium
                // entry.
                Assert.Equal("Premium", dao.GetProductLineSelectionFromSelections(database, new List<string> { "Interior", "Premium" }));

                // With no selections, every can size comes back in tree order, across both uses.
                var cans = dao.GetCanSizesFor(database);
                Assert.Equal(new[] { "Quart", "Gallon", "5 Gallon" }, cans.Select(c => c.Name).ToArray());
                // cans[2] is the 5 Gallon entry, whose Volume element is 640.
                Assert.Equal(640f, cans[2].Volume);
                Assert.Equal(new[] { "Quart", "Gallon" }, dao.GetCanSizesFor(database, new List<string> { "Interior", "Premium" }).Select(c => c.Name).ToArray());
                // An empty selection list gives the same result as passing no list at all.
                Assert.Equal(new[] { "Quart", "Gallon", "5 Gallon" }, dao.GetCanSizesFor(database, new List<string>()).Select(c => c.Name).ToArray());

                // Distinct is needed because DEEP appears under both Quart and 5 Gallon.
                Assert.Equal(new[] { "DEEP", "PASTEL" }, dao.GetBasesForDatabase(database).Select(b => b.Name).Distinct().ToArray());
                // Restricting to Interior, Premium and the Gallon can leaves only the PASTEL
                // entry, which is shown by its RetailName.
                var gallonBases = dao.GetBasesFor(database, new List<string> { "Interior", "Premium" }, new CanSize("Gallon", "Gallon", 128, 1));
                Assert.Equal(new[] { "Pastel Base" }, gallonBases.Select(b => b.DisplayName).ToArray());
                // Exterior alone reaches only the 5 Gallon DEEP entry.
                Assert.Equal(new[] { "Deep Base" }, dao.GetBasesFor(database, new List<string> { "Exterior" }).Select(b => b.DisplayName).ToArray());

                // Shield's AutoIlluminant is A_10; a product line that is not in the tree throws
                // ApplicationException instead of returning a default.
                Assert.Equal("A_10", dao.GetAutoIlluminantFor(database, "Shield"));
                Assert.Throws<System.ApplicationException>(() => dao.GetAutoIlluminantFor(database, "None"));

                // These four values match the SourceData block of the options XML.
                Assert.Equal("Velo 1", dao.GetVelocisNameForDatabase(database));
                Assert.Equal(0.25, dao.GetShotSizeForDatabase(database));
                Assert.Equal("803-7", dao.GetPartNumberForDatabase(database));
                Assert.Equal("Name", dao.GetSortCriteriaForDatabase(database));

                // MinorUnit 48 comes from the Minor element and the "." from the SubMinor prefix.
                var delimiters = dao.GetDelimiters(database);
                Assert.Equal(48f, delimiters.MinorUnit);
                Assert.Equal(".", delimiters.SubMinorPrefix);
                Assert.Equal("#", delimiters.TerminationString);
                Assert.Equal("803-7", delimiters.PartNumber);
            }
        }
    }
}
