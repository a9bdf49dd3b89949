/*
 * Checks the readers for a CxF3 paint-line file and for the IFS product text it embeds. WriteCxf
 * builds one file with two standards, each holding a reflectance curve, a Lab value and a recipe
 * tied to a color specification, plus an IFS section carrying IfsText. The first test parses that
 * file with CxfSlicerDicer and Cxf3Parser. The second converts it through PaintLineParser for one
 * geometry at a time, and the third reads IfsText on its own through IFSParser. Expected values
 * follow from the shared text, so a change to IfsText or WriteCxf moves assertions in all three
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ColorLibWrapper.ColorSpace;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Fandeck;
using SoldaTix.Paint;
using WombatLegacy.Cxf3;
using WombatLegacy.iMatch;
using Xunit;

namespace Tests.WombatLegacy
{
    public class CxfAndIfsTests
    {
        // Base DEEP (IDNumber 1, prefill 30 oz in the quart, 120 in the gallon) and tints B1, Y3;
        // quart and gallon enabled, the pint disabled.
        internal const string IfsText =
            "[General]\n" +
            "szProductName=Interior Flat\n" +
            "nShotDisplayType=0\n" +
            "ResinUnits=0\n" +
            "bFullCombinatorial=1\n" +
            "SortedResinIDs=1\n" +
            "OunceName=Ounces\n" +
            "OUNCE=1\n" +
            "ShotName=Shots\n" +
            "SHOT=48\n" +
            "FractionName=Half\n" +
            "FRACTION=2\n" +
            "CAN1=Quart\n" +
            "CAN2=Gallon\n" +
            "CAN3=Pint\n" +
            "CAN1Enabled=1\n" +
            "CAN2Enabled=1\n" +
            "CAN3Enabled=0\n" +
            "[Colorant]\n" +
            "ID=DEEP\n" +
            "IDNumber=1\n" +
            "UniqueID=base1\n" +
            "Info=Deep Base\n" +
            "[BaseData]\n" +
            "CAN1=1.3,30,2.5,9\n" +
            "CAN2=1.3,120,8,30\n" +
            "CAN3=1.3,15,1,4\n" +
            "[Colorant]\n" +
            "ID=B1\n" +
            "IDNumber=10\n" +
            "UniqueID=tint1\n" +
            "Info=Blue\n" +
            "[Colorant]\n" +
            "ID=Y3\n" +
            "IDNumber=11\n" +
            "UniqueID=tint2\n" +
            "Info=Yellow\n";

        private static string Reflectances(double start)
        {
            // Gives 31 values rising by 0.01 from start, written with the invariant culture so the
            // decimal separator is a point whatever the machine's locale. With start 0.2 the first
            // value is 0.2, which the parser reports as 20.0.
            return string.Join(" ", Enumerable.Range(0, 31).Select(i => (start + i * 0.01).ToString(CultureInfo.InvariantCulture)));
        }

        private static string Colorant(string name, string id, string percent, string rgb)
        {
            // The PartNumber element carries a hex RGB string; PaintLineParser returns it with a
            // leading '#', so "0000FF" becomes "#0000FF".
            return "<cc:Colorant Name=\"" + name + "\" ID=\"" + id + "\"><cc:Value>" + percent + "</cc:Value><cc:PartNumber>" + rgb + "</cc:PartNumber></cc:Colorant>";
        }

        /// <summary>Two standards measured 45/0 (cs1) and one measured with a sphere (cs2).</summary>
        internal static string WriteCxf(TempFolder folder)
        {
            // Ocean Blue carries a COLOR NUMBER tag and a 0 % Y3 in its recipe. Sunny has neither,
            // so its color number falls back to its name. The IFS text is wrapped in CDATA with
            // CRLF line breaks.
            var text =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<cc:CxF xmlns:cc=\"http://colorexchangeformat.com/CxF3-core\"><cc:Resources><cc:ObjectCollection>" +
                "<cc:Object Name=\"Ocean Blue\" ObjectType=\"Standard\" Id=\"o1\">" +
                "<cc:TagCollection><cc:Tag Name=\"COLOR NUMBER\" Value=\"OB1\"/><cc:Tag Name=\"COLOR COLLECTION\" Value=\"Fandeck A\"/><cc:Tag Name=\"COLOR BAR CODE\" Value=\"999\"/></cc:TagCollection>" +
                "<cc:ColorValues><cc:ReflectanceSpectrum ColorSpecification=\"cs1\" StartWL=\"400\">" + Reflectances(0.2) + "</cc:ReflectanceSpectrum>" +
                "<cc:ColorCIELab ColorSpecification=\"cs1\"><cc:L>50</cc:L><cc:A>-2</cc:A><cc:B>-30</cc:B></cc:ColorCIELab></cc:ColorValues>" +
                "<cc:DeviceColorValues><cc:ColorRecipe Name=\"OB1-F\" Units=\"Percent Volume\" ColorSpecification=\"cs1\" Comments=\"Stir well\">" +
                "<cc:Tag Name=\"Product_Name\" Value=\"Interior Flat\"/>" +
                Colorant("DEEP", "base1", "90", "FFFFFF") + Colorant("B1", "tint1", "5", "0000FF") + Colorant("Y3", "tint2", "0", "FFFF00") +
                "</cc:ColorRecipe></cc:DeviceColorValues></cc:Object>" +
                "<cc:Object Name=\"Sunny\" ObjectType=\"Standard\" Id=\"o2\">" +
                "<cc:TagCollection><cc:Tag Name=\"COLOR COLLECTION\" Value=\"Fandeck A\"/></cc:TagCollection>" +
                "<cc:ColorValues><cc:ReflectanceSpectrum ColorSpecification=\"cs2\" StartWL=\"400\">" + Reflectances(0.5) + "</cc:ReflectanceSpectrum>" +
                "<cc:ColorCIELab ColorSpecification=\"cs2\"><cc:L>90</cc:L><cc:A>0</cc:A><cc:B>60</cc:B></cc:ColorCIELab></cc:ColorValues>" +
                "<cc:DeviceColorValues><cc:ColorRecipe Name=\"S-F\" Units=\"Percent Volume\" ColorSpecification=\"cs2\">" +
                Colorant("DEEP", "base1", "95", "FFFFFF") + Colorant("Y3", "tint2", "5", "FFFF00") +
                "</cc:ColorRecipe></cc:DeviceColorValues></cc:Object>" +
                "</cc:ObjectCollection><cc:ColorSpecificationCollection>" +
                "<cc:ColorSpecification Id=\"cs1\"><cc:TristimulusSpec><cc:Illuminant>D65</cc:Illuminant><cc:Observer>10_Degree</cc:Observer></cc:TristimulusSpec>" +
                "<cc:MeasurementSpec><cc:GeometryChoice><cc:SingleAngle><cc:IlluminationAngle>45</cc:IlluminationAngle><cc:MeasurementAngle>0</cc:MeasurementAngle></cc:SingleAngle></cc:GeometryChoice>" +
                "<cc:WavelengthRange StartWL=\"400\" Increment=\"10\"/><cc:Device><cc:Model>Ci64</cc:Model><cc:SerialNumber>42</cc:SerialNumber></cc:Device></cc:MeasurementSpec></cc:ColorSpecification>" +
                "<cc:ColorSpecification Id=\"cs2\"><cc:TristimulusSpec><cc:Illuminant>A</cc:Illuminant><cc:Observer>2_Degree</cc:Observer></cc:TristimulusSpec>" +
                "<cc:MeasurementSpec><cc:GeometryChoice><cc:SphereGeometry>Specular_Included</cc:SphereGeometry></cc:GeometryChoice>" +
                "<cc:WavelengthRange StartWL=\"400\" Increment=\"10\"/><cc:Device><cc:Model>SP64</cc:Model></cc:Device></cc:MeasurementSpec></cc:ColorSpecification>" +
                "</cc:ColorSpecificationCollection></cc:Resources>" +
                "<ifs:IFSCollection xmlns:ifs=\"http://colorexchangeformat.com/CxF3-IFSCollectionFile\"><ifs:IFSFile Name=\"Interior Flat\"><![CDATA[" +
                IfsText.Replace("\n", "\r\n") + "]]></ifs:IFSFile></ifs:IFSCollection></cc:CxF>";
            // Returns the written file's path, which each test passes to the parsers.
            return folder.Write("line.cxf", text);
        }

        [Fact]
        public void Cxf3FileIsParsedWithItsSpecificationsRecipesAndIfsText()
        {
            using (var folder = new TempFolder())
            {
                var file = WriteCxf(folder);
                var logger = new ListLogger();
                int discarded = 0;

                var dicer = new CxfSlicerDicer(file);
                // IFS parts are keyed by the IFSFile Name attribute with ".ifs" appended.
                Assert.Equal(new[] { "Interior Flat.ifs" }, dicer.IFSParts.Keys.ToArray());
                // Saved with a UTF-8 byte order mark, the file reads the same.
                File.WriteAllText(file, File.ReadAllText(file), new UTF8Encoding(true));
                Assert.Equal(new[] { "Interior Flat.ifs" }, new CxfSlicerDicer(file).IFSParts.Keys.ToArray());
                Assert.Contains("szProductName=Interior Flat", dicer.IFSParts["Interior Flat.ifs"]);

                // discarded goes in by ref as 0 and is still 0 afterward, so neither standard was
                // discarded.
                var paintLine = new Cxf3Parser().ParseCxf3PaintLine(file, logger, ref discarded);

                Assert.Equal(0, discarded);
                Assert.Equal(new[] { "Ocean Blue", "Sunny" }, paintLine.Cxf3ColorItems.Select(c => c.ColorName).ToArray());
                var ocean = paintLine.Cxf3ColorItems[0];
                Assert.Equal("OB1", ocean.ColorNumber);
                Assert.Equal("999", ocean.ColorBarCode);
                // Sunny has no COLOR NUMBER tag, and its ColorNumber equals its name.
                Assert.Equal("Sunny", paintLine.Cxf3ColorItems[1].ColorNumber);
                var recipe = ocean.Cxf3Recipes.Single();
                Assert.Equal("Interior Flat", recipe.ProductName);
                Assert.Equal("Stir well", recipe.Comments);
                // Colorant Ids are upper-cased from "base1", "tint1" and "tint2".
                Assert.Equal(new[] { "BASE1", "TINT1", "TINT2" }, recipe.Colorants.Select(c => c.Id).ToArray());
                // Reflectances are scaled by 100: the first value written was 0.2.
                Assert.Equal(20.0, ocean.Cxf3Reflectances[0].ReflectanceValues[0], 6);

                var cs1 = paintLine.GetCxf3ColorSpecification("cs1");
                // A single angle of 45 for illumination and 0 for measurement maps to Zero45, and
                // D65 with 10_Degree maps to D65_10. The Device SerialNumber is kept as text.
                Assert.Equal(EGeometry.Zero45, cs1.Geometry);
                Assert.Equal(EIllumObs.D65_10, cs1.IlluminantObserver);
                Assert.Equal("42", cs1.SerialNumber);
                // The cs2 sphere with Specular_Included maps to the sphere geometry, and
                // illuminant A with 2_Degree maps to A_2.
                Assert.Equal(EGeometry.AlralioSphere, paintLine.GetCxf3ColorSpecification("cs2").Geometry);
                Assert.Equal(EIllumObs.A_2, paintLine.GetCxf3ColorSpecification("cs2").IlluminantObserver);
                // IFSFiles holds the text with Environment.NewLine breaks, so the lines just
                // before "IDNumber=1" end with the first [Colorant] header and its ID line.
                Assert.EndsWith("CAN3Enabled=0" + Environment.NewLine + "[Colorant]" + Environment.NewLine + "ID=DEEP", paintLine.IFSFiles["Interior Flat.ifs"].Substring(0, paintLine.IFSFiles["Interior Flat.ifs"].IndexOf("IDNumber=1", StringComparison.Ordinal)).TrimEnd());

                var colorants = new Cxf3Parser().GetCxf3colorants(file);
                // One entry is returned per colorant in each recipe, so DEEP and Y3 appear twice;
                // Distinct keeps the order first seen.
                Assert.Equal(new[] { "DEEP", "B1", "Y3" }, colorants.Select(c => c.Name).Distinct().ToArray());

                List<Cxf3ColorItem> fandeckColors;
                var specs = new Cxf3Parser().GetFandeckColorsForSource(file, out fandeckColors);
                // Both specifications come back, and each fandeck color keeps the id of the
                // specification it was measured with.
                Assert.Equal(2, specs.Count);
                Assert.Equal("cs2", fandeckColors[1].ColorSpecification);

                // A file that was never written and a document in the CxF v2 namespace both end in
                // Cxf3ParseException; Assert.Throws requires that exact type.
                Assert.Throws<Cxf3ParseException>(() => new Cxf3Parser().ParseCxf3PaintLine(folder.File_("none.cxf"), logger, ref discarded));
                var v2 = folder.Write("v2.cxf", "<CxF xmlns=\"http://colorexchangeformat.com/v2\"/>");
                Assert.Throws<Cxf3ParseException>(() => new Cxf3Parser().GetFandeckColorsForSource(v2, out fandeckColors));
            }
        }

        [Fact]
        public void IMatchPaintLineIsConvertedForTheSelectedGeometry()
        {
            using (var folder = new TempFolder())
            {
                var file = WriteCxf(folder);
                var logger = new ListLogger();
                var parser = new PaintLineParser();

                // Only standards measured with the requested geometry are kept. Sunny, measured
                // with cs2's sphere, is removed with a warning, and Ocean Blue's 0 % Y3 is dropped
                // from its recipe.
                var cansAndColorants = parser.ParseColoriMatchPaintLine(file, EGeometry.Zero45, logger);

                // The base DEEP is not among the colorants. B1 and Y3 both are, even though Y3's
                // zero amount was discarded.
                Assert.Equal(new[] { "B1", "Y3" }, cansAndColorants.Colorants.Select(c => c.Name).ToArray());
                Assert.Equal("#0000FF", cansAndColorants.Colorants[0].RGB);
                Assert.Contains(logger.Warnings, w => w.StartsWith("Removing Color [Sunny]"));
                Assert.Contains(logger.Warnings, w => w.StartsWith("Discarded colorant because of zero value - Name:Y3"));

                // Cans are passed in gallon, quart, pint order; the converter orders them by
                // volume, as the last assertion of this block shows.
                var canSizes = new List<CanNameVolume> { new CanNameVolume("Gallon", 128), new CanNameVolume("Quart", 32), new CanNameVolume("Pint", 16) };
                int recordsDiscarded, basesDiscarded;
                var data = parser.GetConverterData(cansAndColorants.Colorants, canSizes, false, false, logger,
                    out recordsDiscarded, out basesDiscarded, true, false, logger);

                Assert.Equal(1, recordsDiscarded);
                // Ocean Blue is the only formula left; its mask is 2 for the quart plus 4 for the
                // gallon, giving 6.
                var formula = data.MatchriteDatabaseColors.Single();
                // Cans sorted by volume: pint (bit 0, disabled in the IFS), quart (1), gallon (2).
                Assert.Equal(6, formula.CanSizeBitMask);
                Assert.Equal("DEEP", formula.FormulaColorItem.BaseIdentifierName);
                Assert.Equal("Quart", formula.FormulaColorItem.CanSize);
                Assert.Equal("Interior Flat", formula.FormulaColorItem.Option1Value);
                Assert.Equal("Ocean Blue", formula.FormulaColorItem.ColorCollectionItem.Name);
                Assert.Equal("1", formula.FormulaColorItem.PopupMessage);
                // Ocean's recipe comment becomes custom message 1.
                Assert.Equal(new[] { "Stir well" }, data.CustomMessages.ToArray());
                // 5 % tint over 90 % base, on the quart's 30 oz prefill.
                var blue = formula.FormulaColorItem.PigmentQuantityList.Single();
                Assert.Equal("B1", blue.PigmentName);
                // 30 × 5 / 90 ≈ 1.666667, compared to six decimal places.
                Assert.Equal(30.0 * 5 / 90, blue.Amount, 6);
                Assert.Equal(new[] { "Pint", "Quart", "Gallon" }, data.CanNameVolumeList.Select(c => c.Name).ToArray());

                var colorantsOnly = new PaintLineParser().ParseColoriMatchColorants(file, logger);
                // Only the enabled cans of the IFS text are listed; the pint has CAN3Enabled=0.
                Assert.Equal(new[] { "Quart", "Gallon" }, colorantsOnly.Cans.ToArray());

                IList<FandeckColor> fandeck;
                int discardedColors = 0;
                // Asking for the sphere geometry keeps Sunny and counts Ocean Blue, measured at
                // 45/0, as discarded; discardedColors goes in by ref as 0.
                Assert.Equal(1, new PaintLineParser().ParseCxfFandeckColors(file, false, EGeometry.AlralioSphere, out fandeck, logger, ref discardedColors));
                Assert.Equal("Sunny", fandeck[0].Name);
                Assert.Equal(1, discardedColors);

                // When the file holds no standard measured with the requested geometry, the
                // conversion throws Cxf3ParseException.
                Assert.Throws<Cxf3ParseException>(() => new PaintLineParser().ParseColoriMatchPaintLine(file, EGeometry.ColorgenSphere, new ListLogger()));
            }
        }

        [Fact]
        public void IfsFileIsReadForBasesColorantsAndCans()
        {
            using (var folder = new TempFolder())
            {
                // The file on disk has CRLF breaks and a trailing one, and the path-based lookups
                // below read it. ParseIFSFiles instead gets the LF text straight from the
                // dictionary value.
                var path = folder.Write("Interior Flat.ifs", IfsText.Replace("\n", "\r\n") + "\r\n");
                var parser = new IFSParser();

                var ifs = parser.ParseIFSFiles(new Dictionary<string, string> { { path, IfsText + "\n" } }).Single();
                Assert.Equal("Interior Flat", ifs.GetProductName());
                // CAN1 and CAN2 are enabled and CAN3 is not, so the cans split into quart and
                // gallon against pint.
                Assert.Equal(new[] { "Quart", "Gallon" }, ifs.GetEnabledCanSizes().ToArray());
                Assert.Equal(new[] { "Pint" }, ifs.GetDisabledCanSizes().ToArray());
                // A can with no Enabled line of its own counts as enabled, whatever other lines hold its digit.
                var noQuartFlag = IfsText.Replace("CAN1Enabled=1\n", "");
                Assert.Equal(new[] { "Quart", "Gallon" }, parser.ParseIFSFiles(new Dictionary<string, string> { { path, noQuartFlag } }).Single().GetEnabledCanSizes().ToArray());
                // ResinUnits=0 maps to fluid ounces, and bFullCombinatorial=1 maps to true.
                Assert.Equal(EResinUnit.FlOz, ifs.ResinUnit);
                Assert.True(ifs.FullCombinatorial);
                // DEEP, the colorant followed by [BaseData], is the only base. Ids are upper-cased
                // and Info becomes the display name.
                Assert.Equal(new[] { true, false, false }, ifs.GetColorants().Select(c => c.IsBase).ToArray());
                Assert.Equal("TINT2", ifs.GetColorants()[2].Id);
                Assert.Equal("Yellow", ifs.GetColorants()[2].DisplayName);
                // For IDNumber 1 and the gallon, the amount returned is the second field of
                // CAN2=1.3,120,8,30.
                Assert.Equal(120, ifs.GetPrefillAmountFlOz(1, "Gallon"));
                // MinorValue is the SHOT=48 value, kept as a string.
                Assert.Equal("48", ifs.GetDelimiters().MinorValue);

                Assert.Equal(new[] { "DEEP" }, parser.GetSortedBaseNames(path).ToArray());
                // Name lookup ignores case, so "y3" finds IDNumber 11; an unknown name gives -1.
                Assert.Equal(11, parser.GetColorantIdForColorantName(path, "y3"));
                Assert.Equal(-1, parser.GetColorantIdForColorantName(path, "R9"));
                Assert.Equal("B1", parser.GetNameForColorantId(path, 10));

                // The gallon line CAN2=1.3,120,8,30 gives PrefillOz 1.3 from its first field,
                // MaxFormulationVolumeOz 120 from its second and MaxCorrectionVolumeOz 30 from its
                // fourth. IdForDevice is 1, the value both the IDNumber line and the Base argument
                // hold.
                var base903 = parser.ParseBaseInfo(path, new Base("DEEP", "Deep Base", 1), new CanSize("Gallon", "Gallon", 128, 1));
                Assert.Equal(1, base903.IdForDevice);
                Assert.Equal(1.3, base903.PrefillOz, 6);
                Assert.Equal(120, base903.MaxFormulationVolumeOz, 6);
                Assert.Equal(30, base903.MaxCorrectionVolumeOz, 6);

                // An empty dictionary throws exactly System.Exception. Renaming CAN3 to a second
                // enabled Quart throws ApplicationException. Assert.Throws does not accept derived
                // types.
                Assert.Throws<Exception>(() => parser.ParseIFSFiles(new Dictionary<string, string>()));
                Assert.Throws<ApplicationException>(() => parser.ParseIFSFiles(new Dictionary<string, string> { { "dup.ifs", IfsText.Replace("CAN3=Pint", "CAN3=Quart").Replace("CAN3Enabled=0", "CAN3Enabled=1") } }));
            }
        }
    }
}
