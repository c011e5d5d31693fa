/*
 * Reads rows of the vallaTro_Channel table through DbHelperSQL, either as raw DataSets or, for a
 * single ID, as a Model_vallaTro_Channel built by DataRowToModel.
 */
using System;
using System.Data;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Channel : IDAL_vallaTro_Channel
    {
        private const string TableName = "vallaTro_Channel";

        public DAL_vallaTro_Channel() { }

        #region 成员方法
        public DataSet GetList(string strWhere)
        {
            // Passing Top 0 and an empty order returns every matching row in the database's own
            // order.
            return DbHelperSQL.GetList(TableName, 0, "*", strWhere, "");
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return DbHelperSQL.GetList(TableName, Top, "*", strWhere, filedOrder);
        }

        public Model_vallaTro_Channel GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_Channel] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        private Model_vallaTro_Channel DataRowToModel(DataRow row)
        {
            // A missing row gives null. A NULL Name becomes an empty string through
            // DBNull.ToString, while a NULL FatherID stays null.
            if (row == null) return null;
            Model_vallaTro_Channel model = new Model_vallaTro_Channel();
            model.ID = Convert.ToInt32(row["ID"]);
            model.Name = row["Name"].ToString();
            model.FatherID = DbHelperSQL.ToInt(row["FatherID"]);
            return model;
        }
        #endregion
    }
}
