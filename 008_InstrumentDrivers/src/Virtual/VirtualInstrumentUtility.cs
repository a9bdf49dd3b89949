using System.IO;
using SoldaTix.Utility;

namespace InstrumentDrivers.Virtual
{
    /// <summary>
    /// Locates the simulated-instrument measurement files under ColorDesignerDataDirectory, in a
    /// "Virtual" subfolder.
    /// </summary>
    public class VirtualInstrumentUtility : IVirtualInstrumentUtility
    {
        private readonly IFileUtils _fileUtils;

        /// <summary>
        /// The default constructor uses the real file system. The IFileUtils constructor allows
        /// another implementation to be supplied.
        /// </summary>
        public VirtualInstrumentUtility() : this(new FileUtils())
        {
        }

        public VirtualInstrumentUtility(IFileUtils fileUtils)
        {
            _fileUtils = fileUtils;
        }

        /// <summary>
        /// The name of the Virtual Instrument folder
        /// </summary>
        public static string VirtualFolderName = "Virtual";

        /// <summary>
        /// The name of the Virtual Instrument file that contains the list of colors.
        /// </summary>
        public static string MeasurementsFileName = "Measurements.txt";

        /// <summary>
        /// The name of the portable Virtual Instrument file that contains the list of colors.
        /// </summary>
        public static string PortableMeasurementsFileName = "PortableMeasurements.txt";

        /// <summary>
        /// Determines if the virtual instruemnt measurements file is available to use
        /// </summary>
        /// <returns>True if the file is availabe, otherwise false</returns>
        public bool IsVirtualInstrumentAvailable()
        {
            // This checks only that the file exists, not that its contents are valid.
            return _fileUtils.FileExist(VirtualMeasurementsFile);
        }

        /// <summary>
        /// Determines if the virtual portable instrumen measurements file is available to use
        /// </summary>
        /// <returns>True if the file is available, otherwise false</returns>
        public bool IsVirtualPortableInstrumentAvailable()
        {
            return _fileUtils.FileExist(VirtualPortableMeasurementsFile);
        }

        /// <summary>
        /// The path to the virtual instrument folder.
        /// </summary>
        public string VirtualDirectoryPath
        {
            // The path is rebuilt from ColorDesignerDataDirectory on every access, so it reflects
            // the current value of that property.
            get { return Path.Combine(_fileUtils.ColorDesignerDataDirectory, VirtualFolderName); }
        }

        /// <summary>
        /// The path to the file that contains the virtual instrument measurements.
        /// </summary>
        public string VirtualMeasurementsFile
        {
            get
            {
                return Path.Combine(VirtualDirectoryPath, MeasurementsFileName);
            }
        }

        /// <summary>
        /// The path to the file that contains the virtual protable instrument measurements.
        /// </summary>
        public string VirtualPortableMeasurementsFile
        {
            get
            {
                return Path.Combine(VirtualDirectoryPath, PortableMeasurementsFileName);
            }
        }
    }
}
