/*
 * Runs the activation launcher model against a temporary folder that FolderFileUtils passes off as
 * the executing directory. One test puts an executable shell script there under the tool's file
 * name and checks the arguments it received. The other leaves the folder empty and checks the
 * exception the launcher throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using Activation;
using SoldaTix.Utility;
using Xunit;

namespace Tests.Activation
{
    public class ActivationLauncherModelTests
    {
        /// <summary>
        /// FileUtils with the executing directory moved to a temp folder; every other member is
        /// FileUtils' own.
        /// </summary>
        private class FolderFileUtils : FileUtils, IFileUtils
        {
            /// <summary>
            /// Fixed per instance. Each test gets its own folder, so no state is shared between
            /// tests.
            /// </summary>
            private readonly string _folder;
            public FolderFileUtils(string folder) { _folder = folder; }
            /// <summary>
            /// 'new' only hides the base member. Because the class lists IFileUtils again, it
            /// re-implements the interface, so calls made through IFileUtils reach this method and
            /// not FileUtils' own.
            /// </summary>
            public new string GetExecutingDirectory() { return _folder; }
        }

        private static string NewFolder()
        {
            // A GUID name gives every test a folder of its own in the temp directory.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void LaunchRunsActivateExeBesideItWithFourArgumentsAndWaits()
        {
            string folder = NewFolder();
            string exe = Path.Combine(folder, "Activate.exe");
            // A script in the tool's place records the arguments it gets, after a pause that
            // shows the launcher waits for it.
            File.WriteAllText(exe, "#!/bin/sh\nsleep 1\nfor a in \"$@\"; do echo \"[$a]\"; done > \"$(dirname \"$0\")/args.txt\"\n");
            // The script must be executable, or Process.Start cannot run it as Activate.exe.
            Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();

            new ActivationLauncherModel(new ProcessFactory(), new FolderFileUtils(folder))
                .LaunchActivationLauncher("24201", "Wombat Lab", "", "de-DE");

            // The empty third argument shows up as "[]", so it was passed as an argument of its
            // own and not dropped. "args.txt" only exists after the one-second sleep, so reading
            // it here fails unless the launcher waited.
            Assert.Equal(new[] { "[24201]", "[Wombat Lab]", "[]", "[de-DE]" },
                File.ReadAllLines(Path.Combine(folder, "args.txt")));
        }

        [Fact]
        public void LaunchThrowsWithThePathWhenActivateExeIsAbsent()
        {
            string folder = NewFolder();

            var ex = Assert.Throws<FileNotFoundException>(() =>
                new ActivationLauncherModel(new ProcessFactory(), new FolderFileUtils(folder))
                    .LaunchActivationLauncher("24001", "Wombat", "", "en-US"));
            // The message is exactly the full path of the missing file, with no other text.
            Assert.Equal(Path.Combine(folder, "Activate.exe"), ex.Message);
        }
    }
}
