/*
 * Exercises the shared MatchRite database through IMatchRiteDao: colorant costs and flags,
 * colorant set names, colorant set settings, price bands and harmony enable states. Each test uses
 * its own set names or part numbers. SqlServerFixture creates the database once for the whole
 * collection, so rows written by other tests stay in it.
 */
using System.Collections.Generic;
using System.Linq;
using WombatDao.MatchRite;
using Xunit;

namespace Tests.WombatDao
{
    [Collection("SqlServer")]
    public class MatchRiteDaoTests
    {
        /// <summary>
        /// xUnit passes in the collection's shared SqlServerFixture; the body needs nothing from
        /// it.
        /// </summary>
        public MatchRiteDaoTests(SqlServerFixture fixture)
        {
        }

        [Fact]
        public void ColorantCostIsAddedThenUpdatedAndCopiedOntoPigments()
        {
            IMatchRiteDao dao = MatchRiteDaoFactory.CreateMatchRiteDao();
            dao.UpdateColorant("AXX", "SetA", "CF705-1", "1.0", 2.5, "Y");
            dao.UpdateColorant("BXX", "SetA", "CF705-1", "1.0", 1.0, "N");
            // This second AXX call updates in place: cost 2.5 becomes 3.75 and the flag "Y"
            // becomes "N", and the later count of 2 for SetA shows no second AXX row was added.
            dao.UpdateColorant("AXX", "SetA", "CF705-1", "1.0", 3.75, "N");

            var pigments = new List<DisplayPigment>
            {
                new DisplayPigment { PigmentName = "AXX", ColorantSetName = "SetA" },
                new DisplayPigment { PigmentName = "BXX", ColorantSetName = "SetA", IsAvailableForFormulation = true },
                new DisplayPigment { PigmentName = "CXX", ColorantSetName = "SetA", PigmentCost = 9 },
            };
            // Stored cost and flag are copied onto matching pigments: BXX was true and becomes
            // false from its "N"; CXX has no stored row, so its cost of 9 stays.
            Assert.True(dao.GetColorantCosts(pigments));
            Assert.Equal(3.75, pigments[0].PigmentCost);
            Assert.False(pigments[0].IsAvailableForFormulation);
            Assert.False(pigments[1].IsAvailableForFormulation);
            Assert.Equal(9, pigments[2].PigmentCost);
            Assert.Equal(2, dao.GetColorantCosts().Count(p => p.ColorantSetName == "SetA"));
        }

        [Fact]
        public void AFailedColorantInsertIsNotSentAgainByTheNextOne()
        {
            IMatchRiteDao dao = MatchRiteDaoFactory.CreateMatchRiteDao();
            // No colorant id: the insert fails and is only logged.
            dao.UpdateColorant(null, "SetF", "CF705-9", "1.0", 1.0, "Y");
            // Only FXX ends up stored, so this call neither resends the failed row nor is blocked
            // by it.
            dao.UpdateColorant("FXX", "SetF", "CF705-9", "1.0", 2.0, "Y");

            Assert.Equal(new[] { "FXX" }, new MatchRiteDao().GetColorants("SetF", null, null).Select(p => p.PigmentName));
        }

        [Fact]
        public void ColorantWithoutSetNameIsNamedOrDroppedWhenTheSetHasIt()
        {
            IMatchRiteDao dao = MatchRiteDaoFactory.CreateMatchRiteDao();
            dao.UpdateColorant("KXX", "", "CF705-2", "2.0", 1.5, "Y");
            dao.UpdateColorant("LXX", "", "CF705-2", "2.0", 0.5, "Y");
            dao.UpdateColorant("LXX", "SetK", "CF705-2", "2.0", 0.7, "Y");

            // Filtering by DatabasePart keeps out unnamed rows that other tests left for other
            // parts.
            var unnamed = dao.GetColorantCostsWithoutColorantSetName().Where(p => p.DatabasePart == "CF705-2").OrderBy(p => p.PigmentName).ToList();
            Assert.Equal(new[] { "KXX", "LXX" }, unnamed.Select(p => p.PigmentName));
            // KXX has no SetK row, so naming it succeeds; LXX already has a SetK row at 0.7, so
            // the call returns false and the unnamed 0.5 row is dropped rather than merged, as the
            // later asserts show.
            Assert.True(dao.UpdateColorantSetName(unnamed[0], "SetK"));
            Assert.False(dao.UpdateColorantSetName(unnamed[1], "SetK"));

            Assert.Empty(dao.GetColorantCostsWithoutColorantSetName().Where(p => p.DatabasePart == "CF705-2"));
            var named = new MatchRiteDao().GetColorants("SetK", null, null).OrderBy(p => p.PigmentName).ToList();
            Assert.Equal(new[] { "KXX", "LXX" }, named.Select(p => p.PigmentName));
            Assert.Equal(0.7, named[1].PigmentCost);
        }

        [Fact]
        public void ColorantSetSettingsAreInsertedThenUpdated()
        {
            IMatchRiteDao dao = MatchRiteDaoFactory.CreateMatchRiteDao();
            // A set with no stored settings yields an empty CurrencyCode, not null.
            Assert.Equal("", dao.GetColorantSetSettings("SetS").CurrencyCode);
            dao.UpdateColorantSetSetting(new ColorantSetSettings { ColorantSetName = "SetS", CanVolumeUnit = "L", CurrencyCode = "EUR" });
            // A second write for the same set replaces both fields.
            dao.UpdateColorantSetSetting(new ColorantSetSettings { ColorantSetName = "SetS", CanVolumeUnit = "gal", CurrencyCode = "USD" });
            ColorantSetSettings settings = dao.GetColorantSetSettings("SetS");
            Assert.Equal("gal", settings.CanVolumeUnit);
            Assert.Equal("USD", settings.CurrencyCode);
        }

        [Fact]
        public void PriceBandsAreKeyedByBandNumber()
        {
            IMatchRiteDao dao = MatchRiteDaoFactory.CreateMatchRiteDao();
            // A null band is refused with false.
            Assert.False(dao.UpdatePriceBand(null));
            dao.UpdatePriceBand(new PriceBand(1, "A", 10));
            dao.UpdatePriceBand(new PriceBand(2, "B", 20));
            // Band 1 again: A/10 is replaced by AA/12.5, so there are still 2 bands.
            dao.UpdatePriceBand(new PriceBand(1, "AA", 12.5));
            var bands = dao.GetPriceBands().OrderBy(b => b.BandNum).ToList();
            Assert.Equal(2, bands.Count);
            Assert.Equal("AA", bands[0].BandId);
            Assert.Equal(12.5, bands[0].MaximumPrice);
        }

        [Fact]
        public void DisabledHarmoniesAreListedByName()
        {
            IMatchRiteDao dao = MatchRiteDaoFactory.CreateMatchRiteDao();
            dao.UpdateHarmonyEnableState("Triad", false);
            dao.UpdateHarmonyEnableState("Complement", false);
            // The last state wins: Complement is enabled again, so only Triad is listed.
            dao.UpdateHarmonyEnableState("Complement", true);
            Assert.Equal(new[] { "Triad" }, dao.GetDisabledHarmonyList());
        }
    }
}
