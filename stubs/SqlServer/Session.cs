// SQL Server stand-in (not SQL Server): one client connection. Answers PRELOGIN (no encryption),
// LOGIN7 (any password), SQL batches, RPC requests (sp_executesql and procedures by name),
// transaction-manager requests and attention, and hands the SQL to the Executor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    sealed class Session : IDisposable
    {
        readonly Instance _instance;
        readonly TcpClient _client;
        readonly NetworkStream _stream;
        int _packetSize = 4096;
        string _loginDatabase = "master";
        public readonly Executor Executor;
        public readonly int Spid;

        public Session(Instance instance, TcpClient client, int spid)
        {
            Spid = spid;
            _instance = instance;
            _client = client;
            _stream = client.GetStream();
            Executor = new Executor(instance, this);
        }

        public void Run()
        {
            var reader = new PacketReader(_stream);
            try
            {
                while (reader.Read(out byte type, out byte status, out byte[] payload))
                {
                    var w = new TokenWriter();
                    if ((status & 0x18) != 0) Executor.Reset(_loginDatabase);
                    switch (type)
                    {
                        case PacketType.PreLogin: PreLogin(w); break;
                        // Only the database and user fields of LOGIN7 are read and the password is
                        // never checked, whereas SQL Server authenticates the login and fails it
                        // with error 18456.
                        case PacketType.Login7: if (!Login(payload, w)) { w.Send(_stream, _packetSize, Spid); return; } break;
                        case PacketType.SqlBatch: Batch(payload, w); break;
                        case PacketType.Rpc: Rpc(payload, w); break;
                        case PacketType.TransactionManager: TransactionManager(payload, w); break;
                        case PacketType.Attention: w.Done(0xFD, 0x20, 0, 0); break;
                        default:
                            w.Error(4014, 20, "Unsupported TDS packet type " + type, _instance.ServerName);
                            w.Done(0xFD, 0x02, 0, 0);
                            break;
                    }
                    w.Send(_stream, _packetSize, Spid);
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("Session " + Spid + " ended: " + e); }
            finally { Dispose(); }
        }

        void PreLogin(TokenWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator; data after the option table.
            var options = new (byte id, byte[] data)[]
            {
                (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
                (3, new byte[0]), (4, new byte[] { 0 })
            };
            int offset = options.Length * 5 + 1;
            foreach (var (id, data) in options)
            {
                w.U8(id); w.U8(offset >> 8); w.U8(offset); w.U8(data.Length >> 8); w.U8(data.Length);
                offset += data.Length;
            }
            w.U8(0xFF);
            foreach (var (_, data) in options) w.Bytes(data);
        }

        bool Login(byte[] payload, TokenWriter w)
        {
            var r = new PayloadReader(payload);
            string Field(int at)
            {
                r.Pos = at;
                int off = r.U16(), len = r.U16();
                r.Pos = off;
                return r.Ucs2(len);
            }
            r.Pos = 8;
            int requested = (int)r.U32();
            bool featureExt = (payload[27] & 0x10) != 0;
            string database = Field(68);
            string user = Field(40);
            if (!string.IsNullOrEmpty(database)) _loginDatabase = database;
            if (!Executor.Use(_loginDatabase, out string error))
            {
                w.Error(4060, 11, "Cannot open database \"" + _loginDatabase + "\" requested by the login. The login failed.", _instance.ServerName);
                w.Error(18456, 14, "Login failed for user '" + user + "'.", _instance.ServerName);
                w.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            w.EnvChange(1, Executor.Database, "master");
            w.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
            _packetSize = requested >= 512 && requested <= 32767 ? requested : 4096;
            w.EnvChange(4, _packetSize.ToString(CultureInfo.InvariantCulture), _packetSize.ToString(CultureInfo.InvariantCulture));
            // LOGINACK always names TDS 7.4 whatever version the client sent, where SQL Server
            // answers with the version both sides support.
            w.LoginAck(new byte[] { 0x74, 0, 0, 4 });
            // An empty FEATUREEXTACK acknowledges none of the client's requested features, unlike
            // SQL Server, which acknowledges those it supports.
            if (featureExt) w.U8(0xAE); if (featureExt) w.U8(0xFF);
            w.Done(0xFD, 0, 0, 0);
            return true;
        }

        void Batch(byte[] payload, TokenWriter w)
        {
            var r = new PayloadReader(payload);
            r.SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(payload, r.Pos, payload.Length - r.Pos);
            Executor.Run(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), w, _instance.ServerName, false);
        }

        void Rpc(byte[] payload, TokenWriter w)
        {
            var r = new PayloadReader(payload);
            r.SkipAllHeaders();
            string proc;
            int nameLength = r.U16();
            if (nameLength == 0xFFFF)
            {
                int id = r.U16();
                // Only ProcID 10 is mapped; the other well-known IDs, which SQL Server runs as
                // sp_cursor, sp_prepare, sp_execute and the like, only get a "proc#" name here.
                proc = id == 10 ? "sp_executesql" : "proc#" + id;
            }
            else proc = r.Ucs2(nameLength);
            r.U16(); // option flags
            var args = new List<KeyValuePair<string, object>>();
            while (!r.AtEnd)
            {
                string name = r.BVarChar();
                r.U8(); // status flags
                args.Add(new KeyValuePair<string, object>(name, ParameterReader.Read(r)));
            }
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
            {
                var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // The second argument, the parameter declaration string, is never read, so names
                // and types are not checked against it as SQL Server checks them.
                for (int i = 2; i < args.Count; i++) parameters[args[i].Key.TrimStart('@')] = args[i].Value;
                Executor.Run(Convert.ToString(args[0].Value), parameters, w, _instance.ServerName, true);
            }
            else Executor.RunProcedure(proc, args, w, _instance.ServerName);
        }

        void TransactionManager(byte[] payload, TokenWriter w)
        {
            var r = new PayloadReader(payload);
            r.SkipAllHeaders();
            // Only begin, commit and rollback are served, and the isolation level and transaction
            // name after the request type are ignored; SQL Server also serves DTC, promote and
            // save requests, which get error 3902 here.
            int request = r.U16();
            string error = null;
            switch (request)
            {
                case 5: // begin
                    error = Executor.Transaction("BEGIN");
                    if (error == null) w.EnvChangeBytes(8, BitConverter.GetBytes(Executor.TransactionId), new byte[0]);
                    break;
                case 7: // commit
                case 8: // rollback
                    long id = Executor.TransactionId;
                    error = Executor.Transaction(request == 7 ? "COMMIT" : "ROLLBACK");
                    if (error == null) w.EnvChangeBytes((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(id));
                    break;
                default:
                    error = "Unsupported transaction manager request " + request;
                    break;
            }
            if (error != null) w.Error(3902, 16, error, _instance.ServerName);
            w.Done(0xFD, error == null ? 0 : 2, 0, 0);
        }

        public void Dispose()
        {
            Executor.Dispose();
            _client.Dispose();
        }
    }

    /// <summary>Decodes one RPC parameter (TYPE_INFO and value) into a .NET value.</summary>
    static class ParameterReader
    {
        public static object Read(PayloadReader r)
        {
            byte type = r.U8();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: // INTN BITN FLTN MONEYN DATETIMN GUID
                {
                    r.U8();
                    int len = r.U8();
                    if (len == 0) return DBNull.Value;
                    var b = r.Bytes(len);
                    switch (type)
                    {
                        case 0x26: return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                        case 0x68: return b[0] != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E:
                            long money = len == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                            return money / 10000m;
                        case 0x6F:
                            if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                        default: return new Guid(b);
                    }
                }
                case 0x6A: case 0x6C: // DECIMALN NUMERICN
                {
                    r.U8(); r.U8(); int scale = r.U8();
                    int len = r.U8();
                    if (len == 0) return DBNull.Value;
                    bool positive = r.U8() == 1;
                    var mag = r.Bytes(len - 1);
                    var big = new System.Numerics.BigInteger(Concat(mag, new byte[] { 0 }));
                    decimal d = (decimal)big;
                    for (int i = 0; i < scale; i++) d /= 10;
                    return positive ? d : -d;
                }
                case 0x28: case 0x29: case 0x2A: case 0x2B: // DATE TIME DATETIME2 DATETIMEOFFSET
                {
                    int scale = type == 0x28 ? 0 : r.U8();
                    int len = r.U8();
                    if (len == 0) return DBNull.Value;
                    var b = r.Bytes(len);
                    int timeLen = type == 0x28 ? 0 : (type == 0x2B ? len - 5 : type == 0x29 ? len : len - 3);
                    long t = 0;
                    for (int i = timeLen - 1; i >= 0; i--) t = (t << 8) | b[i];
                    for (int i = scale; i < 7; i++) t *= 10;
                    if (type == 0x29) return new TimeSpan(t);
                    int days = b[timeLen] | (b[timeLen + 1] << 8) | (b[timeLen + 2] << 16);
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(t);
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // N/VARCHAR, N/CHAR, VARBINARY, BINARY
                {
                    int max = r.U16();
                    bool text = type != 0xA5 && type != 0xAD;
                    bool unicode = type == 0xE7 || type == 0xEF;
                    // The five collation bytes are skipped, so VARCHAR, CHAR and TEXT data is
                    // always decoded as Latin-1, whereas SQL Server uses the code page of the
                    // collation sent.
                    if (text) r.Skip(5);
                    byte[] data;
                    if (max == 0xFFFF)
                    {
                        ulong total = r.U64();
                        if (total == ulong.MaxValue) return DBNull.Value;
                        var ms = new MemoryStream();
                        for (uint chunk = r.U32(); chunk != 0; chunk = r.U32()) { var c = r.Bytes((int)chunk); ms.Write(c, 0, c.Length); }
                        data = ms.ToArray();
                    }
                    else
                    {
                        int len = r.U16();
                        if (len == 0xFFFF) return DBNull.Value;
                        data = r.Bytes(len);
                    }
                    if (!text) return data;
                    return unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
                case 0x63: case 0x23: case 0x22: // NTEXT TEXT IMAGE
                {
                    r.U32();
                    if (type != 0x22) r.Skip(5);
                    int len = (int)r.U32();
                    if (len == -1) return DBNull.Value;
                    var data = r.Bytes(len);
                    return type == 0x22 ? data : type == 0x63 ? Encoding.Unicode.GetString(data) : (object)Encoding.Latin1.GetString(data);
                }
                default:
                    // Types SQL Server accepts, such as XML, sql_variant or table-valued
                    // parameters, throw here, and Run's general catch then ends the connection.
                    throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
            }
        }

        static byte[] Concat(byte[] a, byte[] b) { var r = new byte[a.Length + b.Length]; a.CopyTo(r, 0); b.CopyTo(r, a.Length); return r; }
    }
}
