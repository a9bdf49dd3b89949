/*
 * Locates installation and data folders: two methods read an InstallPath value under a
 * local-machine registry key, one reads an optional patch name, and the rest build paths under the
 * common application data folder.
 */
using System;
using System.IO;

namespace WombatLegacy {
    public static class WombatConfig {
        public static string GetInstallDirectory() {
            var installDirectory = "";
            // OpenSubKey opens the key read-only, and a missing InstallPath value
            // makes the ToString call throw rather than return an empty path.
            var colorDesignerRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\AlraLio\\MatchRite ColorDesigner");
            if (colorDesignerRegKey != null) {
                installDirectory = colorDesignerRegKey.GetValue("InstallPath").ToString();
                colorDesignerRegKey.Close();
            }
            // An absent registry key yields an empty string rather than an exception.
            return installDirectory;
        }

        public static string GetMRDCDirectory() {
            var path = "";
            var mrdcRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\AlraLio\\MatchRite Database Converter");
            if (mrdcRegKey != null) {
                // As with the install directory, a missing InstallPath value throws here instead
                // of giving an empty path.
                path = mrdcRegKey.GetValue("InstallPath").ToString();
                mrdcRegKey.Close();
            }
            return path;

        }

        public static string GetWombatDataDirectory() {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AlraLio", "ColorDesigner", "MTCHRITE");
        }

        public static string GetWombatPersistDirectory() {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"AlraLio\ColorDesigner\Persist");
        }

        /// <summary>
        /// Path.Combine appends the part number as one folder; a rooted part number replaces the
        /// data path entirely.
        /// </summary>
        public static string GetWombatDataDirectoryForPartNumber(string partNumber) {
            return Path.Combine(GetWombatDataDirectory(), partNumber);
        }

        public static string GetPatchName() {
            var patchName = "";
            var colorDesignerRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\AlraLio\\MatchRite ColorDesigner");
            if (colorDesignerRegKey != null) {
                // The value is checked for null, so a missing PatchName, unlike a missing
                // InstallPath, gives an empty string.
                var installDirectory = colorDesignerRegKey.GetValue("PatchName");
                if (installDirectory != null) {
                    patchName = installDirectory.ToString();
                }
                colorDesignerRegKey.Close();
            }
            return patchName;
        }
    }
}
