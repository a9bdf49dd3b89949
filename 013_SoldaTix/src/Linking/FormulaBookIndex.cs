/*
 * XmlSerializer type whose repeated FormulaBook child elements fill FormulaBooks directly, with no
 * wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoldaTix.Linking
{
    public class FormulaBookIndex
    {
        [XmlElement(ElementName = "FormulaBook")]
        public List<FormulaBook> FormulaBooks { get; set; }
    }
}
