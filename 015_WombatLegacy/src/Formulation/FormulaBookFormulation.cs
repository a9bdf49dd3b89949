/*
 * Serialises one formula-book colour item into a PaintOptions XML string and hands it to a COM
 * formulation engine. LogFormulation drives the whole path. GetXmlForFormulationEngine reads the
 * injected item to build the display data, and CreateFormulaElement adds the can size and one
 * Pigment node per pigment quantity through CreatePigmentNode. The CreateFormulation delegate then
 * supplies the engine instance. The item is the only shared state and is only read here, so each
 * call rebuilds the XML from its current values.
 */
using System;
using System.Drawing;
using System.Xml.Linq;
using FORMULATIONLib;
using SoldaTix;

namespace WombatLegacy.Formulation
{
    /// <summary>
    /// Handles tinting for Formula Book type color collections
    /// </summary>
    public class FormulaBookFormulation : IFormulaBookFormulation
    {
        private readonly IFormulaColorItem _formulaColorItem;

        //makes this test-able
        public CreateFormulationDelegate CreateFormulation = () =>
        {
            // The default factory resolves the COM class registered under this CLSID and creates
            // an instance. Tests can assign a different delegate to the public field before
            // LogFormulation runs.
            var type = Type.GetTypeFromCLSID(new Guid("DD3C3A4D-ED52-11D4-8787-00C04F394BAD"));
            var obj = (MR_Formulation)Activator.CreateInstance(type);
            return obj;
        };

        public FormulaBookFormulation(IFormulaColorItem formulaColorItem)
        {
            _formulaColorItem = formulaColorItem;
        }

        /// <summary>
        /// Builds the formula book xml and passes it to the formulation engine.
        /// </summary>
        public void LogFormulation()
        {
            var formulationText = GetXmlForFormulationEngine();
            // A new engine instance is created on every call, and only after the XML is built, so
            // a failure while building never creates the COM object.
            IMR_Formulation mrFormulation = CreateFormulation();
            mrFormulation.FormulateUsingStrings(formulationText);
        }

        private string GetXmlForFormulationEngine()
        {
            var x = new XDocument();

            XElement options = new XElement("PaintOptions");
            XElement formulabook = new XElement("FormulaBook");
            options.Add(formulabook);

            XElement displaydata = new XElement("DisplayData");
            XElement paintDatabase = new XElement("PaintDatabase");

            // This is a TimeSpan since the Unix epoch. The cast below truncates its fractional
            // seconds, e.g. 1000.9 seconds becomes 1000.
            var secondsSinceEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1);

            displaydata.SetElementValue("TransactionId", (long)secondsSinceEpoch.TotalSeconds);
            displaydata.SetElementValue("Mode", "FormulaBook");

            // SetElementValue drops the element when the value is null, so a null collection name
            // leaves out Name and ColorSource. Name also lands after FormulaBook in the output
            // because that child was added first.
            options.SetElementValue("Name", _formulaColorItem.ColorCollectionItem.ColorCollection);
            displaydata.SetElementValue("ColorSource", _formulaColorItem.ColorCollectionItem.ColorCollection);
            displaydata.SetElementValue("BaseName", _formulaColorItem.BaseDisplayName);

            XElement product = new XElement("Product");
            product.SetAttributeValue("ID", "0");
            // SetValue throws on null, hence the empty-string fallback. Products 0 to 2 carry
            // Option1Value to Option3Value in that order.
            product.SetValue(_formulaColorItem.Option1Value ?? "");
            displaydata.Add(product);

            product = new XElement("Product");
            product.SetAttributeValue("ID", "1");
            product.SetValue(_formulaColorItem.Option2Value ?? "");
            displaydata.Add(product);

            product = new XElement("Product");
            product.SetAttributeValue("ID", "2");
            product.SetValue(_formulaColorItem.Option3Value ?? "");
            displaydata.Add(product);

            displaydata.SetElementValue("ColorName", _formulaColorItem.ColorCollectionItem.Name);
            displaydata.SetElementValue("ColorNumber", _formulaColorItem.ColorCollectionItem.Number);

            // PaintDatabase is added before DisplayData, so it comes first under FormulaBook in
            // the output.
            formulabook.Add(paintDatabase);
            formulabook.Add(displaydata);

            paintDatabase.Add(CreateFormulaElement());

            x.Add(options);

            var sXml = x.ToString();

            return sXml;
        }

        private XElement CreateFormulaElement()
        {
            var el = new XElement("Formulation");
            el.SetAttributeValue("Mode", "Formulation");

            var formulaInfo = new XElement("FormulaInfo");
            el.Add(formulaInfo);

            var formula = new XElement("Formula");
            formulaInfo.Add(formula);
            formula.SetAttributeValue("ID", "0");

            var canSize = new XElement("CanSize");
            canSize.SetAttributeValue("default", "TRUE");

            // CanSize holds Name, Volume and Base first, then one Pigment child per entry in
            // PigmentQuantityList. An empty list leaves only those three fields.
            canSize.SetElementValue("Name", _formulaColorItem.CanSize);
            canSize.SetElementValue("Volume", _formulaColorItem.CanVolume);
            canSize.SetElementValue("Base",_formulaColorItem.BaseDisplayName);

            formula.Add(canSize);

            foreach (var pigmentQuantity in _formulaColorItem.PigmentQuantityList)
            {
                canSize.Add(CreatePigmentNode(pigmentQuantity));
            }
            return el;
        }

        private static XElement CreatePigmentNode(IPigmentQuantity pigmentQuantity)
        {
            var el = new XElement("Pigment");
            el.SetAttributeValue("ID", pigmentQuantity.PigmentName);

            // ToHtml turns the Color into HTML colour text, e.g. an unnamed colour with R=255,
            // G=128, B=0 becomes #FF8000.
            el.SetElementValue("RGB", ColorTranslator.ToHtml(pigmentQuantity.RGB));
            el.SetElementValue("MajorAmount", pigmentQuantity.MajorAmount);
            el.SetElementValue("MinorAmount", pigmentQuantity.MinorAmount);
            el.SetElementValue("SubMinorAmount", pigmentQuantity.SubMinorAmount);
            el.SetElementValue("SubSubMinorAmount", pigmentQuantity.SubSubMinorAmount);
            el.SetElementValue("AmountString", pigmentQuantity.DispenserAmount);
            el.SetElementValue("VolumeString", pigmentQuantity.DispenserVolume);
            el.SetElementValue("Amount", pigmentQuantity.Amount);
            el.SetElementValue("IsColorSwatchVisible", pigmentQuantity.IsColorSquareVisible);

            return el;
        }
    }
}
