// SQL Server stand-in (not SQL Server). A small server that Mono's System.Data.SqlClient can talk to in
// place of the named instances localhost\MATCHRITE and localhost\MRDC: it answers the SQL Browser request
// on UDP 1434 with each instance's TCP port and speaks enough TDS (see Session.cs). Each database is one
// SQLite file at the .mdf path its CREATE DATABASE / attach names; each instance's master.mdf keeps the
// catalogue. T-SQL is translated to SQLite only as far as the project's SQL needs (Translator.cs).
// Usage: SqlServerStandIn [data directory]   (stops on SIGTERM / Ctrl+C)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string dataDir = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "sqlserver-standin"));
            var instances = new[] { "MATCHRITE", "MRDC" }.Select(n => new Instance(n, Path.Combine(dataDir, n))).ToList();
            foreach (var i in instances) i.Start();
            var browser = new Browser(instances);
            try { browser.Start(); }
            catch (SocketException e)
            {
                Console.Error.WriteLine("UDP port 1434 (SQL Browser) is taken, by another SQL Server or stand-in: " + e.Message);
                return 2;
            }
            Console.WriteLine("SQL Server stand-in ready: " + string.Join(", ", instances.Select(i => "localhost\\" + i.Name + " on port " + i.Port)) + "; data in " + dataDir);
            var stop = new ManualResetEventSlim();
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            using var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            stop.Wait();
            browser.Stop();
            foreach (var i in instances) i.Stop();
            Console.WriteLine("SQL Server stand-in stopped");
            return 0;
        }
    }

    /// <summary>One named instance: a TCP listener on a free loopback port and its catalogue.</summary>
    sealed class Instance
    {
        public readonly string Name;
        public readonly Catalog Catalog;
        readonly List<TcpListener> _listeners = new List<TcpListener>();
        readonly List<Session> _sessions = new List<Session>();
        int _lastSpid = 50;
        public int Port { get; private set; }
        public string ServerName => Environment.MachineName + "\\" + Name;

        public Instance(string name, string directory)
        {
            Name = name;
            Catalog = new Catalog(directory);
        }

        public void Start()
        {
            var v4 = new TcpListener(IPAddress.Loopback, 0);
            v4.Start();
            Port = ((IPEndPoint)v4.LocalEndpoint).Port;
            _listeners.Add(v4);
            try { var v6 = new TcpListener(IPAddress.IPv6Loopback, Port); v6.Start(); _listeners.Add(v6); }
            catch (SocketException) { }
            foreach (var l in _listeners)
                new Thread(() => Accept(l)) { IsBackground = true }.Start();
        }

        void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                client.NoDelay = true;
                var session = new Session(this, client, Interlocked.Increment(ref _lastSpid));
                lock (_sessions) _sessions.Add(session);
                new Thread(() => { session.Run(); lock (_sessions) _sessions.Remove(session); }) { IsBackground = true }.Start();
            }
        }

        public List<Session> Sessions() { lock (_sessions) return _sessions.ToList(); }

        public void Stop()
        {
            foreach (var l in _listeners) l.Stop();
            lock (_sessions) foreach (var s in _sessions.ToList()) s.Dispose();
        }
    }

    /// <summary>SQL Browser: answers CLNT_UCAST_INST (and the enumeration requests) on UDP 1434.</summary>
    sealed class Browser
    {
        readonly List<Instance> _instances;
        readonly List<UdpClient> _sockets = new List<UdpClient>();

        public Browser(List<Instance> instances) { _instances = instances; }

        public void Start()
        {
            _sockets.Add(new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434)));
            try { _sockets.Add(new UdpClient(new IPEndPoint(IPAddress.IPv6Loopback, 1434))); }
            catch (SocketException) { }
            foreach (var s in _sockets)
                new Thread(() => Serve(s)) { IsBackground = true }.Start();
        }

        // The server is named "localhost": the instances listen on the loopback address only.
        string Describe(Instance i) =>
            "ServerName;localhost;InstanceName;" + i.Name + ";IsClustered;No;Version;11.0.2100.60;tcp;" + i.Port + ";;";

        void Serve(UdpClient socket)
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] request;
                try { request = socket.Receive(ref from); }
                catch (Exception) { return; }
                if (request.Length == 0) continue;
                string text = null;
                if (request[0] == 0x04)
                {
                    string name = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
                    var inst = _instances.FirstOrDefault(i => i.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                    if (inst != null) text = Describe(inst);
                }
                else if (request[0] == 0x02 || request[0] == 0x03)
                    text = string.Concat(_instances.Select(Describe));
                // Requests with any other first byte get no reply here, including the dedicated
                // admin connection request 0x0F, which SQL Browser answers with the instance's
                // admin port.
                if (text == null) continue;
                var body = Encoding.ASCII.GetBytes(text);
                var reply = new byte[body.Length + 3];
                reply[0] = 0x05; reply[1] = (byte)body.Length; reply[2] = (byte)(body.Length >> 8);
                body.CopyTo(reply, 3);
                try { socket.Send(reply, reply.Length, from); } catch (SocketException) { }
            }
        }

        public void Stop() { foreach (var s in _sockets) s.Close(); }
    }

    sealed class DatabaseEntry
    {
        public string Name, File, Log;
    }

    /// <summary>The instance's master database: the catalogue of attached databases (table sysdatabases).</summary>
    sealed class Catalog
    {
        public readonly string Directory;
        public readonly string DataDirectory;
        public readonly string MasterFile;
        readonly object _lock = new object();

        public Catalog(string directory)
        {
            Directory = directory;
            DataDirectory = Path.Combine(directory, "DATA");
            System.IO.Directory.CreateDirectory(DataDirectory);
            MasterFile = Path.Combine(directory, "master.mdf");
            using var c = Open(MasterFile);
            Exec(c, "CREATE TABLE IF NOT EXISTS sysdatabases (dbid INTEGER PRIMARY KEY AUTOINCREMENT, name NVARCHAR(128) COLLATE NOCASE UNIQUE, filename NVARCHAR(260), logfile NVARCHAR(260), crdate DATETIME)");
            Exec(c, "CREATE VIEW IF NOT EXISTS databases AS SELECT name, dbid AS database_id, crdate AS create_date FROM sysdatabases");
            Exec(c, "CREATE VIEW IF NOT EXISTS master_files AS SELECT dbid AS database_id, name, filename AS physical_name, 'ROWS' AS type_desc, 0 AS type FROM sysdatabases UNION ALL SELECT dbid, name || '_log', logfile, 'LOG', 1 FROM sysdatabases WHERE logfile IS NOT NULL");
            // Only master is registered here, as dbid 1. SQL Server also lists tempdb, model and
            // msdb as dbids 2 to 4. Because of AUTOINCREMENT, the first database that Add inserts
            // gets dbid 2 here, where SQL Server would give a user database 5 or more.
            Exec(c, "INSERT OR IGNORE INTO sysdatabases (dbid, name, filename, crdate) VALUES (1, 'master', $f, datetime('now'))", ("$f", MasterFile));
        }

        public static SqliteConnection Open(string file)
        {
            var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false, DefaultTimeout = 60 }.ToString());
            c.Open();
            return c;
        }

        static void Exec(SqliteConnection c, string sql, params (string, object)[] args)
        {
            using var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            foreach (var (n, v) in args) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
            cmd.ExecuteNonQuery();
        }

        public DatabaseEntry Find(string name)
        {
            lock (_lock)
            {
                using var c = Open(MasterFile);
                using var cmd = c.CreateCommand();
                cmd.CommandText = "SELECT name, filename, logfile FROM sysdatabases WHERE name = $n COLLATE NOCASE";
                cmd.Parameters.AddWithValue("$n", name);
                using var r = cmd.ExecuteReader();
                if (!r.Read()) return null;
                return new DatabaseEntry { Name = r.GetString(0), File = r.GetString(1), Log = r.IsDBNull(2) ? null : r.GetString(2) };
            }
        }

        public DatabaseEntry FindByFile(string file)
        {
            lock (_lock)
            {
                using var c = Open(MasterFile);
                using var cmd = c.CreateCommand();
                cmd.CommandText = "SELECT name FROM sysdatabases WHERE filename = $f";
                cmd.Parameters.AddWithValue("$f", Path.GetFullPath(file));
                var name = cmd.ExecuteScalar() as string;
                return name == null ? null : Find(name);
            }
        }

        public void Add(string name, string file, string log)
        {
            lock (_lock)
            {
                using var c = Open(MasterFile);
                Exec(c, "INSERT INTO sysdatabases (name, filename, logfile, crdate) VALUES ($n, $f, $l, datetime('now'))",
                    ("$n", name), ("$f", Path.GetFullPath(file)), ("$l", log == null ? null : Path.GetFullPath(log)));
            }
        }

        public void Remove(string name)
        {
            lock (_lock)
            {
                using var c = Open(MasterFile);
                Exec(c, "DELETE FROM sysdatabases WHERE name = $n", ("$n", name));
            }
        }
    }
}
