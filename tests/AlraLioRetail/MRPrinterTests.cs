/*
 * Drives MRPrinter end to end against a real print queue named PDF, whose output lands in ~/PDF
 * and is inspected through lpstat and pdftotext. Each test writes label templates into
 * MRPrinter.TMPLATE_DIR and runs from a fresh temporary folder holding a Labels.def. Dispose
 * removes both. The filled label is read back from the static Printer object model. Job counts
 * taken before and after a print show how many jobs reached the queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using AlraLio.Retail;
using Dymo;
using Xunit;

namespace Tests.AlraLioRetail
{
    /// <summary>
    /// xUnit never runs classes of one collection at the same time, which matters because these
    /// tests change the process-wide current directory, the shared template folder and Printer's
    /// loaded label.
    /// </summary>
    [Collection("labels")]
    public class MRPrinterTests : IDisposable
    {
        private readonly string _cwd = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random name under the temp folder gives each test instance its own working folder.
        /// </summary>
        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public MRPrinterTests()
        {
            Directory.CreateDirectory(_work);
            Directory.CreateDirectory(MRPrinter.TMPLATE_DIR);
            // Labels.def is read from the host's current directory.
            File.WriteAllText(Path.Combine(_work, "Labels.def"), "[Shipping]\nOrientation=Portrait\nWidth=3060\nHeight=3960\n");
            // The current directory belongs to the whole process, so Dispose sets it back before
            // deleting the folder it points at.
            Directory.SetCurrentDirectory(_work);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_cwd);
            Directory.Delete(MRPrinter.TMPLATE_DIR, true);
            Directory.Delete(_work, true);
        }

        /// <summary>
        /// Writes a template in the text form the label reader takes: LABEL, PAPER and SIZE lines,
        /// then one tab-separated TEXT line per object. Any subfolder in name, such as a language
        /// folder, is created first.
        /// </summary>
        private static string Template(string name, string labelName, string paper, params string[] objects)
        {
            string path = Path.Combine(MRPrinter.TMPLATE_DIR, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "LABEL\t" + labelName + "\nPAPER\t" + paper + "\nSIZE\t3960 3060\n" +
                string.Join("", objects.Select(o => "TEXT\t" + o + "\n")));
            return path;
        }

        private static int PrintJobs()
        {
            // With -W all, completed jobs are listed too, so the count only grows and the
            // difference between two counts is the number of jobs queued in between.
            return ReadAll("lpstat", "-W all -o PDF").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        // The words of the newest PDF the CUPS PDF printer wrote (to ~/PDF) once its queue is empty,
        // in the order they were drawn, so each text object's lines stay apart.
        private static string[] PrintedWords()
        {
            // Polls at most 150 times 200 ms, about 30 seconds, for the queue to empty, and then
            // reads the newest file even if the queue has not emptied.
            for (int i = 0; i < 150 && ReadAll("lpstat", "-o PDF").Trim().Length > 0; i++)
                Thread.Sleep(200);
            string pdf = new DirectoryInfo(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF")).GetFiles("*.pdf")
                .OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
            // Splitting with null separators splits on any whitespace, and empty entries are
            // dropped.
            return ReadAll("pdftotext", "-raw \"" + pdf + "\" -").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string ReadAll(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, UseShellExecute = false });
            // Reading all output before WaitForExit keeps a child that fills the pipe from
            // blocking forever.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        private static string Text(string objectName)
        {
            // FindObject's result is passed straight on, so the object must exist on the label
            // currently loaded in Printer.
            return ((Printer.TextAttributes)Printer.GetAttributes(Printer.FindObject(objectName))).TBA.Text;
        }

        /// <summary>
        /// The placeholders are the pigment ID and its major, minor and sub-minor amounts; the
        /// other fields are fixed.
        /// </summary>
        private const string Pigment = "<Pigment ID=\"{0}\"><MajorAmount>{1}</MajorAmount><MinorAmount>{2}</MinorAmount><SubMinorAmount>{3}</SubMinorAmount>" +
                                       "<SubSubMinorAmount>0</SubSubMinorAmount><AmountString>x</AmountString><VolumeString>y</VolumeString><Amount>1</Amount></Pigment>";

        private static string PrintInfo(string printer, string delimiters)
        {
            // Quantity 2 asks for two copies of Job.lbl. The formula has one default can with
            // pigment B at amounts 1, 12, 1 and pigment KX at 0, 5, 0.
            return "<PrintInfo><Delimiters>" + delimiters + "</Delimiters><Printer>" + printer + "</Printer><Quantity>2</Quantity>" +
                   "<LabelTemplate>Job.lbl</LabelTemplate><LabelSize>Narrow</LabelSize><ColorName>Harbour Blue</ColorName>" +
                   "<DisplayData><Product ID=\"0\">Interior</Product><Product ID=\"1\">Eggshell</Product><Product ID=\"2\">Base A</Product></DisplayData>" +
                   "<Formula Code=\"HB-12\"><CanSize default=\"TRUE\"><Name>Gallon</Name><Volume>3.78</Volume><Base>Deep</Base><Barcode>1</Barcode>" +
                   string.Format(Pigment, "B", 1, 12, 1) + string.Format(Pigment, "KX", 0, 5, 0) + "</CanSize></Formula></PrintInfo>";
        }

        [Fact]
        public void PrintTemplateFillsTheTemplateFromThePrintInfoAndPrintsIt()
        {
            // The texts in angle brackets are what PrintTemplate replaces; TXT_FormulaC_ marks
            // where the formula columns go.
            Template("Job.lbl", "Shipping", "30258 Diskette",
                "TXT_ColorName_\t100 100 3700 300\t0\t1\t0\t0\tVerdana, 12, Bold\t<Color Name>",
                "TXT_Code_\t100 400 3700 300\t0\t1\t0\t0\tVerdana, 10, Regular\tCode: <code>",
                "TXT_Product_\t100 700 3700 700\t0\t1\t0\t0\tVerdana, 8, Regular\t<products>",
                "TXT_Date_\t100 1400 3700 300\t0\t1\t0\t0\tVerdana, 8, Regular\t<date>",
                "TXT_FormulaC_\t100 1800 3700 1200\t0\t1\t0\t0\tVerdana, 8, Regular\t<formula>");
            int jobs = PrintJobs();

            // The delimiters give Major unit 1 titled oz, Minor unit 384 titled 384ths, and
            // SubMinor unit 2 with no title.
            new MRPrinter().PrintTemplate(PrintInfo("PDF", "<Major><Title>oz</Title><unit>1</unit></Major><Minor><Title>384ths</Title><unit>384</unit></Minor><SubMinor><unit>2</unit></SubMinor>"));

            Assert.Equal("Harbour Blue", Text("TXT_ColorName_"));
            Assert.Equal("Code: HB-12", Text("TXT_Code_"));
            Assert.Equal("Interior\nEggshell\nBase A", Text("TXT_Product_"));
            Assert.Equal(DateTime.Now.ToShortDateString(), Text("TXT_Date_"));
            // FindObject gives 0 for the formula placeholder: it is gone from the label, and the
            // ColorantC, Major and Minor columns take its place.
            Assert.Equal(0, Printer.FindObject("TXT_FormulaC_"));
            // Each column is its title line (empty for ColorantC) and two blank lines, then one
            // line per pigment in formula order.
            Assert.Equal("\n\n\nB\nKX\n", Text("ColorantC"));
            // KX's major amount 0 is written as an empty line. In the Minor column below, B's 12
            // plus half a minor unit gives 12.500, while KX's 5 is written without decimals.
            Assert.Equal("oz\n\n\n1\n\n", Text("Major"));
            // No SubMinor title: its amount (1 of 2) is added to Minor as a decimal.
            Assert.Equal("384ths\n\n\n12.500\n5\n", Text("Minor"));
            // The printer has no "30258 Diskette" paper: one PrintDocument job a copy.
            Assert.Equal(jobs + 2, PrintJobs());
            // Each column is as wide as its title measured at the font's point size: printed at
            // that size, no value breaks.
            Assert.Subset(new HashSet<string>(PrintedWords()), new HashSet<string> { "oz", "384ths", "12.500" });
        }

        [Fact]
        public void PrintInfoWithoutDelimitersOrWithAnUnknownPrinterIsRefused()
        {
            Template("Job.lbl", "Shipping", "30258 Diskette", "TXT_ColorName_\t100 100 3700 300\t0\t1\t0\t0\tVerdana, 12, Bold\t<Color Name>");
            int jobs = PrintJobs();
            var printer = new MRPrinter();
            // Both refusals are a plain Exception whose message is the text
            // "InvalidLabelTemplateException", not an exception of that type.
            var noDelimiters = Assert.Throws<Exception>(() => printer.PrintTemplate(PrintInfo("PDF", "")));
            Assert.Equal("InvalidLabelTemplateException", noDelimiters.Message);
            var noPrinter = Assert.Throws<Exception>(() => printer.PrintTemplate(PrintInfo("Nowhere", "<Major><Title>Oz</Title></Major>")));
            Assert.Equal("InvalidLabelTemplateException", noPrinter.Message);
            // Neither refused call queues a job.
            Assert.Equal(jobs, PrintJobs());
            // A SubMinor title with no unit is not refused.
            printer.PrintTemplate(PrintInfo("PDF", "<Major><Title>oz</Title><unit>1</unit></Major><SubMinor><Title>1/2</Title></SubMinor>"));
            // Quantity 2 again gives two jobs, so the SubMinor without a unit does not stop the
            // print.
            Assert.Equal(jobs + 2, PrintJobs());
        }

        [Fact]
        public void PrintComSendsTheLoadedLabelStraightToAPrinterOfferingItsPaper()
        {
            // Takes the last paper size the PDF printer reports, so the template's paper is one
            // this printer offers.
            string paper = new PrinterSettings { PrinterName = "PDF" }.PaperSizes.Cast<PaperSize>().Last().PaperName;
            // Loads the label into Printer's static state, which PrintCOM prints without reading a
            // template itself.
            Printer.ReadLabelFile(Template("Direct.lbl", "Shipping", paper, "Name\t100 100 3700 300\t0\t0\t0\t0\tVerdana, 12, Bold\tHarbour Blue"));
            int jobs = PrintJobs();

            new MRPrinter().PrintCOM("PDF", 3, 0, "");

            // PrintTemplate's unmatched paper gave one job per copy, but this call adds a single
            // job.
            Assert.Equal(jobs + 1, PrintJobs());
        }

        [Fact]
        public void TemplateSizeAndOrientationComeFromTheTemplatesLabel()
        {
            var printer = new MRPrinter();
            var definitions = new DefinitionFileReader("Labels.def");
            string shipping = Template("Shipping.lbl", "Shipping", "30258 Diskette", "Name\t0 0 100 100\t0\t0\t0\t0\tVerdana, 8, Regular\tx");
            string unknown = Template("Unknown.lbl", "Unknown", "30258 Diskette", "Name\t0 0 100 100\t0\t0\t0\t0\tVerdana, 8, Regular\tx");

            // TemplateSize joins the two numbers of the SIZE line, "3960 3060", into "39603060".
            Assert.Equal("39603060", printer.TemplateSize(shipping));
            // The orientation comes from the [Shipping] section of Labels.def, found by the
            // template's LABEL name.
            Assert.Equal(Orientation.Portrait, printer.GetTemplateOrientation(shipping, definitions));
            // A label name absent from Labels.def falls back to Landscape.
            Assert.Equal(Orientation.Landscape, printer.GetTemplateOrientation(unknown, definitions));
            // A missing template file throws rather than giving an empty size.
            Assert.Throws<Exception>(() => printer.TemplateSize(shipping + ".missing"));
        }

        [Fact]
        public void LanguageTemplateIsTheOneInTheLanguageFolderWithTheSameLabelId()
        {
            const string obj = "\t0 0 100 100\t0\t0\t0\t0\tVerdana, 8, Regular\tx";
            // Templates are matched by an object named LABELID_ plus a number; Wide.lbl and
            // fr\Large.lbl share 6, fr\Etroite.lbl has 2.
            Template("Wide.lbl", "Shipping", "p", "LABELID_6" + obj);
            Template(@"fr\Etroite.lbl", "Shipping", "p", "LABELID_2" + obj);
            Template(@"fr\Large.lbl", "Shipping", "p", "LABELID_6" + obj);
            var printer = new MRPrinter();

            // "French" leads to the fr folder, where the template sharing Wide.lbl's id 6 is
            // chosen.
            Assert.Equal(@"fr\Large.lbl", printer.GetLanguageTemplateName("Wide.lbl", "French"));
            // Given "FRENCH" and "Narrow", the Ex form returns the id 2 template instead of the
            // one matching Wide.lbl's id, and the upper-case language name is still accepted.
            Assert.Equal(@"fr\Etroite.lbl", printer.GetLanguageTemplateNameEx("Wide.lbl", "FRENCH", "Narrow"));
            // When no template is found for German, a plain Exception carries this message.
            Assert.Equal("Could not get new Template name from changed Language",
                Assert.Throws<Exception>(() => printer.GetLanguageTemplateName("Wide.lbl", "German")).Message);
        }
    }
}
