/*
 * Describes one line of a comma-delimited colorant formula file for FileHelpers, whose fields map
 * to columns in the order they are declared. The columns are color identity and options, can size
 * index and base, seven colorant slots of five values each, a can availability mask and an
 * optional popup message. GetColorantRecords turns the filled slots into CRFColorantRecord
 * objects. All values stay strings, and nothing here parses the numbers.
 */
using System.Collections.Generic;

using FileHelpers;

namespace WombatLegacy.Crf
{
    /// <summary>
    /// Definition of Colorant CSV file format to be used with FileHelpers
    /// </summary>
    [DelimitedRecord(",")]
    public class CRFRecord
    {
        /// <summary>
        /// Quotes are optional for this field when reading and writing, and MultilineMode.NotAllow
        /// keeps a quoted value from spanning lines.
        /// </summary>
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string ColorName;
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string ColorNumber;
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string Option1;
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string Option2;
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string Option3;
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string Option4;
        public string CanSizeIndex;
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string BaseName;

        /// <summary>
        /// Seven slots of name, ounces, shots, half shots and quarter shots follow, so a full line
        /// has 8 + 35 + 1 = 44 required columns before PopupMessage.
        /// </summary>
        public string ColorantName1;
        public string Ounces1;
        public string Shots1;
        public string HalfShots1;
        public string QuarterShots1;
        
        public string ColorantName2;
        public string Ounces2;
        public string Shots2;
        public string HalfShots2;
        public string QuarterShots2;

        public string ColorantName3;
        public string Ounces3;
        public string Shots3;
        public string HalfShots3;
        public string QuarterShots3;

        public string ColorantName4;
        public string Ounces4;
        public string Shots4;
        public string HalfShots4;
        public string QuarterShots4;

        public string ColorantName5;
        public string Ounces5;
        public string Shots5;
        public string HalfShots5;
        public string QuarterShots5;

        public string ColorantName6;
        public string Ounces6;
        public string Shots6;
        public string HalfShots6;
        public string QuarterShots6;

        public string ColorantName7;
        public string Ounces7;
        public string Shots7;
        public string HalfShots7;
        public string QuarterShots7;

        public string AvailableCanBitMask;
        /// <summary>
        /// FieldOptional lets a line end after AvailableCanBitMask, giving 44 columns instead of
        /// 45, and then PopupMessage gets no value from that line.
        /// </summary>
        [FieldOptional]
        [FieldQuoted('"', QuoteMode.OptionalForBoth, MultilineMode.NotAllow)]
        public string PopupMessage;
        /// <summary>
        /// Slots are checked from 1 to 7 in order, and a slot is kept only when its colorant name
        /// is non-empty. An empty slot does not stop later ones. Example: names only in slots 1 and
        /// 3 give two records, the second built from slot 3's values. The other four values are
        /// passed on unchecked.
        /// </summary>
        public IList<CRFColorantRecord> GetColorantRecords()
        {
            var colorantsRecord = new List<CRFColorantRecord>();

            if (!string.IsNullOrEmpty(ColorantName1))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName1, Ounces1, Shots1, 
                    HalfShots1, QuarterShots1));
            }

            if (!string.IsNullOrEmpty(ColorantName2))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName2, Ounces2, Shots2, 
                    HalfShots2, QuarterShots2));
            }

            if (!string.IsNullOrEmpty(ColorantName3))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName3, Ounces3, Shots3, 
                    HalfShots3, QuarterShots3));
            }

            if (!string.IsNullOrEmpty(ColorantName4))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName4, Ounces4, Shots4, 
                    HalfShots4, QuarterShots4));
            }

            if (!string.IsNullOrEmpty(ColorantName5))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName5, Ounces5, Shots5, 
                    HalfShots5, QuarterShots5));
            }

            if (!string.IsNullOrEmpty(ColorantName6))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName6, Ounces6, Shots6, 
                    HalfShots6, QuarterShots6));
            }

            if (!string.IsNullOrEmpty(ColorantName7))
            {
                colorantsRecord.Add(
                    new CRFColorantRecord(
                    ColorantName7, Ounces7, Shots7, 
                    HalfShots7, QuarterShots7));
            }

            return colorantsRecord;
        }
    }
}
