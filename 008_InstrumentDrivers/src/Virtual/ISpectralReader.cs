/*
 * Declares a source of spectral curves, read singly or as lists of portable instrument readings.
 */
namespace InstrumentDrivers.Virtual {

  public interface ISpectralReader {

    InstrumentDrivers.Measurement.ISpectralCurve GetNextSpectralCurve();
    System.Collections.Generic.IEnumerable<System.Collections.Generic.IList<InstrumentDrivers.Measurement.ISpectralCurve>> GetAllPortableInstrumentSpectralReadings();
  }
}
