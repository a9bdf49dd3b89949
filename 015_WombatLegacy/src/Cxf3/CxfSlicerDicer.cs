/*
 * Reads a CxF file once and uses it two ways. All CDATA sections are stripped so the remainder
 * parses as XML. The CDATA contents are collected separately as IFS text. Each text is keyed by an
 * IFSFile element's Name attribute plus ".ifs", pairing the j-th CDATA section with the j-th
 * IFSFile element in document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace WombatLegacy.Cxf3
{
    public class CxfSlicerDicer
    {
        public XDocument XDoc { get; private set; }
        public Dictionary<string, string> IFSParts { get; private set; }

        public CxfSlicerDicer(string cxfFilename)
        {
            byte[] bytes = File.ReadAllBytes(cxfFilename);
            
            // Drops a leading byte order mark character so XDocument.Parse does not see it before
            // the root.
            string tempStr = DecodeXMLBytes(bytes).TrimStart('\uFEFF');
            XDoc = XDocument.Parse(tempStr);
            IFSParts = DecodeIFSBytes(bytes, XDoc);
        }

        private static string DecodeXMLBytes(byte[] bytes)
        {
            string tempStr = Encoding.UTF8.GetString(bytes);
            while (tempStr.Contains("<![CDATA"))
            {
                int startIndex = tempStr.IndexOf("<![CDATA", StringComparison.Ordinal);
                // Each pass removes from the first CDATA opening through the first "]]>"; the +3
                // covers the marker's length.
                int lastIndex = tempStr.IndexOf("]]>", StringComparison.Ordinal) + 3;
                tempStr = tempStr.Remove(startIndex, lastIndex - startIndex);
            }
            return tempStr;
        }

        private static Dictionary<string, string> DecodeIFSBytes(byte[] bytes, XDocument xDoc)
        {
            var rawList = new List<string>();
            var ifsMap = new Dictionary<string, string>();
            // Decoded with Encoding.Default here, unlike the UTF-8 decode used for the XML, so
            // non-ASCII bytes can come out differently.
            string tempStr = Encoding.Default.GetString(bytes);

            while (tempStr.Contains("<![CDATA"))
            {
                // The +9 skips the nine characters of "<![CDATA[", so the captured text starts
                // right after the opening bracket.
                int startIndex = tempStr.IndexOf("<![CDATA", StringComparison.Ordinal) + 9;
                int lastIndex = tempStr.IndexOf("]]>", StringComparison.Ordinal);
                rawList.Add(tempStr.Substring(startIndex, lastIndex - startIndex));
                // Removes the whole section, markers included, so the next pass finds the
                // following CDATA section.
                tempStr = tempStr.Remove(startIndex - 9, lastIndex + 3 - (startIndex - 9));
            }

            XNamespace ns = XNamespace.Get("http://colorexchangeformat.com/CxF3-IFSCollectionFile");
            var filenamesList = xDoc.Descendants(ns + "IFSFile").Select(node => node.Attribute("Name").Value + ".ifs").ToList();
            for (int j = 0; j < rawList.Count; j++)
            {
                // Needs at least as many IFSFile elements as CDATA sections, with unique names,
                // since Dictionary.Add throws on a repeated key.
                ifsMap.Add(filenamesList[j], rawList[j]);
            }
            return ifsMap;
        }
    }
}
