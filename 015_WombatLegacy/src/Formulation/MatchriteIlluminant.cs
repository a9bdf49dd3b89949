/*
 * Converts between EMatchriteIlluminant values and text: localized display names, short codes such
 * as "D65_10", and parsing from either form back to the enum. Each method handles Daylight,
 * Fluorescent and Incandescent and throws for any other value.
 */
using SoldaTix.Formulation;
using WombatLegacy.Properties;

namespace WombatLegacy.Formulation
{
    public static class MatchriteIlluminant
    {

        /// <summary>
        /// Returns localized resource text; ToIlluminant accepts only the English words and the
        /// codes, so these strings parse back only where the resource text matches one of them.
        /// </summary>
        public static string ToString(EMatchriteIlluminant illuminant)
        {
            switch (illuminant)
            {
                case EMatchriteIlluminant.Daylight: return Strings.Daylight;
                case EMatchriteIlluminant.Fluorescent: return Strings.Fluorescent;
                case EMatchriteIlluminant.Incandescent: return Strings.Incandescent;
                default: throw new System.ApplicationException("EMatchriteIlluminant [" + illuminant + "] is not supported");
            }
        }

        public static EMatchriteIlluminant ToIlluminant(string illuminant)
        {
            // Lower-casing makes matching case-insensitive, so "DAYLIGHT" and "d65_10" both give
            // Daylight, and every code from To803String parses back to the same value; a null
            // argument throws NullReferenceException here.
            switch (illuminant.ToLower())
            {
                case "daylight":
                case "d65_10": return EMatchriteIlluminant.Daylight;
                case "fluorescent":
                case "f7_10": return EMatchriteIlluminant.Fluorescent;
                case "incandescent":
                case "a_10": return EMatchriteIlluminant.Incandescent;
                default: throw new System.ApplicationException("Invalid illuminant:  " + illuminant);
                    
            }
        }

        public static string To803String(EMatchriteIlluminant illuminant)
        {
            switch (illuminant)
            {
                case EMatchriteIlluminant.Daylight: return "D65_10";
                case EMatchriteIlluminant.Fluorescent: return "F7_10";
                case EMatchriteIlluminant.Incandescent: return "A_10";
                default: throw new System.NotImplementedException(illuminant + " not implemented");
            }
        }
    }
}
