/*
 * Builds an empty SQL Server paint line database in an output folder, fills it, and later detaches
 * it. CreateDatabase first writes the name-dat file through the INameDatBuilder. It then drops any
 * database with the same part-number-derived name and deletes old paintline.mdf and log files.
 * Next it runs two creation scripts through SMO and returns a SoldaTix.Database that describes the
 * result. PopulateDatabase connects to an existing database by its SQL Server name and pushes
 * delimiters, can sizes, formulas and colorant data through a FormulaSqlAdderVersion2.
 * DetachDatabase releases the database from the server and deletes the folder's log files.
 */
using System;
using System.IO;
using System.Data.SqlClient;

using log4net;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

using SoldaTix;
using SoldaTix.DatabaseUtils;

using WombatDao.MatchRite;
using WombatLegacy.Dao;


namespace WombatDao.PaintLine
{
    public class PaintLineFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PaintLineFactory));

        /// <summary>
        /// Base file name without extension; CreateEmptyDatabase joins it to the output folder and
        /// passes it to the creation scripts as their second format argument.
        /// </summary>
        private const string PaintLineDatabaseName = "paintline";
        public const string PaintLineMdfName = "paintline.mdf";
        private const string PaintLineLdfName = "paintline_log.ldf";

        private readonly INameDatBuilder _nameDatBuilder;
        /// <summary>
        /// Selects which connection strings SqlConnectionProvider returns, both for the server and
        /// for the created database.
        /// </summary>
        private readonly EApplicationType _applicationType;
        private readonly MatchriteDatabaseWriterFactory _databaseFactory;

        /// <summary>
        /// Uses the concrete name-dat builder, the VTCMR application type and the default script
        /// factory.
        /// </summary>
        public PaintLineFactory()
            : this(new NameDatBuilder(), EApplicationType.VTCMR, new MatchriteDatabaseWriterFactory())
        {
        }

        /// <summary>
        /// For example, a databasePath of out gives out\paintline.mdf.
        /// </summary>
        public static string GetMdfFilePath(string databasePath)
        {
            return Path.Combine(databasePath, PaintLineMdfName);
        }

        public PaintLineFactory(INameDatBuilder nameDatBuilder, EApplicationType applicationType, MatchriteDatabaseWriterFactory databaseFactory)
        {
            _nameDatBuilder = nameDatBuilder;
            _applicationType = applicationType;
            _databaseFactory = databaseFactory;
        }

        /// <summary>
        /// The name-dat file is written before the empty database is created; the returned Database
        /// carries the PaintLine type and is not opened here.
        /// </summary>
        public IDatabase CreateDatabase(string databaseName, string databasePartNumber, string databaseVersion, FormulaDisplaySettings delimiterSettings, string outputFolder)
        {
            _nameDatBuilder.BuildNameDatFile(outputFolder, databaseName, databasePartNumber, databaseVersion);
            CreateEmptyDatabase(databasePartNumber, outputFolder);
            return new SoldaTix.Database(databaseName, outputFolder, databasePartNumber, databaseVersion, EDatabaseType.PaintLine);
        }

        public void PopulateDatabase(IDatabase database, IMatchriteDatabaseConverterData data, bool includeColorantData, bool includeFormulasForLookup)
        {
            // The adder's connection string names the database itself rather than only the server,
            // so the database must already be attached when this runs.
            var adder = new FormulaSqlAdderVersion2(SqlConnectionProvider.GetConnectionStringForDatabase(_applicationType, database.SqlServerDatabaseName()));
            var productNames = new global::WombatDao.ProductNames.FormulaBookProductNamesIOFactory(EFormulaBookSchema.Version2, _applicationType).CreateSQLProductNames(database.Path);

            adder.AddDatabase(database);
            adder.AddDelimitersToDatabase(data.DelimiterSettings);
            adder.AddCansizes(data.CanSizesList, data.DefaultCanSize);
            // IDs are reset after the fixed tables (delimiters and can sizes) and before any
            // formula or colorant rows are added.
            adder.ResetDatabaseIDs();

            // Colorant work is split around the formulas: linking rows go in before the lookup
            // formulas, and colorant values and formulation info files go in after them. With both
            // flags false, only the fixed tables are written.
            if (includeColorantData)
            {
                adder.AddFormulaLinkingRows(data, productNames);
            }

            if (includeFormulasForLookup)
            {
                adder.AddFormulas(data, productNames, database);
            }

            if (includeColorantData)
            {
                adder.AddColorants(data.ColorantValueList);
                adder.AddFormulationInfoFiles(database.Path, data.IFSFiles);
            }
        }

        /// <summary>
        /// The name is derived from the part number just as in CreateEmptyDatabase; the detach runs
        /// on the server-level connection before the directory's log files are deleted.
        /// </summary>
        public void DetachDatabase(string databasePartNumber, string databaseDirectory)
        {
            var connectionString = SqlConnectionProvider.GetConnectionString(_applicationType);

            DatabaseUtility.DetachDatabase(DatabaseUtility.GetDatabaseNameFromPartNumber(databasePartNumber), connectionString);
            DatabaseUtility.DeleteAllLdfFiles(databaseDirectory);
        }

        private void CreateEmptyDatabase(string databasePartNumber, string outputFolder)
        {
            var connectionString = SqlConnectionProvider.GetConnectionString(_applicationType);

            var mdfName = Path.Combine(outputFolder, PaintLineMdfName);
            var ldfName = Path.Combine(outputFolder, PaintLineLdfName);
            var databaseName = DatabaseUtility.GetDatabaseNameFromPartNumber(databasePartNumber);
            var databaseFilename = Path.Combine(outputFolder, PaintLineDatabaseName);

            Log.Info("Creating new database for Part Number: " + databasePartNumber);

            // The SMO Server wraps this open connection, so every step below runs in one session
            // that ends with the using block.
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var server = new Server(new ServerConnection(connection));
                // Old state is cleared first so the scripts can reuse the same database name and
                // file names.
                RemovePreexistingDatabase(connectionString, mdfName, ldfName, server, databaseName);

                Log.Info("Executing SQL to create database");
                // Each script is a format string taking the database name as {0} and the
                // extension-less file base as {1}; the Matchrite script runs before the version 2
                // script.
                var query = string.Format(_databaseFactory.GetCreateMatchriteSqlDatabaseScript(), databaseName, databaseFilename);
                server.ConnectionContext.ExecuteNonQuery(query);

                query = string.Format(_databaseFactory.GetCreateSqlDatabaseVersion2Script(), databaseName, databaseFilename);
                server.ConnectionContext.ExecuteNonQuery(query);
                Log.Info("Database created.");

                // The SMO database collection was already read while removing the old database, so
                // it is refreshed to see the one the scripts just created before looking it up by
                // name.
                server.Databases.Refresh();
                var createdDatabase = server.Databases[databaseName];
                // The recovery model change only reaches the server when Alter is called.
                createdDatabase.RecoveryModel = RecoveryModel.BulkLogged;
                createdDatabase.Alter();
                connection.Close();
            }
        }

        /// <summary>
        /// Removal is tried first with SMO Drop. If that throws FailedOperationException,
        /// DatabaseUtility.RemoveDatabase is called with the raw connection string instead; other
        /// exceptions propagate.
        /// </summary>
        internal static void RemovePreexistingDatabase(string connectionString, string mdfName, string ldfName, Server server, string databaseName)
        {
            if (server.Databases.Contains(databaseName))
            {
                try
                {
                    Log.Info("Detach Database " + databaseName);
                    var database = server.Databases[databaseName];
                    if (database != null)
                    {
                        database.Drop();
                    }
                    Log.Info("Database deatached");
                }
                catch (FailedOperationException ex)
                {
                    Log.Error("Not able to detatch " + databaseName, ex);
                    DatabaseUtility.RemoveDatabase(databaseName, connectionString);
                }
            }

            // Files are deleted even when no database was registered, which clears files left
            // behind by an earlier run; File.Delete throws if a file is still in use.
            if (File.Exists(mdfName))
            {
                Log.Info("MDF exist for " + databaseName + ". Attempting to delete.");
                File.Delete(mdfName);
            }

            if (File.Exists(ldfName))
            {
                Log.Info("LDF exist for " + databaseName + ". Attempting to delete.");
                File.Delete(ldfName);
            }
        }
    }
}
