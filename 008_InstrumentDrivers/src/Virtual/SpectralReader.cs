/*
 * Reads spectral reflectance readings from text files whose paths come from an injected
 * virtual-instrument utility, turning each comma-separated line into spectral curves with values
 * at 10 nm steps starting at 400. GetAllPortableInstrumentSpectralReadings reads the portable file
 * in one pass. GetNextSpectralCurve reopens the measurements file on every call and uses a cursor
 * field to return successive lines, wrapping to the first. A line starting with "H" yields an
 * included and an excluded sphere curve; any other line yields one 0/45 curve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InstrumentDrivers.Measurement;
using SoldaTix.Utility;

namespace InstrumentDrivers.Virtual {
	public class SpectralReader : ISpectralReader {
		private readonly IVirtualInstrumentUtility _virtualInstrumentUtility;
		private int _nextCurveIndex;

		public SpectralReader() : this(new VirtualInstrumentUtility()) {
		}

		public SpectralReader(IVirtualInstrumentUtility virtualInstrumentUtility) {
			_virtualInstrumentUtility = virtualInstrumentUtility;
		}

        /// <summary>
        /// Gets all values in the virtual file.
        /// </summary>
        public IEnumerable<IList<ISpectralCurve>> GetAllPortableInstrumentSpectralReadings() {
			var reflectances = new List<IList<ISpectralCurve>>();
			using (var reader = new StreamReader(_virtualInstrumentUtility.VirtualPortableMeasurementsFile)) {
				while (!reader.EndOfStream) {
					var values = reader.ReadLine();
					// An empty line ends reading, so any lines after it are ignored.
					if (StringUtils.IsEmpty(values))
						break;

                    var curve = CreateSpectralCurvesForLine(values, _virtualInstrumentUtility.VirtualPortableMeasurementsFile);
					reflectances.Add(curve);
				}
				reader.Close();
			}
			return reflectances;
		}

        /// <summary>
        /// Gets the next reflectance value in the sample file.
        /// </summary>
        public ISpectralCurve GetNextSpectralCurve() {
			using (var reader = new StreamReader(_virtualInstrumentUtility.VirtualMeasurementsFile)) {
				var lineIndex = -1;
				var baseLine = "";
				var line = "";
				while (!reader.EndOfStream && lineIndex < _nextCurveIndex) {
					line = reader.ReadLine();
					lineIndex++;
					if (lineIndex == 0) 
						baseLine = line;
				}

                if (lineIndex < _nextCurveIndex) { // Went beyond end of file -- start at first line.
                    _nextCurveIndex = 1;
                    return Create045SpectralCurve(baseLine, _virtualInstrumentUtility.VirtualMeasurementsFile);
                }

			    _nextCurveIndex++;
			    return Create045SpectralCurve(line, _virtualInstrumentUtility.VirtualMeasurementsFile);
			}
		}

        private static IList<ISpectralCurve> CreateSpectralCurvesForLine(string line, string filename) {
            // The "H" marker selects the two-curve sphere layout; every other line is parsed as 31
            // plain values.
            if (line != null && line.StartsWith("H")) {
                return CreateSphereSpectralCurves(line, filename);
            }
            return new List<ISpectralCurve> {Create045SpectralCurve(line, filename)};
        }

        private static IList<ISpectralCurve> CreateSphereSpectralCurves(string commaDelimitedValues, string filename) {
            var refls = commaDelimitedValues.Split(',');
            ValidateSphereReflectances(refls, filename);
            var values = new List<ISpectralValue>();
            var wl = 400;
            // Entries 1 to 31 form the included curve from 400 to 700 nm; the validation above
            // guarantees 63 entries, so every index used here exists.
            for (var i = 1; i < 32; i ++) {
                var refl = StringUtils.ToFloatEnglish(refls[i]);
                values.Add(new SpectralValue(wl, refl));
                wl += 10;
            }
            var values2 = new List<ISpectralValue>();
            // The excluded curve restarts at 400 nm and covers entries 32 to 62.
            wl = 400;
            for (var i = 32; i < refls.Length; i++) {
                var refl = StringUtils.ToFloatEnglish(refls[i]);
                values2.Add(new SpectralValue(wl, refl));
                wl += 10;
            }
            return new List<ISpectralCurve>{new SpectralCurve(SpectralGeometry.Included, values),
            new SpectralCurve(SpectralGeometry.Excluded,values2)};
        }

        private static ISpectralCurve Create045SpectralCurve(string commaDelimitedValues, string filename) {
            return new SpectralCurve(SpectralGeometry.Zero45, CreateSpectralValueList(commaDelimitedValues, filename));
        }

		private static IList<ISpectralValue> CreateSpectralValueList(string commaDelimitedValues, string filename) {
			var values = new List<ISpectralValue>();
			var refls = commaDelimitedValues.Split(',');
			ValidateReflectances(refls, filename);
			var wl = 400;
			foreach (var refl in refls) {
				values.Add(new SpectralValue(wl, StringUtils.ToFloatEnglish(refl)));
				wl += 10;
			}
			return values;
		}

        private static void ValidateSphereReflectances(string[] refls, string filename)
        {
            if (!refls[0].Equals("H"))
            {
                throw new ApplicationException(String.Format("The sphere reflectance file {0} should have an 'H' at the beginning of each line to denote Sphere values.", filename));
            }
            // 63 entries are the "H" marker plus two sets of 31 values; the reported count leaves
            // out the marker.
            if (refls.Length != 63)
            {
                throw new ApplicationException(String.Format("The sphere reflectance file {0} has an invalid number of reflectances.  Two sets of 31 reflectances are required, but this only has {1}", filename, refls.Length-1));
            }
        }

        private static void ValidateReflectances(string[] refls, string filename) {
			// 31 values span 400 to 700 nm in 10 nm steps.
			if (refls.Length != 31)
				throw new ApplicationException(String.Format("The reflectance file {0} has an invalid number of reflectances.  31 reflectances are required, but this only has {1}", filename, refls.Length));
		}
	}
}
