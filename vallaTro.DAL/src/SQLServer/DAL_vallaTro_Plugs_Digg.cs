/*
 * Records and removes vallaTro_Plugs_Digg rows. Add sends the five values from Fun_Params and
 * returns the new ID. Delete, GetModel, GetRecordCount and GetListByPage work on single IDs or
 * caller conditions through DbHelperSQL, and DataRowToModel turns a fetched row into a
 * Model_vallaTro_Plugs_Digg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Plugs_Digg : IDAL_vallaTro_Plugs_Digg
    {
        private const string TableName = "vallaTro_Plugs_Digg";

        public DAL_vallaTro_Plugs_Digg() { }

        #region 成员方法
        public int Add(Model_vallaTro_Plugs_Digg model)
        {
            // The returned ID comes from the same batch as the insert; 0 means the lookup produced
            // nothing.
            return DbHelperSQL.Insert("Insert Into [vallaTro_Plugs_Digg] ([Tid],[DiggIP],[DiggPoint],[DiggTime],[CookieSessionKey]) Values (@Tid,@DiggIP,@DiggPoint,@DiggTime,@CookieSessionKey)", Fun_Params(model).ToArray());
        }

        public bool Delete(int ID)
        {
            // Returns false when no row has that ID.
            return DbHelperSQL.ExecuteSql("Delete From [vallaTro_Plugs_Digg] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)) > 0;
        }

        public Model_vallaTro_Plugs_Digg GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_Plugs_Digg] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public int GetRecordCount(string strWhere)
        {
            // strWhere is appended as-is after Where; a blank condition counts the whole table.
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return DbHelperSQL.GetListByPage(TableName, strWhere, orderby, startIndex, endIndex);
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_Plugs_Digg model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@Tid", model.Tid), DbHelperSQL.MakeParam("@DiggIP", model.DiggIP),
                DbHelperSQL.MakeParam("@DiggPoint", model.DiggPoint), DbHelperSQL.MakeParam("@DiggTime", model.DiggTime),
                DbHelperSQL.MakeParam("@CookieSessionKey", model.CookieSessionKey) };
        }

        private Model_vallaTro_Plugs_Digg DataRowToModel(DataRow row)
        {
            // NULL DiggIP and CookieSessionKey cells become empty strings; NULL Tid, DiggPoint and
            // DiggTime cells become null.
            if (row == null) return null;
            Model_vallaTro_Plugs_Digg model = new Model_vallaTro_Plugs_Digg();
            model.ID = Convert.ToInt32(row["ID"]);
            model.Tid = DbHelperSQL.ToInt(row["Tid"]);
            model.DiggIP = row["DiggIP"].ToString();
            model.DiggPoint = DbHelperSQL.ToInt(row["DiggPoint"]);
            model.DiggTime = DbHelperSQL.ToDate(row["DiggTime"]);
            model.CookieSessionKey = row["CookieSessionKey"].ToString();
            return model;
        }
        #endregion
    }
}
