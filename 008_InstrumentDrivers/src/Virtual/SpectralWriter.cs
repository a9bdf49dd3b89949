/*
 * Writes spectral curves to text files in the persist directory that IFileUtils gives, with one
 * file per spectral geometry. Each file holds a single comma-separated line of reflectances, each
 * value formatted to two decimals. RecordDataActive reports whether a marker file exists in the
 * virtual instrument directory. The parameterless constructor supplies concrete file and
 * virtual-instrument helpers; the other constructor takes substitutes for them.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using InstrumentDrivers.Measurement;
using SoldaTix.Utility;

namespace InstrumentDrivers.Virtual
{
    public class SpectralWriter
    {
        private readonly IFileUtils _fileUtils;
        private readonly IVirtualInstrumentUtility _virtualInstrumentUtility;

        public SpectralWriter() : this(new FileUtils(), new VirtualInstrumentUtility())
        {
        }

        public SpectralWriter(IFileUtils fileUtils, IVirtualInstrumentUtility virtualInstrumentUtility)
        {
            _fileUtils = fileUtils;
            _virtualInstrumentUtility = virtualInstrumentUtility;
        }

        /// <summary>
        /// True only when a file named "RECORD" exists in the virtual directory; the file's
        /// contents are never read.
        /// </summary>
        public virtual bool RecordDataActive
        {
            get
            {
                string pathToCheckFor = Path.Combine(_virtualInstrumentUtility.VirtualDirectoryPath, "RECORD");
                return _fileUtils.FileExist(pathToCheckFor);
            }
        }

        public virtual void WriteSpectralData(IEnumerable<ISpectralCurve> spectralCurves)
        {
            foreach (var spectralCurve in spectralCurves)
            {
                // The file name depends only on the curve's geometry, so when two curves in one
                // call share a geometry, the later curve's data replaces the earlier one.
                string path = Path.Combine(GetSpectralDataFolder(), GetSpectralDataFileNath(spectralCurve.SpectralType));

                if (_fileUtils.FileExist(path))
                    _fileUtils.DeleteFile(path);

                // The writer is disposed at the end of each iteration, so each file is closed
                // before the next curve is handled.
                using (var fileStreamWriter = new StreamWriter(path))
                    fileStreamWriter.WriteLine(GetCommaDelimitedReflectances(spectralCurve.Reflectance));
            }
        }

        private static string GetCommaDelimitedReflectances(IEnumerable<double> reflectance)
        {
            var builder = new StringBuilder();

            foreach (var reflect in reflectance)
            {
                double reflectanceDoubleValue = reflect;
                // Each value is followed by a comma, so the values a, b and c build "a,b,c,"
                // before the last comma is trimmed.
                builder.Append(StringUtils.ToStringEnglish2DecimalPlaces(reflectanceDoubleValue)).Append(',');
            }
            
            // The guard covers an empty reflectance sequence; then nothing is removed, and the
            // file gets an empty line.
            if (builder.Length > 0) 
                builder.Remove(builder.Length - 1, 1);
           
            return builder.ToString();
        }

        private string GetSpectralDataFolder()
        {
            return _fileUtils.ColorDesignerPeristDirectory;
        }

        private static string GetSpectralDataFileNath(SpectralGeometry spectralGeometry)
        {
            switch (spectralGeometry)
            {
                case SpectralGeometry.Zero45:
                    return "Measurement045.txt";
                case SpectralGeometry.Included:
                    return "MeasurementSphereIncluded.txt";
                case SpectralGeometry.Excluded:
                    return "MeasurementSphereExcluded.txt";
                case SpectralGeometry.ColorgenIncluded:
                    return "MeasurementColorgenIncluded.txt";
                case SpectralGeometry.ColorgenExcluded:
                    return "MeasurementColorgenExcluded.txt";
                // All unlisted geometries share this one file name, so they overwrite each other
                // as well.
                default:
                    return "MeasurementUnknown.txt";
            }
        }
    }
}
