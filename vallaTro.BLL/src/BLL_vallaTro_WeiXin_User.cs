/*
 * Delegates WeiXin user records to a data-access object made by DALFactory: add,
 * Update_NoUserGuid, remove a binding, read by ID, count and page. No method adds checks of its
 * own.
 */
using System;
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_WeiXin_User
    {
        private readonly IDAL_vallaTro_WeiXin_User dal = DALFactory.DALFactory.Create_IDAL_vallaTro_WeiXin_User();

        public BLL_vallaTro_WeiXin_User() { }

        #region 成员方法
        public int Add(Model_vallaTro_WeiXin_User model)
        {
            return dal.Add(model);
        }

        public bool Update_NoUserGuid(Model_vallaTro_WeiXin_User model)
        {
            return dal.Update_NoUserGuid(model);
        }

        /// <summary>
        /// Returns an int from the data layer rather than a bool, unlike the Delete methods in the
        /// other BLL classes.
        /// </summary>
        public int DeleteBinding(int ID)
        {
            return dal.DeleteBinding(ID);
        }

        public Model_vallaTro_WeiXin_User GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        public int GetRecordCount(string strWhere)
        {
            return dal.GetRecordCount(strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return dal.GetListByPage(strWhere, orderby, startIndex, endIndex);
        }
        #endregion
    }
}
