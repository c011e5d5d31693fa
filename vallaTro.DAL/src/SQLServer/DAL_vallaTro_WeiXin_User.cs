/*
 * Stores WeiXin user records in vallaTro_WeiXin_User through static DbHelperSQL calls, for
 * IDAL_vallaTro_WeiXin_User. Add and Update_NoUserGuid share the fourteen parameters from
 * Fun_Params. The update drops the first of them, so an edit never touches UserGuid; only
 * DeleteBinding rewrites that column. Single-row reads go through DataRowToModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_WeiXin_User : IDAL_vallaTro_WeiXin_User
    {
        private const string TableName = "vallaTro_WeiXin_User";

        public DAL_vallaTro_WeiXin_User() { }

        #region 成员方法
        public int Add(Model_vallaTro_WeiXin_User model)
        {
            // All fourteen columns are written, UserGuid included; ID is not.
            return DbHelperSQL.Insert("Insert Into [vallaTro_WeiXin_User] ([UserGuid],[Subscribe],[Openid],[NickName],[Sex],[City],[Country],[Province],[Language],[HeadImgUrl],[Subscribe_Time],[UnionID],[Remark],[GroupID]) Values (@UserGuid,@Subscribe,@Openid,@NickName,@Sex,@City,@Country,@Province,@Language,@HeadImgUrl,@Subscribe_Time,@UnionID,@Remark,@GroupID)", Fun_Params(model).ToArray());
        }

        public bool Update_NoUserGuid(Model_vallaTro_WeiXin_User model)
        {
            List<DbParameter> ps = Fun_Params(model);
            // Removes @UserGuid, which works only because Fun_Params lists it first; moving it
            // would drop a different parameter. Example: the list goes from fourteen to thirteen,
            // then @ID brings it back to fourteen, matching the thirteen Set placeholders plus the
            // Where key.
            ps.RemoveAt(0);
            ps.Add(DbHelperSQL.MakeParam("@ID", model.ID));
            // Returns true when at least one row changed.
            return DbHelperSQL.ExecuteSql("Update [vallaTro_WeiXin_User] Set [Subscribe]=@Subscribe,[Openid]=@Openid,[NickName]=@NickName,[Sex]=@Sex,[City]=@City,[Country]=@Country,[Province]=@Province,[Language]=@Language,[HeadImgUrl]=@HeadImgUrl,[Subscribe_Time]=@Subscribe_Time,[UnionID]=@UnionID,[Remark]=@Remark,[GroupID]=@GroupID Where [ID]=@ID", ps.ToArray()) > 0;
        }

        /// <summary>
        /// Clears the binding by overwriting UserGuid and keeps the row. It returns the affected
        /// row count, so 0 means no row has this ID.
        /// </summary>
        public int DeleteBinding(int ID)
        {
            return DbHelperSQL.ExecuteSql("Update [vallaTro_WeiXin_User] Set [UserGuid]=@UserGuid Where [ID]=@ID", DbHelperSQL.MakeParam("@UserGuid", Guid.Empty), DbHelperSQL.MakeParam("@ID", ID));
        }

        public Model_vallaTro_WeiXin_User GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_WeiXin_User] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        /// <summary>
        /// strWhere is passed unchanged with TableName, as are the paging arguments of
        /// GetListByPage.
        /// </summary>
        public int GetRecordCount(string strWhere)
        {
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return DbHelperSQL.GetListByPage(TableName, strWhere, orderby, startIndex, endIndex);
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_WeiXin_User model)
        {
            // @UserGuid must stay first in this list, because Update_NoUserGuid removes index 0.
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@UserGuid", model.UserGuid), DbHelperSQL.MakeParam("@Subscribe", model.Subscribe),
                DbHelperSQL.MakeParam("@Openid", model.Openid), DbHelperSQL.MakeParam("@NickName", model.NickName),
                DbHelperSQL.MakeParam("@Sex", model.Sex), DbHelperSQL.MakeParam("@City", model.City),
                DbHelperSQL.MakeParam("@Country", model.Country), DbHelperSQL.MakeParam("@Province", model.Province),
                DbHelperSQL.MakeParam("@Language", model.Language), DbHelperSQL.MakeParam("@HeadImgUrl", model.HeadImgUrl),
                DbHelperSQL.MakeParam("@Subscribe_Time", model.Subscribe_Time), DbHelperSQL.MakeParam("@UnionID", model.UnionID),
                DbHelperSQL.MakeParam("@Remark", model.Remark), DbHelperSQL.MakeParam("@GroupID", model.GroupID) };
        }

        private Model_vallaTro_WeiXin_User DataRowToModel(DataRow row)
        {
            // A null row gives null, which is how GetModel reports a missing ID.
            if (row == null) return null;
            Model_vallaTro_WeiXin_User model = new Model_vallaTro_WeiXin_User();
            // ID uses Convert.ToInt32, which throws on DBNull. UserGuid, the numeric columns and
            // Subscribe_Time use the DbHelperSQL converters, and text columns use ToString, which
            // gives an empty string for DBNull.
            model.ID = Convert.ToInt32(row["ID"]);
            model.UserGuid = DbHelperSQL.ToGuid(row["UserGuid"]);
            model.Subscribe = DbHelperSQL.ToInt(row["Subscribe"]);
            model.Openid = row["Openid"].ToString();
            model.NickName = row["NickName"].ToString();
            model.Sex = DbHelperSQL.ToInt(row["Sex"]);
            model.City = row["City"].ToString();
            model.Country = row["Country"].ToString();
            model.Province = row["Province"].ToString();
            model.Language = row["Language"].ToString();
            model.HeadImgUrl = row["HeadImgUrl"].ToString();
            model.Subscribe_Time = DbHelperSQL.ToDate(row["Subscribe_Time"]);
            model.UnionID = row["UnionID"].ToString();
            model.Remark = row["Remark"].ToString();
            model.GroupID = DbHelperSQL.ToInt(row["GroupID"]);
            return model;
        }
        #endregion
    }
}
