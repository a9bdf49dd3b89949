/*
 * Declares the database management operations a caller can use: repair, compression, restore with
 * callbacks, backups, scheduled backup agents, SQL Server discovery, a connection test and
 * rebuilding the customer file view, together with the target server name and customer files DAO.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using WombatDao.CustomerFiles;

namespace CustomerFiles
{
  public interface IManageDatabases
  {
    string ServerName { get; set; }
    void RepairDatabase();
    void CompressDatabase();
    /// <summary>
    /// Progress is reported through the SMO percent-complete handler, completion through the
    /// boolean callback, and failures through the exception callback.
    /// </summary>
    void RestoreDatabase( string databaseFileName, Microsoft.SqlServer.Management.Smo.PercentCompleteEventHandler percentCompleteEventHandler, Action<bool> restoreCompleteHandler, Action<Exception> exceptionHandler );
    void UpdateDatabaseFromColorDesignerToWombat();
    bool BackupDatabase( string databasePath, Microsoft.SqlServer.Management.Smo.Backup backupDatabase );
    bool BackupDatabase( string databasePath, Microsoft.SqlServer.Management.Smo.Backup backupDatabase, out string dbFilePath );
    void ActivateBackupAgents( string autoBackupInterval, string autoBackupPath );
    void SetAutoBackupPath( string value);
    List<string> ListAvailableSQLServers();
    bool TestConnection();

    ICustomerFilesDao CustomerFilesDao { get; set; }
    void RecreateCustomerFileView();
  }
}
