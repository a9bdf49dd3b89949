/*
 * Reads CustomMessage.xml from the database folder into a CustomMessageHolder, or returns null
 * when the file does not exist, so callers must handle a null holder.
 */
using System.IO;
using System.Xml.Linq;

namespace WombatLegacy.Dao
{
    public class CustomMessageFactory
    {
        private const string CustomMessageFileName = "CustomMessage.xml";

        public virtual ICustomMessageHolder CreateCustomMessageHolder(string databasePath)
        {
            var customMessageFile = Path.Combine(databasePath, CustomMessageFileName);

            if (!File.Exists(customMessageFile)) { return null;  }

            var fileContents = File.ReadAllText(customMessageFile);
            // If the file exists but holds malformed XML, XDocument.Parse throws instead of
            // returning null.
            return new CustomMessageHolder(XDocument.Parse(fileContents));
        }
    }
}
