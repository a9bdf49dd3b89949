/*
 * Wraps a process behind an interface: callers set StartInfo, start it with or without waiting,
 * then read its exit code and handles.
 */
using System;
using System.Diagnostics;

namespace SoldaTix.Utility
{
	public interface IProcess
	{
		ProcessStartInfo StartInfo { get; set; }
		int ExitCode { get; }

		void Start();
		void StartAndWait();

		IntPtr Handle { get; }
		bool EnableRaisingEvents { set; }

        event GenericEventHandler Exited;

		void Refresh();
		IntPtr MainWindowHandle { get; }
	}
}
