/*
 * Looks up message text by numeric ID among the Message children of the wrapped document's root
 * element. HasMessage is built on GetMessage, so both follow the same match rule.
 */
namespace WombatLegacy.Dao
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    public class CustomMessageHolder : ICustomMessageHolder
    {
        private readonly XDocument _xDocument;

        public CustomMessageHolder(XDocument xDocument)
        {
            _xDocument = xDocument;
        }

        #region Overrides of CustomMessageHolder

        public bool HasMessage(short messageID)
        {
            string message = GetMessage(messageID);

            return !String.IsNullOrEmpty(message);
        }

        public string GetMessage(short messageID)
        {
            // IDs are compared as text, so an attribute of "12" matches messageID 12 but "012"
            // does not; only the first matching element is returned.
            foreach (XElement element in CustomMessageElement.Elements("Message").Where(
                    element => (string)element.Attribute("ID") == messageID.ToString()))
            {
                return element.Value;
            }

            // An empty string means no match, so HasMessage also reports a message with empty text
            // as absent.
            return "";
        }

        private XElement CustomMessageElement { get { return _xDocument.Root; } }
        #endregion
    }
}
