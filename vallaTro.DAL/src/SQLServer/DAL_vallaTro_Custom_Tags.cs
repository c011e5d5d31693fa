/*
 * Returns the vallaTro_Custom_Tags rows that match a caller-supplied condition as a DataSet, with
 * no row limit or ordering.
 */
using System;
using System.Data;
using vallaTro.IDAL;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Custom_Tags : IDAL_vallaTro_Custom_Tags
    {
        private const string TableName = "vallaTro_Custom_Tags";

        public DAL_vallaTro_Custom_Tags() { }

        #region 成员方法
        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.GetList(TableName, 0, "*", strWhere, "");
        }
        #endregion
    }
}
