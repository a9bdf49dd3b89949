/*
 * Holds one sample's reflectance curves for up to five measurement geometries: 0/45 ring, two
 * sphere-included and two sphere-excluded variants. Each curve can carry an optional wavelength
 * label array whose length must match it. GetReflectances is the central lookup. It returns the
 * stored array for a geometry, or, when NativeGeometry is GeoUnknown and a 0/45 or sphere-included
 * curve is missing, derives it from another curve through GetConvertedReflectances and the two
 * linear conversions. IsGeometrySupported decides what passes that lookup, HasReflectances reports
 * only stored arrays, and the 16-point, float and Clone helpers all build on GetReflectances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColorLibWrapper.ColorSpace;

namespace SoldaTix
{
    /// <summary>
    /// One reflectance set to be used by WOMBAT. 
    /// Reflectances are 31 point, starting at 400nm and incrementing by 10nm
    /// </summary>
    public class ReflectanceSet : IReflectanceSet, ICloneable
    {
        /// <summary>
        /// Stored curves, one per geometry, any of which may be null; the fallback and conversion
        /// logic below depends on which are null. Constructors store the caller's array references
        /// rather than copies.
        /// </summary>
        private readonly double[] _refls045, _reflsAlraLioSphereIncluded, _reflsAlraLioSphereExcluded, _reflsColorgenSphereIncluded, _reflsColorgenSphereExcluded;
        /// <summary>
        /// Optional wavelength labels, one array per geometry, set only through the matching
        /// properties, which require the same length as the corresponding reflectance array.
        /// </summary>
        private string[] _wavelengths045, _wavelengthsAlraLioSphereInc, _wavelengthsAlraLioSphereExc, _wavelengthsColorgenSphereInc, _wavelengthsColorgenSphereExc;


        /// <summary>
        /// One reflectance set to be used by WOMBAT. 
        /// Reflectances are 31 point, starting at 400nm and incrementing by 10nm
        /// </summary>
        public ReflectanceSet(double[] refls045, double[] reflsAlraLioSphereIncluded, double[] reflsColorgenSphereIncluded,
            EGeometry nativeGeometry)
        {
            // No specular-excluded arrays here, so those two fields stay null and GetReflectances
            // rejects those geometries unless one of them is the native geometry.
            _refls045 = refls045;
            _reflsAlraLioSphereIncluded = reflsAlraLioSphereIncluded;
            _reflsColorgenSphereIncluded = reflsColorgenSphereIncluded;
            NativeGeometry = nativeGeometry;
        }

        /// <summary>
        /// One reflectance set to be used by WOMBAT, specifically including specular excluded. 
        /// Reflectances are 31 point, starting at 400nm and incrementing by 10nm
        /// </summary>
        public ReflectanceSet(double[] refls045, double[] reflsAlraLioSphereIncluded, double[] reflsAlraLioSphereExcluded, double[] reflsColorgenSphereIncluded,
            double[] reflsColorgenSphereExcluded, EGeometry nativeGeometry)
        {
            _refls045 = refls045;
            _reflsAlraLioSphereIncluded = reflsAlraLioSphereIncluded;
            _reflsAlraLioSphereExcluded = reflsAlraLioSphereExcluded;
            _reflsColorgenSphereIncluded = reflsColorgenSphereIncluded;
            _reflsColorgenSphereExcluded = reflsColorgenSphereExcluded;
            NativeGeometry = nativeGeometry;
        }

        public string[] Wavelengths045
        {
            set
            {
                // A null value is ignored and leaves the previous labels in place.
                if (value != null)
                {
                    _wavelengths045 = value;
                    // Throws ArgumentException when the label count differs from the 0/45
                    // reflectance count, e.g. 31 reflectances with 16 labels.
                    EnsureReflAndWavelengthArraysMatch(_refls045, _wavelengths045);
                }
            }
            get { return _wavelengths045; }
        }

        /// <summary>
        /// Same null skip and length check as Wavelengths045, here against the AlraLio
        /// sphere-included curve; the three properties below follow the same pattern for their own
        /// curves.
        /// </summary>
        public string[] WavelengthsAlraLioSphereInc
        {
            set
            {
                if (value != null)
                {
                    _wavelengthsAlraLioSphereInc = value;
                    EnsureReflAndWavelengthArraysMatch(_reflsAlraLioSphereIncluded, _wavelengthsAlraLioSphereInc);
                }
            }
            get { return _wavelengthsAlraLioSphereInc; }
        }

        public string[] WavelengthsAlraLioSphereExc
        {
            set
            {
                if (value != null)
                {
                    _wavelengthsAlraLioSphereExc = value;
                    EnsureReflAndWavelengthArraysMatch(_reflsAlraLioSphereExcluded, _wavelengthsAlraLioSphereExc);
                }
            }
            get { return _wavelengthsAlraLioSphereExc; }
        }

        public string[] WavelengthsColorgenSphereInc
        {
            set
            {
                if (value != null)
                {
                    _wavelengthsColorgenSphereInc = value;
                    EnsureReflAndWavelengthArraysMatch(_reflsColorgenSphereIncluded, _wavelengthsColorgenSphereInc);
                }
            }
            get { return _wavelengthsColorgenSphereInc; }
        }

        public string[] WavelengthsColorgenSphereExc
        {
            set
            {
                if (value != null)
                {
                    _wavelengthsColorgenSphereExc = value;
                    EnsureReflAndWavelengthArraysMatch(_reflsColorgenSphereExcluded, _wavelengthsColorgenSphereExc);
                }
            }
            get { return _wavelengthsColorgenSphereExc; }
        }

        /// <summary>
        /// Lengths must be exactly equal; there is no padding or trimming.
        /// </summary>
        private static void EnsureReflAndWavelengthArraysMatch(double[] reflectances, string[] wavelengths)
        {
            if (reflectances.Length != wavelengths.Length)
            {
                throw new ArgumentException("The number of reflectances and wavelengths must be the same.");
            }
        }


        /// <summary>
        /// For derived types; every private field stays null, so IsEmpty returns true for instances
        /// built this way.
        /// </summary>
        protected ReflectanceSet()
        {
        }

        /// <summary>
        /// True only when the 0/45, AlraLio sphere-included and Colorgen sphere-included arrays are
        /// all stored. Excluded curves are not required, and curves that could only be obtained by
        /// conversion do not count, because HasReflectances as written here looks only at the
        /// fields.
        /// </summary>
        public virtual bool HasAllReflectanceTypes()
        {
            return HasReflectances(EGeometry.Geo0Degrees45DegreesRing) && HasReflectances(EGeometry.Geo8DegreesSphereRingIncluded) && HasReflectances(EGeometry.Geo8DegreesDRISphereIncluded);
        }

        /// <summary>
        /// NativeGeometry is not assigned here, so it keeps the enum's default value.
        /// </summary>
        public ReflectanceSet(double[] refls045, double[] reflsAlraLioSphereIncluded)
        {
            _refls045 = refls045;
            _reflsAlraLioSphereIncluded = reflsAlraLioSphereIncluded;
            _reflsAlraLioSphereExcluded = null;
            _reflsColorgenSphereIncluded = null;
            _reflsColorgenSphereExcluded = null;
        }

        /// <summary>
        /// The geometry from which these reflectances were measured. 
        /// If this is EGeometry.Geo0Degrees45DegreesRing, these reflectances are comparable to those that are displayed in
        /// ColorPlus, but will be slightly greater than the DRI reflectances displayed in Colortools. 
        /// If this is EGeometry.Geo8DegreesSphereRingIncluded, these reflectances are comparable to those displayed
        /// in ColorTools, but will be slightly lower than the 0/45 ring reflectances displayed in ColorPlus.
        /// </summary>
        public virtual EGeometry NativeGeometry { get; private set; }

        /// <summary>
        /// Returns the reflectances of the presented geometry type, reduced to 16 points by taking every other value of 31 point reflectances
        /// </summary>
        /// <param name="reflectanceType">The geometry of the reflectances</param>
        /// <returns>16 point reflectances</returns>
        public double[] GetReflectances16(EGeometry reflectanceType)
        {
            var refls = GetReflectances(reflectanceType);
            if (refls.Length == 16)
            {
                return refls;
            }
            // A 31-point curve at 400..700nm keeps indices 0, 2, ..., 30, giving 16 values at 400,
            // 420, ..., 700nm.
            if (refls.Length == 31)
            {
                var newRefls = new List<double>();
                for (int i = 0; i < refls.Length; i += 2)
                {
                    newRefls.Add(refls[i]);
                }

                return newRefls.ToArray();
            }
            // Any other length, such as 0 or 32, throws.
            throw new System.IO.InvalidDataException("Reflectances are not 16 or 31 point");
        }

        public double[] GetNativeReflectances()
        {
            // Goes through the same support check as any other request, which always lets the
            // native geometry through.
            return GetReflectances(NativeGeometry);
        }

        public string[] GetNativeWavelengths()
        {
            // Returns the labels stored for the native geometry, which are null if that property
            // was never set; GeoUnknown and other unlisted values throw
            // ArgumentOutOfRangeException.
            switch (this.NativeGeometry)
            {
                case EGeometry.Geo0Degrees45DegreesRing:
                    return this._wavelengths045;
                case EGeometry.Geo8DegreesSphereRingIncluded:
                    return this._wavelengthsAlraLioSphereInc;
                case EGeometry.Geo8DegreesSphereRingExcluded:
                    return this._wavelengthsAlraLioSphereExc;
                case EGeometry.Geo8DegreesDRISphereIncluded:
                    return this._wavelengthsColorgenSphereInc;
                case EGeometry.Geo8DegreesDRISphereExcluded:
                    return this._wavelengthsColorgenSphereExc;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public double[] GetReflectances(EGeometry reflectanceType)
        {
            // The native geometry always passes this gate even when it is not otherwise supported;
            // for example, a set whose native geometry is GeoUnknown can still be asked for
            // GeoUnknown. IsGeometrySupported runs first and throws ArgumentOutOfRangeException
            // for values it does not list.
            if (!IsGeometrySupported(reflectanceType) && reflectanceType != NativeGeometry) throw new ApplicationException("Reflectance type " + reflectanceType + " is not supported");

            switch (reflectanceType)
            {
                case EGeometry.Geo0Degrees45DegreesRing:
                    // A stored curve wins; otherwise conversion is attempted, which yields null
                    // unless NativeGeometry is GeoUnknown.
                    return _refls045 ?? (GetConvertedReflectances(reflectanceType));
                case EGeometry.Geo8DegreesSphereRingIncluded:
                    return _reflsAlraLioSphereIncluded ?? (GetConvertedReflectances(reflectanceType));
                case EGeometry.Geo8DegreesSphereRingExcluded:
                    // Excluded curves are never converted; this returns the stored array or null.
                    return _reflsAlraLioSphereExcluded;
                case EGeometry.Geo8DegreesDRISphereIncluded:
                    return _reflsColorgenSphereIncluded ?? (GetConvertedReflectances(reflectanceType));
                case EGeometry.Geo8DegreesDRISphereExcluded:
                    return _reflsColorgenSphereExcluded;
                case EGeometry.GeoUnknown:
                    // For GeoUnknown the first non-empty array is returned, checked in this order:
                    // 0/45, Colorgen excluded, Colorgen included, AlraLio excluded, AlraLio included.
                    var refls = new List<double[]>
                    {
                        _refls045,
                        _reflsColorgenSphereExcluded,
                        _reflsColorgenSphereIncluded,
                        _reflsAlraLioSphereExcluded,
                        _reflsAlraLioSphereIncluded
                    };

                    // Null and zero-length arrays are both skipped; if all five are skipped, the
                    // request fails below.
                    if (refls.Any(refl => !IsReflectancesEmpty(refl)))
                    {
                        return refls.First(refl => !IsReflectancesEmpty(refl));
                    }

                    throw new ApplicationException("Reflectance type " + reflectanceType + " is not supported");
                default:
                    throw new ApplicationException("Reflectance type " + reflectanceType + " is not supported");
            }
        }


        /// <summary>
        /// Fallback used by GetReflectances only when the requested 0/45 or sphere-included field
        /// is null.
        /// </summary>
        private double[] GetConvertedReflectances(EGeometry reflectanceType)
        {
            // A set with no data at all fails here, before the native check, whatever geometry was
            // asked for.
            if (IsEmpty())
            {
                throw new ApplicationException("No reflectances available in reflectance set");
            }

            // Conversion is only done for sets with unknown native geometry; for a known native
            // geometry the missing curve comes back as null.
            if (NativeGeometry != EGeometry.GeoUnknown) return null;

            // AlraLio sphere-included data is preferred over Colorgen when both exist, and both
            // sphere-included geometries are served from this one source.
            var reflsSphereIncl = _reflsAlraLioSphereIncluded ?? _reflsColorgenSphereIncluded;
            // Reached, for example, when only excluded curves are stored.
            if (reflsSphereIncl == null && _refls045 == null)
            {
                throw new ApplicationException("Reflectance type " + reflectanceType + " cannot be converted from the available reflectances");
            }

            switch (reflectanceType)
            {
                case EGeometry.Geo0Degrees45DegreesRing:
                    // Only reached when _refls045 is null, so the check above guarantees
                    // reflsSphereIncl is not null here.
                    return ConvertSphereToZero45Refls(reflsSphereIncl);
                case EGeometry.Geo8DegreesSphereRingIncluded:
                case EGeometry.Geo8DegreesDRISphereIncluded:
                    // Because both included geometries share one source, a GeoUnknown set holding
                    // only Colorgen data answers an AlraLio sphere-included request with that same
                    // Colorgen array.
                    return reflsSphereIncl ?? ConvertZero45ToSphereRefls(_refls045);
                default:
                    throw new ArgumentOutOfRangeException("reflectanceType");
            }
        }


        /// <summary>
        /// Clamps to 0..100: negative values become 0 and values of 100 or more become 100. In
        /// between it computes (x + 1.8) / 1.018, so 50 becomes 50.9 / 1.018, about 50.88.
        /// </summary>
        private double[] ConvertZero45ToSphereRefls(double[] refls045)
        {
            var converted = new double[refls045.Length];
            for (int i = 0; i < converted.Length; i++)
            {
                if (refls045[i] < 0)
                {
                    converted[i] = 0;
                }
                else if (refls045[i] < 100)
                {
                    //convert 0/45 to sphere (DRI, specular included) using a linear transform
                    converted[i] = (refls045[i] + 1.7999999999999998) / 1.018;
                }
                else
                {
                    converted[i] = 100;
                }
            }
            return converted;
        }

        /// <summary>
        /// Same clamping as the reverse conversion. In range it computes 1.018x - 1.8, which
        /// inverts ConvertZero45ToSphereRefls exactly: 50.88 returns to 50, and 50 becomes 49.1.
        /// </summary>
        private double[] ConvertSphereToZero45Refls(double[] reflsSphere)
        {
            var converted = new double[reflsSphere.Length];
            for (int i = 0; i < converted.Length; i++)
            {
                if (reflsSphere[i] < 0)
                {
                    converted[i] = 0;
                }
                else if (reflsSphere[i] < 100)
                {
                    //convert sphere to 0/45 using an approximation: 
                    //refl/100 = d_refl/100-5.9(100-d_refl)/323
                    converted[i] = reflsSphere[i] - (100 - reflsSphere[i]) * 0.018;
                }
                else
                {
                    converted[i] = 100;
                }
            }
            return converted;
        }

        /// <summary>
        /// Reports stored arrays only; a curve GetReflectances could derive by conversion still
        /// gives false. DataColor and other unlisted values throw.
        /// </summary>
        public virtual bool HasReflectances(EGeometry reflectanceType)
        {
            switch (reflectanceType)
            {
                case EGeometry.Geo0Degrees45DegreesRing:
                    return _refls045 != null;
                case EGeometry.Geo8DegreesSphereRingIncluded:
                    return _reflsAlraLioSphereIncluded != null;
                case EGeometry.Geo8DegreesSphereRingExcluded:
                    return _reflsAlraLioSphereExcluded != null;
                case EGeometry.Geo8DegreesDRISphereIncluded:
                    return _reflsColorgenSphereIncluded != null;
                case EGeometry.Geo8DegreesDRISphereExcluded:
                    return _reflsColorgenSphereExcluded != null;
                case EGeometry.GeoUserDefinedAccessory:
                case EGeometry.GeoUnknown:
                    return false;
                default:
                    throw new ApplicationException("Reflectance type " + reflectanceType + " is not supported");
            }
        }

        /// <summary>
        /// Builds the list in a fixed order. GeoUserDefinedAccessory is never added here, because
        /// IsGeometrySupported returns false for it. A GeoUnknown-native set lists the three
        /// convertible geometries even if only one array is stored.
        /// </summary>
        public virtual IEnumerable<EGeometry> GetSupportedGeometries()
        {
            var returnList = new List<EGeometry>();
             if (IsGeometrySupported(EGeometry.Geo8DegreesDRISphereIncluded)) returnList.Add(EGeometry.Geo8DegreesDRISphereIncluded);
             if (IsGeometrySupported(EGeometry.Geo8DegreesDRISphereExcluded)) returnList.Add(EGeometry.Geo8DegreesDRISphereExcluded);
             if (IsGeometrySupported(EGeometry.GeoUserDefinedAccessory)) returnList.Add(EGeometry.GeoUserDefinedAccessory);
             if (IsGeometrySupported(EGeometry.Geo8DegreesSphereRingIncluded)) returnList.Add(EGeometry.Geo8DegreesSphereRingIncluded);
             if (IsGeometrySupported(EGeometry.Geo8DegreesSphereRingExcluded)) returnList.Add(EGeometry.Geo8DegreesSphereRingExcluded);
             if (IsGeometrySupported(EGeometry.Geo0Degrees45DegreesRing)) returnList.Add(EGeometry.Geo0Degrees45DegreesRing);

            return returnList;
        }

        /// <summary>
        /// 0/45 and sphere-included geometries count as supported when stored, or when
        /// NativeGeometry is GeoUnknown, since GetReflectances can then convert them. Excluded
        /// geometries need stored data.
        /// </summary>
        public virtual bool IsGeometrySupported(EGeometry reflectanceType)
        {
            switch (reflectanceType)
            {
                case EGeometry.GeoUnknown:
                case EGeometry.GeoUserDefinedAccessory:
                case EGeometry.DataColor:
                    return false;
                case EGeometry.Geo0Degrees45DegreesRing:
                    return _refls045 != null || NativeGeometry == EGeometry.GeoUnknown;
                case EGeometry.Geo8DegreesSphereRingIncluded:
                    return _reflsAlraLioSphereIncluded != null || NativeGeometry == EGeometry.GeoUnknown;
                case EGeometry.Geo8DegreesDRISphereIncluded:
                    return _reflsColorgenSphereIncluded != null || NativeGeometry == EGeometry.GeoUnknown;
                case EGeometry.Geo8DegreesSphereRingExcluded:
                    return _reflsAlraLioSphereExcluded != null;
                case EGeometry.Geo8DegreesDRISphereExcluded:
                    return _reflsColorgenSphereExcluded != null;
                default:
                    throw new ArgumentOutOfRangeException("reflectanceType");
            }
        }

        /// <summary>
        /// True when all five fields are null or zero-length; wavelength labels are not considered.
        /// </summary>
        public bool IsEmpty()
        {
            return
                IsReflectancesEmpty(_refls045) &&
                IsReflectancesEmpty(_reflsColorgenSphereExcluded) &&
                IsReflectancesEmpty(_reflsColorgenSphereIncluded) &&
                IsReflectancesEmpty(_reflsAlraLioSphereExcluded) &&
                IsReflectancesEmpty(_reflsAlraLioSphereIncluded);
        }

        private bool IsReflectancesEmpty(double[] refls)
        {
            return refls == null || refls.Length == 0;
        }


        /// <summary>
        /// Arrays are passed to string.Format as objects, so each appears as its type name, or as
        /// empty text when null, rather than as values. Only three of the five curves are shown.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Refls045: {0}, ReflsAlraLioSphere: {1}, ReflsColorgenSphere: {2}",
                _refls045, _reflsAlraLioSphereIncluded, _reflsColorgenSphereIncluded);
        }


        /// <summary>
        /// Creates a copy of the reflectance set with copies of its reflectance arrays
        /// </summary>
        public object Clone()
        {
            // Walks the five geometries through HasReflectances, so only stored arrays are copied;
            // converted curves are not materialized and null fields stay null.
            double[] refls045 = null;
            double[] reflsAlraLioSphereIncluded = null;
            double[] reflsAlraLioSphereExcluded = null;
            double[] reflsColorgenSphereIncluded = null;
            double[] reflsColorgenSphereExcluded = null;

            if (HasReflectances(EGeometry.Geo0Degrees45DegreesRing))
            {
                // Array.Clone gives a new double[] with the same values, so the copy's curves can
                // be changed without touching this set.
                refls045 = (double[]) GetReflectances(EGeometry.Geo0Degrees45DegreesRing).Clone();
            }

            if (HasReflectances(EGeometry.Geo8DegreesSphereRingIncluded))
            {
                reflsAlraLioSphereIncluded = (double[]) GetReflectances(EGeometry.Geo8DegreesSphereRingIncluded).Clone();
            }

            if (HasReflectances(EGeometry.Geo8DegreesSphereRingExcluded))
            {
                reflsAlraLioSphereExcluded = (double[]) GetReflectances(EGeometry.Geo8DegreesSphereRingExcluded).Clone();
            }

            if (HasReflectances(EGeometry.Geo8DegreesDRISphereIncluded))
            {
                reflsColorgenSphereIncluded = (double[]) GetReflectances(EGeometry.Geo8DegreesDRISphereIncluded).Clone();
            }

            if (HasReflectances(EGeometry.Geo8DegreesDRISphereExcluded))
            {
                reflsColorgenSphereExcluded = (double[]) GetReflectances(EGeometry.Geo8DegreesDRISphereExcluded).Clone();
            }

            // The six-argument constructor keeps NativeGeometry; wavelength labels are not carried
            // over.
            return new ReflectanceSet(refls045, reflsAlraLioSphereIncluded, reflsAlraLioSphereExcluded, reflsColorgenSphereIncluded,
                reflsColorgenSphereExcluded, NativeGeometry);
        }


        /// <summary>
        /// A null result from GetReflectances stays null.
        /// </summary>
        public float[] GetFloatReflectances(EGeometry reflectanceType)
        {
            return ConvertDoubleArrayToFloatArray(GetReflectances(reflectanceType));
        }

        private float[] ConvertDoubleArrayToFloatArray(double[] doubleRefls)
        {
            if (doubleRefls == null)
            {
                return null;
            }

            var floatRefls = new float[doubleRefls.Length];
            for (int i = 0; i < doubleRefls.Length; i++)
            {
                // Each value is narrowed to single precision.
                floatRefls[i] = Convert.ToSingle(doubleRefls[i]);
            }

            return floatRefls;
        }

        public float[] GetFloatReflectances16(EGeometry reflectanceType)
        {
            // Reduced to 16 points first, then narrowed to float.
            return ConvertDoubleArrayToFloatArray(GetReflectances16(reflectanceType));
        }
    }
}
