/*
 * Gives the XML-reading code short calls such as element.ChildInt("X") or element.NameAttribute().
 * Most of these extensions hand off to XElementUtils, which turns a null element or a missing
 * child into "" or 0 instead of throwing. Root is the exception: it throws when the document has
 * no root element. The remaining helpers check a string list for duplicates and close a SQL
 * connection while swallowing any error.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;

namespace SoldaTix.Utility
{
    /// <summary>
    /// Extension methods for the XML files of the databases (options.xml, ProductNames.xml) and
    /// other small helpers.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The root element; throws when the document has none.
        /// </summary>
        public static XElement Root(this XDocument doc)
        {
            // XDocument.Root is null for a document without an element, such as a new empty
            // XDocument, so this check turns a later NullReferenceException into a clear error.
            if (doc.Root == null)
            {
                throw new ApplicationException("The XML document has no root element");
            }
            return doc.Root;
        }

        /// <summary>
        /// A missing child gives string.Empty, not null, so callers can compare the result without
        /// a null check.
        /// </summary>
        public static string GetChildValue(this XElement element, XName name)
        {
            return XElementUtils.GetChildValue(element, name);
        }

        /// <summary>
        /// The child is looked up here before IntValue is called, so the element itself must not be
        /// null, unlike the ChildDouble and ChildFloat helpers. A missing child or one with empty
        /// text gives 0.
        /// </summary>
        public static int ChildInt(this XElement element, XName name)
        {
            return XElementUtils.IntValue(element.Element(name));
        }

        public static float ChildFloatEnglish(this XElement element, XName name)
        {
            return XElementUtils.ChildFloatEnglish(element, name);
        }

        public static double ChildDoubleEnglish(this XElement element, XName name)
        {
            return XElementUtils.ChildDoubleEnglish(element, name);
        }

        public static double ChildDouble(this XElement element, XName name)
        {
            return XElementUtils.ChildDouble(element, name);
        }

        /// <summary>
        /// Returns null when the element has no "Name" attribute; XML names are case-sensitive, so
        /// "name" would not match.
        /// </summary>
        public static XAttribute NameAttribute(this XElement element)
        {
            return element.Attribute("Name");
        }

        public static XAttribute IDAttribute(this XElement element)
        {
            return element.Attribute("ID");
        }

        /// <summary>
        /// The lower-case "value" differs from the capitalised "Name", "Option" and other child
        /// names; a wrong case returns null.
        /// </summary>
        public static XElement ValueElement(this XElement element)
        {
            return element.Element("value");
        }

        public static XElement NameElement(this XElement element)
        {
            return element.Element("Name");
        }

        public static XElement MenuOptionElement(this XElement element)
        {
            return element.Element("MenuOption");
        }

        public static XElement RetailNameElement(this XElement element)
        {
            return element.Element("RetailName");
        }

        public static XElement PaintDatabaseElement(this XElement element)
        {
            return element.Element("PaintDatabase");
        }

        public static XElement OptionElement(this XElement element)
        {
            return element.Element("Option");
        }

        /// <summary>
        /// True when a value occurs more than once (case-sensitive).
        /// </summary>
        public static bool ContainsDuplicates(this List<string> list)
        {
            // Distinct uses default string equality, which is ordinal and case-sensitive. For
            // example, {"A", "a", "A"} has 2 distinct values against a count of 3, so this returns
            // true. An empty list gives 0 == 0 and returns false.
            return list.Distinct().Count() != list.Count;
        }

        public static void CloseIgnoreException(this SqlConnection connection)
        {
            try
            {
                // Any exception from Close is discarded, so this can run in a finally block
                // without replacing an exception already in flight.
                connection.Close();
            }
            catch (Exception)
            {
                // Closing is best effort.
            }
        }
    }

    /// <summary>
    /// Reads values of XML elements. A missing child or attribute reads as "" (strings) or 0
    /// (numbers); "English" numbers use a decimal point whatever the current culture.
    /// </summary>
    public static class XElementUtils
    {
        public static string GetChildValue(XElement element, XName name)
        {
            // A null parent is treated the same as a missing child.
            var child = element == null ? null : element.Element(name);
            return child == null ? string.Empty : child.Value;
        }

        public static string GetAttributeValue(XElement element, XName name)
        {
            var attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        public static double DoubleValue(XElement element)
        {
            // The null and empty checks short-circuit, so the parser never sees missing or empty
            // text; either case gives 0.
            return element == null || element.Value.IsEmpty() ? 0 : element.Value.ToDouble();
        }

        public static double DoubleValueEnglish(XElement element)
        {
            return element == null || element.Value.IsEmpty() ? 0 : element.Value.ToDoubleEnglish();
        }

        public static float FloatValueEnglish(XElement element)
        {
            return element == null || element.Value.IsEmpty() ? 0 : element.Value.ToFloatEnglish();
        }

        public static int IntValue(XElement element)
        {
            return element == null || element.Value.IsEmpty() ? 0 : element.Value.ToInt();
        }

        public static float ChildFloatEnglish(XElement element, XName name)
        {
            // Passing null down instead of dereferencing means a chain of lookups on missing
            // elements ends in 0 and does not throw.
            return FloatValueEnglish(element == null ? null : element.Element(name));
        }

        public static double ChildDoubleEnglish(XElement element, XName name)
        {
            return DoubleValueEnglish(element == null ? null : element.Element(name));
        }

        public static double ChildDouble(XElement element, XName name)
        {
            return DoubleValue(element == null ? null : element.Element(name));
        }
    }
}
