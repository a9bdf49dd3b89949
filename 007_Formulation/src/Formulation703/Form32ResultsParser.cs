/*
 * Reads a results.ini file from a given directory and turns it into an IForm32Result holding the
 * header values and one formula result per formula section. ParseResults creates the INIReader and
 * stores it in a field that every private helper reads, so the helpers only work after
 * ParseResults has set it. The Info section is read first. Then the sections "Formula 1" to
 * "Formula N" are read, and each of those holds keys "Pigment #1" to "Pigment #M". Missing
 * required values or unknown enum words throw a plain Exception built from one message template.
 */
using System;
using System.IO;
using ColorLibWrapper.ColorSpace;
using SoldaTix;
using SoldaTix.Formulation;
using SoldaTix.Utility;

namespace Formulation.Formulation703
{
    public class Form32ResultsParser : IForm32ResultsParser
    {
        /// <summary>
        /// FormulaSection is a format string that takes the 1-based formula number, so formula 2 is
        /// read from the section "Formula 2".
        /// </summary>
        private const string InfoSection = "Info";
        private const string FormulaSection = "Formula {0}";
        /// <summary>
        /// The {0} placeholder receives the specific problem, and every validation failure in this
        /// class throws a plain Exception with this text.
        /// </summary>
        private const string InvalidResultsFileMessage = "Invalid results.ini file [{0}]";
        private const string ResultsIni = "results.ini";

        /// <summary>
        /// Each ParseResults call replaces this reader, so an instance holds the state of one parse
        /// at a time.
        /// </summary>
        private INIReader _iniReader;

        /// <summary>
        /// The iniPath parameter is a directory, and the file name is appended to it. Type, base
        /// type, illuminant, date, time and L/a/b must be present or this throws. XC file name,
        /// base name, base number and the formula count are read without checks.
        /// </summary>
        public IForm32Result ParseResults(string iniPath)
        {
            _iniReader = new INIReader(Path.Combine(iniPath, ResultsIni));

            var type = ParseFormulationType();
            var xcFilename = _iniReader.ReadString(InfoSection, "XC file name");
            var baseSelection = _iniReader.ReadString(InfoSection, "Base name");
            int baseSelectionNumber = _iniReader.ReadInt(InfoSection, "Base number");
            var baseType = ParseFormulationBaseType();

            // A missing top-up key reads as false, because ReadOnOffAsBool treats empty text as
            // off.
            var hasWhiteTopUp = ReadOnOffAsBool(InfoSection, "White top up");
            var hasColoredTopUp = ReadOnOffAsBool(InfoSection, "Colored top up");
            var smallestDispensibleUnit = _iniReader.ReadDoubleEnglish(InfoSection, "Effective shot size");
            var primaryIlluminant = ParsePrimaryIlluminant();
            var dateAndTime = ParseDateAndTime();
            var desiredLab = ParseDesiredLab();
            var numberOfFormulas = _iniReader.ReadInt(InfoSection, "Number of formulas");

            // The sort method is fixed to By_Wedit_score whatever the file contains.
            var form32Result = new Form32Result(type, xcFilename, baseSelection, baseSelectionNumber, baseType,
                hasWhiteTopUp, hasColoredTopUp, EFormulationSortMethod.By_Wedit_score, smallestDispensibleUnit,
                primaryIlluminant, dateAndTime, desiredLab);

            // The index here is 0-based and GetFormulaResult turns it into a 1-based section name,
            // so a count of 3 reads "Formula 1" to "Formula 3". A count of zero or less adds no
            // formulas.
            for (int formulaIndex = 0; formulaIndex < numberOfFormulas; formulaIndex++)
            {
                form32Result.AddFormulaResult(GetFormulaResult(formulaIndex));
            }
            return form32Result;
        }

        private IForm32FormulaResult GetFormulaResult(int formulaIndex)
        {
            // The 1-based number names the section and also becomes the result's ID string.
            int formulaNumber = formulaIndex + 1;
            var section = string.Format(FormulaSection, formulaNumber);
            var lab = ParseLab(section);
            var volume = _iniReader.ReadDoubleEnglish(section, "Volume");
            var category = _iniReader.ReadInt(section, "Formula Category");
            var ratingFromIni = _iniReader.ReadDoubleEnglish(section, "Match Rating");
            // The rating from the file is divided by 4 and rounded to two decimals. For example, 3
            // becomes 0.75. Math.Round's default rounds midpoints to the even digit.
            var rating = Math.Round(ratingFromIni/4, 2);
            
            // The value -1 marks an absent Original Match Rating. The key is only parsed as a
            // number when its text is non-empty, so a missing key does not reach
            // ReadDoubleEnglish.
            double matchRating = -1; 
            if(!string.IsNullOrEmpty(_iniReader.ReadString(section, "Original Match Rating")))
            {
                matchRating = _iniReader.ReadDoubleEnglish(section, "Original Match Rating");
            }
            var realDe1 = _iniReader.ReadDoubleEnglish(section, "Real DE1");
            var realDe2 = _iniReader.ReadDoubleEnglish(section, "Real DE2");
            var realDe3 = _iniReader.ReadDoubleEnglish(section, "Real DE3");

            // The scaled rating and the original rating (or -1) go into separate constructor
            // arguments.
            Form32FormulaResult result = new Form32FormulaResult(formulaNumber.ToString(), lab, volume, category, rating, matchRating, realDe1, realDe2, realDe3);
            // A pigment count of zero leaves the formula with an empty pigment list.
            int pigmentCount = _iniReader.ReadInt(section, "Number of pigments");
            for (int pigmentIndex = 0; pigmentIndex < pigmentCount; pigmentIndex++)
            {
                result.AddPigmentQuantity(GetPigmentQuantity(section, pigmentIndex));
            }
            return result;
        }

        private IForm32PigmentQuantity GetPigmentQuantity(string section, int pigmentIndex)
        {
            // Pigment keys are 1-based, so pigmentIndex 0 reads "Pigment #1 name", "Pigment #1
            // ounces" and "Pigment #1 shots".
            int pigmentNumber = pigmentIndex + 1;
            var pigmentName = _iniReader.ReadString(section, string.Format("Pigment #{0} name", pigmentNumber));
            // Ounces and shots are both read as integers, and the builder later converts them to a
            // volume.
            var ounces = _iniReader.ReadInt(section, string.Format("Pigment #{0} ounces", pigmentNumber));
            var shots = _iniReader.ReadInt(section, string.Format("Pigment #{0} shots", pigmentNumber));
            return new Form32PigmentQuantity(pigmentName, ounces, shots);
        }

        private EFormulationType ParseFormulationType()
        {
            var value = _iniReader.ReadString(InfoSection, "Type");
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'Type' argument"));
            }
            // ToLower makes the match case-insensitive, so "Color Match" and "COLOR MATCH" both
            // give ColorMatch.
            switch (value.ToLower())
            {
                case "color match":
                    return EFormulationType.ColorMatch;
                case "correction":
                    return EFormulationType.Correction;
                default:
                    throw new Exception(string.Format(InvalidResultsFileMessage, string.Format("Unknown 'Type' argument value of '{0}'", value)));
            }
        }

        private EFormulationBaseType ParseFormulationBaseType()
        {
            var value = _iniReader.ReadString(InfoSection, "Base type");
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'Base type' argument"));
            }
            switch (value.ToLower())
            {
                case "opaque":
                    return EFormulationBaseType.Opaque;
                case "clear":
                    return EFormulationBaseType.Clear;
                case "colored":
                    return EFormulationBaseType.Colored;
                default:
                    throw new Exception(string.Format(InvalidResultsFileMessage, string.Format("Unknown 'Base type' argument value of '{0}'", value)));
            }
        }

        /// <summary>
        /// The key is read exactly as "Primary illuminate". Daylight maps to D65, incandescent to A
        /// and fluorescent to F02, and any other word throws.
        /// </summary>
        private EMatchriteIlluminant ParsePrimaryIlluminant()
        {
            var value = _iniReader.ReadString(InfoSection, "Primary illuminate");
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'Primary illuminate' argument"));
            }
            switch (value.ToLower())
            {
                case "daylight":
                    return EMatchriteIlluminant.D65;
                case "incandescent":
                    return EMatchriteIlluminant.A;
                case "fluorescent":
                    return EMatchriteIlluminant.F02;
                default:
                    throw new Exception(string.Format(InvalidResultsFileMessage, string.Format("Unknown 'Primary illuminate' argument value of '{0}'", value)));
            }
        }

        /// <summary>
        /// Date and Time must both be non-empty or this throws. They are joined with one space and
        /// parsed with the English-format helper, and if that parse fails the current local time is
        /// returned instead of an error.
        /// </summary>
        private DateTime ParseDateAndTime()
        {
            var dateValue = _iniReader.ReadString(InfoSection, "Date");
            if (string.IsNullOrEmpty(dateValue))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'Date' argument"));
            }
            var timeValue = _iniReader.ReadString(InfoSection, "Time");
            if (string.IsNullOrEmpty(timeValue))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'Time' argument"));
            }
            try
            {
                return StringUtils.ToDateTimeEnglish(string.Format("{0} {1}", dateValue, timeValue));
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// The Info section's L, a and b keys give the target colour. The same keys inside each
        /// formula section give that formula's Lab through ParseLab.
        /// </summary>
        private Lab ParseDesiredLab()
        {
            return ParseLab(InfoSection);
        }

        private Lab ParseLab(string section)
        {
            var lValue = _iniReader.ReadString(section, "L");
            if (string.IsNullOrEmpty(lValue))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'L' argument"));
            }
            double l = lValue.ToDoubleEnglish();
            var aValue = _iniReader.ReadString(section, "a");
            if (string.IsNullOrEmpty(aValue))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'a' argument"));
            }
            double a = aValue.ToDoubleEnglish();
            var bValue = _iniReader.ReadString(section, "b");
            if (string.IsNullOrEmpty(bValue))
            {
                throw new Exception(string.Format(InvalidResultsFileMessage, "No 'b' argument"));
            }
            double b = bValue.ToDoubleEnglish();
            return new Lab(l, a, b);
        }

        /// <summary>
        /// Only empty text or "off" in any case gives false. Every other value, including words
        /// like "no", gives true.
        /// </summary>
        private bool ReadOnOffAsBool(string section, string key)
        {
            string value = _iniReader.ReadString(section, key);
            if (string.IsNullOrEmpty(value) || value.ToLower().Equals("off")) return false;
            return true;
        }


    }
}
