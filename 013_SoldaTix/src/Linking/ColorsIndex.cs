/*
 * XmlSerializer type whose repeated Color elements fill the Colors list directly, with no wrapper
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoldaTix.Linking
{
    public class ColorsIndex
    {
        [XmlElement(ElementName = "Color")]
        public List<ColorElement> Colors { get; set; }
    }
}
