/*
 * Covers three helpers. ThreadUtils retries a failing action up to a limit. XmlSerializationHelper
 * writes and reads XML files and refuses documents with a DTD. Base803.FromXML builds a base from
 * its options element.
 */
using System;
using System.IO;
using System.Xml.Linq;
using global::SoldaTix;
using global::SoldaTix.Linking;
using global::SoldaTix.Paint;
using Xunit;
using Tests.WombatLegacy;

namespace Tests.SoldaTix
{
    public class UtilityTests
    {
        [Fact]
        public void RetryRunsUntilTheActionSucceedsAndRethrowsTheLastFailure()
        {
            int calls = 0;
            // The action throws twice and succeeds on the third of at most 5 attempts.
            ThreadUtils.RunActionWaitIfException(() => { if (++calls < 3) throw new IOException("busy"); }, 5, 1);
            Assert.Equal(3, calls);

            calls = 0;
            // With a limit of 2, both attempts fail and the last exception is rethrown unchanged,
            // message included.
            var ex = Assert.Throws<IOException>(() => ThreadUtils.RunActionWaitIfException(() => { calls++; throw new IOException("still busy"); }, 2, 1));
            Assert.Equal("still busy", ex.Message);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void XmlFilesRoundTripAndDtdsAreRefused()
        {
            using (var dir = new TempFolder())
            {
                var file = Path.Combine(dir.Path, "index.xml");
                var index = new ColorDesignerIndex { Fandecks = new Fandecks { FandeckList = new System.Collections.Generic.List<Fandeck> { new Fandeck { PartNumber = "F706" } } } };

                Assert.True(XmlSerializationHelper.Serialize(file, index));
                Assert.Equal("F706", XmlSerializationHelper.Deserialize<ColorDesignerIndex>(file).Fandecks.FandeckList[0].PartNumber);
                // A missing file yields null rather than an exception.
                Assert.Null(XmlSerializationHelper.Deserialize<ColorDesignerIndex>(Path.Combine(dir.Path, "none.xml")));

                // The inline DOCTYPE with an entity declaration makes reading throw
                // InvalidOperationException.
                var dtd = dir.Write("dtd.xml", "<?xml version=\"1.0\"?><!DOCTYPE ColorDesignerIndex [<!ENTITY x \"y\">]><ColorDesignerIndex/>");
                Assert.Throws<InvalidOperationException>(() => XmlSerializationHelper.Deserialize<ColorDesignerIndex>(dtd));
            }
        }

        [Fact]
        public void BaseIsReadFromItsOptionsElement()
        {
            var b = Base803.FromXML(XElement.Parse("<Base><value>B1</value><RetailName>Deep Base</RetailName><CalSetID>3</CalSetID><WhiteColorantID>7</WhiteColorantID><TopoffColorantID>9</TopoffColorantID><OverfillPercent>2.5</OverfillPercent><PrefillPercent>90</PrefillPercent></Base>"));

            // The third constructor value, 0, has no element in the XML.
            Assert.Equal(new Base803("B1", "Deep Base", 0, 3, 7, 9, 2.5f, 90f), b);
            // Without a RetailName, the display name falls back to the value.
            Assert.Equal("B2", Base803.FromXML(XElement.Parse("<Base><value>B2</value></Base>")).DisplayName);
            // A base without a value element is rejected.
            Assert.Throws<ApplicationException>(() => Base803.FromXML(XElement.Parse("<Base><RetailName>x</RetailName></Base>")));
        }
    }
}
