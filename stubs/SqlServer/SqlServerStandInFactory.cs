// Stand-in for Microsoft SQL Server: an ADO.NET provider that runs the project's T-SQL on SQLite (Mono.Data.Sqlite),
// used because SQL Server can't be had here. Registered in web.config under <system.data><DbProviderFactories>.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection() { return new SqlServerStandInConnection(); }
        public override DbCommand CreateCommand() { return new SqlServerStandInCommand(); }
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqlServerStandInDataAdapter(); }
    }

    public class SqlServerStandInDataAdapter : DbDataAdapter
    {
    }
}
