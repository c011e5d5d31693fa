/*
 * Inserts and reads vallaTro_Plugs_Comment rows. Fun_Params turns a Model_vallaTro_Plugs_Comment
 * into the thirteen parameters the insert names, and DataRowToModel does the reverse mapping for
 * GetModel. Adding a column therefore means changing the insert text, Fun_Params and
 * DataRowToModel together. Listing, counting and paging pass the table name and caller-built
 * conditions to DbHelperSQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Plugs_Comment : IDAL_vallaTro_Plugs_Comment
    {
        private const string TableName = "vallaTro_Plugs_Comment";

        public DAL_vallaTro_Plugs_Comment() { }

        #region 成员方法
        public int Add(Model_vallaTro_Plugs_Comment model)
        {
            // ID is left out of the column list and returned by Insert; a null result from the
            // identity lookup becomes 0.
            return DbHelperSQL.Insert("Insert Into [vallaTro_Plugs_Comment] ([UserID],[Cid],[Sid],[Tid],[CommentID],[CommentNickname],[CommentContents],[CommentIP],[CommentTime],[CommentSupport],[CommentOppose],[Display],[OrderNum]) Values (@UserID,@Cid,@Sid,@Tid,@CommentID,@CommentNickname,@CommentContents,@CommentIP,@CommentTime,@CommentSupport,@CommentOppose,@Display,@OrderNum)", Fun_Params(model).ToArray());
        }

        public Model_vallaTro_Plugs_Comment GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_Plugs_Comment] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            // A Top of 0 or less lists all matches; an empty filedOrder leaves the order to the
            // database.
            return DbHelperSQL.GetList(TableName, Top, "*", strWhere, filedOrder);
        }

        public int GetRecordCount(string strWhere)
        {
            // Counts with Count(1); an empty or whitespace condition counts the whole table.
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            // With a blank orderby, rows are numbered by [ID] Desc, so startIndex 0 and endIndex
            // 20 return the 20 highest IDs.
            return DbHelperSQL.GetListByPage(TableName, strWhere, orderby, startIndex, endIndex);
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_Plugs_Comment model)
        {
            // Each name must match a placeholder in Add's Values list; null model fields are sent
            // as DBNull.
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@UserID", model.UserID), DbHelperSQL.MakeParam("@Cid", model.Cid),
                DbHelperSQL.MakeParam("@Sid", model.Sid), DbHelperSQL.MakeParam("@Tid", model.Tid),
                DbHelperSQL.MakeParam("@CommentID", model.CommentID), DbHelperSQL.MakeParam("@CommentNickname", model.CommentNickname),
                DbHelperSQL.MakeParam("@CommentContents", model.CommentContents), DbHelperSQL.MakeParam("@CommentIP", model.CommentIP),
                DbHelperSQL.MakeParam("@CommentTime", model.CommentTime), DbHelperSQL.MakeParam("@CommentSupport", model.CommentSupport),
                DbHelperSQL.MakeParam("@CommentOppose", model.CommentOppose), DbHelperSQL.MakeParam("@Display", model.Display),
                DbHelperSQL.MakeParam("@OrderNum", model.OrderNum) };
        }

        private Model_vallaTro_Plugs_Comment DataRowToModel(DataRow row)
        {
            // NULL CommentNickname, CommentContents and CommentIP cells become empty strings; NULL
            // numeric and time columns become null.
            if (row == null) return null;
            Model_vallaTro_Plugs_Comment model = new Model_vallaTro_Plugs_Comment();
            model.ID = Convert.ToInt32(row["ID"]);
            model.UserID = DbHelperSQL.ToInt(row["UserID"]);
            model.Cid = DbHelperSQL.ToInt(row["Cid"]);
            model.Sid = DbHelperSQL.ToInt(row["Sid"]);
            model.Tid = DbHelperSQL.ToInt(row["Tid"]);
            model.CommentID = DbHelperSQL.ToInt(row["CommentID"]);
            model.CommentNickname = row["CommentNickname"].ToString();
            model.CommentContents = row["CommentContents"].ToString();
            model.CommentIP = row["CommentIP"].ToString();
            model.CommentTime = DbHelperSQL.ToDate(row["CommentTime"]);
            model.CommentSupport = DbHelperSQL.ToInt(row["CommentSupport"]);
            model.CommentOppose = DbHelperSQL.ToInt(row["CommentOppose"]);
            model.Display = DbHelperSQL.ToInt(row["Display"]);
            model.OrderNum = DbHelperSQL.ToInt(row["OrderNum"]);
            return model;
        }
        #endregion
    }
}
