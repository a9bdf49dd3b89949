/*
 * Creates process wrappers and the ProcessStartInfo objects assigned to their StartInfo, with
 * optional arguments and working directory.
 */
using System.Diagnostics;

namespace SoldaTix.Utility
{
	public interface IProcessFactory
	{
		IProcess Create();
		ProcessStartInfo CreateStartInfo(string fileName);
		ProcessStartInfo CreateStartInfo(string fileName, string arguments);
		ProcessStartInfo CreateStartInfo(string fileName, string arguments, string workingDirectory);
	}
}
