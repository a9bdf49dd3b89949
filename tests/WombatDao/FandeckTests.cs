/*
 * Builds a fandeck database for part CF706-5 in a temp folder and writes two colours to it, then
 * detaches it. It then attaches the fandeck again through a Database object and checks names, one
 * reflectance value, RGB and collection names. Dispose removes the part's database and the folder
 * through SqlServerFixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using ColorLibWrapper.ColorSpace;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using WombatDao;
using WombatDao.MatchRite;
using Xunit;

namespace Tests.WombatDao
{
    [Collection("SqlServer")]
    public class FandeckTests : IDisposable
    {
        private const string Part = "CF706-5";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wombatdao-fandeck-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            SqlServerFixture.RemovePartNumberDatabase(Part, _folder);
        }

        [Fact]
        public void FandeckDatabaseIsBuiltDetachedAndReadBack()
        {
            var factory = new FandeckColorFactory(new ColorLib(), new ColorMath());
            var dao = new SQLSchema2Dao(EApplicationType.Matchrite, new InstalledDatabasesDao(_folder), new ProductNamesSqlFactory(), new Rounding(), new List<IDatabase>(), factory);
            // Each curve has 16 values rising by 0.04 from 0.05 + offset*0.04; for example
            // curve(3)[5] is 0.05 + 8*0.04 = 0.37.
            Func<int, float[]> curve = offset => Enumerable.Range(0, 16).Select(i => 0.05f + (i + offset) * 0.04f).ToArray();
            var colors = new List<FandeckColor>
            {
                factory.CreateFandeckColor("Linen", "F-1", 0, EGeometry.Geometry450as0, curve(0), null, null),
                factory.CreateFandeckColor("Slate", "F-2", 1, EGeometry.Geometry450as0, curve(3), curve(2), null),
            };

            // The order is create, add colours, then detach; the assert then checks that the
            // part's database name is no longer attached.
            dao.CreateFandeck(_folder, "Spring Fandeck", Part, "2.0");
            dao.AddFandeckColors(_folder, colors, null);
            dao.DetatchSQLDatabase(_folder);
            string connection = SqlConnectionProvider.GetConnectionString(EApplicationType.Matchrite);
            Assert.False(DatabaseUtility.IsDatabaseAttached(connection, DatabaseUtility.GetDatabaseNameFromPartNumber(Part)));

            IDatabase fandeck = new Database("Spring Fandeck", _folder, Part, "2.0", EDatabaseType.Fandeck);
            fandeck.Attach(EApplicationType.Matchrite);
            List<FandeckColor> read = dao.GetFandeckColorsForFandeck(fandeck).ToList();
            Assert.Equal(new[] { "Linen", "Slate" }, read.Select(c => c.Name));
            // Slate was built under Geometry450as0 from curve(3), and its value at index 5, read
            // under Geometry045as0, must equal 0.37 to 4 decimals.
            Assert.Equal(curve(3)[5], read[1].GetReflectanceSet().GetFloatReflectances16(EGeometry.Geometry045as0)[5], 4);
            // The RGB the factory derived when the colour was created must survive the round trip;
            // the two are compared as ARGB ints.
            Assert.Equal(colors[1].RGBColor.ToArgb(), read[1].RGBColor.ToArgb());
            Assert.Equal(new[] { "Spring Fandeck" }, dao.GetColorCollectionsForFandeck(fandeck));
            Assert.Equal(2, dao.GetColorItemsForFandeckBook(fandeck, null).Count);
        }
    }
}
