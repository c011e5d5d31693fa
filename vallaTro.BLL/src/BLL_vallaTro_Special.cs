/*
 * Gives read-only access to special records: one model by ID, or a DataSet filtered by a where
 * string and optionally cut to the top N rows in a given order. All of it is delegated to a
 * data-access object made by DALFactory.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Special
    {
        private readonly IDAL_vallaTro_Special dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Special();

        public BLL_vallaTro_Special() { }

        #region 成员方法
        public Model_vallaTro_Special GetModel(int ID)
        {
            return dal.GetModel(ID);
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
