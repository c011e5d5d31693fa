/*
 * Hands a where-clause string to a data-access object made by DALFactory and returns its DataSet
 * of custom tags unchanged.
 */
using System.Data;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Custom_Tags
    {
        private readonly IDAL_vallaTro_Custom_Tags dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Custom_Tags();

        public BLL_vallaTro_Custom_Tags() { }

        #region 成员方法
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        #endregion
    }
}
