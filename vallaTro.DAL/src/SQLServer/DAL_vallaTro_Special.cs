/*
 * Reads vallaTro_Special rows, either as raw DataSets from GetList or as a Model_vallaTro_Special
 * for one ID.
 */
using System;
using System.Data;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Special : IDAL_vallaTro_Special
    {
        private const string TableName = "vallaTro_Special";

        public DAL_vallaTro_Special() { }

        #region 成员方法
        public Model_vallaTro_Special GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_Special] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.GetList(TableName, 0, "*", strWhere, "");
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            // A Top above 0 limits the row count; a blank filedOrder adds no Order By.
            return DbHelperSQL.GetList(TableName, Top, "*", strWhere, filedOrder);
        }

        private Model_vallaTro_Special DataRowToModel(DataRow row)
        {
            // Only ID, Display, SpecialUrl and SpecialTemplate are copied into the model, whatever
            // other columns the row holds.
            if (row == null) return null;
            Model_vallaTro_Special model = new Model_vallaTro_Special();
            model.ID = Convert.ToInt32(row["ID"]);
            model.Display = DbHelperSQL.ToInt(row["Display"]);
            model.SpecialUrl = row["SpecialUrl"].ToString();
            model.SpecialTemplate = row["SpecialTemplate"].ToString();
            return model;
        }
        #endregion
    }
}
