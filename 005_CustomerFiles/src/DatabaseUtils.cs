/*
 * Runs maintenance on the CUSTOMER SQL Server database through SMO: a repair that rebuilds its
 * tables, and a shrink. Each method opens its own SqlConnection from the static connection string,
 * wraps it in an SMO ServerConnection and Server, and reaches the database through the server's
 * Databases collection. Nothing but the connection string and logger is shared between calls.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Data.SqlClient;
using log4net;
using CustomerFiles.Properties;

namespace CustomerFiles
{
  public class DatabaseUtils
  {
    /// <summary>
    /// The initial catalog is Master, so this connection is not itself a session on CUSTOMER when
    /// Repair kills that database's processes and takes single-user mode.
    /// </summary>
    static readonly string ConnectionString = @"Data Source=localhost\MATCHRITE;Initial Catalog=Master;Persist Security Info=True;User ID=sa;Password=" + Settings.Default.SaPassword;
    private const string CustomerFilesDatabaseName = "CUSTOMER";
    /// <summary>
    /// WITH NO_WAIT makes the ALTER fail at once instead of waiting when other sessions prevent the
    /// change.
    /// </summary>
    private const string SingleUserModeSQL = "Alter database Customer set single_user with no_wait";
    private const string MultiUserModeSQL = "Alter database Customer set MULTI_USER  with no_wait";
    private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseUtils));

    public void Repair()
    {
      using (SqlConnection connection = new SqlConnection(ConnectionString))
      {
        connection.Open();
        ServerConnection serverConnection = new ServerConnection(connection);
        try
        {
          Server server = new Server(serverConnection);
          // Single-user mode can only be taken once the other sessions on CUSTOMER are gone; a
          // surviving connection is only logged below and the repair still goes ahead.
          server.KillAllProcesses(CustomerFilesDatabaseName);
          if (server.GetActiveDBConnectionCount(CustomerFilesDatabaseName) > 0)
          {
            Log.Warn("Still have active connection after KillAllPRocesses in customer. Will try to repair, but it probably won't work");
          }

          // CheckTables with RepairType.Rebuild needs the database in single-user mode. If
          // CheckTables throws, the inner finally block still returns the database to
          // multi-user mode.
          server.ConnectionContext.ExecuteNonQuery(SingleUserModeSQL);
          try
          {
            Database db = server.Databases[CustomerFilesDatabaseName];
            db.CheckTables(RepairType.Rebuild);
          }
          finally
          {
            server.ConnectionContext.ExecuteNonQuery(MultiUserModeSQL);
          }
        }
        finally
        {
          // Runs whether the repair succeeds or throws, so the SMO connection is always
          // disconnected before the using block disposes the SqlConnection.
          serverConnection.Disconnect();
        }
      }
    }

    public void Shrink()
    {
      using (SqlConnection connection = new SqlConnection(ConnectionString))
      {
        connection.Open();
        ServerConnection serverConnection = new ServerConnection(connection);
        Server server = new Server(serverConnection);
        Database db = server.Databases[CustomerFilesDatabaseName];
        // The first argument asks SMO to leave 20 percent free space in the database after
        // shrinking.
        db.Shrink(20, ShrinkMethod.Default);
      }
    }
  }
}
