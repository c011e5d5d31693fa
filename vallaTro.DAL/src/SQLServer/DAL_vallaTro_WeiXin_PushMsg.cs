/*
 * Reads, updates and deletes rows of vallaTro_WeiXin_PushMsg through static DbHelperSQL calls, for
 * IDAL_vallaTro_WeiXin_PushMsg; there is no insert here. Update reuses the six column parameters
 * from Fun_Params and appends @ID, and single-row reads are converted by DataRowToModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_WeiXin_PushMsg : IDAL_vallaTro_WeiXin_PushMsg
    {
        private const string TableName = "vallaTro_WeiXin_PushMsg";

        public DAL_vallaTro_WeiXin_PushMsg() { }

        #region 成员方法
        public bool Update(Model_vallaTro_WeiXin_PushMsg model)
        {
            List<DbParameter> ps = Fun_Params(model);
            ps.Add(DbHelperSQL.MakeParam("@ID", model.ID));
            // Returns true only when at least one row changed; an unknown ID gives false.
            return DbHelperSQL.ExecuteSql("Update [vallaTro_WeiXin_PushMsg] Set [PushMsgIDList]=@PushMsgIDList,[PushMsgState]=@PushMsgState,[PushMsgUser]=@PushMsgUser,[PushMsgTime]=@PushMsgTime,[PushMediaID]=@PushMediaID,[PushMsgID]=@PushMsgID Where [ID]=@ID", ps.ToArray()) > 0;
        }

        public bool Delete(int ID)
        {
            // Same rule as Update: false when no row has this ID.
            return DbHelperSQL.ExecuteSql("Delete From [vallaTro_WeiXin_PushMsg] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)) > 0;
        }

        public Model_vallaTro_WeiXin_PushMsg GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_WeiXin_PushMsg] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        /// <summary>
        /// strWhere is passed to the helper unchanged along with TableName, and GetListByPage below
        /// passes its paging bounds the same way.
        /// </summary>
        public int GetRecordCount(string strWhere)
        {
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return DbHelperSQL.GetListByPage(TableName, strWhere, orderby, startIndex, endIndex);
        }

        /// <summary>
        /// Builds the six column parameters and leaves ID out, so Update can append it as the Where
        /// key.
        /// </summary>
        private List<DbParameter> Fun_Params(Model_vallaTro_WeiXin_PushMsg model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@PushMsgIDList", model.PushMsgIDList), DbHelperSQL.MakeParam("@PushMsgState", model.PushMsgState),
                DbHelperSQL.MakeParam("@PushMsgUser", model.PushMsgUser), DbHelperSQL.MakeParam("@PushMsgTime", model.PushMsgTime),
                DbHelperSQL.MakeParam("@PushMediaID", model.PushMediaID), DbHelperSQL.MakeParam("@PushMsgID", model.PushMsgID) };
        }

        private Model_vallaTro_WeiXin_PushMsg DataRowToModel(DataRow row)
        {
            // A null row gives null, so GetModel returns null for a missing ID.
            if (row == null) return null;
            Model_vallaTro_WeiXin_PushMsg model = new Model_vallaTro_WeiXin_PushMsg();
            model.ID = Convert.ToInt32(row["ID"]);
            model.PushMsgIDList = row["PushMsgIDList"].ToString();
            model.PushMsgState = DbHelperSQL.ToInt(row["PushMsgState"]);
            model.PushMsgUser = row["PushMsgUser"].ToString();
            // PushMsgTime goes through DbHelperSQL.ToDate. The text columns use ToString, which
            // turns DBNull into an empty string.
            model.PushMsgTime = DbHelperSQL.ToDate(row["PushMsgTime"]);
            model.PushMediaID = row["PushMediaID"].ToString();
            model.PushMsgID = row["PushMsgID"].ToString();
            return model;
        }
        #endregion
    }
}
