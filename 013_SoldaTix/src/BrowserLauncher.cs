/*
 * Opens a URL with the shell's default handler through Process.Start and converts a Win32Exception
 * carrying the listed error code into NoDefaultBrowserInstalledException; the method is virtual,
 * so callers can substitute their own launcher.
 */
namespace SoldaTix
{
    using System;
    using System.Diagnostics;

    public class BrowserLauncher
    {
        public virtual void LaunchUrlInDefaultBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // indicates no default browser installed
                if ((uint)ex.ErrorCode == 0x80004005)
                    throw new NoDefaultBrowserInstalledException();
            }
        }
    }

    public class NoDefaultBrowserInstalledException : Exception {}
}
