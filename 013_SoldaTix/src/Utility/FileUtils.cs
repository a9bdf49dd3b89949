/*
 * Routes the program's file and folder work through one class, mostly as direct pass-throughs to
 * System.IO. The shared folder paths are rebuilt from the common application data folder on every
 * read and are never cached. A few members add rules of their own: a case-insensitive existence
 * check, a recursive folder copy, probes for exclusive access and for write access, and zip
 * backups unpacked into a fresh temporary folder whose removal is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SoldaTix.Utility
{
    /// <summary>
    /// File and folder access through the operating system. The program's shared folders are
    /// under the common application data folder, in AlraLio\ColorDesigner (databases in MTCHRITE,
    /// backups in Persist) and AlraLio\LabelDesigner.
    /// </summary>
    public class FileUtils : IFileUtils
    {
        private const string CompanyFolder = "AlraLio";

        /// <summary>
        /// This is read again on every access, so each derived path follows the machine's current
        /// setting.
        /// </summary>
        public string CommonAppDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        public string CurrentUserDesktopPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); }
        }

        public string MyDocumentsFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
        }

        public string ColorDesignerDatabaseDirectory
        {
            get { return Path.Combine(ColorDesignerDirectory, "MTCHRITE"); }
        }

        public string ColorDesignerDataDirectory
        {
            get { return Path.Combine(ColorDesignerDirectory, "Data"); }
        }

        public string LabelDesignerDataDirectory
        {
            // This is a sibling of the ColorDesigner folder and not inside it.
            get { return Path.Combine(Path.Combine(CommonAppDataPath, CompanyFolder), "LabelDesigner"); }
        }

        public string LabelTemplatesDirectory
        {
            get { return Path.Combine(LabelDesignerDataDirectory, "Templates"); }
        }

        public string ColorDesignerPeristDirectory
        {
            get { return Path.Combine(ColorDesignerDirectory, "Persist"); }
        }

        /// <summary>
        /// This is the root of the database, Data and Persist paths; each of those adds one
        /// segment.
        /// </summary>
        private string ColorDesignerDirectory
        {
            get { return Path.Combine(Path.Combine(CommonAppDataPath, CompanyFolder), "ColorDesigner"); }
        }

        public string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// Combines the elements and appends the two-letter language of the UI culture, e.g.
        /// Help\en.
        /// </summary>
        public string PathWithTwoLetterISOLanguageAtEnd(params string[] pathElemements)
        {
            // The seed is the empty string, and Path.Combine("", x) gives x. For example,
            // ("C:\App", "Help") becomes C:\App\Help, then C:\App\Help\en under an English UI. No
            // elements gives just "en". An absolute later element replaces the ones before it.
            var path = pathElemements.Aggregate(string.Empty, Path.Combine);
            return Path.Combine(path, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        public string ReadAllText(string fileNamePath)
        {
            return File.ReadAllText(fileNamePath);
        }

        public string GetCurrentDirectory()
        {
            return Directory.GetCurrentDirectory();
        }

        public string GetExecutingDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public bool FileExist(string fileNamePath)
        {
            return File.Exists(fileNamePath);
        }

        /// <summary>
        /// With ignoreCase the file name is looked for in its folder without regard to case.
        /// </summary>
        public bool FileExist(string fileNamePath, bool ignoreCase = false)
        {
            // The folder scan runs only when the file is missing and ignoreCase was asked for;
            // otherwise the plain File.Exists result is returned.
            if (File.Exists(fileNamePath) || !ignoreCase)
            {
                return File.Exists(fileNamePath);
            }
            var directory = Path.GetDirectoryName(fileNamePath);
            // A bare file name has an empty directory part, so it returns false rather than
            // searching the current directory.
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return false;
            }
            var name = Path.GetFileName(fileNamePath);
            // Only files directly in the folder are compared, by name alone.
            return Directory.GetFiles(directory).Any(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }

        public bool DirectoryExist(string directoryName)
        {
            return Directory.Exists(directoryName);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        /// <summary>
        /// A folder that is not there is already deleted.
        /// </summary>
        public void DeleteDirectory(string directoryName)
        {
            // Directory.Delete throws for a missing folder, so this check makes deletion
            // idempotent; the recursive flag also removes the contents.
            if (!Directory.Exists(directoryName))
            {
                return;
            }
            Directory.Delete(directoryName, true);
        }

        public DirectoryInfo CreateDirectory(string directoryPath)
        {
            return Directory.CreateDirectory(directoryPath);
        }

        public DirectoryInfo GetDirectoryInfo(string directoryPath)
        {
            return new DirectoryInfo(directoryPath);
        }

        public void CreateFile(string filePath)
        {
            // File.Create returns an open stream, and disposing it at once releases the handle.
            // The result is an empty file, and an existing file is truncated.
            using (File.Create(filePath))
            {
            }
        }

        public void WriteAllText(string filePath, string fileContents, Encoding encoding = null)
        {
            // With no encoding given, UTF-8 is used, and Encoding.UTF8 writes a byte-order mark.
            File.WriteAllText(filePath, fileContents, encoding ?? Encoding.UTF8);
        }

        /// <summary>
        /// True when the file cannot be opened exclusively.
        /// </summary>
        public bool FileInUse(string path)
        {
            try
            {
                // FileShare.None fails while any other handle is open. Read-only files throw
                // UnauthorizedAccessException, and a missing file throws FileNotFoundException, an
                // IOException, so both also report true.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        public string CreateTempDirectory()
        {
            // GUID format "N" is 32 hex digits without dashes, so each call gets a new folder
            // under the user's temp path, which the caller must delete.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Copies the file into the folder under its own name, replacing a file of that name.
        /// </summary>
        public void CopyFileToDirectory(string sourceFilePathName, string destinationPath)
        {
            // The last argument, true, overwrites an existing file of the same name in the
            // destination.
            File.Copy(sourceFilePathName, Path.Combine(destinationPath, Path.GetFileName(sourceFilePathName)), true);
        }

        public void CopyDirectoryToDirectory(string sourceDirectoryPath, string destinationPath)
        {
            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(sourceDirectoryPath))
            {
                throw new ArgumentNullException("sourceDirectoryPath", "The directoryName cannot be null or empty.");
            }
            var source = new DirectoryInfo(sourceDirectoryPath);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException("The source directory was not found: " + sourceDirectoryPath);
            }
            // The source folder itself is recreated under the destination: copying C:\a\Data to
            // D:\b gives D:\b\Data with all its contents.
            CopyContents(source, Path.Combine(destinationPath, source.Name));
        }

        private static void CopyContents(DirectoryInfo source, string target)
        {
            // CreateDirectory does nothing for an existing folder, so copying into one merges the
            // contents and overwrites same-named files.
            Directory.CreateDirectory(target);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target, file.Name), true);
            }
            foreach (var directory in source.GetDirectories())
            {
                // Recursion depth follows the folder depth.
                CopyContents(directory, Path.Combine(target, directory.Name));
            }
        }

        public void RemoveReadOnlyOnAllFiles(string tempDirectory)
        {
            if (!Directory.Exists(tempDirectory))
            {
                return;
            }
            // AllDirectories includes nested files. Clearing only the ReadOnly bit keeps the other
            // attributes, so ReadOnly|Archive becomes Archive.
            foreach (var file in Directory.GetFiles(tempDirectory, "*", SearchOption.AllDirectories))
            {
                var attributes = File.GetAttributes(file);
                if ((attributes & FileAttributes.ReadOnly) != 0)
                {
                    File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
                }
            }
        }

        public string GetFileNameWithoutExtension(string fullPath)
        {
            return Path.GetFileNameWithoutExtension(fullPath);
        }

        /// <summary>
        /// Tries to create the file (and removes it again when it did not exist before).
        /// </summary>
        public bool CanCreateFile(string fileName)
        {
            try
            {
                // Existence is recorded before the open because OpenOrCreate creates the file;
                // only a file this call created is deleted again. Any exception means false.
                bool existed = File.Exists(fileName);
                using (new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                }
                if (!existed)
                {
                    File.Delete(fileName);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetDirectoryPathFromFilePath(string filePath)
        {
            return Path.GetDirectoryName(filePath);
        }

        public List<string> FilesInDirectory(string directory)
        {
            // Only top-level file names are returned, without their folder.
            return Directory.GetFiles(directory).Select(Path.GetFileName).ToList();
        }

        public List<string> GetDirectoriesInDirectory(string directory)
        {
            return Directory.GetDirectories(directory).Select(Path.GetFileName).ToList();
        }

        /// <summary>
        /// When the file is a zip archive, extracts its first entry into a new temporary folder
        /// (the caller deletes the file and that folder), points filePath at the extracted file and
        /// returns true; otherwise returns false and leaves filePath alone.
        /// </summary>
        public bool ExtractToTempBackupFile(ref string filePath)
        {
            // The signature check comes before ZipFile.OpenRead, so a plain backup file returns
            // false instead of throwing.
            if (!File.Exists(filePath) || !IsZipFile(filePath))
            {
                return false;
            }
            using (var archive = ZipFile.OpenRead(filePath))
            {
                // Entries with an empty Name are folder entries, so the first file entry is taken
                // and any others are ignored.
                var entry = archive.Entries.FirstOrDefault(e => !string.IsNullOrEmpty(e.Name));
                if (entry == null)
                {
                    return false;
                }
                // A new temp folder for each call keeps two extractions of the same entry name
                // apart.
                var target = Path.Combine(CreateTempDirectory(), entry.Name);
                entry.ExtractToFile(target, true);
                filePath = target;
                return true;
            }
        }

        private static bool IsZipFile(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                var header = new byte[4];
                // These four bytes begin a zip local file header; a file shorter than four bytes
                // is not treated as a zip.
                return stream.Read(header, 0, 4) == 4 && header[0] == 'P' && header[1] == 'K' && header[2] == 3 && header[3] == 4;
            }
        }

        /// <summary>
        /// This static form needs no instance and does nothing when the file is absent.
        /// </summary>
        public static void DeleteFileIfExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// The recursive flag removes the whole tree; a missing folder is left alone.
        /// </summary>
        public static void DeleteDirectoryIfExists(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                Directory.Delete(directoryPath, true);
            }
        }
    }
}
