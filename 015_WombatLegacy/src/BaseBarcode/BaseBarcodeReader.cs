/*
 * Answers base-barcode lookups from an XML document that is parsed once in the constructor, and
 * malformed XML makes XDocument.Parse throw. The root holds BaseSelect elements with UseType,
 * Sheen, Product and Base attributes. Each of them contains Barcode elements keyed by a Cansize
 * attribute, the shape BaseBarcodeWriter produces. GetBarcodeFor finds one barcode for a selection
 * and can size, and it returns an empty string whenever something fails to match. GetBarcodes
 * flattens the whole document into rows. The barcode-set members return fixed empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SoldaTix;
using SoldaTix.BaseBarcode;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeReader : IBaseBarcodeReader
    {
        public BaseBarcodeReader(string xmlStr)
        {
            XmlDoc = XDocument.Parse(xmlStr);
        }

        private XDocument XmlDoc { get; set; }

        public string GetBarcodeFor(IList<string> productSelections, string baseType, int canSize)
        {
            // Selections are read by position as use type, sheen and product, so at least three
            // entries are expected.
            if (productSelections == null || productSelections.Count == 0)
            {
                return "";
            }

            try
            {
                if (XmlDoc.Root != null)
                {
                    // Casting a missing attribute to string gives null, which never equals a
                    // non-null selection, so elements that lack an attribute are skipped. Only the
                    // first matching element is used.
                    IEnumerable<XElement> barcodes = from el in XmlDoc.Root.Elements("BaseSelect")
                                                     where ((string)el.Attribute("UseType") == productSelections[0]
                                                           && (string)el.Attribute("Sheen") == productSelections[1]
                                                           && (string)el.Attribute("Product") == productSelections[2]
                                                           && (string)el.Attribute("Base") == baseType)
                                                     select el;

                    if (!barcodes.Any())
                    {
                        return "";
                    }
                    else
                    {
                        XElement selectedElement = barcodes.First();

                        // Can size is matched as text: canSize 2 matches Cansize="2" but not "02".
                        IEnumerable<XElement> baseVal = from barc in selectedElement.Elements("Barcode")
                                                        where (string)barc.Attribute("Cansize") == (canSize.ToString())
                                                        select barc;

                        if (!baseVal.Any())
                        {
                            return "";
                        }
                        else
                        {
                            XElement selectedBaseVal = baseVal.First();

                            if (selectedBaseVal != null)
                                return selectedBaseVal.Value;
                            else
                                return "";
                        }
                    }
                }
                return "";
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException raised during the lookup gives the same empty
                // result as a miss.
                return "";
            }
        }

        public IEnumerable<BaseBarcodeSQLItem> GetBarcodes()
        {
            // Makes one item per Barcode element, in document order. A BaseSelect with two Barcode
            // children yields two items that share its four attribute values, and missing
            // attributes become empty strings.
            List<BaseBarcodeSQLItem> barcodeRow = new List<BaseBarcodeSQLItem>();

            if (XmlDoc.Root != null)
            {
                IEnumerable<XElement> baseSelUns = from el in XmlDoc.Root.Elements("BaseSelect") select el;
                foreach (XElement baseSelect in baseSelUns)
                {
                    string useType = GetStringValue(baseSelect.Attribute("UseType"));
                    string sheen = GetStringValue(baseSelect.Attribute("Sheen"));
                    string product = GetStringValue(baseSelect.Attribute("Product"));
                    string baseName = GetStringValue(baseSelect.Attribute("Base"));
                    IEnumerable<XElement> barcodes = from barc in baseSelect.Elements("Barcode")
                                                     select barc;
                    foreach (XElement bc in barcodes)
                    {
                        string cansizeIndex = GetStringValue(bc.Attribute("Cansize"));
                        barcodeRow.Add(new BaseBarcodeSQLItem(useType, sheen, product, baseName, cansizeIndex, bc.Value));
                    }
                }
            }
            return barcodeRow;
        }

        public IEnumerable<string> GetBarcodeSetNamesForPaintLine(IDatabase database)
        {
            // Does nothing because you can only have one barcode.xml
            return new List<string>();
        }

        public void ReloadReaderForSelectedBarcode(string value)
        {
            // Do nothing because you can only have one barcode.xml
        }

        /// <summary>
        /// Always empty, whatever database is passed.
        /// </summary>
        public string GetDefaultBarcodeSetName(IDatabase paintLineDb)
        {
            return "";
        }

        /// <summary>
        /// Turns an absent attribute into an empty string, so GetBarcodes never passes null
        /// attribute values on.
        /// </summary>
        private static string GetStringValue(XAttribute attribute)
        {
            if (attribute == null)
            {
                return "";
            }
            return attribute.Value; 
        }
    }
}
