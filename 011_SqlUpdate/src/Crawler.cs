/*
 * Walks the immediate subdirectories of a start path in sorted order, optionally limited by
 * directory name to a StartAt..EndAt range. Each subdirectory must hold exactly one zip. The zip
 * is extracted into a shared temp folder, its name.dat part number is checked against the cf705
 * lines of Any.All, and the folder is converted with SqlCreate. The resulting formulabook.mdf is
 * then written back into the same zip. Outcomes are appended as lines to crawler_log.csv in the
 * working directory and reported through the FileError and FileProcessed callbacks. Set the
 * properties before calling Crawl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using Ionic.Zip;
using SoldaTix.Utility;
using WombatDao;
using WombatDao.MatchRite;
using SoldaTix;
using WombatLegacy.Dao;

namespace SqlUpdate
{
    class Crawler
    {
        /// <summary>
        /// Static and settable, and read once per constructor, so reassigning it changes the
        /// IFileUtils used by every Crawler created afterwards.
        /// </summary>
        public static Func<IFileUtils> CreateFileUtils = () => new FileUtils();

        private readonly string _startPath;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Crawler));
        /// <summary>
        /// Refilled on every Crawl and holds whole Any.All lines, which are later compared with
        /// exact, case-sensitive Equals against the name.dat part number.
        /// </summary>
        private readonly List<string> _validPartNumbers = new List<string>();
        private readonly IFileUtils _fileUtils;
        private readonly IDaoFactory _daofactory;
        private readonly string _anyAllFileNamePath;

        /// <summary>
        /// Only the Any.All location is validated here: a missing folder throws
        /// DriveNotFoundException and a missing file throws FileNotFoundException. startPath is not
        /// checked until Crawl lists its directories.
        /// </summary>
        public Crawler(string startPath, IDaoFactory daoFactory, string anyAllPath)
        {
            _startPath = startPath;
            _daofactory = daoFactory;
            _fileUtils = CreateFileUtils();
            if (!_fileUtils.DirectoryExist(anyAllPath))
            {
                throw new DriveNotFoundException("AnyAll path dosn't exist");
            }
            _anyAllFileNamePath = _fileUtils.PathCombine(anyAllPath, "Any.All"); // Get legality file to validate partnumbers

            if (!_fileUtils.FileExist(_anyAllFileNamePath))
            {
                throw new FileNotFoundException("AnyAll wasn't found at " + _anyAllFileNamePath);
            }
        }

        public Action<string> FileProcessed { get; set; }
        public Action<string, string> FileError { get; set; }
        /// <summary>
        /// When false, any zip that already contains formulabook.mdf is skipped as already
        /// processed.
        /// </summary>
        public bool Refresh { get; set; }
        /// <summary>
        /// StartAt and EndAt are compared case-insensitively with the last path segment of each
        /// subdirectory, and both bounds are inclusive; null means from the first or through the
        /// last.
        /// </summary>
        public string StartAt { get; set; }
        public string EndAt { get; set; }

        public void Crawl()
        {
            LoadValidPartNumbers();
            Log.InfoFormat("Starting to crawl with {0} formulabooks ", _validPartNumbers.Count);
            // Sorting with the default string comparer gives StartAt and EndAt a fixed order to
            // index into.
            var matchingFiles = ListUtils.AsList(Directory.GetDirectories(_startPath));
            matchingFiles.Sort();

            int startIndex = 0;
            int endIndex = matchingFiles.Count;

            try
            {
                // The log path is relative to the working directory, so each Crawl starts a new
                // CSV unless the delete fails, in which case lines are appended to the old one.
                File.Delete("crawler_log.csv");
            }
            catch(Exception)
            {
                Log.Info("Unable to delete crawler_log.csv.");
            }
            CrawlLog("Crawler started. More detailed information can be found in ColorDesignerPlusSQLUpdate.log");
            // Find the start and end items if needed
            if (StartAt != null)
            {
                // FindIndex returns -1 when no name matches, and that case is rejected below.
                startIndex = matchingFiles.FindIndex(0, (d) =>
                    {
                        string file = StringUtils.LastStringAfterSepearator(d, Path.DirectorySeparatorChar);
                        return StringUtils.EqualsIgnoreCase(file, StartAt);
                    }
                );
            }
            if(EndAt != null)
            {
                // The +1 makes EndAt inclusive. For directories A, B, C and EndAt "B", the index
                // is 1, endIndex is 2, and A and B are processed. A name that is not found gives
                // -1+1 = 0, which the check below stops. If EndAt sorts before StartAt the loop
                // simply does not run.
                endIndex = matchingFiles.FindIndex(0, (d) =>
                {
                    string file = StringUtils.LastStringAfterSepearator(d, Path.DirectorySeparatorChar);
                    return StringUtils.EqualsIgnoreCase(file, EndAt);
                }
                ) + 1;
            }
            // Validate
            if (startIndex < 0)
            {
                Log.Warn("Nothing to process. Didn't find start index");
                return;
            }

            if (endIndex == 0)
            {
                Log.Warn("Nothing to process. Ending index is 0. Check that part exists in Any.all.");
                return;
            }

            for (int matchingFileIndex = startIndex; matchingFileIndex < endIndex; matchingFileIndex++)
            {
                // The count shows the 1-based position among all directories, not within the
                // chosen range.
                Log.InfoFormat("****** -- Processing directory {0}: {1} of {2}", matchingFiles[matchingFileIndex], matchingFileIndex + 1, matchingFiles.Count);
                // A failure in one directory is logged here and the loop moves on to the next.
                try
                {
                    ProcessDirectory(matchingFiles[matchingFileIndex]);
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("*** CRAWLER: Unable to convert database in directory {0}.", matchingFiles[matchingFileIndex]), ex);
                }

                Log.InfoFormat("****** -- Done processing directory {0}.", matchingFiles[matchingFileIndex]);
            }
        }

        private void LoadValidPartNumbers()
        {
            // Clearing prevents duplicate entries when Crawl is called more than once on the same
            // instance.
            _validPartNumbers.Clear();
            using (TextReader reader = new StreamReader(_anyAllFileNamePath))
            {
                string line = reader.ReadLine();
                while (line != null)
                {
                    if (line.StartsWithIgnoreCase("cf705"))
                    {
                        _validPartNumbers.Add(line);
                    }

                    line = reader.ReadLine();
                }
            }
        }

        /// <summary>
        /// Only the top level of the directory is searched. Zero zips or more than one zip raises
        /// FileError without writing a CSV line.
        /// </summary>
        private void ProcessDirectory(string directory)
        {
            Log.Info("Processing directory " + directory);
            string[] zipFileList = Directory.GetFiles(directory, "*.zip");

            // Just skip if we don't find 1 zip file.
            if (zipFileList.Length != 1)
            {
                // Send Error if anyone is listening.
                if (FileError != null)
                {
                    FileError(directory,"Doesn't contain 1 zip file, invalid");
                }
                return;
            }
            ProcessZipFile(zipFileList[0]);
        }

        /// <summary>
        /// Every zip reuses the same temp folder under ColorDesignerDatabaseDirectory. It is
        /// emptied before extraction and deleted again in the finally block.
        /// </summary>
        private void ProcessZipFile(string zipFile)
        {
            // First extract the zip file to a temporary directory.
            string tempDirectory = _fileUtils.PathCombine(_fileUtils.ColorDesignerDatabaseDirectory, "temp");
            _fileUtils.RemoveReadOnlyOnAllFiles(tempDirectory);
            // The delete runs through ThreadUtils with 5 and 5000, the same count and wait used by
            // the manual loop in the finally block.
            ThreadUtils.RunActionWaitIfException(() => _fileUtils.DeleteDirectory(tempDirectory), 5, 5000);
            _fileUtils.CreateDirectory(tempDirectory);
            
            Log.Info("tempDirectory = " + tempDirectory);
            SqlCreate sqlCreate = null;
            try
            {
                NameDat nameDat;
                using (var zip = ZipFile.Read(zipFile))
                {
                    // The DotNetZip indexer yields null when the entry is absent. An existing
                    // formulabook.mdf therefore marks the zip as done unless Refresh is set.
                    if(!Refresh && zip["formulabook.mdf"] != null)
                    {
                        SendErrorMessage(zipFile, "Already proccessed");
                        CrawlLog(string.Format("{0},FAIL,Already proccessed", zipFile));
                        // Returning here still runs the finally block; sqlCreate is null, so only
                        // temp cleanup happens.
                        return;
                    }

                    foreach (ZipEntry ze in zip)
                    {
                        Log.Info("Extracted from zip " + ze.FileName);
                        ze.Extract(tempDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }

                    // Figure out the part number for this database.
                    try
                    {
                        // A FileNotFoundException from NameDat is treated as a missing name.dat,
                        // and other exceptions go up to Crawl.
                        nameDat = new NameDat(tempDirectory);
                    }
                    catch (FileNotFoundException)
                    {
                        SendErrorMessage(zipFile, "name.dat not found");
                        Log.Warn("name.dat file not found skipping");
                        CrawlLog(string.Format("{0},FAIL,Name.dat not found", zipFile));
                        return;
                    }
                    // Match up with AnyAll.
                    if (!_validPartNumbers.Exists(s => s.Equals(nameDat.PartNumber)))
                    {
                        Log.Warn(nameDat.PartNumber + " not found in any.all. Skipping");
                        CrawlLog(string.Format("{0},FAIL,Not in Legality", nameDat.PartNumber));
                        return;
                    }

                    try
                    {
                        // isCrawler true makes Create return false instead of converting when the
                        // schema is already current.
                        sqlCreate = new SqlCreate(tempDirectory, _daofactory, isCrawler: true);
                        if (!sqlCreate.Create(false, EApplicationType.eMRPC))
                        {
                            CrawlLog(String.Format("{1},FAIL,Unable to convert: {0}", sqlCreate.ErrorMsg, nameDat.PartNumber));
                            // ErrorMsg then holds the "already at schema" text, and the finally
                            // block still drops the database because sqlCreate is set.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        CrawlLog(String.Format("{1},FAIL,Unable to convert: {0}", ex.Message, nameDat.PartNumber));
                        // The CSV line is written before rethrowing, so Crawl's catch logs the
                        // same failure to log4net.
                        throw;
                    }
                }

                // Grab formulabook file and add back to zip
                string file = _fileUtils.PathCombine(tempDirectory, "formulabook.mdf");
                if (!_fileUtils.FileExist(file))
                {
                    SendErrorMessage(zipFile, "FAIL SQL Server file wasn't found");
                    CrawlLog(string.Format("{0},FAIL,SQL Server file wasn't found", file));
                    return;
                }

                using (var zip = ZipFile.Read(zipFile))
                {
                    // Add file back into the zip and save
                    zip.UpdateFile(file, "");
                    System.Threading.Thread.Sleep(4000);
                    // Save writes back over the original zip file.
                    ThreadUtils.RunActionWaitIfException(zip.Save, 5, 5000);
                }

                // The first CSV column is not uniform: success and legality lines use the part
                // number, while other failures use the zip or mdf path.
                CrawlLog(string.Format("{0},SUCCESS,", nameDat.PartNumber));
                SendFileProcessed(zipFile); // Report back to whoever who has subscribed to the event.
            }
            finally
            {
                // sqlCreate is non-null once conversion was attempted, so the server-side database
                // is dropped, from the instance it was created on, whether conversion succeeded or
                // not. Only the mdf copied into the zip is kept.
                if (sqlCreate != null)
                {
                    sqlCreate.DropCreatedDatabase(EApplicationType.eMRPC);
                }
                _fileUtils.RemoveReadOnlyOnAllFiles(tempDirectory);
                // Up to five delete attempts, five seconds apart. A final failure is swallowed,
                // and the next zip's setup deletes the folder again.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        _fileUtils.DeleteDirectory(tempDirectory);
                        break;
                    }
                    catch (Exception)
                    {
                        System.Threading.Thread.Sleep(5000);
                    }

                }
            }
        }

        /// <summary>
        /// The file is opened in append mode on every call. Messages are written unquoted, so a
        /// comma inside an error text adds extra columns.
        /// </summary>
        private void CrawlLog(string msg)
        {
            using (TextWriter w = new StreamWriter("crawler_log.csv",true))
            {
                w.WriteLine(msg);
                w.Close();
            }
        }

        /// <summary>
        /// This is used to notify anyone listening that an error occurred while processing a file
        /// </summary>
        /// <param name="fileName">path of the file that failed.</param>
        private void SendErrorMessage(string fileName, string errorMessage)
        {
            if (FileError != null)
            {
                FileError(fileName, errorMessage);
            }
        }
        /// <summary>
        /// This is used to notify anyone listening that the file has been processed
        /// </summary>
        /// <param name="fileName">path of the zip file that has been updated.</param>
        private void SendFileProcessed(string fileName)
        {
            if (FileProcessed != null)
            {
                FileProcessed(fileName);
            }
        }
    }
}
