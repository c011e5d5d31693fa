// Stand-in for Microsoft SQL Server: an ADO.NET provider that runs the project's T-SQL on SQLite (Mono.Data.Sqlite),
// used because SQL Server can't be had here. `SqlServerStandIn.exe <db file> <script.sql>` creates the database from a T-SQL script.
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono SqlServerStandIn.exe <db file> <script.sql>");
                return 2;
            }
            string vDb = Path.GetFullPath(args[0]);
            bool vExisted = File.Exists(vDb);
            string[] vBatches = Regex.Split(File.ReadAllText(args[1], Encoding.UTF8), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            int n = 0;
            try
            {
                using (SqlServerStandInConnection vConn = new SqlServerStandInConnection("Data Source=" + vDb + ";BinaryGUID=False"))
                {
                    vConn.Open();
                    // Every batch runs inside one transaction, so a failing batch leaves no
                    // earlier batch applied, whereas SQL Server's script tools commit each batch
                    // separately unless the script opens a transaction itself.
                    using (DbTransaction vTran = vConn.BeginTransaction())
                    {
                        for (n = 0; n < vBatches.Length; n++)
                        {
                            if (vBatches[n].Trim().Length == 0) continue;
                            using (DbCommand vCmd = vConn.CreateCommand())
                            {
                                vCmd.Transaction = vTran;
                                vCmd.CommandText = vBatches[n];
                                vCmd.ExecuteNonQuery();
                            }
                        }
                        vTran.Commit();
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("batch " + (n + 1) + " failed: " + e.Message);
                if (n < vBatches.Length) Console.Error.WriteLine(vBatches[n].Trim());
                if (!vExisted && File.Exists(vDb)) File.Delete(vDb);
                return 1;
            }
        }
    }
}
