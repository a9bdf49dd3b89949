// SMO stand-in (not Microsoft's SQL Server Management Objects): the members of
// Microsoft.SqlServer.Management.Smo that parts 014 and 005 call, each sending the T-SQL it stands for
// through the server's System.Data.SqlClient connection. Collections are read from the server on each
// lookup; property changes on an existing table are sent by Alter(), as in SMO.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum RecoveryModel { Simple = 3, BulkLogged = 2, Full = 1 }
    public enum RepairType { None, Fast, Rebuild, AllowDataLoss }
    public enum ShrinkMethod { Default, NoTruncate, TruncateOnly, EmptyFile }
    public enum DeviceType { LogicalDevice, Tape, File, Pipe, VirtualDevice, Url }
    public enum BackupActionType { Database, Files, Log }
    public enum RestoreActionType { Database, Files, OnlinePage, OnlineFiles, Log }

    public class FailedOperationException : Exception
    {
        public FailedOperationException(string message, Exception inner) : base(message, inner) { }
    }

    static class Names
    {
        public static string Quote(string name) => "[" + name.Replace("]", "]]") + "]";

        /// <summary>Runs an action, wrapping a server error as SMO does.</summary>
        public static T Run<T>(string operation, Func<T> action)
        {
            // Only SqlException is wrapped in FailedOperationException here. Any other failure,
            // such as a connection that cannot open or the NotSupportedException for a device
            // type, passes through unwrapped. SMO wraps those in FailedOperationException as well.
            try { return action(); }
            catch (SqlException e) { throw new FailedOperationException(operation + " failed.", e); }
        }

        public static void Run(string operation, Action action) => Run(operation, () => { action(); return 0; });
    }

    public class Server
    {
        public Server(ServerConnection serverConnection) { ConnectionContext = serverConnection; }

        public ServerConnection ConnectionContext { get; }

        public DatabaseCollection Databases => new DatabaseCollection(this);

        /// <summary>The folder above the instance's default data folder (which is its DATA subfolder).</summary>
        public string InstallDataDirectory
        {
            get
            {
                var path = Convert.ToString(ConnectionContext.Command("SELECT SERVERPROPERTY('InstanceDefaultDataPath')").ExecuteScalar());
                // SMO takes InstallDataDirectory from the instance's setup data root. This stub
                // takes the parent of the default data folder instead. The two agree only while
                // that default folder is still the DATA folder under the data root. If the default
                // was moved elsewhere, the result is that folder's parent.
                return Path.GetDirectoryName(path.TrimEnd('\\', '/'));
            }
        }

        List<int> Processes(string databaseName)
        {
            var spids = new List<int>();
            using (var reader = ConnectionContext.Command("SELECT spid FROM master.dbo.sysprocesses WHERE dbid = DB_ID(@name)", "@name", databaseName).ExecuteReader())
                while (reader.Read()) spids.Add(Convert.ToInt32(reader[0]));
            return spids;
        }

        public int GetActiveDBConnectionCount(string dbName) => Processes(dbName).Count;

        /// <summary>Ends every session on the database except this one.</summary>
        public void KillAllProcesses(string databaseName)
        {
            Names.Run("Kill all processes for database '" + databaseName + "'", () =>
            {
                int own = Convert.ToInt32(ConnectionContext.Command("SELECT @@SPID").ExecuteScalar());
                foreach (var spid in Processes(databaseName).Where(s => s != own))
                    ConnectionContext.Command("KILL " + spid).ExecuteNonQuery();
            });
        }
    }

    public class DatabaseCollection
    {
        readonly Server _server;
        internal DatabaseCollection(Server server) { _server = server; }

        public Database this[string name]
        {
            get
            {
                var found = _server.ConnectionContext.Command("SELECT name FROM sys.databases WHERE name = @name", "@name", name).ExecuteScalar() as string;
                return found == null ? null : new Database(_server, found);
            }
        }

        public bool Contains(string name) => this[name] != null;

        /// <summary>Nothing is cached here: every lookup above reads the server.</summary>
        public void Refresh() { }
    }

    public class Database
    {
        public Database(Server server, string name) { Parent = server; Name = name; }

        public Server Parent { get; }
        public string Name { get; }

        /// <summary>Kept on the object; SMO sends it to the server only through Database.Alter().</summary>
        public RecoveryModel RecoveryModel { get; set; } = RecoveryModel.Full;

        public TableCollection Tables => new TableCollection(this);
        public ViewCollection Views => new ViewCollection(this);

        public int ActiveConnections => Parent.GetActiveDBConnectionCount(Name);

        internal ServerConnection Connection => Parent.ConnectionContext;

        internal T Use<T>(Func<T> action) => Connection.InDatabase(Name, action);

        /// <summary>Sends the recovery model to the server.</summary>
        public void Alter()
        {
            // Every Database object in this stub starts with RecoveryModel Full instead of the
            // model read from the server, as SMO reads it. Alter() also always sends the recovery
            // model, whereas SMO sends only the properties that changed. So calling Alter() on a
            // SIMPLE database without first setting RecoveryModel switches it to FULL here.
            string model = RecoveryModel == RecoveryModel.BulkLogged ? "BULK_LOGGED" : RecoveryModel == RecoveryModel.Simple ? "SIMPLE" : "FULL";
            Names.Run("Alter failed for Database '" + Name + "'", () => Connection.Command("ALTER DATABASE " + Names.Quote(Name) + " SET RECOVERY " + model).ExecuteNonQuery());
        }

        public void Drop()
        {
            Names.Run("Drop failed for Database '" + Name + "'", () => Connection.Command("DROP DATABASE " + Names.Quote(Name)).ExecuteNonQuery());
        }

        public void ExecuteNonQuery(string sqlCommand)
        {
            Names.Run("ExecuteNonQuery failed for Database '" + Name + "'", () => Use(() => Connection.ExecuteNonQuery(sqlCommand)));
        }

        /// <summary>DBCC CHECKTABLE for every user table, with the repair option the type names.</summary>
        public void CheckTables(RepairType repairType)
        {
            string option = repairType == RepairType.Fast ? ", REPAIR_FAST" : repairType == RepairType.Rebuild ? ", REPAIR_REBUILD"
                : repairType == RepairType.AllowDataLoss ? ", REPAIR_ALLOW_DATA_LOSS" : "";
            Names.Run("Check tables failed for Database '" + Name + "'", () => Use(() =>
            {
                foreach (var table in Tables.Names())
                    Connection.Command("DBCC CHECKTABLE (" + Names.Quote(table) + option + ")").ExecuteNonQuery();
                return 0;
            }));
        }

        public void Shrink(int percentFreeSpace, ShrinkMethod shrinkMethod)
        {
            string option = shrinkMethod == ShrinkMethod.NoTruncate ? ", NOTRUNCATE" : shrinkMethod == ShrinkMethod.TruncateOnly ? ", TRUNCATEONLY" : "";
            Names.Run("Shrink failed for Database '" + Name + "'", () =>
                Connection.Command("DBCC SHRINKDATABASE (" + Names.Quote(Name) + ", " + percentFreeSpace + option + ")").ExecuteNonQuery());
        }
    }

    public class TableCollection
    {
        readonly Database _database;
        internal TableCollection(Database database) { _database = database; }

        internal List<string> Names() => _database.Use(() =>
        {
            var names = new List<string>();
            using (var reader = _database.Connection.Command("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'").ExecuteReader())
                while (reader.Read()) names.Add(reader.GetString(0));
            return names;
        });

        public Table this[string name]
        {
            get
            {
                var found = Names().FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                return found == null ? null : new Table(_database, found);
            }
        }

        public bool Contains(string name) => this[name] != null;
    }

    public class ViewCollection
    {
        readonly Database _database;
        internal ViewCollection(Database database) { _database = database; }

        public bool Contains(string name) => _database.Use(() =>
            _database.Connection.Command("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'VIEW' AND TABLE_NAME = @name", "@name", name).ExecuteScalar() is int n && n > 0);
    }

    public class Table
    {
        internal readonly List<Column> Added = new List<Column>();

        public Table(Database database, string name) { Parent = database; Name = name; }

        public Database Parent { get; }
        public string Name { get; }

        public ColumnCollection Columns => new ColumnCollection(this);

        /// <summary>Sends the columns added since the table was read.</summary>
        public void Alter()
        {
            Names.Run("Alter failed for Table '" + Name + "'", () => Parent.Use(() =>
            {
                foreach (var column in Added)
                    Parent.Connection.Command("ALTER TABLE " + Names.Quote(Name) + " ADD " + Names.Quote(column.Name) + " " + column.DataType +
                        (column.Nullable ? " NULL" : " NOT NULL")).ExecuteNonQuery();
                Added.Clear();
                return 0;
            }));
        }
    }

    public class ColumnCollection
    {
        readonly Table _table;
        internal ColumnCollection(Table table) { _table = table; }

        public Column this[string name]
        {
            get
            {
                var added = _table.Added.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (added != null) return added;
                return _table.Parent.Use(() =>
                {
                    using (var reader = _table.Parent.Connection.Command(
                        "SELECT COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @table AND COLUMN_NAME = @column",
                        "@table", _table.Name, "@column", name).ExecuteReader())
                    {
                        if (!reader.Read()) return null;
                        return new Column(_table, reader.GetString(0))
                        {
                            DataType = new DataType(reader.GetString(1), reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader[2])),
                            Nullable = reader.GetString(3) == "YES"
                        };
                    }
                });
            }
        }

        public void Add(Column column) => _table.Added.Add(column);
    }

    public class Column
    {
        public Column(Table parent, string name) { Parent = parent; Name = name; }

        public Table Parent { get; }
        public string Name { get; }
        public DataType DataType { get; set; }
        public bool Nullable { get; set; }
    }

    public class DataType
    {
        readonly string _name;

        internal DataType(string name, int maximumLength) { _name = name; MaximumLength = maximumLength; }

        public static DataType NVarChar(int maxLength) => new DataType("nvarchar", maxLength);

        public int MaximumLength { get; }

        public override string ToString() => MaximumLength == 0 ? _name : _name + "(" + (MaximumLength < 0 ? "max" : MaximumLength.ToString()) + ")";
    }

    public class BackupDeviceItem
    {
        public BackupDeviceItem(string name, DeviceType deviceType) { Name = name; DeviceType = deviceType; }
        public string Name { get; }
        public DeviceType DeviceType { get; }
    }

    public class BackupDeviceList : List<BackupDeviceItem>
    {
        public void AddDevice(string name, DeviceType deviceType) => Add(new BackupDeviceItem(name, deviceType));

        internal string Clause(List<object> parameters)
        {
            return string.Join(", ", this.Select(d =>
            {
                // SMO can also back up to and restore from logical devices, tape and URLs. This
                // stub throws for every device that is not a File.
                if (d.DeviceType != DeviceType.File) throw new NotSupportedException("Only file devices are supported.");
                parameters.Add("@device" + parameters.Count / 2); parameters.Add(d.Name);
                return "DISK = " + parameters[parameters.Count - 2];
            }));
        }
    }

    public class RelocateFile
    {
        public RelocateFile(string logicalFileName, string physicalFileName) { LogicalFileName = logicalFileName; PhysicalFileName = physicalFileName; }
        public string LogicalFileName { get; set; }
        public string PhysicalFileName { get; set; }
    }

    public class PercentCompleteEventArgs : ServerMessageEventArgs
    {
        public PercentCompleteEventArgs(int percent) { Percent = percent; }
        public int Percent { get; }
    }

    public delegate void PercentCompleteEventHandler(object sender, PercentCompleteEventArgs e);

    public abstract class BackupRestoreBase
    {
        public string Database { get; set; }
        public BackupDeviceList Devices { get; } = new BackupDeviceList();
        public event PercentCompleteEventHandler PercentComplete;
        public event ServerMessageEventHandler Complete;

        /// <summary>Sends the statement, then reports 100 percent and completion.</summary>
        protected void Send(Server server, string operation, string sql, List<object> parameters)
        {
            Names.Run(operation, () => server.ConnectionContext.Command(sql, parameters.ToArray()).ExecuteNonQuery());
            // SMO raises PercentComplete repeatedly while the server reports progress. This stub
            // raises it once, with 100, only after the whole statement has finished.
            PercentComplete?.Invoke(this, new PercentCompleteEventArgs(100));
            Complete?.Invoke(this, new ServerMessageEventArgs());
        }
    }

    public class Backup : BackupRestoreBase
    {
        public BackupActionType Action { get; set; }
        public bool Incremental { get; set; }
        public string BackupSetName { get; set; }
        public string BackupSetDescription { get; set; }

        public void SqlBackup(Server srv)
        {
            var parameters = new List<object>();
            string target = Action == BackupActionType.Log ? "LOG " : "DATABASE ";
            string sql = "BACKUP " + target + Names.Quote(Database) + " TO " + Devices.Clause(parameters) + " WITH NAME = @name, DESCRIPTION = @description" +
                (Incremental ? ", DIFFERENTIAL" : "");
            parameters.AddRange(new object[] { "@name", BackupSetName ?? "", "@description", BackupSetDescription ?? "" });
            Send(srv, "Backup failed for Server '" + srv.ConnectionContext.SqlConnectionObject.DataSource + "'", sql, parameters);
        }
    }

    public class Restore : BackupRestoreBase
    {
        public RestoreActionType Action { get; set; }
        public bool ReplaceDatabase { get; set; }
        public List<RelocateFile> RelocateFiles { get; } = new List<RelocateFile>();

        public void SqlRestore(Server srv)
        {
            // SMO also restores files, online pages and online files. This stub throws for those
            // three actions and builds statements only for Database and Log.
            if (Action != RestoreActionType.Database && Action != RestoreActionType.Log) throw new NotSupportedException("Only database and log restores are supported.");
            var parameters = new List<object>();
            string sql = "RESTORE " + (Action == RestoreActionType.Log ? "LOG " : "DATABASE ") + Names.Quote(Database) + " FROM " + Devices.Clause(parameters);
            var options = new List<string>();
            if (ReplaceDatabase) options.Add("REPLACE");
            for (int i = 0; i < RelocateFiles.Count; i++)
            {
                options.Add("MOVE @logical" + i + " TO @physical" + i);
                parameters.AddRange(new object[] { "@logical" + i, RelocateFiles[i].LogicalFileName, "@physical" + i, RelocateFiles[i].PhysicalFileName });
            }
            if (options.Count > 0) sql += " WITH " + string.Join(", ", options);
            Send(srv, "Restore failed for Server '" + srv.ConnectionContext.SqlConnectionObject.DataSource + "'", sql, parameters);
        }
    }
}
