// SMO stand-in (not Microsoft's SQL Server Management Objects): the members of
// Microsoft.SqlServer.Management.Common that parts 014 and 005 call. A ServerConnection wraps a
// System.Data.SqlClient connection (handed in, or built from instance, login and password) and sends
// T-SQL batches through it, split at GO lines as SMO does.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        readonly SqlConnection _connection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            _connection = sqlConnection;
        }

        public ServerConnection(string serverInstance, string userName, string password)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = serverInstance, UserID = userName, Password = password, InitialCatalog = "master", PersistSecurityInfo = true };
            _connection = new SqlConnection(builder.ConnectionString);
        }

        public string ConnectionString
        {
            get { return _connection.ConnectionString; }
            set
            {
                if (IsOpen) throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                _connection.ConnectionString = value;
            }
        }

        public bool IsOpen => _connection.State == System.Data.ConnectionState.Open;

        public void Connect()
        {
            if (!IsOpen) _connection.Open();
        }

        public void Disconnect()
        {
            if (IsOpen) _connection.Close();
        }

        /// <summary>The open connection, connecting on first use as SMO does.</summary>
        internal SqlConnection SqlConnectionObject
        {
            get { Connect(); return _connection; }
        }

        internal static IEnumerable<string> Batches(string script)
        {
            foreach (var batch in Regex.Split(script, @"^\s*GO\s*(?:--.*)?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                if (batch.Trim().Length > 0) yield return batch;
        }

        /// <summary>Runs the script batch by batch; returns the rows the batches changed.</summary>
        public int ExecuteNonQuery(string sqlCommand)
        {
            int total = 0;
            foreach (var batch in Batches(sqlCommand))
                using (var command = new SqlCommand(batch, SqlConnectionObject) { CommandTimeout = 0 })
                    total += Math.Max(0, command.ExecuteNonQuery());
            return total;
        }

        internal SqlCommand Command(string sql, params object[] nameValues)
        {
            var command = new SqlCommand(sql, SqlConnectionObject) { CommandTimeout = 0 };
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs an action with the connection's database switched to the given one.</summary>
        internal T InDatabase<T>(string database, Func<T> action)
        {
            var connection = SqlConnectionObject;
            string previous = connection.Database;
            connection.ChangeDatabase(database);
            try { return action(); }
            finally { connection.ChangeDatabase(previous); }
        }
    }

    public class InvalidArgumentException : Exception
    {
        public InvalidArgumentException(string message) : base(message) { }
    }

    public class ServerMessageEventArgs : EventArgs
    {
    }

    public delegate void ServerMessageEventHandler(object sender, ServerMessageEventArgs e);
}
