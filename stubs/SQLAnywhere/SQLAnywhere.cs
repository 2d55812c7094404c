// Stand-in for the SQL Anywhere ADO.NET client (iAnywhere.Data.SQLAnywhere): only the members the
// Micros 3700 code calls, handing on to SQLite through Mono.Data.Sqlite. The connection string names
// the database file (DBF=... or Data Source=...); the few SQL Anywhere / T-SQL forms the queries use
// and the "micros." owner are rewritten to SQLite's.
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace iAnywhere.Data.SQLAnywhere
{
    public sealed class SAConnection : IDisposable
    {
        internal SqliteConnection Inner;

        public string ConnectionString { get; set; }

        public void Open()
        {
            var file = (ConnectionString ?? "").Split(';')
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2 && (p[0].Trim().Equals("DBF", StringComparison.OrdinalIgnoreCase) || p[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase)))
                .Select(p => p[1].Trim())
                .LastOrDefault();
            if (file == null || !System.IO.File.Exists(file))
                throw new InvalidOperationException("Database not found: " + file);
            Inner = new SqliteConnection("Data Source=" + file);
            Inner.Open();
        }

        public void Dispose()
        {
            if (Inner != null)
                Inner.Dispose();
        }
    }

    public sealed class SACommand : IDisposable
    {
        private readonly SqliteCommand inner;

        public SACommand(string commandText, SAConnection connection)
        {
            inner = new SqliteCommand(Rewrite(commandText), connection.Inner);
        }

        internal static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"\s*with\s*\(\s*nolock\s*\)|\s*\(\s*nolock\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bmicros\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            var top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "select ") + " limit " + top.Groups[1].Value;
            return sql;
        }

        public SADataReader ExecuteReader()
        {
            return new SADataReader(inner.ExecuteReader());
        }

        /// <summary>
        /// Whole numbers that fit come back as Int32, as SQL Anywhere returns count(*).
        /// </summary>
        public object ExecuteScalar()
        {
            var value = inner.ExecuteScalar();
            return value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue ? (object)(int)(long)value : value;
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public sealed class SADataReader : IDisposable
    {
        private readonly IDataReader inner;

        internal SADataReader(IDataReader inner)
        {
            this.inner = inner;
        }

        public bool Read()
        {
            return inner.Read();
        }

        public object this[string name]
        {
            get { return inner[name]; }
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
