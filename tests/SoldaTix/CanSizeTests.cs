/*
 * Checks CanSizeIniFactory both ways: reading can sizes from a Cansizes.ini in a database folder,
 * and falling back to a built-in list when no file exists. Lookups on the list are zero-based.
 */
using System.IO;
using global::SoldaTix;
using global::SoldaTix.CanSizes;
using Xunit;
using Tests.WombatLegacy;

namespace Tests.SoldaTix
{
    public class CanSizeTests
    {
        [Fact]
        public void CanSizesComeFromTheDatabaseIni()
        {
            using (var dir = new TempFolder())
            {
                var ini = dir.Write("Cansizes.ini", "; sizes\n[CanSizes]\nCount=3\nDefault=1\n[Can1]\nName=Quart\nShortName=QT\nVolume=32\n[Can2]\nName=Gallon\nShortName=GL\nVolume=128.5\n[Can3]\nShortName=none\n");
                var db = new Database("Paint", dir.Path, "CF703", "1", EDatabaseType.ColorMatchingDB);

                var canSizeIni = new CanSizeIniFactory().CreateCanSizeIni(db);

                // Count=3 is declared, but Can3 has only a ShortName and no can is built from it,
                // so two sizes remain.
                Assert.Equal(2, canSizeIni.Cans.Count);
                // The fourth constructor argument matches the can's zero-based position, and
                // Volume is parsed as a float.
                Assert.Equal(new CanSize("Gallon", "GL", 128.5f, 1), canSizeIni.Cans[1]);
                Assert.Equal(1, canSizeIni.DefaultCanSizeIndex);
                // The index is found by matching a volume against the file. 64 matches no can, so
                // the answer is -1.
                Assert.Equal(1, new CanSizeIniFactory().GetCanSizeIndexForFile(ini, 128.5f));
                Assert.Equal(-1, new CanSizeIniFactory().GetCanSizeIndexForFile(ini, 64f));
            }
        }

        [Fact]
        public void WithoutIniTheTenDefaultSizesAreUsed()
        {
            // The folder does not exist, so the defaults are used and no default index is set.
            var canSizeIni = new CanSizeIniFactory().CreateCanSizeIni(Path.Combine(Path.GetTempPath(), "no-such-dir", "Cansizes.ini"));

            Assert.Equal(10, canSizeIni.Cans.Count);
            Assert.Equal("Gallon", canSizeIni.Cans[1].Name);
            Assert.Equal(33.814f, canSizeIni.Cans[7].Volume);
            Assert.Equal(-1, canSizeIni.DefaultCanSizeIndex);
        }
    }
}
