using System.Collections.Generic;
using System.IO;
using System.Text;


namespace SoldaTix.Utility
{
	/// <summary>
	/// This model holds the paths to directory common to both the
	/// Color and Label Designers.  It allows me to test the 
	/// file/directory stuff used by Color and Label Desinger.
	/// The interface is because these methods are to be used
	/// down in the Core where they should not be implement - cause
	/// there is no reason that the core should have the os specific
	/// crap in it.
	/// </summary>
	public interface IFileUtils
	{
		#region Directory I/O variable

		/// <summary>
		/// These paths are read-only on the contract, so a test double can point every designer
		/// directory at a scratch location without the core ever asking the operating system.
		/// </summary>
		string	CommonAppDataPath { get; }
		string	CurrentUserDesktopPath { get; }

		//	Database directory
		string	ColorDesignerDatabaseDirectory { get; }

		//	Used to store the XML files
		string	ColorDesignerDataDirectory { get; }

		//	Used to store the XML files
		string	LabelDesignerDataDirectory { get; }

		//	used to store the label templates
		string	LabelTemplatesDirectory { get; }

		//	Backup database and quickstart...
		string	ColorDesignerPeristDirectory { get; }
		#endregion


		#region Directory/File paths

		//! <summary>
		//! Combines 2 paths
		//! </summary>
		//! <param name="path1">path1</param>
		//! <param name="path2">path2</param>
		//! <returns>a string as path1 + separator + path2.</returns>
		string PathCombine( string path1, string path2 );

		/// <summary>
		/// Gets the path non two letter ISO language portion.
		/// </summary>
		/// <param name="pathElemements">The path.</param>
		/// <returns></returns>
		string PathWithTwoLetterISOLanguageAtEnd( params string[] pathElemements );

		#endregion

		#region File/Directory querying & creation

		/// <summary>
		/// The querying methods below go through this interface instead of System.IO, so core code
		/// stays free of direct disk access and can run against a fake in tests.
		/// </summary>
		string ReadAllText( string fileNamePath );
		string GetCurrentDirectory();
		string GetExecutingDirectory();
		bool FileExist( string fileNamePath );
		/// <summary>
		/// Both FileExist overloads accept a single path argument, so a call with only a path is
		/// ambiguous unless the one-argument overload is preferred; C# picks the overload without
		/// the optional parameter, so FileExist(path) never reaches this one.
		/// </summary>
		bool FileExist(string fileNamePath, bool ignoreCase = false);
		bool DirectoryExist( string directoryName );
		/// <summary>
		/// GetDirectoryName and GetDirectoryPathFromFilePath both take a path and return a
		/// directory string; the contract does not say whether they differ for a path that is
		/// already a directory.
		/// </summary>
		string GetDirectoryName(string path);

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		void DeleteFile(string filePath);

		/// <summary>
		/// Deletes the specified directory.
		/// </summary>
		/// <param name="directoryName">Name of the directory.</param>
		void DeleteDirectory(string directoryName);

		/// <summary>
		/// Creates a directory at the specified location.
		/// </summary>
		/// <param name="directoryPath">The directory path.</param>
		/// <returns>returns the directory.</returns>
		DirectoryInfo CreateDirectory(string directoryPath);

		/// <summary>
		/// Gets the directory info for a given path.
		/// </summary>
		/// <param name="directoryPath">The directory path.</param>
		/// <returns>a directory info for a given directory or if the directory exists or not.</returns>
		DirectoryInfo GetDirectoryInfo(string directoryPath);


		/// <summary>
		/// Creates an empty file at the location.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		void CreateFile(string filePath);

		/// <summary>
		/// Writes all text to a specified file. 
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <param name="fileContents">The file contents.</param>
		/// <param name="encoding">The encoding.</param>
		void WriteAllText(string filePath, string fileContents, Encoding encoding = null);
		/// <summary>
		/// Callers can use this to check a file before deleting, copying or overwriting it, since
		/// those operations fail while another process holds the file open.
		/// </summary>
		bool FileInUse(string path);

		/// <summary>
		/// Returns the path of the new directory as a string rather than a DirectoryInfo, unlike
		/// CreateDirectory; callers own the directory and must delete it with DeleteDirectory when
		/// finished.
		/// </summary>
		string CreateTempDirectory();

		/// <summary>
		/// Copies the file to a new place.
		/// </summary>
		/// <param name="sourceFilePathName">Name of the source file path.</param>
		/// <param name="destinationPath">The destination path.</param>
		void CopyFileToDirectory(string sourceFilePathName, string destinationPath);

		/// <summary>
		/// Copies all files in the source path to the destination's path 
		/// including the directory itself.
		/// </summary>
		/// <param name="sourceDirectoryPath">The source directory path.</param>
		/// <param name="destinationPath">The destination path.</param>
		/// <exception cref="System.ArgumentNullException">The directoryName cannot be null or empty.</exception>
		/// <exception cref="DirectoryNotFoundException">The sourceDirectory was not found within the computer</exception>
		void CopyDirectoryToDirectory(string sourceDirectoryPath, string destinationPath);

		/// <summary>
		/// Removes the read only on all files.
		/// </summary>
		/// <param name="tempDirectory">The temp directory.</param>
		void RemoveReadOnlyOnAllFiles(string tempDirectory);

		/// <summary>
		/// Gets the name of the file without extension.
		/// </summary>
		/// <param name="fullPath">The full path.</param>
		/// <returns>file name withouot the extension.</returns>
		string GetFileNameWithoutExtension(string fullPath);

		/// <summary>
		/// Determines whether a file could be created at the given file name.
		/// </summary>
		/// <param name="fileName">filepath of file to create.</param>
		/// <returns>true if we can create the file else false.</returns>
		bool CanCreateFile(string fileName);

		/// <summary>
		/// Gets the directory path from a file path.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>The directory path of a file.</returns>
		string GetDirectoryPathFromFilePath(string filePath);

		/// <summary>
		/// Query` a directory for a set of file names.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <returns>A list of file names (NO File Paths!) that are in the directory.</returns>
		List<string> FilesInDirectory(string directory);

		/// <summary>
		/// Query`s the directory for a set of directory names.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <returns>A list of directory names (NO File Paths!) that are in teh directory.</returns>
		List<string> GetDirectoriesInDirectory(string directory);
		#endregion
	}
}
