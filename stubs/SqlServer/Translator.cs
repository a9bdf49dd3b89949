// SQL Server stand-in (not SQL Server): a T-SQL lexer, the batch splitter (GO, ';', statements that start
// a line) and the translation of T-SQL to SQLite that the project's SQL needs: dbo./master./sys. names,
// N'..', TOP, IDENTITY, CLUSTERED/WITH(..)/ON [PRIMARY], COLLATE, (max), SCOPE_IDENTITY, OBJECT_ID, CONVERT.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    enum K { Word, Ident, Str, Num, Param, Punct, Space }

    sealed class Tok
    {
        public readonly K Kind;
        public readonly string Text;
        public Tok(K kind, string text) { Kind = kind; Text = text; }
        public bool Is(string word) => (Kind == K.Word || Kind == K.Ident) && string.Equals(Name, word, StringComparison.OrdinalIgnoreCase);
        public bool IsPunct(string p) => Kind == K.Punct && Text == p;
        public string Name => Kind == K.Ident ? Text.Substring(1, Text.Length - 2).Replace("]]", "]") : Kind == K.Str ? Unquote(Text) : Text;
        public override string ToString() => Text;
        public static string Unquote(string s) => s.Substring(1, s.Length - 2).Replace("''", "'");
    }

    static class Translator
    {
        static readonly string[] LineStarts = { "CREATE", "ALTER", "DROP", "USE", "DBCC", "EXEC", "EXECUTE", "BACKUP", "RESTORE", "INSERT", "UPDATE", "DELETE",
            "IF", "PRINT", "TRUNCATE", "DECLARE", "GRANT", "SELECT", "SET", "BEGIN", "COMMIT", "ROLLBACK", "KILL" };

        /// <summary>A statement word at the start of a line that still belongs to the statement before it.</summary>
        static bool Continues(List<Tok> statement, Tok previous, Tok word)
        {
            if (previous.Is("ON") || previous.IsPunct(",") || previous.IsPunct("(")) return true;
            if (word.Is("SELECT"))
                return previous.Is("UNION") || previous.Is("ALL") || previous.Is("EXCEPT") || previous.Is("INTERSECT") || previous.Is("AS") ||
                       statement[0].Is("INSERT") && !statement.Any(x => x.Is("VALUES") || x.Is("SELECT"));
            if (word.Is("SET")) return statement[0].Is("UPDATE") || statement[0].Is("ALTER");
            return false;
        }


        public static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    list.Add(new Tok(K.Space, s.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    list.Add(new Tok(K.Space, " "));
                }
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                    list.Add(new Tok(K.Space, " "));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    if (c != '\'') { i++; start = i; }
                    i++;
                    while (i < s.Length && (s[i] != '\'' || (i + 1 < s.Length && s[i + 1] == '\''))) i += s[i] == '\'' ? 2 : 1;
                    i++;
                    list.Add(new Tok(K.Str, s.Substring(start, Math.Min(i, s.Length) - start)));
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    i++;
                    while (i < s.Length && (s[i] != close || (i + 1 < s.Length && s[i + 1] == close))) i += s[i] == close ? 2 : 1;
                    i++;
                    list.Add(new Tok(K.Ident, s.Substring(start, Math.Min(i, s.Length) - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.' ||
                           ((s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E')))) i++;
                    list.Add(new Tok(K.Num, s.Substring(start, i - start)));
                }
                else if (c == '@')
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    list.Add(new Tok(K.Param, s.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    list.Add(new Tok(K.Word, s.Substring(start, i - start)));
                }
                else
                {
                    i++;
                    list.Add(new Tok(K.Punct, c.ToString()));
                }
            }
            return list;
        }

        public static string Emit(IEnumerable<Tok> tokens) => string.Concat(tokens.Select(t => t.Text));

        public static List<Tok> Trim(List<Tok> t)
        {
            int a = 0, b = t.Count;
            while (a < b && (t[a].Kind == K.Space || t[a].IsPunct(";"))) a++;
            while (b > a && (t[b - 1].Kind == K.Space || t[b - 1].IsPunct(";"))) b--;
            return t.GetRange(a, b - a);
        }

        static bool LineStart(List<Tok> t, int i) => i > 0 && t[i - 1].Kind == K.Space && t[i - 1].Text.EndsWith("\n");

        static bool OpensBlock(List<Tok> t, int i)
        {
            if (t[i].Is("CASE")) return true;
            if (!t[i].Is("BEGIN")) return false;
            int n = NextSig(t, i + 1);
            return n >= t.Count || !(t[n].Is("TRAN") || t[n].Is("TRANSACTION"));
        }

        /// <summary>Splits a batch into statements at GO lines, ';' and statement words that start a line
        /// (at column 0, outside parentheses and BEGIN..END).</summary>
        public static List<List<Tok>> Split(List<Tok> t)
        {
            var result = new List<List<Tok>>();
            var current = new List<Tok>();
            int depth = 0, blocks = 0, bodyWords = 0;
            void Flush() { var s = Trim(current); if (s.Count > 0) result.Add(s); current = new List<Tok>(); bodyWords = 0; }
            for (int i = 0; i < t.Count; i++)
            {
                var tok = t[i];
                bool word = tok.Kind == K.Word;
                // GO is taken as a separator here, though SQL Server itself rejects it: client
                // tools such as sqlcmd split batches at GO before sending them.
                if (word && tok.Is("GO") && (i == 0 || LineStart(t, i)) && (i + 1 >= t.Count || t[i + 1].Kind == K.Space && t[i + 1].Text.Contains('\n') || i + 2 >= t.Count))
                { Flush(); depth = 0; blocks = 0; continue; }
                if (depth == 0 && blocks == 0)
                {
                    if (tok.IsPunct(";")) { Flush(); continue; }
                    if (word && LineStarts.Any(tok.Is))
                    {
                        var first = Trim(current);
                        bool open = first.Count == 0 || (first[0].Is("IF") && bodyWords == 0);
                        if (LineStart(t, i) && !open && !Continues(first, first[first.Count - 1], tok)) Flush();
                        else if (first.Count > 0) bodyWords++;
                    }
                }
                if (tok.IsPunct("(")) depth++;
                else if (tok.IsPunct(")")) depth--;
                else if (word && OpensBlock(t, i)) { if (depth == 0 && blocks == 0 && tok.Is("BEGIN")) bodyWords++; blocks++; }
                else if (word && tok.Is("END")) blocks--;
                else if (word && tok.Is("ELSE") && depth == 0 && blocks == 0) bodyWords = 0;
                current.Add(tok);
            }
            Flush();
            return result;
        }

        public static int NextSig(List<Tok> t, int i)
        {
            while (i < t.Count && t[i].Kind == K.Space) i++;
            return i;
        }

        public static int Matching(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsPunct("(")) depth++;
                else if (t[i].IsPunct(")") && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        static readonly string[] CharTypes = { "nvarchar", "varchar", "nchar", "char", "ntext", "text", "uniqueidentifier", "sysname", "xml" };

        /// <summary>CREATE TABLE: IDENTITY columns become INTEGER PRIMARY KEY AUTOINCREMENT; text columns compare case-insensitively.</summary>
        public static List<Tok> CreateTable(List<Tok> t)
        {
            int open = t.FindIndex(x => x.IsPunct("("));
            if (open < 0) return t;
            int close = Matching(t, open);
            var items = SplitItems(t.GetRange(open + 1, close - open - 1));
            string identity = null;
            foreach (var item in items)
                if (item.Count > 0 && !IsTableConstraint(item) && item.Any(x => x.Is("IDENTITY"))) identity = item[0].Name;
            var output = new List<List<Tok>>();
            foreach (var item in items)
            {
                if (item.Count == 0) continue;
                if (IsTableConstraint(item))
                {
                    int pk = item.FindIndex(x => x.Is("PRIMARY"));
                    if (pk >= 0 && identity != null)
                    {
                        var cols = item.Skip(pk).Where(x => x.Kind == K.Word || x.Kind == K.Ident).Select(x => x.Name)
                            .Where(n => !n.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase) && !n.Equals("KEY", StringComparison.OrdinalIgnoreCase) &&
                                        !n.Equals("CLUSTERED", StringComparison.OrdinalIgnoreCase) && !n.Equals("NONCLUSTERED", StringComparison.OrdinalIgnoreCase) &&
                                        !n.Equals("ASC", StringComparison.OrdinalIgnoreCase) && !n.Equals("DESC", StringComparison.OrdinalIgnoreCase)).ToList();
                        if (cols.Count == 1 && cols[0].Equals(identity, StringComparison.OrdinalIgnoreCase)) continue;
                        var copy = new List<Tok>(item);
                        // With an identity column present, another PRIMARY KEY becomes UNIQUE,
                        // since SQLite allows one primary key and the identity column takes it;
                        // SQL Server keeps the declared key.
                        copy[pk] = new Tok(K.Word, "UNIQUE");
                        int key = copy.FindIndex(pk, x => x.Is("KEY"));
                        if (key >= 0) copy.RemoveAt(key);
                        output.Add(copy);
                        continue;
                    }
                    output.Add(item);
                    continue;
                }
                if (identity != null && item[0].Name.Equals(identity, StringComparison.OrdinalIgnoreCase))
                {
                    // IDENTITY(seed, increment) becomes plain AUTOINCREMENT, so numbering starts
                    // at 1 and steps by 1 whatever seed and increment SQL Server would use.
                    output.Add(Lex(item[0].Text + " INTEGER PRIMARY KEY AUTOINCREMENT"));
                    continue;
                }
                var col = ColumnDef(item);
                if (identity != null)
                {
                    int pk = col.FindIndex(x => x.Is("PRIMARY"));
                    if (pk >= 0) { col[pk] = new Tok(K.Word, "UNIQUE"); int key = col.FindIndex(pk, x => x.Is("KEY")); if (key >= 0) col.RemoveAt(key); }
                }
                output.Add(col);
            }
            var result = t.GetRange(0, open + 1);
            for (int i = 0; i < output.Count; i++)
            {
                if (i > 0) result.Add(new Tok(K.Punct, ","));
                result.AddRange(output[i]);
            }
            result.AddRange(t.GetRange(close, t.Count - close));
            return result;
        }

        /// <summary>A column definition with COLLATE NOCASE after a text type (unless it has a COLLATE).</summary>
        public static List<Tok> ColumnDef(List<Tok> item)
        {
            var col = new List<Tok>(item);
            int type = NextSig(col, 1);
            if (type < col.Count && CharTypes.Any(col[type].Is) && !col.Any(x => x.Is("COLLATE")))
            {
                int after = type + 1;
                int p = NextSig(col, after);
                if (p < col.Count && col[p].IsPunct("(")) after = Matching(col, p) + 1;
                // SQLite's NOCASE folds only ASCII letters, so non-ASCII text compares
                // case-sensitively here, unlike SQL Server's case-insensitive collations.
                col.InsertRange(after, Lex(" COLLATE NOCASE"));
            }
            return col;
        }

        static bool IsTableConstraint(List<Tok> item) =>
            item[0].Kind == K.Word && new[] { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX" }.Any(item[0].Is);

        public static List<List<Tok>> SplitItems(List<Tok> t)
        {
            var items = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            foreach (var tok in t)
            {
                if (tok.IsPunct("(")) depth++;
                else if (tok.IsPunct(")")) depth--;
                if (depth == 0 && tok.IsPunct(",")) { items.Add(Trim(cur)); cur = new List<Tok>(); continue; }
                cur.Add(tok);
            }
            items.Add(Trim(cur));
            return items;
        }

        /// <summary>
        /// Indexes appear in sys.objects here as type 'IX', every other non-table, non-view entry
        /// as 'TR', and object_id is the sqlite_master rowid; SQL Server keeps indexes out of
        /// sys.objects and uses its own type codes and ids.
        /// </summary>
        static readonly Dictionary<string, string> SysViews = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["objects"] = "(SELECT name, rowid AS object_id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'index' THEN 'IX' ELSE 'TR' END AS type FROM sqlite_master)",
            ["tables"] = "(SELECT name, rowid AS object_id, 'U' AS type FROM sqlite_master WHERE type = 'table' AND substr(name, 1, 7) <> 'sqlite_')",
            ["views"] = "(SELECT name, rowid AS object_id, 'V' AS type FROM sqlite_master WHERE type = 'view')",
            ["indexes"] = "(SELECT name, rowid AS object_id FROM sqlite_master WHERE type = 'index')",
            ["sysobjects"] = "(SELECT name, rowid AS id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE 'TR' END AS xtype FROM sqlite_master)",
        };

        /// <summary>
        /// TABLE_SCHEMA is always 'dbo', where SQL Server reports each table's own schema.
        /// </summary>
        static readonly Dictionary<string, string> InformationSchema = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["TABLES"] = "(SELECT name AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table', 'view') AND substr(name, 1, 7) <> 'sqlite_')",
            ["COLUMNS"] = "(SELECT m.name AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, p.name AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, " +
                "lower(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END) AS DATA_TYPE, " +
                "CASE WHEN instr(p.type, '(') = 0 THEN NULL WHEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) = 2147483647 THEN -1 " +
                "ELSE CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH, " +
                "CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND substr(m.name, 1, 7) <> 'sqlite_')",
        };

        /// <summary>Translates one statement's tokens to SQLite text; parameter names come out in lower case.</summary>
        public static string Translate(List<Tok> t, bool inMaster, ISet<string> parameters, string processes = null)
        {
            var o = new StringBuilder();
            var limits = new List<(int depth, string count)>();
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                var tok = t[i];
                int n1 = NextSig(t, i + 1);
                bool dotNext = n1 < t.Count && t[n1].IsPunct(".");
                int n2 = dotNext ? NextSig(t, n1 + 1) : -1;
                if (dotNext && tok.Is("dbo")) { i = n1; continue; }
                if (dotNext && tok.Is("master") && tok.Kind == K.Word || dotNext && tok.Kind == K.Ident && tok.Is("master"))
                {
                    if (n2 < t.Count && t[n2].IsPunct(".")) { n1 = n2; n2 = NextSig(t, n1 + 1); }
                    bool process = n2 < t.Count && (t[n2].Is("sysprocesses") || t[n2].Is("dm_exec_sessions"));
                    if (!inMaster && !process) o.Append("master.");
                    i = n1;
                    continue;
                }
                if (dotNext && tok.Is("sys") && n2 < t.Count)
                {
                    string name = t[n2].Name;
                    if (SysViews.TryGetValue(name, out var sub)) o.Append(sub);
                    else if (t[n2].Is("sysprocesses") || t[n2].Is("dm_exec_sessions")) o.Append(processes);
                    else o.Append(inMaster ? "" : "master.").Append(name);
                    i = n2;
                    continue;
                }
                if (dotNext && tok.Is("INFORMATION_SCHEMA") && n2 < t.Count && InformationSchema.TryGetValue(t[n2].Name, out var view))
                { o.Append(view); i = n2; continue; }
                if (tok.Kind == K.Word && (tok.Is("sysprocesses") || tok.Is("dm_exec_sessions"))) { o.Append(processes); continue; }
                if (tok.Kind == K.Word && tok.Is("sysobjects")) { o.Append(SysViews["sysobjects"]); continue; }
                if (tok.Kind == K.Word && tok.Is("sysdatabases") && !inMaster && !(i > 0 && t[i - 1].IsPunct("."))) { o.Append("master.sysdatabases"); continue; }
                if (tok.Is("TOP") && tok.Kind == K.Word && n1 < t.Count)
                {
                    int end = n1;
                    string count;
                    if (t[n1].IsPunct("(")) { end = Matching(t, n1); count = Emit(t.GetRange(n1 + 1, end - n1 - 1)); }
                    else count = t[n1].Text;
                    // TOP turns into a LIMIT at the closing parenthesis of the same depth or at
                    // the end; PERCENT and WITH TIES, which SQL Server supports, get no handling.
                    limits.Add((depth, count.Trim()));
                    i = end;
                    continue;
                }
                if (tok.IsPunct("(")) depth++;
                if (tok.IsPunct(")"))
                {
                    foreach (var l in limits.Where(l => l.depth == depth).ToList()) { o.Append(" LIMIT ").Append(l.count).Append(' '); limits.Remove(l); }
                    depth--;
                }
                if (tok.Kind == K.Word && (tok.Is("CLUSTERED") || tok.Is("NONCLUSTERED") || tok.Is("ROWGUIDCOL"))) continue;
                if (tok.Kind == K.Word && (tok.Is("WITH") || tok.Is("INCLUDE")) && n1 < t.Count && t[n1].IsPunct("("))
                {
                    int end = Matching(t, n1);
                    var inner = t.GetRange(n1, end - n1 + 1);
                    // Table hints and index options are dropped, so NOLOCK and the like have no
                    // effect here.
                    if (tok.Is("INCLUDE") || inner.Any(x => x.IsPunct("=") || x.Is("NOLOCK") || x.Is("ROWLOCK") || x.Is("HOLDLOCK") || x.Is("TABLOCK")))
                    { i = end; continue; }
                }
                if (tok.Kind == K.Word && (tok.Is("ON") || tok.Is("TEXTIMAGE_ON")) && n1 < t.Count && t[n1].Is("PRIMARY")) { i = n1; continue; }
                // Any collation name becomes NOCASE, so case-sensitive or binary collations that
                // SQL Server honours compare case-insensitively here.
                if (tok.Kind == K.Word && tok.Is("COLLATE") && n1 < t.Count) { o.Append("COLLATE NOCASE"); i = n1; continue; }
                if (tok.Kind == K.Word && tok.Is("max") && i > 0 && t[i - 1].IsPunct("(") && n1 < t.Count && t[n1].IsPunct(")")) { o.Append("2147483647"); continue; }
                // IDENT_CURRENT loses its table argument and gives the connection's last inserted
                // rowid, while SQL Server gives that table's last identity from any session.
                if (tok.Kind == K.Word && (tok.Is("SCOPE_IDENTITY") || tok.Is("IDENT_CURRENT")) && n1 < t.Count && t[n1].IsPunct("("))
                { o.Append("last_insert_rowid()"); i = Matching(t, n1); continue; }
                if (tok.Kind == K.Word && tok.Is("ISNULL") && n1 < t.Count && t[n1].IsPunct("(")) { o.Append("ifnull"); continue; }
                if (tok.Kind == K.Word && tok.Is("OBJECT_ID") && n1 < t.Count && t[n1].IsPunct("("))
                {
                    int end = Matching(t, n1);
                    var arg = t.Skip(n1).FirstOrDefault(x => x.Kind == K.Str);
                    // Only the last dotted part of the first string literal counts, so schema and
                    // any type argument are ignored, and the result is a sqlite_master rowid, not
                    // a SQL Server object id.
                    string name = arg == null ? "" : arg.Name.Split('.').Last().Trim('[', ']');
                    o.Append("(SELECT rowid FROM sqlite_master WHERE name = '").Append(name.Replace("'", "''")).Append("' COLLATE NOCASE)");
                    i = end;
                    continue;
                }
                if (tok.Kind == K.Word && tok.Is("CONVERT") && n1 < t.Count && t[n1].IsPunct("("))
                {
                    int end = Matching(t, n1);
                    var args = SplitItems(t.GetRange(n1 + 1, end - n1 - 1));
                    // A third CONVERT argument, the style SQL Server uses for date and number
                    // formats, is dropped.
                    if (args.Count >= 2)
                    {
                        o.Append("CAST(").Append(Translate(args[1], inMaster, parameters)).Append(" AS ").Append(Translate(args[0], inMaster, parameters)).Append(')');
                        i = end;
                        continue;
                    }
                }
                if (tok.Kind == K.Param)
                {
                    if (tok.Text.StartsWith("@@"))
                    {
                        // @@TRANCOUNT and @@ERROR are fixed at 0 and unknown names become NULL,
                        // where SQL Server reports open transactions and the last error number.
                        string v = tok.Text.ToUpperInvariant() switch
                        {
                            "@@IDENTITY" => "last_insert_rowid()", "@@ROWCOUNT" => "changes()", "@@ERROR" => "0", "@@SPID" => "spid()", "@@TRANCOUNT" => "0",
                            "@@VERSION" => "'Microsoft SQL Server stand-in 11.0.2100.60'", "@@SERVERNAME" => "'" + Environment.MachineName + "'",
                            _ => "NULL"
                        };
                        o.Append(v);
                        continue;
                    }
                    string p = tok.Text.Substring(1).ToLowerInvariant();
                    parameters.Add(p);
                    o.Append('@').Append(p);
                    continue;
                }
                o.Append(tok.Text);
            }
            foreach (var l in limits) o.Append(" LIMIT ").Append(l.count);
            return o.ToString();
        }
    }
}
