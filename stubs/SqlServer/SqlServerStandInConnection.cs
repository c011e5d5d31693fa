// Stand-in for Microsoft SQL Server: an ADO.NET provider that runs the project's T-SQL on SQLite (Mono.Data.Sqlite),
// used because SQL Server can't be had here. The connection wraps a SqliteConnection.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInConnection : DbConnection
    {
        static SqlServerStandInConnection() { SqliteFunction.RegisterFunction(typeof(SqlServerStandInDateDiff)); }

        readonly SqliteConnection _c = new SqliteConnection();
        string _cs;

        public SqlServerStandInConnection() { }
        public SqlServerStandInConnection(string connectionString) { ConnectionString = connectionString; }

        internal SqliteConnection Inner { get { return _c; } }

        public override string ConnectionString
        {
            get { return _cs; }
            set
            {
                _cs = value;
                string vDir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
                _c.ConnectionString = Regex.Replace(value ?? "", @"\|DataDirectory\|[\\/]?", (vDir.TrimEnd('/', '\\') + Path.DirectorySeparatorChar).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
        }
        public override string Database { get { return _c.Database; } }
        public override string DataSource { get { return _c.DataSource; } }
        public override string ServerVersion { get { return _c.ServerVersion; } }
        public override ConnectionState State { get { return _c.State; } }
        protected override DbProviderFactory DbProviderFactory { get { return SqlServerStandInFactory.Instance; } }

        public override void ChangeDatabase(string databaseName) { _c.ChangeDatabase(databaseName); }
        public override void Close() { _c.Close(); }

        public override void Open()
        {
            _c.Open();
            using (SqliteCommand vCmd = _c.CreateCommand())
            {
                // Foreign keys are switched off on every connection, so declared references are
                // not checked, whereas SQL Server enforces foreign key constraints.
                vCmd.CommandText = "PRAGMA busy_timeout = 30000; PRAGMA foreign_keys = OFF;";
                vCmd.ExecuteNonQuery();
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return _c.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new SqlServerStandInCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _c.Dispose();
            base.Dispose(disposing);
        }
    }
}
