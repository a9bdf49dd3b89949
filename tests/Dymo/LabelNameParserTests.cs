/*
 * Writes a definition file with a comment line and two sections, then asks LabelNameParser,
 * reading it through DefinitionFileReader, for label info by name.
 */
using System;
using System.IO;
using Dymo;
using Xunit;

namespace Tests.Dymo
{
    public class LabelNameParserTests
    {
        [Fact]
        public void DefinitionFileSectionsGiveLabelInfo()
        {
            string file = Path.GetTempFileName();
            // Shipping gives Width 3000 and, despite its non-numeric Height, 1584; the Diskette
            // label has no section yet resolves, and LABELS throws.
            File.WriteAllText(file, "; comment\n[LABELS]\nx=1\nWidth=100\n[Shipping]\nOrientation=Portrait\nWidth=3000\nHeight=abc\n");
            var parser = new LabelNameParser(new DefinitionFileReader(file));

            Assert.Equal(new LabelInfo(Orientation.Portrait, 3000, 1584), parser.GetLabelInfo("Shipping"));
            Assert.Equal(new LabelInfo(Orientation.Landscape, 3960, 3060), parser.GetLabelInfo("Diskette (30258)"));
            Assert.Throws<ApplicationException>(() => parser.GetLabelInfo("LABELS"));
        }
    }
}
