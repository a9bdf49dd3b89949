using System;
using System.Collections.Generic;
using System.Windows;

namespace SoldaTix.Utility.SingleInstance
{
    /// <summary>
    /// The command line of the second copy that was started.
    /// </summary>
    public class StartupNextInstanceEventArgs : EventArgs
    {
        public StartupNextInstanceEventArgs(IList<string> commandLine)
        {
            CommandLine = commandLine;
        }

        public IList<string> CommandLine { get; private set; }
    }

    /// <summary>
    /// Base class of the program's WPF applications.
    /// </summary>
    public class WpfApplication : Application
    {
    }
}
