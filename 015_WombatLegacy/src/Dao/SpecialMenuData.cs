namespace WombatLegacy.Dao
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Gloss data of a 703 database (MenuSpecialData.xml): for a product selection, the sheen option
    /// that a measured gloss value falls in. Form of the file:
    /// <code>
    /// &lt;MenuSpecialData&gt;
    ///   &lt;Gloss Selection="Interior"&gt;
    ///     &lt;Sheen Name="Flat" MaxGloss="10" /&gt;
    ///     &lt;Sheen Name="Gloss" MaxGloss="100" /&gt;
    ///   &lt;/Gloss&gt;
    /// &lt;/MenuSpecialData&gt;
    /// </code>
    /// A Gloss element applies when the selections contain its Selection; its sheens are taken in
    /// order, the first whose MaxGloss is not below the measured gloss is chosen, else the last.
    /// </summary>
    public class SpecialMenuData
    {
        private readonly XDocument _document;

        public SpecialMenuData(XDocument document)
        {
            _document = document;
        }

        public bool IsGlossDataAvailableForSelections(List<string> selections)
        {
            return GetGlossElement(selections) != null;
        }

        public string GetSheenSelection(List<string> selections, double measuredGloss)
        {
            var gloss = GetGlossElement(selections);
            if (gloss == null)
            {
                return null;
            }
            var sheens = gloss.Elements("Sheen").ToList();
            var sheen = sheens.FirstOrDefault(s => measuredGloss <= double.Parse((string)s.Attribute("MaxGloss"), CultureInfo.InvariantCulture))
                        ?? sheens.LastOrDefault();
            return sheen == null ? null : (string)sheen.Attribute("Name");
        }

        private XElement GetGlossElement(List<string> selections)
        {
            return _document.Root == null || selections == null
                       ? null
                       : _document.Root.Elements("Gloss").FirstOrDefault(g => selections.Contains((string)g.Attribute("Selection")));
        }
    }
}
