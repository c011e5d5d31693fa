/*
 * Maintains vallaTro_Dict rows. Add and Update share Fun_Params, with Update appending @ID after
 * the four column parameters. Reads go through DataRowToModel or DbHelperSQL's count and paging
 * helpers. Every call opens its own connection, so no call depends on another having run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Dict : IDAL_vallaTro_Dict
    {
        private const string TableName = "vallaTro_Dict";

        public DAL_vallaTro_Dict() { }

        #region 成员方法
        public int Add(Model_vallaTro_Dict model)
        {
            // Returns the new row's ID, or 0 when the identity lookup gives no value.
            return DbHelperSQL.Insert("Insert Into [vallaTro_Dict] ([DictType],[DictName],[Display],[OrderNum]) Values (@DictType,@DictName,@Display,@OrderNum)", Fun_Params(model).ToArray());
        }

        public bool Update(Model_vallaTro_Dict model)
        {
            List<DbParameter> ps = Fun_Params(model);
            // @ID is appended after the shared parameters because only Update's Where clause names
            // it; the insert statement has no @ID placeholder.
            ps.Add(DbHelperSQL.MakeParam("@ID", model.ID));
            return DbHelperSQL.ExecuteSql("Update [vallaTro_Dict] Set [DictType]=@DictType,[DictName]=@DictName,[Display]=@Display,[OrderNum]=@OrderNum Where [ID]=@ID", ps.ToArray()) > 0;
        }

        public bool Delete(int ID)
        {
            // Returns true only when a row with that ID existed and was removed.
            return DbHelperSQL.ExecuteSql("Delete From [vallaTro_Dict] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)) > 0;
        }

        public Model_vallaTro_Dict GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_Dict] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public int GetRecordCount(string strWhere)
        {
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return DbHelperSQL.GetListByPage(TableName, strWhere, orderby, startIndex, endIndex);
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_Dict model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@DictType", model.DictType), DbHelperSQL.MakeParam("@DictName", model.DictName),
                DbHelperSQL.MakeParam("@Display", model.Display), DbHelperSQL.MakeParam("@OrderNum", model.OrderNum) };
        }

        private Model_vallaTro_Dict DataRowToModel(DataRow row)
        {
            // NULL DictType, Display and OrderNum cells become null; a NULL DictName becomes an
            // empty string.
            if (row == null) return null;
            Model_vallaTro_Dict model = new Model_vallaTro_Dict();
            model.ID = Convert.ToInt32(row["ID"]);
            model.DictType = DbHelperSQL.ToInt(row["DictType"]);
            model.DictName = row["DictName"].ToString();
            model.Display = DbHelperSQL.ToInt(row["Display"]);
            model.OrderNum = DbHelperSQL.ToInt(row["OrderNum"]);
            return model;
        }
        #endregion
    }
}
