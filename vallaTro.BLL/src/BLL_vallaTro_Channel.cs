/*
 * Passes channel queries straight to a data-access object that DALFactory creates once for each
 * instance of this class, and returns what that object returns, with no checks or caching.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Channel
    {
        private readonly IDAL_vallaTro_Channel dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Channel();

        public BLL_vallaTro_Channel() { }

        #region 成员方法
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(Top, strWhere, filedOrder);
        }

        public Model_vallaTro_Channel GetModel(int ID)
        {
            return dal.GetModel(ID);
        }
        #endregion
    }
}
