// Stand-in for System.Data.Sql.SqlDataSourceEnumerator, whose GetDataSources Mono 6.8 leaves
// unimplemented (NotImplementedException). Not Microsoft's code: it asks the SQL Browser services for
// their instances (SQL Server Resolution Protocol: a CLNT_BCAST_EX request to UDP port 1434, answered
// by SVR_RESP replies) and returns them in the framework's table shape (ServerName, InstanceName,
// IsClustered, Version). The request goes to this machine's browser only: a stand-in sends nothing
// beyond the loopback address. 005_CustomerFiles compiles this
// file in its own namespace, where ManageDatabases' unqualified name finds it before the framework's.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CustomerFiles
{
    public sealed class SqlDataSourceEnumerator
    {
        private const int BrowserPort = 1434;
        private static readonly TimeSpan ReplyWait = TimeSpan.FromSeconds(2);

        private SqlDataSourceEnumerator()
        {
        }

        public static SqlDataSourceEnumerator Instance { get; } = new SqlDataSourceEnumerator();

        public DataTable GetDataSources()
        {
            var table = new DataTable("SqlDataSources") { Locale = CultureInfo.InvariantCulture };
            foreach (var column in new[] { "ServerName", "InstanceName", "IsClustered", "Version" })
                table.Columns.Add(column, typeof(string));
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var udp = new UdpClient(0))
            {
                try { udp.Send(new byte[] { 0x02 }, 1, new IPEndPoint(IPAddress.Loopback, BrowserPort)); }
                catch (SocketException) { }
                var deadline = DateTime.UtcNow + ReplyWait;
                for (var left = ReplyWait; left > TimeSpan.Zero; left = deadline - DateTime.UtcNow)
                {
                    byte[] reply;
                    try
                    {
                        udp.Client.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
                        IPEndPoint from = null;
                        reply = udp.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                    if (reply.Length < 3 || reply[0] != 0x05) continue;
                    int length = Math.Min(reply[1] | (reply[2] << 8), reply.Length - 3);
                    foreach (var instance in Encoding.ASCII.GetString(reply, 3, length).Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        var parts = instance.Split(';');
                        for (int i = 0; i + 1 < parts.Length; i += 2) fields[parts[i]] = parts[i + 1];
                        string server, name, clustered, version;
                        fields.TryGetValue("ServerName", out server);
                        fields.TryGetValue("InstanceName", out name);
                        fields.TryGetValue("IsClustered", out clustered);
                        fields.TryGetValue("Version", out version);
                        if (string.IsNullOrEmpty(server) || !seen.Add(server + "\\" + name)) continue;
                        table.Rows.Add(server, name, clustered, version);
                    }
                }
            }
            return table;
        }
    }
}
