/*
 * Passes WeiXin menu records to a data-access object created by DALFactory: add, update, delete by
 * ID list, look up by numeric ID or by MenuKey string, read GetDeepPath for an ID, and list all
 * rows or the top N.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_WeiXin_Menu
    {
        private readonly IDAL_vallaTro_WeiXin_Menu dal = DALFactory.DALFactory.Create_IDAL_vallaTro_WeiXin_Menu();

        public BLL_vallaTro_WeiXin_Menu() { }

        #region 成员方法
        public int Add(Model_vallaTro_WeiXin_Menu model)
        {
            return dal.Add(model);
        }

        public bool Update(Model_vallaTro_WeiXin_Menu model)
        {
            return dal.Update(model);
        }

        public bool DeleteList(string IDlist)
        {
            return dal.DeleteList(IDlist);
        }

        public Model_vallaTro_WeiXin_Menu GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        /// <summary>
        /// This overload is for a caller that holds a MenuKey instead of an ID. Both GetModel forms
        /// return whatever model the data layer gives back.
        /// </summary>
        public Model_vallaTro_WeiXin_Menu GetModel(string MenuKey)
        {
            return dal.GetModel(MenuKey);
        }

        public int GetDeepPath(int ID)
        {
            return dal.GetDeepPath(ID);
        }

        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(Top, strWhere, filedOrder);
        }
        #endregion
    }
}
