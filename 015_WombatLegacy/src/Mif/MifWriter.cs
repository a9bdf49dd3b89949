/*
 * Writes a list of fandeck colors to a text file of bracketed sections. A file and customer header
 * comes first, then for each color a [STANDARD] block with NAME and DESC and a [MEASUREMENT] block
 * whose ANGL line carries the reflectance values. The first color's geometry picks the angle and
 * instrument strings, and it is also the geometry at which every color's reflectances are read.
 * WriteHeader and WriteStandard use the writer opened by Write, so they work only during that
 * call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoldaTix;
using SoldaTix.Fandeck;
using SoldaTix.Utility;
using ColorLibWrapper.ColorSpace;

namespace WombatLegacy.Mif
{
    public class MifWriter
    {
        private readonly IList<FandeckColor> _fandeckColors;
        private StreamWriter _writer;
        /// <summary>
        /// Set from the first color only; with a null or empty list it keeps the enum's default
        /// value.
        /// </summary>
        private readonly EGeometry _geometry;
        private readonly string _fileName;

        public MifWriter(string fileName, IList<FandeckColor> fandeckColors)
        {
            _fileName = fileName;
            _fandeckColors = fandeckColors;
            if (_fandeckColors != null && _fandeckColors.Count > 0)
            {
                _geometry = _fandeckColors[0].NativeGeometry;
            }
        }

        public void Write()
        {
            using (_writer = new StreamWriter(_fileName))
            {
                WriteHeader();
                _fandeckColors.ToList().ForEach(WriteStandard);
            }
        }

        private void WriteStandard(FandeckColor fandeckColor)
        {
            _writer.WriteLine("[STANDARD]");
            _writer.WriteLine("CUST=1");
            _writer.WriteLine(string.Format("NAME={0}", fandeckColor.Name));
            // DESC carries the fandeck number rather than a description; MifReader stores it as
            // Description.
            _writer.WriteLine(string.Format("DESC={0}", fandeckColor.Number));
            _writer.WriteLine("[MEASUREMENT]");
            _writer.WriteLine("TIME=0");
            _writer.WriteLine("TYPE=S");
            _writer.WriteLine("APER=0");
            _writer.WriteLine("CAGE=0");
            _writer.WriteLine("AVGS=1");
            _writer.WriteLine("INST=" + InstrumentString);
            // Write is used instead of WriteLine so that the reflectance values follow on the same
            // ANGL line, as in 'ANGL=45 ' followed by the values.
            _writer.Write("ANGL=" + AngleString + " ");
            // Every color is read at the first color's geometry, not at its own native geometry.
            var refls = fandeckColor.GetReflectances16(_geometry);
            // Reflectances are read as 16 values and written as 31 interpolated floats, space
            // separated.
            var refls32 = ReflectanceConversion.Interpolate16To32AsFloat(refls);
            _writer.WriteLine(ListUtils.ToSeparatedString(refls32.ToList(), ' '));
        }

        private void WriteHeader()
        {
            _writer.WriteLine("[FILE INFO]");
            _writer.WriteLine("VERSION=Version 2000");
            _writer.WriteLine("TIME=0");
            _writer.WriteLine(string.Format("ANGLE={0}", GeometryString));
            _writer.WriteLine("SOURCE=MRDC");
            _writer.WriteLine("[CUSTOMER]");
            _writer.WriteLine("IDNT=1");
            _writer.WriteLine("COMP=WombatLab");
            _writer.WriteLine("ADD1="); 
            _writer.WriteLine("ADD2=");  
            _writer.WriteLine("CITY=");   
            _writer.WriteLine("STAT=");  
            _writer.WriteLine("ZIPC=");  
            _writer.WriteLine("COUN=");  
            _writer.WriteLine("PROV=");  
            _writer.WriteLine("PHON=");  
            _writer.WriteLine("FAXN=");   
            _writer.WriteLine("EMAIL=");
        }

        private string GeometryString
        {
            get
            {
                // Any geometry other than these three gives an empty string, leaving 'ANGLE='
                // blank in the header; AngleString and InstrumentString follow the same rule.
                switch (_geometry)
                {
                    case EGeometry.EgD65Ag8M:
                        return "45";
                    case EGeometry.EgD65Ag8Sciei:
                        return "InEx";
                    case EGeometry.EgD65Ag8R:
                        return "InEx";
                    default:
                        return "";
                }
            }
        }

        private string AngleString
        {
            get
            {
                // Differs from GeometryString only for the two SP68 geometries, which give 'In'
                // here and 'InEx' in the header.
                switch (_geometry)
                {
                    case EGeometry.EgD65Ag8M:
                        return "45";
                    case EGeometry.EgD65Ag8Sciei:
                        return "In";
                    case EGeometry.EgD65Ag8R:
                        return "In";
                    default:
                        return "";
                }
            }
        }

        private string InstrumentString
        {
            get
            {
                switch (_geometry)
                {
                    case EGeometry.EgD65Ag8M:
                        return "968";
                    case EGeometry.EgD65Ag8Sciei:
                        return "SP68";
                    case EGeometry.EgD65Ag8R:
                        return "SP68";
                    default:
                        return "";
                }
            }
        }
    }
}
