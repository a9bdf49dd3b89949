/*
 * Drives the static Printer label API through one session: it reads a tab-separated label file,
 * lists and finds its objects, edits text attributes, adds, reorders and deletes objects, and
 * draws the label onto a bitmap's device context. Every call works on the one current label that
 * Printer keeps, so each step sees the changes of the step before. The collection with
 * DisableParallelization stops its tests from running alongside others.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Dymo;
using Xunit;

namespace Tests.Dymo
{
    /// <summary>The label engine keeps one current label, so its tests run one at a time.</summary>
    [CollectionDefinition("labels", DisableParallelization = true)]
    public class LabelEngineCollection
    {
    }

    [Collection("labels")]
    public class PrinterTests
    {
        [Fact]
        public void LabelFileObjectsAreListedFoundEditedAndDrawn()
        {
            string file = Path.GetTempFileName();
            // Each line is a record type followed by tab-separated fields; only TXT_Name_, whose
            // text is <Name>, counts as a variable object below, and the escaped \n in the caption
            // is kept as two characters in the file.
            File.WriteAllText(file, "LABEL\tAddress (30252)\nPAPER\t30252 Address\nSIZE\t5040 1581\n" +
                "TEXT\tTXT_Name_\t100 100 3000 400\t0\t1\t0\t0\tVerdana, 12, Bold\t<Name>\n" +
                "TEXT\tCaption\t100 600 4000 600\t0\t0\t0\t0\tVerdana, 10, Regular\tPaint\\nlabel\n" +
                "RECTANGLE\tFrame\t0 0 5000 1500\t0\t0\t1\t0\t0xFFFFFF\n");

            Assert.Equal(Printer.BOOL.TRUE, Printer.ReadLabelFile(file));
            var info = new Printer.LabelInfo();
            Printer.GetLabelInfo(ref info);
            Assert.Equal("Address (30252)", info.LabelName);
            Assert.Equal(5040, info.PaperSize.x);
            // Enumeration follows the order of the objects in the file.
            Assert.Equal(new[] { "TXT_Name_", "Caption", "Frame" }, Printer.EnumLabelObjects().Select(o => o.ObjName));
            Assert.Equal(new[] { "TXT_Name_" }, Printer.EnumVariableObjects().Select(o => o.ObjName));

            int id = Printer.FindObject("Caption");
            var attr = (Printer.TextAttributes)Printer.GetAttributes(id);
            // The two characters \n in the file come back as a real line break.
            Assert.Equal("Paint\nlabel", attr.TBA.Text);
            Assert.Equal("Verdana, 10, Regular", attr.TBA.Font1);
            attr.TBA.Text = "Mixed to order";
            // SetAttributes writes the edited text back, and reading the object again must show
            // it.
            Assert.Equal(Printer.BOOL.TRUE, Printer.SetAttributes(id, attr));
            Assert.Equal("Mixed to order", ((Printer.TextAttributes)Printer.GetAttributes(id)).TBA.Text);

            var extra = new Printer.TextAttributes();
            extra.TBA.Text = "x";
            // AddObject returns the new object's id, which FindObject must give back for the same
            // name.
            int added = Printer.AddObject("Extra", new Printer.RECT(0, 500, 0, 200), Printer.ROTATION.ROTATE_0, extra);
            Assert.Equal(added, Printer.FindObject("Extra"));
            // Bringing an object to front moves it to the end of the enumeration; sending one to
            // back, further down, moves it to the start.
            Assert.Equal(Printer.BOOL.TRUE, Printer.BringObjectToFront(Printer.FindObject("TXT_Name_")));
            Assert.Equal("TXT_Name_", Printer.EnumLabelObjects().Last().ObjName);
            Assert.Equal(Printer.BOOL.TRUE, Printer.DeleteLabelObject(added));
            // After the delete, FindObject returns 0 for the removed name.
            Assert.Equal(0, Printer.FindObject("Extra"));
            var logo = new Printer.GraphicAttributes { FileName = "logo.bmp", Border = 3 };
            int graphic = Printer.AddObject("Logo", new Printer.RECT(0, 500, 0, 500), Printer.ROTATION.ROTATE_0, logo);
            var logoRead = (Printer.GraphicAttributes)Printer.GetAttributes(graphic);
            Assert.Equal("logo.bmp", logoRead.FileName);
            Assert.Equal(3, logoRead.Border);
            Assert.Equal(Printer.BOOL.TRUE, Printer.SendObjectToBack(graphic));
            Assert.Equal("Logo", Printer.EnumLabelObjects().First().ObjName);
            // A missing file returns FALSE rather than throwing.
            Assert.Equal(Printer.BOOL.FALSE, Printer.ReadLabelFile(file + ".missing"));

            using (var bmp = new Bitmap(400, 150))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    // GetHdc locks the Graphics until ReleaseHdc, so Printer draws through the raw
                    // handle and the handle is released before the Graphics is disposed.
                    IntPtr hdc = g.GetHdc();
                    Assert.Equal(Printer.BOOL.TRUE, Printer.OutputXY(0, 0, hdc));
                    g.ReleaseHdc(hdc);
                }
                // Counts pixels darker than half brightness in rows 40 to 99, where the drawn text
                // must produce more than 50 of them.
                int dark = 0;
                for (int x = 0; x < bmp.Width; x++)
                    for (int y = 40; y < 100; y++)
                        if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
                Assert.True(dark > 50, "the caption is drawn on the device context");
            }
        }
    }
}
