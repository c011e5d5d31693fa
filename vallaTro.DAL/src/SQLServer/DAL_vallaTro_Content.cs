/*
 * Stores and reads vallaTro_Content rows. Add and DataRowToModel both rely on the column list
 * matching the model's properties name for name. Fun_Params supplies one parameter per inserted
 * column, Insert returns the new ID, and DataRowToModel maps a fetched row back field by field.
 * WordUpdate rewrites only some of the columns, while the list, count and paging methods pass the
 * table name and the caller's text to DbHelperSQL unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Content : IDAL_vallaTro_Content
    {
        private const string TableName = "vallaTro_Content";

        public DAL_vallaTro_Content() { }

        #region 成员方法
        public int Add(Model_vallaTro_Content model)
        {
            // ID is not in the column list; its value comes back as the method's result, or 0 if
            // the identity lookup yields nothing. The 23 placeholders must match the names
            // Fun_Params creates.
            return DbHelperSQL.Insert("Insert Into [vallaTro_Content] ([Cid],[Sid],[Title],[SubTitle],[Title_Color],[Title_Style],[Author],[Source],[Jumpurl],[Keywords],[Description],[Indexpic],[Views],[DiggNumber],[Commend],[IsComment],[IsDigg],[Display],[Createtime],[Modifytime],[OrderNum],[Contents],[FieldsInfo]) Values (@Cid,@Sid,@Title,@SubTitle,@Title_Color,@Title_Style,@Author,@Source,@Jumpurl,@Keywords,@Description,@Indexpic,@Views,@DiggNumber,@Commend,@IsComment,@IsDigg,@Display,@Createtime,@Modifytime,@OrderNum,@Contents,@FieldsInfo)", Fun_Params(model).ToArray());
        }

        public bool WordUpdate(Model_vallaTro_Content model)
        {
            // Only Cid, Title, Description, Indexpic, Display, Modifytime and Contents are
            // written; Sid, Views, DiggNumber, Createtime and the other columns keep their stored
            // values. Returns false when no row has model.ID.
            return DbHelperSQL.ExecuteSql("Update [vallaTro_Content] Set [Cid]=@Cid,[Title]=@Title,[Description]=@Description,[Indexpic]=@Indexpic,[Display]=@Display,[Modifytime]=@Modifytime,[Contents]=@Contents Where [ID]=@ID",
                DbHelperSQL.MakeParam("@Cid", model.Cid), DbHelperSQL.MakeParam("@Title", model.Title), DbHelperSQL.MakeParam("@Description", model.Description),
                DbHelperSQL.MakeParam("@Indexpic", model.Indexpic), DbHelperSQL.MakeParam("@Display", model.Display), DbHelperSQL.MakeParam("@Modifytime", model.Modifytime),
                DbHelperSQL.MakeParam("@Contents", model.Contents), DbHelperSQL.MakeParam("@ID", model.ID)) > 0;
        }

        public Model_vallaTro_Content GetModel(int ID)
        {
            // Top 1 with an ID match returns at most one row; DataRowToModel turns a missing row
            // into null.
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_Content] Where [ID]=@ID", DbHelperSQL.MakeParam("@ID", ID)));
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return DbHelperSQL.GetList(TableName, Top, "*", strWhere, filedOrder);
        }

        /// <summary>
        /// fields is placed as given between Select and From, so it must be valid column-list text
        /// such as [ID],[Title].
        /// </summary>
        public DataSet GetList(int Top, string fields, string strWhere, string filedOrder)
        {
            return DbHelperSQL.GetList(TableName, Top, fields, strWhere, filedOrder);
        }

        public int GetRecordCount(string strWhere)
        {
            return DbHelperSQL.GetRecordCount(TableName, strWhere);
        }

        /// <summary>
        /// startIndex is exclusive and endIndex inclusive, as computed in
        /// DbHelperSQL.GetListByPage.
        /// </summary>
        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return DbHelperSQL.GetListByPage(TableName, strWhere, orderby, startIndex, endIndex);
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_Content model)
        {
            // MakeParam sends null model values as DBNull, so nullable ints and dates become SQL
            // NULL.
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@Cid", model.Cid), DbHelperSQL.MakeParam("@Sid", model.Sid),
                DbHelperSQL.MakeParam("@Title", model.Title), DbHelperSQL.MakeParam("@SubTitle", model.SubTitle),
                DbHelperSQL.MakeParam("@Title_Color", model.Title_Color), DbHelperSQL.MakeParam("@Title_Style", model.Title_Style),
                DbHelperSQL.MakeParam("@Author", model.Author), DbHelperSQL.MakeParam("@Source", model.Source),
                DbHelperSQL.MakeParam("@Jumpurl", model.Jumpurl), DbHelperSQL.MakeParam("@Keywords", model.Keywords),
                DbHelperSQL.MakeParam("@Description", model.Description), DbHelperSQL.MakeParam("@Indexpic", model.Indexpic),
                DbHelperSQL.MakeParam("@Views", model.Views), DbHelperSQL.MakeParam("@DiggNumber", model.DiggNumber),
                DbHelperSQL.MakeParam("@Commend", model.Commend), DbHelperSQL.MakeParam("@IsComment", model.IsComment),
                DbHelperSQL.MakeParam("@IsDigg", model.IsDigg), DbHelperSQL.MakeParam("@Display", model.Display),
                DbHelperSQL.MakeParam("@Createtime", model.Createtime), DbHelperSQL.MakeParam("@Modifytime", model.Modifytime),
                DbHelperSQL.MakeParam("@OrderNum", model.OrderNum), DbHelperSQL.MakeParam("@Contents", model.Contents),
                DbHelperSQL.MakeParam("@FieldsInfo", model.FieldsInfo) };
        }

        private Model_vallaTro_Content DataRowToModel(DataRow row)
        {
            // ID is read with Convert.ToInt32 directly and must be non-NULL. NULL text columns
            // become empty strings, and NULL int and date columns become null through ToInt and
            // ToDate.
            if (row == null) return null;
            Model_vallaTro_Content model = new Model_vallaTro_Content();
            model.ID = Convert.ToInt32(row["ID"]);
            model.Cid = DbHelperSQL.ToInt(row["Cid"]);
            model.Sid = DbHelperSQL.ToInt(row["Sid"]);
            model.Title = row["Title"].ToString();
            model.SubTitle = row["SubTitle"].ToString();
            model.Title_Color = row["Title_Color"].ToString();
            model.Title_Style = row["Title_Style"].ToString();
            model.Author = row["Author"].ToString();
            model.Source = row["Source"].ToString();
            model.Jumpurl = row["Jumpurl"].ToString();
            model.Keywords = row["Keywords"].ToString();
            model.Description = row["Description"].ToString();
            model.Indexpic = row["Indexpic"].ToString();
            model.Views = DbHelperSQL.ToInt(row["Views"]);
            model.DiggNumber = DbHelperSQL.ToInt(row["DiggNumber"]);
            model.Commend = DbHelperSQL.ToInt(row["Commend"]);
            model.IsComment = DbHelperSQL.ToInt(row["IsComment"]);
            model.IsDigg = DbHelperSQL.ToInt(row["IsDigg"]);
            model.Display = DbHelperSQL.ToInt(row["Display"]);
            model.Createtime = DbHelperSQL.ToDate(row["Createtime"]);
            model.Modifytime = DbHelperSQL.ToDate(row["Modifytime"]);
            model.OrderNum = DbHelperSQL.ToInt(row["OrderNum"]);
            model.Contents = row["Contents"].ToString();
            model.FieldsInfo = row["FieldsInfo"].ToString();
            return model;
        }
        #endregion
    }
}
