/*
 * Tests that drive InstrumentDriverManager against instrument files written into the fixture's
 * Folder and VirtualFolder. Each test writes the lines an instrument type reads (readings, and
 * sometimes a plaque or port line), builds a manager, connects to one type, then calibrates,
 * measures or downloads stored samples. It then compares the returned spectra with the curves it
 * wrote. Reports gathers the manager's calibration and measurement results in order, and the
 * constructor clears the shared fixture so every test sees only its own files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ColorLibWrapper.ColorSpace;
using InstrumentDrivers;
using InstrumentDrivers.Ci5x;
using InstrumentDrivers.Measurement;
using InstrumentDrivers.Utility;
using Xunit;
using static Tests.InstrumentDrivers.InstrumentStandIns;

namespace Tests.InstrumentDrivers
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel. That matters here because all of them
    /// read and write the same fixture folders.
    /// </summary>
    [Collection("Instruments")]
    public class InstrumentDriverManagerTests
    {
        /// <summary>
        /// The fixture is shared by the whole collection, so anything one test leaves in it is
        /// visible to the next unless the constructor resets it.
        /// </summary>
        private readonly InstrumentStandIns _standIns;
        /// <summary>
        /// xUnit builds a new class instance for each test, so this Timer, and the Started count
        /// checked in the service test, belong to one test only.
        /// </summary>
        private readonly Timer _timer = new Timer();

        /// <summary>
        /// Runs before every test and must finish the reset before any manager is created, since
        /// managers read the folders.
        /// </summary>
        public InstrumentDriverManagerTests(InstrumentStandIns standIns)
        {
            _standIns = standIns;
            _standIns.ClearVirtual();
            // Only files in Folder are removed here. WriteAllLines overwrites a file a test writes
            // again, but a file the current test does not write, such as another instrument's
            // file, would otherwise still be found.
            foreach (var file in Directory.GetFiles(_standIns.Folder))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A fresh Settings per manager keeps port choices from one test out of another. The MR552
        /// test builds its own so it can read the chosen port back.
        /// </summary>
        private InstrumentDriverManager NewManager()
        {
            return new InstrumentDriverManager(_timer, new Settings());
        }

        /// <summary>
        /// Each string becomes one line of the file, and an empty string becomes an empty line,
        /// which the portable test uses as the end marker.
        /// </summary>
        private void Write(string folder, string name, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(folder, name), lines);
        }

        [Fact]
        public void ListsTheDriversInstrumentsTheServiceInstrumentsAndVirtualOnlyWithItsMeasurementsFile()
        {
            // RM400.txt is written with a single reading line and no plaque line, which is enough
            // for this listing test.
            Write(_standIns.Folder, "RM400.txt", Line(Curve(0)));
            Write(_standIns.VirtualFolder, "Measurements.txt", Line(Curve(0)));
            var manager = NewManager();

            // Joined strings are compared, so the order of the lists counts as much as which
            // instruments they hold.
            Assert.Equal("Ci4x00,Ci5x,Ci6x,MR552,RM400,VS205,Virtual", string.Join(",", manager.GetSupportedSpotDevices()));
            Assert.Equal("Ci6x,MR552,Virtual", string.Join(",", manager.GetSupportedPortableDevices()));

            // The same manager is asked again after the file is gone, so Virtual must disappear
            // without a new manager being built.
            File.Delete(Path.Combine(_standIns.VirtualFolder, "Measurements.txt"));
            Assert.DoesNotContain(InstrumentType.Virtual, manager.GetSupportedSpotDevices());
            Assert.DoesNotContain(InstrumentType.Virtual, manager.GetSupportedPortableDevices());
        }

        [Fact]
        public void VirtualInstrumentCalibratesWhiteAndMeasuresTheFileLinesInTurn()
        {
            // Two reading lines: the first measurement must return Curve(0) and the second
            // Curve(7), one line per measurement in file order.
            Write(_standIns.VirtualFolder, "Measurements.txt", Line(Curve(0)), Line(Curve(7)));
            var manager = NewManager();
            var reports = new Reports(manager);
            // A listener that fails is logged; the program and the later reports go on.
            manager.MeasurementCompleted += m => { throw new InvalidOperationException("listener fails"); };
            manager.GetSpotDeviceAutoConnection(InstrumentType.Virtual);

            // The Virtual instrument is expected to offer white calibration only. A black
            // calibration request would not apply to it.
            Assert.True(manager.IsCalibrationSupported(ECalibrationType.White));
            Assert.False(manager.IsCalibrationSupported(ECalibrationType.Black));
            manager.EnableSpotCalibrationNoPerform();
            manager.PerformSpotCalibration(ECalibrationType.White);
            // Calibration results read as "success <type>"; the failure test shows the "error
            // <type>: <message>" form.
            Assert.Equal("success White", reports.NextCalibration());

            manager.ConnectForSpotMeasurement();
            manager.PerformSpotMeasurement();
            var first = reports.NextMeasurement();
            manager.PerformSpotMeasurement();
            var second = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();

            // The curves are cast to float before comparing because the sequence comparison is
            // exact, element by element, against the measurement's float values.
            Assert.Equal(Curve(0).Select(v => (float)v), Values(first.SpectralCurves.Single()));
            Assert.Equal(SpectralGeometry.Zero45, first.SpectralCurves[0].SpectralType);
            Assert.Equal(Curve(7).Select(v => (float)v), Values(second.SpectralCurves.Single()));
            // With a precision of 3 decimal places, this checks that Lab is worked out from each
            // returned curve rather than held fixed between measurements.
            Assert.NotEqual(first.Lab.L, second.Lab.L, 3);
            Assert.Equal("Virtual", first.InstrumentType);
        }

        [Fact]
        public void VirtualPortableDownloadsReadingsUpToTheFirstEmptyLine()
        {
            // Measurements.txt is written because the first test shows that Virtual is not offered
            // at all without it.
            Write(_standIns.VirtualFolder, "Measurements.txt", Line(Curve(0)));
            Write(_standIns.VirtualFolder, "PortableMeasurements.txt", Line(Curve(1)), "H," + Line(Curve(2), Curve(3)), "", Line(Curve(4)));
            var manager = NewManager();
            manager.CreatePortableDeviceConnection(InstrumentType.Virtual);
            manager.ConnectToPortableDevice(InstrumentType.Virtual);

            Assert.Equal(2, manager.GetNumberOfStoredMeasurements());
            // Indices are sorted first, so only the set {1, 2} is checked, not the order the
            // device gives.
            Assert.Equal(new[] { 1, 2 }, manager.RetrieveStoredSamplesFromPortableDevice().Select(s => s.SampleIndex).OrderBy(i => i));
            var sphere = manager.RetrieveStoredMeasurementFromPortableDevice(2);
            Assert.Equal("Included,Excluded", string.Join(",", sphere.SpectralCurves.Select(c => c.SpectralType)));
            Assert.Equal(Curve(2).Select(v => (float)v), Values(sphere.SpectralCurves[0]));
            Assert.Equal(Curve(3).Select(v => (float)v), Values(sphere.SpectralCurves[1]));
            manager.DisconnectPortableDevice();
        }

        [Fact]
        public void Vs205CalibratesVerifiesSetsTheSpotAndMeasures()
        {
            Write(_standIns.Folder, "vs205.txt", PlaqueLine, Line(Curve(5)));
            var manager = NewManager();
            var reports = new Reports(manager);
            var verified = new List<EVerifyCalResult>();
            // VerifyComplete may be raised on another thread, and List is not thread safe. The
            // lock guards the Add against the Count read in the wait loop.
            manager.VerifyComplete += r => { lock (verified) verified.Add(r); };
            manager.GetSpotDeviceAutoConnection(InstrumentType.VS205);
            Assert.True(manager.IsConnectionCreated());

            manager.EnableInstrumentConnectionInformation();
            Assert.Equal("SNVS2050001", manager.GetInstrumentInformationSerialNumber());
            Assert.Equal("2.10", manager.GetInstrumentFirmwareVersion());
            manager.DisableInstrumentConnectionInformation();
            var plaque = manager.GetCalPlaqueValues();
            // 33 values, each equal to 92.5 to six decimal places, the value the plaque line is
            // expected to carry.
            Assert.Equal(33, plaque.Length);
            Assert.All(plaque, v => Assert.Equal(92.5, v, 6));
            Assert.InRange(manager.GetCalibrationPlaqueXYZLAB().LAB.L, 95, 99);

            Assert.False(manager.IsCalibrationSupported(ECalibrationType.Black));
            manager.PerformSpotCalibration(ECalibrationType.White);
            Assert.Equal("success White", reports.NextCalibration());
            Assert.True(manager.IsVerifyInstrumentCalibration());
            manager.PerformVerifyCalibration();
            // Polls for up to 100 × 50 ms, about 5 s. If no result arrives the joined list is
            // empty and the assertion below fails instead of hanging.
            for (int i = 0; i < 100 && verified.Count == 0; i++) Thread.Sleep(50);
            Assert.Equal("Pass", string.Join(",", verified));

            // The default spot size is set before connecting, and the test expects Small once
            // connected.
            new SpotSizeModel(manager).SetDefaultSpotSize();
            manager.ConnectForSpotMeasurement();
            Assert.Equal(ESpotSize.Small, manager.GetCurrentSpotSize());
            manager.PerformSpotMeasurement();
            var measurement = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();
            Assert.Equal(Curve(5).Select(v => (float)v), Values(measurement.SpectralCurves.Single()));
            Assert.Equal("VS205", measurement.InstrumentType);
            // The plaque's serial number travels with every measurement taken after a plaque
            // calibration.
            Assert.Equal("PLQ205", measurement.CalPlaqueSerialNumber);
        }

        [Fact]
        public void Vs205WhiteCalibrationWithoutAPlaqueReportsTheInstrumentsError()
        {
            // No plaque line this time, so white calibration has nothing to calibrate against.
            Write(_standIns.Folder, "vs205.txt", Line(Curve(5)));
            var manager = NewManager();
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.VS205);

            manager.PerformSpotCalibration(ECalibrationType.White);

            Assert.Equal("error White: White plaque not found", reports.NextCalibration());
            // The instrument's own error code is carried as the inner exception's message, kept
            // apart from the readable text reported above.
            Assert.Equal("5", manager.GetLastInstrumentErrorCode().InnerException.Message);
        }

        [Fact]
        public void Vs205DiagnosticsReadTemperaturesCountsAndLampLife()
        {
            Write(_standIns.Folder, "vs205.txt", PlaqueLine, Line(Curve(5)));
            var manager = NewManager();
            manager.GetSpotDeviceAutoConnection(InstrumentType.VS205);
            Assert.True(manager.IsDiagnosticsSupportedForConnectedInstrument());

            var results = manager.RunDiagnostics();

            // The four diagnostics must come back in exactly this order, because results are
            // indexed by position below.
            Assert.Equal(new[] { "MAX_TEMPERATURE", "NUMBER_OF_MEASUREMENTS", "TEMPERATURE_REGULATION_SYSTEM", "LAMP_LIFE" }, results.Select(r => r.DiagnosticName));
            // Two readings as strings with one decimal place; the check also requires testPassed.
            Assert.Equal(new[] { "41.0", "47.5" }, results[0].ResultDto.extendedData);
            Assert.True(results[0].ResultDto.testPassed);
            Assert.Equal(new[] { "92", "90" }, results[3].ResultDto.extendedData);
            Assert.True(results[3].ResultDto.testPassed);
        }

        [Fact]
        public void Ci4x00CalibratesAndMeasuresWithTheBootAndFirmwareRevisionsOfItsVersionReply()
        {
            // The Ci4x00 type reads a file named Ci4100.txt, so the file name and instrument type
            // differ.
            Write(_standIns.Folder, "Ci4100.txt", PlaqueLine, Line(Curve(2)));
            var manager = NewManager();
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.Ci4x00);
            manager.EnableInstrumentConnectionInformation();
            // The firmware revision shown here reappears as the measurement's SoftwareVersion
            // below, beside the boot revision.
            Assert.Equal("r2.10", manager.GetInstrumentFirmwareVersion());
            manager.DisableInstrumentConnectionInformation();
            manager.PerformSpotCalibration(ECalibrationType.White);
            Assert.Equal("success White", reports.NextCalibration());
            // Unlike VS205 and Virtual, this type supports black calibration as well.
            manager.PerformSpotCalibration(ECalibrationType.Black);
            Assert.Equal("success Black", reports.NextCalibration());

            manager.ConnectForSpotMeasurement();
            manager.PerformSpotMeasurement();
            var measurement = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();
            Assert.Equal(Curve(2).Select(v => (float)v), Values(measurement.SpectralCurves.Single()));
            Assert.Equal("r1.00", measurement.BootVersion);
            Assert.Equal("r2.10", measurement.SoftwareVersion);
        }

        [Fact]
        public void Ci6xCalibratesByPressureAndDownloadsStoredSamplesNewestFirst()
        {
            // Each reading line holds two curves, giving an Included and Excluded pair per stored
            // sample. The three lines become samples 1 to 3.
            Write(_standIns.Folder, "Ci61.txt", PlaqueLine, Line(Curve(1), Curve(2)), Line(Curve(3), Curve(4)), Line(Curve(5), Curve(6)));
            var manager = NewManager();
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.Ci6x);
            // User activation means calibration waits for the instrument, so PollForCalibration is
            // used instead of PerformSpotCalibration.
            Assert.Equal(EInstrumentActivationType.User, manager.GetCalibrationActivationType());
            manager.PollForCalibration(ECalibrationType.White);
            Assert.Equal("success White", reports.NextCalibration());
            // Each calibration thread disconnects after reporting: wait for it before going on.
            for (int i = 0; i < 100 && manager.IsConnected(); i++) Thread.Sleep(50);
            manager.PollForCalibration(ECalibrationType.Black);
            Assert.Equal("success Black", reports.NextCalibration());
            for (int i = 0; i < 100 && manager.IsConnected(); i++) Thread.Sleep(50);

            manager.CreatePortableDeviceConnection(InstrumentType.Ci6x);
            manager.ConnectToPortableDevice(InstrumentType.Ci6x);
            Assert.Equal(3, manager.GetNumberOfStoredMeasurements());
            // Newest first: sample 3 is the last file line and sample 1 the first.
            Assert.Equal(new[] { 3, 2, 1 }, manager.RetrieveStoredSamplesFromPortableDevice().Select(s => s.SampleIndex));
            // A range past the stored count gives only the stored samples.
            Assert.Equal(new[] { 3, 2 }, manager.RetrievedStoredSamplesRanged(2, 10).Select(s => s.SampleIndex));
            // Sample 2 is the middle line, so its pair must be Curve(3) and Curve(4).
            var second = manager.RetrieveStoredMeasurementFromPortableDevice(2);
            // The portable part number matches the file name, Ci61.
            Assert.Equal("Ci61", manager.GetPortableInstrumentPartNumber());
            manager.DisconnectPortableDevice();

            Assert.Equal("Included,Excluded", string.Join(",", second.SpectralCurves.Select(c => c.SpectralType)));
            Assert.Equal(Curve(3).Select(v => (float)v), Values(second.SpectralCurves[0]));
            Assert.Equal(Curve(4).Select(v => (float)v), Values(second.SpectralCurves[1]));
        }

        [Fact]
        public void Ci5xCalibratesAndTakesTheThirtyOneValuesFrom400nmOfAFortyValueReply()
        {
            // Forty reply values 20.0 to 59.0. The test expects indices 4 to 34, which are 24.0 at
            // 400 nm through 54.0 at 700 nm.
            var reply = Enumerable.Range(0, 40).Select(i => 20.0 + i).ToArray();
            Write(_standIns.Folder, "usbconnect.txt", "plaque," + string.Join(",", Enumerable.Repeat("92.5", 33)), Line(reply));
            var manager = NewManager();
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.Ci5x);
            // A freshly connected Ci5x is expected to report that it needs calibration before
            // measuring.
            Assert.True(manager.IsCalibrationRequired());
            manager.PollForCalibration(ECalibrationType.White);
            Assert.Equal("success White", reports.NextCalibration());

            manager.ConnectForSpotMeasurement();
            manager.PollForSpotMeasurement();
            var measurement = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();

            var curve = measurement.SpectralCurves.Single();
            Assert.Equal(reply.Skip(4).Take(31).Select(v => (float)v), Values(curve));
            Assert.Equal(700, curve.Values.Last().WaveLength);
            Assert.Equal("SNCi520001", measurement.SerialNumber);
        }

        [Fact]
        public void Mr552FindsItsSerialPortCalibratesMeasuresReadsItsPlaqueAndDownloadsTimedSamples()
        {
            // 31 plaque values 80.0, 80.5 … 95.0, one per 10 nm from 400 to 700 nm.
            var plaque = Enumerable.Range(0, 31).Select(i => 80 + i * 0.5).ToArray();
            Write(_standIns.Folder, "552.txt", "port,COM2", "plaque," + Line(plaque), Line(Curve(9)), Line(Curve(10)), Line(Curve(11)));
            // The stand-in dates the last stored sample at its file's time, each earlier one a minute before.
            var fileTime = new DateTime(2015, 6, 12, 14, 30, 5);
            // The file time must be set before the manager opens the file, since measurement dates
            // are taken from it.
            File.SetLastWriteTime(Path.Combine(_standIns.Folder, "552.txt"), fileTime);
            var settings = new Settings();
            var manager = new InstrumentDriverManager(_timer, settings);
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.MR552);
            // Auto connection is expected to write the port it found, taken from the "port,COM2"
            // line, into the Settings it was given.
            Assert.Equal("COM2", settings.ConnectionMethod552);

            manager.PerformSpotCalibration(ECalibrationType.White);

            Assert.Equal("success White", reports.NextCalibration());

            Assert.Equal(EInstrumentActivationType.User, manager.GetMeasurementActivationType());
            manager.ConnectForSpotMeasurement();
            manager.PollForSpotMeasurement();
            var measurement = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();
            Assert.Equal(Curve(9).Select(v => (float)v), Values(measurement.SpectralCurves.Single()));
            Assert.Equal(fileTime, measurement.DateOfMeasurement);
            Assert.Equal("PLQ552", measurement.CalPlaqueSerialNumber);

            // Each plaque value belongs to its wavelength; 390 and 710 nm repeat the file's ends.
            var expected = manager.GetCalWavelengths().Select(w => plaque[(Math.Min(Math.Max(int.Parse(w), 400), 700) - 400) / 10]);
            Assert.Equal(expected, manager.GetCalPlaqueValues());

            manager.CreatePortableDeviceConnection(InstrumentType.MR552);
            manager.ConnectToPortableDevice(InstrumentType.MR552);
            Assert.Equal(new[] { 3, 2 }, manager.RetrievedStoredSamplesRanged(2, 5).Select(s => s.SampleIndex));
            var stored = manager.RetrieveStoredMeasurementsFromPortableDevice().ToList();
            manager.DisconnectPortableDevice();
            // Dates fall one minute apart going backwards, so the stored list runs from the file
            // time downwards.
            Assert.Equal(new[] { fileTime, fileTime.AddMinutes(-1), fileTime.AddMinutes(-2) }, stored.Select(m => m.DateOfMeasurement));
            Assert.Equal(Curve(10).Select(v => (float)v), Values(stored[1].SpectralCurves.Single()));
        }

        [Fact]
        public void EyeOneCalibratesAndMeasuresFrom400nmOfItsSpectrum()
        {
            // 36 values 0.25 to 0.60. Skipping 2 and taking 31 keeps 0.27 to 0.57, which become 27
            // to 57 percent.
            var spectrum = Enumerable.Range(0, 36).Select(i => 0.25 + i / 100.0).ToArray();
            Write(_standIns.Folder, "EyeOne.txt", Line(spectrum));
            var manager = NewManager();
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.EyeOne);
            manager.PerformSpotCalibration(ECalibrationType.White);
            Assert.Equal("success White", reports.NextCalibration());

            manager.ConnectForSpotMeasurement();
            manager.PerformSpotMeasurement();
            var measurement = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();

            // The cast comes before the multiplication, so the expected percentages are computed
            // in float arithmetic and the exact comparison matches float values.
            Assert.Equal(spectrum.Skip(2).Take(31).Select(v => (float)v * 100), Values(measurement.SpectralCurves.Single()));
            Assert.Equal("EO0001", measurement.SerialNumber);
        }

        [Fact]
        public void ServiceInstrumentCalibratesAndMeasuresThroughTheWebService()
        {
            Write(_standIns.Folder, "RM400.txt", PlaqueLine, Line(Curve(8)));
            var manager = NewManager();
            var reports = new Reports(manager);
            manager.GetSpotDeviceAutoConnection(InstrumentType.RM400);
            Assert.True(manager.IsCalibrationRequired());

            manager.PerformSpotCalibration(ECalibrationType.White);
            Assert.Equal("success White", reports.NextCalibration());
            manager.PerformSpotCalibration(ECalibrationType.Black);
            Assert.Equal("success Black", reports.NextCalibration());
            // One timer start over both calibrations. Because _timer belongs to this test's
            // instance, earlier tests cannot add to the count.
            Assert.Equal(1, _timer.Started);
            // After white and black calibration the service instrument must no longer report that
            // calibration is required.
            Assert.False(manager.IsCalibrationRequired());

            manager.EnableInstrumentConnectionInformation();
            Assert.Equal("RM400", manager.GetInstrumentPartNumber());
            manager.DisableInstrumentConnectionInformation();
            Assert.All(manager.GetCalPlaqueValues(), v => Assert.Equal(92.5, v));

            manager.ConnectForSpotMeasurement();
            manager.PerformSpotMeasurement();
            var measurement = reports.NextMeasurement();
            manager.DisconnectSpotMeasurement();
            Assert.Equal(Curve(8).Select(v => (float)v), Values(measurement.SpectralCurves.Single()));
            Assert.Equal(EIllumObs.D65_10, measurement.IlluminantObserver);
            Assert.Equal("SNRM4000001", measurement.SerialNumber);
        }

        [Fact]
        public void AFailedServiceConnectionResetsTheTypeAndCarriesTheErrorNumber()
        {
            var manager = NewManager();

            // No RM61 file is written, so the connection cannot succeed. ThrowsAny accepts any
            // exception type.
            var error = Assert.ThrowsAny<Exception>(() => manager.GetSpotDeviceAutoConnection(InstrumentType.RM61));

            // After the failure the manager must not keep RM61 as its current type.
            Assert.Equal(InstrumentType.None, manager.CurrentInstrumentType);
            Assert.Equal("0x02", error.GetInstrumentErrorNumber());
        }

        [Fact]
        public void ErrorCodesTranslateToTheirTextAndUnknownCodesStayAsTheyAre()
        {
            // The code string given to the exception is turned into readable text when
            // GetInstrumentDriverMessage is called.
            var failure = new ConnectionFailedException("INSTRUMENT_ERROR_DRIVER_CREATE_CONNECTION_FAILURE");

            Assert.StartsWith("The connection to the instrument could not be created", failure.GetInstrumentDriverMessage());
            // Unknown codes come back unchanged instead of throwing, and
            // HasErrorMessageForInstrumentError lets a caller tell that case apart.
            Assert.Equal("NO_SUCH_CODE", InstrumentDriverManager.GetErrorMessageForInstrumentError("NO_SUCH_CODE"));
            Assert.False(InstrumentDriverManager.HasErrorMessageForInstrumentError("NO_SUCH_CODE"));
            Assert.Equal("The instrument's temperature is out of range.", StatusCodeErrors.GetMessageForStatusCode("0x6A"));
            // For this code the test only requires the code to appear somewhere in the returned
            // message.
            Assert.Contains("0x3F", StatusCodeErrors.GetMessageForStatusCode("0x3F"));
        }
    }
}
