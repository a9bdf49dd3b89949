/*
 * Signature for a loader that turns a file path into an XDocument.
 */
using System.Xml.Linq;

namespace SoldaTix.Utility
{
	public delegate XDocument LoadXMLDocumentDelegate(string fileNamePath);
}
