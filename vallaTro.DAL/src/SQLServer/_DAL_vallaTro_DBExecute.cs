/*
 * Runs SQL text from the caller through DbHelperSQL, with no parameters, for
 * _IDAL_vallaTro_DBExecute.
 */
using System;
using vallaTro.IDAL;

namespace vallaTro.DAL.SQLServer
{
    public class _DAL_vallaTro_DBExecute : _IDAL_vallaTro_DBExecute
    {
        public _DAL_vallaTro_DBExecute() { }

        #region 执行SQL
        public int GetSingle(string SQLString)
        {
            // The scalar is converted with Convert.ToInt32, so a null result becomes 0.
            return Convert.ToInt32(DbHelperSQL.GetSingle(SQLString));
        }

        public int ExecuteSql(string SQLString)
        {
            return DbHelperSQL.ExecuteSql(SQLString);
        }
        #endregion
    }
}
