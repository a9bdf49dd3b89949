/*
 * Runs the Update executable as a separate process under mono and checks its effect on a SQL
 * Server instance and on files. The checks cover which formula-book, paint-line and fandeck
 * databases end up attached, which .mdf files exist, what the crawler log and zip archives hold,
 * and the exit code and console text. Helper methods build inputs in the data directory or in a
 * per-test work folder and record part numbers in _made. Dispose drops the matching databases,
 * deletes their data-directory folders and removes the work folder. A part number becomes a
 * database name by removing its hyphen, and Attached, Formulas and Dispose all use that mapping.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using Ionic.Zip;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.Fandeck;
using SoldaTix.Linking;
using SoldaTix.Utility;
using Tests.WombatLegacy;
using WombatDao;
using WombatDao.MatchRite;
using WombatDao.PaintLine;
using WombatLegacy;
using WombatLegacy.Crf;
using WombatLegacy.Formulation;
using Xunit;

namespace Tests.WombatUpdate
{
    /// <summary>
    /// Test classes that carry the matching Collection attribute run one after another, which is
    /// needed because they share the data directory, the server instance and the executable.
    /// </summary>
    [CollectionDefinition("Update.exe", DisableParallelization = true)]
    public class UpdateExeCollection
    {
    }

    /// <summary>
    /// Update.exe run as a process under Mono, option by option, against the SQL Server stand-in's
    /// MATCHRITE instance and databases laid out in the program's data directory: formula books
    /// written through the formula-book engine (010), paint-line and fandeck .mdf files made through
    /// WombatDao (014). Each test removes what it made.
    /// </summary>
    [Collection("Update.exe")]
    public class UpdateExeTests : IDisposable
    {
        /// <summary>
        /// Connection string for the master catalog; Sql swaps the catalog by text replacement to
        /// reach one part's database. Pooling is off so that no pooled session stays open on a
        /// database the tests drop.
        /// </summary>
        private const string Master = "Data Source=localhost\\MATCHRITE;Initial Catalog=master;User ID=sa;Password=x;Pooling=false";
        private readonly string _data = WombatConfig.GetWombatDataDirectory();
        /// <summary>
        /// A work folder unique to each test instance, also used as the process working directory,
        /// which is where the crawler log is written.
        /// </summary>
        private readonly string _work = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Part numbers whose databases and data-directory folders Dispose removes.
        /// </summary>
        private readonly List<string> _made = new List<string>();

        public UpdateExeTests()
        {
            Directory.CreateDirectory(_work);
        }

        public void Dispose()
        {
            foreach (var part in _made)
            {
                // Database names are part numbers without hyphens, so CF705-9101 becomes
                // CF7059101. DB_ID guards the drop, so parts that were never attached are skipped.
                Sql("IF DB_ID('" + part.Replace("-", "") + "') IS NOT NULL DROP DATABASE [" + part.Replace("-", "") + "]");
                // Only folders under the data directory are deleted here; folders made under the
                // work folder are removed with it below.
                if (Directory.Exists(Path.Combine(_data, part)))
                {
                    Directory.Delete(Path.Combine(_data, part), true);
                }
            }
            Directory.Delete(_work, true);
        }

        private int Run(params string[] args)
        {
            // The executable is found by going three levels up from the test assembly into the
            // update project's Release output.
            var exe = Path.Combine(Path.GetDirectoryName(typeof(UpdateExeTests).Assembly.Location), "..", "..", "..",
                                   "012_WombatUpdate", "bin", "Release", "Update.exe");
            // Each argument is quoted, with backslashes doubled and quotes escaped, so paths with
            // spaces reach Update.exe as single arguments.
            var info = new ProcessStartInfo("mono", "\"" + Path.GetFullPath(exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")))
            {
                UseShellExecute = false, WorkingDirectory = _work, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                // Standard output is read to the end and standard error is drained before waiting,
                // so the child process cannot stall on a full pipe.
                Output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                // This is the exit code as the operating system reports it, so a -1 from the
                // program appears as 255, as a later assertion expects.
                return process.ExitCode;
            }
        }

        /// <summary>What Update.exe logged to the console.</summary>
        private string Output { get; set; }

        /// <summary>
        /// Runs one statement and returns the first column of the first row, or null for statements
        /// such as DROP that return no rows.
        /// </summary>
        private static object Sql(string sql, string catalog = "master")
        {
            using (var connection = new SqlConnection(Master.Replace("master", catalog)))
            {
                connection.Open();
                using (var command = new SqlCommand(sql, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        private static bool Attached(string part)
        {
            // Counts rows in sys.databases under the hyphen-free name; a count of exactly one
            // means the database is attached.
            return Sql("SELECT COUNT(*) FROM sys.databases WHERE name = '" + part.Replace("-", "") + "'").ToString() == "1";
        }

        /// <summary>A formula book with two colours, written through the formula-book engine.</summary>
        private string FormulaBook(string folder, string part)
        {
            // Only books written to the data directory are recorded for cleanup here; tests that
            // write elsewhere add the part to _made themselves when a run will attach its
            // database.
            if (folder == _data)
            {
                _made.Add(part);
            }
            var dir = Path.Combine(folder, part);
            // Minor unit 32 and sub-minor unit 2 match the second and third delimiter units below
            // and the NAME.DAT lines appended after the book is written.
            var data = new MatchriteDatabaseConverterData { MinorUnit = 32, SubMinorUnit = 2 };
            data.CanNameVolumeList.Add(new CanNameVolume("Quart", 32));
            // Two colours go into the book, which is why the tests expect 2 rows in FORMULAS after
            // conversion.
            data.MatchriteDatabaseColors.Add(Item("Red", "R1", "Interior", Pigment("KX", 1, 4), Pigment("B", 0, 16)));
            data.MatchriteDatabaseColors.Add(Item("Blue", "B2", "Exterior", Pigment("L", 0, 8)));
            var delimiters = new Delimiters(new DelimiterUnit("Ounces", 1, "", "Y"), new DelimiterUnit("32nds", 32, "", ""),
                                            new DelimiterUnit("Half", 2, "", ""), null, dir, "", part, "1.0");
            var installed = new InstalledDatabasesDao(folder);
            // The book is written into a subfolder named after the part under the given folder;
            // the logger's messages are not checked.
            new FormulaBookDaoGarrovia(new GarroviaDao(new Linker(), installed), null, installed)
                .CreateFormulaBook("Book " + part, data, delimiters, new ListLogger(), true, true);
            // Appended after creation, so the unit lines follow whatever the engine wrote to
            // NAME.DAT.
            File.AppendAllText(Path.Combine(dir, "NAME.DAT"), "major unit=1\nminor unit=32\nsub-minor unit=2\n");
            // Product names for the two Option1 values the colours use, Interior and Exterior.
            File.WriteAllText(Path.Combine(dir, "ProductNames.xml"),
                "<ProductNames><ProductName Name=\"Interior\"><Option ID=\"1\">Interior</Option></ProductName>" +
                "<ProductName Name=\"Exterior\"><Option ID=\"1\">Exterior</Option></ProductName></ProductNames>");
            return dir;
        }

        private static MatchriteDatabaseConverterDataItem Item(string name, string number, string option, params IPigmentQuantity[] pigments)
        {
            return new MatchriteDatabaseConverterDataItem
            {
                FormulaColorItem = new FormulaColorItem
                {
                    ColorCollectionItem = new ColorCollectionItem { Name = name, Number = number },
                    Option1Value = option, CanSize = "Quart", BaseDisplayName = "Deep", PopupMessage = "0",
                    PigmentQuantityList = pigments.ToList()
                }
            };
        }

        private static IPigmentQuantity Pigment(string name, float major, float minor)
        {
            return new PigmentQuantity { PigmentName = name, MajorAmount = major, MinorAmount = minor };
        }

        /// <summary>An empty paint-line database (paintline.mdf), made and detached through WombatDao.</summary>
        private string PaintLine(string part)
        {
            // Paint lines are made only in the data directory, so every one is recorded for
            // cleanup.
            _made.Add(part);
            var dir = Path.Combine(_data, part);
            Directory.CreateDirectory(dir);
            var factory = new PaintLineFactory();
            factory.CreateDatabase("Line " + part, part, "1.0", null, dir);
            // Detaching leaves only paintline.mdf in the folder, so the test can check that
            // Update.exe attaches it.
            factory.DetachDatabase(part, dir);
            return dir;
        }

        /// <summary>An empty fandeck database (fandeck.mdf), made and detached through WombatDao.</summary>
        private string Fandeck(string part)
        {
            _made.Add(part);
            var dir = Path.Combine(_data, part);
            // Only CreateFandeck and DetatchSQLDatabase are called here; the remaining constructor
            // arguments are an empty list and null.
            var dao = new SQLSchema2Dao(EApplicationType.Matchrite, new InstalledDatabasesDao(_data), new ProductNamesSqlFactory(), null,
                                        new List<IDatabase>(), new FandeckColorFactory(new ColorLib(), new ColorMath()));
            dao.CreateFandeck(dir, "Deck " + part, part, "1.0");
            dao.DetatchSQLDatabase(dir);
            return dir;
        }

        private static int Formulas(string part)
        {
            // Counts rows in the part's own database, whose name has no hyphen.
            return Convert.ToInt32(Sql("SELECT COUNT(*) FROM FORMULAS", part.Replace("-", "")));
        }

        [Fact]
        public void WithoutAnOptionEveryInstalledFormulaBookIsConverted()
        {
            var one = FormulaBook(_data, "CF705-9101");
            var two = FormulaBook(_data, "CF705-9102");

            // With no arguments, both books in the data directory get a formulabook.mdf, are
            // attached, and hold 2 formulas each.
            Assert.Equal(0, Run());

            foreach (var book in new[] { one, two })
            {
                Assert.True(File.Exists(Path.Combine(book, "formulabook.mdf")));
                Assert.True(Attached(Path.GetFileName(book)));
                Assert.Equal(2, Formulas(Path.GetFileName(book)));
            }
        }

        [Fact]
        public void PathConvertsTheFormulaBookInThatFolder()
        {
            var book = FormulaBook(_work, "CF705-9201");
            // The book sits under the work folder, so its part is added to _made by hand to cover
            // the database the run attaches.
            _made.Add("CF705-9201");
            // A book without its product names gets them made from the book.
            File.Delete(Path.Combine(book, "ProductNames.xml"));

            Assert.Equal(0, Run("/path:" + book));
            Assert.True(File.Exists(Path.Combine(book, "formulabook.mdf")));
            // They hold the product lines written with the book.
            Assert.Equal(new[] { "Exterior", "Interior" }, XDocument.Load(Path.Combine(book, "ProductNames.xml")).Root
                .Elements("ProductName").Select(e => (string)e.Attribute("Name")).OrderBy(n => n));
            Assert.Equal(2, Formulas("CF705-9201"));

            // A folder that does not exist is only a warning; one without a formula book fails with 1.
            Assert.Equal(0, Run("/path:" + Path.Combine(_work, "missing")));
            Assert.Contains("Could not find database path", Output);
            Directory.CreateDirectory(Path.Combine(_work, "empty"));
            Assert.Equal(1, Run("/path:" + Path.Combine(_work, "empty")));
        }

        [Fact]
        public void RecursivePathAddsTheSqlDatabaseToEachZipAndDropsItFromTheServer()
        {
            var source = Path.Combine(_work, "books");
            // The book is built outside the zips tree and then zipped flat, with its files at the
            // archive root, inside a folder named after the part.
            var book = FormulaBook(source, "CF705-9301");
            var zipFolder = Path.Combine(_work, "zips", "CF705-9301");
            Directory.CreateDirectory(zipFolder);
            var zipPath = Path.Combine(zipFolder, "CF705-9301.zip");
            using (var zip = new ZipFile())
            {
                zip.AddDirectory(book, "");
                zip.Save(zipPath);
            }
            var legal = Path.Combine(_work, "legal");
            Directory.CreateDirectory(legal);
            // The Any.All list names this part and one part that has no archive, and the run still
            // exits with 0.
            File.WriteAllText(Path.Combine(legal, "Any.All"), "CF705-9301\nCF999-1\n");
            _made.Add("CF705-9301");

            Assert.Equal(0, Run("/path:" + Path.Combine(_work, "zips"), "/recursive", "/anyall:" + legal));

            using (var zip = ZipFile.Read(zipPath))
            {
                Assert.NotNull(zip["formulabook.mdf"]);
            }
            // The crawler log lands in _work because Run sets that as the working directory; its
            // last line records the part and SUCCESS.
            Assert.Equal("CF705-9301,SUCCESS,", File.ReadAllLines(Path.Combine(_work, "crawler_log.csv")).Last());
            // The temporary database is dropped from the instance it was made on.
            Assert.False(Attached("CF705-9301"));

            // Done once, the archive is skipped unless /rebuild is given; /startat and /endat name
            // the range of folders by their own names.
            Assert.Equal(0, Run("/path:" + Path.Combine(_work, "zips"), "/recursive", "/anyall:" + legal, "/startat:cf705-9301", "/endat:CF705-9301"));
            Assert.Equal(zipPath + ",FAIL,Already proccessed", File.ReadAllLines(Path.Combine(_work, "crawler_log.csv")).Last());

            // An Any.All folder that is not there ends the program with -1.
            Assert.Equal(255, Run("/path:" + Path.Combine(_work, "zips"), "/recursive", "/anyall:" + Path.Combine(_work, "missing")));
        }

        [Fact]
        public void DeleteDatabaseRemovesTheFormulaBooksSqlDatabase()
        {
            var book = FormulaBook(_data, "CF705-9401");
            // Converting first attaches the database, so there is something to delete.
            Assert.Equal(0, Run("/path:" + book));
            Assert.True(Attached("CF705-9401"));

            Assert.Equal(0, Run("/DeleteDatabase:CF705-9401"));
            Assert.False(Attached("CF705-9401"));
            // Deletion removes the .mdf but keeps the rest of the book, such as NAME.DAT.
            Assert.False(File.Exists(Path.Combine(book, "formulabook.mdf")));
            Assert.True(File.Exists(Path.Combine(book, "NAME.DAT")));

            // An unknown part number is a warning, not a failure.
            Assert.Equal(0, Run("/DeleteDatabase:CF705-0000"));
            Assert.Contains("The database part number [CF705-0000] could not be found", Output);
        }

        [Fact]
        public void PaintLineDatabasesAreAttachedAndDeleted()
        {
            var line = PaintLine("CF903-9501");
            // PaintLine detached the database, so it starts out unattached.
            Assert.False(Attached("CF903-9501"));

            Assert.Equal(0, Run("/AttachAllPaintLineDatabases"));
            Assert.True(Attached("CF903-9501"));

            Assert.Equal(0, Run("/DeletePaintLineDatabase:CF903-9501"));
            Assert.False(Attached("CF903-9501"));
            Assert.False(File.Exists(Path.Combine(line, "paintline.mdf")));
        }

        [Fact]
        public void FandeckDatabasesAreAttachedAndDeleted()
        {
            var deck = Fandeck("CF706-9601");
            Assert.False(Attached("CF706-9601"));

            Assert.Equal(0, Run("/AttachAllFandeckDatabases"));
            Assert.True(Attached("CF706-9601"));

            Assert.Equal(0, Run("/DeleteFandeckDatabase:CF706-9601"));
            Assert.False(Attached("CF706-9601"));
            Assert.False(File.Exists(Path.Combine(deck, "fandeck.mdf")));
        }

        [Fact]
        public void DeleteAllDatabasesRemovesTheFormulaBookDatabases()
        {
            FormulaBook(_data, "CF705-9701");
            var line = PaintLine("CF903-9701");
            var deck = Fandeck("CF706-9701");
            Assert.Equal(0, Run("/AttachAllPaintLineDatabases"));
            Assert.Equal(0, Run("/AttachAllFandeckDatabases"));
            Assert.Equal(0, Run("/path:" + Path.Combine(_data, "CF705-9701")));
            // A database named UpdateKeep, not named after a part, with its file in the work
            // folder; it must survive /DeleteAllDatabases.
            Sql("IF DB_ID('UpdateKeep') IS NULL CREATE DATABASE [UpdateKeep] ON (NAME = k, FILENAME = '" + Path.Combine(_work, "keep.mdf") + "')");

            Assert.Equal(0, Run("/DeleteAllDatabases"));

            Assert.False(Attached("CF705-9701"));
            // Paint lines and fandecks, whose .mdf is their only copy, stay; so do databases not
            // named after a part number.
            Assert.True(Attached("CF903-9701") && File.Exists(Path.Combine(line, "paintline.mdf")));
            Assert.True(Attached("CF706-9701") && File.Exists(Path.Combine(deck, "fandeck.mdf")));
            Assert.True(Attached("UpdateKeep"));
            // Dispose cleans up only the parts in _made, so this extra database is dropped here.
            Sql("DROP DATABASE [UpdateKeep]");
        }
    }
}
