/*
 * XmlSerializer root for a ColorDesignerIndex document, holding its Fandecks element.
 */
using System.Xml.Serialization;

namespace SoldaTix.Linking
{
    [XmlRoot(ElementName="ColorDesignerIndex")]
    public class ColorDesignerIndex
    {
        public Fandecks Fandecks { get; set; }
    }
}
