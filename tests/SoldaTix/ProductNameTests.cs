/*
 * Checks ProductNameFactory loading ProductNames.xml from a database folder. When the file is
 * missing, the factory asks an IProductNameGenerator to write it and then reads it. The loaded
 * names map an ordered list of option selections to one product name and back. Duplicate names or
 * duplicate selection paths make loading fail.
 */
using System;
using System.IO;
using global::SoldaTix;
using global::SoldaTix.ProductNames;
using Xunit;
using Tests.WombatLegacy;

namespace Tests.SoldaTix
{
    public class ProductNameTests
    {
        /// <summary>
        /// Options are ordered by ID rather than by document order: Exterior Gloss lists ID 2
        /// first. Interior Flat has empty options 3 and 4.
        /// </summary>
        private const string Names =
            "<ProductNames>" +
            "<ProductName Name=\"Interior Flat\"><Option ID=\"1\">Interior</Option><Option ID=\"2\">Flat</Option><Option ID=\"3\"></Option><Option ID=\"4\"></Option></ProductName>" +
            "<ProductName Name=\"Exterior Gloss\"><Option ID=\"2\">Gloss</Option><Option ID=\"1\">Exterior</Option></ProductName>" +
            "</ProductNames>";

        /// <summary>
        /// Writes the product names file when asked, as the DAO generators do.
        /// </summary>
        private class FileWritingGenerator : IProductNameGenerator
        {
            /// <summary>
            /// Counts how often the factory asked for the file to be written.
            /// </summary>
            public int Calls;
            public string Contents = Names;

            public void GenerateProductNamesFile(IDatabase database)
            {
                Calls++;
                // The file goes into the database folder, where the factory then looks for it.
                File.WriteAllText(Path.Combine(database.Path, "ProductNames.xml"), Contents);
            }
        }

        [Fact]
        public void MissingFileIsGeneratedThenLoaded()
        {
            using (var dir = new TempFolder())
            {
                var generator = new FileWritingGenerator();
                var db = new Database("Book", dir.Path, "CF705", "1", EDatabaseType.FormulaBook);

                var names = new ProductNameFactory(generator).LoadProductNames(db);
                // This second load finds the file that the first load generated, so the generator
                // is not called again.
                new ProductNameFactory(generator).LoadProductNames(db);

                Assert.Equal(1, generator.Calls);
                Assert.Equal(2, names.NumberProductNames);
                // The empty options 3 and 4 do not form part of the selection path.
                Assert.Equal("Interior Flat", names.GetProductNameFor(new[] { "Interior", "Flat" }));
                // The selections come back in ID order even though the XML lists ID 2 first.
                Assert.Equal(new[] { "Exterior", "Gloss" }, names.GetSelectionsForProductName("Exterior Gloss"));
                // A partial path matches no product and gives an empty string.
                Assert.Equal("", names.GetProductNameFor(new[] { "Interior" }));
                // The names are returned sorted, not in file order.
                Assert.Equal(new[] { "Exterior Gloss", "Interior Flat" }, names.GetAllProductNames());
            }
        }

        [Fact]
        public void DuplicateSelectionPathOrNameThrows()
        {
            using (var dir = new TempFolder())
            {
                var db = new Database("Book", dir.Path, "CF705", "1", EDatabaseType.FormulaBook);
                // Two products share the name A.
                dir.Write("ProductNames.xml", "<ProductNames><ProductName Name=\"A\"><Option ID=\"1\">X</Option></ProductName><ProductName Name=\"A\"><Option ID=\"1\">Y</Option></ProductName></ProductNames>");
                Assert.Throws<ApplicationException>(() => new ProductNameFactory(new FileWritingGenerator()).LoadProductNames(db));

                // Two different names, A and B, share the selection path X.
                dir.Write("ProductNames.xml", "<ProductNames><ProductName Name=\"A\"><Option ID=\"1\">X</Option></ProductName><ProductName Name=\"B\"><Option ID=\"1\">X</Option></ProductName></ProductNames>");
                Assert.Throws<ApplicationException>(() => new ProductNameFactory(new FileWritingGenerator()).LoadProductNames(db));
            }
        }
    }
}
