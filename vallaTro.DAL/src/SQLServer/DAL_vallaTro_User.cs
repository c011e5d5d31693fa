/*
 * Reads and updates vallaTro_User rows. Exists checks a type, name and password combination with a
 * count, and the two GetModel overloads fetch a single user by UserGuid or UserName. Update writes
 * every column from Fun_Params back to the row with the model's ID, and DataRowToModel converts
 * fetched rows into Model_vallaTro_User.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_User : IDAL_vallaTro_User
    {
        private const string TableName = "vallaTro_User";

        public DAL_vallaTro_User() { }

        #region 成员方法
        public bool Exists(int UserType, string UserName, string UserPass)
        {
            // Returns true when at least one row has this UserType, UserName and UserPass; the
            // comparison is done in SQL, not in C#.
            return Convert.ToInt32(DbHelperSQL.GetSingle("Select Count(1) From [vallaTro_User] Where [UserType]=@UserType And [UserName]=@UserName And [UserPass]=@UserPass",
                DbHelperSQL.MakeParam("@UserType", UserType), DbHelperSQL.MakeParam("@UserName", UserName), DbHelperSQL.MakeParam("@UserPass", UserPass))) > 0;
        }

        public bool Update(Model_vallaTro_User model)
        {
            List<DbParameter> ps = Fun_Params(model);
            // @ID goes last and is used only by the Where clause. All seven shared parameters are
            // written, so fields left null in the model overwrite stored values with NULL.
            ps.Add(DbHelperSQL.MakeParam("@ID", model.ID));
            return DbHelperSQL.ExecuteSql("Update [vallaTro_User] Set [UserGuid]=@UserGuid,[UserName]=@UserName,[UserPass]=@UserPass,[UserTrueName]=@UserTrueName,[UserType]=@UserType,[UserPower]=@UserPower,[SecurityCode]=@SecurityCode Where [ID]=@ID", ps.ToArray()) > 0;
        }

        public Model_vallaTro_User GetModel(Guid UserGuid)
        {
            // Top 1 returns the first matching row if several share the value, and null if none
            // match.
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_User] Where [UserGuid]=@UserGuid", DbHelperSQL.MakeParam("@UserGuid", UserGuid)));
        }

        public Model_vallaTro_User GetModel(string UserName)
        {
            // Same lookup by UserName; when names are duplicated, the database decides which row
            // Top 1 returns.
            return DataRowToModel(DbHelperSQL.GetRow("Select Top 1 * From [vallaTro_User] Where [UserName]=@UserName", DbHelperSQL.MakeParam("@UserName", UserName)));
        }

        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.GetList(TableName, 0, "*", strWhere, "");
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_User model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@UserGuid", model.UserGuid), DbHelperSQL.MakeParam("@UserName", model.UserName),
                DbHelperSQL.MakeParam("@UserPass", model.UserPass), DbHelperSQL.MakeParam("@UserTrueName", model.UserTrueName),
                DbHelperSQL.MakeParam("@UserType", model.UserType), DbHelperSQL.MakeParam("@UserPower", model.UserPower),
                DbHelperSQL.MakeParam("@SecurityCode", model.SecurityCode) };
        }

        private Model_vallaTro_User DataRowToModel(DataRow row)
        {
            if (row == null) return null;
            Model_vallaTro_User model = new Model_vallaTro_User();
            model.ID = Convert.ToInt32(row["ID"]);
            // ToGuid gives Guid.Empty for a NULL or empty UserGuid and throws if the text is not a
            // valid Guid.
            model.UserGuid = DbHelperSQL.ToGuid(row["UserGuid"]);
            model.UserName = row["UserName"].ToString();
            model.UserPass = row["UserPass"].ToString();
            model.UserTrueName = row["UserTrueName"].ToString();
            model.UserType = DbHelperSQL.ToInt(row["UserType"]);
            model.UserPower = row["UserPower"].ToString();
            model.SecurityCode = row["SecurityCode"].ToString();
            return model;
        }
        #endregion
    }
}
