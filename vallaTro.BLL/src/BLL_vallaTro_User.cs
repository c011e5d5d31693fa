/*
 * Relays user work to a data-access object created by DALFactory: a check by type, name and
 * password, update, lookup by Guid or by name, and filtered lists. Only GetUserSex works locally.
 */
using System;
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_User
    {
        private readonly IDAL_vallaTro_User dal = DALFactory.DALFactory.Create_IDAL_vallaTro_User();

        public BLL_vallaTro_User() { }

        #region 成员方法
        public bool Exists(int UserType, string UserName, string UserPass)
        {
            return dal.Exists(UserType, UserName, UserPass);
        }

        public bool Update(Model_vallaTro_User model)
        {
            return dal.Update(model);
        }

        public Model_vallaTro_User GetModel(Guid UserGuid)
        {
            return dal.GetModel(UserGuid);
        }

        public Model_vallaTro_User GetModel(string UserName)
        {
            return dal.GetModel(UserName);
        }

        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        public string GetUserSex(int Sex)
        {
            // 1 and 2 each get their own label, and every other value, including 0 and negatives,
            // gets the third.
            return Sex == 1 ? "男" : (Sex == 2 ? "女" : "未知");
        }
        #endregion
    }
}
