/*
 * Static entry points for SQL formulabook work. The two conversion helpers build their own eMRDC
 * DaoFactory with rounding off, while the other methods take a caller's factory. The paths are
 * single-directory conversion through SqlCreate, crawling of zip directories through Crawler,
 * syncing of installed databases, and removal of all part-number databases. The string-returning
 * methods report failure as a message and by setting Environment.ExitCode to 1, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using log4net;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using SoldaTix.Utility;
using SoldaTix.ProductNames;
using WombatDao;
using WombatDao.MatchRite;
using WombatDao.ProductNames;
using WombatLegacy.Dao;

namespace SqlUpdate
{
    public class UpdateDb
    {
        /// <summary>
        /// Rounding is always reported off, and the setter discards any value.
        /// </summary>
        class DefaultFormulaRoundingSettings : IFormulaRoundingSettings
        {
            public bool FormulaRounding { get { return false; } set { } }
        }

        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(UpdateDb));

        /// <summary>
        /// Converts a matchrite formulabook to our SQL format.
        /// </summary>
        /// <param name="dbPath">Absolute path to matchrite database. (c:\\tmp\\mrpc_inst)</param>
        /// <returns>Error message if something goes wrong. Empty string means it ran successfully.</returns>
        public static string ConvertFormulaBookFromGarroviaToSql(string dbPath, bool useOption, EFormulaBookSchema formulaBookSchemaVersion)
        {
            IColorMath daoColorMath = new ColorMath();
            IColorLib daoColorLib = new ColorLib();
            IDaoFactory daoFactory = new DaoFactory(new FandeckColorFactory(daoColorLib, daoColorMath), new DefaultFormulaRoundingSettings(), EApplicationType.eMRDC, formulaBookSchemaVersion, new Cancelable());
            // Passing null arguments makes dbPath the path used. The database is detached after
            // creation and the application type is eMRDC.
            return SyncInstalledGarroviaDatabasesToSQLServer(daoFactory, null, dbPath, true, useOption, true);
        }
        /// <summary>
        /// Loads the database from converter data and then detaches it. Returns an empty string on
        /// success, including when only the detach failed, which is just logged as a warning.
        /// </summary>
        public static string RunUpdate(string outputFolder, IMatchriteDatabaseConverterData matchriteDatabaseConverterData, bool useOption, EFormulaBookSchema formulaBookSchemaVersion)
        {
            string retVal = "";
            string path = outputFolder;
            IColorMath daoColorMath = new ColorMath();
            IColorLib daoColorLib = new ColorLib();
            IDaoFactory daoFactory = new DaoFactory(new FandeckColorFactory(daoColorLib, daoColorMath), new DefaultFormulaRoundingSettings(), EApplicationType.eMRDC, formulaBookSchemaVersion, new Cancelable());

            if (!Directory.Exists(path))
            {
                retVal = string.Format("Could not find database path {0}. Database update can not continue.", path);
                Log.Warn(retVal);
                return retVal;
            }
            try
            {
                var sqlCreate = new SqlCreate(path, daoFactory, false);
                sqlCreate.Create(matchriteDatabaseConverterData, useOption);
                try
                {
                    sqlCreate.DetachCreatedDatabase(EApplicationType.eMRDC);
                }
                catch (Exception ex)
                {
                    Log.Warn("Had some issues detaching the database. See previous exception messages. Result should be ok.", ex);
                }
            }
            catch (Exception ex)
            {
                retVal = "Unable to create database.";
                // Only the stack trace is logged, not the exception message, and the process keeps
                // running with ExitCode set to 1.
                Log.Error(string.Format("Unable to create database: {0}", ex.StackTrace));
                System.Environment.ExitCode = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Reads anyall, path, rebuild, startat and endat. The mere presence of rebuild turns on
        /// Refresh, and a missing anyall logs and returns before any Crawler is built. Constructor
        /// failures from a bad Any.All location propagate to the caller.
        /// </summary>
        public static void UpdateGarroviaDatabasesInZipFilesToSQLServer(IDaoFactory daoFactory, Arguments arguments)
        {
            if (arguments["anyall"] == null)
            {
                Log.Error("AnyAll was not defined /anyall:'<path>'");
                return;
            }
            bool refresh = arguments["rebuild"] != null;
            string startAt = arguments["startat"];
            string endAt = arguments["endat"];
            var crawler = new Crawler(arguments["path"], daoFactory, arguments["anyall"])
                {
                    FileError = (errorPath, errorDesc) => Log.ErrorFormat("Error processing: {0} message: {1}", errorPath, errorDesc),
                    FileProcessed = fileProcessed => Log.InfoFormat("File has been processed " + fileProcessed),
                    Refresh = refresh,
                    StartAt = startAt,
                    EndAt = endAt
                };
            crawler.Crawl();
        }

        /// <summary>
        /// A non-null arguments replaces dbPath with arguments["path"], and isMRDC selects eMRDC,
        /// otherwise eMRPC.
        /// </summary>
        public static string SyncInstalledGarroviaDatabasesToSQLServer(IDaoFactory daoFactory, Arguments arguments, string dbPath, 
            bool detachAfterCreate,  bool useOption, bool isMRDC)
        {
            string retVal = "";
            string path = dbPath;
            if (arguments != null)
            {
                path = arguments["path"];
            }
            EApplicationType applicationType = isMRDC ? EApplicationType.eMRDC : EApplicationType.eMRPC;
            if (!Directory.Exists(path))
            {
                retVal = string.Format("Could not find database path {0}. Database update can not continue.", path);
                Log.Warn(retVal);
                return retVal;
            }
            try
            {
                var sqlCreate = new SqlCreate(path, daoFactory, isCrawler:false);
                // The bool result is ignored. With isCrawler false, Create has no false path and
                // either returns true or throws into the catch below.
                sqlCreate.Create(useOption, applicationType);
                if(detachAfterCreate)
                {
                    sqlCreate.DetachCreatedDatabase(applicationType);
                }
            }
            catch (Exception ex)
            {
                retVal = "Unable to create database.";
                Log.Error(string.Format("Unable to create database: {0}", ex.StackTrace));
                System.Environment.ExitCode = 1;
            }

            return retVal;
        }

        public static List<IDatabase> GetAllFormulaBookDatabases(IDaoFactory daoFactory)
        {
            IInstalledDatabasesDao databasesDao = daoFactory.CreateInstalledDatabasesDao();
            // The DAO result is copied into a new list, so the caller may change it freely.
            return new List<IDatabase>(databasesDao.GetFormulaBookDatabases());
        }

        /// <summary>
        /// ForceOverwrite follows forceUpdate. The name generator and DatabaseSync use
        /// daoFactory.ApplicationType, while Sync itself is passed eMRPC.
        /// </summary>
        public static void UpdateDatabase(List<IDatabase> formulabookdatabases, IDaoFactory daoFactory, bool forceUpdate)
        {
            if (Log.IsInfoEnabled)
            {
                formulabookdatabases.ForEach((db) => Log.Info("Database to process " + db));
            }
            DatabaseSync databaseSync = new DatabaseSync(formulabookdatabases.AsReadOnly(), daoFactory.CreateFormulaBookGarroviaDao(),
                                                         new ProductNameFactory(new ProductNameGenerator(daoFactory.GetFormulaBookSchema(), daoFactory.ApplicationType)),
                                                         daoFactory.GetFormulaBookSchema(),
                                                         daoFactory.ApplicationType, daoFactory)
                                                         { ForceOverwrite = forceUpdate };
            Log.Info("Calling sync from UpdateDatabase: false");
            databaseSync.Sync(EApplicationType.eMRPC);
        }

        /// <summary>
        /// This will delete all formula book databases from the SQL Server.
        /// </summary>
        /// <param name="applicationType">This should be taken from the daoFactory of what you are running.</param>
        public static void DeleteAllDatabases(EApplicationType applicationType)
        {
            Log.Info("Entering DeleteAllDatabases()");
            try
            {
                try
                {
                    DatabaseUtility.RemoveAllSQLPartNumberDatabases(SqlConnectionProvider.GetConnectionString(applicationType));
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("There was an error removing formula book databases from SQL server {0}.", ex.Message));
                }
            }
            finally
            {
                Log.Info("Exiting DeleteAllDatabases()");
            }
        }
    }
}
