// SQL Server stand-in (not SQL Server): runs one session's statements. Database statements
// (CREATE/ALTER/DROP DATABASE, sp_attach_db, sp_detach_db, USE, BACKUP, RESTORE) act on the catalogue and
// the .mdf files; the rest goes to SQLite through the Translator, and comes back as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    static class ValueConvert
    {
        public static Guid ToGuid(object v) => v is Guid g ? g : v is byte[] b && b.Length == 16 ? new Guid(b) : Guid.Parse(Convert.ToString(v, CultureInfo.InvariantCulture));
        public static DateTime ToDateTime(object v) => v is DateTime d ? d : v is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : DateTime.FromOADate(Convert.ToDouble(v) - 2415018.5);

        public static object ToSqlite(object v) => v switch
        {
            null => DBNull.Value,
            Guid g => g.ToString("D").ToUpperInvariant(),
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            bool b => b ? 1L : 0L,
            decimal m => (double)m,
            float f => (double)f,
            byte or short or int or ushort or uint => Convert.ToInt64(v),
            TimeSpan ts => ts.ToString(),
            _ => v
        };
    }

    /// <summary>Collects a request's reply: result sets, counts, errors, and the DONE tokens between them.</summary>
    sealed class Output
    {
        public readonly TokenWriter W;
        readonly bool _rpc;
        (int status, int cmd, long count)? _pending;
        public bool Failed;
        public Output(TokenWriter w, bool rpc) { W = w; _rpc = rpc; }

        void FlushPending()
        {
            if (_pending == null) return;
            var p = _pending.Value;
            W.Done(_rpc ? (byte)0xFF : (byte)0xFD, p.status | 0x01, p.cmd, p.count);
            _pending = null;
        }

        public void Rows(List<Column> columns, List<object[]> rows)
        {
            // Written aside first, so a value that does not convert leaves no half result behind.
            var result = new TokenWriter();
            result.ColMetaData(columns);
            foreach (var r in rows) result.Row(columns, r);
            FlushPending();
            W.Append(result);
            _pending = (0x10, 0xC1, rows.Count);
        }

        public void Count(int cmd, long count) { FlushPending(); _pending = cmd != 0 ? (0x10, cmd, Math.Max(0, count)) : (0, 0, 0); }

        public void Error(int number, string message, string server)
        {
            FlushPending();
            W.Error(number, 16, message, server);
            _pending = (0x02, 0, 0);
            Failed = true;
        }

        public void Finish()
        {
            if (_rpc)
            {
                FlushPending();
                W.U8(0x79); W.U32(Failed ? 1u : 0u);
                W.Done(0xFE, Failed ? 0x02 : 0, 0, 0);
                return;
            }
            var p = _pending ?? (0, 0, 0);
            W.Done(0xFD, p.status, p.cmd, p.count);
            _pending = null;
        }
    }

    sealed class Executor : IDisposable
    {
        static long _transactions;
        readonly Catalog _catalog;
        readonly Instance _instance;
        readonly Session _session;
        SqliteConnection _conn;
        public string Database { get; private set; }
        public long TransactionId { get; private set; }
        Output _out;

        public Executor(Instance instance, Session session) { _instance = instance; _catalog = instance.Catalog; _session = session; }

        bool InMaster => string.Equals(Database, "master", StringComparison.OrdinalIgnoreCase);

        public bool Use(string name, out string error)
        {
            error = null;
            var entry = _catalog.Find(name);
            if (entry == null) { error = "Database '" + name + "' does not exist. Make sure that the name is entered correctly."; return false; }
            if (!File.Exists(entry.File)) { error = "Unable to open the physical file \"" + entry.File + "\"."; return false; }
            _conn?.Dispose();
            TransactionId = 0;
            _conn = Catalog.Open(entry.File);
            Database = entry.Name;
            using (var pragma = _conn.CreateCommand())
            {
                // A stand-in keeps no durability promise: no disk flush after each statement. Foreign
                // keys (and their ON DELETE CASCADE) hold, as in SQL Server.
                pragma.CommandText = "PRAGMA synchronous = OFF; PRAGMA foreign_keys = ON";
                pragma.ExecuteNonQuery();
            }
            if (!InMaster)
            {
                using var cmd = _conn.CreateCommand();
                cmd.CommandText = "ATTACH DATABASE $m AS master";
                cmd.Parameters.AddWithValue("$m", _catalog.MasterFile);
                cmd.ExecuteNonQuery();
            }
            RegisterFunctions(_conn);
            return true;
        }

        void RegisterFunctions(SqliteConnection c)
        {
            c.CreateFunction("newid", () => Guid.NewGuid().ToString("D").ToUpperInvariant());
            c.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            c.CreateFunction("getutcdate", () => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            c.CreateFunction("len", (object a) => a == null || a is DBNull ? (object)DBNull.Value : (long)Convert.ToString(a, CultureInfo.InvariantCulture).TrimEnd().Length);
            c.CreateFunction("db_name", () => Database);
            c.CreateFunction("db_id", (string n) => _catalog.Find(n ?? Database) == null ? (object)DBNull.Value : DbId(n ?? Database));
            c.CreateFunction("db_id", () => DbId(Database));
            c.CreateFunction("spid", () => (long)_session.Spid);
            // ProductVersion and Edition come back as fixed strings here rather than from a
            // running server, and only the listed properties are known. Any other name gives NULL.
            c.CreateFunction("serverproperty", (string n) => (n ?? "").ToLowerInvariant() switch
            {
                "instancedefaultdatapath" or "instancedefaultlogpath" => _catalog.DataDirectory + Path.DirectorySeparatorChar,
                "productversion" => "11.0.2100.60", "machinename" => Environment.MachineName, "instancename" => _instance.Name,
                "servername" => _instance.ServerName, "edition" => "Stand-in", _ => (object)DBNull.Value
            });
        }

        object DbId(string name)
        {
            using var c = Catalog.Open(_catalog.MasterFile);
            using var cmd = c.CreateCommand();
            cmd.CommandText = "SELECT dbid FROM sysdatabases WHERE name = $n";
            cmd.Parameters.AddWithValue("$n", name);
            return cmd.ExecuteScalar() ?? DBNull.Value;
        }

        public void Reset(string loginDatabase)
        {
            if (TransactionId != 0) Transaction("ROLLBACK");
            if (!string.Equals(Database, loginDatabase, StringComparison.OrdinalIgnoreCase)) Use(loginDatabase, out _);
        }

        public string Transaction(string verb)
        {
            try
            {
                // A BEGIN inside an open transaction does nothing here, so the first COMMIT or
                // ROLLBACK ends the whole transaction. SQL Server instead raises @@TRANCOUNT on
                // each BEGIN, and only the outermost COMMIT commits.
                if (verb == "BEGIN" && TransactionId != 0) return null;
                if (verb != "BEGIN" && TransactionId == 0) return "The " + verb + " TRANSACTION request has no corresponding BEGIN TRANSACTION.";
                using var cmd = _conn.CreateCommand();
                cmd.CommandText = verb;
                cmd.ExecuteNonQuery();
                TransactionId = verb == "BEGIN" ? Interlocked.Increment(ref _transactions) : 0;
                return null;
            }
            catch (SqliteException e) { return e.Message; }
        }

        public void Run(string sql, Dictionary<string, object> parameters, TokenWriter w, string server, bool rpc)
        {
            _out = new Output(w, rpc);
            try
            {
                foreach (var statement in Translator.Split(Translator.Lex(sql)))
                    Execute(statement, parameters);
            }
            catch (SqlError e) { _out.Error(e.Number, e.Message, server); }
            catch (SqliteException e) { var (n, m) = Map(e); _out.Error(n, m, server); }
            catch (Exception e) { _out.Error(50000, e.GetType().Name + ": " + e.Message, server); }
            _out.Finish();
        }

        public void RunProcedure(string proc, List<KeyValuePair<string, object>> args, TokenWriter w, string server)
        {
            _out = new Output(w, true);
            try { Procedure(proc, args); }
            catch (SqlError e) { _out.Error(e.Number, e.Message, server); }
            catch (SqliteException e) { var (n, m) = Map(e); _out.Error(n, m, server); }
            catch (Exception e) { _out.Error(50000, e.GetType().Name + ": " + e.Message, server); }
            _out.Finish();
        }

        static (int, string) Map(SqliteException e)
        {
            string m = e.Message;
            int colon = m.IndexOf(": '", StringComparison.Ordinal);
            string detail = colon >= 0 ? m.Substring(colon + 3).TrimEnd('.', '\'') : m;
            if (detail.StartsWith("no such table: ")) return (208, "Invalid object name '" + detail.Substring(15).Replace("master.", "") + "'.");
            if (detail.StartsWith("no such column: ")) return (207, "Invalid column name '" + detail.Substring(16) + "'.");
            if (detail.StartsWith("UNIQUE constraint failed")) return (2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key (" + detail + ").");
            if (detail.StartsWith("NOT NULL constraint failed: ")) return (515, "Cannot insert the value NULL into column '" + detail.Substring(28) + "'; column does not allow nulls.");
            if (detail.StartsWith("FOREIGN KEY")) return (547, "The statement conflicted with a FOREIGN KEY constraint.");
            if (detail.Contains("syntax error")) return (102, "Incorrect syntax: " + detail);
            if (detail.Contains("already exists")) return (2714, "There is already an object named " + detail);
            return (50000, detail);
        }

        void Execute(List<Tok> t, Dictionary<string, object> p)
        {
            var words = t.Where(x => x.Kind != K.Space).Take(3).Select(x => x.Kind == K.Word ? x.Text.ToUpperInvariant() : x.Text).ToArray();
            string w0 = words[0], w1 = words.Length > 1 ? words[1] : "";
            switch (w0)
            {
                case "USE":
                {
                    string name = Sig(t, 1).Name;
                    string old = Database;
                    if (!Use(name, out string error)) throw new SqlError(911, error);
                    _out.W.EnvChange(1, Database, old);
                    _out.Count(0, 0);
                    return;
                }
                case "DBCC": Dbcc(t, w1); return;
                case "KILL": Kill(Sig(t, 1).Text); return;
                // These statements are accepted and do nothing here: DECLARE creates no variable,
                // PRINT sends no message, and GRANT, DENY and REVOKE change no permission. SQL
                // Server carries each of them out.
                case "SET": case "DECLARE": case "PRINT": case "CHECKPOINT": case "GRANT": case "DENY": case "REVOKE":
                    _out.Count(0, 0);
                    return;
                case "BEGIN" when w1 == "TRAN" || w1 == "TRANSACTION" || w1 == "":
                case "COMMIT": case "ROLLBACK":
                {
                    var error = Transaction(w0 == "BEGIN" ? "BEGIN" : w0);
                    if (error != null) throw new SqlError(3902, error);
                    _out.Count(0, 0);
                    return;
                }
                case "BEGIN":
                {
                    int end = t.FindLastIndex(x => x.Is("END"));
                    foreach (var s in Translator.Split(t.GetRange(1, end - 1))) Execute(s, p);
                    return;
                }
                case "IF": If(t, p); return;
                case "EXEC": case "EXECUTE": Exec(t, p); return;
                case "TRUNCATE":
                    Sql(Translator.Lex("DELETE FROM " + Translator.Emit(t.Skip(t.FindIndex(x => x.Is("TABLE")) + 1))), p, 0xC4);
                    return;
                case "BACKUP": Backup(t, p); return;
                case "RESTORE": Restore(t, p); return;
            }
            if (w1 == "DATABASE")
            {
                if (w0 == "CREATE") { CreateDatabase(t); return; }
                if (w0 == "DROP") { DropDatabase(t); return; }
                // ALTER DATABASE only checks here that the database exists; its options are
                // ignored and nothing changes. SQL Server applies them.
                if (w0 == "ALTER")
                {
                    string name = Sig(t, 2).Name;
                    if (_catalog.Find(name) == null) throw new SqlError(5011, "User does not have permission to alter database '" + name + "', the database does not exist, or the database is not in a state that allows access checks.");
                    _out.Count(0, 0);
                    return;
                }
            }
            if (w0 == "CREATE" && w1 == "TABLE") { Sql(Translator.CreateTable(t), p, 0); return; }
            // Procedures, functions and triggers cannot be created here at all and fail with error
            // 50000. SQL Server stores them and can run them later.
            if (w0 == "CREATE" && (w1 == "PROCEDURE" || w1 == "PROC" || w1 == "FUNCTION" || w1 == "TRIGGER")) throw new SqlError(50000, "The stand-in does not run " + w1);
            if (w0 == "ALTER" && w1 == "VIEW")
            {
                int asAt = t.FindIndex(x => x.Is("AS"));
                var view = t.Take(asAt).Last(x => x.Kind == K.Word || x.Kind == K.Ident);
                Sql(Translator.Lex("DROP VIEW IF EXISTS " + view.Text), p, 0);
                var create = new List<Tok>(t);
                create[t.FindIndex(x => x.Is("ALTER"))] = new Tok(K.Word, "CREATE");
                Sql(create, p, 0);
                return;
            }
            if (w0 == "ALTER" && w1 == "TABLE") { AlterTable(t, p); return; }
            int cmd = w0 == "SELECT" ? 0xC1 : w0 == "INSERT" ? 0xC3 : w0 == "DELETE" ? 0xC4 : w0 == "UPDATE" ? 0xC5 : 0;
            Sql(t, p, cmd);
        }

        static Tok Sig(List<Tok> t, int n)
        {
            foreach (var x in t) if (x.Kind != K.Space && n-- == 0) return x;
            return new Tok(K.Word, "");
        }

        void Sql(List<Tok> t, Dictionary<string, object> p, int cmd)
        {
            var names = new HashSet<string>();
            string processes = null;
            if (t.Any(x => x.Is("sysprocesses") || x.Is("dm_exec_sessions")))
                processes = "(SELECT column1 AS spid, column1 AS session_id, column2 AS dbid, column2 AS database_id FROM (VALUES " +
                    string.Join(", ", _instance.Sessions().Select(s => "(" + s.Spid + ", " + (DbId(s.Executor.Database ?? "master") is long id ? id : 0) + ")")) + "))";
            string text = Translator.Translate(t, InMaster, names, processes);
            using var c = _conn.CreateCommand();
            c.CommandText = text;
            c.CommandTimeout = 600;
            foreach (var n in names)
            {
                if (!p.TryGetValue(n, out var v)) throw new SqlError(137, "Must declare the scalar variable \"@" + n + "\".");
                c.Parameters.AddWithValue("@" + n, ValueConvert.ToSqlite(v));
            }
            using var r = c.ExecuteReader();
            if (r.FieldCount == 0) { _out.Count(cmd, r.RecordsAffected); return; }
            var rows = new List<object[]>();
            string[] types = new string[r.FieldCount];
            while (r.Read())
            {
                if (rows.Count == 0) for (int i = 0; i < types.Length; i++) types[i] = r.GetDataTypeName(i);
                var row = new object[r.FieldCount];
                r.GetValues(row);
                rows.Add(row);
            }
            if (rows.Count == 0) for (int i = 0; i < types.Length; i++) { try { types[i] = r.GetDataTypeName(i); } catch (Exception) { types[i] = "BLOB"; } }
            var columns = new List<Column>();
            // An expression without an alias has no column name, as in SQL Server.
            for (int i = 0; i < types.Length; i++) columns.Add(Describe(r.GetName(i).Contains('(') ? "" : r.GetName(i), types[i], rows, i));
            for (int i = 0; i < columns.Count; i++)
                if (columns[i].Type == WireType.Guid || columns[i].Type == WireType.DateTimeN)
                    foreach (var row in rows)
                        if (!(row[i] is DBNull) && row[i] is string s && s.Length == 0) row[i] = DBNull.Value;
            _out.Rows(columns, rows);
        }

        static Column Describe(string name, string decl, List<object[]> rows, int i)
        {
            var c = new Column { Name = name };
            string d = decl.ToLowerInvariant();
            var values = rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList();
            bool storage = decl == "INTEGER" || decl == "REAL" || decl == "TEXT" || decl == "BLOB";
            if (storage)
            {
                var first = values.FirstOrDefault();
                d = first is long ? "int" : first is double ? "float" : first is byte[] ? "varbinary" : first is string ? "nvarchar" : decl == "BLOB" ? "int" : d;
            }
            if (d.Contains("uniqueidentifier")) { c.Type = WireType.Guid; c.Size = 16; }
            else if (d == "bit") { c.Type = WireType.BitN; c.Size = 1; }
            else if (d == "tinyint") { c.Type = WireType.IntN; c.Size = 1; }
            else if (d == "smallint") { c.Type = WireType.IntN; c.Size = 2; }
            else if (d == "bigint") { c.Type = WireType.IntN; c.Size = 8; }
            else if (d == "int" || d == "integer")
            {
                c.Type = WireType.IntN;
                c.Size = values.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue || !(v is long)) ? 4 : 8;
            }
            else if (d == "float" || d == "double" || d == "real") { c.Type = WireType.FltN; c.Size = 8; }
            else if (d == "decimal" || d == "numeric" || d == "money" || d == "smallmoney")
            {
                c.Type = WireType.DecimalN;
                int scale = d.Contains("money") ? 4 : 0;
                foreach (var v in values)
                {
                    try { scale = Math.Max(scale, (decimal.GetBits(Convert.ToDecimal(v))[3] >> 16) & 0xFF); } catch (Exception) { }
                }
                // The scale reported for a decimal column never exceeds 10 here, where SQL Server
                // allows up to 38. Values with more decimal places come back declared with scale
                // 10.
                c.Scale = (byte)Math.Min(scale, 10);
            }
            else if (d.Contains("date") || d.Contains("time") && d != "timestamp") { c.Type = WireType.DateTimeN; c.Size = 8; }
            else if (d.Contains("binary") || d == "image" || d == "blob" || d == "timestamp" || d == "rowversion") c.Type = WireType.VarBinary;
            else c.Type = WireType.NVarChar;
            if (c.Type == WireType.NVarChar) c.Plp = values.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000);
            if (c.Type == WireType.VarBinary) c.Plp = values.Any(v => !(v is byte[] b) || b.Length > 8000);
            if (c.Type == WireType.VarBinary) for (int r = 0; r < rows.Count; r++) if (rows[r][i] is string s) rows[r][i] = Encoding.UTF8.GetBytes(s);
            return c;
        }

        void If(List<Tok> t, Dictionary<string, object> p)
        {
            string[] starts = { "BEGIN", "CREATE", "DROP", "ALTER", "INSERT", "UPDATE", "DELETE", "EXEC", "EXECUTE", "PRINT", "SET", "USE", "RETURN", "TRUNCATE", "SELECT", "DECLARE", "RAISERROR" };
            int depth = 0, body = -1;
            for (int i = 1; i < t.Count && body < 0; i++)
            {
                if (t[i].IsPunct("(")) depth++;
                else if (t[i].IsPunct(")")) depth--;
                else if (depth == 0 && t[i].Kind == K.Word && starts.Any(t[i].Is)) body = i;
            }
            if (body < 0) throw new SqlError(102, "Incorrect syntax near the end of the IF statement.");
            var cond = Translator.Lex("SELECT CASE WHEN ");
            cond.AddRange(t.GetRange(1, body - 1));
            cond.AddRange(Translator.Lex(" THEN 1 ELSE 0 END"));
            var names = new HashSet<string>();
            bool yes;
            using (var c = _conn.CreateCommand())
            {
                c.CommandText = Translator.Translate(cond, InMaster, names);
                foreach (var n in names) c.Parameters.AddWithValue("@" + n, p.TryGetValue(n, out var v) ? ValueConvert.ToSqlite(v) : DBNull.Value);
                yes = Convert.ToInt64(c.ExecuteScalar()) == 1;
            }
            // The body runs up to a matching ELSE at depth 0 outside BEGIN..END.
            int blocks = 0, elseAt = -1;
            depth = 0;
            for (int i = body; i < t.Count && elseAt < 0; i++)
            {
                if (t[i].IsPunct("(")) depth++;
                else if (t[i].IsPunct(")")) depth--;
                else if (t[i].Is("BEGIN") || t[i].Is("CASE")) blocks++;
                else if (t[i].Is("END")) blocks--;
                else if (t[i].Is("ELSE") && depth == 0 && blocks == 0) elseAt = i;
            }
            var part = yes ? t.GetRange(body, (elseAt < 0 ? t.Count : elseAt) - body) : elseAt < 0 ? new List<Tok>() : t.GetRange(elseAt + 1, t.Count - elseAt - 1);
            part = Translator.Trim(part);
            if (part.Count == 0) { _out.Count(0, 0); return; }
            if (part[0].Is("BEGIN") && part[part.Count - 1].Is("END") && !Sig(part, 1).Is("TRAN") && !Sig(part, 1).Is("TRANSACTION"))
                foreach (var s in Translator.Split(part.GetRange(1, part.Count - 2))) Execute(s, p);
            else Execute(part, p);
        }

        void AlterTable(List<Tok> t, Dictionary<string, object> p)
        {
            var sig = t.Where(x => x.Kind != K.Space).ToList();
            int i = 2;
            string table = sig[i].Text;
            if (i + 2 < sig.Count && sig[i + 1].IsPunct(".")) { table = sig[i + 2].Text; i += 2; }
            i++;
            using (var exists = _conn.CreateCommand())
            {
                exists.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = $t COLLATE NOCASE";
                exists.Parameters.AddWithValue("$t", sig[i - 1].Name);
                if (Convert.ToInt64(exists.ExecuteScalar()) == 0)
                    throw new SqlError(4902, "Cannot find the object \"" + sig[i - 1].Name + "\" because it does not exist or you do not have permissions.");
            }
            if (i < sig.Count && sig[i].Is("WITH")) i += 2;
            if (i >= sig.Count) { _out.Count(0, 0); return; }
            var action = sig[i];
            if (action.Is("ADD"))
            {
                var next = sig[i + 1];
                // Adding a constraint, key, default or index is accepted here without changing the
                // table. SQL Server adds it and checks the rows already in the table.
                if (new[] { "CONSTRAINT", "PRIMARY", "FOREIGN", "UNIQUE", "CHECK", "DEFAULT", "INDEX" }.Any(next.Is)) { _out.Count(0, 0); return; }
                int addAt = t.IndexOf(action);
                foreach (var item in Translator.SplitItems(t.GetRange(addAt + 1, t.Count - addAt - 1)))
                {
                    var col = Translator.ColumnDef(item);
                    if (!col.Any(x => x.Is("DEFAULT")))
                    {
                        int nn = col.FindIndex(x => x.Is("NOT"));
                        // When NOT NULL comes without a DEFAULT, it is dropped here, so the new
                        // column accepts NULL. SQL Server enforces NOT NULL, and refuses such a
                        // column on a table that already holds rows.
                        if (nn >= 0 && Translator.NextSig(col, nn + 1) < col.Count && col[Translator.NextSig(col, nn + 1)].Is("NULL")) col.RemoveRange(nn, Translator.NextSig(col, nn + 1) - nn + 1);
                    }
                    var stmt = Translator.Lex("ALTER TABLE " + table + " ADD COLUMN ");
                    stmt.AddRange(col);
                    Sql(stmt, p, 0);
                }
                return;
            }
            if (action.Is("DROP") && i + 1 < sig.Count && sig[i + 1].Is("COLUMN")) { Sql(t, p, 0); return; }
            if (action.Is("ALTER") && i + 3 < sig.Count && sig[i + 1].Is("COLUMN")) { AlterColumn(sig[i - 1].Name, sig[i + 2].Name, TypeAt(t, t.IndexOf(sig[i + 3]))); return; }
            // DROP CONSTRAINT, CHECK/NOCHECK CONSTRAINT, and ALTER COLUMN's NULL/NOT NULL: SQLite's constraints stay as created.
            _out.Count(0, 0);
        }

        /// <summary>The tokens of the type that starts at t[at], with its (length) if it has one.</summary>
        static List<Tok> TypeAt(List<Tok> t, int at)
        {
            int open = Translator.NextSig(t, at + 1);
            return t.GetRange(at, open < t.Count && t[open].IsPunct("(") ? Translator.Matching(t, open) + 1 - at : 1);
        }

        /// <summary>ALTER COLUMN: the column's declared type in the table's stored CREATE TABLE becomes the new one (the
        /// way SQLite documents for schema changes that leave the stored rows as they are); the rows keep their values.</summary>
        void AlterColumn(string table, string column, List<Tok> type)
        {
            using var c = _conn.CreateCommand();
            c.CommandText = "SELECT sql FROM main.sqlite_master WHERE type = 'table' AND name = $t COLLATE NOCASE; PRAGMA main.schema_version";
            c.Parameters.AddWithValue("$t", table);
            string sql;
            long version;
            using (var r = c.ExecuteReader()) { r.Read(); sql = r.GetString(0); r.NextResult(); r.Read(); version = r.GetInt64(0); }
            var t = Translator.Lex(sql);
            int open = t.FindIndex(x => x.IsPunct("("));
            var item = Translator.SplitItems(t.GetRange(open + 1, Translator.Matching(t, open) - open - 1))
                .FirstOrDefault(x => x.Count > 0 && string.Equals(x[0].Name, column, StringComparison.OrdinalIgnoreCase));
            if (item == null) throw new SqlError(4924, "ALTER TABLE ALTER COLUMN failed because column '" + column + "' does not exist in table '" + table + "'.");
            var old = TypeAt(t, t.IndexOf(item[Translator.NextSig(item, 1)]));
            int at = t.IndexOf(old[0]);
            c.Parameters.AddWithValue("$sql", Translator.Emit(t.Take(at)) + Translator.Translate(type, InMaster, new HashSet<string>()) + Translator.Emit(t.Skip(at + old.Count)));
            c.CommandText = "PRAGMA writable_schema = ON; UPDATE main.sqlite_master SET sql = $sql WHERE type = 'table' AND name = $t COLLATE NOCASE; " +
                "PRAGMA main.schema_version = " + (version + 1) + "; PRAGMA writable_schema = OFF";
            c.ExecuteNonQuery();
            _out.Count(0, 0);
        }

        static List<string> FileNames(List<Tok> t, out List<string> logs)
        {
            var data = new List<string>();
            logs = new List<string>();
            bool log = false;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("LOG")) log = true;
                if (t[i].Is("FILENAME"))
                {
                    int v = Translator.NextSig(t, Translator.NextSig(t, i + 1) + 1);
                    if (v < t.Count && t[v].Kind == K.Str) (log ? logs : data).Add(Path.GetFullPath(t[v].Name));
                }
            }
            return data;
        }

        void CreateDatabase(List<Tok> t)
        {
            string name = Sig(t, 2).Name;
            var data = FileNames(t, out var logs);
            bool attach = t.Any(x => x.Is("ATTACH") || x.Is("ATTACH_REBUILD_LOG"));
            string file = data.FirstOrDefault() ?? Path.Combine(_catalog.DataDirectory, name + ".mdf");
            string log = logs.FirstOrDefault();
            if (attach) Attach(name, file, log);
            else
            {
                if (_catalog.Find(name) != null) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                if (File.Exists(file)) throw new SqlError(5170, "Cannot create file '" + file + "' because it already exists. Change the file path or the file name, and retry the operation.");
                log ??= Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_log.ldf");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var c = Catalog.Open(file)) { using var cmd = c.CreateCommand(); cmd.CommandText = "PRAGMA user_version = 1"; cmd.ExecuteNonQuery(); }
                // The log file is only an empty placeholder here and the data file is a SQLite
                // database. SQL Server writes a real transaction log and its own .mdf format.
                File.WriteAllBytes(log, new byte[0]);
                _catalog.Add(name, file, log);
            }
            _out.Count(0, 0);
        }

        void Attach(string name, string file, string log)
        {
            if (_catalog.Find(name) != null) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            if (!File.Exists(file)) throw new SqlError(5120, "Unable to open the physical file \"" + file + "\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
            var other = _catalog.FindByFile(file);
            if (other != null) throw new SqlError(5120, "Unable to open the physical file \"" + file + "\". The file is in use by database '" + other.Name + "'.");
            // Only SQLite files can be attached here. A real SQL Server .mdf fails this header
            // check with error 5172.
            if (!IsSqliteFile(file)) throw new SqlError(5172, "The header for file '" + file + "' is not a valid database file header.");
            log ??= Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_log.ldf");
            if (!File.Exists(log)) File.WriteAllBytes(log, new byte[0]);
            _catalog.Add(name, file, log);
        }

        static bool IsSqliteFile(string file)
        {
            var header = new byte[16];
            using (var f = File.OpenRead(file)) if (f.Read(header, 0, 16) < 16) return false;
            return Encoding.ASCII.GetString(header, 0, 15) == "SQLite format 3";
        }

        void Detach(string name)
        {
            var entry = _catalog.Find(name);
            if (entry == null || name.Equals("master", StringComparison.OrdinalIgnoreCase))
                throw new SqlError(15010, "The database '" + name + "' does not exist. Supply a valid database name. To see available databases, use sys.databases.");
            if (entry.Name.Equals(Database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3703, "Cannot detach the database '" + name + "' because it is currently in use.");
            _catalog.Remove(entry.Name);
        }

        void DropDatabase(List<Tok> t)
        {
            var sig = t.Where(x => x.Kind != K.Space).Skip(2).ToList();
            bool ifExists = sig.Count > 1 && sig[0].Is("IF") && sig[1].Is("EXISTS");
            foreach (var tok in sig.Skip(ifExists ? 2 : 0).Where(x => !x.IsPunct(",")))
            {
                var entry = _catalog.Find(tok.Name);
                if (entry == null)
                {
                    if (ifExists) continue;
                    throw new SqlError(3701, "Cannot drop the database '" + tok.Name + "', because it does not exist or you do not have permission.");
                }
                // Only this session's own current database counts as in use here, so a database
                // that another session is using can still be dropped. The checks in Detach and
                // Restore work the same way. SQL Server refuses in any of these cases while any
                // connection uses the database.
                if (entry.Name.Equals(Database, StringComparison.OrdinalIgnoreCase) || entry.Name.Equals("master", StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(3702, "Cannot drop database \"" + entry.Name + "\" because it is currently in use.");
                _catalog.Remove(entry.Name);
                foreach (var f in new[] { entry.File, entry.File + "-journal", entry.File + "-wal", entry.File + "-shm", entry.Log })
                    if (f != null && File.Exists(f)) File.Delete(f);
            }
            _out.Count(0, 0);
        }

        void Exec(List<Tok> t, Dictionary<string, object> p)
        {
            var sig = t.Where(x => x.Kind != K.Space).ToList();
            int i = 1;
            if (sig.Count > 3 && sig[1].Kind == K.Param && sig[2].IsPunct("=")) i = 3;
            var name = new StringBuilder(sig[i].Name);
            while (i + 2 < sig.Count && sig[i + 1].IsPunct(".")) { i += 2; name.Append('.').Append(sig[i].Name); }
            int argsAt = t.IndexOf(sig[i]) + 1;
            var args = new List<KeyValuePair<string, object>>();
            foreach (var item in Translator.SplitItems(t.GetRange(argsAt, t.Count - argsAt)))
            {
                var s = item.Where(x => x.Kind != K.Space).ToList();
                if (s.Count == 0) continue;
                string key = null;
                if (s.Count >= 3 && s[0].Kind == K.Param && s[1].IsPunct("=")) { key = s[0].Text; s = s.Skip(2).ToList(); }
                var v = s[0];
                object value = v.Kind == K.Str ? v.Name : v.Kind == K.Num ? double.Parse(v.Text, CultureInfo.InvariantCulture)
                    : v.Kind == K.Param ? (p.TryGetValue(v.Text.Substring(1), out var pv) ? pv : null) : v.Is("NULL") ? null : (object)v.Name;
                args.Add(new KeyValuePair<string, object>(key ?? "", value));
            }
            Procedure(name.ToString(), args);
        }

        void Procedure(string proc, List<KeyValuePair<string, object>> args)
        {
            string name = proc.Split('.').Last().Trim('[', ']').ToLowerInvariant();
            string Arg(int index, string key)
            {
                var named = args.FirstOrDefault(a => a.Key.TrimStart('@').Equals(key, StringComparison.OrdinalIgnoreCase));
                object v = named.Key != null ? named.Value : index < args.Count && string.IsNullOrEmpty(args[index].Key) ? args[index].Value : null;
                return v == null || v is DBNull ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            switch (name)
            {
                case "sp_attach_db":
                    Attach(Arg(0, "dbname"), Path.GetFullPath(Arg(1, "filename1")), Arg(2, "filename2") is string l ? Path.GetFullPath(l) : null);
                    break;
                case "sp_attach_single_file_db":
                    Attach(Arg(0, "dbname"), Path.GetFullPath(Arg(1, "physname")), null);
                    break;
                case "sp_detach_db":
                    Detach(Arg(0, "dbname"));
                    break;
                case "sp_executesql":
                {
                    var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (var a in args.Skip(2)) parameters[a.Key.TrimStart('@')] = a.Value;
                    foreach (var s in Translator.Split(Translator.Lex(Arg(0, "stmt")))) Execute(s, parameters);
                    return;
                }
                default:
                    throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
            }
            _out.Count(0, 0);
        }

        static string Value(Tok v, Dictionary<string, object> p) =>
            v.Kind == K.Param && p.TryGetValue(v.Text.Substring(1), out var pv) ? Convert.ToString(pv, CultureInfo.InvariantCulture) : v.Kind == K.Str ? v.Name : null;

        static string DiskOf(List<Tok> t, Dictionary<string, object> p)
        {
            int d = t.FindIndex(x => x.Is("DISK"));
            int v = d < 0 ? -1 : Translator.NextSig(t, Translator.NextSig(t, d + 1) + 1);
            string disk = v < 0 || v >= t.Count ? null : Value(t[v], p);
            if (disk == null) throw new SqlError(102, "Incorrect syntax: DISK = 'file' expected.");
            return Path.GetFullPath(disk);
        }

        void Dbcc(List<Tok> t, string command)
        {
            if (command == "SHRINKDATABASE" || command == "SHRINKFILE")
            {
                var arg = t.SkipWhile(x => !x.IsPunct("(")).Skip(1).FirstOrDefault(x => x.Kind != K.Space);
                var entry = arg == null || arg.Kind == K.Num ? _catalog.Find(Database) : _catalog.Find(arg.Name);
                if (entry == null) throw new SqlError(2520, "Could not find database '" + arg?.Name + "'.");
                using var c = Catalog.Open(entry.File);
                using var cmd = c.CreateCommand();
                // Shrinking here runs VACUUM on the whole file, ignoring any target size, and
                // sends no result set back. SQL Server's DBCC SHRINKDATABASE and SHRINKFILE return
                // a row for each file.
                cmd.CommandText = "VACUUM";
                cmd.ExecuteNonQuery();
            }
            else if (command == "CHECKDB" || command == "CHECKTABLE")
            {
                using var cmd = _conn.CreateCommand();
                // CHECKDB and CHECKTABLE run SQLite's quick_check on the whole current database,
                // whatever table is named, and report only the first problem found. Other DBCC
                // commands are accepted without doing anything.
                cmd.CommandText = "PRAGMA main.quick_check";
                var result = Convert.ToString(cmd.ExecuteScalar());
                if (result != "ok") throw new SqlError(8939, "Table error: " + result);
            }
            _out.Count(0, 0);
        }

        void Kill(string spidText)
        {
            int spid = int.Parse(spidText, CultureInfo.InvariantCulture);
            if (spid == _session.Spid) throw new SqlError(6104, "Cannot use KILL to kill your own process.");
            var target = _instance.Sessions().FirstOrDefault(s => s.Spid == spid) ?? throw new SqlError(6106, "Process ID " + spid + " is not an active process ID.");
            target.Dispose();
            _out.Count(0, 0);
        }

        void Backup(List<Tok> t, Dictionary<string, object> p)
        {
            string name = Sig(t, 2).Name;
            var entry = _catalog.Find(name) ?? throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            string disk = DiskOf(t, p);
            // An existing backup file is replaced here by a SQLite copy made with VACUUM INTO. SQL
            // Server's default (NOINIT) instead appends a new backup set to existing media.
            if (File.Exists(disk)) File.Delete(disk);
            using var c = Catalog.Open(entry.File);
            using var cmd = c.CreateCommand();
            cmd.CommandText = "VACUUM INTO $f";
            cmd.Parameters.AddWithValue("$f", disk);
            cmd.ExecuteNonQuery();
            _out.Count(0, 0);
        }

        void Restore(List<Tok> t, Dictionary<string, object> p)
        {
            string kind = Sig(t, 1).Text.ToUpperInvariant();
            string disk = DiskOf(t, p);
            // Any SQLite file counts as a valid backup here, so VERIFYONLY checks the file header
            // and nothing else.
            bool valid = File.Exists(disk) && IsSqliteFile(disk);
            if (kind == "VERIFYONLY")
            {
                if (!valid) throw new SqlError(3013, "VERIFY DATABASE is terminating abnormally.");
                _out.Count(0, 0);
                return;
            }
            // HEADERONLY, FILELISTONLY, LOG and any other RESTORE form fail here. SQL Server
            // supports them.
            if (kind != "DATABASE") throw new SqlError(50000, "The stand-in does not run RESTORE " + kind);
            string name = Sig(t, 2).Name;
            if (!valid) throw new SqlError(3241, "The media family on device '" + disk + "' is incorrectly formed. SQL Server cannot process this media family.");
            var moves = new List<string>();
            for (int i = 0; i < t.Count; i++)
                if (t[i].Is("TO") && i > 0 && t.Take(i).LastOrDefault(x => x.Kind != K.Space)?.Kind is K.Str or K.Param)
                {
                    int v = Translator.NextSig(t, i + 1);
                    if (v < t.Count && Value(t[v], p) is string target) moves.Add(Path.GetFullPath(target));
                }
            var existing = _catalog.Find(name);
            bool replace = t.Any(x => x.Is("REPLACE"));
            if (existing != null && !replace)
                throw new SqlError(3154, "The backup set holds a backup of a database other than the existing '" + name + "' database.");
            string file = moves.FirstOrDefault(m => !m.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase)) ?? existing?.File ?? Path.Combine(_catalog.DataDirectory, name + ".mdf");
            string log = moves.FirstOrDefault(m => m.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase)) ?? existing?.Log;
            if (existing != null)
            {
                if (existing.Name.Equals(Database, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
                _catalog.Remove(existing.Name);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Restoring here copies the backup file over the data file. No log is replayed, and
            // WITH NORECOVERY or STOPAT have no effect.
            File.Copy(disk, file, true);
            Attach(name, file, log);
        }

        public void Dispose()
        {
            _conn?.Dispose();
            _conn = null;
        }
    }
}
