/*
 * Loads colors from a text file made of bracketed sections. Open reads line by line, and a
 * [STANDARD] section (or a [SAMPLE] section, when asked for) starts a new color through
 * CreateColor. CreateColor reads the color's key=value lines and hands back the header line that
 * ended them. A following [MEASUREMENT] section supplies reflectance through AddMeasurementToColor
 * before the color is kept, and Standards exposes the colors kept by the last Open.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SoldaTix.Utility;

namespace WombatLegacy.Mif
{
    public class MifReader
    {
        private readonly List<MifColor> _milfColors = new List<MifColor>();

        public MifReader()
        {  
        }

        public void Open(string fileName, bool includeSamples = false)
        {
            // The same list is cleared in place, so a list obtained earlier from Standards is
            // emptied by the next Open.
            _milfColors.Clear();

            using (TextReader reader = new StreamReader(fileName, Encoding.Default))
            {
                string line;
                MifColor mifColor = null;
                while ((line = reader.ReadLine()) != null)
                {
                    // These checks are not else-ifs: the header that ended a color's key lines
                    // arrives in line and must be tested against [SAMPLE] and [MEASUREMENT] in
                    // this same pass.
                    if (line.StartsWith("[STANDARD]"))
                    {
                        var color = CreateColor(reader, out line);
                        mifColor = color;
                    }

                    if (line.StartsWith("[SAMPLE]"))
                    {
                        if (includeSamples)
                        {
                            var color = CreateColor(reader, out line);
                            mifColor = color;

                            if (color == null)
                            {
                                continue;
                            }

                            if (StringUtils.IsEmpty(color.Description))
                            {
                                color.Description = color.Name;
                            }
                        }
                        else
                        {
                            // A skipped sample sets mifColor to null so that its [MEASUREMENT] is
                            // not attached to the previous standard.
                            mifColor = null;
                        }
                    }

                    // Only a color followed by a [MEASUREMENT] section is added; a color without
                    // one is dropped.
                    if (line.StartsWith("[MEASUREMENT]") && mifColor != null)
                    {
                        AddMeasurementToColor(reader, mifColor);
                        _milfColors.Add(mifColor);
                    }
                }
            }
        }

        private static void AddMeasurementToColor(TextReader reader, MifColor mifColor)
        {
            string line;
            while (reader.Peek() != '[' && (line = reader.ReadLine()) != null)
            {
                // A new section ends the search; that header line is left unread so that Open
                // sees it.
                if (line.StartsWith("["))
                {
                    return;
                }
                if (line.StartsWith("ANGL"))
                {
                    // Reading stops at the first ANGL line that AddReflectance accepts; ANGL lines
                    // it refuses are passed over.
                    if (mifColor.AddReflectance(line))
                    {
                        return;
                    }
                }
            }
        }

        private static MifColor CreateColor(TextReader reader, out string line)
        {
            var color = new MifColor();

            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("["))
                {
                    break;
                }

                // Each non-header line must hold exactly one '=', so a blank line or 'DESC=a=b'
                // throws MifReaderException. Keys other than NAME and DESC are ignored.
                var pair = line.Split(new[] { '=' });
                if (pair.Length != 2)
                {
                    throw new MifReaderException("KeyValue not found where expected");
                }

                switch (pair[0])
                {
                    case "CTYPE":
                        break;
                    case "NAME":
                        color.Name = pair[1];
                        break;
                    case "DESC":
                        color.Description = pair[1];
                        break;
                }
            }
            return color;
        }

        public List<MifColor> Standards
        {
            get
            {
                return _milfColors;
            }
        }
    }
}
