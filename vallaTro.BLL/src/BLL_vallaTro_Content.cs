/*
 * Forwards content work to a data-access object that DALFactory creates when the instance is
 * built: adding, WordUpdate, reading one record by ID, top-N and paged lists, and counts. No
 * method checks its arguments, so the where, order and field strings go through unchanged.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Content
    {
        private readonly IDAL_vallaTro_Content dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Content();

        public BLL_vallaTro_Content() { }

        #region 成员方法
        public int Add(Model_vallaTro_Content model)
        {
            return dal.Add(model);
        }

        public bool WordUpdate(Model_vallaTro_Content model)
        {
            return dal.WordUpdate(model);
        }

        public Model_vallaTro_Content GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(Top, strWhere, filedOrder);
        }

        /// <summary>
        /// Differs from the three-argument overload only in passing on a caller-chosen fields
        /// string.
        /// </summary>
        public DataSet GetList(int Top, string fields, string strWhere, string filedOrder)
        {
            return dal.GetList(Top, fields, strWhere, filedOrder);
        }

        public int GetRecordCount(string strWhere)
        {
            return dal.GetRecordCount(strWhere);
        }

        /// <summary>
        /// startIndex and endIndex are handed to the data layer exactly as given.
        /// </summary>
        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return dal.GetListByPage(strWhere, orderby, startIndex, endIndex);
        }
        #endregion
    }
}
