/*
 * Immutable record of one instrument reading: spectral curves, gloss, texture, Lab/XYZ values,
 * device identity strings and a display color, all set once by the public constructor. Two derived
 * views are computed on read: ReadableDateTime formats the date on each call, and HexColor
 * converts Color once and caches the text. Equality and hashing use the same twelve members in the
 * same order. Color and the cached hex string take part in neither, so two readings that differ
 * only in color compare equal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ColorLibWrapper.ColorSpace;

namespace InstrumentDrivers.Measurement
{
    public class InstrumentMeasurement : IMeasurement
    {
        /// <summary>
        /// May be null, since the constructor stores whatever gloss it is given and the protected
        /// constructor leaves it unset; callers reach it only through Gloss.
        /// </summary>
        private readonly GlossValue _gloss;
        private string _hexColor;

        public IList<ISpectralCurve> SpectralCurves { get; private set; }

        public DateTime DateOfMeasurement { get; private set; }

        public GlossValue Gloss
        {
            // A missing gloss becomes a new GlossValue(0, 0) on every read, so callers never see
            // null. Two reads with no stored gloss return different instances.
            get { return _gloss ?? new GlossValue(0.0f, 0.0f); }
        }

        public float TextureDE { get; private set; }

        public EIllumObs IlluminantObserver { get; private set; }

        public Lab Lab { get; private set; }

        public XYZ Xyz { get; private set; }

        public string InstrumentType { get; private set; }

        public string SerialNumber { get; private set; }

        public string CalPlaqueSerialNumber { get; private set; }

        public string BootVersion { get; private set; }

        public string SoftwareVersion { get; private set; }

        public Color Color { get; private set; }

        public string ReadableDateTime
        {
            get { return DateOfMeasurement.ToString("g"); }
        }

        public string HexColor
        {
            // Computed on the first read and then reused. Color has a private setter and only the
            // public constructor assigns it, so the cached text cannot go stale afterwards.
            get { return _hexColor ?? (_hexColor = ColorTranslator.ToHtml(Color)); }
        }

        public InstrumentMeasurement(IList<ISpectralCurve> spectralCurves, DateTime dateOfMeasurement, GlossValue gloss, float textureDE, Lab lab, XYZ xyz, string instrumentType, string serialNumber, string cAlPlaqueSerialNumber, string bootVersion, string softwareVersion, EIllumObs illumObs, Color color)
        {
            IlluminantObserver = illumObs;
            SpectralCurves = spectralCurves;
            DateOfMeasurement = dateOfMeasurement;
            _gloss = gloss;
            TextureDE = textureDE;
            Lab = lab;
            Xyz = xyz;
            InstrumentType = instrumentType;
            SerialNumber = serialNumber;
            CalPlaqueSerialNumber = cAlPlaqueSerialNumber;
            BootVersion = bootVersion;
            SoftwareVersion = softwareVersion;
            Color = color;
        }

        /// <summary>
        /// Leaves every member at its default: null references, a zero TextureDE and the default
        /// DateTime. Gloss still reads as the zero fallback.
        /// </summary>
        protected InstrumentMeasurement() { }

        public override string ToString()
        {
            // Formats SpectralCurves with the list's own ToString, so the text shows the
            // collection rather than its curve values. Gloss appears as its numeric value through
            // GetGlossValue.
            return string.Format("SpectralCurves: {0}, DateOfMeasurement: {1}, Gloss: {2}, TextureDE: {3}, Lab: {4}, Xyz: {5}, InstrumentType: {6}, SerialNumber: {7}, CalPlaqueSerialNumber: {8}, BootVersion: {9}, SoftwareVersion: {10}, Illuminant/Observer: {11}", SpectralCurves, DateOfMeasurement, GetGlossValue(), TextureDE, Lab, Xyz, InstrumentType, SerialNumber, CalPlaqueSerialNumber, BootVersion, SoftwareVersion, IlluminantObserver);
        }

        private double GetGlossValue()
        {
            // Gloss already replaces a missing value with GlossValue(0, 0), so this reads Value
            // from that fallback instead of taking the 0.0 branch.
            return Gloss != null ? Gloss.Value : 0.0;
        }

        public bool Equals(InstrumentMeasurement other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Collections, Lab, Xyz and strings go through object.Equals, so SpectralCurves
            // matches only as the list type defines equality (by reference for List<T>). Each
            // Gloss read may build a fresh fallback, so with no stored gloss the result rests on
            // GlossValue's own Equals.
            return Equals(other.SpectralCurves, SpectralCurves) && other.DateOfMeasurement.Equals(DateOfMeasurement) && Equals(other.Gloss, Gloss) && other.TextureDE.Equals(TextureDE) && Equals(other.Lab, Lab) && Equals(other.Xyz, Xyz) && Equals(other.InstrumentType, InstrumentType) && Equals(other.SerialNumber, SerialNumber) && Equals(other.CalPlaqueSerialNumber, CalPlaqueSerialNumber) && Equals(other.BootVersion, BootVersion) && Equals(other.SoftwareVersion, SoftwareVersion) && other.IlluminantObserver == IlluminantObserver;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Needs the exact runtime type, so an instance of a derived class never equals a base
            // InstrumentMeasurement through this overload.
            if (obj.GetType() != typeof(InstrumentMeasurement)) return false;
            return Equals((InstrumentMeasurement)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds each member into the running value as (result * 397) ^ memberHash, in the
                // same order Equals checks them. A null member contributes 0. Overflow wraps
                // because of unchecked.
                var result = (SpectralCurves != null ? SpectralCurves.GetHashCode() : 0);
                result = (result * 397) ^ DateOfMeasurement.GetHashCode();
                result = (result * 397) ^ (Gloss != null ? Gloss.GetHashCode() : 0);
                result = (result * 397) ^ TextureDE.GetHashCode();
                result = (result * 397) ^ (Lab != null ? Lab.GetHashCode() : 0);
                result = (result * 397) ^ (Xyz != null ? Xyz.GetHashCode() : 0);
                result = (result * 397) ^ (InstrumentType != null ? InstrumentType.GetHashCode() : 0);
                result = (result * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
                result = (result * 397) ^ (CalPlaqueSerialNumber != null ? CalPlaqueSerialNumber.GetHashCode() : 0);
                result = (result * 397) ^ (BootVersion != null ? BootVersion.GetHashCode() : 0);
                result = (result * 397) ^ (SoftwareVersion != null ? SoftwareVersion.GetHashCode() : 0);
                result = (result * 397) ^ IlluminantObserver.GetHashCode();
                return result;
            }
        }
    }
}
