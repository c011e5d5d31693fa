/*
 * Relays comment work to a data-access object that DALFactory makes when this object is
 * constructed: adding, reading one by ID, top-N lists, counts and pages. This class has no update
 * or delete, and it checks no arguments. Filter and order strings pass through untouched.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Plugs_Comment
    {
        private readonly IDAL_vallaTro_Plugs_Comment dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Plugs_Comment();

        public BLL_vallaTro_Plugs_Comment() { }

        #region 成员方法
        public int Add(Model_vallaTro_Plugs_Comment model)
        {
            return dal.Add(model);
        }

        public Model_vallaTro_Plugs_Comment GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(Top, strWhere, filedOrder);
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
