/*
 * XmlSerializer type whose repeated Fandeck child elements fill FandeckList directly, with no
 * wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoldaTix.Linking
{
    public class Fandecks
    {
        [XmlElement(ElementName="Fandeck")]
        public List<Fandeck> FandeckList { get; set; }
    }
}
