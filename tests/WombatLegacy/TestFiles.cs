/*
 * Test helpers. TempFolder gives each test its own uniquely named directory under the system temp
 * path, where it writes input files; the directory is deleted on Dispose. ListLogger collects
 * conversion errors and warnings as plain message strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WombatLegacy.Crf;

namespace Tests.WombatLegacy
{
    /// <summary>A temporary folder the test writes its input files into.</summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // A GUID in N format makes the name unique per instance, so tests that run together
            // never share files.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wl_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string Write(string name, string text)
        {
            var file = System.IO.Path.Combine(Path, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// Returns the path for a name without creating the file, for inputs that must not exist.
        /// </summary>
        public string File_(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            // An IOException during deletion is swallowed, so a file still held open does not fail
            // the test.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    /// <summary>Keeps what the conversion code logs.</summary>
    internal sealed class ListLogger : IConversionLogger
    {
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Warnings = new List<string>();

        public void LogInfo(string msg) { }
        /// <summary>
        /// The line number and line text are dropped; only the message is kept.
        /// </summary>
        public void LogError(string msg, int lineNumber, string lineText) { Errors.Add(msg); }
        public void LogWarning(string msg, int lineNumber, string lineText) { Warnings.Add(msg); }
        public void LogWarning(string msg) { Warnings.Add(msg); }
        public void LogError(string msg) { Errors.Add(msg); }
    }
}
