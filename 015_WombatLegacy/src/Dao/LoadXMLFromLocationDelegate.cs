namespace WombatLegacy.Dao
{
    using System.Xml.Linq;

    /// <summary>
    /// Loads an XML document from a given pathLocation
    /// </summary>
    /// <param name="pathLocation">The pathLocation that we try to load from</param>
    /// <returns>The document or null</returns>
    public delegate XDocument LoadXMLFromLocationDelegate(string pathLocation);
}
