/*
 * Runs the xadmin executable, working from an XAdmin folder beside the executing assembly, with
 * cmd as its arguments, and blocks until the process exits. It records in a shared flag whether
 * the command was StartServer.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SoldaTix
{
    // Provides utilities to start and stop the garrovia database server
    public static class XAdminUtils
    {
        public static void XAdmin(string cmd)
        {
            // Set before the process starts and whatever its outcome; any other command clears it,
            // and the match is exact and case-sensitive.
            WombatConstants.IsXAdminStarted = cmd.Equals("StartServer");
            var xadmin = new ProcessStartInfo("xadmin");
            xadmin.WorkingDirectory = string.Format("{0}\\XAdmin", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            xadmin.Arguments = cmd;
            using (var xAdmin = Process.Start(xadmin))
            {
                xAdmin.WaitForExit();
            }
        }
    }
}
