/*
 * Wraps System.Diagnostics.Process behind IProcess so callers can build start info, launch a
 * program and react to its exit. ThreadSleep wraps Thread.Sleep behind ISleep. TimeTracer keeps
 * one shared stopwatch that Reset restarts and Trace reads when it logs a message.
 */
using System;
using System.Diagnostics;

namespace SoldaTix.Utility
{
    /// <summary>
    /// Creates processes that start real operating-system programs.
    /// </summary>
    public class ProcessFactory : IProcessFactory
    {
        public IProcess Create()
        {
            return new ProcessWrapper();
        }

        public ProcessStartInfo CreateStartInfo(string fileName)
        {
            return new ProcessStartInfo(fileName);
        }

        public ProcessStartInfo CreateStartInfo(string fileName, string arguments)
        {
            return new ProcessStartInfo(fileName, arguments);
        }

        public ProcessStartInfo CreateStartInfo(string fileName, string arguments, string workingDirectory)
        {
            return new ProcessStartInfo(fileName, arguments) { WorkingDirectory = workingDirectory };
        }

        private class ProcessWrapper : IProcess
        {
            /// <summary>
            /// Each wrapper owns its own Process, so StartInfo must be set before Start is called.
            /// </summary>
            private readonly Process _process = new Process();

            public ProcessWrapper()
            {
                // Re-raises Process.Exited as the parameterless Exited event; Process fires it
                // only when EnableRaisingEvents has been set to true.
                _process.Exited += (sender, args) =>
                {
                    // Copying the event to a local keeps it from becoming null between the check
                    // and the call if the last handler is removed.
                    var exited = Exited;
                    if (exited != null) exited();
                };
            }

            public ProcessStartInfo StartInfo
            {
                get { return _process.StartInfo; }
                set { _process.StartInfo = value; }
            }

            public int ExitCode
            {
                // Process throws when ExitCode is read before the process has exited.
                get { return _process.ExitCode; }
            }

            public void Start()
            {
                _process.Start();
            }

            public void StartAndWait()
            {
                _process.Start();
                // Blocks the calling thread until the started program ends.
                _process.WaitForExit();
            }

            public IntPtr Handle
            {
                get { return _process.Handle; }
            }

            public bool EnableRaisingEvents
            {
                set { _process.EnableRaisingEvents = value; }
            }

            public event GenericEventHandler Exited;

            public void Refresh()
            {
                // Process caches values such as MainWindowHandle, so call Refresh before reading
                // it again.
                _process.Refresh();
            }

            public IntPtr MainWindowHandle
            {
                get { return _process.MainWindowHandle; }
            }
        }
    }

    public class ThreadSleep : ISleep
    {
        public void SleepMS(int timeMS)
        {
            System.Threading.Thread.Sleep(timeMS);
        }
    }

    /// <summary>
    /// Logs the time elapsed since the last Reset with each trace message.
    /// </summary>
    public static class TimeTracer
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(TimeTracer));
        /// <summary>
        /// Starts when the type is initialized, so traces made before the first Reset measure from
        /// that point.
        /// </summary>
        private static readonly Stopwatch Watch = Stopwatch.StartNew();

        public static void Reset()
        {
            Watch.Reset();
            Watch.Start();
        }

        public static void Trace(string message)
        {
            // Writes, for example, "250 ms: loaded" at debug level.
            Log.DebugFormat("{0} ms: {1}", Watch.ElapsedMilliseconds, message);
        }
    }
}
