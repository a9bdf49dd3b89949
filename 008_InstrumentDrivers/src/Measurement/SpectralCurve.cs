using System.Collections.Generic;
using System.Linq;
using System;

namespace InstrumentDrivers.Measurement
{
    /// <summary>
    /// The curve stores the list it is given by reference, so later changes to that list show
    /// through Values and Reflectance.
    /// </summary>
    public class SpectralCurve : ISpectralCurve
    {
        public SpectralGeometry SpectralType { get; private set; }

        public IList<ISpectralValue> Values { get; private set; }

        public SpectralCurve(SpectralGeometry spectralType, IList<ISpectralValue> values)
        {
            SpectralType = spectralType;
            Values = values;
        }

        public int ReflectanceValuesCount
        {
            get
            {
                return Values.Count;
            }
        }
        
        public ISpectralValue GetSpectralValueAt(int index)
        {
            return Values[index];
        }

        /// <summary>
        /// A new copy is built on every read; for example, a 31-point curve gives a fresh
        /// double[31] each time.
        /// </summary>
        public double[] Reflectance
        {
            get 
            {
                var reflectanceArray = new double[ReflectanceValuesCount];

                for (int i = 0; i < reflectanceArray.Length; i++)
                {
                    reflectanceArray[i] = Values[i].Value;
                }

                return reflectanceArray;
            }
        }

        public override string ToString()
        {
            // Values is formatted with its own ToString, which typically prints the list's type
            // name rather than the numbers.
            return string.Format("SpectralType: {0}, Values: {1}", SpectralType, Values);
        }

        /// <summary>
        /// Convienence method for mapping known strings to spectra types.
        /// Can provide a basis for converting user provided strings from a CSV or 
        /// selcted from a drop down box.  It was recommended by the product team to 
        /// use the AlraLio Included and Excluded terms, so only those are supported here. 
        /// ColorGeneration spectral geometries may be added if necessary.
        /// </summary>
        /// <param name="spectralType">name of the spectral type.</param>
        /// <returns>a spectral geometry type mapped from the spectralType.</returns>
        public static SpectralGeometry SpectralTypeFromString(string spectralType)
        {
            // Matching is exact and case-sensitive, and a null argument throws
            // NullReferenceException, not ArgumentException.
            if (spectralType.Equals("Reflectance"))
            {
                return SpectralGeometry.Zero45;
            }
            if (spectralType.Equals("AlraLio Included"))
            {
                return SpectralGeometry.Included;
            }
            if (spectralType.Equals("AlraLio Excluded"))
            {
                return SpectralGeometry.Excluded;
            }
            if (spectralType.Equals("Colorgen Included"))
            {
                return SpectralGeometry.ColorgenIncluded;
            }
            if (spectralType.Equals("Colorgen Excluded"))
            {
                return SpectralGeometry.ColorgenExcluded;
            }

            throw new ArgumentException("Unknown spectralType " + spectralType);
        }
    }
}
