// Stand-in for Microsoft SQL Server: an ADO.NET provider that runs the project's T-SQL on SQLite (Mono.Data.Sqlite),
// used because SQL Server can't be had here. The command rewrites only what SQLite lacks, then runs the text on SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInCommand : DbCommand
    {
        readonly SqliteCommand _holder = new SqliteCommand();
        SqlServerStandInConnection _conn;
        SqliteCommand _running;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        /// <summary>
        /// The command type is stored but never read, so the text always runs as SQL, whereas
        /// SqlCommand with CommandType.StoredProcedure calls the named procedure.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get { return _conn; } set { _conn = (SqlServerStandInConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _holder.Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { if (_running != null) _running.Cancel(); }
        /// <summary>
        /// Does nothing, whereas SqlCommand.Prepare prepares the statement on the server; here the
        /// text is rewritten and compiled again on every execution.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand vCmd = Build()) return vCmd.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader vReader = ExecuteDbDataReader(CommandBehavior.Default))
                return vReader.Read() ? vReader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand vCmd = Build();
            try { return new SqlServerStandInDataReader(vCmd, vCmd.ExecuteReader(behavior)); }
            catch { vCmd.Dispose(); throw; }
        }

        SqliteCommand Build()
        {
            SqliteCommand vCmd = new SqliteCommand(Rewrite(CommandText), _conn.Inner);
            vCmd.CommandTimeout = CommandTimeout;
            if (DbTransaction != null) vCmd.Transaction = (SqliteTransaction)DbTransaction;
            foreach (SqliteParameter p in _holder.Parameters)
            {
                string vName = p.ParameterName ?? "";
                if (vName.Length == 0 || "@:$".IndexOf(vName[0]) < 0) vName = "@" + vName;
                // DateTime values are sent as text cut to whole seconds, so fractions of a second
                // are dropped, whereas SqlClient sends them as datetime values.
                object v = p.Value;
                if (v == null || v is DBNull) v = DBNull.Value;
                else if (v is DateTime) v = ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                else if (v is Guid) v = ((Guid)v).ToString("D");
                else if (v is bool) v = (bool)v ? 1 : 0;
                vCmd.Parameters.Add(new SqliteParameter(vName, v));
            }
            return _running = vCmd;
        }

        #region T-SQL -> SQLite
        static readonly Regex rxTop = new Regex(@"\Gselect(\s+distinct)?\s+top\s*(?:\(\s*([^()]+?)\s*\)|(\d+|@\w+))", RegexOptions.IgnoreCase);
        static readonly Regex rxDateDiffOpen = new Regex(@"\bDateDiff\s*\(\s*$", RegexOptions.IgnoreCase);
        static readonly KeyValuePair<Regex, string>[] rxFix =
        {
            Fix(@"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+NOT\s+NULL\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT"),
            Fix(@"\bGETDATE\s*\(\s*\)", "(datetime('now','localtime'))"),
            Fix(@"@@IDENTITY\b", "last_insert_rowid()"),
        };

        static KeyValuePair<Regex, string> Fix(string pattern, string to)
        {
            return new KeyValuePair<Regex, string>(new Regex(pattern, RegexOptions.IgnoreCase), to);
        }

        static bool IsQuoted(string part)
        {
            return part[0] == '\'' || part[0] == '"' || part[0] == '[' || part.StartsWith("--");
        }

        // Splits the text into code and quoted parts ('..', "..", [..], -- comments); only code parts are rewritten.
        internal static string Rewrite(string sql)
        {
            List<string> vParts = new List<string>();
            int s = 0, i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                bool vComment = c == '-' && i + 1 < sql.Length && sql[i + 1] == '-';
                if (c != '\'' && c != '"' && c != '[' && !vComment) { i++; continue; }
                if (i > s) vParts.Add(sql.Substring(s, i - s));
                int j = i + 1;
                if (vComment) { j = sql.IndexOf('\n', i); if (j < 0) j = sql.Length - 1; }
                else
                {
                    char e = c == '[' ? ']' : c;
                    for (; j < sql.Length; j++)
                    {
                        if (sql[j] != e) continue;
                        if (j + 1 < sql.Length && sql[j + 1] == e) j++; else break;
                    }
                }
                j = Math.Min(j + 1, sql.Length);
                vParts.Add(sql.Substring(i, j - i));
                s = i = j;
            }
            if (s < sql.Length) vParts.Add(sql.Substring(s));

            StringBuilder sb = new StringBuilder(sql.Length + 16);
            Dictionary<int, string> vLimit = new Dictionary<int, string>();
            int vDepth = 0;
            for (int k = 0; k < vParts.Count; k++)
            {
                string p = vParts[k];
                if (p.Length == 0) continue;
                if (IsQuoted(p))
                {
                    if (p[0] == '"' && p.Length > 1 && k > 0 && rxDateDiffOpen.IsMatch(vParts[k - 1])) p = "'" + p.Substring(1, p.Length - 2) + "'";
                    sb.Append(p);
                    continue;
                }
                foreach (KeyValuePair<Regex, string> f in rxFix) p = f.Key.Replace(p, f.Value);
                for (int n = 0; n < p.Length; n++)
                {
                    char c = p[n];
                    char vPrev = sb.Length > 0 ? sb[sb.Length - 1] : ' ';
                    Match m;
                    if ((c == 's' || c == 'S') && !char.IsLetterOrDigit(vPrev) && vPrev != '_' && vPrev != '@' && (m = rxTop.Match(p, n)).Success)
                    {
                        sb.Append(p, n, 6).Append(m.Groups[1].Value);
                        vLimit[vDepth] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                        n += m.Length - 1;
                        continue;
                    }
                    if (c == '(') vDepth++;
                    else if (c == ')' || c == ';')
                    {
                        AppendLimit(sb, vLimit, vDepth);
                        if (c == ')') vDepth--;
                    }
                    sb.Append(c);
                }
            }
            for (int d = vDepth; d >= 0; d--) AppendLimit(sb, vLimit, d);
            return sb.ToString();
        }

        static void AppendLimit(StringBuilder sb, Dictionary<int, string> vLimit, int vDepth)
        {
            string n;
            if (!vLimit.TryGetValue(vDepth, out n)) return;
            while (sb.Length > 0 && char.IsWhiteSpace(sb[sb.Length - 1])) sb.Length--;
            sb.Append(" LIMIT ").Append(n);
            vLimit.Remove(vDepth);
        }
        #endregion

        // Reads a datetime the way the code wrote it (e.g. 2026/12/14 19:42:47, 2026-12-14 19:42:47); '' is 1900-01-01 as on SQL Server.
        internal static DateTime ParseDate(object o)
        {
            if (o is DateTime) return (DateTime)o;
            string s = Convert.ToString(o, CultureInfo.InvariantCulture).Trim();
            DateTime d;
            if (s.Length == 0) return new DateTime(1900, 1, 1);
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }
    }

    // DateDiff("s", a, b): whole second boundaries crossed from a to b, as SQL Server counts them.
    [SqliteFunction(Name = "DateDiff", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class SqlServerStandInDateDiff : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[1] == null || args[1] is DBNull || args[2] == null || args[2] is DBNull) return null;
            // Only the datepart "s" is accepted and any other throws, whereas SQL Server's
            // DATEDIFF also takes dateparts such as minute, hour or day.
            if (Convert.ToString(args[0]) != "s") throw new ArgumentException("DateDiff datepart not supported: " + args[0]);
            return SqlServerStandInCommand.ParseDate(args[2]).Ticks / TimeSpan.TicksPerSecond - SqlServerStandInCommand.ParseDate(args[1]).Ticks / TimeSpan.TicksPerSecond;
        }
    }
}
