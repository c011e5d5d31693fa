/*
 * Maintains vallaTro_WeiXin_Dial rows, which hold FatherID, ChildID, ChildIDs and DeepPath columns
 * alongside Name and Description. Add and Update share Fun_Params, with Update appending @ID.
 * DeleteList removes several rows from one comma-separated ID string through
 * DbHelperSQL.DeleteIDList, and GetDeepPath and GetDescription read a single column by ID without
 * building a model. The class stores only the values it is given and never computes ChildID,
 * ChildIDs or DeepPath itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_WeiXin_Dial : IDAL_vallaTro_WeiXin_Dial
    {
        private const string TableName = "vallaTro_WeiXin_Dial";

        public DAL_vallaTro_WeiXin_Dial() { }

        #region 成员方法
        public int Add(Model_vallaTro_WeiXin_Dial model)
        {
            // Returns the new row's ID, or 0 when the identity lookup yields nothing.
            return DbHelperSQL.Insert("Insert Into [vallaTro_WeiXin_Dial] ([Cid],[FatherID],[ChildID],[ChildIDs],[DeepPath],[Name],[Description],[Display],[OrderNum]) Values (@Cid,@FatherID,@ChildID,@ChildIDs,@DeepPath,@Name,@Description,@Display,@OrderNum)", Fun_Params(model).ToArray());
        }

        public bool Update(Model_vallaTro_WeiXin_Dial model)
        {
            List<DbParameter> ps = Fun_Params(model);
            ps.Add(DbHelperSQL.MakeParam("@ID", model.ID));
            // Every column is rewritten from the model, so null fields become NULL; returns false
            // when no row has model.ID.
            return DbHelperSQL.ExecuteSql("Update [vallaTro_WeiXin_Dial] Set [Cid]=@Cid,[FatherID]=@FatherID,[ChildID]=@ChildID,[ChildIDs]=@ChildIDs,[DeepPath]=@DeepPath,[Name]=@Name,[Description]=@Description,[Display]=@Display,[OrderNum]=@OrderNum Where [ID]=@ID", ps.ToArray()) > 0;
        }

        public bool DeleteList(string IDlist)
        {
            // Non-integer entries are ignored, so "4,abc,9" deletes IDs 4 and 9; a list with no
            // valid IDs returns false without touching the table.
            return DbHelperSQL.DeleteIDList("vallaTro_WeiXin_Dial", IDlist);
        }

        public Model_vallaTro_WeiXin_Dial GetModel(int ID)
        {
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_WeiXin_Dial] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public int GetDeepPath(int ID)
        {
            // GetSingle maps a missing row or a NULL DeepPath to null, which Convert.ToInt32 turns
            // into 0, so these cases cannot be told apart from a stored 0.
            return Convert.ToInt32(DbHelperSQL.GetSingle("Select [DeepPath] From [vallaTro_WeiXin_Dial] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public string GetDescription(int ID)
        {
            // A missing row or a NULL Description gives an empty string, because Convert.ToString
            // of null returns one.
            return Convert.ToString(DbHelperSQL.GetSingle("Select [Description] From [vallaTro_WeiXin_Dial] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public int GetRecordCount(string strWhere)
        {
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        public DataSet GetList(string strWhere)
        {
            // Returns every row matching strWhere, with no Top or ordering.
            return DbHelperSQL.GetList(TableName, 0, "*", strWhere, "");
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return DbHelperSQL.GetList(TableName, Top, "*", strWhere, filedOrder);
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_WeiXin_Dial model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@Cid", model.Cid), DbHelperSQL.MakeParam("@FatherID", model.FatherID),
                DbHelperSQL.MakeParam("@ChildID", model.ChildID), DbHelperSQL.MakeParam("@ChildIDs", model.ChildIDs),
                DbHelperSQL.MakeParam("@DeepPath", model.DeepPath), DbHelperSQL.MakeParam("@Name", model.Name),
                DbHelperSQL.MakeParam("@Description", model.Description), DbHelperSQL.MakeParam("@Display", model.Display),
                DbHelperSQL.MakeParam("@OrderNum", model.OrderNum) };
        }

        private Model_vallaTro_WeiXin_Dial DataRowToModel(DataRow row)
        {
            // ChildID and ChildIDs are read as text, with NULL becoming an empty string; NULL
            // FatherID, DeepPath and the other numeric columns become null.
            if (row == null) return null;
            Model_vallaTro_WeiXin_Dial model = new Model_vallaTro_WeiXin_Dial();
            model.ID = Convert.ToInt32(row["ID"]);
            model.Cid = DbHelperSQL.ToInt(row["Cid"]);
            model.FatherID = DbHelperSQL.ToInt(row["FatherID"]);
            model.ChildID = row["ChildID"].ToString();
            model.ChildIDs = row["ChildIDs"].ToString();
            model.DeepPath = DbHelperSQL.ToInt(row["DeepPath"]);
            model.Name = row["Name"].ToString();
            model.Description = row["Description"].ToString();
            model.Display = DbHelperSQL.ToInt(row["Display"]);
            model.OrderNum = DbHelperSQL.ToInt(row["OrderNum"]);
            return model;
        }
        #endregion
    }
}
