/*
 * Tests the new-template dialog and its models against a temporary definition file with two sizes.
 * The first test shows the real dialog modally. A WinForms timer, firing inside the dialog's
 * message loop, reads the listed names, selects one, reads the size labels and clicks Create. The
 * second test drives the adapter model directly: orientation and maximum filters, selection
 * mapping, the accept state and the cancel fallback.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlraLio.Retail.LabelDesigner;
using Dymo;
using Xunit;
using Orientation = Dymo.Orientation;

namespace Tests.LabelDesigner
{
    public class NewTemplateDialogTests
    {
        /// <summary>
        /// The asserts read sizes at 1440 units per inch. Tall's 1000 x 1584 shows as 0.69" x
        /// 1.10", and Wide Shipping's 9000 width is 6.25".
        /// </summary>
        private static DefinitionFileReader Definitions()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "[Wide Shipping]\nOrientation=Landscape\nWidth=9000\nHeight=3000\n" +
                                    "[Tall]\nOrientation=Portrait\nWidth=1000\nHeight=1584\n");
            return new DefinitionFileReader(file);
        }

        [Fact]
        public void DialogListsSizesOfCheckedOrientationWithinMaximumAndGivesChosenDefinition()
        {
            var reader = Definitions();
            // The Hashtable maps the definition name "Address (30252)" to the display name
            // "Address", which the dialog lists and the final assert maps back.
            var model = new NewTemplateModel(reader.LabelNames, new Hashtable { { "Address (30252)", "Address" } });
            var adapterModel = new NewTemplateAdapterModel(new LabelNameParser(reader));
            var view = new frmNew(null);
            var presenter = new NewTemplatePresenter(model, new NewTemplateAdapter(adapterModel, view));
            var shower = new NewTemplateDialogShower(adapterModel, model) { MaximumLabelWidth = 6000 };

            string[] shown = null;
            string english = null, metric = null;
            // Show() blocks in a modal loop, so the dialog is driven from this timer's Tick, which
            // runs on the UI thread inside that loop.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The timer is stopped first so the handler runs once.
                timer.Stop();
                var list = view.Controls.OfType<ListBox>().Single();
                shown = list.Items.Cast<string>().ToArray();
                list.SelectedItem = "Address";
                var sizes = view.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<Label>()).ToArray();
                english = sizes.Single(l => l.Name == "_sizeLabelEnglish").Text;
                metric = sizes.Single(l => l.Name == "_sizeLabelMetric").Text;
                view.Controls.OfType<Button>().Single(b => b.Text == "Create").PerformClick();
            };
            timer.Start();

            Assert.Equal(DialogResult.OK, shower.Show());
            // Wide Shipping is not listed: its width of 9000 exceeds MaximumLabelWidth 6000.
            Assert.Equal(new[] { "Address", "Catalog 30859", "Diskette (30258)" }, shown);
            Assert.Equal("3.50\" x 1.10\"", english);
            Assert.Equal("88.89mm x 27.88mm", metric);
            Assert.Equal("Address (30252)", shower.LabelSizeName);
        }

        [Fact]
        public void ModelsFilterByOrientationAndHeightAndFallBackToFirstEntry()
        {
            var reader = Definitions();
            var model = new NewTemplateModel(new[] { "Tall", "Diskette, Portrait (99015)", "Address (30252)" }, new Hashtable());
            var adapterModel = new NewTemplateAdapterModel(new LabelNameParser(reader));
            adapterModel.SetLabelList(model.DisplayList, model.DefinitionList);
            adapterModel.PreferredOrientation = Orientation.Portrait;
            Assert.Equal(new[] { "Diskette, Portrait (99015)", "Tall" }, adapterModel.FilteredList);

            // A height limit of 2000 drops the Diskette entry and keeps Tall at 1584.
            adapterModel.MaximumHeight = 2000;
            Assert.Equal(new[] { "Tall" }, adapterModel.FilteredList);
            Assert.Equal("0.69\" x 1.10\"", adapterModel.CurrentEnglishSize);

            // A name missing from the filtered list and null both give index 0, the first entry.
            adapterModel.SelectedFiltered = "Address (30252)";
            Assert.Equal(0, adapterModel.SelectedUnfilteredIndex);
            adapterModel.SelectedFiltered = null;
            Assert.Equal(0, adapterModel.SelectedUnfilteredIndex);

            // A width limit of 500 is below Tall's 1000, so nothing fits and accept is disabled.
            adapterModel.MaximumWidth = 500;
            Assert.False(adapterModel.AcceptEnabled);

            // Cancel leaves LabelSizeName at the first definition, "Tall".
            model.Cancel();
            Assert.Equal("Tall", model.LabelSizeName);
        }
    }
}
