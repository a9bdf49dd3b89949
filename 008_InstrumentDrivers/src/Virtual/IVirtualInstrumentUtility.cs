/*
 * Declares availability checks and measurement file paths for a virtual instrument and a virtual
 * portable instrument.
 */
namespace InstrumentDrivers.Virtual {
  public interface IVirtualInstrumentUtility {
    bool IsVirtualInstrumentAvailable();
    string VirtualDirectoryPath { get; }
    string VirtualMeasurementsFile { get; }

    bool IsVirtualPortableInstrumentAvailable();
    string VirtualPortableMeasurementsFile { get; }
  }
}
