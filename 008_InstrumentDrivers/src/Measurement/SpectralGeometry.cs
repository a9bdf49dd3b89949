namespace InstrumentDrivers.Measurement {

  /// <summary>
  /// Names the measurement geometry a spectral reading was taken under; the Colorgen members supply
  /// generated data rather than measuring, and Zero45 has no ISO 17321 name.
  /// </summary>
  public enum SpectralGeometry {
    /// <remarks>Measures specular included spectral data.</remarks>
    Included,
    /// <remarks>Measures specular excluded spectral data.</remarks>
    Excluded,
    /// <remarks>Provides ColorGen specular included spectral data.</remarks>
    ColorgenIncluded,
    /// <remarks>Provides ColorGen specular excluded spectral data.</remarks>
    ColorgenExcluded,
    /// <remarks>A geometry found on some integrating sphere and other
    /// devices, which doesn't have a equivalent in the ISO 17321 naming
    /// system.</remarks>
    Zero45,
  }
}
