/*
 * Covers several small readers of database folders. NameDat and NameDatBuilder handle the NAME.DAT
 * header, CustomMessageFactory reads a message XML, and LabelTemplateTypeFactory maps template
 * names. DefaultCanSize is checked with and without CANSIZES.INI, and WombatConfig reads values
 * from the registry. Each test writes its files into a TempFolder, which the using block disposes
 * at the end.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SoldaTix;
using SoldaTix.CanSizes;
using WombatLegacy;
using WombatLegacy.Dao;
using WombatLegacy.Printer;
using Xunit;

namespace Tests.WombatLegacy
{
    public class NameDatAndSmallFilesTests
    {
        [Fact]
        public void NameDatReadsHeaderAndTheFourUnitLevels()
        {
            using (var folder = new TempFolder())
            {
                // Three header lines give part number, version and name; the keyed lines after
                // them define the major, minor and sub-minor levels.
                folder.Write("name.dat", string.Join("\r\n",
                    "705-1234", "2.1", "Demo Water",
                    "major title=Ounces", "major unit=1", "major prefix=", "major suffix=Y",
                    "minor title=Shots", "minor unit=48", "minor prefix=", "minor suffix=",
                    "sub-minor title=Half", "sub-minor unit=none", "termination string=#") + "\r\n");

                var nameDat = new NameDat(folder.Path);

                Assert.Equal("705-1234", nameDat.PartNumber);
                Assert.Equal("2.1", nameDat.Version);
                Assert.Equal("Demo Water", nameDat.Name);
                // With part number 705-1234 the database type is UniversalWaterBased; the 703-1
                // file in the next test gives ColorantDesigner.
                Assert.Equal(EDatabaseType.UniversalWaterBased, nameDat.DatabaseType);
                Assert.Equal(48f, nameDat.MinorUnit);
                Assert.True(nameDat.IsMinorDefined);
                // "sub-minor unit=none" leaves the sub-minor level undefined, while minor, with
                // unit 48, is defined.
                Assert.False(nameDat.IsSubMinorDefined);
                Assert.Equal("Y", nameDat.MajorSuffix);
                Assert.Equal("#", nameDat.TerminationString);
            }
        }

        [Fact]
        public void NameDatShortFormAndItsErrors()
        {
            using (var folder = new TempFolder())
            {
                // The short form names only "shot size" and "half shots". The minor level takes
                // the title "Shots" and unit 32, and half shots=1 gives a sub-minor unit of 2.
                folder.Write("name.dat", "703-1\n1\nDemo\nshot size=32\nhalf shots=1\n");
                var nameDat = new NameDat(folder.Path);
                Assert.Equal(EDatabaseType.ColorantDesigner, nameDat.DatabaseType);
                Assert.Equal("Shots", nameDat.MinorTitle);
                Assert.Equal(32f, nameDat.MinorUnit);
                Assert.Equal(2f, nameDat.SubMinorUnit);

                // A key NameDat does not know throws NotImplementedException.
                folder.Write("name.dat", "703-1\n1\nDemo\ncolour=red\n");
                Assert.Throws<NotImplementedException>(() => new NameDat(folder.Path));

                // With the folder present but name.dat gone, the constructor throws
                // FileNotFoundException; a folder that does not exist throws ArgumentException.
                File.Delete(folder.File_("name.dat"));
                Assert.Throws<FileNotFoundException>(() => new NameDat(folder.Path));
                Assert.Throws<ArgumentException>(() => new NameDat(Path.Combine(folder.Path, "missing")));
            }
        }

        [Fact]
        public void NameDatBuilderWritesTheFileNameDatReadsBack()
        {
            using (var folder = new TempFolder())
            {
                var dbFolder = Path.Combine(folder.Path, "db");
                // The arguments come as folder, name, part number, version, but the file is
                // written as part number, version, name, the order NameDat reads. The "db" folder
                // does not exist before this call.
                new NameDatBuilder().BuildNameDatFile(dbFolder, "Demo Line", "703-99", "4");

                Assert.Equal(new[] { "703-99", "4", "Demo Line" }, File.ReadAllLines(Path.Combine(dbFolder, "NAME.DAT")));
                var nameDat = new NameDat(dbFolder);
                Assert.Equal("703-99", nameDat.PartNumber);
                Assert.Equal("Demo Line", nameDat.Name);
            }
        }

        [Fact]
        public void CustomMessagesAreLookedUpById()
        {
            using (var folder = new TempFolder())
            {
                var factory = new CustomMessageFactory();
                // With no CustomMessage.xml the factory returns null.
                Assert.Null(factory.CreateCustomMessageHolder(folder.Path));

                folder.Write("CustomMessage.xml", "<Messages><Message ID=\"1\">Stir well</Message><Message ID=\"7\">Two coats</Message></Messages>");
                var holder = factory.CreateCustomMessageHolder(folder.Path);

                Assert.Equal("Two coats", holder.GetMessage(7));
                Assert.True(holder.HasMessage(1));
                Assert.False(holder.HasMessage(2));
                // An unknown id gives an empty string, not null or an exception.
                Assert.Equal("", holder.GetMessage(2));
            }
        }

        [Fact]
        public void LabelTemplateNamesMapBetweenLanguagesAndTypes()
        {
            // The German name maps to RoundedPortrait and any unknown name to Custom, whose
            // English name is the string passed in.
            Assert.Equal(ELabelTemplateType.RoundedPortrait, LabelTemplateTypeFactory.GetLabelTemplateType("Hochformat Abgerundet"));
            Assert.Equal(ELabelTemplateType.Custom, LabelTemplateTypeFactory.GetLabelTemplateType("My own"));
            Assert.Equal("Rounded Portrait", LabelTemplateTypeFactory.GetEnglishLabelTemplateName(ELabelTemplateType.RoundedPortrait, null));
            Assert.Equal("My own", LabelTemplateTypeFactory.GetEnglishLabelTemplateName(ELabelTemplateType.Custom, "My own"));
            // Forcing landscape maps RoundedPortrait to RoundedLandscape and WidePortrait to
            // WideStandard.
            Assert.Equal(ELabelTemplateType.RoundedLandscape, LabelTemplateTypeFactory.GetLabelTemplateForceToLandscape(ELabelTemplateType.RoundedPortrait));
            Assert.Equal(ELabelTemplateType.WideStandard, LabelTemplateTypeFactory.GetLabelTemplateForceToLandscape(ELabelTemplateType.WidePortrait));
        }

        [Fact]
        public void DefaultCanSizesComeFromCansizesIniElseTheBuiltInList()
        {
            using (var folder = new TempFolder())
            {
                // Without CANSIZES.INI the 20 built-in cans are returned, the second being the
                // gallon with volume 128.
                var builtIn = new DefaultCanSize(folder.Path, new CanSizeIniFactory()).LoadDefaultCanSizes();
                Assert.Equal(20, builtIn.Count);
                Assert.Equal("Gallon", builtIn[1].Name);
                Assert.Equal(128f, builtIn[1].Volume);

                // With the INI present, its Count entries replace the built-in list, in [Can1],
                // [Can2] order.
                folder.Write("CANSIZES.INI", "[CanSizes]\r\nCount=2\r\nDefault=1\r\n[Can1]\r\nName=Litre\r\nShortName=L\r\nVolume=33.814\r\n[Can2]\r\nName=Tin\r\nShortName=T\r\nVolume=8\r\n");
                var fromIni = new DefaultCanSize(folder.Path, new CanSizeIniFactory()).LoadDefaultCanSizes();
                Assert.Equal(new[] { "Litre", "Tin" }, fromIni.Select(c => c.Name).ToArray());
                Assert.Equal(33.814f, fromIni[0].Volume);
            }
        }

        [Fact]
        public void WombatConfigReadsTheInstallPathFromTheRegistry()
        {
            // Writes the InstallPath and PatchName values under HKEY_LOCAL_MACHINE that
            // WombatConfig reads back below.
            using (var key = Registry.LocalMachine.CreateSubKey("Software\\AlraLio\\MatchRite ColorDesigner"))
            {
                key.SetValue("InstallPath", "/opt/colordesigner");
                key.SetValue("PatchName", "SP2");
            }

            Assert.Equal("/opt/colordesigner", WombatConfig.GetInstallDirectory());
            Assert.Equal("SP2", WombatConfig.GetPatchName());
            // The data directory path ends with the part number given.
            Assert.EndsWith("703-5", WombatConfig.GetWombatDataDirectoryForPartNumber("703-5"));
        }
    }
}
