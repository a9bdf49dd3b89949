/*
 * Provides a shared xUnit fixture for the instrument driver tests. The constructor creates a
 * unique temporary folder and publishes it in INSTRUMENT_STANDIN_DIR. It prepares and empties the
 * Virtual folder under the FileUtils data directory. It then starts InstrumentService.exe under
 * mono on port 4041 and polls until the port accepts a connection. Dispose stops the process,
 * empties Virtual and deletes the folder. The small classes supply the driver manager's timer and
 * settings, and Reports hands the manager's events to a test in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using InstrumentDrivers;
using InstrumentDrivers.Measurement;
using SoldaTix.Utility;
using Xunit;

namespace Tests.InstrumentDrivers
{
    /// <summary>
    /// One folder of instrument files for the stand-ins (INSTRUMENT_STANDIN_DIR), the instrument
    /// service stand-in on localhost:4041 reading it, and the Virtual folder the program's
    /// FileUtils names (cleared again afterwards).
    /// </summary>
    public class InstrumentStandIns : IDisposable
    {
        /// <summary>
        /// This is the service process started by the constructor and killed in Dispose.
        /// </summary>
        private readonly Process _service;

        public string Folder { get; private set; }
        public string VirtualFolder { get; private set; }

        public InstrumentStandIns()
        {
            Folder = Path.Combine(Path.GetTempPath(), "instruments-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The environment variable is set before the service starts, so the child process
            // inherits it along with the folder passed on its command line.
            Environment.SetEnvironmentVariable("INSTRUMENT_STANDIN_DIR", Folder);
            VirtualFolder = Path.Combine(new FileUtils().ColorDesignerDataDirectory, "Virtual");
            Directory.CreateDirectory(VirtualFolder);
            // Virtual may already exist from an earlier run, so any leftover files are removed.
            ClearVirtual();

            string root = Path.GetDirectoryName(typeof(InstrumentStandIns).Assembly.Location);
            // The search climbs one parent directory at a time from the test assembly until it
            // reaches a directory that contains "stubs".
            while (!Directory.Exists(Path.Combine(root, "stubs")))
            {
                root = Path.GetDirectoryName(root);
            }
            // The service gets three arguments: the quoted executable path, the quoted instrument
            // folder and the port 4041 that the polling below connects to.
            _service = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" 4041",
                Path.Combine(root, "stubs", "InstrumentService", "bin", "InstrumentService.exe"), Folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The loop polls up to 100 times at 100 ms intervals, about ten seconds. It returns on
            // the first successful connection; if none succeeds, the constructor finishes without
            // an error.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // The connection only checks that the service is listening and is closed at
                    // once.
                    using (new TcpClient("localhost", 4041)) { return; }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void ClearVirtual()
        {
            foreach (var file in Directory.GetFiles(VirtualFolder))
            {
                File.Delete(file);
            }
        }

        public void Dispose()
        {
            // The service is stopped before its folder is deleted.
            _service.Kill();
            ClearVirtual();
            Directory.Delete(Folder, true);
        }

        /// <summary>A reflectance curve (percent, 400-700 nm) that differs with shift.</summary>
        public static double[] Curve(int shift)
        {
            // Produces 31 values of 40 ± 30·sin((i+shift)/5), rounded to two decimals. For
            // example, shift 5 at i=0 gives 40 + 30·sin(1) = 65.24.
            return Enumerable.Range(0, 31).Select(i => Math.Round(40 + 30 * Math.Sin((i + shift) / 5.0), 2)).ToArray();
        }

        public static string Line(params double[][] curves)
        {
            // All curves are flattened into one comma-separated line, with invariant culture so
            // decimals use '.'.
            return string.Join(",", curves.SelectMany(c => c).Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// This line is "plaque" followed by 31 values of 92.5.
        /// </summary>
        public static readonly string PlaqueLine = "plaque," + string.Join(",", Enumerable.Repeat("92.5", 31));

        public static float[] Values(ISpectralCurve curve)
        {
            return curve.Values.Select(v => v.Value).ToArray();
        }
    }

    /// <summary>
    /// Test classes in the "Instruments" collection share one InstrumentStandIns instance, so the
    /// service starts once for all of them.
    /// </summary>
    [CollectionDefinition("Instruments")]
    public class InstrumentsCollection : ICollectionFixture<InstrumentStandIns>
    {
    }

    public class Timer : ICalibrationWaitTimer
    {
        /// <summary>
        /// Counts the calls to StartWaitTimer.
        /// </summary>
        public int Started;
        public void StartWaitTimer() { Started++; }
    }

    public class Settings : IInstrumentDriverSettings
    {
        public string ConnectionMethod552 { get; set; }
    }

    /// <summary>Collects what the manager reports through its events, which arrive on the pool.</summary>
    public class Reports
    {
        private readonly List<string> _calibrations = new List<string>();
        private readonly List<IMeasurement> _measurements = new List<IMeasurement>();
        private readonly List<Exception> _errors = new List<Exception>();
        /// <summary>
        /// Every report of any kind releases this one semaphore once.
        /// </summary>
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);

        public Reports(InstrumentDriverManager manager)
        {
            // Events arrive on pool threads, so Add locks each list before appending.
            manager.CalibrateSuccess += t => Add(_calibrations, "success " + t);
            manager.CalibrateFail += t => Add(_calibrations, "fail " + t);
            manager.CalibrateError += (t, e) => Add(_calibrations, "error " + t + ": " + e.Message);
            manager.MeasurementCompleted += m => Add(_measurements, m);
            manager.MeasurementError += e => Add(_errors, e);
        }

        private void Add<T>(List<T> list, T item)
        {
            lock (list) list.Add(item);
            _signal.Release();
        }

        public string NextCalibration()
        {
            // The semaphore is shared by all report kinds, so this wait returns on any report. The
            // oldest calibration string is then removed and returned.
            Assert.True(_signal.Wait(30000), "no calibration report");
            lock (_calibrations) { var c = _calibrations[0]; _calibrations.RemoveAt(0); return c; }
        }

        public IMeasurement NextMeasurement()
        {
            Assert.True(_signal.Wait(30000), "no measurement report");
            // Any measurement error that has arrived fails the test with the first error's text
            // before a measurement is taken.
            lock (_errors) Assert.True(_errors.Count == 0, _errors.Count == 0 ? "" : _errors[0].ToString());
            lock (_measurements) { var m = _measurements[0]; _measurements.RemoveAt(0); return m; }
        }
    }
}
