/*
 * Checks DatabaseFactory. A part number containing 803 with the ColorMatchingDB type gives a
 * Database803, which reads options.xml and FormulaDisplay.xml from its folder. Other part numbers
 * give a plain Database.
 */
using System;
using global::SoldaTix;
using Xunit;
using Tests.WombatLegacy;

namespace Tests.SoldaTix
{
    public class DatabaseTests
    {
        [Fact]
        public void An803PartGivesDatabase803ReadingItsFiles()
        {
            using (var dir = new TempFolder())
            {
                dir.Write("FormulaDisplay.xml", "<FormulaDisplay><ColorantSetName> Set A </ColorantSetName></FormulaDisplay>");
                dir.Write("options.xml", "<Options><PaintDatabase><VelocisName>Velo</VelocisName><ShotSize>0.25</ShotSize><SortCriteria>DE</SortCriteria></PaintDatabase></Options>");

                // "CFH803-1" is an 803 part, so the factory returns the richer type.
                var db = DatabaseFactory.CreateDatabase("Paint", dir.Path, "CFH803-1", "2", EDatabaseType.ColorMatchingDB);

                var db803 = Assert.IsType<Database803>(db);
                Assert.Equal("Velo", db803.VelocisName);
                Assert.Equal(0.25, db803.ShotSize);
                Assert.Equal("DE", db803.SortCriteria);
                // The padded " Set A " from FormulaDisplay.xml comes back trimmed.
                Assert.Equal("Set A", db.ColorantSetName);
                Assert.True(db.IsAlraLioSphereDatabase);
                Assert.False(db.IsAlraLio045Database);
            }
        }

        [Fact]
        public void OtherPartsGivePlainDatabaseAndAn803PartNeedsAPaintDatabaseType()
        {
            using (var dir = new TempFolder())
            {
                var db = DatabaseFactory.CreateDatabase("Book", dir.Path, "cf705", "1", EDatabaseType.FormulaBook);

                Assert.IsType<Database>(db);
                // No FormulaDisplay.xml was written, so the name is empty rather than null.
                Assert.Equal("", db.ColorantSetName);
                Assert.True(db.IsDatabaseTypeOfPart("705"));
                // The Sphere/045 checks throw on a database that is not of part 803.
                Assert.Throws<ArgumentException>(() => db.IsAlraLioSphereDatabase);
                // An 803 part combined with a non-paint database type is refused when it is
                // created.
                Assert.Throws<ArgumentException>(() => DatabaseFactory.CreateDatabase("Book", dir.Path, "CFL803", "1", EDatabaseType.FormulaBook));
                // Creation succeeds without options.xml. The file is only needed when ShotSize is
                // read, and its absence surfaces then as FileNotFoundException.
                Assert.Throws<System.IO.FileNotFoundException>(() => ((Database803)DatabaseFactory.CreateDatabase("P", dir.Path, "CFL803", "1", EDatabaseType.ColorMatchingDB)).ShotSize);
            }
        }
    }
}
