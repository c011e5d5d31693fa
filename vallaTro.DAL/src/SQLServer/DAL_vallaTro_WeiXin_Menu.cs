/*
 * Maps Model_vallaTro_WeiXin_Menu objects to and from rows of the vallaTro_WeiXin_Menu table
 * through static DbHelperSQL calls, for IDAL_vallaTro_WeiXin_Menu. Add and Update both get their
 * column parameters from Fun_Params, and Update adds @ID to that list. Every single-row read goes
 * through DataRowToModel. The class keeps no state between calls, so one instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_WeiXin_Menu : IDAL_vallaTro_WeiXin_Menu
    {
        /// <summary>
        /// Only the GetList overloads use this constant; the other SQL strings name the table
        /// directly, so renaming the table means changing both.
        /// </summary>
        private const string TableName = "vallaTro_WeiXin_Menu";

        public DAL_vallaTro_WeiXin_Menu() { }

        #region 成员方法
        /// <summary>
        /// ID is neither inserted nor set on the model here. The twelve parameters from Fun_Params
        /// fill the twelve listed columns, and the helper's int result is returned unchanged.
        /// </summary>
        public int Add(Model_vallaTro_WeiXin_Menu model)
        {
            return DbHelperSQL.Insert("Insert Into [vallaTro_WeiXin_Menu] ([Cid],[FatherID],[ChildID],[ChildIDs],[DeepPath],[MenuType],[Name],[MenuKey],[MenuUrl],[MenuContents],[Display],[OrderNum]) Values (@Cid,@FatherID,@ChildID,@ChildIDs,@DeepPath,@MenuType,@Name,@MenuKey,@MenuUrl,@MenuContents,@Display,@OrderNum)", Fun_Params(model).ToArray());
        }

        /// <summary>
        /// Returns true when at least one row changed, so an ID that matches no row gives false
        /// rather than an error.
        /// </summary>
        public bool Update(Model_vallaTro_WeiXin_Menu model)
        {
            List<DbParameter> ps = Fun_Params(model);
            ps.Add(DbHelperSQL.MakeParam("@ID", model.ID));
            return DbHelperSQL.ExecuteSql("Update [vallaTro_WeiXin_Menu] Set [Cid]=@Cid,[FatherID]=@FatherID,[ChildID]=@ChildID,[ChildIDs]=@ChildIDs,[DeepPath]=@DeepPath,[MenuType]=@MenuType,[Name]=@Name,[MenuKey]=@MenuKey,[MenuUrl]=@MenuUrl,[MenuContents]=@MenuContents,[Display]=@Display,[OrderNum]=@OrderNum Where [ID]=@ID", ps.ToArray()) > 0;
        }

        /// <summary>
        /// IDlist is passed to the helper unchanged, together with the table name.
        /// </summary>
        public bool DeleteList(string IDlist)
        {
            return DbHelperSQL.DeleteIDList("vallaTro_WeiXin_Menu", IDlist);
        }

        public Model_vallaTro_WeiXin_Menu GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_WeiXin_Menu] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        /// <summary>
        /// If several rows share a MenuKey, Top 1 with no Order By returns whichever match the
        /// server yields first; no match gives null.
        /// </summary>
        public Model_vallaTro_WeiXin_Menu GetModel(string MenuKey)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_WeiXin_Menu] Where [MenuKey]=@MenuKey", DbHelperSQL.MakeParam("@MenuKey", MenuKey)));
        }

        public int GetDeepPath(int ID)
        {
            return Convert.ToInt32(DbHelperSQL.GetSingle("Select [DeepPath] From [vallaTro_WeiXin_Menu] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        /// <summary>
        /// Passes 0 for Top and an empty ordering to the same helper that the three-argument
        /// overload uses.
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.GetList(TableName, 0, "*", strWhere, "");
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return DbHelperSQL.GetList(TableName, Top, "*", strWhere, filedOrder);
        }

        /// <summary>
        /// The parameter names here must match the placeholders in both Add and Update, since both
        /// use this one list.
        /// </summary>
        private List<DbParameter> Fun_Params(Model_vallaTro_WeiXin_Menu model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@Cid", model.Cid), DbHelperSQL.MakeParam("@FatherID", model.FatherID),
                DbHelperSQL.MakeParam("@ChildID", model.ChildID), DbHelperSQL.MakeParam("@ChildIDs", model.ChildIDs),
                DbHelperSQL.MakeParam("@DeepPath", model.DeepPath), DbHelperSQL.MakeParam("@MenuType", model.MenuType),
                DbHelperSQL.MakeParam("@Name", model.Name), DbHelperSQL.MakeParam("@MenuKey", model.MenuKey),
                DbHelperSQL.MakeParam("@MenuUrl", model.MenuUrl), DbHelperSQL.MakeParam("@MenuContents", model.MenuContents),
                DbHelperSQL.MakeParam("@Display", model.Display), DbHelperSQL.MakeParam("@OrderNum", model.OrderNum) };
        }

        private Model_vallaTro_WeiXin_Menu DataRowToModel(DataRow row)
        {
            // A missing row gives null, which is how both GetModel overloads report no match.
            if (row == null) return null;
            Model_vallaTro_WeiXin_Menu model = new Model_vallaTro_WeiXin_Menu();
            // ID uses Convert.ToInt32, which throws on DBNull, while the other numeric columns go
            // through DbHelperSQL.ToInt. Text columns use ToString, which turns DBNull into an
            // empty string.
            model.ID = Convert.ToInt32(row["ID"]);
            model.Cid = DbHelperSQL.ToInt(row["Cid"]);
            model.FatherID = DbHelperSQL.ToInt(row["FatherID"]);
            model.ChildID = row["ChildID"].ToString();
            model.ChildIDs = row["ChildIDs"].ToString();
            model.DeepPath = DbHelperSQL.ToInt(row["DeepPath"]);
            model.MenuType = row["MenuType"].ToString();
            model.Name = row["Name"].ToString();
            model.MenuKey = row["MenuKey"].ToString();
            model.MenuUrl = row["MenuUrl"].ToString();
            model.MenuContents = row["MenuContents"].ToString();
            model.Display = DbHelperSQL.ToInt(row["Display"]);
            model.OrderNum = DbHelperSQL.ToInt(row["OrderNum"]);
            return model;
        }
        #endregion
    }
}
