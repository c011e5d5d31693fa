/*
 * Provides the shared ADO.NET layer that every table class in this document calls. It resolves a
 * provider factory and connection string from the ConnectionString entry, opens a fresh connection
 * for each call, and runs text commands with DbParameter arrays built by MakeParam. Query,
 * ExecuteSql and GetSingle are the three execution paths. GetRow, GetList, GetRecordCount,
 * GetListByPage, Insert and DeleteIDList build SQL on top of them, while ToInt, ToDate and ToGuid
 * turn DataRow cells into model values. The only shared state is the lazily filled factory and
 * connection string, and Factory must be read before vConnString is used.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace vallaTro.DAL
{
    /// <summary>
    /// 数据访问基础类: web.config 的 ConnectionString 与其 providerName 所指的 ADO.NET 提供程序
    /// </summary>
    public static class DbHelperSQL
    {
        /// <summary>
        /// Both fields are filled together on the first read of Factory; vConnString stays null
        /// until then.
        /// </summary>
        private static DbProviderFactory vFactory;
        private static string vConnString;

        #region 连接与执行
        private static DbProviderFactory Factory
        {
            get
            {
                // Reads the ConnectionString entry once; if that entry is missing, vSetting is
                // null and the getter throws. A blank providerName falls back to
                // System.Data.SqlClient, and the bracketed identifiers, Top and ROW_NUMBER in the
                // SQL below are SQL Server syntax.
                if (vFactory == null)
                {
                    ConnectionStringSettings vSetting = ConfigurationManager.ConnectionStrings["ConnectionString"];
                    vConnString = vSetting.ConnectionString;
                    vFactory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(vSetting.ProviderName) ? "System.Data.SqlClient" : vSetting.ProviderName);
                }
                return vFactory;
            }
        }

        private static DbConnection Fun_Open()
        {
            // Factory is touched first so that vConnString is set before the next line assigns it.
            DbConnection vConn = Factory.CreateConnection();
            vConn.ConnectionString = vConnString;
            vConn.Open();
            return vConn;
        }

        private static DbCommand Fun_Command(DbConnection vConn, string sql, DbParameter[] ps)
        {
            DbCommand vCmd = vConn.CreateCommand();
            vCmd.CommandText = sql;
            // A null array and an empty array both give a command with no parameters.
            if (ps != null)
            {
                foreach (DbParameter p in ps)
                {
                    vCmd.Parameters.Add(p);
                }
            }
            return vCmd;
        }

        public static DataSet Query(string sql, params DbParameter[] ps)
        {
            // Each call opens and disposes its own connection. The filled DataSet is disconnected,
            // so it stays usable after the using blocks close. Results land in a table named ds,
            // which callers read as Tables[0].
            using (DbConnection vConn = Fun_Open())
            using (DbCommand vCmd = Fun_Command(vConn, sql, ps))
            {
                DbDataAdapter vAdapter = Factory.CreateDataAdapter();
                vAdapter.SelectCommand = vCmd;
                DataSet ds = new DataSet();
                vAdapter.Fill(ds, "ds");
                return ds;
            }
        }

        public static int ExecuteSql(string sql, params DbParameter[] ps)
        {
            using (DbConnection vConn = Fun_Open())
            using (DbCommand vCmd = Fun_Command(vConn, sql, ps))
            {
                // Returns the provider's affected-row count; callers here treat anything above 0
                // as success.
                return vCmd.ExecuteNonQuery();
            }
        }

        public static object GetSingle(string sql, params DbParameter[] ps)
        {
            using (DbConnection vConn = Fun_Open())
            using (DbCommand vCmd = Fun_Command(vConn, sql, ps))
            {
                object obj = vCmd.ExecuteScalar();
                // No row and a NULL cell both come back as C# null. In callers, Convert.ToInt32
                // then yields 0 and Convert.ToString yields an empty string.
                return (obj == null || obj == DBNull.Value) ? null : obj;
            }
        }

        public static DbParameter MakeParam(string name, object value)
        {
            DbParameter p = Factory.CreateParameter();
            p.ParameterName = name;
            // Null becomes DBNull.Value, so nullable model fields are written as SQL NULL. The
            // provider infers the parameter's database type from the value.
            p.Value = value ?? DBNull.Value;
            return p;
        }
        #endregion

        #region 通用查询
        public static DataRow GetRow(string sql, params DbParameter[] ps)
        {
            DataTable dt = Query(sql, ps).Tables[0];
            // Returns null when the query gives no rows; only the first row is used when several
            // match.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        public static string Where(string strWhere)
        {
            // Null, empty or whitespace-only conditions add nothing; any other text is appended
            // verbatim after Where.
            return (strWhere == null || strWhere.Trim() == "") ? "" : " Where " + strWhere;
        }

        public static DataSet GetList(string table, int Top, string fields, string strWhere, string filedOrder)
        {
            // For example, GetList("T", 5, "*", "Display=1", "ID Desc") builds Select Top 5 * From
            // [T] Where Display=1 Order By ID Desc. A Top of 0 or less leaves out the Top clause.
            return Query("Select " + (Top > 0 ? "Top " + Top + " " : "") + fields + " From [" + table + "]" + Where(strWhere) + ((filedOrder == null || filedOrder.Trim() == "") ? "" : " Order By " + filedOrder));
        }

        public static int GetRecordCount(string table, string strWhere)
        {
            return Convert.ToInt32(GetSingle("Select Count(1) From [" + table + "]" + Where(strWhere)));
        }

        public static DataSet GetListByPage(string table, string strWhere, string orderby, int startIndex, int endIndex)
        {
            // Rows are numbered from 1 by orderby, which defaults to [ID] Desc, and the window is
            // (startIndex, endIndex]. For example, startIndex 10 and endIndex 20 give @StartIndex
            // 11 and @EndIndex 20, which returns rows 11 to 20.
            return Query("Select * From (Select ROW_NUMBER() OVER (Order By " + ((orderby == null || orderby.Trim() == "") ? "[ID] Desc" : orderby) + ") As [Row], T.* From [" + table + "] T" + Where(strWhere) + ") TT Where TT.[Row] Between @StartIndex And @EndIndex Order By TT.[Row]",
                MakeParam("@StartIndex", startIndex + 1), MakeParam("@EndIndex", endIndex));
        }

        public static int Insert(string sql, params DbParameter[] ps)
        {
            // The insert and the identity lookup run as one batch on the same connection;
            // Convert.ToInt32 turns a null result into 0.
            return Convert.ToInt32(GetSingle(sql + ";select @@IDENTITY", ps));
        }

        public static bool DeleteIDList(string table, string IDlist)
        {
            List<DbParameter> vParams = new List<DbParameter>();
            int vID;
            // Entries that do not parse as int are skipped. Placeholders are named from the list's
            // current count, so each is unique: "3, x,7" yields @ID0=3 and @ID1=7.
            foreach (string s in (IDlist ?? "").Split(','))
            {
                if (int.TryParse(s.Trim(), out vID))
                {
                    vParams.Add(MakeParam("@ID" + vParams.Count, vID));
                }
            }
            // With no valid IDs, no command runs and the method returns false; otherwise true
            // means at least one row was deleted.
            return vParams.Count > 0 && ExecuteSql("Delete From [" + table + "] Where [ID] In (" + string.Join(",", vParams.Select(p => p.ParameterName)) + ")", vParams.ToArray()) > 0;
        }
        #endregion

        #region 取值
        public static int? ToInt(object v)
        {
            // Null, DBNull and empty text all map to null; other values go through
            // Convert.ToInt32, which throws on non-numeric text.
            return (v == null || v == DBNull.Value || v.ToString() == "") ? (int?)null : Convert.ToInt32(v);
        }

        public static DateTime? ToDate(object v)
        {
            return (v == null || v == DBNull.Value || v.ToString() == "") ? (DateTime?)null : Convert.ToDateTime(v);
        }

        public static Guid ToGuid(object v)
        {
            if (v is Guid) return (Guid)v;
            // Guid cells pass through unchanged. Null, DBNull and empty text give Guid.Empty, and
            // anything else is parsed from its string form, which throws on a malformed value.
            return (v == null || v == DBNull.Value || v.ToString() == "") ? Guid.Empty : new Guid(v.ToString());
        }
        #endregion
    }
}
