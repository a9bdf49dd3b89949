/*
 * Checks MifReader on text written by MifWriter and on hand-made MIF files. The first test writes
 * two 16-point fandeck colors and reads them back. The second covers standards against samples,
 * decimal commas, a measurement with an all-zero curve and two malformed files. One reader is
 * reused across several Open calls, and each call replaces Standards with the new file's content.
 */
using System.Collections.Generic;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using SoldaTix.Fandeck;
using WombatLegacy.Mif;
using Xunit;

namespace Tests.WombatLegacy
{
    public class MifTests
    {
        private static float[] Curve(float start)
        {
            // Gives 16 points from start in steps of 2.5, so Curve(10) runs 10, 12.5, … 47.5.
            return Enumerable.Range(0, 16).Select(i => start + i * 2.5f).ToArray();
        }

        [Fact]
        public void MifFileWrittenFromFandeckColorsReadsBack()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.File_("deck.mif");
                var colors = new List<FandeckColor>
                {
                    new FandeckColor("Ocean", "OB1", 0, EGeometry.Zero45, Curve(10), null, null),
                    new FandeckColor("Sand", "SD2", 1, EGeometry.Zero45, Curve(40), null, null),
                };

                new MifWriter(file, colors).Write();
                var reader = new MifReader();
                reader.Open(file);

                Assert.Equal(new[] { "Ocean", "Sand" }, reader.Standards.Select(c => c.Name).ToArray());
                // The color number passed to FandeckColor comes back as Description.
                Assert.Equal("SD2", reader.Standards[1].Description);
                // The 31-point curve is built from the 16 written points. Reflectance31[1] for
                // Curve(10) is 11.25, midway between 10 and 12.5.
                Assert.Equal(31, reader.Standards[0].Reflectance31.Length);
                Assert.Equal(Curve(40), reader.Standards[1].Reflectance16);
                Assert.Equal(11.25f, reader.Standards[0].Reflectance31[1], 4);
                Assert.Equal(EGeometry.Zero45, reader.Standards[0].Geometry);
            }
        }

        [Fact]
        public void MifSamplesAndBadLines()
        {
            using (var folder = new TempFolder())
            {
                // Values use a decimal comma, "20,5" up to "50,5", and the standard's first point
                // reads as 20.5.
                var values = string.Join(" ", Enumerable.Range(0, 31).Select(i => (20 + i).ToString() + ",5"));
                var file = folder.Write("samples.mif",
                    "[FILE INFO]\r\nVERSION=1\r\n[STANDARD]\r\nNAME=Std\r\nDESC=S1\r\n[MEASUREMENT]\r\nANGL=45 " + values + "\r\n" +
                    "[SAMPLE]\r\nNAME=Trial\r\n[MEASUREMENT]\r\nANGL=In " + string.Join(" ", Enumerable.Repeat("0", 31)) + "\r\nANGL=In " + values + "\r\n");
                var reader = new MifReader();

                reader.Open(file);
                Assert.Equal(new[] { "Std" }, reader.Standards.Select(c => c.Name).ToArray());
                Assert.Equal(20.5f, reader.Standards[0].Reflectance31[0]);

                // With the second argument true, samples are read too. The sample has no DESC
                // line, and its Description is its name.
                reader.Open(file, true);
                Assert.Equal(new[] { "Std", "Trial" }, reader.Standards.Select(c => c.Name).ToArray());
                Assert.Equal("Trial", reader.Standards[1].Description);

                // A measurement with no usable curve leaves the next standard to be read.
                var gap = folder.Write("gap.mif", "[STANDARD]\r\nNAME=A\r\n[MEASUREMENT]\r\nANGL=45 " + string.Join(" ", Enumerable.Repeat("0", 31)) +
                    "\r\n[STANDARD]\r\nNAME=B\r\n[MEASUREMENT]\r\nANGL=45 " + values + "\r\n");
                reader.Open(gap);
                Assert.Equal(new[] { "A", "B" }, reader.Standards.Select(c => c.Name).ToArray());
                Assert.Equal(20.5f, reader.Standards[1].Reflectance31[0]);

                // A curve of two values and a NAME line with no '=' both throw MifReaderException.
                var shortCurve = folder.Write("short.mif", "[STANDARD]\r\nNAME=A\r\n[MEASUREMENT]\r\nANGL=45 1.0 2.0\r\n");
                Assert.Throws<MifReaderException>(() => reader.Open(shortCurve));
                var noValue = folder.Write("bad.mif", "[STANDARD]\r\nNAME\r\n");
                Assert.Throws<MifReaderException>(() => reader.Open(noValue));
            }
        }
    }
}
