/*
 * Builds a small CRF text file of six records and reads it with CrfReader into a
 * MatchriteDatabaseConverterData. It then checks which records survive, how colorant amounts split
 * into major, minor, sub-minor and sub-sub-minor units, how messages are numbered and which errors
 * are logged. The Record helper lays out each comma-separated line. A second file checks how a
 * fractional sub-minor amount is carried into sub-sub-minor units.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.Formulation;
using WombatLegacy.Crf;
using Xunit;

namespace Tests.WombatLegacy
{
    public class CrfReaderTests
    {
        // name, number, option1-4, can index, base, 7 x (colorant, ounces, shots, half, quarter), cans, message
        private static string Record(string name, string number, string canIndex, string colorants, string message)
        {
            // Pads the colorant fields to the 35 of seven five-field slots.
            // "B1,0,24,1,0,Y3,1,0,0,0" fills two slots, and 25 empty fields follow. The name is
            // quoted because it may hold a comma, as "Ocean, Blue" does; options 3 and 4 stay
            // empty and the base is always DEEP.
            var colorantFields = colorants.Split(',').ToList();
            while (colorantFields.Count < 35) colorantFields.Add("");
            return string.Join(",", new[] { "\"" + name + "\"", number, "Interior", "Flat", "", "", canIndex, "DEEP" }
                .Concat(colorantFields).Concat(new[] { "CANS=3", message }));
        }

        [Fact]
        public void CrfFileIsConvertedIntoFormulasColorantsAndMessages()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.Write("colors.crf", string.Join("\r\n",
                    Record("Ocean, Blue", "OB1", "0", "B1,0,24,1,0,Y3,1,0,0,0", "Stir well"),
                    Record("Red Barn", "RB2", "0", "R2-1Y12.5,,,,", "Two coats"),
                    Record("Red Barn", "RB2", "0", "R2,0,2,0,0", "Two coats"),
                    Record("A name that is far longer than forty characters", "X", "0", "R2,0,2,0,0", "Stir well"),
                    Record("Numeric message", "N1", "0", "R2,0,2,0,0", "4"),
                    Record("Bad can", "BC", "7", "R2,0,2,0,0", "Stir well")) + "\r\n");
                // The can list gives index 0 to the quart and 1 to the gallon, so can index "0"
                // yields CanSize "Quart" and index 7 points past the end.
                var data = new MatchriteDatabaseConverterData
                {
                    MinorUnit = 48, SubMinorUnit = 2, SubSubMinorUnit = 2,
                    CanNameVolumeList = new List<CanNameVolume> { new CanNameVolume("Quart", 32), new CanNameVolume("Gallon", 128) },
                };
                var logger = new ListLogger();

                int discarded;
                // Of the six records, four are dropped: the repeated RB2 line, the over-long name,
                // the record whose message is the number "4" after earlier records used text, and
                // can index 7. The error checks below name each case.
                new CrfReader().ReadAllRecords(file, data, true, logger, new FormulaScaler(1, 48, 2, 2), true, false, out discarded);

                Assert.Equal(4, discarded);
                // Colorants come out as B1, R2, Y3, not in the order first met (B1, Y3, R2).
                Assert.Equal(new[] { "B1", "R2", "Y3" }, data.ColorantList.ToArray());
                // Messages are numbered from 1 in the order first seen, so Ocean's "Stir well" is
                // popup "1" and the barn's "Two coats" is "2".
                Assert.Equal(new[] { "Stir well", "Two coats" }, data.CustomMessages.ToArray());
                Assert.Equal(2, data.MatchriteDatabaseColors.Count);

                var ocean = data.MatchriteDatabaseColors[0];
                Assert.Equal(3, ocean.CanSizeBitMask);
                Assert.Equal("Ocean, Blue", ocean.FormulaColorItem.ColorCollectionItem.Name);
                // Option1Value joins the two non-empty option fields with a space.
                Assert.Equal("Interior Flat", ocean.FormulaColorItem.Option1Value);
                Assert.Equal("1", ocean.FormulaColorItem.PopupMessage);
                Assert.Equal("Quart", ocean.FormulaColorItem.CanSize);
                var b1 = ocean.FormulaColorItem.PigmentQuantityList[0];
                // The B1 slot "B1,0,24,1,0" maps field for field onto the four amounts.
                Assert.Equal(new[] { 0f, 24f, 1f, 0f }, new[] { b1.MajorAmount, b1.MinorAmount, b1.SubMinorAmount, b1.SubSubMinorAmount });

                // "R2-1Y12.5": colorant R2, 1 major, 12 minor, half a minor = 1 sub-minor.
                var barn = data.MatchriteDatabaseColors[1].FormulaColorItem;
                Assert.Equal("2", barn.PopupMessage);
                var r2 = barn.PigmentQuantityList.Single();
                Assert.Equal("R2", r2.PigmentName);
                Assert.Equal(new[] { 1f, 12f, 1f, 0f }, new[] { r2.MajorAmount, r2.MinorAmount, r2.SubMinorAmount, r2.SubSubMinorAmount });

                Assert.Contains(logger.Errors, e => e.StartsWith("Duplicate record"));
                Assert.Contains(logger.Errors, e => e.StartsWith("Color name field exceeds"));
                Assert.Contains(logger.Errors, e => e.Contains("previous records in this file have message descriptions"));
                Assert.Contains(logger.Errors, e => e.StartsWith("The Can Size Code [7] is invalid"));

                // Half a sub-minor, with four sub-sub-minors to a sub-minor, is two sub-sub-minors.
                var quarters = folder.Write("quarters.crf", Record("Frac", "F1", "0", "B1,0,0,0.5,0", "Stir well") + "\r\n");
                var quarterData = new MatchriteDatabaseConverterData { MinorUnit = 48, SubMinorUnit = 2, SubSubMinorUnit = 4, CanNameVolumeList = data.CanNameVolumeList };
                // The scaler's last three arguments mirror the data's 48, 2, 4 units, as they
                // mirrored 48, 2, 2 above.
                new CrfReader().ReadAllRecords(quarters, quarterData, true, new ListLogger(), new FormulaScaler(1, 48, 2, 4), true, false, out discarded);
                var half = quarterData.MatchriteDatabaseColors.Single().FormulaColorItem.PigmentQuantityList.Single();
                Assert.Equal(new[] { 0f, 0f, 0f, 2f }, new[] { half.MajorAmount, half.MinorAmount, half.SubMinorAmount, half.SubSubMinorAmount });
            }
        }
    }
}
