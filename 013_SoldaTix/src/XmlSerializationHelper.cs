/*
 * Writes an object to an XML file and reads it back with XmlSerializer; any exceptions from the
 * file or the serializer propagate to the caller.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SoldaTix
{
    public static class XmlSerializationHelper
    {
        public static bool Serialize<T>(string xmlPath, T instance)
        {
            var xmlSerailizer = new XmlSerializer(typeof(T));
            // StreamWriter creates or overwrites the file, so the method returns true whenever no
            // exception is thrown.
            using (TextWriter writer = new StreamWriter(xmlPath))
            {
                xmlSerailizer.Serialize(writer, instance);
            }

            return true;
        }

        public static T Deserialize<T>(string xmlPath)
        {
            if (!File.Exists(xmlPath))
            {
                // A missing file gives default(T), which is null for reference types, instead of
                // an exception.
                return default(T);
            }

            var xmlSerailizer = new XmlSerializer(typeof(T));
            T instance;
            // DTD processing is prohibited and no resolver is set, so a document containing a
            // DOCTYPE throws and no external resources are loaded.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (TextReader reader = new StreamReader(xmlPath))
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                instance = (T)xmlSerailizer.Deserialize(xmlReader);
            }

            return instance;
        }

    }
}
