/*
 * Parses an XML string once in the constructor and then answers queries against that document.
 * GetInfo and GetAttribute return the text of the first node matching a name anywhere in the
 * document, or an empty string when nothing is found. GetFormula reads the CanSize element marked
 * default="TRUE" into a Formula and adds one Colorant for each Pigment child.
 */
using System;
using System.Xml;

namespace AlraLio.Retail
{
	internal class PrintInfoXmlParser
	{
		private XmlDocument xmlDoc;

		public PrintInfoXmlParser(String sXML)
		{
			xmlDoc = new XmlDocument();
			// With no resolver, external resources such as DTDs and entities referenced by the XML
			// are not fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(sXML);
		}

		public String GetInfo(String sNodeName)
		{
			XmlNode node = null;

			// The name is prefixed with "//", so it may be a relative path such as "A/B"; the
			// first match in document order wins.
			node = xmlDoc.SelectSingleNode("//" + sNodeName);

			if(node != null)
				return node.InnerText;
			else
				return "";
		}

		public String GetAttribute(String sNodeName, String sAttr)
		{
			XmlNode node = xmlDoc.SelectSingleNode("//" + sNodeName);

			if(node != null)
			{
				// A missing attribute returns the same empty string as a missing node, so callers
				// cannot tell the two cases apart.
				if(node.Attributes[sAttr] != null)
				return node.Attributes[sAttr].InnerText;
				else
				return "";
			}
			else
				return "";
		}

		public Formula GetFormula()
		{
			XmlNode node;
			XmlNode xnMajorAmount;
			XmlNode xnMinorAmount;
			XmlNode xnSubMinorAmount;
			XmlNode xnSubSubMinorAmount;
			XmlNode xnAmountString;
			XmlNode xnVolumeString;
			XmlNode xnAmount;
			XmlNodeList xmlnodelist;
			Formula oFormula = null;
			String sPigment = "";

			try
			{
				String sName = "";
				String sVolume = "";
				String sBase = "";
				String sBarcode = "";

				// The default attribute must equal "TRUE" exactly, including case; any field that
				// is not found stays an empty string.
				node = xmlDoc.SelectSingleNode("//Formula/CanSize[@default=\"TRUE\"]/Name");
				if(node != null)
				{
					sName = node.InnerText;
				}

				node = xmlDoc.SelectSingleNode("//Formula/CanSize[@default=\"TRUE\"]/Volume");
				if(node != null)
				{
					sVolume = node.InnerText;
				}

				// The base name comes from a non-empty AlternateBaseName, else Base. If
				// AlternateBaseName is present but empty and Base is missing, the base stays empty
				// and DisplayData/BaseName is not consulted.
				node = xmlDoc.SelectSingleNode("//Formula/CanSize[@default=\"TRUE\"]/AlternateBaseName");

				if(node != null)
				{
					if(node.InnerText != "")
					{
						sBase = node.InnerText;
					}
					else
					{
						node = xmlDoc.SelectSingleNode("//Formula/CanSize[@default=\"TRUE\"]/Base");
						if(node != null)
						sBase = node.InnerText;
					}
				}
				else
				{
					node = xmlDoc.SelectSingleNode("//Formula/CanSize[@default=\"TRUE\"]/Base");

					if(node != null)
					{
						sBase = node.InnerText;
					}
					else
					{
						node = xmlDoc.SelectSingleNode("//DisplayData/BaseName");
						if(node != null)
						sBase = node.InnerText;
					}
				}

				node = xmlDoc.SelectSingleNode("//Formula/CanSize[@default=\"TRUE\"]/Barcode");
				if(node != null)
				{
					sBarcode = node.InnerText;
				}

				// Got all the Formula Tags now
				oFormula = new Formula(sName, sVolume, sBase, sBarcode);

				xmlnodelist = xmlDoc.SelectNodes("//Formula/CanSize[@default=\"TRUE\"]/Pigment");

				// A default can size with more than seven pigments is rejected before any colorant
				// is added.
				if(xmlnodelist.Count > 7)
				{
					throw new Exception("Invalid Number of Pigments in XML");
				}

				for(int i=0; i<xmlnodelist.Count; i++)
				{
					// A Pigment with no ID attribute yields an empty pigment name.
					sPigment = ((XmlElement)xmlnodelist[i]).GetAttribute("ID");
					xnMajorAmount = xmlnodelist[i].SelectSingleNode("MajorAmount");
					xnMinorAmount = xmlnodelist[i].SelectSingleNode("MinorAmount");
					xnSubMinorAmount = xmlnodelist[i].SelectSingleNode("SubMinorAmount");
					xnSubSubMinorAmount = xmlnodelist[i].SelectSingleNode("SubSubMinorAmount");
					xnAmountString = xmlnodelist[i].SelectSingleNode("AmountString");
					xnVolumeString = xmlnodelist[i].SelectSingleNode("VolumeString");
					// All seven child elements are required, because a missing one leaves its node
					// null and reading InnerText throws.
					xnAmount = xmlnodelist[i].SelectSingleNode("Amount");

					// Create a Colorant with the above information and Add to Collection
					oFormula.AddColorant(new Colorant(sPigment, xnMajorAmount.InnerText, xnMinorAmount.InnerText, xnSubMinorAmount.InnerText, xnSubSubMinorAmount.InnerText, xnAmountString.InnerText, xnVolumeString.InnerText, xnAmount.InnerText));
				}
			}
			catch(Exception oEx)
			{
				throw(oEx);
			}

			return oFormula;
		}
	}
}
