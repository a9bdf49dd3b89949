/*
 * Holds one color read from a MIF source: a name, a description, an angle and 31 reflectance
 * values, with a 16-value set rebuilt whenever the 31 values change. The internal AddReflectance
 * parses an ANGL line, picks a number culture from the values, and passes angle and values to the
 * public overload, which stores them; Geometry maps the stored angle text to an EGeometry.
 */
using System;
using System.Globalization;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using SoldaTix.Utility;

namespace WombatLegacy.Mif {
    public class MifColor {
        private float[] _refl16;
        private float[] _reflectance31;

        public string Name { get; set; }
        public string Description { get; set; }

        private string _angle;

        public void AddReflectance(string angle, float[] reflectance) {
            _angle = angle;
            Reflectance31 = reflectance;
        }

        public EGeometry Geometry {
            get { return GeometryForString(_angle); }
        }

        public float[] Reflectance31 {
            get { return _reflectance31; }
            set {
                _reflectance31 = value;
                // Null is accepted and leaves Reflectance16 as 16 zeros; any length other than 31
                // throws.
                if (_reflectance31 != null && _reflectance31.Length != 31)
                    throw new MifReaderException("Expected 31 reflectance points");
                UpdateRefl16();
            }
        }

        public float[] Reflectance16 {
            get { return _refl16; }
        }

        /// <summary>
        /// Takes every second point: indices 0, 2, ..., 30 of the 31 become the 16 entries, keeping
        /// both the first and the last.
        /// </summary>
        private void UpdateRefl16() {
            _refl16 = new float[16];
            if (Reflectance31 != null && Reflectance31.Length == 31) {
                for (int i = 0; i < 16; i++) {
                    _refl16[i] = Reflectance31[i*2];
                }
            }
        }

        /// <summary>
        /// Only the exact texts In and 45 are recognised; anything else throws, and with no angle
        /// stored yet the Equals call throws on the null string.
        /// </summary>
        private static EGeometry GeometryForString(string mifGeometryStr) {
            if (mifGeometryStr.Equals("In"))
                return EGeometry.e45_0;
            if (mifGeometryStr.Equals("45"))
                return EGeometry.e0_45;
            throw new MifReaderException("Unexpected Geometry " + mifGeometryStr);
        }

        internal bool AddReflectance(string parseString) {
            //If the line doesn't start with 'ANGL' it is not an angle line.
            if (!parseString.StartsWith("ANGL"))
                throw new ArgumentException("Not a valid angle line");

            string angle = StringUtils.Between(parseString, "ANGL=", " ");
            string expr = StringUtils.After(parseString, " ");
            CultureInfo culture = DetermineCultureInfoOfFloatReflectanceString(expr, ' ');
            float[] reflList = StringUtils.ToFloatArray(expr, ' ', culture);
            //If all of the values in this array are 0, don't use it.
            int zeroCount = reflList.Count(f => f == 0);
            // An all-zero line returns false and keeps any earlier angle and reflectance; an empty
            // value list also counts as all zero.
            if (zeroCount == reflList.Length) return false;
            AddReflectance(angle, reflList);
            return true;
        }

        /// <summary>
        /// The first value containing a period selects en-US and the first containing a comma
        /// selects fr-FR, so 0.25 0.30 parses with a period and 0,25 0,30 with a comma; values with
        /// neither fall back to the current culture.
        /// </summary>
        private static CultureInfo DetermineCultureInfoOfFloatReflectanceString(string parseString, char valueSeparator) {
            var reflectanceValuesAsString = parseString.Split(valueSeparator);
            foreach (var valueAsString in reflectanceValuesAsString) {
                if (valueAsString.Contains('.')) {
                    return CultureInfo.CreateSpecificCulture("en-US");
                }
                if (valueAsString.Contains(',')) {
                    return CultureInfo.CreateSpecificCulture("fr-FR");
                }
            }
            return CultureInfo.CurrentCulture;
        }
    }
}
