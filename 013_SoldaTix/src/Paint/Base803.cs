/*
 * Extends a paint base with a calibration-set ID, two colorant IDs, and overfill and prefill
 * percentages, either passed in directly or read from an Options.xml element. FromXML takes the
 * name from the value child, uses it as the display name when RetailName is absent, and parses the
 * remaining children through extension helpers from SoldaTix.Utility. Equality and hashing add the
 * five new values on top of the base comparison, so two Base803 instances match only when all
 * eight values match.
 */
using System;
using System.Xml.Linq;
using SoldaTix.Utility;

namespace SoldaTix.Paint
{
    public class Base803 : Base
    {
        public int CalsetID { get; private set; }
        public int WhiteColorantID { get; private set; }
        public int TopoffColorantID { get; private set; }
        public float CanOverfillPct { get; private set; }
        public float PrefillPct { get; private set; }

        public Base803(string name, string displayName, int number, int calsetID, int whiteColorantID, int topoffColorantID,
                       float canOverfillPct, float prefillPct)
            : base(name, displayName, number)
        {
            CalsetID = calsetID;
            WhiteColorantID = whiteColorantID;
            TopoffColorantID = topoffColorantID;
            CanOverfillPct = canOverfillPct;
            PrefillPct = prefillPct;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null element and ApplicationException when the value
        /// child is missing. For an element holding value X and no RetailName, both Name and
        /// DisplayName become X.
        /// </summary>
        public static Base803 FromXML(XElement xmlElement)
        {
            if (xmlElement == null) { throw new ArgumentNullException("xmlElement"); }

            XElement value = xmlElement.Element("value");
            if (value == null) { throw new ApplicationException(string.Format("The Options.xml is malformed.  Could not parse the value element of a Base [{0}]", xmlElement)); }

            string name = value.Value;
            XElement retailName = xmlElement.Element("RetailName");
            string displayName = (retailName != null) ? retailName.Value : name;
            int calsetID = xmlElement.ChildInt("CalSetID");
            int wcID = xmlElement.ChildInt("WhiteColorantID");
            int tcID = xmlElement.ChildInt("TopoffColorantID");
            float overfill = xmlElement.ChildFloatEnglish("OverfillPercent");
            float prefill = xmlElement.ChildFloatEnglish("PrefillPercent");

            // The base number is always 0 for instances built from XML, so under equality such
            // bases can differ only in their other values.
            return new Base803(name, displayName, 0, calsetID, wcID, tcID, overfill, prefill);

        }

        #region equality members
        public bool Equals(Base803 other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // base.Equals(other) binds to Base.Equals(Base), which compares name, display name and
            // number, rather than to the exact-type object overload. float.Equals treats two NaN
            // percentages as equal, unlike ==.
            return base.Equals(other) && other.CalsetID == CalsetID && other.WhiteColorantID == WhiteColorantID && other.TopoffColorantID == TopoffColorantID && other.CanOverfillPct.Equals(CanOverfillPct) && other.PrefillPct.Equals(PrefillPct);
        }

        public override string ToString()
        {
            // Only the five Base803 values are printed; name, display name and number are left
            // out.
            return string.Format("CalsetID: {0}, WhiteColorantID: {1}, TopoffColorantID: {2}, CanOverfillPct: {3}, PrefillPct: {4}", CalsetID, WhiteColorantID, TopoffColorantID, CanOverfillPct, PrefillPct);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The as cast yields null for any object that isn't a Base803, and the typed overload
            // turns that into false. Unlike Base, this check still lets a type derived from
            // Base803 compare equal.
            return Equals(obj as Base803);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starting from the base hash means values that are equal under Equals, which also
                // checks the base fields, produce equal hashes.
                var result = base.GetHashCode();
                result = (result * 397) ^ CalsetID;
                result = (result * 397) ^ WhiteColorantID;
                result = (result * 397) ^ TopoffColorantID;
                result = (result * 397) ^ CanOverfillPct.GetHashCode();
                result = (result * 397) ^ PrefillPct.GetHashCode();
                return result;
            }
        }
        #endregion equality members
    }
}
