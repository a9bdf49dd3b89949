/*
 * Writes base-barcode items to BaseBarcodes.xml in the given directory. The file has a Bases root
 * with one BaseSelect per item and one Barcode child per can size, the layout BaseBarcodeReader
 * reads back. XDocument.Save creates the file or overwrites it.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using SoldaTix.BaseBarcode;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeWriter : IBaseBarcodeWriter
    {
        private const string BaseBarcodesXmlFile = "BaseBarcodes.xml";

        public void WriteFile(IEnumerable<BaseBarcodeItem> items, string directory)
        {
            XElement xml = new XElement("Bases");

            foreach (BaseBarcodeItem item in items)
            {
                XElement baseSelect = new XElement("BaseSelect");
                // SetAttributeValue with a null value adds no attribute, and the reader then
                // reports that attribute as an empty string.
                baseSelect.SetAttributeValue("UseType", item.UseType);
                baseSelect.SetAttributeValue("Sheen", item.Sheen);
                baseSelect.SetAttributeValue("Product", item.Product);
                baseSelect.SetAttributeValue("Base", item.Base);
                
                foreach (CansizeBarcode cansizeBarcode in item.CanSizeBarcodes)
                {
                    XElement barcode = new XElement("Barcode");
                    barcode.SetAttributeValue("Cansize", cansizeBarcode.CanSizeIndex);
                    barcode.SetValue(cansizeBarcode.Barcode);
                    baseSelect.Add(barcode);
                }
                xml.Add(baseSelect);
            }

            XDocument document = new XDocument(new XDeclaration("1.0", "utf-8", null));
            document.Add(xml);
            document.Save(Path.Combine(directory, BaseBarcodesXmlFile));
        }
    }
}
