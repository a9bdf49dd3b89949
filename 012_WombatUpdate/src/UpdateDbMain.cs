/*
 * Runs the STANDARD update executable. Main reads command-line switches, builds one DaoFactory and
 * dispatches to exactly one action. Delete actions list the installed formula book, paint line or
 * fandeck databases through the factory's installed-databases DAO and delete the one whose part
 * number matches. Attach actions attach each paint line or fandeck folder's mdf file to SQL
 * Server. Syncing, zip updates and the default formula book update are handed to UpdateDb. Any
 * exception that reaches Main is logged and sets exit code -1.
 */
using System;
using System.Collections.Generic;
using ColorLibWrapper;
using ColorLibWrapper.ColorMath16;
using log4net;
using Garrovia = PriviDor.Dao;
using SoldaTix;
using SoldaTix.DatabaseUtils;
using SoldaTix.Fandeck;
using SoldaTix.Utility;
using WombatDao;
using WombatDao.MatchRite;
using SqlUpdate;

namespace WombatUpdate
{
  public class UpdateDbMain
  {
      // Logging
      private static readonly ILog Log = LogManager.GetLogger(typeof(UpdateDbMain));

      // Constants
      private static readonly string PaintLineMdfName = "paintline.mdf";
      /// <summary>
      /// These file names are joined to each database's folder path in AttachSQLDatabases: paint
      /// lines use paintline.mdf and fandecks use this one.
      /// </summary>
      private static readonly string FanDeckMdfName = "fandeck.mdf";

      #region legacy support for STANDARD only
    /// <summary>
    /// Switches are tested in a fixed order and the first one present wins, so passing both
    /// DeleteAllDatabases and path only deletes. With no recognised switch, the formula books
    /// fetched up front are updated. On success the exit code is left untouched.
    /// </summary>
    static void Main()
    {
      Log.Info("Starting Update.exe");
      try
      {
        // Each parameter is logged so a run can be traced. The branches below treat a null lookup
        // as an absent switch, and the delete switches use their value as the part number.
        var cmdArgs = new Arguments(Environment.GetCommandLineArgs());
        foreach (string key in cmdArgs.GetParameters().Keys)
        {
          Log.Info(key + "=" + cmdArgs[key]);
        }
       
        var colorMath16 = new ColorMath();
        var colorLib = new ColorLib();
        // One factory serves every branch. FormulaRoundingUpdateSettings reports rounding as on
        // and ignores writes, and fandeck colors use the D50 illuminant.
        var daoFactory = new DaoFactory(new FandeckColorFactory(colorLib, colorMath16, EColorMath16Illuminant.D50), new FormulaRoundingUpdateSettings(),
          EApplicationType.STANDARD, EFormulaBookSchema.MATCHRITE_STANDARD, new Cancelable(), null);

        // This list is fetched before any switch is checked, so an error while listing formula
        // books aborts every action, not just the default update.
        var formulaBookDatabases = UpdateDb.GetAllFormulaBookDatabases(daoFactory);
        if (cmdArgs["DeleteAllDatabases"] != null)
        {
          UpdateDb.DeleteAllDatabases((EApplicationType.STANDARD));
        }
        else if (cmdArgs["DeletePaintLineDatabase"] != null)
        {
          DeletePaintLineDatabase(cmdArgs["DeletePaintLineDatabase"], daoFactory, EApplicationType.STANDARD);
        }
        else if (cmdArgs["AttachAllPaintLineDatabases"] != null)
        {
          AttachAllPaintLineDatabases(daoFactory);
        }
        else if (cmdArgs["DeleteFandeckDatabase"] != null)
        {
          DeleteFandeckDatabase(cmdArgs["DeleteFandeckDatabase"], daoFactory, EApplicationType.STANDARD);
        }
        else if (cmdArgs["AttachAllFandeckDatabases"] != null)
        {
          AttachAllFandeckDatabases(daoFactory);
        }
        else if (cmdArgs["DeleteDatabase"] != null)
        {
          DeleteDatabase(cmdArgs["DeleteDatabase"], daoFactory, EApplicationType.STANDARD);
        }
        else if (cmdArgs["path"] != null)
        {
          // Without recursive, the installed databases are synced; with it, the update goes
          // through zip files. Both are driven by the same parsed arguments.
          if (cmdArgs["recursive"] == null)
          {
            UpdateDb.SyncInstalledGarroviaDatabasesToSQLServer(daoFactory, cmdArgs, null, false, false, false);
          }
          else
          {
            UpdateDb.UpdateGarroviaDatabasesInZipFilesToSQLServer(daoFactory, cmdArgs); 
          }
        }
        else
        {
          UpdateDb.UpdateDatabase(formulaBookDatabases, daoFactory, false);
        }

      }
      catch (Exception ex)
      {
        // The attach helpers rethrow after logging, so their failures also end up here and set
        // exit code -1.
        Log.Error(string.Format("Unexpected Exception during Update [{0}].  Exiting with return code of -1", ex.Message), ex);
        Environment.ExitCode = -1;
      }
      finally
      {
        Log.Info("Exiting Update.exe");
      }
    }

   
    private static void AttachAllFandeckDatabases(DaoFactory daoFactory)
    {
      Log.Info("Attaching all Fandeck databases");

      try
      {
        var fandecks = GetAllFandeckDatabases(daoFactory);
        var connectionString = SqlConnectionProvider.GetConnectionString(EApplicationType.STANDARD);

        Log.Info(string.Format("There are {0} Fandeck that may require attaching.", fandecks.Count));

        AttachSQLDatabases(connectionString, fandecks, FanDeckMdfName);
      }
      catch (Exception ex)
      {
        Log.Error(string.Format("Unexpected error [{0}] while attaching all Fandeck databases", ex.Message), ex);
        throw;
      }
      finally
      {
        Log.Info("Finished attaching all Fandeck databases");
      }
    }

    private static void AttachAllPaintLineDatabases(IDaoFactory daoFactory)
    {
      Log.Info("Attaching all Paint Line databases");

      try
      {
        var paintLines = GetAllPaintLineDatabases(daoFactory);
        var connectionString = SqlConnectionProvider.GetConnectionString(EApplicationType.STANDARD);

        Log.Info(string.Format("There are {0} Paint Lines that may require attaching.", paintLines.Count));

        AttachSQLDatabases(connectionString, paintLines, PaintLineMdfName);
      }
      catch (Exception ex)
      {
        Log.Error(string.Format("Unexpected error [{0}] while attaching all Paint Line databases", ex.Message), ex);
        throw;
      }
      finally
      {
        Log.Info("Finished attaching all Paint Line databases");
      }
    }

    /// <summary>
    /// The loop goes on past a database that fails to attach: a false return from AttachDatabase
    /// only logs a warning, while an exception stops the loop and propagates. The SQL name comes
    /// from the part number. The file is mdfFileName inside the database's own folder, so folder X
    /// with paintline.mdf gives X\paintline.mdf.
    /// </summary>
    private static void AttachSQLDatabases(string connectionString, IEnumerable<IDatabase> databases, string mdfFileName)
    {
      // attach the databases
      foreach (var database in databases)
      {
        var name = DatabaseUtility.GetDatabaseNameFromPartNumber(database.Part);
        var mdfFilePath = System.IO.Path.Combine(database.Path, mdfFileName);

        Log.Info(string.Format("Attaching mdf file [{0}] for database part number [{1}].", mdfFilePath, database.Part));

        if (!DatabaseUtility.AttachDatabase(name, mdfFilePath, connectionString))
        {
          Log.Warn(string.Format("Failed to Attach SQL Database for Part Number [{0}]", database.Part));
        }
      }
    }

    private static void DeleteFandeckDatabase(string databasePartNumber, DaoFactory daoFactory, EApplicationType applicationType)
    {
      Log.Info("Entering DeleteFandeckDatabase()");
      Log.Info(string.Format("Deleting Fandeck database with PartNumber [{0}]", databasePartNumber));

      // There is no catch here: errors pass through the finally log and on to Main.
      try
      {
        List<IDatabase> allDatabases = GetAllFandeckDatabases(daoFactory);

        DeleteDatabaseForPartNumber(databasePartNumber, allDatabases, applicationType);
      }
      finally
      {
        Log.Info("Exiting DeleteFandeckDatabase()");
      }
    }

    private static void DeletePaintLineDatabase(string databasePartNumber, DaoFactory daoFactory, EApplicationType applicationType)
    {
      Log.Info("Entering DeletePaintLineDatabase()");
      Log.Info(string.Format("Deleting Paint Line database with PartNumber [{0}]", databasePartNumber));

      try
      {
        List<IDatabase> allDatabases = GetAllPaintLineDatabases(daoFactory);

        DeleteDatabaseForPartNumber(databasePartNumber, allDatabases, applicationType);
      }
      finally
      {
        Log.Info("Exiting DeletePaintLineDatabase()");
      }
    }

    private static void DeleteDatabase(string databasePartNumber, IDaoFactory daoFactory, EApplicationType applicationType)
    {
      try
      {
        Log.Info("Entering DeleteDatabase()");
        Log.Info(string.Format("Deleting database with PartNumber [{0}]", databasePartNumber));

        List<IDatabase> allDatabases = GetAllFormulaBookDatabases(daoFactory);

        DeleteDatabaseForPartNumber(databasePartNumber, allDatabases, applicationType);
      }
      finally
      {
        Log.Info("Exiting DeleteDatabase()");
      }
    }
    /// <summary>
    /// Find returns the first entry whose Part equals the given number, so with duplicates only
    /// that one is deleted. No match deletes nothing and only logs a warning, which leaves the exit
    /// code unchanged.
    /// </summary>
    private static void DeleteDatabaseForPartNumber(string databasePartNumber, List<IDatabase> allDatabases, EApplicationType applicationType)
    {
      IDatabase database = allDatabases.Find(p => p.Part.Equals(databasePartNumber));
      if (database != null)
      {
        database.Delete(applicationType);
      }
      else
      {
        Log.Warn(string.Format("The database part number [{0}] could not be found.  Nothing deleted", databasePartNumber));
      }
    }

    /// <summary>
    /// Each of these three helpers asks a new installed-databases DAO for one kind of database. It
    /// copies the result into a List so DeleteDatabaseForPartNumber can search it with Find.
    /// </summary>
    private static List<IDatabase> GetAllFormulaBookDatabases(IDaoFactory daoFactory)
    {
      Garrovia.IInstalledDatabasesDao installedDatabasesDao = daoFactory.CreateInstalledDatabasesDao();
      return new List<IDatabase>(installedDatabasesDao.GetFormulaBookDatabases());
    }

    private static List<IDatabase> GetAllPaintLineDatabases(IDaoFactory daoFactory)
    {
      Garrovia.IInstalledDatabasesDao installedDatabasesDao = daoFactory.CreateInstalledDatabasesDao();
      return new List<IDatabase>(installedDatabasesDao.GetPaintLineDatabases());
    }

    private static List<IDatabase> GetAllFandeckDatabases(IDaoFactory daoFactory)
    {
      Garrovia.IInstalledDatabasesDao installedDatabasesDao = daoFactory.CreateInstalledDatabasesDao();
      return new List<IDatabase>(installedDatabasesDao.GetFandeckDatabases());
    }
      #endregion
  }
}
