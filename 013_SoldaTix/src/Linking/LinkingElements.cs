using System.Xml.Serialization;

namespace SoldaTix.Linking
{
    /// <summary>
    /// A fandeck linked to a formula book (ColorDesignerIndex.xml).
    /// </summary>
    public class Fandeck
    {
        [XmlAttribute]
        public string PartNumber { get; set; }
    }

    /// <summary>
    /// A formula-book colour and the fandeck colour it links to (ColorsIndex.xml). An empty
    /// FandeckPartNumber applies to every linked fandeck.
    /// </summary>
    public class ColorElement
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Number { get; set; }
        [XmlAttribute]
        public string FandeckPartNumber { get; set; }
        [XmlAttribute]
        public string LinkToName { get; set; }
        [XmlAttribute]
        public string LinkToNumber { get; set; }
    }

    /// <summary>
    /// A product line of a database and the name it has in the linked database PartNumber
    /// (FormulaBookIndex.xml).
    /// </summary>
    public class FormulaBook
    {
        [XmlAttribute]
        public string PartNumber { get; set; }
        [XmlAttribute]
        public string ProductLine { get; set; }
        [XmlAttribute]
        public string LinkedProductLine { get; set; }
    }

    public interface ILinkColorResult
    {
        string ID { get; }
        string Name { get; }
        string LinkToNumber { get; }
    }
}

namespace SoldaTix.ProductLinks
{
    public interface ILinkProductResult
    {
        string LinkedDatabasePartNumber { get; }
        string SourceProductName { get; }
        string LinkedProductName { get; }
    }
}
